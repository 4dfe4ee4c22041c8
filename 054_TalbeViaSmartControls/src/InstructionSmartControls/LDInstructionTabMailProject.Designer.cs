namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailProject : LDInstructionTabMail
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
            this.lblSubject.Location = new System.Drawing.Point(0, 164);
            // 
            // ldPanelControl10
            // 
            this.ldPanelControl10.Visible = false;
            // 
            // ldPanelControl13
            // 
            this.ldPanelControl13.Visible = false;
            // 
            // LDInstructionTabMailProject
            // 
            this.Name = "LDInstructionTabMailProject";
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
