/*
 * Chooses how a connected object list is displayed and keeps the view's filter menus in step with
 * its filter objects. On connect, DoConnect routes the list to the tree, the grouped grid, the
 * plain grid or a stub. It then sets the vocabulary toolbar section, and child-control events are
 * re-raised as this view's own events. Filter handlers share DateFilter, UserFilter and ReadFilter
 * and follow one order: change the filter object, call RefreshEntireGrid, then resync button Down
 * states through the Check* methods. Menus are rebuilt by FillFiltersSubMenu before
 * CheckAllAppliedFilters marks the active items.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Controls.Trees;

#endregion

namespace TalbeVia.SmartControls {

    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView {

		/// <summary>
		/// Shows a Hierarchy-category list in the tree control and hides and empties the list view,
		/// grid and grouped grid, so only the tree stays visible.
		/// </summary>
		private void DisplayHeirarchicVocabulary(IObjectList sourceFolder)
        {
			// The root caption comes from the tree selection only when that selection is a
			// VocabularyTreeNode; otherwise tree.RootName keeps whatever value it already had.
			VocabularyTreeNode node = ((ISelectionSource)_treeView).SelectedObject as VocabularyTreeNode;
			if (node != null)
			{
				tree.RootName = node.Attributes["Caption"].ToString();
			}
			
			// The schema has a single column, bound to the Name attribute.
			CustomTreeViewSchema schema = new CustomTreeViewSchema() {
                ColumnsProperties = new PlainSchemaProvider(new Dictionary<string, AttributeInfo> {
                    { "Name", new AttributeInfo("Название", typeof(string), String.Empty, 0, "Name", true, 300) }
                }),
            };

			// RUBRIC lists use one icon for both leaves and branches; every other entity gets
			// separate leaf and branch icons.
			switch (sourceFolder.ItemEntity.Name)
			{
				 case "RUBRIC":
					schema.LeafIconName = "icoRUBRICS";
					schema.BranchIconName = "icoRUBRICS";					
					break;
				default:
					schema.LeafIconName = "icoLeafUsersVocabularyTree";
					schema.BranchIconName = "icoNodeUsersVocabularyTree";
					break;
			}

			// The schema is assigned before DisplayedObject, so it is already in place when the
			// list is handed to the tree.
			tree.CustomViewSchema = schema;
            tree.DisplayedObject = sourceFolder;			

			// An explicit synchronous load happens only for new-architecture lists that are not a
			// Journal, DocumentProjectFolder or ConsolidatedJournal; for the rest nothing is
			// loaded here beyond the DisplayedObject assignment.
			if (IsNewArchitecture(sourceFolder) && !(sourceFolder is Journal) && !(sourceFolder is DocumentProjectFolder) && !(sourceFolder is ConsolidatedJournal))
			{
				// если список не изменяемый (поисковая папка или внешний справочник),
				// то пользователь получил список справочников только из заявленного права на папку,
				// в этом случае загрузка идёт ручками.
				// Но, если список изменяемый (внутренний справочник КСД-модуля),
				// то пользователь может иметь и дополнительные справочники.
				if (sourceFolder is ModifiableObjectList)
				{
					var vocabularyName = sourceFolder.Name;
                    // A modifiable list whose name is already registered in VocabulariesLists
                    // skips the manual load.
                    if(VocabulariesLists.Instance.Contains(vocabularyName) == false)
                    {
                        tree.LoadObjectDataSync(null);
                    }
                }
				else
				{
					tree.LoadObjectDataSync(null);
				}
			}

            // Clearing the other views' DisplayedObject means they keep no reference to the
            // previous list; _filterableView is nulled because the tree is the active view now.
            this.tree.Show();
            this.listView.Hide();
            this.listView.Clear();
            this.grid.Hide();
            this.grid.DisplayedObject = null;
            this.groupedGrid.Hide();
            this.groupedGrid.DisplayedObject = null;
            this._filterableView = null;
        }

        /// <summary>
        /// The base connect runs first and DoConnect second; ConnectObject below uses the same
        /// order.
        /// </summary>
        protected override void Connect(IDocumentViewDocument displayedObject) {
            base.Connect(displayedObject);
			DoConnect(displayedObject);
		}
		
		protected override void ConnectObject(IDocumentViewDocument displayedObject) {
			base.ConnectObject(displayedObject);
			DoConnect(displayedObject);
		}

		/// <summary>
		/// DoDisconnect runs before the base call, the reverse of the connect order, so the stub
		/// and the change events come while the base is still connected.
		/// </summary>
		protected override void Disconnect(IDocumentViewDocument displayedObject) {
			DoDisconnect();
			base.Disconnect(displayedObject);
		}

		protected override void DisconnectObject(IDocumentViewDocument displayedObject) {
			DoDisconnect();
			base.DisconnectObject(displayedObject);
		}

		/// <summary>
		/// Picks the display by the list's item entity: a non-IObjectList gives the stub, Hierarchy
		/// category gives the tree, names accepted by NeedShowGroupedGrid give the grouped grid,
		/// and anything else gives the plain grid.
		/// </summary>
		private void DoConnect(IDocumentViewDocument displayedObject)
		{
			var objectList = displayedObject as IObjectList;
			if (objectList == null)
			{
				DisplayStub();
			}
			else if (objectList.ItemEntity.Category == ObjectCategory.Hierarchy)
			{
				DisplayHeirarchicVocabulary(objectList);
			}
			else if (NeedShowGroupedGrid(objectList.ItemEntity.Name))
			{				
				DisplayGroupedGrid(objectList);
			}
			else
			{			
				DisplayGrid(objectList);								
			}

			// These run even when objectList is null; ShowVocViewGroup returns early in that case,
			// which leaves the vocabulary toolbar section as it was.
			ShowVocViewGroup(objectList);
			ShowCorrespondentFilterPanel(objectList);
		}

        /// <summary>
        /// Decides whether the grouped grid shows its tree pane and which vocabulary toolbar items
        /// are visible for the connected entity.
        /// </summary>
        private void ShowVocViewGroup(IObjectList objectList)
        {
            if (objectList == null)
                return;
            var isUser = objectList.ItemEntity.Name == "USER";
            var isOrganization = objectList.ItemEntity.Name == "ORGANIZATION";
			var isNomenclature = objectList.ItemEntity.Name == "NOMENCLATURE";

            // && binds tighter than ||, so this reads (USER and departments checked) or
            // (ORGANIZATION and group checked) or NOMENCLATURE; for example, USER with the
            // departments button unchecked gives false.
            groupedGrid.ShowTree = isUser && _barButtonGroupByDepartments.Checked ||
                isOrganization && _barButtonGroupByGroup.Checked || isNomenclature;


            UpdateVocabularyViewSection(isUser, isOrganization);
        }

        /// <summary>
        /// Each toolbar item is null-checked; the vocabulary view shows for users or organizations,
        /// and each grouping button shows only for its own entity.
        /// </summary>
        private void UpdateVocabularyViewSection(bool isUser, bool isOrganization)
        {
            if (_vocsMainView != null)
                _vocsMainView.Visible = isUser || isOrganization;

            if (_barButtonGroupByDepartments != null)
                _barButtonGroupByDepartments.Visibility = isUser ? BarItemVisibility.Always : BarItemVisibility.Never;

            if (_barButtonGroupByGroup != null)
                _barButtonGroupByGroup.Visibility = isOrganization ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        /// <summary>
        /// Replaces the content with the stub, then raises SelectedObjectChanged and GridChanged so
        /// listeners re-read the now empty view.
        /// </summary>
        private void DoDisconnect()
		{
			DisplayStub();

			OnSelectedObjectChanged();
			OnGridChanged();
		}

        #region Event handlers
        /// <summary>
        /// The null check avoids calling the delegate when nothing is subscribed; the other three
        /// raisers follow the same pattern.
        /// </summary>
        public void OnSelectedObjectChanged() 
        { 
            if (SelectedObjectChanged != null) 
                SelectedObjectChanged (this, EventArgs.Empty); 
        }

        public void OnItemActivate() 
        {
            if (ItemActivate != null) 
                ItemActivate (this, EventArgs.Empty); 
        }

        public void OnGridChanged() 
        {
            if (GridChanged != null) 
                GridChanged (this, EventArgs.Empty); 
        }

        public void OnFocusChanged() 
        { 
            if (FocusChanged != null) 
                FocusChanged (this, EventArgs.Empty); 
        }

        /// <summary>
        /// Bar item status is refreshed on every call, but GridChanged is forwarded only while the
        /// grid is visible.
        /// </summary>
        private void grid_GridChanged(object sender, EventArgs e)
        {
            log.Debug("Метод grid_GridChanged, вход");
            if (grid.Visible)
            {
                OnGridChanged();
            }            
            UpdateBarItemsStatus();
            log.Debug("Метод grid_GridChanged, выход");
        }

        /// <summary>
        /// Forwards the grid's filter panel event with the grid's original sender and arguments.
        /// </summary>
        private void grid_FilterPanelEvent(object sender, EventArgs e)
        {
            if (ApplyAdditionalFilterEvent != null)
                ApplyAdditionalFilterEvent(sender, e);
        }
        
        /// <summary>
        /// The warning is shown before NeedModifySearchFolderEvent is raised.
        /// </summary>
        private void grid_NeedModifySearchFolder(object sender, EventArgs e)
        {
            string resname = "wrnNeedChooseSearchFolderFilter";
            var buttons = MessageBoxButtons.OK;
            
            ResourceMessageBox.ShowWarning(this, buttons, resname);
            if (NeedModifySearchFolderEvent != null)
                NeedModifySearchFolderEvent(sender, e);
        }

        /// <summary>
        /// When the grid is visible, ObjectViewerChanged may call UpdateBarItemsStatus a second
        /// time if the focused object is a Document.
        /// </summary>
        private void grid_FocusedRowChanged(object sender, EventArgs e)
        {
            log.Debug("Метод grid_FocusedRowChanged, вход");
            UpdateBarItemsStatus();

            if (grid.Visible)
            {
                ObjectViewerChanged();
            }
            log.Debug("Метод grid_FocusedRowChanged, выход");
        }

        /// <summary>
        /// Refreshes bar item status again only when the grid's selected object is a Document.
        /// </summary>
        private void ObjectViewerChanged()
        {
            if (grid.SelectedObject is Document)
            {
                UpdateBarItemsStatus();

            }
        }

        /// <summary>
        /// Currently edited files take their own path and return before logging, so ItemActivate is
        /// not raised for them; otherwise ItemActivate fires when either grid is visible.
        /// </summary>
        private void grid_ItemActivate(object sender, EventArgs e)
        {
            if (grid.IsCurrentlyEditedFiles)
            {
                OnCurrentlyEditedFilesOpen();
                return;
            }
            log.Debug("Метод grid_ItemActivate, вход");
            if (grid.Visible || GroupedGrid.Visible)
            {
                OnItemActivate();
            }
            log.Debug("Метод grid_ItemActivate, выход");
        }

        private void grid_GridFocusChanged(object sender, EventArgs e)
        {
            log.Debug("Метод grid_GridFocusChanged, вход");
            if (grid.Visible)
            {
                OnFocusChanged();
            }
            log.Debug("Метод grid_GridFocusChanged, выход");
        }

        private void tree_GridChanged(object sender, EventArgs e)
        {                       
            UpdateBarItemsStatus();
            if (tree.Visible)
            {
                OnGridChanged();
            }
            log.Debug("Метод grid_GridChanged, выход");
        }

        /// <summary>
        /// A tree focus change is forwarded as SelectedObjectChanged, while the grid's focused-row
        /// handler does not raise that event.
        /// </summary>
        private void tree_FocusedRowChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatus();
            if (tree.Visible)
            {
                OnSelectedObjectChanged();
            }
        }

        /// <summary>
        /// Like the other tree handlers, this forwards only while the tree is the visible control.
        /// </summary>
        private void tree_ItemActivate(object sender, EventArgs e)
        {
            if (tree.Visible)
            {
                OnItemActivate();
            }
        }

        private void tree_FocusChanged(object sender, EventArgs e)
        {
            if (tree.Visible)
            {
                OnFocusChanged();
            }
        }
        #endregion        

        #region filter related

        /// <summary>
        /// Maps the clicked date button to a DateFilterType, applies it if it differs from the
        /// current state, and then resyncs the menu.
        /// </summary>
        private void btnDateFilterItem_Click(object sender, ItemClickEventArgs e)
        {
            if (DateFilter == null)
            {
                log.Error("Невозможно применить ограничение по дате! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            // When additional filters are not allowed, the click is undone by resyncing the date
            // buttons to the filter's current state.
            if (!AllowApplyingAdditionalFilters)
            {
                log.Debug("Отменяем применение ограничения по дате - в папке поиска ничего ещё не загружен");
                CheckCurrentDateFilter();
                return;
            }
            // A non-BarButtonItem sender returns without a resync.
            BarButtonItem button = e.Item as BarButtonItem;
            if (button == null)
                return;
            DateFilterType type;
            switch (button.Name)
            {
                case BarButtonDateLast7Days:
                    type = DateFilterType.Last7Days;
                    break;
                case BarButtonDateLast30Days:
                    type = DateFilterType.Last30Days;
                    break;
                case BarButtonDateLast90Days:
                    type = DateFilterType.Last90Days;
                    break;
                case BarButtonDateLast365Days:
                    type = DateFilterType.Last365Days;
                    break;
                case BarButtonDateCurrentWeek:
                    type = DateFilterType.CurrentWeek;
                    break;
                case BarButtonDateCurrentMonth:
                    type = DateFilterType.CurrentMonth;
                    break;
                case BarButtonDateCurrentQuarter:
                    type = DateFilterType.CurrentQuarter;
                    break;
                case BarButtonDateCurrentYear:
                    type = DateFilterType.CurrentYear;
                    break;
                // Any unrecognised button, including "without limit", falls back to
                // WithoutLimit. The filter stays enabled with that period.
                default:
                    type = DateFilterType.WithoutLimit;
                    break;
            }
			// Refreshes only on a real change: with the filter enabled at Last30Days, another
			// Last30Days click only resyncs buttons, while a WithoutLimit click on a disabled
			// filter enables it and refreshes.
			if (!DateFilter.Enabled || DateFilter.Period != type)
            {
                DateFilter.Enabled = true;
                DateFilter.Period = type;
                RefreshEntireGrid();
            }
            CheckFilterButtonsInMenu();
            CheckCurrentDateFilter();
        }

        /// <summary>
        /// The cancel-filter button tracks UserFilter.Enabled alone, but nothing is updated unless
        /// all three filters exist.
        /// </summary>
        private void CheckFilterButtonsInMenu()
        {
            if (DateFilter == null || UserFilter == null || ReadFilter == null)
                return;
            barButtonFilterCancelFilter.Enabled = UserFilter.Enabled;
        }

        /// <summary>
        /// A disabled date filter is shown as the WithoutLimit button pressed, whatever Period it
        /// still holds.
        /// </summary>
        private void CheckCurrentDateFilter()
        {
            if (DateFilter == null)
                return;
            CheckDateFilter(DateFilter.Enabled ? DateFilter.Period : DateFilterType.WithoutLimit);
        }

        /// <summary>
        /// Any of the nine listed types leaves exactly one date button pressed and all the others
        /// released.
        /// </summary>
        private void CheckDateFilter(DateFilterType type)
        {
            barButtonDateLast7Days.Down = type == DateFilterType.Last7Days;
            barButtonDateLast30Days.Down = type == DateFilterType.Last30Days;
            barButtonDateLast90Days.Down = type == DateFilterType.Last90Days;
            barButtonDateLast365Days.Down = type == DateFilterType.Last365Days;
            barButtonDateCurrentWeek. Down = type == DateFilterType.CurrentWeek;
            barButtonDateCurrentMonth.Down = type == DateFilterType.CurrentMonth;
            barButtonDateCurrentQuarter.Down = type == DateFilterType.CurrentQuarter;
            barButtonDateCurrentYear.Down = type == DateFilterType.CurrentYear;
            barButtonDateWithoutLimit.Down = type == DateFilterType.WithoutLimit;
        }

        /// <summary>
        /// If the date filter is already disabled, only the buttons are resynced; otherwise the
        /// period resets to WithoutLimit, the filter is disabled and the grid is reloaded.
        /// </summary>
        private void barButtonFilterCancelDateConstraint_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (DateFilter == null)
            {
                log.Error("Невозможно снять ограничение по дате! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!DateFilter.Enabled)
            {
                CheckDateFilter(DateFilterType.WithoutLimit);
                return;
            }    
            DateFilter.Period = DateFilterType.WithoutLimit;
			DateFilter.Enabled = false;
            RefreshEntireGrid();
            CheckFilterButtonsInMenu();
            CheckCurrentDateFilter();
        }

        /// <summary>
        /// Fully removes the user filter: it disables it, resets FilterID to 0, clears parameters,
        /// reloads the grid and resyncs the menus; an already disabled filter is left untouched.
        /// </summary>
        private void CancelUserFilter()
        {
            if (UserFilter == null)
            {
                log.Error("Невозможно снять пользовательский фильтр! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!UserFilter.Enabled)
                return;
            UserFilter.Enabled = false;
            UserFilter.FilterID = 0;
            if (UserFilter.IsParametrized)
            {
                UserFilter.FilterParameters.Clear();
                // Search nodes keep their parameter panel even after the filter is cancelled.
                if (!IsSearchNode)
                    HideParameterPanel();
            }
            UserFilter.IsParametrized = false;
            RefreshEntireGrid();
            CheckFilterButtonsInMenu();
            CheckCurrentUserFilter();
        }

        /// <summary>
        /// Acts only on a search node that is not yet allowed extra filters: it switches the date
        /// and read filters off and resyncs their buttons; in every other case nothing changes.
        /// </summary>
        private void ApplyUserFilter()
        {
            if ((IsSearchNode) && !AllowApplyingAdditionalFilters)
            {
                DateFilter.Enabled = false;
                ReadFilter.Enabled = false;
                CheckCurrentDateFilter();
                CheckCurrentReadFilter();
            }
        }

        /// <summary>
        /// Unlike CancelUserFilter, this keeps the filter enabled with its ID and only blanks the
        /// parameter values.
        /// </summary>
        private void RepealUserFilter()
        {
            if (UserFilter == null)
            {
                log.Error("Невозможно отменить пользовательский фильтр! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!UserFilter.Enabled)
                return;
            if (UserFilter.IsParametrized)
            {
                // Builds a new list in which names are kept and values emptied, so [("A","x")]
                // becomes [("A","")].
                UserFilter.FilterParameters = UserFilter.FilterParameters.Select(x => new FilterParameterStructure(x.ParameterName, "")).ToList();
            }
            RefreshEntireGrid();
            CheckFilterButtonsInMenu();
            CheckCurrentUserFilter();
        }

        /// <summary>
        /// Across the three filter submenus, an item is pressed only when the user filter is
        /// enabled and its Tag GUID equals FilterID; an item listed both in recents and in another
        /// submenu is pressed in both.
        /// </summary>
        private void CheckCurrentUserFilter()
        {
            if (UserFilter == null)
                return;
            
            foreach (BarButtonItemLink link in barSubItemFilterCommonFilters.ItemLinks)
            {
                link.Item.Down = UserFilter.Enabled 
                    && GuidHelper.GetGuid(UserFilter.FilterID) == GuidHelper.GetGuid(link.Item.Tag);
            }
            foreach (BarButtonItemLink link in barSubItemFilterPrivateFilters.ItemLinks)
            {
                link.Item.Down = UserFilter.Enabled 
                    && GuidHelper.GetGuid(UserFilter.FilterID) == GuidHelper.GetGuid(link.Item.Tag);
            }
            foreach (BarButtonItemLink link in barSubItemFilterLastUsedFilters.ItemLinks)
            {
                link.Item.Down = UserFilter.Enabled 
                    && GuidHelper.GetGuid(UserFilter.FilterID) == GuidHelper.GetGuid(link.Item.Tag);
            }
        }

        private void barButtonFilterCancelFilter_ItemClick(object sender, ItemClickEventArgs e)
        {
            CancelUserFilter();
        }

        /// <summary>
        /// Does nothing unless all three filters exist, then syncs every filter-related control in
        /// turn.
        /// </summary>
        public void CheckAllAppliedFilters()
        {
            if (DateFilter == null || UserFilter == null || ReadFilter == null)
                return;
            CheckFilterButtonsInMenu();
            CheckCurrentDateFilter();
            CheckCurrentReadFilter();
            CheckCurrentUserFilter();
            CheckForParametrizedFilter();

        }

        /// <summary>
        /// Hides the parameter panel, except on search nodes, when no parametrized filter is
        /// active. Otherwise it shows the panel only for SQL filters or filters where
        /// CheckForSheafs is true, keeping its collapsed state.
        /// </summary>
        private void CheckForParametrizedFilter()
        {
            if (UserFilter == null)
                return;
            if (!UserFilter.Enabled || !UserFilter.IsParametrized)
            {
                if (!IsSearchNode)
                    HideParameterPanel();
                return;
            }
            var filter = FilterManager.GetFilter(GuidHelper.GetGuid(UserFilter.FilterID));
            filter.Load();
            if (!filter.IsSql && !filter.CheckForSheafs())
            {
                return;
            }
            // CurrentFilterName is set only on the path that shows the panel.
            CurrentFilterName = filter.DisplayedName;
            this.ShowParameterPanel(filter, !IsFilterParameterPanelCollapsed);
        }
        
        public string CurrentFilterName { get; set; }

        /// <summary>
        /// The three read buttons reflect the filter state: disabled means All, enabled with IsRead
        /// false means Unread, and enabled with IsRead true means Read. The unread check box
        /// mirrors the Unread case.
        /// </summary>
        private void CheckCurrentReadFilter()
        {
            if (ReadFilter == null)
                return;
            barButtonFilterAllItems.Down = !ReadFilter.Enabled;
            barButtonFilterUnreadItems.Down = ReadFilter.Enabled && !ReadFilter.IsRead;
            barButtonFilterReadItems.Down = ReadFilter.Enabled && ReadFilter.IsRead;
            _barCheckFilterUnread.Checked = ReadFilter.Enabled && !ReadFilter.IsRead;
			// The logical-deleted button is hidden when the DocLogicalDeleting option is off, the
			// deleted folder is not visible, or the grid already shows deleted documents.
			if (!Options.GetBool("DocLogicalDeleting") || !TreeBuilder.LogicalDeletedFolderVisible || grid.IsDeletedDocuments)
			{			
				barButtonFilterLogicalDeleted.Visibility = BarItemVisibility.Never;
			}
			else
			{
				barButtonFilterLogicalDeleted.Visibility = BarItemVisibility.Always;
			}
			// The Down state follows grid.ShowLogicalDeleted even while the button is hidden.
			barButtonFilterLogicalDeleted.Down = grid.ShowLogicalDeleted;
		}

		/// <summary>
		/// Copies the button's pressed state into grid.ShowLogicalDeleted and reloads the grid;
		/// when blocked, the button is released instead.
		/// </summary>
		private void barButtonFilterLogicalDeleted_ItemClick(object sender, ItemClickEventArgs e) {
			if (ReadFilter == null) {
                log.Error("Невозможно применить ограничение по факту прочтения! Список пуст, либо фильтр не инициализирован!");
				return;
			}
            if (!AllowApplyingAdditionalFilters)
            {
                log.Debug("Отменяем применение ограничения по факту прочтения - в папке поиска ничего ещё не загружен");
				barButtonFilterLogicalDeleted.Down = false;
                return;
            }
			grid.ShowLogicalDeleted = barButtonFilterLogicalDeleted.Down;
			RefreshEntireGrid();
			CheckFilterButtonsInMenu();
		}
        
        /// <summary>
        /// Sets all three read buttons by hand so only Read is pressed, then enables the filter for
        /// read items and reloads the grid.
        /// </summary>
        private void barButtonFilterReadItems_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ReadFilter == null)
            {
                log.Error("Невозможно применить ограничение по факту прочтения! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!AllowApplyingAdditionalFilters)
            {
                log.Debug("Отменяем применение ограничения по факту прочтения - в папке поиска ничего ещё не загружен");
                barButtonFilterReadItems.Down = false;
                return;
            }
            barButtonFilterAllItems.Down = false;
            barButtonFilterUnreadItems.Down = false;
            barButtonFilterReadItems.Down = true;
            ReadFilter.Enabled = true;
            ReadFilter.IsRead = true;
            RefreshEntireGrid();
            CheckFilterButtonsInMenu();
        }

        private void barButtonFilterAllItems_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ReadFilter == null)
            {
                log.Error("Невозможно применить ограничение по факту прочтения! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!AllowApplyingAdditionalFilters)
            {
                log.Debug("Отменяем применение ограничения по факту прочтения - в папке поиска ничего ещё не загружен");
                // Unlike the other two read buttons, the blocked path leaves this button pressed
                // instead of releasing it.
                barButtonFilterAllItems.Down = true;
                return;
            }
            barButtonFilterAllItems.Down = true;
            barButtonFilterUnreadItems.Down = false;
            barButtonFilterReadItems.Down = false;
            ReadFilter.Enabled = false;
            RefreshEntireGrid();
            CheckFilterButtonsInMenu();
        }

        /// <summary>
        /// Mirrors the Read handler, with the filter enabled and IsRead false.
        /// </summary>
        private void barButtonFilterUnreadItems_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ReadFilter == null)
            {
                log.Error("Невозможно применить ограничение по факту прочтения! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!AllowApplyingAdditionalFilters)
            {
                log.Debug("Отменяем применение ограничения по факту прочтения - в папке поиска ничего ещё не загружен");
                barButtonFilterUnreadItems.Down = false;
                return;
            }
            barButtonFilterAllItems.Down = false;
            barButtonFilterUnreadItems.Down = true;
            barButtonFilterReadItems.Down = false;
            ReadFilter.Enabled = true;
            ReadFilter.IsRead = false;
            RefreshEntireGrid();
            CheckFilterButtonsInMenu();
        }

        /// <summary>
        /// Exceptions thrown inside are logged and not rethrown, so a failure leaves the filter in
        /// whatever state it had reached.
        /// </summary>
        private void BarCheckFilterUnreadOnCheckedChanged(object sender, ItemClickEventArgs args)
        {
            try
            {
                if (ReadFilter == null)
                {
                    log.Error("Невозможно применить ограничение по факту прочтения! Список пуст, либо фильтр не инициализирован!");
                    return;
                }
                if (!AllowApplyingAdditionalFilters)
                {
                    log.Debug("Отменяем применение ограничения по факту прочтения - в папке поиска ничего ещё не загружен");
                    _barCheckFilterUnread.Checked = false;
                    return;
                }

                // This returns early only when the filter already matches the check box and IsRead
                // is false; an enabled read-only filter with the box checked still passes and is
                // switched to unread.
                if (ReadFilter.Enabled == _barCheckFilterUnread.Checked &&
                    !ReadFilter.IsRead)
                    return;

                ReadFilter.Enabled = _barCheckFilterUnread.Checked;
                ReadFilter.IsRead = false;
                RefreshEntireGrid();
                CheckFilterButtonsInMenu();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при попытке применить\\отменить фильтр \"Непрочитанные\" :", ex);
            }
        }

        /// <summary>
        /// Rebuilds the common and private filter submenus from the table's TABLEFILTERS rows and
        /// then rebuilds the recent list. An empty TableID disables and empties all three submenus.
        /// </summary>
        private void FillFiltersSubMenu()
        {
            if (IsDisposed)
                return;
            barSubItemFilterCommonFilters.ClearLinks();
            barSubItemFilterPrivateFilters.ClearLinks();

            if (TableID == Guid.Empty)
            {
                barSubItemFilterCommonFilters.Enabled = false;
                barSubItemFilterPrivateFilters.Enabled = false;
                barSubItemFilterLastUsedFilters.ClearLinks();
                barSubItemFilterLastUsedFilters.Enabled = false;
                return;
            }

            long tableId = CommonTools.ConvertToLong(TableID);
            log.InfoFormat("FillFiltersSubMenu. tableID={0}", tableId);

            var table = new AbstractTable(tableId);
            // The table is loaded only when TABLEFILTERS has no content yet.
            if (IObjectListExtender._GetContent(((IObjectListContainer)table)["TABLEFILTERS"]) == null)
                table.Load("AllAttributes", table.ListFilterConstraint()); 
            DataTable tabFilters = IObjectListExtender._GetContent(((IObjectListContainer)table)["TABLEFILTERS"]);
            // If the content is still null, the common and private submenus stay empty without
            // their Enabled state being changed, and the recent list is still rebuilt.
            if (tabFilters != null)
            {
                // Rows without an OwnerID go to the common submenu and the rest to the private
                // submenu, each sorted by Name.
                var commonFilterItems = from row in tabFilters.Select("OwnerID IS NULL ")
                                        orderby row["Name"]
                                        select row;
                var privateFilterItems = from row in tabFilters.Select("OwnerID IS NOT NULL ")
                                         orderby row["Name"]
                                         select row;
                AddFilterItemsToMenu(barSubItemFilterCommonFilters, commonFilterItems);
                AddFilterItemsToMenu(barSubItemFilterPrivateFilters, privateFilterItems);
            }
            FillRecentUsedFilterListMenu();
        }

        /// <summary>
        /// Rebuilds the recent-filters submenu; a null or empty list leaves it empty and disabled.
        /// </summary>
        private void FillRecentUsedFilterListMenu()
        {
            if (IsDisposed)
                return;
            barSubItemFilterLastUsedFilters.ClearLinks();
            if (RecentUsedFilter == null || RecentUsedFilter.Count == 0)
            {
                barSubItemFilterLastUsedFilters.Enabled = false;
                return;
            }
            // The list is walked backwards, so the last entry appears first: [A, B, C] becomes C,
            // B, A.
            for (int i = RecentUsedFilter.Count - 1; i >= 0; i--)
            {
                Guid filterId = GuidHelper.GetGuid(RecentUsedFilter[i].FilterID);
                BarItem barItem =
                    GetNewFilterButtonItem(filterId,
                                           RecentUsedFilter[i].FilterName);
                barSubItemFilterLastUsedFilters.AddItem(barItem);
            }
            barSubItemFilterLastUsedFilters.Enabled = true;
        }

        /// <summary>
        /// Creates a check-style button whose Tag holds the filter GUID, which btnFilterItem_Click
        /// and CheckCurrentUserFilter read back. A new item and handler are made on every menu
        /// rebuild.
        /// </summary>
        private BarItem GetNewFilterButtonItem(Guid filterID, string filterName)
        {
            BarButtonItem result;
            BarButtonItem btnItem = new BarButtonItem(Manager.Manager, filterName)
            {
                Tag = filterID,
                Enabled = true,
                ButtonStyle = BarButtonStyle.Check,
                Visibility = BarItemVisibility.Always
            };
            result = btnItem;
            result.ItemClick += btnFilterItem_Click;
            return result;
        }
        
        /// <summary>
        /// Applies the filter stored in the clicked button's Tag; any exception from applying it is
        /// logged rather than propagated.
        /// </summary>
        private void btnFilterItem_Click(object sender, ItemClickEventArgs e)
        {            
            if (UserFilter == null)
            {
                log.Error("Невозможно применить пользовательский фильтр! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            BarButtonItem clickedBarButtonItem = e.Item as BarButtonItem;
            if (clickedBarButtonItem == null)
            {
                log.Error("Ошибка при попытке применить пользовательский фильтр! Контрол не распознан как BarButtonItem!");
                return;
            }
            try
            {
                ApplyUserFilter(GuidHelper.GetGuid(clickedBarButtonItem.Tag));
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при попытке применить пользовательский фильтр:", ex);
            }
        }

        /// <summary>
        /// Loads the chosen filter, copies its ID and name into UserFilter, clears the old
        /// parameters, marks the filter parametrized if it has parameters, and enables it.
        /// </summary>
        private void ApplyUserFilter(Guid filterID)
        {
            if (UserFilter == null)
            {
                log.Error("Невозможно применить пользовательский фильтр! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            Filter filter = FilterManager.GetFilter(filterID);
            filter.Load();
            UserFilter.FilterID = filter.FilterID;
            UserFilter.FilterName = filter.DisplayedName;
            UserFilter.FilterParameters.Clear();
            UserFilter.IsParametrized = filter.Parameters.Count > 0;
            UserFilter.Enabled = true;
            // The grid reloads immediately when there are no parameters, or for a non-SQL filter
            // whose parameter count differs from its condition count. With 2 parameters and 3
            // conditions it reloads; with 2 and 2 it does not reload here.
            if (filter.Parameters.Count == 0
                || (filter.Parameters.Count > 0 && !filter.IsSql && filter.Parameters.Count != filter.Conditions.Count))
                RefreshEntireGrid();
            if (filter.Parameters.Count == 0)
            {
                if (!IsSearchNode)
                    HideParameterPanel();
            }
            else if (filter.IsSql || filter.CheckForSheafs()) ShowParameterPanel(filter, true);
            CheckFilterButtonsInMenu();
            // The recent list is rebuilt before CheckCurrentUserFilter, so the newly created
            // recent items also get their pressed state.
            UpdateRecentUsedFilterList();
            CheckCurrentUserFilter();
        }

        /// <summary>
        /// Adds the applied filter to the recent list, then rebuilds the recent submenu from it.
        /// </summary>
        private void UpdateRecentUsedFilterList()
        {
            AddFilterToRecentUsedFilterList();
            FillRecentUsedFilterListMenu();
        }

        void filterListForm_FilterCancelEvent(object sender, EventArgs e)
        {
            CancelUserFilter();
        }

        private void grid_CancelFilterEvent(object sender, EventArgs e)
        {
            CancelUserFilter();
        }

        private void grid_RepealFilterEvent(object sender, EventArgs e)
        {
            RepealUserFilter();
        }

        private void grid_ApplyFilterEvent(object sender, EventArgs e)
        {
            ApplyUserFilter();
        }

        /// <summary>
        /// After a filter is deleted, the applied filter is reloaded to check whether it still
        /// exists.
        /// </summary>
        private void filterListForm_FilterDeleteEvent(object sender, EventArgs e)
        {
            //если был удален применённый сейчас фильтр, то надо его снять
            if (UserFilter.Enabled)
            {
                var UserFilterL = FilterManager.GetFilter(UserFilter.FilterID);
                if (UserFilterL != null)
                {
                    UserFilterL.Load();
                }
                // The filter is cancelled only when it can no longer be found or loaded; otherwise
                // it stays applied.
                if (UserFilterL == null || UserFilterL.IsLoaded() == false)
                {
                    CancelUserFilter();
                }
            }
        }

        /// <summary>
        /// Заново заполняет меню фильтров и устанавливает текущие значения в меню.
        /// </summary>
        public void RefreshFilters()
        {
            // Menus are rebuilt first because CheckAllAppliedFilters sets Down on the newly
            // created items.
            FillFiltersSubMenu();
            CheckAllAppliedFilters();
        }
        #endregion
    }
}
