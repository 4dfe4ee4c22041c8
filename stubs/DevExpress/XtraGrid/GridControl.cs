// Stand-in for the DevExpress library: the grid control, shown by a DataGridView bound to its data source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	public enum ColumnSortMode { Default, Value, DisplayText, Custom }

	/// <summary>A level of the grid's view tree.</summary>
	public class GridLevelNode
	{
		public string RelationName { get; set; }
		public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
	}

	public class GridLevelNodeCollection : List<GridLevelNode>
	{
		public void AddRange(GridLevelNode[] nodes) { base.AddRange(nodes); }
	}

	public class ViewCollection : List<BaseView>
	{
		public void AddRange(BaseView[] views) { base.AddRange(views); }
	}

	public class ViewFocusEventArgs : EventArgs
	{
		public ViewFocusEventArgs(BaseView previousView, BaseView view) { PreviousView = previousView; View = view; }
		public BaseView PreviousView { get; }
		public BaseView View { get; }
	}
	public delegate void ViewFocusEventHandler(object sender, ViewFocusEventArgs e);

	/// <summary>A navigator button: only whether it is shown.</summary>
	public class NavigatorButton
	{
		public bool Visible { get; set; } = true;
	}

	/// <summary>The buttons of the grid's embedded navigator.</summary>
	public class NavigatorButtons
	{
		public NavigatorButton Append { get; } = new NavigatorButton();
		public NavigatorButton CancelEdit { get; } = new NavigatorButton();
		public NavigatorButton Edit { get; } = new NavigatorButton();
		public NavigatorButton EndEdit { get; } = new NavigatorButton();
		public NavigatorButton Remove { get; } = new NavigatorButton();
	}

	/// <summary>The grid's embedded record navigator: its buttons and the "record {0} of {1}" text format.</summary>
	public class ControlNavigator
	{
		public string Name { get; set; }
		public NavigatorButtons Buttons { get; } = new NavigatorButtons();
		public string TextStringFormat { get; set; } = "{0} / {1}";
	}

	/// <summary>Shows its data source through its main view.</summary>
	public class GridControl : Control, ISupportInitialize, DevExpress.XtraPrinting.IPrintable
	{
		private BaseView _mainView;
		private object _dataSource;
		private BaseView _focusedView;

		public GridControl()
		{
			// DevExpress paints the grid itself; this stub hosts a DataGridView that fills the
			// control and re-raises its mouse, key, focus and drag events as the GridControl's
			// own. Coordinates need no conversion because the docked grid sits at the control's
			// origin.
			Grid = new DataGridView
			{
				Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoGenerateColumns = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersWidth = 24, BackgroundColor = System.Drawing.SystemColors.Window,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
			};
			Controls.Add(Grid);
			Grid.MouseDown += (s, e) => OnMouseDown(e);
			Grid.MouseUp += (s, e) => OnMouseUp(e);
			Grid.MouseMove += (s, e) => OnMouseMove(e);
			Grid.Click += (s, e) => OnClick(e);
			Grid.DoubleClick += (s, e) => OnDoubleClick(e);
			Grid.KeyDown += (s, e) => OnKeyDown(e);
			Grid.KeyUp += (s, e) => OnKeyUp(e);
			Grid.KeyPress += (s, e) => OnKeyPress(e);
			Grid.GotFocus += (s, e) => OnGotFocus(e);
			Grid.LostFocus += (s, e) => OnLostFocus(e);
			Grid.DragEnter += (s, e) => OnDragEnter(e);
			Grid.DragOver += (s, e) => OnDragOver(e);
			Grid.DragDrop += (s, e) => OnDragDrop(e);
		}

		public event ViewFocusEventHandler FocusedViewChanged;

		/// <summary>The DataGridView that shows the rows.</summary>
		internal DataGridView Grid { get; }

		public const int InvalidRowHandle = -2147483648;
		public const int AutoFilterRowHandle = -999997;

		public ViewCollection ViewCollection { get; } = new ViewCollection();
		public ViewCollection Views { get { return ViewCollection; } }
		public GridLevelNode LevelTree { get; } = new GridLevelNode();
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public string DataMember { get; set; }

		private DevExpress.Utils.ToolTipController _toolTipController;

		public DevExpress.Utils.ToolTipController ToolTipController
		{
			get { return _toolTipController; }
			set { _toolTipController = value; value?.Attach(Grid); }
		}
		public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();

		public BaseView MainView
		{
			get { return _mainView; }
			set
			{
				_mainView = value;
				if (value != null) { value.GridControl = this; if (!ViewCollection.Contains(value)) ViewCollection.Add(value); value.Attach(); }
				FocusedView = value;
			}
		}

		public BaseView DefaultView { get { return _mainView; } }

		public BaseView FocusedView
		{
			get { return _focusedView; }
			set
			{
				if (_focusedView == value) return;
				var previous = _focusedView;
				_focusedView = value;
				FocusedViewChanged?.Invoke(this, new ViewFocusEventArgs(previous, value));
			}
		}

		public object DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; _mainView?.Attach(); }
		}


		public void BeginUpdate() { _mainView?.BeginUpdate(); }
		public void EndUpdate() { _mainView?.EndUpdate(); }

		public void ForceInitialize() { _mainView?.Attach(); }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { _mainView?.Attach(); }

		/// <summary>Options set on the view after it was attached take effect when the grid is shown.</summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			_mainView?.Attach();
		}

		string[] DevExpress.XtraPrinting.IPrintable.GetPrintHeaders()
		{
			return Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Select(c => c.HeaderText).ToArray();
		}

		IEnumerable<string[]> DevExpress.XtraPrinting.IPrintable.GetPrintRows()
		{
			var columns = Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
			foreach (DataGridViewRow row in Grid.Rows)
				if (row.Visible) yield return columns.Select(c => Convert.ToString(row.Cells[c.Index].FormattedValue)).ToArray();
		}
	}

	/// <summary>A summary shown in group rows.</summary>
	public class GridGroupSummaryItem
	{
		public GridGroupSummaryItem() { }
		/// <summary>
		/// This stub drops the showInColumn argument, whereas DevExpress keeps it as the column
		/// whose group footer shows the summary; this stub builds no group rows in any case.
		/// </summary>
		public GridGroupSummaryItem(DevExpress.Data.SummaryItemType summaryType, string fieldName, DevExpress.XtraGrid.Columns.GridColumn showInColumn, string displayFormat)
		{
			SummaryType = summaryType; FieldName = fieldName; DisplayFormat = displayFormat;
		}
		public DevExpress.Data.SummaryItemType SummaryType { get; set; }
		public string FieldName { get; set; }
		public string DisplayFormat { get; set; }
	}
}

