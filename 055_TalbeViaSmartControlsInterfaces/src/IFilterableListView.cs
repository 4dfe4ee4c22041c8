/*
 * Describes a list view that holds user, search-folder, read and date filters plus a table Guid,
 * and drives an optional parameter panel. The panel members show, hide, collect, clear and apply
 * parameter values. Recently used filters are kept as a list of FilterSimpleStructure.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes;
using DevExpress.XtraTreeList;
using VisualControlInterfaces = TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IFilterableListView
    {
        Guid TableDatabaseID{get;}
        UserFilterStructure UserFilter { get; }
        UserFilterStructure SearchFolderFilter { get; }
        ReadFilterStructure ReadFilter{get;}
        DateFilterStructure DateFilter{get;}
        bool IsFilterParameterPanelCollapsed { get; }
        bool UseFilterParameterPanel { get; set; }

        List<FilterSimpleStructure> RecentUsedFilter { get; }

        event EventHandler CancelFilterEvent;
        event EventHandler FilterPanelEvent;
        /// <summary>
        /// inExpandedMode and isSearchFolder are passed alongside the Filter to show.
        /// </summary>
        void ShowParameterPanel(Filter filter, bool inExpandedMode, bool isSearchFolder);
        void HideParameterPanel();
        void ApplyParameterizedFilter();
        /// <summary>
        /// Returns a bool, unlike the void panel members around it.
        /// </summary>
        bool CollectValuesFromFilterPanel();
        void ClearParameterValues();

        void AddCurrentFilterToRecentUsedFilterList();
    }
}
