using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    /// <summary>
    /// Text editor that puts the caret after the text, without a selection, the first time it gets
    /// focus after the text was set, and reports whether it is bound to data (true by default).
    /// </summary>
    public class LDTextEdit : DevExpress.XtraEditors.TextEdit, IDataBindableControl
                                                                 
    {
        /// <summary>
        /// False until the first focus after the last Text assignment; keeps the caret placement to
        /// one time per text value.
        /// </summary>
        private bool selectionSet;
        
        private System.ComponentModel.IContainer components;
        private bool boundToData = true;
        public LDTextEdit()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }


        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }


        #region IDataBindableControl interface member

        [Category("Основные свойства")]
        [DefaultValue(true)]
        [Description("Привязан ли элемент к данным")] 
        public bool BoundToData
        {
            get
            {
                return boundToData;
            }
            set
            {
                boundToData = value;
            }
        }

        #endregion

        // Put the caret at the end of the text the first time the control gets the focus.
        protected override void OnGotFocus(System.EventArgs e)
        {
            // Local flag so the caret is placed only after the base handler has finished its own
            // selection handling.
            bool SelectAll = false;
            if (!selectionSet) 
            {
                selectionSet = true;
                // Skipped when the user already has a selection or focus came from a mouse click,
                // so a click position or existing selection is kept.
                if (this.SelectionLength == 0 && Form.MouseButtons == MouseButtons.None)
                {
                    SelectAll = true;
                }
            }
            
            base.OnGotFocus(e);
            if (SelectAll) 
            {
                // For example, with text "abc" the caret goes to position 3 and no characters
                // remain selected.
                this.SelectionStart = Text.Length;
                this.DeselectAll();
            }
            
        }

        // Changing the Text property re-enables the caret placement on the next focus.
        public override string Text 
        {
            get 
            {
                return base.Text;
            }
            set 
            {
                base.Text = value;
                // Reset after the base assignment so the next focus treats the new text as unseen.
                selectionSet = false;
            }
        }


        #region Component Designer generated code
        protected override void Dispose( bool disposing )
        {
            if (disposing)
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
