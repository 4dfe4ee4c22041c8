/*
 * Provides a DevExpress split container whose Text setter also copies the new text onto one of its
 * two panels, as selected by HeaderOfPanel. HeaderOfPanel only stores a choice and Text acts on it
 * at assignment time, so set HeaderOfPanel before Text. Later changes to HeaderOfPanel do not
 * recopy an existing caption.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    public class LDSplitContainerControl : DevExpress.XtraEditors.SplitContainerControl
    {
        
        
        private System.ComponentModel.IContainer components;
        public LDSplitContainerControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();




        }

        /// <summary>
        /// Main leaves the text on the container only. Panel1 and Panel2 mirror it onto that panel.
        /// </summary>
        public enum enumMainHeaderOfPanel
        {
            Main,
            Panel1,
            Panel2
        }

        /// <summary>
        /// Without an assignment this is Main, the first member with value 0, so by default no
        /// panel receives the text.
        /// </summary>
        enumMainHeaderOfPanel headerOfPanel;

        public enumMainHeaderOfPanel HeaderOfPanel
        {
            get
            {
                return headerOfPanel;
            }
            // Storing a new value does not update either panel's text.
            set
            {
                headerOfPanel = value;
            }

        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The base is set first, so the getter returns the new value in every case. For
                // example, with HeaderOfPanel set to Panel2, assigning "Orders" sets both Text and
                // Panel2.Text to "Orders" and leaves Panel1 unchanged.
                base.Text = value;
                switch (headerOfPanel)
                {
                    case enumMainHeaderOfPanel.Main:
                        break;
                    case enumMainHeaderOfPanel.Panel1:
                        this.Panel1.Text = value;
                        break;
                    case enumMainHeaderOfPanel.Panel2:
                        this.Panel2.Text = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Only calls the base, so painting is unchanged.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

        }





        #region Component Designer generated code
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
            this.components = new System.ComponentModel.Container();
           

        }
        #endregion





    }
}
