/*
 * Shows an object list in a DevExpress grid and keeps focus and selection tied to object keys
 * rather than to row positions. DisplayData takes the displayed list's table, binds it to the
 * grid, builds columns from the list schema and the saved grid settings, and then lets the
 * presenter restore the remembered focus and selection. Grid focus and selection events are passed
 * on as this control's events, but they are muted through _lockFocusEvent while data is rebound or
 * rows are selected from code. Filter state lives in _filterManager, and grid settings are stored
 * under a configuration node picked by a fixed order of precedence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using TalbeVia.VisualControls;

namespace TalbeVia.SmartControls
{
	public partial class ObjectListGridView
	{
		private IContainer components;
		private DevExpress.Utils.ToolTipController toolTipMainController;
		private Panel pnlHolder;
		private TableLayoutPanel tblPanel;
		private FilterParameterPanel filterParameterPanel;
		private Panel statusBar;
		private Label lblFilter;
		private Label lblTotal;
		protected DevExpress.XtraGrid.GridControl grid;
		protected internal GridView gridView;
		private Panel orgPanel;
		private TalbeViaRadioButton rbClosedOrganizations;
		private TalbeViaRadioButton rbActiveOrganizations;

		/// <summary>
		/// Holds the user, search folder, read and date filters and the deleted-items flags that
		/// the filter properties below read and write.
		/// </summary>
		private readonly FilterManager _filterManager = new FilterManager();
		/// <summary>
		/// Keeps the list add and delete subscriptions made by SubscribeForNewObjectsNotifications,
		/// so they can be disposed together.
		/// </summary>
		private readonly DisposableList _listChangeSubscriptions = new DisposableList();
		/// <summary>
		/// Restores and saves focus and selection for each list; the constructor always creates it
		/// as a SelectionFocusStorePresenter, which SetFocusedObjectContext relies on.
		/// </summary>
		private readonly ISelectionFocusStorePresenter _presenter;
		private List<FilterSimpleStructure> _recentUsedFilterList;
		/// <summary>
		/// Выбранный объект каждого показанного списка (ключ списка - ключ объекта).
		/// </summary>
		private readonly Dictionary<CompoundKey, CompoundKey> selectedObjects = new Dictionary<CompoundKey, CompoundKey>();
		private ISchemaProvider _columnsProperties;
		private IObjectList _originalList;
		private string _objectType;
		private string _configurationNode;
		/// <summary>
		/// While true, grid focus and selection changes raise no events of this control; it is set
		/// while data is rebound and while rows are selected from code.
		/// </summary>
		private bool _lockFocusEvent;
		private bool _validationFilterReloadFlag;
		private bool _validationFilterReloadObjectsFlag;
		private bool allowApplyingAdditionalFilters;
		private bool _needApplyFilters = true;
		private bool _allowGrouping = true;
		private bool _useFilterParameterPanel;
		private object _displayedGroupKey;
		private GridWithFocusViewState _currentState = GridWithFocusViewState.Default;
		private EventHandler<AsyncLoadEventArgs> fb;
		/// <summary>
		/// Bold copy of the grid font, created on first use by gridView_RowStyle and then reused
		/// for every bold row.
		/// </summary>
		private System.Drawing.Font _boldFont;

		/// <summary>
		/// Field initializers cannot call instance members, which is why GetLabel is static.
		/// </summary>
		private readonly string lblTotalDefault = GetLabel( "lblTotal" );
		private readonly string lblFilterDefault = GetLabel( "lblFilter" );
		private readonly string lblFilterDateTemplate = GetLabel( "lblFilterDateTemplate" );
		private readonly string lblFilterReadItems = GetLabel( "lblFilterReadItems" );
		private readonly string lblFilterUnreadItems = GetLabel( "lblFilterUnreadItems" );

		public ObjectListGridView()
		{
			InitializeComponent();
			_presenter = new SelectionFocusStorePresenter( this );
			// The grid handlers below turn DevExpress events into this control's own events, and
			// Enter or a double click into item activation.
			gridView.FocusedRowChanged += ( s, e ) => OnGridFocusedRowChanged();
			gridView.SelectionChanged += ( s, e ) => OnGridSelectionChanged();
			gridView.DoubleClick += ( s, e ) => FireItemActivate();
			gridView.RowStyle += gridView_RowStyle;
			toolTipMainController.GetActiveObjectInfo += toolTipMainController_GetActiveObjectInfo;
			filterParameterPanel.ApplyFilterEvent += filterParameterPanel_ApplyFilterEvent;
			filterParameterPanel.RepealFilterEvent += filterParameterPanel_RepealFilterEvent;
			filterParameterPanel.CancelFilterEvent += filterParameterPanel_CancelFilterEvent;
			filterParameterPanel.PanelExpandCollapseEvent += filterParameterPanel_PanelExpandCollapseEvent;
			lblFilter.Text = string.Empty;
			lblTotal.Text = lblTotalDefault;
			// The correspondent panel (active or closed organizations) starts hidden until a
			// caller turns it on.
			CorrespondentPanelVisible = false;
		}

		private static string GetLabel( string name )
		{
			// Looks the string up by name in the FormsGroup resources, passing the name again as
			// the last argument.
			return TalbeViaResourceManager.Instance.GetString( "FormsGroup", name, name );
		}

		#region События

		public event EventHandler LoadingFinished;
		public event EventHandler<ListModifyEventArgs> ObjectAdded;
		public event EventHandler<ListModifyEventArgs> ObjectDeleted;
		public event EventHandler ProgressBarStarted;
		public event EventHandler ProgressBarEnded;
		public event EventHandler NonAvailableSearch;
		public event EventHandler PanelExpandCollapse;
		public event EventHandler ApplyFilterEvent;
		public event EventHandler RepealFilterEvent;
		public event EventHandler CancelFilterEvent;
		public event EventHandler FilterPanelEvent;
		/// <summary>
		/// Возникает, когда грид перестроен: подключены или сняты данные, изменены колонки.
		/// </summary>
		public event EventHandler GridChanged;
		/// <summary>
		/// Возникает, когда гриду назначен источник данных.
		/// </summary>
		public event EventHandler DataSourceReady;
		public event EventHandler SelectionChanged;
		public event EventHandler FocusChanged;

		public event EventHandler<StandAloneListSubstitutionEventArgs> OnStanaloneListSubstitution;
		public event EventHandler ModelChanging;
		public event EventHandler ModelChanged;
		public event EventHandler DisplayedListContainerChanged;
		public event EventHandler SelectionRowChanged;
		public event EventHandler FocusRowChanged;
		public event EventHandler<GridViewOperationEventArgs> StartOperation;
		public event EventHandler<GridViewOperationEventArgs> EndOperation;
		public event EventHandler<ListModifyEventArgs> AddedObjectToModel;
		public event EventHandler<ListModifyEventArgs> DeletedObjectFromModel;
		public event EventHandler<DisplayedGroupChangedEventArgs> DisplayedGroupChanged;
		/// <summary>
		/// Спрашивается для каждой строки: выделять ли её жирным шрифтом.
		/// </summary>
		public event ValidateBoldHandler ValidateBold;
		/// <summary>
		/// Возникает, когда на панели корреспондентов выбраны действующие или закрытые.
		/// </summary>
		internal event EventHandler<CorrespondentFilterEventArgs> CorrespondentFilterChanged;

		/// <summary>
		/// Обработчики отмены фильтра: через них выключается пользовательский фильтр, который сервер не принял.
		/// </summary>
		private EventHandler ei
		{
			// Gives the subscribers of CancelFilterEvent under another name, for use inside this
			// class.
			get { return CancelFilterEvent; }
		}

		public void FireGridChanged()
		{
			GridChanged?.Invoke( this, EventArgs.Empty );
		}

		#endregion

		#region Грид и данные

		public GridView Grid
		{
			get { return gridView; }
		}

		/// <summary>
		/// Перерисовывает строки грида по текущим данным.
		/// </summary>
		public void RefreshData()
		{
			gridView.RefreshData();
		}

		/// <summary>
		/// Показывает изменённое содержимое источника данных грида.
		/// </summary>
		public void UpdateDataSource()
		{
			gridView.RefreshData();
			// The total label is the resource text followed by Count, so a view showing 42 rows
			// gets the text with 42 appended.
			lblTotal.Text = lblTotalDefault + Count;
		}

		protected override Control ListDataControl
		{
			get { return pnlHolder; }
		}

		/// <summary>
		/// Истина, когда гриду назначен источник данных.
		/// </summary>
		protected bool GridConnected
		{
			// The grid counts as connected whenever any data source is set, including an empty
			// table.
			get { return grid.DataSource != null; }
		}

		protected override void DisplayData()
		{
			// A null displayed list binds null, which clears the grid but still raises the model
			// and grid events below.
			var table = DisplayedList == null ? null : DisplayedList._GetContent();
			// Focus and selection events are muted for the whole rebind, because the grid moves
			// its focus while it takes a new source.
			_lockFocusEvent = true;
			ModelChanging?.Invoke( this, EventArgs.Empty );
			try
			{
				// BeginUpdate and EndUpdate wrap the column and schema changes so the grid is laid
				// out once instead of after each step.
				grid.BeginUpdate();
				grid.DataSource = table;
				if ( table != null )
				{
					// Columns are created from the table only when the grid has none, so columns
					// set up earlier and their saved layout survive a rebind.
					if ( gridView.Columns.Count == 0 )
					{
						gridView.PopulateColumns( table );
					}
					var supplier = DisplayedList.Container as IObjectListSupplier;
					// The container, if it supplies schemas, is asked for the schema named by
					// CurrentSchemaName or, failing that, by the list name; the list's own schema
					// is the fallback.
					var schema = ( supplier == null ? null : supplier.GetListSchema( CurrentSchemaName ?? DisplayedList.Name ) ) ?? DisplayedList.Schema;
					_columnsProperties = schema;
					if ( schema != null )
					{
						ApplySchemaBase( schema );
						ApplySchemaAdvanced( schema );
						// Saved user settings are applied after the schema, so the user's layout
						// takes precedence over the schema defaults.
						GridSettingsManager.ApplyGridSettings( gridView, GridSettingsManager.GetGridSettings( ConfigurationNode ) );
					}
					ProcessENUMs( table );
					ProcessIcons( table );
					// The client row filter is applied last, after the columns and editors it may
					// depend on exist.
					ApplyClientRowFilterConstraint();
				}
				grid.EndUpdate();
			}
			finally
			{
				_lockFocusEvent = false;
			}
			// The total and the base display logic run only after the lock is released, so the
			// counts reflect the new data.
			lblTotal.Text = lblTotalDefault + Count;
			base.DisplayData();
			ModelChanged?.Invoke( this, EventArgs.Empty );
			// Focus and selection are restored only when there is data and the presenter has a
			// list to restore them for.
			if ( table != null && _presenter.DisplayedList != null )
			{
				_presenter.RefreshFocusAndSelection( true );
			}
			// DataSourceReady comes before GridChanged, so listeners of both see the source bound
			// first.
			DataSourceReady?.Invoke( this, EventArgs.Empty );
			FireGridChanged();
		}

		public string RowFilter
		{
			get
			{
				var view = DataView;
				// Without a DataTable or DataView source there is no filter, and an empty string
				// is returned.
				return view == null ? string.Empty : view.RowFilter;
			}
			set
			{
				var view = DataView;
				// Setting a filter with no view bound does nothing; when a view exists the total
				// is recounted right away.
				if ( view != null )
				{
					view.RowFilter = value;
					lblTotal.Text = lblTotalDefault + Count;
				}
			}
		}

		private DataView DataView
		{
			get
			{
				var table = grid.DataSource as DataTable;
				// A DataTable source is filtered through its DefaultView, and a DataView source is
				// filtered directly.
				return table != null ? table.DefaultView : grid.DataSource as DataView;
			}
		}

		/// <summary>
		/// Ограничение, по которому строки отбираются на клиенте (ApplyClientRowFilterConstraint).
		/// </summary>
		public IConstraint ClientRowFilterConstraint { get; set; }

		public override int Count
		{
			get
			{
				// When bound, the grid's own row count is used, so rows hidden by the grid's
				// filters are not counted.
				if ( GridConnected )
				{
					return gridView.RowCount;
				}
				return base.Count;
			}
		}

		public override IDocumentViewDocument SelectedObject
		{
			get
			{
				// The focused data row is looked up in the displayed list; with no focused data
				// row or no list the result is null.
				var row = gridView.GetFocusedDataRow();
				if ( row == null || DisplayedList == null )
				{
					return null;
				}
				return DisplayedList[ row ] as IDocumentViewDocument;
			}
		}

		public override IViewableObject[] FullSelection
		{
			get
			{
				if ( DisplayedList == null )
				{
					return new IViewableObject[ 0 ];
				}
				// Rows whose objects are not viewable are left out, so the array can be shorter
				// than the grid's selection.
				return SelectedRows.Select( r => DisplayedList[ r ] as IViewableObject ).Where( o => o != null ).ToArray();
			}
		}

		public List<DataRow> SelectedRows
		{
			get
			{
				// Selected handles that give no DataRow, such as group rows, are dropped.
				return gridView.GetSelectedRows().Select( h => gridView.GetDataRow( h ) ).Where( r => r != null ).ToList();
			}
		}

		public DataRow FocusedRow
		{
			get { return gridView.GetFocusedDataRow(); }
		}

		public List<IDocumentViewDocument> SelectedObjects
		{
			get { return FullSelection.OfType<IDocumentViewDocument>().ToList(); }
		}

		/// <summary>
		/// Ставит фокус на строку объекта и выделяет её; ложь, если объекта нет в гриде.
		/// </summary>
		public bool TrySelectObjectRow( IMultiKeyObject obj, bool clearSelection )
		{
			// The key is checked with a linear scan of the grid rows, so an object filtered out of
			// the view returns false.
			if ( obj == null || !ContainsInList( obj.ModelKey ) )
			{
				return false;
			}
			FocusRow( obj.ModelKey );
			// Focus is set before selection, so the selection change that follows already sees the
			// new focused object.
			SelectRows( new[] { obj.ModelKey }, clearSelection );
			return true;
		}

		/// <summary>
		/// Запрос текста подсказки для объекта строки под мышью: e.Value - объект, e.DisplayText - подсказка.
		/// </summary>
		public event EventHandler<CustomColumnDisplayTextEventArgs> GetActiveObjectToolTip;

		private void toolTipMainController_GetActiveObjectInfo( object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e )
		{
			var handler = GetActiveObjectToolTip;
			var hit = gridView.CalcHitInfo( e.ControlMousePosition );
			// A tooltip is asked for only when a handler is attached and the mouse is over a data
			// cell.
			if ( handler == null || !hit.InRowCell || DisplayedList == null )
			{
				return;
			}
			var row = gridView.GetDataRow( hit.RowHandle );
			// The args carry the row's object as Value and an empty DisplayText that the handler
			// is expected to fill.
			var args = new CustomColumnDisplayTextEventArgs( hit.Column, row == null ? null : DisplayedList[ row ], string.Empty, hit.RowHandle );
			handler( this, args );
			// No tooltip is shown unless the handler set some text.
			if ( !string.IsNullOrEmpty( args.DisplayText ) )
			{
				e.Info = new DevExpress.Utils.ToolTipControlInfo( args.Value, args.DisplayText );
			}
		}

		private void OnGridFocusedRowChanged()
		{
			// Changes made while data is rebound or rows are selected from code are ignored here;
			// those paths raise their own events afterwards.
			if ( _lockFocusEvent )
			{
				return;
			}
			FocusRowChanged?.Invoke( this, EventArgs.Empty );
			FocusChanged?.Invoke( this, EventArgs.Empty );
			FireSelectedObjectChanged();
		}

		private void OnGridSelectionChanged()
		{
			if ( _lockFocusEvent )
			{
				return;
			}
			SelectionRowChanged?.Invoke( this, EventArgs.Empty );
			SelectionChanged?.Invoke( this, EventArgs.Empty );
			FireSelectedObjectChanged();
		}

		protected void OnViewStartFiltering( object sender, EventArgs e )
		{
			StartOperation?.Invoke( sender, new GridViewOperationEventArgs( EventOperation.Filtering ) );
		}

		protected void OnViewEndFiltering( object sender, EventArgs e )
		{
			EndOperation?.Invoke( sender, new GridViewOperationEventArgs( EventOperation.Filtering ) );
		}

		/// <summary>
		/// Показывает пустой грид с надписью об отсутствии элементов.
		/// </summary>
		public void ShowEmptyGrid()
		{
			ShowEmptyGrid( NoElementsStub );
		}

		/// <summary>
		/// Показывает пустой грид с заглушкой поверх него.
		/// </summary>
		protected void ShowEmptyGrid( Control stub )
		{
			// The stub is docked over the whole grid and added only once, so calling this again
			// just brings it to the front.
			ShowData();
			stub.Dock = DockStyle.Fill;
			stub.Visible = true;
			if ( !grid.Controls.Contains( stub ) )
			{
				grid.Controls.Add( stub );
			}
			stub.BringToFront();
		}

		private RepositoryItem CreateRepositoryItem( List<ResourceNames> values )
		{
			// Builds an image combo editor with one item per value, shown by the value's text and
			// storing its fieldValue.
			var item = new RepositoryItemImageComboBox();
			foreach ( var value in values )
			{
				item.Items.Add( new ImageComboBoxItem( value.ToString(), value.fieldValue ) );
			}
			// Registering the editor with the grid's repository makes the grid hold it along with
			// its other editors.
			grid.RepositoryItems.Add( item );
			return item;
		}

		/// <summary>
		/// Для колонок, у которых есть парная колонка с именем ресурса, показывает название из ресурсов.
		/// </summary>
		private void ShowIconWithName( object dataSource )
		{
			// Works with either a DataTable or a DataView source; any other source does nothing.
			var table = dataSource as DataTable ?? ( dataSource as DataView )?.Table;
			if ( table == null )
			{
				return;
			}
			foreach ( var column in gridView.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>() )
			{
				var combo = column.ColumnEdit as RepositoryItemImageComboBox;
				// Only columns using an image combo editor that also have a sibling column with
				// the same name plus "ResName" are processed, for example Status together with
				// StatusResName.
				if ( combo == null || !table.Columns.Contains( column.FieldName + "ResName" ) )
				{
					continue;
				}
				foreach ( ImageComboBoxItem item in combo.Items )
				{
					// Items that already have a description are kept as they are.
					if ( string.IsNullOrEmpty( item.Description ) )
					{
						// The first row that is not deleted and holds the item's value supplies
						// the resource name, and that name is then looked up as the label.
						var row = table.Select().FirstOrDefault( r => r.RowState != DataRowState.Deleted && Equals( r[ column.FieldName ].ToString(), item.Value ) );
						if ( row != null )
						{
							item.Description = GetLabel( row[ column.FieldName + "ResName" ].ToString() );
						}
					}
				}
			}
		}

		public Control GetControlForContextMenu()
		{
			return grid;
		}

		public void PopupMenu_BeforePopup( object sender, CancelEventArgs e )
		{
			// The menu is cancelled only when the mouse is not over a row and nothing is focused.
			var hit = gridView.CalcHitInfo( grid.PointToClient( Control.MousePosition ) );
			e.Cancel = !hit.InRow && SelectedObject == null;
		}

		private void gridView_PopupMenuShowing( object sender, PopupMenuShowingEventArgs e )
		{
			// The column header menu is blocked when column customizing is turned off; other menus
			// are still allowed.
			if ( e.MenuType == GridMenuType.Column && !AllowCustomizeColumns )
			{
				e.Allow = false;
			}
		}

		private void gridView_GridMenuItemClick( object sender, GridMenuItemClickEventArgs e )
		{
			// Header menu commands such as sorting or grouping change the layout, so listeners are
			// told the grid changed.
			FireGridChanged();
		}

		private void gridView_CustomColumnSort( object sender, CustomColumnSortEventArgs e )
		{
			// Start and end of the sort operation are raised back to back on each call of this
			// handler.
			StartOperation?.Invoke( this, new GridViewOperationEventArgs( EventOperation.Sorting ) );
			EndOperation?.Invoke( this, new GridViewOperationEventArgs( EventOperation.Sorting ) );
		}

		private void gridView_KeyDown( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Enter )
			{
				// Enter activates the focused item, the same as a double click.
				FireItemActivate();
				e.Handled = true;
			}
		}

		private void gridView_KeyPress( object sender, KeyPressEventArgs e )
		{
			// The Enter character is swallowed as well, so the grid does not process it after
			// KeyDown activated the item.
			if ( e.KeyChar == ( char ) Keys.Enter )
			{
				e.Handled = true;
			}
		}

		private void rbActiveOrganizations_CheckedChanged( object sender, EventArgs e )
		{
			// Оба переключателя вызывают этот обработчик: сообщаем только о включённом.
			if ( ( ( RadioButton ) sender ).Checked )
			{
				CorrespondentFilterChanged?.Invoke( this, new CorrespondentFilterEventArgs( CorrespondentFilter ) );
			}
		}

		/// <summary>
		/// Выбранный на панели фильтр корреспондентов.
		/// </summary>
		internal CorrespondentFilter CorrespondentFilter
		{
			// Closed is reported only while the closed button is checked; in every other case the
			// filter is Active.
			get { return rbClosedOrganizations.Checked ? CorrespondentFilter.Closed : CorrespondentFilter.Active; }
		}

		private void gridView_RowStyle( object sender, RowStyleEventArgs e )
		{
			// Without a ValidateBold subscriber no args are built and rows keep the default font.
			if ( ValidateBold == null )
			{
				return;
			}
			// Each drawn row is offered to the subscribers together with its DataRow and the
			// control's object type; a subscriber sets isBold to make that row bold.
			var args = new ValidateBoldEventArgs( false, gridView.GetDataRow( e.RowHandle ), ObjectType );
			ValidateBold( this, args );
			if ( args.isBold )
			{
				e.Appearance.Font = _boldFont ?? ( _boldFont = new System.Drawing.Font( grid.Font, System.Drawing.FontStyle.Bold ) );
			}
		}

		/// <summary>
		/// Показывать ли панель фильтра корреспондентов (действующие или закрытые).
		/// </summary>
		public bool CorrespondentPanelVisible
		{
			get { return orgPanel.Visible; }
			set { orgPanel.Visible = value; }
		}

		/// <summary>
		/// Отпускает данные списка, которые держал грид, чтобы после смены идентичности объекта список загрузился заново.
		/// </summary>
		private void ReleaseObject( IDocumentViewDocument displayedObject )
		{
			var list = displayedObject as IRuntimeObjectList;
			if ( list != null )
			{
				list.DiscardData();
			}
		}

		public bool IsEmpty()
		{
			return Count <= 0;
		}

		/// <summary>
		/// Высота строки грида по умолчанию (для масштабирования строк).
		/// </summary>
		public int DefaultRowHeight
		{
			// Adds 6 pixels to the font height; for a font 13 pixels high this gives 19.
			get { return grid.Font.Height + 6; }
		}

		/// <summary>
		/// Удаляет из грида строки объектов с указанными идентификаторами.
		/// </summary>
		public void DeleteRows( IEnumerable<long> objIDs )
		{
			// Row removal goes through the presenter, so its remembered focus and selection stay
			// in line with the rows removed.
			_presenter.DeleteRows( objIDs );
		}

		/// <summary>
		/// Запоминает объект как выбранный и находящийся в фокусе для списка: при показе списка фокус встанет на него.
		/// </summary>
		public void SetFocusedObjectContext( IObjectList list, IDocumentViewDocument focusedObject )
		{
			// Nothing is saved unless the presenter is a SelectionFocusStorePresenter, a list is
			// given and the object has a model key.
			var presenter = _presenter as SelectionFocusStorePresenter;
			var keyObject = focusedObject as IMultiKeyObject;
			if ( presenter == null || list == null || keyObject == null )
			{
				return;
			}
			// The key combines the list's item type with the object's model key, and is saved
			// under the current group key and ParentVocabulary.
			var key = new BusinessObjectKey( list.ItemObjectType, keyObject.ModelKey );
			presenter._selectionFocusContext.SaveFocus( list, key, DisplayedGroupKey, ParentVocabulary );
			// The same key is saved both as the focus and as the only selected object.
			presenter._selectionFocusContext.SaveSelection( list, new[] { key }, DisplayedGroupKey, ParentVocabulary );
		}

		/// <summary>
		/// Не сохраняет текущее выделение грида, а восстанавливает запомненные фокус и выделение (SetFocusedObjectContext).
		/// </summary>
		public void SuppressSaveSelection()
		{
			if ( _presenter.DisplayedList == null )
			{
				return;
			}
			// The false argument differs from the true passed after DisplayData; both ways, the
			// presenter applies what it has stored.
			_presenter.RefreshFocusAndSelection( false );
		}

		public IExportableListAdapter GetExportableAdapter()
		{
			return new ExportableGridAdapter( grid );
		}

		#endregion

		#region Настройки

		/// <summary>
		/// Узел настроек пользователя, в котором хранятся настройки грида; по умолчанию строится по списку.
		/// </summary>
		public string ConfigurationNode
		{
			// An explicit node wins, then ColumnSettingsConfigNodeName, and only then the node
			// built from the displayed list.
			get { return _configurationNode ?? ColumnSettingsConfigNodeName ?? GetConfigNode( DisplayedList ); }
			set { _configurationNode = value; }
		}

		/// <summary>
		/// Узел настроек таблицы представления (общий для всех списков таблицы).
		/// </summary>
		private string ConfigurationTableSpaceNode
		{
			get
			{
				var tableId = TableDatabaseID;
				// Built from the table ID taken from the displayed object; null when
				// TableDatabaseID finds no business object.
				return tableId == Guid.Empty ? null : "Table_" + tableId;
			}
		}

		private string GetConfigNode( IObjectList list )
		{
			// The prefix falls back to the control's Name when ConfigurationNodePrefix is not set.
			var prefix = ConfigurationNodePrefix ?? Name;
			if ( list == null )
			{
				return prefix;
			}
			// For prefix grid1, container object type Document and list Files the node is
			// grid1_Document_Files; a container that is not a business object leaves the middle
			// part empty, giving grid1__Files.
			return prefix + "_" + ( list.Container as IBusinessObject )?.ObjectType + "_" + list.Name;
		}

		/// <summary>
		/// Имя списка, схема которого задаёт колонки грида; null - схема показанного списка.
		/// </summary>
		public string CurrentSchemaName { get; set; }

		/// <summary>
		/// Режим загрузки, заданный в дизайнере.
		/// </summary>
		public string CurrentLoadModeName { get; set; }

		public string ConfigurationNodePrefix { get; set; }

		/// <summary>
		/// Узел, в котором хранятся настройки колонок; если задан, заменяет узел, построенный по списку.
		/// </summary>
		public string ColumnSettingsConfigNodeName { get; set; }

		public string ObjectType
		{
			get { return _objectType; }
			set { _objectType = value; }
		}

		/// <summary>
		/// Режим файлов: колонка NameColumn показывается со значком по расширению из ExtensionColumn.
		/// </summary>
		public bool FileMode { get; set; }

		public string NameColumn { get; set; }

		public string ExtensionColumn { get; set; }

		public bool DisabledGroupBox { get; set; }

		public bool NeedRestoreFocus { get; set; }

		public bool AllowSelectGroupRow { get; set; }

		public bool Editable
		{
			get { return gridView.OptionsBehavior.Editable; }
			set { gridView.OptionsBehavior.Editable = value; }
		}

		public bool AllowSorting
		{
			get { return gridView.OptionsCustomization.AllowSort; }
			set { gridView.OptionsCustomization.AllowSort = value; }
		}

		public bool AllowFindPanel
		{
			get { return gridView.OptionsFind.AllowFindPanel; }
			set { gridView.OptionsFind.AllowFindPanel = value; }
		}

		public bool StatusBarVisible
		{
			get { return statusBar.Visible; }
			set { statusBar.Visible = value; }
		}

		public bool ShowDeletedInstructions
		{
			get { return _filterManager.ShowDeletedInstructions; }
			set { _filterManager.ShowDeletedInstructions = value; }
		}

		public bool NeedApplyFilters
		{
			get { return _needApplyFilters; }
			set { _needApplyFilters = value; }
		}

		public bool NeedToApplyDateFilterByDefault { get; set; }

		public bool AllowMultipleSelection
		{
			get { return gridView.OptionsSelection.MultiSelect; }
			set { gridView.OptionsSelection.MultiSelect = value; }
		}

		public bool AllowGrouping
		{
			get { return _allowGrouping; }
			set
			{
				_allowGrouping = value;
				// Grouping is switched on and off together with the group panel, so the panel is
				// never shown while grouping is off.
				gridView.OptionsCustomization.AllowGroup = value;
				gridView.OptionsView.ShowGroupPanel = value;
			}
		}

		public bool AllowFiltering
		{
			get { return gridView.OptionsCustomization.AllowFilter; }
			set { gridView.OptionsCustomization.AllowFilter = value; }
		}

		public bool AllowCustomizeColumns
		{
			// Reads only the column menu option, while the setter changes all three options
			// together.
			get { return gridView.OptionsMenu.EnableColumnMenu; }
			set
			{
				gridView.OptionsMenu.EnableColumnMenu = value;
				gridView.OptionsCustomization.AllowColumnMoving = value;
				gridView.OptionsCustomization.AllowQuickHideColumns = value;
			}
		}

		/// <summary>
		/// Показана ли панель параметров фильтра; смена сообщается FilterPanelEvent.
		/// </summary>
		public bool UseFilterParameterPanel
		{
			get { return _useFilterParameterPanel; }
			set
			{
				// Setting the same value again raises no FilterPanelEvent.
				if ( _useFilterParameterPanel == value )
				{
					return;
				}
				_useFilterParameterPanel = value;
				FilterPanelEvent?.Invoke( this, EventArgs.Empty );
			}
		}

		public bool IsFilterParameterPanelCollapsed
		{
			get { return filterParameterPanel.IsCollapsed; }
		}

		public bool ShowLogicalDeleted
		{
			get { return _filterManager.ShowLogicalDeleted; }
			set { _filterManager.ShowLogicalDeleted = value; }
		}

		/// <summary>
		/// Можно ли применять ограничения по дате и прочтению: в папке поиска только после выполненного поиска.
		/// </summary>
		public bool AllowApplyingAdditionalFilters
		{
			// Outside search folders this is always true; inside one it depends on
			// allowApplyingAdditionalFilters.
			get { return !IsDocSearchFolder || allowApplyingAdditionalFilters; }
		}

		public bool IsDocSearchFolder
		{
			get { return DisplayedObject is AbstractSearchFolder; }
		}

		public bool IsDocFolder
		{
			get { return DisplayedObject is IDocumentFolder; }
		}

		public bool IsDeletedDocuments
		{
			// Detected only by the exact list name, with case taken into account.
			get { return DisplayedList != null && DisplayedList.Name == "DELETEDDOCUMENTS"; }
		}

		public bool IsCurrentlyEditedFiles
		{
			get { return DisplayedList != null && DisplayedList.Name == "CURRENTLYEDITEDFILES"; }
		}

		public Guid TableDatabaseID
		{
			get
			{
				// The displayed object is tried first, then the container of the displayed list;
				// ViewTableID is read from whichever is a business object.
				var businessObject = DisplayedObject as IBusinessObject ?? DisplayedList?.Container as IBusinessObject;
				return businessObject == null ? Guid.Empty : businessObject.Attributes.GetGuid( "ViewTableID" );
			}
		}

		public UserFilterStructure UserFilter
		{
			get { return _filterManager.UserFilter; }
		}

		public UserFilterStructure SearchFolderFilter
		{
			get { return _filterManager.SearchFolderFilter; }
		}

		public ReadFilterStructure ReadFilter
		{
			get { return _filterManager.ReadFilter; }
		}

		public DateFilterStructure DateFilter
		{
			get { return _filterManager.DateFilter; }
		}

		public List<FilterSimpleStructure> RecentUsedFilter
		{
			get { return _recentUsedFilterList; }
		}

		/// <summary>
		/// Показывает панель параметров фильтра; значения параметров из настроек сохраняются, если retainFilterParamValues.
		/// </summary>
		public void ShowParameterPanel( Filter filter, bool isSearchFolderFilter, bool retainFilterParamValues, bool inExpandedMode = true )
		{
			// Without retainFilterParamValues the stored parameter values of the chosen filter,
			// search folder or user, are cleared before the panel is shown.
			if ( !retainFilterParamValues )
			{
				( isSearchFolderFilter ? _filterManager.SearchFolderFilter : _filterManager.UserFilter ).FilterParameters.Clear();
			}
			// The overload takes the expand mode before the search folder flag, the reverse of
			// this method's order.
			ShowParameterPanel( filter, inExpandedMode, isSearchFolderFilter );
		}

		/// <summary>
		/// Подписывается на уведомления о новых объектах списка: добавленный объект передаётся модели выбора.
		/// </summary>
		private void SubscribeForNewObjectsNotifications( IDocumentViewDocument displayedObject )
		{
			// The displayed object is used when it is a modifiable list, and otherwise the list
			// found by TryGetRealObjectList; with neither, nothing is subscribed.
			var list = displayedObject as IModifiableRuntimeObjectList ?? TryGetRealObjectList();
			if ( list == null )
			{
				return;
			}
			// List events are passed on with this control as sender, and the subscriptions stay in
			// _listChangeSubscriptions until disposed.
			_listChangeSubscriptions.Add( new AddedTolistSubscriptions( list, ( s, e ) => AddedObjectToModel?.Invoke( this, e ) ) );
			_listChangeSubscriptions.Add( new DeletedFromlistSubscriptions( list, ( s, e ) => DeletedObjectFromModel?.Invoke( this, e ) ) );
		}

		/// <summary>
		/// Перегружает объекты с указанными ключами, какого бы типа ни были элементы списка.
		/// </summary>
		public void ReloadObjects( bool sync, params long[] ids )
		{
			// The null argument is what lets objects be reloaded whatever their item type is.
			ReloadObjects( sync, null, ids );
		}

		#endregion

		#region IListWithFocusView

		public void ClearSelection()
		{
			gridView.ClearSelection();
		}

		private CompoundKey GetRowKey( int rowHandle )
		{
			var row = gridView.GetDataRow( rowHandle );
			// Group rows and the case without a displayed list give a null key; other rows take
			// their key columns from the list's item entity.
			return row == null || DisplayedList == null ? null : DataSetUtils.ExtractKey( row, DisplayedList.ItemEntity );
		}

		public Dictionary<CompoundKey, int> GetRowsMap()
		{
			var map = new Dictionary<CompoundKey, int>();
			for ( int i = 0; i < gridView.RowCount; i++ )
			{
				var key = GetRowKey( i );
				// When several rows share a key, the first row keeps it; rows with keys A, B, A
				// map A to 0 and B to 1.
				if ( key != null && !map.ContainsKey( key ) )
				{
					map.Add( key, i );
				}
			}
			return map;
		}

		private int FindRowHandle( CompoundKey key )
		{
			// A linear scan over the visible rows, so every lookup costs one key extraction per
			// row up to the match.
			for ( int i = 0; i < gridView.RowCount; i++ )
			{
				if ( Equals( GetRowKey( i ), key ) )
				{
					return i;
				}
			}
			// The invalid handle is negative, and ContainsInList and FocusRow treat any negative
			// handle as not found.
			return DevExpress.XtraGrid.GridControl.InvalidRowHandle;
		}

		public CompoundKey FocusedObjectKey
		{
			get { return GetRowKey( gridView.FocusedRowHandle ); }
		}

		public ICollection<CompoundKey> SelectedRowsKeys
		{
			get { return gridView.GetSelectedRows().Select( GetRowKey ).Where( k => k != null ).ToList(); }
		}

		public void SelectRows( ICollection<CompoundKey> rows, bool clearSelection, bool forcedRaiseSelectionChanged = false )
		{
			// The keys are taken before any change, so afterwards it can be seen whether the
			// selection really changed.
			var before = SelectedRowsKeys;
			// Per-row selection events are muted while rows are selected one by one, and a single
			// notification is raised at the end.
			_lockFocusEvent = true;
			try
			{
				if ( clearSelection )
				{
					gridView.ClearSelection();
				}
				foreach ( var key in rows )
				{
					gridView.SelectRow( FindRowHandle( key ) );
				}
			}
			finally
			{
				_lockFocusEvent = false;
			}
			// The key lists are compared in order, so the same keys in a different order count as
			// a change; forcedRaiseSelectionChanged raises the events anyway.
			if ( forcedRaiseSelectionChanged || !before.SequenceEqual( SelectedRowsKeys ) )
			{
				SelectionRowChanged?.Invoke( this, EventArgs.Empty );
				FireSelectedObjectChanged();
			}
		}

		public bool ContainsInList( CompoundKey key )
		{
			return FindRowHandle( key ) >= 0;
		}

		public void FocusFirstRow()
		{
			gridView.MoveFirst();
		}

		public void FocusLastRow()
		{
			gridView.MoveLast();
		}

		public void FocusRow( CompoundKey row )
		{
			var handle = FindRowHandle( row );
			// A key that is not shown in the grid leaves the focus where it was.
			if ( handle >= 0 )
			{
				gridView.FocusedRowHandle = handle;
			}
		}

		public GridWithFocusViewState CurrentState
		{
			get { return _currentState; }
		}

		public DataRow GetRowByID( long id )
		{
			// Rows come from the list's content table rather than from the grid, so rows hidden by
			// grid filters are found too.
			var table = DisplayedList == null ? null : DisplayedList._GetContent();
			if ( table == null || !table.Columns.Contains( "ID" ) )
			{
				return null;
			}
			// Deleted rows are skipped, and the ID value is converted to long before comparing it.
			return table.Select().FirstOrDefault( r => r.RowState != DataRowState.Deleted && Convert.ToInt64( r[ "ID" ] ) == id );
		}

		/// <summary>
		/// Ключ показанной группы списка (для сгруппированных гридов); смена ключа сообщается DisplayedGroupChanged.
		/// </summary>
		public object DisplayedGroupKey
		{
			get { return _displayedGroupKey; }
			set
			{
				var previous = _displayedGroupKey;
				_displayedGroupKey = value;
				// The event fires only when the value differs by Equals; going from null to 5
				// raises it with previous null and new value 5, while setting 5 again raises
				// nothing.
				if ( !Equals( previous, value ) )
				{
					DisplayedGroupChanged?.Invoke( this, new DisplayedGroupChangedEventArgs( previous, value ) );
				}
			}
		}

		public bool IsProcessChangingGroups { get; set; }

		public string ParentVocabulary { get; set; }

		/// <summary>
		/// Binds a look-up editor to a list: its value and display members, and one drop-down column showing the display member.
		/// </summary>
		public static void FillComboBox( DataTable source, string valueMember, string displayMember, RepositoryItemLookUpEdit lookUp )
		{
			// Columns are cleared first, so calling this again leaves a single column instead of
			// adding more.
			lookUp.Columns.Clear();
			lookUp.Columns.Add( new LookUpColumnInfo( displayMember ) );
			lookUp.DataSource = source;
			lookUp.ValueMember = valueMember;
			lookUp.DisplayMember = displayMember;
		}

		#endregion
	}
}
