/*
 * Handles the context menu on the organization-group tree of a grouped grid, letting the user
 * create, edit, delete and refresh groups. The constructor binds menu items to action methods by
 * item name. Register attaches the menu to a grid's tree and stores the grid, vocabulary list and
 * window manager that every action reads, and Unregister detaches the menu. Each action checks
 * that Register has run, checks rights on the vocabulary's item type, and gets values from
 * window-manager dialogs. It then writes the attributes, stores the object and refreshes the tree.
 * Exceptions from storing or deleting are logged and shown as resource-keyed error messages
 * instead of being rethrown.
 */
using System;
using System.Reflection;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.SmartControls.Interfaces;
using IStorable = TalbeVia.BusinessObjects.Interfaces.IStorable;

namespace TalbeVia.SmartControls.VocabularyControl
{
    //Класс реализует обработку действий пользователя для контекстного меню на дереве групп организаций.
    public class OrganizationTreeMenuHandler : ITreeMenuHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constants

        /// <summary>
        /// These names are compared with each menu item's Name in SubscribeItem; a menu item with
        /// any other name gets no handler.
        /// </summary>
        private const string BarButtonCreateOrgGroup = "barButtonCreateOrgGroup";
        private const string BarButtonDeleteOrgGroup = "barButtonDeleteOrgGroup";
        private const string BarButtonEditOrgGroup = "barButtonEditOrgGroup";
        private const string BarButtonRefreshOrgGroup = "barButtonRefreshOrgGroup";

        #endregion

        #region Fields

        private readonly IBarManagerSafe _manager;
        private readonly PopupMenu _menu;
        /// <summary>
        /// Both stay null until Register is called, and the action methods return at once while
        /// either is null.
        /// </summary>
        private ObjectListGroupedGridView _groupedGrid;
        private IObjectList _vocabulary;
        private readonly IWin32Window _owner;

        #endregion

        #region Constructors

