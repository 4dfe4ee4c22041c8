/*
 * A DevExpress memo editor that adds a BoundToData flag for IDataBindableControl and empty
 * ISupportInitialize methods. Painting, sizing and mouse input are all left to the base editor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Interfaces;


namespace TalbeVia.VisualControls.InstructionNavigateLayOutControls
{
    public class LDPanelEx : MemoEdit, IDataBindableControl, System.ComponentModel.ISupportInitialize
    {
        #region Members
    
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit fProperties;

        /// <summary>
        /// Starts true to match the DefaultValue(true) on BoundToData, so the designer writes the
        /// property only after it has been switched off.
        /// </summary>
        private bool boundToData = true;

        #endregion

        #region C-Tor

        public LDPanelEx()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        #endregion

        #region Properties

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

        #region Event Handlers

        /// <summary>
        /// BeginInit and EndInit do nothing. Property values that designer code sets between calls
        /// to them take effect at once rather than being deferred until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void LDPanelEx_SizeChanged(object sender, EventArgs e)
        {
        }

        private void Panel_MouseHover(object sender, EventArgs e)
        {
        }

        private void Panel_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region Override Members

        //
        // Clean up any resources being used.
        //
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing is true, that is, on an explicit
            // Dispose call and not on the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.fProperties = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.fProperties)).BeginInit();
            this.SuspendLayout();
            // 
            // fProperties
            // 
            this.fProperties.Name = "fProperties";
            ((System.ComponentModel.ISupportInitialize)(this.fProperties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
