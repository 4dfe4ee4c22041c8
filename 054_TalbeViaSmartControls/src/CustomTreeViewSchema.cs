/*
 * Holds the icon names for leaf and branch nodes and a schema provider for the columns, so a
 * custom tree view can be set up.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase.Utils;
using TalbeVia.GuiBase.VisualControls.Loaders;

namespace TalbeVia.SmartControls
{
	public class CustomTreeViewSchema
	{
		public string LeafIconName { get; set; }
		public string BranchIconName { get; set; }
		public ISchemaProvider ColumnsProperties { get; set; }
		public CustomTreeViewSchema()
		{ }
	}

}
