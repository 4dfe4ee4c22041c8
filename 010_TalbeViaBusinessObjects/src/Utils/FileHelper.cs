/*
 * Tracks files opened in an external editor and runs the check-in of edited document files as new
 * or updated versions. OpenFile either brings forward the editor already tracked for a path, or
 * builds a FileHelper, starts the editor through an IProcessAdapter and registers the helper in a
 * static path-keyed map guarded by syncRoot. It then starts a background thread that polls the
 * file's lock. Editing ends when the poller sees the lock released or when the process exit
 * handler decides. EditFinished then removes the entry, reports to the caller's delegate on the
 * business context's synchronization context and disposes the adapter. CheckInFile and
 * CheckInConvertedFile check the document's state, take the file lock if needed and pass the path
 * to DocumentFile.CheckIn with callbacks that release the lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;

using System.IO;

using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.ClientOperations;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;

using log4net;
using ILog = log4net.ILog;

using Microsoft.Win32.SafeHandles;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// опасные функции по работе со всякими файлами
    /// </summary>
    public sealed class FileHelper : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps a path, taken from _process.File.FilePath, to the helper watching its editor.
        /// OpenFile looks entries up by the requested file name. UI calls, the polling thread and
        /// the exit handler all touch this map, so every read and write is done under syncRoot.
        /// </summary>
        private static readonly Dictionary<string, FileHelper> openedFiles = new Dictionary<string, FileHelper>();
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Read once when the type is initialized from the FileEditTimeout setting, with a default
        /// of 8 hours. PurgeTimedOutFileEdits drops helpers older than this, counted from each
        /// helper's construction time.
        /// </summary>
        private static readonly TimeSpan _defFileEditTimeout = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsTimeSpan("FileEditTimeout", TimeSpan.FromHours(8));
        /// <summary>
        /// Sleep between polls in TryOpenFileCycle, 500 ms by default. With the 30 s start timeout
        /// below, the first phase of polling gives up after about 60 polls.
        /// </summary>
        private static readonly TimeSpan _defFilePollingTimeout = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsTimeSpan("FilePollingTimeout", TimeSpan.FromMilliseconds(500));
        /// <summary>
        /// How long TryOpenFileCycle waits for the editor to lock the file before it stops
        /// watching, 30 s by default.
        /// </summary>
        private static readonly TimeSpan _defEditorStartTimeout = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsTimeSpan("EditorStartTimeout", TimeSpan.FromSeconds(30));
        /// <summary>
        /// If the process exits without changes within this window after construction,
        /// ProcessExited returns without deciding. The default is 5 s, and the constructor combines
        /// it with the start timeout.
        /// </summary>
        private static readonly TimeSpan _defEditorMinimalWorkTimeout = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsTimeSpan("EditorMinimalWorkTimeout", TimeSpan.FromSeconds(5));

        /// <summary>
        /// Информация о файле, открытом на редактирование
        /// </summary>
        public class OpenedFileInfo
        {
            /// <summary>
            /// Gets or sets ID
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// is Opened For Editing 
            /// </summary>
            public bool IsOpenedForEditing { get; set; }
        }

        /// <summary>
        /// details of the files being edited
        /// </summary>
        public static Dictionary<string, OpenedFileInfo> OpenedFiles
        {
            get
            {
                // Built on each read under syncRoot. A file counts as opened for editing when it
                // exists and does not carry the read-only attribute on disk. A file removed while
                // it is still listed counts as not opened for editing.
                Dictionary<string, OpenedFileInfo> infos;
                lock (syncRoot)
                {
                    // The Id cast requires the tracked IFileSource to also be an IBusinessObject,
                    // otherwise the cast throws. The GUID attribute ID is converted to long. The
                    // returned dictionary is a new snapshot, so callers cannot change the tracked
                    // map through it.
                    infos = openedFiles.ToDictionary(file => file.Key, file => new OpenedFileInfo { Id = ((IBusinessObject)file.Value._file).Attributes.GetGuid("ID").ConvertToLong(), IsOpenedForEditing = File.Exists(file.Value._process.File.FilePath) && !((File.GetAttributes(file.Value._process.File.FilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) });
                }
                return infos;
            }
        }

        /// <summary>
        /// Static because PurgeTimedOutFileEdits applies one limit to all tracked helpers.
        /// </summary>
        public static TimeSpan FileEditTimeout
        {
            get { return _defFileEditTimeout; }
        }

        /// <summary>
        /// Instance copies of the static defaults. The internal constructor overwrites them with
        /// the values passed in, and the properties expose them read-only.
        /// </summary>
        private readonly TimeSpan _filePollingTimeout = _defFilePollingTimeout;
        public TimeSpan FilePollingTimeout
        {
            get { return _filePollingTimeout; }
        }

        private readonly TimeSpan _editorStartTimeout = _defEditorStartTimeout;
        public TimeSpan EditorStartTimeout
        {
            get { return _editorStartTimeout; }
        }

        private readonly TimeSpan _editorMinimalWorkTimeout = _defEditorMinimalWorkTimeout;
        public TimeSpan EditorMinimalWorkTimeout
        {
            get { return _editorMinimalWorkTimeout; }
        }

        /// <summary>
        /// Used by OpenFile and forwards the configured default timeouts.
        /// </summary>
        private FileHelper(IFileSource file, IProcessAdapter process, FileEditFinishedDelegate editFinished, IBusinessLayerContext businessContext) : this(file, process, editFinished, businessContext, _defFilePollingTimeout, _defEditorStartTimeout, _defEditorMinimalWorkTimeout)
        {
        }
        /// <summary>
        /// The Finished subscription is made here, before Start launches the process, so an early
        /// exit still reaches ProcessExited. _createUtcTime is used both by the minimal-work check
        /// and by the purge of stale helpers.
        /// </summary>
        internal FileHelper(IFileSource file, IProcessAdapter process, FileEditFinishedDelegate editFinished, IBusinessLayerContext businessContext, TimeSpan filePollingTimeout, TimeSpan editorStartTimeout, TimeSpan editorMinimalWorkTimeout)
        {
            log.DebugFormat(@"ctor. Файл {0}", process.File);

            _file = file;
            _editFinished = editFinished;
            _businessContext = businessContext;
            _process = process;
            _process.Finished += ProcessExited;
            _createUtcTime = DateTime.UtcNow;
#pragma warning disable 420
            _filePollingTimeout = filePollingTimeout;
            _editorStartTimeout = editorStartTimeout;
            _editorMinimalWorkTimeout = editorMinimalWorkTimeout;
#pragma warning restore 420
            // The minimal-work window is passed through Min with the start timeout. ProcessExited
            // reads this derived value, not the raw setting.
            _editorMinimalWorkTimeout = _editorMinimalWorkTimeout.Min(_editorStartTimeout);
        }

        /// <summary>
        /// открыть файл на редактирование
        /// </summary>
        /// <param name="owner">parent window</param>
        /// <param name="file">open document file</param>
        /// <param name="fileName">The file being edited</param>
        /// <param name="editFinished">method will be called when the file is edited</param>
        /// <param name="processAdapterFactory">how the file is opened for editing</param>
        /// <param name="businessContext">BL context</param>
        public static void OpenFile(IWin32Window owner, IFileSource file, String fileName, FileEditFinishedDelegate editFinished, IProcessAdapterFactory processAdapterFactory, IBusinessLayerContext businessContext)
        {
            log.DebugFormat("Метод OpenFile, вход name=[{0}]", fileName);
            // The delegate is checked before anything else, so a null delegate fails before any
            // purge or process start.
            if (editFinished == null) throw new ArgumentNullException("editFinished");
            // The purge runs before the lookup. An entry older than FileEditTimeout is removed and
            // disposed here, so the lookup below misses and a fresh editor is started for that
            // path.
            PurgeTimedOutFileEdits();

            FileHelper current;
            // Only the lookup is done under the lock. BringToFront or Start then run outside it,
            // because Start takes syncRoot itself to register.
            lock (syncRoot)
            {
                openedFiles.TryGetValue(fileName, out current);
            }
            // A second open of a path that is already tracked does not start another editor. It
            // only focuses the existing one.
            if (current != null)
            {
                current.BringToFront();
            }
            else
            {
                var adapter = new FileAdapter(fileName);
                IProcessAdapter process = processAdapterFactory.Create(owner, adapter);
                // The helper is built, and subscribed to Finished, before the busy check. If the
                // check throws, the helper was never started and never entered into openedFiles.
                current = new FileHelper(file, process, editFinished, businessContext);
                // The busy check is skipped for read-only files, so a read-only file held by
                // another process still opens. A writable file held elsewhere throws
                // DocumentFileException.
                if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly && adapter.IsOpenedByAnotherProcess)
                {
                    throw new DocumentFileException(String.Format("Файл {0} занят другим процессом", adapter), log);
                }
                // Start registers the helper only after the process starts successfully. On
                // failure it reports through the delegate instead, and BringToFront still runs,
                // logging rather than throwing any error.
                current.Start();
                current.BringToFront();
            }
            log.Debug("Метод OpenFile, выход");
        }

        private static bool MayUpdateVersion(IBusinessObject file)
        {
            log.Debug("метод MayUpdateVersion, вход");
            // The result is false only when the State attribute equals 4. CheckInFile then offers
            // only to create a new version, never to update the current one.
            bool res = file.Attributes.GetLong("State") != 4;
            log.DebugFormat("метод MayUpdateVersion, выход, результат:{0}", res);
            return res;
        }

        private static bool IsAttachedToDeletedDoc(DocumentFile file)
        {
            log.Debug(@"метод IsAttachedToDeletedDoc, вход");
            // Loads the parent document with current attributes and reports its logical-deletion
            // flag. Both check-in methods refuse to store versions for such files.
            var doc = file.GetDocument(GroupAttributes.CurrentAttributes);
            bool res = doc.IsLogicalDeleted;
            log.DebugFormat(@"метод IsAttachedToDeletedDoc, выход, результат:{0}", res);
            return res;
        }

        /// <summary>
        /// загрузить новую версию, в случае ошибки обрабатывается логом
        /// </summary>
        /// <param name="owner">parent window</param>
        /// <param name="file">The document file</param>
        /// <param name="fileName">The name of the file</param>
        /// <param name="isLastVersion">1. загружать функция может для конвертированного файла, в этом случае обновляем последнюю версию;
        /// 2. или по нажатию ctrl+L - создание новых версий - новую версию можно создать только для последней версии файла; в этом случае предоставляем выбор;
        /// 3. или по кнопке "Загрузить версию" - предоставляем выбор;</param>
        /// <param name="isReplaceMode">is the replaced on conversion</param>
        /// <param name="finished">loading new version is complete</param>
        /// <param name="canceled">loading new version was aborted</param>
        /// <returns>null in case of a cancel creation version</returns>
        public static FileVersion CheckInConvertedFile(IWindowInfo owner, DocumentFile file, string fileName, bool isLastVersion, bool isReplaceMode, 
            AsyncEventHandler finished, AsyncEventHandler canceled)
        {
            // Follows the same steps as CheckInFile but without user dialogs. Refusals are only
            // logged and return null, and an existing file always gets a new version (createNew
            // true).
            log.Debug("CheckInConvertedFile");

            string strwrn = string.Empty;
            // A file of a logically deleted document gets no version, and null is returned.
            if (IsAttachedToDeletedDoc(file))
            {
                log.Warn(@"CheckInConvertedFile, выход, Ошибка загрузки версии: файлы удаленных документов нельзя изменять.");
                return null;
            }
            else
                if (!file.CheckedOut && !file.CheckFileStatusFlagRightsFromObject("EditFlag"))
            {
                log.Warn(@"CheckInConvertedFile, выход, Ошибка загрузки версии: статус файла не предусматривает его редактирования.");
                return null;
            }
            else
            {
                FileVersion fileVersion = null;
                // A new, unsaved file is stored directly with createNew false and the caller's own
                // callbacks. No locking is done and no lock cleanup runs.
                if (file.State == ObjectState.New)
                {
                    fileVersion = StoreVersion(fileName, file, false, finished, canceled);
                    DocOperationItem.ResetOperationList(file.DocumentID);
                    log.Debug("CheckInConvertedFile, выход, сохраняем версию, если состояние файла = New");
                    return fileVersion;
                }
                
                bool ok = false;
                // Reloads the default version with current attributes and re-fetches its parent
                // file. The local file variable is replaced, so the lock calls and closures below
                // act on this fresh instance.
                var staticFileVersion = file.DefaultVersion;
                staticFileVersion.LoadGeneric(GroupAttributes.CurrentAttributes);
                file = staticFileVersion.GetParentFile(GroupAttributes.CommonAttributes);
                // If the file is locked by someone else?
                file.UpdateLockStatus();
                // unlockRequired records that this call took the lock itself. This way only a lock
                // taken here is released afterwards, never one the user already held.
                bool unlockRequired = false;
                if (!file.IsMyLock)
                {
                    // After LockObject the status is re-read, and IsMyLock is trusted only after
                    // that second UpdateLockStatus.
                    file.LockObject();
                    file.UpdateLockStatus(); 
                    if (!file.IsMyLock)
                    {
                        log.Warn(@"CheckInConvertedFile, выход, не удалось заблокировать файл, возможно файл уже заблокирован кем-то");
                        return null;
                    }
                    unlockRequired = true;
                }
                // Shared cleanup run by both callbacks. It unlocks only if this call took the lock
                // and still holds it. It resets the edit path to REMEDITVERSION when ok is true,
                // else PUTVERSION. Clearing unlockRequired keeps a second run from unlocking
                // again.
                Action dfinal = () =>
                {
                    if (file.IsMyLock && unlockRequired) file.UnlockObject();
                    file.ResetEditPath(ok ? "REMEDITVERSION" : "PUTVERSION");
                    unlockRequired = false;
                };

                // The cleanup runs in try and the caller's callback in finally, so the caller is
                // notified even when unlocking or resetting the path throws.
                AsyncEventHandler finishCallback = (s, e) =>
                {
                    try
                    {
                        dfinal();
                    }
                    finally
                    {
                        if (finished != null) finished(s, e);
                    }
                };
                AsyncEventHandler canceledCallback = (s, e) =>
                {
                    try
                    {
                        dfinal();
                    }
                    finally
                    {
                        if (canceled != null) canceled(s, e);
                    }
                };
                log.Debug("CheckInConvertedFile, сохраняем версию, можно только создать новую версию или отказаться от сохранения");
                // Converted files on existing documents always become a new version, with the
                // wrapping callbacks handling the lock release.
                fileVersion = StoreVersion(fileName, file, true, finishCallback, canceledCallback);
                DocOperationItem.ResetOperationList(file.DocumentID);
                log.Debug("CheckInConvertedFile, выход");
                return fileVersion;
            }
        }

        /// <summary>
        /// Загрузить новую версию
        /// </summary>
        /// <param name="owner">parent window</param>
        /// <param name="file">The document file</param>
        /// <param name="fileName">The name of the file</param>
        /// <param name="isLastVersion">1. загружать функция может для конвертированного файла, в этом случае обновляем последнюю версию;
        /// 2. или по нажатию ctrl+L - создание новых версий - новую версию можно создать только для последней версии файла; в этом случае предоставляем выбор;
        /// 3. или по кнопке "Загрузить версию" - предоставляем выбор;</param>
        /// <param name="isReplaceMode">in case of a replace during conversion</param>
        /// <param name="finished">loading new version is complete</param>
        /// <param name="canceled">loading new version was aborted</param>
        /// <returns>null in case of a cancel creation version or error</returns>
        public static FileVersion CheckInFile(IWindowInfo owner, DocumentFile file, string fileName, bool isLastVersion, bool isReplaceMode,
            AsyncEventHandler finished, AsyncEventHandler canceled)
        {
            log.Debug("Метод CheckInFile, вход");

            string strwrn = string.Empty;
            // Ensures the file has common attributes before the deletion and status checks read
            // it.
            file.EnsureMode(GroupAttributes.CommonAttributes);
            if (IsAttachedToDeletedDoc(file))
            {
                log.Warn("CheckInFile, ошибка загрузки версии: файлы удалённых документов нельзя изменять");
                // Unlike the converted-file path, each refusal here is also shown to the user as a
                // warning with an OK button.
                strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnFileDocumentDeleted", "wrnFileDocumentDeleted"); 
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Warning, strwrn, OperationResult.MessageButtonsType.OK));
                return null;
            }
            else
                if (!file.CheckedOut && !file.CheckFileStatusFlagRightsFromObject("EditFlag"))
                {
                    log.Warn("CheckInFile, ошибка загрузки версии: статус файла не предусматривает его редактирования");
                    strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnVersionStatusEdit", "wrnVersionStatusEdit"); 
                    BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Warning, strwrn, OperationResult.MessageButtonsType.OK));
                    return null;
                }
                else
                {
                    FileVersion fileVersion = null;
                    if (file.State == ObjectState.New)
                    {
                        fileVersion = StoreVersion(fileName, file, false, finished, canceled);
                        DocOperationItem.ResetOperationList(file.DocumentID);
                        log.Debug("метод CheckInFile, выход, сохраняем версию, если состояние файла = New");
                        return fileVersion;
                    }

                    bool ok = false;

                    var staticFileVersion = file.DefaultVersion;
                    staticFileVersion.LoadGeneric(GroupAttributes.CurrentAttributes);
                    file = staticFileVersion.GetParentFile(GroupAttributes.CommonAttributes);
                    // If the file is locked by someone else?
                    file.UpdateLockStatus();
                    bool unlockRequired = false;
                    if (!file.IsMyLock)
                    {
                        file.LockObject();
                        file.UpdateLockStatus(); 
                        if (!file.IsMyLock)
                        {
                            log.Warn("CheckInFile, не удалось заблокировать файл, возможно файл уже заблокирован кем-то");
                            // The message key depends on whether a current editor name is known.
                            // The file's full name and that editor name are passed as the
                            // remaining arguments.
                            strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", string.IsNullOrEmpty(file.CurrentEditorName) ? "UnableToEditUnlockedFile" : "wrnDocumentBlocked", file.FullName, file.CurrentEditorName);
                            BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Warning, strwrn, OperationResult.MessageButtonsType.OK));
                            return null;
                        }
                        unlockRequired = true;
                    }
                    Action dfinal = () =>
                    {
                        if (file.IsMyLock && unlockRequired) file.UnlockObject();
                        file.ResetEditPath(ok ? "REMEDITVERSION" : "PUTVERSION");
                        unlockRequired = false;
                    };

                    AsyncEventHandler finishCallback = (s, e) =>
                    {
                        try
                        {
                            dfinal();
                        }
                        finally
                        {
                            if (finished != null) finished(s, e);
                        }
                    };
                    // Like finishCallback, cancel runs dfinal, so after a cancelled check-in a
                    // lock taken here is released and the edit path is reset.
                    AsyncEventHandler canceledCallback = (s, e) =>
                    {
                        try
                        {
                            dfinal();
                        }
                        finally
                        {
                            if (canceled != null) canceled(s, e);
                        }
                    };

                    // When updates are not allowed, a Yes/No/Cancel question is asked. Only Yes
                    // stores a version, always as a new one. No and Cancel both end as a user
                    // refusal.
                    if (!MayUpdateVersion(file))
                    {
                        log.Debug("метод CheckInFile, Можно только создать новую версию, но нельзя обновлять");
                        var doc = file.GetDocument(GroupAttributes.CurrentAttributes);
                        strwrn = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCannotUpdateVersion", "errCannotUpdateVersion"), file.FileName, doc.DocumentName);
                        if (BusinessLayerContext.AskUserWithResult(owner, new OperationResult(MessageType.Information, strwrn, OperationResult.MessageButtonsType.YesNoCancel)) == OperationResult.UserChoise.Yes)
                        {
                            log.Debug("метод CheckInFile, сохраняем версию, можно только создать новую версию или отказаться от сохранения");
                            fileVersion = StoreVersion(fileName, file, true, finishCallback, canceledCallback);
                            DocOperationItem.ResetOperationList(file.DocumentID);
                        } 
                        else
                        {
                            // ok marks a refusal by the user. It keeps the errFileStore error at
                            // the end from being shown, and it selects REMEDITVERSION if dfinal
                            // ever runs.
                            ok = true;
                        }
                    }
                    else
                    {
                        log.Debug("Метод CheckInFile, Можно обновлять версию");
                        var yesno = OperationResult.UserChoise.Cancel;
                        // была подписан ЭЦП, или последней версии файла были даны поручения, или файл зашифрован, нужно оставить предыдущую версию, и сохранить как новую
                        if (file.HasSendedInstructionOrSigh4LastVersion() || staticFileVersion.IsEncoded)
                        {
                            strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCannotUpdateVersion", "errCannotUpdateVersion");
                            strwrn = string.Format(strwrn, file.Attributes.GetString("Name"), file.Attributes.GetString("DocName"));
                            yesno = BusinessLayerContext.AskUserWithResult(owner, new OperationResult(MessageType.Warning, strwrn, OperationResult.MessageButtonsType.YesNoCancel));
                            log.Debug("метод CheckInFile, были отправленные поручения для последней версии файла или есть ЭЦП, можно только создать новую версию или отказаться от сохранения");
                            if (yesno != OperationResult.UserChoise.Cancel)
                            {
                                fileVersion = StoreVersion(fileName, file, yesno == OperationResult.UserChoise.Yes, finishCallback, canceledCallback);
                                DocOperationItem.ResetOperationList(file.DocumentID);
                            }
                            else ok = true;
                        }
                        else
                        {
                            // no sigh, can update
                            if (!isLastVersion)
                            {
                                // текущая версия не последняя
                                strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "qstCreateNewVersionFromVersion", "qstCreateNewVersionFromVersion");
                                strwrn = string.Format(strwrn, file.Attributes.GetString("Name"), file.Attributes.GetString("DocName"));
                                yesno = BusinessLayerContext.AskUserWithResult(owner, new OperationResult(MessageType.Warning, strwrn, OperationResult.MessageButtonsType.YesNoCancel));
                                log.Debug("метод CheckInFile, сохраняем версию, isLastVersion=true");
                                if (yesno != OperationResult.UserChoise.Cancel)
                                {
                                    fileVersion = StoreVersion(fileName, file, yesno == OperationResult.UserChoise.Yes, finishCallback, canceledCallback);
                                    DocOperationItem.ResetOperationList(file.DocumentID);
                                }
                                else ok = true;
                            }
                            else
                            {
                                // текущая версия последняя
                                if (isReplaceMode)
                                {
                                    strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "qstCreateNewVersion4Replace", "qstCreateNewVersion4Replace");
                                }
                                else
                                {
                                    strwrn = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "qstCreateNewVersion", "qstCreateNewVersion");
                                }
                                strwrn = string.Format(strwrn, file.Attributes.GetString("Name"), file.Attributes.GetString("DocName"));
                                // This dialog offers OK/Cancel, and createNew is true only when
                                // the answer equals UserChoise.Yes.
                                yesno = BusinessLayerContext.AskUserWithResult(owner, new OperationResult(MessageType.Warning, strwrn, OperationResult.MessageButtonsType.OKCancel));
                                log.Debug("метод CheckInFile, сохраняем версию, isLastVersion=false");
                                if (yesno != OperationResult.UserChoise.Cancel)
                                {
                                    fileVersion = StoreVersion(fileName, file, yesno == OperationResult.UserChoise.Yes, finishCallback, canceledCallback);
                                    DocOperationItem.ResetOperationList(file.DocumentID);
                                }
                                else ok = true;
                            }
                        }
                    }
                    // The error is shown only when no version came back and the user did not
                    // refuse. For example, Yes was pressed but CheckIn returned null, so
                    // errFileStore appears.
                    if (fileVersion == null && !ok) ResourceMessageBox.ShowError(owner, "errFileStore");
                    log.Debug("Метод CheckInFile, выход");
                    return fileVersion;
                }
        }

        /// <summary>
        /// A thin wrapper around DocumentFile.CheckIn that adds log lines. createNew and both
        /// callbacks are passed through unchanged.
        /// </summary>
        private static FileVersion StoreVersion(string fileName, DocumentFile file, bool createNew, AsyncEventHandler finished, AsyncEventHandler canceled)
        {
            log.Debug("метод StoreVersion, вход");
            FileVersion fileVersion = file.CheckIn(fileName, createNew, finished, canceled);
            log.Debug("метод StoreVersion, выход");
            return fileVersion;
        }

        /// <summary>
        /// наводим порядок
        /// </summary>
        private static void PurgeTimedOutFileEdits()
        {
            // Keys are gathered first and removed in a second loop, because removing from a
            // Dictionary during foreach throws InvalidOperationException.
            lock (syncRoot)
            {
                List<string> removeFiles = new List<string>();
                // For example, with an 8-hour timeout at 18:00 UTC the border is 10:00. A helper
                // created at 09:59 is removed and one created at 10:01 stays.
                DateTime border = DateTime.UtcNow.Add(-FileEditTimeout);
                foreach (var file in openedFiles)
                {
#pragma warning disable 420
                    if (file.Value._createUtcTime < border)
                    {
                        removeFiles.Add(file.Key);
                    }
#pragma warning restore 420
                }

                foreach (var removeFile in removeFiles)
                {
                    var fileHelper = openedFiles[removeFile];
                    openedFiles.Remove(removeFile);
                    // The helper is disposed without calling its edit-finished delegate. Dispose
                    // sets _disposing, so its polling thread stops at its next check.
                    fileHelper.Dispose();
                }
            }
        }

        /// <summary>
        /// close all opened files
        /// </summary>
        public static void CloseAll()
        {
            lock (syncRoot)
            {
                // Every tracked helper is disposed under the lock, and none of them reports
                // through its delegate. The map is cleared afterwards so that later OpenFile calls
                // start new editors.
                foreach (FileHelper fileHelper in openedFiles.Values)
                {
                    fileHelper.Dispose();
                }
                
                openedFiles.Clear();
            }
        }

        /// <summary>
        /// запускаем синхронизированный с интерфейсом метод
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileName"></param>
        /// <param name="modified"></param>
        /// <param name="processExited"></param>
        /// <param name="exception"></param>
        private void NotifyEditFinishedThreadSafe(IFileSource file, string fileName, bool modified, bool processExited, Exception exception)
        {
            // SynchronizationContext.Send blocks the calling thread until the delegate has run on
            // the business context. The polling thread or exit handler therefore waits for the
            // UI-side handler to finish before disposing.
            _businessContext.SynchronizationContext.Send(x => _editFinished(file, fileName, modified, processExited, exception), null);
        }

        /// <summary>
        /// открыть
        /// </summary>
        private void BringToFront()
        {
            try
            {
                // Any exception from the adapter is logged and swallowed, so focusing a window
                // never fails OpenFile.
                _process.BringToFront();
            }
            catch(Exception ex)
            {
                log.Error(@"Исключение при выполнении BringToFront процесса", ex);
            }
        }

        /// <summary>
        /// запускаем процесс
        /// </summary>
        private void Start()
        {
            log.Debug("Метод Start, вход");
            // OnBeforeOpen runs before the process starts, and its exceptions are not caught here.
            _process.File.OnBeforeOpen();

            try
            {
                log.InfoFormat("Start: старт процесса для файла {0}", _process.File);
                _process.Start();
                log.DebugFormat("Start: файл `{0}`, pid {1}, processName `{2}`", _process.File, _process.ProcessID, _process.ProcessName);
            }
            catch (Exception ex)
            {
                log.Error("Исключение при старте процесса");
                // A failed start is reported as not modified and not exited, together with the
                // exception. The helper is not registered and no polling thread is started.
                NotifyEditFinishedThreadSafe(_file, _process.File.FilePath, false, false, ex);
                return; // Exception processed by BL client
            }
            lock (syncRoot)
            {
                // Registration happens only after a successful start. Dictionary.Add throws
                // ArgumentException if the path is already present, and OpenFile's earlier lookup
                // is what normally prevents that.
                openedFiles.Add(_process.File.FilePath, this);
            }
            // Слежение за файлом. Иногда редактор открывает файл, на вызов OpenFile() не выставляет блокировку, через некоторое время выставляет.
            var tryOpenFileThread = new Thread(TryOpenFileCycle);
            log.DebugFormat("Метод Start, создан объект потока с вызовом метода TryOpenFileCycle", new object[] { });
            // A background thread does not keep the process alive at shutdown.
            tryOpenFileThread.IsBackground = true;
            tryOpenFileThread.Start();
            log.Debug("Метод Start, выход");
        }

        /// <summary>
        /// try to open the file cyclically
        /// Слежение за файлом. Иногда редактор открывает файл, на вызов OpenFile() не выставляет блокировку, через некоторое время выставляет.
        /// </summary>
        private void TryOpenFileCycle()
        {
            try
            {
                log.DebugFormat("TryOpenFileCycle `{0}`", _process.File);
                // Phase one waits for the editor to lock the file. Phase two waits for the lock to
                // be released. If the file is already locked at start, phase one is skipped.
                var fileIsLockedOnStarted = _process.File.IsOpenedByAnotherProcess;
                log.DebugFormat("TryOpenFileCycle file locked on start: [{0}]", fileIsLockedOnStarted);
                // The deadline uses local time from the moment the thread starts, not from
                // construction.
                var endTime = DateTime.Now.Add(EditorStartTimeout);
                // _disposing is set by EditFinished or Dispose. It is checked before and after
                // each sleep, so the thread exits within about one polling interval.
                while (!_disposing)
                {
                    Thread.Sleep(FilePollingTimeout);
                    if (_disposing)
                    {
                        break;
                    }

                    if (!fileIsLockedOnStarted)
                    {
                        fileIsLockedOnStarted = _process.File.IsOpenedByAnotherProcess;
                        if (!fileIsLockedOnStarted)
                        {
                            if (DateTime.Now > endTime)
                            {
                                // If the file was never locked by the deadline, the edit is
                                // finished now when the process has already exited or is not
                                // valid. Otherwise polling stops and completion is left to
                                // ProcessExited.
                                if (_processCompleted || !_process.IsValidProcess)
                                {
                                    log.DebugFormat("TryOpenFileCycle. File [{0}] was not locked for {1}. Stop watch, force complete as the process is not active", _process.File, EditorStartTimeout);
                                    EditFinished(false);
                                }
                                else
                                {
                                    log.DebugFormat("TryOpenFileCycle. File [{0}] was not locked for {1}. Stop watch. Hope for ProcessExited", _process.File, EditorStartTimeout);
                                }
                                break;
                            }
                        }
                        else
                        {
                            log.DebugFormat("TryOpenFileCycle file lock detected: [{0}]", _process.File);
                        }
                    }
                    else
                    {
                        // Once the lock disappears, the edit is treated as finished, reported with
                        // processExited false.
                        if (!_process.File.IsOpenedByAnotherProcess)
                        {
                            log.DebugFormat("Метод TryOpenFileCycle, файл: {0} может быть прочитан, и значит редактирование закончено. Вызов EditFinished(false, null)", _process.File);
                            EditFinished(false);
                            break;
                        }
                        log.DebugFormat("TryOpenFileCycle 2, файл {0} заблокирован, слежение продолжается", _process.File);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the polling thread after being logged. The helper then stays
                // registered until another path finishes or purges it.
                log.Error(@"TryOpenFileCycle", ex);
            }
        }

        /// <summary>
        /// process complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessExited(object sender, EventArgs e)
        {
            try
            {
                log.DebugFormat("ProcessExited: файл `{0}`, pid {1}, processName `{2}`", _process.File, _process.ProcessID, _process.ProcessName);
                // The flag tells the polling thread that the process is gone, so a file never
                // locked can be finished after the start timeout.
                _processCompleted = true;
                // While the file is still locked, nothing is decided here and the polling thread
                // keeps watching for the release.
                if (!_process.File.IsOpenedByAnotherProcess)
                {
                    if (_process.File.IsModified)
                    {
                        log.Debug("ProcessExited, файл изменён, значит редактирование закончено. EditFinished(true, null)");
                        EditFinished(true);
                    }
                    else
                    {
                        // если работа не дольше 5 сек (можно настроить через конфиг: EditorMinimalWorkTimeout), ничего не делаем
                        if (DateTime.UtcNow < _createUtcTime.Add(EditorMinimalWorkTimeout))
                        {
                            log.Debug("ProcessExited, процесс работал очень мало, выходим не принимая решения. return");
                            return;
                        }

                        log.Debug("ProcessExited, процесс отработал, считаем, что это было редактирование без сохранения. EditFinished(true, null)");
                        EditFinished(true);
                    }
                    return;
                }
                log.Debug("ProcessExited, редактирование файла не закончено");
            }
            catch (Exception ex)
            {
                log.Error(@"ProcessExited", ex);
            }
        }

        /// <summary>
        /// editing complete
        /// </summary>
        /// <param name="processExited"></param>
        /// <param name="exception"></param>
        private void EditFinished(bool processExited, Exception exception = null)
        {
            log.DebugFormat(@"EditFinished: файл `{0}`, pid {1}, processName `{2}`", _process.File, _process.ProcessID, _process.ProcessName);
            // EditFinished can be reached from both the polling thread and the exit handler.
            // Whichever reaches this check first after the flag is set causes the other call to
            // return.
            if (_disposing)
            {
                log.Debug(@"EditFinished: already completing");
                return;
            }
            _disposing = true;
            lock (syncRoot)
            {
                // If the entry was already purged or cleared, or the file is still locked, this
                // returns with _disposing already set. The polling thread then stops at its next
                // check without any notification.
                if (!openedFiles.ContainsKey(_process.File.FilePath) || _process.File.IsOpenedByAnotherProcess)
                    return;
                openedFiles.Remove(_process.File.FilePath);
            }
            bool isModified = false;
            try
            {
                // A failure reading the modification state is logged, and the edit is then
                // reported as unmodified.
                isModified = _process.File.IsModified;
            }
            catch (Exception ex)
            {
                log.Error(@"EditFinished", ex);
            }
            log.InfoFormat(@"EditFinished: файл `{0}`, isModified {1}, processExited {2}", _process.File, isModified, processExited);
            NotifyEditFinishedThreadSafe(_file, _process.File.FilePath, isModified, processExited, exception);
            // Disposal happens only after the synchronous notification has returned.
            Dispose();
        }

        public void Dispose()
        {
            // Repeated calls do nothing. Setting _disposing stops the polling loop. Dispose does
            // not remove the helper from openedFiles; EditFinished, the purge and CloseAll do
            // that.
            if (_disposed)
                return;

            _disposing = true;
            _disposed = true;

            _process.Dispose();
        }

        /// <summary>
        /// Получить список расширений всех типов файлов
        /// </summary>
        /// <returns>Результат операции</returns>
        public static IList<string> GetAllExtensions()
        {
            var extensions = new List<string>();

            var vocabularyObj = VocabulariesLists.Instance["FILETYPES"];
            // If the FILETYPES vocabulary or its content is missing, an empty list is returned
            // rather than null.
            if (vocabularyObj == null || vocabularyObj._GetContent() == null)
            {
                return extensions;
            }

            foreach (DataRow rw in vocabularyObj._GetContent().Rows)
            {
                // Rows whose Extension is null, empty or not a string are skipped. Duplicates are
                // kept, in row order.
                var ext = rw["Extension"] as string;
                if (!string.IsNullOrEmpty(ext))
                    extensions.Add(ext);
            }

            return extensions;
        }

        /// <summary>
        /// Called once per helper through NotifyEditFinishedThreadSafe, at most once because of the
        /// _disposing guard in EditFinished.
        /// </summary>
        private readonly FileEditFinishedDelegate _editFinished;
        private readonly IFileSource _file;
        /// <summary>
        /// Owned by this helper and disposed in Dispose. Its Finished event drives ProcessExited.
        /// </summary>
        private readonly IProcessAdapter _process;

        private IBusinessLayerContext _businessContext;

        /// <summary>
        /// Written by the exit handler and read by the polling thread. volatile makes each thread
        /// see the latest value.
        /// </summary>
        private volatile bool _processCompleted;

        private volatile bool _disposed;
        /// <summary>
        /// Set by EditFinished and Dispose and read by the polling loop. It acts as both the stop
        /// signal and the once-only guard for finishing an edit.
        /// </summary>
        private volatile bool _disposing;

        /// <summary>
        /// UTC time of construction. The purge compares it with now minus FileEditTimeout, and
        /// ProcessExited adds EditorMinimalWorkTimeout to it.
        /// </summary>
        private readonly DateTime _createUtcTime;
    }
}
