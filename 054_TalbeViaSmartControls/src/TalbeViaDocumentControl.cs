/*
 * Lets the user pick a document through a selection dialog and shows that document's files in a
 * files table, with a shortcut menu to view, edit, save and inspect them. SetValue and the select
 * button both put the document's "Name" into the text box and hand the document to RefreshFiles,
 * which makes it the table's displayed object; CurrentDocument reads it back from there, so every
 * menu action and Value depend on that step. InitControlMenu needs the control to already sit on a
 * form, because it looks for the ribbon among that form's controls. Editing runs through
 * OpenSelectedFiles and then the FileEditFinished callback, which either releases locks or starts
 * an asynchronous check-in whose store handlers use _newVersion and _storeDocument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using log4net;
using TalbeVia.SmartControls.Extenders;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Security.Client;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls
{
    [TalbeViaVisualControl("SelectDocument")]
    [TalbeViaDisplayName("Выбор документа")]
    [TalbeViaCategory("Редактирование атрибутов")]
    [TalbeViaDescription("Элемент для выбора документа с возможностью отображения списка файлов")]
    [TypeConverter(typeof(ControlConverter))]
    [System.ComponentModel.PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    public partial class TalbeViaDocumentControl : TalbeViaBaseAttributeChoice
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private RibbonControlMenu _ribbonMenu;
        /// <summary>
        /// Version returned by FileHelper.CheckInFile in FileEditFinished; the store handlers
        /// remove it from the file when storing fails and then set it back to null.
        /// </summary>
        private FileVersion _newVersion;
        /// <summary>
        /// Document that was current when a check-in started; OnVersionStoreFinished marks it for
        /// reload and clears it, while OnVersionStoreCanceled only clears it.
        /// </summary>
        private Document _storeDocument;

        public TalbeViaDocumentControl()
        {
            InitializeComponent();
            // The text box's own buttons are hidden, so a document can only be chosen through
            // bTaskDocument.
            ldtbTaskDocument.HideButtons();

            // Activating an item in the table opens the selected files, for editing or for viewing
            // as DocumentFile.IsEditFileOnDoubleClick decides.
            filesTable1.ItemActivate += FilesDoubleClick;
        }

        public void InitControlMenu(IBarManagerSafe barManager)
        {
            // If no ribbon is found the bar items are not registered with one, but the popup menu
            // is still attached to the table below.
            var ribbon = FindRibbon();
            if (ribbon != null)
            {
                // BeginInit and EndInit wrap the item registration and the menu's Ribbon
                // assignment, so the ribbon takes them in as one batch.
                ribbon.BeginInit();
                ribbon.Items.AddRange(new BarItem[]
                {
                    barMenuFileView, barButtonFileViewBig, barButtonFileViewSmall, barButtonFileViewList, barButtonFileViewTable,
                    barButtonFileView, barButtonFileEdit, barButtonFileSaveAs, barButtonFileProperties, barButtonFileEDS,
                });

                ShortcutMenuOfFiles.Ribbon = ribbon;
                ribbon.EndInit();
            }

            filesTable1.SetPopupMenu(barManager, ShortcutMenuOfFiles);
            filesTable1.SetDisplayType();
        }

        public override AttributeValue Value
        {
            get
            {
                // Reads the document from the table rather than the text box; with no document
                // this gives ID 0 and a null caption.
                return new AttributeValue(CurrentDocument == null ? 0L : CurrentDocument.ID, GetDocumentCaption(CurrentDocument));
            }
            set
            {
                SetValue(value);
            }
        }

        public override IDataMember Attribute
        {
            get { return base.Attribute; }
            set
            {
                // The text box gets the attribute before the base class, so both hold the same
                // one.
                ldtbTaskDocument.Attribute = value;
                base.Attribute = value;
            }
        }

        protected override void SetValue(IList<AttributeValue> value, bool ignoreAvailableList)
        {
            // Only the first value is used, and only when its physical value is a long; an empty
            // list or any other type returns without changing what is shown.
            if (value.Any() == false || (value.First().PhysicalValue is long) == false)
                return;

            // For example, a first value of 42L loads document 42 with its basic attributes, puts
            // its Name in the text box and shows its files.
            long documentId = (long)value.First().PhysicalValue;
            var document = Document.GetDocumentById(documentId, GroupAttributes.BasicDocumentAttributes);
            // If no document is found, GetDocumentCaption gives null and RefreshFiles(null) leaves
            // the table empty.
            ldtbTaskDocument.ChangeSelectedId(documentId, GetDocumentCaption(document));
            RefreshFiles(document);
        }

        protected override void ChangeEditMode(bool edit)
        {
            // Only the select button follows edit mode; the file menu items are gated separately
            // in ShortcutMenuOfFiles_BeforePopup.
            bTaskDocument.Enabled = edit;
        }

        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            // Only IAttribute members of String or Integer type can be bound; every other data
            // member is refused.
            var attribute = attr as IAttribute;
            if (attribute == null)
                return false;
            return attribute.Type == DataTypes.String || attribute.Type == DataTypes.Integer;
        }

        private string GetDocumentCaption(Document document)
        {
            if (document == null)
                return null;
            // The caption is the document's "Name" attribute, or null when there is no document.
            return document.Attributes.GetString("Name");
        }

        private RibbonControlMenu FindRibbon()
        {
            var parentForm = FindForm();
            // Only the parent form's direct child controls are searched, and the first
            // RibbonControlMenu wins; null if there is none.
            return parentForm.Controls.Cast<Control>().FirstOrDefault(c => c is RibbonControlMenu) as RibbonControlMenu;
        }

        private void bTaskDocument_Click(object sender, EventArgs e)
        {
            using (var f = VisualControlsFactory.Factory.GetSelectDocumentForm(false, "TaskDocument"))
            {
                // The selection is applied only when the dialog ends with OK and the chosen object
                // is an IDocument; otherwise nothing changes.
                if (f.ShowDialogForeground(this) == DialogResult.OK && f.SelectedObject is IDocument)
                {
                    ldtbTaskDocument.ChangeSelectedId(
                        f.SelectedObject.ID,
                        ((IDocument)f.SelectedObject).Attributes.GetString("Name"));

                    RefreshFiles(f.SelectedObject);
                }
            }
        }

        private void FilesDoubleClick(object sender, EventArgs e)
        {
            OpenSelectedFiles(DocumentFile.IsEditFileOnDoubleClick);
        }

        private void barButtonFileProperties_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFileProperty();
        }

        private void barButtonFileEDS_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the same properties window as Properties, but on the "tabPageEDS" tab.
            OpenFilePropertyTabs("tabPageEDS");
        }

        private void barButtonFileSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Failures in SaveFilesAs, including save errors it logs and rethrows, end up
                // here.
                SaveFilesAs();
            }
            catch (TalbeVia.Security.Client.SecurityClientException ex)
            {
                // Security errors get their own display; any other exception is shown as a plain
                // message box with its text.
                SecurityHelper.ShowError(ex, this, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void barButtonViewMode_ItemClick(object sender, ItemClickEventArgs e)
        {
            // One handler serves all four view buttons and tells them apart by item Name, so those
            // names must match the cases in SetDisplayFilesType.
            SetDisplayFilesType(e.Item.Name);
        }

        private void barButtonFileView_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedFiles(false);
        }

        private void barButtonFileEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedFiles(true);
        }

        private void SaveFilesAs()
        {
            // With no document or no selection this returns without any message.
            if (CurrentDocument == null)
            {
                return;
            }

            var selectedDocuments = filesTable1.SelectedObjects;
            if (selectedDocuments == null || (selectedDocuments.Count < 1))
            {
                return;
            }

            // Without access rights an error is shown with the document's "DocumentNumber" and
            // nothing is saved.
            if (CurrentDocument.CheckAccessLevel() == false)
            {
                var number = CurrentDocument.Attributes.GetString("DocumentNumber");
                ResourceMessageBox.ShowErrorFormat(this, "errFileSaveWrongAccessLevel", number);
                return;
            }

            // Two or more selected files go to the factory's group save, which receives the
            // document and the items as IFileSource.
            if (selectedDocuments.Count > 1)
            {
                VisualControlsFactory.Factory.GroupSaveFilesInOS(this, CurrentDocument, selectedDocuments.Cast<IFileSource>());
                return;
            }

            // A single selected item that is not a DocumentFile is ignored.
            var file = selectedDocuments.First() as DocumentFile;
            if (file == null)
            {
                return;
            }

            var fileVersion = file.DefaultVersion;
            // The default version is loaded with the "ListItem" group when not Unchanged, so that
            // Extension and the OS file name are available below.
            if (fileVersion.State != ObjectState.Unchanged)
            {
                fileVersion.Load("ListItem");
            }
            var sfd = new SaveFileDialog();
            try
            {
                var extension = fileVersion.Extension;
                // For extension ".docx" this gives "<description> (*.docx)|*.docx", which is then
                // inserted into the "strSaveFilterTemplate" resource string.
                var fileType = string.Format("{0} (*{1})|*{1}", FileIconExtractor.GetDescription(extension), extension);
                sfd.Filter = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strSaveFilterTemplate"), fileType);
                sfd.FilterIndex = 1;
                // The dialog suggests the version's OS file name.
                sfd.FileName = fileVersion.GetFileNameInOS();

                if (sfd.ShowDialog(this) == DialogResult.OK)
                    try
                    {
                        fileVersion.Save(sfd.FileName);
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged with the target path and rethrown, so the menu
                        // handler shows it to the user.
                        log.ErrorFormat("Ошибка сохранения файла '{0}': \n\t{1}", sfd.FileName, ex.Message);
                        throw;
                    }
            }
            finally
            {
                // The dialog is disposed in finally, so this also happens when saving throws.
                sfd.Dispose();
            }
        }

        private void OpenFileProperty()
        {
            OpenFilePropertyTabs("tabPageGeneral");
        }

        private Document CurrentDocument
        {
            // Null when the table shows nothing or shows an object that is not a Document.
            get { return filesTable1.DisplayedObject as Document; }
        }

        /// <summary>
        /// Opens a properties window on the given tab for each selected file; the menu enables this
        /// only for a single selection, but the loop handles any count.
        /// </summary>
        private void OpenFilePropertyTabs(string tabName)
        {
            if (CurrentDocument == null)
            {
                return;
            }

            var selectedDocuments = filesTable1.SelectedObjects;
            if (selectedDocuments == null || (selectedDocuments.Count < 1))
            {
                return;
            }

            // Unlike SaveFilesAs, this access error is built from the "DocName" attribute.
            if (CurrentDocument.CheckAccessLevel() == false)
            {
                var resStr = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errFilePropertiesWrongAccessLevel");
                var docName = CurrentDocument.Attributes.GetString("DocName");
                var errText = string.Format(resStr, docName);
                ResourceMessageBox.ShowError(this, "errCaption", errText);
                return;
            }

            foreach (var selected in selectedDocuments)
            {
                // Selected items that are not IDocumentFile are skipped.
                var file = selected as IDocumentFile;
                if (file == null)
                {
                    continue;
                }
                if (file.State != ObjectState.Unchanged)
                {
                    // After loading, the file can still be in New state, which the next check
                    // handles.
                    file.Load("ListItem");
                }
                // A file still in New state is swapped for the document's actual copy. It is
                // skipped when there is no copy or the copy is new as well.
                if (file.State == ObjectState.New)
                {
                    var tmpFile = CurrentDocument.GetActualDocumentFile(file);
                    if (tmpFile == null || tmpFile.State == ObjectState.New)
                        continue;
                    file = tmpFile;
                }

                VisualControlsFactory.Factory.OpenPropertiesOnTab(file, tabName);
            }
        }

        /// <summary>
        /// Decides whether the file commands are enabled; with no document or no access rights it
        /// returns true without asking the data source.
        /// </summary>
        private bool SelectedDocumentExists()
        {
            if (CurrentDocument == null)
            {
                log.Debug("Нет документа");
                return true;
            }

            var id = CurrentDocument.ID;

            if (CurrentDocument.CheckAccessLevel() == false)
            {
                return true;
            }

            // Counts DOCUMENT objects whose ID equals the current document's ID; a count of 0
            // means it no longer exists.
            var entity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity("DOCUMENT");
            var attr = entity.GetAttribute("ID");
            var idConstraint = new AttributeConstraint(ConstraintOperations.Equal, attr, id, false, true);
            return SessionContext.CurrentContext.DataSource.GetObjectsCount("DOCUMENT", ConstraintSaver.ConstraintSave(idConstraint)) != 0;
        }

        private void ShortcutMenuOfFiles_BeforePopup(object sender, CancelEventArgs e)
        {
            // Recomputes every menu item's Enabled state each time the menu opens, from the
            // selection and the document's state at that moment.
            var fileList = filesTable1;
            var documentDeleted = false;
            var documentExists = true;
            if (CurrentDocument != null)
            {
                documentDeleted = CurrentDocument.IsLogicalDeleted;
                // The database is queried only when a document is shown; otherwise the document
                // counts as existing and not deleted.
                documentExists = SelectedDocumentExists();
            }

            var selectedCount = fileList.SelectedCount;

            // EDS needs exactly one file and a document not logically deleted; Properties needs
            // exactly one file; View, Edit and Save As accept any number above zero.
            barButtonFileEDS.Enabled = documentExists && (selectedCount == 1) && !documentDeleted;
            barButtonFileView.Enabled = documentExists && (selectedCount > 0);
            barButtonFileEdit.Enabled = documentExists && (selectedCount > 0);
            // For example, with two files selected in an existing document, View, Edit and Save As
            // are enabled while Properties and EDS are disabled.
            barButtonFileProperties.Enabled = documentExists && (selectedCount == 1);
            barButtonFileSaveAs.Enabled = documentExists && (selectedCount > 0);

            // The view submenu is available whenever a document is shown, and each mode button is
            // disabled while its mode is already active.
            barMenuFileView.Enabled = (filesTable1.DisplayedObject != null);
            barButtonFileViewBig.Enabled = (filesTable1.CurDisplayType != FilesTable.DisplayFilesType.LargeIcons);
            barButtonFileViewSmall.Enabled = (filesTable1.CurDisplayType != FilesTable.DisplayFilesType.SmallIcons);
            barButtonFileViewList.Enabled = (filesTable1.CurDisplayType != FilesTable.DisplayFilesType.FilesList);
            barButtonFileViewTable.Enabled = (filesTable1.CurDisplayType != FilesTable.DisplayFilesType.FilesTable);
        }

        private void SetDisplayFilesType(string filesTableView)
        {
            FilesTable.DisplayFilesType fileListType;
            // Maps a designer item Name to a display type; any other name returns and leaves the
            // view unchanged.
            switch (filesTableView)
            {
                case "barButtonFileViewBig":
                    fileListType = FilesTable.DisplayFilesType.LargeIcons;
                    break;
                case "barButtonFileViewSmall":
                    fileListType = FilesTable.DisplayFilesType.SmallIcons;
                    break;
                case "barButtonFileViewList":
                    fileListType = FilesTable.DisplayFilesType.FilesList;
                    break;
                case "barButtonFileViewTable":
                    fileListType = FilesTable.DisplayFilesType.FilesTable;
                    break;
                default:
                    return;
            }
            ShowFileList(fileListType);
        }

        private void ShowFileList(FilesTable.DisplayFilesType fileListType)
        {
            filesTable1.SetDisplayType(fileListType);
            // Refresh repaints the table after its display type changes.
            filesTable1.Refresh();
        }

        private void OpenSelectedFiles(bool editMode)
        {
            log.Debug("метод OpenSelectedFiles, вход");

            // With no selection this returns early and only writes a debug log.
            if ((filesTable1.SelectedObjects == null) || (filesTable1.SelectedObjects.Count < 1))
            {
                log.Debug("метод OpenSelectedFiles, нет выбранных файлов, выход");
                return;
            }

            IList<DocumentFile> files = new List<DocumentFile>();

            foreach (var obj in filesTable1.SelectedObjects)
            {
                // Each selected DocumentFile is loaded with the FileVersionDocumentList group;
                // other selected items are dropped.
                if (obj is DocumentFile)
                {
                    ((DocumentFile)obj).LoadGeneric(GroupAttributes.FileVersionDocumentList);
                    files.Add((DocumentFile)obj);
                }
            }

            if (files.Count < 1 || CurrentDocument == null)
            {
                return;
            }

            #region Проверка установлена ли новая версия

            // Only the first file is used, and only for the name in the access error.
            var file = files.First();

            if (CurrentDocument.CheckAccessLevel() == false)
            {
                var resStr = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errWrongAccessLevel");
                var fileName = file.Attributes.GetString("DocName");
                var errText = string.Format(resStr, fileName);
                ResourceMessageBox.ShowError(
                    this,
                    TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCaption"),
                    errText);
                return;
            }

            // The default version of each file is checked against the document; the list returned
            // is what gets opened, and an empty list stops here.
            var newFileVersions =
                CurrentDocument.CheckNewFileVersions(new WindowInfo(this), files.Select<DocumentFile, IFileSource>(f => f.DefaultVersion).ToList(), false);

            if (newFileVersions.Count < 1)
            {
                log.Debug("метод OpenSelectedFiles, нет выбранных файлов, выход");
                return;
            }

            #endregion Проверка установлена ли новая версия

            // Opening goes through DocumentFile.OpenSelectedFiles, which is given FileEditFinished
            // for when a file is done and DispProblems for showing problems.
            DocumentFile.OpenSelectedFiles(
                FindForm(),
                newFileVersions,
                filesTable1.DisplayedObject as Document,
                FileEditFinished,
                DispProblems,
                BusinessLayerContextProvider.BusinessContext.Application.ProcessAdapterFactory,
                editMode);

            log.Debug("метод OpenFiles, выход");
        }

        private DialogResult DispProblems(OperationResult operationResult)
        {
            // Shows operation problems with this control as the owner window and returns the
            // user's dialog choice.
            return operationResult.DisplayProblems(this);
        }

        /// <summary>
        /// Called when an opened file is done; file is either a DocumentFile or a FileVersion, and
        /// modified decides between releasing locks and checking a new version in.
        /// </summary>
        private void FileEditFinished(IFileSource file, string path, bool modified, bool processExited, Exception exception)
        {
            try
            {
                #region Ошибка при запуске

                // A start-up error is logged with the model key, shown with the full name, and
                // ends the callback.
                if (exception != null)
                {
                    log.Error(String.Format("Ошибка при запуске файла {0}", file.ModelKey), exception);
                    ResourceMessageBox.ShowError(this, String.Format("Ошибка при запуске файла {0}", file.FullName));
                    return;
                }

                #endregion

                DocumentFile documentFile = file as DocumentFile;
                bool isFileVersion = false;
                if (documentFile == null && file is FileVersion)
                {
                    // For a version, its "FILE" reference supplies the owning document file, and
                    // isFileVersion records that case.
                    documentFile = ((FileVersion)file).GetReference("FILE") as DocumentFile;
                    isFileVersion = true;
                }

                if (documentFile == null)
                {
                    log.Error("FileEditFinished: ни файл, ни версия, documentFile == null");
                    return;
                }

                // The edit flag is cleared on every path past this point, whether or not the file
                // changed.
                documentFile.OpenedForEditing = false;
                if (modified == false)
                {
                    // Locks are released and the file reloaded unless it is new and so was never
                    // locked on the server.
                    if (documentFile.State != ObjectState.New)
                    {
                        if (isFileVersion)
                        {
                            var version = file as FileVersion;
                            if (version != null)
                            {
                                // An edited version is unlocked before its file.
                                version.UnlockObject();
                            }
                        }

                        documentFile.UnlockObject();
                        // After unlocking, the file is reloaded with the "List" group, its
                        // "REMEDITVERSION" edit path is reset, its lock status refreshed and the
                        // table repainted.
                        documentFile.Load("List");
                        documentFile.ResetEditPath("REMEDITVERSION");
                        documentFile.UpdateLockStatus();
                        filesTable1.Refresh();
                    }
                    return;
                }

                // Stays true unless a version was edited whose MajorVersion differs from the
                // default version's; for example default major 3 and edited major 2 gives false.
                bool noMajorVersion = true;
                if (isFileVersion && ((documentFile.DefaultVersion.MajorVersion) != ((FileVersion)file).MajorVersion))
                {
                    noMajorVersion = false;
                }

                // The document is captured before check-in so OnVersionStoreFinished can mark it
                // for reload even if the table shows something else by then.
                _storeDocument = CurrentDocument;
                // The check-in is given both store handlers; each of them detaches itself from the
                // async result's Finished and Canceled events.
                _newVersion = FileHelper.CheckInFile(new WindowInfo(this), documentFile, path, noMajorVersion, false,
                                                    OnVersionStoreFinished, OnVersionStoreCanceled);
                // The file lock is released only when the current user holds it, and then the file
                // is reloaded as in the unmodified case.
                if (documentFile.IsMyLock)
                {
                    documentFile.UnlockObject();
                }
                documentFile.Load("List");
                documentFile.ResetEditPath("REMEDITVERSION");
                documentFile.UpdateLockStatus();
            }
            catch (SecurityClientException ex)
            {
                // Both error branches log the model key; security errors go to SecurityHelper, all
                // others show a generic launch error.
                log.Error(String.Format("Ошибка при обновлении файла {0}", file.ModelKey), ex);
                SecurityHelper.ShowError(ex, this, null);
            }
            catch (System.Exception ex)
            {
                log.Error(String.Format("Ошибка при обновлении файла {0}", file.ModelKey), ex);
                ResourceMessageBox.ShowError(this, String.Format("Ошибка при запуске файла {0}", file.FullName));
            }
        }

        private void OnVersionStoreFinished(object sender, AsyncEventArgs e)
        {
            // The result's target must be a DocumentFile; otherwise the handler returns before any
            // cleanup.
            if (e.AsyncResult == null)
                return;
            var documentFile = e.AsyncResult.Target as DocumentFile;
            if (documentFile == null)
                return;
            if (documentFile.EndStore(e.AsyncResult) != StoreResult.Succeed)
            {
                // A failed store shows "errFileStore" and removes the new version from the file.
                ResourceMessageBox.ShowError(this, "errFileStore");
                //Если версия ещё не сохранена, убиваем её
                if (_newVersion != null)
                    documentFile.RemoveObject(_newVersion);
            }

            if (_newVersion != null)
                _newVersion.Attributes.AcceptChanges();
            _newVersion = null;

            e.AsyncResult.Finished -= OnVersionStoreFinished;
            e.AsyncResult.Canceled -= OnVersionStoreCanceled;

            var document = _storeDocument;
            _storeDocument = null;
            if (document != null)
            {
                // NeedsReload is set inside BeginUpdate and EndUpdate on the document captured in
                // FileEditFinished.
                document.BeginUpdate();
                document.NeedsReload = true;
                document.EndUpdate();
            }
        }

        private void OnVersionStoreCanceled(object sender, AsyncEventArgs e)
        {
            if (e.AsyncResult == null)
                return;
            var documentFile = e.AsyncResult.Target as DocumentFile;
            if (documentFile == null)
                return;
            if (documentFile.EndStore(e.AsyncResult) != StoreResult.Succeed)
            {
                // Unlike the finished handler, a failure here shows a lock-specific message when
                // the cause is a LockException.
                DisplayAsyncResultError(e.AsyncResult, this);
                //Если версия ещё не сохранена, убиваем её
                if (_newVersion != null)
                    documentFile.RemoveObject(_newVersion);
            }

            _newVersion = null;
            // The stored document is dropped without being marked for reload.
            _storeDocument = null;

            e.AsyncResult.Finished -= OnVersionStoreFinished;
            e.AsyncResult.Canceled -= OnVersionStoreCanceled;
        }

        private static Exception GetExceptionFromAsyncResult(IAsyncResultEx asyncResultEx)
        {
            // Returns the first error's exception, or null when the result, its error list or that
            // list's items are missing.
            if (asyncResultEx == null)
                return null;
            if (asyncResultEx.Errors == null)
                return null;
            if (asyncResultEx.Errors.Length <= 0)
                return null;
            return asyncResultEx.Errors[0].Error;
        }

        private static bool IsLockFault(Exception exception)
        {
            if (exception == null)
                return false;
            // A null exception is never a lock fault; otherwise only the LockException type
            // counts.
            return exception is LockException;
        }


        /// <summary>
        /// Returns true only for a lock error, after showing the entity name, object ID and lock
        /// owner's user name; other errors show "errFileStore" and return false, and no error
        /// returns false with no message.
        /// </summary>
        private bool DisplayAsyncResultError(IAsyncResultEx asyncResultEx, IWin32Window owner)
        {
            Exception exception = GetExceptionFromAsyncResult(asyncResultEx);
            if (exception == null)
                return false;
            if (IsLockFault(exception))
            {
                var lockError = exception as LockException;
                if (lockError != null)
                    ResourceMessageBox.ShowErrorFormat(owner, "errUnableToEditUnlockedFile", lockError.EntityName, lockError.ObjectID,
                                                    CurrentUser.GetUserNameById((int)lockError.UserID));
                return true;
            }

            ResourceMessageBox.ShowError(owner, "errFileStore");
            return false;
        }

        private void RefreshFiles(IDocumentViewDocument viewDocument)
        {
            var document = viewDocument as Document;
            // A Document that is not Unchanged is first loaded with the Default group and "FILES",
            // so the table has files to show.
            if (document != null && document.State != ObjectState.Unchanged)
                document.LoadGeneric(GroupAttributes.Default, "FILES");

            // Setting null first means that showing the same document again still goes through a
            // change of displayed object.
            filesTable1.DisplayedObject = null;
            filesTable1.DisplayedObject = viewDocument;
        }
    }
}
