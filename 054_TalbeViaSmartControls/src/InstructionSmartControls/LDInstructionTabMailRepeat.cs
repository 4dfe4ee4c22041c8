/*
 * Reworks the inherited mail tab without adding any controls. Its designer setup makes the
 * receiver field a disabled left button with no image and a plain right label, fixes several group
 * and memo sizes, and hides one panel, all after the base constructor has run.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonConstants;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDInstructionTabMailRepeat : LDInstructionTabMail
    {
        private System.ComponentModel.IContainer components;

        public LDInstructionTabMailRepeat()
        {
            this.InitializeComponent();
        }

        public LDInstructionTabMailRepeat(Instruction instruction)
            : base(instruction)
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The container is never assigned in this class, so it stays null and only the base
            // disposal does real work.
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
            // lblReceiver
            // 
            this.lblReceiver.LeftControlType = LDAdvancedInputBox.enumLeftControlType.DisabledButton;
            this.lblReceiver.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblReceiver.LocalizationName = "btnReceiver";
            this.lblReceiver.ResourceName = "btnReceiver";
            this.lblReceiver.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            // 
            // DocumentBasisPageGroup
            // 
            this.DocumentBasisPageGroup.Size = new System.Drawing.Size(500, 240);
            // 
            // btnComment
            // 
            this.btnComment.Size = new System.Drawing.Size(581, 240);
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Size = new System.Drawing.Size(577, 97);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Size = new System.Drawing.Size(71, 216);
            // 
            // ldPanelControl13
            // 
            this.ldPanelControl13.Visible = false;
            // 
            // LDInstructionTabMailRepeat
            // 
            this.Name = "LDInstructionTabMailRepeat";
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
