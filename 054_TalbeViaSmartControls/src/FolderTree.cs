/*
 * Shows a tree of document navigation nodes (documents, journals, consolidated journals, private
 * and shared folders, search and archive nodes) and exposes the focused node as a selected
 * business object. The Show* flags and the journal sorting and grouping read from user
 * configuration are combined into a node set that TreeBuilder builds into the tree when SelectedID
 * is first assigned. Expanding and collapsing nodes keeps a list of node paths in sync, and
 * SaveSettings and LoadSettings persist that list together with the focused path through
 * TreeSettingsManager. After the tree is built, callers can prune journal nodes by user rights or
 * by journal state, and the FocusedNodeChanged and TreeReaded events pass focus changes and build
 * completion to listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.StyleFormatConditions;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects;
using FenreMex;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.SmartControls.Interfaces;


namespace TalbeVia.SmartControls
{
    public class FolderTree: ObjectListView, ITreeView, ISelectionSource, IView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #region Private members

        private Guid _selectedID = Guid.Empty;

        /// <summary>
        /// Decremented by RequestProcessed, which raises TreeReaded once it drops to zero or below;
        /// starting from 0, the first build already takes it to -1 and raises the event.
        /// </summary>
        private volatile int _requestSended = 0;

        /// <summary>
        /// Defaults stay in effect unless the user configuration holds a positive value for the
        /// matching setting.
        /// </summary>
        private volatile JournalsGrouping _journalsGrouping = JournalsGrouping.PlainJournals;
        private volatile JournalsSorting _journalsSorting = JournalsSorting.SortByName;

        private TreeListNode TreeNodeSharedFolders
        {
            get { return _treeBuilder.TreeNodeSharedFolders; }
        }

        private TreeListNode TreeNodePrivateFolders
        {
            get { return _treeBuilder.TreeNodePrivateFolders; }
        }

        private TreeListNode TreeNodeSearchFolders
        {
            get { return _treeBuilder.TreeNodeDocumentSearchFolders; }
        }

        private TreeListNode TreeNodeJournals
        {
            get { return _treeBuilder.TreeNodeJournals; }
        }

        private TreeListNode TreeNodeConsolidatedJournals
        {
            get { return _treeBuilder.TreeNodeConsolidatedJournals; }
        }

        private TreeListNode TreeNodeCurrentlyEditedFiles
        {
            get { return _treeBuilder.TreeNodeCurrentlyEditedFiles; }
        }

        #endregion Private members

        /// <summary>
        /// In design mode the constructor returns right after the designer setup, so no TreeBuilder
        /// or settings manager is created there.
        /// </summary>
        public FolderTree()
        {
            InitializeComponent();
            if (WinFormsUtils.DesignModeRight)
                return;

            _treeBuilder = new TreeBuilder();
            ShowJournals = true;
            ShowConsolidatedJournals = false;
            ShowDocumentFolders = false;
            ShowSearchFolders = false;
            ShowRoot = true;

            // A missing setting reads as 0 and keeps the default; any positive number is cast
            // straight to the enum.
            int value = ConfigurationHelper.UserConfig.GetConfigurationInt("JOURNALTREE", "groupingStyle", 0);
            if (value > 0)
                _journalsGrouping = (JournalsGrouping)value;

            value = ConfigurationHelper.UserConfig.GetConfigurationInt("JOURNALTREE", "sortingStyle", 0);
            if (value > 0)
               _journalsSorting = (JournalsSorting)value;

            // Must come after InitializeComponent, because the manager is bound to the TreeList
            // instance created there.
            _treeSettingsManager = new TreeSettingsManager(_tree);
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the handlers that keep expandedNodes in sync on expand and
        /// collapse, the arrow-key handling, and the forwarding of focus changes.
        /// </summary>
        private void InitializeComponent()
        {
            this._tree = new DevExpress.XtraTreeList.TreeList();
            this.treeColumnName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.panelTree = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._tree)).BeginInit();
            this.panelTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(536, 448);
            // 
            // _tree
            // 
            this._tree.AllowDrop = true;
            this._tree.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this._tree.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this._tree.Appearance.FocusedCell.Options.UseBackColor = true;
            this._tree.Appearance.FocusedCell.Options.UseForeColor = true;
            this._tree.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this._tree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeColumnName});
            this._tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tree.Location = new System.Drawing.Point(0, 0);
            this._tree.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this._tree.Name = "_tree";
            this._tree.OptionsBehavior.Editable = false;
            this._tree.OptionsView.ShowColumns = false;
            this._tree.OptionsView.ShowHorzLines = false;
            this._tree.OptionsView.ShowIndicator = false;
            this._tree.OptionsView.ShowVertLines = false;
            this._tree.Size = new System.Drawing.Size(536, 448);
            this._tree.TabIndex = 4;
            this._tree.AfterExpand += new NodeEventHandler(_tree_AfterExpand);
            this._tree.AfterCollapse += new NodeEventHandler(TreeRoot_AfterCollapse);
            this._tree.FocusedNodeChanged += new FocusedNodeChangedEventHandler(OnFocusedNodeChanged);
            this._tree.KeyDown += new KeyEventHandler(TreeRoot_KeyDown);
            // 
            // treeColumnName
            // 
            this.treeColumnName.FieldName = "treeColumnName";
            this.treeColumnName.Name = "treeColumnName";
            this.treeColumnName.OptionsColumn.AllowMove = false;
            this.treeColumnName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeColumnName.OptionsColumn.AllowSize = false;
            this.treeColumnName.OptionsColumn.AllowSort = false;
            this.treeColumnName.OptionsColumn.ReadOnly = true;
            this.treeColumnName.OptionsColumn.ShowInCustomizationForm = false;
            this.treeColumnName.Visible = true;
            this.treeColumnName.VisibleIndex = 0;
            // 
            // panelTree
            // 
            this.panelTree.Controls.Add(this._tree);
            this.panelTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTree.Location = new System.Drawing.Point(0, 0);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(536, 448);
            this.panelTree.TabIndex = 12;
            // 
            // FolderTree
            // 
            this.Controls.Add(this.panelTree);
            this.Name = "FolderTree";
            this.Size = new System.Drawing.Size(536, 448);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.panelTree, 0);
            ((System.ComponentModel.ISupportInitialize)(this._tree)).EndInit();
            this.panelTree.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private DevExpress.XtraTreeList.TreeList _tree;
        private System.ComponentModel.Container components;
        private TreeListColumn treeColumnName;
        private Panel panelTree;
        #endregion Windows Form Designer generated code

        #region Properties

        /// <summary>
        /// Resolves the focused node's Tag: document view items are returned as they are, DataRow
        /// and VocabularyListItem tags are looked up in VocabulariesLists, and any other tag, no
        /// focus or no tree gives null.
        /// </summary>
        public IBusinessObject SelectedObject
        {
            get
            {
                if (_tree == null)
                {
                    return null;
                }
                TreeListNode node = _tree.FocusedNode;
                if (node == null)
                {
                    return null;
                }
                if (node.Tag is IDocumentViewDocument)
                {
                    return node.Tag as IBusinessObject;
                }
                 
                if (node.Tag is DataRow)
                {
                    IBusinessObject bo = VocabulariesLists.Instance[(DataRow)node.Tag];
                    return bo;
                }
                if (node.Tag is VocabularyListItem)
                {
                    VocabularyListItem item = (VocabularyListItem)(node.Tag);
                    IBusinessObject bo = VocabulariesLists.Instance[item.ListName][item.ID];
                    // Requests the Summary attribute group on the looked-up object before it is
                    // handed out.
                    bo.EnsureMode(GroupAttributes.Summary);
                    return bo;
                }
                return null;
            }
        }

        /// <summary>
        /// Effectively set once: after a non-empty ID is stored, later assignments are ignored,
        /// whereas Guid.Empty leaves the field empty and rebuilds on every set. Example: setting X
        /// builds the tree and focuses X's node; setting Y afterwards does nothing.
        /// </summary>
        public Guid SelectedID
        {
            set
            {
                if (_selectedID != Guid.Empty)
                    return;
                _selectedID = value;

                InitializeTreeList();
                if (Guid.Empty != _selectedID)
                {
                    _tree.FocusedNode = TreeBuilder.FindNode(_tree, _selectedID);
                }
                // Falls back to the first root node when the ID is empty or its node is not in the
                // built tree.
                if (_tree.FocusedNode == null)
                {
                    _tree.FocusedNode = _tree.Nodes.FirstNode;
                }
                
            }
        }
       

        public TreeListNode FocusedNode
        {
            get
            {
                return _tree.FocusedNode;
            }
        }
        /// <summary>
        /// These flags are read only in InitializeTreeList, so changing them after the tree is
        /// built has no effect on it.
        /// </summary>
        public bool ShowJournals { get; set;}
        public bool ShowConsolidatedJournals{ get; set;}
        public bool ShowDocumentFolders{ get; set;}
        public bool ShowSearchFolders{ get; set;}
        public bool ShowRoot{ get; set;}
        public bool ShowArchive{ get; set; }
        public bool ShowArchiveSearchFolder{ get; set; }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Composes the flag set to build; Documents is always included. Example: with ShowJournals
        /// and ShowSearchFolders set, the set is Documents | Journals | Search.
        /// </summary>
        private void InitializeTreeList()
        {
            _tree.BeginUpdate();
            _tree.ClearNodes();
            _tree.SelectImageList = ImageManager.Instance.SmallImages;

            DocumentsNodes rootNode = DocumentsNodes.Documents;
            if (ShowJournals)
                rootNode = rootNode |  DocumentsNodes.Journals;
            if (ShowConsolidatedJournals)
                rootNode = rootNode | DocumentsNodes.ConsolidatedJournals;
            if (ShowDocumentFolders)
            {
                rootNode = rootNode | DocumentsNodes.PrivateFolders;
                // Shared folders are added only when document folders are shown and the builder
                // also reports them visible.
                if (_treeBuilder.SharedFoldersVisible)
                    rootNode = (DocumentsNodes)(rootNode | DocumentsNodes.SharedFolders);
            }
            if (ShowSearchFolders)
                rootNode = (DocumentsNodes)(rootNode | DocumentsNodes.Search);
            if (ShowArchive)
                rootNode = (DocumentsNodes)(rootNode | DocumentsNodes.Archive);
            if (ShowArchiveSearchFolder)
                rootNode = (DocumentsNodes)(rootNode | DocumentsNodes.ArchiveSearch);

            _treeBuilder.BuildDocumentsNode(_tree, rootNode, Sorting, Grouping);

            _tree.EndUpdate();

            // Runs after EndUpdate, so TreeReaded handlers see the finished tree.
            RequestProcessed();
        }

        private void RequestProcessed()
        {
            if (--_requestSended <= 0)
            {
                if (TreeReaded != null)
                    TreeReaded(this, null);
            }
        }


        /// <summary>
        /// Nodes are gathered first and removed afterwards, so the collection being enumerated is
        /// not altered; removal goes through each node's parent so journals nested under
        /// departments can be removed too.
        /// </summary>
        private void FilterJournalsByRights(int[] rights)
        {
            List<TreeListNode> forDelete = new List<TreeListNode>();
            foreach (TreeListNode node in TreeNodeJournals.Nodes)
            {
                FilterJournalsByRights(node, rights, forDelete);
            }
            foreach (TreeListNode node in forDelete)
            {
                TreeListNode parent = node.ParentNode;
                if (parent != null)
                    parent.Nodes.Remove(node);
            }
        }

        /// <summary>
        /// Only JOURNALS and DEPARTMENTS items are handled: departments are searched recursively, a
        /// journal lacking any listed right is queued for removal, and a journal not found in the
        /// vocabulary, any other list or a non-item tag keeps its node.
        /// </summary>
        private void FilterJournalsByRights(TreeListNode node, int[] rights, List<TreeListNode> forDelete)
        {
            VocabularyListItem value = node.Tag as VocabularyListItem;
            if (value == null)
            {
                return;
            }
            if (value.ListName == "JOURNALS")
            {
                Journal journal = VocabulariesLists.Instance[value.ListName][new CompoundKey(value.ID)] as Journal;
                if (journal == null)
                {
                    return;
                }
                foreach (int right in rights)
                {
                    if (!journal.CheckRight(right))
                    {
                        log.DebugFormat("FilterJournalsByRights: у пользователя отсутствует право {0} для [{1}: {2}].", right, "JOURNAL", value.ID);
                        forDelete.Add(node);
                    }
                }
                return;
            }
            if (value.ListName == "DEPARTMENTS")
            {
                foreach (TreeListNode childNode in node.Nodes)
                {
                    FilterJournalsByRights(childNode, rights, forDelete);
                }
                return;
            }
        }


        /// <summary>
        /// Left collapses and Right expands the focused node; other keys and an unfocused tree are
        /// ignored.
        /// </summary>
        void TreeRoot_KeyDown(object sender, KeyEventArgs e)
        {
            if (((TreeList)sender).FocusedNode == null)
                return;
            if (e.KeyCode == Keys.Left)
            {
                ((TreeList)sender).FocusedNode.Expanded = false;
            }
            else
            if (e.KeyCode == Keys.Right)
            {
                ((TreeList)sender).FocusedNode.Expanded = true;
            }
        }

        /// <summary>
        /// Forgets the collapsed node's path, then collapses every expanded descendant as well.
        /// </summary>
        void TreeRoot_AfterCollapse(object sender, NodeEventArgs e)
        {
            string info = GetNodeInfo(e.Node);

            if (expandedNodes.Contains(info))
            {
                expandedNodes.Remove(info);
            }
            CollapseChildren(e.Node);
        }

        /// <summary>
        /// Builds a path of node GUIDs from the root down, joined by backslashes; for root R with
        /// child C, node C gives "R\C". A null node gives an empty string. These paths are the keys
        /// stored in expandedNodes and the saved focused node.
        /// </summary>
        private static string GetNodeInfo(TreeListNode node)
        {
            StringBuilder info = new StringBuilder();
            while (node != null)
            {
                Guid nodeID = TreeBuilder.GetNodeGuid(node);

                if (info.Length > 0)
                {
                    info.Insert(0, '\\');
                }
                info.Insert(0, nodeID);

                node = node.ParentNode;
            }
            return info.ToString();
        }
        void OnFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (FocusedNodeChanged != null)
                FocusedNodeChanged(sender, e);
        }
        /// <summary>
        /// Depth-first: a node's descendants are collapsed before the node itself, and only nodes
        /// that have children are touched.
        /// </summary>
        private static void CollapseChildren(TreeListNode node)
        {
            foreach (TreeListNode childNode in node.Nodes)
            {
                if (childNode.HasChildren)
                {
                    CollapseChildren(childNode);
                    childNode.Expanded = false;
                }
            }
        }
        public void ExpandRoot()
        {
            if (ShowJournals)
                TreeNodeJournals.ExpandAll();
            if (ShowConsolidatedJournals)
                TreeNodeConsolidatedJournals.ExpandAll();
        }

        private readonly TreeBuilder _treeBuilder;
        private TreeSettingsManager _treeSettingsManager;
        private ITreeNodeContentView _nodeContentView;

        /// <summary>
        /// Assigning a different view also sets its TreeView to this tree, so the view links back
        /// to it; assigning the same view again does nothing.
        /// </summary>
        public ITreeNodeContentView NodeContentView
        {
            get { return _nodeContentView; }
            set
            {
                if (_nodeContentView != value)
                {
                    _nodeContentView = value;
                   _nodeContentView.TreeView = this;
                }
            }
        }
        /// <summary>
        /// A path that matches no node leaves the current focus unchanged.
        /// </summary>
        public void FocusNodeByInfo(string nodeInfo)
        {
            TreeListNode node = _treeBuilder.GetNodeByInfo(nodeInfo, _tree.Nodes);
            if (node != null)
            {
                _tree.FocusedNode = node;
            }
        }

        /// <summary>
        /// Works only when the focused node is one of the folder roots or lies under one; its GUID
        /// becomes the parent ID for the dialog.
        /// </summary>
        public void CreateDocumentFolder()
        {
            if (!_treeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeSharedFolders) &&
                !_treeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodePrivateFolders))
            {
                return;
            }
            Guid parentID = TreeBuilder.GetNodeGuid(_tree.FocusedNode);

            long newFolder = BaseView.WindowManager.OpenCreateFolderDialog(this, "DOCUMENT", GuidHelper.ConvertToLong(parentID), 
                GuidHelper.ConvertToLong(Guid.Empty), null, true);
            
            // The dialog returns the same value used for Guid.Empty when no folder was created,
            // and then the tree is left as it is.
            if (newFolder == GuidHelper.ConvertToLong(Guid.Empty))
            {
                return;
            }
            // Folder nodes are refilled so the new folder exists before it is searched for,
            // focused and expanded.
            _treeBuilder.FillDocumentsFolders(TreeNodeSharedFolders, TreeNodePrivateFolders);

            var searchNode = TreeBuilder.FindNode(_tree, newFolder);
            if (searchNode == null) 
                return;

            _tree.FocusedNode = searchNode;
            _tree.FocusedNode.Expanded = true;
        }

        /// <summary>
        /// Checks only direct children of the journals node; those whose journal has State equal to
        /// 5 are removed, while department groupings and missing journals are skipped.
        /// </summary>
        public void FilterClosedJournals()
        {
            List<TreeListNode> forDelete = new List<TreeListNode>();
            foreach (TreeListNode node in TreeNodeJournals.Nodes)
            {
                VocabularyListItem value = node.Tag as VocabularyListItem;
                if (value == null || 
                    value.ListName != "JOURNALS")
                    continue;

                Journal journal = VocabulariesLists.Instance[value.ListName][new CompoundKey(value.ID)] as Journal;
                if (journal == null)
                    continue;

                int state = journal.Attributes.GetInt("State");
                    if (state == 5)
                    {
                        log.DebugFormat("FilterClosedJournals: закрытый журнал [{0}: {1}] удаляется из дерева объектов.", "JOURNAL", value.ID);
                        forDelete.Add(node);
                    }
            }
            foreach (TreeListNode node in forDelete)
            {
                TreeNodeJournals.Nodes.Remove(node);
            }
        }

        /// <summary>
        /// Only the "JOURNALS" key is acted on; any other key in the dictionary is ignored.
        /// </summary>
        public void CheckElementsRights(Dictionary<string, int[]> rights)
        {
            foreach (var p in rights)
            {
                switch (p.Key)
                {
                    case "JOURNALS":
                        FilterJournalsByRights(p.Value);
                        break;
  
                }
            }
        }
       
        /// <summary>
        /// The list is cleared again after applying the saved state and replaced with the returned
        /// paths, so it matches exactly what was loaded.
        /// </summary>
        public void LoadSettings(string section)
        {
            expandedNodes.Clear();
            _tree.CollapseAll();
            string focusedNodeInfo;
            List<string> list = _treeSettingsManager.LoadAndApply(section, out focusedNodeInfo);
            expandedNodes.Clear();
            expandedNodes.AddRange(list);
            FocusNodeByInfo(focusedNodeInfo);
        }

        /// <summary>
        /// Stores the current expanded paths and the focused node's path under the given section.
        /// </summary>
        public void SaveSettings(string section)
        {
            string focusedNodeInfo = GetNodeInfo(_tree.FocusedNode);
            _treeSettingsManager.Save(section, expandedNodes, focusedNodeInfo);
        }

        void _tree_AfterExpand(object sender, NodeEventArgs e)
        {
            string info = GetNodeInfo(e.Node);
            if (!expandedNodes.Contains(info))
            {
                expandedNodes.Add(info);
            }
        }

        public event EventHandler TreeReaded;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        /// <summary>
        /// Paths from GetNodeInfo for expanded nodes; the Contains checks keep each path at most
        /// once.
        /// </summary>
        readonly List<string> expandedNodes = new List<string>();

        /// <summary>
        /// Passed to TreeBuilder along with Grouping when the tree is built.
        /// </summary>
        public JournalsSorting Sorting
        {
            get
            {
                return _journalsSorting;
            }
        }
        public JournalsGrouping Grouping
        {
            get
            {
                return _journalsGrouping;
            }
        }
        #endregion Public Methods
    }
}
