/*
 * Declares the grid contract for showing object lists. IObjectListExportView supplies an export
 * adapter, and IObjectListGridView adds selection, visibility, filtering, grouping and
 * context-menu hooks on top of it.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IObjectListExportView
    {
        IExportableListAdapter GetExportableAdapter();
    }

    /// <summary>
	/// Обновление нетипизированного контрола для отображение списков - это интерфейс данного контрола
    /// </summary>
    public interface IObjectListGridView : IObjectListExportView
    {
        Control GetControlForContextMenu();
        /// <summary>
        /// Has the event-handler signature with CancelEventArgs, so it can be wired directly to a
        /// menu's before-popup event and cancel the popup through e.Cancel.
        /// </summary>
        void PopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e);
        IDocumentViewDocument SelectedObject { get; }
        List<DataRow> SelectedRows { get; }
        string ConfigurationNode { get; }
        bool Visible { get; set; }
        IViewableObject[] FullSelection { get; }
        bool NeedApplyFilters { get; set; }
        bool AllowMultipleSelection { get; set; }



		/// <summary>
		/// Является ли текущий просмтариваемый лист - Папкой поиска
		/// </summary>
        bool IsDocSearchFolder { get; }
        bool UseFilterParameterPanel { get; set; }
        bool AllowGrouping { get; set; }
    }
}
