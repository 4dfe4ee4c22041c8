/*
 * Shows a list as a group tree beside a grid of its items, with the grid filtered by the group
 * chosen in the tree. DisplayData picks a grouping strategy from the list name, loads the groups
 * into the tree and applies the filter. A change of tree selection, of ShowTree, or of the extra
 * conditions from AddFilter and RemoveFilter rebuilds the grid's RowFilter through the strategy's
 * BuildFilter. Selection, menus, settings and export come from the grid. The tree is used only to
 * choose the group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.VocabularyControl;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Справочник, сгруппированный деревом групп: слева дерево групп (FilterStrategy.LoadVocabulary),
	/// справа грид элементов, отфильтрованный по выбранной группе (FilterStrategy.BuildFilter).
	/// </summary>
	public class ObjectListGroupedGridView : ObjectListView, IObjectListGridView
	{
		/// <summary>
		/// The tree goes in the left panel and the grid in the right. The left panel is collapsed
		/// when the list has no grouping strategy.
		/// </summary>
		private readonly SplitContainer split = new SplitContainer();
		private readonly ObjectListTree tree = new ObjectListTree();
		private readonly ObjectListGridView grid = new ObjectListGridView();
		/// <summary>
		/// Set again on every DisplayData. Null for any list other than the three that
		/// CreateFilterStrategy knows. While it is null, ApplyGroupFilter does nothing and
		/// RefreshTree loads no groups.
		/// </summary>
		private VocabularyFilterStrategyBase _filterStrategy;
		/// <summary>
		/// Extra filter conditions by name. A null value means the condition is built from the
		/// selected tree group and the tree's data source.
		/// </summary>
		private readonly Dictionary<string, object> _filters = new Dictionary<string, object>();

		public ObjectListGroupedGridView()
		{
			split.Dock = DockStyle.Fill;
			tree.Dock = DockStyle.Fill;
			grid.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add( tree );
			split.Panel2.Controls.Add( grid );
			Controls.Add( split );
			// A change of group rebuilds the grid filter. Grid events are passed on as this view's
			// own, so subscribers see only item selection.
			tree.SelectedObjectChanged += ( s, e ) => ApplyGroupFilter();
			grid.SelectedObjectChanged += ( s, e ) => FireSelectedObjectChanged();
			grid.ItemActivate += ( s, e ) => FireItemActivate();
		}

		public ObjectListTree Tree
		{
			get { return tree; }
		}

		/// <summary>
		/// Грид элементов справочника.
		/// </summary>
		public ObjectListGridView Grid
		{
			get { return grid; }
		}

		/// <summary>
		/// Печать и выгрузка грида элементов.
		/// </summary>
		public IExportableListAdapter GetExportableAdapter()
		{
			return grid.GetExportableAdapter();
		}

		/// <summary>
		/// Способ группировки показанного справочника; null, если справочник не группируется.
		/// </summary>
		public VocabularyFilterStrategyBase FilterStrategy
		{
			get { return _filterStrategy; }
		}

		public bool ShowTree
		{
			get { return !split.Panel1Collapsed; }
			set
			{
				split.Panel1Collapsed = !value;
				// Refilters because TreeSelectedObject turns null while the tree is hidden. The
				// group drops out of the filter arguments, and so do the null-valued conditions.
				ApplyGroupFilter();
			}
		}

		public SortOrder SortTree
		{
			get { return _filterStrategy == null ? SortOrder.None : _filterStrategy.Sort; }
			set
			{
				// With no strategy only the column sort is set. With no tree columns yet only the
				// strategy keeps the order.
				if ( _filterStrategy != null )
				{
					_filterStrategy.Sort = value;
				}
				if ( tree.Tree.Columns.Count > 0 )
				{
					tree.Tree.Columns[ 0 ].SortOrder = value;
				}
			}
		}

		/// <summary>
		/// Группа, выбранная в дереве.
		/// </summary>
		public IDocumentViewDocument TreeSelectedObject
		{
			get { return ShowTree ? tree.SelectedObject : null; }
		}

		protected override Control ListDataControl
		{
			get { return split; }
		}

		public override IDocumentViewDocument SelectedObject
		{
			get { return grid.SelectedObject; }
		}

		public override IViewableObject[] FullSelection
		{
			get { return grid.FullSelection; }
		}

		/// <summary>
		/// Настройки, выделение и меню представления - это настройки, выделение и меню грида элементов.
		/// </summary>
		public Control GetControlForContextMenu()
		{
			return grid.GetControlForContextMenu();
		}

		public void PopupMenu_BeforePopup( object sender, CancelEventArgs e )
		{
			grid.PopupMenu_BeforePopup( sender, e );
		}

		public List<DataRow> SelectedRows
		{
			get { return grid.SelectedRows; }
		}

		public string ConfigurationNode
		{
			get { return grid.ConfigurationNode; }
		}

		public bool NeedApplyFilters
		{
			get { return grid.NeedApplyFilters; }
			set { grid.NeedApplyFilters = value; }
		}

		public bool AllowMultipleSelection
		{
			get { return grid.AllowMultipleSelection; }
			set { grid.AllowMultipleSelection = value; }
		}

		public bool IsDocSearchFolder
		{
			get { return grid.IsDocSearchFolder; }
		}

		public bool UseFilterParameterPanel
		{
			get { return grid.UseFilterParameterPanel; }
			set { grid.UseFilterParameterPanel = value; }
		}

		public bool AllowGrouping
		{
			get { return grid.AllowGrouping; }
			set { grid.AllowGrouping = value; }
		}

		public override int Count
		{
			// Before the grid has a list, the base class count is used.
			get { return grid.DisplayedObject == null ? base.Count : grid.Count; }
		}

		public bool IsEmpty()
		{
			return Count <= 0;
		}

		/// <summary>
		/// Можно ли показать вместе с группой элементы её подгрупп: дерево групп иерархическое (строки связаны по ParentID).
		/// </summary>
		public bool ChildEmployeeVisible
		{
			get
			{
				var groups = tree.Tree.DataSource as DataTable;
				// True only when a strategy exists, the tree is bound to a DataTable and that
				// table has the tree's parent field column.
				return _filterStrategy != null && groups != null && groups.Columns.Contains( tree.Tree.ParentFieldName );
			}
		}

		/// <summary>
		/// Добавляет условие отбора к фильтру группы; условие без значения получает группу, выбранную в дереве, и таблицу групп.
		/// </summary>
		public void AddFilter( string name, object value )
		{
			// A repeated name replaces the earlier value. The filter is rebuilt at once.
			_filters[ name ] = value;
			ApplyGroupFilter();
		}

		/// <summary>
		/// Снимает условие отбора, добавленное AddFilter.
		/// </summary>
		public void RemoveFilter( string name )
		{
			// Nothing is refiltered when the name was not present.
			if ( _filters.Remove( name ) )
			{
				ApplyGroupFilter();
			}
		}

		public void RefreshTree()
		{
			if ( _filterStrategy == null )
			{
				return;
			}
			var groups = _filterStrategy.LoadVocabulary();
			// Clearing first means the second assignment always differs from the current value,
			// even when LoadVocabulary returns the same object.
			tree.DisplayedObject = null;
			tree.DisplayedObject = groups;
			// Puts the strategy's sort order back on the first column of the reloaded tree.
			SortTree = _filterStrategy.Sort;
		}

		protected override void DisplayData()
		{
			var list = DisplayedList;
			// The strategy is chosen before the grid is bound, so the tree panel, the groups and
			// the filter all follow the new list.
			_filterStrategy = list == null ? null : CreateFilterStrategy( list.Name );
			// The grid is reassigned only when the list actually changed.
			if ( grid.DisplayedObject != list )
			{
				grid.DisplayedObject = list;
			}
			split.Panel1Collapsed = _filterStrategy == null;
			RefreshTree();
			ApplyGroupFilter();
			base.DisplayData();
		}

		/// <summary>
		/// Only the names USERS, ORGANIZATIONS and NOMENCLATURES are grouped. Every other name
		/// returns null, which hides the tree.
		/// </summary>
		private static VocabularyFilterStrategyBase CreateFilterStrategy( string listName )
		{
			switch ( listName )
			{
				case "USERS":
					return new UsersVocabularyFilterStrategy();
				case "ORGANIZATIONS":
					return new OrganizationsGroupsVocabularyFilterStrategy();
				case "NOMENCLATURES":
					return new NomenclatureVocabularyFilterStrategy();
			}
			return null;
		}

		/// <summary>
		/// Оставляет в гриде элементы группы, выбранной в дереве.
		/// </summary>
		private void ApplyGroupFilter()
		{
			var table = grid.DisplayedList == null ? null : grid.DisplayedList._GetContent();
			// Without a strategy or loaded grid content, the current RowFilter stays as it is.
			if ( _filterStrategy == null || table == null )
			{
				return;
			}
			var arguments = new Dictionary<string, object>();
			if ( TreeSelectedObject != null )
			{
				arguments.Add( "SelectedTreeObject", TreeSelectedObject );
			}
			// Example: the tree selects group G and _filters holds A=null and B=5. The arguments
			// become SelectedTreeObject=G, A=(G, tree data source), B=5. With no selected group
			// they are only B=5. Because the indexer is used, a filter named SelectedTreeObject
			// overrides the group.
			foreach ( var filter in _filters )
			{
				if ( filter.Value != null )
				{
					arguments[ filter.Key ] = filter.Value;
				}
				else if ( TreeSelectedObject != null )
				{
					arguments[ filter.Key ] = new Tuple<IDocumentViewDocument, object>( TreeSelectedObject, tree.Tree.DataSource );
				}
			}
			grid.RowFilter = _filterStrategy.BuildFilter( arguments, table );
			// Raised because refiltering can change which grid row is selected.
			FireSelectedObjectChanged();
		}
	}
}
