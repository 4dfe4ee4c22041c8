using System.Collections.Generic;
using System.Windows.Forms;

namespace TalbeVia.VisualControls.TypeEditors
{
    /// <summary>
    /// Диалог выбора типа адресата, которого еще нет в списке видимых типов.
    /// </summary>
    public class AddresseeTypeEditorForm : Form
    {
        private readonly ListBox _types = new ListBox();

        public AddresseeTypeEditorForm(List<string> showTypes)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            _types.Dock = DockStyle.Fill;
            _types.Items.AddRange(showTypes.ToArray());
            if (_types.Items.Count > 0)
            {
                _types.SelectedIndex = 0;
            }
            // Double click on a type chooses it.
            _types.DoubleClick += (s, e) => { if (_types.SelectedItem != null) DialogResult = DialogResult.OK; };
            Controls.Add(_types);
            Controls.Add(cancel);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
        }

        /// <summary>
        /// Выбранный тип (имя значения TypesReceiver), null, если ничего не выбрано.
        /// </summary>
        public string SelectedType
        {
            get { return _types.SelectedItem as string; }
        }
    }
}
