/*
 * Builds a fixed-border, auto-sized question dialog in code. An icon and the message sit above a
 * row of No, yes-for-all and Yes buttons, and the clicked button's DialogResult closes the form
 * when it is shown modally.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Вопрос с кнопками "Да", "Да для всех" и "Нет"; "Да для всех" возвращает DialogResult.Ignore.
	/// Заголовок, текст и подпись кнопки "Да для всех" передаются готовыми строками.
	/// </summary>
	public class YesNoAllMessageBox : Form
	{
		public YesNoAllMessageBox(MessageBoxIcon icon, string caption, string messageText, string yesForAllText, bool noIsDefault)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(10);

			var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			var top = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
			// Only Question, Hand and Exclamation get their own icons. Error and Stop share Hand's
			// value and Warning shares Exclamation's, so any other value, such as Asterisk, shows
			// the information icon.
			Icon systemIcon = icon == MessageBoxIcon.Question ? SystemIcons.Question : icon == MessageBoxIcon.Hand ? SystemIcons.Error
				: icon == MessageBoxIcon.Exclamation ? SystemIcons.Warning : SystemIcons.Information;
			top.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = systemIcon.Size });
			// A maximum width of 500 with height 0 wraps long text at 500 pixels while letting the
			// height grow.
			top.Controls.Add(new Label { Text = messageText, AutoSize = true, MaximumSize = new Size(500, 0) });
			layout.Controls.Add(top);
			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var btnNo = new Button { Text = DialogResult.No.ToString(), DialogResult = DialogResult.No };
			var btnYesAll = new Button { Text = yesForAllText, DialogResult = DialogResult.Ignore, AutoSize = true };
			var btnYes = new Button { Text = DialogResult.Yes.ToString(), DialogResult = DialogResult.Yes };
			// The right-to-left flow puts the first added button rightmost, so left to right they
			// read Yes, yes-for-all, No.
			buttons.Controls.Add(btnNo);
			buttons.Controls.Add(btnYesAll);
			buttons.Controls.Add(btnYes);
			// Enter presses No when noIsDefault is true and Yes otherwise. Escape always gives No.
			AcceptButton = noIsDefault ? btnNo : btnYes;
			CancelButton = btnNo;
			layout.Controls.Add(buttons);
			Controls.Add(layout);
		}
	}
}
