/*
 * Provides a DevExpress label that also implements IDataBindableControl, keeping the bound-to-data
 * flag in a plain field that is read and written through BoundToData. Drawing and disposal go to
 * the base label.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    public class LDLabelControl : DevExpress.XtraEditors.LabelControl, IDataBindableControl
    
    {
        /// <summary>
        /// Starts as false, which matches the DefaultValue(false) attribute below, so the designer
        /// writes this property out only when it is set to true.
        /// </summary>
        private bool boundToData;
        private System.ComponentModel.IContainer components;
        public LDLabelControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }


        /// <summary>
        /// Passes straight to the base, so the label draws exactly like a plain LabelControl.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        #region IDataBindableControl interface member

        [Category("Основные свойства")]
        [DefaultValue(false)]
        [Description("Привязан ли элемент к данным")] 
        public bool BoundToData
        {
            get
            {
                return boundToData;
            }
            // This only stores the value. Nothing in this class reacts to a change.
            set
            {
                boundToData = value;
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// InitializeComponent always creates components, so on a disposing call the container is
        /// released before the base label.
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
            this.components = new System.ComponentModel.Container();


        }
        #endregion





    }
}
