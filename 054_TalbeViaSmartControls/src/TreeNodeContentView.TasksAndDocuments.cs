/*
 * Runs the view's task and document commands: it creates tasks and documents, opens their cards,
 * sets read flags on a selection, and handles shortcuts, folders, delete and undelete, moves and
 * archiving. Each command reads the view's SelectedObject, FullSelection or DisplayedObject.
 * Failures are shown through resource-keyed message boxes and logged. Most commands end by
 * refreshing either the whole grid or only the affected rows. New tasks and documents are opened
 * as cards, tied to NewEntryGuidChanged through a subscription that is disposed when the card
 * closes, and switched into edit mode with BeginEdit.
 */
namespace TalbeVia.SmartControls
{
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Exceptions;
    using TalbeVia.BusinessObjects.Interfaces.Subscribers;
    using TalbeVia.BusinessObjects.Journals;
    using TalbeVia.BusinessObjects.RuntimeTasks;
    using TalbeVia.BusinessObjects.Search;
    using TalbeVia.BusinessObjects.TabsInfo;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.DataSourceProviders;
    using TalbeVia.GuiBase;
    using TalbeVia.SmartControls.Controls;
    using TalbeVia.SmartControls.Extenders;
    using TalbeVia.SmartControls.Infrastructure;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.VisualControls;
    using TalbeVia.VisualControls.Extenders;
    using TalbeVia.VisualControls.Interfaces;
    using System;
    using System.Data;
    using System.Windows.Forms;
    using TalbeVia.SmartControls.Properties;
    using System.Linq;
    using DevExpress.XtraBars;

