/*
 * Handles the filter commands of a tree node content view: re-applying the user filter after it is
 * edited, choosing a saved filter from the filter list dialog, setting the date restriction, and
 * adding saved filters to a menu. The user filter paths rebuild the filter submenu and re-check
 * the current selection. They then decide whether to reload the whole grid, show the parameter
 * panel, or leave the content alone. State is shared through the UserFilter and DateFilter
 * members. Parameterized filters rely on the filterable view's parameter values being cleared
 * before they are applied again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;

namespace TalbeVia.SmartControls
{
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView
    {
        /// <summary>
        /// Search nodes are skipped entirely. After the submenu is rebuilt, the enabled filter is
        /// looked up by ID and loaded again, so its displayed name reflects the edit.
        /// </summary>
        public void RefreshFiltersAfterEdit()
        {
            if (IsSearchNode) return;
            FillFiltersSubMenu();
            CheckCurrentUserFilter();
            if (UserFilter == null || !UserFilter.Enabled) return;
            var filter = FilterManager.GetFilter(UserFilter.FilterID.GetGuid());
            filter.Load();
            CurrentFilterName = filter.DisplayedName;

            // A filter without parameters has nothing to prompt for, and so does one that is
            // neither SQL nor passes CheckForSheafs. In either case the panel is hidden and the
            // whole grid is reloaded.
            if (!UserFilter.IsParametrized || (!filter.IsSql && !filter.CheckForSheafs()))
            {
                HideParameterPanel();
                RefreshEntireGrid();
                return;
            }
            // Old parameter values are cleared before either branch. A collapsed panel applies the
            // parameterized filter at once instead of showing the panel for input.
            _filterableView.ClearParameterValues();
            if (!IsFilterParameterPanelCollapsed)
            {
                ShowParameterPanel(filter, !IsFilterParameterPanelCollapsed);
            }
            else
            {
                _filterableView.ApplyParameterizedFilter();
            }
        }
        /// <summary>
        /// Needs both a user filter and a table ID. The dialog preselects the enabled filter, or
        /// Guid.Empty when none is enabled. The object type comes from the list's item entity type,
        /// or else from the object's Name attribute.
        /// </summary>
        void barButtonFilterSetting_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (UserFilter == null || TableID == Guid.Empty) return;
            var newFilterID = UserFilter.Enabled ? UserFilter.FilterID.GetGuid() : Guid.Empty;
            var asObjectList = DisplayedObject as IObjectList;
            var ibo = DisplayedObject as IIdentifiableBusinessObject;
            if (ibo == null && asObjectList == null) return;
            string objectType = asObjectList != null
                                    ? asObjectList.ItemEntity.Type
                                    : ibo.Attributes.GetString("Name");
            // When a list's entity has no type, four known entity names are mapped to fixed type
            // names. Any other name leaves the type empty.
            if (String.IsNullOrEmpty(objectType)
                && asObjectList != null)
            {
                switch (asObjectList.ItemEntity.Name)
                {
                    case "SENDINGDEPARTMENTSGROUPDEPARTMENTSPRIVATE":
                        objectType = "SendingGroupDepartment";
                        break;
                    case "SENDINGUSERSGROUPUSERS":
                        objectType = "GroupUser";
                        break;
                    case "SENDINGPARTNERGROUPPARTNERPRIVATE":
                        objectType = "SendingGroupPartner";
                        break;
                    case "SENDINGORGANIZATIONSGROUPORGANIZATIONSPRIVATE":
                        objectType = "SendingGroupOrgPartner";
                        break;
                }
            }
            using (IFilterList filterListForm =
                               BaseView.WindowManager.GetFilterList(TableID, objectType, newFilterID,
                               ibo as IDocumentViewDocument))
            {
                // Cancel and delete events from the dialog go to this view while the dialog is
                // shown modally.
                filterListForm.FilterCancelEvent += filterListForm_FilterCancelEvent;
                filterListForm.FilterDeleteEvent += filterListForm_FilterDeleteEvent;
                ((Form)filterListForm).ShowDialog(this);
                // On Cancel nothing is applied; the submenu is rebuilt and the current filter is
                // re-checked.
                if (((Form)filterListForm).DialogResult == DialogResult.Cancel)
                {
                    FillFiltersSubMenu();
                    CheckCurrentUserFilter();
                    return;
                }
                filterListForm.FilterCancelEvent -= filterListForm_FilterCancelEvent;
                filterListForm.FilterDeleteEvent -= filterListForm_FilterDeleteEvent;
                // An empty applied ID means no filter was chosen, so nothing changes.
                if (filterListForm.AppliedFilterID == Guid.Empty) return;
                FillFiltersSubMenu();
                // If the chosen filter is already the enabled one, only its check mark is
                // restored. Otherwise it is applied through ApplyUserFilter.
                if (UserFilter.Enabled && filterListForm.AppliedFilterID == UserFilter.FilterID.GetGuid())
                {
                    CheckCurrentUserFilter();
                }
                else
                {
                    ApplyUserFilter(filterListForm.AppliedFilterID);
                }
            }
        }

        /// <summary>
        /// Does nothing without a date filter, or while additional filters are not allowed. The
        /// dialog starts from the current settings only when the date filter is enabled.
        /// </summary>
        private void barButtonDateSetting_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (DateFilter == null)
            {
                log.Error("Невозможно применить ограничение по дате! Список пуст, либо фильтр не инициализирован!");
                return;
            }
            if (!AllowApplyingAdditionalFilters)
            {
                log.Debug("Отменяем применение ограничения по дате - в папке поиска ничего ещё не загружен");
                return;
            }

            using (IDateFilterSettingForm filterSettingForm = DateFilter.Enabled
                                                                  ? BaseView.WindowManager.GetDateFilterSettingForm(
                                                                      DateFilter)
                                                                  : BaseView.WindowManager.GetDateFilterSettingForm())
            {
                ((Form)filterSettingForm).ShowDialog(this);
                if (((Form)filterSettingForm).DialogResult != DialogResult.OK) return;

                // Records whether the grid must reload. For example, if the period is unchanged,
                // the filter is already enabled and the days count is the same, it stays false and
                // no reload happens.
                bool needRefreshContent = DateFilter.Period != filterSettingForm.SelectedPeriod || !DateFilter.Enabled;
                DateFilter.Enabled = true;
                DateFilter.Period = filterSettingForm.SelectedPeriod;
                // The days count matters only for CustomDaysCount.
                if (filterSettingForm.SelectedPeriod == DateFilterType.CustomDaysCount)
                {
                    if (DateFilter.DaysCount != filterSettingForm.DaysCount)
                        needRefreshContent = true;
                    DateFilter.DaysCount = filterSettingForm.DaysCount;
                }
                // Start and end dates matter only for the two custom period types.
                if (filterSettingForm.SelectedPeriod == DateFilterType.CustomDaysPeriod ||
                    filterSettingForm.SelectedPeriod == DateFilterType.CustomYearsPeriod)
                {
                    if (DateFilter.StartDate != filterSettingForm.StartDate ||
                        DateFilter.EndDate != filterSettingForm.EndDate)
                        needRefreshContent = true;
                    DateFilter.StartDate = filterSettingForm.StartDate;
                    DateFilter.EndDate = filterSettingForm.EndDate;
                }
                if (needRefreshContent)
                {
                    RefreshEntireGrid();
                }
            }
            // Reached only after OK, because other results return inside the using block.
            CheckFilterButtonsInMenu();
            CheckCurrentDateFilter();
        }

        /// <summary>
        /// Each row must have ID and Name columns, and each becomes one button item. The menu is
        /// disabled if it ends with no links, for example when an empty list meets an empty menu.
        /// </summary>
        private void AddFilterItemsToMenu(IBarItem menu, IEnumerable<DataRow> filterList)
        {
            if (IsDisposed) return;
            foreach (var filter in filterList)
            {
                var item = GetNewFilterButtonItem(GuidHelper.GetGuid(filter["ID"]), filter["Name"].ToString());
                menu.AddItem(item);
            }
            menu.Enabled = menu.ItemLinks.Count > 0;
        }
    }
}
