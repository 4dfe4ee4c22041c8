using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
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
