/*
 * Shows a document's files in a small-icon ListView and lets the user open, edit, save and inspect
 * the selected files. Setting DisplayedObject fills the list through FillListFiles, and each
 * item's Tag keeps the row's Guid. GetFileFromTag turns that Guid back into a file business object
 * for the open, save and properties actions. Opening hands FileEditFinished to
 * DocumentFile.OpenSelectedFiles as its callback; that method unlocks or checks in the file and
 * gets the store outcome through OnVersionStoreFinished and OnVersionStoreCanceled. Selection
 * changes reach ItemSelectionChanged through a delayed keyed action, which two flags can suppress.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.FlexibleCard.Loader.Managers.BricksManager;
using TalbeVia.SmartControls.Extenders;
using DevExpress.LookAndFeel;
using TalbeVia.Client.CommonInterface;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Список файлов документа.
    /// </summary>
    public sealed class FilesList : BaseView
    {
        /// <summary>
        /// Список файлов.
        /// </summary>
        public System.Windows.Forms.ListView ListViewFiles;
        /// <summary>
        /// Требуемый для дизайнера.
        /// </summary>
        private readonly System.ComponentModel.Container _components = null;

        /// <summary>
        /// The only column. ListView.Clear in FillListFiles removes columns as well as items, so
        /// ResizeFilesList adds this header back when the column collection is empty.
        /// </summary>
        private ColumnHeader _colHeaderName;
        /// <summary>
        /// Set to true by OpenFocusedFiles just before it opens the collected files, and reset in
        /// its finally block. While it is true, FireItemSelectionChanged raises nothing.
        /// </summary>
        private bool _openFileActionEnabled;
        /// <summary>
        /// Wait before the selection event fires. It is read once in the constructor from the
        /// DelayedShowPreview app setting, with 300 ms passed as the fallback.
        /// </summary>
        private TimeSpan delayShowPreview;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public FilesList()
        {
            // Требуется для поддержки конструктора форм в Windows
            InitializeComponent();

            // Ассоциируем иконки 
            ListViewFiles.SmallImageList = ImageManager.Instance.SmallImageList;

            // Добавляем обработчики событий
            ListViewFiles.ItemActivate += FilesActivate;
            // The focus handlers forward to this control's FileGotFocus and FileLostFocus events.
            // The lost-focus handler also clears the selection.
            ListViewFiles.GotFocus += FilesGotFocus;
            ListViewFiles.LostFocus += FilesLostFocus;
            // Selection changes pass through the delayed keyed action before ItemSelectionChanged
            // is raised.
            ListViewFiles.ItemSelectionChanged += ListViewFiles_ItemSelectionChanged;

            // Colors are applied now for the current skin and again on each skin style change.
            SetSkinBackColor();
            // UserLookAndFeel.Default holds this handler, so it keeps a reference to the control
            // until Dispose detaches it.
            UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
            delayShowPreview = TimeSpan.FromMilliseconds(ConfigurationHelper.GetAppSettingsInt("DelayedShowPreview", 300));
        }

        /// <summary>
        /// Освобождает ресурсы: удаляет обработчики событий.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Event detaching runs only on explicit disposal, when the child ListView is still
            // valid.
            if (disposing)
            {
                if (_components != null)
                    _components.Dispose();

                // удаляем обработчики событий
                ListViewFiles.ItemActivate -= FilesActivate;
                ListViewFiles.GotFocus -= FilesGotFocus;
                ListViewFiles.LostFocus -= FilesLostFocus;
                ListViewFiles.ItemSelectionChanged -= ListViewFiles_ItemSelectionChanged;
                // Clearing the public events drops every outside subscriber, so a disposed control
                // raises nothing.
                FileGotFocus = null;
                FileLostFocus = null;
                ItemSelectionChanged = null;
            }
            // The global style subscription is removed even when disposing is false, so the shared
            // Default instance does not keep a finalized control.
            UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Метод поддержки - не изменяется содержимым метода в редакторе.
        /// </summary>
        private void InitializeComponent()
        {
            this.ListViewFiles = new System.Windows.Forms.ListView();
            this._colHeaderName = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listViewFiles
            // 
            this.ListViewFiles.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.ListViewFiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ListViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._colHeaderName});
            this.ListViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewFiles.FullRowSelect = true;
            this.ListViewFiles.GridLines = true;
            this.ListViewFiles.HideSelection = false;
            this.ListViewFiles.LabelWrap = false;
            this.ListViewFiles.Location = new System.Drawing.Point(0, 0);
            this.ListViewFiles.Name = "ListViewFiles";
            this.ListViewFiles.Scrollable = false;
            this.ListViewFiles.Size = new System.Drawing.Size(272, 32);
            this.ListViewFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.ListViewFiles.TabIndex = 13;
            this.ListViewFiles.UseCompatibleStateImageBehavior = false;
            this.ListViewFiles.View = System.Windows.Forms.View.SmallIcon;
            // 
            // FilesList
            // 
            this.Controls.Add(this.ListViewFiles);
            this.Name = "FilesList";
            this.Size = new System.Drawing.Size(272, 32);
            this.ResumeLayout(false);
        }

        #region rec props

        /// <summary>
        /// Владелец документа со списком файлов
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRuntimeDocument DocumentFilesOwner { get; set; }

        /// <summary>
        /// Инструкция
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Instruction Instruction { get; set; }
        #endregion

        #region IRichDataControl Members

        /// <summary>
        /// Заполняет список файлов из определенной таблицы.
        /// fileChanges - в таблице должны быть следующие столбцы:
        /// 1. ID - айдишник (Guid)
        /// 2. FileExtension - расширение (String)
        /// 3. FileName - имя файла (String)
        /// </summary>
        public void FillListFiles(System.Data.DataTable dataTable, string entityName)
        {
            // Rebuilds the list from scratch: every existing item and column is removed and one
            // item is added per row.
            log.Debug("FillListFiles");

            // Stored for GetFileFromTag, which needs the entity name to fetch an object from a
            // Guid tag.
            FileEntityName = entityName;
            // BeginUpdate/EndUpdate wrap the rebuild so the list redraws once rather than once per
            // added item.
            ListViewFiles.BeginUpdate();
            // Clear also drops _colHeaderName; ResizeFilesList adds it back.
            ListViewFiles.Clear();
            // A null table leaves the list empty.
            if (dataTable != null)
            {
                // Rows are read from a copy, so the loop does not enumerate the caller's table.
                System.Data.DataTable readonlyTable = dataTable.Copy();
                foreach (System.Data.DataRow dr in readonlyTable.Rows)
                {
                    // Columns named Extension and Name are used when present; otherwise
                    // FileExtension and FileName are read.
                    String ext = dr.Table.Columns.Contains("Extension") ? dr.AsString("Extension") : dr.AsString("FileExtension");
                    String fileName = dr.Table.Columns.Contains("Name") ? dr.AsString("Name") : dr.AsString("FileName");
                    if (!string.IsNullOrEmpty(ext))
                    {
                        // For example, name "report" with extension "DOCX" gives "report.docx". An
                        // empty or null extension leaves the name unchanged.
                        fileName = String.Concat(fileName, '.', ext.ToLower());
                    }
                    DocumentFile docFile = null;
                    FileVersion version = null;
                    // Looks the row's ID up in DisplayedObject, which must therefore already be
                    // set and be an IRuntimeObjectList.
                    IBusinessObject lvCurObject = CommonUtils.Cast<IRuntimeObjectList>(DisplayedObject)[(CompoundKey)dr.AsGuid("ID")];
                    if (lvCurObject is DocumentFile)
                    {
                        docFile = (DocumentFile)lvCurObject;
                    }
                    else if (lvCurObject is FileVersion)
                    {
                        version = (FileVersion)lvCurObject;
                        // For a version, the parent document file supplies the access check.
                        docFile = version.GetParentFile(GroupAttributes.DefaultFileVersionLoad);
                    }
                    else
                    {
                        // With an unknown object, docFile stays null, so hasRights stays true and
                        // the normal extension icon is used.
                        log.Warn("Неизвестный тип. Строка данных из таблицы файлов не является ни DocumentFile, ни FileVersion.");
                    }

                    // Read access is checked against the currently logged-in user.
                    Guid curUserUID = ((IObjectManager)ObjectManager.Instance).CurrentUser.UID;
                    bool hasRights = true;
                    if (docFile != null)
                    {
                        // Only AccessState.Granted counts as readable. Any other state shows the
                        // denied icon.
                        hasRights = docFile.GetReadAccessState(curUserUID) == AccessState.Granted;
                    }

                    ListViewItem item;
                    if (!hasRights)
                    {
                        // Items the user cannot read still appear, but with the denied icon.
                        item = ListViewFiles.Items.Add(fileName, ImageManager.Instance["FormsGroup", "FileDenied2"]);
                    }
                    else
                    {
                        // The icon is looked up by the extension as read, not lowercased.
                        item = ListViewFiles.Items.Add(fileName, ImageManager.Instance["FileGroup", ext]);
                    }
                    // The Tag is the row's Guid, which GetFileFromTag resolves through its Guid
                    // branch.
                    item.Tag = dr.AsGuid("ID");
                }
            }
            // The designer sets ascending sorting, so items end up ordered by their text, not by
            // row order.
            ListViewFiles.EndUpdate();
            log.Debug("FillListFiles, return");
        }

        /// <summary>
        /// Ресайзит список файлов в зависимости от количества, размера и расположения файлов.
        /// </summary>
        public void ResizeFilesList(int maxHeight)
        {
            // Finds the length in characters of the longest item text.
            int maxItemNameLen = 0;
            int i;
            for (i = 0; i < ListViewFiles.Items.Count; i++)
            {
                if (ListViewFiles.Items[i].Text.Length > maxItemNameLen)
                    maxItemNameLen = ListViewFiles.Items[i].Text.Length;
            }
            // With no items, or only empty names, the column width is left as it was.
            if (maxItemNameLen != 0)
            {
                // After FillListFiles calls Clear, no column remains, so the header is added back
                // before its width is set.
                if(ListViewFiles.Columns.Count == 0)
                    ListViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
                        {
                            _colHeaderName
                        });
                // Allows 8 pixels per character. For example, a 20-character name gives a
                // 160-pixel column.
                ListViewFiles.Columns[0].Width = maxItemNameLen * 8;
            }

            // maxHeight works as a minimum. It only grows to the bottom edge of the lowest item.
            int dif = 0;
            for (i = 0; i < ListViewFiles.Items.Count; i++)
            {
                Rectangle r = ListViewFiles.GetItemRect(i);
                // For example, an item at Y=40 with height 16 ends at 56. With maxHeight 32, the
                // height becomes 56.
                dif = r.Height + r.Y;
                if (maxHeight < dif)
                {
                    maxHeight = dif;
                }
            }

            // The list and the control are given the same height, because scrolling is turned off
            // in the designer.
            ListViewFiles.Height = maxHeight;
            Height = maxHeight;
        }

        /// <summary>
        /// Возвращает true, если число файлов отлично от нуля.
        /// </summary>
        public bool IsNotEmpty()
        {
            // Counts all items, whether or not they are selected.
            return ListViewFiles.Items.Count > 0;
        }

        /// <summary>
        /// Возвращает true, если в списке есть хотя бы один выбранный файл
        /// </summary>
        public bool HasSelectedFiles
        {
            get
            {
                return ListViewFiles.SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// Entity name of the listed objects, taken from the list's ItemObjectType when
        /// DisplayedObject is set.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FileEntityName { get; set; }

        /// <summary>
        /// Количество выбранных файлов
        /// </summary>
        public int SelectedFilesCount
        {
            get
            {
                return ListViewFiles.SelectedItems.Count;
            }
        }

        /// <summary>
        /// Возвращает список выбранных файлов
        /// </summary>        
        public System.Collections.Generic.List<IFileSource> GetSelectedFiles()
        {
            // Items whose Tag is null or cannot be resolved are skipped. With no selection, an
            // empty list is returned.
            var result = new System.Collections.Generic.List<IFileSource>();

            if (!HasSelectedFiles)
                return result;

            foreach (ListViewItem item in ListViewFiles.SelectedItems)
            {
                if (item.Tag != null)
                {
                    IFileSource file = GetFileFromTag(item.Tag);

                    if (file != null)
                        result.Add(file);
                }
            }

            return result;
        }

        /// <summary>
        /// Открывает выбранные файлы для просмотра
        /// </summary>
        public void OpenFocusedFiles(bool editMode)
        {
            // Any exception while collecting or opening is shown in a message box, and the finally
            // block clears _openFileActionEnabled.
            try
            {
                if (!HasSelectedFiles)
                    return;

                System.Collections.Generic.IList<IFileSource> files = new System.Collections.Generic.List<IFileSource>();

                foreach (ListViewItem item in ListViewFiles.SelectedItems)
                {
                    if (item.Tag != null)
                    {
                        IFileSource file = GetFileFromTag(item.Tag);

                        if (file != null)
                        {
                            // The owner's access level is reloaded and checked once for each
                            // selected file. A failure shows an error naming that file's DocName
                            // and leaves the file out.
                            if (!CheckAccessLevel((Document)DocumentFilesOwner))
                            {
                                string ss = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errWrongAccessLevel");
                                string se = string.Format(ss, ((IBusinessObject)file).Attributes.GetString("DocName"));
                                string cap = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCaption");
                                ResourceMessageBox.ShowError(this, cap, se);
                            }
                            else
                            {
                                files.Add(file);
                            }
                        }
                    }
                }

                // When no file passes the checks, nothing opens. The finally block still runs.
                if (files.Count < 1)
                {
                    log.Debug("метод OpenFocusedFiles, нет выбранных файлов, выход");
                    return;
                }

                // Turning this on stops selection changes during opening from raising
                // ItemSelectionChanged.
                _openFileActionEnabled = true;

                // When an Instruction is set, the owner document's CheckNewFileVersions result
                // replaces the file list. The instruction's IsReport flag is passed to it.
                if (Instruction != null)
                {
                    Document doc = CommonUtils.Cast<Document>(DocumentFilesOwner);
                    files = doc.CheckNewFileVersions(new WindowInfo(this), files, Instruction.IsReport);
                }

                // FileEditFinished runs when editing ends, and DispProblems shows operation
                // problems. editMode selects edit or view.
                DocumentFile.OpenSelectedFiles(FindForm(),
                  files, DocumentFilesOwner,
                  FileEditFinished,
                  DispProblems,
                  BusinessLayerContextProvider.BusinessContext.Application.ProcessAdapterFactory, editMode);
            }
            catch (Exception exc)
            {
                ResourceMessageBox.ShowError(this, exc.Message);
            }
            finally
            {
                _openFileActionEnabled = false;
            }
        }

        /// <summary>
        /// Reloads the AccessLevel group, then treats only the Deleted state as a failure. The cast
        /// throws if the owner is not a Document; OpenFocusedFiles catches that.
        /// </summary>
        private bool CheckAccessLevel(Document document)
        {
            document.LoadGeneric(GroupAttributes.AccessLevel);
            if (document.State == ObjectState.Deleted)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adapts OperationResult.DisplayProblems to the callback signature OpenSelectedFiles
        /// expects, with this control as owner.
        /// </summary>
        private System.Windows.Forms.DialogResult DispProblems(OperationResult operationResult)
        {
            return operationResult.DisplayProblems(this);
        }

        /// <summary>
        /// Called when an opened file's editor finishes. If the file is unchanged, it releases the
        /// locks; if it changed, it checks the file in.
        /// </summary>
        private void FileEditFinished(IFileSource file, string path, bool modified, bool processExited, Exception exception)
        {
            try
            {
                // A launch error is logged and shown, and no unlock or check-in follows.
                if (exception != null)
                {
                    log.Error("Ошибка при запуске файла " + file.ModelKey, exception);
                    ResourceMessageBox.ShowError(this, "Ошибка при запуске файла " + file.FullName);
                    return;
                }

                // Определим родительский документ.
                DocumentFile documentFile = file as DocumentFile;
                // isReg is true when file is not a DocumentFile. The cast below then requires a
                // FileVersion and throws otherwise, which the outer catch reports.
                bool isReg = documentFile == null;
                if (isReg)
                {
                    var fileVersion = CommonUtils.Cast<FileVersion>(file);
                    // The parent file carries the lock and the edit state, so the steps below work
                    // on it.
                    documentFile = fileVersion.GetParentFile(GroupAttributes.AccessLevel);
                    if (documentFile == null)
                    {
                        log.Error("FileEditFinished: documentFile == null");
                        return;
                    }
                }

                // помечаем, что файл больше не редактируется:
                documentFile.OpenedForEditing = false;

                // For an unmodified file, cleanup runs unless the parent file is new and so was
                // never locked on the server.
                if (!modified)
                {
                    // Пометка файла на "изменялся" отсутствует
                    if (documentFile.State != ObjectState.New)
                    {
                        // И файл новый, то убираем лок и перезагружаем только версию и файл , чтобы не сбить нумерацию
                        if(isReg)
                        {
                            // For a version, the version's own lock is released before the parent
                            // file's.
                            FileVersion version = file as FileVersion;
                            if (version != null)
                            {
                                version.UnlockObject();
                            }
                        }
                        // unlock
                        documentFile.UnlockObject();
                        // Reloading the List group, resetting the REMEDITVERSION edit path and
                        // refreshing the lock status bring the parent back to an unlocked, current
                        // view.
                        documentFile.Load("List");

                        documentFile.ResetEditPath("REMEDITVERSION");
                        documentFile.UpdateLockStatus();
                        
                        this.Refresh();
                    }
                    
                    // An unmodified file never reaches check-in, whether or not cleanup ran.
                    return;
                }

                // checkBox stays true for a document file. For a version, it becomes false when
                // its major version differs from the parent's default version. For example,
                // default 3 and edited 2 give false.
                bool checkBox = true;
                if (isReg && documentFile.DefaultVersion.MajorVersion != ((FileVersion)file).MajorVersion)
                {
                    checkBox = false;
                }
                // Stores the edited file from path. The two callbacks receive the asynchronous
                // store outcome.
                FileHelper.CheckInFile(new WindowInfo(this), documentFile, path, checkBox, false, OnVersionStoreFinished, OnVersionStoreCanceled);

                // сначала чекинимся, а потом отменяем блокировку
                if (documentFile.IsMyLock)
                {
                    // The unlock happens only if the current user holds the lock.
                    documentFile.UnlockObject();
                }

                // Same reload and lock-status refresh as the unmodified path. After it, the
                // toolbar items are updated.
                documentFile.Load("List");
                documentFile.ResetEditPath("REMEDITVERSION");
                documentFile.UpdateLockStatus();
                UpdateBarItemsStatus();
            }
            catch (SecurityClientException exc)
            {
                log.Error("Ошибка при обновлении файла " + file.ModelKey, exc);
                SecurityHelper.ShowError(exc, this, null);
            }
            catch (Exception exc)
            {
                log.Error("Ошибка при обновлении файла " + file.ModelKey, exc);
                ResourceMessageBox.ShowError(this, "Ошибка при запуске файла " + file.FullName);
            }
        }

        /// <summary>
        /// Handles a finished store. It ignores a null result and targets that are not
        /// DocumentFile.
        /// </summary>
        private void OnVersionStoreFinished(object sender, AsyncEventArgs e)
        {
            if (e.AsyncResult == null)
                return;
            if (!(e.AsyncResult.Target is DocumentFile))
            {
                return;
            }
            DocumentFile df = e.AsyncResult.Target as DocumentFile;
            // A failed store shows errFileStore and removes NewVersion from the target file.
            if (df.EndStore(e.AsyncResult) != StoreResult.Succeed)
            {
                ResourceMessageBox.ShowError(this, "errFileStore");
                if (NewVersion != null)
                {
                    df.RemoveObject(NewVersion);
                }
            }
            // In both outcomes, a remaining NewVersion has its attribute changes accepted. Then
            // the property is cleared.
            if (NewVersion != null)
            {
                NewVersion.Attributes.AcceptChanges();
            }
            NewVersion = null;
            // The handler detaches itself, so a reused async result does not call it again.
            e.AsyncResult.Finished -= OnVersionStoreFinished;

            // Marks the owner list for reload. BeginUpdate/EndUpdate wrap the change.
            if (DocumentFilesOwner != null)
            {
                DocumentFilesOwner.BeginUpdate();
                ((IObjectList)DocumentFilesOwner).NeedsReload = true;
                DocumentFilesOwner.EndUpdate();
            }
        }

        /// <summary>
        /// Version object that both store callbacks remove from the target file when the store
        /// fails. Both set it to null afterward.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FileVersion NewVersion { get; set; }

        /// <summary>
        /// Handles a canceled store the same way, except that errors are reported through
        /// DisplayAsyncResultError. It does not accept changes or mark the owner for reload.
        /// </summary>
        private void OnVersionStoreCanceled(object sender, AsyncEventArgs e)
        {
            if (e.AsyncResult == null)
                return;
            if (!(e.AsyncResult.Target is DocumentFile))
            {
                return;
            }
            DocumentFile df = e.AsyncResult.Target as DocumentFile;
            if (df.EndStore(e.AsyncResult) != StoreResult.Succeed)
            {
                DisplayAsyncResultError(e.AsyncResult, this);
                if (NewVersion != null)
                {
                    df.RemoveObject(NewVersion);
                }
            }
            NewVersion = null;
            // Detaches itself from Canceled, as the finished handler does from Finished.
            e.AsyncResult.Canceled -= OnVersionStoreCanceled;
        }

        /// <summary>
        /// Returns true only when the first error is exactly a LockException and the lock message
        /// was shown. Any other error shows errFileStore, and no error shows nothing; both return
        /// false.
        /// </summary>
        private static bool DisplayAsyncResultError(IAsyncResultEx asyncResultEx, System.Windows.Forms.IWin32Window owner)
        {
            Exception excpt = GetExceptionFromAsyncResult(asyncResultEx);
            if (excpt == null)
            {
                return false;
            }
            if (IsLockFault(excpt))
            {
                LockException exc = excpt as LockException;
                if (exc != null)
                {
                    ResourceMessageBox.ShowErrorFormat(owner,
                                                       "errUnableToEditUnlockedFile",
                                                       exc.EntityName, exc.ObjectID,
                                                       CurrentUser.GetUserNameById((int)exc.UserID));
                    return true;
                }
            }
            else
            {
                ResourceMessageBox.ShowError(owner, "errFileStore");
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry's Error. It returns null when the result is null or has a null
        /// or empty Errors array.
        /// </summary>
        private static Exception GetExceptionFromAsyncResult(IAsyncResultEx asyncResultEx)
        {
            Exception exc = null;
            if (asyncResultEx == null)
                return exc;
            if (asyncResultEx.Errors == null)
                return exc;
            // Length - 1 < 0 holds exactly when Errors has no entries.
            if ((asyncResultEx.Errors.Length - 1) < 0)
                return exc;
            return (asyncResultEx.Errors[0].Error);
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of LockException is not counted as a lock
        /// fault.
        /// </summary>
        private static bool IsLockFault(Exception exception)
        {
            if (exception == null)
            {
                return false;
            }
            return exception.GetType() == typeof(LockException);
        }

        /// <summary>
        /// Сохраняет выбранные в списке файлы в ОС
        /// </summary>
        public void SaveSelectedFilesAs()
        {
            // Saving needs at least one selected item. GetSelectedFiles then resolves the tags
            // into files.
            if (!HasSelectedFiles)
                return;

            var files = GetSelectedFiles();

            SaveFilesInOS(files);
        }

        /// <summary>
        /// Выводит новый экземпляр диалога свойств для файла
        /// </summary>
        public void OpenFocusedProperties()
        {
            // Opens properties on the general tab.
            OpenFocusedProperties("tabPageGeneral");
        }

        /// <summary>
        /// Accepts three tag kinds: the file object itself, a DataRow looked up in DisplayedObject,
        /// or a Guid fetched by FileEntityName. Any other tag returns null.
        /// </summary>
        private IFileSource GetFileFromTag(object tag)
        {
            IFileSource file = null;

            if (tag is IFileSource)
            {
                file = (IFileSource)tag;
            }
            else if (tag is DataRow)
            {
                file = CommonUtils.Cast<IRuntimeObjectList>(DisplayedObject)[(DataRow)tag] as IFileSource;
            }
            else if (tag is Guid)
            {
                // A Guid-resolved object is brought up to the default list load mode before use.
                file = (IFileSource)((IBusinessObjectFactory)ObjectManager.Instance).GetBusinessObject((CompoundKey)(Guid)tag, FileEntityName);
                ((ILoadable)file).EnsureMode(GroupAttributes.DefaultListFileLoad);
            }

            return file;
        }

        /// <summary>
        /// Выводит новый экземпляр диалога свойств для файла
        /// </summary>
        public void OpenFocusedProperties(string tabName)
        {
            // Opens one properties window for each selected item, after checking deletion and
            // access for that item.
            if (ListViewFiles.SelectedItems.Count <= 0)
                return;

            foreach (ListViewItem item in ListViewFiles.SelectedItems)
            {
                IFileSource file = GetFileFromTag(item.Tag);

                // An unresolvable tag ends the whole loop. The remaining selected items are not
                // processed.
                if (file == null)
                    return;

                // An object not in the Unchanged state is reloaded with the ListItem group before
                // its state is checked.
                if (file.State != ObjectState.Unchanged)
                {
                    file.Load("ListItem");
                }

                DocumentFile documentFile;
                if (file is DocumentFile)
                {
                    documentFile = CommonUtils.Cast<DocumentFile>(file);
                    if (documentFile.State == ObjectState.Deleted)
                    {
                        // A deleted document file is replaced by the owner's current file when one
                        // exists and is not deleted.
                        IDocumentFile actualDocFile = DocumentFilesOwner.GetActualDocumentFile(documentFile);
                        if (actualDocFile != null && actualDocFile.State != ObjectState.Deleted)
                        {
                            file = actualDocFile;
                            file.Load("List");
                        }
                    }
                    // If the file is still deleted after that, the error names the original file
                    // and nothing opens.
                    if (file.State == ObjectState.Deleted)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFilePropertyWasDeleted", documentFile.FullName);
                        return;
                    }
                }
                else
                {
                    // Otherwise the object must be a FileVersion. The parent supplies the name
                    // used in the messages.
                    FileVersion version = CommonUtils.Cast<FileVersion>(file);
                    documentFile = version.GetParentFile(GroupAttributes.AccessLevel);

                    if (version.State == ObjectState.Deleted)
                    {
                        ResourceMessageBox.ShowErrorFormat(this, "errFileVersionPropertyWasDeleted",
                            version.Attributes["VerN"], documentFile.FullName);
                        return;
                    }
                }

                // The owner's access check runs for each item. A failure names the parent file's
                // DocName.
                if (!DocumentFilesOwner.CheckAccessLevel())
                {
                    string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errFilePropertiesWrongAccessLevel");
                    string docName = ((BusinessObject)documentFile).Attributes.GetString("DocName");
                    string result = string.Format(message, docName);
                    ResourceMessageBox.ShowError(this, "errCaption", result);
                    return;

                }

                WindowManager.OpenPropertiesOnTab((IBusinessObject)file, tabName);
            }
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Only the first selected item is used. An empty selection, a null tag or an unresolved
        /// file raises nothing.
        /// </summary>
        private void ListViewFiles_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (ListViewFiles.SelectedItems.Count == 0)
                return;

            ListViewItem selItem = ListViewFiles.SelectedItems[0];
            if (selItem.Tag == null)
                return;

            IFileSource selectedFile = GetFileFromTag(selItem.Tag);
            if (selectedFile == null)
                return;

            // The key joins FileName and ID, so each file gets its own key. For example, "a.txt"
            // with ID 5 gives "a.txt5".
            string elementID = selectedFile.FileName + selectedFile.ID;
            Blocker.KeyedAction(elementID, delayShowPreview, FireItemSelectionChanged);
        }

        /// <summary>
        /// Activation opens the selected files. DocumentFile.IsEditFileOnDoubleClick decides
        /// between edit and view mode.
        /// </summary>
        private void FilesActivate(object sender, EventArgs e)
        {
            OpenFocusedFiles(DocumentFile.IsEditFileOnDoubleClick);
        }

        private void FilesGotFocus(object sender, EventArgs e)
        {
            // The event is raised only when the list has at least one item.
            if (FileGotFocus != null && ListViewFiles.Items.Count > 0)
            {
                FileGotFocus(sender, e);
            }
        }

        /// <summary>
        /// False only while FilesLostFocus clears the selection, so FireItemSelectionChanged raises
        /// nothing if it runs during that clearing.
        /// </summary>
        bool _allowCallSelectionChanged = true;

        /// <summary>
        /// The selection is dropped whenever the list loses focus. Subscribers are told after the
        /// clearing finishes.
        /// </summary>
        private void FilesLostFocus(object sender, EventArgs e)
        {
            _allowCallSelectionChanged = false;
            foreach (ListViewItem item in ListViewFiles.Items)
            {
                if (item.Selected)
                    item.Selected = false;
            }
            _allowCallSelectionChanged = true;
            if (FileLostFocus != null)
                FileLostFocus(sender, e);
        }
        public event EventHandler FileGotFocus;
        public event EventHandler FileLostFocus;
        public event EventHandler ItemSelectionChanged;

        /// <summary>
        /// Final step of the delayed selection action. Either flag can suppress it.
        /// </summary>
        private void FireItemSelectionChanged()
        {
            if (_openFileActionEnabled)
                return;

            if (ItemSelectionChanged != null && _allowCallSelectionChanged)
            {
                ItemSelectionChanged(this, new EventArgs());
            }
        }

        #endregion

        /// <summary>
        /// Path provider passed to IFileSource.Save. It returns the chosen path, or null when the
        /// dialog is not confirmed with OK.
        /// </summary>
        private string GetFileStorePath(IFileSource file)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.RestoreDirectory = true;

            DialogResult result = ShowSaveDialog(this, saveDialog, file);
            string path = result == DialogResult.OK ? saveDialog.FileName : null;
            saveDialog.Dispose();
            return path;
        }

        /// <summary>
        /// Сохраняет файл в ОС
        /// </summary>
        private void SaveFilesInOS(System.Collections.Generic.List<IFileSource> files)
        {
            // More than one file goes to the window manager's group save for the owner document.
            // One file is handled here.
            if (files.Count > 1)
            {
                Document doc = CommonUtils.Cast<Document>(DocumentFilesOwner);
                BaseView.WindowManager.GroupSaveFilesInOS(this, doc, files);
            }
            else
            {
                IFileSource file = files.FirstOrDefault();
                try
                {
                    // Reloads with the ListItem group unless the file is Unchanged, so the
                    // deletion check below sees current state.
                    if (file.State != ObjectState.Unchanged)
                    {
                        file.Load("ListItem");
                    }

                    IDocumentFile docFile = file as IDocumentFile;
                    if (docFile != null)
                    {
                        // A deleted document file is swapped for the owner's current file. If
                        // there is none, an error is shown and nothing is saved.
                        if (docFile.State == ObjectState.Deleted)
                        {
                            IDocumentFile actualDocFile = DocumentFilesOwner.GetActualDocumentFile(docFile);
                            if (actualDocFile != null && actualDocFile.State != ObjectState.Deleted)
                            {
                                file = actualDocFile;
                                file.Load("List");
                            }
                            else
                            {
                                ResourceMessageBox.ShowErrorFormat(this, "errFileSaveWasDeleted", docFile.FullName);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the object must be a FileVersion. A deleted version is
                        // reported with its VerN attribute and the parent's name.
                        FileVersion version = CommonUtils.Cast<FileVersion>(file);
                        docFile = version.GetParentFile(GroupAttributes.AccessLevel);

                        if (version.State == ObjectState.Deleted)
                        {
                            ResourceMessageBox.ShowErrorFormat(this, "errFileVersionSaveWasDeleted",
                                version.Attributes["VerN"], docFile.FullName);
                            return;
                        }
                    }


                    // Save calls GetFileStorePath to ask the user for a destination.
                    OperationResult result = file.Save(GetFileStorePath, false);
                    // Error results show a message only for the three message keys checked below.
                    // Warnings show result.Message. Other result types show nothing.
                    switch (result.InfoType)
                    {
                        case MessageType.Error:
                            {
                                if (result.Message == "errFileSaveViewRights")
                                {
                                    ResourceMessageBox.ShowError(this, "errCaption", result.Message);
                                }
                                else if (result.Message == "errFileSaveWrongAccessLevel")
                                {
                                    string s = TalbeViaResourceManager.Instance.GetString("MessagesGroup", result.Message);
                                    // The resource text is formatted with result.AdditionalText.
                                    string st = string.Format(s, result.AdditionalText);
                                    ResourceMessageBox.ShowError(this, "errCaption", st);
                                }
                                else if (result.Message == "errDocServerFileNotFound")
                                {
                                    ResourceMessageBox.ShowErrorFormat(this, "errDocServerFileNotFound", file.FullName);
                                }
                                break;
                            }
                        case MessageType.Warning:
                            {
                                ResourceMessageBox.ShowWarning(this, System.Windows.Forms.MessageBoxButtons.OK, result.Message);
                                break;
                            }
                    }
                }
                catch (SecurityClientException exc)
                {
                    SecurityHelper.ShowError(exc, this, null);
                }
                catch (Exception exc)
                {
                    // Any other exception is shown with the file name and the exception message.
                    ResourceMessageBox.ShowErrorFormat(this, "Ошибка сохранения файла '{0}': \n\t{1}", file.FullName, exc.Message);
                }
            }
        }

        /// <summary>
        /// Builds a one-entry filter from the file's extension and suggests a file name. For an
        /// Extension of ".pdf" the inner filter reads "&lt;description&gt; (*.pdf)|*.pdf", and the
        /// strSaveFilterTemplate resource wraps it.
        /// </summary>
        private static System.Windows.Forms.DialogResult ShowSaveDialog(System.Windows.Forms.IWin32Window owner, SaveFileDialog saveDialog, IFileSource file)
        {
            string fileExtension = file.Extension;
            string filterTemplate = string.Format("{0} (*{1})|*{1}", FileIconExtractor.GetDescription(fileExtension), fileExtension);
            saveDialog.Filter = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strSaveFilterTemplate"), filterTemplate);
            saveDialog.FilterIndex = 1;

            string baseFileName;
            if (file is FileVersion)
            {
                // For a version, a temporary name is built from its GetFileNameInOS, and only that
                // name without extension is suggested.
                string fullPath = TemporaryFilesManager.CreateTempFileName(((FileVersion)file).GetFileNameInOS, null, true);
                baseFileName = Path.GetFileNameWithoutExtension(fullPath);
            }
            else
            {
                baseFileName = file.GetFileNameInOS();
            }
            // The suggested name is escaped before it goes into the dialog.
            saveDialog.FileName = StringUtils.EscapeFileName(baseFileName);
            return saveDialog.ShowDialog(owner);
        }

        /// <summary>
        /// Объект отображения - в данном случае список файлов.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override IDocumentViewDocument DisplayedObject
        {
            // Returns the base value unchanged.
            get
            {
                return base.DisplayedObject;
            }
            set
            {
                // Setting a list stores it and rebuilds the items. Setting null keeps the current
                // items.
                base.DisplayedObject = value;
                if (value == null)
                {
                    return;
                }
                var list = (IObjectList)value;
                // The list's ItemObjectType becomes FileEntityName, used later for Guid lookups.
                FillListFiles(IObjectListExtender._GetContent(list), list.ItemObjectType);
            }
        }
        /// <summary>
        /// Logger shared by every instance.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs on every global skin change, so the list colors follow the active skin.
        /// </summary>
        private void Default_StyleChanged(object sender, EventArgs e)
        {
            SetSkinBackColor();
        }

        /// <summary>
        /// Takes the list's back and fore colors from the current DevExpress skin's Window and
        /// ControlText colors.
        /// </summary>
        private void SetSkinBackColor()
        {
            ListViewFiles.BackColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.Window);
            ListViewFiles.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);
        }
    }
}
