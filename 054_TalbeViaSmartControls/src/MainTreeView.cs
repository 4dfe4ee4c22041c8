/*
 * Builds the main navigation pane: a DevExpress tree list inside a nav bar with one group per
 * section (all, documents, instructions, tasks, vocabularies, logically deleted), plus toolbars
 * and a context popup menu whose items are identified by the name constants. The many TreeNode…
 * properties forward to the tree builder's well-known nodes, and the selection predicates compare
 * the tree's focused node against them. FocusedNode and GetOperationTypeForCurrentNode turn the
 * focus into a category or an integer code by running those predicates in a fixed order where the
 * first match wins. The four public events are raised through wrapper methods that catch handler
 * exceptions, either logging them or showing them in a message box, so a failing subscriber does
 * not escape into the tree's own event flow.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.ReferentObjects;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Cards;
using TalbeVia.GuiBase.UIEngine;
using TalbeVia.GuiBase.Utils;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Journals;
using TalbeVia.VisualControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls
{
    public sealed partial class MainTreeView : ObjectListView, IMainTreeView
    {
        /// <summary>
        /// Item name of the context popup menu attached to the tree, kept beside the toolbar item
        /// names below.
        /// </summary>
        private const string TreePopupMenu = "popupMenuTree";

        #region Имена кнопок с панели инструментов

        /// <summary>
        /// Names of toolbar items; each string must match an item's name exactly, and the IBarItem
        /// fields further down hold the items these names label.
        /// </summary>
        private const string ButtonBackName = "barButtonBack";
        private const string ButtonForwardName = "barButtonForward";
        private const string ButtonUpName = "barButtonUp";
        private const string ButtonCollapseExpandName = "barButtonCollapseExpand";
        private const string ButtonProperties = "barButtonProperties";
        private const string ButtonInstructionFolderProperties = "barButtonInstructionFolderProperties";
        private const string ButtonDocumentFolderCreateName = "barButtonDocumentFolderCreate";
        private const string ButtonDocumentSearchFolderCreate = "barButtonDocumentSearchFolderCreate";
        private const string ButtonDocumentFolderDeleteName = "barButtonDocumentFolderDelete";
        private const string ButtonDocumentFolderRights = "barButtonDocumentFolderRights";
        private const string ButtonDocumentFolderMoveName = "barButtonDocumentFolderMove";
        private const string ButtonDocumentFolderRenameName = "barButtonDocumentFolderRename";
        private const string ButtonDocumentSearchFolderCustomize = "barButtonDocumentSearchFolderCustomize";
        private const string ButtonInstructionFolderCreate = "barButtonInstructionCreateFolder";
        private const string ButtonInstructionFolderDelete = "barButtonInstructionFolderDelete";
        private const string ButtonInstructionFolderModify = "barButtonInstructionFolderModify";
        private const string ButtonInstructionConsolidatedFolderCreate = "barButtonInstructionCreateConsolidatedFolder";
        /// <summary>
        /// Popup-menu twins of the instruction folder create buttons, kept as separate names so the
        /// toolbar and the popup can each carry their own item.
        /// </summary>
        private const string ButtonPopupInstructionFolderCreate = "barButtonPopupInstructionCreateFolder";
        private const string ButtonPopupInstructionConsolidatedFolderCreate = "barButtonPopupInstructionCreateConsolidatedFolder";
        private const string ButtonRefreshTreeName = "barButtonRefreshTree";
        /// <summary>
        /// Unlike its neighbours this is a check item (prefix barCheck), so it has a pressed state
        /// rather than only a click.
        /// </summary>
        private const string ButtonVocabularySort = "barCheckVocabularySort";
        private const string ButtonVocabularyOpen = "barButtonVocabularyOpen";
        private const string barButtonCreateGroup = "barButtonCreateGroup";
        private const string barButtonEditGroup = "barButtonEditGroup";
        private const string barButtonDeleteGroup = "barButtonDeleteGroup";
        private const string barButtonRefreshVocTree = "barButtonRefreshVocTree";
        private const string ButtonVocabularyGroupOpen = "barButtonVocabularyGroupOpen";

        /// <summary>
        /// Names of context items: a "to" text item and the separate expand and collapse entries.
        /// </summary>
        private const string TextToName = "textTo";
        private const string ButtonExpandName = "contextExpand";
        private const string ButtonCollapseName = "contextCollapse";

        private const string UnreadTitleGroup = "title";
        private const string UnreadCountGroup = "count";

        #region bars

        /// <summary>
        /// One bar per section of the pane: documents, instructions, vocabularies, tasks and
        /// currently edited files.
        /// </summary>
        private IBar _barDocuments;
        private IBar _barInstructions;
        private IBar _barVocabularies;
        private IBar _barTasks;
        private IBar _barCurrentlyEditedFiles;        

        #endregion

        #region popup menu
        /// <summary>
        /// Popup menu shown over the tree; its item name is TreePopupMenu.
        /// </summary>
        private DevExpress.XtraBars.PopupMenu _popupMenuTree;
        #endregion

        #region barElements

        /// <summary>
        /// Bar items matching the name constants above, one field per toolbar or popup button.
        /// </summary>
        private IBarItem _barButtonBack;
        private IBarItem _barButtonForward;
        private IBarItem _barButtonUp;
        private IBarItem _barButtonCollapseExpand;
        private IBarItem _barButtonProperties;
        private IBarItem _barButtonInstructionFolderProperties;
        private IBarItem _barButtonDocumentFolderRights;
        private IBarItem _barButtonDocumentFolderCreate;
        private IBarItem _barButtonDocumentSearchFolderCreate;
        private IBarItem _barButtonDocumentFolderDelete;
        private IBarItem _barButtonDocumentFolderMove;
        private IBarItem _barButtonDocumentFolderRename;
        private IBarItem _barButtonDocumentSearchFolderCustomize;
        private IBarItem _barButtonRefreshTree;
        private IBarItem _barButtonInstructionFolderCreate;
        private IBarItem _barButtonInstructionFolderDelete;
        private IBarItem _barButtonInstructionConsolidatedFolderCreate;
        private IBarItem _barButtonInstructionFolderModify;
        private IBarItem _barButtonPopupInstructionFolderCreate;
        private IBarItem _barButtonPopupInstructionConsolidatedFolderCreate;
        private IBarItem ButtonVocOpen;
        private IBarItem ButtonVocGroupOpen;
        private IBarItem ButtonVocSort;
        private IBarItem ButtonCreateGroup;
        private IBarItem ButtonEditGroup;
        private IBarItem ButtonDeleteGroup;
        private IBarItem ButtonRefreshVocTree;

        #endregion

        #endregion

        private InstructionNodeInfoProvider _instructionNodeInfoProvider;
        /// <summary>
        /// Guard flag that records whether one-time initialization has already run.
        /// </summary>
        private bool _initialized;
        private ITreeBuilder _treeBuilder;
        /// <summary>
        /// Cached tree node and its NodeInfo for the current selection, kept beside the live
        /// _tree.FocusedNode.
        /// </summary>
        private TreeListNode _treeNodeSelected;
        private NodeInfo selectedNodeInfo;
        /// <summary>
        /// Records whether the tree's event handlers are currently attached.
        /// </summary>
        private bool areHandlersSubscribed;
        private bool isConsolidatedInstrFolder; // признак того, создается ли консолидированная папка поручений
        private bool isSelectDocumentDialog = false; //для формы выбора документа

        /// <summary>
        /// Navigation pane; each NavBarGroup below has its own control container of the same
        /// section.
        /// </summary>
        private DevExpress.XtraNavBar.NavBarControl nbControlPane;
        private DevExpress.XtraNavBar.NavBarGroup nbGroupAll;
        private DevExpress.XtraNavBar.NavBarGroup nbGroupDocuments;
        private DevExpress.XtraNavBar.NavBarGroup nbGroupInstructions;
        private DevExpress.XtraNavBar.NavBarGroup nbGroupTasks;
        private DevExpress.XtraNavBar.NavBarGroup nbGroupVocabularies;
        private DevExpress.XtraNavBar.NavBarGroup nbGroupLogicalDeleted;

        private DevExpress.XtraNavBar.NavBarGroupControlContainer nbGroupContainerAll;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer nbGroupContainerDocuments;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer nbGroupContainerInstructions;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer ngGroupContainerTasks;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer nbGroupContainerVocabularies;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer nbGroupContainerLogicalDeleted;

        /// <summary>
        /// Tree control that every selection predicate in this class reads through
        /// _tree.FocusedNode.
        /// </summary>
        private TreeList _tree;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeColumnName;
        private RepositoryItemTextEdit repTextEditName;

        #region Focus  
        /// <summary>
        /// Starts as null, meaning no node has been focused yet.
        /// </summary>
        private TreeListNode _lastFocusedNode = null;
        /// <summary>
        /// Key handed to the ObjectListView base for its selection-changed notification, overriding
        /// the base value for the main tree.
        /// </summary>
        protected override string ListSelectionChangedKey => "MainTreeListSelectionChanged";

        /// <summary>
        /// FocusChanged, TreeFocusChanged, TreeReaded and RefreshFilter are raised only through the
        /// On… wrappers below, which catch what a handler throws.
        /// </summary>
        public event EventHandler FocusChanged;
        public event EventHandler TreeFocusChanged;
        public event EventHandler TreeReaded;
        public event EventHandler RefreshFilter;


        /// <summary>
        /// Null until a settings manager is assigned.
        /// </summary>
        TreeSettingsManager _treeSettingsManager = null;

        /// <summary>
        /// Each of these node properties reads TreeBuilder on every access instead of caching the
        /// node, so comparisons always use the builder's current node instances, even after the
        /// tree has been rebuilt.
        /// </summary>
        TreeListNode TreeNodeDocuments
        {
            get { return TreeBuilder.TreeNodeDocuments; }
        }

        TreeListNode TreeNodeArchiveDocuments
        {
            get { return TreeBuilder.TreeNodeDocumentArchive; }
        }

        TreeListNode TreeNodeJournals
        {
            get { return TreeBuilder.TreeNodeJournals; }
        }

        TreeListNode TreeNodeArchiveJournals
        {
            get { return TreeBuilder.TreeNodeArchiveJournals; }
        }
        
        TreeListNode TreeNodeConsolidatedJournals // консолидированные
        {
            get { return TreeBuilder.TreeNodeConsolidatedJournals; }
        }

        TreeListNode TreeNodeCurrentlyEditedFiles
        {
            get { return TreeBuilder.TreeNodeCurrentlyEditedFiles; }
        }

        TreeListNode TreeNodeArchiveConsolidatedJournals // консолидированные
        {
            get { return TreeBuilder.TreeNodeArchiveConsolidatedJournals; }
        }
        TreeListNode TreeNodeSharedFolders // общие папки
        {
            get { return TreeBuilder.TreeNodeSharedFolders; }
        }

        TreeListNode TreeNodePrivateFolders // личные папки
        {
            get { return TreeBuilder.TreeNodePrivateFolders; }
        }

        TreeListNode TreeNodeDocumentSearchFolders
        {
            get { return TreeBuilder.TreeNodeDocumentSearchFolders; }
        }

         TreeListNode TreeNodeLogicallyDeleted
        {
            get { return TreeBuilder.TreeNodeLogicallyDeleted; }
        }

        TreeListNode TreeNodeArchiveDocumentSearchFolders
        {
            get { return TreeBuilder.TreeNodeArchiveDocumentSearchFolders; }
        }

        TreeListNode TreeNodeTasks
        {
            get { return TreeBuilder.TreeNodeTasks; }
        }

        TreeListNode TreeNodeProjectTasks
        {
            get { return TreeBuilder.TreeNodeProjectTasks; }
        }

        TreeListNode TreeNodeInstructions
        {
            get { return TreeBuilder.TreeNodeInstructions; }
        }

        TreeListNode TreeNodeInbox
        {
            get { return TreeBuilder.TreeNodeInbox; }
        }

        TreeListNode TreeNodeDrafts
        {
            get { return TreeBuilder.TreeNodeDrafts; }
        }

        TreeListNode TreeNodeUnderControl
        {
            get { return TreeBuilder.TreeNodeUnderControl; }
        }

        TreeListNode TreeNodeSentItems
        {
            get { return TreeBuilder.TreeNodeSentItems; }
        }

        TreeListNode TreeNodeExecutionControl
        {
            get { return TreeBuilder.TreeNodeExecutionControl; }
        }

        TreeListNode TreeNodeInitiatorTaskFolder
        {
            get { return TreeBuilder.TreeNodeInitiatorTaskFolder; }
        }

        TreeListNode TreeNodeArchive
        {
            get { return TreeBuilder.TreeNodeArchive; }
        }

        TreeListNode TreeNodeInboxArchive
        {
            get { return TreeBuilder.TreeNodeInboxArchive; }
        }

        TreeListNode TreeNodeSentItemsArchive
        {
            get { return TreeBuilder.TreeNodeSentItemsArchive; }
        }

        TreeListNode TreeNodeControlDisabled
        {
            get { return TreeBuilder.TreeNodeControlDisabled; }
        }

        TreeListNode TreeNodeExecutionControlArchive
        {
            get { return TreeBuilder.TreeNodeExecutionControlArchive; }
        }

        TreeListNode TreeNodeInitiatorTaskFolderArchive
        {
            get { return TreeBuilder.TreeNodeInitiatorTaskFolderArchive; }
        }
        TreeListNode TreeNodeVocabularies
        {
            get { return TreeBuilder.TreeNodeVocabularies; }
        }
        private string _oldName;
        private ITreeNodeContentView _nodeContentView;
        private TreeNodeSortTree _nodeSort;
        /// <summary>
        /// Exposes isSelectDocumentDialog; it is false by default and set to true when the tree
        /// serves a document-selection dialog.
        /// </summary>
        public bool getIsSelectDogument // когда вызывается окно выбора для контрола для выбора документов возвращает true
        {
            get
            {
                return isSelectDocumentDialog;
            }
            set
            {
                isSelectDocumentDialog = value;
            }
        }
        /// <summary>
        /// Raises FocusChanged; an exception from a handler is logged as a warning and swallowed,
        /// and because a multicast delegate stops at the first throw, subscribers after the failing
        /// one are not called.
        /// </summary>
        private void OnFocusChanged(EventArgs e)
        {
            try
            {
                if (FocusChanged != null)
                {
                    FocusChanged(this, e);
                }
            }
            catch (Exception ex)
            {
                log.Warn("OnFocusChanged", ex);
                return;
            }
        }
        /// <summary>
        /// Raises TreeFocusChanged with the tree's FocusedNodeChangedEventArgs passed on as
        /// EventArgs; it returns early once the control is disposed, and handler exceptions are
        /// logged as warnings.
        /// </summary>
        private void OnTreeFocusChanged(FocusedNodeChangedEventArgs e)
        {
            if (IsDisposed) { return; }

            try
            {
                if (TreeFocusChanged != null)
                {
                    TreeFocusChanged(this, e);
                }
            }
            catch (Exception ex)
            {
                log.Warn("OnTreeFocusChanged", ex);
                return;
            }
        }
        /// <summary>
        /// Raises TreeReaded; unlike the focus wrappers, a handler exception is shown to the user
        /// in an error box, and there is no disposed check.
        /// </summary>
        private void OnTreeReaded(EventArgs e)
        {
            try
            {
                if (TreeReaded != null)
                {
                    TreeReaded(this, e);
                }
            }
            catch (Exception ex)
            {
                ResourceMessageBox.ShowError(this, ex.Message);

                return;
            }
        }
        /// <summary>
        /// Raises RefreshFilter unless the control is disposed; handler exceptions are shown in an
        /// error box, not logged.
        /// </summary>
        private void OnRefreshFilter(EventArgs e)
        {
            if (IsDisposed) { return; }
            try
            {
                if (RefreshFilter != null)
                {
                    RefreshFilter(this, e);
                }
            }
            catch (Exception ex)
            {
                ResourceMessageBox.ShowError(this, ex.Message);

                return;
            }
        }
        #endregion

        /// <summary>
        /// Business object currently being edited from the tree; the auto-property starts as null.
        /// </summary>
        private IStorableBusinessObject EditedObject
        {
            get;
            set;
        }


        /// <summary>
        /// Chooses the load mode from the journal grouping. With PlainJournals it returns
        /// "MainTree". Otherwise DisplayedObject is cast to ILoadable: if it is already in
        /// "MainTree" mode the result is "Departments", else "MainTreeDepartments". Example:
        /// grouping not plain, object in "MainTree" mode → "Departments".
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                   
                log.Debug("Свойство LoadMode, get, вход");
                if (_journalsGrouping == JournalsGrouping.PlainJournals)
                {
                    log.Debug("Свойство LoadMode, get, выход, возвращаемое значение: MainTree");
                    return "MainTree";
                }
                else
                {
                    log.Debug("Свойство LoadMode, get, выход, возвращаемое значение: MainTreeDepartments");
                    return (((ILoadable)DisplayedObject).IsInMode("MainTree")) ? "Departments" : "MainTreeDepartments";
                }
            }
        }

        /// <summary>
        /// Height taken by group headers, that is, the control height minus the client area of the
        /// active group, or of nbGroupAll when no group is active. Example: Height 600 and a client
        /// height of 450 give 150.
        /// </summary>
        public int GroupsHeight
        {
            get 
            {
                if (nbControlPane.ActiveGroup != null)
                {
                    return Height - nbControlPane.ActiveGroup.GroupClientHeight;
                }
                else
                {
                    return Height - nbGroupAll.GroupClientHeight;
                }
            }
            // The setter inverts the getter: with Height 600, setting 150 calls
            // AdjustNavPane(450), the client height that leaves 150 for the headers.
            set
            {
                AdjustNavPane(Height - value);
            }
        }

        public JournalsSorting Sorting
        {
            get { return _journalsSorting; }
        }

        public JournalsGrouping Grouping
        {
            get { return _journalsGrouping; }
        }

        /// <summary>
        /// TreeList.Nodes holds only the root-level nodes, so nested nodes are not counted.
        /// </summary>
        public override int Count
        {
            get { return _tree.Nodes.Count; }
        }

        /// <summary>
        /// Classifies the focused node. The checks run top to bottom and the first match wins, so
        /// moving a check changes the answer for any node that satisfies two of them, and narrower
        /// checks sit above broad ones such as IsDocumentsSelected and IsInstructionsSelected.
        /// </summary>
        public FocusedTreeNode FocusedNode
        {
            get
            {
                // если выбран узел консолидированных журналов
                if (IsConsolidatedJournalsSelected())
                {
                    return FocusedTreeNode.ConsolidatedJournals;
                }
                // если выбрана журнал
                if (IsJournalsSelected())
                {
                    return FocusedTreeNode.Journals;
                }

                if (IsDocumentSearchSelected())
                {
                    return FocusedTreeNode.DocumentSearchFolders;
                }
                if (IsCurrentlyEditedFilesSelected())
                {
                    return FocusedTreeNode.CurrentlyEditedFiles;
                }

                if (IsLogicallyDeletedSelected())
                {
                    return FocusedTreeNode.DocumentLogicallyDeleted;
                }

                if (IsDocumentArchiveSearchSelected())
                {
                    return FocusedTreeNode.DocumentArchiveSearchFolders;
                }
                // если выбран архив
                if (  IsDocumentsArchiveSelected() )
                {
                    return FocusedTreeNode.DocumentArchiveSubTree;
                }

                //если журнал архива
                if (IsJournalsArchiveSelected())
                {
                    return FocusedTreeNode.JournalsArchive;
                }
                //если консолидированный журнал архива
                if (IsConsolidatedArchiveJournalsSelected())
                {
                    return FocusedTreeNode.ConsolidatedJournalsArchive;
                }


                // если выбраны все документы
                if (IsDocumentsSelected())
                {
                    return FocusedTreeNode.DocumentSubTree;
                }

                if (IsVocabulariesSelected())
                {
                    return FocusedTreeNode.VocabulariesSubTree;
                }
                if (IsConsolidatedInstructionFoldersSelected())
                {
                    return FocusedTreeNode.InstructionConsolidatedFolder;
                }
                // An exact match on one of the standard instruction folders, including the archive
                // variants, yields InstructionStandartFolders.
                if (_tree.FocusedNode == TreeNodeInbox || _tree.FocusedNode == TreeNodeDrafts ||
                    _tree.FocusedNode == TreeNodeSentItems || _tree.FocusedNode == TreeNodeExecutionControl ||
                    _tree.FocusedNode == TreeNodeUnderControl || _tree.FocusedNode == TreeNodeInitiatorTaskFolder ||
                    _tree.FocusedNode == TreeNodeArchive || _tree.FocusedNode == TreeNodeInboxArchive ||
                    _tree.FocusedNode == TreeNodeSentItemsArchive || _tree.FocusedNode == TreeNodeControlDisabled ||
                    _tree.FocusedNode == TreeNodeExecutionControlArchive ||
                    _tree.FocusedNode == TreeNodeInitiatorTaskFolderArchive)
                {
                    return FocusedTreeNode.InstructionStandartFolders;                
                }
                // HasAsParent tests ancestors, so only nodes below these folders reach
                // InstructionFolder; the folders themselves were already returned above.
                if (_tree.FocusedNode.HasAsParent(TreeNodeInbox) || _tree.FocusedNode.HasAsParent(TreeNodeDrafts) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeSentItems) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeExecutionControl) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeUnderControl) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeInitiatorTaskFolder) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeInboxArchive) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeSentItemsArchive) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeControlDisabled) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeExecutionControlArchive) ||
                    _tree.FocusedNode.HasAsParent(TreeNodeInitiatorTaskFolderArchive))
                {
                    return FocusedTreeNode.InstructionFolder;
                }
                // если выбраны поручения
                if (IsInstructionsSelected())
                {
                    if (!IsRootInstructionFoldersSelected())
                        return FocusedTreeNode.InstructionUserFolder;
                    else
                        return FocusedTreeNode.InstructionSubTree;
                }

                // Reached when no check matched, for example with vocabulary items outside the
                // known subtrees.
                return FocusedTreeNode.Other;
            }
        }

        /// <summary>
        /// True only when the focused node's Tag is a Guid equal to the instructions root ID or the
        /// instructions-archive root ID; the type test keeps the cast from throwing on nodes tagged
        /// with other objects.
        /// </summary>
        private bool IsRootInstructionFoldersSelected()
        {
            return _tree.FocusedNode.Tag is Guid && ((Guid)_tree.FocusedNode.Tag == TalbeVia.SmartControls.TreeBuilder.InstructionsNodeID || (Guid)_tree.FocusedNode.Tag == TalbeVia.SmartControls.TreeBuilder.InstructionsArchiveNodeID);
        }

        /// <summary>
        /// Reference comparison with the shared-folders root; its subfolders do not count.
        /// </summary>
        private bool IsRootSharedFoldersSelected()
        {
            return _tree.FocusedNode == TreeNodeSharedFolders;
        }

        /// <summary>
        /// Same test as IsTasksNodeOrChildSelected, but it reads TreeBuilder.TreeNodeTasks directly
        /// instead of going through the forwarding property.
        /// </summary>
        private bool IsTasksSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeBuilder.TreeNodeTasks);            
        }

        /// <summary>
        /// Each of these public predicates passes the focused node and one section root to
        /// TreeBuilder.SelfOrParent, so all of them share one rule for matching a node against a
        /// section.
        /// </summary>
        public bool IsDocumentSearchSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeDocumentSearchFolders);
        }

        public bool IsLogicallyDeletedSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeLogicallyDeleted);
        }

        public bool IsTasksNodeOrChildSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeTasks);
        }

        public bool IsTaskProjectSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeProjectTasks);
        }
        public bool IsCurrentlyEditedFilesSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeCurrentlyEditedFiles);
        }
        public bool IsDocumentArchiveSearchSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeArchiveDocumentSearchFolders);
        }

        /// <summary>
        /// Covers the journal and folder roots plus the standard instruction folders (inbox,
        /// drafts, under control, execution control, archive, sent); unlike IsTreeRootsSelected it
        /// leaves out vocabularies, documents and the archive journal roots.
        /// </summary>
        public bool IsRootSelected
        {
            get
            {
                return _tree.FocusedNode == TreeNodeConsolidatedJournals ||
                       _tree.FocusedNode == TreeNodeJournals ||
                       _tree.FocusedNode == TreeNodePrivateFolders ||
					   _tree.FocusedNode == TreeNodeSharedFolders	||
                       _tree.FocusedNode == TreeNodeInbox ||
                       _tree.FocusedNode == TreeNodeDrafts ||
                       _tree.FocusedNode == TreeNodeUnderControl ||
                       _tree.FocusedNode == TreeNodeExecutionControl ||
                       _tree.FocusedNode == TreeNodeArchive ||
                       _tree.FocusedNode == TreeNodeSentItems;
            }
        }

        /// <summary>
        /// Covers the top section roots: vocabularies, instructions, documents, journals, the
        /// private and shared folders, and their archive and consolidated variants. Journals,
        /// PrivateFolders, SharedFolders and ConsolidatedJournals are in both this list and
        /// IsRootSelected.
        /// </summary>
        public bool IsTreeRootsSelected
        {
            get
            {
                return _tree.FocusedNode == TreeNodeVocabularies ||
                       _tree.FocusedNode == TreeNodeInstructions ||
                       _tree.FocusedNode == TreeNodeDocuments ||
                       _tree.FocusedNode == TreeNodeArchiveDocuments ||
                       _tree.FocusedNode == TreeNodeJournals ||
                       _tree.FocusedNode == TreeNodeArchiveJournals ||
                       _tree.FocusedNode == TreeNodePrivateFolders ||
					   _tree.FocusedNode == TreeNodeSharedFolders	||
                       _tree.FocusedNode == TreeNodeConsolidatedJournals ||
                       _tree.FocusedNode == TreeNodeArchiveConsolidatedJournals;
            }
        }

		/// <summary>
		/// Guid of the focused node as extracted by TreeBuilder.GetNodeGuid.
		/// </summary>
		public Guid FocusedNodeId
		{
			get
			{
				return TalbeVia.SmartControls.TreeBuilder.GetNodeGuid(_tree.FocusedNode);
			}
		}

        /// <summary>
        /// Text for the focused node: empty with no focus, otherwise the first column's display
        /// text, except for the four named group codes below, where the "Hint" value is returned
        /// instead.
        /// </summary>
        public string FocusedNodeText
        {
            get
            {

                if (_tree.FocusedNode == null)
                {
                    return string.Empty;
                }

                // для Исполнений/отчетов по поручениям
                if (_tree.FocusedNode.Tag is DataRow)
                {

                    var row = _tree.FocusedNode.Tag as DataRow;
                    if (row.Table.Columns.Contains("Name"))
                    {
                        var attName = row["Name"].ToString();
                        // хардкод для группы "Меня распорядились командировать"
                        if (attName == "SENDINGUSERSGROUPUSER" || attName == "SENDINGDEPSGROUPSDEP" || attName == "SENDINGORGGROUPORGPRIVATE" || attName == "SENDINGPARTNERGROUPPARTNERS")
                        {
                            return row["Hint"].ToString();
                        }
                        
                    }

                }
                // For a vocabulary item the object is looked up by ListName in the
                // VocabulariesLists singleton and then by ID; if the list or the entry is missing
                // the result is an empty string, not the display text.
                if (_tree.FocusedNode.Tag is TalbeVia.BusinessObjects.Utils.VocabularyListItem)
                {
                    var vocabularyNode = _tree.FocusedNode.Tag as TalbeVia.BusinessObjects.Utils.VocabularyListItem;
                    var obj = VocabulariesLists.Instance[vocabularyNode.ListName];
                    if (obj == null || obj[vocabularyNode.ID] == null)
                    {

                        return string.Empty;
                    }
                    var att = obj[vocabularyNode.ID] as IBusinessObject;      
                    if (att.Attributes.Contains("Name")  )
                    {
                        var attName = att.Attributes["Name"].ToString();                        
                        // хардкод для группы "Меня распорядились командировать"
                        if (attName == "SENDINGUSERSGROUPUSER" || attName == "SENDINGDEPSGROUPSDEP" || attName == "SENDINGORGGROUPORGPRIVATE" || attName == "SENDINGPARTNERGROUPPARTNERS")
                        {
                            return att.Attributes["Hint"].ToString();
                        }
                    }

                }
                return _tree.FocusedNode.GetDisplayText(0);
            }
        }
        /// <summary>
        /// Maps the current selection to an integer operation type by checking in order, where the
        /// first match wins: a selected VocabularyTreeNode supplies its own OperType, then the
        /// instruction branches, then the document folder, journal, archive and logically deleted
        /// checks; -1 means nothing matched.
        /// </summary>
        public int GetOperationTypeForCurrentNode()
        {
            // если это один из запросов то OPER_TYPE сначала смотрим в текущей выбраннной записи
            if (SelectedObject is VocabularyTreeNode)
            {
                var currentNode = (VocabularyTreeNode) SelectedObject;
                return currentNode.OperType;
            }
            // для папки поручений или ее подпапок
            if (IsInstructionsSelected())
            {
                // Inbox, drafts, sent, under control and execution control each return a fixed
                // code, and these checks come before the archive checks.
                if (IsInboxOrSubFolderSelected())
                {
                    return 28;
                }
                if (IsDraftsOrSubFolderSelected())
                {
                    return 1455;
                }
                if (IsSentOrSubFolderSelected())
                {
                    return 29;
                }
                if (IsUnderControlOrSubFolderSelected())
                {
                    return 57;
                }
                if (IsExecutionControlOrSubFolderSelected())
                {
                    return 1823;
                }
                // The archive root itself skips the inner block and ends at the general
                // instructions code. Example: archive root selected → outer test true,
                // IsInstructionArchiveSelected true → 2099; an inbox-archive subfolder → 141.
                if (IsInstructionArchiveOrSubFolderSelected())
                {
                    if (!IsInstructionArchiveSelected())
                    {
                        if (IsInstructionInboxArchiveSelected())
                        {
                            return 141;
                        }
                        if (IsInstructionOutboxArchiveSelected())
                        {
                            return 140;
                        }
                        if (IsInstructionUnderControlArchiveSelected())
                        {
                            return 176;
                        }
                        if (IsInstructionExecutionControlArchiveSelected())
                        {
                            return 2603;
                        }
                        // для остального архива
                        return 2113; 
                    }
                }
                // если ничего не подошло, то это общие поручения
                return 2099; 
            }
            // базовые журналы или папки и их архив
            if (IsNotBaseDocumentFolderSelected())
            {
                return 1422;
            }
            // если выбрана папка поисковой директории или консолидированных базовых журналов или один из поисковых запросов
            if (IsJournalsFolderSelected() || IsConsolidatedJournalsFolderSelected() || IsNotBaseDocumentSearchFolderSelected())
            {
                return 24;
            }
            else  // если выбраны папки или поиски архивных журналов или запросы на архив
            if (IsJournalsArchiveFoldersSelected() || IsConsolidatedArchiveJournalsFolderSelected() || IsNotBaseDocumentArchiveSearchFolderSelected())
            {
                return 65;
            }
            // Logically deleted nodes are checked last, so they get 2140 only when no earlier
            // branch matched.
            if (IsLogicallyDeletedSelected())
            {
                return 2140;
            }
            // если не подошло не одно из предыдущих условий
            return -1;
        }
        /// <summary>
        /// False when nothing is focused, when the focused tag is not a VocabularyListItem, or when
        /// its Name is one of the four sending-group lists below; every other vocabulary item can
        /// be exported.
        /// </summary>
        public bool IsVocabularyXmlExportable
        {
            get
            {
                if (_tree.FocusedNode == null)
                {
                    return false;
                }
                var node = _tree.FocusedNode.Tag as TalbeVia.BusinessObjects.Utils.VocabularyListItem;
                if (node == null)
                {
                    return false;
                }
                switch (node.Name)
                {
                    case "SENDINGDEPSGROUPS":
                    case "SENDINGUSERSGROUPS":
                    case "SENDINGPARTNERGROUPS":
                    case "SENDINGORGANIZATIONSGROUPS":
                         return false;
                }
                return true;
            }
        }
    }
}
