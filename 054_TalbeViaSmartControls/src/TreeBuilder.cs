using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using log4net;
using BusinessObject = TalbeVia.BusinessObjects.Base.BusinessObject;
using Folder = TalbeVia.CommonConstants.InstructionConstants.Folder;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Builds the nodes of the main tree (documents, instructions, tasks, vocabularies). Section
    /// nodes are tagged with a fixed Guid, predefined instruction folders with the current user's
    /// folder list, and the objects of the vocabularies with a VocabularyListItem.
    /// </summary>
    public class TreeBuilder : ITreeBuilder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string ImagesGroup = "BusinessObjectsGroup";
        private const string CaptionsGroup = "FormsGroup";
        private const string DefaultFolderImage = "icoDefaultFolder";
        private const string InstructionFoldersList = "INSTRUCTIONFOLDERS";
        private const string ConsolidatedInstructionFoldersList = "CONSOLIDATEDINSTRUCTIONFOLDERS";

        /// <summary>
        /// Ids of the instruction root folders (InstructionConstants.Folder.MailRoot, ArchiveRoot).
        /// </summary>
        public static readonly Guid InstructionsNodeID = GuidHelper.GetGuid((long)Folder.MailRoot);
        public static readonly Guid InstructionsArchiveNodeID = GuidHelper.GetGuid((long)Folder.ArchiveRoot);

        /// <summary>
        /// Tags of the other section nodes: value not given by any source; negative numbers, which
        /// no object id takes.
        /// </summary>
        private static readonly Guid DocumentsNodeID = GuidHelper.GetGuid(-1L);
        private static readonly Guid JournalsNodeID = GuidHelper.GetGuid(-2L);
        private static readonly Guid ConsolidatedJournalsNodeID = GuidHelper.GetGuid(-3L);
        private static readonly Guid SharedFoldersNodeID = GuidHelper.GetGuid(-4L);
        private static readonly Guid PrivateFoldersNodeID = GuidHelper.GetGuid(-5L);
        private static readonly Guid SearchFoldersNodeID = GuidHelper.GetGuid(-6L);
        private static readonly Guid DocumentArchiveNodeID = GuidHelper.GetGuid(-7L);
        private static readonly Guid ArchiveJournalsNodeID = GuidHelper.GetGuid(-8L);
        private static readonly Guid ArchiveConsolidatedJournalsNodeID = GuidHelper.GetGuid(-9L);
        private static readonly Guid ArchiveSearchFoldersNodeID = GuidHelper.GetGuid(-10L);
        private static readonly Guid TasksNodeID = GuidHelper.GetGuid(-11L);
        private static readonly Guid VocabulariesNodeID = GuidHelper.GetGuid(-12L);

        private static readonly Regex UnreadCountRegex = new Regex(@"^(?<title>.*?)\s+\(\d+\)$");

        /// <summary>
        /// True once a built tree shows the logically deleted documents node.
        /// </summary>
        public static bool LogicalDeletedFolderVisible { get; private set; }

        private readonly bool _hideUserInstructionFolders;

        public TreeBuilder() : this(false)
        {
        }

        /// <summary>
        /// hideUserInstructionFolders leaves the user-created instruction folders out of the tree.
        /// </summary>
        public TreeBuilder(bool hideUserInstructionFolders)
        {
            _hideUserInstructionFolders = hideUserInstructionFolders;
            BannedFolders = new Guid[0];
        }

        #region Static helpers

        /// <summary>
        /// The Guid a node stands for: a Guid tag itself, the ID of a data row or vocabulary item,
        /// the UID of an object or list. A null node or a node without such a tag gives Guid.Empty.
        /// </summary>
        public static Guid GetNodeGuid(TreeListNode node)
        {
            object tag = node == null ? null : node.Tag;
            if (tag is Guid)
                return (Guid)tag;
            if (tag is DataRow)
                return GuidHelper.GetGuid(((DataRow)tag)["ID"]);
            if (tag is VocabularyListItem)
                return ((VocabularyListItem)tag).ID.GuidAt(0);
            if (tag is IIdentifiable)
                return ((IIdentifiable)tag).UID;
            return Guid.Empty;
        }

        /// <summary>
        /// The path of node Guids from the top level down to the node, joined by backslashes; a
        /// null node gives an empty string. GetNodeByInfo follows it back.
        /// </summary>
        public static string GetNodeInfo(TreeListNode node)
        {
            StringBuilder info = new StringBuilder();
            for (; node != null; node = node.ParentNode)
            {
                if (info.Length > 0)
                    info.Insert(0, '\\');
                info.Insert(0, GetNodeGuid(node));
            }
            return info.ToString();
        }

        /// <summary>
        /// The Guid of the instruction folder the node lies in: the node itself or its nearest
        /// ancestor that is a root, predefined or user instruction folder; Guid.Empty outside them.
        /// </summary>
        public static Guid GetInstructionFolderNodeGuid(TreeListNode node)
        {
            for (; node != null; node = node.ParentNode)
            {
                if (IsInstructionFolderNode(node))
                    return GetNodeGuid(node);
            }
            return Guid.Empty;
        }

        /// <summary>
        /// A name no child of the node has: the name itself, else the name with the first free
        /// number, e.g. "Folder (2)". caseSensitive = false compares names ignoring case.
        /// </summary>
        public static string GetFolderName(bool caseSensitive, TreeListNode node, string folderName)
        {
            if (node == null)
                return folderName;
            StringComparer comparer = caseSensitive ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase;
            HashSet<string> names = new HashSet<string>(comparer);
            foreach (TreeListNode child in node.Nodes)
                names.Add(child.GetDisplayText(0));
            string result = folderName;
            for (int i = 2; names.Contains(result); i++)
                result = string.Format("{0} ({1})", folderName, i);
            return result;
        }

        public static TreeListNode FindNode(TreeList tree, CompoundKey id)
        {
            return tree == null ? null : FindNode(tree.Nodes, id);
        }

        /// <summary>
        /// Depth-first search for the first node whose Guid (GetNodeGuid) is the id's.
        /// </summary>
        public static TreeListNode FindNode(TreeListNodes nodes, CompoundKey id)
        {
            if (nodes == null || id == null)
                return null;
            Guid guid = id.GuidAt(0);
            foreach (TreeListNode node in nodes)
            {
                if (GetNodeGuid(node) == guid)
                    return node;
                TreeListNode found = FindNode(node.Nodes, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Builds the rows of a table with ID, Name and ParentID (departments, groups) as a tree
        /// under parentNode (top level when null). filter, when given, selects the rows as
        /// DataTable.Select does; a row whose parent is not selected goes to the top.
        /// </summary>
        public static void BuildTree(TreeList tree, DataTable data, TreeListNode parentNode, string filter)
        {
            if (data == null)
                return;
            DataRow[] rows = string.IsNullOrEmpty(filter) ? data.Select() : data.Select(filter);
            AddRowsTree(tree, GroupByParent(rows, true), Guid.Empty, parentNode, row => row, "Name", DefaultFolderImage);
        }

        /// <summary>
        /// Rows keyed by the Guid of their parent (ParentID). orphansToTop puts rows whose parent
        /// is not among the rows under Guid.Empty too.
        /// </summary>
        private static Dictionary<Guid, List<DataRow>> GroupByParent(IEnumerable<DataRow> rows, bool orphansToTop)
        {
            List<DataRow> list = rows.ToList();
            HashSet<Guid> ids = new HashSet<Guid>(list.Select(r => GuidHelper.GetGuid(r["ID"])));
            Dictionary<Guid, List<DataRow>> result = new Dictionary<Guid, List<DataRow>>();
            foreach (DataRow row in list)
            {
                Guid parent = row.Table.Columns.Contains("ParentID") ? GuidHelper.GetGuid(row["ParentID"]) : Guid.Empty;
                if (orphansToTop && !ids.Contains(parent))
                    parent = Guid.Empty;
                List<DataRow> children;
                if (!result.TryGetValue(parent, out children))
                    result[parent] = children = new List<DataRow>();
                children.Add(row);
            }
            return result;
        }

        private static void AddRowsTree(TreeList tree, Dictionary<Guid, List<DataRow>> rows, Guid parentID, TreeListNode parentNode,
                                        Func<DataRow, object> tag, string captionColumn, string image)
        {
            List<DataRow> children;
            if (!rows.TryGetValue(parentID, out children))
                return;
            foreach (DataRow row in children)
            {
                Guid id = GuidHelper.GetGuid(row["ID"]);
                TreeListNode node = CreateNode(tree, parentNode, Convert.ToString(row[captionColumn]), image, tag(row));
                if (id != parentID)
                    AddRowsTree(tree, rows, id, node, tag, captionColumn, image);
            }
        }

        private static TreeListNode CreateNode(TreeList tree, TreeListNode parentNode, string caption, string image, object tag)
        {
            TreeListNode node = tree.AppendNode(new object[] { caption }, parentNode);
            node.Tag = tag;
            node.ImageIndex = ImageManager.Instance[ImagesGroup, image];
            node.SelectImageIndex = node.ImageIndex;
            return node;
        }

        private static string GetCaption(string resourceName)
        {
            return TalbeViaResourceManager.Instance.GetString(CaptionsGroup, resourceName, resourceName);
        }

        private static bool IsInstructionFolderNode(TreeListNode node)
        {
            object tag = node.Tag;
            if (tag is Guid)
                return (Guid)tag == InstructionsNodeID || (Guid)tag == InstructionsArchiveNodeID;
            VocabularyListItem item = tag as VocabularyListItem;
            if (item != null)
                return item.ListName == InstructionFoldersList || item.ListName == ConsolidatedInstructionFoldersList;
            return tag is SimpleObjectList && InstructionFolder.IsPredefinedFolder(((SimpleObjectList)tag).UID);
        }

        private static DataTable GetVocabulary(string listName)
        {
            IObjectList list = ((IObjectListContainer)VocabulariesLists.Instance)[listName];
            return list == null ? null : list._GetContent();
        }

        private static IEnumerable<DataRow> Rows(DataTable table)
        {
            return table == null ? Enumerable.Empty<DataRow>() : table.Rows.Cast<DataRow>();
        }

        #endregion

        #region Nodes

        public TreeListNode TreeNodeDocuments { get; private set; }
        public TreeListNode TreeNodeTasks { get; private set; }
        public TreeListNode TreeNodeProjectTasks { get; private set; }
        public TreeListNode TreeNodeExecutingTasks { get; private set; }
        public TreeListNode TreeNodeUnderControlTasks { get; private set; }
        public TreeListNode TreeNodeSuspendingTasks { get; private set; }
        public TreeListNode TreeNodeArchiveTasks { get; private set; }
        public TreeListNode TreeNodeJournals { get; private set; }
        public TreeListNode TreeNodeConsolidatedJournals { get; private set; }
        public TreeListNode TreeNodeCurrentlyEditedFiles { get; private set; }
        public TreeListNode TreeNodeDocumentArchive { get; private set; }
        public TreeListNode TreeNodeArchiveJournals { get; private set; }
        public TreeListNode TreeNodeArchiveConsolidatedJournals { get; private set; }
        public TreeListNode TreeNodeSharedFolders { get; private set; }
        public TreeListNode TreeNodePrivateFolders { get; private set; }
        public TreeListNode TreeNodeDocumentSearchFolders { get; private set; }
        public TreeListNode TreeNodeLogicallyDeleted { get; private set; }
        public TreeListNode TreeNodeArchiveDocumentSearchFolders { get; private set; }
        public TreeListNode TreeNodeInstructions { get; private set; }
        public TreeListNode TreeNodeInbox { get; private set; }
        public TreeListNode TreeNodeDrafts { get; private set; }
        public TreeListNode TreeNodeUnderControl { get; private set; }
        public TreeListNode TreeNodeSentItems { get; private set; }
        public TreeListNode TreeNodeExecutionControl { get; private set; }
        public TreeListNode TreeNodeInitiatorTaskFolder { get; private set; }
        public TreeListNode TreeNodeArchive { get; private set; }
        public TreeListNode TreeNodeInboxArchive { get; private set; }
        public TreeListNode TreeNodeSentItemsArchive { get; private set; }
        public TreeListNode TreeNodeControlDisabled { get; private set; }
        public TreeListNode TreeNodeExecutionControlArchive { get; private set; }
        public TreeListNode TreeNodeInitiatorTaskFolderArchive { get; private set; }
        public TreeListNode TreeNodeVocabularies { get; private set; }

        public IEnumerable<Guid> BannedFolders { get; set; }

        /// <summary>
        /// True when the user sees a shared document folder, i.e. one without an owner.
        /// </summary>
        public bool SharedFoldersVisible
        {
            get
            {
                return Rows(GetVocabulary("DOCUMENTFOLDERS"))
                    .Any(r => !r.Table.Columns.Contains("OwnerID") || r["OwnerID"] == DBNull.Value);
            }
        }

        #endregion

        #region Helpers

        public bool IsParent(TreeListNode node, TreeListNode testedNode)
        {
            return node != null && testedNode != null && node.HasAsParent(testedNode);
        }

        public bool SelfOrParent(TreeListNode node, TreeListNode testedNode)
        {
            return node != null && (node == testedNode || IsParent(node, testedNode));
        }

        /// <summary>
        /// Predefined folders are shown by their caption, other folders by their own name.
        /// </summary>
        public string GetInstructionFolderName(InstructionFolder folder)
        {
            if (folder == null)
                return string.Empty;
            string caption = GetPredefinedFolderCaption(GuidHelper.ConvertToLong(folder.UID));
            return caption != null ? GetCaption(caption) : folder.FolderName;
        }

        private static string GetPredefinedFolderCaption(long id)
        {
            switch ((Folder)id)
            {
                case Folder.MailRoot: return "treeNodeInstructions";
                case Folder.Inbox: return InstructionNodesResourceNames.InboxCaption;
                case Folder.SentItems: return InstructionNodesResourceNames.SentItemsCaption;
                case Folder.Drafts: return InstructionNodesResourceNames.DraftsCaption;
                case Folder.UnderControl: return InstructionNodesResourceNames.UnderControlCaption;
                case Folder.ExecutionControl:
                case Folder.ExecutionControlArchive: return InstructionNodesResourceNames.ExecutionControlCaption;
                case Folder.Initiated:
                case Folder.InitiatedArchive: return InstructionNodesResourceNames.InitiatorTaskFolderCaption;
                case Folder.ArchiveRoot: return InstructionNodesResourceNames.ArchiveCaption;
                case Folder.InboxArchive: return InstructionNodesResourceNames.InboxArchiveCaption;
                case Folder.SentItemsArchive: return InstructionNodesResourceNames.SentItemsArchiveCaption;
                case Folder.UnderControlArchive: return InstructionNodesResourceNames.ControlDisabledCaption;
                default: return null;
            }
        }

        /// <summary>
        /// Moves the user folders among the node's children before the predefined ones, keeping
        /// their order.
        /// </summary>
        public void BringUserFoldersToFront(TreeListNode instructionNode)
        {
            if (instructionNode == null)
                return;
            List<TreeListNode> userFolders = instructionNode.Nodes.Cast<TreeListNode>()
                .Where(n => n.Tag is VocabularyListItem).ToList();
            for (int i = 0; i < userFolders.Count; i++)
                instructionNode.TreeList.SetNodeIndex(userFolders[i], i);
        }

        /// <summary>
        /// The node under which the node's folder hangs: an instruction root itself, the
        /// predefined folder or top user folder under it, or for other sections the node's
        /// second-level ancestor. Null when the node is null.
        /// </summary>
        public TreeListNode GetBaseNode(TreeListNode node)
        {
            if (node == null || node == TreeNodeInstructions || node == TreeNodeArchive || node.ParentNode == null)
                return node;
            while (node.ParentNode != null && node.ParentNode != TreeNodeInstructions && node.ParentNode != TreeNodeArchive
                   && node.ParentNode.ParentNode != null)
            {
                node = node.ParentNode;
            }
            return node;
        }

        /// <summary>
        /// Follows a GetNodeInfo path level by level and returns the deepest node matched, so a
        /// stale path lands on its nearest surviving ancestor; null when nothing matches.
        /// </summary>
        public TreeListNode GetNodeByInfo(string nodeInfo, TreeListNodes nodes)
        {
            if (string.IsNullOrEmpty(nodeInfo))
                return null;
            TreeListNode result = null;
            foreach (string part in nodeInfo.Split('\\'))
            {
                Guid guid;
                if (nodes == null || !Guid.TryParse(part, out guid))
                    break;
                TreeListNode node = nodes.Cast<TreeListNode>().FirstOrDefault(n => GetNodeGuid(n) == guid);
                if (node == null)
                    break;
                result = node;
                nodes = node.Nodes;
            }
            return result;
        }

        #endregion

        #region Building

        /// <summary>
        /// Clears the tree and builds the chosen sections in the order documents, instructions,
        /// tasks, vocabularies.
        /// </summary>
        public TreeList BuildTree(TreeList treeList, bool isDocumentsNodeVisible, bool isInstructionsNodeVisible,
                                  bool isTasksNodeVisible, bool isVocabulariesNodeVisible, JournalsSorting sorting,
                                  JournalsGrouping grouping)
        {
            treeList.ClearNodes();
            ClearNodes();
            if (isDocumentsNodeVisible)
                BuildDocumentsNode(treeList, DocumentsNodes.All, sorting, grouping);
            if (isInstructionsNodeVisible)
                BuildMainTreeInstructionsNode(treeList);
            if (isTasksNodeVisible)
                BuildTasksNode(treeList);
            if (isVocabulariesNodeVisible)
                BuildVocabulariesNode(treeList);
            return treeList;
        }

        private void ClearNodes()
        {
            foreach (PropertyInfo property in typeof(TreeBuilder).GetProperties())
            {
                if (property.PropertyType == typeof(TreeListNode))
                    property.SetValue(this, null, null);
            }
            LogicalDeletedFolderVisible = false;
        }

        /// <summary>
        /// Shared folders need a shared folder the user sees, the logically deleted documents the
        /// DocLogicalDeleting option.
        /// </summary>
        public DocumentsNodes FilterVisibleNodes(DocumentsNodes nodesMode)
        {
            if (!SharedFoldersVisible)
                nodesMode &= ~DocumentsNodes.SharedFolders;
            if (!Options.GetBool("DocLogicalDeleting"))
                nodesMode &= ~DocumentsNodes.LogicalDeleted;
            return nodesMode;
        }

        /// <summary>
        /// Journals are sorted by name and listed without grouping.
        /// </summary>
        public void BuildDocumentsNode(TreeList treeList, DocumentsNodes visibleNodes)
        {
            BuildDocumentsNode(treeList, visibleNodes, JournalsSorting.SortByName, JournalsGrouping.PlainJournals);
        }

        /// <summary>
        /// Builds the documents section; the archive section (archive journals and search folders)
        /// is a second top-level node.
        /// </summary>
        public void BuildDocumentsNode(TreeList treeList, DocumentsNodes visibleNodes, JournalsSorting sorting, JournalsGrouping grouping)
        {
            DocumentsNodes nodes = FilterVisibleNodes(visibleNodes);
            if ((nodes & DocumentsNodes.Documents) == 0)
                return;
            TreeNodeDocuments = CreateNode(treeList, null, GetCaption("treeNodeDocuments"), "icoDocuments", DocumentsNodeID);
            if ((nodes & DocumentsNodes.Journals) != 0)
                TreeNodeJournals = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodeJournals"), "icoJournal", JournalsNodeID);
            if ((nodes & DocumentsNodes.ConsolidatedJournals) != 0)
                TreeNodeConsolidatedJournals = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodeConsolidatedJournals"), "icoConsolidatedJournal", ConsolidatedJournalsNodeID);
            if ((nodes & DocumentsNodes.SharedFolders) != 0)
                TreeNodeSharedFolders = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodeSharedFolders"), DefaultFolderImage, SharedFoldersNodeID);
            if ((nodes & DocumentsNodes.PrivateFolders) != 0)
                TreeNodePrivateFolders = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodePrivateFolders"), DefaultFolderImage, PrivateFoldersNodeID);
            FillDocumentsFolders(TreeNodeSharedFolders, TreeNodePrivateFolders);
            if ((nodes & DocumentsNodes.Search) != 0)
            {
                TreeNodeDocumentSearchFolders = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodeDocumentSearchFolders"), DefaultFolderImage, SearchFoldersNodeID);
                FillSearchDocumentsFolders(TreeNodeDocumentSearchFolders);
            }
            if ((nodes & DocumentsNodes.CurrentlyEditedFiles) != 0)
                TreeNodeCurrentlyEditedFiles = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodeCurrentlyEditedFiles"), DefaultFolderImage, SpecialLists.Instance.CurrentlyEditedFiles);
            if ((nodes & DocumentsNodes.LogicalDeleted) != 0)
            {
                TreeNodeLogicallyDeleted = CreateNode(treeList, TreeNodeDocuments, GetCaption("treeNodeLogicallyDeleted"), DefaultFolderImage, SpecialLists.Instance.DeletedDocuments);
                LogicalDeletedFolderVisible = true;
            }
            if ((nodes & (DocumentsNodes.Archive | DocumentsNodes.ArchiveSearch)) != 0)
                TreeNodeDocumentArchive = CreateNode(treeList, null, GetCaption("treeNodeDocumentArchive"), InstructionNodesResourceNames.ArchiveImage, DocumentArchiveNodeID);
            if ((nodes & DocumentsNodes.Archive) != 0)
            {
                TreeNodeArchiveJournals = CreateNode(treeList, TreeNodeDocumentArchive, GetCaption("treeNodeArchiveJournals"), "icoJournal", ArchiveJournalsNodeID);
                TreeNodeArchiveConsolidatedJournals = CreateNode(treeList, TreeNodeDocumentArchive, GetCaption("treeNodeArchiveConsolidatedJournals"), "icoConsolidatedJournal", ArchiveConsolidatedJournalsNodeID);
            }
            if ((nodes & DocumentsNodes.ArchiveSearch) != 0)
            {
                TreeNodeArchiveDocumentSearchFolders = CreateNode(treeList, TreeNodeDocumentArchive, GetCaption("treeNodeArchiveDocumentSearchFolders"), DefaultFolderImage, ArchiveSearchFoldersNodeID);
                FillArchiveSearchDocumentsFolders(TreeNodeArchiveDocumentSearchFolders);
            }
            BuildJournalsTree(treeList, sorting, grouping);
        }

        /// <summary>
        /// Refills every journal node that the tree has, in the given sorting and grouping;
        /// consolidated journals are never grouped by department.
        /// </summary>
        public void BuildJournalsTree(TreeList treeList, JournalsSorting sorting, JournalsGrouping grouping)
        {
            treeList.BeginUpdate();
            try
            {
                if (TreeNodeJournals != null)
                    FillJournalsTree(TreeNodeJournals, GetVocabulary("JOURNALS"), "JOURNALS", sorting, grouping);
                if (TreeNodeConsolidatedJournals != null)
                    FillJournalsTree(TreeNodeConsolidatedJournals, GetVocabulary("CONSOLIDATEDJOURNALS"), "CONSOLIDATEDJOURNALS", sorting, JournalsGrouping.PlainJournals);
                if (TreeNodeArchiveJournals != null)
                    FillJournalsTree(TreeNodeArchiveJournals, GetVocabulary("ARCHIVEJOURNALS"), "ARCHIVEJOURNALS", sorting, grouping);
                if (TreeNodeArchiveConsolidatedJournals != null)
                    FillJournalsTree(TreeNodeArchiveConsolidatedJournals, GetVocabulary("ARCHIVECONSOLIDATEDJOURNALS"), "ARCHIVECONSOLIDATEDJOURNALS", sorting, JournalsGrouping.PlainJournals);
            }
            finally
            {
                treeList.EndUpdate();
            }
        }

        /// <summary>
        /// Journals are sorted by Name or Index. PlainDepartments puts them under a flat list of
        /// their departments, DepartmentsTree under the department hierarchy; journals of no known
        /// department stay directly under parentNode.
        /// </summary>
        public void FillJournalsTree(TreeListNode parentNode, DataTable journalsTable, string nodeType, JournalsSorting journalsSorting, JournalsGrouping journalsGrouping)
        {
            parentNode.Nodes.Clear();
            if (journalsTable == null)
                return;
            string sortColumn = journalsSorting == JournalsSorting.SortByIndex && journalsTable.Columns.Contains("Index") ? "Index" : "Name";
            DataRow[] journals = journalsTable.Select(null, sortColumn);
            DataTable departments = GetVocabulary("DEPARTMENTS");
            if (journalsGrouping == JournalsGrouping.PlainJournals || departments == null || !journalsTable.Columns.Contains("DepartmentID"))
            {
                BuildJournalsList(parentNode, journals, nodeType);
                return;
            }
            DataRow[] departmentRows = departments.Select(null, "Name");
            HashSet<Guid> departmentIDs = new HashSet<Guid>(departmentRows.Select(r => GuidHelper.GetGuid(r["ID"])));
            if (journalsGrouping == JournalsGrouping.PlainDepartments)
                BuildDepartmentsList(parentNode, departmentRows, journals, nodeType);
            else
                AddDepartmentsTree(parentNode, GroupByParent(departmentRows, true), Guid.Empty, journals, nodeType);
            BuildJournalsList(parentNode, journals.Where(j => !departmentIDs.Contains(GuidHelper.GetGuid(j["DepartmentID"]))).ToList(), nodeType);
        }

        /// <summary>
        /// Adds a department and its subdepartments only when they hold journals.
        /// </summary>
        private bool AddDepartmentsTree(TreeListNode parentNode, Dictionary<Guid, List<DataRow>> departments, Guid parentID, DataRow[] journals, string nodeType)
        {
            List<DataRow> children;
            bool added = false;
            if (!departments.TryGetValue(parentID, out children))
                return false;
            foreach (DataRow department in children)
            {
                Guid id = GuidHelper.GetGuid(department["ID"]);
                TreeListNode node = AddChildNode(parentNode, department, "DEPARTMENTS");
                bool hasSubdepartments = id != parentID && AddDepartmentsTree(node, departments, id, journals, nodeType);
                List<DataRow> own = journals.Where(j => GuidHelper.GetGuid(j["DepartmentID"]) == id).ToList();
                BuildJournalsList(node, own, nodeType);
                if (!hasSubdepartments && own.Count == 0)
                    node.TreeList.DeleteNode(node);
                else
                    added = true;
            }
            return added;
        }

        public void BuildJournalsList(TreeListNode root, ICollection journals, string nodeType)
        {
            foreach (DataRow journal in journals)
                AddChildNode(root, journal, nodeType);
        }

        /// <summary>
        /// Each department that holds journals gets a node with its journals.
        /// </summary>
        public void BuildDepartmentsList(TreeListNode parent, ICollection departments, ICollection journals, string nodeType)
        {
            List<DataRow> journalRows = journals.Cast<DataRow>().ToList();
            foreach (DataRow department in departments)
            {
                Guid id = GuidHelper.GetGuid(department["ID"]);
                List<DataRow> own = journalRows.Where(j => GuidHelper.GetGuid(j["DepartmentID"]) == id).ToList();
                if (own.Count > 0)
                    BuildJournalsList(AddChildNode(parent, department, "DEPARTMENTS"), own, nodeType);
            }
        }

        /// <summary>
        /// A node for the row of the named vocabulary, tagged with the matching VocabularyListItem.
        /// </summary>
        public TreeListNode AddChildNode(TreeListNode parentNode, DataRow child, string nodeType)
        {
            string name = Convert.ToString(child["Name"]);
            VocabularyListItem item = new VocabularyListItem { ListName = nodeType, ID = new CompoundKey(GuidHelper.GetGuid(child["ID"])), Name = name, OriginalCaption = name };
            return CreateNode(parentNode.TreeList, parentNode, name, GetImageName(nodeType), item);
        }

        private static string GetImageName(string listName)
        {
            switch (listName)
            {
                case "JOURNALS":
                case "ARCHIVEJOURNALS":
                    return "icoJournal";
                case "CONSOLIDATEDJOURNALS":
                case "ARCHIVECONSOLIDATEDJOURNALS":
                    return "icoConsolidatedJournal";
                case ConsolidatedInstructionFoldersList:
                    return InstructionNodesResourceNames.ConsolidatedInstructionFolderImage;
                default:
                    return DefaultFolderImage;
            }
        }

        /// <summary>
        /// Adds the children of the folder (folders maps a parent Guid to its child rows) and their
        /// subfolders; banned folders are left out with their subfolders.
        /// </summary>
        public void AddFolderChilds(TreeListNode parentNode, IDictionary folders, Guid folder, string nodeType, bool ignorePredefined)
        {
            IEnumerable children = folders[folder] as IEnumerable;
            if (children == null)
                return;
            foreach (DataRow child in children)
            {
                Guid id = GuidHelper.GetGuid(child["ID"]);
                if (id == folder || BannedFolders.Contains(id) || (ignorePredefined && InstructionFolder.IsPredefinedFolder(id)))
                    continue;
                AddFolderChilds(AddChildNode(parentNode, child, nodeType), folders, id, nodeType, ignorePredefined);
            }
        }

        /// <summary>
        /// Fills the shared and private folder nodes from DOCUMENTFOLDERS. A top folder without an
        /// owner is shared, one with an owner private; the first of each kind is the section node's
        /// own folder, the others hang under it.
        /// </summary>
        public void FillDocumentsFolders(TreeListNode treeNodeSharedFolders, TreeListNode treeNodePrivateFolders)
        {
            DataTable table = GetVocabulary("DOCUMENTFOLDERS");
            Dictionary<Guid, List<DataRow>> folders = GroupByParent(Rows(table), true);
            foreach (TreeListNode section in new[] { treeNodeSharedFolders, treeNodePrivateFolders })
            {
                if (section != null)
                {
                    section.Nodes.Clear();
                    section.Tag = section == treeNodeSharedFolders ? SharedFoldersNodeID : PrivateFoldersNodeID;
                }
            }
            List<DataRow> roots;
            if (!folders.TryGetValue(Guid.Empty, out roots))
                return;
            foreach (DataRow root in roots)
            {
                bool shared = !table.Columns.Contains("OwnerID") || root["OwnerID"] == DBNull.Value;
                TreeListNode section = shared ? treeNodeSharedFolders : treeNodePrivateFolders;
                Guid id = GuidHelper.GetGuid(root["ID"]);
                if (section == null || BannedFolders.Contains(id))
                    continue;
                if (section.Tag is Guid)
                {
                    section.Tag = new VocabularyListItem { ListName = "DOCUMENTFOLDERS", ID = new CompoundKey(id), Name = Convert.ToString(root["Name"]), OriginalCaption = section.GetDisplayText(0) };
                    AddFolderChilds(section, folders, id, "DOCUMENTFOLDERS", false);
                }
                else
                {
                    AddFolderChilds(AddChildNode(section, root, "DOCUMENTFOLDERS"), folders, id, "DOCUMENTFOLDERS", false);
                }
            }
        }

        public void FillSearchDocumentsFolders(TreeListNode treeNodeSearchFolders)
        {
            FillFolders(treeNodeSearchFolders, "DOCUMENTSEARCHFOLDERS");
        }

        public void FillArchiveSearchDocumentsFolders(TreeListNode treeNodeSearchFolders)
        {
            FillFolders(treeNodeSearchFolders, "ARCHIVEDOCUMENTSEARCHFOLDERS");
        }

        private void FillFolders(TreeListNode node, string listName)
        {
            if (node == null)
                return;
            node.Nodes.Clear();
            AddFolderChilds(node, GroupByParent(Rows(GetVocabulary(listName)), true), Guid.Empty, listName, false);
        }

        /// <summary>
        /// The instructions node with its predefined folders, the archive node under it with the
        /// archive folders, and the user folders unless they are hidden.
        /// </summary>
        public void BuildMainTreeInstructionsNode(TreeList treeList)
        {
            TreeNodeInstructions = CreateNode(treeList, null, GetCaption("treeNodeInstructions"), InstructionNodesResourceNames.InboxImage, InstructionsNodeID);
            BuildInstructionTree(treeList, (long)Folder.MailRoot, _hideUserInstructionFolders);
            TreeNodeArchive = CreateNode(treeList, TreeNodeInstructions, GetCaption(InstructionNodesResourceNames.ArchiveCaption), InstructionNodesResourceNames.ArchiveImage, InstructionsArchiveNodeID);
            BuildInstructionTree(treeList, (long)Folder.ArchiveRoot, _hideUserInstructionFolders);
        }

        /// <summary>
        /// Adds the predefined folders of the root folder with the given id (MailRoot or
        /// ArchiveRoot) under its node, in the order of the distribution tables, then the user
        /// and consolidated folders under the root itself.
        /// </summary>
        public void BuildInstructionTree(TreeList tree, long _rootNodeID, bool hideUserFolders)
        {
            TreeListNode root = FindNode(tree, _rootNodeID);
            if (root == null)
                return;
            bool archive = _rootNodeID == (long)Folder.ArchiveRoot;
            if (!archive)
            {
                TreeNodeInbox = AddPredefinedFolder(root, "INBOX", InstructionNodesResourceNames.InboxCaption, InstructionNodesResourceNames.InboxImage, hideUserFolders);
                TreeNodeSentItems = AddPredefinedFolder(root, "SENTITEMS", InstructionNodesResourceNames.SentItemsCaption, InstructionNodesResourceNames.SentItemsImage, hideUserFolders);
                TreeNodeInitiatorTaskFolder = AddPredefinedFolder(root, "INITIATED", InstructionNodesResourceNames.InitiatorTaskFolderCaption, InstructionNodesResourceNames.InitiatorTaskFolderImage, hideUserFolders);
                TreeNodeDrafts = AddPredefinedFolder(root, "DRAFTS", InstructionNodesResourceNames.DraftsCaption, InstructionNodesResourceNames.DraftsImage, hideUserFolders);
                TreeNodeUnderControl = AddPredefinedFolder(root, "UNDERCONTROL", InstructionNodesResourceNames.UnderControlCaption, InstructionNodesResourceNames.UnderControlImage, hideUserFolders);
                TreeNodeExecutionControl = AddPredefinedFolder(root, "EXECUTIONCONTROL", InstructionNodesResourceNames.ExecutionControlCaption, InstructionNodesResourceNames.ExecutionControlImage, hideUserFolders);
                EnsureUnreadInstructionCount();
            }
            else
            {
                TreeNodeInboxArchive = AddPredefinedFolder(root, "INBOXARCHIVE", InstructionNodesResourceNames.InboxArchiveCaption, InstructionNodesResourceNames.ArchiveImage, hideUserFolders);
                TreeNodeSentItemsArchive = AddPredefinedFolder(root, "SENTITEMSARCHIVE", InstructionNodesResourceNames.SentItemsArchiveCaption, InstructionNodesResourceNames.ArchiveImage, hideUserFolders);
                TreeNodeInitiatorTaskFolderArchive = AddPredefinedFolder(root, "INITIATEDARCHIVE", InstructionNodesResourceNames.InitiatorTaskFolderCaption, InstructionNodesResourceNames.ArchiveImage, hideUserFolders);
                TreeNodeControlDisabled = AddPredefinedFolder(root, "CONTROLDISABLED", InstructionNodesResourceNames.ControlDisabledCaption, InstructionNodesResourceNames.ControlDisabledImage, hideUserFolders);
                TreeNodeExecutionControlArchive = AddPredefinedFolder(root, "EXECUTIONCONTROLARCHIVE", InstructionNodesResourceNames.ExecutionControlCaption, InstructionNodesResourceNames.ArchiveImage, hideUserFolders);
            }
            if (hideUserFolders)
                return;
            Guid rootID = GuidHelper.GetGuid(_rootNodeID);
            AddFolderChilds(root, GroupByParent(Rows(GetVocabulary(InstructionFoldersList)), false), rootID, InstructionFoldersList, true);
            if (!archive)
                AddFolderChilds(root, GroupByParent(Rows(GetVocabulary(ConsolidatedInstructionFoldersList)), true), Guid.Empty, ConsolidatedInstructionFoldersList, true);
            BringUserFoldersToFront(root);
        }

        private TreeListNode AddPredefinedFolder(TreeListNode root, string listName, string caption, string image, bool hideUserFolders)
        {
            IObjectList folder = ((IObjectListContainer)ObjectManager.Instance.CurrentUser)[listName];
            TreeListNode node = CreateNode(root.TreeList, root, GetCaption(caption), image, folder);
            if (!hideUserFolders)
                FillNodeInstructionIncomingFolder(node, InstructionFoldersList);
            return node;
        }

        /// <summary>
        /// Adds the user folders of a predefined instruction folder node under it.
        /// </summary>
        public void FillNodeInstructionIncomingFolder(TreeListNode treeNode, string nodeType)
        {
            AddFolderChilds(treeNode, GroupByParent(Rows(GetVocabulary(nodeType)), false), GetNodeGuid(treeNode), nodeType, true);
        }

        /// <summary>
        /// A node for a new instruction folder, tagged as its list gives it.
        /// </summary>
        public TreeListNode AddInstructionFolder(TreeListNode parentNode, IBusinessObject child)
        {
            InstructionFolder folder = (InstructionFolder)child;
            VocabularyListItem item = folder.ToVocabularyListItem();
            item.Name = folder.FolderName;
            return CreateNode(parentNode.TreeList, parentNode, folder.FolderName, GetImageName(item.ListName), item);
        }

        /// <summary>
        /// Counts the unread instructions of the inbox.
        /// </summary>
        public void EnsureUnreadInstructionCount()
        {
            UpdateUnreadInstructionsCount(TreeNodeInbox);
        }

        /// <summary>
        /// Shows the number of unread instructions loaded in the node's list after its caption,
        /// e.g. "Inbox (3)"; none read leaves the plain caption.
        /// </summary>
        public void UpdateUnreadInstructionsCount(TreeListNode node)
        {
            IObjectList list = node == null ? null : node.Tag as IObjectList;
            if (list == null)
                return;
            string caption = node.GetDisplayText(0);
            Match match = UnreadCountRegex.Match(caption);
            if (match.Success)
                caption = match.Groups["title"].Value;
            int count = Rows(list._GetContent()).Count(r => !BusinessObject.IsObjectRowViewed(r, "INSTRUCTION"));
            node.SetValue(0, count > 0 ? string.Format("{0} ({1})", caption, count) : caption);
        }

        private void BuildTasksNode(TreeList treeList)
        {
            TreeNodeTasks = CreateNode(treeList, null, GetCaption("treeNodeTasks"), DefaultFolderImage, TasksNodeID);
            TreeNodeProjectTasks = AddTasksNode("PROJECTTASKS", "treeNodeProjectTasks");
            TreeNodeExecutingTasks = AddTasksNode("EXECUTINGTASKS", "treeNodeExecutingTasks");
            TreeNodeUnderControlTasks = AddTasksNode("UNDERCONTROLTASKS", "treeNodeUnderControlTasks");
            TreeNodeSuspendingTasks = AddTasksNode("SUSPENDINGTASKS", "treeNodeSuspendingTasks");
            TreeNodeArchiveTasks = AddTasksNode("ARCHIVETASKS", "treeNodeArchiveTasks");
        }

        private TreeListNode AddTasksNode(string listName, string caption)
        {
            IObjectList list = SpecialLists.Instance[listName];
            return list == null ? null : CreateNode(TreeNodeTasks.TreeList, TreeNodeTasks, GetCaption(caption), DefaultFolderImage, list);
        }

        #endregion

        #region Moving

        public bool CanMoveToNode(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolderNode, IBusinessObject baseObject, bool isMoveOperation)
        {
            return CanMoveToNode(node, isDocumentFolder, baseFolderNode, new[] { baseObject }, isMoveOperation, false);
        }

        /// <summary>
        /// A folder goes to another folder of its section outside itself; documents go to a
        /// document folder, and a move not to the folder they are in.
        /// </summary>
        public bool CanMoveToNode(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolderNode, IEnumerable<IBusinessObject> baseObject, bool isMoveOperation, bool isGroupOperation)
        {
            if (isDocumentFolder)
                return CanMoveFolderToNode(node, baseFolderNode);
            if (node == null || baseObject == null || !baseObject.Any() || (isMoveOperation && node == baseFolderNode))
                return false;
            VocabularyListItem item = node.Tag as VocabularyListItem;
            return item != null && item.ListName == "DOCUMENTFOLDERS";
        }

        /// <summary>
        /// Instructions go to another instruction folder under the same base node.
        /// </summary>
        public bool CanMoveInstructionsToNode(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolderNode, IEnumerable<IBusinessObject> baseObjects, bool isGroupOperation)
        {
            if (isDocumentFolder)
                return CanMoveFolderToNode(node, baseFolderNode);
            return node != null && node != baseFolderNode && baseObjects != null && baseObjects.Any()
                   && IsInstructionFolderNode(node) && GetBaseNode(node) == GetBaseNode(baseFolderNode);
        }

        /// <summary>
        /// The target must be a folder or section of the same list and neither the folder, one of
        /// its subfolders nor its present parent.
        /// </summary>
        public bool CanMoveFolderToNode(TreeListNode node, TreeListNode baseFolder)
        {
            if (node == null || baseFolder == null || SelfOrParent(node, baseFolder) || node == baseFolder.ParentNode)
                return false;
            VocabularyListItem source = baseFolder.Tag as VocabularyListItem;
            VocabularyListItem target = node.Tag as VocabularyListItem;
            return source != null && (target != null ? target.ListName == source.ListName : IsInstructionFolderNode(node) && IsInstructionFolderNode(baseFolder));
        }

        public void SetNodesExpandedState(TreeListNodes nodes, bool isDocumentFolder, TreeListNode baseFolder, IBusinessObject baseObject, bool isMoveOperation)
        {
            SetNodesExpandedState(nodes, isDocumentFolder, baseFolder, new[] { baseObject }, isMoveOperation, false);
        }

        public void SetNodesExpandedState(TreeListNodes nodes, bool isDocumentFolder, TreeListNode baseFolder, IBusinessObject baseObject, bool isMoveOperation, bool isGroupOperation)
        {
            SetNodesExpandedState(nodes, isDocumentFolder, baseFolder, new[] { baseObject }, isMoveOperation, isGroupOperation);
        }

        /// <summary>
        /// Expands the nodes that hold a valid target below them and collapses the others.
        /// </summary>
        public void SetNodesExpandedState(TreeListNodes nodes, bool isDocumentFolder, TreeListNode baseFolder, IEnumerable<IBusinessObject> baseObject, bool isMoveOperation, bool isGroupOperation)
        {
            foreach (TreeListNode node in nodes)
                HasTargetBelow(node, isDocumentFolder, baseFolder, baseObject, isMoveOperation, isGroupOperation);
        }

        private bool HasTargetBelow(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolder, IEnumerable<IBusinessObject> baseObject, bool isMoveOperation, bool isGroupOperation)
        {
            bool below = false;
            foreach (TreeListNode child in node.Nodes)
                below |= HasTargetBelow(child, isDocumentFolder, baseFolder, baseObject, isMoveOperation, isGroupOperation);
            node.Expanded = below;
            return below || CanMoveToNode(node, isDocumentFolder, baseFolder, baseObject, isMoveOperation, isGroupOperation);
        }

        #endregion

        #region Vocabulary

        /// <summary>
        /// Builds the vocabularies node from VOCABULARYTREE; null when the user sees no vocabulary.
        /// </summary>
        public TreeListNode BuildVocabulariesNode(TreeList tree)
        {
            DataTable vocabularies = GetVocabulary("VOCABULARYTREE");
            if (vocabularies == null || vocabularies.Rows.Count == 0)
                return null;
            TreeNodeVocabularies = CreateNode(tree, null, GetCaption("treeNodeVocabularies"), "icon_vocabulary", VocabulariesNodeID);
            BuildVocabulariesSubTree(vocabularies, Guid.Empty, TreeNodeVocabularies);
            return TreeNodeVocabularies;
        }

        /// <summary>
        /// Rows show their Caption; their tag names the vocabulary (Name) of the VOCABULARYTREE item.
        /// </summary>
        public void BuildVocabulariesSubTree(DataTable vocabularies, Guid parentID, TreeListNode parentNode)
        {
            Dictionary<Guid, List<DataRow>> rows = GroupByParent(Rows(vocabularies), parentID == Guid.Empty);
            AddRowsTree(parentNode.TreeList, rows, parentID, parentNode, row => new VocabularyListItem
                {
                    ListName = "VOCABULARYTREE",
                    ID = new CompoundKey(GuidHelper.GetGuid(row["ID"])),
                    Name = Convert.ToString(row["Name"]),
                    OriginalCaption = Convert.ToString(row["Caption"])
                }, "Caption", "icon_vocabulary");
        }

        #endregion

        #region Obsolete

        [Obsolete("Use BuildDocumentsNodes instead", true)]
        public void BuildDocumentsFoldersTree(TreeList tree, bool createSharedFolders, bool createPrivateFolders)
        {
            throw new NotSupportedException();
        }

        [Obsolete("Use BuildDocumentsNodes instead", true)]
        public void BuildDocumentTree(TreeList treeList)
        {
            throw new NotSupportedException();
        }

        [Obsolete("Use BuildDocumentsNodes instead", true)]
        public void BuildSharedFolderTree(TreeList tree, bool tag)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
