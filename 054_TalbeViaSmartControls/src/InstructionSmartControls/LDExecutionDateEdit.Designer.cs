namespace TalbeVia.SmartControls.InstructionSmartControls
{
    partial class LDExecutionDateEdit
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LDExecutionDateEdit));
            this.ldPanelControl1 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.LdExecDate = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            this.ldPanelControl2 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.LdExecutionTime = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            this.LdExecTimeType = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            this.LdStartDate = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).BeginInit();
            this.ldPanelControl2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.autoScroll = false;
            this.ldPanelControl1.AutoSize = true;
            this.ldPanelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl1.Controls.Add(this.ldPanelControl2);
            this.ldPanelControl1.Controls.Add(this.LdExecDate);
            this.ldPanelControl1.Controls.Add(this.LdStartDate);
            this.ldPanelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ldPanelControl1.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl1.Name = "ldPanelControl1";
            this.ldPanelControl1.Size = new System.Drawing.Size(185, 96);
            this.ldPanelControl1.TabIndex = 3;
            // 
            // LdExecDate
            // 
            this.LdExecDate.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.LdExecDate.Appearance.Options.UseBackColor = true;
            this.LdExecDate.AutoSearchEnabled = false;
            this.LdExecDate.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("LdExecDate.AutoSearchEntityNames")));
            this.LdExecDate.AutoSearchFilter = null;
            this.LdExecDate.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionExecutionDateAttr;
            this.LdExecDate.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.LdExecDate.CurrentRightReadOnly = false;
            this.LdExecDate.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.LdExecDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.LdExecDate.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdExecDate.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdExecDate.HyperLinkFunctionEnabled = false;
            this.LdExecDate.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.LdExecDate.LeftImageControlEnabled = true;
            this.LdExecDate.LeftImageLocalizationName = "(32) calendar_rus";
            this.LdExecDate.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.Empty;
            this.LdExecDate.LocalizationName = "";
            this.LdExecDate.Location = new System.Drawing.Point(2, 34);
            this.LdExecDate.MaxLength = 0;
            this.LdExecDate.MinimumSize = new System.Drawing.Size(0, 26);
            this.LdExecDate.Name = "LdExecDate";
            this.LdExecDate.NoTextChanged = false;
            this.LdExecDate.ResourceName = "";
            this.LdExecDate.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.DateEdit;
            this.LdExecDate.RightText = "";
            this.LdExecDate.RightValue = null;
            this.LdExecDate.Size = new System.Drawing.Size(181, 30);
            this.LdExecDate.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.LdExecDate.SpaceToLeftBound = 120;
            this.LdExecDate.SpaceToRightBound = 0;
            this.LdExecDate.TabIndex = 3;
            this.LdExecDate.ToolTip = "";
            this.LdExecDate.ToolTipLeftImageControl = "";
            this.LdExecDate.ToolTipRight = "";
            this.LdExecDate.ToolTipTitleLeftImageControl = "";
            // 
            // ldPanelControl2
            // 
            this.ldPanelControl2.autoScroll = false;
            this.ldPanelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl2.Controls.Add(this.LdExecutionTime);
            this.ldPanelControl2.Controls.Add(this.LdExecTimeType);
            this.ldPanelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl2.Location = new System.Drawing.Point(2, 64);
            this.ldPanelControl2.Name = "ldPanelControl2";
            this.ldPanelControl2.Size = new System.Drawing.Size(181, 30);
            this.ldPanelControl2.TabIndex = 4;
            // 
            // LdExecutionTime
            // 
            this.LdExecutionTime.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.LdExecutionTime.Appearance.Options.UseBackColor = true;
            this.LdExecutionTime.AutoSearchEnabled = false;
            this.LdExecutionTime.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("LdExecutionTime.AutoSearchEntityNames")));
            this.LdExecutionTime.AutoSearchFilter = null;
            this.LdExecutionTime.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionExecIntervalAttr;
            this.LdExecutionTime.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.LdExecutionTime.CurrentRightReadOnly = false;
            this.LdExecutionTime.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.LdExecutionTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LdExecutionTime.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdExecutionTime.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdExecutionTime.HyperLinkFunctionEnabled = false;
            this.LdExecutionTime.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.LdExecutionTime.LeftImageControlEnabled = true;
            this.LdExecutionTime.LeftImageLocalizationName = "(32) calendar_rus";
            this.LdExecutionTime.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.Empty;
            this.LdExecutionTime.LocalizationName = "";
            this.LdExecutionTime.Location = new System.Drawing.Point(0, 0);
            this.LdExecutionTime.MaxLength = 4;
            this.LdExecutionTime.MinimumSize = new System.Drawing.Size(0, 26);
            this.LdExecutionTime.Name = "LdExecutionTime";
            this.LdExecutionTime.NoTextChanged = false;
            this.LdExecutionTime.ResourceName = "";
            this.LdExecutionTime.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.LdExecutionTime.RightText = "";
            this.LdExecutionTime.RightValue = null;
            this.LdExecutionTime.Size = new System.Drawing.Size(131, 30);
            this.LdExecutionTime.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.LdExecutionTime.SpaceToLeftBound = 120;
            this.LdExecutionTime.SpaceToRightBound = 0;
            this.LdExecutionTime.TabIndex = 2;
            this.LdExecutionTime.ToolTip = "";
            this.LdExecutionTime.ToolTipLeftImageControl = "";
            this.LdExecutionTime.ToolTipRight = "";
            this.LdExecutionTime.ToolTipTitleLeftImageControl = "";
            // 
            // LdExecTimeType
            // 
            this.LdExecTimeType.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.LdExecTimeType.Appearance.Options.UseBackColor = true;
            this.LdExecTimeType.AutoSearchEnabled = false;
            this.LdExecTimeType.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("LdExecTimeType.AutoSearchEntityNames")));
            this.LdExecTimeType.AutoSearchFilter = null;
            this.LdExecTimeType.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionExecIntervalTypeAttr;
            this.LdExecTimeType.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.LdExecTimeType.CurrentRightReadOnly = false;
            this.LdExecTimeType.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.LdExecTimeType.Dock = System.Windows.Forms.DockStyle.Right;
            this.LdExecTimeType.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdExecTimeType.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdExecTimeType.HyperLinkFunctionEnabled = false;
            this.LdExecTimeType.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.LdExecTimeType.LeftImageControlEnabled = true;
            this.LdExecTimeType.LeftImageLocalizationName = "SymbolInformation";
            this.LdExecTimeType.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.LdExecTimeType.LocalizationName = "";
            this.LdExecTimeType.Location = new System.Drawing.Point(131, 0);
            this.LdExecTimeType.MaximumSize = new System.Drawing.Size(50, 30);
            this.LdExecTimeType.MaxLength = 0;
            this.LdExecTimeType.MinimumSize = new System.Drawing.Size(0, 26);
            this.LdExecTimeType.Name = "LdExecTimeType";
            this.LdExecTimeType.NoTextChanged = false;
            this.LdExecTimeType.ResourceName = "";
            this.LdExecTimeType.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.ComboBoxEdit;
            this.LdExecTimeType.RightText = "";
            this.LdExecTimeType.RightValue = null;
            this.LdExecTimeType.Size = new System.Drawing.Size(50, 30);
            this.LdExecTimeType.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.LdExecTimeType.SpaceToLeftBound = 0;
            this.LdExecTimeType.SpaceToRightBound = 0;
            this.LdExecTimeType.TabIndex = 3;
            this.LdExecTimeType.ToolTip = "";
            this.LdExecTimeType.ToolTipLeftImageControl = "";
            this.LdExecTimeType.ToolTipRight = "cmbExecTimeTypeToolTip";
            this.LdExecTimeType.ToolTipTitleLeftImageControl = "";
            // 
            // LdStartDate
            // 
            this.LdStartDate.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.LdStartDate.Appearance.Options.UseBackColor = true;
            this.LdStartDate.AutoSearchEnabled = false;
            this.LdStartDate.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("LdStartDate.AutoSearchEntityNames")));
            this.LdStartDate.AutoSearchFilter = null;
            this.LdStartDate.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionStartDateAttr;
            this.LdStartDate.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.LdStartDate.CurrentRightReadOnly = false;
            this.LdStartDate.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.LdStartDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.LdStartDate.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdStartDate.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.LdStartDate.HyperLinkFunctionEnabled = false;
            this.LdStartDate.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.LdStartDate.LeftImageControlEnabled = true;
            this.LdStartDate.LeftImageLocalizationName = "(32) calendar_rus";
            this.LdStartDate.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.PictureBox;
            this.LdStartDate.LocalizationName = "";
            this.LdStartDate.Location = new System.Drawing.Point(2, 2);
            this.LdStartDate.MaxLength = 0;
            this.LdStartDate.MinimumSize = new System.Drawing.Size(0, 26);
            this.LdStartDate.Name = "LdStartDate";
            this.LdStartDate.NoTextChanged = false;
            this.LdStartDate.ResourceName = "";
            this.LdStartDate.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.DateEdit;
            this.LdStartDate.RightText = "";
            this.LdStartDate.RightValue = null;
            this.LdStartDate.Size = new System.Drawing.Size(181, 32);
            this.LdStartDate.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.LdStartDate.SpaceToLeftBound = 120;
            this.LdStartDate.SpaceToRightBound = 0;
            this.LdStartDate.TabIndex = 2;
            this.LdStartDate.ToolTip = "";
            this.LdStartDate.ToolTipLeftImageControl = "";
            this.LdStartDate.ToolTipRight = "";
            this.LdStartDate.ToolTipTitleLeftImageControl = "";
            // 
            // LDExecutionDateEdit
            // 
            this.AutoSize = true;
            this.Controls.Add(this.ldPanelControl1);
            this.Name = "LDExecutionDateEdit";
            this.Size = new System.Drawing.Size(185, 96);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).EndInit();
            this.ldPanelControl2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public LDAdvancedInputBox LdExecDate;
        public LDAdvancedInputBox LdExecTimeType;
        public LDAdvancedInputBox LdExecutionTime;
        public LDAdvancedInputBox LdStartDate;
        private VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl1;
        private VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl2;
    }
}
