/*
 * Builds the navigation pane that hosts the main tree, restores the journal grouping and sorting
 * modes from user configuration, and rebuilds the tree for whichever pane group is active. The
 * constructor lays out the controls, can swap in a TreeList supplied by the caller, and subscribes
 * to client data changes so that RefreshTree reloads, rebuilds and refocuses the node that was
 * focused before. InitializeTreeList stores the active group in user settings and asks TreeBuilder
 * to build only the sections that group shows. If nothing was built, it falls back to the combined
 * group. Node tags are turned into business objects on demand for drag and drop.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraNavBar;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.Interfaces;
using log4net;

#endregion

namespace TalbeVia.SmartControls
{
	public sealed partial class MainTreeView : ObjectListView, IMainTreeView, INewArchitecture
	{
		#region Private members

		/// <summary>
		/// These defaults hold when the configuration has no positive value. The constructor and
		/// ChangeJournalsTreeStyle overwrite them, and ChangeJournalsTreeStyle also writes the new
		/// value back to configuration.
		/// </summary>
		private volatile JournalsGrouping _journalsGrouping = JournalsGrouping.PlainJournals;
		private volatile JournalsSorting _journalsSorting = JournalsSorting.SortByName;

		/// <summary>
		/// Handed to _treeSettingsManager.Apply after every rebuild in InitializeTreeList.
		/// </summary>
		private readonly List<string> expandedNodes = new List<string>();
		/// <summary>
		/// Read by InitializeTreeList to refocus after a build. RefreshTree declares a local of the
		/// same name, so that method neither reads nor updates this field.
		/// </summary>
		private string focusedNodeInfo = "";

		private Dictionary<TreeListNode, string> _nodesGridFindFilters = new Dictionary<TreeListNode, string>();
		private Dictionary<TreeListNode, string> _nodesGroupGridFindFilters = new Dictionary<TreeListNode, string>();

		private HashSet<long> _autoFillFolderHistory = new HashSet<long>();

		/// <summary>
		/// Both stacks are cleared by RefreshTree after every rebuild.
		/// </summary>
		private readonly Stack<TreeListNode> movingHistory = new Stack<TreeListNode>();
		private readonly Stack<TreeListNode> movingForward = new Stack<TreeListNode>();
		private bool disableMovingHistory = true;

		#endregion

		
		#region Construction
        
        /// <summary>
        /// InitializeComponent must run first, because everything below touches nbControlPane and
        /// _tree. When treeList is given, it replaces the tree created in InitializeComponent
        /// inside nbGroupContainerAll. The handlers attached in InitializeComponent (AfterCollapse,
        /// CustomDrawNodeCell, MouseDown) stay on the replaced instance, while InitTree attaches
        /// its handlers to whichever tree is current. TreeSettingsManager is created last so that
        /// it binds to the final tree.
        /// </summary>
        public MainTreeView(ITreeBuilder treeBuilder, TreeList treeList)
        {
            _treeBuilder = treeBuilder;

            InitializeComponent();

            // In design mode all configuration reading, subscriptions and tree swapping are
            // skipped.
            if (WinFormsUtils.DesignModeRight) return;
            
            _instructionNodeInfoProvider = new InstructionNodeInfoProvider();
            //Режимы отображения журнала отображения
            int groupingStyle = ConfigurationHelper.UserConfig.GetConfigurationInt("JOURNALTREE", "groupingStyle", 0);
            // Only positive values are applied, so 0 (the default when the key is absent) and
            // negative values keep PlainJournals and SortByName. A stored 2, for example, is cast
            // straight to the enum value 2.
            if (groupingStyle > 0)
            {
                _journalsGrouping = (JournalsGrouping)groupingStyle;
            }

            int sortingStyle = ConfigurationHelper.UserConfig.GetConfigurationInt("JOURNALTREE", "sortingStyle", 0);
            if (sortingStyle > 0)
            {
                _journalsSorting = (JournalsSorting)sortingStyle;
            }

            // When tasks are disabled, the tasks group and its container are removed. BeginUpdate
            // and EndUpdate wrap the two removals in one update.
            if (!Options.GetBool("TasksEnabled"))
            {
                nbControlPane.BeginUpdate();
                nbControlPane.Controls.Remove(this.ngGroupContainerTasks);
                nbControlPane.Groups.Remove(this.nbGroupTasks);
                nbControlPane.EndUpdate();
            }

	        // Overrides the heights set in InitializeComponent with -1 for every group except
	        // nbGroupAll, which keeps 327.
	        AdjustNavPane(-1);

            // Any client data change triggers a full RefreshTree: reload, rebuild and refocus.
            ToDispose.Add(new ClientDataChangedSubscription(EventsPublisher.Instance, delegate { RefreshTree(); }));

            if (treeList != null)
            {
                nbGroupContainerAll.Controls.Remove(_tree);
                _tree = treeList;
                nbGroupContainerAll.Controls.Add(_tree);
            }
            _treeSettingsManager = new TreeSettingsManager(_tree);
        }

        /// <summary>
        /// Uses TreeBuilder(false) and keeps the tree created in InitializeComponent.
        /// </summary>
        public MainTreeView() : this(new TreeBuilder(false), null)
        {}

        /// <summary>
        /// SaveSettings runs only on explicit disposal, and it runs before base.Dispose while the
        /// pane and tree still exist. The finalizer path, where disposing is false, skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SaveSettings();
            }

            base.Dispose(disposing);
        }

        #endregion

		#region Init and load

	    private void InitializeComponent()
	    {
	        this.nbControlPane = new DevExpress.XtraNavBar.NavBarControl();
	        this.nbGroupDocuments = new DevExpress.XtraNavBar.NavBarGroup();
	        this.nbGroupContainerDocuments = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
	        this.nbGroupContainerAll = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
	        this._tree = new DevExpress.XtraTreeList.TreeList();
	        this.treeColumnName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
	        this.repTextEditName = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
	        this.nbGroupContainerInstructions = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
	        this.nbGroupContainerVocabularies = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
	        this.ngGroupContainerTasks = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
	        this.nbGroupAll = new DevExpress.XtraNavBar.NavBarGroup();
	        this.nbGroupInstructions = new DevExpress.XtraNavBar.NavBarGroup();
	        this.nbGroupTasks = new DevExpress.XtraNavBar.NavBarGroup();
	        this.nbGroupVocabularies = new DevExpress.XtraNavBar.NavBarGroup();
	        ((System.ComponentModel.ISupportInitialize)(this.nbControlPane)).BeginInit();
	        this.nbControlPane.SuspendLayout();
	        this.nbGroupContainerAll.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this._tree)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.repTextEditName)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // lblNoElements
	        // 
	        this.lblNoElements.Size = new System.Drawing.Size(472, 385);
	        // 
	        // nbControlPane
	        // 
	        this.nbControlPane.ActiveGroup = this.nbGroupVocabularies;
	        this.nbControlPane.ContentButtonHint = null;
	        this.nbControlPane.Controls.Add(this.nbGroupContainerAll);
	        this.nbControlPane.Controls.Add(this.nbGroupContainerDocuments);
	        this.nbControlPane.Controls.Add(this.nbGroupContainerVocabularies);
	        this.nbControlPane.Controls.Add(this.nbGroupContainerInstructions);
	        this.nbControlPane.Controls.Add(this.ngGroupContainerTasks);
	        this.nbControlPane.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.nbControlPane.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.nbGroupAll,
            this.nbGroupDocuments,
            this.nbGroupInstructions,
            this.nbGroupTasks,
            this.nbGroupVocabularies});
	        this.nbControlPane.Location = new System.Drawing.Point(0, 0);
	        this.nbControlPane.Name = "nbControlPane";
	        this.nbControlPane.OptionsNavPane.ExpandedWidth = 472;
	        this.nbControlPane.OptionsNavPane.ShowExpandButton = false;
	        this.nbControlPane.PaintStyleKind = DevExpress.XtraNavBar.NavBarViewKind.NavigationPane;
	        this.nbControlPane.Size = new System.Drawing.Size(472, 385);
	        this.nbControlPane.StoreDefaultPaintStyleName = true;
	        this.nbControlPane.TabIndex = 1;
	        this.nbControlPane.Text = "nbControlPane";
	        this.nbControlPane.ActiveGroupChanged += new DevExpress.XtraNavBar.NavBarGroupEventHandler(this.nbControlPane_ActiveGroupChanged);
	        // 
	        // nbGroupDocuments
	        // 
	        this.nbGroupDocuments.Caption = "nbGroupDocuments";
	        this.nbGroupDocuments.ControlContainer = this.nbGroupContainerDocuments;
	        this.nbGroupDocuments.GroupClientHeight = 412;
	        this.nbGroupDocuments.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
	        this.nbGroupDocuments.Name = "nbGroupDocuments";
	        // 
	        // nbGroupContainerDocuments
	        // 
	        this.nbGroupContainerDocuments.Name = "nbGroupContainerDocuments";
	        this.nbGroupContainerDocuments.Size = new System.Drawing.Size(472, 310);
	        this.nbGroupContainerDocuments.TabIndex = 1;
	        // 
	        // nbGroupContainerAll
	        // 
	        this.nbGroupContainerAll.Controls.Add(this._tree);
	        this.nbGroupContainerAll.Name = "nbGroupContainerAll";
	        this.nbGroupContainerAll.Size = new System.Drawing.Size(472, 310);
	        this.nbGroupContainerAll.TabIndex = 0;
	        // 
	        // _tree
	        // 
	        this._tree.AllowDrop = true;
	        this._tree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeColumnName});
	        this._tree.Dock = System.Windows.Forms.DockStyle.Fill;
	        this._tree.Location = new System.Drawing.Point(0, 0);
	        this._tree.Name = "_tree";
	        this._tree.OptionsBehavior.Editable = false;
	        this._tree.OptionsSelection.EnableAppearanceFocusedCell = false;
	        this._tree.OptionsSelection.EnableAppearanceFocusedRow = false;
	        this._tree.OptionsView.ShowColumns = false;
	        this._tree.OptionsView.ShowHorzLines = false;
	        this._tree.OptionsView.ShowIndicator = false;
	        this._tree.OptionsView.ShowVertLines = false;
	        this._tree.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repTextEditName});
	        this._tree.Size = new System.Drawing.Size(472, 310);
	        this._tree.TabIndex = 12;
	        this._tree.AfterCollapse += new DevExpress.XtraTreeList.NodeEventHandler(this._tree_AfterCollapse);
	        this._tree.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.TreeCustomDrawNodeCell);
	        this._tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeMouseDown);
	        // 
	        // treeColumnName
	        // 
	        this.treeColumnName.ColumnEdit = this.repTextEditName;
	        this.treeColumnName.FieldName = "treeColumnName";
	        this.treeColumnName.Name = "treeColumnName";
	        this.treeColumnName.OptionsColumn.AllowMoveToCustomizationForm = false;
	        this.treeColumnName.OptionsColumn.AllowSize = false;
	        this.treeColumnName.OptionsColumn.AllowSort = false;
	        this.treeColumnName.OptionsColumn.ShowInCustomizationForm = false;
	        this.treeColumnName.Visible = true;
	        this.treeColumnName.VisibleIndex = 0;
	        // 
	        // repTextEditName
	        // 
	        this.repTextEditName.AutoHeight = false;
	        this.repTextEditName.HideSelection = false;
	        this.repTextEditName.Name = "repTextEditName";
	        // 
	        // nbGroupContainerInstructions
	        // 
	        this.nbGroupContainerInstructions.Name = "nbGroupContainerInstructions";
	        this.nbGroupContainerInstructions.Size = new System.Drawing.Size(472, 310);
	        this.nbGroupContainerInstructions.TabIndex = 2;
	        // 
	        // nbGroupContainerVocabularies
	        // 
	        this.nbGroupContainerVocabularies.Name = "nbGroupContainerVocabularies";
	        this.nbGroupContainerVocabularies.Size = new System.Drawing.Size(472, 310);
	        this.nbGroupContainerVocabularies.TabIndex = 4;
	        // 
	        // ngGroupContainerTasks
	        // 
	        this.ngGroupContainerTasks.Appearance.BackColor = System.Drawing.SystemColors.Control;
	        this.ngGroupContainerTasks.Appearance.Options.UseBackColor = true;
	        this.ngGroupContainerTasks.Name = "ngGroupContainerTasks";
	        this.ngGroupContainerTasks.Size = new System.Drawing.Size(472, 310);
	        this.ngGroupContainerTasks.TabIndex = 3;
	        // 
	        // nbGroupAll
	        // 
	        this.nbGroupAll.Caption = "nbGroupAll";
	        this.nbGroupAll.ControlContainer = this.nbGroupContainerAll;
	        this.nbGroupAll.GroupClientHeight = 327;
	        this.nbGroupAll.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
	        this.nbGroupAll.Name = "nbGroupAll";
	        // 
	        // nbGroupInstructions
	        // 
	        this.nbGroupInstructions.Caption = "nbGroupInstructions";
	        this.nbGroupInstructions.ControlContainer = this.nbGroupContainerInstructions;
	        this.nbGroupInstructions.GroupClientHeight = 412;
	        this.nbGroupInstructions.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
	        this.nbGroupInstructions.Name = "nbGroupInstructions";
	        // 
	        // nbGroupTasks
	        // 
	        this.nbGroupTasks.Caption = "nbGroupTasks";
	        this.nbGroupTasks.ControlContainer = this.ngGroupContainerTasks;
	        this.nbGroupTasks.GroupClientHeight = 412;
	        this.nbGroupTasks.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
	        this.nbGroupTasks.Name = "nbGroupTasks";
	        // 
	        // nbGroupVocabularies
	        // 
	        this.nbGroupVocabularies.Caption = "nbGroupVocabularies";
	        this.nbGroupVocabularies.ControlContainer = this.nbGroupContainerVocabularies;
	        this.nbGroupVocabularies.Expanded = true;
	        this.nbGroupVocabularies.GroupClientHeight = 412;
	        this.nbGroupVocabularies.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
	        this.nbGroupVocabularies.Name = "nbGroupVocabularies";
	        // 
	        // MainTreeView
	        // 
	        this.AllowDrag = true;
	        this.AllowDrop = true;
	        this.Controls.Add(this.nbControlPane);
	        this.Name = "MainTreeView";
	        this.Size = new System.Drawing.Size(472, 385);
	        this.Load += new System.EventHandler(this.MainTreeView_Load);
	        this.Controls.SetChildIndex(this.lblNoElements, 0);
	        this.Controls.SetChildIndex(this.nbControlPane, 0);
	        ((System.ComponentModel.ISupportInitialize)(this.nbControlPane)).EndInit();
	        this.nbControlPane.ResumeLayout(false);
	        this.nbGroupContainerAll.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this._tree)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.repTextEditName)).EndInit();
	        this.ResumeLayout(false);

	    }

	    /// <summary>
	    /// A new schema is built on every read. VOCABULARIESLIST is loaded with RuntimeProperties,
	    /// together with the ten base lists named here.
	    /// </summary>
	    protected override LoadSchema LoadSchema
        {
            get
            {
                string[] baseLists = new[]
                               {
                                   "JOURNALS",
                                   "ARCHIVEJOURNALS",
                                   "CONSOLIDATEDJOURNALS",
                                   "DEPARTMENTS",
                                   "INSTRUCTIONFOLDERS",
                                   "CONSOLIDATEDINSTRUCTIONFOLDERS",
                                   "DOCUMENTFOLDERS",
                                   "DOCUMENTSEARCHFOLDERS",
                                   "ARCHIVEDOCUMENTSEARCHFOLDERS",
                                   "VOCABULARYTREE"
                               };

                LoadSchema schema = new LoadSchema("VOCABULARIESLIST", GroupAttributes.RuntimeProperties, baseLists,
                                                   null, null, null);
                return schema;
            }
        }
		
		/// <summary>
		/// Attaches the editor, focus, expand, collapse and key handlers to the current _tree.
		/// Because these use +=, calling InitTree twice would attach every handler twice. It also
		/// subscribes to changes in instruction viewers to keep the unread count current, then
		/// calls SubscribeEvents.
		/// </summary>
		public void InitTree()
		{
            log.Debug("Метод InitTree, вход");

		    _tree.SelectImageList = ImageManager.Instance.SmallImages;

            _tree.ShowingEditor += TreeShowingEditor;
            _tree.HiddenEditor += TreeHiddenEditor;
            _tree.LostFocus += TreeLostFocus;
            _tree.GotFocus += TreeGotFocus;
            _tree.AfterCollapse += TreeAfterCollapse;
            _tree.AfterExpand += TreeAfterExpand;
            _tree.KeyDown += TreeKeyDown;
            ToDispose.Add(new InstructionViewersChangedSubscription(EventsPublisher.Instance, UpdateUnreadInstructionsCount));
           
            SubscribeEvents();

            log.Debug("Метод InitTree, выход");
        }
		
		public void RefreshTree()
		{
            // The focus is captured as an info string before Reload, and FocusNodeByInfo later
            // looks the node up again by that string in the rebuilt tree. This local hides the
            // field of the same name.
            string focusedNodeInfo = GetNodeInfo(_tree.FocusedNode);
            Reload();
            InitializeTreeList();
            FocusNodeByInfo(focusedNodeInfo);
            movingHistory.Clear();
            movingForward.Clear();
		}

        /// <summary>
        /// A failed tree load is fatal: the error is shown, then the application is closed.
        /// </summary>
        protected override void LoadFailed(ErrorInfo errors)
        {
            base.LoadFailed(errors);

            ResourceMessageBox.ShowError(this, "errTreeLoadFailed");
            WindowManager.CloseApplication();
        }

        private void AdjustNavPane(int iHeight)
        {
            nbGroupDocuments.GroupClientHeight = iHeight;
            nbGroupInstructions.GroupClientHeight = iHeight;
            nbGroupTasks.GroupClientHeight = iHeight;
            nbGroupVocabularies.GroupClientHeight = iHeight;
        }

		/// <summary>
		/// buttonNum is read as a grouping value when isGrouping is true and as a sorting value
		/// otherwise. Events are unsubscribed for the whole method and resubscribed on every exit
		/// path. If buttonNum equals the current mode, nothing is rebuilt, but the selection state
		/// below is still reset. Example: with grouping 0, calling with (1, true) stores 1 under
		/// groupingStyle and rebuilds the journals tree.
		/// </summary>
		public void ChangeJournalsTreeStyle(int buttonNum, bool isGrouping)
		{
            log.Debug("Метод ChangeJournalsTreeStyle, вход");

            UnsubscribeEvents();

            // The selection is cleared first and refilled from SelectedObject's UID and the
            // focused node's group only when a mode actually changes.
            selectedNodeInfo = NodeInfo.EmptyNodeInfo;
            _treeNodeSelected = null;
		    string info = TalbeVia.SmartControls.TreeBuilder.GetNodeInfo(_tree.FocusedNode);

		    if (isGrouping && (int) _journalsGrouping != buttonNum)
		    {
		        _journalsGrouping = (JournalsGrouping) buttonNum;
		        ConfigurationHelper.UserConfig.SetConfigurationInt("JOURNALTREE",
		                                                           "groupingStyle",
		                                                           (int) _journalsGrouping);
		        if (SelectedObject != null)
                    selectedNodeInfo.SetNewInfo(SelectedObject.UID, GetNodeGroup(_tree.FocusedNode));

		        if (_journalsGrouping != JournalsGrouping.PlainJournals)
		        {
		            // Any grouping other than PlainJournals needs DEPARTMENTS content. When that
		            // content is null or has no rows, the method saves settings, does a full
		            // Reload instead of BuildJournalsTree, and returns early without refocusing
		            // the node.
		            if (VocabulariesLists.Instance["DEPARTMENTS"]._GetContent() == null ||
		                VocabulariesLists.Instance["DEPARTMENTS"]._GetContent().Rows.Count <= 0)
		            {
		                SaveSettings();
		                Reload();
		                SubscribeEvents();
		                return;
		            }
		        }

                TreeBuilder.BuildJournalsTree(_tree, Sorting, Grouping);
            }
		    else if (!isGrouping && (int) _journalsSorting != buttonNum)
		    {
		        _journalsSorting = (JournalsSorting) buttonNum;
		        ConfigurationHelper.UserConfig.SetConfigurationInt("JOURNALTREE",
		                                                           "sortingStyle", (int) _journalsSorting);
                if (SelectedObject != null)
                    selectedNodeInfo.SetNewInfo(SelectedObject.UID, GetNodeGroup(_tree.FocusedNode));

                TreeBuilder.BuildJournalsTree(_tree, Sorting, Grouping);
		    }

		    SubscribeEvents();

		    // The lookup result is assigned directly, even when no node matches. FocusNodeByInfo,
		    // by contrast, leaves focus unchanged when the lookup returns null.
		    _tree.FocusedNode = TreeBuilder.GetNodeByInfo(info, _tree.Nodes);

            log.Debug("Метод ChangeJournalsTreeStyle, выход");
		}

		#endregion

		/// <summary>
		/// _initialized is false while nodes are built. BeginUnboundLoad and EndUnboundLoad bracket
		/// the whole build.
		/// </summary>
		private void InitializeTreeList()
		{
			_initialized = false;
			_tree.BeginUnboundLoad();
            
            // nbGroupAll turns on every section. The tasks section also requires the TasksEnabled
            // option.
            bool infoShowNbGroup = nbControlPane.ActiveGroup == nbGroupAll || nbControlPane.ActiveGroup == nbGroupDocuments;
            bool instrShowNbGroup = nbControlPane.ActiveGroup == nbGroupAll || nbControlPane.ActiveGroup == nbGroupInstructions;
            bool taskShowNbGroup = (nbControlPane.ActiveGroup == nbGroupAll || nbControlPane.ActiveGroup == nbGroupTasks) && Options.GetBool("TasksEnabled");
		    bool vocShowNbGroup = nbControlPane.ActiveGroup == nbGroupAll || nbControlPane.ActiveGroup == nbGroupVocabularies;

		    ConfigurationHelper settings = ConfigurationHelper.UserConfig;
		    const string treeSettings = "TREESETTINGS";
		    // Stored codes are 0 for all, 1 for documents, 2 for instructions, 3 for vocabularies
		    // and 4 for tasks. The tasks flag is not part of the first test, so nbGroupAll stores
		    // 0 whether or not tasks are enabled.
		    if (infoShowNbGroup && instrShowNbGroup && vocShowNbGroup)
		    {
		        settings.SetConfigurationInt(treeSettings, "ActiveGroup", 0);
		    }
		    else if (infoShowNbGroup)
		    {
		        settings.SetConfigurationInt(treeSettings, "ActiveGroup", 1);
		    }
		    else if (instrShowNbGroup)
		    {
		        settings.SetConfigurationInt(treeSettings, "ActiveGroup", 2);
		    }
		    else if (vocShowNbGroup)
		    {
		        settings.SetConfigurationInt(treeSettings, "ActiveGroup", 3);
		    }
		    else if (taskShowNbGroup)
		    {
		        settings.SetConfigurationInt(treeSettings, "ActiveGroup", 4);
		    }

		    // Runs before BuildTree so that the vocabularies group's visibility is updated on
		    // every rebuild.
		    HideVocabularyGroup();
		    TreeBuilder.BuildTree(_tree, infoShowNbGroup, instrShowNbGroup, taskShowNbGroup, vocShowNbGroup, Sorting, Grouping);

            _treeSettingsManager.Apply(expandedNodes);
		    
			FocusNodeByInfo(focusedNodeInfo);
		    
		    // When focus lands on the first root node, it is cleared and set again. The tree
		    // therefore sees a focus change even though the node was already focused.
		    if (_tree.Nodes.Count > 0 && _tree.FocusedNode == _tree.Nodes[0])
		    {
		        _tree.FocusedNode = null;
		        _tree.FocusedNode = _tree.Nodes[0];
		    }

			_tree.EndUnboundLoad();
			_initialized = true;
            // When the active group produced no nodes, the pane switches to the combined group and
            // rebuilds. When the combined group is already active, no switch is made, so the
            // rebuild is not repeated for the same reason.
            if (_tree.Nodes.Count == 0 && nbControlPane.ActiveGroup != nbGroupAll)
            {
                nbControlPane.ActiveGroup = nbGroupAll;
                InitializeTreeList();
            }
        }

        /// <summary>
        /// Builds the vocabularies node into a throwaway TreeList only to test whether one exists.
        /// The group is hidden when the builder returns null.
        /// </summary>
        private void HideVocabularyGroup()
        {
            var node = TreeBuilder.BuildVocabulariesNode(new TreeList());
            nbGroupVocabularies.Visible = (node != null);
	    }

        /// <summary>
        /// point is in screen coordinates and is converted to tree client coordinates. Returns null
        /// when the hit info is null or no node lies under the point.
        /// </summary>
        private TreeListNode GetNodeForPoint(Point point)
        {
            TreeListHitInfo hitInfo = _tree.CalcHitInfo(_tree.PointToClient(point));
            if (hitInfo == null)
                return null;
            
            return hitInfo.Node;
        }

        /// <summary>
        /// Returns the instructions or archive root itself when given one. Otherwise it walks up to
        /// the child of such a root. Example: starting from Sub under Folder under the instructions
        /// root, it climbs to Folder. If Folder's tag is a predefined folder, Folder is returned;
        /// otherwise the root is returned. Nodes outside both roots climb to null.
        /// </summary>
        private TreeListNode GetBaseNode(TreeListNode node)
        {
            if (node == TreeNodeInstructions || node == TreeNodeArchive)
            {
                return node;
            }
            
            while (node != null)
            {
                if (node.ParentNode == TreeNodeInstructions || node.ParentNode == TreeNodeArchive)
                {
                    if (node.Tag is SimpleObjectList && InstructionFolder.IsPredefinedFolder(((SimpleObjectList)node.Tag).UID))
                    {
                        break;
                    }
                    node = node.ParentNode;
                    break;
                }
                node = node.ParentNode;
            }
            return node;
        }

        /// <summary>
        /// Tags are tried in order: already a T, a DataRow looked up in VocabulariesLists, a
        /// VocabularyListItem looked up by list name and ID and loaded with card properties, an
        /// instruction-folder tag, and a Guid found in OBJECT. Returns null for a null node, an
        /// unknown tag, or a result that is not a T.
        /// </summary>
        private static T GetObjectFromNode<T>(TreeListNode node) where T : class
        {
            if (node == null)
            {
                log.Debug("Метод GetObjectFromNode, выход, элемент дерева не выбран");
                return null;
            }

            if (node.Tag is T)
            {
                log.Debug("Метод GetObjectFromNode, выход, возвращаем уже созданный объект");
                return node.Tag as T;
            }

            if (node.Tag is DataRow)
            {
                IBusinessObject newObject = VocabulariesLists.Instance[node.Tag as DataRow];
                log.Debug("Метод GetObjectFromNode, выход, возвращаем новый объект");
                return newObject as T;
            }

            VocabularyListItem vocabularyItem = node.Tag as VocabularyListItem;
            if (vocabularyItem != null)
            {
                IBusinessObject vocabularyObj = VocabulariesLists.Instance[vocabularyItem.ListName][vocabularyItem.ID];
                if (vocabularyObj == null)
                {
                    log.WarnFormat("GetObjectFromNode: элемент {0} не получен из справочника {1}", vocabularyItem.ID, vocabularyItem.ListName);
                    return null;
                }
                vocabularyObj.EnsureMode(GroupAttributes.CardProperties);
                log.Debug("Метод GetObjectFromNode, выход, возвращаем новый объект");
                return vocabularyObj as T;
            }

            // узел папки инструкций
            InternalDataIntegrator folderIntegrator = new InternalDataIntegrator();
            // The new InternalDataIntegrator exists only for this type test. The branch runs only
            // when T is a type that an InternalDataIntegrator instance converts to.
            if (node.Tag is SimpleObjectList && folderIntegrator is T)
            {
                IModifiableList folders = VocabulariesLists.Instance["INSTRUCTIONFOLDERS"] as IModifiableList;
                // A fresh folder object is created that only carries the target folder's name in
                // DragOverFolderName. Nothing is saved here.
                InstructionFolder newFolder = folders.CreateNewObject() as InstructionFolder;
                newFolder.DragOverFolderName = ((SimpleObjectList)node.Tag).Name;
                log.Debug("Метод GetObjectFromNode, выход, возвращаем новый объект");
                return newFolder as T;
            }

            if (node.Tag is Guid)
            {
                IBusinessObject newObject = VocabulariesLists.Instance.FindObject("OBJECT", GuidHelper.GetGuid(node.Tag));
                log.Debug("Метод GetObjectFromNode, выход, возвращаем новый объект");
                return newObject as T;
            }
            
            log.Debug("Метод GetObjectFromNode, выход, неизвестные данные");
            return null;
        }

        /// <summary>
        /// Sets column 0 to the Name attribute. Does nothing when the object is null or no node
        /// matches its UID.
        /// </summary>
        public void UpdateNodeCaption(IIdentifiableBusinessObject businessObject)
        {
            if (businessObject == null)
                return;

            TreeListNode tln = TalbeVia.SmartControls.TreeBuilder.FindNode(_tree, businessObject.UID);
            if (tln == null)
                return;

            tln.SetValue(0, businessObject.Attributes.GetString("Name"));
        }

        public void FocusNodeByInfo(string nodeInfo)
        {
            TreeListNode node = TreeBuilder.GetNodeByInfo(nodeInfo, _tree.Nodes);
            if (node != null)
                _tree.FocusedNode = node;
        }

        /// <summary>
        /// A drag starts only when the node under the point yields a business object. The payload
        /// is a one-element array, and both copy and move are allowed.
        /// </summary>
        protected override void DoDataDragDrop(Point point)
        {
            IBusinessObject dragObject = GetObjectFromNode<IBusinessObject>(GetNodeForPoint(point));
            if (dragObject == null)
                return;

            DoDragDrop(DataObjectManager.CreateDataObject(new[] { dragObject }), DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>
        /// The instructions and archive roots carry no convertible tag, so each is mapped to an
        /// InstructionFolder obtained by a fixed key. Other nodes go through GetObjectFromNode.
        /// Without a target the event is left untouched. Folder targets get SetDragProperty before
        /// their own OnDataDragOver runs.
        /// </summary>
        protected override void OnDataDragOver(DragEventArgs e)
        {
            TreeListNode node = GetNodeForPoint(new Point(e.X, e.Y));
            IDataIntegrator dataIntegrator;
            if (node == TreeNodeInstructions)
            {
                dataIntegrator = InstructionFolder.GetInstance((CompoundKey)2100);
            }
            else if (node == TreeNodeArchive)
            {
                dataIntegrator = InstructionFolder.GetInstance((CompoundKey)2106);
            }
            else
            {
                dataIntegrator = GetObjectFromNode<IDataIntegrator>(node);
            }
            if (dataIntegrator == null)
                return;

            if (dataIntegrator is InstructionFolder)
                SetDragProperty(dataIntegrator, e);

            dataIntegrator.OnDataDragOver(e, SelectedObject, new WindowInfo(this));
        }
	}
}
