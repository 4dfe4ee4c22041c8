// Stand-in for the DevExpress library: grid views over the grid control's DataGridView (row handle = row index).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
	public enum ShowFilterPanelMode { Default, ShowAlways, Never }
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

	/// <summary>A way of showing the grid's data.</summary>
	public class BaseView : Component, ISupportInitialize
	{
		private int _updateCount;

		public BaseView() { }

		private GridControl _gridControl;

		/// <summary>The grid showing this view; focus entering or leaving it raises GotFocus/LostFocus.</summary>
		public GridControl GridControl
		{
			get { return _gridControl; }
			set
			{
				if (_gridControl != null) { _gridControl.Enter -= GridControlEnter; _gridControl.Leave -= GridControlLeave; }
				_gridControl = value;
				if (_gridControl != null) { _gridControl.Enter += GridControlEnter; _gridControl.Leave += GridControlLeave; }
			}
		}
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;
		private void GridControlEnter(object sender, EventArgs e) { GotFocus?.Invoke(this, e); }
		private void GridControlLeave(object sender, EventArgs e) { LostFocus?.Invoke(this, e); }
		public string Name { get; set; }
		public string ViewCaption { get; set; }
		/// <summary>
		/// Always null in this stub; in DevExpress a detail view returns its master view.
		/// </summary>
		public BaseView ParentView { get { return null; } }

		public virtual int RowCount { get { return 0; } }
		public object DataSource { get { return GridControl?.DataSource; } }

		protected bool IsUpdating { get { return _updateCount > 0; } }

		public void BeginUpdate() { _updateCount++; }
		public void EndUpdate() { if (_updateCount > 0 && --_updateCount == 0) Attach(); }
		public void BeginDataUpdate() { BeginUpdate(); }
		public void EndDataUpdate() { EndUpdate(); }
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }

		public void Focus() { GridControl?.Focus(); }

		public virtual void RefreshData() { Attach(); }


		/// <summary>Shows the grid's data source with this view's settings.</summary>
		internal virtual void Attach() { }
	}

	/// <summary>A view with columns and rows.</summary>
	public partial class ColumnView : BaseView
	{
		private int _focusedRowHandle = GridControl.InvalidRowHandle;
		private bool _binding;
		private readonly Dictionary<string, object> _unboundValues = new Dictionary<string, object>();

		public ColumnView()
		{
			Columns = new GridColumnCollection(this);
			SortInfo.Changed += ApplySort;
		}

		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;
		public event CustomColumnSortEventHandler CustomColumnSort;
		public event RowFilterEventHandler CustomRowFilter;
		public event InitNewRowEventHandler InitNewRow;
		public event CancelEventHandler ShowingEditor;
		public event DragObjectStartEventHandler DragObjectStart;
		public event DragObjectDropEventHandler DragObjectDrop;

		/// <summary>Column header drags of the grid: start on header mouse-down, drop when the column's place changed.</summary>
		protected void HookColumnDrag(DataGridView grid)
		{
			grid.AllowUserToOrderColumns = true;
			grid.CellMouseDown += (s, e) =>
			{
				if (e.RowIndex != -1 || e.ColumnIndex < 0) return;
				var column = grid.Columns[e.ColumnIndex].Tag as GridColumn;
				var args = new DragObjectStartEventArgs(column);
				DragObjectStart?.Invoke(this, args);
				grid.AllowUserToOrderColumns = args.Allow;
			};
			grid.ColumnDisplayIndexChanged += (s, e) =>
			{
				var column = e.Column.Tag as GridColumn;
				if (column == null || _binding) return;
				DragObjectDrop?.Invoke(this, new DragObjectDropEventArgs(column, e.Column.DisplayIndex));
			};
		}

		public GridColumnCollection Columns { get; }
		public GridColumn FocusedColumn { get; set; }
		public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();

		public List<GridColumn> VisibleColumns { get { return Columns.Cast<GridColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); } }

		public List<GridColumn> SortedColumns { get { return Columns.Cast<GridColumn>().Where(c => c.SortOrder != DevExpress.Data.ColumnSortOrder.None).ToList(); } }

		protected DataGridView Grid { get { return GridControl?.Grid; } }

		public override int RowCount { get { return Grid == null ? 0 : Grid.Rows.Cast<DataGridViewRow>().Count(r => r.Visible && !r.IsNewRow); } }
		public int DataRowCount { get { return RowCount; } }
		public int SelectedRowsCount { get { return Grid == null ? 0 : Grid.SelectedRows.Count; } }

		public int FocusedRowHandle
		{
			get { return _focusedRowHandle; }
			set
			{
				if (Grid != null && IsValidRowHandle(value) && Grid.Rows[value].Visible)
				{
					var row = Grid.Rows[value];
					var cell = row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
					if (cell != null && Grid.CurrentCell != cell) { try { Grid.CurrentCell = cell; } catch (InvalidOperationException) { } }
					if (!row.Selected && !IsMultiSelect) { Grid.ClearSelection(); row.Selected = true; }
				}
				SetFocusedRow(value);
			}
		}

		protected virtual bool IsMultiSelect { get { return false; } }

		public bool IsValidRowHandle(int rowHandle) { return Grid != null && rowHandle >= 0 && rowHandle < Grid.Rows.Count && !Grid.Rows[rowHandle].IsNewRow; }
		public bool IsDataRow(int rowHandle) { return IsValidRowHandle(rowHandle); }
		/// <summary>
		/// Always false here, since this stub has no grouping; DevExpress gives group rows negative
		/// handles and answers true for them.
		/// </summary>
		public bool IsGroupRow(int rowHandle) { return false; }

		public object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? Grid.Rows[rowHandle].DataBoundItem : null; }
		public DataRow GetDataRow(int rowHandle) { return (GetRow(rowHandle) as DataRowView)?.Row; }
		public object GetFocusedRow() { return GetRow(FocusedRowHandle); }
		public DataRow GetFocusedDataRow() { return GetDataRow(FocusedRowHandle); }
		/// <summary>
		/// In this stub the row handle, the data source index and the DataGridView row index are
		/// one number. In DevExpress, sorting and grouping make view handles differ from data
		/// source indexes.
		/// </summary>
		public int ViewRowHandleToDataSourceIndex(int rowHandle) { return rowHandle; }
		/// <summary>
		/// Returns its argument here, whereas DevExpress returns the handle of a data row inside
		/// the group.
		/// </summary>
		public int GetDataRowHandleByGroupRowHandle(int groupRowHandle) { return groupRowHandle; }
		public int GetRowHandle(int dataSourceIndex) { return dataSourceIndex; }

		public int[] GetSelectedRows()
		{
			if (Grid == null) return new int[0];
			var rows = Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
			return rows.Length > 0 || !IsValidRowHandle(FocusedRowHandle) ? rows : new[] { FocusedRowHandle };
		}

		public void SelectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) Grid.Rows[rowHandle].Selected = true; }
		public void UnselectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) Grid.Rows[rowHandle].Selected = false; }
		public void SelectRows(int startRowHandle, int endRowHandle) { for (int i = Math.Min(startRowHandle, endRowHandle); i <= Math.Max(startRowHandle, endRowHandle); i++) SelectRow(i); }
		public void SelectAll() { Grid?.SelectAll(); }
		public void ClearSelection() { Grid?.ClearSelection(); }

		public void MoveFirst() { FocusedRowHandle = 0; }
		public void MoveLast() { FocusedRowHandle = RowCount - 1; }
		/// <summary>
		/// There is no bounds check. On the last of 5 rows (handle 4), MoveNext stores handle 5 and
		/// raises FocusedRowChanged without moving the grid, and MovePrev on row 0 stores -1.
		/// DevExpress keeps focus on the edge row.
		/// </summary>
		public void MoveNext() { FocusedRowHandle = FocusedRowHandle + 1; }
		public void MovePrev() { FocusedRowHandle = FocusedRowHandle - 1; }

		public object GetRowCellValue(int rowHandle, GridColumn column) { return column == null ? null : GetRowCellValue(rowHandle, column.FieldName); }

		/// <summary>The field's value of the row's item, or the value set for an unbound column.</summary>
		public object GetRowCellValue(int rowHandle, string fieldName)
		{
			var item = GetRow(rowHandle);
			if (item == null) return null;
			var prop = TypeDescriptor.GetProperties(item).Find(fieldName, true);
			if (prop != null) return prop.GetValue(item);
			object value;
			// DevExpress gets unbound column values from CustomUnboundColumnData handlers. This
			// stub has no such event and returns what SetRowCellValue stored under the item's
			// identity hash and field name, or null.
			return _unboundValues.TryGetValue(UnboundKey(item, fieldName), out value) ? value : null;
		}


		public string GetRowCellDisplayText(int rowHandle, GridColumn column)
		{
			object value = GetRowCellValue(rowHandle, column);
			return column?.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(value) : column != null ? column.DisplayFormat.GetDisplayText(value) : Convert.ToString(value);
		}

		/// <summary>The display text of the field's cell: through its column when the view has one, else the plain value.</summary>
		public string GetRowCellDisplayText(int rowHandle, string fieldName)
		{
			var column = Columns.ColumnByFieldName(fieldName);
			return column != null ? GetRowCellDisplayText(rowHandle, column) : Convert.ToString(GetRowCellValue(rowHandle, fieldName));
		}

		public void SetRowCellValue(int rowHandle, GridColumn column, object value) { if (column != null) SetRowCellValue(rowHandle, column.FieldName, value); }

		public void SetRowCellValue(int rowHandle, string fieldName, object value)
		{
			var item = GetRow(rowHandle);
			if (item == null) return;
			var column = Columns.ColumnByFieldName(fieldName);
			// Raised for changes made in code in this stub, whereas DevExpress raises
			// CellValueChanging only while a user edits a cell; CellValueChanged follows in both.
			CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
			var prop = TypeDescriptor.GetProperties(item).Find(fieldName, true);
			if (prop != null && !prop.IsReadOnly) prop.SetValue(item, value == null && prop.PropertyType == typeof(object) ? DBNull.Value : value);
			else _unboundValues[UnboundKey(item, fieldName)] = value;
			Grid?.InvalidateRow(rowHandle);
			CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
		}


		public void PostEditor() { Grid?.EndEdit(); }
		public void BestFitColumns() { Grid?.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells); }

		/// <summary>Adds a column for each property of the data source's items.</summary>
		public void PopulateColumns()
		{
			var item = ListItems().Cast<object>().FirstOrDefault();
			PropertyDescriptorCollection props = item != null ? TypeDescriptor.GetProperties(item) : ListProperties();
			if (props == null) return;
			BeginUpdate();
			foreach (PropertyDescriptor p in props)
				if (Columns.ColumnByFieldName(p.Name) == null) { var c = Columns.AddField(p.Name); c.Visible = true; }
			EndUpdate();
		}

		/// <summary>Adds a column for each property of the given data source's items (a DataTable gives its columns).</summary>
		public void PopulateColumns(object dataSource)
		{
			BeginUpdate();
			foreach (PropertyDescriptor p in ListBindingHelper.GetListItemProperties(dataSource))
				if (Columns.ColumnByFieldName(p.Name) == null) { var c = Columns.AddField(p.Name); c.Visible = true; }
			EndUpdate();
		}

		internal void RaiseInitNewRow(int rowHandle) { InitNewRow?.Invoke(this, new InitNewRowEventArgs(rowHandle)); }

		internal int RaiseCustomColumnSort(GridColumn column, object value1, object value2, int listIndex1, int listIndex2)
		{
			var e = new CustomColumnSortEventArgs(column, value1, value2, listIndex1, listIndex2);
			CustomColumnSort?.Invoke(this, e);
			return e.Handled ? e.Result : Comparer.Default.Compare(value1, value2);
		}

		protected void SetFocusedRow(int rowHandle)
		{
			if (_focusedRowHandle == rowHandle) return;
			int previous = _focusedRowHandle;
			_focusedRowHandle = rowHandle;
			FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, rowHandle));
		}

		protected void RaiseSelectionChanged() { SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs()); }

		internal override void Attach()
		{
			var grid = Grid;
			if (grid == null || IsUpdating || _binding) return;
			_binding = true;
			try
			{
				grid.SuspendLayout();
				if (grid.DataSource != GridControl.DataSource)
				{
					grid.DataSource = null;
					grid.Columns.Clear();
					if (Columns.Count == 0 && GridControl.DataSource != null) PopulateColumns();
				}
				BuildColumns(grid);
				if (grid.DataSource != GridControl.DataSource)
				{
					grid.DataSource = GridControl.DataSource;
					if (!string.IsNullOrEmpty(GridControl.DataMember)) grid.DataMember = GridControl.DataMember;
				}
				ApplyFilter();
				OnAttached(grid);
				ApplySort();
				grid.ResumeLayout();
			}
			finally { _binding = false; }
			int rowHandle = grid.CurrentRow != null ? grid.CurrentRow.Index : GridControl.InvalidRowHandle;
			SetFocusedRow(rowHandle);
		}

		protected virtual void OnAttached(DataGridView grid) { }

		/// <summary>Sorts by the first sort entry: by the grid's own compare, or by CustomColumnSort for a Custom column.</summary>
		protected virtual void ApplySort()
		{
			var grid = Grid;
			if (grid == null || SortInfo.Count == 0) return;
			// Only the first sort entry is applied, unlike DevExpress, which sorts by every entry
			// in turn.
			var info = SortInfo[0];
			var gridColumn = grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == info.Column);
			if (gridColumn == null || info.SortOrder == DevExpress.Data.ColumnSortOrder.None) return;
			var direction = info.SortOrder == DevExpress.Data.ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
			try
			{
				// CustomColumnSort is raised here only for an unbound grid, because
				// DataGridView.Sort with a comparer throws InvalidOperationException while
				// DataSource is set. Bound Custom columns fall back to the grid's own sort, while
				// DevExpress raises the event either way.
				if (info.Column.SortMode == DevExpress.XtraGrid.ColumnSortMode.Custom && grid.DataSource == null)
					grid.Sort(new RowComparer(this, info.Column, direction));
				else grid.Sort(gridColumn, direction);
			}
			catch (InvalidOperationException) { }
		}

		private sealed class RowComparer : IComparer
		{
			private readonly ColumnView _view;
			private readonly GridColumn _column;
			private readonly int _sign;

			public RowComparer(ColumnView view, GridColumn column, ListSortDirection direction) { _view = view; _column = column; _sign = direction == ListSortDirection.Descending ? -1 : 1; }

			public int Compare(object x, object y)
			{
				var a = (DataGridViewRow)x;
				var b = (DataGridViewRow)y;
				return _sign * _view.RaiseCustomColumnSort(_column, _view.GetRowCellValue(a.Index, _column), _view.GetRowCellValue(b.Index, _column), a.Index, b.Index);
			}
		}

		private void BuildColumns(DataGridView grid)
		{
			var shown = VisibleColumns.ToList();
			foreach (DataGridViewColumn existing in grid.Columns.Cast<DataGridViewColumn>().ToList())
				if (!shown.Any(c => c == existing.Tag)) grid.Columns.Remove(existing);
			int order = 0;
			foreach (var column in shown)
			{
				var gridColumn = grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);
				if (gridColumn == null)
				{
					// Only RepositoryItemCheckEdit gets its own cell type; every other repository
					// item is shown as plain text, while DevExpress uses each item's editor.
					gridColumn = column.ColumnEdit is RepositoryItemCheckEdit ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
					gridColumn.Tag = column;
					gridColumn.DataPropertyName = column.FieldName;
					gridColumn.Name = column.Name ?? column.FieldName;
					grid.Columns.Add(gridColumn);
				}
				gridColumn.HeaderText = column.GetCaption();
				gridColumn.MinimumWidth = Math.Max(2, column.MinWidth);
				gridColumn.FillWeight = Math.Max(1, column.Width);
				gridColumn.ReadOnly = column.OptionsColumn.ReadOnly || !column.OptionsColumn.AllowEdit;
				gridColumn.SortMode = column.OptionsColumn.AllowSort != DefaultBoolean.False ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
				gridColumn.DisplayIndex = order++;
			}
		}

		/// <summary>Hides the rows that the column filters or the CustomRowFilter handlers reject.</summary>
		private void ApplyFilter()
		{
			var grid = Grid;
			if (grid == null || (CustomRowFilter == null && !ActiveFilter.Used)) return;
			var manager = grid.BindingContext != null && grid.DataSource != null ? grid.BindingContext[grid.DataSource, grid.DataMember] as CurrencyManager : null;
			manager?.SuspendBinding();
			foreach (DataGridViewRow row in grid.Rows)
			{
				var e = new RowFilterEventArgs(row.Index);
				if (ActiveFilter.Used) { e.Visible = ActiveFilter.Fits(this, row.Index); e.Handled = true; }
				CustomRowFilter?.Invoke(this, e);
				if (e.Handled && row.Visible != e.Visible) { try { row.Visible = e.Visible; } catch (InvalidOperationException) { } }
			}
			manager?.ResumeBinding();
		}

		private IEnumerable ListItems()
		{
			var source = GridControl?.DataSource;
			var listSource = source as IListSource;
			return (listSource != null ? listSource.GetList() : source as IEnumerable) ?? new object[0];
		}

		private PropertyDescriptorCollection ListProperties()
		{
			var typed = ListItems() as ITypedList;
			return typed?.GetItemProperties(null);
		}

		private static string UnboundKey(object item, string fieldName) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(item) + "\u0001" + fieldName; }
	}

	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText, int listSourceRowIndex) { Column = column; Value = value; DisplayText = displayText; ListSourceRowIndex = listSourceRowIndex; }
		public GridColumn Column { get; }
		public object Value { get; }
		public string DisplayText { get; set; }
		public int ListSourceRowIndex { get; }
	}

	/// <summary>A column header begins to be dragged.</summary>
	public class DragObjectStartEventArgs : EventArgs
	{
		public DragObjectStartEventArgs(object dragObject) { DragObject = dragObject; }
		public object DragObject { get; }
		public bool Allow { get; set; } = true;
	}
	public delegate void DragObjectStartEventHandler(object sender, DragObjectStartEventArgs e);

	/// <summary>A dragged column header was dropped at a new place.</summary>
	public class DragObjectDropEventArgs : EventArgs
	{
		public DragObjectDropEventArgs(object dragObject, object dropInfo) { DragObject = dragObject; DropInfo = dropInfo; }
		public object DragObject { get; }
		public object DropInfo { get; }
	}
	public delegate void DragObjectDropEventHandler(object sender, DragObjectDropEventArgs e);

	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
		public int PrevFocusedRowHandle { get; }
		public int FocusedRowHandle { get; }
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object Value { get; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class CustomColumnSortEventArgs : EventArgs
	{
		public CustomColumnSortEventArgs(GridColumn column, object value1, object value2, int listSourceRowIndex1, int listSourceRowIndex2)
		{
			Column = column; Value1 = value1; Value2 = value2; ListSourceRowIndex1 = listSourceRowIndex1; ListSourceRowIndex2 = listSourceRowIndex2;
		}
		public GridColumn Column { get; }
		public object Value1 { get; }
		public object Value2 { get; }
		public int ListSourceRowIndex1 { get; }
		public int ListSourceRowIndex2 { get; }
		public int Result { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

	public class RowFilterEventArgs : EventArgs
	{
		public RowFilterEventArgs(int listSourceRow) { ListSourceRow = listSourceRow; }
		public int ListSourceRow { get; }
		public bool Visible { get; set; } = true;
		public bool Handled { get; set; }
	}
	public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

	public class InitNewRowEventArgs : EventArgs
	{
		public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
		public int RowHandle { get; }
	}
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

	/// <summary>Raised when a cell is painted; a handler may paint it itself and set Handled.</summary>
	public class RowCellCustomDrawEventArgs : EventArgs
	{
		public RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText)
		{
			Graphics = graphics; Bounds = bounds; Appearance = appearance; RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText;
		}
		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
		public AppearanceObject Appearance { get; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object CellValue { get; }
		public string DisplayText { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

	/// <summary>Raised when an empty view is painted.</summary>
	public class CustomDrawEventArgs : EventArgs
	{
		public CustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance) { Graphics = graphics; Bounds = bounds; Appearance = appearance; }
		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
		public AppearanceObject Appearance { get; }
		public bool Handled { get; set; }
	}
	public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);
}
