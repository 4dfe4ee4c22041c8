/*
 * Adapts the inherited complete mail tab. The info field becomes read-only with no border, and the
 * report receiver, auditor, control type, execution date and two panels are hidden. The
 * document-basis group and one memo get fixed sizes. Resizes go to the message handler, and panel
 * display is limited to three kinds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonConstants;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDInstructionTabMessageApproved : LDInstructionTabMailComplete
    {
        private System.ComponentModel.IContainer components;

        public LDInstructionTabMessageApproved()
        {
            this.InitializeComponent();
        }

        public LDInstructionTabMessageApproved(Instruction instruction)
            : base(instruction)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Overriding this handler means a size change runs only
        /// LDInstructionTabMessage_SizeChanged, never the mail tab's logic.
        /// </summary>
        protected override void LDInstructionTabMail_SizeChanged(object sender, EventArgs e)
        {
            LDInstructionTabMessage_SizeChanged(sender, e);
        }

        /// <summary>
        /// Requests for panels outside the three listed kinds are silently ignored rather than
        /// passed on, so hiding or showing them here has no effect.
        /// </summary>
        public override void DisplayPanel(InstructionConstants.TypePanelInstructionCard panel, bool visible)
        {
            switch (panel)
            {
                case InstructionConstants.TypePanelInstructionCard.ActionControl:
                case InstructionConstants.TypePanelInstructionCard.ExectutorsControl:
                case InstructionConstants.TypePanelInstructionCard.DocumentBasisControl:
                    base.DisplayPanel(panel, visible);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            // lblInfo
            // 
            this.lblInfo.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblInfo.CurrentRightReadOnly = true;
            // 
            // lblReportReceiver
            // 
            this.lblReportReceiver.Visible = false;
            // 
            // lblExecAuditor
            // 
            this.lblExecAuditor.Visible = false;
            // 
            // lblControlType
            // 
            this.lblControlType.Visible = false;
            // 
            // ldExecutionDateEdit1
            // 
            this.ldExecutionDateEdit1.Visible = false;
            // 
            // ldPanelControl8
            // 
            this.ldPanelControl8.Visible = false;
            // 
            // ldPanelControl7
            // 
            this.ldPanelControl7.Visible = false;
            // 
            // DocumentBasisPageGroup
            // 
            this.DocumentBasisPageGroup.Size = new System.Drawing.Size(500, 237);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Size = new System.Drawing.Size(67, 213);
            // 
            // LDInstructionTabMessageApproved
            // 
            this.Name = "LDInstructionTabMessageApproved";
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
