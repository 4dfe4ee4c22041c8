using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Resources;
using TalbeVia.VisualControls;

namespace TalbeVia.SmartControls
{
    partial class MailRuleGeneralTab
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailRuleGeneralTab));
            this.txtRuleName = new DevExpress.XtraEditors.TextEdit();
            this.lblRuleName = new DevExpress.XtraEditors.LabelControl();
            this.panelTop = new System.Windows.Forms.Panel();
            this.btnRemoveRow = new System.Windows.Forms.Button();
            this.btnAddRow = new System.Windows.Forms.Button();
            this.rbExecuteNewOnly = new TalbeVia.VisualControls.TalbeViaRadioButton();
            this.rbExecuteNewAndInbox = new TalbeVia.VisualControls.TalbeViaRadioButton();
            this.lblConditions = new DevExpress.XtraEditors.LabelControl();
            this.btnRuleFolder = new DevExpress.XtraEditors.ButtonEdit();
            this.lblMoveRuleToFolder = new DevExpress.XtraEditors.LabelControl();
            this.lblExecuteRule = new DevExpress.XtraEditors.LabelControl();
            this.gridConditions = new TalbeVia.SmartControls.MailRuleConditionGrid();
            ((System.ComponentModel.ISupportInitialize)(this.txtRuleName.Properties)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRuleFolder.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(529, 355);
            // 
            // txtRuleName
            // 
            this.txtRuleName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRuleName.Location = new System.Drawing.Point(7, 42);
            this.txtRuleName.Name = "txtRuleName";
            this.txtRuleName.Properties.MaxLength = 256;
            this.txtRuleName.Size = new System.Drawing.Size(513, 20);
            this.txtRuleName.TabIndex = 0;
            this.txtRuleName.TextChanged += new System.EventHandler(this.txtRuleName_TextChanged);
            // 
            // lblRuleName
            // 
            this.lblRuleName.Location = new System.Drawing.Point(7, 23);
            this.lblRuleName.Name = "lblRuleName";
            this.lblRuleName.Size = new System.Drawing.Size(58, 13);
            this.lblRuleName.TabIndex = 0;
            this.lblRuleName.Text = "lblRuleName";
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.btnRemoveRow);
            this.panelTop.Controls.Add(this.btnAddRow);
            this.panelTop.Controls.Add(this.rbExecuteNewOnly);
            this.panelTop.Controls.Add(this.rbExecuteNewAndInbox);
            this.panelTop.Controls.Add(this.lblConditions);
            this.panelTop.Controls.Add(this.btnRuleFolder);
            this.panelTop.Controls.Add(this.lblMoveRuleToFolder);
            this.panelTop.Controls.Add(this.lblExecuteRule);
            this.panelTop.Controls.Add(this.gridConditions);
            this.panelTop.Controls.Add(this.txtRuleName);
            this.panelTop.Controls.Add(this.lblRuleName);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(529, 355);
            this.panelTop.TabIndex = 16;
            // 
            // btnRemoveRow
            // 
            this.btnRemoveRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveRow.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRemoveRow.BackgroundImage")));
            this.btnRemoveRow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRemoveRow.Location = new System.Drawing.Point(496, 159);
            this.btnRemoveRow.Name = "btnRemoveRow";
            this.btnRemoveRow.Size = new System.Drawing.Size(24, 24);
            this.btnRemoveRow.TabIndex = 5;
            this.btnRemoveRow.UseVisualStyleBackColor = true;
            this.btnRemoveRow.Click += new System.EventHandler(this.btnRemoveRow_Click);
            // 
            // btnAddRow
            // 
            this.btnAddRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddRow.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAddRow.BackgroundImage")));
            this.btnAddRow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnAddRow.Location = new System.Drawing.Point(466, 159);
            this.btnAddRow.Name = "btnAddRow";
            this.btnAddRow.Size = new System.Drawing.Size(24, 24);
            this.btnAddRow.TabIndex = 4;
            this.btnAddRow.UseVisualStyleBackColor = true;
            this.btnAddRow.Click += new System.EventHandler(this.btnAddRow_Click);
            // 
            // rbExecuteNewOnly
            // 
            this.rbExecuteNewOnly.AutoSize = true;
            this.rbExecuteNewOnly.Checked = true;
            this.rbExecuteNewOnly.Location = new System.Drawing.Point(16, 111);
            this.rbExecuteNewOnly.Name = "rbExecuteNewOnly";
            this.rbExecuteNewOnly.Size = new System.Drawing.Size(116, 17);
            this.rbExecuteNewOnly.TabIndex = 2;
            this.rbExecuteNewOnly.TabStop = true;
            this.rbExecuteNewOnly.Text = "rbExecuteNewOnly";
            this.rbExecuteNewOnly.UseVisualStyleBackColor = true;
            // 
            // rbExecuteNewAndInbox
            // 
            this.rbExecuteNewAndInbox.AutoSize = true;
            this.rbExecuteNewAndInbox.Location = new System.Drawing.Point(16, 88);
            this.rbExecuteNewAndInbox.Name = "rbExecuteNewAndInbox";
            this.rbExecuteNewAndInbox.Size = new System.Drawing.Size(140, 17);
            this.rbExecuteNewAndInbox.TabIndex = 1;
            this.rbExecuteNewAndInbox.TabStop = true;
            this.rbExecuteNewAndInbox.Text = "rbExecuteNewAndInbox";
            this.rbExecuteNewAndInbox.UseVisualStyleBackColor = true;
            // 
            // lblConditions
            // 
            this.lblConditions.Location = new System.Drawing.Point(7, 165);
            this.lblConditions.Name = "lblConditions";
            this.lblConditions.Size = new System.Drawing.Size(60, 13);
            this.lblConditions.TabIndex = 21;
            this.lblConditions.Text = "lblConditions";
            // 
            // btnRuleFolder
            // 
            this.btnRuleFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRuleFolder.Location = new System.Drawing.Point(179, 131);

            this.btnRuleFolder.Name = "btnRuleFolder";
            this.btnRuleFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.btnRuleFolder.Properties.ReadOnly = true;
            this.btnRuleFolder.Size = new System.Drawing.Size(341, 20);
            this.btnRuleFolder.TabIndex = 3;
            this.btnRuleFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btnRuleFolder_ButtonClick);
            // 
            // lblMoveRuleToFolder
            // 
            this.lblMoveRuleToFolder.Location = new System.Drawing.Point(7, 134);
            this.lblMoveRuleToFolder.Name = "lblMoveRuleToFolder";
            this.lblMoveRuleToFolder.Size = new System.Drawing.Size(99, 13);
            this.lblMoveRuleToFolder.TabIndex = 18;
            this.lblMoveRuleToFolder.Text = "lblMoveRuleToFolder";
            // 
            // lblExecuteRule
            // 
            this.lblExecuteRule.Location = new System.Drawing.Point(7, 68);
            this.lblExecuteRule.Name = "lblExecuteRule";
            this.lblExecuteRule.Size = new System.Drawing.Size(70, 13);
            this.lblExecuteRule.TabIndex = 17;
            this.lblExecuteRule.Text = "lblExecuteRule";
            // 
            // gridConditions
            // 
            this.gridConditions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridConditions.DisplayedObject = null;
            this.gridConditions.Location = new System.Drawing.Point(7, 184);
            this.gridConditions.Name = "gridConditions";
            this.gridConditions.Size = new System.Drawing.Size(513, 168);
            this.gridConditions.TabIndex = 6;
            // 
            // MailRuleGeneralTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelTop);
            this.Name = "MailRuleGeneralTab";
            this.Size = new System.Drawing.Size(529, 355);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtRuleName.Properties)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRuleFolder.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TextEdit txtRuleName;
        private LabelControl lblRuleName;
        private System.Windows.Forms.Panel panelTop;
        private MailRuleConditionGrid gridConditions;
        private LabelControl lblExecuteRule;
        private LabelControl lblConditions;
        private ButtonEdit btnRuleFolder;
        private LabelControl lblMoveRuleToFolder;
        private TalbeViaRadioButton rbExecuteNewOnly;
        private TalbeViaRadioButton rbExecuteNewAndInbox;
        private System.Windows.Forms.Button btnRemoveRow;
        private System.Windows.Forms.Button btnAddRow;
    }
}
