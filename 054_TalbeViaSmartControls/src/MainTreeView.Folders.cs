/*
 * Keeps the main tree's toolbars and bar buttons in step with the current selection, and carries
 * out the create, modify, move, delete and refresh operations on document, search and instruction
 * folders. UpdateBarItemsStatusUnsafe derives each button's enabled state, caption, hint or
 * visibility from the focused node, from the back and forward history stacks and from the name of
 * the list shown in the content view. FireBarNeeded shows one of five bars chosen by the selection
 * and hides the other four. Folder operations open dialogs through BaseView.WindowManager, and the
 * Refresh methods rebuild a subtree through TreeBuilder and then refocus a node by its Guid.
 * Deletions share one sequence: lock the object, ask for confirmation, delete inside
 * VocabulariesLists BeginUpdate/EndUpdate, remove the node, and unlock in a finally block.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using log4net;

using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraNavBar;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars.Ribbon;

using TalbeVia.GuiBase;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Interfaces.Ucn;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.SmartControls
{
    public sealed partial class MainTreeView : ObjectListView, IMainTreeView, ISelectionSource
    {
        #region Tool bar buttons handling
        /// <summary>
        /// Recomputes the tree toolbar's button states from the focused node, the movingHistory and
        /// movingForward stacks, and the content view's displayed object, so it has to run again
        /// whenever focus or the displayed content changes.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            // Collapse/expand is enabled only when a node is focused and that node has children.
            _barButtonCollapseExpand.Enabled = _tree.FocusedNode != null && _tree.FocusedNode.HasChildren;
            // With no focused node the caption offers both actions, joined as "Collapse / Expand".
            // With a focused node it offers the toggle of the current state, so an expanded node
            // shows Collapse and a collapsed node shows Expand.
            _barButtonCollapseExpand.Caption = _tree.FocusedNode == null ?
                Collapse + " / " + Expand :
                _tree.FocusedNode.Expanded ? Collapse : Expand;

            // movingHistory and movingForward are used as stacks. Peek shows the node that the
            // button would return to, without taking it off the stack.
            _barButtonBack.Enabled = movingHistory.Count > 0;
            _barButtonBack.Hint = ButtonBackHint;
            if (_barButtonBack.Enabled)
            {
                // The hint is rebuilt from ButtonBackHint on each update so text does not pile up;
                // it becomes ButtonBackHint, a space, TextTo, a space, and then the column 0
                // caption of the target node.
                _barButtonBack.Hint += " " + TextTo + " " + movingHistory.Peek().GetDisplayText(0);
            }
            _barButtonForward.Enabled = movingForward.Count > 0;
            _barButtonForward.Hint = ButtonForwardHint;
            if (_barButtonForward.Enabled)
            {
                _barButtonForward.Hint += " " + TextTo + " " + movingForward.Peek().GetDisplayText(0);
            }
            // Up is disabled on root-level nodes, meaning Level 0, because there is no parent to
            // move to.
            _barButtonUp.Enabled = _tree.FocusedNode != null && _tree.FocusedNode.Level > 0;

            // Creating a subfolder does not need the tree to have keyboard focus. The "not base"
            // flags below also require _tree.Focused, so delete, move and rename turn off while
            // focus is in the content view.
            bool isDocumentFolderSelected = IsDocumentFolderSelected();

            //doc
            bool isNotBaseDocumentFolderSelected = IsNotBaseDocumentFolderSelected() && _tree.Focused;
            //docsearch
            bool isDocumentSearchFolderSelected = IsDocumentSearchSelected();
            //armchive doc search
            bool isDocumentArchiveSearchFolderSelected = IsDocumentArchiveSearchSelected();

            //docsearch
            bool isNotBaseDocumentSearchFolderSelected = IsNotBaseDocumentSearchFolderSelected() && _tree.Focused;
            // docarchsearch
            bool isNotBaseDocumentArchiveSearchFolderSelected = IsNotBaseDocumentArchiveSearchFolderSelected() && _tree.Focused;


            bool isLogicallyDeleted = IsLogicallyDeletedSelected();
            bool isCurrentlyEditedFilesSelected = IsCurrentlyEditedFilesSelected();


            _barButtonDocumentFolderCreate.Enabled = isDocumentFolderSelected;
            // One create button serves both the regular and the archive search folder roots.
            // CreateDocumentSearchFolder then picks the folder type from FocusedNode.
            _barButtonDocumentSearchFolderCreate.Enabled = isDocumentSearchFolderSelected || isDocumentArchiveSearchFolderSelected;

            // Delete and rename accept a non-base folder of any of the three kinds. Move is
            // limited to document folders, which fits MoveDocumentFolder, because that method only
            // handles DocumentProjectFolder.
            _barButtonDocumentFolderDelete.Enabled = isNotBaseDocumentFolderSelected || isNotBaseDocumentSearchFolderSelected || isNotBaseDocumentArchiveSearchFolderSelected;
            _barButtonDocumentFolderMove.Enabled = isNotBaseDocumentFolderSelected;
            _barButtonDocumentFolderRename.Enabled = isNotBaseDocumentFolderSelected || isNotBaseDocumentSearchFolderSelected || isNotBaseDocumentArchiveSearchFolderSelected;
            // Starts as true, so a selected document folder that is not a DocumentProjectFolder
            // keeps the rights button enabled. Only a DocumentProjectFolder is asked whether the
            // user may set rights on it.
            bool availableRightsButton = true;
            if (isDocumentFolderSelected)
            {
                DocumentProjectFolder docProject = SelectedObject as DocumentProjectFolder;
                if (docProject != null)
                {
                    availableRightsButton = ((DocumentProjectFolder)SelectedObject).CheckSetRightsDocFolderRights();
                }
            }
            _barButtonDocumentFolderRights.Enabled = isDocumentFolderSelected && availableRightsButton;

            _barButtonDocumentSearchFolderCustomize.Enabled = isNotBaseDocumentSearchFolderSelected || isNotBaseDocumentArchiveSearchFolderSelected;

            bool isInstructionsSelected = IsInstructionsSelected();
            // True for any focused node except the instruction root and the instruction archive.
            // It is also true for nodes outside the instructions tree, which is why the buttons
            // below AND it with isInstructionsSelected.
            bool notNeedInstructionFolderControl = !IsInstructionRootSelected() && !IsInstructionArchiveSelected() && _tree.FocusedNode != null;

            // The OR lets the root and the archive serve as parents, even though
            // notNeedInstructionFolderControl alone excludes them. Creation is therefore allowed
            // under any instruction node.
            _barButtonInstructionFolderCreate.Enabled = isInstructionsSelected && (notNeedInstructionFolderControl || IsInstructionRootSelected() || IsInstructionArchiveSelected());
            _barButtonInstructionConsolidatedFolderCreate.Enabled = isInstructionsSelected && (notNeedInstructionFolderControl || IsInstructionRootSelected() || IsInstructionArchiveSelected());
            // Delete excludes the root, the archive and the standard-folders node, so these fixed
            // nodes cannot be removed.
            _barButtonInstructionFolderDelete.Enabled = isInstructionsSelected && (notNeedInstructionFolderControl && (FocusedNode != FocusedTreeNode.InstructionStandartFolders));
            // Modify is also blocked on the archive node, but unlike delete it stays allowed on
            // the standard-folders node.
            _barButtonInstructionFolderModify.Enabled = isInstructionsSelected && notNeedInstructionFolderControl && !IsInstructionArchiveSelected();

            // Добавляется, поскольку кнопки меню инструкций отдельная спец менюшка
            _barButtonPopupInstructionFolderCreate.Enabled = isInstructionsSelected && (notNeedInstructionFolderControl || IsInstructionRootSelected() || IsInstructionArchiveSelected());
            // The popup menu items repeat the create conditions of the main bar buttons; if one
            // set changes, the other must change with it.
            _barButtonPopupInstructionConsolidatedFolderCreate.Enabled = isInstructionsSelected && (notNeedInstructionFolderControl || IsInstructionRootSelected() || IsInstructionArchiveSelected());
            
            // Reset on every update so the value left by a previous node does not carry over. It
            // becomes true only when the focused node's Tag is a VocabularyListItem from the
            // CONSOLIDATEDINSTRUCTIONFOLDERS list.
            isConsolidatedInstrFolder = false;
            if (_tree.FocusedNode != null && _tree.FocusedNode.Tag != null)
            {
                VocabularyListItem listItem = _tree.FocusedNode.Tag as VocabularyListItem;
                if (listItem != null)
                {
                    isConsolidatedInstrFolder = listItem.ListName == "CONSOLIDATEDINSTRUCTIONFOLDERS";
                }
            }
            // Properties is off on the search roots, the documents archive, logically deleted
            // items, consolidated journals, currently edited files and the top Documents and
            // Journals nodes. A selected shared folder turns it back on whatever the other
            // conditions say.
            _barButtonProperties.Enabled = ((!isDocumentSearchFolderSelected && !isDocumentArchiveSearchFolderSelected) &&
                !IsDocumentsArchiveSelected() && !isLogicallyDeleted && !IsConsolidatedJournalsSelected() && !isCurrentlyEditedFilesSelected && (_tree.FocusedNode != TreeNodeDocuments && _tree.FocusedNode != TreeNodeJournals))
                || IsSharedFolderSelected();

            _barButtonInstructionFolderProperties.Enabled = notNeedInstructionFolderControl && (FocusedNode != FocusedTreeNode.InstructionStandartFolders);

            // These four flags come only from the Name of the IObjectList shown in the content
            // view, and they drive the vocabulary buttons further down.
            bool nomenclaturesSelected = false;
            bool groupableVocab = false;
            bool followDepsPartGroupsOrg = false;
            bool isCategoryStruct = false;
            // Any other displayed content, a null view, a null Name, or a name that matches no
            // case leaves all four flags false.
            if(_nodeContentView != null && _nodeContentView.DisplayedObject is IObjectList)
            {
                IObjectList ol = _nodeContentView.DisplayedObject.Cast<IObjectList>();
                if (ol.Name != null)
                {
                    switch (ol.Name)
                    {
                        case "USERS":
                            {
                                groupableVocab = true;
                                break;
                            }
                        // ORGANIZATIONS is groupable like USERS, and it also turns on
                        // isCategoryStruct, which shows the group-open button.
                        case "ORGANIZATIONS":
                            {
                                groupableVocab = true;
                                isCategoryStruct = true;
                                break;
                            }
                        // These four sending-group lists share the group create, delete and edit
                        // buttons, and their sort button switches to sorting by group.
                        case "SENDINGUSERSGROUPUSER":
                        case "SENDINGDEPSGROUPSDEP":
                        case "SENDINGPARTNERGROUPPARTNERS":
                        case "SENDINGORGGROUPORGPRIVATE":
                            {
                                followDepsPartGroupsOrg = true;
                                break;
                            }
                        case "NOMENCLATURES":
                            {
                                nomenclaturesSelected = true;
                                break;
                            }
                    }
                }
            }
            // Vocabulary buttons are configured only while a vocabulary tree node, entry or member
            // is selected. For any other selection the else branch hides all five of them.
            if(this.SelectedObject is VocabularyTreeNode || this.SelectedObject is VocabularyEntry || this.SelectedObject is VocabularyMember)
            {
                // The correspondents ribbon group is hidden while a vocabulary item is selected.
                // GetGroupByName can return null, which is why the result is checked first.
                RibbonPageGroup correspondentsFolders = this.Manager.Ribbon.GetGroupByName("VocMainGroupCorrespondent");
                if (correspondentsFolders != null)
                {
                    correspondentsFolders.Visible = false;
                }
                // For "SENDINGDEPSGROUPSDEP", sort, create, delete and edit group all become
                // visible, and the sort caption becomes the sort-by-group string. For "USERS",
                // only sort is shown, with the standard vocabulary sort caption.
                this.ButtonVocSort.Visibility = groupableVocab || followDepsPartGroupsOrg || nomenclaturesSelected ? BarItemVisibility.Always : BarItemVisibility.Never;
                this.ButtonCreateGroup.Visibility = followDepsPartGroupsOrg ? BarItemVisibility.Always : BarItemVisibility.Never;
                this.ButtonDeleteGroup.Visibility = followDepsPartGroupsOrg ? BarItemVisibility.Always : BarItemVisibility.Never;
                this.ButtonEditGroup.Visibility = followDepsPartGroupsOrg ? BarItemVisibility.Always : BarItemVisibility.Never;
                this.ButtonVocSort.Caption = followDepsPartGroupsOrg ? TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "barButtonSortByGroup")
                    : TalbeViaResourceManager.Instance.GetString("ToolbarGroup", ButtonVocabularySort);
                this.ButtonVocGroupOpen.Visibility = isCategoryStruct ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
            else
            {
                this.ButtonVocSort.Visibility = BarItemVisibility.Never;
                this.ButtonCreateGroup.Visibility = BarItemVisibility.Never;
                this.ButtonDeleteGroup.Visibility = BarItemVisibility.Never;
                this.ButtonEditGroup.Visibility = BarItemVisibility.Never;
                this.ButtonVocGroupOpen.Visibility = BarItemVisibility.Never;
            }
        }
        /// <summary>
        /// Shows one toolbar, picked in this order: currently edited files, documents,
        /// instructions, vocabularies, tasks. The other four are hidden before it is shown. If the
        /// chosen bar is already visible nothing is fired, and if no branch matches, the bars are
        /// left as they are.
        /// </summary>
        public override void FireBarNeeded()
        {
            // Calls that arrive after disposal are ignored.
            if (IsDisposed) return;

            // Checked first, so this node takes priority over the category checks below.
            if (_tree.FocusedNode == TreeNodeCurrentlyEditedFiles)
            {
                if (!_barCurrentlyEditedFiles.Visible)
                {
                    FireBarNotNeeded(_barDocuments);
                    FireBarNotNeeded(_barInstructions);
                    FireBarNotNeeded(_barVocabularies);
                    FireBarNotNeeded(_barTasks);

                    FireBarNeeded(_barCurrentlyEditedFiles);
                }
            }
            else if (IsDocumentsSelected())
            {
                if (!_barDocuments.Visible)
                {
                    FireBarNotNeeded(_barInstructions);
                    FireBarNotNeeded(_barVocabularies);
                    FireBarNotNeeded(_barCurrentlyEditedFiles);
                    FireBarNotNeeded(_barTasks);

                    FireBarNeeded(_barDocuments);
                }
            }
            else if (IsInstructionsSelected())
            {
                if (!_barInstructions.Visible)
                {
                    FireBarNotNeeded(_barDocuments);
                    FireBarNotNeeded(_barVocabularies);
                    FireBarNotNeeded(_barCurrentlyEditedFiles);
                    FireBarNotNeeded(_barTasks);

                    FireBarNeeded(_barInstructions);
                }
            }
            else if (IsVocabulariesSelected())
            {
                if (!_barVocabularies.Visible)
                {
                    FireBarNotNeeded(_barDocuments);
                    FireBarNotNeeded(_barInstructions);
                    FireBarNotNeeded(_barCurrentlyEditedFiles);
                    FireBarNotNeeded(_barTasks);

                    FireBarNeeded(_barVocabularies);
                }
            }
            else if (IsTasksSelected())
            {
                if (!_barTasks.Visible)
                {
                    FireBarNotNeeded(_barDocuments);
                    FireBarNotNeeded(_barInstructions);
                    FireBarNotNeeded(_barCurrentlyEditedFiles);
                    FireBarNotNeeded(_barVocabularies);

                    FireBarNeeded(_barTasks);
                }
            }
        }
        /// <summary>
        /// Hides all five bars, whatever is selected. Calls after disposal are ignored.
        /// </summary>
        public override void FireBarNotNeeded()
        {

            if (IsDisposed) return;
            FireBarNotNeeded(_barDocuments);
            FireBarNotNeeded(_barInstructions);
            FireBarNotNeeded(_barVocabularies);
            FireBarNotNeeded(_barCurrentlyEditedFiles);
            FireBarNotNeeded(_barTasks);
        }
        #endregion

        /// <summary>
        /// Rebuilds the shared and private document folder subtrees, then focuses and expands the
        /// node with focusedNodeID. If that node is no longer in the tree, focus is left as the
        /// rebuild set it.
        /// </summary>
        public void RefreshDocumentsFolders(Guid focusedNodeID)
        {
            TreeBuilder.FillDocumentsFolders(TreeNodeSharedFolders, TreeNodePrivateFolders);
            TreeListNode focusedNode = TreeBuilder.FindNode(_tree, focusedNodeID);
            if (focusedNode != null)
            {
                _tree.FocusedNode = focusedNode;
                _tree.FocusedNode.Expanded = true;
            }
        }

        /// <summary>
        /// Opens the create-folder dialog with the focused node as the parent. A selected shared
        /// folder gives type DOCUMENTPROJECTFOLDER, and anything else gives DOCUMENT.
        /// </summary>
        private void CreateDocumentFolder()
        {
            log.DebugFormat("Метод CreateDocumentFolder, вход");

            string typeFolder = "DOCUMENT";
            if (IsSharedFolderSelected())
            {
                typeFolder = "DOCUMENTPROJECTFOLDER";
            }

            // A node must be focused here, because _tree.FocusedNode is dereferenced without a
            // null check.
            Guid selectedFolderId = TreeBuilder.GetNodeGuid(_tree.FocusedNode);
            string folderName = _tree.FocusedNode.GetDisplayText(0);

            // объект восстанавливается, т.к. после добавления он может потерять параметр видимости (возможно импровизированное решение)
            DocumentProjectFolder focusedFolder = GetObjectFromNode<DocumentProjectFolder>(_tree.FocusedNode);
            // When the focused node holds no DocumentProjectFolder, an error is shown, the exit is
            // logged with the folder caption, and no dialog opens.
            if (focusedFolder == null)
            {
                ResourceMessageBox.ShowError(this, "errFolderNotExists");
                log.DebugFormat("Метод CreateDocumentFolder, выход, не определена папка:{0}", folderName);
                return;
            }

            BaseView.WindowManager.OpenCreateFolderDialog(this, typeFolder, selectedFolderId.ConvertToLong(), Guid.Empty.ConvertToLong(), null, true);

            log.DebugFormat("Метод CreateDocumentFolder, выход");
        }
        /// <summary>
        /// The type depends only on whether the focused node is the regular search folders root.
        /// Any other focus, the archive root included, opens the archive variant. Null is passed
        /// where ModifyDocumentSearchFolder passes an existing folder.
        /// </summary>
        private void CreateDocumentSearchFolder()
        {
            log.DebugFormat("Метод CreateDocumentSearchFolder, вход");

            if (FocusedNode == FocusedTreeNode.DocumentSearchFolders)
            {
                BaseView.WindowManager.OpenDocumentSearchFolderDialog(this, null, "DOCUMENTSEARCHFOLDER");
            }
            else
            {
                BaseView.WindowManager.OpenDocumentSearchFolderDialog(this, null, "ARCHIVEDOCUMENTSEARCHFOLDER");
            }
            log.DebugFormat("Метод CreateDocumentSearchFolder, выход");
        }

        /// <summary>
        /// Works the same way as RefreshDocumentsFolders, but rebuilds only the regular document
        /// search folder subtree.
        /// </summary>
        public void RefreshSearchDocumentsFolders(Guid focusedNodeID)
        {
            TreeBuilder.FillSearchDocumentsFolders(TreeNodeDocumentSearchFolders);
            TreeListNode focusedNode = TreeBuilder.FindNode(_tree, focusedNodeID);
            if (focusedNode != null)
            {
                _tree.FocusedNode = focusedNode;
                _tree.FocusedNode.Expanded = true;
            }
        }

        /// <summary>
        /// Works the same way as RefreshDocumentsFolders, but rebuilds only the archive search
        /// folder subtree.
        /// </summary>
        public void RefreshArchiveSearchDocumentsFolders(Guid focusedNodeID)
        {
            TreeBuilder.FillArchiveSearchDocumentsFolders(TreeNodeArchiveDocumentSearchFolders);
            TreeListNode focusedNode = TreeBuilder.FindNode(_tree, focusedNodeID);
            if (focusedNode != null)
            {
                _tree.FocusedNode = focusedNode;
                _tree.FocusedNode.Expanded = true;
            }
        }

        /// <summary>
        /// Tries the regular search folder type first and the archive type second. If the focused
        /// node holds neither, no dialog opens, and only the entry and exit are logged.
        /// </summary>
        public void ModifyDocumentSearchFolder()
        {
            log.DebugFormat("Метод ModifyDocumentSearchFolder, вход");

            DocumentSearchFolder sdf = GetObjectFromNode<DocumentSearchFolder>(_tree.FocusedNode);
            if (sdf != null)
            {
                BaseView.WindowManager.OpenDocumentSearchFolderDialog(this, sdf, "DOCUMENTSEARCHFOLDER");
            }
            else
            {
                ArchiveDocumentSearchFolder asdf = GetObjectFromNode<ArchiveDocumentSearchFolder>(_tree.FocusedNode);
                if (asdf != null)
                {
                    BaseView.WindowManager.OpenDocumentSearchFolderDialog(this, asdf, "ARCHIVEDOCUMENTSEARCHFOLDER");
                }
            }

            log.DebugFormat("Метод ModifyDocumentSearchFolder, выход");
        }

        public void MoveDocumentFolder()
        {
            MoveDocumentFolder(_tree.FocusedNode);
        }

        /// <summary>
        /// Resolves the source folder, asks the user for a target, resolves the target node and
        /// object, checks rights, adjusts the name for the target, moves the business object, and
        /// then moves the tree node or rebuilds the subtrees.
        /// </summary>
        private void MoveDocumentFolder(TreeListNode sourceNode)
        {
            log.Debug("Метод MoveDocumentFolder, вход");
            DocumentProjectFolder sourceFolder = GetObjectFromNode<DocumentProjectFolder>(sourceNode);
            if (sourceFolder == null)
            {
                return;
            }

            Guid sourceNodeId = TreeBuilder.GetNodeGuid(sourceNode);

            long selectedFolderId = BaseView.WindowManager.OpenSelectFolderDialog(this, "MoveDocumentFolder", "captionSelectDocFolderMove", "DOCUMENTPROJECTFOLDER", sourceNodeId.ConvertToLong(), sourceFolder);

            // A cancelled dialog returns the same value as a converted Guid.Empty, so that value
            // means no folder was chosen.
            if (selectedFolderId == Guid.Empty.ConvertToLong()) // дилог был отменен
            {
                log.Debug("Метод MoveDocumentFolder, выход, Папка не указана");
                return;
            }
            // объект восстанавливается, т.к. после добавления он может потерять параметр видимости (возможно импровизированное решение)
            TreeListNode selectedNode = TreeBuilder.FindNode(TreeNodeSharedFolders.Nodes, selectedFolderId);
            DocumentProjectFolder selectedFolder = GetObjectFromNode<DocumentProjectFolder>(selectedNode);
            if (selectedFolder == null)
            {
                // Fallback that loads the target by id from ObjectManager. If that also fails, the
                // move is dropped without any message to the user.
                selectedFolder = ObjectManager.Instance.GetBusinessObject(selectedFolderId, "DOCUMENTPROJECTFOLDER") as DocumentProjectFolder;
                if (selectedFolder == null)
                {
                    log.Debug("Метод MoveDocumentFolder, выход, Папка не определена");
                    return;
                }
                // When the target node was missing, the subtrees are rebuilt and searched again,
                // shared folders first and then private ones. The source node is looked up again
                // by its Guid so a node replaced by the rebuild is not used; if the lookup fails,
                // the old reference is kept.
                if (selectedNode == null)
                {
                    TreeBuilder.FillDocumentsFolders(TreeNodeSharedFolders, TreeNodePrivateFolders);
                    selectedNode = TreeBuilder.FindNode(TreeNodeSharedFolders.Nodes, selectedFolderId) ?? TreeBuilder.FindNode(TreeNodePrivateFolders.Nodes, selectedFolderId);
                    sourceNode = TreeBuilder.FindNode(_tree, sourceNodeId) ?? sourceNode;
                }
            }

            // If the rights check fails, the user sees an error and neither the folder nor the
            // tree changes.
            if (!sourceFolder.CheckMoveDocFolderRights(sourceFolder, selectedFolder))
            {
                ResourceMessageBox.ShowError(this, "errMoveFolderCheckRights");
                log.DebugFormat("Метод MoveDocumentFolder, выход. нет прав на перемещение папки :{0}", sourceFolder.Name);
                return;
            }

            // The name is run through GetFolderName for the target node and written back to the
            // source's Name attribute before Move, so the moved object carries the adjusted name.
            string folderName = sourceFolder.Attributes["Name"].ToString();
            folderName = TreeBuilder.GetFolderName(false, selectedNode, folderName);
            sourceFolder.Attributes["Name"] = folderName;
            // The move is performed on the target folder, which receives the source folder.
            selectedFolder.Move(sourceFolder);

            // When a target node exists, the node is moved inside the tree. When it doesn't, the
            // document subtrees are rebuilt and the moved folder is refocused by its original
            // Guid.
            if (selectedNode != null)
            {
                _tree.MoveNode(sourceNode, selectedNode);
            }
            else
            {
                RefreshDocumentsFolders(sourceNodeId);
            }
        }

        /// <summary>
        /// Deletes the folder held by the focused node, trying DocumentProjectFolder first and then
        /// any AbstractSearchFolder. Exceptions that escape the helpers are logged and shown with
        /// their message.
        /// </summary>
        private void DeleteDocumentFolder()
        {
            try
            {
                TreeListNode focusedNode = _tree.FocusedNode;

                // Typed as the shared ObjectList base so one variable can hold either kind; the
                // as-casts below bring back the specific type.
                ObjectList folder = GetObjectFromNode<DocumentProjectFolder>(focusedNode);
                if (folder != null)
                {
                    DeleteDocumentProjectFolder(folder as DocumentProjectFolder);
                }
                else
                {
                    folder = GetObjectFromNode<AbstractSearchFolder>(focusedNode);
                    if (folder != null)
                    {
                        AbstractSearchFolder searchFolder = folder as AbstractSearchFolder;
                        if (searchFolder != null)
                        {
                            DeleteDocumentSearchFolder(searchFolder);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error("DeleteDocumentFolder: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// Locks the folder, asks for confirmation, deletes it, and unlocks in finally. The unlock
        /// therefore runs on every path, including a refused lock or a cancelled question. IsMyLock
        /// false means the lock is held elsewhere, and an error is shown.
        /// </summary>
        private void DeleteDocumentProjectFolder(DocumentProjectFolder selectedFolder)
        {
            try
            {
                selectedFolder.LockObject();
                if (selectedFolder.IsMyLock)
                {
                    if (ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.OKCancel, "qstDeleteDocumentFolder", selectedFolder.FolderName) == DialogResult.OK)
                    {
                        try
                        {
                            // EndUpdate sits in the finally block, so a failed delete cannot leave
                            // the vocabulary lists in update mode.
                            VocabulariesLists.Instance.BeginUpdate();
                            selectedFolder.DeleteObject();
                            // The node is removed only after DeleteObject returns. Any of the
                            // exceptions below skips this line and leaves the node in place.
                            _tree.DeleteNode(_tree.FocusedNode);
                        }
                        catch (TalbeVia.Common.Interfaces.Exceptions.LockException)
                        {
                            ResourceMessageBox.ShowError(this, "errLockDocumentFolder");
                            log.DebugFormat("Метод DeleteDocumentFolder, объект заблокирован другим пользователем: {0}", selectedFolder.Name);
                        }
                        catch (TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException)
                        {
                            ResourceMessageBox.ShowError(this, "errDeleteFolderCheckRights");
                            log.DebugFormat("Метод DeleteDocumentFolder, нет прав на удаление папки:{0}", selectedFolder.Name);
                        }
                        catch (TalbeVia.Common.Interfaces.Exceptions.OperationDeniedException)
                        {
                            (VocabulariesLists.Instance["DOCUMENTFOLDERS"] as ILoadable).LoadGeneric(GroupAttributes.All);
                            //обновить '_tree'
                            RefreshDocumentsFolders(selectedFolder.UID);

                            // By this point the DOCUMENTFOLDERS list has been reloaded with all
                            // attributes and the tree rebuilt around this folder's UID. The tree
                            // shows the current server state before the user is told the folder
                            // holds objects that cannot be deleted.
                            ResourceMessageBox.ShowError(this, "errDeleteFolderCascadeCheckRights");
                            log.DebugFormat("Метод DeleteDocumentFolder, папка содержит объекты, которые невозможно удалить: {0}", selectedFolder.Name);

                        }
                        finally
                        {
                            VocabulariesLists.Instance.EndUpdate();
                        }

                    }
                }
                else
                {
                    ResourceMessageBox.ShowError(this, "errLockDocumentFolder");
                }
            }
            catch (Exception ex)
            {
                log.Error("DeleteDocumentFolder: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
            finally
            {
                selectedFolder.UnlockObject();
            }
        }

        /// <summary>
        /// Follows the same lock, confirm, delete and unlock sequence, but asks a Yes/No question
        /// and has no specific lock or rights handlers. The node is removed after EndUpdate, and
        /// only if DeleteObject did not throw; any exception goes to the outer catch.
        /// </summary>
        private void DeleteDocumentSearchFolder(AbstractSearchFolder selectedFolder)
        {
            try
            {
                selectedFolder.LockObject();
                if (selectedFolder.IsMyLock)
                {
                    if (ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "qstDeleteSearchFolder", selectedFolder.FolderName) == DialogResult.Yes)
                    {
                        VocabulariesLists.Instance.BeginUpdate();
                        try
                        {
                            selectedFolder.DeleteObject();
                        }
                        finally
                        {
                            VocabulariesLists.Instance.EndUpdate();
                        }
                        _tree.DeleteNode(_tree.FocusedNode);
                    }
                }
                else
                {
                    ResourceMessageBox.ShowError(this, "errLockDocumentFolder");
                }
            }
            catch (Exception ex)
            {
                log.Error("DeleteDocumentFolder: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
            finally
            {
                selectedFolder.UnlockObject();
            }
        }

        /// <summary>
        /// Очищает список папок документов ПБД, для которых уже выполнялось автозаполнение
        /// </summary>
        public void ClearAutoFillFolderHistory()
        {
            // After the clear, the next check of each autofill folder in
            // CheckInitialAutoFillDocProjFolder runs AutoFill again.
            _autoFillFolderHistory.Clear();
        }

        /// <summary>
        /// Вычисляет, определен ли для данной папки пбд режим автозаполнения, и если да,
        /// то производит начальную проверку автозаполнения
        /// </summary>
        private void CheckInitialAutoFillDocProjFolder(DocumentProjectFolder folder)
        {
            if (folder == null)
            {
                return;
            }

            if (!folder.IsAutoFillFolder)
            {
                return;
            }

            // The ID is recorded only after AutoFill returns, so a folder whose AutoFill throws is
            // tried again on the next check. For example, the first check of folder 42 runs
            // AutoFill and stores 42, and later checks skip it until ClearAutoFillFolderHistory
            // runs.
            long id = folder.ID;
            if (!_autoFillFolderHistory.Contains(id))
            {
                folder.AutoFill();
                _autoFillFolderHistory.Add(id);
            }
        }

        /// <summary>
        /// The parent id comes from the instruction-specific node Guid lookup rather than
        /// GetNodeGuid. The returned id is stored in createdFolderId.
        /// </summary>
        private void CreateInstructionFolder(TreeListNode selectedNode)
        {
            Guid selectedFolderId = TreeBuilder.GetInstructionFolderNodeGuid(selectedNode);
            long createdFolderId = BaseView.WindowManager.OpenCreateFolderDialog(this, "INSTRUCTION", selectedFolderId.ConvertToLong(), Guid.Empty.ConvertToLong(), null, true);
        }

        /// <summary>
        /// Same as CreateInstructionFolder, but opens the consolidated-folder dialog with a null
        /// folder, where ModifyConsolidatedInstructionFolder passes an existing one.
        /// </summary>
        private void CreateConsolidatedInstructionFolder(TreeListNode selectedNode)
        {
            Guid selectedFolderId = TreeBuilder.GetInstructionFolderNodeGuid(selectedNode);
            long createdFolderId = BaseView.WindowManager.OpenCreateConsolidatedFolderDialog(this, "CONSOLIDATEDINSTRUCTIONFOLDER",
                selectedFolderId.ConvertToLong(), Guid.Empty.ConvertToLong(), null);
        }

        /// <summary>
        /// EnsureMode loads all attributes so Filter can be read. A non-null Filter marks a
        /// consolidated folder; any other folder is refused with a warning. The dialog receives the
        /// folder's ParentID and the folder itself.
        /// </summary>
        private void ModifyConsolidatedInstructionFolder(InstructionFolder folder)
        {
            folder.EnsureMode(GroupAttributes.All);
            if (folder.Filter == null)
            {
                log.Warn("Метод ModifyConsolidatedInstructionFolder: команда вызвана не для консолидированной папки почты");
                return;
            }
            BaseView.WindowManager.OpenCreateConsolidatedFolderDialog(this, "CONSOLIDATEDINSTRUCTIONFOLDER", 
                folder.ParentID.ConvertToLong(), Guid.Empty.ConvertToLong(), folder);
        }

        /// <summary>
        /// The reverse of the consolidated check: a non-null Filter marks a consolidated folder,
        /// which is refused here. Unlike creation, this call passes the folder's own ID, its
        /// converted ParentID and the folder object.
        /// </summary>
        private void ModifyInstructionFolder(InstructionFolder folder)
        {
            folder.EnsureMode(GroupAttributes.All);
            if (folder.Filter != null)
            {
                log.Warn("Метод ModifyInstructionFolder: команда вызвана не для обычной папки почты");
                return;
            }
            BaseView.WindowManager.OpenCreateFolderDialog(this, "INSTRUCTION", folder.ID, folder.ParentID.ConvertToLong(), folder, true);
        }

        /// <summary>
        /// Focuses and expands the folder if it is already in the tree. Unlike
        /// RefreshInstructionsFolders, it never rebuilds anything.
        /// </summary>
        public void SetFocusedFolder(Guid newFolderID)
        {
            TreeListNode newFocusedFolder = TreeBuilder.FindNode(_tree, newFolderID);
            if (newFocusedFolder != null)
            {
                _tree.FocusedNode = newFocusedFolder;
                _tree.FocusedNode.Expanded = true;
            }
        }

        /// <summary>
        /// RefreshTree runs exactly once per call. If newFolderID is missing, the refresh comes
        /// first, then a second search and a focus attempt. If it is found, the folder is focused
        /// and the refresh follows.
        /// </summary>
        public void RefreshInstructionsFolders(Guid newFolderID)
        {
            bool needRefresh = true; //По умолчанию требуется сделать синхронизацию с сервером
            TreeListNode newFocusedFolder = TreeBuilder.FindNode(_tree, newFolderID);
            if (newFocusedFolder == null)
            {
                RefreshTree(); //Если новой папки нет в локальном кэше, то обновляем его, тогда даже если на Уровне памяти ничего не измениться, поведение клиента будет корректным
                needRefresh = false; //Иначе получится цикл: обновили локальный кэш, выбрали папку, обновили кэш, выбрали папку...
                newFocusedFolder = TreeBuilder.FindNode(_tree, newFolderID);
            }

            // If the folder is still missing after the rebuild, the current focus stays as it is.
            if (newFocusedFolder != null)
            {
                _tree.FocusedNode = newFocusedFolder;
                _tree.FocusedNode.Expanded = true;
            }

            if (needRefresh)
            {
                RefreshTree(); //Обновляем на случай изменения локального кэша
            }

        }

    }
}
