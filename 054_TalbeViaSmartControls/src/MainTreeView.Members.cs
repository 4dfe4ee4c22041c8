using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraNavBar;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Members of the main tree read by its parts and interfaces: the object of the focused node,
    /// the linked content view, the tree builder, the checks of the focused node's section, the
    /// tree event handlers and the saved tree settings.
    /// </summary>
    public sealed partial class MainTreeView
    {
        /// <summary>
        /// Section of the user configuration that also keeps the active group (see InitializeTreeList).
        /// </summary>
        private const string TreeSettingsSection = "TREESETTINGS";

        /// <summary>
        /// The builder passed to the constructor; its static helpers are reached through the same name.
        /// </summary>
        private TreeBuilder TreeBuilder
        {
            get { return (TreeBuilder)_treeBuilder; }
        }

        /// <summary>
        /// The object of the focused node, resolved from the node's tag.
        /// </summary>
        public override IDocumentViewDocument SelectedObject
        {
            get { return GetObjectFromNode<IDocumentViewDocument>(_tree.FocusedNode); }
        }

        public IBusinessObject SelectedBusinessObject
        {
            get { return GetObjectFromNode<IBusinessObject>(_tree.FocusedNode); }
        }

        /// <summary>
        /// Links both ways, like TreeNodeContentView.TreeView: setting the same view again is skipped.
        /// </summary>
        public ITreeNodeContentView NodeContentView
        {
            get { return _nodeContentView; }
            set
            {
                if (_nodeContentView != value)
                {
                    _nodeContentView = value;
                    if (value != null)
                        value.TreeView = this;
                }
            }
        }

        #region Captions

        private static string Expand
        {
            get { return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", ButtonExpandName); }
        }

        private static string Collapse
        {
            get { return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", ButtonCollapseName); }
        }

        private static string TextTo
        {
            get { return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", TextToName); }
        }

        /// <summary>
        /// Hints follow the "&lt;button name&gt;Hint" resource naming of the toolbar group.
        /// </summary>
        private static string ButtonBackHint
        {
            get { return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", ButtonBackName + "Hint"); }
        }

        private static string ButtonForwardHint
        {
            get { return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", ButtonForwardName + "Hint"); }
        }

        #endregion

        #region Node info

        /// <summary>
        /// Path of node Guids from the top level down, in the form TreeBuilder.GetNodeByInfo reads back.
        /// </summary>
        private static string GetNodeInfo(TreeListNode node)
        {
            return TalbeVia.SmartControls.TreeBuilder.GetNodeInfo(node);
        }

        /// <summary>
        /// The journals section a node belongs to (archive included), or Folders for the document
        /// folders; None for any other node. The same journal can stand in plain and consolidated
        /// journals, so the group tells the two nodes apart.
        /// </summary>
        private NodeGroup GetNodeGroup(TreeListNode node)
        {
            if (TreeBuilder.SelfOrParent(node, TreeNodeConsolidatedJournals) || TreeBuilder.SelfOrParent(node, TreeNodeArchiveConsolidatedJournals))
                return NodeGroup.ConsolidatedJournals;
            if (TreeBuilder.SelfOrParent(node, TreeNodeJournals) || TreeBuilder.SelfOrParent(node, TreeNodeArchiveJournals))
                return NodeGroup.Journals;
            if (TreeBuilder.SelfOrParent(node, TreeNodeSharedFolders) || TreeBuilder.SelfOrParent(node, TreeNodePrivateFolders))
                return NodeGroup.Folders;
            return NodeGroup.None;
        }

        #endregion

        #region Focused node checks

        /// <summary>
        /// Any node of the document sections: documents, journals, folders, searches, archive,
        /// deleted documents and files being edited.
        /// </summary>
        public bool IsDocumentsSelected()
        {
            TreeListNode node = _tree.FocusedNode;
            return TreeBuilder.SelfOrParent(node, TreeNodeDocuments) || GetNodeGroup(node) != NodeGroup.None ||
                   TreeBuilder.SelfOrParent(node, TreeNodeArchiveDocuments) || IsDocumentSearchSelected() ||
                   IsDocumentArchiveSearchSelected() || IsLogicallyDeletedSelected() || IsCurrentlyEditedFilesSelected();
        }

        public bool IsInstructionsSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeInstructions);
        }

        public bool IsVocabulariesSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeVocabularies);
        }

        private bool IsJournalsSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeJournals);
        }

        private bool IsConsolidatedJournalsSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeConsolidatedJournals);
        }

        private bool IsJournalsArchiveSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeArchiveJournals);
        }

        private bool IsConsolidatedArchiveJournalsSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeArchiveConsolidatedJournals);
        }

        /// <summary>
        /// The document archive node itself; its journals and searches have checks of their own.
        /// </summary>
        private bool IsDocumentsArchiveSelected()
        {
            return _tree.FocusedNode != null && _tree.FocusedNode == TreeNodeArchiveDocuments;
        }

        /// <summary>
        /// The "...FolderSelected" journal checks take the journals and departments below a section
        /// node, not the section node itself.
        /// </summary>
        private bool IsJournalsFolderSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeJournals);
        }

        private bool IsConsolidatedJournalsFolderSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeConsolidatedJournals);
        }

        private bool IsJournalsArchiveFoldersSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeArchiveJournals);
        }

        private bool IsConsolidatedArchiveJournalsFolderSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeArchiveConsolidatedJournals);
        }

        private bool IsSharedFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeSharedFolders);
        }

        private bool IsDocumentFolderSelected()
        {
            return IsSharedFolderSelected() || TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodePrivateFolders);
        }

        /// <summary>
        /// A folder below the shared or private folders root: the roots themselves cannot be
        /// deleted, moved or renamed.
        /// </summary>
        private bool IsNotBaseDocumentFolderSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeSharedFolders) || TreeBuilder.IsParent(_tree.FocusedNode, TreeNodePrivateFolders);
        }

        private bool IsNotBaseDocumentSearchFolderSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeDocumentSearchFolders);
        }

        private bool IsNotBaseDocumentArchiveSearchFolderSelected()
        {
            return TreeBuilder.IsParent(_tree.FocusedNode, TreeNodeArchiveDocumentSearchFolders);
        }

        /// <summary>
        /// A consolidated instruction folder is listed in CONSOLIDATEDINSTRUCTIONFOLDERS, as
        /// UpdateBarItemsStatusUnsafe reads it.
        /// </summary>
        private bool IsConsolidatedInstructionFoldersSelected()
        {
            VocabularyListItem listItem = _tree.FocusedNode == null ? null : _tree.FocusedNode.Tag as VocabularyListItem;
            return listItem != null && listItem.ListName == "CONSOLIDATEDINSTRUCTIONFOLDERS";
        }

        private bool IsInstructionRootSelected()
        {
            return _tree.FocusedNode != null && _tree.FocusedNode == TreeNodeInstructions;
        }

        private bool IsInstructionArchiveSelected()
        {
            return _tree.FocusedNode != null && _tree.FocusedNode == TreeNodeArchive;
        }

        private bool IsInboxOrSubFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeInbox);
        }

        private bool IsDraftsOrSubFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeDrafts);
        }

        private bool IsSentOrSubFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeSentItems);
        }

        private bool IsUnderControlOrSubFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeUnderControl);
        }

        private bool IsExecutionControlOrSubFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeExecutionControl);
        }

        private bool IsInstructionArchiveOrSubFolderSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeArchive);
        }

        private bool IsInstructionInboxArchiveSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeInboxArchive);
        }

        private bool IsInstructionOutboxArchiveSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeSentItemsArchive);
        }

        /// <summary>
        /// Instructions taken off control are the archive of the under-control folder.
        /// </summary>
        private bool IsInstructionUnderControlArchiveSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeControlDisabled);
        }

        private bool IsInstructionExecutionControlArchiveSelected()
        {
            return TreeBuilder.SelfOrParent(_tree.FocusedNode, TreeNodeExecutionControlArchive);
        }

        #endregion

        #region Tree events

        private void SubscribeEvents()
        {
            if (areHandlersSubscribed)
                return;
            _tree.FocusedNodeChanged += TreeFocusedNodeChanged;
            areHandlersSubscribed = true;
        }

        private void UnsubscribeEvents()
        {
            _tree.FocusedNodeChanged -= TreeFocusedNodeChanged;
            areHandlersSubscribed = false;
        }

        /// <summary>
        /// Saves the expanded nodes and the focused node; nothing is saved for a tree that was
        /// never set up (design mode).
        /// </summary>
        private void SaveSettings()
        {
            if (_treeSettingsManager == null)
                return;
            _treeSettingsManager.Save(TreeSettingsSection, expandedNodes, GetNodeInfo(_tree.FocusedNode));
        }

        /// <summary>
        /// Records the left node for Back (not while disableMovingHistory is set, as it is for the
        /// first focus of a new view), keeps the find text of each node's grids, and tells the
        /// subscribers and the bars about the new node.
        /// </summary>
        private void TreeFocusedNodeChanged2(object sender, FocusedNodeChangedEventArgs e)
        {
            if (!disableMovingHistory && e.OldNode != null && e.OldNode.TreeList != null)
            {
                movingHistory.Push(e.OldNode);
                movingForward.Clear();
            }
            disableMovingHistory = false;

            TreeNodeContentView contentView = _nodeContentView as TreeNodeContentView;
            if (contentView != null)
            {
                if (e.OldNode != null)
                {
                    SaveFindFilterParams(_nodesGridFindFilters, contentView.Grid, e.OldNode);
                    SaveFindFilterParams(_nodesGroupGridFindFilters, contentView.GroupedGrid.Grid, e.OldNode);
                }
                string filterText;
                if (e.Node != null)
                {
                    contentView.Grid.Grid.FindFilterText = _nodesGridFindFilters.TryGetValue(e.Node, out filterText) ? filterText : string.Empty;
                    contentView.GroupedGrid.Grid.Grid.FindFilterText = _nodesGroupGridFindFilters.TryGetValue(e.Node, out filterText) ? filterText : string.Empty;
                }
            }

            _treeNodeSelected = e.Node;
            CheckInitialAutoFillDocProjFolder(SelectedObject as DocumentProjectFolder);
            OnTreeFocusChanged(e);
            FireSelectedObjectChanged();
            FireBarNeeded();
        }

        /// <summary>
        /// Keeps the focused node while the tree is away, so a tree that lost its focused node gets
        /// it back when focused again.
        /// </summary>
        private void TreeLostFocus(object sender, EventArgs e)
        {
            _lastFocusedNode = _tree.FocusedNode;
            UpdateBarItemsStatus();
            OnFocusChanged(e);
        }

        private void TreeGotFocus(object sender, EventArgs e)
        {
            if (_tree.FocusedNode == null && _lastFocusedNode != null && _lastFocusedNode.TreeList == _tree)
                _tree.FocusedNode = _lastFocusedNode;
            UpdateBarItemsStatus();
            OnFocusChanged(e);
        }

        /// <summary>
        /// Only folders below the document folder and search roots are renamed in place; the
        /// object is kept until the editor closes.
        /// </summary>
        private void TreeShowingEditor(object sender, CancelEventArgs e)
        {
            EditedObject = GetObjectFromNode<IStorableBusinessObject>(_tree.FocusedNode);
            e.Cancel = EditedObject == null || !(IsNotBaseDocumentFolderSelected() || IsNotBaseDocumentSearchFolderSelected() || IsNotBaseDocumentArchiveSearchFolderSelected());
            if (e.Cancel)
                EditedObject = null;
            else
                _oldName = _tree.FocusedNode.GetDisplayText(0);
        }

        /// <summary>
        /// Stores the new name; an empty name, or a failed save, puts the old caption back.
        /// </summary>
        private void TreeHiddenEditor(object sender, EventArgs e)
        {
            _tree.OptionsBehavior.Editable = false;
            IStorableBusinessObject edited = EditedObject;
            EditedObject = null;
            TreeListNode node = _tree.FocusedNode;
            if (edited == null || node == null)
                return;

            string newName = node.GetDisplayText(0);
            if (newName == _oldName)
                return;
            if (string.IsNullOrEmpty(newName) || newName.Trim().Length == 0)
            {
                node.SetValue(0, _oldName);
                return;
            }
            try
            {
                edited.Attributes["Name"] = newName;
                edited.SaveObject();
            }
            catch (Exception ex)
            {
                log.Error("TreeHiddenEditor", ex);
                node.SetValue(0, _oldName);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// A caption ending in an unread count, e.g. "Inbox (3)", is drawn with the count in bold.
        /// </summary>
        private void TreeCustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            Match match = UnreadCountRegex.Match(e.CellText ?? string.Empty);
            if (!match.Success)
                return;

            string title = match.Groups[UnreadTitleGroup].Value;
            Font font = e.Appearance.Font ?? _tree.Font;
            Color color = e.Appearance.ForeColor.IsEmpty ? _tree.ForeColor : e.Appearance.ForeColor;
            TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            using (Brush back = new SolidBrush(e.Appearance.BackColor.IsEmpty ? _tree.BackColor : e.Appearance.BackColor))
                e.Graphics.FillRectangle(back, e.Bounds);
            int titleWidth = TextRenderer.MeasureText(e.Graphics, title, font, e.Bounds.Size, flags).Width;
            TextRenderer.DrawText(e.Graphics, title, font, e.Bounds, color, flags);
            using (Font bold = new Font(font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, match.Groups[UnreadCountGroup].Value, bold,
                    new Rectangle(e.Bounds.X + titleWidth, e.Bounds.Y, Math.Max(0, e.Bounds.Width - titleWidth), e.Bounds.Height), color, flags);
            e.Handled = true;
        }

        /// <summary>
        /// The tree of the pane moves into the container of the chosen group (a tree list given to
        /// the constructor stays where it is) and is rebuilt with that group's sections, keeping the
        /// focused node when it is still there.
        /// </summary>
        private void nbControlPane_ActiveGroupChanged(object sender, NavBarGroupEventArgs e)
        {
            if (e.Group != null && e.Group.ControlContainer != null && _tree.Parent is NavBarGroupControlContainer)
                e.Group.ControlContainer.Controls.Add(_tree);
            if (!_initialized)
                return;
            focusedNodeInfo = GetNodeInfo(_tree.FocusedNode);
            InitializeTreeList();
        }

        /// <summary>
        /// Refreshes the unread count of the Inbox folder; raised from other threads as well.
        /// </summary>
        private void UpdateUnreadInstructionsCount(object sender, EventArgs e)
        {
            if (IsDisposed || TreeNodeInbox == null)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(UpdateUnreadInstructionsCount), sender, e);
                return;
            }
            TreeBuilder.UpdateUnreadInstructionsCount(TreeNodeInbox);
        }

        #endregion

        /// <summary>
        /// After a folder move, user folders go before the predefined ones again at every level of
        /// the instruction tree.
        /// </summary>
        private void BringAllUserFoldersToFront()
        {
            BringAllUserFoldersToFront(TreeNodeInstructions);
        }

        private void BringAllUserFoldersToFront(TreeListNode node)
        {
            if (node == null)
                return;
            TreeBuilder.BringUserFoldersToFront(node);
            foreach (TreeListNode child in node.Nodes)
                BringAllUserFoldersToFront(child);
        }
    }
}
