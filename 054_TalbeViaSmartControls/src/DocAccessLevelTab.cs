/*
 * Shows and edits a document's access level and, for the two levels that need an explicit user
 * list (SecurityLevelLaw and SecurityLevelPasswordProtected), the list of users who may access it.
 * DisplayData reads AccessID from the displayed Document, selects the matching combo item and
 * either loads the list through InitData or clears it and locks the buttons. Combo changes pass
 * through the EditValueChanging handler, which checks preconditions before a list level is
 * accepted; the add and delete buttons edit the bound List<AccessUserObject> and mark new or
 * edited rows with HasChanges. ApplyChanges writes the chosen level back to AccessID, then
 * SaveUsers compares the list with _initialAccessUserId to add, rewrite or delete access entries
 * and to grant or revoke per-file rights. The current user and, when different, the physical user
 * are added automatically, cannot be deleted and their rows cannot be edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using DataSetTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// This is right view where user can set document access level.
    /// </summary>
    public class DocAccessLevelTab : ProcessorView, IExportableListOwner
    {
        #region Initialization

        /// <summary>
        /// Used only by the two exception-catching wrappers, which log before showing the error.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Levels 1, 999 and 1000 are always offered in the combo, whatever the current user's own
        /// AccessID; 999 and 1000 are the levels that need a user list, and 1000 is the one treated
        /// as confidential.
        /// </summary>
        private const int SecurityLevelForbidden = 1;
        private const int SecurityLevelLaw = 999;
        private const int SecurityLevelPasswordProtected = 1000;

        /// <summary>
        /// Maps level ID to display name. The combo holds only names, so GetAccessLevel maps back
        /// by searching the values. A duplicate ID in the vocabulary would make Add throw.
        /// </summary>
        private readonly Dictionary<Int32, string> _accessLevels = new Dictionary<Int32, string>();

        /// <summary>
        /// False while DisplayData sets the combo itself, so the changing handler skips its checks
        /// and warnings for that programmatic change.
        /// </summary>
        private bool _needValidate;
        private bool _wasLoad;
        /// <summary>
        /// IDs in the access list as loaded from the document. It is null until InitData first
        /// runs, and SaveUsers removes every ID still in the list, so what remains after that loop
        /// are the deleted users.
        /// </summary>
        private List<int> _initialAccessUserId;

        /// <summary>
        /// Constructor
        /// </summary>
        public DocAccessLevelTab()
        {
            InitializeComponent();

            InitComboBox();

            InitResources();

            // Enables the add button; the delete button still ends up disabled because
            // SetDeleteButtonAccessebility finds no selected rows yet.
            LockControls(true);

            _exportGridAdapter = new ExportableGridAdapter(gridAccessLevel);
            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The adapter is created in the constructor, so it is disposed together with the
                // designer components.
                _smartFormExportListAdapter.Dispose();
                viewAccessLevel.SelectionChanged -= viewAccessLevel_SelectionChanged;
            }
            base.Dispose(disposing);
        }

        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            // The menu is looked up by name and attached to the grid; BeforePopup then decides per
            // click whether it opens.
            var popupMenu = Manager.GetBarPopupMenu(PetitionerID, "popupMenuDocAccessLevel");
            Manager.SetBarPopupMenu(gridAccessLevel, popupMenu);
            popupMenu.BeforePopup += PopupMenu_BeforePopup;
        }

        /// <summary>
        /// Cancels the grid's context menu unless the click hit a data row, a row cell or the empty
        /// area below the rows; group rows are refused too. When the tab is hidden nothing is
        /// cancelled.
        /// </summary>
        public void PopupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            if (!Visible)
                return;

            // Cursor.Position is in screen coordinates; the hit test needs grid client
            // coordinates.
            var pt = gridAccessLevel.PointToClient(Cursor.Position);
            var view = gridAccessLevel.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
            if (view == null)
                return;

            var rowInfo = view.CalcHitInfo(pt);
            // Example: a right-click on a column header is none of the three cases, so the menu is
            // cancelled.
            if (!rowInfo.InRow && !rowInfo.InRowCell && rowInfo.HitTest != DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.EmptyRow)
            {
                e.Cancel = true;
                return;
            }
            if (view.IsGroupRow(rowInfo.RowHandle))
                e.Cancel = true;
        }

        private void InitResources()
        {
            btnDeleteUser.ImageLocation = btnAddUser.ImageLocation =
                                          DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            btnAddUser.ImageList = btnDeleteUser.ImageList = ImageManager.Instance.SmallImages;
            // Both buttons use images from the shared small image list, chosen by group and key.
            var addIndex = ImageManager.Instance["FormsGroup", "Success"];
            btnAddUser.ImageIndex = addIndex;
            var delIndex = ImageManager.Instance["FormsGroup", "RefusalOld"];
            btnDeleteUser.ImageIndex = delIndex;
        }

        /// <summary>
        /// Runs once per control; _wasLoad is set at the end so later InitData calls skip it.
        /// </summary>
        private void LoadToolTip()
        {
            if (_wasLoad)
                return;
            btnAddUser.ShowToolTips = true;
            btnAddUser.ToolTip = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnAddAccessUserHint");
            btnDeleteUser.ShowToolTips = true;
            btnDeleteUser.ToolTip = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnDeleteAccessUserHint");
            _wasLoad = true;
        }

        private void InitComboBox()
        {
            // Loads the current user's attributes before AccessID is read in the filter below.
            ObjectManager.Instance.CurrentUser.LoadGeneric(CommonTypes.ServerTypes.GroupAttributes.All);

            var accessLevelList = VocabulariesLists.Instance["ACCESSLEVELS"];
            _accessLevels.Clear();

            foreach (var item in accessLevelList)
            {
                var accessId = item.Attributes.GetInt("ID");
                // Example: with a user AccessID of 5, level 3 is kept, level 7 is skipped and 999
                // is kept regardless.
                switch (accessId)
                {
                    case SecurityLevelLaw:
                    case SecurityLevelPasswordProtected:
                    case SecurityLevelForbidden:
                        break;
                    default:
                        if (accessId > ObjectManager.Instance.CurrentUser.AccessID)
                            continue;
                        break;
                }
                _accessLevels.Add(accessId, item.Attributes.GetString("Name"));
            }
            // Items appear in the dictionary's enumeration order.
            cboAccessLevels.Properties.Items.AddRange(_accessLevels.Values);
        }

        #endregion

        #region DisplayData functions

        /// <summary>
        /// Cast to int because AccessUserObject.Id is compared as int throughout.
        /// </summary>
        private static int CurrentUserIntID => (int)ObjectManager.Instance.CurrentUser.UserID;
        
        private static int PhysicalUserIntID => (int)ObjectManager.Instance.CurrentUser.PhysicalUserID;

        /// <summary>
        /// Prevents a nested InitData while one is running; reset in finally so an exception does
        /// not leave it stuck.
        /// </summary>
        private bool _initializingData;

        private void InitData()
        {
            if (_initializingData)
                return;
            _initializingData = true;
            try
            {
                LoadToolTip();
                Refresh();

                // Builds the access rows from the document's USERS list; the binding source then
                // exposes this list through AccessUserObjects.
                var usersList = AccessUserObject.GetAccessList((IObjectList)DataSourceObject["USERS"], (int)DocumentId);

                sourceAccessLevel.DataSource = usersList;
                viewAccessLevel.RefreshData();

                // Snapshot is taken before the automatic additions below, so an added current or
                // physical user counts as new: the count differs, HasChanges returns true and
                // SaveUsers writes the entry.
                _initialAccessUserId = usersList.Select(item => item.Id).ToList();
                // Добавляем текущего пользователя. Он не относится к физическим лицам.
                if (!_initialAccessUserId.Contains(CurrentUserIntID))
                {
                    var accessUserObject = new AccessUserObject(CurrentUserIntID, ObjectManager.Instance.CurrentUser.Name, true)
                                           {
                                               HasChanges = true,
                                           };
                    AddUser(accessUserObject, new List<long>());
                }
                // Добавляем в список доступа того, от кого выполняется редактирование при шифровании.
                if (ObjectManager.Instance.CurrentUser.UserID != ObjectManager.Instance.CurrentUser.PhysicalUserID
                    && !_initialAccessUserId.Contains(PhysicalUserIntID))
                {
                    var accessUserObject = new AccessUserObject(PhysicalUserIntID, CurrentUser.GetUserNameById(PhysicalUserIntID), true)
                                           {
                                               HasChanges = true,
                                           };
                    AddUser(accessUserObject, new List<long>());
                }
                // HasRights comes from the current user's row; if no such row is found it keeps
                // its previous value, which starts as false.
                if (usersList != null && usersList.Count > 0)
                {
                    var me = usersList.Find(u => u.Id == CurrentUserIntID);
                    if (me != null)
                    {
                        HasRights = me.HasRightsAccess;
                    }
                }

                // Add, delete and grid editing are enabled only for a user whose row grants rights
                // to change the list.
                LockControls(HasRights);
            }
            finally
            {
                _initializingData = false;
            }
        }

        /// <summary>
        /// Reloads USERS only while the tab is visible, so a hidden tab reuses whatever was loaded
        /// before.
        /// </summary>
        public void Refresh()
        {
            if (Visible)
                ((IObjectList)DataSourceObject["USERS"]).Load("AllAttributes", null);
        }

        private void LoadFile()
        {
            DataSourceObject.LoadListGeneric(DataSourceObject.Files.Name);
        }

        protected override void DisplayData()
        {
            // A negative AccessID or a new document disables the whole tab and leaves the list
            // untouched.
            var accessLevel = DataSourceObject.Attributes.GetInt("AccessID");
            if (accessLevel < 0 || DataSourceObject.State == ObjectState.New)
            {
                Lock(false);
                return;
            }

            // A negative Files count marks the file list as not loaded yet.
            if (FilesNotLoaded)
                LoadFile();

            _needValidate = false;
            Lock(true);
            // The stored level must be one InitComboBox kept; a level filtered out there makes
            // this dictionary lookup throw.
            cboAccessLevels.SelectedItem = _accessLevels[accessLevel];

            // Non-list levels clear both the bound list and the snapshot, so HasChanges has
            // nothing to compare and only the level is saved.
            if (IsLevelForCheckUsers(accessLevel))
            {
                InitData();
            }
            else
            {
                sourceAccessLevel.Clear();
                if (_initialAccessUserId != null)
                    _initialAccessUserId.Clear();
                LockControls(false);
            }

            _needValidate = true;
            base.DisplayData();
        }

        #endregion

        #region IView member implementation

        public override bool ValidateControl()
        {
            return true;
        }

        /// <summary>
        /// Reports a change when the list length differs from the snapshot, any row has HasChanges,
        /// or the chosen level differs from AccessID. Example: snapshot {5, 7, 9}, user 9 removed
        /// and 12 added gives equal counts, but row 12 has HasChanges, so the result is true.
        /// </summary>
        public override bool HasChanges()
        {
            if (DataSourceObject == null)
                return false;

            if (DataSourceObject.Attributes.GetInt("AccessID") < 0)
                return false;

            if (SelectedAccessLevel < 0)
                return false;

            if (_initialAccessUserId != null)
            {
                if (_initialAccessUserId.Count != AccessUserObjects.Count
                    || AccessUserObjects.Any(item => item.HasChanges))
                {
                    return true;
                }
            }

            return DataSourceObject.Attributes.GetInt("AccessID") != SelectedAccessLevel;
        }

        public override void ApplyChanges()
        {
            if (DataSourceObject.Attributes.GetInt("AccessID") < 0)
                return;

            // The old level is captured before AccessID is overwritten because SaveUsers needs it
            // to decide whether files must be marked changed.
            var initialAccessID = DataSourceObject.Attributes.GetInt("AccessID");

            if (SelectedAccessLevel > 0) //Если это не "без изменений" в выпадающем списке, то обновляем значение поля
                DataSourceObject.Attributes["AccessID"] = SelectedAccessLevel;

            SaveUsers(initialAccessID);
        }

        #endregion

        #region Users list utilities

        /// <summary>
        /// Pressed "add user/group" button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddUser_Click(object sender, EventArgs e)
        {
            // Security failures go to SecurityHelper and all others to a message box; both are
            // logged first.
            try
            {
                btnAddUser_Click2(sender, e);
            }
            catch (SecurityClientException ex)
            {
                log.Error("btnAddUser_Click", ex);
                SecurityHelper.ShowError(ex, this, null);
            }
            catch (Exception ex)
            {
                log.Error("btnAddUser_Click", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        private void btnAddUser_Click2(object sender, EventArgs e)
        {
            // The two receiver type names are passed to the dialog and compared against the type
            // name it returns for each chosen row.
            var types = new[]
                        {
#pragma warning disable 618
                            Enum.GetName(typeof(TypesReceiver), TypesReceiver.User),
                            Enum.GetName(typeof(TypesReceiver), TypesReceiver.GroupUser)
#pragma warning restore 618
                        };
            var title = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionAccessPermissions");
            var userListType = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionUserTypeAccessLevel");
            var fieldName = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionAccessFor");

            // Users and groups already in the list are excluded from the dialog.
            var excludeIdList = AccessUserObjects.Select(item => (long)item.Id).ToList();
            var allGroupsAndUsers = BaseView.WindowManager.OpenDialogChoiceObjects(
                this, types, title, userListType, fieldName, excludeIdList, out _);  

            // For a document without a valid ID the choice is discarded after the dialog closes.
            if (DocumentId < 0)
                return;

            var addUserObjectList = new List<AccessUserObject>();
            foreach (var key in allGroupsAndUsers.Keys)
            {
                var typeName = allGroupsAndUsers[key];
#pragma warning disable 618
                // A chosen group is expanded into its member rows through GetAccessList keyed by
                // the group's GUID.
                if (typeName == Enum.GetName(typeof(TypesReceiver), TypesReceiver.GroupUser)) //если группа
#pragma warning restore 618
                {
                    addUserObjectList.AddRange(AccessUserObject.GetAccessList(GuidHelper.GetGuid(key["ID"])));
                }
                else
                {
                    var userId = CommonUtils.ConvertTo<int>(key["ID"]);
                    var name = CommonUtils.ConvertTo<string>(key["Name"]);
                    addUserObjectList.Add(new AccessUserObject(userId, name, true));
                }
            }

            // Distinct uses AccessUserObject's own equality; AddUser below additionally filters by
            // Id.
            addUserObjectList = addUserObjectList.Distinct().ToList();

            // At the confidential level only users accepted by CheckUsersForConfidential are
            // added; the rejected ones are listed by name in one warning.
            if (IsConfidencialLevel)
            {
                var confidentialUsers = Document.CheckUsersForConfidential(addUserObjectList);
                var checkFault = addUserObjectList.Except(confidentialUsers);

                if (checkFault.Count() > 0)
                {
                    var names = checkFault.Select(x => x.Name).ToArray();
                    var resource = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnAccessNoCryptCerts");
                    var resultString = string.Format(resource, string.Join(", ", names));
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, resultString);
                }

                addUserObjectList = confidentialUsers;
            }

            // Records IDs added in this batch, so a user chosen directly and also through a group
            // is added once.
            var recentlyAdded = new List<long>();
            foreach (var user in addUserObjectList)
            {
                user.HasChanges = true;
                AddUser(user, recentlyAdded);
            }

            viewAccessLevel.RefreshData();
            SetDeleteButtonAccessebility();
        }

        /// <summary>
        /// Adds the row only when its Id is neither in the bound list (per
        /// Document.AccessUserExist) nor already added in this batch.
        /// </summary>
        private void AddUser(AccessUserObject accessUserObject, List<long> recentlyAdded)
        {
            if (!Document.AccessUserExist(AccessUserObjects, accessUserObject.Id)
                && !recentlyAdded.Contains(accessUserObject.Id))
            {
                recentlyAdded.Add(accessUserObject.Id);
                AccessUserObjects.Add(accessUserObject);
            }
        }

        /// <summary>
        /// Pressed "delete user/group" button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteUser_Click(object sender, EventArgs e)
        {
            // Rows are collected before any removal because removing items changes what the
            // remaining row handles point to.
            var rowHandles = viewAccessLevel.GetSelectedRows();
            if (rowHandles == null || rowHandles.Length == 0)
                return;

            var usuersForDeleting = new List<AccessUserObject>();
            for (var i = 0; i < rowHandles.Length; i++)
            {
                var item = (AccessUserObject)viewAccessLevel.GetRow(rowHandles[i]);
                usuersForDeleting.Add(item);
            }

            foreach (var item in usuersForDeleting)
                AccessUserObjects.Remove(item);

            viewAccessLevel.RefreshData();
            // int.MinValue is the grid's invalid row handle, returned when no row is focused after
            // the removal.
            if( viewAccessLevel.FocusedRowHandle != int.MinValue)
                viewAccessLevel.SelectRow(viewAccessLevel.FocusedRowHandle);
            SetDeleteButtonAccessebility();
        }

        #endregion

        #region Edit Access Level

        /// <summary>
        /// Rows of the current and physical user are read-only, so their rights cannot be changed
        /// in the grid.
        /// </summary>
        private void viewAccessLevel_ShowingEditor(object sender, CancelEventArgs e)
        {
            var userId = SelectedAccessUser.Id;
            if (userId == CurrentUserIntID || userId == PhysicalUserIntID)
                e.Cancel = true;
        }

        /// <summary>
        /// Marks the row so SaveUsers deletes and re-adds its entry with the new rights flag.
        /// </summary>
        private void viewAccessLevel_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            SelectedAccessUser.HasChanges = true;
        }

        /// <summary>
        /// On any exception the change is cancelled, so the combo keeps its previous level.
        /// </summary>
        private void cboAccessLevels_EditValueChanging(object sender, ChangingEventArgs e)
        {
            try
            {
                cboAccessLevels_EditValueChanging2(sender, e);
            }
            catch (SecurityClientException ex)
            {
                log.Error("cboAccessLevels_EditValueChanging", ex);
                SecurityHelper.ShowError(ex, this, null);
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.Error("cboAccessLevels_EditValueChanging", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// For a list level, Cancel is set first so every early return rejects the change; only
        /// after all checks pass is it cleared and the list loaded. Level 1000 is refused when the
        /// document has files, when security is disabled, or when the current or physical user
        /// fails the confidential check. Choosing a non-list level clears the list and locks the
        /// buttons.
        /// </summary>
        private void cboAccessLevels_EditValueChanging2(object sender, ChangingEventArgs e)
        {
            if (!_needValidate)
                return;

            // GetAccessLevel returns 0 for an unknown name, which is neither list level.
            var level = GetAccessLevel(e.NewValue.ToString());

            if (IsLevelForCheckUsers(level))
            {
                e.Cancel = true;

                if (level == SecurityLevelPasswordProtected)
                {
                    if (HasFiles)
                    {
                        ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnAccessLevelHasFile");
                        return;
                    }

                    if (!IsSecurityEnabled())
                    {
                        ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnAccessLevelSecurityEnable");
                        return;
                    }

                    var currentUser = new AccessUserObject(CurrentUserIntID
                                                           , ObjectManager.Instance.CurrentUser.Name, true);
                    var confidentialUsers = new List<AccessUserObject>() { currentUser };

                    if (ObjectManager.Instance.CurrentUser.UserID != ObjectManager.Instance.CurrentUser.PhysicalUserID)
                    {
                        confidentialUsers.Add(new AccessUserObject(PhysicalUserIntID, CurrentUser.GetUserNameById(PhysicalUserIntID), true));
                    }

                    var users = Document.CheckUsersForConfidential(confidentialUsers);
                    // Example: current and physical users give two entries; if only one passes the
                    // check, the counts differ and the level is refused.
                    if (users.Count != confidentialUsers.Count)
                    {
                        ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK
                            , TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnAccessLevelNoCryptCert"));
                        return;
                    }
                }

                // Users lacking what this level needs only trigger a warning; the level is still
                // accepted.
                var absentUsers = DataSourceObject.CheckAccessUsers(level);
                if (absentUsers.Count() > 0)
                {
                    var names = absentUsers.Select(x => x.Name).ToArray();
                    var resource = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnAccessNoCryptCerts");
                    var resultString = string.Format(resource, string.Join(", ", names));
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, resultString);
                }

                e.Cancel = false;
                InitData();
            }
            else
            {
                // Only the bound list is cleared here, not the snapshot, so on save every original
                // user except the creator is deleted.
                sourceAccessLevel.Clear();
                LockControls(false);
            }
        }

        // Обновление доступности кнопок добавления/удаления
        private void viewAccessLevel_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            SetDeleteButtonAccessebility();
        }

        /// <summary>
        /// Delete is enabled only when rows are selected, the add button is enabled, and none of
        /// the selected rows is the current or physical user.
        /// </summary>
        private void SetDeleteButtonAccessebility()
        {
            if (SelectedUserRows == null || SelectedUserRows.Length == 0)
            {
                btnDeleteUser.Enabled = false;
                return;
            }
            if (btnAddUser.Enabled)
            {
                btnDeleteUser.Enabled = true;
                for (var i = 0; i < SelectedUserRows.Length; i++)
                {
                    var item = (AccessUserObject)viewAccessLevel.GetRow(SelectedUserRows[i]);
                    if (item.Id == CurrentUserIntID ||
                        item.Id == PhysicalUserIntID)
                    {
                        btnDeleteUser.Enabled = false;
                        return;
                    }
                }
            }
            else
                btnDeleteUser.Enabled = false;
        }

        #endregion

        #region Save Users

        /// <summary>
        /// Every row with HasChanges is written: a row already in the snapshot is deleted and
        /// re-added with "+" or "-" from HasRightsAccess; a new row is added and granted file
        /// rights. Example: snapshot {5, 7, 9} and list {5, 7 edited, 12 new}: 7 is rewritten, 12
        /// is added and granted, and the leftover 9 is revoked and deleted.
        /// </summary>
        private void SaveUsers(int initialAccessID)
        {
            if (_initialAccessUserId != null)
            {
                IObjectList rightList = null;
                var changed = false; //There were changes in document access list
                foreach (var item in AccessUserObjects)
                {
                    if (item.HasChanges)
                    {
                        var addRights = _initialAccessUserId.Contains(item.Id); // delete first if the item already exists
                        if (addRights)
                            AccessUser.DeleteAccessUser(DocumentId, item.Id, (IObjectList)DataSourceObject["USERS"]);

                        AccessUser.AddAccessUser(DocumentId, item.Id, item.HasRightsAccess ? "+" : "-");
                        if (!addRights) //grant file access if user is new
                        {
                            // The right list is fetched at most once per save, and only if some
                            // user is new.
                            if (rightList == null)
                                rightList = GetRightList();
                            GrantFileAccess(item.Id, rightList);
                            changed = true;
                        }
                    }
                    if (_initialAccessUserId.Contains(item.Id))
                        _initialAccessUserId.Remove(item.Id);
                }

                foreach (var user in _initialAccessUserId) // Deleted users
                {
                    // The document creator is kept when the list ends up empty; otherwise leftover
                    // users are revoked and deleted.
                    if (user != DocumentCreatorId || AccessUserObjects.Count > 0)
                    {
                        RevokeFileAccess(user);
                        AccessUser.DeleteAccessUser(DocumentId, user, (IObjectList)DataSourceObject["USERS"]);
                        changed = true;
                    }
                }

                // Files are marked changed when the confidential list changed, or when the level
                // moved away from 1000.
                if ((IsConfidencialLevel && changed != false) 
                    || (!IsConfidencialLevel && initialAccessID == SecurityLevelPasswordProtected))
                {
                    DataSourceObject.FilesChanged();
                }
            }
        }

        private void DecodeFiles()
        {
            var document = DataSourceObject;
            if (document != null)
            {
                if (document.Files.Count <= 0)
                    document.LoadListGeneric(document.Files.Name);

                foreach (var item in document.Files)
                {
                    if (item is DocumentFile file)
                    {
                        if (file.Versions.Count <= 0)
                            file.LoadListGeneric(file.Versions.Name);

                        foreach (FileVersion version in file.Versions)
                        {
                            if (version != null)
                            {
                                // Each version is saved to a temp file before UpdateAccess and
                                // then imported back into storage. The version, the file and the
                                // document are set to Changed.
                                string filePath = version.SaveAsTempFile();
                                version.UpdateAccess();
                                version.Storage.ImportFile(filePath);
                                version.State = ObjectState.Changed;
                                file.State = ObjectState.Changed;
                                document.State = ObjectState.Changed;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only at a list level. For each file it loads the current rights and, for every
        /// right in the document type's right list except ID 0, leaves an existing row for this
        /// user whose DenyRight is "-" as is, deletes any other existing row and builds a new row
        /// with DenyRight '-'.
        /// </summary>
        private void GrantFileAccess(int userId, IObjectList rightList)
        {
            if (!IsLevelForCheckUsers(SelectedAccessLevel))
                return;

            var document = DataSourceObject;
            if (document != null)
            {
                if (document.Files.Count <= 0)
                    document.LoadListGeneric(document.Files.Name);

                foreach (var item in document.Files)
                {
                    if (item is DocumentFile file)
                    {
                        var fileRights = (IObjectList)file["RIGHTOBJECTS"];
                        fileRights.Load("RIGHTS");
                        var prevRights = fileRights._GetContent();
                        var prevRightList = prevRights.SelectEqual("MemberID", userId);
                        // DataTable.Clone copies only the schema, so this table ends up holding
                        // just the rows built in the loop.
                        var additionalRights = prevRights.Clone();                   
                        var sided = false;
                        foreach (DataRow dataRow in rightList._GetContent().Rows)
                        {
                            var rightID = DataSetTools.AsLong(dataRow, "ID");
                            if (rightID == 0)
                                continue;
                            DataRow row = prevRightList.FirstOrDefault(r => DataSetTools.AsLong(r, "RightID") == rightID);
                            if (row != null && DataSetTools.AsString(row, "DenyRight") == "-")
                                continue;
                            if (row != null)
                            {
                                var currentRightObject = new RightObject(row);
                                currentRightObject.DeleteObject();
                                currentRightObject.DeleteFromList(file);

                            }
                            row = additionalRights.NewRow();
                            DataSetTools.Set(row, "ID", file.ID);
                            DataSetTools.Set(row, "MemberID", userId);
                            DataSetTools.Set(row, "RightID", rightID);
                            DataSetTools.Set(row, "Right", rightID);
                            row["DenyRight"] = '-';
                            DataSetTools.Set(row, "Object", file.ID); //models object
                            DataSetTools.Set(row, "Member", userId); //users object
                            row["RightName"] = dataRow["Name"];
                            row["Name"] = "";
                            DataSetTools.Set(row, "ObjectType", 6);

                            additionalRights.Rows.Add(row);
                            sided = true;
                        }

                        var rightObjects = CommonUtils.Cast<IModifiableRuntimeObjectList>(fileRights);
                        foreach (DataRow row in additionalRights.Rows)
                        {
                            rightObjects.AddObject(row, "RIGHTOBJECTS");
                        }
                        // File and rights list are marked changed only when at least one row was
                        // built.
                        if (sided)
                        {
                            rightObjects.State = ObjectState.Changed;
                            file.State = ObjectState.Changed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only at a list level and deletes every right row of this user on every file,
        /// loading each file's rights first if needed.
        /// </summary>
        private void RevokeFileAccess(int userId)
        {
            if (!IsLevelForCheckUsers(SelectedAccessLevel))
                return;
            var document = DataSourceObject;
            if (document != null)
            {
                if (document.Files.Count <= 0)
                    document.LoadListGeneric(document.Files.Name);

                foreach (var item in document.Files)
                {
                    if (item is DocumentFile file)
                    {
                        var fileRights = (IObjectList)file["RIGHTOBJECTS"];
                        if (fileRights._GetContent() == null)
                            fileRights.Load("RIGHTS");
                        var prevRights = fileRights._GetContent();
                        // The query runs lazily, when the foreach below enumerates it.
                        IEnumerable<RightObject> prevRightList = (from row in prevRights.SelectEqual("MemberID", userId) select new RightObject(row));
                        foreach (var rightObject in prevRightList)
                        {
                            rightObject.DeleteObject();
                            rightObject.DeleteFromList(file);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the OBJECTTYPES row with ID "53" and loads its RIGHTLISTS only the first time;
        /// indexing [0] throws if no such row exists.
        /// </summary>
        private IObjectList GetRightList()
        {
            var objectTypes = VocabulariesLists.Instance["OBJECTTYPES"];
            var documentType = objectTypes._GetContent().SelectEqual("ID", "53")[0];
            var documentObjectType = (IObjectListContainer)objectTypes[documentType];
            if (documentObjectType["RIGHTLISTS"]._GetContent() == null)
                documentObjectType["RIGHTLISTS"].Load("AllAttributes");
            return documentObjectType["RIGHTLISTS"];
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Both checked levels require an explicit user list; every other level is handled without
        /// one.
        /// </summary>
        private static bool IsLevelForCheckUsers(int currentLevel)
        {
            return currentLevel == SecurityLevelPasswordProtected
                   || currentLevel == SecurityLevelLaw;
        }

        private bool IsConfidencialLevel
        {
            get
            {
                return SelectedAccessLevel == SecurityLevelPasswordProtected;
            }
        }

        /// <summary>
        /// True enables add and grid editing and leaves delete to the selection rules; false
        /// disables all three.
        /// </summary>
        private void LockControls(bool value)
        {
            btnAddUser.Enabled = value;
            btnDeleteUser.Enabled = value;
            if (value)
                SetDeleteButtonAccessebility();
            viewAccessLevel.OptionsBehavior.Editable = value;
        }

        private static bool IsSecurityEnabled()
        {
            return SecurityContext.Current.Enabled;
        }

        /// <summary>
        /// Linear search over the names; returns 0 when none match. Example: "Secret" stored under
        /// key 999 gives 999.
        /// </summary>
        private int GetAccessLevel(string value)
        {
            var result = 0;
            foreach (var key in _accessLevels.Keys)
            {
                if (_accessLevels[key] == value)
                {
                    result = key;
                    break;
                }
            }
            return result;
        }

        #endregion

        #region Utils

        int[] SelectedUserRows => viewAccessLevel.GetSelectedRows();

        bool HasRights { get; set; }

        /// <summary>
        /// Null when the binding source is not bound to a List&lt;AccessUserObject&gt;.
        /// </summary>
        List<AccessUserObject> AccessUserObjects => sourceAccessLevel.DataSource as List<AccessUserObject>;

        public Document DataSourceObject => DisplayedObject as Document;

        bool HasFiles => DataSourceObject.Files != null && DataSourceObject.Files.Count > 0;

        /// <summary>
        /// Unlike HasFiles, a negative count here means the file list has not been loaded.
        /// </summary>
        bool FilesNotLoaded => DataSourceObject.Files.Count < 0;

        public AccessUserObject SelectedAccessUser => viewAccessLevel.GetFocusedRow() as AccessUserObject;

        /// <summary>
        /// -1 when nothing is selected; HasChanges and ApplyChanges treat values below 1 as no
        /// level chosen.
        /// </summary>
        public int SelectedAccessLevel => cboAccessLevels.SelectedItem == null
                                      ? -1
                                      : GetAccessLevel(cboAccessLevels.SelectedItem.ToString());

        private int DocumentCreatorId => DataSourceObject.Attributes.GetInt("CreatorID");

        protected override string LoadMode => "ListItem";

        private long DocumentId => DataSourceObject.ID;

        protected override bool HasData => true;

        #endregion

        /// <summary>
        /// Disables or enables the whole tab, not just the buttons.
        /// </summary>
        private void Lock(bool value)
        {
            Enabled = value;
        }

        #region Export utilites

        /// <summary>
        /// Export goes through the grid adapter created in the constructor.
        /// </summary>
        IExportableListAdapter IExportableListOwner.ExportableListAdapter => _exportGridAdapter;
        private readonly IExportableListAdapter _exportGridAdapter;
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private DevExpress.XtraEditors.ComboBoxEdit cboAccessLevels;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutAccessLevels;
        private DevExpress.XtraEditors.SimpleButton btnDeleteUser;
        private DevExpress.XtraEditors.SimpleButton btnAddUser;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutAddBtn;
        private DevExpress.XtraLayout.LayoutControlItem layoutDelBtn;
        private DevExpress.XtraGrid.GridControl gridAccessLevel;
        private DevExpress.XtraGrid.Views.Grid.GridView viewAccessLevel;
        private DevExpress.XtraLayout.LayoutControlItem layoutViewAccess;
        private BindingSource sourceAccessLevel;
        private GridColumn colName;
        private GridColumn colHasRightsAccess;

        /// <summary>
        /// The grid is bound to sourceAccessLevel with multi-select on; the Name column is
        /// read-only, so HasRightsAccess is the only editable cell, and the view and button events
        /// are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.gridAccessLevel = new DevExpress.XtraGrid.GridControl();
            this.sourceAccessLevel = new System.Windows.Forms.BindingSource(this.components);
            this.viewAccessLevel = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHasRightsAccess = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnDeleteUser = new DevExpress.XtraEditors.SimpleButton();
            this.cboAccessLevels = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnAddUser = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutAccessLevels = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutAddBtn = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutDelBtn = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutViewAccess = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAccessLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceAccessLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewAccessLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboAccessLevels.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAccessLevels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAddBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutDelBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewAccess)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(511, 429);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.gridAccessLevel);
            this.layoutControl1.Controls.Add(this.btnDeleteUser);
            this.layoutControl1.Controls.Add(this.cboAccessLevels);
            this.layoutControl1.Controls.Add(this.btnAddUser);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(303, 243, 250, 350);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(511, 429);
            this.layoutControl1.TabIndex = 2;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // gridAccessLevel
            // 
            this.gridAccessLevel.DataSource = this.sourceAccessLevel;
            this.gridAccessLevel.Location = new System.Drawing.Point(12, 106);
            this.gridAccessLevel.MainView = this.viewAccessLevel;
            this.gridAccessLevel.Name = "gridAccessLevel";
            this.gridAccessLevel.Size = new System.Drawing.Size(487, 311);
            this.gridAccessLevel.TabIndex = 6;
            this.gridAccessLevel.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewAccessLevel});
            // 
            // viewAccessLevel
            // 
            this.viewAccessLevel.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colHasRightsAccess});
            this.viewAccessLevel.GridControl = this.gridAccessLevel;
            this.viewAccessLevel.Name = "viewAccessLevel";
            this.viewAccessLevel.OptionsDetail.EnableMasterViewMode = false;
            this.viewAccessLevel.OptionsFilter.AllowColumnMRUFilterList = false;
            this.viewAccessLevel.OptionsFilter.AllowFilterEditor = false;
            this.viewAccessLevel.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewAccessLevel.OptionsSelection.MultiSelect = true;
            this.viewAccessLevel.OptionsView.ShowGroupPanel = false;
            this.viewAccessLevel.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.viewAccessLevel_SelectionChanged);
            this.viewAccessLevel.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.viewAccessLevel_ShowingEditor);
            this.viewAccessLevel.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewAccessLevel_CellValueChanged);
            // 
            // colName
            // 
            this.colName.Caption = "Пользователь";
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.OptionsFilter.AllowFilter = false;
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 319;
            // 
            // colHasRightsAccess
            // 
            this.colHasRightsAccess.Caption = "Может изменять список";
            this.colHasRightsAccess.FieldName = "HasRightsAccess";
            this.colHasRightsAccess.Name = "colHasRightsAccess";
            this.colHasRightsAccess.OptionsFilter.AllowFilter = false;
            this.colHasRightsAccess.Visible = true;
            this.colHasRightsAccess.VisibleIndex = 1;
            this.colHasRightsAccess.Width = 147;
            // 
            // btnDeleteUser
            // 
            this.btnDeleteUser.Location = new System.Drawing.Point(476, 66);
            this.btnDeleteUser.Name = "btnDeleteUser";
            this.btnDeleteUser.Size = new System.Drawing.Size(23, 20);
            this.btnDeleteUser.StyleController = this.layoutControl1;
            this.btnDeleteUser.TabIndex = 5;
            this.btnDeleteUser.Click += new System.EventHandler(this.btnDeleteUser_Click);
            // 
            // cboAccessLevels
            // 
            this.cboAccessLevels.Location = new System.Drawing.Point(107, 12);
            this.cboAccessLevels.Name = "cboAccessLevels";
            this.cboAccessLevels.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboAccessLevels.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboAccessLevels.Size = new System.Drawing.Size(392, 20);
            this.cboAccessLevels.StyleController = this.layoutControl1;
            this.cboAccessLevels.TabIndex = 0;
            this.cboAccessLevels.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.cboAccessLevels_EditValueChanging);
            // 
            // btnAddUser
            // 
            this.btnAddUser.Location = new System.Drawing.Point(450, 66);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(22, 20);
            this.btnAddUser.StyleController = this.layoutControl1;
            this.btnAddUser.TabIndex = 4;
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutAccessLevels,
            this.emptySpaceItem1,
            this.emptySpaceItem2,
            this.layoutAddBtn,
            this.layoutDelBtn,
            this.layoutViewAccess});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(511, 429);
            this.layoutControlGroup1.Text = "Root";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutAccessLevels
            // 
            this.layoutAccessLevels.Control = this.cboAccessLevels;
            this.layoutAccessLevels.CustomizationFormText = "Уровень доступа:";
            this.layoutAccessLevels.Location = new System.Drawing.Point(0, 0);
            this.layoutAccessLevels.MaxSize = new System.Drawing.Size(0, 24);
            this.layoutAccessLevels.MinSize = new System.Drawing.Size(150, 24);
            this.layoutAccessLevels.Name = "layoutAccessLevels";
            this.layoutAccessLevels.Size = new System.Drawing.Size(491, 24);
            this.layoutAccessLevels.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutAccessLevels.Text = "Уровень доступа:";
            this.layoutAccessLevels.TextSize = new System.Drawing.Size(92, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 24);
            this.emptySpaceItem1.MaxSize = new System.Drawing.Size(0, 30);
            this.emptySpaceItem1.MinSize = new System.Drawing.Size(104, 30);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(491, 30);
            this.emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem1.Text = "emptySpaceItem1";
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.CustomizationFormText = "emptySpaceItem2";
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 54);
            this.emptySpaceItem2.MaxSize = new System.Drawing.Size(0, 24);
            this.emptySpaceItem2.MinSize = new System.Drawing.Size(104, 24);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(438, 24);
            this.emptySpaceItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem2.Text = "emptySpaceItem2";
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutAddBtn
            // 
            this.layoutAddBtn.Control = this.btnAddUser;
            this.layoutAddBtn.CustomizationFormText = "layoutControlItem3";
            this.layoutAddBtn.Location = new System.Drawing.Point(438, 54);
            this.layoutAddBtn.MaxSize = new System.Drawing.Size(26, 0);
            this.layoutAddBtn.MinSize = new System.Drawing.Size(26, 24);
            this.layoutAddBtn.Name = "layoutAddBtn";
            this.layoutAddBtn.Size = new System.Drawing.Size(26, 24);
            this.layoutAddBtn.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutAddBtn.Text = "layoutAddBtn";
            this.layoutAddBtn.TextSize = new System.Drawing.Size(0, 0);
            this.layoutAddBtn.TextToControlDistance = 0;
            this.layoutAddBtn.TextVisible = false;
            // 
            // layoutDelBtn
            // 
            this.layoutDelBtn.Control = this.btnDeleteUser;
            this.layoutDelBtn.CustomizationFormText = "layoutControlItem4";
            this.layoutDelBtn.Location = new System.Drawing.Point(464, 54);
            this.layoutDelBtn.MaxSize = new System.Drawing.Size(27, 0);
            this.layoutDelBtn.MinSize = new System.Drawing.Size(27, 24);
            this.layoutDelBtn.Name = "layoutDelBtn";
            this.layoutDelBtn.Size = new System.Drawing.Size(27, 24);
            this.layoutDelBtn.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutDelBtn.Text = "layoutDelBtn";
            this.layoutDelBtn.TextSize = new System.Drawing.Size(0, 0);
            this.layoutDelBtn.TextToControlDistance = 0;
            this.layoutDelBtn.TextVisible = false;
            // 
            // layoutViewAccess
            // 
            this.layoutViewAccess.Control = this.gridAccessLevel;
            this.layoutViewAccess.CustomizationFormText = "Список доступа:";
            this.layoutViewAccess.Location = new System.Drawing.Point(0, 78);
            this.layoutViewAccess.Name = "layoutViewAccess";
            this.layoutViewAccess.Size = new System.Drawing.Size(491, 331);
            this.layoutViewAccess.Text = "Список доступа:";
            this.layoutViewAccess.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutViewAccess.TextSize = new System.Drawing.Size(92, 13);
            // 
            // DocAccessLevelTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "DocAccessLevelTab";
            this.Size = new System.Drawing.Size(511, 429);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.layoutControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridAccessLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceAccessLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewAccessLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboAccessLevels.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAccessLevels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAddBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutDelBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewAccess)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
