namespace TalbeVia.SmartControls {
    partial class PropertiesPortalTab {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов
        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.ccbFileStatuses = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.ccbDocumentStates = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
            this.groupBoxPublishingConditions = new DevExpress.XtraEditors.GroupControl();
            this.lblFileStatuses = new DevExpress.XtraEditors.LabelControl();
            this.lblDocumentStates = new DevExpress.XtraEditors.LabelControl();
            this.chbPublishing = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbFileStatuses.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbDocumentStates.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxPublishingConditions)).BeginInit();
            this.groupBoxPublishingConditions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chbPublishing.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ccbFileStatuses
            // 
            this.ccbFileStatuses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ccbFileStatuses.Location = new System.Drawing.Point(5, 89);
            this.ccbFileStatuses.Name = "ccbFileStatuses";
            this.ccbFileStatuses.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ccbFileStatuses.Size = new System.Drawing.Size(334, 20);
            this.ccbFileStatuses.TabIndex = 4;
            // 
            // ccbDocumentStates
            // 
            this.ccbDocumentStates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ccbDocumentStates.EditValue = "";
            this.ccbDocumentStates.Location = new System.Drawing.Point(5, 44);
            this.ccbDocumentStates.Name = "ccbDocumentStates";
            this.ccbDocumentStates.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ccbDocumentStates.Size = new System.Drawing.Size(334, 20);
            this.ccbDocumentStates.TabIndex = 3;
            // 
            // pnlHolder
            // 
            this.pnlHolder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHolder.Controls.Add(this.groupBoxPublishingConditions);
            this.pnlHolder.Controls.Add(this.chbPublishing);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(350, 400);
            this.pnlHolder.TabIndex = 3;
            // 
            // groupBoxPublishingConditions
            // 
            this.groupBoxPublishingConditions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPublishingConditions.Controls.Add(this.lblFileStatuses);
            this.groupBoxPublishingConditions.Controls.Add(this.lblDocumentStates);
            this.groupBoxPublishingConditions.Controls.Add(this.ccbFileStatuses);
            this.groupBoxPublishingConditions.Controls.Add(this.ccbDocumentStates);
            this.groupBoxPublishingConditions.Location = new System.Drawing.Point(3, 26);
            this.groupBoxPublishingConditions.Name = "groupBoxPublishingConditions";
            this.groupBoxPublishingConditions.Size = new System.Drawing.Size(344, 114);
            this.groupBoxPublishingConditions.TabIndex = 4;
            this.groupBoxPublishingConditions.Text = "groupBoxPublishingConditions";
            // 
            // lblFileStatuses
            // 
            this.lblFileStatuses.Location = new System.Drawing.Point(5, 70);
            this.lblFileStatuses.Name = "lblFileStatuses";
            this.lblFileStatuses.Size = new System.Drawing.Size(68, 13);
            this.lblFileStatuses.TabIndex = 6;
            this.lblFileStatuses.Text = "lblFileStatuses";
            // 
            // lblDocumentStates
            // 
            this.lblDocumentStates.Location = new System.Drawing.Point(5, 25);
            this.lblDocumentStates.Name = "lblDocumentStates";
            this.lblDocumentStates.Size = new System.Drawing.Size(89, 13);
            this.lblDocumentStates.TabIndex = 5;
            this.lblDocumentStates.Text = "lblDocumentStates";
            // 
            // chbPublishing
            // 
            this.chbPublishing.Location = new System.Drawing.Point(3, 3);
            this.chbPublishing.Name = "chbPublishing";
            this.chbPublishing.Properties.AutoWidth = true;
            this.chbPublishing.Properties.Caption = "chbPublishing";
            this.chbPublishing.Size = new System.Drawing.Size(87, 19);
            this.chbPublishing.TabIndex = 3;
            this.chbPublishing.CheckedChanged += new System.EventHandler(this.chbPublishing_CheckedChanged);
            // 
            // PropertiesPortalTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pnlHolder);
            this.Name = "PropertiesPortalTab";
            this.Size = new System.Drawing.Size(350, 400);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ccbFileStatuses.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbDocumentStates.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxPublishingConditions)).EndInit();
            this.groupBoxPublishingConditions.ResumeLayout(false);
            this.groupBoxPublishingConditions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chbPublishing.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private DevExpress.XtraEditors.PanelControl pnlHolder;
        private DevExpress.XtraEditors.CheckedComboBoxEdit ccbDocumentStates;
        private DevExpress.XtraEditors.CheckedComboBoxEdit ccbFileStatuses;
        private DevExpress.XtraEditors.CheckEdit chbPublishing;
        private DevExpress.XtraEditors.GroupControl groupBoxPublishingConditions;
        private DevExpress.XtraEditors.LabelControl lblDocumentStates;
        private DevExpress.XtraEditors.LabelControl lblFileStatuses;

    }
}
