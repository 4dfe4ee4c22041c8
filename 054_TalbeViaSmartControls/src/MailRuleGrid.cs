/*
 * Grid view for mail rules that adds nothing to ObjectListGridView beyond designer setup: a
 * component container and font-based autoscaling.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls;
using DevExpress.XtraLayout;
using TalbeVia.BusinessObjects.Base;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Events;
using DevExpress.XtraTreeList.ViewInfo;
using TalbeVia.VisualControls.Controls.Filtering;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.CommonTypes.Interfaces;
using TalbeVia.SmartControls.Resources;
using TalbeVia.Common.Client.Plugins;
using System.ComponentModel.Design;
using TalbeVia.VisualControls.Controls;
using TalbeVia.SmartControls.Panels;
using TalbeVia.GuiBase.Orders;


namespace TalbeVia.SmartControls
{
    public class MailRuleGrid : ObjectListGridView
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public MailRuleGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The container is disposed only on explicit disposal, that is when disposing is true, and
        /// the call then always passes through to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
