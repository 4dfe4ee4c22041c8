/*
 * Adapts the mail project tab for messages by restyling inherited labels and editors with a grey
 * background, resizing and moving inherited panels, and hiding panels 7, 8 and 13 and the
 * execution date editor. Both constructors clear the report receiver label's attribute names.
 * Resizing is routed to the message resize handler, and DisplayPanel forwards only three panel
 * kinds to the base.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.XtraEditors;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDInstructionTabMessageProject : LDInstructionTabMailProject
    {
        private System.ComponentModel.IContainer components;

        #region Constructors

        public LDInstructionTabMessageProject() : base()
        {
            this.InitializeComponent();

            // Both attribute names are set to Unknown after InitializeComponent, which replaces
            // whatever the base assigned to this label.
            lblReportReceiver.BindingAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            lblReportReceiver.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
        }

        public LDInstructionTabMessageProject(Instruction instruction) : base(instruction)
        {
            this.InitializeComponent();

            lblReportReceiver.BindingAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            lblReportReceiver.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
        }

        #endregion

        #region Protected Events

        /// <summary>
        /// Sends the inherited mail resize hook to the message resize handler instead.
        /// </summary>
        protected override void LDInstructionTabMail_SizeChanged(object sender, EventArgs e)
        {
            LDInstructionTabMessage_SizeChanged(sender, e);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Any panel kind other than ALL, INSTRUCTION_TEXT or TOP_PANEL falls through the switch,
        /// so its visibility is left unchanged.
        /// </summary>
        public override void DisplayPanel(InstructionConstants.TypePanelInstructionCard panel, bool visible)
        {
            switch (panel)
            {
                case InstructionConstants.TypePanelInstructionCard.ALL:
                case InstructionConstants.TypePanelInstructionCard.INSTRUCTION_TEXT:
                case InstructionConstants.TypePanelInstructionCard.TOP_PANEL:
                    {
                        base.DisplayPanel(panel, visible);
                        break;
                    }
            }
        }

        #endregion

        #region Component Designer generated code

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
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).BeginInit();
            this.ldPanelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).BeginInit();
            this.ldPanelControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl8)).BeginInit();
            this.ldPanelControl8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl7)).BeginInit();
            this.ldPanelControl7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl6)).BeginInit();
            this.ldPanelControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl10)).BeginInit();
            this.ldPanelControl10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl11)).BeginInit();
            this.ldPanelControl11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl12)).BeginInit();
            this.ldPanelControl12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).BeginInit();
            this.ldPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).BeginInit();
            this.ReportPageGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).BeginInit();
            this.btnComment.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblSubject
            // 
            this.lblSubject.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblSubject.Appearance.Options.UseBackColor = true;
            // 
            // lblInfo
            // 
            this.lblInfo.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblInfo.Appearance.Options.UseBackColor = true;
            // 
            // lblInitiator
            // 
            this.lblInitiator.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblInitiator.Appearance.Options.UseBackColor = true;
            this.lblInitiator.Size = new System.Drawing.Size(367, 32);
            // 
            // lblReportReceiver
            // 
            this.lblReportReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblReportReceiver.Appearance.Options.UseBackColor = true;
            this.lblReportReceiver.Size = new System.Drawing.Size(367, 32);
            // 
            // lblExecAuditor
            // 
            this.lblExecAuditor.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblExecAuditor.Appearance.Options.UseBackColor = true;
            this.lblExecAuditor.Size = new System.Drawing.Size(367, 32);
            // 
            // lblControlType
            // 
            this.lblControlType.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblControlType.Appearance.Options.UseBackColor = true;
            // 
            // ldPanelControl3
            // 
            this.ldPanelControl3.Location = new System.Drawing.Point(2, 69);
            this.ldPanelControl3.Size = new System.Drawing.Size(607, 100);
            // 
            // ldPanelControl4
            // 
            this.ldPanelControl4.Size = new System.Drawing.Size(367, 100);
            // 
            // ldPanelControl8
            // 
            this.ldPanelControl8.Size = new System.Drawing.Size(367, 32);
            this.ldPanelControl8.Visible = false;
            // 
            // ldPanelControl7
            // 
            this.ldPanelControl7.Size = new System.Drawing.Size(367, 32);
            this.ldPanelControl7.Visible = false;
            // 
            // ldPanelControl6
            // 
            this.ldPanelControl6.Size = new System.Drawing.Size(367, 32);
            // 
            // ldPanelControl9
            // 
            this.ldPanelControl9.Location = new System.Drawing.Point(2, 34);
            // 
            // lblReceiver
            // 
            this.lblReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.lblReceiver.Appearance.Options.UseBackColor = true;
            // 
            // btnInWork
            // 
            this.btnInWork.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.btnInWork.Appearance.Options.UseBackColor = true;
            // 
            // ldPanelControl12
            // 
            this.ldPanelControl12.Size = new System.Drawing.Size(240, 100);
            // 
            // ldExecutionDateEdit1
            // 
            this.ldExecutionDateEdit1.Location = new System.Drawing.Point(0, 0);
            this.ldExecutionDateEdit1.Visible = false;
            // 
            // ldTask
            // 
            this.ldTask.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.ldTask.Appearance.Options.UseBackColor = true;
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.Size = new System.Drawing.Size(611, 171);
            // 
            // ldPanelControl2
            // 
            this.ldPanelControl2.Location = new System.Drawing.Point(0, 171);
            this.ldPanelControl2.Size = new System.Drawing.Size(611, 338);
            // 
            // ReportPageGroup
            // 
            this.ReportPageGroup.Size = new System.Drawing.Size(611, 286);
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit1.Size = new System.Drawing.Size(607, 147);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit2.Size = new System.Drawing.Size(361, 104);
            // 
            // ldPanelControl13
            // 
            this.ldPanelControl13.Visible = false;
            // 
            // LDInstructionTabMessageProject
            // 
            this.Name = "LDInstructionTabMessageProject";
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).EndInit();
            this.ldPanelControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).EndInit();
            this.ldPanelControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl8)).EndInit();
            this.ldPanelControl8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl7)).EndInit();
            this.ldPanelControl7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl6)).EndInit();
            this.ldPanelControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl10)).EndInit();
            this.ldPanelControl10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl11)).EndInit();
            this.ldPanelControl11.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl12)).EndInit();
            this.ldPanelControl12.ResumeLayout(false);
            this.ldPanelControl12.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            this.ldPanelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).EndInit();
            this.ldPanelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).EndInit();
            this.ReportPageGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).EndInit();
            this.btnComment.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