namespace DevExpress.XtraGrid.Columns
{
	using DevExpress.Utils;
	using DevExpress.XtraGrid.Views.Grid;

	public class OptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AllowFocus { get; set; } = true;
		public DefaultBoolean AllowSort { get; set; }
		public DefaultBoolean AllowGroup { get; set; }
		public DefaultBoolean AllowMerge { get; set; }
		public DefaultBoolean Printable { get; set; }
		public bool AllowIncrementalSearch { get; set; } = true;
		public bool AllowShowHide { get; set; } = true;
		public bool ShowInExpressionEditor { get; set; } = true;
		public bool TabStop { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool ShowCaption { get; set; } = true;
	}

	public class OptionsColumnEditForm
	{
		public bool UseEditorColRowSpan { get; set; } = true;
	}

	public class OptionsColumnFilter
	{
		public bool AllowFilter { get; set; } = true;
	}

	/// <summary>A column of a grid view: caption and the field whose value it shows.</summary>
	public class GridColumn : Component
	{
		private bool _visible;
		private int _visibleIndex = -1;
		private string _caption = string.Empty;
		private int _width = 75;

		public ColumnView View { get; internal set; }
		public string Name { get; set; }
		public string FieldName { get; set; } = string.Empty;
		public RepositoryItem ColumnEdit { get; set; }
		public string ColumnEditName { get { return ColumnEdit?.Name; } set { ColumnEdit = View?.GridControl?.RepositoryItems.Find(r => r.Name == value) ?? ColumnEdit; } }

