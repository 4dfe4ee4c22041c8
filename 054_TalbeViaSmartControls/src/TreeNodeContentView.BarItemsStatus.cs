/*
 * Works out the enabled state, visibility, shortcuts and hints of the view's bar items from the
 * current selection, the displayed object, the selected tree node and application options, and
 * handles several item-click and popup events. UpdateBarItemsStatusUnsafe does the main pass: it
 * reads the selection from grid, switches to groupedGrid when that has rows, builds flags (online
 * document, annulled, archived, folder kind, vocabulary table kind) and applies them section by
 * section to document, task, instruction, vocabulary, edited-file, view, export and attached-file
 * items. It hands part of the work to ManageDocumentTabsButtonsEnabledAndVisible and
 * AreExportEnabled. The click handlers open dialogs or run folder operations and then reload the
 * grid, and the popup handlers act only while the tree is visible.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonConstants.UserConstants;
using TalbeVia.CommonTypes.GroupingInformation;
using TalbeVia.ControlsTools.Export;
using TalbeVia.SmartControls.Export;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes.ServerInformation;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.ServerTypes.Handlers.Filters;
using TalbeVia.CommonTypes.Security;
using TalbeVia.ControlsTools;
using TalbeVia.ControlsTools.FindDocumentsByDialog;
using TalbeVia.ControlsTools.Printing;
using TalbeVia.SmartControls.Loading;
using TalbeVia.CommonTypes.ProtoModels;
using TalbeVia.BusinessObjects.Base;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrintingLinks;
using DevExpress.XtraGrid.Views.Grid;
using ACSecurity = TalbeVia.CommonTypes.ServerTypes.Security;
using TalbeVia.CommonConstants.CommonConstants;
using TalbeVia.CommonTypes.ServerInformation.LoadingOptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using AttributeConstants = TalbeVia.CommonConstants.CommonConstants.AttributeConstants;
using TalbeVia.BusinessObjects.Utils.Queries;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Представление списка объектов.
    /// </summary>
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView
    {
        /// <summary>
        /// Runs autofill only when the displayed object is a DocumentProjectFolder; for any other
        /// displayed object the click does nothing. Any exception from AutoFill is caught and
        /// reported in an error box with no owner window, so the failure never reaches the bar
        /// manager.
        /// </summary>
        void BarButtonDocumentAutoFill_ItemClick(object sender, ItemClickEventArgs e)
        {
            DocumentProjectFolder f = DisplayedObject as DocumentProjectFolder;
            if (f != null)
            {
                try
                {
                    f.AutoFill();
                }
                catch
                {
                    ResourceMessageBox.ShowError((IWin32Window)null, "Возникли ошибки при выполнении операции автозаполнения.");
                    return;
                }
            }
        }

        /// <summary>
        /// Toggles department grouping. Unchecking always removes the "RecursiveTree" filter, while
        /// checking adds it only when ChildEmployeeVisible is true. In both cases ShowTree follows
        /// the check state after the filter change. A sender that is not a BarCheckItem is ignored.
        /// </summary>
        void BarCheckGroupByDepartmentsOnCheckedChanged(object sender, ItemClickEventArgs itemClickEventArgs)
        {
            BarCheckItem item = sender as BarCheckItem;
            if (item == null) return;
            if (!item.Checked)
            {
                GroupedGrid.RemoveFilter("RecursiveTree");
            }
            else
            {
                if (GroupedGrid.ChildEmployeeVisible)
                {
                    GroupedGrid.AddFilter("RecursiveTree", null);
                }
            }
            GroupedGrid.ShowTree = item.Checked;
        }

        /// <summary>
        /// Changes only ShowTree on the grouped grid, with no filter change, unlike the department
        /// grouping handler above.
        /// </summary>
        void BarCheckSortByGroups_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            BarCheckItem item = sender as BarCheckItem;
            if (item != null)
            {
                groupedGrid.ShowTree = item.Checked;
            }
        }

        /// <summary>
        /// Opens the duplicate search for the whole displayed list, then reloads the entire grid so
        /// the result of the dialog is shown. If the dialog or the cast throws, the error is only
        /// logged and the refresh is skipped.
        /// </summary>
        void ButtonFindDouble_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                BaseView.WindowManager.FindDoubleDialog(this, DisplayedObject.Cast<IModifiableRuntimeObjectList>());
                RefreshEntireGrid();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при попытке найти дубли для всех :", ex);
            }
        }

        /// <summary>
        /// Searches for duplicates of the selected correspondent and returns silently when no row
        /// is selected. As with the list-wide search, an exception is logged and the grid is not
        /// refreshed.
        /// </summary>
        void ButtonFindCDouble_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (SelectedRow == null) return;
                var ibo = SelectedObject.Cast<IBusinessObject>();
                // The wrapper is built from the selected data row, the column set {ID, Name} and
                // the entity of the selected business object, and it is passed to the dialog
                // together with the displayed list.
                var intpCorr = new DataRowWrapper(SelectedRow, new HashSet<string> { "ID", "Name" }, ibo.Entity);
                BaseView.WindowManager.FindCorrespondentDoubleDialog(this, intpCorr, DisplayedObject.Cast<IModifiableRuntimeObjectList>());
                RefreshEntireGrid();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при попытке найти дубли для выбранного корреспондента :", ex);
            }
        }



        /// <summary>
        /// Forwards the popup to TreePopupEvent subscribers, but only in tree mode; in grid or list
        /// mode subscribers are not notified.
        /// </summary>
        void PopupMenuContent_Popup(object sender, EventArgs e)
        {
            if (!IsTreeVisible) return;
            if (TreePopupEvent != null)
            {
                TreePopupEvent(sender, e);
            }
        }

        /// <summary>
        /// BeforePopup fires before Popup, so isTreeEdit is set and the vocabulary exists by the
        /// time TreePopupEvent subscribers run. Outside tree mode neither step happens.
        /// </summary>
        void PopupMenuContent_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsTreeVisible) return;
            isTreeEdit = tree.BeforeShowTreeListMenu();
            EnsureVocabularyCreate();
        }

        /// <summary>
        /// Recomputes every bar item from scratch on each call, so each item's state depends only
        /// on the current selection and not on earlier calls. It returns at once after disposal,
        /// when the controls it touches may already be gone.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            if (IsDisposed)
            {
                return;
            }

            #region Управление подэлементами Документов

            // Selection flags start from the plain grid. hasContent needs both a selected object
            // and at least one row, and oneSelected needs exactly one selected row.
            bool gridHasContent = grid.Count > 0;
            var currentDoc = grid.SelectedObject;
            bool hasContent = currentDoc != null && gridHasContent;
            bool oneSelected = currentDoc != null && grid.SelectedCount == 1;
            // Member right 694 of the current user is used only to show or hide the
            // register-from-XML button further down.
            bool userCanEditDocuments = ((IObjectManager)ObjectManager.Instance).CurrentUser.HasMemberRight(694L);

            // When the grouped grid has rows, all four selection values are taken from it instead,
            // so the grouped grid wins whenever both have content. Some later checks (shortcut and
            // instruction detection) still read grid.SelectedObject directly.
            if (groupedGrid.Count > 0)
            {
                gridHasContent = groupedGrid.Count > 0;
                currentDoc = groupedGrid.SelectedObject;
                hasContent = currentDoc != null && gridHasContent;
                oneSelected = currentDoc != null && groupedGrid.SelectedCount == 1;
            }

            // The DocLogicalDeleting option decides which delete buttons are shown and when
            // physical deletion is allowed.
            var logDel = Options.GetBool("DocLogicalDeleting");

            var mainTree = TreeView as MainTreeView;
            // Each tree-node flag is false when TreeView is not a MainTreeView.
            bool instructionsSelected = mainTree != null && mainTree.IsInstructionsSelected();
            bool documentsSelected = mainTree != null && mainTree.IsDocumentsSelected();
            bool vocabulariesSelected = mainTree != null && mainTree.IsVocabulariesSelected();

            bool tasksSelected = mainTree != null && mainTree.IsTasksNodeOrChildSelected();
            bool tasksProjectSelected = mainTree != null && mainTree.IsTaskProjectSelected();
            bool tasksEnabled = Options.GetBool("TasksEnabled");
            // Insert is bound to task creation only while a task node is selected and is cleared
            // elsewhere, so the key does not create tasks in other sections.
            _barButtonCreateTask.ItemShortcut = tasksSelected ? new BarShortcut(Keys.Insert) : null;

            _barButtonOpenTask.Enabled = tasksSelected && oneSelected;
            // Opening a task in instructions or documents needs a single selected task and is
            // blocked inside a task project.
            _barButtonOpenTaskAtInstructions.Enabled = _barButtonOpenTask.Enabled && !tasksProjectSelected;
            _barButtonOpenTaskAtDocuments.Enabled = _barButtonOpenTaskAtInstructions.Enabled;

            _barButtonPropertiesTask.Enabled = tasksSelected && oneSelected;
            // Task deletion and its Delete shortcut are available only in a task project node.
            _barButtonDeleteTask.Enabled = tasksProjectSelected && oneSelected;
            _barButtonDeleteTask.ItemShortcut = (tasksProjectSelected) ? new BarShortcut(Keys.Delete) : null;

            _barButtonRefreshTask.Enabled = tasksSelected;

            // In grid mode, First and Previous are disabled when the focused row handle is 0. In
            // list mode they are disabled when the focused item has index 0, and a list with no
            // focused item leaves them enabled. Example: 5 grid rows with handle 4 focused gives
            // RowCount - 1 = 4, so Last and Next are disabled.
            barButtonFirst.Enabled = !(grid.Visible ? grid.Grid.FocusedRowHandle == 0 : listView.FocusedItem != null && listView.FocusedItem.Index == 0);
            barButtonPrevious.Enabled = barButtonFirst.Enabled;
            barButtonLast.Enabled = !(grid.Visible ? grid.Grid.FocusedRowHandle == grid.Grid.RowCount - 1 : listView.FocusedItem != null && listView.FocusedItem.Index == listView.Items.Count - 1);
            barButtonNext.Enabled = barButtonLast.Enabled;

            var currentDocument = currentDoc as IDocument;
            // A shortcut is resolved to its target document, so the document flags below describe
            // the target. Any selection that is neither a document nor a shortcut leaves
            // currentDocument null.
            if (currentDoc is DocumentShortcut) currentDocument = ((DocumentShortcut)currentDoc).GetDocument(GroupAttributes.None);
            var shortcutSelected = grid.SelectedObject is DocumentShortcut;
            // currentDocOnline gates almost every document button. Reads of
            // currentDocument.IsArchived further down are evaluated only after this flag is true,
            // through short-circuiting.
            bool currentDocOnline = hasContent && currentDocument != null;
            bool currentDocIsProject = currentDocOnline && currentDocument.IsProject;
            bool journalSelected = DisplayedObject is ArchiveJournal;

            var document = currentDoc as BusinessObject;
            var canViewLimitedDocs = document != null && document.Attributes.Contains("ViewFlag");
            if (canViewLimitedDocs)
            {
                var currentUserIsAViewer = document.IsUserAViewer;
            }

            var isJournal = DisplayedObject is Journal;
            bool isConsolidatedJournal = DisplayedObject is ConsolidatedJournal;
            // These flags describe the container being shown, not the selection. The
            // deleted-documents folder is recognised only as a SimpleObjectList named
            // "DELETEDDOCUMENTS".
            var isInstructionsFolder = InstructionFolder.IsFolderOfClass(DisplayedObject, InstructionConstants.FolderClass.Common);
            var isProjectFolder = (DisplayedObject is DocumentProjectFolder);
            var isNotTopProjectFolder = isProjectFolder && ((DocumentProjectFolder)DisplayedObject).Parent != null;
            var isAutoFillProjectFolder = isProjectFolder && ((DocumentProjectFolder)DisplayedObject).IsAutoFillFolder;
            var isDeletedDocsFolder = DisplayedObject is SimpleObjectList list && list.Name == "DELETEDDOCUMENTS";
            bool currentUserHasEditRight = false;
            bool currentUserHasDeleteRight = false;
            // Rights are queried only for an online document; otherwise both stay false.
            if (currentDocOnline)
            {
                GetSelectedDocumentRightsRepeated(currentDocument, out currentUserHasEditRight, out currentUserHasDeleteRight);
            }
            // Annulled and archived state come from the resolved document, so they also apply when
            // a shortcut is selected.
            var isDocAnnuled = false;
            var isDocArchived = false;
            if (currentDocument != null)
            {
                isDocAnnuled = currentDocument.IsLogicalDeleted;
                isDocArchived = currentDocument.IsArchived;
            }

            _barSubItemDocumentCreate.Enabled = !isInstructionsFolder && !isDeletedDocsFolder && !isDocAnnuled;
            // Creating a document needs a Journal that is not an ArchiveJournal, and Ctrl+N is
            // bound only inside journals.
            _barButtonDocumentCreateDocument.Enabled = isJournal && (!journalSelected);
            _barButtonDocumentCreateDocument.ItemShortcut = isJournal ? new BarShortcut(Keys.N | Keys.Control) : null;
            // && binds tighter than ||: either a single online document in a journal, or a nested
            // (non-top) project folder that is not an autofill folder.
            _barButtonDocumentCreateShortcut.Enabled = isJournal && currentDocOnline && oneSelected ||
                                                       isNotTopProjectFolder && !isAutoFillProjectFolder;
            _barSubItemDocumentCreateInstruction.Enabled = currentDocOnline && oneSelected;
            _barButtonDocumentCreateFolder.Enabled = isProjectFolder;
            _barButtonDocumentOpen.Enabled = (currentDocOnline || shortcutSelected) && oneSelected;
            _barButtonDocumentRename.Enabled = (currentDocOnline && oneSelected);
            bool showDeleteLogicalButton = logDel;
            // With logical deletion on and a document (not a shortcut) selected, physical delete
            // is allowed only for annulled or archived documents. Example: logical deletion on and
            // an active, unarchived document gives Delete disabled and Delete-logical enabled.
            // With the option off, or for shortcuts, any single online selection can be deleted.
            if (showDeleteLogicalButton && !shortcutSelected)
            {
                _barButtonDocumentDelete.Enabled = currentDocOnline && oneSelected && (isDocAnnuled || currentDocument.IsArchived);
            }
            else
            {
                _barButtonDocumentDelete.Enabled = currentDocOnline && oneSelected; // физическое удаление
            }

            // The hint noun is chosen in order: shortcut, then project, then document.
            _barButtonDocumentDelete.Hint = string.Format(barButtonDocumentDeleteHint,
                                                          shortcutSelected ? textShortcut : (currentDocIsProject ? textProject : textDocument));

            // Logical delete and undelete share one visibility and, for a single online
            // non-shortcut document, are mutually exclusive: undelete only for annulled documents,
            // logical delete only for active and unarchived ones.
            _barButtonDocumentDeleteLogical.Visibility = logDel ? BarItemVisibility.Always : BarItemVisibility.Never;
            _barButtonDocumentDeleteLogical.Enabled = currentDocOnline && !shortcutSelected && oneSelected && !currentDocument.IsArchived && !isDocAnnuled;
            _barButtonDocumentUndelete.Visibility = _barButtonDocumentDeleteLogical.Visibility;
            _barButtonDocumentUndelete.Enabled = currentDocOnline && !shortcutSelected && oneSelected ? isDocAnnuled : false;
            _barButtonDocumentReregister.Enabled = (currentDocOnline || shortcutSelected) && oneSelected && !isDeletedDocsFolder && !isDocArchived &&
                                                   !isDocAnnuled;
            // For shortcuts currentDocOnline may be false, so the archived state is read from
            // isDocArchived. In a consolidated journal, moving requires a single selection, while
            // elsewhere any selection count is allowed.
            _barButtonDocumentMoveDocument.Enabled = ((currentDocOnline || shortcutSelected) && !isDeletedDocsFolder && !isDocAnnuled && !isDocArchived) &&
                                                     (isConsolidatedJournal ? oneSelected : true);

            if (shortcutSelected)
                _barButtonDocumentMoveDocument.Hint = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "barButtonDocumentMoveShortcutHint");
            else
                _barButtonDocumentMoveDocument.Hint = string.Format(barButtonDocumentMoveHint,
                                                                    currentDocIsProject ? textProject : textCurrent + " " + textDocument);
            // Move to archive and restore from archive are complementary on IsArchived. Both are
            // blocked in the deleted-documents folder and for annulled documents.
            _barButtonDocumentMoveToArchive.Enabled= currentDocOnline && !currentDocument.IsArchived && oneSelected && !isDeletedDocsFolder && !isDocAnnuled;
            _barButtonDocumentRestoreFromArchive.Enabled = currentDocOnline && currentDocument.IsArchived && oneSelected && !isDeletedDocsFolder && !isDocAnnuled;



            // The ternary yields oneSelected for an online document or a shortcut, and false
            // otherwise.
            _barButtonOpenDocumentAtFiles.Enabled = currentDocOnline || shortcutSelected ? oneSelected : false;
            _barButtonDocumentWriteOff.Enabled = currentDocOnline && oneSelected && !isDeletedDocsFolder && !isDocAnnuled;
            _barButtonOpenDocumentAtInstructions.Enabled = (currentDocOnline || shortcutSelected) && oneSelected && !isDocAnnuled;
            // Discard, unlike export and write-off, stays available for annulled documents.
            _barButtonDocumentDiscard.Enabled = currentDocOnline && oneSelected && !isDeletedDocsFolder;
            _barButtonDocumentExportXml.Enabled = currentDocOnline && oneSelected && !isDeletedDocsFolder && !isDocAnnuled;
            // Only users with member right 694 see register-from-XML.
            _barButtonDocumentRegisterFromXml.Visibility = userCanEditDocuments ? BarItemVisibility.Always : BarItemVisibility.Never;

            // The autofill group and button are shown only for autofill project folders. The group
            // may be null, so it is checked before use while the button is always set.
            var docPrFolder = DisplayedObject as DocumentProjectFolder;
            if (docPrFolder != null && docPrFolder.IsAutoFillFolder)
            {
                if (DocumentsGroupAutoFill != null)
                    DocumentsGroupAutoFill.Visible = true;

                _barButtonDocumentAutoFill.Visibility = BarItemVisibility.Always;
            }
            else
            {
                if (DocumentsGroupAutoFill != null)
                    DocumentsGroupAutoFill.Visible = false;

                _barButtonDocumentAutoFill.Visibility = BarItemVisibility.Never;
            }

            _barButtonDocumentProperties.Enabled = currentDocOnline && oneSelected;
            // History follows Properties directly, while digital-signature and access-level
            // properties are further blocked in the deleted-documents folder and for annulled
            // documents.
            _barButtonDocumentPropertiesHistory.Enabled = _barButtonDocumentProperties.Enabled;
            _barButtonDocumentPropertiesEds.Enabled = _barButtonDocumentProperties.Enabled && !isDeletedDocsFolder && !isDocAnnuled;
            _barButtonDocumentPropertiesAccessLevel.Enabled = _barButtonDocumentProperties.Enabled && !isDeletedDocsFolder && !isDocAnnuled;

            _barButtonDocumentChangeReaded.Enabled = gridHasContent && (currentDocOnline || shortcutSelected) && !isDeletedDocsFolder && !isDocAnnuled;
            _barButtonDocumentMarkAsRead.Enabled = (currentDocOnline || shortcutSelected) && gridHasContent && !isDeletedDocsFolder && !isDocAnnuled;
            _barButtonDocumentMarkAsUnread.Enabled = (currentDocOnline || shortcutSelected) && gridHasContent && !isDeletedDocsFolder && !isDocAnnuled;
            // Rename is always hidden here, whatever enabled state was computed for it above.
            _barButtonDocumentRename.Visibility = BarItemVisibility.Never;

            // Receives gridHasContent, not hasContent, so the tab buttons need rows plus a single
            // selection but not a resolved document.
            ManageDocumentTabsButtonsEnabledAndVisible(gridHasContent, oneSelected);

            _barButtonOpenDocumentAtTasks.Enabled = (currentDocOnline || shortcutSelected) && oneSelected && !isDocAnnuled;
            // The open-in-tasks button exists only when the TasksEnabled option is set.
            _barButtonOpenDocumentAtTasks.Visibility = tasksEnabled ? BarItemVisibility.Always : BarItemVisibility.Never;

            // SheafCount is read only for an online document. The sheaf page shows when the count
            // is above zero, outside the deleted-documents folder, for a non-annulled single
            // selection, and its submenus are rebuilt only when it is visible. Example: SheafCount
            // 3 with one selected document gives a visible page filled from that document.
            var docSheafCount = 0;
            if (currentDocOnline)
            {
                docSheafCount = currentDocument.Attributes.GetInt("SheafCount");
            }
            _documentsPageSheafs.Visible = docSheafCount > 0 && !isDeletedDocsFolder && !isDocAnnuled ? oneSelected : false;
            if (_documentsPageSheafs.Visible)
                FillDocSheafsSubMenus(currentDocument);
            _barButtonOpenDocumentAtSheafs.Enabled = (currentDocOnline && !isDocAnnuled) ? oneSelected : false;

            #endregion

            #region Управление подэлементами Поручений

            // Instruction flags read grid.SelectedObject even when the grouped grid supplied the
            // selection. taskSelected needs the instruction to be a task.
            bool instrSelected = gridHasContent && grid.SelectedObject is Instruction;
            Instruction currentInstr = grid.SelectedObject as Instruction;
            bool taskSelected = instrSelected && currentInstr.IsTask;
            ButtonInstrSheafs.Enabled = instrSelected ? oneSelected : false;
            ButtonInstrSheafs.Visibility = BarItemVisibility.Never;
            // Take-for-work needs a single active task whose receiver is the current user or their
            // replacer.
            if (taskSelected && oneSelected)
                ButtonInstrTakeForWork.Enabled = currentInstr.IsActive && currentInstr.CurrentUserOrReplacerIsReceiver;
            else
                ButtonInstrTakeForWork.Enabled = false;
            ButtonInstrSheafs.Enabled = oneSelected ? instrSelected : false;
            ButtonInstrSheafs.Visibility = BarItemVisibility.Never;

            // The correspondent group and vocabulary group-by controls are reset to hidden here;
            // only later code can show them again for the current selection.
            if (CorrespondentsPageGroup != null)
            {
                CorrespondentsPageGroup.Visible = false;
                SubItemFindDouble.Visibility = BarItemVisibility.Never;
            }
            if (_vocsMainView != null)
            {
                _vocsMainView.Visible = false;
                _barButtonGroupByDepartments.Visibility = BarItemVisibility.Never;
                _barButtonGroupByGroup.Visibility = BarItemVisibility.Never;
            }

            var isPeopleRegister = false;
            var isUsers = false;
            var isOrganization = false;

            // Group collapse and expand buttons are shown only when IsSendingGroup is true.
            var isSortByGroups = IsSendingGroup;

            // The list is taken from the plain grid first and from the grouped grid only when the
            // first is not an IModifiableList.
            var textList = grid.DisplayedObject as IModifiableList
                           ?? groupedGrid.DisplayedObject as IModifiableList;

            #region Условия появления кнопки "Печать"

            // The content table name sets at most one of the three vocabulary kinds; any other
            // table leaves all three false.
            if (textList != null && textList._GetContent() != null)
            {
                {
                    switch (textList._GetContent().TableName)
                    {
                        case "USERS":
                            isUsers = true;
                            break;
                        case "CITIZENS":
                            isPeopleRegister = true;
                            break;
                        case "ORGANIZATIONS":
                            isOrganization = true;
                            break;
                    }
                }
            }

            #endregion

            if (isSortByGroups)
            {
                ButtonGroupCollapse.Visibility = BarItemVisibility.Always;
                ButtonGroupExpand.Visibility = BarItemVisibility.Always;
            }
            else
            {
                ButtonGroupCollapse.Visibility = BarItemVisibility.Never;
                ButtonGroupExpand.Visibility = BarItemVisibility.Never;
            }

            // These are default visibilities by vocabulary kind; when a vocabulary entry or member
            // is selected they are recomputed below with the closed state taken into account.
            ButtonVocLock.Visibility = (isOrganization) || (isPeopleRegister) ? BarItemVisibility.Always : BarItemVisibility.Never;
            ButtonVocUnlock.Visibility = (isOrganization) || (isPeopleRegister) ? BarItemVisibility.Always : BarItemVisibility.Never;
            // mainTree cannot be null here when vocabulariesSelected is true, because that flag is
            // false without a MainTreeView.
            ButtonVocExportXml.Visibility = vocabulariesSelected && mainTree.IsVocabularyXmlExportable
                ? BarItemVisibility.Always
                : BarItemVisibility.Never;
            SubItemFindDouble.Visibility = (isOrganization) || (isPeopleRegister) ? BarItemVisibility.Always : BarItemVisibility.Never;
            ButtonFindDouble.Visibility = (isOrganization) || (isPeopleRegister) ? BarItemVisibility.Always : BarItemVisibility.Never;
            ButtonFindCDouble.Visibility = (isOrganization) || (isPeopleRegister) ? BarItemVisibility.Always : BarItemVisibility.Never;

            // selectedEntry is null when a VocabularyMember is selected, so entry-only checks such
            // as the Lock test come out false for members.
            if (SelectedObject is VocabularyEntry || SelectedObject is VocabularyMember)
            {
                var selectedEntry = SelectedObject as VocabularyEntry;

                var isTextLocked = selectedEntry != null && selectedEntry.CanExecuteOperation(VocabularyActions.Lock);

                if (selectedEntry != null)
                    selectedEntry.CanExecuteOperation(VocabularyActions.Unlock);

                ButtonVocLock.Enabled = isTextLocked && oneSelected;

                // mySelection is true when FullSelection has at least one element.
                var mySelection = FullSelection != null && FullSelection.Length > 0;

                ButtonOpenVocabularyEntry.Enabled = true;
                // In tree mode Delete and Properties accept multiple selection; in grid mode they
                // need a single selected row.
                if (tree.Visible)
                {
                    ButtonVocDelete.Enabled = mySelection;
                    ButtonVocProperties.Enabled = mySelection;
                }
                else
                {
                    ButtonVocDelete.Enabled = mySelection && oneSelected;
                    ButtonVocProperties.Enabled = mySelection && oneSelected;
                }

                if (isPeopleRegister || isOrganization)
                {
                    // A StateID of 5 is treated as closed, and Close and Open are made
                    // complementary. Example: StateID 5 with one selection gives Close disabled
                    // and Open enabled.
                    var stateId = (((IBusinessObject)SelectedObject).Attributes).GetInt("StateID");
                    var isClosed = stateId == 5;
                    if (isClosed)
                    {
                        ButtonVocClose.Enabled = false;
                        ButtonVocOpen.Enabled = oneSelected;
                    }
                    else
                    {
                        ButtonVocClose.Enabled = oneSelected;
                        ButtonVocOpen.Enabled = false;
                    }
                }

                // Find-duplicates, lock, unlock and close are shown for open organisations or
                // citizens, and Open only for closed ones.
                SubItemFindDouble.Visibility = (isOrganization || isPeopleRegister) && SelectedObjectIsNotClosed()
                    ? BarItemVisibility.Always
                    : BarItemVisibility.Never;
                ButtonVocLock.Visibility = (isOrganization || isPeopleRegister) && SelectedObjectIsNotClosed()
                    ? BarItemVisibility.Always
                    : BarItemVisibility.Never;
                ButtonVocUnlock.Visibility = (isOrganization || isPeopleRegister) && SelectedObjectIsNotClosed()
                    ? BarItemVisibility.Always
                    : BarItemVisibility.Never;
                ButtonVocClose.Visibility = (isOrganization || isPeopleRegister) && SelectedObjectIsNotClosed()
                    ? BarItemVisibility.Always
                    : BarItemVisibility.Never;
                ButtonVocOpen.Visibility = (isOrganization || isPeopleRegister) && !SelectedObjectIsNotClosed()
                    ? BarItemVisibility.Always
                    : BarItemVisibility.Never;
                // The versions button also covers the users vocabulary, unlike the correspondent
                // actions.
                ButtonVocabularyVersions.Visibility = (isOrganization || isPeopleRegister || isUsers)
                    ? BarItemVisibility.Always
                    : BarItemVisibility.Never;
                ButtonVocLock.Enabled = (isOrganization || isPeopleRegister) && !SelectedObjectIsLocked();
                ButtonVocUnlock.Enabled = (isOrganization || isPeopleRegister) && SelectedObjectIsLocked();
                // The correspondent group is visible when any of these five items is visible.
                // Example: a closed organisation shows only Open, which is enough to show the
                // group.
                var allButtons = new IBarItem[] { SubItemFindDouble, ButtonVocLock, ButtonVocUnlock, ButtonVocClose, ButtonVocOpen };
                if (CorrespondentsPageGroup != null)
                {
                    CorrespondentsPageGroup.Visible = allButtons.Any(i => i.Visibility == BarItemVisibility.Always);
                }

                // In read-only mode SetReadOnly runs after the enabling above, so it has the last
                // word for the three vocabulary kinds.
                if (readOnly)
                {
                    if (isPeopleRegister || isUsers || isOrganization)
                        SetReadOnly();
                }

                ButtonVocNew.ItemShortcut = new BarShortcut(Keys.N | Keys.Control);
            }

            UpdateVocabularyViewSection(isUsers, isOrganization);

            ChangeVocNewButtonView();

            // Inside vocabularies, list-view mode hides Delete and the clear group and disables
            // New and folder properties, while grid mode turns them on. Outside vocabularies New
            // is always disabled.
            if (vocabulariesSelected)
            {
                if (listView.Visible)
                {
                    ButtonVocDelete.Visibility = BarItemVisibility.Never;
                    ButtonVocNew.Enabled = false;
                    ButtonVocabularyFolderProperties.Enabled = false;
                    if (ClearPageGroup != null)
                    {
                        ClearPageGroup.Visible = false;
                    }
                }
                else
                {
                    ButtonVocDelete.Visibility = BarItemVisibility.Always;
                    if (ClearPageGroup != null)
                    {
                        ClearPageGroup.Visible = true;
                    }
                    ButtonVocabularyFolderProperties.Enabled = true;
                    ButtonVocNew.Enabled = true;

                }
            }
            else
            {
                ButtonVocNew.Enabled = false;
            }

            // Delete is set again from the selection type, replacing the value chosen in the
            // vocabulary block above. Showing closed objects then disables both Delete and New.
            ButtonVocDelete.Enabled = SelectedObject is VocabularyEntry || SelectedObject is VocabularyMember;
            if (IsClosedObjectsShowing())
            {
                ButtonVocDelete.Enabled = false;
                ButtonVocNew.Enabled = false;
            }

            ButtonOpenVocabularyEntry.Enabled = SelectedObject is VocabularyEntry;
            ButtonVocProperties.Enabled = SelectedObject is VocabularyEntry;
            ButtonVocabularyHistory.Enabled = SelectedObject is VocabularyEntry;
            // The vocabulary print submenu is shown only in tree mode.
            SubItemVocPrint.Visibility = tree.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;

            #endregion

            #region Управление вкладкой 'Содержимое папки'

            // File actions need the edited-files grid and a selected row. On a group row only the
            // open and document buttons are enabled, and check-in and undo need a file that is not
            // currently opened for editing.
            var isFilesOnline = grid.IsCurrentlyEditedFiles && SelectedRow != null;
            var isGroupRow = isFilesOnline && grid.gridView.IsGroupRow(grid.gridView.FocusedRowHandle);
            bool canBeUnDone = false;

            if (isFilesOnline && !isGroupRow)
            {
                var fi = GetCurrentlyEditedDocumentFile();
                if (fi != null)
                    canBeUnDone = !fi.OpenedForEditing;
            }

            // Enabled for any selected row in the edited-files grid, group rows included.
            ButtonCurrentlyEditedFilesDocumentOpen.Enabled = isFilesOnline || isGroupRow;
            ButtonCurrentlyEditedFilesDocument.Enabled = ButtonCurrentlyEditedFilesDocumentOpen.Enabled;
            ButtonCurrentlyEditedFilesCheckIn.Enabled = canBeUnDone;
            ButtonCurrentlyEditedFilesUndo.Enabled = canBeUnDone;

            ButtonCurrentlyEditedFilesOpen.Enabled = isFilesOnline && !isGroupRow;
            ButtonCurrentlyEditedFilesProperties.Enabled = isFilesOnline && !isGroupRow;
            ButtonCurrentlyEditedFilesRights.Enabled = isFilesOnline && !isGroupRow;
            ButtonCurrentlyEditedFilesEds.Enabled = isFilesOnline && !isGroupRow;
            ButtonCurrentlyEditedFilesCopyUrl.Enabled = isFilesOnline && !isGroupRow;

            #endregion

            #region Управление вкладкой 'Вид'

            // View buttons need at least one row in the grid.
            ButtonStringHeight.Enabled = gridHasContent;
            ButtonSort.Enabled = gridHasContent;
            ButtonFields.Enabled = gridHasContent;
            ButtonAutoAllocation.Enabled = gridHasContent;
            ButtonAutofilter.Enabled = gridHasContent;

            #endregion

            // The chained assignment gives the export submenu, Excel, Word and print buttons the
            // same value.
            _barSubItemExportGrid.Enabled = _barButtonExportDocumentsGridToExcel.Enabled = _barButtonExportDocumentsGridToWord.Enabled = _barButtonPrintDocumetsGrid.Enabled = AreExportEnabled();


            // The attached-files page is shown only for a single online document that has files.
            // Adding files is further blocked for annulled or archived documents, while opening
            // and viewing are not.
            bool showAttachedFilesPage = false;
            if (currentDocOnline)
            {
                if (oneSelected)
                {
                    showAttachedFilesPage = currentDocument.HasFiles;
                }
            }

            _docAttachedFilesPage.Visible = showAttachedFilesPage;
            _barSubItemAttachedFilesOpen.Enabled = showAttachedFilesPage;
            _barSubItemAttachedFilesAdd.Enabled = showAttachedFilesPage && !isDocAnnuled && !isDocArchived;
            _barButtonAttachedFilesAddFile.Enabled = showAttachedFilesPage && !isDocAnnuled && !isDocArchived;
            _barButtonAttachedFilesAddScan.Enabled = showAttachedFilesPage && !isDocAnnuled && !isDocArchived;
            _barButtonAttachedFilesAddTemplate.Enabled = showAttachedFilesPage && !isDocAnnuled && !isDocArchived;
            _barButtonAttachedFilesView.Enabled = showAttachedFilesPage;
        }

        /// <summary>
        /// Returns without touching the three buttons when nothing is displayed, so they keep their
        /// previous state. Visibility uses an exact GetType match, so a subclass of one of the
        /// listed types counts as not matching.
        /// </summary>
        void ManageDocumentTabsButtonsEnabledAndVisible(bool hasContent, bool oneSelected)
        {
            if (DisplayedObject == null)
            {
                return;
            }
            var types = new[]
                {   typeof(Journal),
                    typeof(ArchiveJournal),
                    typeof(DocumentProjectFolder)
                };
            var isEnabled = hasContent && oneSelected;
            var isVisible = types.Contains(DisplayedObject.GetType()) ? BarItemVisibility.Always : BarItemVisibility.Never;
            var buttonsToEnableAndShow = new[]
                                             {
                                                 _barButtonSheafSheafs, _barButtonOpenDocumentAtAgreementList,
                                                 _barButtonOpenDocumentAtCopies
                                             };
            // The same enabled and visibility values are applied to each of the three buttons.
            buttonsToEnableAndShow.ForEach(x =>
            {
                x.Enabled = isEnabled;
                x.Visibility = isVisible;
            });
        }

        /// <summary>
        /// True when at least one of the grid, grouped grid or tree is both visible and non-empty.
        /// </summary>
        bool AreExportEnabled()
        {
            return (grid.Visible && !grid.IsEmpty()) ||
                   (groupedGrid.Visible && !groupedGrid.IsEmpty()) || (tree.Visible && !tree.IsEmpty());
        }
    }
}
