/*
 * Shows the given names in a list and closes with OK by the OK button, Enter, or a double click on
 * a chosen name; SelectedAttribute then gives that name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalbeVia.VisualControls.TypeEditors
{
	/// <summary>
	/// Dialog choosing one name from the offered list
	/// </summary>
	public class NamesEditor : Form
	{
		private readonly ListBox listNames;

		public NamesEditor(List<string> names)
		{
			listNames = new ListBox { Dock = DockStyle.Fill };
			// names must not be null; nothing is preselected, so OK without a click leaves the
			// choice empty.
			listNames.Items.AddRange(names.ToArray());
			// A double click closes the dialog only while an item is selected.
			listNames.DoubleClick += (s, e) => { if (listNames.SelectedItem != null) DialogResult = DialogResult.OK; };

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);

			Controls.Add(listNames);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "Выбор";
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Chosen name (empty when nothing is chosen)
		/// </summary>
		public string SelectedAttribute
		{
			get { return listNames.SelectedItem as string ?? string.Empty; }
		}
	}
}
