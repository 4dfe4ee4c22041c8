/*
 * Subclasses the tree list so that it builds its view info through SafeTreeListViewInfo and offers
 * export with explicit options through a public method; it owns a component container that it
 * creates at construction and disposes along with the control.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.StyleFormatConditions;
using DevExpress.XtraTreeList.ViewInfo;
using TalbeVia.SmartControls.Draw;

namespace TalbeVia.SmartControls.Tree
{
    public class InternalTreeList : TreeList
    {
        #region Constructors

        public InternalTreeList()
        {
            InitializeComponent();
        }

        #endregion

        #region Protected members

        protected override TreeListViewInfo CreateViewInfo()
        {
            // Called by the base control whenever it needs view info, so every layout and paint
            // pass for this control goes through SafeTreeListViewInfo.
            return new SafeTreeListViewInfo(this);
        }

        #endregion

        #region Public members
        
        public void ExportWithOptions(ExportTarget exportTarget, string path, ExportOptionsBase options)
        {
            Export(exportTarget, path, options);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is created in InitializeComponent, so it is only disposed on an
            // explicit dispose and not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        private System.ComponentModel.IContainer components;
    }
}
