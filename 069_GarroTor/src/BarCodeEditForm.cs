/*
 * Dialog for editing one barcode's value and format. The constructor fills the format list from
 * the Barcode1DReaderType enum and preloads the given value and type. Save and Clear both close
 * with DialogResult.OK, so the caller tells them apart by DeleteBarCode, which only the Clear
 * click sets. Each change handler enables or disables Save and Clear based only on whether its own
 * field is non-empty.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using GdPicture10;

namespace GarroTor
{
    public class BarCodeEditForm : Form
    {
        MainForm _mainform;
        private System.ComponentModel.IContainer components;
        private LabelControl BarCodeValueLbl;
        private LabelControl BarCodeTypeLbl;
        private SimpleButton ClearBtn;
        private SimpleButton SaveBtn;
        private SimpleButton CancelBtn;
        public TextEdit BarCodeValueTE;
        public ComboBoxEdit cBoxEditBarCodeTypes;

        /// <summary>
        /// Reset to false at the end of the constructor. True after closing means Clear was
        /// pressed, so the caller should remove the barcode rather than store the edited one.
        /// </summary>
        public bool DeleteBarCode { get; set; }

        public BarCodeEditForm(string barCodeValue, string barCodeType)
        {
            InitializeComponent();
            var list = CreateTypeList();
            cBoxEditBarCodeTypes.Properties.Items.AddRange(list);
            // An empty incoming value starts with Save and Clear disabled, leaving Cancel usable
            // until something is entered.
            if (string.IsNullOrEmpty(barCodeValue))
            {
                ClearBtn.Enabled = false;
                SaveBtn.Enabled = false;
            }
            BarCodeValueTE.Text = barCodeValue;
            cBoxEditBarCodeTypes.Text = barCodeType;
            DeleteBarCode = false;
        }

        private void ClearBtn_Click(object sender, System.EventArgs e)
        {
            DeleteBarCode = true;
        }

        public System.Collections.Generic.List<string> CreateTypeList()
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // Skips the None member and drops the first 15 characters of each name, which is the
            // length of the "Barcode1DReader" prefix in Barcode1DReaderNone. A name shorter than
            // 15 characters would make Substring throw.
            foreach (string item in System.Enum.GetNames(typeof(Barcode1DReaderType)))
                if (item != Barcode1DReaderType.Barcode1DReaderNone.ToString())
                    list.Add(item.Substring(15));
            return list;
        }

        private void cBoxEditBarCodeTypes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(cBoxEditBarCodeTypes.Text))
            {
                ClearBtn.Enabled = true;
                SaveBtn.Enabled = true;
            }
            else
            {
                ClearBtn.Enabled = false;
                SaveBtn.Enabled = false;
            }
        }

        private void BarCodeValueTE_EditValueChanged(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(BarCodeValueTE.Text))
            {
                ClearBtn.Enabled = true;
                SaveBtn.Enabled = true;
            }
            else
            {
                ClearBtn.Enabled = false;
                SaveBtn.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            BarCodeValueLbl = new LabelControl();
            BarCodeTypeLbl = new LabelControl();
            BarCodeValueTE = new TextEdit();
            ClearBtn = new SimpleButton();
            SaveBtn = new SimpleButton();
            CancelBtn = new SimpleButton();
            cBoxEditBarCodeTypes = new ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)BarCodeValueTE.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cBoxEditBarCodeTypes.Properties).BeginInit();
            SuspendLayout();

            BarCodeValueLbl.Location = new System.Drawing.Point(13, 13);
            BarCodeValueLbl.Name = "BarCodeValueLbl";
            BarCodeValueLbl.Size = new System.Drawing.Size(112, 13);
            BarCodeValueLbl.TabIndex = 0;
            BarCodeValueLbl.Text = "Значение штрих-кода";

            BarCodeTypeLbl.Location = new System.Drawing.Point(13, 49);
            BarCodeTypeLbl.Name = "BarCodeTypeLbl";
            BarCodeTypeLbl.Size = new System.Drawing.Size(102, 13);
            BarCodeTypeLbl.TabIndex = 1;
            BarCodeTypeLbl.Text = "Формат штрих-кода";

            BarCodeValueTE.Location = new System.Drawing.Point(131, 10);
            BarCodeValueTE.Name = "BarCodeValueTE";
            BarCodeValueTE.Size = new System.Drawing.Size(120, 20);
            BarCodeValueTE.TabIndex = 2;
            BarCodeValueTE.EditValueChanged += BarCodeValueTE_EditValueChanged;

            ClearBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ClearBtn.DialogResult = DialogResult.OK;
            ClearBtn.Location = new System.Drawing.Point(13, 84);
            ClearBtn.Name = "ClearBtn";
            ClearBtn.Size = new System.Drawing.Size(75, 23);
            ClearBtn.TabIndex = 4;
            ClearBtn.Text = "Очистить";
            ClearBtn.Click += ClearBtn_Click;

            SaveBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            SaveBtn.DialogResult = DialogResult.OK;
            SaveBtn.Location = new System.Drawing.Point(94, 84);
            SaveBtn.Name = "SaveBtn";
            SaveBtn.Size = new System.Drawing.Size(75, 23);
            SaveBtn.TabIndex = 5;
            SaveBtn.Text = "Сохранить";

            CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new System.Drawing.Point(176, 84);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new System.Drawing.Size(75, 23);
            CancelBtn.TabIndex = 6;
            CancelBtn.Text = "Отмена";

            cBoxEditBarCodeTypes.Location = new System.Drawing.Point(131, 46);
            cBoxEditBarCodeTypes.Name = "cBoxEditBarCodeTypes";
            cBoxEditBarCodeTypes.Properties.Buttons.AddRange(new[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
            });
            cBoxEditBarCodeTypes.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            cBoxEditBarCodeTypes.Size = new System.Drawing.Size(120, 20);
            cBoxEditBarCodeTypes.TabIndex = 7;
            cBoxEditBarCodeTypes.SelectedIndexChanged += cBoxEditBarCodeTypes_SelectedIndexChanged;

            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(272, 121);
            Controls.Add(cBoxEditBarCodeTypes);
            Controls.Add(CancelBtn);
            Controls.Add(SaveBtn);
            Controls.Add(ClearBtn);
            Controls.Add(BarCodeValueTE);
            Controls.Add(BarCodeTypeLbl);
            Controls.Add(BarCodeValueLbl);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BarCodeEditForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Редактирование штрих-кода";
            ((System.ComponentModel.ISupportInitialize)BarCodeValueTE.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cBoxEditBarCodeTypes.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
