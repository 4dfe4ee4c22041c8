/*
 * Wraps a DevExpress hyperlink editor so callers can reach its inner text box and its child
 * control collection, and can ask whether a paste is currently possible. Each accessor reads
 * base-class state on every call and caches nothing.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;  
using DevExpress.XtraEditors.Repository;


namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    public class LDHyperLinkEdit :HyperLinkEdit
    {
        private System.ComponentModel.IContainer components;
        public PictureBox LinkImage;
        private RepositoryItemHyperLinkEdit fProperties;
        public LDHyperLinkEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if InnerControl is some other control
        /// type, and yields null if InnerControl is null.
        /// </summary>
        public TextBoxMaskBox innerControl 
        {
            get { return (TextBoxMaskBox)this.InnerControl; } 
        }
        public Control.ControlCollection controls
        {
            get { return Controls; } 
        }

        /// <summary>
        /// This is true only when the editor is editable and the clipboard holds text. For example,
        /// when ReadOnly is true it returns false whatever the clipboard holds.
        /// </summary>
        public bool CanPaste
        {
            get { return !Properties.ReadOnly && Clipboard.ContainsText(); }
        }



        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // The null check lets disposal go on when no component container was ever created.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.fProperties = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            ((System.ComponentModel.ISupportInitialize)(this.fProperties)).BeginInit();
            ((System.Windows.Forms.Control)(this)).SuspendLayout();
            ((DevExpress.XtraEditors.Repository.RepositoryItem)(this.fProperties)).Name = "fProperties";
            ((System.ComponentModel.ISupportInitialize)(this.fProperties)).EndInit();
            ((System.Windows.Forms.Control)(this)).ResumeLayout(false);

        }
        #endregion
    }
}
