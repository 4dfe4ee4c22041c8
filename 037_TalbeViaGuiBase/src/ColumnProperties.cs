/*
 * A plain settings bag for one column, holding its visibility, whether it may be changed, its
 * caption and its bound field name; booleans start false and strings start null.
 */
using DevExpress.Data;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Plugins;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

namespace TalbeVia.GuiBase
{
    public class ColumnProperties
    {
        public ColumnProperties()
        {
        }

        public bool Visible { get; set; }

        public bool AllowChange { get; set; }

        public string Caption { get; set; }

        public string FieldName { get; set; }
    }
}
