/*
 * Dialog that rotates the current image through the presenter by the difference between the spin
 * editor's angle and the last applied angle. Apply sends that difference at once and disables
 * itself until the angle is edited again. OK records the all-pages choice. If edits are still
 * unapplied, OK stores the new angle and sets Commit false; otherwise it sets Commit true.
 */
namespace GarroTor
{
// ReSharper disable once CheckNamespace
    using System;
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors;

    public class RotateImageForm : XtraForm
    {
        private Logic.FormPresenter _presenter;
        private bool _commitToAllPages;
        private bool _commit;

        private System.ComponentModel.IContainer components;
        private LabelControl RotateByAngllbl;
        private SpinEdit RotateByAnglSE;
        private SimpleButton AcceptBtn;
        private SimpleButton OKButton;
        private SimpleButton CnclButton;
        private CheckEdit RotateAllPagesCheckEdit;

        public RotateImageForm(Logic.FormPresenter presenter)
        {
            _presenter = presenter;
            InitializeComponent();
        }

        public int SavedAngle
        {
            get
            {
                return _savedAngle;
            }
            set
            {
                _savedAngle = value;
            }
        }
        /// <summary>
        /// Angle already passed to the presenter, used as the base for the next Apply difference.
        /// </summary>
        private int _savedAngle;
        public bool CommitToAllPages
        {
            get
            {
                return _commitToAllPages;
            }
            set
            {
                _commitToAllPages = value;
            }
        }
        public bool Commit
        {
            get
            {
                return _commit;
            }
            set
            {
                _commit = value;
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            CommitToAllPages = RotateAllPagesCheckEdit.Checked;
            // An enabled Apply button means the editor holds an angle not yet sent to the
            // presenter.
            if (AcceptBtn.Enabled)
            {
                SavedAngle = Convert.ToInt16(RotateByAnglSE.Value);
                _commit = false;
            }
            else
                _commit = true;
        }

        private void AcceptBtn_Click(object sender, EventArgs e)
        {
            // Sends only the change since the last Apply. SavedAngle starts at 0, so the default
            // 90 sends 90, and a later 180 sends 180 − 90 = 90.
            _presenter.RotateByAngle(Convert.ToInt32(RotateByAnglSE.Value) - SavedAngle);
            SavedAngle = Convert.ToInt16(RotateByAnglSE.Value);
            AcceptBtn.Enabled = false;
            _commit = true;
        }

        private void RotateByAnglSE_EditValueChanged(object sender, EventArgs e)
        {
            // Any edit makes the shown angle unapplied again.
            AcceptBtn.Enabled = true;
            _commit = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RotateImageForm));
            this.RotateByAngllbl = new LabelControl();
            this.RotateByAnglSE = new SpinEdit();
            this.AcceptBtn = new SimpleButton();
            this.OKButton = new SimpleButton();
            this.CnclButton = new SimpleButton();
            this.RotateAllPagesCheckEdit = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.RotateByAnglSE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RotateAllPagesCheckEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // RotateByAngllbl
            // 
            this.RotateByAngllbl.Location = new System.Drawing.Point(23, 20);
            this.RotateByAngllbl.Name = "RotateByAngllbl";
            this.RotateByAngllbl.Size = new System.Drawing.Size(166, 13);
            this.RotateByAngllbl.TabIndex = 36;
            this.RotateByAngllbl.Text = "Повернуть изображение на угол";
            // 
            // RotateByAnglSE
            // 
            this.RotateByAnglSE.EditValue = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.RotateByAnglSE.Location = new System.Drawing.Point(212, 13);
            this.RotateByAnglSE.Name = "RotateByAnglSE";
            this.RotateByAnglSE.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.RotateByAnglSE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.RotateByAnglSE.Properties.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.DisplayText;
            this.RotateByAnglSE.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.RotateByAnglSE.Properties.IsFloatValue = false;
            this.RotateByAnglSE.Properties.Mask.EditMask = "\\d|\\d\\d|[1-2]\\d\\d|[3][0-5]\\d|[3][6][0]";
            this.RotateByAnglSE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.RotateByAnglSE.Properties.MaxLength = 3;
            this.RotateByAnglSE.Properties.MaxValue = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.RotateByAnglSE.Size = new System.Drawing.Size(62, 20);
            this.RotateByAnglSE.TabIndex = 35;
            this.RotateByAnglSE.EditValueChanged += new System.EventHandler(this.RotateByAnglSE_EditValueChanged);
            // 
            // AcceptBtn
            // 
            this.AcceptBtn.Location = new System.Drawing.Point(199, 90);
            this.AcceptBtn.Name = "AcceptBtn";
            this.AcceptBtn.Size = new System.Drawing.Size(75, 23);
            this.AcceptBtn.TabIndex = 39;
            this.AcceptBtn.Text = "Применить";
            this.AcceptBtn.Click += new System.EventHandler(this.AcceptBtn_Click);
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(37, 90);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 38;
            this.OKButton.Text = "ОК";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CnclButton
            // 
            this.CnclButton.DialogResult = DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(118, 90);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(75, 23);
            this.CnclButton.TabIndex = 37;
            this.CnclButton.Text = "Отмена";
            // 
            // RotateAllPagesCheckEdit
            // 
            this.RotateAllPagesCheckEdit.Location = new System.Drawing.Point(21, 50);
            this.RotateAllPagesCheckEdit.Name = "RotateAllPagesCheckEdit";
            this.RotateAllPagesCheckEdit.Properties.Caption = "Применить ко всем страницам";
            this.RotateAllPagesCheckEdit.Size = new System.Drawing.Size(238, 18);
            this.RotateAllPagesCheckEdit.TabIndex = 41;
            // 
            // RotateImageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 136);
            this.Controls.Add(this.RotateAllPagesCheckEdit);
            this.Controls.Add(this.AcceptBtn);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.RotateByAngllbl);
            this.Controls.Add(this.RotateByAnglSE);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(300, 170);
            this.MinimumSize = new System.Drawing.Size(300, 170);
            this.Name = "RotateImageForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Поворот изображения";
            ((System.ComponentModel.ISupportInitialize)(this.RotateByAnglSE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RotateAllPagesCheckEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
