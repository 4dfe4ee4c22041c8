/*
 * Shows a list business object in a DevExpress grid, loads its rows under filter-aware
 * constraints, and keeps per-node user settings. Disconnecting saves several things to the
 * configuration node: the selection, grid layout, filter and recent-filter state. It then empties
 * the grid. Loading joins the filter manager's constraint with any caller constraint, and a
 * synchronous load that a rejected SQL filter stops is retried once after that filter is turned
 * off. The parameter panel writes its values into the user or search-folder filter and triggers
 * reloads. After data arrives, the schema helpers align the columns, and ProcessIcons and
 * ProcessENUMs attach editors built from resource names.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.AsyncLoad;
using TalbeVia.SmartControls.Interfaces;

#endregion

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// PURPOSE: Renders ObjectList business objects in the grid form with paging feature
	/// </summary>
	public partial class ObjectListGridView : ObjectListView, IObjectListGridView, IObjectListExportView, IFilterableListView, IListWithFocusView
	{
		protected override void Disconnect( IDocumentViewDocument displayedObject )
		{
			// Remembering the selection is best effort: any exception here is only logged, so the
			// rest of the teardown still runs.
			try
			{
				if ( SelectedObject != null )
				{
					// The selected object's key is stored under the displayed object's key, so
					// each displayed list keeps its own remembered selection.
					this.selectedObjects[ DisplayedObject.ModelKey ] = SelectedObject.ModelKey;
				}
			}
			catch
			{
				log.Debug( "Нельзя запомнить выбранный объект SelectedObject" );
			}

			base.Disconnect( displayedObject );
			// Grid settings are saved only when columns exist, so an empty grid does not overwrite
			// the stored layout.
			if ( gridView.Columns.Count > 0 )
			{
				GridSettingsManager.SetGridSettings( ConfigurationNode, gridView, _columnsProperties );
			}

			// Search folders keep their own filter settings, and only ordinary lists save the
			// plain filter settings and the recent-filter list.
			if ( IsDocSearchFolder )
			{
				_filterManager.SaveSearchFolderSettings( ConfigurationNode );
			}
			else
			{
				_filterManager.SaveFilterSettings( ConfigurationNode );
				SaveRecentUsedFilterListToConfig();
			}

			ConfigurationHelper.UserConfig.SetConfigurationBool( ConfigurationNode, "ShowLogicalDeleted", ShowLogicalDeleted );
			filterParameterPanel.SaveSettings( ConfigurationNode );

			// The flag stays true only while the data source is detached and the columns are
			// cleared, and it is reset straight after.
			this._lockFocusEvent = true;
			this.grid.DataSource = null;
			this.gridView.Columns.Clear();
			this._lockFocusEvent = false;
			this.grid.RepositoryItems.Clear();

			// The list is detached and the change subscriptions are disposed before the change
			// events fire, so listeners see the grid already emptied.
			_presenter.DisconectList();
			_listChangeSubscriptions.Dispose();
			FireSelectedObjectChanged();
			FireGridChanged();
			_originalList = null;
		}

		/// <summary>
		/// Does the same teardown as Disconnect, with four differences: the selection save is not
		/// wrapped in try/catch, filter settings are always saved as ordinary ones, repository
		/// items are cleared inside the locked span, and the object is released at the end.
		/// </summary>
		protected override void DisconnectObject( IDocumentViewDocument displayedObject )
		{
			if ( SelectedObject != null )
			{
				this.selectedObjects[ DisplayedObject.ModelKey ] = SelectedObject.ModelKey;
			}

			base.DisconnectObject( displayedObject );
			if ( gridView.Columns.Count > 0 )
			{
				GridSettingsManager.SetGridSettings( ConfigurationNode, gridView, _columnsProperties );
			}

			_filterManager.SaveFilterSettings( ConfigurationNode );
			SaveRecentUsedFilterListToConfig();
			filterParameterPanel.SaveSettings( ConfigurationNode );

			ConfigurationHelper.UserConfig.SetConfigurationBool( ConfigurationNode, "ShowLogicalDeleted", ShowLogicalDeleted );
			_lockFocusEvent = true;
			this.grid.DataSource = null;
			this.gridView.Columns.Clear();
			this.grid.RepositoryItems.Clear();
			_lockFocusEvent = false;
			_presenter.DisconectList();
			_listChangeSubscriptions.Dispose();
			FireSelectedObjectChanged();
			FireGridChanged();
			ReleaseObject( displayedObject );
			_originalList = null;
		}

		/// <summary>
		/// Returns a resource key for the empty-list message, chosen by item type. The exact cases
		/// come first, so "DOCUMENTCOPY" gives lblNoDocCopies even though it also starts with
		/// "DOCUMENT". "TASKDOCUMENTSHEAF" fails every prefix test, so it has to be an exact case.
		/// </summary>
		protected override string NoElementsText
		{
			get
			{
				if ( DisplayedList != null )
				{
					// The currently-edited-files case wins over any item type.
					if ( IsCurrentlyEditedFiles )
					{
						return "lblNoCurrentlyEditedFiles";
					}
					switch ( DisplayedList.ItemObjectType )
					{
						case "INSTRUCTION":
							return "lblNoInstructions";
						case "VERSION":
							// For versions, the stub's current text is returned unchanged.
							return NoElementsStub.Text;
						case "DOCUMENTCOPY":
							return "lblNoDocCopies";
						case "DOCUMENTSHEAF":
							return "lblNoSheafs";
						case "TASKDOCUMENTSHEAF":
							return "lblNoDocuments";
					}
					if ( DisplayedList.ItemObjectType.StartsWith( "DOCUMENT" ) ||
						DisplayedList.ItemObjectType.StartsWith( "REGISTEREDDOCUMENT" ) ||
						DisplayedList.ItemObjectType.StartsWith( "DOCUMENTPROJECT" ) )
					{
						return "lblNoDocuments";
					}
					return base.NoElementsText;
				}
				return base.NoElementsText;
			}
			set { base.NoElementsText = value; }
		}

		protected override void DisplayLoadStub()
		{
			// The layout is saved before a load starts, but only when the grid is connected, has
			// columns, and the list is not already loading.
			if ( GridConnected && gridView.Columns.Count > 0 && DisplayedList != null && !DisplayedList.LoadState.IsLoading )
			{
				GridSettingsManager.SetGridSettings( ConfigurationNode, gridView );
			}
			// With a blank grid, the load stub is shown inside an empty grid rather than by the
			// base view, and HideLoadStub removes it from the grid's controls.
			if ( HasBlank )
			{
				ShowEmptyGrid( LoadStub );
			}
			else
			{
				base.DisplayLoadStub();
			}
		}

		protected override void HideLoadStub()
		{
			base.HideLoadStub();
			if ( HasBlank )
			{
				grid.Controls.Remove( LoadStub );
			}
		}

		/// <summary>
		/// Returns null, not throwing, when the displayed object is not a list or when building the
		/// request fails, so callers must handle a null request.
		/// </summary>
		protected override IAsyncResultEx CreateLoadRequest()
		{
			log.Debug( "Метод CreateLoadRequest" );
			var list = DisplayedObject as IObjectList;
			if ( list == null )
			{
				log.Warn( "Ссылка на отображаемый бизнес объект пуста" );
				return null;
			}

			try
			{
				// A disabled search-folder filter is only logged, and loading goes on.
				if ( IsDocSearchFolder && !_filterManager.SearchFolderFilter.Enabled )
				{
					log.Error( "В папке поиска фильтр отключен!" );
				}

				// The constrained load is used only when filters apply and produce a constraint;
				// otherwise the list loads with no constraint.
				if ( NeedApplyFilters )
				{
					var filter = ( list as IBusinessObject )?.Entity;
					var constraint = _filterManager.BuildFilterConstraint( filter, list.ItemEntity );
					if ( constraint != null )
					{
						return list.BeginLoad( LoadMode, constraint );
					}
				}
				return list.BeginLoad( LoadMode );
			}
			catch ( Exception e )
			{
				log.Warn( "Не удалось создать запрос на чтение данных. Исключение: ", e );
				return null;
			}
		}

		/// <summary>
		/// Unlike CreateLoadRequest, a missing list here throws, and the filter constraint is
		/// always merged by AdjustConstraint before the base request is built.
		/// </summary>
		protected override IAsyncLoadRequest CreateLoadObjectAsyncRequest( IConstraint constraint )
		{
			var displayedObject = DisplayedObject as IObjectList;
			if ( displayedObject == null )
			{
				throw new Exception( "Для представления ObjectListGridView не задан отображаемый бизнес-объект" );
			}
			var adjustedConstraint = AdjustConstraint( displayedObject, constraint );

			return base.CreateLoadObjectAsyncRequest( adjustedConstraint );
		}

		public override void LoadObjectDataSync( IConstraint constraint )
		{
			log.Debug( "Метод LoadObjectDataSync" );

			var displayedObject = DisplayedObject as IObjectList;
			if ( displayedObject == null )
			{
				throw new LoggedArgumentException( log, "Для представления ObjectListGridView не задан отображаемый бизнес-объект типа списка. [{0}]", DisplayedObject );
			}

			// Both the direct ValidationException and one wrapped inside a ReceiveDataException
			// count as a bad filter only when the reason is "IncorrectSqlFilter". Every other
			// failure is rethrown.
			var adjustedConstraint = AdjustConstraint( displayedObject, constraint );
			bool incorrectFilter = false;

			try
			{
				base.LoadObjectDataSync( adjustedConstraint );
			}
			catch ( ValidationException e )
			{
				if ( e.Reason == "IncorrectSqlFilter" )
				{
					log.Error( "LoadObjectDataSync. Ошибка валидации пользовательского фильтра", e );
					incorrectFilter = true;
				}
				else
				{
					throw;
				}
			}
			catch ( ReceiveDataException exp )
			{
				// A ReceiveDataException whose inner exception is not a ValidationException is
				// rethrown, and no retry follows.
				if ( exp.InnerException is ValidationException )
				{
					if ( ( ( ValidationException ) exp.InnerException ).Reason == "IncorrectSqlFilter" )
					{
						log.Error( "LoadObjectDataSync. Ошибка валидации пользовательского фильтра", exp );
						incorrectFilter = true;
					}
					else
					{
						throw;
					}
				}
				else
				{
					throw;
				}
			}
			// After the user is told, the faulty filter is switched off and the constraint is
			// rebuilt, because it was built from the old filter. The retry is not guarded, so a
			// second failure goes to the caller.
			if ( incorrectFilter )
			{
				ResourceMessageBox.ShowError( ParentForm, "errIncorrectSqlFilter" );
				TurnOffIncorrectSQLFilter();
				adjustedConstraint = AdjustConstraint( displayedObject, constraint );

				base.LoadObjectDataSync( adjustedConstraint );
			}
		}

		/// <summary>
		/// Joins the filter manager's constraint with the caller's. If both exist, an AND group
		/// holds the filter constraint first. If only one exists, that one is returned. If neither
		/// exists, the result is null.
		/// </summary>
		private IConstraint AdjustConstraint( IObjectList displayedObject, IConstraint constraint )
		{
			if ( IsDocSearchFolder && !_filterManager.SearchFolderFilter.Enabled )
			{
				log.Error( "В папке поиска фильтр отключен!" );
			}

			IConstraint candidate;

			var filter = ( displayedObject as IBusinessObject )?.Entity;
			var adjustedConstraint = _filterManager.BuildFilterConstraint( filter, displayedObject.ItemEntity );


			if ( adjustedConstraint != null )
			{
				if ( constraint != null )
				{
					candidate = new GroupConstraint( ConstraintGroups.And );
					( candidate as GroupConstraint ).AddSubConstraint( adjustedConstraint );
					( candidate as GroupConstraint ).AddSubConstraint( constraint );
				}
				else
				{
					candidate = adjustedConstraint;
				}
			}
			else
			{
				candidate = constraint;
			}
			return candidate;
		}

		/// <summary>
		/// Only a DataTable source, or a DataView's underlying table, can turn the client
		/// constraint into a row filter. Any other source, or no constraint, clears RowFilter to an
		/// empty string.
		/// </summary>
		public virtual void ApplyClientRowFilterConstraint()
		{
			if ( ClientRowFilterConstraint != null )
			{
				DataTable dataTable = null;
				if ( grid.DataSource is DataTable )
				{
					dataTable = grid.DataSource as DataTable;
				}
				else if ( grid.DataSource is DataView )
				{
					dataTable = ( grid.DataSource as DataView ).Table;
				}

				if ( dataTable != null )
				{
					RowFilter = DataSetTools.BuildFilter( ClientRowFilterConstraint, dataTable );
				}
				else
				{
					RowFilter = string.Empty;
				}
			}
			else
			{
				RowFilter = string.Empty;
			}
		}

		#region FilterParameter Panel

		#region  Public methods

		/// <summary>
		/// The parameter set comes from IsDocSearchFolder, not from the isSearchFolder argument,
		/// which is only passed on to the panel. The grid moves up to y = 0 while the panel is
		/// shown and back to y = 3 when it is hidden.
		/// </summary>
		public void ShowParameterPanel( Filter filter, bool inExpandedMode, bool isSearchFolder )
		{
			var parameters = IsDocSearchFolder ? _filterManager.SearchFolderFilter.FilterParameters : _filterManager.UserFilter.FilterParameters;
			this.filterParameterPanel.ShowPanel( filter, inExpandedMode, parameters, isSearchFolder );
			this.UseFilterParameterPanel = true;
			grid.Location = new Point( 3, 0 );
		}

		public void HideParameterPanel()
		{
			this.filterParameterPanel.HidePanel();
			this.UseFilterParameterPanel = false;
			grid.Location = new Point( 3, 3 );
		}

		private void filterParameterPanel_PanelExpandCollapseEvent( object sender, EventArgs e )
		{
			if ( PanelExpandCollapse != null )
			{
				PanelExpandCollapse( sender, e );
			}
		}

		/// <summary>
		/// Считывает и проверяет значения из панели фильтра документов
		/// </summary>
		/// <returns>Удачно или нет мы это сделали</returns>
		public bool CollectValuesFromFilterPanel()
		{
			// Validation failure returns false before any filter parameters are touched.
			if ( !this.filterParameterPanel.ValidateParameterValues() )
			{
				return false;
			}
			if ( this.IsDocSearchFolder )
			{
				if ( this._filterManager.SearchFolderFilter.FilterParameters.Count > 0 )
				{
					// The existing parameter collection is cleared and then replaced by the
					// panel's values, so any holder of the old collection sees it empty.
					this._filterManager.SearchFolderFilter.FilterParameters.Clear();
				}
				this._filterManager.SearchFolderFilter.FilterParameters = this.filterParameterPanel.GetParametersValues();
			}
			else
			{
				if ( this._filterManager.UserFilter.FilterParameters.Count > 0 )
				{
					this._filterManager.UserFilter.FilterParameters.Clear();
				}
				this._filterManager.UserFilter.FilterParameters = this.filterParameterPanel.GetParametersValues();
			}
			return true;
		}

		public void ClearParameterValues()
		{
			this.filterParameterPanel.ClearParamValues();
			if ( this.IsDocSearchFolder )
			{
				this._filterManager.SearchFolderFilter.FilterParameters.Clear();
			}
			else
			{
				this._filterManager.UserFilter.FilterParameters.Clear();
			}
		}

		/// <summary>
		/// Reconnecting the same object saves settings and rebuilds the grid from scratch. The
		/// empty-list stub is then hidden and additional filters are disabled until a search with
		/// values is applied.
		/// </summary>
		public void ClearDocumentSearchResult()
		{
			this.Disconnect( DisplayedObject );
			this.Connect( DisplayedObject );
			this.NoElementsStub.Visible = false;
			this.allowApplyingAdditionalFilters = false;
		}

		/// <summary>
		/// Ordinary lists simply reload with the collected values. A search folder reloads only if
		/// its stored filter has a condition that is not a parameter, or if at least one parameter
		/// has a non-empty value. For example, a folder whose conditions are all parameters and
		/// whose values are all empty clears the result instead of loading everything.
		/// </summary>
		public void ApplyParameterizedFilter()
		{
			if ( !CollectValuesFromFilterPanel() )
			{
				return;
			}

			if ( !IsDocSearchFolder )
			{
				Reload();
				return;
			}

			// The search folder's filter definition is fetched as a FILTER business object by the
			// stored filter ID.
			var searchFolder = BusinessObject.GetInstance( new CompoundKey( _filterManager.SearchFolderFilter.FilterID ), "FILTER", GroupAttributes.DEFAULT ) as Filter;
			bool paramAndNotDefaultsFilterExist = searchFolder.Conditions.Any( x => x.ValueType != OperandType.Parameter );

			bool valueForParamExist = paramAndNotDefaultsFilterExist || this._filterManager.SearchFolderFilter.FilterParameters.Any( param => !string.IsNullOrEmpty( param.ParameterValue ) );
			if ( valueForParamExist )
			{
				allowApplyingAdditionalFilters = true;
				Reload();
			}
			else
			{
				// With nothing to search by, the result is cleared only if the grid is connected.
				if ( GridConnected )
				{
					ClearDocumentSearchResult();
				}
			}
		}

		/// <summary>
		/// The parameterized filter is applied before outside subscribers are notified.
		/// </summary>
		private void filterParameterPanel_ApplyFilterEvent( object sender, EventArgs e )
		{
			this.ApplyParameterizedFilter();
			if ( this.ApplyFilterEvent != null )
			{
				this.ApplyFilterEvent( sender, e );
			}
		}

		private void filterParameterPanel_RepealFilterEvent( object sender, EventArgs e )
		{
			if ( this.RepealFilterEvent != null )
			{
				this.RepealFilterEvent( sender, e );
			}
		}

		private void filterParameterPanel_CancelFilterEvent( object sender, EventArgs e )
		{
			if ( this.CancelFilterEvent != null )
			{
				this.CancelFilterEvent( sender, e );
			}
		}

		#endregion
		#endregion

		/// <summary>
		/// Builds the filter caption from its active parts, joined by " / " after the default
		/// prefix. For example, an enabled user filter "Mine" plus a date period gives the prefix,
		/// "Mine", " / " and the formatted start and end dates. An empty caption is used when no
		/// filter applies.
		/// </summary>
		private void SetStatusString()
		{
			if ( !NeedApplyFilters )
			{
				lblFilter.Text = string.Empty;
				return;
			}
			string s = lblFilterDefault;
			if ( _filterManager.UserFilter.Enabled )
			{
				s += _filterManager.UserFilter.FilterName;
			}
			// A date filter with no limit adds nothing, even when it is enabled.
			if ( _filterManager.DateFilter.Enabled && _filterManager.DateFilter.Period != DateFilterType.WithoutLimit )
			{
				if ( s != lblFilterDefault )
				{
					s += " / ";
				}
				s += string.Format( lblFilterDateTemplate, _filterManager.DateFilter.StartDate.ToShortDateString(), _filterManager.DateFilter.EndDate.ToShortDateString() );
			}
			if ( _filterManager.ReadFilter.Enabled )
			{
				if ( s != lblFilterDefault )
				{
					s += " / ";
				}
				s += _filterManager.ReadFilter.IsRead ? lblFilterReadItems : lblFilterUnreadItems;
			}
			// For a consolidated instruction folder, the caption is replaced by the folder-filter
			// template, which is joined with "/" (no spaces). The default prefix is dropped when
			// no other part was added.
			if ( DisplayedObject != null && InstructionFolder.IsFolderOfClass( DisplayedObject, InstructionConstants.FolderClass.Consolidated ) )
			{
				var instructionFolder = DisplayedObject as InstructionFolder;
				var filter = instructionFolder.Filter;
				string filterName = "";
				if ( filter != null )
				{
					// The filter's "Name" attribute is used only when its displayed name is empty.
					// A missing filter leaves the name empty and is logged.
					filterName = filter.DisplayedName;
					if ( string.IsNullOrEmpty( filterName ) )
					{
						filterName = filter.Attributes.GetString( "Name" );
					}
				}
				else
				{
					log.Warn( "Не удалось получить фильтр консолидированной папки почты!" );
				}
				s = ( s != lblFilterDefault ? s + "/" : string.Empty ) + string.Format(
					TalbeViaResourceManager.Instance.GetString( "BusinessObjectsGroup", "ConsolidateInstructionFolderFilterTemplate" ), filterName );
			}

			lblFilter.Text = s;
		}

		/// <summary>
		/// Keeps a most-recent-last list of at most 10 filters. An entry already present, by the
		/// structure's equality, is moved to the end. With 10 entries the oldest, at index 0, is
		/// dropped: adding an 11th distinct filter removes the first one added.
		/// </summary>
		public void AddCurrentFilterToRecentUsedFilterList()
		{
			// Nothing is recorded unless the filter manager and an enabled user filter exist.
			if ( this._filterManager == null || this._filterManager.UserFilter == null || !this._filterManager.UserFilter.Enabled )
			{
				log.Error( "Ошибка при попытке добавить фильтр в список последних использованных. Проблема с инициализацией!" );
				return;
			}
			if ( this._recentUsedFilterList == null )
			{
				this._recentUsedFilterList = new List<FilterSimpleStructure>();
			}
			var recentFilter = new FilterSimpleStructure( this._filterManager.UserFilter.FilterID, this._filterManager.UserFilter.FilterName );
			if ( this._recentUsedFilterList.Contains( recentFilter ) )
			{
				this._recentUsedFilterList.Remove( recentFilter );
			}

			if ( this._recentUsedFilterList.Count == 10 )
			{
				this._recentUsedFilterList.RemoveAt( 0 );
			}

			this._recentUsedFilterList.Add( recentFilter );
		}

		private void SaveRecentUsedFilterListToConfig()
		{
			// Nothing is written when there is no tablespace node or the list was never created,
			// so the stored value is kept.
			if ( string.IsNullOrEmpty( ConfigurationTableSpaceNode ) || this._recentUsedFilterList == null )
			{
				return;
			}
			string recentUsedFiltersString = string.Empty;
			foreach ( var recentUsedFilter in this._recentUsedFilterList )
			{
				if ( !string.IsNullOrEmpty( recentUsedFiltersString ) )
				{
					recentUsedFiltersString += ";";
				}
				// Entries are stored as "id|name" and joined with ';'. A name holding ';' is cut
				// short when the list is read back.
				recentUsedFiltersString += recentUsedFilter.FilterID + "|" + recentUsedFilter.FilterName;
			}

			ConfigurationHelper.UserConfig.SetConfigurationString( ConfigurationTableSpaceNode, "RecentUsedFilterList", recentUsedFiltersString );
		}

		/// <summary>
		/// The list is always reset before reading, so a missing or empty stored value leaves it
		/// empty rather than stale.
		/// </summary>
		private void GetRecentUsedFilterListFromConfig()
		{
			if ( string.IsNullOrEmpty( ConfigurationTableSpaceNode ) )
			{
				return;
			}
			if ( _recentUsedFilterList == null )
			{
				_recentUsedFilterList = new List<FilterSimpleStructure>();
			}
			else
			{
				_recentUsedFilterList.Clear();
			}

			string recentUsedFilterArray = ConfigurationHelper.UserConfig.GetConfigurationString( ConfigurationTableSpaceNode, "RecentUsedFilterList", string.Empty );
			if ( !string.IsNullOrEmpty( recentUsedFilterArray ) )
			{
				var configuration = recentUsedFilterArray.Split( ';' );
				foreach ( string filter in configuration )
				{
					// The name is everything after the first '|'. An entry without '|' is skipped. A
					// failed parse leaves filterId at zero and still adds the entry.
					var filterIdAndName = filter.Split( new[] { '|' }, 2 );
					if ( filterIdAndName.Length < 2 )
					{
						continue;
					}
					decimal filterId;
					decimal.TryParse( filterIdAndName[ 0 ], out filterId );
					var recentUsedFilter = new FilterSimpleStructure( filterId, filterIdAndName[ 1 ] );
					_recentUsedFilterList.Add( recentUsedFilter );
				}
			}
		}

		/// <summary>
		/// Filtering is wrapped in the view's start and end filtering handlers. A DataTable source
		/// is filtered through its DefaultView, and the total label is refreshed from Count
		/// afterwards.
		/// </summary>
		public void ApplyStringFilter( string rowFilter )
		{
			if ( grid.DataSource == null )
			{
				return;
			}
			this.OnViewStartFiltering( this.gridView, new EventArgs() );
			var dataView = grid.DataSource as DataView;
			var dataTable = grid.DataSource as DataTable;
			if (dataTable != null)
			{
			    dataView = dataTable.DefaultView;
			}

			if ( dataView != null )
			{
				dataView.RowFilter = rowFilter;
			}
			lblTotal.Text = lblTotalDefault + Count;
			this.OnViewEndFiltering( this.gridView, new EventArgs() );
		}

		/// <summary>
		/// Применяет схему данных к колонкам грида: формат, заголовок, видимость и порядок.
		/// Для пустого грида добавляет недостающие колонки, если есть заготовка.
		/// Колонки, для которых в schema нет атрибутов, удаляются.
		/// </summary>
		private void ApplySchemaBase( ISchemaProvider schema )
		{
			// The column count is taken before any columns are added, so it tells a first fill
			// (logged at debug) from a grid missing a column that the schema lists (logged at
			// info).
			var beforeColumnsCount = this.gridView.Columns.Count;

			GridColumn column;
			// Schema entries are handled in Index order, so added columns are created in display
			// order.
			foreach ( var si in schema.OrderBy( s => s.Index ) )
			{
				column = gridView.Columns.ColumnByFieldName( si.Name );

				if ( column == null )
				{
					if ( beforeColumnsCount == 0 )
					{
						log.DebugFormat( "ApplySchemaBase: в пустой грид добавляется колонка `{0}`", si.Name );
					}
					else
					{
						log.InfoFormat( "ApplySchemaBase: колонка с атрибутом `{0}` в схеме есть, а в гриде нет (не получена от сервера?), DisplayedObject: {1}, this: {2}, вначале было {3} колонок",
							si.Name, this.DisplayedObject, this, beforeColumnsCount );
					}

					// Only a blank grid gets missing columns created. Otherwise the schema entry
					// is skipped.
					if ( HasBlank )
					{
						column = new GridColumn();
						column.FieldName = si.Name;
						column.Visible = si.Visible;
						column.VisibleIndex = si.Index;
						gridView.Columns.Add( column );
					}
					else
					{
						continue;
					}
				}

				if ( si.DataType == typeof( DateTime ) )
				{
					column.DisplayFormat.FormatType = FormatType.DateTime;
				}
				column.DisplayFormat.FormatString = si.Format;
				column.Caption = si.Caption;
				column.Visible = si.Visible;
				column.VisibleIndex = si.Index;
			}
			// Grid columns with no schema entry are removed last, after every schema entry has
			// been applied.
			ApplySchemaVisibleColumns( schema );
		}

		protected virtual void ApplySchemaVisibleColumns( ISchemaProvider schema )
		{
			GridColumnCollection gridColumns = gridView.Columns;
			// Walking backwards keeps the remaining indexes valid while RemoveAt shifts later
			// columns.
			for ( int i = gridColumns.Count - 1; i >= 0; i-- )
			{
				if ( !schema.Contains( gridColumns[ i ].FieldName ) )
				{
					gridColumns.RemoveAt( i );
				}
			}
		}

		/// <summary>
		/// Применяет видимость и порядок колонок из схемы, а также расставляет ширину колонкам 
		/// </summary>
		protected virtual void ApplySchemaAdvanced( ISchemaProvider schema )
		{
			var visibleSchemaSubset = new List<AttributeInfo>( schema.Count );
			GridColumn column;
			foreach ( var si in schema )
			{
				column = gridView.Columns.ColumnByFieldName( si.Name );
				if ( column == null )
				{
					log.InfoFormat( "ApplySchemaAdvanced: колонка с атрибутом `{0}` в схеме есть, а в гриде нет (не получена от сервера?), DisplayedObject: {1}, this: {2}",
						si.Name, this.DisplayedObject, this );
					continue;
				}
				if ( !si.Visible )
				{
					column.Visible = false;
				}
				else if ( si.Index >= 0 )
				{
					visibleSchemaSubset.Add( si );
				}
				else
				{
					column.VisibleIndex = -1;
				}
				if ( si.Width > 0 )
				{
					column.Width = si.Width;
				}
			}
			// Renumbering stops once the counter reaches this bound.
			int indexStep = gridView.Columns.Count + gridView.VisibleColumns.Count + 1;
			int i = 0;
			foreach ( var info in visibleSchemaSubset.OrderBy( c => c.Index ) )
			{
				gridView.Columns.ColumnByFieldName( info.Name ).VisibleIndex = i;
				i++;
				if ( i == indexStep )
				{
					break;
				}
			}
		}
	
		/// <summary>
		/// For each grid column with a companion "&lt;name&gt;ResName" column in the table,
		/// collects the distinct pairs of cell value and resource name from rows that are not
		/// deleted, then attaches an editor built from them. Sources other than DataTable or
		/// DataView are ignored.
		/// </summary>
		protected void ProcessIcons( object dataSource )
		{
			DataTable table;
			if ( dataSource is DataTable )
			{
				table = dataSource as DataTable;
			}
			else if ( dataSource is DataView )
			{
				table = ( dataSource as DataView ).Table;
			}
			else
			{
				return;
			}
			string columnName;
			string DataSetColumn;
			int index;
			ResourceNames pair;
			var existingValues = new List<ResourceNames>();
			for ( int i = gridView.Columns.Count - 1; i >= 0; i-- )
			{
				existingValues.Clear();
				columnName = gridView.Columns[ i ].FieldName;
				//Extra column in DataSet named columnName + "ResName"
				DataSetColumn = columnName + "ResName";
				index = table.Columns.IndexOf( DataSetColumn );
				if ( -1 != index )
				{
					for ( int j = 0; j < table.Rows.Count; j++ )
					{
						if ( table.Rows[ j ].RowState != DataRowState.Deleted )
						{
							string value = table.Rows[ j ].ItemArray[ index ].ToString();
							// When the companion attribute is an ENUM, the stored value is an
							// integer key into its enum values, and that value's string form is
							// used as the resource name.
							var attribute = DisplayedList.ItemEntity.GetAttribute( DataSetColumn );
							if ( attribute != null && attribute.Type == DataTypes.ENUM )
							{
								value = attribute.EnumValues[ Convert.ToInt32( value ) ].StringValue;
							}
							if ( null != value )
							{
								pair = new ResourceNames( table.Rows[ j ][ columnName ].ToString(), value );
								if ( !existingValues.Contains( pair ) )
								{
									existingValues.Add( pair );
								}
							}
						}
					}
					gridView.Columns[ i ].ColumnEdit = CreateRepositoryItem( existingValues );
				}
			}
		}

		/// <summary>
		/// For each grid column whose attribute is an ENUM, builds one entry per enum value: its
		/// integer value, its resolved resource text, and an icon name made of the string value
		/// plus "Ico". For example, a value "Draft" with no resource name looks up "Draft" and uses
		/// "DraftIco". Sources other than DataTable or DataView are ignored.
		/// </summary>
		protected void ProcessENUMs( object dataSource )
		{
			if ( !( dataSource is DataTable ) )
			{
				if ( dataSource is DataView )
				{
					DataTable table = ( dataSource as DataView ).Table;
				}
				else
				{
					return;
				}
			}

			string columnName;
			string resName;
			ResourceNames pair;
			var existingValues = new List<ResourceNames>();
			for ( int i = gridView.Columns.Count - 1; i >= 0; i-- )
			{
				existingValues.Clear();
				columnName = gridView.Columns[ i ].FieldName;
				if ( DisplayedList.ItemEntity.GetAttribute( columnName ) != null && DisplayedList.ItemEntity.GetAttribute( columnName ).Type == DataTypes.ENUM )
				{
					var attribute = DisplayedList.ItemEntity.GetAttribute( columnName );

					foreach ( KeyValuePair<int, EnumValue> values in attribute.EnumValues )
					{
						EnumValue value = values.Value;
						resName = value.ResName;
						// With no resource name, the string value itself is the lookup key and
						// fallback. Otherwise the resource name is both key and fallback.
						if ( string.Empty == resName )
						{
							resName = TalbeViaResourceManager.Instance.GetString( "FormsGroup", value.StringValue, value.StringValue );
						}
						else
						{
							resName = TalbeViaResourceManager.Instance.GetString( "FormsGroup", resName, resName );
						}

						// A value is skipped only when the lookup returns an empty string.
						if ( string.Empty != resName )
						{
							pair = new ResourceNames( int.Parse( value.IntValue ),
								resName, value.StringValue + "Ico" );
							if ( !existingValues.Contains( pair ) )
							{
								existingValues.Add( pair );
							}
						}
					}
					// The editor is built even when no values were collected.
					gridView.Columns[ i ].ColumnEdit = CreateRepositoryItem( existingValues );
				}
			}
		}
	}
}
