namespace TalbeVia.SmartControls
{
    partial class SheafGeneralTab
    {
        private System.ComponentModel.IContainer components = null;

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
            this.txtSourceDocName = new DevExpress.XtraEditors.TextEdit();
            this.chkEditApplyToAny = new DevExpress.XtraEditors.CheckEdit();
            this.lblSourceDoc = new DevExpress.XtraEditors.LabelControl();
            this.cboSheafType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnReverce = new DevExpress.XtraEditors.SimpleButton();
            this.memoEditComment = new DevExpress.XtraEditors.MemoEdit();
            this.panelTop = new DevExpress.XtraEditors.XtraPanel();
            this.lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.lblComment = new DevExpress.XtraEditors.LabelControl();
            this.btnEditTargetRoleName = new DevExpress.XtraEditors.ButtonEdit();
            this.lblSourceDocRole = new DevExpress.XtraEditors.LabelControl();
            this.lblSheafType = new DevExpress.XtraEditors.LabelControl();
            this.lblTargetRole = new DevExpress.XtraEditors.LabelControl();
            this.lblTargetDoc = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.txtSourceDocName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditApplyToAny.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboSheafType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditComment.Properties)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditTargetRoleName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(529, 324);
            // 
            // txtSourceDocName
            // 
            this.txtSourceDocName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSourceDocName.Location = new System.Drawing.Point(7, 42);
            this.txtSourceDocName.Name = "txtSourceDocName";
            this.txtSourceDocName.Properties.ReadOnly = true;
            this.txtSourceDocName.Size = new System.Drawing.Size(513, 20);
            this.txtSourceDocName.TabIndex = 0;
            // 
            // chkEditApplyToAny
            // 
            this.chkEditApplyToAny.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkEditApplyToAny.Location = new System.Drawing.Point(5, 298);
            this.chkEditApplyToAny.Name = "chkEditApplyToAny";
            this.chkEditApplyToAny.Properties.Caption = "chkEditApplyToAny";
            this.chkEditApplyToAny.Size = new System.Drawing.Size(515, 19);
            this.chkEditApplyToAny.TabIndex = 5;
            this.chkEditApplyToAny.Visible = false;
            // 
            // lblSourceDoc
            // 
            this.lblSourceDoc.Location = new System.Drawing.Point(7, 21);
            this.lblSourceDoc.Name = "lblSourceDoc";
            this.lblSourceDoc.Size = new System.Drawing.Size(61, 13);
            this.lblSourceDoc.TabIndex = 0;
            this.lblSourceDoc.Text = "lblSourceDoc";
            // 
            // cboSheafType
            // 
            this.cboSheafType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboSheafType.Location = new System.Drawing.Point(7, 90);
            this.cboSheafType.Name = "cboSheafType";
            this.cboSheafType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cboSheafType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboSheafType.Size = new System.Drawing.Size(472, 20);
            this.cboSheafType.TabIndex = 1;
            this.cboSheafType.SelectedIndexChanged += new System.EventHandler(this.cboSheafType_SelectedIndexChanged);
            // 
            // btnReverce
            // 
            this.btnReverce.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReverce.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnReverce.Location = new System.Drawing.Point(487, 90);
            this.btnReverce.Name = "btnReverce";
            this.btnReverce.Size = new System.Drawing.Size(33, 20);
            this.btnReverce.TabIndex = 2;
            this.btnReverce.Click += new System.EventHandler(this.btnReverce_Click);
            // 
            // memoEditComment
            // 
            this.memoEditComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEditComment.EditValue = "";
            this.memoEditComment.Location = new System.Drawing.Point(7, 201);
            this.memoEditComment.Name = "memoEditComment";
            this.memoEditComment.Properties.MaxLength = 1024;
            this.memoEditComment.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.memoEditComment.Size = new System.Drawing.Size(513, 93);
            this.memoEditComment.TabIndex = 4;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.txtSourceDocName);
            this.panelTop.Controls.Add(this.chkEditApplyToAny);
            this.panelTop.Controls.Add(this.lblSourceDoc);
            this.panelTop.Controls.Add(this.cboSheafType);
            this.panelTop.Controls.Add(this.lblSeparator);
            this.panelTop.Controls.Add(this.btnReverce);
            this.panelTop.Controls.Add(this.memoEditComment);
            this.panelTop.Controls.Add(this.lblComment);
            this.panelTop.Controls.Add(this.btnEditTargetRoleName);
            this.panelTop.Controls.Add(this.lblSourceDocRole);
            this.panelTop.Controls.Add(this.lblSheafType);
            this.panelTop.Controls.Add(this.lblTargetRole);
            this.panelTop.Controls.Add(this.lblTargetDoc);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(529, 324);
            this.panelTop.TabIndex = 16;
            // 
            // lblSeparator
            // 
            this.lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.lblSeparator.Location = new System.Drawing.Point(7, 320);
            this.lblSeparator.Name = "lblSeparator";
            this.lblSeparator.Size = new System.Drawing.Size(513, 1);
            this.lblSeparator.TabIndex = 15;
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(7, 180);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(55, 13);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "lblComment";
            // 
            // btnEditTargetRoleName
            // 
            this.btnEditTargetRoleName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditTargetRoleName.EditValue = "";
            this.btnEditTargetRoleName.Location = new System.Drawing.Point(7, 146);
            this.btnEditTargetRoleName.Name = "btnEditTargetRoleName";
            this.btnEditTargetRoleName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.btnEditTargetRoleName.Size = new System.Drawing.Size(513, 20);
            this.btnEditTargetRoleName.TabIndex = 3;
            this.btnEditTargetRoleName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btnEditTargetRoleName_ButtonClick);
            this.btnEditTargetRoleName.TextChanged += new System.EventHandler(this.btnEditTargetRoleName_TextChanged);
            this.btnEditTargetRoleName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btnEditTargetRoleName_KeyDown);
            this.btnEditTargetRoleName.Validating += new System.ComponentModel.CancelEventHandler(this.btnEditTargetRoleName_Validating);
            // 
            // lblSourceDocRole
            // 
            this.lblSourceDocRole.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSourceDocRole.Location = new System.Drawing.Point(113, 21);
            this.lblSourceDocRole.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblSourceDocRole.Name = "lblSourceDocRole";
            this.lblSourceDocRole.Size = new System.Drawing.Size(82, 13);
            this.lblSourceDocRole.TabIndex = 0;
            this.lblSourceDocRole.Text = "lblSourceDocRole";
            // 
            // lblSheafType
            // 
            this.lblSheafType.Location = new System.Drawing.Point(7, 69);
            this.lblSheafType.Name = "lblSheafType";
            this.lblSheafType.Size = new System.Drawing.Size(62, 13);
            this.lblSheafType.TabIndex = 0;
            this.lblSheafType.Text = "lblSheafType";
            // 
            // lblTargetRole
            // 
            this.lblTargetRole.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTargetRole.Location = new System.Drawing.Point(117, 125);
            this.lblTargetRole.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTargetRole.Name = "lblTargetRole";
            this.lblTargetRole.Size = new System.Drawing.Size(63, 13);
            this.lblTargetRole.TabIndex = 0;
            this.lblTargetRole.Text = "lblTargetRole";
            // 
            // lblTargetDoc
            // 
            this.lblTargetDoc.Location = new System.Drawing.Point(7, 125);
            this.lblTargetDoc.Name = "lblTargetDoc";
            this.lblTargetDoc.Size = new System.Drawing.Size(60, 13);
            this.lblTargetDoc.TabIndex = 0;
            this.lblTargetDoc.Text = "lblTargetDoc";
            // 
            // SheafGeneralTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelTop);
            this.Name = "SheafGeneralTab";
            this.Size = new System.Drawing.Size(529, 324);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtSourceDocName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditApplyToAny.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboSheafType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditComment.Properties)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditTargetRoleName.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.TextEdit txtSourceDocName;
        private DevExpress.XtraEditors.CheckEdit chkEditApplyToAny;
        private DevExpress.XtraEditors.LabelControl lblSourceDoc;
        private DevExpress.XtraEditors.ComboBoxEdit cboSheafType;
        private DevExpress.XtraEditors.SimpleButton btnReverce;
        private DevExpress.XtraEditors.MemoEdit memoEditComment;
        private DevExpress.XtraEditors.XtraPanel panelTop;
        private DevExpress.XtraEditors.LabelControl lblSeparator;
        private DevExpress.XtraEditors.LabelControl lblComment;
        private DevExpress.XtraEditors.LabelControl lblSourceDocRole;
        private DevExpress.XtraEditors.LabelControl lblSheafType;
        private DevExpress.XtraEditors.LabelControl lblTargetRole;
        private DevExpress.XtraEditors.LabelControl lblTargetDoc;
        public DevExpress.XtraEditors.ButtonEdit btnEditTargetRoleName;
    }
}
