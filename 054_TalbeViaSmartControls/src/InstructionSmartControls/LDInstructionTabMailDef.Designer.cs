using System.Windows.Forms;
namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailDef : LDInstructionTabMailProject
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
            this.components = new System.ComponentModel.Container();
            this.ldExecutionDateEdit1.SuspendLayout();
            this.ldExecutionDateEdit1.ExecutionTimeVisible = false;
            this.ldExecutionDateEdit1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldExecutionDateEdit1.ResumeLayout(false);
        }

        #endregion
    }
}
