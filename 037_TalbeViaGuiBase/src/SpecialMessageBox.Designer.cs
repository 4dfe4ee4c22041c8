namespace TalbeVia.GuiBase
{
    partial class SpecialMessageBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.iconBox = new System.Windows.Forms.PictureBox();
            this.btnYes = new DevExpress.XtraEditors.SimpleButton();
            this.memEditText = new DevExpress.XtraEditors.MemoEdit();
            this.btnNo = new DevExpress.XtraEditors.SimpleButton();
            this.memoEditDetails = new DevExpress.XtraEditors.MemoEdit();
            this.logicSwitch = new DevExpress.XtraEditors.CheckEdit();
            this.expandTextLabel = new DevExpress.XtraEditors.LabelControl();
            this.messageTitle = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memEditText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditDetails.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logicSwitch.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(308, 217);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // iconBox
            // 
            this.iconBox.Location = new System.Drawing.Point(12, 12);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new System.Drawing.Size(42, 38);
            this.iconBox.TabIndex = 2;
            this.iconBox.TabStop = false;
            this.iconBox.Paint += new System.Windows.Forms.PaintEventHandler(this.iconBox_Paint);
            // 
            // btnYes
            // 
            this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnYes.Location = new System.Drawing.Point(144, 217);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 23);
            this.btnYes.TabIndex = 1;
            this.btnYes.Text = "btnYes";
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // memEditText
            // 
            this.memEditText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memEditText.EditValue = "";
            this.memEditText.Location = new System.Drawing.Point(60, 12);
            this.memEditText.Name = "memEditText";
            this.memEditText.Properties.Appearance.Options.UseTextOptions = true;
            this.memEditText.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.memEditText.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.memEditText.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.memEditText.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.memEditText.Properties.ReadOnly = true;
            this.memEditText.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.memEditText.Size = new System.Drawing.Size(322, 38);
            this.memEditText.TabIndex = 112;
            this.memEditText.UseOptimizedRendering = true;
            // 
            // btnNo
            // 
            this.btnNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnNo.Location = new System.Drawing.Point(227, 217);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(75, 23);
            this.btnNo.TabIndex = 113;
            this.btnNo.Text = "btnNo";
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // memoEditDetails
            // 
            this.memoEditDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEditDetails.CausesValidation = false;
            this.memoEditDetails.EditValue = "";
            this.memoEditDetails.Location = new System.Drawing.Point(12, 84);
            this.memoEditDetails.Name = "memoEditDetails";
            this.memoEditDetails.Properties.Appearance.Options.UseTextOptions = true;
            this.memoEditDetails.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.memoEditDetails.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.memoEditDetails.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.memoEditDetails.Properties.ReadOnly = true;
            this.memoEditDetails.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.memoEditDetails.Size = new System.Drawing.Size(371, 126);
            this.memoEditDetails.TabIndex = 114;
            this.memoEditDetails.UseOptimizedRendering = true;
            // 
            // logicSwitch
            // 
            this.logicSwitch.Location = new System.Drawing.Point(13, 219);
            this.logicSwitch.Name = "logicSwitch";
            this.logicSwitch.Properties.Caption = "logicSwitch";
            this.logicSwitch.Size = new System.Drawing.Size(123, 19);
            this.logicSwitch.TabIndex = 115;
            this.logicSwitch.CheckedChanged += new System.EventHandler(this.logicSwitch_CheckedChanged);
            // 
            // expandTextLabel
            // 
            this.expandTextLabel.AutoEllipsis = true;
            this.expandTextLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.expandTextLabel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.expandTextLabel.Location = new System.Drawing.Point(14, 87);
            this.expandTextLabel.Name = "expandTextLabel";
            this.expandTextLabel.Size = new System.Drawing.Size(371, 13);
            this.expandTextLabel.TabIndex = 116;
            this.expandTextLabel.Text = "labelControl1";
            this.expandTextLabel.Visible = false;
            // 
            // messageTitle
            // 
            this.messageTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.messageTitle.Location = new System.Drawing.Point(12, 57);
            this.messageTitle.Name = "messageTitle";
            this.messageTitle.Size = new System.Drawing.Size(49, 13);
            this.messageTitle.TabIndex = 117;
            this.messageTitle.Text = "titleText";
            // 
            // SpecialMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 250);
            this.Controls.Add(this.messageTitle);
            this.Controls.Add(this.expandTextLabel);
            this.Controls.Add(this.logicSwitch);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.memoEditDetails);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.memEditText);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 190);
            this.Name = "SpecialMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SpecialMessageBox";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SpecialMessageBox_FormClosed);
            this.Shown += new System.EventHandler(this.SpecialMessageBox_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memEditText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditDetails.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logicSwitch.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnYes;
        private DevExpress.XtraEditors.SimpleButton btnNo;
        private System.Windows.Forms.PictureBox iconBox;
        private DevExpress.XtraEditors.MemoEdit memEditText;
        private DevExpress.XtraEditors.MemoEdit memoEditDetails;
        private DevExpress.XtraEditors.CheckEdit logicSwitch;
        private DevExpress.XtraEditors.LabelControl expandTextLabel;
        private DevExpress.XtraEditors.LabelControl messageTitle;
    }
}
