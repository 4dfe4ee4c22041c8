/*
 * Runs the toolbar and menu commands of the tree node content view: writing off, discarding and
 * exporting documents to XML, printing or exporting whichever list control is visible to Word or
 * Excel, registering a document from an XML file, working with vocabulary entries, and acting on
 * currently edited document files. Most handlers start from SelectedObject, SelectedRow,
 * FullSelection or DisplayedObject, check rights and object state, and then pass the work to
 * BaseView.WindowManager dialogs or to the business objects. Changed or deleted IDs then go to
 * RefreshGrid. When a new vocabulary entry's card is opened, it is subscribed so that
 * NewEntryGuidChanged can refocus the new object in the plain or grouped grid. The currently
 * edited file commands read the ID column of the focused row and load the matching DOCUMENTFILE
 * object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.Utils;

using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Exchange;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Exchange;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView, ISelectionSource, IView, INewArchitecture
    {
        #region barButtonDocumentWriteOff_ItemClick
#pragma warning restore 611

        /// <summary>
        /// Checks the member right, resolves the document (directly or through a shortcut), makes
        /// sure its DOCCOPIES list has content, rejects deleted documents, and only then opens the
        /// write-off dialog with that copies list.
        /// </summary>
        private void barButtonDocumentWriteOff_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The right is checked before the selection is inspected, so a user without it gets
            // the warning even when nothing usable is selected.
            var hasRightsToWiteOff = ObjectManager.Instance.CurrentUser.HasMemberRight(539);
            if (!hasRightsToWiteOff)
            {
                const string message = "errCheckDocCopyRightForWritingOff";
                const MessageBoxButtons buttons = MessageBoxButtons.OK;
                ResourceMessageBox.ShowWarning(this, buttons, message);
                return;
            }

            // A shortcut is replaced by the document it references; any other kind of selection is
            // logged and the command ends.
            Document doc = SelectedObject as Document;
            if (doc == null)
            {
                var shortcut = SelectedObject as DocumentShortcut;
                if (shortcut == null)
                {
                    log.Warn("Невозможно выполнить операцию списания в дело: выделенный объект не является документом");
                    return;
                }
                doc = shortcut.ReferencedDocument;
            }

            // The copies list object is required; only its content may be missing, and that
            // content is loaded below.
            var docCopiesList = doc["DOCCOPIES"] as IModifiableList;
            if (docCopiesList == null)
            {
                log.Error("Невозможно выполнить операцию списания в дело: список экземпляров пуст!");
                return;
            }

            //загрузка списков
            {
                // The list is filled lazily: when it has no content yet, loading DOCCOPIES on the
                // document fills it, and the same list reference is then handed to the dialog.
                if (docCopiesList._GetContent() == null)
                {
                    doc.Load("DOCCOPIES");
                }
            }
            // The deletion check comes after the load, and both physical and logical deletion stop
            // the command with an error message.
            if (doc.IsDeleted() || doc.IsLogicalDeleted)
            {
                ResourceMessageBox.ShowError(this, "errActionDocumentDeleted");
                return;
            }
            BaseView.WindowManager.OpenDocCopyWriteOffDialog(this, doc, docCopiesList, null);
        }

#pragma warning disable 611
        #endregion

        #region barButtonDocumentDiscard_ItemClick
#pragma warning restore 611
        private void barButtonDocumentDiscard_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The selection is passed on as it is, without checking its type or whether it is
            // null.
            BaseView.WindowManager.OpenDiscardDialog(SelectedObject);
        }
#pragma warning disable 611
        #endregion

        #region barButtonDocumentExportXml_ItemClick
#pragma warning restore 611
        private void barButtonDocumentExportXml_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A document is exported directly, and a shortcut is exported through its referenced
            // document; any other selection does nothing.
            if (SelectedObject is Document)
            {
                BaseView.WindowManager.OpenDocumentExportXmlDialog(this, SelectedObject);
            }
            if(SelectedObject is DocumentShortcut) 
            {
                BaseView.WindowManager.OpenDocumentExportXmlDialog(this, (SelectedObject as DocumentShortcut).ReferencedDocument);
            }
        }
#pragma warning disable 611

        #endregion

        #region barButtonExport*ToWord_ItemClick / barButtonExport*ToExcel_ItemClick /barButtonPrint*_ItemClick
#pragma warning restore 611

        /// <summary>
        /// Chooses the list control the user is looking at, in a fixed order: the tree, then the
        /// grouped grid, and otherwise the plain grid, even when that grid is hidden. All six print
        /// and export handlers below go through it, so their output follows the visible view.
        /// </summary>
        private IObjectListExportView GetCurrentObjectListExportView()
        {
            //оба грида могут быть спрятаны, поэтому все три явно перебираем
            if (tree.Visible)
            {
                return tree;
            }
            if (groupedGrid.Visible)
            {
                return groupedGrid;
            }
            return grid;
        }

        private void barButtonPrintDocumentsGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Each print and export handler differs only in the adapter method it calls; the
            // Landscape variants pass true instead of false as the second argument.
            GetCurrentObjectListExportView().GetExportableAdapter().ShowPrintPreview(this, false);
        }

        private void barButtonPrintDocumentsGridLandscape_ItemClick(object sender, ItemClickEventArgs e)
        {
            GetCurrentObjectListExportView().GetExportableAdapter().ShowPrintPreview(this, true);
        }

        private void barButtonExportDocumentsGridToWord_ItemClick(object sender, ItemClickEventArgs e)
        {
            GetCurrentObjectListExportView().GetExportableAdapter().ExportToWord(this, false);
        }

        private void barButtonExportDocumentsGridToWordLandscape_ItemClick(object sender, ItemClickEventArgs e)
        {
            GetCurrentObjectListExportView().GetExportableAdapter().ExportToWord(this, true);
        }

        private void barButtonExportDocumentsGridToExcel_ItemClick(object sender, ItemClickEventArgs e)
        {
            GetCurrentObjectListExportView().GetExportableAdapter().ExportToExcel(this, false);
        }

        private void barButtonExportDocumentsGridToExcelLandscape_ItemClick(object sender, ItemClickEventArgs e)
        {
            GetCurrentObjectListExportView().GetExportableAdapter().ExportToExcel(this, true);
        }

#pragma warning disable 611

        #endregion

     
        #region barButtonDocumentRegisterFromXml_ItemClick
#pragma warning restore 611
        /// <summary>
        /// Lets the user pick an XML file, builds an import source from it, and runs the import
        /// with user interaction. After a successful import, the grid is refreshed for the DOCUMENT
        /// entity with the new document's ID.
        /// </summary>
        private void _barButtonDocumentRegisterFromXml_ItemClick(object sender, ItemClickEventArgs e)
        {
            string fileName;
            using (OpenFileDialog dialog = new OpenFileDialog
            {
                DefaultExt = "xml",
                Filter = "XML файлы|*.xml",
                FileName = string.Empty,
            })
            {
                // Cancelling the file dialog ends the command before anything is read.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                fileName = dialog.FileName;
            }

            IDocumentImportSource importSource;
            try
            {
                // Only ImportSourceException is turned into the wrong-format message; any other
                // exception from Create propagates to the caller.
                importSource = XmlDocumentImportSource.Create(fileName);
            }
            catch (ImportSourceException)
            {
                ResourceMessageBox.ShowError(this, "errRegisterDocumentFromXmlWrongFormat");
                return;
            }

            // The interaction service gets the window manager and this view, so the import can
            // open dialogs owned by this view.
            var importer = new DocumentImportManager(new DocumentImportInteractionService(BaseView.WindowManager, this));

            IDocument importedDocument;
            // When TryImport returns false, nothing is refreshed and the view stays as it was.
            if (importer.TryImport(importSource, out importedDocument))
            {
                RefreshGrid("DOCUMENT", new[] { importedDocument.ID });
            }
        }
#pragma warning disable 611
        #endregion barButtonDocumentRegisterFromXml_ItemClick

        private void OpenVocabularyEntry()
        {
            // A selection that is not an IIdentifiableBusinessObject is passed as null.
            BaseView.WindowManager.OpenCard(SelectedObject as IIdentifiableBusinessObject);
        }

        /// <summary>
        /// Creates a new item for the displayed vocabulary list and fills in the grouping or parent
        /// value from the current context. It then opens the item's card in edit mode and
        /// subscribes to GUID changes so the grid can focus the new entry after it is saved.
        /// </summary>
        private void CreateVocabularyEntry()
        {
            IModifiableList vocabulary = DisplayedObject as IModifiableList;
            if (vocabulary == null)
            {
                return;
            }

            IStorableBusinessObject newEntry;
            try
            {
                // The new item is created by the list's name; AccessDeniedException has to be
                // caught before the general Exception, which shows the raw exception message
                // instead.
                newEntry = VocabulariesLists.Instance.CreateNewItem(vocabulary.Name);
            }
            catch (AccessDeniedException)
            {
                ResourceMessageBox.ShowError(this, "errNoRightsVocCreate");
                return;
            }
            catch (Exception ex)
            {
                ResourceMessageBox.ShowError(this, ex.Message);
                return;
            }
      
            // Отслеживание случаев, когда создаем объект в контексте какой-либо строки группировочного грида:
            // в этом случае имеет смысл начинать создание с подстановки выбранного объекта в поле группировки
            if (groupedGrid.Visible && groupedGrid.TreeSelectedObject != null)
            {
                // Группировочный атрибут
                var attrName = groupedGrid.FilterStrategy.GroupedAttribute;

                // The grouping value is set only when the new entry has the grouped attribute. A
                // reference attribute with an identifiable group object goes through SetReference;
                // in every other case, the group object's UID is written as a plain attribute
                // value.
                if (newEntry.Attributes.Contains(attrName))
                {
                    var attr = newEntry.Entity.GetAttribute(attrName);
                    if (attr is IReferenceAttribute && groupedGrid.TreeSelectedObject is IIdentifiableBusinessObject)
                    {
                        newEntry.SetReference(attrName, (IIdentifiableBusinessObject) groupedGrid.TreeSelectedObject);
                    }
                    else
                    {
                        newEntry.Attributes[attrName] = groupedGrid.TreeSelectedObject.UID;
                    }
                }
            }

            // повторить для классификатора
            if (tree.Visible)
            {
                // Only the first selected classifier node is used, and only when the selection is
                // non-empty and that element is not null.
                if (FullSelection != null && FullSelection.Length > 0 && FullSelection[0] != null)
                {
                    // The check is on the ParentID attribute, while the value is written to the
                    // Parent attribute as the UID of the first selected node.
                    if (newEntry.Attributes.Contains("ParentID"))
                    {
                        newEntry.Attributes["Parent"] = FullSelection[0].UID;
                    }
                }
            }

            // The card is opened before the subscription is made, because the subscription is tied
            // to this form's lifetime through DisposeOnClose.
            var form = BaseView.WindowManager.OpenCard(newEntry);
            var newEntryForm = newEntry as VocabularyEntry;
            if (newEntryForm != null)
            {
                // Only VocabularyEntry instances get the GUID-changed subscription, so
                // NewEntryGuidChanged runs just for them once their GUID changes.
                form.DisposeOnClose(new GuidChangedSubscription(newEntryForm, NewEntryGuidChanged));
            }
            (form as IEditableView).BeginEdit();
        }

        /// <summary>
        /// Asks for confirmation, then handles each selected IStorable in turn: it records its ID,
        /// checks the list and the DELETE right, and deletes it through the tree or directly.
        /// Errors are handled per object, so the loop goes on to the next one. At the end, the grid
        /// is refreshed with all recorded IDs.
        /// </summary>
        private void DeleteVocabularyEntry()
        {
            if (FullSelection == null)
            {
                return;
            }

            if (!ConfirmDeletionVocabularyEntry())
            {
                return;
            }

            // The caption of the selected tree node is only used to format the no-rights message;
            // it is empty when the node is not a VocabularyTreeNode.
            VocabularyTreeNode vocElem = _treeView.SelectedObject as VocabularyTreeNode;
            string spec = vocElem != null ? vocElem.Attributes.GetString("Caption") : string.Empty;

            var deletedObjectsIds = new List<long>();
            foreach (IViewableObject viewableObject in FullSelection)
            {
                var storable = viewableObject as IStorable;
                if (storable != null)
                {
                    // The ID is recorded before the rights check and the delete attempt. The early
                    // returns for a missing list or a missing right leave the method without
                    // reaching the final RefreshGrid.
                    deletedObjectsIds.Add(viewableObject.ID);
                    var list = DisplayedObject as IModifiableList;
                    if (list == null)
                    {
                        return;
                    }
                    // The DELETE right is checked against the item type of the displayed list,
                    // once for each selected object.
                    if (!VocabulariesLists.HasRightOnList(list.ItemObjectType, "DELETE"))
                    {
                        const string messageGroup = "MessagesGroup";
                        string message = TalbeViaResourceManager.Instance.GetString(messageGroup, "errNoRightsVocDelete");
                        ResourceMessageBox.ShowSimpleWarning(
                            this,
                            string.Format(message, spec));
                        return;
                    }

                    try
                    {
                        // In tree mode, the tree's focused node decides what happens, not the
                        // current loop object. A node with children is never deleted: RUBRIC items
                        // get a warning naming the item, and other entities get a generic error.
                        if (IsTreeVisible)
                        {
                            if (tree.Tree.FocusedNode.HasChildren)
                            {
                                var ob = (DisplayedObject as IObjectList);
                                if (ob.ItemEntity.Name == "RUBRIC")
                                {
                                    var rubic = storable.Attr<string>("Name", true);
                                    ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnHasItemsInRubric", rubic);
                                }
                                else
                                {
                                    ResourceMessageBox.ShowError(this, "errDelete");
                                }
                            }
                            else
                            {
                                // A leaf node is deleted through the tree control, so that the
                                // tree updates itself.
                                tree.DeleteObject(storable as StorableObject);
                            }
                        }
                        else
                        {
                            // Outside the tree, the object deletes itself and is then removed from
                            // the displayed list when that list is a ModifiableObjectList, so the
                            // grid no longer holds it.
                            storable.DeleteObject();

                            var voc = DisplayedObject as ModifiableObjectList;
                            if (voc != null)
                            {
                                voc.RemoveObject(storable);
                            }
                        }
                    }
                    catch (OperationDeniedException ex)
                    {
                        // The reason is compared as a string against the HasChildren enum name;
                        // any other reason produces the try-later message.
                        if (ex.Reason == OperationDeniedReason.HasChildren.ToString())
                        {
                            log.Error("DeleteVocabularyEntry", ex);
                            ResourceMessageBox.ShowError(this, "errDeleteDenied");
                        }
                        else
                        {
                            log.Error("DeleteVocabularyEntry", ex);
                            ResourceMessageBox.ShowError(this, "errDeleteTryLater");
                        }
                    }
                    catch (LockException ex)
                    {
                        // A lock on the entry gets its own message; every exception is logged
                        // before the user sees a message.
                        log.Error("DeleteVocabularyEntry", ex);
                        ResourceMessageBox.ShowError(this, "errDeleteVocabularyLock");
                    }
                    catch (Exception ex)
                    {
                        log.Error("DeleteVocabularyEntry", ex);
                        ResourceMessageBox.ShowError(this, "errDelete");
                    }
                }
            }
            // A null entity name is passed, with the IDs of every storable object that was
            // processed.
            RefreshGrid(null, deletedObjectsIds.ToArray());
        }

        /// <summary>
        /// Returns false for an empty selection. Otherwise it chooses one of four questions,
        /// depending on whether one item or several are selected and whether the selected tree node
        /// has a caption. For example, three items under a captioned node use
        /// msgDeleteVocElemSpecPlural with that caption.
        /// </summary>
        private bool ConfirmDeletionVocabularyEntry()
        {
            if (FullSelection == null || FullSelection.Length == 0)
            {
                return false;
            }

            VocabularyTreeNode vocElem = _treeView.SelectedObject as VocabularyTreeNode;
            // Null rather than an empty string marks "no caption" here, and that is what selects
            // the questions without a caption.
            string spec = vocElem != null ? vocElem.Attributes.GetString("Caption") : null;

            if (FullSelection.Length == 1)
            {
                if (spec != null)
                {
                    return ResourceMessageBox.ShowQuestionFormat(
                        this, MessageBoxButtons.OKCancel, "msgDeleteVocElemSpec", spec) ==
                           DialogResult.OK;
                }
                return ResourceMessageBox.ShowQuestion(
                    this, "msgDeleteVocElem", MessageBoxButtons.OKCancel) == DialogResult.OK;
            }
            if (spec != null)
            {
                return ResourceMessageBox.ShowQuestionFormat(
                    this, MessageBoxButtons.OKCancel, "msgDeleteVocElemSpecPlural", spec) ==
                       DialogResult.OK;
            }
            return ResourceMessageBox.ShowQuestion(
                this, "msgDeleteVocElemPlural", MessageBoxButtons.OKCancel) == DialogResult.OK;
        }

        /// <summary>
        /// Этот метод нужен для того чтобы избежать рекурсивного обновления грида при сохранении нового объекта.
        /// Опасность состоит в том что при обработке события Save объекта возможно инициируется его Load при котором происходит событие StateChanged.
        /// Если при этом в грид отправляется событие FocusChanged происходит его обновление, но так как объект в состоянии Deleted
        /// Грид вылетает с ошибкой. Так как Еxceptions.ConsumeException подавляются следующие обработчики события FocusChanged не вызываются
        /// И грид не получает фокус. На 9.0.16.0 при сохранении текущий объект сменился на null
        /// Также по событию обновляется вью данных в грид, но там гварантированно не идет попытка обновления и банального фокусирования на новом объекте
        /// для сложившейся ситуации.
        /// </summary>
        public void NewEntryGuidChanged(object sender, GuidChangedEventArgs e)
        {
            // A document is refocused in its journal list. Any other sender must be both IStorable
            // and IDocumentViewDocument, and NeedShowGroupedGrid on its container's entity name
            // decides between the grouped grid and the plain grid.
            IDocument doc = sender as IDocument;
            if (doc != null)
            {
                this.SelectNewObjectInGrid(doc, doc.Journal as IObjectList);
            }
            else
            {
                var storable = sender as IStorable;
                var entry = sender as IDocumentViewDocument;
                if (storable != null && entry != null)
                {
                    if (this.NeedShowGroupedGrid(storable.ContainerList.ItemEntity.Name))
                    {
                        this.SelectNewObjectInGroupedGrid(entry);
                    }
                    else
                    {
                        this.SelectNewObjectInGrid(entry, storable.ContainerList);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the focus context on the grid even when it is hidden, then stops if the grid is
        /// hidden or already shows the container. Otherwise, when the displayed list has the same
        /// item type, it refocuses inside that list and suppresses saving the selection; when the
        /// types differ, nothing more is done.
        /// </summary>
        private void SelectNewObjectInGrid(IDocumentViewDocument newObject, IObjectList container)
        {
            // Задаем фокус на перечисляемом объекте в любом случае
            grid.SetFocusedObjectContext(container, newObject);

            // Здесь в случае видимости грида мы не знаем, какое оображение он хранит:
            // для документов перечисляемый объект совпадет с отображаемым гридом,
            // для элементов справочников - не совпадет.
            // Поэтому вместо проверки видимости нужно проверять, какие данные содержит грид.
            if (!grid.Visible)
            {
                return;
            }

            if (grid.DisplayedObject == container)
            {
                log.Debug("Восстановлен фокус на гриде с документом.");
                return;
            }
            // This covers a container list that differs from the grid's own list but holds the
            // same item type, as with vocabulary entries.
            if (grid.DisplayedList.ItemObjectType == container.ItemObjectType)
            {
                grid.SetFocusedObjectContext(grid.DisplayedList, newObject);

                // Скрываем возможные неотфильтрованные объекты и тем самым позволяем увидеть отфильтрованный объект внутри грида
                grid.SuppressSaveSelection();
                log.Debug("Восстановлен фокус на гриде с элементами справочника.");
            }
        }

        private void SelectNewObjectInGroupedGrid(IDocumentViewDocument entry)
        {
            // A hidden grouped grid is left alone, so the new entry is then not focused anywhere.
            if (groupedGrid.Visible)
            {
                groupedGrid.Grid.SetFocusedObjectContext(groupedGrid.DisplayedList, entry);
                log.Debug("Восстановлен фокус на группировочном гриде справочника");
            }
        }

        /// <summary>
        /// Requires an IStorable selection, the user's confirmation, a modifiable displayed list
        /// and the FIX right. It then sets the State attribute to 3 when the entry has one, stores
        /// the entry, and refreshes the selected row.
        /// </summary>
        private void SetVocabularyStatusLock()
        {
            var entry = SelectedObject as IStorable;
            if (entry == null)
            {
                return;
            }
            if (!AskForConfirmation(entry, "qstLockVocabularyItem"))
            {
                return;
            }
            var vocabulary = DisplayedObject as IModifiableList;
            if (vocabulary == null)
            {
                return;
            }
            if (!VocabulariesLists.HasRightOnList(vocabulary.ItemObjectType, "FIX"))
            {
                ResourceMessageBox.ShowError(this,
                                             TalbeViaResourceManager.Instance.GetString(
                                                 "MessagesGroup", "errNoRightsVocLock"));
                return;
            }

            if (entry.Attributes.Contains("State"))
            {
                // Only an entry that is still in the Metadata state is loaded first, with the
                // minimum attribute group, before the attribute is written.
                if (entry.State == ObjectState.Metadata)
                {
                    entry.LoadGeneric(GroupAttributes.Minimum);
                }
                entry.Attributes["State"] = 3;
            }

            // Store is called even when the entry has no State attribute.
            StoreResult storeResult = entry.Store();
            // Only UnknownFailure is reported. Other store results go on to the refresh.
            if (storeResult == StoreResult.UnknownFailure)
            {
                ResourceMessageBox.ShowError(this,
                                             TalbeViaResourceManager.Instance.GetString(
                                                 "MessagesGroup", "errUnableToSaveVocabularyEntry"));
                return;
            }
            // SelectedObject is read again to get the ID of the row to refresh.
            RefreshGrid(null, new[] { SelectedObject.ID });
        }

        /// <summary>
        /// Mirrors the lock command, but checks the UNFIX right and changes State only when it is
        /// currently 3, setting it to 1. With any other value, for example 2, nothing changes, yet
        /// the entry is still stored and refreshed.
        /// </summary>
        private void SetVocabularyStatusUnlock()
        {
            var entry = SelectedObject as IStorable;
            if (entry == null)
            {
                return;
            }
            if (!AskForConfirmation(entry, "qstUnlockVocabularyItem"))
            {
                return;
            }

            var vocabulary = DisplayedObject as IModifiableList;
            if (vocabulary == null)
            {
                return;
            }
            if (!VocabulariesLists.HasRightOnList(vocabulary.ItemObjectType, "UNFIX"))
            {
                ResourceMessageBox.ShowError(this,
                                             TalbeViaResourceManager.Instance.GetString(
                                                 "MessagesGroup", "errNoRightsVocUnLock"));
                return;
            }

            if (entry.Attributes.Contains("State"))
            {
                var state = entry.Attributes.GetInt("State") == 3;
                if (state)
                {
                    if (entry.State == ObjectState.Metadata)
                    {
                        entry.LoadGeneric(GroupAttributes.Minimum);
                    }
                    entry.Attributes["State"] = 1;
                }
                
            }

            StoreResult storeResult = entry.Store();
            // As in the lock command, only UnknownFailure is reported; every other result goes on
            // to the refresh.
            if (storeResult == StoreResult.UnknownFailure)
            {
                ResourceMessageBox.ShowError(this,
                                             TalbeViaResourceManager.Instance.GetString(
                                                 "MessagesGroup", "errUnableToSaveVocabularyEntry"));
                return;
            }
            RefreshGrid(null, new[] { SelectedObject.ID });
        }


        /// <summary>
        /// Acts only in the currently edited files mode, with a selected row that is not a group
        /// row. When the row's EditPath points to an existing file, the shell opens it. Otherwise,
        /// the DOCUMENTFILE is loaded and an error with details is shown; if the user agrees, the
        /// checkout is undone and the document's files are opened.
        /// </summary>
        private void OnCurrentlyEditedFilesOpen()
        {
            if (!grid.IsCurrentlyEditedFiles)
            {
                return;
            }
            if (SelectedRow == null)
            {
                return;
            }
            if (grid.gridView.IsGroupRow(grid.gridView.FocusedRowHandle))
            {
                return;
            }
            string path = DataSetTools.AsString(SelectedRow, "EditPath");

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                //нет пути в файле
                long id = DataSetTools.AsLong(SelectedRow, "ID");
                var docFile = ObjectManager.Instance.GetBusinessObject(id, "DOCUMENTFILE") as DocumentFile;
                docFile.EnsureMode(GroupAttributes.Minimum);
                
                string message =
                    TalbeViaResourceManager.Instance.GetString(
                        "MessagesGroup", "msgCurrentlyEditFilesOpenError", Path.ChangeExtension(docFile.FileName, docFile.Extension));
                string additionalMessage =
                    TalbeViaResourceManager.Instance.GetString(
                        "MessagesGroup", "msgCurrentlyEditFilesOpenErrorDetails", docFile.EditPath);
                using (
                    var messageBox =
                        new DetailsMessageBox("captionStandard", message, additionalMessage, MessageBoxIcon.Error,
                                              new InvalidOperationException(), true))
                {
                    if (messageBox.Ask())
                    {

                        // The file is marked as checked out before UndoCheckOut is called, the
                        // same pair used by the undo command, but here with false as the last
                        // argument.
                        docFile.SetCheckedOut();
                        docFile.UndoCheckOut(new WindowInfo(this), false);

                        Document document = docFile.GetDocument(GroupAttributes.Minimum);
                        BaseView.WindowManager.OpenFiles(this, new List<IFileSource> {docFile}, document, true);
                    }
                }
            }
            else
            {
                try
                {
                    // Starting a process on a file path opens the file with its associated
                    // application; a failure is only logged, and the user sees nothing.
                    Process.Start(path);
                }
                catch (Exception ex)
                {
                    log.Error("Ошибка открытия файла", ex);
                }
            }
        }

        /// <summary>
        /// Undoes the checkout of the focused edited file, marking it as checked out first and
        /// passing true as the last argument.
        /// </summary>
        private void OnCurrentlyEditedFilesUndo()
        {
            var docFile = GetCurrentlyEditedDocumentFile();
            if (docFile == null)
            {
                return;
            }
            docFile.SetCheckedOut();
            docFile.UndoCheckOut(new WindowInfo(this), true);
        }

        /// <summary>
        /// Checks in the focused edited file. The file to upload is chosen through a delegate that
        /// CheckIn can call, and the completion callback does nothing.
        /// </summary>
        private void OnCurrentlyEditedFilesCheckIn()
        {
            var docFile = GetCurrentlyEditedDocumentFile();
            if (docFile == null)
            {
                return;
            }

            // The dialog offers only the file's own extension; for Extension "docx", the filter
            // reads "<description> (*.docx)|*.docx". A cancel returns null.
            ShowOpenFileDialogDelegate showOpenFileDialog = () =>
                {
                    using (var dialog = new OpenFileDialog
                    {
                        Multiselect = false,
                        RestoreDirectory = true,
                        Filter = string.Format("{0} (*.{1})|*.{1}", FileIconExtractor.GetDescription(docFile.Extension),
                                               docFile.Extension)
                    })
                    {
                        return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
                    }
                };

            docFile.SetCheckedOut();
            docFile.CheckIn(new WindowInfo(this), showOpenFileDialog, true, true, new Action<AsyncEventArgs>(args => { }));
        }

        /// <summary>
        /// Unlike the other file commands, it does not skip group rows, but it does return when no
        /// DOCUMENTFILE is found for the row's ID; otherwise it opens that file's card.
        /// </summary>
        private void OnCurrentlyEditedFilesDocumentOpen()
        {
            if (!grid.IsCurrentlyEditedFiles)
            {
                return;
            }
            if (SelectedRow == null)
            {
                return;
            }
            long id = DataSetTools.AsLong(SelectedRow, "ID");
            var docFile = ObjectManager.Instance.GetBusinessObject(id, "DOCUMENTFILE") as DocumentFile;
            if (docFile == null)
            {
                return;
            }
            BaseView.WindowManager.OpenCard(docFile);
        }

        /// <summary>
        /// Marks the file as checked out, loads the HalfComplete attribute group, and opens its
        /// properties on the given tab.
        /// </summary>
        private void OnCurrentlyEditedFilesProperties(string tabName)
        {
            var docFile = GetCurrentlyEditedDocumentFile();
            if (docFile == null)
            {
                return;
            }
            docFile.SetCheckedOut();
            docFile.EnsureMode(GroupAttributes.HalfComplete);
            BaseView.WindowManager.OpenPropertiesOnTab(docFile, tabName);
        }

        /// <summary>
        /// Shared lookup for the file commands. It returns null outside the currently edited files
        /// mode, without a selected row, or on a group row. Otherwise it loads the DOCUMENTFILE for
        /// the row's ID with the minimum attribute group.
        /// </summary>
        private DocumentFile GetCurrentlyEditedDocumentFile()
        {
            if (!grid.IsCurrentlyEditedFiles)
            {
                return null;
            }
            if (SelectedRow == null)
            {
                return null;
            }
            if (grid.gridView.IsGroupRow(grid.gridView.FocusedRowHandle))
            {
                return null;
            }
            long id = DataSetTools.AsLong(SelectedRow, "ID");
            var docFile = ObjectManager.Instance.GetBusinessObject(id, "DOCUMENTFILE") as DocumentFile;
            docFile.EnsureMode(GroupAttributes.Minimum);
            return docFile;
        }
    }
}
