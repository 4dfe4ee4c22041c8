/*
 * Dialog for editing one event handler: the method signature sits as a fixed label above a
 * multiline code box, and the OK and Cancel buttons close it by setting DialogResult. After the
 * dialog closes, the caller reads the edited text from MethodCode.
 */
using System.Windows.Forms;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Окно редактирования кода обработчика события: над текстом показано объявление метода
	/// </summary>
	public class EventEditorForm : Form
	{
		private readonly TextBox txtCode;

		public EventEditorForm(string methodCode, string methodSignature)
		{
			Label lblSignature = new Label { Dock = DockStyle.Top, Text = methodSignature, Height = 20 };
			// A null methodCode shows an empty box. AcceptsTab and AcceptsReturn keep Tab and
			// Enter inside the code rather than moving focus.
			txtCode = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsTab = true, AcceptsReturn = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = methodCode ?? string.Empty };
			Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			Button btnCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
			buttons.Controls.Add(btnOK);
			buttons.Controls.Add(btnCancel);
			// The Fill box is added first so that docking, which runs from the last added control
			// back to the first, gives the bottom panel and the top label their edges before the
			// box takes the rest.
			Controls.Add(txtCode);
			Controls.Add(lblSignature);
			Controls.Add(buttons);
			// Escape cancels. There is no AcceptButton, so Enter stays in the code box.
			CancelButton = btnCancel;
			Text = "Обработчик события";
			Width = 600;
			Height = 400;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Код метода
		/// </summary>
		public string MethodCode
		{
			get { return txtCode.Text; }
		}
	}
}
