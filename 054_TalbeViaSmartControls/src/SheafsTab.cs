/*
 * Shows the sheaf links of the displayed document in one of two stacked grids, with the selected
 * sheaf's comment in a read-only memo below them, and lets the user open, add, edit and delete
 * sheafs or create them by dragging documents onto the tab. grid is bound to DisplayedList and
 * chainGrid to the document's CHAINSHEAFS attribute, and two toolbar check buttons decide which
 * grid is visible. Every selection-based member (SelectedCount, SelectedObject, SelectedObjects,
 * SelectedSheaf, export adapter) reads whichever grid is visible. Bar item fields are assigned
 * only in InitializeBars, and UpdateBarItemsStatusUnsafe dereferences them. Adding by button and
 * by drag-drop both go through OpenNewSheaf, and every successful change ends in RefreshList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using TalbeVia.VisualControls.XtraGridUtils;
using log4net;

namespace TalbeVia.SmartControls
{
    public sealed class SheafsTab : DocumentView, IExportableListOwner, ISmartFormElement
    {
        /// <summary>
        /// One logger per declaring type; the Debug traces in DisplayData and LoadMode go through
        /// it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Built once in the constructor from FindForm() and this tab, and released in Dispose
        /// along with the designer components.
        /// </summary>
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

        /// <summary>
        /// Toolbar looked up in InitializeBars; FireBarNeeded and FireBarNotNeeded pass it to the
        /// base overloads so the toolbar is requested and released with this tab.
        /// </summary>
        private IBar barSheafs;

        #region Конструктор и деструктор

        /// <summary>
        /// Order matters here: InitializeComponent must create both grids before handlers are
        /// attached. The later property assignments override designer values for grid, which the
        /// designer sets to HasBlank false and CurrentSchemaName null.
        /// </summary>
        public SheafsTab()
        {
            InitializeComponent();
            InitDragDrop();
            // Both grids feed the same two handlers, so whichever grid is visible drives the
            // button states and the annotation memo. The designer also wires SelectedObjectChanged
            // to OnSelectionChanged, so one click can refresh them more than once.
            grid.FocusChanged += OnFocusChanged;
            grid.SelectionChanged += OnSelectionChanged;
            chainGrid.FocusChanged += OnFocusChanged;
            chainGrid.SelectionChanged += OnSelectionChanged;
            // These must follow InitializeComponent, which sets HasBlank to false and
            // CurrentSchemaName to null on grid.
            grid.HasBlank = true;
            grid.CurrentSchemaName = "DOCUMENTSHEAF";
            grid.AllowDrop = true;
            HasBlank = true;
            BlankView = grid;
            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true; base.Dispose always runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // UpdateAnnotation tests grid for null, so after this point it leaves the memo
                // alone.
                grid = null;
                if (components != null)
                    components.Dispose();

                _smartFormExportListAdapter.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Конструктор и деструктор

        #region Компоненты проектирования

        private System.ComponentModel.Container components = null;
        private Panel pnlHolder;

        private ObjectListGridView grid;
        private MemoEdit memoAnnotation;
        private ChainSheafGrid chainGrid;
        private Label lblComment;
        private SplitContainer splitContainer;

        /// <summary>
        /// The holder panel fills the tab and holds a horizontal split. Both grids dock Fill in the
        /// top panel and overlap, so their Visible flags decide which one shows. The bottom panel
        /// is fixed in size and holds the bold caption label and the read-only annotation memo.
        /// </summary>
        private void InitializeComponent()
        {
            pnlHolder = new Panel();
            splitContainer = new SplitContainer();
            grid = new ObjectListGridView();
            chainGrid = new ChainSheafGrid();
            lblComment = new Label();
            memoAnnotation = new MemoEdit();
            pnlHolder.SuspendLayout();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(memoAnnotation.Properties)).BeginInit();
            SuspendLayout();
            // 
            // pnlHolder
            // 
            pnlHolder.Controls.Add(splitContainer);
            pnlHolder.Dock = DockStyle.Fill;
            pnlHolder.Location = new Point(0, 0);
            pnlHolder.Name = "pnlHolder";
            pnlHolder.Size = new Size(544, 392);
            pnlHolder.TabIndex = 1;
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel2;
            splitContainer.Location = new Point(0, 0);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.Controls.Add(grid);
            splitContainer.Panel1.Controls.Add(chainGrid);
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.Controls.Add(lblComment);
            splitContainer.Panel2.Controls.Add(memoAnnotation);
            splitContainer.Size = new Size(544, 392);
            splitContainer.SplitterDistance = 300;
            splitContainer.TabIndex = 4;
            // 
            // grid
            // 
            grid.AllowFiltering = true;
            grid.AllowGrouping = true;
            grid.AllowMultipleSelection = true;
            grid.AllowSorting = true;
            grid.BlankView = null;
            grid.ConfigurationNode = null;
            grid.CurrentLoadModeName = "DefaultAttributesClient";
            grid.CurrentSchemaName = null;
            grid.DelaySelection = false;
            grid.DisabledGroupBox = false;
            grid.DisplayedObject = null;
            grid.Dock = DockStyle.Fill;
            grid.Editable = false;
            grid.ExtensionColumn = "";
            grid.FileMode = false;
            grid.HasBlank = false;
            grid.Location = new Point(0, 0);
            grid.Name = "grid";
            grid.NameColumn = "";
            grid.ObjectType = null;
            grid.RowFilter = "";
            grid.Size = new Size(544, 300);
            grid.TabIndex = 2;
            grid.UseFilterParameterPanel = false;
            grid.SelectedObjectChanged += OnSelectionChanged;
            grid.ItemActivate += OnSheafsActivate;
            // 
            // chainGrid
            // 
            chainGrid.AllowFiltering = false;
            chainGrid.AllowGrouping = true;
            chainGrid.AllowMultipleSelection = true;
            chainGrid.AllowSorting = true;
            chainGrid.BlankView = null;
            chainGrid.ConfigurationNode = null;
            chainGrid.CurrentLoadModeName = "DefaultAttributesClient";
            chainGrid.CurrentSchemaName = null;
            chainGrid.DelaySelection = true;
            chainGrid.DisabledGroupBox = false;
            chainGrid.DisplayedObject = null;
            chainGrid.Dock = DockStyle.Fill;
            chainGrid.Editable = false;
            chainGrid.ExtensionColumn = "Extension";
            chainGrid.FileMode = false;
            chainGrid.HasBlank = false;
            chainGrid.Location = new Point(0, 0);
            chainGrid.Name = "chainGrid";
            chainGrid.NameColumn = "Name";
            chainGrid.ObjectType = null;
            chainGrid.RowFilter = "";
            chainGrid.Size = new Size(544, 300);
            chainGrid.TabIndex = 3;
            chainGrid.UseFilterParameterPanel = false;
            chainGrid.SelectedObjectChanged += OnSelectionChanged;
            chainGrid.ItemActivate += OnSheafsActivate;
            // 
            // lblComment
            // 
            lblComment.Dock = DockStyle.Top;
            lblComment.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lblComment.Location = new Point(0, 0);
            lblComment.Name = "lblComment";
            lblComment.Size = new Size(544, 13);
            lblComment.TabIndex = 6;
            lblComment.Text = "lblComment";
            // 
            // memoAnnotation
            // 
            memoAnnotation.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                                                    | AnchorStyles.Left)
                                                   | AnchorStyles.Right);
            memoAnnotation.EditValue = "";
            memoAnnotation.Location = new Point(0, 16);
            memoAnnotation.Name = "memoAnnotation";
            memoAnnotation.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            memoAnnotation.Properties.ReadOnly = true;
            memoAnnotation.Properties.ScrollBars = ScrollBars.None;
            memoAnnotation.Size = new Size(544, 72);
            memoAnnotation.TabIndex = 4;
            // 
            // SheafsTab
            // 
            AllowDrop = true;
            Controls.Add(pnlHolder);
            Name = "SheafsTab";
            Size = new Size(544, 392);
            Load += SheafsTab_Load;
            Resize += OnResizeTab;
            Controls.SetChildIndex(pnlHolder, 0);
            pnlHolder.ResumeLayout(false);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(memoAnnotation.Properties)).EndInit();
            ResumeLayout(false);
        }

        #endregion Компоненты проектирования

        /// <summary>
        /// Binds the grids before base.DisplayData runs. The no-elements stub text comes from
        /// resource group "FormsGroup" under the key from NoElementsText. Focus moves to grid only
        /// when the base reports DataDisplayed.
        /// </summary>
        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");
            if (DisplayedList != null)
            {
                grid.DisplayedObject = DisplayedList;
                // chainGrid is fed from the displayed document's CHAINSHEAFS attribute rather than
                // a list. This happens only when DisplayedList is set, so both grids are rebound
                // together.
                chainGrid.DisplayedObject = DisplayedDocument["CHAINSHEAFS"];
            }
            // Reasserted on every display so the blank state stays enabled after each rebind.
            HasBlank = true;
            grid.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
            base.DisplayData();

            if (DataDisplayed)
                grid.Focus();
        }

        #region Описание скомпонованных элементов управления формы

        /// <summary>
        /// Selection and focus changes (below) do the same refresh: button states first, then the
        /// annotation text.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatus();
            UpdateAnnotation();
        }

        private void OnFocusChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatus();
            UpdateAnnotation();
        }

        /// <summary>
        /// Skipped while the hosting form is minimized, when the control sizes collapse. Otherwise,
        /// if grid is shorter than the split container's minimum height, the splitter distance is
        /// recomputed from the tab and container heights, and grid is resized to match.
        /// </summary>
        private void OnResizeTab(object sender, EventArgs e)
        {
            var form = TopLevelControl as Form;
            if (form != null && form.WindowState == FormWindowState.Minimized)
                return;

            if (grid.Height < splitContainer.MinimumSize.Height)
            {
                splitContainer.SplitterDistance = Height - splitContainer.MinimumSize.Height - splitContainer.Height;
                grid.Height = splitContainer.SplitterDistance;
            }
        }

        /// <summary>
        /// Names of bar items, bar and popup menu resolved through the bar manager with
        /// PetitionerID in InitializeBars; each name is looked up there once.
        /// </summary>
        private const string OpenButton = "barButtonSheafsTabOpen";
        private const string PropertiesButton = "barButtonSheafsTabProperties";
        private const string EDSButton = "barButtonSheafsTabEDS";
        private const string HistoryButton = "barButtonSheafsTabHistory";
        private const string AccessButton = "barButtonSheafsTabAccess";
        private const string AddButton = "barButtonSheafsTabAdd";
        private const string DeleteButton = "barButtonSheafsTabDelete";
        private const string EditButton = "barButtonSheafsTabEdit";
        private const string MenuSheafs = "popupMenuSheafs";
        private const string ChainCheck = "barButtonSheafsTabChain";
        private const string ChainAllCheck = "barButtonSheafsTabAllChain";
        private const string FilesButton = "barButtonSheafsTabFiles";
        private const string OpenFilesButton = "barButtonSheafsTabOpenFiles";
        private const string OpenInstructionsButton = "barButtonSheafsTabOpenInstructions";
        private const string OpenSheafsButton = "barButtonSheafsTabOpenSheafs";
        private const string OpenTaskButton = "barButtonSheafsTabOpenTask";
        private const string OpenFilesBarButton = "barButtonSheafsTabOpenFiles2";

        /// <summary>
        /// All assigned only in InitializeBars; any status update before that would dereference
        /// null.
        /// </summary>
        private IBarItem ButtonOpenButton;
        private IBarItem ButtonProperties;
        private IBarItem ButtonEDS;
        private IBarItem ButtonAccess;
        private IBarItem ButtonHistory;
        private IBarItem ButtonAddButton;
        private IBarItem ButtonDeleteButton;
        private IBarItem ButtonEditButton;
        private PopupMenu PopupMenuSheafs;
        private IBarItem CheckChainButton;
        private IBarItem CheckAllChainButton;
        private SubBarItem PopupFiles;
        private IBarItem ButtonOpenFiles;
        private IBarItem BarButtonOpenFiles;
        private IBarItem BarButtonOpenSheafs;
        private IBarItem ButtonOpenInstructions;
        private IBarItem ButtonOpenTask;

        /// <summary>
        /// Prefers grid when it is visible and has rows, and otherwise falls back to chainGrid even
        /// if chainGrid is hidden. For example, with grid visible but empty, the count comes from
        /// chainGrid.
        /// </summary>
        public override int SelectedCount
        {
            get
            {
                if (grid.Visible && grid.Count != 0)
                    return grid.SelectedCount;

                return chainGrid.SelectedCount;
            }
        }

        /// <summary>
        /// Resolves each bar item by name and wires its click handler. Both check buttons rebuild
        /// grid visibility through UpdateGridView. One popup menu is attached to both grids, and
        /// BeforePopup decides whether it opens.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);

            barSheafs = manager.GetBar(PetitionerID, "barSheafsToolbar");

            ButtonOpenButton = manager.GetBarItem(PetitionerID, OpenButton);
            ButtonOpenButton.ItemClick += OnSheafsButtonOpen;
            ButtonProperties = manager.GetBarItem(PetitionerID, PropertiesButton);
            ButtonProperties.ItemClick += OnOpenProperties;
            ButtonEDS = manager.GetBarItem(PetitionerID, EDSButton);
            ButtonEDS.ItemClick += OnOpenEDS;
            ButtonHistory = manager.GetBarItem(PetitionerID, HistoryButton);
            ButtonHistory.ItemClick += OnOpenHistory;
            ButtonAccess = manager.GetBarItem(PetitionerID, AccessButton);
            ButtonAccess.ItemClick += OnOpenAccess;

            ButtonAddButton = manager.GetBarItem(PetitionerID, AddButton);
            ButtonAddButton.ItemClick += OnAddButton;
            ButtonDeleteButton = manager.GetBarItem(PetitionerID, DeleteButton);
            ButtonDeleteButton.ItemClick += OnDeleteButton;
            ButtonEditButton = manager.GetBarItem(PetitionerID, EditButton);
            ButtonEditButton.ItemClick += OnEditButton;

            CheckChainButton = manager.GetBarItem(PetitionerID, ChainCheck);
            CheckChainButton.ItemClick += (sender, e) => UpdateGridView();
            // Starts checked so the toggle agrees with grid, which is visible by default;
            // UpdateGridView copies this Checked value into grid.Visible.
            CheckChainButton.Checked = true;

            CheckAllChainButton = manager.GetBarItem(PetitionerID, ChainAllCheck);
            CheckAllChainButton.ItemClick += (sender, e) => UpdateGridView();

            // The hard cast throws InvalidCastException if the item named by FilesButton is not a
            // SubBarItem; PopupFiles_Popup rebuilds its links each time it opens.
            PopupFiles = (SubBarItem)manager.GetBarItem(PetitionerID, FilesButton);
            PopupFiles.Popup += PopupFiles_Popup;

            ButtonOpenFiles = manager.GetBarItem(PetitionerID, OpenFilesButton);
            // Two separate items, one in the popup and one on the bar, both open the selected
            // document's Files tab.
            ButtonOpenFiles.ItemClick += (s, e) => OpenDocument("tabPageFiles");

            BarButtonOpenFiles = manager.GetBarItem(PetitionerID, OpenFilesBarButton);
            BarButtonOpenFiles.ItemClick += (s, e) => OpenDocument("tabPageFiles");

            ButtonOpenInstructions = manager.GetBarItem(PetitionerID, OpenInstructionsButton);
            ButtonOpenInstructions.ItemClick += (s, e) => OpenDocument("tabPageInstructions");

            ButtonOpenTask = manager.GetBarItem(PetitionerID, OpenTaskButton);
            ButtonOpenTask.ItemClick += (s, e) => OpenDocument("tabPageTasks");

            BarButtonOpenSheafs = manager.GetBarItem(PetitionerID, OpenSheafsButton);
            BarButtonOpenSheafs.ItemClick += (s, e) => OpenDocument("tabPageSheafs");

            PopupMenuSheafs = manager.GetBarPopupMenu(PetitionerID, MenuSheafs);
            // The same menu serves both grids, so hit-testing in BeforePopup must check whichever
            // grid is visible.
            manager.SetBarPopupMenu(grid, PopupMenuSheafs);
            manager.SetBarPopupMenu(chainGrid, PopupMenuSheafs);
            PopupMenuSheafs.BeforePopup += PopupMenuSheafs_BeforePopup;
        }

        public override string MenuCategoryName
        {
            get { return "categorySheafs"; }
        }

        /// <summary>
        /// Hit-tests the cursor against the visible grid. The menu is cancelled unless the cursor
        /// is on a row, on a row cell, or in the empty area below the rows.
        /// </summary>
        private void PopupMenuSheafs_BeforePopup(object sender, CancelEventArgs e)
        {
            GridHitInfo hi;
            if (grid.Visible)
                hi = grid.Grid.CalcHitInfo(grid.Grid.GridControl.PointToClient(Cursor.Position));
            else
                hi = chainGrid.Grid.CalcHitInfo(chainGrid.Grid.GridControl.PointToClient(Cursor.Position));
            if (!hi.InRow && !hi.InRowCell && hi.HitTest != GridHitTest.EmptyRow)
                e.Cancel = true;
        }

        /// <summary>
        /// Both overrides forward the sheaf toolbar to the base class.
        /// </summary>
        public override void FireBarNeeded()
        {
            FireBarNeeded(barSheafs);
        }

        public override void FireBarNotNeeded()
        {
            FireBarNotNeeded(barSheafs);
        }

        /// <summary>
        /// Single-target actions need exactly one selected row, and Delete needs at least one. For
        /// example, with 3 rows selected, only Delete stays enabled here. The Instructions and
        /// Sheafs tab openers are also disabled when the displayed document is logically deleted.
        /// The Add button is not touched here.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            int count = SelectedCount;
            bool deleted = DisplayedDocument != null && DisplayedDocument.IsLogicalDeleted;
            ButtonEditButton.Enabled = count == 1;
            ButtonDeleteButton.Enabled = count >= 1;
            ButtonOpenButton.Enabled = count == 1;
            ButtonProperties.Enabled = count == 1;
            // EDS, History and Access follow the Properties state, because all four open the same
            // properties window on different tabs.
            ButtonEDS.Enabled = ButtonProperties.Enabled;
            ButtonHistory.Enabled = ButtonProperties.Enabled;
            ButtonAccess.Enabled = ButtonProperties.Enabled;
            memoAnnotation.Enabled = count == 1;
            PopupFiles.Enabled = count == 1;
            BarButtonOpenFiles.Enabled = count == 1;
            ButtonOpenInstructions.Enabled = count == 1 && !deleted;
            BarButtonOpenSheafs.Enabled = count == 1 && !deleted;
            // Visibility is recomputed from the "TasksEnabled" option on every status update, so
            // changing the option takes effect at the next selection change.
            ButtonOpenTask.Visibility = Options.GetBool("TasksEnabled")
                ? BarItemVisibility.Always
                : BarItemVisibility.Never;
            ButtonOpenTask.Enabled = count == 1;
        }
        #endregion Описание скомпонованных элементов управления формы

        #region DragDrop

        /// <summary>
        /// Lets the no-elements stub accept drops, so documents can be dragged in while the list is
        /// empty.
        /// </summary>
        private void InitDragDrop()
        {
            NoElementsStub.AllowDrop = true;
        }

        #endregion DragDrop

        #region Реализация абстрактных и виртуальных методов UserControlBase

        /// <summary>
        /// Fixed load mode name "Sheafs" for the base class; each read is traced in the debug log.
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                log.Debug("Свойство LoadMode, get");
                return "Sheafs";
            }
        }

        /// <summary>
        /// The holder panel, with both grids and the annotation area, is the data control handed to
        /// the base class.
        /// </summary>
        protected override Control ListDataControl
        {
            get { return pnlHolder; }
        }

        /// <summary>
        /// The getter always returns the resource key "lblNoSheafs", which DisplayData resolves
        /// against "FormsGroup".
        /// </summary>
        protected override string NoElementsText
        {
            get { return "lblNoSheafs"; }
            set { base.NoElementsText = value; }
        }

        /// <summary>
        /// "SHEAFS" also forms the suffix of the grid configuration node built in MakeConfigNode.
        /// </summary>
        protected override string ListName
        {
            get { return "SHEAFS"; }
        }
        #endregion Реализация абстрактных и виртуальных методов UserControlBase

        /// <summary>
        /// Reads from the visible grid only, and the as-cast yields null when nothing is selected
        /// or the object is not a DocumentSheaf.
        /// </summary>
        public override IDocumentViewDocument SelectedObject
        {
            get
            {
                var sheaf = grid.Visible
                    ? grid.SelectedObject as DocumentSheaf
                    : chainGrid.SelectedObject as DocumentSheaf;
                return sheaf;
            }
        }

        /// <summary>
        /// Read from the visible grid; OnDeleteButton enumerates it twice, once for the rights
        /// check and once for deletion.
        /// </summary>
        public IEnumerable<IDocumentViewDocument> SelectedObjects
        {
            get { return grid.Visible ? grid.SelectedObjects : chainGrid.SelectedObjects; }
        }

        /// <summary>
        /// Hooks the parent form's KeyDown for the Insert shortcut. Without a parent form at load
        /// time there is no shortcut. A form sees keys typed in child controls only when its
        /// KeyPreview is true.
        /// </summary>
        private void SheafsTab_Load(object sender, EventArgs e)
        {
            if (ParentForm != null)
                ParentForm.KeyDown += ParentForm_KeyDown;
        }

        /// <summary>
        /// Hidden tabs ignore the key, so only the visible sheaf tab reacts. Insert adds a sheaf
        /// only while the Add button is enabled.
        /// </summary>
        private void ParentForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!Visible)
                return;
            if (e.KeyCode == Keys.Insert)
                if (ButtonAddButton.Enabled)
                    AddSheaf();
        }

        private void OnSheafsButtonOpen(object sender, ItemClickEventArgs e)
        {
            OpenDocument();
        }

        /// <summary>
        /// The four properties buttons differ only by tab name; "tabPageGeneral" opens the plain
        /// properties window and the others open it on that tab.
        /// </summary>
        private void OnOpenProperties(object sender, ItemClickEventArgs e)
        {
            OpenProperties("tabPageGeneral");
        }

        private void OnOpenEDS(object sender, ItemClickEventArgs e)
        {
            OpenProperties("tabPageEDS");
        }

        private void OnOpenHistory(object sender, ItemClickEventArgs e)
        {
            OpenProperties("tabPageHistory");
        }

        private void OnOpenAccess(object sender, ItemClickEventArgs e)
        {
            OpenProperties("tabPageAccessLevel");
        }

        /// <summary>
        /// Activating a row in either grid opens the selected sheaf's target document card, the
        /// same as the Open button.
        /// </summary>
        private void OnSheafsActivate(object sender, EventArgs e)
        {
            OpenDocument();
        }

        /// <summary>
        /// Loads the selected document's FILES before rebuilding. It keeps the popup's last link,
        /// clears the popup, adds one button per file and then re-adds the kept link in a new
        /// group. The popup needs at least one existing link, since index Count-1 is read first.
        /// </summary>
        private void PopupFiles_Popup(object sender, EventArgs e)
        {
            Document doc = GetSelectedDocument();
            doc.LoadGeneric(GroupAttributes.WorkFiles, new[] {"FILES"});

            // Saved before Clear so the fixed trailing item survives every rebuild instead of
            // being lost.
            BarItem link = PopupFiles.ItemLinks[PopupFiles.ItemLinks.Count - 1].Item;
            PopupFiles.ItemLinks.Clear();

            foreach (IFile file in doc.Files)
            {
                // Captions longer than 30 characters are cut. For example, a 42-character name
                // becomes its first 30 characters plus "...", 33 in all. The icon comes from the
                // "FileGroup" image set keyed by extension, and the file is kept in Tag for
                // OnOpenFile.
                var fileItem = new BarButtonItem
                {
                    Caption = file.FullName.Length <= 30
                        ? file.FullName
                        : file.FullName.Substring(0, 30) + "...",
                    ImageIndex = ImageManager.Instance["FileGroup", file.Extension],
                    Tag = file
                };
                var barFileItem = fileItem;

                barFileItem.ItemClick += OnOpenFile;
                PopupFiles.ItemLinks.Add(barFileItem);
            }

            PopupFiles.ItemLinks.Add(link, true);
        }

        private void OnEditButton(object sender, ItemClickEventArgs e)
        {
            OpenSheaf();
        }

        /// <summary>
        /// Opens the new-sheaf dialog with no preset document and no multi-item flag. Only on OK
        /// does it reload the list and try to select the new row in grid.
        /// </summary>
        private void AddSheaf()
        {
            DocumentSheaf sheaf;

            if (OpenNewSheaf(null, false, out sheaf).DialogResult == DialogResult.OK)
            {
                RefreshList();
                if (sheaf != null)
                    grid.TrySelectObjectRow(sheaf, true);
            }
        }

        private void OnAddButton(object sender, ItemClickEventArgs e)
        {
            AddSheaf();
        }

        /// <summary>
        /// Rights are checked for every selected sheaf first, passing whether the displayed
        /// document is that sheaf's parent, so a single failure cancels the whole deletion before
        /// any question is asked. After confirmation each sheaf is deleted independently, and the
        /// list is refreshed even when some deletions failed.
        /// </summary>
        private void OnDeleteButton(object sender, ItemClickEventArgs e)
        {
            IEnumerable<IDocumentViewDocument> items = SelectedObjects;
            bool rightsCheck = true;
            foreach (IDocumentViewDocument item in items)
            {
                var ds = item as DocumentSheaf;
                if (ds != null && !ds.CheckSheafRight(DisplayedDocument == ds.ParentDocument))
                {
                    rightsCheck = false;
                    break;
                }
            }

            if (!rightsCheck)
            {
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errSheafNoRightDelete");
                return;
            }

            // More than one selected item switches to the plural confirmation text.
            var m = items.Count() > 1 ? "txtDeleteSheafs" : "txtDeleteSheaf";

            if (ResourceMessageBox.ShowQuestion(this, m, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                int locks = 0;
                foreach (IDocumentViewDocument item in items)
                {
                    var doc = item as DocumentSheaf;
                    if (doc != null)
                        try
                        {
                            doc.DeleteObject();
                        }
                        catch (TalbeVia.BusinessObjects.Interfaces.Exceptions.DeleteLockedObjectException)
                        {
                            locks++;
                        }
                }

                if (locks > 0)
                    ResourceMessageBox.ShowError(this, "errUnableToDeleteLockedDocumentSheafs");

                RefreshList();
            }
        }

        /// <summary>
        /// The file comes from the Tag set in PopupFiles_Popup and is opened with the selected
        /// sheaf's target document as context.
        /// </summary>
        private void OnOpenFile(object sender, ItemClickEventArgs e)
        {
            Document doc = GetSelectedDocument();
            var file = CommonUtils.Cast<IFileSource>(e.Item.Tag);
            WindowManager.OpenFiles(this, new[] {file}, doc);
        }

        /// <summary>
        /// Copies both toggle states into grid visibility, so both grids, one or neither may be
        /// visible. It then updates button states directly and refreshes the annotation.
        /// </summary>
        private void UpdateGridView()
        {
            grid.Visible = CheckChainButton.Checked;
            chainGrid.Visible = CheckAllChainButton.Checked;
            UpdateBarItemsStatusUnsafe();
            UpdateAnnotation();
        }

        /// <summary>
        /// Shows the Comments attribute of the single selected sheaf from the visible grid. With
        /// zero selected rows the text is cleared. With several selected rows the previous text is
        /// left in place, and the status update disables the memo.
        /// </summary>
        private void UpdateAnnotation()
        {
            if (grid != null)
            {
                if (grid.Visible)
                {
                    if (grid.SelectedObject != null && SelectedCount == 1)
                        memoAnnotation.Text =
                            ((DocumentSheaf)grid.SelectedObject).Attributes.GetString("Comments");
                }
                else
                {
                    if (chainGrid.Count != 0 && chainGrid.SelectedObject != null && SelectedCount == 1)
                        memoAnnotation.Text =
                            ((DocumentSheaf)chainGrid.SelectedObject).Attributes.GetString("Comments");
                }
                if (SelectedCount == 0)
                    memoAnnotation.Text = string.Empty;
            }
        }

        /// <summary>
        /// Checks access before the deletion state, so a user without access sees the access error
        /// even for a deleted document. Only then is the card opened.
        /// </summary>
        private void OpenDocument()
        {
            Document doc = GetSelectedDocument();
            if (!doc.CheckAccessLevel())
            {
                ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                return;
            }
            if (doc.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");
                return;
            }
            WindowManager.OpenCard(doc);
        }

        /// <summary>
        /// Same two checks as OpenDocument, but the card opens directly on its Files tab.
        /// </summary>
        private void OpenDocumentFiles()
        {
            Document doc = GetSelectedDocument();
            if (!doc.CheckAccessLevel())
            {
                ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                return;
            }
            if (doc.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");
                return;
            }
            WindowManager.OpenCardOnTab(doc, "tabPageFiles");
        }

        /// <summary>
        /// Unlike the parameterless overload, this returns silently when no sheaf is selected.
        /// </summary>
        private void OpenDocument(string tabName)
        {
            if (SelectedSheaf != null)
            {
                Document doc = GetSelectedDocument();
                if (!doc.CheckAccessLevel())
                {
                    ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                    return;
                }
                if (doc.IsDeleted())
                {
                    ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");
                    return;
                }
                WindowManager.OpenCardOnTab(doc, tabName);
            }
        }

        /// <summary>
        /// Takes grid's selection when grid is visible and has one, and otherwise falls back to
        /// chainGrid even when chainGrid is hidden. The hard casts throw if a selected row is not a
        /// DocumentSheaf.
        /// </summary>
        private DocumentSheaf SelectedSheaf
        {
            get
            {
                if (grid.Visible && grid.SelectedObject != null)
                    return (DocumentSheaf)grid.SelectedObject;
                if (chainGrid.SelectedObject != null)
                    return (DocumentSheaf)chainGrid.SelectedObject;
                return null;
            }
        }

        /// <summary>
        /// Returns null without a selection. Otherwise it reloads the sheaf when it reports changed
        /// documents, then resolves the target document by the displayed document's UID. The
        /// parameterless openers dereference the result, relying on their buttons being enabled
        /// only for one selected row.
        /// </summary>
        private Document GetSelectedDocument()
        {
            if (SelectedSheaf == null)
                return null;
            if (SelectedSheaf.HasChangedDocuments())
                SelectedSheaf.LoadGeneric();
            return SelectedSheaf.GetTargetDocument(DisplayedDocument.UID);
        }

        /// <summary>
        /// Resolves the target by the UID of the list's container rather than DisplayedDocument,
        /// and checks only access, not deletion, before opening properties.
        /// </summary>
        private void OpenProperties(string tabName)
        {
            if (SelectedSheaf != null)
            {
                var doc = SelectedSheaf.GetTargetDocument(DisplayedList.Container.UID);
                if (!doc.CheckAccessLevel())
                {
                    ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                    return;
                }
                if (tabName == "tabPageGeneral")
                    WindowManager.OpenProperties(SelectedSheaf.GetTargetDocument(DisplayedList.Container.UID));
                else
                    WindowManager.OpenPropertiesOnTab(
                        SelectedSheaf.GetTargetDocument(DisplayedList.Container.UID),
                        tabName);
            }
        }

        /// <summary>
        /// Stops quietly when no sheaf is selected or CheckSheafTypes fails, and warns when the
        /// displayed document denies edit rights. The displayed document is passed as the child and
        /// the target, loaded with sheaf and history attributes, as the parent. The list is
        /// reloaded only on OK.
        /// </summary>
        private void OpenSheaf()
        {
            if (SelectedSheaf == null)
                return;

            if (!DocumentSheaf.CheckSheafTypes(new WindowInfo(this)))
                return;

            if (!DocumentSheaf.CheckSheafRight(DisplayedDocument))
            {
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errSheafNoRightEdit");
                return;
            }

            var childDocument = DisplayedDocument;
            var parentDocument = SelectedSheaf.GetTargetDocument(DisplayedDocument.UID,
                GroupAttributes.SheafAndHistory);

            var ret = WindowManager.OpenSheafEditDialog(this, childDocument, SelectedSheaf, parentDocument, false);
            if (ret.DialogResult == DialogResult.OK)
                RefreshList();
        }

        /// <summary>
        /// Создать новый лист согласования приложения
        /// </summary>
        private DialogFormResult<ISheafView> OpenNewSheaf(Document childDoc, bool fl, out DocumentSheaf sheaf)
        {
            // Returns Abort when sheaf types or rights fail, which stops the drag-drop loop. It
            // returns Cancel with a null sheaf when the list does not create a DocumentSheaf, and
            // otherwise returns the dialog's own result. fl is forwarded unchanged to the dialog;
            // drag-drop sets it to true for every item but the last.
            var list = DisplayedList as IModifiableList;
            if (list == null)
                log.Error("Метод OpenNewSheaf, родительский список пуст");

            if (!DocumentSheaf.CheckSheafTypes(new WindowInfo(this)))
            {
                sheaf = null;
                return new DialogFormResult<ISheafView>(DialogResult.Abort);
            }

            if (!DocumentSheaf.CheckSheafRight(DisplayedDocument))
            {
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errSheafNoRightCreate");
                sheaf = null;
                return new DialogFormResult<ISheafView>(DialogResult.Abort);
            }

            sheaf = list.CreateNewObject() as DocumentSheaf;

            if (sheaf != null)
            {
                DialogFormResult<ISheafView> ret = WindowManager.OpenSheafEditDialog(this, DisplayedDocument, sheaf, childDoc, fl);

                // A cancelled dialog removes the new, unsaved object from the list so it does not
                // stay as a phantom row; other results keep it.
                if (ret.DialogResult == DialogResult.Cancel)
                {
                    var mlist = list as ModifiableObjectList;
                    if (mlist != null)
                        mlist.RemoveObject(sheaf);
                }

                return ret;
            }

            return new DialogFormResult<ISheafView>(DialogResult.Cancel);


        }

        /// <summary>
        /// Clearing DisplayedObject before RefreshSheafs and rebinding forces grid to reload from
        /// the refreshed list. NeedRestoreFocus is set first so the focused row can come back.
        /// chainGrid is not rebound here.
        /// </summary>
        public void RefreshList()
        {
            grid.NeedRestoreFocus = true;
            grid.DisplayedObject = null;
            DisplayedDocument.RefreshSheafs();
            grid.DisplayedObject = DisplayedList;
            UpdateAnnotation();
        }

        /// <summary>
        /// For example, ParentObjectType "X" gives the configuration node "X_SHEAFS".
        /// </summary>
        public override void MakeConfigNode(string ParentObjectType, string ParentID)
        {
            grid.ConfigurationNode = ParentObjectType + '_' + ListName;
        }

        /// <summary>
        /// Only a non-empty array of business objects of one runtime type is considered; mixed
        /// types return without changing the effect. Any logically deleted document sets the effect
        /// to None. When the first object is a Standard document, the effect becomes Copy with the
        /// create-from-document cursor.
        /// </summary>
        protected override void OnDataDragOver(DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.Serializable) is not IBusinessObject[] objs || objs.Length == 0)
                return;

            IBusinessObject obj = objs[0];

            // факт драга на закладку приложений
            Type objType = obj.GetType();

            // - только одного типа
            foreach (IBusinessObject o in objs)
            {
                if (o.GetType() != objType)
                    return;

                if (o is IDocument document && document.IsLogicalDeleted)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            if (Document.IsDocumentOfType(obj, DocumentType.Standard))
            {
                e.Effect = DragDropEffects.Copy;
                Cursor.Current = TalbeVia.BusinessObjects.Utils.Cursors.CreateDocumentFromDocument;
            }
        }

        /// <summary>
        /// Same single-type rule as the drag-over check, without the logical-deletion test, since
        /// the drop handler skips that case on its own.
        /// </summary>
        private bool ValidateDragDropData(IBusinessObject[] busObjs)
        {
            if (busObjs == null)
                return false;
            if (busObjs.Length == 0)
                return false;

            //факт драга на страницу приложений
            Type objType = busObjs[0].GetType();

            //только одного типа
            foreach (IBusinessObject bo in busObjs)
                if (bo.GetType() != objType)
                    return false;

            return true;
        }

        /// <summary>
        /// The four locals carry settings from the first accepted dialog. Until a dialog returns OK
        /// with ApplyCommentType set, each dropped document gets its own dialog. After that, the
        /// rest are created silently with the same type, comment and direction. For example, with
        /// A, B and C dropped, A's dialog gets fl true (1+1 != 3); if it returns OK with apply set,
        /// B and C are created without dialogs.
        /// </summary>
        protected override void OnDataDragDrop(DragEventArgs e)
        {
            var needApplyCommentType = false;
            var sheafType = Guid.Empty;
            var comment = string.Empty;
            var mainDocumentIsParent = false;

            DocumentSheaf sheaf = null;

            var busObjs = e.Data.GetData(DataFormats.Serializable) as IBusinessObject[];

            if (!ValidateDragDropData(busObjs))
            {
                return;
            }

            IBusinessObject firstObject = busObjs[0];

            if (Document.IsDocumentOfType(firstObject, DocumentType.Standard)) // факт драга на закладку приложений
            {
                int busObjsLength = busObjs.Length;

                // Проходим по каждому выбранному документу для вставки его как приложения
                for (var i = 0; i < busObjsLength; i++)
                {
                    var objI = busObjs[i] as Document;

                    // Linking the displayed document to itself is skipped. The warning appears
                    // only while dialogs are still being shown.
                    if (objI.Equals(DisplayedObject))
                    {
                        if (!needApplyCommentType)
                            ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errSheafCoincide");
                        continue;
                    }

                    if (!needApplyCommentType)
                    {
                        // fl is true for every item except the last, so the dialog knows more
                        // documents follow.
                        var ret = OpenNewSheaf(objI, (i + 1 != busObjsLength), out sheaf);
                        if (ret.DialogResult == DialogResult.OK)
                        {
                            // Once ApplyCommentType is true, every remaining iteration bypasses
                            // the dialog.
                            needApplyCommentType = ret.FormResult.ApplyCommentType;
                            sheafType = ret.FormResult.SheafType;
                            comment = ret.FormResult.Comment;
                            mainDocumentIsParent = ret.FormResult.IsMainDocumentParent;
                        }
                        else if (ret.DialogResult == DialogResult.Abort)
                            break;
                        else if ((ret.DialogResult == DialogResult.Cancel) && (i + 1 != busObjsLength))
                        {
                            // Cancelling any item but the last asks whether to stop; answering No
                            // continues with the next document.
                            if (ResourceMessageBox.ShowQuestion(this, "errStopSheafAdding", MessageBoxButtons.YesNo) ==
                                DialogResult.Yes)
                                break;
                        }

                        continue;
                    }

                    // Создание объекта приложения без диалоговых окон
                    IEntity iEntity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity("DOCUMENTSHEAF");
                    var sheafNoDialog
                        = (DocumentSheaf)(DisplayedObject as Document).CreateNewObject("SHEAFS", iEntity);
                    sheafNoDialog.Attributes["SheafTypeID"] = sheafType;
                    sheafNoDialog.Attributes["Comments"] = comment;

                    // Direction follows the first dialog's choice: either the displayed document
                    // is the parent and the dropped one the child, or the reverse.
                    if (mainDocumentIsParent)
                    {
                        sheafNoDialog.ParentDocument = DisplayedDocument;
                        sheafNoDialog.ChildDocument = objI;
                    }
                    else
                    {
                        sheafNoDialog.ParentDocument = objI;
                        sheafNoDialog.ChildDocument = DisplayedDocument;
                    }

                    // A duplicate link with the same parent and type, or a failed rights check,
                    // prevents saving. The unsaved object is then removed from "SHEAFS" so it does
                    // not linger in the list.
                    var docSave = true;
                    // проверка на идентичный результат
                    docSave = !sheafNoDialog.IsSameSheaf(mainDocumentIsParent ? DisplayedDocument : objI,
                        sheafType.ConvertToLong());
                    // проверка прав
                    if (docSave)
                        docSave = sheafNoDialog.CheckSheafRight(mainDocumentIsParent);
                    // сохранение
                    if (docSave)
                    {
                        // The last stored sheaf is remembered so it can be selected after the
                        // refresh.
                        sheafNoDialog.Store();
                        sheaf = sheafNoDialog;
                    }
                    else
                        (DisplayedDocument as Document).RemoveObject("SHEAFS", sheafNoDialog);
                }

                RefreshList();
                // The new row is selected only for a single dropped document, because with several
                // drops sheaf refers only to the last one created.
                if (sheaf != null && busObjs.Length == 1)
                    grid.TrySelectObjectRow(sheaf, true);
            }
        }

        /// <summary>
        /// Exports whichever grid is visible; when grid is hidden, chainGrid is exported.
        /// </summary>
        IExportableListAdapter IExportableListOwner.ExportableListAdapter =>
            grid.Visible ? grid.GetExportableAdapter() : chainGrid.GetExportableAdapter();
    }
}
