using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Members of the view read by its parts: the selection is read from the presentation shown now
	/// (tree, grouped grid or grid).
	/// </summary>
	public sealed partial class TreeNodeContentView
	{
		/// <summary>
		/// The list shown is not modifiable (an external vocabulary or a search folder): its register
		/// commands are restricted. Set by DisplayGrid.
		/// </summary>
		private bool readOnly;

		/// <summary>
		/// Set before the content popup menu shows, while the tree is visible: the menu belongs to a tree node.
		/// </summary>
		private bool isTreeEdit;

		/// <summary>
		/// Backing field of UnreadInstructionsCountChanged, fired by FireUnreadInstructionsCountChanged.
		/// </summary>
		private EventHandler yg;

		/// <summary>
		/// The document whose archive rights GetSelectedDocumentRightsRepeated holds now.
		/// </summary>
		private long _lastRequestedDocId;

		/// <summary>
		/// Raised when the grid's filter parameter panel is shown or hidden.
		/// </summary>
		public event EventHandler ApplyAdditionalFilterEvent;

		/// <summary>
		/// Raised after the user is told to choose a filter for the search folder.
		/// </summary>
		public event EventHandler NeedModifySearchFolderEvent;

		/// <summary>
		/// The user part of the string filter last applied by ApplyStringFilter.
		/// </summary>
		private string RowFilter { get; set; }

		/// <summary>
		/// Filters of the view that the filter commands act on; null while no filterable view is shown.
		/// </summary>
		private UserFilterStructure UserFilter
		{
			get { return _filterableView == null ? null : _filterableView.UserFilter; }
		}

		private DateFilterStructure DateFilter
		{
			get { return _filterableView == null ? null : _filterableView.DateFilter; }
		}

		private ReadFilterStructure ReadFilter
		{
			get { return _filterableView == null ? null : _filterableView.ReadFilter; }
		}

		private List<FilterSimpleStructure> RecentUsedFilter
		{
			get { return _filterableView == null ? null : _filterableView.RecentUsedFilter; }
		}

		private bool IsFilterParameterPanelCollapsed
		{
			get { return _filterableView != null && _filterableView.IsFilterParameterPanelCollapsed; }
		}

		/// <summary>
		/// Database table of the filterable view, for its filters list; empty while none is shown.
		/// </summary>
		private Guid TableID
		{
			get { return _filterableView == null ? Guid.Empty : _filterableView.TableDatabaseID; }
		}

		/// <summary>
		/// The grid shows a document search folder.
		/// </summary>
		private bool IsSearchNode
		{
			get { return grid.IsDocSearchFolder; }
		}

		/// <summary>
		/// Date and read restrictions may be applied: in a search folder only once the search has run.
		/// </summary>
		private bool AllowApplyingAdditionalFilters
		{
			get { return grid.AllowApplyingAdditionalFilters; }
		}

		/// <summary>
		/// The shown list is a sending group vocabulary, whose rows the grid shows in groups.
		/// </summary>
		private bool IsSendingGroup
		{
			get
			{
				var list = DisplayedObject as IObjectList;
				return list != null && list.ItemEntity.Name.StartsWith("SENDING", StringComparison.Ordinal);
			}
		}

		/// <summary>
		/// Creates the pane; it shows none of its four presentations until a node is displayed.
		/// </summary>
		public TreeNodeContentView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The vocabularies of users, organizations and nomenclatures are shown grouped by the tree
		/// of their groups (departments, organization groups, nomenclature sections).
		/// </summary>
		private bool NeedShowGroupedGrid(string entityName)
		{
			return entityName == "USER" || entityName == "ORGANIZATION" || entityName == "NOMENCLATURE";
		}

		/// <summary>
		/// Shows the list in the plain grid; the grid's filters become the ones the filter commands
		/// act on (the tree's RefreshFilter event then refills their menus).
		/// </summary>
		private void DisplayGrid(IObjectList objectList)
		{
			readOnly = !(objectList is ModifiableObjectList);
			grid.DisplayedObject = objectList;
			grid.Show();
			tree.Hide();
			tree.DisplayedObject = null;
			listView.Hide();
			listView.Clear();
			groupedGrid.Hide();
			groupedGrid.DisplayedObject = null;
			_filterableView = grid;
		}

		/// <summary>
		/// Shows the list in the grouped grid; shown again, the list and its groups tree are read
		/// anew.
		/// </summary>
		private void DisplayGroupedGrid(IObjectList objectList)
		{
			readOnly = !(objectList is ModifiableObjectList);
			groupedGrid.DisplayedObject = null;
			groupedGrid.DisplayedObject = objectList;
			groupedGrid.Show();
			grid.Hide();
			grid.DisplayedObject = null;
			tree.Hide();
			tree.DisplayedObject = null;
			listView.Hide();
			listView.Clear();
			_filterableView = groupedGrid.Grid;
		}

		/// <summary>
		/// Shows nothing: every presentation is hidden and drops its content.
		/// </summary>
		private void DisplayStub()
		{
			grid.Hide();
			grid.DisplayedObject = null;
			groupedGrid.Hide();
			groupedGrid.DisplayedObject = null;
			tree.Hide();
			tree.DisplayedObject = null;
			listView.Hide();
			listView.Clear();
			_filterableView = null;
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new TalbeVia.SmartControls.ObjectListGridView();
			this.groupedGrid = new TalbeVia.SmartControls.ObjectListGroupedGridView();
			this.tree = new TalbeVia.SmartControls.ObjectListTree();
			this.listView = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AllowMultipleSelection = true;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(600, 400);
			this.grid.TabIndex = 0;
			this.grid.Visible = false;
			this.grid.GridChanged += new System.EventHandler(this.grid_GridChanged);
			this.grid.FilterPanelEvent += new System.EventHandler(this.grid_FilterPanelEvent);
			this.grid.NonAvailableSearch += new System.EventHandler(this.grid_NeedModifySearchFolder);
			this.grid.FocusRowChanged += new System.EventHandler(this.grid_FocusedRowChanged);
			this.grid.SelectionChanged += new System.EventHandler(this.grid_SelectionChanged);
			this.grid.ItemActivate += new System.EventHandler(this.grid_ItemActivate);
			this.grid.FocusChanged += new System.EventHandler(this.grid_GridFocusChanged);
			this.grid.CancelFilterEvent += new System.EventHandler(this.grid_CancelFilterEvent);
			this.grid.RepealFilterEvent += new System.EventHandler(this.grid_RepealFilterEvent);
			this.grid.ApplyFilterEvent += new System.EventHandler(this.grid_ApplyFilterEvent);
			this.grid.gridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grid_GridKeyDown);
			// 
			// groupedGrid
			// 
			this.groupedGrid.AllowMultipleSelection = true;
			this.groupedGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupedGrid.Location = new System.Drawing.Point(0, 0);
			this.groupedGrid.Name = "groupedGrid";
			this.groupedGrid.Size = new System.Drawing.Size(600, 400);
			this.groupedGrid.TabIndex = 1;
			this.groupedGrid.Visible = false;
			this.groupedGrid.ItemActivate += new System.EventHandler(this.grid_ItemActivate);
			// 
			// tree
			// 
			this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tree.Location = new System.Drawing.Point(0, 0);
			this.tree.Name = "tree";
			this.tree.Size = new System.Drawing.Size(600, 400);
			this.tree.TabIndex = 2;
			this.tree.Visible = false;
			this.tree.SelectedObjectChanged += new System.EventHandler(this.tree_FocusedRowChanged);
			this.tree.ItemActivate += new System.EventHandler(this.tree_ItemActivate);
			this.tree.Tree.NodesReloaded += new System.EventHandler(this.tree_GridChanged);
			this.tree.Tree.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.tree_FocusChanged);
			this.tree.Tree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tree_TreeKeyDown);
			// 
			// listView
			// 
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(600, 400);
			this.listView.TabIndex = 3;
			this.listView.View = System.Windows.Forms.View.List;
			this.listView.Visible = false;
			this.listView.DoubleClick += new System.EventHandler(this.foldersListView_DoubleClick);
			// 
			// TreeNodeContentView
			// 
			this.Controls.Add(this.grid);
			this.Controls.Add(this.groupedGrid);
			this.Controls.Add(this.tree);
			this.Controls.Add(this.listView);
			this.Name = "TreeNodeContentView";
			this.Size = new System.Drawing.Size(600, 400);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Reloads the sent instructions in the list, so they leave the drafts folder view.
		/// </summary>
		private void RefreshDrafts(long[] ids)
		{
			RefreshGrid("INSTRUCTION", ids);
		}

		/// <summary>
		/// The plain grid of the view.
		/// </summary>
		public ObjectListGridView Grid
		{
			get { return grid; }
		}

		/// <summary>
		/// The grouped grid of the view.
		/// </summary>
		public ObjectListGroupedGridView GroupedGrid
		{
			get { return groupedGrid; }
		}

		/// <summary>
		/// The grid whose rows are shown now: the grouped grid's when it is visible, else the plain grid.
		/// </summary>
		private ObjectListGridView CurrentGrid
		{
			get { return groupedGrid != null && groupedGrid.Visible ? groupedGrid.Grid : grid; }
		}

		/// <summary>
		/// The focused row of the grid shown now.
		/// </summary>
		public DataRow SelectedRow
		{
			get { return CurrentGrid == null ? null : CurrentGrid.FocusedRow; }
		}

		/// <summary>
		/// The selected rows of the grid shown now.
		/// </summary>
		public List<DataRow> SelectedRows
		{
			get { return CurrentGrid == null ? new List<DataRow>() : CurrentGrid.SelectedRows; }
		}

		public event EventHandler UnreadInstructionsCountChanged
		{
			add { yg += value; }
			remove { yg -= value; }
		}

		public bool IsTreeVisible
		{
			get { return tree != null && tree.Visible; }
		}

		public bool IsTreeEdit
		{
			get { return isTreeEdit; }
		}

		/// <summary>
		/// The list view that shows the content now.
		/// </summary>
		private ObjectListView CurrentListView
		{
			get
			{
				if (IsTreeVisible)
				{
					return tree;
				}
				if (groupedGrid != null && groupedGrid.Visible)
				{
					return groupedGrid;
				}
				return grid;
			}
		}

		public IDocumentViewDocument SelectedObject
		{
			get { return CurrentListView == null ? null : CurrentListView.SelectedObject; }
		}

		public IViewableObject[] FullSelection
		{
			get { return CurrentListView == null ? null : CurrentListView.FullSelection; }
		}

		public int SelectedCount
		{
			get { return CurrentListView == null ? 0 : CurrentListView.SelectedCount; }
		}
	}
}
