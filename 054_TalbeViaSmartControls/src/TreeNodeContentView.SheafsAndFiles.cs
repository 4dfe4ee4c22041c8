/*
 * Builds and handles the document toolbar menus of the tree node content view: submenus that open
 * documents linked to the selected document through sheafs, adding a sheaf, and listing, opening
 * and attaching files from disk, a scanner or a template folder. Menu items store their target ID
 * in Tag. FillDocSheafsSubMenus and BarSubItemAttachedFilesOpenBeforePopup create the items. The
 * click handlers read the ID back, resolve SelectedObject (following a DocumentShortcut) and call
 * BaseView.WindowManager. Archive rights are cached per document ID in shared fields. Other
 * handlers move focus in whichever of grid, list view or tree is shown, and remove selected tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPdfViewer;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpellChecker;
using FastReport;
using FastReport.Engine;
using FastReport.Export.Pdf;
using FastReport.View;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base.Helpers;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Part2;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Interfaces;
using TalbeVia.CommonTypes.LegacyClientServerTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.VisualControl;
using TalbeVia.FlexibleCard.Base;
using TalbeVia.FlexibleCard.Loader;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls;
using TalbeVia.SmartControls.Connect;
using TalbeVia.SmartControls.ExternalCallRoot;
using TalbeVia.SmartControls.Helpers;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls.Controls;
using FenreMex.Connect;
using log4net;
using Talbevia.Client.CommonTypes.CommonTypes;
using Talbevia.Client.Core;
using System.Drawing;
using System.Drawing.Printing;
using log4net.Core;
using TalbeVia.Security.Client.FlexControls;
using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;
using DevExpress.XtraSpreadsheet.Export;

namespace TalbeVia.SmartControls
{
    #region TreeNodeContentView

    /// <summary>
    /// Представляет собой вид данных на узле дерева
    /// </summary>
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView
    {
        #region Служебные Методы

        /// <summary>
        /// Rebuilds two submenus from the document's sheaf table. Each sheaf row adds one item that
        /// opens the linked document's card and one that opens it on its files tab. Both items
        /// store the linked document's ID as a Guid in Tag, which the click handlers convert back
        /// to a long. With a null document the menus are left empty and an error is logged.
        /// </summary>
        private void FillDocSheafsSubMenus(IDocument selectedDocument)
        {
            // Clearing first means a null document leaves both submenus empty rather than showing
            // the items of a previously selected document.
            barSubItemSheafOpenDocument.ClearLinks();
            barSubItemSheafOpenDocFiles.ClearLinks();

            IDocument doc = selectedDocument;
            if (doc == null)
            {
                log.Error("Метод FillDocSheafsSubMenus, метод вызван не для документа");
                return;
            }

            IModifiableRuntimeObjectList sheafs = doc.Sheafs as IModifiableRuntimeObjectList;
            // A count of -1 is taken to mean the sheafs are not loaded yet, so RefreshSheafs runs
            // before the count is read again below. Any other count, including 0, uses the list as
            // it is.
            if (sheafs.Count == -1)
                doc.RefreshSheafs();

            barSubItemSheafOpenDocument.ClearLinks();
            barSubItemSheafOpenDocFiles.ClearLinks();

            if (sheafs.Count > 0)
            {
                DataTable sheafsContent = sheafs._GetContent();
                foreach (DataRow sheafRow in sheafsContent.Rows)
                {
                    string docName = string.Format("{0} {1}", sheafRow["TargetRole"],
                        sheafRow["TargetName"]);

                    // A row links two documents, and the menu target is whichever end is not the
                    // current document. For example, with ParentID 10, ChildID 20 and doc.ID 10
                    // the target is 20; with doc.ID 20 it is 10. Both sides are compared in the
                    // Guid form produced by GuidHelper.
                    bool docIsParent = (GuidHelper.GetGuid(sheafRow["ParentID"]) ==
                                        GuidHelper.GetGuid(doc.ID));
                    Guid docID =
                        docIsParent
                            ? GuidHelper.GetGuid(sheafRow["ChildID"])
                            : GuidHelper.GetGuid(sheafRow["ParentID"]);

                    // Both buttons are registered with the same bar manager and carry the same ID;
                    // only their click handler differs.
                    BarButtonItem newButton =
                        new BarButtonItem(Manager.Manager, docName);
                    newButton.Tag = docID;
                    newButton.Enabled = true;
                    newButton.Visibility = BarItemVisibility.Always;
                    newButton.ItemClick += btnDocSheafOpenDocItem_Click;
                    barSubItemSheafOpenDocument.AddItem(newButton);

                    BarButtonItem newButtonFiles = new BarButtonItem(Manager.Manager, docName);
                    newButtonFiles.Tag = docID;
                    newButtonFiles.Enabled = true;
                    newButtonFiles.Visibility = BarItemVisibility.Always;
                    newButtonFiles.ItemClick += btnDocSheafOpenFilesItem_Click;
                    barSubItemSheafOpenDocFiles.AddItem(newButtonFiles);
                }
            }
        }

        /// <summary>
        /// Opens the card of the linked document whose ID the clicked item carries. GetSheafedDoc
        /// gives null when the ID is not among the selected document's sheafs, and then nothing
        /// happens. A document failing CheckAccessLevel shows an access-denied message instead.
        /// Exceptions are logged, not shown.
        /// </summary>
        private void btnDocSheafOpenDocItem_Click(object sender, ItemClickEventArgs e)
        {
            BarButtonItem item = e.Item as BarButtonItem;
            if (item == null)
            {
                log.Error("Ошибка при попытке открыть связанный документ! Контрол не распознан как BarButtonItem!");
                return;
            }

            try
            {
                // Пробуем получить связанный документ
                long sheafedDocId = GuidHelper.GetGuid(item.Tag).ConvertToLong();
                Document doc = GetSheafedDoc(sheafedDocId);
                if (doc != null)
                {
                    if (!doc.CheckAccessLevel())
                    {
                        ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                        return;
                    }
                    BaseView.WindowManager.OpenCard(doc);
                }
            }
            catch (Exception exc)
            {
                log.Error("Ошибка при попытке открыть связанный документ:", exc);
            }
        }

        /// <summary>
        /// Same flow as btnDocSheafOpenDocItem_Click, except that the card opens on the tab named
        /// "tabPageFiles".
        /// </summary>
        private void btnDocSheafOpenFilesItem_Click(object sender, ItemClickEventArgs e)
        {
            BarButtonItem item = e.Item as BarButtonItem;
            if (item == null)
            {
                log.Error("Ошибка при попытке открыть связанный документ! Контрол не распознан как BarButtonItem!");
                return;
            }

            try
            {
                // Пробуем получить связанный документ
                long sheafedDocId = GuidHelper.GetGuid(item.Tag).ConvertToLong();
                Document doc = GetSheafedDoc(sheafedDocId);
                if (doc != null)
                {
                    if (!doc.CheckAccessLevel())
                    {
                        ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
                        return;
                    }
                    BaseView.WindowManager.OpenCardOnTab(doc, "tabPageFiles");
                }
            }
            catch (Exception exc)
            {
                log.Error("Ошибка при попытке открыть связанный документ:", exc);
            }
        }

        /// <summary>
        /// Открыть документ на заданной вкладке
        /// </summary>
        /// <param name="tabName"></param>
        private void OpenDocumentOnTab(string tabName)
        {
            // Unlike OpenDocumentAtFiles, exceptions from opening are not caught here. A selection
            // that is not an IIdentifiableBusinessObject is passed on as null.
            BaseView.WindowManager.OpenCardOnTab(SelectedObject as IIdentifiableBusinessObject, tabName);
        }
        /// <summary>
        /// Добавить к документу новую связь
        /// </summary>
        private void AddSheafToDocument()
        {
            // A DocumentShortcut selection is followed to its ReferencedDocument, so shortcuts and
            // documents are handled alike.
            Document doc = SelectedObject as Document;
            if (doc == null && (SelectedObject is DocumentShortcut))
            {
                doc = ((DocumentShortcut) SelectedObject).ReferencedDocument;
            }

            if (doc == null)
            {
                log.Error("Метод AddSheafToDocument, метод вызван не для документа");
                return;
            }
            // A false result from CheckSheafTypes ends the method without a message here. Missing
            // rights from CheckSheafRight show a warning.
            if (!DocumentSheaf.CheckSheafTypes(new WindowInfo(this)))
                return;

            if (!DocumentSheaf.CheckSheafRight(doc))
            {
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errSheafNoRightCreate");
                return;
            }

            IModifiableList sheafs = doc.Sheafs as IModifiableList;
            if (sheafs == null)
            {
                log.Error("Метод AddSheafToDocument, родительский список пуст");
                return;
            }
            // The new sheaf is created inside the document's list before editing. If the edit
            // dialog is cancelled, it is removed again so no unsaved entry stays in the list;
            // removal only happens when the list is a ModifiableObjectList.
            DocumentSheaf newSheaf = sheafs.CreateNewObject() as DocumentSheaf;
            if (newSheaf != null)
            {
                DialogResult result =
                    BaseView.WindowManager.OpenSheafEditDialog(this, doc, newSheaf, null, false).DialogResult;

                if (result == DialogResult.Cancel)
                {
                    ModifiableObjectList ml = sheafs as ModifiableObjectList;
                    if (ml != null)
                        ml.RemoveObject(newSheaf);
                }
            }
        }

        /// <summary>
        /// Получить документ для его открытия для подсоединительного файла sheaf с указанным идентификатором docID
        /// </summary>
        /// <param name="docID"></param>
        /// <returns></returns>
        private Document GetSheafedDoc(long docID)
        {
            Document doc = SelectedObject as Document;
            if (doc == null && (SelectedObject is DocumentShortcut))
            {
                // Unlike AddSheafToDocument, a shortcut is resolved here with GetDocument and the
                // DocumentContent attribute group.
                doc = ((DocumentShortcut) SelectedObject).GetDocument(GroupAttributes.DocumentContent);
            }

            if (doc == null)
                return null;

            IModifiableRuntimeObjectList sheafs = (doc.Sheafs as IModifiableRuntimeObjectList);

            DataTable sheafsContent = sheafs._GetContent();
            // Looks for sheaf rows where either ChildID or ParentID equals docID. Any match means
            // the requested document is linked to the selected one, and only then is it loaded,
            // with the DocumentSupplement attribute group. No match, or a selection that is not a
            // document, gives null.
            AttributeConstraint cChild = AttributeConstraint.Equal("ChildID", docID);
            AttributeConstraint cParent = AttributeConstraint.Equal("ParentID", docID);
            IConstraint resultCon = GroupConstraint.Combine(ConstraintGroups.Or, cChild, cParent);
            DataRow[] foundSheaf = sheafsContent.SelectWhere(resultCon);

            if (foundSheaf.Length > 0)
            {
                Document sheafedDoc = Document.GetDocumentById(docID, GroupAttributes.DocumentSupplement);
                return sheafedDoc;
            }

            return null;
        }

        /// <summary>
        /// Shows the correspondent filter panel only for lists whose item entity is named
        /// "CITIZEN", and wires GridOnCorrespondentFilterChanged to the grid at the same time. For
        /// any other entity the handler is detached, the panel hidden and the string filter reset
        /// to empty. A null list changes nothing.
        /// </summary>
        private void ShowCorrespondentFilterPanel(IObjectList objectList)
        {
            if (objectList == null)
                return;

            bool isCitizen = objectList.ItemEntity.Name == "CITIZEN";
            if (isCitizen) Grid.CorrespondentFilterChanged += GridOnCorrespondentFilterChanged;
            else Grid.CorrespondentFilterChanged -= GridOnCorrespondentFilterChanged;
            Grid.CorrespondentPanelVisible = isCitizen;

            // Не показываем панель - значит и сбрасываем фильтр
            if (!isCitizen) Grid.ApplyStringFilter("");
        }

        private void GridOnCorrespondentFilterChanged(object sender, CorrespondentFilterEventArgs correspondentFilterEventArgs)
        {
            // The Active filter keeps rows whose StateID differs from 5; every other filter
            // keeps only rows with StateID equal to 5. For example, the expression becomes
            // "(StateID <> 5)" or "(StateID = 5)".
            var fastFilterExpr = correspondentFilterEventArgs.Filter == CorrespondentFilter.Active
                ? "({0} <> {1})"
                : "({0} = {1})";

            Grid.ApplyStringFilter(string.Format(fastFilterExpr, "StateID", 5));

            // Toolbar item states are recomputed once the new filter has been applied.
            UpdateBarItemsStatusUnsafe();
        }

        private void ChangeVocNewButtonView()
        {

            // The resource key is ButtonVocabularyAdd followed by the table name of the displayed
            // list's content, so each table can have its own icon and caption. For a table named
            // CITIZEN, "CITIZEN" is appended to the base key. Without a list or content, the base
            // key alone is used.
            string toolbarVocID = ButtonVocabularyAdd;
            IModifiableList list = DisplayedObject as IModifiableList;
            if (list != null && list._GetContent() != null)
                toolbarVocID += list._GetContent().TableName;

            var bar = ButtonVocNew as ButtonBarItem;
            if (bar != null)
            {
                // Both glyph sizes come from the same key; the small one is requested at 16x16.
                bar.LargeGlyph = TalbeViaResourceManager.Instance.GetBitmap("ToolbarIconsGroup", toolbarVocID);
                bar.Glyph = TalbeViaResourceManager.Instance.GetBitmap("ToolbarIconsGroup", toolbarVocID, new Size(16, 16));
            }
            // Caption lookup falls back in two steps: first the table-specific string, then the
            // string for the base key, then the caption the button already has.
            ButtonVocNew.Caption = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", toolbarVocID,
                        TalbeViaResourceManager.Instance.GetString("ToolbarGroup", ButtonVocabularyAdd, ButtonVocNew.Caption));
        }
        private void SetReadOnly()
        {
            // Disables lock, unlock, close, open, delete and the SubItemFindDouble item. Other
            // buttons, including ButtonVocNew, keep their state.
            ButtonVocLock.Enabled = false;
            ButtonVocUnlock.Enabled = false;
            ButtonVocClose.Enabled = false;
            ButtonVocOpen.Enabled = false;
            SubItemFindDouble.Enabled = false;
            ButtonVocDelete.Enabled = false;
        }
        /// <summary>
        /// Очень хитрый метод, где-то в этом кроется смысл хранения прав на операцию у документа
        /// Замена методов CheckMoveToArchiveRight и CheckRestoreFromArchiveRight
        /// </summary>
        /// <param name="selectedDocument">Объект, для которого нужно запросить права</param>
        /// <param name="moveToArchiveRight">Заархивировать</param>
        /// <param name="restoreFromArchiveRight">Извлечь из архива</param>
        private void GetSelectedDocumentRightsRepeated(IDocument selectedDocument, out bool moveToArchiveRight,
                                                         out bool restoreFromArchiveRight)
        {
            log.Debug("GetSelectedDocumentRightsRepeated, вход");
            // Rights are cached in _docMoveToArchiveRight and _docRestoreFromArchiveRight and
            // queried again only when the document ID differs from _lastRequestedDocId. Repeated
            // calls for the same document reuse the cached values until another ID is requested.
            // selectedDocument must not be null.
            long docId = selectedDocument.ID;
            if (docId != _lastRequestedDocId)
            {
                log.DebugFormat("GetSelectedDocumentRightsRepeated, разные идентификаторы: oldId = {0}, newId= {1}",
                                _lastRequestedDocId, docId);
                _docMoveToArchiveRight = selectedDocument.CheckMoveToArchiveRight();
                _docRestoreFromArchiveRight = selectedDocument.CheckRestoreFromArchiveRight();
                // The ID is stored only after both checks have returned. If a check throws, the
                // cache keeps the previous ID and the next call queries again.
                _lastRequestedDocId = docId;
            }
            moveToArchiveRight = _docMoveToArchiveRight;
            restoreFromArchiveRight = _docRestoreFromArchiveRight;
            log.Debug("GetSelectedDocumentRightsRepeated, выход");
        }

        /// <summary>
        /// Метод, открывающий карточку документа на закладке "Файлы".
        /// </summary>
        private void OpenDocumentAtFiles()
        {
            try
            {
                // Same as OpenDocumentOnTab("tabPageFiles"), except that any exception is logged
                // instead of propagating.
                BaseView.WindowManager.OpenCardOnTab(SelectedObject as IIdentifiableBusinessObject, "tabPageFiles");
            }
            catch (Exception exception)
            {
                log.Error("Ошибка при попытке открыть документ на вкладке \"Файлы\" :", exception);
            }
        }

        #endregion

        #region Для файлов документа

        #region Обработчики событий

        /// <summary>
        /// The clicked item's Tag holds a file ID. The file is looked up among the selected
        /// document's Files and opened through the window manager as a one-element list. When the
        /// selection is not a document, or the file is no longer in it, the item itself is disposed
        /// so it leaves the menu; the popup handler rebuilds the list the next time it opens.
        /// </summary>
        private void BarButtonOpenAttachedFileItemClick(object sender, ItemClickEventArgs e)
        {
            IDocument document;

            try
            {
                document = SelectedObject as IDocument;
                var documentShortcut = SelectedObject as DocumentShortcut;
                if (documentShortcut != null)
                {
                    document = documentShortcut.ReferencedDocument;
                }

                if (document == null)
                {
                    log.Warn("Невозможно открыть файл документа: выделенный объект не является документом");
                    e.Item.Dispose();
                    return;
                }

                var fileId = e.Item.Tag.ConvertToLong();
                var file = document.Files.FirstOrDefault(f => f.ID == fileId);
                if (file == null)
                {
                    log.WarnFormat("Невозможно открыть файл документа: файл {0} отсутствует в документе {1}",
                        fileId, document.ID);
                    e.Item.Dispose();
                    return;
                }

                // The casts to IFileSource and IRuntimeDocument throw if the objects do not
                // implement them. Such errors reach the catch below and are only logged.
                BaseView.WindowManager.OpenFiles(this, new List<IFileSource> {(IFileSource)file}, (IRuntimeDocument)document);

            }
            catch (Exception exception)
            {
                log.Error("Ошибка при попытке отркыть файл документа", exception);
            }
        }

        /// <summary>
        /// Runs each time the "open" submenu is about to show, so the file list follows the
        /// document selected at that moment.
        /// </summary>
        private void BarSubItemAttachedFilesOpenBeforePopup(object sender, EventArgs e)
        {
            IDocument document;

            try
            {
                document = SelectedObject as IDocument;
                var documentShortcut = SelectedObject as DocumentShortcut;
                if (documentShortcut != null)
                {
                    document = documentShortcut.ReferencedDocument;
                }

                // BeginUpdate and EndUpdate group the removal and re-adding of links into one
                // update of the submenu.
                _barSubItemAttachedFilesOpen.BeginUpdate();
                // Only items named "DocumentFile" are removed, so any other items of this submenu
                // stay. The links are copied with ToList before their items are disposed, so the
                // loop does not walk the collection it changes.
                _barSubItemAttachedFilesOpen.ItemLinks.OfType<DevExpress.XtraBars.BarItemLink>().Where(link => link.Item.Name == "DocumentFile").ToList().ForEach(link => link.Item.Dispose());

                // The helper gives the new items the name "DocumentFile", which is what lets the
                // next popup find and dispose them.
                var barButtonItems = DocumentFileHelper.GetBarButtonItemsOfDocFiles(document, "DocumentFile");
                barButtonItems.ForEach(item =>
                                           {
                                               // All created items share one click handler and are
                                               // told apart only by their Tag.
                                               item.ItemClick += BarButtonOpenAttachedFileItemClick;
                                               _barSubItemAttachedFilesOpen.ItemLinks.Add(item);
                                           });
                _barSubItemAttachedFilesOpen.EndUpdate();
            }
            catch (Exception exception)
            {
                log.Error("Ошибка при попытке раскрыть пункт \"Открыть\" :", exception);
            }

        }
       
        /// <summary>
        /// Lets the user pick one or more files and attaches them all with a single AddFiles call.
        /// Cancelling the dialog, or a false result from ShowOperationResult, ends the method. A
        /// StringBuilder carried in the operation result is reported through the "errFileAdd"
        /// message.
        /// </summary>
        private void BarButtonAttachedFilesAddFileItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var doc = SelectedObject as IDocument;
                var docShortcut = SelectedObject as DocumentShortcut;
                if (docShortcut != null)
                {
                    doc = docShortcut.ReferencedDocument;
                }

                if (doc == null)
                {
                    log.Warn("Невозможно добавить файл к документу: выделенный объект не является документом");
                    return;
                }

                using (var dlgOpenFile = DocumentFileHelper.CreateOpenFileDialogWithFilter(null, this))
                {
                    if (dlgOpenFile.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    var opResult =
                        doc.AddFiles(dlgOpenFile.FileNames) as OperationResult;

                    if (!DocumentFileHelper.ShowOperationResult(this, opResult))
                    {
                        return;
                    }

                    // string.Join over a one-element array only turns the StringBuilder into its
                    // text.
                    var name = opResult.GetResult<StringBuilder>();
                    if (name != null)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFileAdd",
                           string.Join(", ", new object[] { name }));
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error("Ошибка при попытке добавить файлы к документу :", exception);
            }
        }

        /// <summary>
        /// Asks the scanner for a file at a temporary path named by the "newFileFromScan" resource.
        /// The returned file is then attached, and deleted again if the operation result is
        /// rejected.
        /// </summary>
        private void BarButtonAttachedFilesAddScanItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                IDocument doc = SelectedObject as IDocument;
                var docShortcut = SelectedObject as DocumentShortcut;
                if (docShortcut != null)
                {
                    doc = docShortcut.ReferencedDocument;
                }

                if (doc == null)
                {
                    log.Warn("Невозможно добавить к документу файл со сканера: выделенный объект не является документом");
                    return;
                }
                
                var scanFileName = Path.Combine(TemporaryFilesManager.TempPath, TalbeViaResourceManager.Instance.GetString("FormsGroup", "newFileFromScan"));
                var result = string.Empty;

                // Попытка получить файл через Сканер.
                try
                {
                    // An empty return is turned into an exception so it follows the path of other
                    // scanner failures: logged and reported as "usrErrFileScan". A
                    // FenreMexCallerException instead shows its own resource code without logging.
                    result = BaseView.WindowManager.FenreMexCaller.ScanFile(ParentForm, scanFileName);
                    if (string.IsNullOrEmpty(result))
                    {
                        throw new Exception("usrErrGetFileFromScanner");
                    }
                }
                catch (FenreMexCallerException exception)
                {
                    ResourceMessageBox.ShowError(this, exception.GetResourceCode());
                    return;
                }
                catch (Exception exception)
                {
                    log.Error(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "usrErrFileScan"),
                        exception);
                    ResourceMessageBox.ShowError(this, "usrErrFileScan");
                    return;
                }

                // The scanner call can outlast the view. If the view has been disposed by now, the
                // result is dropped.
                if (IsDisposed)
                {
                    return;
                }

                // Проверка на адекватность.
                if (result.Equals(scanFileName))
                {
                    ResourceMessageBox.ShowError(this, "usrErrFileScan");
                    return;
                }

                // Only a path that is non-empty and differs from scanFileName reaches this point,
                // and that file is added to the document.
                var opResult = doc.AddFile(result) as OperationResult;

                if (!DocumentFileHelper.ShowOperationResult(this, opResult))
                {// Пользователю не понравился результат - удалим файл.
                    // The scanned file is removed from disk only when the result is rejected; on
                    // success it stays where the scanner put it.
                    File.Delete(result);
                    return;
                }

                var name = opResult.GetResult<StringBuilder>();
                if (name != null)
                {
                    ResourceMessageBox.ShowErrorFormat(this, "errFileAdd",
                        string.Join(", ", new object[] { name }));
                }

            }
            catch (Exception exception)
            {
                log.Error("Ошибка при попытке добавить к документу файл со сканера :", exception);
            }
        }

        /// <summary>
        /// Same flow as adding files, except that the dialog starts in the remembered template
        /// folder. When that folder does not exist, the user is asked up front whether to remember
        /// a new one. Only after a Yes, and with at least one created file, is the folder of the
        /// first selected file saved as the new template folder and reported.
        /// </summary>
        private void BarButtonAttachedFilesAddTemplateItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var doc = SelectedObject as IDocument;
                var docShortcut = SelectedObject as DocumentShortcut;
                if (docShortcut != null)
                {
                    doc = docShortcut.ReferencedDocument;
                }

                if (doc == null)
                {
                    log.Warn("Невозможно добавить к документу файлы из шаблонов: выделенный объект не является документом");
                    return;
                }

                var hasSelectedTemplateDir = false;

                var initialDir = DocumentFileHelper.TemplateDir;
                // With an existing template folder, hasSelectedTemplateDir stays false, so this
                // method never overwrites the stored folder.
                if (!Directory.Exists(initialDir))
                {
                    hasSelectedTemplateDir = ResourceMessageBox.ShowQuestion(this, "qstSaveTemlateDirectory") ==
                                            DialogResult.Yes;
                }


                using (var dlgOpenFile = DocumentFileHelper.CreateOpenFileDialogWithFilter(initialDir, this))
                {
                    if (dlgOpenFile.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    var opResult = doc.AddFiles(dlgOpenFile.FileNames) as OperationResult;

                    if (!DocumentFileHelper.ShowOperationResult(this, opResult))
                    {
                        return;
                    }

                    var name = opResult.GetResult<StringBuilder>();
                    if (name != null)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFileAdd",
                           string.Join(", ", new object[] { name }));
                    }

                    // The List<string> in the result is read as the created files. A null or empty
                    // list skips saving the folder, even after a Yes.
                    var createdFiles = opResult.GetResult<List<string>>();
                    if (createdFiles != null && createdFiles.Any())
                    {

                        if (hasSelectedTemplateDir)
                        {
                            // For example, selecting D:\Tpl\a.docx stores D:\Tpl as the template
                            // folder.
                            var templateDocsDir = Path.GetDirectoryName(dlgOpenFile.FileName);
                            DocumentFileHelper.TemplateDir = templateDocsDir;
                            ResourceMessageBox.ShowInfoFormat(this, "infoSaveTemlateDirectory", templateDocsDir);
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                log.Error("Ошибка при попытке добавить к документу файлы из шаблонов :", exception);
            }
        }

        #endregion

        #endregion
        #region Interface implementation

        #region Бары

        /// <summary>
        /// Переход к первой записи
        /// </summary>
        private void ButtonFirst_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Each navigation button acts on the first visible control of grid, list view and
            // tree, in that order. The tree is used only when neither of the others is shown.
            if (grid.Visible)
            {
                if (grid.Grid.RowCount > 0)
                {
                    // Row handle 0 is the first row; GridSelectFocusedRow then makes it the only
                    // selected row.
                    grid.Grid.FocusedRowHandle = 0;
                    GridSelectFocusedRow();
                }

                return;
            }
            if (listView.Visible)
            {
                if (listView.Items.Count > 0)
                {
                    // In the list view only the focus moves; the selection is not changed.
                    listView.FocusedItem = listView.Items[0];
                }

                
                return;
            }


            tree.Tree.MoveFirst();
        }
        /// <summary>
        /// Переход к предыдущей записи
        /// </summary>
        private void ButtonPrevious_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (grid.Visible)
            {
                // The FocusedRowHandle > 0 guard stops at the first row, so a press on row 0 does
                // nothing.
                if (grid.Grid.RowCount > 0 && grid.Grid.FocusedRowHandle > 0)
                {
                    grid.Grid.FocusedRowHandle--;
                    GridSelectFocusedRow();
                }

                return;
            }

            if (listView.Visible)
            {
                if (listView.FocusedItem != null && listView.FocusedItem.Index > 0)
                {
                    listView.FocusedItem = listView.Items[listView.FocusedItem.Index - 1];
                }

                return;
            }

            tree.Tree.MovePrev();
        }
        /// <summary>
        /// Переход к следующей записи
        /// </summary>
        private void ButtonNext_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (grid.Visible)
            {
                // With 5 rows the handle can move up to 4. At handle 4 the test 4 < 4 fails and
                // the press is ignored.
                if (grid.Grid.RowCount > 0 &&
                    grid.Grid.FocusedRowHandle < grid.Grid.RowCount - 1)
                {
                    grid.Grid.FocusedRowHandle++;
                    GridSelectFocusedRow();
                }

                return;
            }

            if (listView.Visible)
            {
                // A focused item is required; with none focused the list view does not move.
                if (listView.FocusedItem != null && listView.FocusedItem.Index < listView.Items.Count - 1)
                {
                    listView.FocusedItem = listView.Items[listView.FocusedItem.Index + 1];
                }

                return;
            }

            tree.Tree.MoveNext();
        }

        private void GridSelectFocusedRow()
        {
            // Clearing first collapses any multi-selection, so only the focused row stays
            // selected.
            grid.Grid.ClearSelection();
            grid.Grid.SelectRow(grid.Grid.FocusedRowHandle);
        }

        /// <summary>
        /// Переход к последней записи
        /// </summary>
        private void ButtonLast_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (grid.Visible)
            {
                if (grid.Grid.RowCount > 0)
                {
                    grid.Grid.FocusedRowHandle = grid.Grid.RowCount - 1;
                    GridSelectFocusedRow();
                }

                return;
            }
            if (listView.Visible)
            {
                // Jumps to the last item, but only when some item already has focus.
                if (listView.FocusedItem != null)
                {
                    listView.FocusedItem = listView.Items[listView.Items.Count - 1];
                }

                return;
            }

            tree.Tree.MoveLast();
        }

        #endregion

        private void RemoveTask()
        {
            // Passes the whole current selection to the window manager for removal, then calls
            // RefreshGrid for entity "TASK" with the IDs of those same items. A null FullSelection
            // does nothing.
            if (FullSelection == null)
                return;
            BaseView.WindowManager.RemoveTask(this, FullSelection);
            RefreshGrid("TASK", FullSelection.Select(i => i.ID).ToArray());
        }
        
        #endregion
    }

    #endregion
}
