namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailActive : LDInstructionTabMail
    {
        private System.ComponentModel.IContainer components;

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
            // lblSubject
            // 
            this.lblSubject.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblSubject.Appearance.Options.UseBackColor = true;
            this.lblSubject.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblSubject.CurrentRightReadOnly = true;
            this.lblSubject.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblSubject.Size = new System.Drawing.Size(615, 26);
            // 
            // lblInfo
            // 
            this.lblInfo.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblInfo.Appearance.Options.UseBackColor = true;
            this.lblInfo.CurrentRightReadOnly = true;
            this.lblInfo.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblInfo.LocalizationName = "";
            this.lblInfo.ResourceName = "";
            // 
            // lblInitiator
            // 
            this.lblInitiator.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblInitiator.Appearance.Options.UseBackColor = true;
            this.lblInitiator.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblInitiator.CurrentRightReadOnly = true;
            this.lblInitiator.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblInitiator.LocalizationName = "";
            this.lblInitiator.ResourceName = "";
            this.lblInitiator.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblInitiator.Size = new System.Drawing.Size(391, 32);
            // 
            // ldTask
            // 
            this.ldTask.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldTask.Appearance.Options.UseBackColor = true;
            this.ldTask.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldTask.CurrentRightReadOnly = true;
            this.ldTask.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.ldTask.LocalizationName = "ldTask";
            this.ldTask.RightControlType = LDAdvancedInputBox.enumRightControlType.HyperLinkEdit;
            this.ldTask.ResourceName = "ldTask";
            // 
            // lblReportReceiver
            // 
            this.lblReportReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReportReceiver.Appearance.Options.UseBackColor = true;
            this.lblReportReceiver.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblReportReceiver.CurrentRightReadOnly = true;
            this.lblReportReceiver.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblReportReceiver.LocalizationName = "";
            this.lblReportReceiver.ResourceName = "";
            this.lblReportReceiver.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblReportReceiver.Size = new System.Drawing.Size(391, 32);
            // 
            // ldExecutionDateEdit1
            // 
            this.ldExecutionDateEdit1.ReadOnly = true;
            this.ldExecutionDateEdit1.ExecutionTimeVisible = false;
            // 
            // lblExecAuditor
            // 
            this.lblExecAuditor.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblExecAuditor.Appearance.Options.UseBackColor = true;
            this.lblExecAuditor.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblExecAuditor.CurrentRightReadOnly = true;
            this.lblExecAuditor.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblExecAuditor.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblExecAuditor.LocalizationName = "";
            this.lblExecAuditor.ResourceName = "";
            this.lblExecAuditor.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblExecAuditor.Size = new System.Drawing.Size(391, 32);
            // 
            // lblControlType
            // 
            this.lblControlType.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblControlType.Appearance.Options.UseBackColor = true;
            this.lblControlType.CurrentRightReadOnly = true;
            this.lblControlType.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            // 
            // ldPanelControl4
            // 
            this.ldPanelControl4.Size = new System.Drawing.Size(391, 96);
            // 
            // ldPanelControl8
            // 
            this.ldPanelControl8.Size = new System.Drawing.Size(391, 32);
            // 
            // ldPanelControl7
            // 
            this.ldPanelControl7.Size = new System.Drawing.Size(391, 32);
            // 
            // ldPanelControl6
            // 
            this.ldPanelControl6.Size = new System.Drawing.Size(391, 32);
            // 
            // lblReceiver
            // 
            this.lblReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReceiver.Appearance.Options.UseBackColor = true;
            this.lblReceiver.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionReceiverIDAttr;
            this.lblReceiver.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblReceiver.CurrentRightReadOnly = true;
            this.lblReceiver.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            // 
            // btnInWork
            // 
            this.btnInWork.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.btnInWork.Appearance.Options.UseBackColor = true;
            this.btnInWork.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            // 
            // ReportPageGroup
            // 
            this.ReportPageGroup.Location = new System.Drawing.Point(0, 26);
            this.ReportPageGroup.Size = new System.Drawing.Size(615, 316);
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit1.CurrentRightReadOnly = true;
            this.ldMemoEdit1.Size = new System.Drawing.Size(611, 176);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit2.CurrentRightReadOnly = true;
            // 
            // LDInstructionTabMailActive
            // 
            this.Name = "LDInstructionTabMailActive";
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
