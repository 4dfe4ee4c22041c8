/*
 * Shows the progress of a batch card compilation. A DataTable built in the constructor backs a
 * DevExpress grid, with one row per card holding its name, version, a status icon and two hidden
 * lookup columns. Callers load the list through UploadCards, then report progress through AddText
 * and EditRow. Each of these methods re-invokes itself on the UI thread when called from another
 * thread. The button, or a direct call to Hide, sets IsCanceled, disables the button and sets
 * DialogResult, which ends a ShowDialog call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.GuiBase;

namespace TalbeVia.Designer.Host.CardPackageHandler
{
    public partial class WaitForm : Form
    {
        /// <summary>
        /// The single table behind the grid. Its column order must match the index-based setup in
        /// DataGridViewInitialization and the positional values in AddRow.
        /// </summary>
        private DataTable _processData;
        /// <summary>
        /// Captions are read once per form instance from the "FormsGroup" resource section.
        /// </summary>
        private readonly string _cardName = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardName");
        private readonly string _cardVersion = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardVersion");
        private readonly string _cardStatus = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardStatus");
        private readonly string _cardOther = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardOther");
        private readonly string _cardId = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardId");

        /// <summary>
        /// Set by Hide, whether Hide is called by the button or by other code; nothing in this
        /// class resets it.
        /// </summary>
        public bool IsCanceled { get; set; }

        public WaitForm()
        {
            InitializeComponent();
            lblMessage.Text = string.Empty;
            lblMessage.Font = new Font(lblMessage.Font, FontStyle.Bold);
            // The table must exist before DataGridViewInitialization populates the grid columns
            // from it.
            DataGridViewSourceInitialization();
            DataGridViewInitialization();
            // The handler calls this class's Hide, so the form ends through DialogResult and does
            // not merely become invisible.
            btnCancel.Click += (sender, e) =>
            {
                Hide();
            };
            btnCancel.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnCancel");
        }

        /// <summary>
        /// From a worker thread, the same call is run synchronously on the grid's thread through
        /// Invoke, and this invocation returns after it finishes.
        /// </summary>
        public void UploadCards(IEnumerable<PackageItem> cards)
        {
            Action del = () => UploadCards(cards);
            if (dgvCardCompilation.InvokeRequired)
            {
                dgvCardCompilation.Invoke(del);
                return;
            }
            foreach (var card in cards)
            {
                AddRow(card);
            }
            // Binds the grid to the filled table; a repeated call appends further rows to the same
            // table.
            dgvCardCompilation.DataSource = _processData;
        }

        public void AddText(string text)
        {
            Action del = () => AddText(text);
            if (lblMessage.InvokeRequired)
            {
                lblMessage.Invoke(del);
                return;
            }
            lblMessage.Text = text;
        }

        /// <summary>
        /// Does not marshal to the UI thread itself and relies on UploadCards having done so.
        /// Values are positional, and EntityName is written to both cardName and the hidden tag
        /// column.
        /// </summary>
        public void AddRow(PackageItem card)
        {
            _processData.Rows.Add(card.Card.EntityName,
                card.Card.AssemblyVersion.ToString(), card.Status,
                card.Card.EntityName, card.Card.ID);
        }

        /// <summary>
        /// Matches a row by both hidden tag and ID, compared as strings. For example, a card named
        /// "Invoice" with ID 42 matches the row whose tag is "Invoice" and whose ID is "42".
        /// </summary>
        public void EditRow(PackageItem card)
        {
            Action del = () => EditRow(card);
            if (dgvCardCompilation.InvokeRequired)
            {
                dgvCardCompilation.Invoke(del);
                return;
            }
            DataRow row = null;
            foreach (DataRow item in _processData.Rows)
            {
                if (item["tag"].ToString() == card.Card.EntityName && item["ID"].ToString() == card.Card.ID.ToString())
                {
                    row = item;
                    break;
                }
            }
            SetStatus(row, card.Status);
        }

        private void SetStatus(DataRow row, Status newStatus)
        {
            // Stored as an int so that the image combo box item with the same value supplies the
            // row's icon.
            row["status"] = (int)newStatus;
        }

        public void Hide()
        {
            // Runs on the UI thread. Disabling the button blocks a second press, and setting
            // DialogResult closes a modal dialog.
            Action del = () => Hide();
            if (dgvCardCompilation.InvokeRequired)
            {
                dgvCardCompilation.Invoke(del);
                return;
            }
            IsCanceled = true;
            btnCancel.Enabled = false;
            DialogResult = DialogResult.OK;
        }

        private void DataGridViewInitialization()
        {
            // PopulateColumns builds the columns from the table, so indexes 0 to 4 follow the
            // table's column order.
            var view = dgvCardCompilation.MainView as GridView;
            view.PopulateColumns(_processData);
            view.OptionsSelection.EnableAppearanceFocusedCell = false;
            view.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;

            view.Columns[0].Caption = _cardName;
            view.Columns[1].Caption = _cardVersion;
            view.Columns[2].Caption = _cardStatus;
            // Only the Name is set for the two hidden columns; their Caption is left as is.
            view.Columns[3].Name = _cardOther;
            view.Columns[4].Name = _cardId;
            view.Columns[0].FieldName = "cardName";
            view.Columns[1].FieldName = "version";
            view.Columns[2].FieldName = "status";
            view.Columns[3].FieldName = "tag";
            view.Columns[4].FieldName = "ID";
            view.BestFitColumns();
            // Each Status value maps to an image by its index in the collection: Error to 0,
            // Compiled to 1, Proceed to 2 and NotRunned to 3. Adding the images in another order
            // would show the wrong icons.
            var cmbStatus =
                dgvCardCompilation.RepositoryItems.Add("ImageComboBoxEdit") as RepositoryItemImageComboBox;
            var img = new ImageCollection();
            img.AddImage(TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", "ErrorCard", new Size(16, 16)));
            img.AddImage(TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", "Compiled", new Size(16, 16)));
            img.AddImage(TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", "Proceed", new Size(16, 16)));
            img.AddImage(TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", "Notrunned", new Size(16, 16)));
            cmbStatus.SmallImages = img;
            cmbStatus.Items.Add(new ImageComboBoxItem("error", (int)Status.Error, 0));
            cmbStatus.Items.Add(new ImageComboBoxItem("ok", (int)Status.Compiled, 1));
            cmbStatus.Items.Add(new ImageComboBoxItem("processing", (int)Status.Proceed, 2));
            cmbStatus.Items.Add(new ImageComboBoxItem("notRunned", (int)Status.NotRunned, 3));
            cmbStatus.GlyphAlignment = HorzAlignment.Center;
            // Looked up by the field name assigned above, not by the column index.
            view.Columns["status"].ColumnEdit = cmbStatus;
            view.Columns["status"].ShowButtonMode = ShowButtonModeEnum.ShowOnlyInEditor;
            // The tag and ID columns are kept only for the lookup in EditRow.
            view.Columns[3].Visible = false;
            view.Columns[4].Visible = false;
            view.OptionsBehavior.Editable = false;
            view.OptionsView.ShowGroupPanel = false;
            view.GroupPanelText = string.Empty;
            view.Columns[0].OptionsColumn.AllowGroup = DefaultBoolean.False;
            view.Columns[0].OptionsColumn.AllowMove = false;
            view.Columns[1].OptionsColumn.AllowGroup = DefaultBoolean.False;
            view.Columns[1].OptionsColumn.AllowMove = false;
            view.Columns[2].OptionsColumn.AllowGroup = DefaultBoolean.False;
            view.Columns[2].OptionsColumn.AllowMove = false;
            view.Columns[3].OptionsColumn.AllowGroup = DefaultBoolean.False;
            view.Columns[3].OptionsColumn.AllowMove = false;
            view.Columns[4].OptionsColumn.AllowGroup = DefaultBoolean.False;
            view.Columns[4].OptionsColumn.AllowMove = false;
        }

        private void DataGridViewSourceInitialization()
        {
            _processData = new DataTable();
            // Only status is typed as int. The other columns default to string, which is why
            // EditRow compares through ToString.
            _processData.Columns.AddRange(new[]
            {
                new DataColumn("cardName"),
                new DataColumn("version"),
                new DataColumn("status", typeof (int)),
                new DataColumn("tag"),
                new DataColumn("ID")
            });
        }

        public void ChangeExitButtonText()
        {
            Action del = () => ChangeExitButtonText();
            if (btnCancel.InvokeRequired)
            {
                btnCancel.Invoke(del);
                return;
            }
            // Any text other than the localized cancel string, including the OK text, switches the
            // caption back to cancel. Calling this twice therefore restores the original caption.
            if (btnCancel.Text == TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnCancel"))
            {
                btnCancel.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnOK");
            }
            else
            {
                btnCancel.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnCancel");
            }
        }
    }
}
