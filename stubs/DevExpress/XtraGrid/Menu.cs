// Stand-in for the DevExpress library: grid column menu, its command ids, and grid view layout.
using System;
using System.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;

namespace DevExpress.XtraGrid.Localization
{
	public enum GridStringId { MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnClearSorting, MenuColumnGroupBox, MenuColumnGroupByThisColumn }
}

namespace DevExpress.XtraGrid.Menu
{
	/// <summary>Menu of a grid view.</summary>
	public class GridViewMenu : DXPopupMenu
	{
		public GridViewMenu(DevExpress.XtraGrid.Views.Grid.GridView view) { View = view; }
		public DevExpress.XtraGrid.Views.Grid.GridView View { get; }
	}

	/// <summary>Menu of a column header: sort commands, tagged with their GridStringId.</summary>
	public class GridViewColumnMenu : GridViewMenu
	{
		public GridViewColumnMenu(DevExpress.XtraGrid.Views.Grid.GridView view, GridColumn column) : base(view)
		{
			Column = column;
			Add("Sort Ascending", GridStringId.MenuColumnSortAscending, () => view.SortBy(column, DevExpress.Data.ColumnSortOrder.Ascending));
			Add("Sort Descending", GridStringId.MenuColumnSortDescending, () => view.SortBy(column, DevExpress.Data.ColumnSortOrder.Descending));
			Add("Clear Sorting", GridStringId.MenuColumnClearSorting, () => view.SortBy(column, DevExpress.Data.ColumnSortOrder.None));
		}

		public GridColumn Column { get; }

		private void Add(string caption, GridStringId id, Action action)
		{
			Items.Add(new DXMenuItem(caption, (s, e) => action()) { Tag = id, Enabled = Column != null && Column.OptionsColumn.AllowSort != DevExpress.Utils.DefaultBoolean.False });
		}
	}
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
	/// <summary>Layout of a view.</summary>
	public class BaseViewInfo
	{
		public Rectangle ClientBounds { get; internal set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public class GridViewRects
	{
		public Rectangle EmptyRows { get; internal set; }
	}

	/// <summary>Layout of a grid view: client area and the empty area below the rows.</summary>
	public class GridViewInfo : DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo
	{
		public GridViewRects ViewRects { get; } = new GridViewRects();
	}
}

namespace DevExpress.Accessibility
{
	/// <summary>Scroll bars of a grid, for accessibility clients.</summary>
	public interface IAccessibleGrid
	{
		DevExpress.XtraEditors.ScrollBarBase HScroll { get; }
	}
}
