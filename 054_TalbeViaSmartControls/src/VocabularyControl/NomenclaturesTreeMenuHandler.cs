/*
 * Connects a DevExpress popup menu to the tree of an ObjectListGroupedGridView so that two check
 * items set the tree's sort order. Register stores the grid, hooks the BeforePopup event and the
 * clicks of the items named by the two constants, and assigns the menu to the tree through the bar
 * manager. Unregister detaches the same handlers and clears the tree's context menu, so it needs a
 * prior Register for the stored grid. Before each popup, the check marks are refreshed from the
 * grid's current SortTree. The vocabulary and window manager passed to Register are not used.
 */
#region Usings

using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraTreeList;

using log4net;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;

#endregion

namespace TalbeVia.SmartControls.VocabularyControl
{
    /// <summary>
    /// ITreeMenuHandler with items menu from Nomenclatures
    /// </summary>
    public class NomenclaturesTreeMenuHandler : ITreeMenuHandler
    {
        private readonly IBarManagerSafe _manager;
        private readonly PopupMenu _menu;
        private ObjectListGroupedGridView _groupedGrid;
        /// <summary>
        /// Matched against bar item names; menu items with any other name are left untouched.
        /// </summary>
        private const string BarCheckSortAscending = "barCheckSortAscending";
        private const string BarCheckSortDescending = "barCheckSortDescending";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Throws ArgumentNullException when either argument is null, so both fields are non-null
        /// afterwards.
        /// </summary>
        public NomenclaturesTreeMenuHandler(IBarManagerSafe manager, PopupMenu menu)
        {
            if (manager == null)
            {
                throw new System.ArgumentNullException("manager");
            }
            if (menu == null)
            {
                throw new System.ArgumentNullException("menu");
            }
            _manager = manager;
            _menu = menu;
        }
        
        /// <summary>
        /// Every call adds the handlers again, so each Register is meant to be paired with one
        /// Unregister.
        /// </summary>
        public void Register(ObjectListGroupedGridView groupedGrid, IObjectList vocabulary, IActualWindowManager windowManager)
        {
            log.Debug("Register on gropGrid - вход");
            _groupedGrid = groupedGrid;
            SubscribeItem();
            _manager.SetBarPopupMenu(_groupedGrid.Tree, _menu);
            log.Debug("Register on gropGrid - выход");
        }

        public void Unregister()
        {
            log.Debug("Unregister on groupGrid - вход");
            UnsubscribeItem();
            // Clears the tree's menu through the underlying Manager; the cast selects the
            // PopupMenuBase overload for the null argument.
            _manager.Manager.SetPopupContextMenu(_groupedGrid.Tree, (PopupMenuBase)null);
            log.Debug("Unregister on groupGrid - выход");
        }

        private void SubscribeItem()
        {
            _menu.BeforePopup += MenuBeforePopup;

            // Only links that are in ItemLinks at this moment get handlers. UnsubscribeItem walks
            // the list as it is when it runs.
            foreach (BarItemLink link in _menu.ItemLinks)
            {
                switch (link.Item.Name)
                {
                    case BarCheckSortAscending:
                        link.Item.ItemClick += BarCheckSortAscendingItemClick;
                        break;
                    case BarCheckSortDescending:
                        link.Item.ItemClick += BarCheckSortDescendingItemClick;
                        break;
                }
            }
        }

        private void UnsubscribeItem()
        {
            _menu.BeforePopup -= MenuBeforePopup;

            foreach (BarItemLink link in _menu.ItemLinks)
            {
                switch (link.Item.Name)
                {
                    case BarCheckSortAscending:
                        link.Item.ItemClick -= BarCheckSortAscendingItemClick;
                        break;
                    case BarCheckSortDescending:
                        link.Item.ItemClick -= BarCheckSortDescendingItemClick;
                        break;
                }
            }
        }

        private void MenuBeforePopup(object sender, CancelEventArgs e)
        {
            // Only links whose item is a BarCheckItem are considered; plain items keep their
            // state.
            var barCheckItems = _menu.ItemLinks.OfType<BarCheckItemLink>()
                                            .Select(link => link.Item)
                                            .OfType<BarCheckItem>()
                                            .ToList();
            barCheckItems.ForEach(item => 
            {
                switch (item.Name)
                {
                    case BarCheckSortAscending:
                        // For example, with SortTree set to Descending, the ascending item is
                        // unchecked and the descending item is checked. Any other SortTree value
                        // leaves both unchecked.
                        item.Checked = _groupedGrid.SortTree == SortOrder.Ascending;
                        break;
                    case BarCheckSortDescending:
                        item.Checked = _groupedGrid.SortTree == SortOrder.Descending;
                        break;
                }
            });
        }

        private void BarCheckSortAscendingItemClick(object sender, ItemClickEventArgs e)
        {
            // Only sets the grid's sort order; the check marks catch up the next time the menu
            // opens, through MenuBeforePopup.
            _groupedGrid.SortTree = SortOrder.Ascending;
        }

        private void BarCheckSortDescendingItemClick(object sender, ItemClickEventArgs e)
        {
            _groupedGrid.SortTree = SortOrder.Descending;
        }
    }
}
