/*
 * Builds a department or group tree on a DevExpress TreeList and turns the focused node, two check
 * boxes and an optional year panel into a row-filter string for the linked TreeNodeContentView.
 * RefreshTree looks at the content view's displayed list to decide whether the check-box strip
 * shows. It rebuilds the nodes through InitializeTreeList and TreeBuilder, then restores focus
 * from a backslash-separated path of node GUIDs made by GetNodeInfo and resolved by GetNodeByInfo.
 * Focus changes, check-box toggles and NomenclaturePanel changes all end in TreeApplyStringFilter.
 * NodeContentView must be assigned before any of these run; NPanel is optional, but InitTree must
 * be called after it is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Loaders;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using log4net;
using TalbeVia.CommonTypes.UserManagement;
using TalbeVia.Security.Client;


namespace TalbeVia.SmartControls
{
    public partial class TreeNodeSortTree : BaseView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler FocusChanged;
        /// <summary>
        /// Raised from tree_FocusedNodeChanged with this control as sender, and from
        /// TreeRoot_FocusedNodeChanged with the original sender.
        /// </summary>
        public event EventHandler TreeFocusChanged;
        /// <summary>
        /// Raised only from TreeRoot_FocusedNodeChanged, after the focused node resolves to a
        /// document and that document becomes the content view's displayed object.
        /// </summary>
        public event EventHandler RefreshFilter;

        #region PopupBarMenu
        #region Barstrings
        /// <summary>
        /// Key that InitializeBars passes to Manager.GetBarPopupMenu to find the popup menu
        /// attached to this view.
        /// </summary>
        private const string SortPopupMenu = "popupMenuNodeSort";

        #endregion

        private PopupMenu PopupMenuSort;
        #endregion
        #region Eventshandlers
        #endregion

        #region properties
        /// <summary>
        /// Text of the focused node's first column, or an empty string when no node is focused.
        /// </summary>
        public string FocusedNodeText
        {
            get
            {
                if (tree.FocusedNode != null)
                {
                    return tree.FocusedNode.GetDisplayText(0);
                }
                return "";
            }
        }

        public TreeListNode FocusedNode
        {
            get { return tree.FocusedNode; }
        }
        
        #endregion
        #region fields
        /// <summary>
        /// Node paths in the GetNodeInfo format that RestoreNodesExpandedState reads to decide
        /// which nodes to expand.
        /// </summary>
        private readonly List<string> expandedNodes = new List<string>();
        private string filterName;
        /// <summary>
        /// Year condition of the form "Year = N", built from NPanel.NumValue; ANDed into the USERS
        /// and NOMENCLATURES filters and used as the Select expression over NOMENCLATURES.
        /// </summary>
        private string panelFilter;
        /// <summary>
        /// OR-chain of "ID = '&lt;guid&gt;'" clauses passed to TreeBuilder.BuildTree; null after
        /// the panel check box is cleared or CleareTreePanel runs.
        /// </summary>
        private string departmentsFilter;
        /// <summary>
        /// Path of the last focused node, recorded only after the first build; InitializeTreeList
        /// tries to focus it again.
        /// </summary>
        private string focusedNodeInfo = "";
        /// <summary>
        /// Set by the first InitializeTreeList; until then focus changes neither apply filters nor
        /// record the focused path.
        /// </summary>
        private bool _initialized = false;
        private NomenclaturePanel _nPanel;
        private TreeNodeContentView _nodeContentView;
        #endregion

        #region Constructors
        /// <summary>
        /// Replaces the designer's active-caption focus colours with inactive-caption colours and
        /// shares the global small image list for selected-node images.
        /// </summary>
        public TreeNodeSortTree()
        {
            InitializeComponent();
            tree.Appearance.FocusedCell.BackColor = SystemColors.InactiveCaption;
            tree.Appearance.FocusedCell.ForeColor = SystemColors.InactiveCaptionText;
            tree.SelectImageList = ImageManager.Instance.SmallImages;
        }
        #endregion

        /// <summary>
        /// Each call adds another FilterChanged subscription, so calling it twice makes the handler
        /// run twice per change.
        /// </summary>
        public void InitTree()
        {
            if (NPanel != null) 
            {
                NPanel.FilterChanged += NPanel_FilterChanged;
            }
        }

        /// <summary>
        /// Captures the focused path before the rebuild so focus can return to the same GUID chain
        /// afterwards. The check boxes show only when the displayed list's table is USERS and
        /// CheckPanelVisible is true. ColumnName serves both as the flag that shows the header and
        /// as its resource key.
        /// </summary>
        public void RefreshTree(DataTable data, string MainParent, string ColumnName)
        {
            var oldNodeInfo = GetNodeInfo(tree.FocusedNode);
            bool haveMultiplieColumns = false;
            if (_nodeContentView.DisplayedObject is ModifiableObjectList)
            {
                if (((_nodeContentView.DisplayedObject as ModifiableObjectList)._GetContent()).TableName == "USERS")
                {
                    
                    haveMultiplieColumns = true;
                }
            } 
            
            cbChildEmployees.Visible = haveMultiplieColumns && checkPanelVisible;
            cbRedundant.Visible = haveMultiplieColumns && checkPanelVisible;
            splitMain.Panel2Collapsed = !haveMultiplieColumns || !checkPanelVisible;
            tree.OptionsView.ShowColumns = !string.IsNullOrEmpty(ColumnName);
            treeColumnName.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", ColumnName);
            InitializeTreeList(data, MainParent);
            // Both stacks hold TreeListNode references from before the rebuild, so they are
            // emptied here.
            movingHistory.Clear();
            movingForward.Clear();
            // GetNodeByInfo returns the deepest ancestor that still matches, so if the old node is
            // gone, focus falls back to its nearest surviving ancestor.
            FocusNodeByInfo(oldNodeInfo);
            // A null sender sends NPanel_FilterChanged down its year branch, which resets
            // panelFilter and reapplies the filter.
            if (NPanel != null) NPanel_FilterChanged(null, null);
        }

        /// <summary>
        /// With show true, the tree pane and the child check box pane collapse, leaving only the
        /// redundant check box. This makes tree.Visible false, so TreeApplyStringFilter drops its
        /// DepartmentName clause.
        /// </summary>
        public void ShowRedundant(bool show)
        {
            splitMain.Panel1Collapsed = show;
            splitChecks.Panel1Collapsed = show;
            cbRedundant.Visible = true;
            cbChildEmployees.Visible = !show;
        }

        /// <summary>
        /// Hides both check boxes and removes all nodes; the panel and department filters are left
        /// as they are (CleareTreePanel resets those).
        /// </summary>
        public void CleareTree()
        {
            cbChildEmployees.Visible = false;
            cbRedundant.Visible = false;
            tree.ClearNodes();
        }

        /// <summary>
        /// Оновлює дерево
        /// </summary>
        private void InitializeTreeList(DataTable data, string MainParent)
        {
            // Clears the nodes, restores expansion and tries to restore focus inside one
            // BeginUpdate/EndUpdate pair, then lets TreeBuilder add the rows, marks the tree
            // initialized and reapplies the filter.
            tree.BeginUpdate();

            tree.ClearNodes();
            RestoreNodesExpandedState();
            FocusNodeByInfo(focusedNodeInfo);
            tree.EndUpdate();
            TreeListNode tmpNode = null;
            if (MainParent != null)
            {
                // This root has no Tag, so TreeApplyStringFilter adds no ID or ParentID clause
                // while it is focused.
                tmpNode = tree.AppendNode( new object[] { MainParent }, null);
            }
            TreeBuilder.BuildTree(tree, data, tmpNode, departmentsFilter);
           
            _initialized = true;
            TreeApplyStringFilter();
        }

        public void InitParentImage(string parentNodeImage, string group)
        {
            // Only top-level nodes get the parent image; deeper nodes keep whatever image
            // TreeBuilder gave them.
            for (int i = 0; i < tree.Nodes.Count; i++)
            {
                tree.Nodes[i].ImageIndex = ImageManager.Instance[group, parentNodeImage];
                tree.Nodes[i].SelectImageIndex = ImageManager.Instance[group, parentNodeImage];
            }

        }

        /// <summary>
        /// Creates node
        /// </summary>
        private TreeListNode CreateNode(string[] caption, string imageResourceName, object tag, TreeListNode parentNode)
        {
            // Looks up the image in the BusinessObjectsGroup resource group and uses it for both
            // the normal and the selected state.
            TreeListNode res = tree.AppendNode(caption, parentNode);
            res.ImageIndex = ImageManager.Instance["BusinessObjectsGroup", imageResourceName];
            res.SelectImageIndex = ImageManager.Instance["BusinessObjectsGroup", imageResourceName];
            res.Tag = tag;
            return res;
        }

        /// <summary>
        /// Creates node
        /// </summary>
        private TreeListNode CreateNode(string captionResourceName, string imageResourceName, object tag, TreeListNode parentNode)
        {
            // Wraps the localized FormsGroup caption in a one-element array, one value for the
            // single column.
            string[] caption = { TalbeViaResourceManager.Instance.GetString("FormsGroup", captionResourceName, captionResourceName) };
            return CreateNode(caption, imageResourceName, tag, parentNode);
        }

        /// <summary>
        /// Resolves a node's Tag in this order: the Tag already is T; a DataRow looked up in
        /// VocabulariesLists; a VocabularyListItem found by list name and ID and switched to
        /// Operational mode. Anything else, a null node, or a result that is not a T yields null.
        /// </summary>
        private static T GetObjectFromNode<T>(TreeListNode node) where T : class
        {
            if (node == null)
            {
                return default(T);
            }
            if (node.Tag is T)
            {
                return node.Tag as T;
            }
            if (node.Tag is DataRow)
            {
                IBusinessObject obj = VocabulariesLists.Instance[node.Tag as DataRow];
                return obj as T;
            }
            if (node.Tag is VocabularyListItem)
            {
                VocabularyListItem tag = node.Tag as VocabularyListItem;
                IBusinessObject obj = VocabulariesLists.Instance[tag.ListName][tag.ID];
                ((ILoadable)obj).EnsureMode(GroupAttributes.Operational);
                return obj as T;
            }
            return default(T);
        }

        /// <summary>
        /// Flattens every GUID segment of every stored path into one distinct set, so every node
        /// along each path gets expanded, not only its last node. A path with an unparsable segment
        /// is removed after the loop, because a List cannot be changed during its own foreach;
        /// GUIDs already parsed from that path stay in the set for this pass.
        /// </summary>
        private void RestoreNodesExpandedState()
        {
            List<Guid> expanded = new List<Guid>();
            List<string> toRemove = new List<string>();
            foreach (string expandedNode in expandedNodes)
            {
                foreach (string strGuid in expandedNode.Split('\\'))
                {
                    Guid guid;
                    try
                    {
                        guid = new Guid(strGuid);
                        if (!expanded.Contains(guid))
                        {
                            expanded.Add(guid);
                        }
                    }
                    catch
                    {
                        toRemove.Add(expandedNode);
                    }
                }
            }
            foreach (string s in toRemove)
            {
                expandedNodes.Remove(s);
            }
            RestoreNodesExpandedState(tree.Nodes, expanded);
        }

        /// <summary>
        /// Recurses through every level and expands each node whose GUID is in the set, whether or
        /// not its parent was expanded.
        /// </summary>
        private static void RestoreNodesExpandedState(TreeListNodes nodes, List<Guid> expanded)
        {
            if ((nodes != null) && (nodes.Count > 0))
            {
                foreach (TreeListNode node in nodes)
                {
                    Guid nodeGuid = TreeBuilder.GetNodeGuid(node);
                    if (expanded.Contains(nodeGuid))
                    {
                        node.Expanded = true;
                    }
                    RestoreNodesExpandedState(node.Nodes, expanded);
                }
            }
        }

        /// <summary>
        /// Leaves focus unchanged when not even the first path segment matches, for example on an
        /// empty tree.
        /// </summary>
        public void FocusNodeByInfo(string nodeInfo)
        {
            TreeListNode node = GetNodeByInfo(nodeInfo);
            if (node != null)
                tree.FocusedNode = node;
        }


        /// <summary>
        /// Depth-first: collapses every descendant that has children, skips leaves and leaves the
        /// given node's own state alone.
        /// </summary>
        private static void CollapseChildren(TreeListNode node)
        {
            foreach (TreeListNode child in node.Nodes)
            {
                if (child.HasChildren)
                {
                    CollapseChildren(child);
                    child.Expanded = false;
                }
            }
        }

        /// <summary>
        /// If the focused node resolves to an IDocumentViewDocument, it becomes the content view's
        /// displayed object. Otherwise the node is shown as a folder: each direct child becomes a
        /// ListViewItem with its caption and image, and its GetNodeInfo path as Tag.
        /// </summary>
        private void TreeRoot_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (e.Node == null)
            {
                //No node focused anymore
                return;
            }
            if (_initialized)
            {
                focusedNodeInfo = GetNodeInfo(e.Node);
            }
            // Records nothing while disableMovingHistory is true.
            AddToMovingHistory(e.Node);
            if (TreeFocusChanged != null)
            {
                TreeFocusChanged(sender, e);
            }
            IDocumentViewDocument dvd = SelectedObject;
            if (dvd != null)
            {
                _nodeContentView.DisplayedObject = dvd;
                if (RefreshFilter != null)
                    RefreshFilter(sender, e);

            }
            else
            {
                ListViewItem[] items = new ListViewItem[e.Node.Nodes.Count];
                for (int i = 0; i < e.Node.Nodes.Count; i++)
                {
                    TreeListNode child = e.Node.Nodes[i];
                    items[i] = new ListViewItem(child.GetDisplayText(0), child.ImageIndex);
                    items[i].Tag = GetNodeInfo(child);
                }
                _nodeContentView.DisplayFolderContent(items);
            }
        }

        #region UI events
        /// <summary>
        /// Reapplies the filter for the new check state and gives focus back to the content view.
        /// </summary>
        private void cbChildEmployees_CheckedChanged(object sender, EventArgs e)
        {
            TreeApplyStringFilter();
            _nodeContentView.SetFocus();
        }

        /// <summary>
        /// The node added by the private overload is replaced when CommonRefreshTree rebuilds the
        /// whole tree.
        /// </summary>
        public void CreateGroup(object sender, ItemClickEventArgs e)
        {
            CreateGroup(tree.FocusedNode);
            CommonRefreshTree();
        }

        /// <summary>
        /// Returns null when the dialog gives back nothing storable or when no tree node has the
        /// group's ParentID. The new node's Tag is the ORGANIZATIONSGROUPS row with the group's
        /// ModelKey, so GetObjectFromNode can resolve it later.
        /// </summary>
        private TreeListNode CreateGroup(TreeListNode selectedNode)
        {
            IIdentifiableBusinessObject node = GetObjectFromNode<IIdentifiableBusinessObject>(selectedNode);
            IStorableBusinessObject group = BaseView.WindowManager.OpenGroupDialog(this, node, true) as IStorableBusinessObject;
            if (group == null) return null;
            Guid parentID = GuidHelper.GetGuid(group.Attributes["ParentID"]);
            TreeListNode parentNodeRes = TreeBuilder.FindNode(tree, (CompoundKey)parentID);
            if (parentNodeRes == null) return null;
            TreeListNode newNode = tree.AppendNode( new object[] { group.Attributes["Name"] }, parentNodeRes);
            newNode.Tag = DataSetTools.FindEx(VocabulariesLists.Instance["ORGANIZATIONSGROUPS"]._GetContent().Rows, group.ModelKey);
            newNode.ImageIndex = ImageManager.Instance["BusinessObjectsGroup", "icoDefaultFolder"];
            newNode.SelectImageIndex = newNode.ImageIndex;
            return newNode;

        }

        /// <summary>
        /// The tree is rebuilt whether or not the dialog changed anything.
        /// </summary>
        public void EditGroup(object sender, ItemClickEventArgs e)
        {
            IStorableBusinessObject group = GetObjectFromNode<IStorableBusinessObject>(tree.FocusedNode);
            group = WindowManager.OpenGroupDialog(this, group, false) as IStorableBusinessObject;
            CommonRefreshTree();
        }

        /// <summary>
        /// Deletes without asking for confirmation, then rebuilds the tree.
        /// </summary>
        public void DeleteGroup(object sender, ItemClickEventArgs e)
        {
            DeleteGroup(tree.FocusedNode);
            CommonRefreshTree();
        }

        /// <summary>
        /// Picks the tree source by the displayed table. USERS shows DEPARTMENTS with the
        /// lblDepartments header and no extra root. ORGANIZATIONS shows ORGANIZATIONSGROUPS under a
        /// localized "Groups" root with the header hidden. Any other table leaves the tree
        /// unchanged.
        /// </summary>
        public void CommonRefreshTree()
        {
            if (_nodeContentView.DisplayedObject is ModifiableObjectList)
            {
                string tableName = ((_nodeContentView.DisplayedObject as ModifiableObjectList)._GetContent()).TableName;
                switch (tableName)
                {
                    case "USERS":
                        RefreshTree(VocabulariesLists.Instance["DEPARTMENTS"]._GetContent(), null, "lblDepartments");
                        break;
                    case "ORGANIZATIONS":
                        RefreshTree(VocabulariesLists.Instance["ORGANIZATIONSGROUPS"]._GetContent(), TalbeViaResourceManager.Instance.GetString("FormsGroup", "Groups"), null);
                        break;
                    default:
                        break;
                }


            }
        }

        /// <summary>
        /// Only resets fields; the change shows on the next rebuild or filter pass.
        /// </summary>
        public void CleareTreePanel()
        {
            panelFilter = null;
            departmentsFilter = null;               
        }

        /// <summary>
        /// Does nothing when the node does not resolve to an IStorable object.
        /// </summary>
        private void DeleteGroup(TreeListNode selectedNode)
        {
            IBusinessObject group = GetObjectFromNode<IBusinessObject>(selectedNode);
            if (group is IStorable)
            {
                (group as IStorable).Delete();
            }
        }

        private void cbRedundant_CheckedChanged(object sender, EventArgs e)
        {
            TreeApplyStringFilter();
            _nodeContentView.SetFocus();
        }

        /// <summary>
        /// Designer-wired focus handler. It filters only after initialization, returns focus to the
        /// content view, and runs the panel handler with a null sender (year branch, which
        /// reapplies the filter) before raising TreeFocusChanged.
        /// </summary>
        private void tree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (_initialized)
            {
                TreeApplyStringFilter();                
            }
            _nodeContentView.SetFocus();
            if (NPanel != null)
            {
                NPanel_FilterChanged(null, null);
            }
            if (TreeFocusChanged != null)
            {
                TreeFocusChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// The nested ifs require both history to be enabled and a node; a new step empties the
        /// forward stack.
        /// </summary>
        private void AddToMovingHistory(TreeListNode oldNode)
        {
            if (!disableMovingHistory)
            if (oldNode != null)
            {
                movingHistory.Push(oldNode);
                movingForward.Clear();
            }
        }

        /// <summary>
        /// Null when no node is focused or the focused node does not resolve to a document.
        /// </summary>
        public IDocumentViewDocument SelectedObject
        {
            get
            {
                if (tree == null) return null;
                return GetObjectFromNode<IDocumentViewDocument>(tree.FocusedNode);
            }
        }
        #endregion

        #region declared in service interface
        /// <summary>
        /// Prepends each ancestor's GUID, so root A, child B and grandchild C give "A\B\C"; a null
        /// node gives an empty string.
        /// </summary>
        private static string GetNodeInfo(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            StringBuilder sb = new StringBuilder();
            while (node != null)
            {
                Guid guid = TreeBuilder.GetNodeGuid(node);
                if (sb.Length > 0)
                {
                    sb.Insert(0, '\\');
                }
                sb.Insert(0, guid);
                node = node.ParentNode;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Matches one token per level among the children of the previous match and stops at the
        /// first miss. For "A\X" with X gone it returns A. Empty or unparsable tokens compare as
        /// Guid.Empty, and nodeInfo must not be null.
        /// </summary>
        public TreeListNode GetNodeByInfo(string nodeInfo)
        {
            TreeListNodes nodes = tree.Nodes;
            string[] tokens = nodeInfo.Split('\\');
            TreeListNode focusedNode = null;
            foreach (string s in tokens)
            {
                Guid nodeGuid = Guid.Empty;
                if (s != "")
                {
                    try
                    {
                        nodeGuid = new Guid(s);
                    }
                    catch
                    {
                    }
                }
                TreeListNode node = null;
                foreach (TreeListNode child in nodes)
                {
                    if (TreeBuilder.GetNodeGuid(child) == nodeGuid)
                    {
                        node = child;
                        break;
                    }
                }
                if (node == null)
                    break;
                nodes = node.Nodes;
                focusedNode = node;
            }
            return focusedNode;
        }
        #endregion
      
        #region manuga

        /// <summary>
        /// Runs the base setup first, then fetches the sort popup menu by key and attaches it to
        /// this view.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            PopupMenuSort = Manager.GetBarPopupMenu(PetitionerID, SortPopupMenu);
            manager.SetBarPopupMenu(this, PopupMenuSort);
        }
        #endregion

        /// <summary>
        /// Setting the panel does not subscribe to it; InitTree does that.
        /// </summary>
        public NomenclaturePanel NPanel
        {
            get
            {
                return _nPanel;
            }
            set
            {
                if (_nPanel != value)
                {
                    _nPanel = value;
                }
            }
		}

        /// <summary>
        /// Does nothing while the panel is hidden, and expects _nPanel to be set. A CheckBox sender
        /// rebuilds the department tree, restricted to departments found in the panel's rows when
        /// it is checked. Any other sender, including the null used internally, resets the year
        /// filter and reapplies it.
        /// </summary>
        private void NPanel_FilterChanged(object sender, EventArgs e)
        {
            if (_nPanel.Visible)
            {
                if (sender is CheckBox)
                {
                    departmentsFilter = null;
                    var chBox = sender as CheckBox;
                    if (chBox.Checked)
                    {
                        DataTable nomenc = VocabulariesLists.Instance["NOMENCLATURES"]._GetContent();
                        // With a null panelFilter, DataTable.Select returns every row.
                        DataRow[] rows = nomenc.Select(panelFilter);
                        List<object> deptIDs = new List<object>();
                        foreach (DataRow row in rows)
                        {
                            // Duplicates are skipped by value. For rows with departments D1, D1
                            // and D2 the result is "ID = 'D1' OR ID = 'D2'".
                            if ((row["DepartmentID"] != null) && (!deptIDs.Contains(row["DepartmentID"])))
                            {
                                deptIDs.Add(row["DepartmentID"]);
                                if (!string.IsNullOrEmpty(departmentsFilter))
                                    departmentsFilter += " OR ";
                                departmentsFilter += "ID = '" + GuidHelper.GetGuid(row["DepartmentID"]) + "'";
                            }
                        }
                    }
                    // RefreshTree calls back here with a null sender, which takes the year branch,
                    // so the rebuild does not repeat.
                    RefreshTree(VocabulariesLists.Instance["DEPARTMENTS"]._GetContent(), null, "lblDepartments");
                }
                else
                {
                    panelFilter = "Year = " + NPanel.NumValue;
                    TreeApplyStringFilter();
                }
            }
        }

        /// <summary>
        /// Read only by RefreshTree, so a change shows on the next refresh.
        /// </summary>
        public bool CheckPanelVisible
        {
            get
            {
                return checkPanelVisible;
            }
            set
            {
                checkPanelVisible = value;
            }
        }
        /// <summary>
        /// Column compared with the focused row's ID in the first step of TreeApplyStringFilter;
        /// null or empty skips that step.
        /// </summary>
        public string FilterName
        {
            get
            {
                return filterName;
            }
            set
            {
                filterName = value;
            }
        }

        private bool checkPanelVisible = true;

        public TreeNodeContentView NodeContentView
        {
            get
            {
                return _nodeContentView;
            }
            set
            {
                if (_nodeContentView != value)
                {
                    _nodeContentView = value;
                }
            }
		}

        /// <summary>
        /// Back stack of focused nodes filled by AddToMovingHistory; emptied on each RefreshTree.
        /// </summary>
        private readonly Stack<TreeListNode> movingHistory = new Stack<TreeListNode>();
        private readonly Stack<TreeListNode> movingForward = new Stack<TreeListNode>();
        /// <summary>
        /// Starts true, which keeps AddToMovingHistory from recording anything.
        /// </summary>
        private bool disableMovingHistory = true;
        
        #region BaseView callbacks
		/// <summary>
		/// Заполняет список вложенных nodes
		/// </summary>
		public void FillFoldersListView(ListView listView)
		{
			// Lists the focused node's direct children with their bare GUID as Tag, unlike the
			// full path used in TreeRoot_FocusedNodeChanged; a node must be focused. The finally
			// block makes sure the list view resumes drawing even if filling fails.
			listView.BeginUpdate();
			try
			{
				listView.Clear();
                foreach (TreeListNode child in tree.FocusedNode.Nodes)
                {
                    var lvChild = listView.Items.Add(child.GetDisplayText(0));
                    lvChild.Tag = TreeBuilder.GetNodeGuid(child);
                    lvChild.ImageIndex = child.ImageIndex;
                }
			}
			finally
			{
				listView.EndUpdate();
			}
        }
        #endregion

        /// <summary>
        /// Can call ApplyStringFilter twice in one run. First, when FilterName is set, it filters
        /// that column by the focused row's ID, which needs the Tag to be a DataRow. Then it builds
        /// a table-specific expression for USERS, NOMENCLATURES or ORGANIZATIONS.
        /// </summary>
        public void TreeApplyStringFilter()
        {
            if (!string.IsNullOrEmpty(filterName) && tree.FocusedNode != null)
            {
                var objectFilterString = string.Empty;
                if (tree.FocusedNode.Tag != null) {                    
                    objectFilterString = string.Format(filterName + " = {0}", GuidHelper.GetSearchValue((tree.FocusedNode.Tag as DataRow)["ID"]));
                }

                _nodeContentView.ApplyStringFilter(objectFilterString);  
            }

            if (_nodeContentView.DisplayedObject is ModifiableObjectList)
            {
                if ((_nodeContentView.DisplayedObject as ModifiableObjectList)._GetContent().TableName == "USERS" || (_nodeContentView.DisplayedObject as ModifiableObjectList)._GetContent().TableName == "NOMENCLATURES")
                {
                    var filterExpression = string.Empty;

                    if (!string.IsNullOrEmpty(panelFilter))
                    {
                        filterExpression = filterExpression + "(" + panelFilter + ")";
                    }
                    
                    if (tree.FocusedNode != null)
                    {
                        // " and " goes in only when a clause follows, meaning the tree is visible
                        // or the redundant box is unchecked.
                        if (!string.IsNullOrEmpty(panelFilter) && (tree.Visible || !cbRedundant.Checked))
                        {
                            filterExpression += " and ";
                        }

                        if (tree.Visible)
                        {
                            // Single quotes are doubled to escape them in the DataColumn
                            // expression. With panel "Year = N", focus on "Sales" with child
                            // "Support", child box checked and redundant unchecked, the result is
                            // "(Year = N) and ( DepartmentName = 'Sales' or DepartmentName =
                            // 'Support') and (StateID <> 5)".
                            filterExpression += string.Format("( DepartmentName = '{0}'", Convert.ToString(tree.FocusedNode.GetValue(0)).Replace("'", "''"));

                            if (cbChildEmployees.Checked)
                            {
                                // Only direct children are added, not deeper descendants.
                                foreach (TreeListNode child in tree.FocusedNode.Nodes)                            
                                {
                                    filterExpression += string.Format(" or DepartmentName = '{0}'", Convert.ToString(child.GetValue(0)).Replace("'", "''"));
                                }
                            }

                            if (!cbRedundant.Checked)
                            {
                                filterExpression += string.Format(") and ({0} <> {1}", "StateID", 5);
                            }
                            
                            filterExpression += ")";
                        }
                        else if (!cbRedundant.Checked)
                        {
                            filterExpression += string.Format("({0} <> {1})", "StateID", 5);
                        }

                        _nodeContentView.ApplyStringFilter(filterExpression);
                    }
                    else
                    {
                        // With no focused node there is no department clause, only the panel
                        // filter and the optional StateID clause.
                        if (!cbRedundant.Checked)
                        {
                            if (!string.IsNullOrEmpty(panelFilter))
                            {
                                filterExpression += " and ";
                            }
                            filterExpression += string.Format("({0} <> {1})", "StateID", 5);
                        }
                        _nodeContentView.ApplyStringFilter(filterExpression);
                    }
                }
                else
                {
                    // Filters organizations by ParentID equal to the focused group's ID. The
                    // Tag-less "Groups" root gives no ParentID clause, so only "(StateID <> 5)"
                    // remains when redundant is unchecked; a group gives "ParentID = <value> AND
                    // (StateID <> 5)".
                    if ((_nodeContentView.DisplayedObject as ModifiableObjectList)._GetContent().TableName == "ORGANIZATIONS" && tree.FocusedNode != null)
                    {
                        var filterExpression = string.Empty;
                        if (tree.FocusedNode.Tag != null)
                        {
                            filterExpression = string.Format("ParentID = {0}", GuidHelper.GetSearchValue((tree.FocusedNode.Tag as DataRow)["ID"]));
                        }


                        if (!cbRedundant.Checked)
                        {
                            if (string.IsNullOrEmpty(filterExpression))
                            {
                                filterExpression += string.Format("({0} <> {1})", "StateID", 5);
                            }
                            else
                            {
                                filterExpression += string.Format(" AND ({0} <> {1})", "StateID", 5);
                            }
                        }

                        _nodeContentView.ApplyStringFilter(filterExpression);
                    }
                }
            }
        }
    }
}
