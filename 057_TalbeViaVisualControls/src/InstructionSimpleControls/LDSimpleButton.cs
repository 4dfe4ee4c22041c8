/*
 * Derives a DevExpress simple button whose painting and disposal pass to the base class. Its
 * designer setup builds a separate inner SimpleButton field with a fixed location, size and
 * caption.
 */
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    public class LDSimpleButton : DevExpress.XtraEditors.SimpleButton
                                                                 
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        public LDSimpleButton()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

        }


        /// <summary>
        /// Delegates directly, so drawing is the same as the base SimpleButton.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }





        #region Component Designer generated code
        /// <summary>
        /// The components field is not assigned in the shown setup, and the null check lets
        /// disposal skip it.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
      
           this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
        ((System.Windows.Forms.Control)(this)).SuspendLayout();
     
        ((System.Windows.Forms.Control)(this.simpleButton1)).Location = new System.Drawing.Point(0, 0);
        ((System.Windows.Forms.Control)(this.simpleButton1)).Name = "simpleButton1";
        ((System.Windows.Forms.Control)(this.simpleButton1)).Size = new System.Drawing.Size(75, 23);
        ((System.Windows.Forms.Control)(this.simpleButton1)).TabIndex = 0;
        ((System.Windows.Forms.Control)(this.simpleButton1)).Text = "simpleButton1";
        ((System.Windows.Forms.Control)(this.simpleButton1)).CausesValidation = true;
        this.simpleButton1.AllowFocus = true;
        ((System.Windows.Forms.Control)(this)).ResumeLayout(false);
        }
        #endregion





    }
}
