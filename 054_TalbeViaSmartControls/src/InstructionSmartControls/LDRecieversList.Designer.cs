namespace TalbeVia.SmartControls.InstructionSmartControls
{
    partial class LDRecieversList
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider executiveValidationProvider;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.executiveValidationProvider = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ldButtonEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldComboBoxEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldMemoEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldHyperLinkEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1.Properties)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldButton1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.executiveValidationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ldButtonEdit1
            // 
            this.ldButtonEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ldButtonEdit1.Properties.Appearance.Options.UseBackColor = true;
            // 
            // ldSimpleButton1
            // 
            this.ldSimpleButton1.Appearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldSimpleButton1.Appearance.Options.UseBorderColor = true;
            // 
            // ldDateEdit1
            // 
            this.ldDateEdit1.EditValue = null;
            this.ldDateEdit1.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ldDateEdit1.Properties.DisplayFormat.FormatString = "dd.MM.yyyy HH:mm";
            this.ldDateEdit1.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ldDateEdit1.Properties.EditFormat.FormatString = "dd.MM.yyyy HH:mm";
            this.ldDateEdit1.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ldDateEdit1.Properties.Mask.EditMask = "dd.MM.yyyy HH:mm";
            // 
            // ldLabelControl2
            // 
            this.ldLabelControl2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ldLabelControl2.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.ldLabelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            // 
            // ldHyperLinkEdit1
            // 
            this.ldHyperLinkEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ldHyperLinkEdit1.Properties.Appearance.Options.UseBackColor = true;
            // 
            // ldPanelControl1
            // 
            this.executiveValidationProvider.SetIconAlignment(this.ldPanelControl1, System.Windows.Forms.ErrorIconAlignment.TopLeft);
            this.ldPanelControl1.Properties.Appearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldPanelControl1.Properties.Appearance.Options.UseBorderColor = true;
            this.ldPanelControl1.Properties.AppearanceReadOnly.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldPanelControl1.Properties.AppearanceReadOnly.Options.UseBorderColor = true;
            this.ldPanelControl1.Properties.ReadOnly = true;
            this.ldPanelControl1.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.ldPanelControl1.Controls.SetChildIndex(this.ldPanel1, 0);
            this.ldPanelControl1.Controls.SetChildIndex(this.ldButton1, 0);
            // 
            // ldButton1
            // 
            this.ldButton1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ldButton1.Properties.Appearance.Options.UseBackColor = true;
            // 
            // ldPanel1
            // 
            this.ldPanel1.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.ldPanel1.Appearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldPanel1.Appearance.Options.UseBackColor = true;
            this.ldPanel1.Appearance.Options.UseBorderColor = true;
            this.ldPanel1.Location = new System.Drawing.Point(1, 1);
            // 
            // executiveValidationProvider
            // 
            this.executiveValidationProvider.ValidationMode = DevExpress.XtraEditors.DXErrorProvider.ValidationMode.Manual;
            // 
            // LDRecieversList
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.Appearance.Options.UseBackColor = true;
            this.Name = "LDRecieversList";
            ((System.ComponentModel.ISupportInitialize)(this.ldButtonEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldComboBoxEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldMemoEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldHyperLinkEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldButton1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.executiveValidationProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
