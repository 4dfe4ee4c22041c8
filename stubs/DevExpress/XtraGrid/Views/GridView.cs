// Stand-in for the DevExpress library: the table view of the grid, its options, events and hit test.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Menu;

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
	public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
	public enum GridMenuType { User, Summary, Column, Group, Row }

	public class GridOptionsView
	{
		public bool ShowIndicator { get; set; } = true;
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowGroupExpandCollapseButtons { get; set; } = true;
		public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
		public bool ShowDetailButtons { get; set; } = true;
		public bool RowAutoHeight { get; set; }
		public bool AutoCalcPreviewLineCount { get; set; }
		public bool ShowColumnHeaders { get; set; } = true;
		public GroupFooterShowMode GroupFooterShowMode { get; set; }
	}

	public class GridOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public DefaultBoolean AllowAddRows { get; set; }
		public DefaultBoolean AllowDeleteRows { get; set; }
		public DefaultBoolean AllowFixedGroups { get; set; }
		public bool ReadOnly { get; set; }
		public bool AutoExpandAllGroups { get; set; }
		public bool AllowIncrementalSearch { get; set; }
	}

	public class GridOptionsSelection
	{
		public bool MultiSelect { get; set; }
		public GridMultiSelectMode MultiSelectMode { get; set; }
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool EnableAppearanceHideSelection { get; set; } = true;
		public bool UseIndicatorForSelection { get; set; } = true;
	}

	public class GridOptionsCustomization
	{
		public bool AllowGroup { get; set; } = true;
		public bool AllowFilter { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowQuickHideColumns { get; set; } = true;
		public bool AllowColumnMoving { get; set; } = true;
	}

	public class GridOptionsMenu
	{
		public bool EnableGroupPanelMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;
		public bool EnableColumnMenu { get; set; } = true;
		public bool ShowGroupSortSummaryItems { get; set; } = true;
		public bool ShowDateTimeGroupIntervalItems { get; set; } = true;
		public bool ShowSplitItem { get; set; } = true;
		public bool ShowAutoFilterRowItem { get; set; } = true;
		public DefaultBoolean ShowAddNewSummaryItem { get; set; }
	}

	public class GridOptionsNavigation
	{
		public bool AutoMoveRowFocus { get; set; } = true;
	}

	public class GridOptionsFilter
	{
		public bool AllowFilterEditor { get; set; } = true;
		public bool AllowColumnMRUFilterList { get; set; } = true;
		public bool AllowMRUFilterList { get; set; } = true;
		public bool AllowFilterIncrementalSearch { get; set; } = true;
		public bool AllowMultiSelectInCheckedFilterPopup { get; set; } = true;
		public bool FilterEditorUseMenuForOperandsAndOperators { get; set; } = true;
		public bool ShowAllTableValuesInCheckedFilterPopup { get; set; } = true;
	}

	public class GridOptionsFind
	{
		public bool AllowFindPanel { get; set; } = true;
		public bool AlwaysVisible { get; set; }
	}

	public class GridOptionsDetail
	{
		public bool EnableMasterViewMode { get; set; } = true;
	}

	public class GridOptionsLayoutColumns
	{
		public bool AddNewColumns { get; set; } = true;
		public bool RemoveOldColumns { get; set; } = true;
	}

	public class GridOptionsLayout
	{
		public GridOptionsLayoutColumns Columns { get; } = new GridOptionsLayoutColumns();
	}

	public class GridOptionsPrint
	{
		public bool PrintDetails { get; set; }
	}

	public class GridViewAppearances
	{
		public AppearanceObject HorzLine { get; } = new AppearanceObject();
		public AppearanceObject VertLine { get; } = new AppearanceObject();
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
		public AppearanceObject GroupPanel { get; } = new AppearanceObject();
	}

	/// <summary>Rows and columns as a table; raises row, cell, menu and drawing events.</summary>
	public class GridView : ColumnView, DevExpress.Accessibility.IAccessibleGrid
	{
		private DataGridView _attached;

		public GridView() { }
		public GridView(GridControl grid) { grid.MainView = this; }

		public event RowClickEventHandler RowClick;
		public event RowCellClickEventHandler RowCellClick;
		public event EventHandler DoubleClick;
		public event EventHandler Click;
		public event KeyEventHandler KeyDown;
		public event KeyPressEventHandler KeyPress;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseUp;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event GridMenuItemClickEventHandler GridMenuItemClick;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event RowCellStyleEventHandler RowCellStyle;
		public event RowStyleEventHandler RowStyle;
		public event CustomDrawEventHandler CustomDrawEmptyForeground;
		public event CustomRowCellEditEventHandler CustomRowCellEdit;
		public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
		public event EventHandler ShownEditor;
		public event EventHandler HiddenEditor;

		public GridOptionsView OptionsView { get; } = new GridOptionsView();
		public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
		public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
		public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
		public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
		public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
		public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
		public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
		public GridOptionsLayout OptionsLayout { get; } = new GridOptionsLayout();
		public GroupFooterShowMode GroupFooterShowMode { get; set; }
		public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public object Images { get; set; }
		public string FindFilterText { get; set; } = string.Empty;

		/// <summary>The find panel is shown while it is allowed and either always visible or holding search text.</summary>
		public bool IsFindPanelVisible { get { return OptionsFind.AllowFindPanel && (OptionsFind.AlwaysVisible || !string.IsNullOrEmpty(FindFilterText)); } }

		private Control _activeEditor;

		/// <summary>The control editing the focused cell, while one is shown.</summary>
		public Control ActiveEditor { get { return _activeEditor; } }

		public object FocusedValue { get { return FocusedColumn == null ? null : GetRowCellValue(FocusedRowHandle, FocusedColumn); } }

		public int TopRowIndex
		{
			get { return Grid == null ? 0 : Grid.FirstDisplayedScrollingRowIndex; }
			set { if (IsValidRowHandle(value)) Grid.FirstDisplayedScrollingRowIndex = value; }
		}

		/// <summary>Adds a row to a DataTable/DataView/binding list source and focuses it.</summary>
		public void AddNewRow()
		{
			var grid = Grid;
			if (grid == null) return;
			var manager = grid.BindingContext?[grid.DataSource, grid.DataMember] as CurrencyManager;
			if (manager == null || !(manager.List is IBindingList) || !((IBindingList)manager.List).AllowNew) return;
			manager.AddNew();
			manager.EndCurrentEdit();
			int handle = manager.Position;
			RaiseInitNewRow(handle);
			FocusedRowHandle = handle;
		}

		public void DeleteRow(int rowHandle)
		{
			var grid = Grid;
			if (!IsValidRowHandle(rowHandle)) return;
			var row = grid.Rows[rowHandle];
			if (row.DataBoundItem is System.Data.DataRowView) ((System.Data.DataRowView)row.DataBoundItem).Delete();
			else if (grid.DataSource is System.Collections.IList && !((System.Collections.IList)grid.DataSource).IsFixedSize) ((System.Collections.IList)grid.DataSource).RemoveAt(rowHandle);
			else if (grid.DataSource == null) grid.Rows.RemoveAt(rowHandle);
		}
		public GridViewAppearances Appearance { get; } = new GridViewAppearances();
		public DevExpress.XtraGrid.GridGroupSummaryItemCollection GroupSummary { get; } = new DevExpress.XtraGrid.GridGroupSummaryItemCollection();
		public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
		public string GroupPanelText { get; set; }
		public int RowHeight { get; set; } = -1;
		/// <summary>
		/// GroupCount is always 0 in this stub because it never groups rows. In DevExpress it is
		/// the number of columns the view is grouped by.
		/// </summary>
		public int GroupCount { get { return 0; } }

		private readonly HashSet<int> _expandedMasterRows = new HashSet<int>();

		/// <summary>Whether the master row shows its detail rows (this stand-in draws no detail level, so rows stay collapsed).</summary>
		public bool GetMasterRowExpanded(int rowHandle) { return _expandedMasterRows.Contains(rowHandle); }
		public void CollapseMasterRow(int rowHandle) { _expandedMasterRows.Remove(rowHandle); }

		protected override bool IsMultiSelect { get { return OptionsSelection.MultiSelect; } }

		/// <summary>
		/// This hit test only reports cells, column headers, row indicators, the area below the
		/// last row, or None. DevExpress also reports group rows, the group panel, footers, the
		/// filter panel and column edges.
		/// </summary>
		public GridHitInfo CalcHitInfo(Point point)
		{
			var info = new GridHitInfo();
			var grid = Grid;
			if (grid == null) return info;
			var hit = grid.HitTest(point.X, point.Y);
			info.RowHandle = hit.RowIndex >= 0 ? hit.RowIndex : GridControl.InvalidRowHandle;
			info.Column = hit.ColumnIndex >= 0 ? grid.Columns[hit.ColumnIndex].Tag as GridColumn : null;
			info.HitTest = hit.Type == DataGridViewHitTestType.Cell ? GridHitTest.RowCell
				: hit.Type == DataGridViewHitTestType.ColumnHeader ? GridHitTest.Column
				: hit.Type == DataGridViewHitTestType.RowHeader ? GridHitTest.RowIndicator
				: grid.Rows.Count > 0 && point.Y > grid.GetRowDisplayRectangle(grid.Rows.Count - 1, false).Bottom ? GridHitTest.EmptyRow : GridHitTest.None;
			return info;
		}

		/// <summary>Sorts the rows by the column (None: back to the source order).</summary>
		public void SortBy(GridColumn column, DevExpress.Data.ColumnSortOrder order)
		{
			if (column == null) return;
			column.SortOrder = order;
			var gridColumn = Grid?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);
			if (gridColumn == null) return;
			if (order == DevExpress.Data.ColumnSortOrder.None) { var view = GridControl.DataSource as System.Data.DataView ?? (GridControl.DataSource as System.Data.DataTable)?.DefaultView; if (view != null) view.Sort = string.Empty; return; }
			try { Grid.Sort(gridColumn, order == DevExpress.Data.ColumnSortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending); }
			catch (InvalidOperationException) { }
		}

		public DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo GetViewInfo()
		{
			var info = new GridViewInfo();
			var grid = Grid;
			if (grid == null) return info;
			info.ClientBounds = grid.ClientRectangle;
			int top = grid.ColumnHeadersVisible ? grid.ColumnHeadersHeight : 0;
			foreach (DataGridViewRow row in grid.Rows) if (row.Visible) top += row.Height;
			info.ViewRects.EmptyRows = new Rectangle(0, Math.Min(top, grid.ClientSize.Height), grid.ClientSize.Width, Math.Max(0, grid.ClientSize.Height - top));
			return info;
		}

		DevExpress.XtraEditors.ScrollBarBase DevExpress.Accessibility.IAccessibleGrid.HScroll
		{
			get
			{
				var bar = Grid?.Controls.OfType<System.Windows.Forms.HScrollBar>().FirstOrDefault();
				return new DevExpress.XtraEditors.ScrollBarBase { Height = bar != null && bar.Visible ? bar.Height : 0 };
			}
		}

		/// <summary>
		/// ExpandAllGroups and CollapseAllGroups have empty bodies in this stub. In DevExpress they
		/// expand or collapse every group row.
		/// </summary>
		public void ExpandAllGroups() { }
		public void CollapseAllGroups() { }

		/// <summary>
		/// The view's options and appearances are copied to the DataGridView only here, on attach.
		/// DevExpress applies option changes to the view at once. Only the Row and HorzLine back
		/// colors are taken here; the other appearances set no grid style.
		/// </summary>
		protected override void OnAttached(DataGridView grid)
		{
			grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
			grid.AllowUserToAddRows = OptionsBehavior.AllowAddRows == DefaultBoolean.True && !grid.ReadOnly;
			grid.AllowUserToDeleteRows = OptionsBehavior.AllowDeleteRows == DefaultBoolean.True && !grid.ReadOnly;
			grid.BorderStyle = BorderStyle == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
			grid.MultiSelect = OptionsSelection.MultiSelect;
			grid.RowHeadersVisible = OptionsView.ShowIndicator;
			grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
			grid.SelectionMode = FocusRectStyle == DrawFocusRectStyle.CellFocus && !OptionsSelection.MultiSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
			if (RowHeight > 0) grid.RowTemplate.Height = RowHeight;
			if (Appearance.Row.Options.UseBackColor) grid.DefaultCellStyle.BackColor = Appearance.Row.BackColor;
			if (Appearance.HorzLine.Options.UseBackColor) grid.GridColor = Appearance.HorzLine.BackColor;
			if (_attached == grid) return;
			_attached = grid;
			HookColumnDrag(grid);
			grid.CurrentCellChanged += (s, e) =>
			{
				if (GridControl?.MainView != this) return;
				SetFocusedRow(grid.CurrentRow != null ? grid.CurrentRow.Index : GridControl.InvalidRowHandle);
				var column = grid.CurrentCell != null ? grid.Columns[grid.CurrentCell.ColumnIndex].Tag as GridColumn : null;
				FocusedColumn = column;
			};
			grid.SelectionChanged += (s, e) => { if (GridControl?.MainView == this) RaiseSelectionChanged(); };
			grid.CellMouseClick += (s, e) =>
			{
				if (e.RowIndex < 0) return;
				var column = e.ColumnIndex >= 0 ? grid.Columns[e.ColumnIndex].Tag as GridColumn : null;
				var hit = new GridHitInfo { RowHandle = e.RowIndex, Column = column, HitTest = GridHitTest.RowCell };
				RowClick?.Invoke(this, new RowClickEventArgs(new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0), e.RowIndex, hit));
				if (column != null) RowCellClick?.Invoke(this, new RowCellClickEventArgs(new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0), e.RowIndex, column));
			};
			grid.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
			grid.Click += (s, e) => Click?.Invoke(this, e);
			grid.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
			grid.KeyPress += (s, e) => KeyPress?.Invoke(this, e);
			grid.MouseDown += (s, e) => MouseDown?.Invoke(this, e);
			grid.MouseUp += (s, e) =>
			{
				MouseUp?.Invoke(this, e);
				if (e.Button != MouseButtons.Right) return;
				var hit = CalcHitInfo(e.Location);
				if (hit.InRow) FocusedRowHandle = hit.RowHandle;
				bool onColumn = hit.HitTest == GridHitTest.Column;
				var menu = onColumn && OptionsMenu.EnableColumnMenu ? new GridViewColumnMenu(this, hit.Column) : null;
				var args = new PopupMenuShowingEventArgs(hit.InRow ? GridMenuType.Row : onColumn ? GridMenuType.Column : GridMenuType.User, menu, e.Location, hit);
				PopupMenuShowing?.Invoke(this, args);
				if (args.Allow && args.Menu != null) args.Menu.Show(grid, e.Location);
			};
			grid.CellPainting += (s, e) =>
			{
				if (CustomDrawCell == null || e.RowIndex < 0 || e.ColumnIndex < 0) return;
				var column = grid.Columns[e.ColumnIndex].Tag as GridColumn;
				var appearance = new AppearanceObject { BackColor = e.CellStyle.BackColor, ForeColor = e.CellStyle.ForeColor, Font = e.CellStyle.Font };
				var args = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, appearance, e.RowIndex, column, e.Value, Convert.ToString(e.FormattedValue));
				CustomDrawCell(this, args);
				if (args.Handled) { e.Handled = true; return; }
				e.CellStyle.BackColor = appearance.BackColor;
				e.CellStyle.ForeColor = appearance.ForeColor;
				if (appearance.Font != null) e.CellStyle.Font = appearance.Font;
			};
			grid.CellFormatting += (s, e) =>
			{
				if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
				var column = grid.Columns[e.ColumnIndex].Tag as GridColumn;
				if (column?.ColumnEdit != null && !(column.ColumnEdit is RepositoryItemCheckEdit)) { e.Value = column.ColumnEdit.GetDisplayText(e.Value); e.FormattingApplied = true; }
				else if (column != null && !string.IsNullOrEmpty(column.DisplayFormat.FormatString)) e.CellStyle.Format = column.DisplayFormat.FormatString;
				// RowStyle is raised again for each cell formatted, with a fresh appearance each
				// time. DevExpress raises it per row when rows are painted.
				if (RowStyle != null)
				{
					var rowAppearance = new AppearanceObject();
					RowStyle(this, new RowStyleEventArgs(e.RowIndex, rowAppearance));
					Apply(rowAppearance, e.CellStyle);
				}
				if (RowCellStyle != null)
				{
					var appearance = new AppearanceObject();
					RowCellStyle(this, new RowCellStyleEventArgs(e.RowIndex, column, appearance));
					Apply(appearance, e.CellStyle);
				}
			};
			// CustomRowCellEdit is raised only when a cell starts editing, and any RepositoryItem
			// a handler assigns is ignored. DevExpress raises it for every cell shown and uses the
			// assigned editor for display and editing.
			grid.CellBeginEdit += (s, e) =>
			{
				var column = grid.Columns[e.ColumnIndex].Tag as GridColumn;
				var args = new CustomRowCellEditEventArgs(e.RowIndex, column, column?.ColumnEdit);
				CustomRowCellEdit?.Invoke(this, args);
				CustomRowCellEditForEditing?.Invoke(this, args);
			};
			grid.Paint += (s, e) =>
			{
				if (CustomDrawEmptyForeground == null || grid.Rows.Count > 0) return;
				var bounds = grid.DisplayRectangle;
				if (grid.ColumnHeadersVisible) { bounds.Y += grid.ColumnHeadersHeight; bounds.Height -= grid.ColumnHeadersHeight; }
				CustomDrawEmptyForeground(this, new CustomDrawEventArgs(e.Graphics, bounds, Appearance.Empty));
			};
			// A row the user adds is reported as the row before the grid's new-row line. For
			// example, with three data rows plus the new-row line, the added row at index 3 gives
			// e.Row.Index 4, so the handle is 3.
			grid.UserAddedRow += (s, e) => RaiseInitNewRow(e.Row.Index - 1);
			grid.EditingControlShowing += (s, e) => { _activeEditor = e.Control; ShownEditor?.Invoke(this, EventArgs.Empty); };
			grid.CellEndEdit += (s, e) => { if (_activeEditor == null) return; HiddenEditor?.Invoke(this, EventArgs.Empty); _activeEditor = null; };
		}

		private static void Apply(AppearanceObject appearance, DataGridViewCellStyle style)
		{
			if (appearance.Options.UseBackColor) style.BackColor = appearance.BackColor;
			if (appearance.Options.UseForeColor) style.ForeColor = appearance.ForeColor;
			if (appearance.Options.UseFont && appearance.Font != null) style.Font = appearance.Font;
		}
	}

	public class RowClickEventArgs : DXMouseEventArgs
	{
		public RowClickEventArgs(DXMouseEventArgs e, int rowHandle, GridHitInfo hitInfo) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; HitInfo = hitInfo; }
		public int RowHandle { get; }
		public GridHitInfo HitInfo { get; }
	}
	public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

	public class RowCellClickEventArgs : DXMouseEventArgs
	{
		public RowCellClickEventArgs(DXMouseEventArgs e, int rowHandle, GridColumn column) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; Column = column; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
	}
	public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

	public class RowCellStyleEventArgs : EventArgs
	{
		public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; Appearance = appearance; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public AppearanceObject Appearance { get; }
	}
	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

	public class RowStyleEventArgs : EventArgs
	{
		public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
		public int RowHandle { get; }
		public AppearanceObject Appearance { get; }
	}
	public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

	public class CustomRowCellEditEventArgs : EventArgs
	{
		public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem) { RowHandle = rowHandle; Column = column; RepositoryItem = repositoryItem; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public RepositoryItem RepositoryItem { get; set; }
	}
	public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

	/// <summary>Menu the grid shows on right click; handlers fill or replace it.</summary>
	public class PopupMenuShowingEventArgs : EventArgs
	{
		public PopupMenuShowingEventArgs(GridMenuType menuType, GridViewMenu menu, Point point, GridHitInfo hitInfo) { MenuType = menuType; Menu = menu; Point = point; HitInfo = hitInfo; }
		public GridMenuType MenuType { get; }
		public GridViewMenu Menu { get; set; }
		public Point Point { get; }
		public GridHitInfo HitInfo { get; }
		public bool Allow { get; set; } = true;
	}
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	public class GridMenuItemClickEventArgs : EventArgs
	{
		public GridMenuItemClickEventArgs(GridColumn column, object item) { Column = column; Item = item; }
		public GridColumn Column { get; }
		public object Item { get; }
		public bool Handled { get; set; }
	}
	public delegate void GridMenuItemClickEventHandler(object sender, GridMenuItemClickEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public enum GridHitTest { None, RowCell, Row, RowIndicator, Column, ColumnEdge, GroupPanel, EmptyRow, VertLastRow, Footer, FilterPanel }

	/// <summary>What lies under a point of a grid view.</summary>
	public class GridHitInfo
	{
		public GridHitInfo() { RowHandle = DevExpress.XtraGrid.GridControl.InvalidRowHandle; }
		public int RowHandle { get; set; }
		public GridColumn Column { get; set; }
		public GridHitTest HitTest { get; set; }
		public bool InRow { get { return RowHandle >= 0; } }
		public bool InRowCell { get { return InRow && Column != null; } }
		public bool IsValid { get { return HitTest != GridHitTest.None; } }
	}
}

namespace DevExpress.XtraGrid
{
	public class GridGroupSummaryItemCollection : System.Collections.Generic.List<GridGroupSummaryItem>
	{
		public void AddRange(GridGroupSummaryItem[] items) { base.AddRange(items); }
	}
}
