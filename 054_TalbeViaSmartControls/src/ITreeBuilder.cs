/*
 * Declares how the navigation tree in a DevExpress TreeList is built and queried. It covers the
 * document, instruction, task, journal and vocabulary sections. Nodes are filled from data rows,
 * business objects, dictionaries and data tables. It also declares checks on whether items or
 * folders can be moved onto a node. The TreeNode* properties expose the main nodes so callers can
 * compare against them or fill them. Section visibility is expressed through DocumentsNodes flags,
 * BannedFolders and SharedFoldersVisible.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.SmartControls
{
    public interface ITreeBuilder
    {
        #region Helpers

        bool IsParent(TreeListNode node, TreeListNode testedNode);

        string GetInstructionFolderName (InstructionFolder folder);
        void BringUserFoldersToFront(TreeListNode instructionNode);

        #endregion

        #region Navigation + Main nodes

        TreeListNode TreeNodeDocuments { get; }
        TreeListNode TreeNodeTasks { get; }
        TreeListNode TreeNodeProjectTasks { get; }
        TreeListNode TreeNodeExecutingTasks { get; }
        TreeListNode TreeNodeUnderControlTasks { get; }
        TreeListNode TreeNodeSuspendingTasks { get; }
        TreeListNode TreeNodeArchiveTasks { get; }
        TreeListNode TreeNodeJournals { get; }
        TreeListNode TreeNodeConsolidatedJournals { get; }
        TreeListNode TreeNodeCurrentlyEditedFiles { get; }
        TreeListNode TreeNodeDocumentArchive { get; }
        TreeListNode TreeNodeArchiveJournals { get; }
        TreeListNode TreeNodeArchiveConsolidatedJournals { get; }
        TreeListNode TreeNodeSharedFolders { get; }
        TreeListNode TreeNodePrivateFolders { get; }
        TreeListNode TreeNodeDocumentSearchFolders { get; }
        TreeListNode TreeNodeLogicallyDeleted { get; }
        TreeListNode TreeNodeArchiveDocumentSearchFolders { get; }
        TreeListNode TreeNodeInstructions { get; }
        TreeListNode TreeNodeInbox { get; }
        TreeListNode TreeNodeDrafts { get; }
        TreeListNode TreeNodeUnderControl { get; }
        TreeListNode TreeNodeSentItems { get; }
        TreeListNode TreeNodeExecutionControl { get; }
        TreeListNode TreeNodeInitiatorTaskFolder { get; }
        TreeListNode TreeNodeArchive { get; }
        TreeListNode TreeNodeInboxArchive { get; }
        TreeListNode TreeNodeSentItemsArchive { get; }
        TreeListNode TreeNodeControlDisabled { get; }
        TreeListNode TreeNodeExecutionControlArchive { get; }
        TreeListNode TreeNodeInitiatorTaskFolderArchive { get; }
        TreeListNode TreeNodeVocabularies { get; }

        /// <summary>
        /// A set of folder Guids; it is the only member of this interface with a setter, so it can
        /// be changed after the tree exists.
        /// </summary>
        IEnumerable<Guid> BannedFolders { get; set; }
        bool SharedFoldersVisible { get; }

        /// <summary>
        /// Obsolete with error set to true, so any call to these three methods fails to compile;
        /// the BuildDocumentsNode overloads take DocumentsNodes flags instead of separate bools.
        /// </summary>
        [Obsolete("Use BuildDocumentsNodes instead", true)]
        void BuildDocumentsFoldersTree(TreeList tree, bool createSharedFolders, bool createPrivateFolders);

        [Obsolete("Use BuildDocumentsNodes instead", true)]
        void BuildDocumentTree(TreeList treeList);

        [Obsolete("Use BuildDocumentsNodes instead", true)]
        void BuildSharedFolderTree(TreeList tree, bool tag);

        void BuildInstructionTree(TreeList tree, long _rootNodeID, bool hideUserFolders);
        /// <summary>
        /// Takes and returns DocumentsNodes flags, so several nodes combine with bitwise OR:
        /// Journals | Search is 2 | 64 = 66, and All is 1023, which sets every flag from 1 through
        /// 512.
        /// </summary>
        DocumentsNodes FilterVisibleNodes(DocumentsNodes nodesMode);
        void FillDocumentsFolders(TreeListNode treeNodeSharedFolders, TreeListNode treeNodePrivateFolders);

        void FillNodeInstructionIncomingFolder(TreeListNode treeNode, string nodeType);
        void AddFolderChilds(TreeListNode parentNode, IDictionary folders, Guid folder, string nodeType, bool ignorePredefined);
        TreeListNode AddChildNode(TreeListNode parentNode, DataRow child, string nodeType);
        TreeListNode AddInstructionFolder(TreeListNode parentNode, IBusinessObject child);

        #endregion

        void BuildJournalsList(TreeListNode root, ICollection journals, string nodeType);
        void BuildDepartmentsList(TreeListNode parent, ICollection departments, ICollection journals, string nodeType);
        /// <summary>
        /// Grouping and sorting are independent: JournalsGrouping is PlainJournals,
        /// PlainDepartments or DepartmentsTree, and JournalsSorting is by name or by index. The
        /// same pair is also accepted by BuildTree, BuildDocumentsNode and BuildJournalsTree.
        /// </summary>
        void FillJournalsTree(TreeListNode parentNode, DataTable journalsTable, string nodeType, JournalsSorting journalsSorting, JournalsGrouping journalsGrouping);

        #region Actions with tree nodes and helper methods

        /// <summary>
        /// The four bools switch the documents, instructions, tasks and vocabularies sections on or
        /// off; the result is returned as a TreeList.
        /// </summary>
        TreeList BuildTree(TreeList treeList, bool isDocumentsNodeVisible,
                                bool isInstructionsNodeVisible, bool isTasksNodeVisible,
                                bool isVocabulariesNodeVisible, JournalsSorting sorting,
                                JournalsGrouping grouping);
        /// <summary>
        /// This overload takes no journal sorting or grouping, while the next one takes both
        /// explicitly.
        /// </summary>
        void BuildDocumentsNode(TreeList treeList, DocumentsNodes visibleNodes);
        void BuildDocumentsNode(TreeList treeList, DocumentsNodes visibleNodes, JournalsSorting sorting, JournalsGrouping grouping);

        void BuildJournalsTree(TreeList treeList, JournalsSorting sorting, JournalsGrouping grouping);
        void BuildMainTreeInstructionsNode(TreeList treeList);

        void FillSearchDocumentsFolders(TreeListNode treeNodeSearchFolders);
        void FillArchiveSearchDocumentsFolders(TreeListNode treeNodeSearchFolders);
        void EnsureUnreadInstructionCount();
        void UpdateUnreadInstructionsCount(TreeListNode node);

        bool SelfOrParent(TreeListNode node, TreeListNode testedNode);
        TreeListNode GetBaseNode (TreeListNode node);
        TreeListNode GetNodeByInfo(string nodeInfo, TreeListNodes nodes);

        /// <summary>
        /// The move checks have two forms: one takes a single IBusinessObject, and the other takes
        /// a sequence plus isGroupOperation. CanMoveFolderToNode checks a folder node instead of
        /// business objects.
        /// </summary>
        bool CanMoveToNode(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolderNode, IBusinessObject baseObject, bool isMoveOperation);
        bool CanMoveToNode(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolderNode, IEnumerable<IBusinessObject> baseObject, bool isMoveOperation, bool isGroupOperation);
        bool CanMoveInstructionsToNode(TreeListNode node, bool isDocumentFolder, TreeListNode baseFolderNode, IEnumerable<IBusinessObject> baseObjects, bool isGroupOperation);
        bool CanMoveFolderToNode(TreeListNode node, TreeListNode baseFolder);
        /// <summary>
        /// These take the same inputs as the move checks but apply them across a whole
        /// TreeListNodes collection; one overload for each object form.
        /// </summary>
        void SetNodesExpandedState(TreeListNodes nodes, bool isDocumentFolder, TreeListNode baseFolder, IBusinessObject baseObject, bool isMoveOperation);
        void SetNodesExpandedState(TreeListNodes nodes, bool isDocumentFolder, TreeListNode baseFolder, IBusinessObject baseObject, bool isMoveOperation, bool isGroupOperation);
        void SetNodesExpandedState(TreeListNodes nodes, bool isDocumentFolder, TreeListNode baseFolder, IEnumerable<IBusinessObject> baseObject, bool isMoveOperation, bool isGroupOperation);

        #endregion

        #region Vocabulary

        /// <summary>
        /// Takes the vocabulary rows as a DataTable along with a parent Guid and node;
        /// BuildVocabulariesNode creates the section on the tree and returns its node.
        /// </summary>
        void BuildVocabulariesSubTree(DataTable vocabularies, Guid parentID, TreeListNode parentNode);
        TreeListNode BuildVocabulariesNode(TreeList tree);

        #endregion
    }
}