        /// <summary>
        /// The owner is not checked for null; it is only passed on as the parent of message boxes
        /// and dialogs. Handlers are subscribed here, so they are attached once for the life of the
        /// instance, however many times Register is called.
        /// </summary>
        public OrganizationTreeMenuHandler(IBarManagerSafe manager, PopupMenu menu, IWin32Window owner)
        {
            ThrowIfNull(manager, "manager");
            ThrowIfNull(menu, "menu");

            _manager = manager;
            _menu = menu;
            _owner = owner;

            SubscribeItem();
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Null before Register and after Unregister; the dialog helpers then return false, so
        /// create and edit do nothing.
        /// </summary>
        private IActualWindowManager WindowManager { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// The grid must not be null, because its Tree is read here. A second call replaces the
        /// stored targets, and the handlers subscribed earlier then act on the newest grid and
        /// list.
        /// </summary>
        public void Register(ObjectListGroupedGridView groupedGrid, IObjectList vocabulary, 
                             IActualWindowManager windowManager)
        {
            log.Debug("Register on gropGrid - вход");
            
            _groupedGrid = groupedGrid;
            _vocabulary = vocabulary;
            _manager.SetBarPopupMenu(_groupedGrid.Tree, _menu);

            WindowManager = windowManager;
            
            log.Debug("Register on gropGrid - выход");
        }

        /// <summary>
        /// Reads _groupedGrid.Tree, so Register must have run first. The grid and vocabulary fields
        /// stay set; only the popup binding and the window manager are cleared.
        /// </summary>
        public void Unregister()
        {
            log.Debug("Unregister on groupGrid - вход");
            
            _manager.Manager.SetPopupContextMenu(_groupedGrid.Tree, null);
            WindowManager = null;
            
            log.Debug("Unregister on groupGrid - выход");
        }

        #endregion

        #region Implementation       

        private void CreateItem()
        {
            log.Debug("CreateItem вход");
            if (_groupedGrid == null || _vocabulary == null)
            {
                log.Debug("CreateItem выход");
                return;
            }

            string title;
            string shortTitle;
            Guid parentId;

            // The rights check runs first, so without the CREATE right an error is shown and the
            // dialog never opens.
            if (HasCreationRights() && GetGroupAttributes(out title, out shortTitle, out parentId))
            {
                CreateGroup(title, shortTitle, parentId);
                _groupedGrid.RefreshTree();
            }
            log.Debug("CreateItem выход");
        }

        private void RemoveItem()
        {
            log.Debug("RemoveItem вход");
            if (_groupedGrid == null || _vocabulary == null)
            {
                log.Debug("RemoveItem выход");
                return;
            }

            // A selection that is not IStorable is treated like no selection, and nothing happens.
            var selected = _groupedGrid.TreeSelectedObject as IStorable;

            // The user confirms before rights are checked, so without the DELETE right the
            // no-rights error comes after the question.
            if (selected == null || !ConfirmDeletion(selected))
                return;

            if (HasDeletionRights())
                RemoveGroup(selected);
            log.Debug("RemoveItem выход");
        }

        private void EditItem()
        {
            log.Debug("EditItem вход");
            if (_groupedGrid == null || _vocabulary == null)
            {
                log.Debug("EditItem выход");
                return;
            }

            var selected = _groupedGrid.TreeSelectedObject as IStorable;

            if (selected == null)
                return;

            // The group's current values prefill the edit dialog through the ref parameters.
            string title = selected.Attributes.GetString("Name");
            string shortTitle = selected.Attributes.GetString("ShortName");
            Guid parentId = selected.Attributes.GetGuid("ParentID");

            // EditGroupAttributes returns true only when the dialog is accepted and at least one
            // value changed. An unchanged edit therefore neither stores nor refreshes.
            if (HasEditRights() && EditGroupAttributes(selected.Attributes.GetGuid("ID"), ref title, ref shortTitle, ref parentId))
            {
                EditGroup(selected, title, shortTitle, parentId);
                _groupedGrid.RefreshTree();
            }
            log.Debug("EditItem выход");
        }

        private void Refresh()
        {
            if (_groupedGrid != null)
            {
                _groupedGrid.RefreshTree();
            }
        }

        private void CreateGroup(string title, string shortTitle, Guid parentId)
        {
            log.Debug("CreateGroup вход");
            try
            {
                var list = _vocabulary as IModifiableList;

                // If the new object is not an IStorableBusinessObject, an error is shown and
                // nothing is stored.
                var org = list.CreateNewObject() as IStorableBusinessObject;

                if (org == null)
                {
                    ResourceMessageBox.ShowError(_owner, "errUnableCreateVocabularyEntry");
                    return;
                }

                org.Attributes["Name"] = title;
                org.Attributes["ShortName"] = shortTitle;
                org.Attributes["ParentID"] = parentId;
                
                org.Store();
            }
            catch (Exception exception)
            {
                log.Error("CreateOrganizationGroup", exception);
                ResourceMessageBox.ShowError(_owner, "errCreateVocEntry");
            }
            log.Debug("CreateGroup выход");
        }

        /// <summary>
        /// Passes the selected node's ID to the creation dialog, or Guid.Empty when no business
        /// object is selected. Without a window manager the outputs stay empty and the result is
        /// false.
        /// </summary>
        private bool GetGroupAttributes(out string title, out string shortTitle, out Guid parentId)
        {
            log.Debug("GetGroupAttributes вход");
            title = string.Empty;
            shortTitle = string.Empty;
            parentId = Guid.Empty;
            bool result = false;

            var selectedGroupID = Guid.Empty;
            var selectedGroup = _groupedGrid.Tree.SelectedObject as IBusinessObject;

            if (selectedGroup != null)
                selectedGroupID = selectedGroup.Attributes.GetGuid("ID");

            if (WindowManager != null)
                result =
                    WindowManager.CreateOrganizationGroup(_owner, (IDocumentViewDocument)_vocabulary, selectedGroupID, out title, out shortTitle,
                                                          out parentId);
            log.Debug("GetGroupAttributes выход");
            return result;
        }

        /// <summary>
        /// Has three outcomes. If the focused node has child nodes, a warning is shown, nothing is
        /// deleted and the tree is still refreshed. If it has no children and no items, it is
        /// deleted and the tree is refreshed. If it has items, a warning is shown and the method
        /// returns without refreshing.
        /// </summary>
        private void RemoveGroup(IStorable item)
        {
            log.Debug("RemoveGroup - вход");
            if ( _groupedGrid.Tree.Tree.FocusedNode.HasChildren )
            {
                ShowWarning(item);
            }
            else if (!HasItems(item))
            {

                try
                {
                    item.DeleteObject();
                }
                catch (Exception ex)
                {
                    log.Error("RemoveGroup - DeleteObject", ex);
                    ResourceMessageBox.ShowError(_owner, "errDelete");
                }
            }
            else
            {
                ShowWarning(item);
                return;
            }
            _groupedGrid.RefreshTree();
            log.Debug("RemoveGroup - выход");
        }

        private void ShowWarning(IStorable item)
        {
            // The same warning text serves for both child groups and contained items; the group's
            // Name fills the format placeholder.
            string message = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnHasItemsInGroup"), item.Attr<string>("Name", true));
            ResourceMessageBox.ShowWarning(_owner, MessageBoxButtons.OK, message);
        }

        /// <summary>
        /// Counts rows in the content table of the list currently shown in the grid whose
        /// OrgGroupID equals the group's UID. For example, two matching rows give true. Only that
        /// displayed list is searched, and when it is not a modifiable list or has no content the
        /// result is false, which lets the deletion go ahead.
        /// </summary>
        private bool HasItems(IBusinessObject item)
        {
            var list = _groupedGrid.Grid.DisplayedObject as IModifiableList;

            if (list != null && list._GetContent() != null)
            {

                DataTable content = list._GetContent();
                DataRow[] items = DataSetUtils.SelectEqual(content, "OrgGroupID", item.Cast<IDocumentViewDocument>().UID);
                return items.Length > 0;
            }

            return false;
        }

        private void EditGroup(IStorable item, string title, string shortTitle, Guid parentId)
        {
            log.Debug("EditGroup вход");
            try
            {
                item.Attributes["Name"] = title;
                item.Attributes["ShortName"] = shortTitle;
                item.Attributes["ParentID"] = parentId;

                item.Store();
            }
            catch (Exception exception)
            {
                log.Error("EditGroup", exception);
                ResourceMessageBox.ShowError(_owner, "errEditVocEntry");
            }
            log.Debug("EditGroup выход");
        }

        /// <summary>
        /// Copies the incoming values before the dialog can overwrite them through ref. For
        /// example, if title "A" comes back still "A" and the other two values are also unchanged,
        /// the result becomes false.
        /// </summary>
        private bool EditGroupAttributes(Guid objectId, ref string title, ref string shortTitle, ref Guid parentId)
        {
            log.Debug("EditGroup вход");
            bool result = false;

            var t = title;
            var st = shortTitle;
            var p = parentId;
            if (WindowManager != null)
                result = WindowManager.EditOrganizationGroup(_owner, (IDocumentViewDocument)_vocabulary, objectId, ref title, ref shortTitle,
                                                             ref parentId);

            if (result)
                result = t != title || st != shortTitle || p != parentId;

            log.Debug("EditGroup выход");
            return result;
        }

        private bool HasEditRights()
        {
            return HasRights("EDIT", "errNoRightsVocEdit");
        }
        private bool HasCreationRights()
        {
            return HasRights("CREATE", "errNoRightsVocCreate");
        }
        private bool HasDeletionRights()
        {
            return HasRights("DELETE", "errNoRightsVocDelete");
        }

        /// <summary>
        /// Checks the right on the vocabulary's item type at click time. On failure it shows the
        /// given error resource and returns false.
        /// </summary>
        private bool HasRights(string action, string errorMessageresource)
        {
            if (!VocabulariesLists.HasRightOnList(_vocabulary.ItemObjectType, action))
            {
                ResourceMessageBox.ShowError(_owner, errorMessageresource);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Menu items are enabled once, at construction, from rights on the fixed list type
        /// "ORGANIZATIONSGROUP"; the click-time checks use the registered vocabulary's item type
        /// instead. The refresh item is never disabled here.
        /// </summary>
        private void SubscribeItem()
        {
            foreach (BarItemLink link in _menu.ItemLinks)
                switch (link.Item.Name)
                {
                    case BarButtonCreateOrgGroup:
                        link.Item.ItemClick += (sender, args) => CreateItem();
                        link.Item.Enabled = VocabulariesLists.HasRightOnList("ORGANIZATIONSGROUP", "CREATE");
                        break;
                    case BarButtonDeleteOrgGroup:
                        link.Item.ItemClick += (sender, args) => RemoveItem();
                        link.Item.Enabled = VocabulariesLists.HasRightOnList("ORGANIZATIONSGROUP", "DELETE");
                        break;
                    case BarButtonEditOrgGroup:
                        link.Item.ItemClick += (sender, args) => EditItem();
                        link.Item.Enabled = VocabulariesLists.HasRightOnList("ORGANIZATIONSGROUP", "EDIT");
                        break;
                    case BarButtonRefreshOrgGroup:
                        link.Item.ItemClick += (sender, args) => Refresh();
                        break;
                }
        }

        /// <summary>
        /// For a VocabularyEntry the question includes its caption; any other item gets the generic
        /// question. Only a Yes answer allows deletion.
        /// </summary>
        private bool ConfirmDeletion(IStorable item)
        {
            if (item is VocabularyEntry)
            {
                return ResourceMessageBox.ShowQuestionFormat(_owner, MessageBoxButtons.YesNo,
                                                "msgDeleteVocElemSpec",
                                                (item as VocabularyEntry).Caption) == DialogResult.Yes;
            }
            return ResourceMessageBox.ShowQuestion(_owner, "msgDeleteVocElem", MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private void ThrowIfNull<T>(T value, string title) where T : class
        {
            if (value == null)
                throw new ArgumentNullException(title);
        }

        #endregion
    }
}
