/*
 * Opens a standard file dialog as soon as the form is shown. If files are chosen, the form then
 * asks with two radio buttons whether to insert them at the start or the end of the document.
 * After OK, the caller reads the file names from OpenDialog and the place from
 * RbFirstPlaceChecked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CustomControls.OS;

namespace CustomControls.Controls
{
    /// <summary>
    /// С какой стороны от диалога выбора файла стоит дополнительная панель.
    /// </summary>
    public enum AddonWindowLocation
    {
        Right = 0,
        Bottom = 1
    }

    /// <summary>
    /// Выбор файлов для вставки и места вставки: в начало или в конец документа.
    /// </summary>
    public class FormOpenFileDialog : Form
    {
        private readonly RadioButton _rbFirstPlace = new RadioButton { Text = "В начало документа", AutoSize = true };
        /// <summary>
        /// The end of the document is the default, so RbFirstPlaceChecked is false unless the user
        /// picks the start.
        /// </summary>
        private readonly RadioButton _rbLastPlace = new RadioButton { Text = "В конец документа", AutoSize = true, Checked = true };

        public FormOpenFileDialog()
        {
            OpenDialog = new OpenFileDialog();
            Text = "Место вставки";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 110);
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
            layout.Controls.Add(_rbFirstPlace);
            layout.Controls.Add(_rbLastPlace);
            // Each button's DialogResult closes the form with that result. AcceptButton and
            // CancelButton map Enter and Esc to them.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            // In a right-to-left flow, the first-added Cancel sits at the right edge with OK to
            // its left.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // The bottom-docked buttons, added last, are laid out first, so the radio panel fills
            // the space above them.
            Controls.Add(layout);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Created in the constructor so the caller can set filters or multiselect before showing
        /// the form and read the chosen files afterwards.
        /// </summary>
        public OpenFileDialog OpenDialog { get; private set; }

        public AddonWindowLocation StartLocation { get; set; }

        public FolderViewMode DefaultViewMode { get; set; }

        public bool RbFirstPlaceChecked
        {
            get { return _rbFirstPlace.Checked; }
        }

        /// <summary>
        /// Сначала выбираются файлы; если выбор отменен, окно закрывается с Cancel.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The file dialog runs once the form is visible, with the form as its owner.
            // Cancelling it closes the form with Cancel, so the caller's ShowDialog returns
            // Cancel.
            if (OpenDialog.ShowDialog(this) != DialogResult.OK)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
    }
}