    /// <summary>
    /// Содержит список объектов - результат выборки по дереву.
    /// </summary>
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView
    {
        #region Event handlers

        /// <summary>
        /// Creates a task of the first type in the TASKTYPES vocabulary and opens its card for
        /// editing. Returns null after showing an error if creation fails or the card cannot be
        /// edited.
        /// </summary>
        private IRuntimeTask CreateTask(IWin32Window owner)
        {
            //Задача
            TaskInfo t;
            ISessionContext sc;
            try
            {
                sc = SessionContext.CurrentContext;

                var taskTypeList = (IObjectListBase) sc.ObjectManager.Vocabularies["TASKTYPES"];
                // FirstOrDefault yields 0 when the vocabulary has no rows, so TaskInfo.Create then
                // receives type id 0.
                var taskTypeId = taskTypeList.SelectMember<long>("ID").FirstOrDefault();

                t = TaskInfo.Create(taskTypeId, sc);
            }
            catch (AccessDeniedException ex)
            {
                // An access failure and any other failure get different messages, and both return
                // null before any card is opened.
                log.Error("Error AccessDeniedException in creating task", ex);
                ResourceMessageBox.ShowError(owner, @"Ошибка создания задачи - нет прав");
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Error Exception in creating task", ex);
                ResourceMessageBox.ShowError(owner, @"Внутренняя ошибка создания задачи");
                return null;
            }

            // The card is opened before the editability check, so it is already shown when the
            // check below fails.
            var f = WindowManager.OpenCard(t);

            // Only a TreeNodeContentView owner gets NewEntryGuidChanged notifications for the new
            // task. The subscription is disposed together with the card.
            var tw = owner as TreeNodeContentView;
            if (tw != null)
            {
                f.DisposeOnClose(new GuidChangedSubscription(t, tw.NewEntryGuidChanged));
            }

            var editor = f as IEditableView;
            if (editor == null)
            {
                ResourceMessageBox.ShowError(owner, @"Извините, невозможно отобразить форму из-за внутренней ошибки");
                log.Warn("CreateTask(), Форма не реализует интерфейс IEditableView");
                return null;
            }
            // BeginEdit switches the card into edit mode, so the user starts with an editable new
            // task.
            editor.BeginEdit();
            return t;
        }

        /// <summary>
        /// Cast converts the current selection to a task and opens its card on the default tab.
        /// </summary>
        private void OpenTask()
        {
            var t = SelectedObject.Cast<IRuntimeTask>();
            WindowManager.OpenCard(t);
        }

        /// <summary>
        /// Opens the selected task's card directly on its instructions tab.
        /// </summary>
        private void OpenTaskAtInstructions()
        {
            var t = SelectedObject.Cast<IRuntimeTask>();
            WindowManager.OpenCardOnTab(t, "tabPageTaskInstructions");
        }

        private void OpenTaskAtDocuments()
        {
            var t = SelectedObject.Cast<IRuntimeTask>();
            WindowManager.OpenCardOnTab(t, "tabPageTaskDocuments");
        }

        /// <summary>
        /// Opens the properties window rather than the card, on its general tab.
        /// </summary>
        private void OpenTaskProperties()
        {
            var t = SelectedObject.Cast<IRuntimeTask>();
            WindowManager.OpenPropertiesOnTab(t, "tabPageGeneral");
        }

        private void RefreshTasks()
        {
            RefreshEntireGrid();
        }

        /// <summary>
        /// Sets the read flag on every selected object, not only on the focused one.
        /// </summary>
        private void MarkTaskAsRead()
        {
            ChangeGroupReadedAttr(true, "msgMarkTaskAsReadCaption", "msgMarkTaskAsReadText");
        }

        /// <summary>
        /// Clears the read flag on the selection. It uses the same dialog resource keys as
        /// MarkTaskAsRead.
        /// </summary>
        private void MarkTaskAsUnread()
        {
            ChangeGroupReadedAttr(false, "msgMarkTaskAsReadCaption", "msgMarkTaskAsReadText");
        }

        /// <summary>
        /// Изменяет признак прочитанности у выбранных объектов
        /// </summary>
        /// <param name="markAsReaded">Признак прочитанности задачи</param>
        /// <param name="captionText">Заголовок диалога</param>
        /// <param name="text">Текст диалога</param>
        private void ChangeGroupReadedAttr(bool? markAsReaded, string captionText, string text)
        {
            bool marker;
            // An explicit value is applied as given. A null value makes the method toggle the
            // flags based on the current selection.
            if (markAsReaded != null)
                marker = (bool)markAsReaded;
            else
            {
                // If any selected row has ViewFlag Unread, the whole selection is marked read.
                // Otherwise every row is marked unread. Example: three rows with one unread gives
                // count 1, so marker is true and all three become read.
                int count = this.SelectedRows.Count(x => x.AsInt("ViewFlag") == (int)ViewFlags.Unread);
                marker = count > 0;
            }
            // The cancel callback sets this captured flag, and the loop checks it before changing
            // each object.
            bool isCancel = false;
            // The progress bar is finite, its maximum is the number of selected rows, and it has a
            // cancel button.
            var formParams = new WaitingFormParameters
            {
                ShowCancelButton = true,
                MaxValue = this.SelectedRows.Count(),
                FinitenessProgress = true,
                MainTextResource = captionText,
                SubTextResource = text,
                CancelCallback = delegate
                                 {
                                     isCancel = true;
                                 }
            };
            // Walks FullSelection and sets IsUserAViewer on each object, advancing the progress
            // bar by one step per object.
            Func<bool> method = delegate
                                    {
                                        foreach (var x in FullSelection)
                                        {
                                            // Cancelling stops at the next object. Objects already
                                            // changed keep their new flag.
                                            if (isCancel)
                                                break;
                                            ((IBusinessObject)x).IsUserAViewer = marker;
                                            formParams.PerformStep();
                                        }
                                        return true;
                                    };
            // WaitingForm.CallMethodAndShow runs the delegate together with the waiting form. The
            // delegate always returns true.
            WaitingForm.CallMethodAndShow(method, this, formParams, true);
            // The whole grid is reloaded so that every row shows its new read state.
            RefreshEntireGrid();
        }

        /// <summary>
        /// Passes null to toggle the document selection: it becomes read if any row is unread, and
        /// unread otherwise.
        /// </summary>
        private void ChangeReaded()
        {
            ChangeGroupReadedAttr(null, "msgMarkDocumentAsReadCaption", "msgMarkDocumentAsReadText");
        }

        private void MarkAsRead()
        {
            ChangeGroupReadedAttr(true, "msgMarkDocumentAsReadCaption", "msgMarkDocumentAsReadText");
        }

        private void MarkAsUnread()
        {
            ChangeGroupReadedAttr(false, "msgMarkDocumentAsReadCaption", "msgMarkDocumentAsReadText");
        }

        /// <summary>
        /// Вызвать событие UnreadInstructionsCountChanged.
        /// </summary>
        private void FireUnreadInstructionsCountChanged()
        {
            // The delegate in yg is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a NullReferenceException.
            var handler = yg;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void OpenDocument()
        {
            // The selection is cast directly to IBusinessObject, which throws if it is not one.
            // Only the conversion to IIdentifiableBusinessObject uses as, so it can pass null.
            WindowManager.OpenCard((IBusinessObject) SelectedObject as IIdentifiableBusinessObject);
        }

        /// <summary>
        /// Создает штатными средствами системы новый объект типа Документ
        /// </summary>
        public IDocument CreateDocument(DocumentCreateDialogShowDelegate dialogShowedCallback)
        {
            // The displayed object becomes the parent list when it is modifiable. Without a
            // displayed object, the node id is Guid.Empty, which forces the creation dialog in
            // CreateDocumentImpl.
            var list = DisplayedObject as IModifiableList;
            var id = DisplayedObject == null ? Guid.Empty : DisplayedObject.UID;
            var doc = CreateDocumentImpl(list, id, true, this, dialogShowedCallback);
            return doc;
        }

        /// <summary>
        /// Static entry point for callers outside a view. It always passes the caller's dialog flag
        /// and discards the created document.
        /// </summary>
        public static void CreateDocument(IModifiableList parentList, Guid selectedTreeNodeID, bool showSelectJournalWnd, IWin32Window owner, DocumentCreateDialogShowDelegate dialogShowedCallback)
        {
            CreateDocumentImpl(parentList, selectedTreeNodeID, showSelectJournalWnd, owner, dialogShowedCallback);
        }

        private static IDocument CreateDocumentImpl(IModifiableList parentList, Guid selectedTreeNodeID,
                                             bool showSelectJournalWnd,
                                             IWin32Window owner, DocumentCreateDialogShowDelegate dialogShowedCallback)
        {
            // A Journal supplies its CardID as the card type. Any other list leaves cardTypeId at
            // 0.
            var journal = parentList as Journal;
            var cardTypeId = journal == null ? 0 : CommonUtils.ConvertTo<int>(journal.CardID);

            // The create dialog is shown when it is requested and the NoShowSelectJournalWnd
            // option is off, when no tree node is given, or when no card type is known. Example: a
            // Journal with CardID 5, a non-empty node id and a false flag skips the dialog and
            // creates type 5 directly.
            if ((showSelectJournalWnd && !Options.GetBool("NoShowSelectJournalWnd"))
                || selectedTreeNodeID == Guid.Empty
                || cardTypeId == 0)
            {
                var caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionCreateDocument");

                // The dialog replaces both the parent list and the card type through its out
                // parameter, so the user's choice overrides the values computed above.
                parentList = WindowManager.OpenCreateDocDialog(owner, caption, selectedTreeNodeID, out cardTypeId) as IModifiableList;
            }

            // A DocumentProjectFolder is not the list that receives documents. Its
            // DOCUMENTPROJECTS child list is used instead.
            if (parentList is DocumentProjectFolder)
            {
                parentList = ((IObjectListContainer)parentList)["DOCUMENTPROJECTS"] as IModifiableList;
            }

            // A null list here comes from a non-modifiable displayed object, a dialog with no
            // result, or a folder lacking the child list. It only logs a warning and shows nothing
            // to the user.
            if (parentList == null)
            {
                log.Warn("CreateDocument(), Получен пустой список для создания документа");
                return null;
            }

            // A card type still 0 means the dialog returned no type, so creation stops with an
            // error message.
            if (cardTypeId == 0)
            {
                ResourceMessageBox.ShowError(owner, "errCreateDocumentInternalFailure");
                log.Warn("CreateDocument(), Не получен тип карточки для создания документа");
                return null;
            }

            IDocument d;
            try
            {
                d = Journal.CreateDocument(parentList, cardTypeId);
            }
            catch (AccessDeniedException)
            {
                // Missing rights on a journal produce a message that names the journal. Other
                // lists get a generic no-rights message.
                if (parentList is Journal)
                {
                    ResourceMessageBox.ShowErrorFormat(owner, "errCreateDocumentNoRightsForJournal", ((Journal)parentList).JournalName);
                }
                else
                {
                    ResourceMessageBox.ShowError(owner, "errCreateDocumentNoRights");
                }

                return null;
            }
            catch (Exception)
            {
                // Any other failure shows a generic message. Unlike CreateTask, nothing is logged
                // here.
                ResourceMessageBox.ShowError(owner, "errCreateDocumentInternalFailure");
                return null;
            }

            var f = WindowManager.OpenCard(d);

            var tw = owner as TreeNodeContentView;

            // The GUID subscription and dialogShowedCallback both run only when the owner is a
            // TreeNodeContentView. The callback receives the document, the card and the view.
            if (tw != null)
            {
                f.DisposeOnClose(new GuidChangedSubscription(d, tw.NewEntryGuidChanged));

                if (dialogShowedCallback != null)
                {
                    dialogShowedCallback(d, f, tw);
                }
            }

            // A card that does not implement IEditableView makes the method return null, even
            // though the document was already created and its card shown.
            var editor = f as IEditableView;

            if (editor == null)
            {
                ResourceMessageBox.ShowError(owner, "errCreateDocumentInternalFailure");
                log.Warn("CreateDocument(), Форма не реализует интерфейс IEditableView");
                return null;
            }
            editor.BeginEdit();

            return d;
        }

        /// <summary>
        /// Adds a shortcut that links a document into a document project folder. The folder and
        /// document are chosen in one of two ways, depending on what the view displays.
        /// </summary>
        private void CreateShortcut()
        {
            log.Debug("Метод CreateShortcut(), вход");

            // When the view displays a folder, that folder is the target and the user picks the
            // document. Otherwise the user picks the folder, and the selected row supplies the
            // document.
            var target = DisplayedObject as DocumentProjectFolder;
            IDocument innerDocument;

            if (target == null)
            {
                var documentProjectFolderCurrentNode = SelectedObject as IBusinessObject;
                // The folder dialog starts at the selected object and is limited to DOCUMENT
                // folders. It returns a numeric id that is then resolved as a
                // DOCUMENTPROJECTFOLDER.
                var folderId = WindowManager.OpenSelectFolderDialog(this, @"captionNewShortcut", @"lblCreateShortcut",
                                                 @"DOCUMENT",
                                                 0,
                                                 documentProjectFolderCurrentNode);
                // If the id does not resolve to a DocumentProjectFolder, for example when the
                // dialog was cancelled, the method leaves without a message.
                target =
                    ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(folderId, @"DOCUMENTPROJECTFOLDER") as
                    DocumentProjectFolder;

                if (target == null)
                {
                    return;
                }

                // A selected row that is not an IDocument, such as an existing shortcut, yields
                // null and ends the method below.
                innerDocument = SelectedObject as IDocument;
            }
            else
            {
                innerDocument = WindowManager.OpenSelectDocument(this, false, @"DocumentShortcut");
            }

            if (innerDocument == null)
            {
                return;
            }

            // Rights are checked on the target folder only after both the folder and the document
            // have been chosen.
            if (!target.CheckAddShortcutsToDocFolderRights())
            {
                ResourceMessageBox.ShowError(this, "errAddShortcutFolderCheckRights");
                log.DebugFormat("Метод CreateShortcut(), выход. нет прав на создание ярлыка для папки :{0}", target.Name);
                return;
            }

            // A target equal to the object displayed by _treeView is refused with the
            // already-exists message.
            if (target == _treeView.DisplayedObject)
            {
                ResourceMessageBox.ShowError(this, "strShortcutAlreadyExists");
                return;
            }
            if (innerDocument != null)
            {
                // The Common attribute group is loaded first so that the deletion state checked
                // next is current.
                innerDocument.LoadGeneric(GroupAttributes.Common);
                if (innerDocument.IsDeleted() || innerDocument.IsLogicalDeleted)
                    ResourceMessageBox.ShowError(this, "errActionDocumentDeleted");
                else
                {
                    // AddDocument returns a result whose problems are shown to the user in place
                    // of an exception.
                    var res = (OperationResult)target.AddDocument(innerDocument);
                    res.DisplayProblems(this);
                }
            }
            // The grid is refreshed whether the shortcut was added or the document turned out to
            // be deleted.
            RefreshEntireGrid();
            log.Debug("Метод CreateShortcut(), выход");
        }

        /// <summary>
        /// Opens the folder-creation dialog under the displayed folder after checking rights. When
        /// no folder is displayed, it does nothing.
        /// </summary>
        private void CreateFolder()
        {
            log.Debug("Метод CreateFolder(), вход.");
            var displayedObjects = DisplayedObject as DocumentProjectFolder;

            if (displayedObjects == null)
            {
                log.Debug("Метод CreateFolder(), выход. нет папки :{0}");
                return;
            }

            if (!displayedObjects.CheckCreateDocFolderRights())
            {
                ResourceMessageBox.ShowError(this, "errCreateFolderCheckRights");
                log.DebugFormat("Метод CreateFolder(), выход. нет прав на создание папки :{0}", displayedObjects.Name);
                return;
            }

            // The parent is given as the displayed folder's UID converted to a long, and the
            // second id as Guid.Empty converted the same way.
            WindowManager.OpenCreateFolderDialog(this, @"DOCUMENT", DisplayedObject.UID.ConvertToLong(),
                                                 Guid.Empty.ConvertToLong(), null, true);
            log.Debug("Метод CreateFolder(), выход.");
        }

        /// <summary>
        /// Logically deletes the selected document unless it is already deleted or logically
        /// deleted. A selection that is not IStorable is ignored.
        /// </summary>
        private void barButtonDocumentDeleteLogical_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Debug("Метод barButtonDocumentDeleteLogical_ItemClick(), вход.");
            if (!(SelectedObject is IStorable)) return;
            IStorable doc = (IStorable) SelectedObject;
            if (doc is IDocument)
            {
                try
                {
                    // Common attributes are loaded before the deletion flags are read, so the
                    // check uses the stored state.
                    doc.LoadGeneric(GroupAttributes.Common);
                    if (((Document)doc).IsDeleted() || ((Document)doc).IsLogicalDeleted)
                        ResourceMessageBox.ShowError(this, "errDeletedDocument");
                    else doc.DeleteObjectLogical();
                }
                catch (Exception ex)
                {
                    // On failure the exception text is shown and logged, and the method returns
                    // before refreshing tabs or the grid.
                    ResourceMessageBox.ShowError(this, ex.Message);
                    log.Error(ex.Message, ex);
                    return;
                }
            }
            // Open document tabs are refreshed so they show the new deletion state, and then the
            // grid is reloaded.
            if (doc is Document)
                WindowManager.RefreshDocumentTabs((Document)doc);

            RefreshGrid(true);
            log.Debug("Метод barButtonDocumentDeleteLogical_ItemClick(), выход.");
        }

        /// <summary>
        /// Restores a deleted document with Undelete. It follows the same error and refresh path as
        /// logical deletion.
        /// </summary>
        private void barButtonDocumentUndelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Debug("Метод barButtonDocumentUndelete_ItemClick(), вход.");
            if (!(SelectedObject is IStorable)) return;
            IStorable doc = (IStorable)SelectedObject;
            if (doc is IDocument)
            {
                try
                {
                    ((IDocument)doc).Undelete();
                }
                catch (Exception ex)
                {
                    ResourceMessageBox.ShowError(this, ex.Message);
                    log.Error(ex.Message, ex);
                    return;
                }
            }
            if (doc is Document)
                WindowManager.RefreshDocumentTabs((Document)doc);

            RefreshGrid(true);
            log.Debug("Метод barButtonDocumentUndelete_ItemClick(), выход.");
        }

