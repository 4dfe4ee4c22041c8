/*
 * Shows the files attached to one displayed document in three linked panes: a files table, a
 * properties pane beside it and a versions list below it, nested in two split containers.
 * InitializeBars looks up the toolbar and popup items by name and wires them to handlers that
 * view, edit, save, convert, check in or out, add, delete and inspect files or versions. A
 * selection or focus change in either list restarts a 100 ms timer. When it fires,
 * OnDelayedSelection refreshes lock status, feeds the chosen file to the versions and properties
 * panes and recomputes item states in UpdateBarItemsStatusUnsafe. Whether the versions list is the
 * active control decides whether an action works on files or on versions. InitializeBars must run
 * before item states are updated, because the update writes to the items it finds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Extenders;
using TalbeVia.SmartControls.Helpers;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using TalbeVia.SmartControls.Url;
using log4net;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Cursors = System.Windows.Forms.Cursors;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Through IExportableListOwner, export uses the adapter of whichever list holds focus, as
    /// ExportableListAdapter shows.
    /// </summary>
    public sealed class FilesTab : DocumentView, IExportableListOwner
    {
        /// <summary>
        /// Created in the constructor for the containing form and this view, and disposed in
        /// Dispose before the base class tears down.
        /// </summary>
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;
        /// <summary>
        /// Set by DeleteFiles when deleting a version returns the warning
        /// errVersionDeleteDocumentDeleted. OnButtonDeleteClick then closes the parent form instead
        /// of refreshing the list.
        /// </summary>
        private bool _needClose;
        /// <summary>
        /// Set together with _fileToReload when a deleted version's UID equals the selected file's
        /// UID and the result is neither Information nor Warning. OnButtonDeleteClick then asks the
        /// document to refresh that file's version.
        /// </summary>
        private bool _needsReload;
        private long _fileToReload;
        /// <summary>
        /// True only while OnButtonDeleteClick runs. It makes repeated delete clicks return at
        /// once, and it forces both selection counts in UpdateBarItemsStatusUnsafe to zero, so
        /// items that need a selection are disabled during the deletion.
        /// </summary>
        private bool _operationInProgress;

        /// <summary>
        /// Minimum width of the properties pane (Panel2 of splitProperties), set in
        /// InitializeComponent.
        /// </summary>
        private const int PropertiesPanelMinWidth = 308;
        /// <summary>
        /// Applied as the minimum height of the upper half of splitVersions only while the
        /// properties pane is expanded; see AdjustPropertiesPanelMinHeight.
        /// </summary>
        private const int PropertiesPanelMinHeight = 400;

        private const string PopupMenuFilesName = "popupMenuFiles";
        private const string PopupMenuVersionName = "popupMenuVersions";

        /// <summary>
        /// Layout: pnlHolder holds splitVersions. Its top half holds splitProperties (files table
        /// left, properties right) and its bottom half holds the versions list.
        /// </summary>
        private System.Windows.Forms.Panel pnlHolder;
        private FilesTable filesPanel;
        private FilePropGeneral propertiesPanel;
        private FileVersionsList versionsPanel;
        private SplitContainerControl splitVersions;
        private SplitContainerControl splitProperties;

        /// <summary>
        /// Always reads the files table, whichever pane has focus, and returns a new list. It
        /// returns an empty list instead of null when nothing is selected.
        /// </summary>
        public List<IDocumentViewDocument> SelectedFiles
        {
            get
            {
                if (filesPanel.FullSelection != null)
                {
                    return new List<IDocumentViewDocument>(filesPanel.FullSelection);
                }

                return new List<IDocumentViewDocument>();
            }
        }

        /// <summary>
        /// Takes the versions list's selection only when that list is this control's ActiveControl.
        /// In every other case, including when nothing inside has focus, it takes the files table's
        /// selection.
        /// </summary>
        public override IDocumentViewDocument SelectedObject
        {
            get
            {
                if (!IsVersionsPanelFocused)
                {
                    return filesPanel.SelectedObject;
                }
                return versionsPanel.SelectedObject;
            }
        }

        /// <summary>
        /// Follows the same focus rule as SelectedObject. Open, save, edit-rights checks and PDFA
        /// conversion therefore act on versions whenever the versions list is active.
        /// </summary>
        public override IViewableObject[] FullSelection
        {
            get
            {
                if (!IsVersionsPanelFocused)
                {
                    return filesPanel.FullSelection;
                }
                return versionsPanel.FullSelection;
            }
        }

        public string FileTableConfigurationNode
        {
            get => filesPanel.FileTableConfigurationNode;
            set => filesPanel.FileTableConfigurationNode = value;
        }


        /// <summary>
        /// Recomputed on every read from the two split containers' collapsed flags, so it never
        /// goes stale.
        /// </summary>
        public FilesTabVisiblePanels VisiblePanels => GetVisiblePanels();


        protected override string ListName => "FILES";

        /// <summary>
        /// Compares with ActiveControl, which is the direct child that owns focus. The export
        /// adapter uses ContainsFocus instead, so the two tests can disagree briefly while focus
        /// moves.
        /// </summary>
        private bool IsVersionsPanelFocused
        {
            get { return ActiveControl == versionsPanel; }
        }

        /// <summary>
        /// Item names passed to Manager.FindBarItem in InitializeBars. Renaming one here without
        /// renaming the toolbar definition makes the lookup fail.
        /// </summary>
        private static class ButtonsNames
        {
            public const string ViewButton = "barButtonFilesTabView";
            public const string EditButton = "barButtonFilesTabEdit";
            public const string SaveAsButton = "barButtonFilesTabSaveAs";
            public const string CreatePDFAButton = "barButtonFilesTabCreatePDFA";
            public const string CheckInButton = "barButtonFilesTabCheckIn";
            public const string CheckOutButton = "barButtonFilesTabCheckOut";
            public const string UndoCheckOutButton = "barButtonFilesTabUndoCheckOut";
            public const string AddButton = "barButtonFilesTabAdd";
            public const string AddFileButton = "barButtonFilesTabAddFile";
            public const string BarButtonDocumentFileAddFile = "barButtonDocumentFileAddFile";
            public const string AddFileScannerButton = "barButtonFilesTabScanner";
            public const string AddFilesButton = "barSubItemFilesTabAdd";
            public const string BarButtonDocumentFileAdd2 = "barButtonDocumentFileAdd2";
            public const string AddUnsortedButton = "barButtonFilesTabUnsorted";
            public const string AddTemplateButton = "barButtonFilesTabTemplate";
            public const string AddEmailButton = "barButtonFilesTabEmail";
            public const string DeleteButton = "barButtonFilesTabDelete";
            public const string DeleteVersionButton = "barButtonFilesTabVersionDelete";
            public const string TakeRequisitesButton = "barButtonFilesTabTakeRequisites";
            public const string PropertiesButton = "barButtonFilesTabProperties";
            public const string RightsButton = "barButtonFilesTabRights";
            public const string EDSButton = "barButtonFilesTabEDS";
            public const string CopyUrlButton = "barButtonFilesTabCopyUrl";
            public const string SelectButton = "barButtonSelect";
            public const string LargeIcons = "barCheckLargeIcons";
            public const string SmallIcons = "barCheckSmallIcons";
            public const string ListFiles = "barCheckFilesList";
            public const string TableFiles = "barCheckFilesTable";
            public const string PropertiesPanel = "barCheckFilesProperties";
            public const string FileVersionsPanel = "barCheckFileVersionsPanel";
            public const string ChangeRepr = "barSubItemFilesRepr";
        }

        /// <summary>
        /// Names of popup menu items, also resolved through Manager.FindBarItem in InitializeBars.
        /// </summary>
        private static class PopupItemsNames
        {
            public const string Select = "popupItemSelect";
            public const string Open = "popupItemOpen";
            public const string ViewFile = "popupItemView";
            public const string Edit = "popupItemEdit";
            public const string View = "popupSubItemView";
            public const string PropertiesPanel = "popupCheckItemPropertiesPanel";
            public const string VersionsPanel = "popupCheckItemVersionsPanel";
        }

        #region Events

        public event PanelsStateChangedEventHandler PanelsStateChanged; //событие изменения отображаемых панелей

        /// <summary>
        /// Builds the flags before checking for subscribers, so listeners always get the state
        /// after the collapse has taken effect.
        /// </summary>
        private void RaisePanelsStateChangedEvent()
        {
            FilesTabVisiblePanels state = GetVisiblePanels();
            PanelsStateChangedEventArgs e = new PanelsStateChangedEventArgs(state);
            if (PanelsStateChanged != null)
                PanelsStateChanged(this, e);
        }

        /// <summary>
        /// Starts from None and ORs in one flag per expanded pane. For example, versions expanded
        /// and properties collapsed gives VersionsPanel alone, and both expanded gives both flags.
        /// </summary>
        private FilesTabVisiblePanels GetVisiblePanels()
        {
            FilesTabVisiblePanels visiblePanels = FilesTabVisiblePanels.None;
            if (!splitVersions.Collapsed)
                visiblePanels |= FilesTabVisiblePanels.VersionsPanel;
            if (!splitProperties.Collapsed)
                visiblePanels |= FilesTabVisiblePanels.PropertiesPanel;
            return visiblePanels;
        }
        #endregion

        /// <summary>
        /// Debounce timer for selection changes. Each event stops and restarts it, so a burst of
        /// changes within 100 ms leads to a single OnDelayedSelection call.
        /// </summary>
        private readonly System.Windows.Forms.Timer delayTimer = new System.Windows.Forms.Timer();

        private IBarItem barItemView;
        private IBarItem barItemEdit;
        private IBarItem barItemSaveAs;
        private IBarItem barItemCreatePDFA;
        private IBarItem barItemCheckIn;
        private IBarItem barItemCheckOut;
        private IBarItem barItemUndoCheckOut;
        private IBarItem barItemAdd;
        private IBarItem barItemAddFile;
        private IBarItem barItemAddFileScanner;
        private IBarItem barButtonAddFiles;
        private IBarItem barButtonDocumentFileAdd;
        private IBarItem barButtonDocumentFileAdd2;
        private IBarItem barItemAddUnsorted;
        private IBarItem barItemAddEmail;
        private IBarItem barItemAddTemplate;
        private IBarItem barItemDelete;
        private IBarItem barItemVersionDelete;
        private IBarItem barItemTakeRequisite;
        private IBarItem barItemProperties;
        private IBarItem barItemRights;
        private IBarItem barItemEDS;
        private IBarItem barItemCopyUrl;
        private IBarItem popupItemSelect;
        private IBarItem popupItemEdit;
        private IBarItem popupItemViewFile;
        private IBarItem popupItemView;
        private IBarItem popupItemPropertiesPanel;
        private IBarItem popupItemVersionsPanel;
        private IBarItem barCheckItemLargeIcons;
        private IBarItem barCheckItemSmallIcons;
        private IBarItem barCheckItemList;
        private IBarItem barCheckItemTable;
        private IBarItem barCheckItemPropertiesPanel;
        private IBarItem barCheckItemVersionsPanel;
        private IBarItem barSubItemView;
        private PopupMenu popupMenuFiles;
        private PopupMenu popupMenuVersions;
        private IBar _barFiles;
        /// <summary>
        /// Cleared while DocumentFile.OpenSelectedFiles runs, so a second view or edit request
        /// during that call returns without opening anything.
        /// </summary>
        private bool _openFileActionEnabled = true;

        private readonly static log4net.ILog log = LogManager.GetLogger(
                 System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// InitializeComponent has to create the panels before Subscribe and InitDragDrop touch
        /// them. The properties pane starts collapsed and the versions pane expanded; the two
        /// toggles also set the matching check items, but only once InitializeBars has found them.
        /// </summary>
        public FilesTab()
        {
            InitializeComponent();
            Subscribe();
            InitDragDrop();
            HasBlank = true;
            filesPanel.HasBlank = true;
            BlankView = filesPanel;

            propertiesPanel.StatusTextBox = true;
            TogglePropertiesPanel(false);
            ToggleVersionsPanel(true);
            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
        }

        /// <summary>
        /// The timer is left disabled until the first selection event starts it. Every subscription
        /// goes into ToDispose, so the base class releases them with the view. The versions list's
        /// focus events and selection events both go to ListFilesFocusChanged, so either one
        /// reschedules the delayed refresh.
        /// </summary>
        private void Subscribe()
        {
            delayTimer.Enabled = false;
            delayTimer.Interval = 100;

            delayTimer.Tick += this.OnDelayedSelection;

            this.ToDispose.Add(
                new SplitGroupPanelCollapsedSubscription(
                    splitVersions, this.splitVersions_SplitGroupPanelCollapsed));

            this.ToDispose.Add(
                new SplitGroupPanelCollapsedSubscription(
                    splitProperties, this.splitProperties_SplitGroupPanelCollapsed));

            this.ToDispose.Add(
                new SelectionSourceItemActivateSubscription(
                    this.filesPanel, this.OnItemActivate));

            this.ToDispose.Add(
                new SelectionSourceItemActivateSubscription(
                    this.versionsPanel, this.OnItemActivate));

            this.ToDispose.Add(
                new SelectionSourceSelectedObjectChangedSubscription(
                    this.filesPanel, this.SelectedFileChanged));

            this.ToDispose.Add(
                new FileVersionsList.FileVersionsListFocusChangedSubscription(
                    this.versionsPanel, this.ListFilesFocusChanged));

            this.ToDispose.Add(
                new FileVersionsList.FileVersionsListSelectionChangedSubscription(
                    this.versionsPanel, this.ListFilesFocusChanged));

            this.ToDispose.Add(
                new FileVersionsList.FileVersionsListDragObjectStartSubscription(
                    this.versionsPanel, this.filePreview_DragObjectStart));

            this.ToDispose.Add(
                new FileVersionsList.FileVersionsListDragObjectDropSubscription(
                    this.versionsPanel, this.filePreview_DragObjectDrop));
        }

        /// <summary>
        /// Only the timer needs manual release here. The other subscriptions live in ToDispose and
        /// are released by the base class.
        /// </summary>
        private void UnSubscribe()
        {
            delayTimer.Stop();
            delayTimer.Tick -= this.OnDelayedSelection;
        }

        /// <summary>
        /// While a version is dragged out of the versions list the cursor shows No. The drop
        /// handler below restores the default cursor.
        /// </summary>
        private void filePreview_DragObjectStart(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.No;
        }

        private void filePreview_DragObjectDrop(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Timer and export adapter are released before base.Dispose runs, and DisplayedObject is
        /// cleared only after it, so base teardown still sees the displayed document.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnSubscribe();
                _smartFormExportListAdapter.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
                DisplayedObject = null;
        }

        /// <summary>
        /// Binds the displayed list to the files table and loads the empty-list caption from the
        /// FormsGroup resources before the base class renders. DisplayedList must implement
        /// ICollection for the count check. An empty list also blanks the versions pane so it does
        /// not keep showing a file that is no longer listed.
        /// </summary>
        protected override void DisplayData()
        {
            filesPanel.DisplayedObject = DisplayedList;
            filesPanel.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
            base.DisplayData();
            if (((ICollection)DisplayedList).Count <= 0)
            {
                versionsPanel.HideData();
            }

            if (DataDisplayed)
            {
                filesPanel.Focus();
            }
        }

        /// <summary>
        /// Only a DocumentFile selected in the files table fills the properties pane, with its
        /// attributes and the file itself. A version, a null or any other object clears it.
        /// </summary>
        private void RefreshPropertiesPanel()
        {
            DocumentFile file = filesPanel.SelectedObject as DocumentFile;
            if (file != null)
            {
                propertiesPanel.CollectionAttribute = file.Attributes;
                propertiesPanel.DisplayedObject = file;
                propertiesPanel.ShowProperties();
            }
            else
            {
                propertiesPanel.ClearProperties();
            }
        }

        /// <summary>
        /// Documents in state New are not loaded from the server, since they have nothing saved
        /// yet. Setting DisplayedObject to null and then back makes the table rebind even when the
        /// list reference has not changed.
        /// </summary>
        public void RefreshFiles()
        {
            Document doc = DisplayedList as Document;
            if (doc != null && doc.State != ObjectState.New)
            {
                doc.LoadGeneric(GroupAttributes.List, "FILES");
            }
            filesPanel.DisplayedObject = null;
            filesPanel.DisplayedObject = DisplayedList;
        }

        #region Drag'n'Drop Support

        private void InitDragDrop()
        {
            // Allows files to be dropped on the empty-list stub as well, so the first file can be
            // added by drag and drop.
            NoElementsStub.AllowDrop = true;
        }

        /// <summary>
        /// Restarting the timer instead of acting at once keeps arrow-key scrolling from making a
        /// server call per row.
        /// </summary>
        private void SelectedFileChanged(object sender, EventArgs e)
        {
            delayTimer.Stop();
            delayTimer.Start();
        }

        private void ListFilesFocusChanged(object sender, EventArgs e)
        {
            delayTimer.Stop();
            delayTimer.Start();
        }

        /// <summary>
        /// The version that FileEditFinished hands to an asynchronous store. While it is not null,
        /// check-in is blocked both in OnButtonCheckInClick and in the check-in item's enabled
        /// state, until OnVersionStoreFinished clears it.
        /// </summary>
        private FileVersion _newVersion;

        /// <summary>
        /// Attached to both the Finished and Canceled signals of the store, so it must work for
        /// either. It ends the store, rolls back the pending version on failure, clears _newVersion
        /// and detaches itself. It then marks the displayed document for reload and recomputes item
        /// states.
        /// </summary>
        private void OnVersionStoreFinished(object sender, AsyncEventArgs e)
        {
            log.Debug("метод OnVersionStoreFinished, вход");
            if (e.AsyncResult == null)
            {
                log.Debug("метод OnVersionStoreFinished, не определен параметр, выход");
                return;
            }

            DocumentFile file = e.AsyncResult.Target as DocumentFile;
            if (file == null)
            {
                log.Debug("метод OnVersionStoreFinished, не определен файл документа, выход");
                return;
            }

            // EndStore takes the same async result, so the target must be the DocumentFile that
            // started the store. Any result other than Succeed counts as failure.
            StoreResult result = file.EndStore(e.AsyncResult);
            if (result != StoreResult.Succeed)
            {
                ResourceMessageBox.ShowError(this, "errFileStore");
                if (_newVersion != null)
                {
                    file.RemoveObject(_newVersion);
                }
            }

            // AcceptChanges runs whenever a pending version exists, including when it was just
            // removed from the file after a failed store.
            if (_newVersion != null)
            {
                _newVersion.Attributes.AcceptChanges();
            }

            _newVersion = null;

            // Both handlers are detached, so a later second signal from the same result does not
            // run this handler again.
            e.AsyncResult.Finished -= OnVersionStoreFinished;
            e.AsyncResult.Canceled -= OnVersionStoreFinished;

            Document doc = this.DisplayedDocument;
            if (doc != null)
            {
                // Setting NeedsReload between BeginUpdate and EndUpdate lets the document raise
                // one batched change notification instead of several.
                doc.BeginUpdate();
                doc.NeedsReload = true;
                doc.EndUpdate();
            }

            UpdateBarItemsStatus();

            log.Debug("метод OnVersionStoreFinished, выход");
        }

        /// <summary>
        /// The Enabled check ignores a Tick that arrives after the timer was stopped, and the Stop
        /// makes each restart fire only once. A file already deleted on the server triggers a full
        /// list refresh. Saved files get a fresh lock status, while New files skip the server call.
        /// Any exception is logged and shown rather than thrown into the message loop.
        /// </summary>
        private void OnDelayedSelection(object sender, EventArgs e)
        {
            if (!delayTimer.Enabled)
                return;

            delayTimer.Stop();
            try
            {
                log.Debug("OnDelayedSelection");
                DocumentFile file = SelectedObject as DocumentFile;
                if (file != null)
                {
                    if (file.State == ObjectState.Deleted)
                        RefreshFiles();
                    else if (file.State != ObjectState.New)
                    {
                        file.UpdateLockStatus();
                        // CheckedOut is true only when the server's current editor is this user.
                        // For example, editor ID 42 and user ID 42 give true, and an editor of
                        // another user gives false.
                        file.CheckedOut = file.CurrentEditorID == ObjectManager.Instance.CurrentUser.UserID;
                    }
                }
                SelectDisplayedFile();
                UpdateBarItemsStatus();
            }
            catch (Exception ex)
            {
                log.Error("OnDelayedSelection", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// A collapse or expand made through the splitter itself updates both check items, adjusts
        /// the versions split's minimum size and notifies PanelsStateChanged listeners.
        /// </summary>
        private void splitProperties_SplitGroupPanelCollapsed(object sender,
            SplitGroupPanelCollapsedEventArgs e)
        {
            SetPropertiesPanelBarItemsStatus(!e.Collapsed);
            AdjustPropertiesPanelMinHeight(e.Collapsed);
            RaisePanelsStateChangedEvent();
        }

        /// <summary>
        /// Same sync for the versions pane. It has no minimum-size change, because that rule only
        /// concerns the properties pane.
        /// </summary>
        private void splitVersions_SplitGroupPanelCollapsed(object sender,
            SplitGroupPanelCollapsedEventArgs e)
        {
            SetVersionsPanelBarItemsStatus(!e.Collapsed);
            RaisePanelsStateChangedEvent();
        }

        /// <summary>
        /// View and Edit both go through OpenFiles; only the editMode flag differs.
        /// </summary>
        private void OnButtonView(object sender, ItemClickEventArgs e)
        {
            OpenFiles(false);
        }

        private void OnButtonEdit(object sender, ItemClickEventArgs e)
        {
            OpenFiles(true);
        }

        /// <summary>
        /// Passing false means no edit rights are required to save a copy to disk.
        /// </summary>
        private void OnButtonSave(object sender, ItemClickEventArgs e)
        {
            SaveFilesInOS(false);
        }

        private void OnButtonCreatePDFA(object sender, ItemClickEventArgs e)
        {
            CreatePDFA();
        }

        /// <summary>
        /// Both the Add and AddFile items use this handler. Cancelling the dialog adds nothing.
        /// </summary>
        private void OnButtonAddFile(object sender, ItemClickEventArgs e)
        {
            using (OpenFileDialog dialog = DocumentFileHelper.CreateOpenFileDialogWithFilter(null, this))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                this.AddSelectedFiles(dialog.FileNames);
            }
        }


        /// <summary>
        /// After setting the guard flag, UpdateBarItemsStatus disables the items before DeleteFiles
        /// shows its confirmation. The finally block restores the flag and the items even if
        /// DeleteFiles throws, for example when the displayed object is not a Document.
        /// </summary>
        private void OnButtonDeleteClick(object sender, ItemClickEventArgs e)
        {
            if (_operationInProgress)
            {
                return;
            }

            try
            {
                _operationInProgress = true;
                this.UpdateBarItemsStatus();
                this.DeleteFiles();
                // When a version delete reported that the whole document was deleted, the parent
                // form is closed and the DOCUMENT grid row with the displayed object's ID is
                // refreshed.
                if (_needClose)
                {
                    if (ParentForm != null)
                    {
                        ParentForm.Close();
                    }
                    BaseView.WindowManager.RefreshGridAfterChange("DOCUMENT", this.DisplayedObject.ID);
                }
                else
                {
                    // RefreshFileVersion runs before RefreshFiles, so the rebound list shows the
                    // file's new current version.
                    if (_needsReload)
                    {
                        Document doc = this.DisplayedObject as Document;
                        if (doc != null)
                        {
                            doc.RefreshFileVersion(_fileToReload);
                        }
                    }
                    this.RefreshFiles();
                }

            }
            finally
            {
                _operationInProgress = false;
                this.UpdateBarItemsStatus();
            }
        }

        /// <summary>
        /// If the template directory does not exist, the user is asked whether to remember a new
        /// one. The answer is only recorded; the code creates no directory. The dialog still opens
        /// at the configured path. Only when at least one file was added and the user said yes does
        /// the folder of the first selected file become the new TemplateDir.
        /// </summary>
        private void OnButtonTemplate(object sender, ItemClickEventArgs e)
        {
            bool templatesDirCreated = false;
            string templatesDir = DocumentFileHelper.TemplateDir;
            if (!Directory.Exists(templatesDir))
            {
                templatesDirCreated =
                    ResourceMessageBox.ShowQuestion(this, "qstSaveTemlateDirectory") == DialogResult.Yes;
            }

            using (OpenFileDialog dialog = DocumentFileHelper.CreateOpenFileDialogWithFilter(templatesDir, this))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                var addResult = AddSelectedFiles(dialog.FileNames);
                if (addResult != null && addResult.Any() && templatesDirCreated)
                {
                    string selectedDirectory = Path.GetDirectoryName(dialog.FileName);
                    DocumentFileHelper.TemplateDir = selectedDirectory;
                    ResourceMessageBox.ShowInfoFormat(
                        this, "infoSaveTemlateDirectory", selectedDirectory);
                }
            }
        }

        /// <summary>
        /// Adds files picked from the folder set by the UnsortedFolder app setting, then deletes
        /// the originals from that folder once they are attached. If the user browsed elsewhere
        /// (folders compared case-insensitively), they must confirm first. Deletion failures and
        /// added files outside the folder are collected and reported in two separate error boxes
        /// after the loop.
        /// </summary>
        private void OnButtonUnsorted(object sender, ItemClickEventArgs e)
        {
            string undeletedFiles = "";
            string unsortedFiles = "";
            var unsortedFolder = System.Configuration.ConfigurationManager.AppSettings["UnsortedFolder"];
            using (OpenFileDialog dialog = DocumentFileHelper.CreateOpenFileDialogWithFilter(unsortedFolder, this))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                var dialogFolder = Path.GetDirectoryName(dialog.FileName);

                if (!string.Equals(dialogFolder, unsortedFolder, System.StringComparison.OrdinalIgnoreCase)
                    && ResourceMessageBox.ShowQuestion(this, "strUnsortedFolder", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                string[] selectedFileNames = dialog.FileNames;
                // A null result (nothing displayed, unknown outcome, or an error already shown)
                // ends here without touching the source files.
                var addResult = AddSelectedFiles(selectedFileNames);
                if (addResult == null)
                {
                    return;
                }

                foreach (var item in addResult)
                {
                    // Adding a trailing separator stops sibling folders from matching. With the
                    // setting C:\Unsorted, the prefix is C:\Unsorted\ and it matches
                    // C:\Unsorted\a.pdf but not C:\Unsorted2\a.pdf. The comparison ignores case.
                    if (item.StartsWith(unsortedFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, true, null))
                    {
                        try
                        {
                            // The file is deleted only after AddSelectedFiles reported it as
                            // added, so a file that failed to attach stays in the folder.
                            File.Delete(item);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Не удалось удалить файл '" + item + "' из папки Неразобранные", ex);
                            undeletedFiles += Environment.NewLine + item;
                        }
                        continue;
                    }
                    unsortedFiles += Environment.NewLine + item;
                }

                if (!string.IsNullOrEmpty(undeletedFiles))
                {
                    ResourceMessageBox.ShowErrorExt(this, "errFileDelete", undeletedFiles);
                }
                if (!string.IsNullOrEmpty(unsortedFiles))
                {
                    ResourceMessageBox.ShowErrorExt(this, "errFileNotUnsorted", unsortedFiles);
                }
            }
        }

        /// <summary>
        /// Activation in either the files table or the versions list is passed on as this view's
        /// own ItemActivate.
        /// </summary>
        private void OnItemActivate(object sender, EventArgs e)
        {
            FireItemActivate();
        }

        private void OnChangeReprClick(object sender, ItemClickEventArgs e)
        {
            // The clicked item's Tag carries the display type, so each of the four view-mode check
            // items has to be given a DisplayFilesType tag.
            filesPanel.SetDisplayType((FilesTable.DisplayFilesType)e.Item.Tag);
            SelectDisplayedFile();
            UpdateBarItemsStatus();
        }

        /// <summary>
        /// Properties, Rights and EDS all go through OpenPropertiesOnTab; only the starting tab
        /// differs, with null meaning the default tab.
        /// </summary>
        private void OnFilePropertiesClick(object sender, ItemClickEventArgs e)
        {
            OpenPropertiesOnTab(null);
        }

        private void OnFileRightsClick(object sender, ItemClickEventArgs e)
        {
            OpenPropertiesOnTab("tabPageRights");
        }

        /// <summary>
        /// Reloads this view once a properties window is closed.
        /// </summary>
        private void OnPropertiesClosed(object sender, EventArgs e)
        {
            this.Reload();
        }

        private void OnEDSClick(object sender, ItemClickEventArgs e)
        {
            OpenPropertiesOnTab("tabPageEDS");
        }

        /// <summary>
        /// The selected version or file is reloaded with the FileEditor attribute group first, so
        /// its State reflects the server. A deleted version reports its VerN and parent name,
        /// refreshes the list and reloads the parent's versions if the parent still exists. A
        /// deleted file is replaced by the document's current counterpart, and only if none exists
        /// or it is also deleted does an error appear instead of the window.
        /// </summary>
        private void OpenPropertiesOnTab(string tabName)
        {
            IFileSource file = null;
            if (IsVersionsPanelFocused)
            {
                FileVersion fileVersion = CommonUtils.Cast<FileVersion>(SelectedObject, true);
                fileVersion.LoadGeneric(GroupAttributes.FileEditor);
                if (fileVersion.State == ObjectState.Deleted)
                {
                    IDocumentFile parentDocumentFile = fileVersion.GetParentFile();
                    ResourceMessageBox.ShowErrorFormat(
                        this, "errFileVersionPropertyWasDeleted", fileVersion.Attributes["VerN"], parentDocumentFile.FullName);
                    RefreshFiles();
                    if (parentDocumentFile.State != ObjectState.Deleted)
                    {
                        parentDocumentFile.Versions.Load("List");
                    }
                    return;
                }
                file = fileVersion;
            }
            else
            {
                IDocumentFile documentFile = CommonUtils.Cast<IDocumentFile>(SelectedObject);

                documentFile.LoadGeneric(GroupAttributes.FileEditor);

                if (documentFile.State == ObjectState.Deleted)
                {
                    // The owning document is reached through the file's DocumentID reference, not
                    // through DisplayedDocument, so the lookup follows the file's own data.
                    Document doc = CommonUtils.Cast<Document>(((IBusinessObject)documentFile).GetReference("DocumentID"));
                    IDocumentFile actualFile = doc.GetActualDocumentFile(documentFile);
                    if (actualFile == null || actualFile.State == ObjectState.Deleted)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFilePropertyWasDeleted", documentFile.FullName);
                        return;
                    }
                    documentFile = actualFile;
                }
                file = documentFile;
            }

            if (string.IsNullOrEmpty(tabName))
            {
                BaseView.WindowManager.OpenProperties(file);
            }
            else
            {
                BaseView.WindowManager.OpenPropertiesOnTab(file, tabName);
            }
        }

        /// <summary>
        /// Needs a DocumentFile selection and no store still running from FileEditFinished. The
        /// chooser accepts only files with the same extension as the stored file. The callback
        /// marks the document for reload and refreshes item states once the check-in finishes.
        /// </summary>
        private void OnButtonCheckInClick(object sender, ItemClickEventArgs e)
        {
            DocumentFile file = SelectedObject as DocumentFile;
            if (file == null || _newVersion != null)
                return;

            ShowOpenFileDialogDelegate selectFileMethod = () =>
            {
                string result = null;

                using (OpenFileDialog dialog = DocumentFileHelper.CreateFileDialog(null, false, this))
                {
                    dialog.Filter = DocumentFileHelper.BuildFilter(new string[] { file.Extension }, null);

                    result = dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
                }

                return result;
            };

            file.CheckIn(new WindowInfo(this), selectFileMethod, true, true, a =>
            {
                Document doc = this.DisplayedDocument;
                if (doc != null)
                {
                    doc.BeginUpdate();
                    doc.NeedsReload = true;
                    doc.EndUpdate();
                }
                UpdateBarItemsStatus();
            });
        }

        /// <summary>
        /// Checking out first saves a local copy with edit rights required. If saving is cancelled
        /// or fails, the file is not marked as checked out. Afterwards the lock status, the
        /// CheckedOut flag and the document's FILES list are refreshed inside one
        /// BeginUpdate/EndUpdate pair.
        /// </summary>
        private void OnButtonCheckOutClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                DocumentFile file = SelectedObject as DocumentFile;
                if (file == null)
                    return;

                DialogResult dr = SaveFilesInOS(true);
                if (dr != DialogResult.OK)
                    return;

                this.DisplayedDocument.BeginUpdate();

                file.UpdateLockStatus();
                file.CheckedOut = file.CurrentEditorID == ObjectManager.Instance.CurrentUser.UserID;
                // обновление списка файлов документа
                this.DisplayedDocument.LoadListGeneric("FILES");

                this.DisplayedDocument.EndUpdate();
            }
            catch (Exception ex)
            {
                log.Error("OnButtonCheckOutClick: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// Does nothing unless a DocumentFile, not a version, is selected. The rest is delegated to
        /// the file object with this window as the owner for dialogs.
        /// </summary>
        private void OnButtonUndoCheckOutClick(object sender, ItemClickEventArgs e)
        {
            DocumentFile file = SelectedObject as DocumentFile;
            if (file == null)
                return;

            file.UndoCheckOut(new WindowInfo(this), true);
        }

        /// <summary>
        /// The toolbar check item and the popup check item both raise this. ToggleVersionsPanel
        /// then sets the other item's check. The write-only-on-change guards stop the echo, because
        /// the second CheckedChanged sets the same value again.
        /// </summary>
        private void popupItemVersionsPanel_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            IBarItem item = e.Item as IBarItem;
            if (item == null)
                return;
            ToggleVersionsPanel(item.Checked);
        }

        private void popupItemPropertiesPanel_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            IBarItem item = e.Item as IBarItem;
            if (item == null)
                return;
            TogglePropertiesPanel(item.Checked);
        }

        /// <summary>
        /// Returns an empty name for null input, for objects that are not a DocumentFile and for
        /// New files. Otherwise it reloads the ListItem group to read CurrentEditorName. Any
        /// failure returns the localized AnotherUser string from BusinessObjectsGroup.
        /// </summary>
        private string GetCurrentEditorName(IFileSource fileSource)
        {
            string name = "";
            if (fileSource == null)
                return name;

            try
            {
                DocumentFile docFile = fileSource as DocumentFile;
                if (docFile != null)
                {
                    if (docFile.State != ObjectState.New)
                    {
                        docFile.Load("ListItem");
                        name = docFile.CurrentEditorName;
                    }
                }
            }
            catch (Exception)
            {
                return TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "AnotherUser");
            }

            return name;
        }

        /// <summary>
        /// Callback given to OpenSelectedFiles for reporting problems. The list is refreshed before
        /// the problems are shown, so the dialog sits over current data.
        /// </summary>
        private DialogResult DispProblems(OperationResult operationResult)
        {
            RefreshFiles();
            return operationResult.DisplayProblems(this);
        }

        /// <summary>
        /// Collects every IFileSource in the focused pane's selection and ignores anything else.
        /// Nothing happens with no such items or no displayed document. The enable flag is restored
        /// in finally, so an exception inside OpenSelectedFiles does not block later opens.
        /// FileEditFinished is called back when an opened file's editing ends.
        /// </summary>
        public void OpenFiles(bool editMode)
        {
            log.Info("OpenFiles");
            if (!_openFileActionEnabled)
                return;

            IList<IFileSource> selectedFiles = new List<IFileSource>();
            foreach (IViewableObject viewableObject in FullSelection)
            {
                if (viewableObject is IFileSource)
                {
                    selectedFiles.Add((IFileSource) viewableObject);
                }
            }

            if (selectedFiles.Count < 1)
            {
                log.Debug("метод OpenFiles, нет выбранных файлов, выход");
                return;
            }

            if (DisplayedDocument == null)
            {
                log.Debug("метод OpenSelectedFiles, нет данных поручения, выход");
                return;
            }

            try
            {
                _openFileActionEnabled = false;

                DocumentFile.OpenSelectedFiles(
                    FindForm(),
                    selectedFiles,
                    DisplayedDocument,
                    FileEditFinished,
                    DispProblems,
                    BusinessLayerContextProvider.BusinessContext.Application.ProcessAdapterFactory,
                    editMode);
            }
            finally
            {
                _openFileActionEnabled = true;
            }

            log.Debug("метод OpenFiles, выход");
        }

        /// <summary>
        /// Runs when an opened file is closed. For a version, the parent file is resolved with the
        /// Default group and the rest works on that parent. An unmodified file only releases its
        /// locks, reloads and clears its remote edit path. A modified one is checked in through
        /// FileHelper with OnVersionStoreFinished as both completion callbacks.
        /// </summary>
        private void FileEditFinished(IFileSource file, string path, bool modified, bool processExited, Exception exception)
        {
            log.Debug("метод FileEditFinished, вход");
            try
            {
                if (exception != null)
                {
                    log.Error($"метод FileEditFinished, Ошибка при запуске файла {file.ModelKey}", exception);
                    ResourceMessageBox.ShowError(this, "Ошибка при запуске файла " + file.FullName);
                    return;
                }

                DocumentFile documentFile = file as DocumentFile;
                bool isFileVersion = documentFile == null;
                if (isFileVersion)
                {
                    FileVersion fileVersion = CommonUtils.Cast<FileVersion>(file);
                    documentFile = fileVersion.GetParentFile(GroupAttributes.Default);
                    if (documentFile == null)
                    {
                        log.Error("FileEditFinished: documentFile == null");
                        return;
                    }
                }
                documentFile.OpenedForEditing = false;

                // Files still in state New have no server-side lock or edit path, so the unlock
                // and reload steps are skipped for them.
                if (!modified)
                {
                    if (documentFile.State != ObjectState.New)
                    {
                        if (isFileVersion)
                        {
                            FileVersion fv = file as FileVersion;
                            if (fv != null)
                            {
                                fv.UnlockObject();
                            }
                        }
                        documentFile.UnlockObject();
                        documentFile.Load(LoadMode);
                        documentFile.ResetEditPath("REMEDITVERSION");
                        documentFile.UpdateLockStatus();
                        // Goes through RefreshTable, which marshals to the UI thread because this
                        // callback may arrive on another thread.
                        RefreshTable(filesPanel);
                    }
                    log.Debug("метод FileEditFinished, выход, файл не изменен");
                    return;
                }

                bool withoutNewVersion = true; // параметр определяет необходимость создания новой версии файла
                // An edited version from an older major line forces a new version. For example,
                // default version 3.1 and edited version 2.4 differ in major number, so
                // withoutNewVersion becomes false. Editing 3.0 while the default is 3.1 keeps it
                // true.
                if (isFileVersion && documentFile.DefaultVersion.MajorVersion != ((FileVersion)file).MajorVersion)
                {
                    withoutNewVersion = false;
                }

                // Check-in can replace the file's GUID. The subscription rewrites the files
                // table's key, so the row stays selected under its new identity.
                GuidChangedEventHandler guidChangedHandler = (s, e) => this.filesPanel.UpdateFileKey(e.OldGuid, e.NewGuid);
                var guidChangedSubscription = new GuidChangedSubscription(documentFile, guidChangedHandler);

                // The returned version is kept in _newVersion until the asynchronous store ends.
                // The item states computed below will therefore disable check-in.
                _newVersion = FileHelper.CheckInFile(
                    new WindowInfo(this),
                    documentFile,
                    path,
                    withoutNewVersion,
                    false,
                    OnVersionStoreFinished,
                    OnVersionStoreFinished
                    );
                // The unlock runs only when this user holds the lock, so another user's lock is
                // left alone.
                if (documentFile.IsMyLock)
                    documentFile.UnlockObject();
                documentFile.Load(LoadMode);
                documentFile.ResetEditPath("REMEDITVERSION");
                documentFile.UpdateLockStatus();
                UpdateBarItemsStatus();
            }
            catch (SecurityClientException ex)
            {
                log.Error("Ошибка при обновлении файла " + file.ModelKey, ex);
                SecurityHelper.ShowError(ex, this, null);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при обновлении файла " + file.ModelKey, ex);
                ResourceMessageBox.ShowError(this, "Ошибка при запуске файла " + file.FullName);
            }
            log.Debug("метод FileEditFinished, выход");
        }

        /// <summary>
        /// If called off the UI thread, it re-invokes itself synchronously through the
        /// RefreshChangedFile delegate on the table's thread and stops. On the UI thread it reloads
        /// the FILES list with FileEditor attributes and fires a selection change, which starts the
        /// delayed selection refresh.
        /// </summary>
        private void RefreshTable(FilesTable files)
        {
            if (files.InvokeRequired)
            {
                RefreshChangedFile rch = RefreshTable;
                files.Invoke(rch, new object[] { files });
                return;
            }

            if (this.DisplayedDocument != null)
            {
                this.DisplayedDocument.BeginUpdate();
                this.DisplayedDocument.LoadGeneric(GroupAttributes.FileEditor, "FILES");
                files.FireSelectedObjectChanged();
                this.DisplayedDocument.EndUpdate();
            }
        }

        private delegate void RefreshChangedFile(FilesTable files);

        /// <summary>
        /// Casts the whole selection to IDocumentFile. The button is enabled only when
        /// SelectedObject is a DocumentFile and the document is saved, not deleted and not archived
        /// (see UpdateBarItemsStatusUnsafe), so the selection comes from the files table.
        /// </summary>
        private void CreatePDFA()
        {
            var selectedFiles = FullSelection;

            if (selectedFiles == null || selectedFiles.Count() == 0)
            {
                return;
            }

            if (selectedFiles.Count() > 0)
            {
                var doc = DisplayedDocument;
                BaseView.WindowManager.ConvertFilesToPdfA(this, selectedFiles.Cast<IDocumentFile>().ToList(), doc);
            }
        }

        /// <summary>
        /// With more than one item selected, all of them go to the window manager's group save and
        /// OK is returned at once. A single item is saved through a Save dialog. A DocumentFile is
        /// reloaded first, and if it was deleted, its current counterpart from the document is
        /// saved instead. Any non-None result refreshes the document tabs, so the user sees the
        /// current state.
        /// </summary>
        private DialogResult SaveFilesInOS(bool requireEditRights)
        {
            var selectedFiles = FullSelection;

            if (selectedFiles == null || selectedFiles.Count() == 0)
            {
                return DialogResult.Cancel;
            }

            //Multi Select
            if (selectedFiles.Count() > 1)
            {
                Document srcDocument = DisplayedDocument;
                BaseView.WindowManager.GroupSaveFilesInOS(this, srcDocument, selectedFiles.Cast<IFileSource>());
                return DialogResult.OK;
            }

            bool browserError = false;
            bool createFileError = false;
            bool successResult = true;
            DialogResult dialogResult = DialogResult.Cancel;
            IFileSource fileSource = selectedFiles.First() as IFileSource;
            try
            {
                IFileSource operatedFIleSource = fileSource;
                IDocumentFile fileSourceDocumentFile = operatedFIleSource as IDocumentFile;
                if (fileSourceDocumentFile != null)
                {
                    fileSourceDocumentFile.LoadGeneric(GroupAttributes.FileEditor);
                    if (fileSourceDocumentFile.State == ObjectState.Deleted)
                    {
                        var actualDocumentFile = DisplayedDocument.GetActualDocumentFile(fileSourceDocumentFile);
                        if (actualDocumentFile != null && actualDocumentFile.State != ObjectState.Deleted)
                        {
                            operatedFIleSource = actualDocumentFile;
                        }
                    }
                }
                // GetFileStorePath supplies the target path and returns null when the user
                // cancels.
                OperationResult result = operatedFIleSource.Save(GetFileStorePath, requireEditRights);
                if (result.InfoType == MessageType.None)
                {
                    dialogResult = DialogResult.OK;
                }
                else
                {
                    BaseView.WindowManager.RefreshDocumentTabs(DisplayedDocument);

                    // An empty-content warning is only noted here. It is shown later in the final
                    // block as errFileHasNoContent, and the result becomes Cancel.
                    if (result.InfoType == MessageType.Warning && result.Message == "errFileHasNoContent")
                    {
                        createFileError = true;
                    }
                    else
                    {
                        // The rights and deleted-object messages listed here are expected
                        // outcomes. Any other message also counts as a browser error.
                        if (result.Message != "errFileViewRights"
                            && result.Message != "wrnFileStatusView"
                            && result.Message != "errFileVersionEditWasDeleted"
                            && result.Message != "errFileEditWasDeleted"
                            && result.Message != "errFileVersionSaveWasDeleted"
                            && result.Message != "errFileSaveWasDeleted")
                        {
                            browserError = true;
                        }
                        // When the object saved is a file rather than a version, the
                        // version-specific deleted message is swapped for the file one, so the
                        // wording matches.
                        if (operatedFIleSource is DocumentFile && result.Message == "errFileVersionEditWasDeleted")
                        {
                            result.Message = "errFileEditWasDeleted";
                        }
                        BusinessLayerContext.ShowUserMessage(new WindowInfo(this), result);
                        successResult = false;
                        RefreshFiles();
                        // When a version failed, its parent is reloaded with the Minimal group,
                        // and its version list is reloaded if the parent still exists, so the
                        // versions pane reflects deletions.
                        IDocumentFile fileSourceFile = operatedFIleSource as IDocumentFile;
                        if (fileSourceFile == null)
                        {
                            IFileVersion fileVersion = operatedFIleSource as IFileVersion;
                            if (fileVersion != null)
                            {
                                fileSourceFile = fileVersion.GetParentFile();
                                fileSourceFile.Load("Minimal");
                                if (fileSourceFile.State != ObjectState.Deleted)
                                {
                                    fileSourceFile.Versions.Load("List");
                                }
                            }
                        }
                    }
                    dialogResult = DialogResult.Cancel;
                }
            }
            catch (SecurityClientException ex)
            {
                SecurityHelper.ShowError(ex, this, null);
                dialogResult = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                ResourceMessageBox.ShowErrorFormat(this, "Ошибка сохранения файла '{0}': \n\t{1}", fileSource.FullName, ex.Message);
                browserError = true;
            }
            // Extra messages appear only for a plain save (no edit rights needed) on a path that
            // did not already report through ShowUserMessage. The empty-content warning keeps
            // successResult true and so reaches errFileHasNoContent. A general exception sets
            // browserError and reaches errFileCreationFailed. A listed server message sets
            // successResult false and gets no second box.
            if (!requireEditRights)
            {
                if (successResult)
                {
                    if (createFileError)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFileHasNoContent", fileSource.FullName);
                        dialogResult = DialogResult.Cancel;
                    }
                    if (browserError)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFileCreationFailed", fileSource.FullName);
                        dialogResult = DialogResult.Cancel;
                    }
                }
            }
            return dialogResult;
        }

        /// <summary>
        /// A fresh dialog is made on every call. It reopens in the last directory only as far as
        /// RestoreDirectory allows, and it is disposed after its file name is read.
        /// </summary>
        private string GetFileStorePath(IFileSource file)
        {
            var saveDialog = new SaveFileDialog
            {
                RestoreDirectory = true,
            };

            var result = ShowSaveDialog(saveDialog, file);

            var filePath = result == DialogResult.OK ? saveDialog.FileName : null;

            saveDialog.Dispose();

            return filePath;
        }

        /// <summary>
        /// Builds a single-entry filter from the extension. For extension .pdf it gives
        /// "&lt;description&gt; (*.pdf)|*.pdf", which is then placed in the localized
        /// strSaveFilterTemplate, and FilterIndex 1 selects that first entry. A version's suggested
        /// name comes from the temporary-file name generator without extension, and a file uses its
        /// own OS name. Both are escaped before being offered.
        /// </summary>
        private DialogResult ShowSaveDialog(SaveFileDialog saveDialog, IFileSource file)
        {
            string ext = file.Extension;
            string filter = string.Format("{0} (*{1})|*{1}", FileIconExtractor.GetDescription(ext), ext);

            saveDialog.Filter = string.Format(TalbeViaResourceManager.Instance.GetString(
                "MessagesGroup", "strSaveFilterTemplate"), filter);

            saveDialog.FilterIndex = 1;

            string fileName;

            if (file is FileVersion)
            {
                var tempFileName = TemporaryFilesManager.CreateTempFileName(((FileVersion)file).GetFileNameInOS, null, true);
                fileName = Path.GetFileNameWithoutExtension(tempFileName);
            }
            else
            {
                fileName = file.GetFileNameInOS();
            }

            saveDialog.FileName = StringUtils.EscapeFileName(fileName);

            return saveDialog.ShowDialog(this);
        }

        /// <summary>
        /// Returns null when nothing is displayed, when AddFiles gives no OperationResult, or when
        /// ShowOperationResult reports a failure. Otherwise it returns the List&lt;string&gt; of
        /// added paths stored in the result. Document tabs are refreshed before any message, so
        /// they already show the new files.
        /// </summary>
        private IEnumerable<string> AddSelectedFiles(IEnumerable<string> selectedFileNames)
        {
            log.Info("AddSelectedFiles");
            if (DisplayedObject == null)
            {
                return null;
            }

            OperationResult result = DisplayedDocument.AddFiles(selectedFileNames) as OperationResult;

            if (result == null)
            {
                log.Warn("Добавление к документу файлов: результат операции неизвестен");
                return null;
            }


            BaseView.WindowManager.RefreshDocumentTabs(DisplayedDocument);

            if (!DocumentFileHelper.ShowOperationResult(this, result))
            {
                return null;
            }

            var addedFilesSet = result.GetResult<List<string>>();
            var addedFilesWithNotUniqueName = result.GetResult<StringBuilder>();
            if (addedFilesWithNotUniqueName != null)
            {
                // string.Join with a single StringBuilder argument binds to the params object[]
                // overload, so the text shown is the builder's contents as they stand.
                ResourceMessageBox.ShowErrorFormat(this, "errFileAdd", string.Join(", ", addedFilesWithNotUniqueName));
            }

            return addedFilesSet;
        }

        //Удаление файла из карточки документа 
        private void DeleteFiles()
        {
            // Only a Document can delete files, so any other displayed object throws.
            // OnButtonDeleteClick still clears its busy flag in its finally block.
            var doc = DisplayedObject as Document;
            if (doc == null)
            {
                throw new Exception("DisplayedObject должент быть типа Document");
            }
            // Version branch. A single version that HasSheafInstruction reports blocks the whole
            // request. In a multi-selection, such versions are skipped with one message each and
            // the rest are kept. If none remain, nothing is asked or deleted.
            if (IsVersionsPanelFocused)
            {
                IDocumentViewDocument selectedFile = this.filesPanel.SelectedObject;
                IBusinessObject[] selectedVersions = versionsPanel.FullSelection;
                if (selectedVersions == null || selectedVersions.Length == 0)
                {
                    return;
                }

                var versionsToDelete = new List<IFileSource>();
                string deleteVersionFileList;
                if (selectedVersions.Length == 1)
                {
                    IFileSource fileSource = (IFileSource)selectedVersions[0];
                    if (fileSource != null)
                    {
                        if (fileSource.HasSheafInstruction(true))
                        {
                            ResourceMessageBox.Show(this, "errDeleteVersionWithInstruction");
                            return;
                        }
                    }
                    versionsToDelete.Add(fileSource);
                    deleteVersionFileList = ((IFileSource)selectedVersions[0]).FullName;
                }
                else
                {
                    var allFilesWithSheafInstruction = new StringBuilder();

                    foreach (IBusinessObject selectedVersion in selectedVersions)
                    {
                        IFileSource fileSource = (IFileSource)selectedVersion;
                        FileVersion fileVersion = fileSource as FileVersion;
                        if (fileVersion != null && fileVersion.HasSheafInstruction(true))
                        {
                            ResourceMessageBox.Show(this, "errDeleteVersionWithInstruction");
                            continue;
                        }
                        allFilesWithSheafInstruction.Append(Environment.NewLine);
                        allFilesWithSheafInstruction.Append(fileSource.FullName);
                        versionsToDelete.Add(fileSource);
                    }

                    deleteVersionFileList = allFilesWithSheafInstruction.ToString();
                    if (string.IsNullOrEmpty(deleteVersionFileList))
                    {
                        return;
                    }
                }

                // Singular or plural wording depends on how many versions survived the filter, not
                // on how many were selected.
                var messageId = versionsToDelete.Count == 1 ? "textDeleteFileVersion" : "textDeleteFileVersions";

                if (versionsToDelete.Count == 1)
                {
                    // The multi-select builder starts every name with a newline. Trim removes it
                    // when only one version survived, so the singular message reads cleanly.
                    deleteVersionFileList = deleteVersionFileList.Trim();
                }
                string confirmationMessage = TalbeViaResourceManager.Instance.GetString(
                    "MessagesGroup", messageId, ((IFileSource)selectedFile).FullName, deleteVersionFileList);
                if (ResourceMessageBox.ShowQuestion(this, confirmationMessage, MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }

                Boolean noVersionRemains = false;
                // Comparison example: a file with three versions and all three selected gives 3 ==
                // 3, and since a file is selected in the table, the file itself is deleted instead
                // of its versions one by one.
                if (versionsToDelete.Count == versionsPanel.Count) // Если удаляю все версии
                {
                    IBusinessObject[] selectedDocuments = filesPanel.FullSelection;
                    if (selectedDocuments != null && selectedDocuments.Length != 0)
                        noVersionRemains = true;
                }

                if (noVersionRemains)
                {
                    // При удалении последней версии можно удалить сам документ
                    // В этом случае клиент должен быть отсоединен от этого документа
                    // Для этого вызывимем DeleteFile
                    try
                    {
                        var r = doc.DeleteFile(selectedFile.UID);
                        r.DisplayProblems(this);
                    }
                    catch (DocumentFileException exception)
                    {
                        string errorMessage = exception.Message;
                        // The server's UnableToDeleteUnlockedFile text is recognized by comparing
                        // it with the localized string and replaced with errUnableDeleteFile.
                        // Other DocumentFileException messages are shown unchanged.
                        if (errorMessage == TalbeViaResourceManager.Instance.GetString("MessagesGroup", "UnableToDeleteUnlockedFile"))
                        {
                            errorMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errUnableDeleteFile");
                        }
                        ResourceMessageBox.ShowError(this, errorMessage);
                    }
                    catch (Exception)
                    {
                        ResourceMessageBox.ShowError(this, "UnableToDeleteFile");
                    }
                }
                else
                {
                    GuidChangedEventHandler guidChangedHandler = (s, e) => this.filesPanel.UpdateFileKey(e.OldGuid, e.NewGuid);
                    var guidChangedSubscription = new GuidChangedSubscription(selectedFile, guidChangedHandler);
                    try
                    {
                        // Deleted in ascending MajorVersion order, oldest first. Each result is
                        // shown at once, and a later failure does not undo earlier deletions. The
                        // GUID subscription is disposed in finally even when a delete throws.
                        foreach (IFileVersion fileVersion in versionsToDelete.OfType<IFileVersion>().OrderBy(f => f.MajorVersion))
                        {
                            // удаление одной, нескольких или всех версий
                            OperationResult r = doc.DeleteFileVersion(fileVersion.UID, selectedFile.UID);
                            r.DisplayProblems(this);
                            if (r.InfoType == MessageType.Warning && r.Message == "errVersionDeleteDocumentDeleted")
                            {
                                _needClose = true;
                            }
                            if (r.InfoType != MessageType.Information && r.InfoType != MessageType.Warning)
                            {
                                if (fileVersion.UID == selectedFile.UID)
                                {
                                    _needsReload = true;
                                    _fileToReload = (long)selectedFile.ModelKey;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ResourceMessageBox.ShowError(this, "UnableToDeleteFile");
                    }
                    finally
                    {
                        guidChangedSubscription.Dispose();
                    }
                }
            }
            else
            {
                // File branch. The confirmation names the single file, or lists all names one per
                // line. Each file is then deleted separately, and an exception for one file is
                // shown without stopping the rest.
                var selectedFiles = filesPanel.FullSelection;
                if (selectedFiles == null || selectedFiles.Length == 0)
                {
                    return;
                }

                string messageId;
                string filesToDelete;
                if (selectedFiles.Length == 1)
                {
                    messageId = "textFileWillBeDeleted";
                    filesToDelete = ((IFileSource)selectedFiles[0]).FullName;
                }
                else
                {
                    var filesToDeleteString = new StringBuilder();

                    foreach (IBusinessObject selectedFile in selectedFiles)
                    {
                        IFileSource file = (IFileSource)selectedFile;
                        filesToDeleteString.Append(Environment.NewLine);
                        filesToDeleteString.Append(file.FullName);
                    }
                    messageId = "textFilesWillBeDeleted";
                    filesToDelete = filesToDeleteString.ToString();
                }

                if (ResourceMessageBox.ShowQuestionFormat(
                        this, MessageBoxButtons.OKCancel, messageId, filesToDelete) != DialogResult.OK)
                {
                    return;
                }

                foreach (IBusinessObject file in selectedFiles)
                {
                    IIdentifiableBusinessObject documentFile = (IIdentifiableBusinessObject) file;
                    try
                    {
                        OperationResult r = doc.DeleteFile(documentFile.UID);
                        r.DisplayProblems(this);
                    }
                    catch (DocumentFileException exception)
                    {
                        string errorMessage = exception.Message;
                        if (errorMessage == TalbeViaResourceManager.Instance.GetString("MessagesGroup", "UnableToDeleteUnlockedFile"))
                        {
                            errorMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errUnableDeleteFile");
                        }
                        ResourceMessageBox.ShowError(this, errorMessage);
                    }
                    catch (Exception)
                    {
                        ResourceMessageBox.ShowError(this, "UnableToDeleteFile");
                    }
                }
            }
            // Runs on every path that reaches the end, so other tabs of the document pick up the
            // changed file list.
            BaseView.WindowManager.RefreshDocumentTabs(DisplayedDocument);
        }

        /// <summary>
        /// The attribute group used when FileEditFinished reloads a file after editing.
        /// </summary>
        protected override string LoadMode
        {
            get { return "List"; }
        }

        /// <summary>
        /// Firing a selection change after the base disconnects lets listeners drop their reference
        /// to the old document's file.
        /// </summary>
        protected override void Disconnect(IDocumentViewDocument displayedObject)
        {
            base.Disconnect(displayedObject);
            FireSelectedObjectChanged();
        }

        protected override Control ListDataControl
        {
            get { return pnlHolder; }
        }

        /// <summary>
        /// The getter always returns the resource key lblNoFiles, which DisplayData looks up in
        /// FormsGroup for the empty-list caption.
        /// </summary>
        protected override string NoElementsText
        {
            get
            {
                return "lblNoFiles";
            }
            set
            {
                base.NoElementsText = value;
            }
        }

        /// <summary>
        /// The versions pane always follows the files table's selection, even while the versions
        /// list has focus, so it keeps listing the same file's versions.
        /// </summary>
        private void SelectDisplayedFile()
        {
            versionsPanel.DisplayedObject = filesPanel.SelectedObject;
            RefreshPropertiesPanel();
        }

        /// <summary>
        /// Sets the check items first, then changes Collapsed only when it differs. A redundant
        /// assignment would raise the collapsed event and PanelsStateChanged for no real change.
        /// </summary>
        private void ToggleVersionsPanel(bool isVisible)
        {
            SetVersionsPanelBarItemsStatus(isVisible);
            bool value = !isVisible;
            if (splitVersions.Collapsed != value)
                splitVersions.Collapsed = value;
        }

        private void SetVersionsPanelBarItemsStatus(bool isChecked)
        {
            if (barCheckItemVersionsPanel != null && barCheckItemVersionsPanel.Checked != isChecked)
            {
                barCheckItemVersionsPanel.Checked = isChecked;
            }
            if (popupItemVersionsPanel != null && popupItemVersionsPanel.Checked != isChecked)
            {
                popupItemVersionsPanel.Checked = isChecked;
            }
        }

        private void TogglePropertiesPanel(bool isVisible)
        {
            SetPropertiesPanelBarItemsStatus(isVisible);
            bool value = !isVisible;
            if (splitProperties.Collapsed != value)
                splitProperties.Collapsed = value;
        }

        /// <summary>
        /// With properties shown, the top half of splitVersions keeps 400 pixels of height. With
        /// properties collapsed, it may shrink to nothing.
        /// </summary>
        private void AdjustPropertiesPanelMinHeight(bool isCollapsed)
        {
            splitVersions.Panel1.MinSize = isCollapsed ? 0 : PropertiesPanelMinHeight;
        }

        private void SetPropertiesPanelBarItemsStatus(bool isChecked)
        {
            if (barCheckItemPropertiesPanel != null && barCheckItemPropertiesPanel.Checked != isChecked)
            {
                barCheckItemPropertiesPanel.Checked = isChecked;
            }
            if (popupItemPropertiesPanel != null && popupItemPropertiesPanel.Checked != isChecked)
            {
                popupItemPropertiesPanel.Checked = isChecked;
            }

        }

        /// <summary>
        /// The base call sets Manager before any lookup. Every item is found by name under
        /// PetitionerID. The main buttons, the popup Edit and View items and both popup menus are
        /// used without null checks, so they must exist in the bar definition. The view-mode and
        /// panel check items are optional.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);

            _barFiles = Manager.FindBar(PetitionerID, "barFilesToolbar");
            barItemView = Manager.FindBarItem(PetitionerID, ButtonsNames.ViewButton);
            barItemEdit = Manager.FindBarItem(PetitionerID, ButtonsNames.EditButton);
            barItemSaveAs = Manager.FindBarItem(PetitionerID, ButtonsNames.SaveAsButton);
            barItemCreatePDFA = Manager.FindBarItem(PetitionerID, ButtonsNames.CreatePDFAButton);
            barItemCheckIn = Manager.FindBarItem(PetitionerID, ButtonsNames.CheckInButton);
            barItemCheckOut = Manager.FindBarItem(PetitionerID, ButtonsNames.CheckOutButton);
            barItemUndoCheckOut = Manager.FindBarItem(PetitionerID, ButtonsNames.UndoCheckOutButton);
            barItemAdd = Manager.FindBarItem(PetitionerID, ButtonsNames.AddButton);
            barItemAddFile = Manager.FindBarItem(PetitionerID, ButtonsNames.AddFileButton);
            barItemAddFileScanner = Manager.FindBarItem(PetitionerID, ButtonsNames.AddFileScannerButton);
            barButtonAddFiles = Manager.FindBarItem(PetitionerID, ButtonsNames.AddFilesButton);
            barButtonDocumentFileAdd = Manager.FindBarItem(PetitionerID, ButtonsNames.BarButtonDocumentFileAddFile);
            barButtonDocumentFileAdd2 = Manager.FindBarItem(PetitionerID, ButtonsNames.BarButtonDocumentFileAdd2);
            barItemAddUnsorted = Manager.FindBarItem(PetitionerID, ButtonsNames.AddUnsortedButton);
            barItemAddEmail = Manager.FindBarItem(PetitionerID, ButtonsNames.AddEmailButton);
            barItemAddTemplate = Manager.FindBarItem(PetitionerID, ButtonsNames.AddTemplateButton);
            barItemDelete = Manager.FindBarItem(PetitionerID, ButtonsNames.DeleteButton);
            barItemVersionDelete = Manager.FindBarItem(PetitionerID, ButtonsNames.DeleteVersionButton);
            barItemTakeRequisite = Manager.FindBarItem(PetitionerID, ButtonsNames.TakeRequisitesButton);
            barItemProperties = Manager.FindBarItem(PetitionerID, ButtonsNames.PropertiesButton);
            barItemRights = Manager.FindBarItem(PetitionerID, ButtonsNames.RightsButton);
            barItemEDS = Manager.FindBarItem(PetitionerID, ButtonsNames.EDSButton);
            barItemCopyUrl = Manager.FindBarItem(PetitionerID, ButtonsNames.CopyUrlButton);

            barItemView.ItemClick += this.OnButtonView;
            barItemEdit.ItemClick += this.OnButtonEdit;

            barItemAdd.ItemClick += new ItemClickEventHandler(OnButtonAddFile);
            barItemAddFile.ItemClick += new ItemClickEventHandler(OnButtonAddFile);
            barItemSaveAs.ItemClick += this.OnButtonSave;
            barItemCreatePDFA.ItemClick += this.OnButtonCreatePDFA;
            barItemAddUnsorted.ItemClick += this.OnButtonUnsorted;
            barItemAddTemplate.ItemClick += this.OnButtonTemplate;
            barItemDelete.ItemClick += this.OnButtonDeleteClick;
            barItemVersionDelete.ItemClick += this.OnButtonDeleteClick;
            barItemProperties.ItemClick += this.OnFilePropertiesClick;
            barItemRights.ItemClick += this.OnFileRightsClick;
            barItemCheckIn.ItemClick += this.OnButtonCheckInClick;
            barItemEDS.ItemClick += this.OnEDSClick;
            barItemCopyUrl.ItemClick += barItemCopyUrl_ItemClick;

            barItemCheckOut.ItemClick += this.OnButtonCheckOutClick;
            barItemUndoCheckOut.ItemClick += this.OnButtonUndoCheckOutClick;

            barCheckItemLargeIcons = Manager.FindBarItem(PetitionerID, ButtonsNames.LargeIcons);
            barCheckItemSmallIcons = Manager.FindBarItem(PetitionerID, ButtonsNames.SmallIcons);
            barCheckItemList = Manager.FindBarItem(PetitionerID, ButtonsNames.ListFiles);
            barCheckItemTable = Manager.FindBarItem(PetitionerID, ButtonsNames.TableFiles);
            barSubItemView = Manager.FindBarItem(PetitionerID, ButtonsNames.ChangeRepr);

            barCheckItemPropertiesPanel = Manager.FindBarItem(PetitionerID, ButtonsNames.PropertiesPanel);
            barCheckItemVersionsPanel = Manager.FindBarItem(PetitionerID, ButtonsNames.FileVersionsPanel);


            if (barCheckItemLargeIcons != null)
                barCheckItemLargeIcons.ItemClick += this.OnChangeReprClick;
            if (barCheckItemSmallIcons != null)
                barCheckItemSmallIcons.ItemClick += this.OnChangeReprClick;
            if (barCheckItemList != null)
                barCheckItemList.ItemClick += this.OnChangeReprClick;
            if (barCheckItemTable != null)
                barCheckItemTable.ItemClick += this.OnChangeReprClick;

            if (barCheckItemPropertiesPanel != null)
                barCheckItemPropertiesPanel.CheckedChanged += this.popupItemPropertiesPanel_CheckedChanged;
            if (barCheckItemVersionsPanel != null)
                barCheckItemVersionsPanel.CheckedChanged += this.popupItemVersionsPanel_CheckedChanged;

            popupItemSelect = Manager.FindBarItem(PetitionerID, PopupItemsNames.Select);
            popupItemEdit = Manager.FindBarItem(PetitionerID, PopupItemsNames.Edit);
            popupItemViewFile = Manager.FindBarItem(PetitionerID, PopupItemsNames.ViewFile);
            popupItemPropertiesPanel = Manager.FindBarItem(PetitionerID, PopupItemsNames.PropertiesPanel);
            popupItemVersionsPanel = Manager.FindBarItem(PetitionerID, PopupItemsNames.VersionsPanel);
            popupItemView = Manager.FindBarItem(PetitionerID, PopupItemsNames.View);

            // Brings both panel check items in line with the current collapse state. Since the
            // setters write only on change, an echo through the handlers attached above leaves the
            // layout as it is.
            SetVersionsPanelBarItemsStatus(!splitVersions.Collapsed);
            SetPropertiesPanelBarItemsStatus(!splitProperties.Collapsed);

            popupItemEdit.ItemClick += this.OnButtonEdit;
            popupItemViewFile.ItemClick += this.OnButtonView;

            if (popupItemPropertiesPanel != null)
                popupItemPropertiesPanel.CheckedChanged += this.popupItemPropertiesPanel_CheckedChanged;
            if (popupItemVersionsPanel != null)
                popupItemVersionsPanel.CheckedChanged += this.popupItemVersionsPanel_CheckedChanged;

            // The files popup is given to the files table, which decides where it shows. The
            // versions popup is bound to the versions list through the manager. Each menu
            // recomputes its state just before it opens.
            popupMenuFiles = Manager.FindBarPopupMenu(PetitionerID, PopupMenuFilesName);
            filesPanel.SetPopupMenu(Manager, popupMenuFiles);
            popupMenuFiles.BeforePopup += popupMenuFiles_BeforePopup;

            popupMenuVersions = Manager.FindBarPopupMenu(PetitionerID, PopupMenuVersionName);
            Manager.SetBarPopupMenu(versionsPanel, popupMenuVersions);
            popupMenuVersions.BeforePopup += popupMenuVersions_BeforePopup;
        }

        /// <summary>
        /// With the versions list active, its selected versions are copied. Otherwise each selected
        /// file ID is turned into a DOCUMENTFILE business object, and a null selection gives an
        /// empty sequence.
        /// </summary>
        private void barItemCopyUrl_ItemClick(object sender, ItemClickEventArgs e)
        {
            IEnumerable<IBusinessObject> bos = null;

            if (IsVersionsPanelFocused)
            {
                bos = this.versionsPanel.FullSelection;
            }
            else
            {
                bos = (this.filesPanel.SelectedObjects ?? Enumerable.Empty<IDocumentViewDocument>())
                    .Select(so => ObjectManager.Instance.GetBusinessObject(so.ID, "DOCUMENTFILE")).ToArray();
            }

            var urlService = new UrlEntityClipboardService();
            urlService.TryCopyUrlToClipboard(bos, this);
        }

        public override string MenuCategoryName
        {
            get { return "categoryFiles"; }
        }

        /// <summary>
        /// Shows or hides only this tab's own toolbar as the tab becomes relevant or not.
        /// </summary>
        public override void FireBarNeeded()
        {
            FireBarNeeded(_barFiles);
        }

        public override void FireBarNotNeeded()
        {
            FireBarNotNeeded(_barFiles);
        }

        /// <summary>
        /// Only the focused pane's count is read and the other stays zero, and both stay zero while
        /// a delete runs. For example, with the files table focused and two files selected: View
        /// and Save As on, Edit off (it needs exactly one), Check In/Out off, Delete on, Version
        /// Delete off.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            log.Debug("UpdateBarItemsStatusUnsafe");
            bool isFilePanelFocused = !IsVersionsPanelFocused;
            // Despite its name this constant is Never, so every item assigned it below is hidden.
            const BarItemVisibility Visible = BarItemVisibility.Never;


            int selectedFilesCount = 0;
            if (!_operationInProgress)
            {
                if (isFilePanelFocused)
                {
                    if (filesPanel.FullSelection != null)
                    {
                        selectedFilesCount = filesPanel.SelectedCount;
                    }
                }
            }

            int selectedVersionCount = 0;
            if (!_operationInProgress)
            {
                if (IsVersionsPanelFocused)
                {
                    if (versionsPanel.FullSelection != null)
                    {
                        selectedVersionCount = versionsPanel.SelectedCount;
                    }
                }
            }

            bool fileIsCheckedOut = false;
            bool fileIsOpenedForEdit = false;
            bool fileIsExists = false;

            // With the versions list focused, SelectedObject is a version, so file stays null and
            // every flag derived from it stays false.
            DocumentFile file = SelectedObject as DocumentFile;
            if (file != null)
            {
                fileIsCheckedOut = file.CheckedOut;
                fileIsOpenedForEdit = file.OpenedForEditing;
                fileIsExists = file.State != ObjectState.New;
            }

            bool isDocumentDeleted = DisplayedDocument != null && DisplayedDocument.IsLogicalDeleted;
            bool isDocumentArchived = DisplayedDocument != null && DisplayedDocument.IsArchived;

            AdjustPopupMenuItemsAbility(
                isFilePanelFocused, selectedFilesCount, IsVersionsPanelFocused, selectedVersionCount);

            barItemView.Enabled = selectedFilesCount >= 1 || selectedVersionCount == 1;
            // Edit also needs CanEditFiles, which loops over the whole focused selection.
            barItemEdit.Enabled = (selectedFilesCount == 1 || selectedVersionCount == 1) && CanEditFiles();

            bool docIsNew = DisplayedDocument != null && DisplayedDocument.State == ObjectState.New;
            barItemSaveAs.Enabled = selectedFilesCount > 0 || selectedVersionCount > 0;
            barItemCreatePDFA.Enabled = (selectedFilesCount > 0 || selectedVersionCount > 0) && file != null && !docIsNew && !isDocumentDeleted && !isDocumentArchived;
            // Check-in needs exactly one saved, checked-out file that is not open in an editor, no
            // store still pending, and a document that is neither deleted nor archived.
            barItemCheckIn.Enabled = (selectedFilesCount == 1 &&
                                      _newVersion == null &&
                                      fileIsCheckedOut != false &&
                                      !fileIsOpenedForEdit &&
                                      fileIsExists != false && !isDocumentDeleted && !isDocumentArchived);
            barItemCheckOut.Enabled = (selectedFilesCount == 1 &&
                                       !fileIsCheckedOut &&
                                       !fileIsOpenedForEdit &&
                                       fileIsExists != false) && !isDocumentDeleted && !isDocumentArchived;
            barItemUndoCheckOut.Enabled = (selectedFilesCount == 1 &&
                                           fileIsCheckedOut != false &&
                                           !fileIsOpenedForEdit &&
                                           fileIsExists != false) && !isDocumentDeleted && !isDocumentArchived;
            // selectedFilesCount is zero whenever the versions list has focus, so this reduces to
            // the document being neither deleted nor archived.
            bool canAddFile = (isFilePanelFocused || selectedFilesCount == 0) && !isDocumentDeleted && !isDocumentArchived;
            barItemAddFile.Enabled = canAddFile;

            barButtonAddFiles.Enabled = canAddFile;
            barButtonDocumentFileAdd2.Enabled = canAddFile;
            barItemAddFileScanner.Enabled = canAddFile;
            barButtonDocumentFileAdd.Enabled = canAddFile;
            barItemAddTemplate.Enabled = canAddFile;

            barItemAddUnsorted.Enabled = (isFilePanelFocused || selectedFilesCount == 0);
            barItemAddUnsorted.Visibility = Visible;
            barItemAddEmail.Enabled = (isFilePanelFocused || selectedFilesCount == 0);
            barItemAddEmail.Visibility = Visible;
            // Delete accepts several files but only one version, so multi-version deletes depend
            // on what DeleteFiles receives from the versions selection.
            barItemDelete.Enabled = !isDocumentDeleted && !isDocumentArchived && (selectedFilesCount > 0 || selectedVersionCount == 1);
            barItemVersionDelete.Enabled = !isDocumentDeleted && !isDocumentArchived && (selectedFilesCount == 1 || selectedVersionCount == 1);
            barItemTakeRequisite.Enabled = false;
            barItemProperties.Enabled = DisplayedDocument != null && DisplayedDocument.State != ObjectState.New && (selectedFilesCount == 1 || selectedVersionCount == 1);
            barItemRights.Enabled = DisplayedDocument != null && !isDocumentDeleted && DisplayedDocument.State != ObjectState.New && selectedFilesCount == 1;
            barItemEDS.Enabled = selectedFilesCount == 1 && fileIsExists != false && !isDocumentDeleted;

            if (barCheckItemLargeIcons != null)
                barCheckItemLargeIcons.Checked = filesPanel.CurDisplayType == FilesTable.DisplayFilesType.LargeIcons;
            if (barCheckItemSmallIcons != null)
                barCheckItemSmallIcons.Checked = filesPanel.CurDisplayType == FilesTable.DisplayFilesType.SmallIcons;
            if (barCheckItemTable != null)
                barCheckItemTable.Checked = filesPanel.CurDisplayType == FilesTable.DisplayFilesType.FilesTable;
            if (barCheckItemList != null)
                barCheckItemList.Checked = filesPanel.CurDisplayType == FilesTable.DisplayFilesType.FilesList;

            if (barCheckItemLargeIcons != null)
                barCheckItemLargeIcons.Enabled = isFilePanelFocused;
            if (barCheckItemSmallIcons != null)
                barCheckItemSmallIcons.Enabled = isFilePanelFocused;
            if (barCheckItemTable != null)
                barCheckItemTable.Enabled = isFilePanelFocused;
            if (barCheckItemList != null)
                barCheckItemList.Enabled = isFilePanelFocused;

            // Hints are looked up by item name plus a suffix. For example, barButtonFilesTabDelete
            // with the versions list focused uses barButtonFilesTabDeleteHintVersion from
            // ToolbarGroup.
            string prefix = IsVersionsPanelFocused ? "HintVersion" : "HintFile";


            barItemDelete.Hint = TalbeViaResourceManager.Instance.GetString(
                "ToolbarGroup", barItemDelete.Name + prefix);

            barItemTakeRequisite.Hint = TalbeViaResourceManager.Instance.GetString(
                "ToolbarGroup", barItemTakeRequisite.Name + prefix);
            // When the parent has more than five controls, the sixth one (index 5) is enabled only
            // while something is selected in the focused pane.
            if (Parent.Controls.Count > 5)
            {
                if (selectedFilesCount == 0 && selectedVersionCount == 0)
                {
                    Parent.Controls[5].Enabled = false;

                }
                else
                {
                    Parent.Controls[5].Enabled = true;
                }

            }

            // Copying a URL needs one saved file selected in the files table; a New document has
            // no address yet.
            barItemCopyUrl.Enabled = SelectedObject != null && selectedFilesCount == 1 && !docIsNew;
        }

        private void popupMenuFiles_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateBarItemsStatus();
        }

        /// <summary>
        /// Hidden items use Never and shown ones use Always, so visibility does not depend on
        /// customization settings.
        /// </summary>
        private static BarItemVisibility ConvertBoolToBarItemVisibilty(bool isVisible)
        {
            return !isVisible ? BarItemVisibility.Never : BarItemVisibility.Always;
        }

        /// <summary>
        /// Select appears only for a file selection in the files table. Edit and View File appear
        /// for a selection in whichever pane is focused. The view-mode submenu appears whenever the
        /// files table has focus, even with nothing selected.
        /// </summary>
        private void AdjustPopupMenuItemsAbility(bool filesPanelFocused, int selectedFilesCount,
            bool versionsPanelFocused, int selectedVersionsCount)
        {
            bool haveSelectedFiles = selectedFilesCount > 0;

            bool isFilePanelOpervationsAvaliable = filesPanelFocused && haveSelectedFiles;
            bool isVersionsPanelOperationsAvaliable = versionsPanelFocused && selectedVersionsCount > 0;

            this.popupItemSelect.Enabled = isFilePanelOpervationsAvaliable;
            this.popupItemSelect.Visibility = ConvertBoolToBarItemVisibilty(isFilePanelOpervationsAvaliable);

            this.popupItemEdit.Enabled = this.popupItemViewFile.Enabled
                = isFilePanelOpervationsAvaliable || isVersionsPanelOperationsAvaliable;
			this.popupItemEdit.Visibility = this.popupItemViewFile.Visibility =
                ConvertBoolToBarItemVisibilty(isFilePanelOpervationsAvaliable || isVersionsPanelOperationsAvaliable);

            this.popupItemView.Enabled = filesPanelFocused;
            this.popupItemView.Visibility = ConvertBoolToBarItemVisibilty(filesPanelFocused);
        }

        public FilesTable.DisplayFilesType FileListType
        {
            get { return filesPanel.CurDisplayType; }
        }

        public void SetDisplayFilesType()
        {
            filesPanel.SetDisplayType();
        }

        /// <summary>
        /// Maps the four toolbar names to display types. Any other name returns without changing
        /// anything. After switching, the table is redrawn and the selection is pushed to the
        /// versions and properties panes again.
        /// </summary>
        public void SetDisplayFilesType(string filesTableView)
        {
            FilesTable.DisplayFilesType displayType = FilesTable.DisplayFilesType.Unset;
            switch (filesTableView)
            {
                case "barButtonFileViewBig":
                    displayType = FilesTable.DisplayFilesType.LargeIcons;
                    break;
                case "barButtonFileViewSmall":
                    displayType = FilesTable.DisplayFilesType.SmallIcons;
                    break;
                case "barButtonFileViewList":
                    displayType = FilesTable.DisplayFilesType.FilesList;
                    break;
                case "barButtonFileViewTable":
                    displayType = FilesTable.DisplayFilesType.FilesTable;
                    break;
                default:
                    return;
            }
            filesPanel.SetDisplayType(displayType);

            filesPanel.Refresh();
            SelectDisplayedFile();
        }

        private void popupMenuVersions_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The versions list decides whether its menu may open. Returning true cancels the
            // popup.
            e.Cancel = versionsPanel.BeforePopup();
        }

        /// <summary>
        /// Every selected item must lead to a document file, either directly or through a version's
        /// parent, that is not in read-only mode. Any other kind of item returns false. An empty
        /// selection returns true, but Edit is then already disabled by its count check.
        /// </summary>
        public bool CanEditFiles()
        {
            foreach (IViewableObject viewableObject in this.FullSelection)
            {
                IDocumentFile documentFile = viewableObject as IDocumentFile;
                if (documentFile == null && viewableObject is IFileVersion)
                {
                    documentFile = ((IFileVersion) viewableObject).GetParentFile();
                }

                if (documentFile == null || DocumentFile.CheckReadOnlyFileMode(documentFile)) //readonly access
                    return false;
            }
            return true;
        }

        protected override void OnDataDragOver(DragEventArgs e)
        {
            // Accepts plain file drops and FileGroupDescriptor data as a copy, unless the document
            // is logically deleted or KeyState is exactly 2. Every other case shows no-drop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                if (!DisplayedDocument.IsLogicalDeleted && e.KeyState != 2)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }

            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// FileGroupDescriptor data is checked first and marked, because its files are extracted to
        /// paths that must be removed afterwards. Each path is added separately, so one failure or
        /// duplicate name does not stop the others. Names that were not unique are gathered and
        /// reported in one message. Document tabs are refreshed at the end.
        /// </summary>
        protected override void OnDataDragDrop(DragEventArgs e)
        {
            log.Info("OnDataDragDrop");
            IDataObjectCreator dataObjectCreator;
            bool isOutlookData = false;

            if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                dataObjectCreator = new OutlookDataObjectCreator();
                isOutlookData = true;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                dataObjectCreator = new DesktopDataObjectCreator();
            }
            else
            {
                log.Error("Метод OnDragDrop, неизвестный тип перетаскиваемого файла");
                e.Effect = DragDropEffects.None;
                return;
            }

            IDropDataObject dataObject = dataObjectCreator.CreateObject(e);

            var draggedItemFullnameSet = dataObject.GetFileNames();

            if (draggedItemFullnameSet == null)
            {
                log.Error("Метод OnDragDrop, имена файлов не найдены");
                e.Effect = DragDropEffects.None;
                return;
            }

            var filesWithNotUniqueName = new StringBuilder();
            foreach (var draggedItemFullname in draggedItemFullnameSet)
            {
                var addFileResult = (OperationResult)DisplayedDocument.AddFiles(new[] { draggedItemFullname });
                if (DocumentFileHelper.ShowOperationResult(this, addFileResult))
                {
                    var addedFilesWithNotUniqueName = addFileResult.GetResult<StringBuilder>();
                    if (addedFilesWithNotUniqueName != null)
                    {
                        filesWithNotUniqueName.Append( addedFilesWithNotUniqueName);
                    }
                }
            }
            if (filesWithNotUniqueName.Length > 0)
            {
                // As in AddSelectedFiles, joining a single StringBuilder yields its text as it
                // stands, without extra separators.
                var allFilesWithNotUniqueName = string.Join(", ", filesWithNotUniqueName); 
                log.Error("OnDataDragDrop: not added " + allFilesWithNotUniqueName);
                ResourceMessageBox.ShowErrorFormat(
                    this, "errFileAdd", allFilesWithNotUniqueName);
            }

            // Only the extracted copies from FileGroupDescriptor data are removed. Ordinary
            // dropped files stay where the user keeps them.
            if (isOutlookData)
            {
                foreach (string fileName in draggedItemFullnameSet)
                {
                    FileUtils.SafeRemoveFile(fileName);
                }
            }
            BaseView.WindowManager.RefreshDocumentTabs(DisplayedDocument);
        }

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            get
            {
                // ContainsFocus counts focus on any descendant of the versions list, so export
                // follows that list even when one of its inner controls holds focus.
                return this.versionsPanel.ContainsFocus
                           ? versionsPanel.GetExportableAdapter()
                           : filesPanel.GetFileListExportAdapter();
            }
        }

        /// <summary>
        /// Builds a one-element key list from the file ID and selects that row in the files table,
        /// passing true as the second argument.
        /// </summary>
        public void SelectFile(long fileId)
        {
            filesPanel.SelectRows(
                new List<CompoundKey>() {new CompoundKey(fileId)}
                , true);
        }

        /// <summary>
        /// The holder starts hidden, and the base class decides when to show it through
        /// ListDataControl. Both splits fix their second panel, so resizing the window changes the
        /// files table first. splitVersions stacks its halves vertically with the versions list
        /// below, at least 100 pixels high.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.splitVersions = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitProperties = new DevExpress.XtraEditors.SplitContainerControl();
            this.filesPanel = new FilesTable();
            this.propertiesPanel = new FilePropGeneral();
            this.versionsPanel = new FileVersionsList();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitVersions)).BeginInit();
            this.splitVersions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitProperties)).BeginInit();
            this.splitProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.splitVersions);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(600, 500);
            this.pnlHolder.TabIndex = 1;
            this.pnlHolder.Visible = false;
            // 
            // splitVersions
            // 
            this.splitVersions.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            this.splitVersions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitVersions.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this.splitVersions.Horizontal = false;
            this.splitVersions.Location = new System.Drawing.Point(0, 0);
            this.splitVersions.Name = "splitVersions";
            this.splitVersions.Panel1.Controls.Add(this.splitProperties);
            this.splitVersions.Panel1.Text = "Panel1";
            this.splitVersions.Panel2.Controls.Add(this.versionsPanel);
            this.splitVersions.Panel2.MinSize = 100;
            this.splitVersions.Panel2.Text = "Panel2";
            this.splitVersions.Size = new System.Drawing.Size(600, 500);
            this.splitVersions.SplitterPosition = 189;
            this.splitVersions.TabIndex = 2;
            this.splitVersions.Text = "splitVersions";
            // 
            // splitProperties
            // 
            this.splitProperties.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            this.splitProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitProperties.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this.splitProperties.Location = new System.Drawing.Point(0, 0);
            this.splitProperties.Name = "splitProperties";
            this.splitProperties.Panel1.Controls.Add(this.filesPanel);
            this.splitProperties.Panel1.Text = "Panel1";
            this.splitProperties.Panel2.Controls.Add(this.propertiesPanel);
            this.splitProperties.Panel2.MinSize = PropertiesPanelMinWidth;
            this.splitProperties.Panel2.Text = "Panel2";
            this.splitProperties.Size = new System.Drawing.Size(600, 305);
            this.splitProperties.SplitterPosition = 310;
            this.splitProperties.TabIndex = 0;
            this.splitProperties.Text = "splitProperties";
            // 
            // filesPanel
            // 
            this.filesPanel.AllowDrop = true;
            this.filesPanel.BlankView = null;
            this.filesPanel.DelaySelection = false;
            this.filesPanel.DisplayedObject = null;
            this.filesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesPanel.HasBlank = true;
            this.filesPanel.Location = new System.Drawing.Point(0, 0);
            this.filesPanel.Name = "filesPanel";
            this.filesPanel.Size = new System.Drawing.Size(284, 305);
            this.filesPanel.TabIndex = 1;
            // 
            // propertiesPanel
            // 
            this.propertiesPanel.AutoScroll = true;
            this.propertiesPanel.BlankView = null;
            this.propertiesPanel.DisplayedObject = null;
            this.propertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertiesPanel.HasBlank = false;
            this.propertiesPanel.Location = new System.Drawing.Point(0, 0);
            this.propertiesPanel.Name = "propertiesPanel";
            this.propertiesPanel.Size = new System.Drawing.Size(310, 305);
            this.propertiesPanel.TabIndex = 2;
            // 
            // versionsPanel
            // 
            this.versionsPanel.BlankView = null;
            this.versionsPanel.DelaySelection = false;
            this.versionsPanel.DisplayedObject = null;
            this.versionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.versionsPanel.HasBlank = true;
            this.versionsPanel.Location = new System.Drawing.Point(0, 0);
            this.versionsPanel.Name = "versionsPanel";
            this.versionsPanel.Size = new System.Drawing.Size(600, 189);
            this.versionsPanel.TabIndex = 3;
            // 
            // FilesTab
            // 
            this.Controls.Add(this.pnlHolder);
            this.HasBlank = true;
            this.Name = "FilesTab";
            this.Size = new System.Drawing.Size(600, 500);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitVersions)).EndInit();
            this.splitVersions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitProperties)).EndInit();
            this.splitProperties.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
