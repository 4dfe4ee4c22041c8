/*
 * Shows the document sheafs attached to a task in a grid, with toolbar and context-menu buttons
 * that open the selected document's card or properties on a named tab. InitializeBars looks up the
 * bars and items by name from the bar manager and wires their handlers. It must run before
 * UpdateBarItemsStatusUnsafe or FireBarNeeded, since both use the fields it fills. DisplayData
 * binds the task's DocumentSheafs collection to the grid. Selection changes re-evaluate which
 * buttons are enabled, and the refresh button reloads the collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using log4net;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects.Interfaces;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace TalbeVia.SmartControls.TasksSmartControls
{
    /// <summary>
    /// Also serves as an export source by handing out the grid's own exportable adapter.
    /// </summary>
    public class TaskDocumentsTab : DocumentView, IExportableListOwner
    {
        private static readonly ILog __log = LogManager.GetLogger(typeof (TaskDocumentsTab));
        /// <summary>
        /// Created only outside design mode, with the form found at construction and this tab as
        /// owner.
        /// </summary>
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

        /// <summary>
        /// These names, together with PetitionerID, are the keys the bar manager resolves in
        /// InitializeBars.
        /// </summary>
        private const string barDocumentsName = "barDocumentsToolbar";
        private const string barButtonDocumentOpenName = "barButtonTaskDocumentOpen";
        private const string barButtonDocumentFilesOpenName = "barButtonTaskDocumentFilesOpen";
        private const string barButtonDocumentTasksOpenName = "barButtonTaskDocumentTasksOpen";
        private const string barButtonDocumentInstructionsOpenName = "barButtonTaskDocumentInstructionsOpen";
        private const string barButtonDocumentSheafsOpenName = "barButtonTaskDocumentSheafsOpen";
        private const string barButtonDocumentPropertiesOpenName = "barButtonTaskDocumentPropertiesOpen";
        private const string barButtonDocumentHistoryOpenName = "barButtonTaskDocumentHistoryOpen";
        private const string barButtonDocumentEDSOpenName = "barButtonTaskDocumentEDSOpen";
        private const string barButtonDocumentAccessLevelOpenName = "barButtonTaskDocumentAccessLevelOpen";
        private const string barButtonDocumentsRefreshName = "barButtonTaskDocumentsRefresh";
        private const string popupMenuDocumentsName = "popupMenuDocuments";

        private IBar barDocuments;
        private IBarItem barButtonDocumentOpen;
        private IBarItem barButtonDocumentFilesOpen;
        private IBarItem barButtonDocumentTasksOpen;
        private IBarItem barButtonDocumentInstructionsOpen;
        private IBarItem barButtonDocumentSheafsOpen;
        private IBarItem barButtonDocumentPropertiesOpen;
        private IBarItem barButtonDocumentHistoryOpen;
        private IBarItem barButtonDocumentEDSOpen;
        private IBarItem barButtonDocumentAccessLevelOpen;
        private IBarItem barButtonDocumentsRefresh;
        private PopupMenu popupMenuDocuments;

        public TaskDocumentsTab()
        {
            InitializeComponent();

            // These settings are applied before the design-mode check, so the designer sees them
            // too. The schema name replaces the null set in InitializeComponent.
            lgvDocuments.HasBlank = true;
            lgvDocuments.CurrentSchemaName = "TASKDOCUMENTSHEAF";
            lgvDocuments.AllowDrop = false;
            HasBlank = true;
            BlankView = lgvDocuments;

            // In the designer there is no export adapter and no grid event wiring.
            if (DesignMode)
                return;

            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);

            // Any selection change re-evaluates the buttons. Activating an item opens the document
            // card on its General tab, as the Open button does.
            lgvDocuments.SelectionChanged += lgvDocuments_SelectionChanged;
            lgvDocuments.ItemActivate += lgvDocuments_ItemActivate;
        }

        protected override string ListName
        {
            get { return "DOCUMENTSHEAFS"; }
        }

        public override string MenuCategoryName
        {
            get { return "categoryTasks"; }
        }

        protected override string LoadMode
        {
            get
            {
                // Logs at debug level on every read of the property.
                __log.Debug("Свойство LoadMode, get");
                return "List";
            }
        }

        protected override bool HasData
        {
            get { return true; }
        }

        /// <summary>
        /// The getter always returns this fixed resource key, whatever was passed to the setter and
        /// stored in the base.
        /// </summary>
        protected override string NoElementsText
        {
            get { return "lblNoDocTasks"; }
            set
            {
                base.NoElementsText = value;
            }
        }

        /// <summary>
        /// DisplayedObject must be a TaskInfo or the cast throws. The grid is rebound on every
        /// call, but the base display step runs only while DataDisplayed is false.
        /// </summary>
        protected override void DisplayData()
        {
            TaskInfo task = (TaskInfo) DisplayedObject;
            lgvDocuments.DisplayedObject = (IModifiableRuntimeObjectList) task.DocumentSheafs;
            if (!DataDisplayed)
                base.DisplayData();
        }

        /// <summary>
        /// Each call subscribes the handlers again, so the manager is expected to call this once
        /// per tab instance.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);

            barDocuments = manager.GetBar(PetitionerID, barDocumentsName);
            barButtonDocumentOpen = manager.GetBarItem(PetitionerID, barButtonDocumentOpenName);
            barButtonDocumentFilesOpen = manager.GetBarItem(PetitionerID, barButtonDocumentFilesOpenName);
            barButtonDocumentTasksOpen = manager.GetBarItem(PetitionerID, barButtonDocumentTasksOpenName);
            barButtonDocumentInstructionsOpen = manager.GetBarItem(PetitionerID, barButtonDocumentInstructionsOpenName);
            barButtonDocumentSheafsOpen = manager.GetBarItem(PetitionerID, barButtonDocumentSheafsOpenName);
            barButtonDocumentPropertiesOpen = manager.GetBarItem(PetitionerID, barButtonDocumentPropertiesOpenName);
            barButtonDocumentHistoryOpen = manager.GetBarItem(PetitionerID, barButtonDocumentHistoryOpenName);
            barButtonDocumentEDSOpen = manager.GetBarItem(PetitionerID, barButtonDocumentEDSOpenName);
            barButtonDocumentAccessLevelOpen = manager.GetBarItem(PetitionerID, barButtonDocumentAccessLevelOpenName);
            barButtonDocumentsRefresh = manager.GetBarItem(PetitionerID, barButtonDocumentsRefreshName);
            popupMenuDocuments = manager.GetBarPopupMenu(PetitionerID, popupMenuDocumentsName);

            barButtonDocumentOpen.ItemClick += barButtonDocumentOpen_ItemClick;
            barButtonDocumentFilesOpen.ItemClick += barButtonDocumentFilesOpen_ItemClick;
            barButtonDocumentTasksOpen.ItemClick += barButtonDocumentTasksOpen_ItemClick;
            barButtonDocumentInstructionsOpen.ItemClick += barButtonDocumentInstructionsOpen_ItemClick;
            barButtonDocumentSheafsOpen.ItemClick += barButtonDocumentSheafsOpen_ItemClick;
            barButtonDocumentPropertiesOpen.ItemClick += barButtonDocumentPropertiesOpen_ItemClick;
            barButtonDocumentHistoryOpen.ItemClick += barButtonDocumentHistoryOpen_ItemClick;
            barButtonDocumentEDSOpen.ItemClick += barButtonDocumentEDSOpen_ItemClick;
            barButtonDocumentAccessLevelOpen.ItemClick += barButtonDocumentAccessLevelOpen_ItemClick;
            barButtonDocumentsRefresh.ItemClick += barButtonDocumentsRefresh_ItemClick;
            popupMenuDocuments.BeforePopup += popupMenuDocuments_BeforePopup;

            // Attaches the context menu to the grid; popupMenuDocuments_BeforePopup then decides
            // per click whether it may open.
            manager.SetBarPopupMenuToGrid(lgvDocuments, popupMenuDocuments);
        }

        public override void MakeConfigNode(string parentObjectType, string parentID)
        {
            // For example, a parent type "TASK" gives the node "TASK_DOCUMENTSHEAFS". parentID is
            // not used.
            lgvDocuments.ConfigurationNode = parentObjectType + '_' + ListName;
        }

        protected override void UpdateBarItemsStatusUnsafe()
        {
            // A document counts as selected only when exactly one row is selected and that sheaf
            // has a document.
            Document document = GetSelectedDocument();

            bool documentSelected = (document != null);

            barButtonDocumentOpen.Enabled = documentSelected;
            barButtonDocumentFilesOpen.Enabled = documentSelected;
            barButtonDocumentTasksOpen.Enabled = documentSelected;
            barButtonDocumentInstructionsOpen.Enabled = documentSelected;
            barButtonDocumentSheafsOpen.Enabled = documentSelected;
            barButtonDocumentPropertiesOpen.Enabled = documentSelected;

            // History, EDS and access-level buttons copy the Properties button's state, so a
            // change to the Properties rule changes all four.
            barButtonDocumentHistoryOpen.Enabled =
                barButtonDocumentEDSOpen.Enabled =
                barButtonDocumentAccessLevelOpen.Enabled = barButtonDocumentPropertiesOpen.Enabled;

            // Refresh stays available even with an empty list or no selection.
            barButtonDocumentsRefresh.Enabled = true;
        }

        public override void FireBarNeeded()
        {
            // Passes this tab's own toolbar to the base overload.
            FireBarNeeded(barDocuments);
        }

        public override void FireBarNotNeeded()
        {
            FireBarNotNeeded(barDocuments);
        }

        private Document GetSelectedDocument()
        {
            // Multiple selection is allowed in the grid, so 0 or 2+ selected rows both yield null
            // here. A selected object that is not a TaskDocumentSheaf makes the cast throw.
            TaskDocumentSheaf taskDocument = (lgvDocuments.SelectedCount == 1) ? (TaskDocumentSheaf) lgvDocuments.SelectedObject : null;
            if (taskDocument == null)
                return null;

            return (Document) taskDocument.Document;
        }

        /// <summary>
        /// Runs the checks in order: no selection returns silently, then denied access, then
        /// deletion. A deleted document without access therefore reports the access error.
        /// </summary>
        private void OpenSelectedDocumentCardOnTab(string tabName)
        {
            Document document = GetSelectedDocument();
            if (document == null)
                return;

            if (!document.CheckAccessLevel())
            {
                ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                return;
            }

            if (document.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");
                return;
            }

            BaseView.WindowManager.OpenCardOnTab(document, tabName);
        }

        /// <summary>
        /// Unlike the card path, this does not check IsDeleted, so properties of a deleted document
        /// can still open once the access check passes.
        /// </summary>
        private void OpenSelectedDocumentPropertiesOnTab(string tabName)
        {
            Document document = GetSelectedDocument();
            if (document == null)
                return;

            if (!document.CheckAccessLevel())
            {
                ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                return;
            }

            BaseView.WindowManager.OpenPropertiesOnTab(document, tabName);
        }

        private void lgvDocuments_ItemActivate(object sender, EventArgs e)
        {
            OpenSelectedDocumentCardOnTab("tabPageGeneral");
        }

        private void lgvDocumentsListGridView_FocusChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatusUnsafe();
        }

        private void lgvDocuments_SelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatusUnsafe();
        }

        private void popupMenuDocuments_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cursor position is mapped into grid coordinates. The menu opens only over a row,
            // a row cell or the empty area below the rows. A right-click on a column header is
            // none of these, so e.Cancel is set.
            Point p = lgvDocuments.PointToClient(System.Windows.Forms.Cursor.Position);
            GridHitInfo hitInfo = lgvDocuments.Grid.CalcHitInfo(p);
            if (!hitInfo.InRow && !(hitInfo.InRowCell) && (hitInfo.HitTest != GridHitTest.EmptyRow))
                e.Cancel = true;
        }

        private void barButtonDocumentOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentCardOnTab("tabPageGeneral");
        }

        private void barButtonDocumentFilesOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentCardOnTab("tabPageFiles");
        }

        private void barButtonDocumentTasksOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentCardOnTab("tabPageTasks");
        }

        private void barButtonDocumentInstructionsOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentCardOnTab("tabPageInstructions");
        }

        private void barButtonDocumentSheafsOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentCardOnTab("tabPageSheafs");
        }

        private void barButtonDocumentPropertiesOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentPropertiesOnTab("tabPageGeneral");
        }

        private void barButtonDocumentHistoryOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentPropertiesOnTab("tabPageHistory");
        }

        private void barButtonDocumentEDSOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentPropertiesOnTab("tabPageEDS");
        }

        private void barButtonDocumentAccessLevelOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedDocumentPropertiesOnTab("tabPageAccessLevel");
        }

        private void barButtonDocumentsRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            // DisplayedObject must be a TaskInfo here too.
            TaskInfo task = (TaskInfo) DisplayedObject;

            var sheafs = task.DocumentSheafs;
            // The reload flag is set before EnsureMode is called with GroupAttributes.All, so the
            // collection is marked for reloading when its mode is ensured.
            sheafs.NeedsReload = true;
            sheafs.EnsureMode(GroupAttributes.All);

            // The grid is redrawn and the buttons re-evaluated because the previously selected row
            // may be gone after the reload.
            lgvDocuments.RefreshData();
            UpdateBarItemsStatusUnsafe();
        }

        #region Реализация IExportableListOwner

        /// <summary>
        /// Returns null when the grid field is not set. Otherwise the grid supplies its own
        /// adapter.
        /// </summary>
        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            get
            {
                var list = lgvDocuments;
                return (list == null) ? null : list.GetExportableAdapter();
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer container, then lets the base class dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built grid setup. The constructor afterwards overrides CurrentSchemaName and
        /// repeats HasBlank.
        /// </summary>
        private void InitializeComponent()
        {
            this.lgvDocuments = new TalbeVia.SmartControls.ObjectListGridView();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(665, 406);
            // 
            // lgvDocuments
            // 
            this.lgvDocuments.AllowCustomizeColumns = true;
            this.lgvDocuments.AllowFiltering = true;
            this.lgvDocuments.AllowFindPanel = true;
            this.lgvDocuments.AllowGrouping = false;
            this.lgvDocuments.AllowMultipleSelection = true;
            this.lgvDocuments.AllowSelectGroupRow = true;
            this.lgvDocuments.AllowSorting = true;
            this.lgvDocuments.BlankView = this.lgvDocuments;
            this.lgvDocuments.ColumnSettingsConfigNodeName = null;
            this.lgvDocuments.ConfigurationNode = null;
            this.lgvDocuments.ConfigurationNodePrefix = null;
            this.lgvDocuments.CurrentLoadModeName = "DefaultAttributesClient";
            this.lgvDocuments.CurrentSchemaName = null;
            this.lgvDocuments.DelaySelection = true;
            this.lgvDocuments.DisabledGroupBox = false;
            this.lgvDocuments.DisplayedGroupKey = new System.Guid("00000000-0000-0000-0000-000000000000");
            this.lgvDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lgvDocuments.Editable = false;
            this.lgvDocuments.ExtensionColumn = "Extension";
            this.lgvDocuments.FileMode = false;
            this.lgvDocuments.HasBlank = true;
            this.lgvDocuments.IsProcessChangingGroups = false;
            this.lgvDocuments.Location = new System.Drawing.Point(0, 0);
            this.lgvDocuments.Name = "lgvDocuments";
            this.lgvDocuments.NameColumn = "Name";
            this.lgvDocuments.NeedApplyFilters = true;
            this.lgvDocuments.NeedRestoreFocus = true;
            this.lgvDocuments.ObjectType = null;
            this.lgvDocuments.ParentVocabulary = null;
            this.lgvDocuments.RowFilter = "";
            this.lgvDocuments.ShowDeletedInstructions = false;
            this.lgvDocuments.ShowLogicalDeleted = false;
            this.lgvDocuments.Size = new System.Drawing.Size(665, 406);
            this.lgvDocuments.StatusBarVisible = false;
            this.lgvDocuments.TabIndex = 3;
            this.lgvDocuments.UseFilterParameterPanel = false;
            // 
            // TaskDocumentsTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lgvDocuments);
            this.Name = "TaskDocumentsTab";
            this.Size = new System.Drawing.Size(665, 406);
            this.Controls.SetChildIndex(this.lgvDocuments, 0);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Single grid that is both the list and the tab's blank view.
        /// </summary>
        private ObjectListGridView lgvDocuments;
        #endregion

    }
}