        /// <summary>
        /// Deletes the selected object. The confirmation and the refresh depend on whether it is an
        /// instruction, a document, a shortcut or another storable.
        /// </summary>
        private void barButtonDocumentDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Debug("Метод barButtonDocumentDelete_ItemClick(), вход.");
            if (!(SelectedObject is IStorable)) return;

            IStorable doc = (IStorable)SelectedObject;

            // Instruction is tested first, so instructions always go to InstructionDelete even if
            // they would also match a later branch.
            if (doc is Instruction)
            {
                InstructionDelete();
            }
            else if (doc is IDocument)
            {
                DeleteDocument((IDocument)doc);
            }
            else if (doc is DocumentShortcut)
            {
                // Deleting a shortcut removes only the link from its containing folder. The
                // referenced document is loaded just to show its title in the question.
                var shortcut = ((DocumentShortcut)doc);
                var lDoc = shortcut.ReferencedDocument;
                var sDocFolder = (DocumentProjectFolder)shortcut.ContainerList.Container;
                lDoc.Load();
                if (ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, @"qstDeleteShortcut", lDoc.Title) !=
                    DialogResult.Yes)
                {
                    return;
                }

                // Folder rights are checked after the user confirms, so a refusal can follow a Yes
                // answer.
                if (!sDocFolder.CheckDeleteShortcutsFromDocFolderRights())
                {
                    ResourceMessageBox.ShowError(this, @"errDeleteShortcutFolderCheckRights");
                    log.DebugFormat("Метод barButtonDocumentDelete_ItemClick(), выход. нет прав на удаление ярлыка для папки :{0}",
                                    sDocFolder.Name);
                    return;
                }
                doc.DeleteObject();
                RefreshEntireGrid();
            }
            else
            {
                if (ResourceMessageBox.ShowQuestion(this, "qstDeleteDocument", MessageBoxButtons.YesNo) !=
                    DialogResult.Yes)
                {
                    return;
                }
                doc.DeleteObject();

                // When ModelKey has a single element, only the row with that ID is refreshed.
                // Otherwise the whole grid is reloaded.
                if (SelectedObject.ModelKey.Length == 1)
                    RefreshGrid(null, SelectedObject.ID);
                else RefreshEntireGrid();
            }
            log.Debug("Метод barButtonDocumentDelete_ItemClick(), выход.");
        }

        /// <summary>
        /// Asks for confirmation using the document's Name attribute, then deletes the document.
        /// Errors are reported as message boxes and are not rethrown.
        /// </summary>
        private void DeleteDocument(IDocument document)
        {
            var captionResKey = "textDeleteDocument";
            if (ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, captionResKey,
                                                      document.Attributes["Name"]) !=
                DialogResult.Yes)
            {
                return;
            }

            try
            {
                try
                {
                    document.DeleteDocument();
                }
                catch (BusinessLayerException exception)
                {
                    // BusinessLayerException selects its own icon. Error shows an error box and
                    // Warning shows a simple warning. Other icon types show nothing.
                    switch (exception.IconType)
                    {
                        case BusinessLayerException.IconTypes.Error:
                            ResourceMessageBox.ShowError(this, exception.Message);
                            break;
                        case BusinessLayerException.IconTypes.Warning:
                            ResourceMessageBox.ShowSimpleWarning(this, exception.Message); 
                            break;
                    }
                }
                catch (Exception exception)
                {
                    ResourceMessageBox.ShowError(this, exception.Message);
                }
            }
            finally
            {
               // The finally block refreshes the DOCUMENT row after success or failure. It does
               // not run when the user answers No, because that return happens before the try.
               RefreshGrid("DOCUMENT", document.ID);
            }
        }

        /// <summary>
        /// Moves the selected objects. Documents go through the window manager's move, and
        /// shortcuts are moved to a folder the user picks.
        /// </summary>
        private void barButtonDocumentMove_ItemClick(object sender, ItemClickEventArgs e)
        {

            if (!FullSelection.Any())
                return;

            // The type of the first selected object decides the path, and only the selected
            // objects of that type are moved.
            if (Document.IsDocumentOfType(FullSelection.First(), DocumentType.Base))
            {
                WindowManager.MoveDocuments(this, FullSelection.OfType<Document>().ToList(), null, false);
            }
            else if (FullSelection.First() is DocumentShortcut)
            {
                var shortcut = FullSelection.First() as DocumentShortcut;

                // The folder dialog starts at the first shortcut's current container. Its UID is
                // converted to a long, the same form the dialog returns.
                var destinationFolderId = WindowManager.OpenSelectFolderDialog(this, @"captionMoveShortcut", @"txtMoveShortcut", @"DOCUMENT",
                                                 ((IIdentifiableBusinessObject)shortcut.ContainerList.Container).UID.ConvertToLong(),
                                                 null);

                // A result equal to Guid.Empty as a long means no folder was chosen, so nothing is
                // moved.
                if (destinationFolderId == Guid.Empty.ConvertToLong())
                    return;

                var destinationFolder = DocumentProjectFolder.GetInstance(destinationFolderId.GetGuid());

                // After the move, the callback refreshes only the DOCUMENTSHORTCUT rows whose IDs
                // were moved.
                destinationFolder.MoveDocuments(FullSelection.OfType<DocumentShortcut>(), objs => RefreshGrid(@"DOCUMENTSHORTCUT", objs.Select(obj => obj.ID).ToArray()), new WindowInfo(this));
            }
        }

        /// <summary>
        /// Moves the selected document to the archive. A selected shortcut is resolved to the
        /// document it references.
        /// </summary>
        private void MoveDocumentToArchive()
        {
            // A selection that is neither a shortcut nor a Document gives null here.
            var document = (SelectedObject is DocumentShortcut) ? ((DocumentShortcut)SelectedObject).ReferencedDocument : (SelectedObject as Document);

            var result = document.MoveToArchiveBussiness(new WindowInfo(this));

            if (result)
            {
                WindowManager.RefreshDocumentTabs(document);
                ResourceMessageBox.ShowInfoFormat(this, "msgMoveToArchiveDocumentCompleted", document.DocumentName);
            }

            // The row is refreshed by type and ID even when the archive move returned false.
            RefreshGrid(document.ObjectType, document.ID);
        }

        /// <summary>
        /// Restores the selected document, or the document behind a selected shortcut, from the
        /// archive. It uses the same refresh rules as archiving.
        /// </summary>
        private void RestoreDocumentFromArchive()
        {
            var document = (SelectedObject is DocumentShortcut) ? ((DocumentShortcut)SelectedObject).ReferencedDocument : (SelectedObject as Document);

            if (document.RestoreFromArchiveBussiness(new WindowInfo(this)))
            {
                WindowManager.RefreshDocumentTabs(document);
                ResourceMessageBox.ShowInfoFormat(this, "msgRestoreDocumentFromArchiveCompleted", document.DocumentName);
            }

            // The grid row is refreshed whether or not the restore succeeded. Tabs and the info
            // message follow only a successful restore.
            RefreshGrid(document.ObjectType, document.ID);

        }

        #endregion

    }
}