		/// <summary>The editor of the column's cells: its own, or a text editor made on first use.</summary>
		public RepositoryItem RealColumnEdit { get { return ColumnEdit ?? (ColumnEdit = new RepositoryItemTextEdit()); } }
		public OptionsColumnEditForm OptionsEditForm { get; } = new OptionsColumnEditForm();
		public DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum ShowButtonMode { get; set; }
		public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }
		public int SortIndex { get; set; } = -1;
		public int GroupIndex { get; set; } = -1;
		public int MinWidth { get; set; }
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
		public object Tag { get; set; }
		public string ToolTip { get; set; }
		/// <summary>Whether the column may be listed in the customization form (OptionsColumn.ShowInCustomizationForm).</summary>
		public bool CanShowInCustomizationForm { get { return OptionsColumn.ShowInCustomizationForm; } }

		public string Caption { get { return _caption; } set { _caption = value; View?.Attach(); } }
		public int Width { get { return _width; } set { _width = value; View?.Attach(); } }

		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible == value) return;
				_visible = value;
				if (value && _visibleIndex < 0 && View != null) { int count = 0; foreach (GridColumn c in View.Columns) if (c._visibleIndex >= 0) count++; _visibleIndex = count; }
				if (!value) _visibleIndex = -1;
				View?.Attach();
			}
		}

		public int VisibleIndex
		{
			get { return _visibleIndex; }
			// Setting the index here leaves the other columns' indexes alone, unlike DevExpress,
			// which renumbers them. Columns with equal indexes keep their collection order in
			// VisibleColumns, because OrderBy is stable.
			set { _visibleIndex = value; _visible = value >= 0; View?.Attach(); }
		}

		public string GetCaption() { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; }

		public override string ToString() { return GetCaption(); }
	}

	public class GridColumnSortInfo
	{
		public GridColumnSortInfo(GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
		public GridColumn Column { get; }
		public DevExpress.Data.ColumnSortOrder SortOrder { get; }
	}

	/// <summary>The sort of a view; adding or clearing re-sorts it.</summary>
	public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
	{
		internal event Action Changed;

		public new void Add(GridColumnSortInfo info) { base.Add(info); info.Column.SortOrder = info.SortOrder; Changed?.Invoke(); }
		public void Add(GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder) { Add(new GridColumnSortInfo(column, sortOrder)); }
		public void AddRange(GridColumnSortInfo[] infos) { foreach (var i in infos) Add(i); }
		public void ClearAndAddRange(GridColumnSortInfo[] infos) { Clear(); AddRange(infos); }
		/// <summary>
		/// In this stub Clear leaves each column's SortOrder as it was, while DevExpress makes the
		/// columns unsorted. ApplySort then returns early on the empty list, so the grid keeps its
		/// last row order.
		/// </summary>
		public new void Clear() { base.Clear(); Changed?.Invoke(); }
	}

	public class GridColumnCollection : CollectionBase, IEnumerable<GridColumn>
	{
		private readonly ColumnView _view;

		public GridColumnCollection(ColumnView view) { _view = view; }

		public GridColumn this[int index] { get { return (GridColumn)List[index]; } }
		public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }

		public GridColumn Add() { var c = new GridColumn(); List.Add(c); return c; }
		public int Add(GridColumn column) { return List.Add(column); }
		public void AddRange(GridColumn[] columns) { foreach (var c in columns) List.Add(c); }
		public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName, Caption = fieldName }; List.Add(c); return c; }
		public int IndexOf(GridColumn column) { return List.IndexOf(column); }
		public void Remove(GridColumn column) { List.Remove(column); }
		public void Insert(int index, GridColumn column) { List.Insert(index, column); }

		public GridColumn ColumnByFieldName(string fieldName) { foreach (GridColumn c in List) if (c.FieldName == fieldName) return c; return null; }
		public GridColumn ColumnByName(string name) { foreach (GridColumn c in List) if (c.Name == name) return c; return null; }

		IEnumerator<GridColumn> IEnumerable<GridColumn>.GetEnumerator() { foreach (GridColumn c in List) yield return c; }

		protected override void OnInsertComplete(int index, object value) { ((GridColumn)value).View = _view; _view.Attach(); }
		protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; _view.Attach(); }
		protected override void OnClearComplete() { _view.Attach(); }
	}
}
