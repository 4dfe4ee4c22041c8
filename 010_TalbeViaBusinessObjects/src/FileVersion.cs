/*
 * Client-side business object for one file version. It holds the version's attributes, a lazily
 * created ContentStorage for its bytes, and the version's signature list (ESIGNS) as list items.
 * Content reads go through FileDataSource into Reload, which downloads the bytes and reads the
 * current user's key from the BODY table into _markand. SaveAsTempFile then writes the bytes to
 * disk and, for a stored private-level version, decrypts them with that key. Saving goes either
 * through FillObjectData, which signs, encrypts and attaches content per CREATE or UPDATE action,
 * or through JoinToBatch, which adds create, signature and key operations to a batch. Rights and
 * status checks defer to the parent DocumentFile, and the signature checks write their outcome
 * into the rows of the signature tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Data;
using System.Security.Cryptography;
using System.Threading;
using Talbevia.Client.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Base.SecureDataMessages;
using TalbeVia.BusinessObjects.Base.SecureEncoding;
using TalbeVia.BusinessObjects.Files;
using static TalbeVia.BusinessObjects.Files.MultiStreamFile;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Core;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Common.Client.Plugins.Processes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Base.Collections;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Security.Client;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Types;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Security.Client.Interfaces;
using log4net;
using ILog = log4net.ILog;
using TalbeVia.BusinessObjects.Interfaces.Entities;
using File = System.IO.File;
using PathTooLongException = System.IO.PathTooLongException;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Версия файла - версия(даже если одна) с идентификатором FileID
    /// </summary>
    [EntityName("VERSION")]
    [PublicInterface(typeof(IFile))]
	public sealed class FileVersion : ObjectList, IFileVersion, IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

		#region Constructors

		public FileVersion(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных");
		}

		public FileVersion(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}

        /// <summary>
        /// Sets State after the base constructor has run, so the object starts in the given state
        /// rather than whatever state the base left.
        /// </summary>
        public FileVersion(long objectID, ObjectState state) : base(objectID)
        {
            State = state;
        }

		#endregion

		#region Fields

		/// <summary>
		/// These codes are written into the CheckSign column of signature rows by the check methods
		/// below. SignNotChecked is used only when an external signature row has no signature
		/// column, value or bytes to check.
		/// </summary>
		const string SignCorrect = "1";			        //подпись верна
		const string SignIncorrect = "2";		        //подпись не верна
		const string SignCheckError = "3";		        //ошибка при проверке подписи
		const string SignNotChecked = "0";
        /// <summary>
        /// Access level that marks a version as stored encrypted. IsEncoded compares the Access
        /// attribute with it.
        /// </summary>
        public static Guid PrivateLevel = GuidHelper.GetGuid(1000);
		/// <summary>
		/// SID and ID of the master key user. GetCryptUserList adds this user to the recipients of
		/// every encrypted version, whether or not the document lists it.
		/// </summary>
		const string MasterKeyUserSID = "1003";

		const long MasterKeyUserID = 1003;

		/// <summary>
		/// Fixed names passed to the temp file manager when EncodeFile writes the plain and the
		/// encrypted copies. Both files are deleted in EncodeFile's finally blocks.
		/// </summary>
		const string OriginalTempFile = "original.ld3";
		const string EncodedTempFile = "encoded.ld3";

        /// <summary>
        /// Current user's key for decrypting this version's content. GetContent fills it from the
        /// BODY row. EncodeFile resets it to the current user's recipient entry, or leaves it null
        /// if that user is not a recipient. SaveAsTempFile passes it to DecodeFile.
        /// </summary>
        private byte[] _markand;

        /// <summary>
        /// Backing field. It stays null until _content is first read, and IsViewed tests it
        /// directly to learn whether the content was ever touched.
        /// </summary>
        private ContentStorage __content;
        private ContentStorage _content
        {
            get
            {
                // Lazy creation with CompareExchange. If two threads arrive together, each builds
                // a ContentStorage, but only the first one stored is kept and returned to both;
                // the other instance is dropped.
                if (__content == null)
                {
                    FileDataSource dataSource = new FileDataSource(this);
                    Interlocked.CompareExchange(ref __content, new ContentStorage(dataSource, OnChangeContent), null);
                }
                return __content;
            }
        }

		#endregion

		#region Private funcs

        /// <summary>
        /// Gives FileDataSource access to the synchronisation context of the shared business data
        /// source.
        /// </summary>
        private IDataManager ServerDataSource
        {
            get
            {
                return BusinessObject.DataSource;
            }
        }

		/// <summary>
		/// Change callback passed to ContentStorage. It puts a placeholder into the temporary
		/// Content attribute, then clears Content through the indexer so the attribute keeps no
		/// copy of the bytes. FillObjectData later looks for Content among the modified attributes
		/// to decide whether to send the bytes.
		/// </summary>
		private void OnChangeContent()
		{
			SetTempAttribute("Content", "0000");//все контрольные суммы бракованные

			Attributes["Content"] = null;
		}

        /// <summary>
        /// Marked Conditional on DEBUG, so calls to it are removed from builds without that symbol.
        /// It only reads the DatabaseID of the attribute row and of the first BODY row when a BODY
        /// table is loaded.
        /// </summary>
        [Conditional("DEBUG")]
		private void CheckIDMatchInvariant()
		{
			if (!Data.Tables.Contains("BODY"))
			{
				//Это не отладка такого инварианта
			}
			else
			{
				decimal parentID = (decimal)AttributeRow["DatabaseID"];

				DataTable tableContent = Data.Tables["BODY"];
				decimal myContentID = (decimal)tableContent.Rows[0]["DatabaseID"];

				//Это не отладка такого инварианта
			}
		}

		#endregion

		#region Public funcs

        #region IFileSource impl
        public string Extension
        {
            get
            {
                // The extension is stored without the dot. For example, FileExtension 'docx' gives
                // '.docx', while null or empty gives an empty string, so callers can concatenate
                // the result unconditionally.
                string ext = Attributes.GetString("FileExtension");
                return string.IsNullOrEmpty(ext) ? string.Empty : "." + ext;
            }
        }
        #endregion

        /// <summary>
        /// ключ родительского файла
        /// </summary>
        public Guid ParentFileID
        {
            get
            {
                return Attributes.GetGuid("FileID");
            }
        }

        /// <summary>
        /// Имя файла без расширения (как задано пользователем)
        /// </summary>
        public string FileName
        {
            get
            {
                // Never returns null: a missing attribute reads as an empty string. CheckSignature
                // and CheckExternalSignature treat an empty name as a cue to load the ListItem
                // mode.
                return Attributes.GetString("FileName") ?? string.Empty;
            }
            set
            {
                // Empty names are rejected, which also makes Initialize throw for a path whose
                // name part is empty.
                if (string.IsNullOrEmpty(value))
                    throw new LoggedException("Имя файла не может быть пустым", log);

                Attributes["FileName"] = value;
            }
        }

        public ContentStorage Storage
        {
            // Public access to the lazily created content storage. Reading it creates the storage,
            // which IsViewed then counts as viewed.
            get { return _content; }
        }

        byte[] IFile.FileContent
        {
            get
            {
                // Reads the whole content into one array. For a stored encrypted version these are
                // the bytes as held in storage; only SaveAsTempFile decrypts.
                return _content.GetBytes(); // Не очень эффективно!
            }
            set
            {
                _content.SetBytes(value);
            }
        }

        /// <summary>
        /// Null and true both make SaveAsTempFile use the default temporary location. Only an
        /// explicit false sends temp files to FileUtils.EditedFilesPath.
        /// </summary>
        private bool? _readOnlyMode;
        public bool ReadOnlyMode
        {
            set { _readOnlyMode = value; }
        }
        #region Редактирование файлов

        /// <summary>
        /// Полное имя файла (с расширением и номером версии)
        /// </summary>
        public string FullName
        {
            get
            {
                // FullName comes from the localized textVersionName pattern filled with name,
                // major version and extension, so its exact shape is set by resources.
                string versionNumber = MajorVersion.ToString();
                string name = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textVersionName", this.FileName, versionNumber, Extension);

                return name;
            }
        }

        /// <summary>
        /// возвращает мажорный номер версии
        /// </summary>
        public int MajorVersion
        {
            get { return Attributes.GetInt("MajorVersion"); }
        }

        /// <summary>
        /// есть ли содержимое версии документа
        /// </summary>
        public bool HasContent
        {
            get
            {
                // Goes through Storage, so it creates the content storage if it does not exist
                // yet.
                return Storage.HasContent;
            }
        }
        #endregion

		internal bool IsEncoded
		{
			get
			{
				// Access holds a level identifier. It is converted with GuidHelper and matched
				// against PrivateLevel; any other level means the content is stored in plain form.
				object accessLevelObject = Attributes["Access"];
				return GuidHelper.GetGuid(accessLevelObject).Equals(PrivateLevel);
			}
		}

        public override bool IsUserAViewer
        {
            get
            {
                // FileIsViewedAttribute returns -1 when the attribute is absent and -2 when it is
                // null. Any negative value therefore triggers one load of FileIsViewed. If the
                // attribute is still missing or null after the load, the getter throws.
                if (FileIsViewedAttribute < 0)
                {
                    LoadGeneric(GroupAttributes.All, "FileIsViewed");

                    if (FileIsViewedAttribute < 0)
                        throw new InvalidDataException(string.Format("Для объекта {0} не загрузился реквизит {1}", EntityName, "FileIsViewed"), log);
                }
                // Any stored value above zero counts as viewed.
                return Attributes.GetInt("FileIsViewed") > 0;
            }
            set
            {
                if (State == ObjectState.New)
                {
                    //ничего не делаем, признак new выставлять не нужно, т.к.
                    //- при сохранении ресурса - сохраняется весь файл, который пометил IsUserAViewer
                    //- при сохранении ссылки на ресурс - ссылка не будет сохранена, т.к. она не изменилась
                    return;
                }

                // Contains is tested first so that the getter, which may load or throw, is not
                // reached when the attribute was never loaded. Equal values need no write.
                if (!Attributes.Contains("FileIsViewed") || value == IsUserAViewer)
                    return;
                var row = AttributeRow;
                row["FileIsViewed"] = value ? 1 : 0;
                // AcceptChanges makes the new flag the row's original value, so it is not treated
                // as a pending change that a later store would send.
                row.AcceptChanges();
            }
        }

        /// <summary>
        /// Encodes the attribute's state as -1 when absent, -2 when null, and otherwise its integer
        /// value. Only the IsUserAViewer getter reads it.
        /// </summary>
        private int FileIsViewedAttribute
        {
            get
            {
                if (!Attributes.Contains("FileIsViewed"))
                    return -1;
                if (Attributes["FileIsViewed"] == null)
                    return -2;
                return Attributes.GetInt("FileIsViewed");
            }
        }

        public bool IsViewed
        {
            get
            {
                // A new version counts as viewed. So does one whose content storage was already
                // created in this session, even if no bytes were read. Otherwise the Content
                // attribute must hold a non-empty value.
                if (this.State == ObjectState.New)
                {
                    return true;
                }

                if (this.__content != null)
                {
                    return true;
                }

                string page = Attributes.GetString("Content");
                return !string.IsNullOrEmpty(page);
            }
        }

        protected override string ListName
        {
            // Names the relation whose items this list holds. HasSignOperation and
            // HasSign4AnyOperation enumerate these items as signature objects.
            get { return "ESIGNS"; }
        }

        protected override bool SendModelKey
        {
            get { return false; }
        }

        /// <summary>
        /// Идентификатор файла-источника копии.
        /// Используется при массовом создании документов с начальными версиями из существующиго документа (репликация документов).
        /// </summary>
        public long SourceFileID { get; set; }


        public void Save(string newFileName)
        {
            OperationResult result;

            // Fixed-path save without edit-right checks: the delegate ignores the version it is
            // given and always returns newFileName.
            result = Save(delegate(IFileSource file) { return newFileName; }, false);

            // Only these four informational results are shown to the user. Every other result
            // except None, including other informational ones, becomes a BusinessLayerException.
            if (result.InfoType == MessageType.Information &&
                (result.Message == "errFileSaveViewRights"
                || result.Message == "errFileSaveWrongAccessLevel"
                || result.Message == "errDocServerFileNotFound"
                || result.Message == "errFileViewRights"))
            {
                BusinessLayerContext.ShowUserMessage(null, result);
            }
            else
            {
                if (result.InfoType != MessageType.None)
                {
                    throw new BusinessLayerException(result.Message, log);
                }
            }

        }

        /// <summary>
        /// Copies the version's current content to a path chosen through getPath, optionally as an
        /// edit checkout. The order is: document archive and deletion state, access level,
        /// existence (a deleted parent file is replaced by its actual successor), view rights and
        /// status, and, with checkEditRights, write rights, locking and lock ownership. Only after
        /// all of these is the content written to a temp file, the path requested and the file
        /// moved there. Each failed check returns an OperationResult instead of throwing.
        /// </summary>
        public OperationResult Save(ShowSaveFileDialogDelegate getPath, bool checkEditRights)
        {
            log.InfoFormat("Save: {0} `{1}`", (long)ModelKey, FullName);

            IDocumentFile parentFile = GetParentFile(GroupAttributes.Rights | GroupAttributes.Parameters);

            // The document is reached through the parent file's DocumentID reference. It is loaded
            // with rights and parameters before IsArchived, IsLogicalDeleted and CheckAccessLevel
            // are read.
            Document document = CommonUtils.Cast<Document>(parentFile.GetReference("DocumentID"));
            document.LoadGeneric(GroupAttributes.Rights | GroupAttributes.Parameters);

            // Archived and logically deleted documents block only edit checkouts; a plain save
            // still proceeds.
            if (checkEditRights)
            {
                if (document.IsArchived)
                    return new OperationResult(MessageType.Warning, "errFileEditForDocumentArchived");

                if (document.IsLogicalDeleted)
                    return new OperationResult(MessageType.Information, "errFileEditForDocumentLogicalDeleted");
            }

            if (false == document.CheckAccessLevel())
            {
                string objectTitle = parentFile.Attributes.GetString("DocName");
                return new OperationResult(MessageType.Information,
                    "errFileSaveWrongAccessLevel", OperationResult.MessageButtonsType.OK, objectTitle);
            }

            {
                // Reloads the minimal attribute set so that a deletion made elsewhere shows in
                // State before going further.
                Load("Minimal");

                if (parentFile.State == ObjectState.Deleted || State == ObjectState.Deleted)
                {
                    OperationResult r = new OperationResult(MessageType.Information, checkEditRights ? "errFileVersionEditWasDeleted" : "errFileVersionSaveWasDeleted");
                    r.AdditionalText = new object[] { Attributes["VerN"], parentFile.FullName };
                    return r;
                }

                parentFile.LoadGeneric(GroupAttributes.Parameters);

                if (parentFile.State == ObjectState.Deleted)
                {
                    IDocumentFile solidParent;

                    // When the parent file itself is deleted, the document is asked for its actual
                    // file. The save continues against that file and fails only if there is none
                    // or it is deleted too.
                    solidParent = document.GetActualDocumentFile(parentFile);

                    if (solidParent == null || solidParent.State == ObjectState.Deleted)
                    {
                        OperationResult r = new OperationResult(MessageType.Information, checkEditRights ? "errFileEditWasDeleted" : "errFileSaveWasDeleted");
                        r.AdditionalText = new object[] { parentFile.FullName };
                        return r;
                    }

                    parentFile = solidParent;
                }

                // Loaded again after the parent may have been replaced. The parent's RIGHTOBJECTS
                // are loaded so that the rights checks below use current data.
                Load("Minimal");
                parentFile.LoadGeneric(GroupAttributes.Parameters, "RIGHTOBJECTS");

                if (State == ObjectState.Deleted)
                {
                    OperationResult r = new OperationResult(MessageType.Information, checkEditRights ? "errFileVersionEditWasDeleted" : "errFileVersionSaveWasDeleted");
                    r.AdditionalText = new object[] { Attributes["VerN"], parentFile.FullName };
                    return r;
                }

                if (!CheckViewFileRights())
                {
                    return new OperationResult(MessageType.Information, "errFileSaveViewRights");
                }

                if (!CheckFileStatusFlagRights("ViewFlag"))
                {
                    return new OperationResult(MessageType.Warning, "wrnFileStatusView");
                }

                if (checkEditRights)
                {
                    {
                        AccessState state = GetWriteAccessState();

                        if (state == AccessState.Denied)
                        {
                            return new OperationResult(MessageType.Warning, "errFileEditRights");
                        }
                        else if (state == AccessState.StatusProhibited)
                        {
                            return new OperationResult(MessageType.Warning, "wrnFileStatusEdit");
                        }
                    }

                    // Locks only when CanEdit allows it. UpdateLockStatus then refreshes the lock
                    // data, so IsMyLock tells whether this user really holds the lock, including
                    // one taken earlier.
                    if (CanEdit)
                        LockObject();

                    UpdateLockStatus();
                    if (!IsMyLock)
                    {
                        // The warning names the current editor from CurEditorName and the file
                        // name with extension, formatted through the wrnFileLockedAnotherUser
                        // resource.
                        string userName = Attributes.GetString("CurEditorName");
                        string fileName = string.Format("{0}{1}", FileName, Extension);
                        string wrnFileLocked = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnFileLockedAnotherUser");
                        string message = string.Format(wrnFileLocked, fileName, userName);

                        return new OperationResult(MessageType.Warning, message);
                    }
                }

                #region Define save path

                string storePath = null;

                try
                {
                    // Content goes to a temporary file first, decrypted if needed. A null name
                    // means there is no content, and the save ends before any path is asked for.
                    string name = SaveAsTempFile();
                    if (name == null)
                    {
                        return new OperationResult(MessageType.Information, "errFileHasNoContent");
                    }
                    // getPath receives this version. A null path means the user cancelled: the
                    // lock taken for editing is released and the temp file removed.
                    storePath = getPath(this);
                    if (storePath != null)
                    {
                        // Any existing file at the target is deleted first because File.Move does
                        // not overwrite.
                        if (System.IO.File.Exists(storePath))
                        {
                            System.IO.File.Delete(storePath);
                        }
                        System.IO.File.Move(name, storePath);
                        // For an edit checkout, the parent file records where the editable copy
                        // now lives, under the GETVERSIONTOEDIT operation.
                        if (checkEditRights && IsMyLock)
                            ((DocumentFile)parentFile).SetEditPath(storePath, "GETVERSIONTOEDIT");

                        log.InfoFormat("Файл сохранён {0} `{1}`, storePath `{2}`", (long)ModelKey, FullName, storePath);
                    }
                    else
                    {
                        if (checkEditRights && IsMyLock)
                            UnlockObject();
                        System.IO.File.Delete(name);
                    }
                }
                catch (DocumentFileException ex)
                {
                    // A lock taken for editing is released before the error is turned into a
                    // result, so a failed checkout leaves no lock behind.
                    if (checkEditRights && IsMyLock)
                        UnlockObject();
                    switch (ex.ReasonCode)
                    {
                        case DocumentFileException.ErrorReason.DocServer:
                            {
                                OperationResult r = new OperationResult(MessageType.Information, "errDocServerFileNotFound");
                                r.AdditionalText = new object[] { FullName };
                                return r;
                            }

                        case DocumentFileException.ErrorReason.NoViewRights:
                            {
                                OperationResult r = new OperationResult(MessageType.Warning, "errFileViewRights");
                                r.AdditionalText = new object[] { FullName };
                                return r;
                            }
                        // Other reasons propagate unchanged to the caller.
                        default:
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    // Unexpected errors release the edit lock, are logged with the target path
                    // (null if getPath was not reached), and are rethrown.
                    if (checkEditRights && IsMyLock)
                        UnlockObject();
                    log.ErrorFormat("Ошибка сохранения файла {0} `{1}`, storePath `{2}`: {3}", (long)ModelKey, FullName, storePath, ex);
                    throw;
                }
                finally
                {
                    // Runs on every exit from the try, so lock data is refreshed whether the save
                    // succeeded, was cancelled or failed.
                    UpdateLockStatus();
                }

                #endregion

                return new OperationResult(MessageType.None);
            }
        }

        public void LoadContentAsync(VoidCallback callback)
        {
            // Delegates to ContentStorage, whose data source for this object is FileDataSource.
            Storage.LoadContentAsync(callback);
        }

        /// <summary>
        /// Writes the content to a temporary file and returns its path, or null when there is no
        /// content or the file could not be created. A stored private-level version is held
        /// encrypted. Its bytes are first written to a '.enc' file and then decrypted with _markand
        /// into a second temp file named after FullName, and that second path is returned.
        /// </summary>
        public string SaveAsTempFile()
        {
            log.Debug("Метод SaveAsTempFile, вход");

            if (!HasContent)
            {
                log.Error("Метод SaveAsTempFile, содержимое файла некорректно");
                return null;
            }
            // New versions are never decrypted here, because their storage still holds the plain
            // bytes that EncodeFile encrypts on saving.
            bool createEncFile = IsEncoded && (State != ObjectState.New);
            // The int argument is passed to GetFileNameInOS as the number of trailing characters
            // to cut from FileName, which lets the temp file manager ask for a shorter name.
            var getFileName = createEncFile ? new Func<int, string>(x => GetFileNameInOS(x) + ".enc")
                                            : new Func<int, string>(x => GetFileNameInOS(x));
            bool isRepeat = true;
            string fileName = string.Empty;
            string tempPath = null;
            if (_readOnlyMode.HasValue && !_readOnlyMode.Value) tempPath = FileUtils.EditedFilesPath;
            // Retries only after a PathTooLongException: the user is asked Yes/No and, on Yes,
            // picks another folder for the next attempt. On No the loop stops with fileName still
            // empty. Other errors come back as null from CreateTempFile and also end the loop.
            while (isRepeat)
            {
                try
                {
                    fileName = CreateTempFile(getFileName, _content, tempPath);
                    isRepeat = false;
                }
                catch (PathTooLongException)
                {
                    isRepeat = BusinessLayerContext.AskUser(null, new OperationResult(MessageType.Warning, "wrnFileNameIsTooLong", OperationResult.MessageButtonsType.YesNo));
                    if (isRepeat)
                        tempPath = BusinessLayerContext.ShowChoseFolderDialog(null);
                }
            }
            if (createEncFile && fileName != null && State != ObjectState.New)
            {
                string encFileName = fileName;
                // Empty target file for the decrypted copy, created through the overload that
                // takes a plain name.
                fileName = CreateTempFile(FullName, null);//файл, в который будет сохранена дешифрованная версия

                if (fileName == null)
                {
                    log.Error("Метод SaveAsTempFile, не удалось создать временный файл для дешифровки");
                    return null;
                }

                try
                {
                    SecurityContext.Current.DecodeFile(encFileName, fileName, _markand);
                }
                catch (SecurityClientException scexp)
                {
                    // Key lookup errors are reported as an unexpected document server error, with
                    // the original exception kept as inner. EncodeFile applies the same mapping.
                    if (scexp.ErrorCode == SecurityResult.MarkantError || scexp.ErrorCode == SecurityResult.MarkantNotFound)
                        scexp = new SecurityClientException(SecurityResult.UnexpectedDocServerError, scexp, log);
                    log.Warn("SaveAsTempFile", scexp);
                    throw scexp;
                }
            }

            log.DebugFormat("Метод SaveAsTempFile, выход. Имя временного файла: {0}", fileName);

            return fileName;
        }

        /// <summary>
        /// Opens a read-only temporary copy of the actual server content in an external viewer.
        /// Access level, view rights and file status are checked in that order, and each failure
        /// returns a localized message instead of throwing. Launch failures are logged and reported
        /// as an Error result.
        /// </summary>
        public OperationResult View(System.Windows.Forms.IWin32Window owner, IProcessAdapterFactory processAdapterFactory)
        {
            log.Debug("Метод View, вход");

            DocumentFile file = GetParentFile(GroupAttributes.Rights | GroupAttributes.Parameters);

            Document document = CommonUtils.Cast<Document>(file.GetReference("DocumentID"));


            if(false==document.CheckAccessLevel())
            {
                string objectTitle=file.Attributes.GetString("DocName");
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errWrongAccessLevel",objectTitle);
                return new OperationResult(MessageType.Information, message);
            }


            if (!CheckViewFileRights())
            {
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errFileViewRights", file.FullName);
                return new OperationResult(MessageType.Warning, message);
            }

			if (!CheckFileStatusFlagRights("ViewFlag"))
			{
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnFileStatusOpen", DocumentFile.GetFileStatusName(file));
				return new OperationResult(MessageType.Warning, message);
			}

            string name = GetActualContentAsTempFile();
            if (String.IsNullOrEmpty(name))
            {
                log.Error("Метод View, не удалось создать временный файл");
                return new OperationResult(MessageType.Error);
            }

            try
            {
                // The temp file is marked read-only so that changes made in the viewer are not
                // taken for edits. The completion callback is empty because nothing is taken back.
                System.IO.File.SetAttributes(name, System.IO.FileAttributes.ReadOnly);
                log.DebugFormat("Метод View, Старт процесса для файла. Имя временного файла: {0}", name);

                FileHelper.OpenFile(owner, this, name,
                    delegate(IFileSource file1, string fileName, bool modified, bool processExited, Exception exception)
                    {
                    }
                    ,
					processAdapterFactory, BusinessLayerContextProvider.BusinessContext);

                // Marks the current user as a viewer only after the file was opened.
                IsUserAViewer = true;
            }
            catch (Exception ex)
            {
                log.Error("Метод View, ошибка при запуске файла", ex);
                return new OperationResult(MessageType.Error);
            }

            log.Debug("Метод View, выход");

            OperationResult viewResult = new OperationResult(MessageType.None);
            // A successful view carries a ViewResult payload, which tells it apart from other None
            // results.
            viewResult.SetResult(new ViewResult());
            return viewResult;
        }

        //проверка доступа
        protected override bool CheckActionRights(string mainAction, string subAction)
        {
            // Rights are checked in the context of the owning business object through its VERSIONS
            // relation. A version not placed in such a container gets no rights.
            IBusinessObject parent = ContainerList.Container as IBusinessObject;
            if (parent != null)
            {
                return BusinessObject.DataSource.CheckActionRights(
                    mainAction,
                    ModelKey,
                    EntityName,
                    subAction,
                    parent.ModelKey,
                    parent.ObjectType,
                    "VERSIONS");
            }
            else
                return false;
        }

        /// <summary>
        /// текущее состояние доса на чтение, без учета текущего состояния на запись
        /// </summary>
		public AccessState GetReadAccessState()
		{
			// Rights are checked before the status flag, so Denied wins over StatusProhibited when
			// both apply.
			if (!CheckViewFileRights())
				return AccessState.Denied;

			if (!CheckFileStatusFlagRights("ViewFlag"))
				return AccessState.StatusProhibited;

            return AccessState.Granted;
		}

        /// <summary>
        /// текущее состояние доса на запись, без учета текущего состояния на чтение
        /// </summary>
        public AccessState GetWriteAccessState()
        {
            // Same order as GetReadAccessState, but it checks edit rights and the EditFlag status.
            if (!CheckEditFileRights())
                return AccessState.Denied;

            if (!CheckFileStatusFlagRights("EditFlag"))
                return AccessState.StatusProhibited;

            return AccessState.Granted;                            
        }

        /// <summary>
        /// Downloads the actual content to a temp file, locks the parent file and opens the copy
        /// for editing. editFinished is handed to FileHelper to be called when editing ends. The
        /// early exits only log and return the None result.
        /// </summary>
        public OperationResult Edit(System.Windows.Forms.IWin32Window owner, FileEditFinishedDelegate editFinished, IProcessAdapterFactory processAdapterFactory)
        {
            log.Debug("Метод Edit, вход");

            OperationResult result = new OperationResult(MessageType.None);

            string name = GetActualContentAsTempFile();
            if (string.IsNullOrEmpty(name))
            {
                log.ErrorFormat("Метод Edit, не удалось создать временный файл:{0}", name);
                return result;
            }

            DocumentFile file = GetReference("FILE") as DocumentFile;

            if (file == null)
            {
                log.Error("Метод Edit, не найден файл для текущей версии");
                return result;
            }

            file.UpdateLockStatus();
            // The lock is requested when nobody edits the file or the current user already does.
            // IsMyLock then decides, and a file held by someone else raises DocumentFileException
            // with LockedByAnotherUser.
            if (file.CurrentEditorID == 0 || file.CurrentEditorID == ObjectManager.Instance.CurrentUser.UserID)
                file.LockObject();
            if (file.IsMyLock)
            {
                log.DebugFormat("Метод Edit, Открываем временный файл:{0}", name);
                // The edit path is recorded before the editor starts, so the parent file knows
                // where the edited copy is.
                file.SetEditPath(name, "GETVERSIONTOEDIT");
                FileHelper.OpenFile(owner, this, name, editFinished, processAdapterFactory, BusinessLayerContextProvider.BusinessContext);
                IsUserAViewer = true;
            }
            else
            {
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "UnableToEditUnlockedFile");
                throw new DocumentFileException(message, DocumentFileException.ErrorReason.LockedByAnotherUser, log);
            }

            log.Debug("Метод Edit, выход");

            return result;
        }

        /// <summary>
        /// Storing a version is done by storing its parent file. For an existing file that lacks
        /// DocumentCardID, that attribute is loaded first so the file's store request has it.
        /// </summary>
        public override IAsyncResultEx BeginStore()
        {
            log.Debug("Метод BeginStore, вход");

            DocumentFile file = GetParentFile(GroupAttributes.All);

            if ((!file.Attributes.Contains("DocumentCardID") || file.Attributes["DocumentCardID"] == null) && file.State != ObjectState.New)
            {
                file.LoadGeneric(GroupAttributes.All, "DocumentCardID");
            }

            IAsyncResultEx result = file.BeginStore();

            log.Debug("Метод BeginStore, выход");

            return result;
        }

        /// <summary>
        /// The matching EndStore goes to the container of the list this version belongs to, which
        /// must implement IStorable. Without a list, or with another container type, it throws.
        /// </summary>
        public override StoreResult EndStore(IAsyncResultEx request)
        {
            log.Debug("Метод EndStore, вход");

            if (ContainerList == null)
                throw new LoggedException("Метод EndStore, выход, отсутствует родительский список", log);

            IObjectListContainer container = ContainerList.Container;

            if (container is IStorable == false)
                throw new LoggedException("Метод EndStore, выход, некорректный контейнер", log);

            log.Debug("Метод EndStore, выход");

            return (container as IStorable).EndStore(request);
        }

        protected override System.Collections.Specialized.NameValueCollection FillObjectData()
        {
            // The bytes are copied into the attribute for serialization only when Content is among
            // the modified attributes. The finally block clears the attribute again even if
            // serialization throws, so the bytes never stay in the attribute row.
            if (Attributes.GetModifiedAttributes().Any(a => a == "Content"))
            {
                Attributes["Content"] = Storage.GetBytes();
                try
                {
                    return base.FillObjectData();
                }
                finally
                {
                    Attributes["Content"] = null; //Чтобы не хранить дважды все данные.
                }
            }
            else
            {
                return base.FillObjectData();
            }
        }

        /// <summary>
        /// Builds the write request for action CREATE or UPDATE. The order is: the operation and
        /// its signatures, then encryption handling, then all attributes except Content, then
        /// Content itself when it must be sent.
        /// </summary>
        protected override void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
        {
            if (action == "CREATE")
            {
                Document document = (Document)this.GetParentFile().GetDocument();
                // A version created for a reregistered document is recorded as a new file,
                // otherwise as a new version. Object keys are added only on creation.
                string operName = document.IsReregistered ? "NEWFILE" : "NEWVERSION";
                FillOperation(objectBuilder, operName);
                base.FillObjectKeys(objectBuilder);
            }
            else if (action == "UPDATE")
            {
                FillOperation(objectBuilder, "PUTVERSION");
            }

            bool encodeExistingVersion = false;

            // Encrypted versions take one of two paths. On UPDATE of a document whose AccessID is
            // not 1000, the content is decrypted through SaveAsTempFile and imported back in plain
            // form, and the plain bytes are sent below. Otherwise EncodeFile runs: on CREATE it
            // encrypts the content, and on UPDATE it only fills keys for the current recipients.
            if (IsEncoded)
            {
                Document document = GetReference("DocumentID") as Document;

                if (document != null && action == "UPDATE")
                {
                    int accessLevelID = document.Attributes.GetInt("AccessID");
                    encodeExistingVersion = accessLevelID != 1000; //не нужно перешифровывать версию, если документ открыт для всех
                }

                if (encodeExistingVersion)
                {
                    string fileName = this.SaveAsTempFile();
                    this.Storage.ImportFile(fileName);//безо всякого шифрования заливаем
                    BackgroundTasks.JobUtils.SafeDelete(fileName);
                }
                else
                {
                    this.EncodeFile(objectBuilder, action);
                }
            }

            base.FillObjectData(objectBuilder, action, "Content");

            // Content is sent on creation, for plain versions, and after the decryption above. An
            // encrypted UPDATE handled by EncodeFile sends no content, only the new keys. An empty
            // storage is sent as an empty string.
            if (action == "CREATE" || !IsEncoded ||encodeExistingVersion)
            {
                if (!this._content.HasContent)
                {
                    objectBuilder["Content"] = string.Empty;
                }
                else
                {
                    MultiStreamFile.SetContent(objectBuilder, this._content);
                }
            }
        }

        /// <summary>
        /// Writes the operation type ID. With security enabled, it also signs the version content
        /// and then signs the operation over that object signature, both base64-encoded. A failed
        /// content signature aborts the save with an exception.
        /// </summary>
        private void FillOperation(IObjectBuilder objectBuilder, string operationTypeName)
        {
            long operTypeID = VocabulariesLists.Instance.GetOperTypeIDByName(operationTypeName);
            objectBuilder["operationID"] = operTypeID;

            if (SecurityContext.Current.Enabled)
            {
                SignFormat format = VocabulariesLists.Instance.GetOperTypeSignFormat(operationTypeName);

                byte[] objectSign;

                if (!CreateSign(format, out objectSign))
                {
                    string fileName = StringUtils.AppendExtension(FileName, Extension);
                    throw new BusinessLayerException(log, "Ошибка при подписи версии файла {0}", fileName);
                }

                objectBuilder["objectESign"] = Convert.ToBase64String(objectSign);

                byte[] operSign = Operation.Sign(operTypeID, objectSign);

                objectBuilder["operationESign"] = Convert.ToBase64String(operSign);
            }
        }

        /// <summary>
        /// Batch path for a new version. It adds an AddVersionOperation tied to the containing
        /// operation, runs the signing and encryption steps, and attaches the content stream last,
        /// after EncodeFile may have replaced the storage bytes. Existing versions are only logged
        /// and add nothing.
        /// </summary>
        protected internal override void JoinToBatch(ObjectBatchContext context)
        {
            log.Debug("JoinToBatch");

            if (State == ObjectState.New)
            {
                AddVersionOperation op = new AddVersionOperation {FileLocalIdRef = context.ContainerOperation, SourceFileID = this.SourceFileID };
                context.Operations.Add(op);
                JoinToBatch(context, "NEWVERSION");
                ContentStorageStreamSource streamsource = new ContentStorageStreamSource(this.Storage);
                op.ContentID = context.AttachStream(streamsource);
            }
            else
            {
                log.WarnFormat("JoinToBatch: State {0}", State);
            }
        }

        /// <summary>
        /// Same as the other batch method, but for the first version of a new file. The
        /// AddFileOperation carries the name, file type and source file, and the operation name is
        /// NEWFILE.
        /// </summary>
        internal void JoinToBatch(ObjectBatchContext context, DocumentFile file)
        {
            log.Debug("JoinToBatch(file)");

            if (State == ObjectState.New)
            {
                AddFileOperation op = new AddFileOperation
                {
                    DocumentLocalIdRef = context.ContainerOperation,
                    Name = FileName,
                    FileTypeId = Attributes.GetLong("FileType"),
                    SourceFileID = this.SourceFileID
                };
                context.Operations.Add(op);
                JoinToBatch(context, "NEWFILE");
                ContentStorageStreamSource streamsource = new ContentStorageStreamSource(this.Storage);
                op.ContentID = context.AttachStream(streamsource);
            }
            else
            {
                log.WarnFormat("JoinToBatch: State {0}", State);
            }
        }

        /// <summary>
        /// The caller must already have added the Add*Operation as the first operation of the
        /// context, because that is the one flagged HasSignedOperation. The content is signed
        /// before EncodeFile runs, so the signature covers the plain bytes.
        /// </summary>
        private void JoinToBatch(ObjectBatchContext context, string operName)
        {
            if (SecurityContext.Current.Enabled)
            {
                AddFileOperation fileop = context.Operations[0] as AddFileOperation;
                AddVersionOperation versionop;
                if (fileop != null)
                    fileop.HasSignedOperation = true;
                else
                {
                    versionop = context.Operations[0] as AddVersionOperation;
                    if (versionop != null) versionop.HasSignedOperation = true;
                }

                long operTypeID = VocabulariesLists.Instance.GetOperTypeIDByName(operName);
                SignFormat format = VocabulariesLists.Instance.GetOperTypeSignFormat(operName);

                byte[] objectSign;

                if (!CreateSign(format, out objectSign))
                    throw new BusinessLayerException(log, "Ошибка при подписи нового файла {0}", FullName);

                byte[] operSign = Operation.Sign(operTypeID, objectSign);

                // OPERATION
                ObjectBatchContext operationEntityContext = context.CreateContext();
                // Signature records go into a child context. OPERATION references the file by its
                // local ref, and both OBJECTESIGN and OPERATIONESIGN reference that operation
                // through the child context's own local ref.
                operationEntityContext.OperationKind = SaveOperationType.Undefined;
                string fileRef = BatchOperation.MakeLocalRef(context.GetReferenceID());
                CreateOperation operationEntityInsert = new CreateOperation
                {
                    EntityName = "OPERATION",
                    Members = new Dictionary<string, object>()
                    {
                        {"OPERATIONTYPE", operTypeID}, {"Object", fileRef}, {"VersionESign", 65539}
                    }
                };
                operationEntityContext.Operations.Add(operationEntityInsert);

                // OBJECTESIGN
                string operationRef = BatchOperation.MakeLocalRef(operationEntityContext.GetReferenceID());
                CreateOperation objectEsignEntityInsert = new CreateOperation
                {
                    EntityName = "OBJECTESIGN",
                    Members = new Dictionary<string, object>()
                     {
                         {"Operation", operationRef},{"Object", fileRef},{"Sign", objectSign}
                     }
                };
                operationEntityContext.Operations.Add(objectEsignEntityInsert);

                // OPERATIONESIGN
                CreateOperation operationEsignEntityInsert = new CreateOperation()
                {
                    EntityName = "OPERATIONESIGN",
                    Members = new Dictionary<string, object>()
                     {
                         {"Operation", operationRef},{"Sign", operSign}
                     }
                };
                operationEntityContext.Operations.Add(operationEsignEntityInsert);
            }
            // Encryption runs whether or not security signing is enabled.
            if (IsEncoded)
                EncodeFile(context);
        }

        /// <summary>
        /// Проверяет подпись версии, хранится в дата-строке 'VERSIONS'.
        /// Использует данные из дата-таблицы BODY:
        /// Может загружать эти данные явно.
        /// </summary>
        /// <param name="dr">Строка, которая содержит подпись версии.
        /// </param>
		public override bool CheckSignature(DataRow dr, bool initializedSecurityRequired)
		{
			// Checks one row of the version signature table and writes the outcome into it. It
			// fills the display columns, runs the basic checks, reloads the actual content from
			// the server, writes it to a temp file, and verifies the row's Sign bytes against that
			// file. The result is mapped to a CheckSign code plus joined detail texts. Any failure
			// along the way marks the row SignCheckError and returns false.
			if (String.IsNullOrEmpty(FileName))
			{
				Load("ListItem");
			}

            // ObjectName is set before the basic check, along with FileName and FileVersion when
            // the table has those columns, so these values show even for rows that fail the check.
            dr["ObjectName"] = FullName;

            if(dr.Table.Columns.Contains("FileName"))
            {
                dr["FileName"]=StringUtils.AppendExtension(FileName,Extension);
                dr["FileVersion"] = this.MajorVersion;
            }

            if (!SignCheckHelper.CheckSignatureBasic(dr, initializedSecurityRequired))
            {
                return false;
            }
            
            List<string> checkSignDetails = new List<string>();

			//Может быть дополнительная запись.
			string details = dr["CheckSignDetails"].ToString();
			// Text already in CheckSignDetails is kept as the first detail, with trailing spaces
			// trimmed.
			if (!String.IsNullOrEmpty(details))
			{
				checkSignDetails.Add(details.TrimEnd());
			}

			var sign1 = (byte[])dr["Sign"];

			try
			{
                // Waits for background loads before discarding and reloading the content, so the
                // check uses the server's bytes rather than local or half-loaded ones.
                Storage.WaitForPendingLoads();
				LoadActualServerContent();
			}
            catch (DocumentFileException exp)
            {
                log.Error("CheckSignature: не удалось получить актуальную версию файла с сервера, id=" + (long)ModelKey, exp);

                dr.BeginEdit();
                dr["CheckSign"] = SignCheckError;
                checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSFileError"));
                dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
                dr.EndEdit();

                return false;
            }

			string tempFileName = null;
			// Security errors while writing the temp file add their localized text to the details;
			// document file errors are only logged. In both cases the empty-name check below ends
			// the check.
			try
			{
				tempFileName = SaveAsTempFile();
			}
			catch (SecurityClientException scexp)
			{
			    OperationResult result = SecurityHelper.GetErrorResult(scexp, null);
			    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("MessagesGroup", result.Message, (result.AdditionalText ?? new object[] {})));
			    string message = result.GetResult<string>();
			    if(!String.IsNullOrEmpty(message))
					checkSignDetails.Add(message);
			}
			catch (DocumentFileException d)
			{
				log.Error("CheckSignature: Не удалось сохранить версию id=" + (long)ModelKey, d);
			}

			// A null or empty name covers no content, a failed temp file, or an error caught
			// above. The row is marked SignCheckError with the SSFileError text.
			if (String.IsNullOrEmpty(tempFileName))
			{
				log.Error("Метод CheckSignature, не удалось сохранить версию во временном файле");

				dr.BeginEdit();
				dr["CheckSign"] = SignCheckError;
				checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSFileError"));
				dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
				dr.EndEdit();

				return false;
			}

			SignCheckResult checkResult;
			
			try
			{
				// A verifier exception becomes OtherError, which the switch below maps to
				// SignCheckError.
				checkResult = SecurityContext.Current.VerifyFileSign(tempFileName, sign1);
			}
			catch (SecurityClientException scexp)
			{
                checkResult = SignCheckResult.OtherError;
                OperationResult result = SecurityHelper.GetErrorResult(scexp, null);
                checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("MessagesGroup", result.Message, (result.AdditionalText ?? new object[] { })));
                string message = result.GetResult<string>();
                if (!String.IsNullOrEmpty(message))
                    checkSignDetails.Add(message);
			}

			// Deletion failures are only logged; the result is written regardless.
			try
			{
				File.Delete(tempFileName);
			}
			catch(Exception e)
			{
				log.Error("Метод CheckSignature, не удалось удалить временный файл", e);
			}

			dr.BeginEdit();
            switch (checkResult)
            {
                case SignCheckResult.Success:
                    dr["CheckSign"] = SignCorrect;
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSOk"));
                    break;
                case SignCheckResult.SignInvalid:
                    dr["CheckSign"] = SignIncorrect;
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSignature"));
                    break;
                default:
                    dr["CheckSign"] = SignCheckError;
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT"));
                    break;
            }
            dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
			dr.EndEdit();

			// NotSignedByServer also counts as success even though the row is marked as an error by the
			// default branch.
			return checkResult == SignCheckResult.Success || checkResult == SignCheckResult.NotSignedByServer;
		}

        /// <summary>
        /// Rechecks every signature in the version's list. CheckSign and KeyID are computed
        /// columns, so their expressions and read-only flags are dropped first. A copy of the table
        /// is then checked row by row, and the checked copy replaces the original in Data. External
        /// signatures are processed the same way afterwards.
        /// </summary>
        public void CheckVersionSignature()
		{
			if (_Content == null)
			{
				log.Error("Метод CheckVersionSignature, таблица подписей отсутствует");
				return;
			}

            try
            {
                // Initialization errors are only logged; each row check then reports the problem
                // itself.
                SecurityContext.Current.CheckInitialized();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Во время инициализации ПБ возникла ошибка: {0}", ex.Message);
            }
			DataTable tableContent = _Content;
			tableContent.BeginInit();
			//Очищаем колонки
			tableContent.Columns["CheckSign"].Expression = "";
			tableContent.Columns["CheckSign"].ReadOnly = false;
			tableContent.Columns["KeyID"].Expression = "";
			tableContent.Columns["KeyID"].ReadOnly = false;
			tableContent.EndInit();

			//Копируем таблицу
			DataTable newTableContent = tableContent.Copy();

			//Меняем содержимое копии таблицы
			newTableContent.BeginLoadData();
			foreach (DataRow row in newTableContent.Rows)
				CheckSignature(row, true);
			newTableContent.EndLoadData();
			// AcceptChanges keeps the written results from showing as pending edits after the
			// merge.
			newTableContent.AcceptChanges();

			//Заменяем старую таблицу новой.
			Data.BeginInit();
			// The original table is removed before the merge so that the checked copy takes its
			// place.
			Data.Tables.Remove(tableContent);
			Data.EndInit();
			Data.Merge(newTableContent);

            CheckExternalSignatures();
		}

        /// <summary>
        /// Same rebuild as in CheckVersionSignature, applied to the EXTERNALSIGNATURES list with
        /// CheckExternalSignature run on each row.
        /// </summary>
        private void CheckExternalSignatures()
        {
            var externalSignsList = this["EXTERNALSIGNATURES"];
            DataTable table = externalSignsList._GetContent();
            table.BeginInit();
            //Очищаем колонки
            table.Columns["CheckSign"].Expression = "";
            table.Columns["CheckSign"].ReadOnly = false;
            table.Columns["KeyID"].Expression = "";
            table.Columns["KeyID"].ReadOnly = false;
            table.EndInit();

            //Копируем таблицу
            DataTable newTable = table.Copy();

            //Меняем содержимое копии таблицы
            newTable.BeginLoadData();
            foreach (DataRow row in newTable.Rows)
                CheckExternalSignature(row);
            newTable.EndLoadData();
            newTable.AcceptChanges();

            //Заменяем старую таблицу новой.
            Data.BeginInit();
            Data.Tables.Remove(table);
            Data.EndInit();
            Data.Merge(newTable);
        }

        /// <summary>
        /// Checks a signature made outside the system. Unlike CheckSignature: a missing or empty
        /// signature sets SignNotChecked; signer data (key, date, name, organisation, department,
        /// position) is copied from GetExtSignInfo when the security context is initialized; any
        /// problem gathered up to that point returns false without verifying; and NotSignedByServer
        /// counts as Success. The finally block closes the row edit on every exit.
        /// </summary>
        public bool CheckExternalSignature(DataRow dr)
        {
            if (String.IsNullOrEmpty(FileName))
                Load("ListItem");
            dr.BeginEdit();
            try
            {
                dr["ObjectName"] = FullName;

                if (dr.Table.Columns.Contains("FileName"))
                {
                    dr["FileName"] = StringUtils.AppendExtension(FileName, Extension);
                    dr["FileVersion"] = this.MajorVersion;
                }

                if (!SecurityContext.Current.Enabled)
                {
                    log.Warn("CheckExternalSignature, система безопасности выключена");
                    dr["CheckSign"] = SignCheckError;
                    dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSDisabled");
                    return false;
                }

                if (!dr.Table.Columns.Contains("Signature"))
                {
                    log.Error("CheckExternalSignature, поле с подписью отсутствует");
                    dr["CheckSign"] = SignNotChecked;
                    dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSign");
                    return false;
                }

                object oSignature = dr["Signature"];
                if (oSignature == null || oSignature == DBNull.Value)
                {
                    log.Error("CheckExternalSignature, подпись отсутствует");
                    dr["CheckSign"] = SignNotChecked;
                    dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSign");
                    return false;
                }
                List<string> checkSignDetails = new List<string>();
                // The stored value is converted to bytes, and an empty array is treated like a
                // missing signature.
                byte[] signature = CommonUtils.ConvertTo<byte[]>(oSignature);
                if (signature.Length == 0)
                {
                    log.Error("CheckExternalSignature, подпись отсутствует");
                    dr["CheckSign"] = SignNotChecked;
                    dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSign");
                    return false;
                }
                // информация по подписи
                dr["CheckSign"] = SignCheckError;
                // The row was just preset to SignCheckError, so every early return below leaves it
                // marked as an error.
                ExtSignInfo info = null;
                if (SecurityContext.Current.Initialized)
                {
                    // информация о подписи
                    try
                    {
                        info = SecurityContext.Current.GetExtSignInfo(signature);
                    }
                    catch (SecurityClientException ex)
                    {
                        log.Error("CheckExternalSignature: ", ex);
                        checkSignDetails.Add(ex.Message);
                    }
                }
                if (info == null)
                {
                    log.Warn("CheckExternalSignature, не удалось получить полную информацию о подписи");
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSChechSignError"));
                }
                else
                {
                    if (!dr.Table.Columns.Contains("KeyID"))
                    {
                        log.Warn("CheckExternalSignature, информация об идентификаторе ключа подписи отсутствует");
                        dr["CheckSign"] = SignCheckError;
                        checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSKeyIDError"));
                    }
                    else dr["KeyID"] = info.KeyID;
                    dr["SignDate"] = info.Timestamp;
                    dr["SignerName"] = info.Issuer;
                    dr["SignerOrganisation"] = info.Organisation;
                    dr["SignerDepartment"] = info.Department;
                    dr["SignerPosition"] = info.Position;
                }
                // Any detail collected so far means the signer data could not be read. The row
                // keeps SignCheckError and verification is skipped.
                if (checkSignDetails.Count > 0)
                {
                    dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
                    return false;
                }
                // проверка подписи документа
                try
                {
                    Storage.WaitForPendingLoads();
                    LoadActualServerContent();
                }
                catch (DocumentFileException ex)
                {
                    log.Error("CheckExternalSignature: не удалось получить актуальную версию файла с сервера, id=" + (long)ModelKey, ex);
                    dr.BeginEdit();
                    dr["CheckSign"] = SignCheckError;
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSFileError"));
                    dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
                    dr.EndEdit();
                    return false;
                }
                string tempFileName = null;
                try
                {
                    tempFileName = SaveAsTempFile();
                }
                catch (SecurityClientException scexp)
                {
                    OperationResult result = SecurityHelper.GetErrorResult(scexp, null);
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("MessagesGroup", result.Message, (result.AdditionalText ?? new object[] { })));
                    string message = result.GetResult<string>();
                    if (!String.IsNullOrEmpty(message))
                        checkSignDetails.Add(message);
                }
                catch (DocumentFileException d)
                {
                    log.Error("CheckExternalSignature: Не удалось сохранить версию id=" + (long)ModelKey, d);
                }
                if (String.IsNullOrEmpty(tempFileName))
                {
                    log.Error("Метод CheckExternalSignature, не удалось сохранить версию во временном файле");
                    dr["CheckSign"] = SignCheckError;
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSFileError"));
                    dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
                    return false;
                }
                SignCheckResult checkResult;
                try
                {
                    checkResult = SecurityContext.Current.VerifyFileSign(tempFileName, signature);
                }
                catch (SecurityClientException scexp)
                {
                    checkResult = SignCheckResult.OtherError;
                    OperationResult result = SecurityHelper.GetErrorResult(scexp, null);
                    checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("MessagesGroup", result.Message, (result.AdditionalText ?? new object[] { })));
                    string message = result.GetResult<string>();
                    if (!String.IsNullOrEmpty(message))
                        checkSignDetails.Add(message);
                }
                //для внешних подписей не выполняем заверку на сервере безопасности, считаем их корректными. 
                if (checkResult == SignCheckResult.NotSignedByServer)
                {
                    checkResult = SignCheckResult.Success;
                    log.InfoFormat("Метод CheckExternalSignature, внешняя подпись не заверена сервером безопасности (ID={0})",dr["ID"]);
                }
                try
                {
                    File.Delete(tempFileName);
                }
                catch (Exception e)
                {
                    log.Error("Метод CheckExternalSignature, не удалось удалить временный файл", e);
                }
                dr.BeginEdit();
                // NotSignedByServer was already turned into Success above, so only Success,
                // SignInvalid and other errors reach this switch.
                switch (checkResult)
                {
                    case SignCheckResult.Success:
                        dr["CheckSign"] = SignCorrect;
                        checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSOk"));
                        break;
                    case SignCheckResult.SignInvalid:
                        dr["CheckSign"] = SignIncorrect;
                        checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSignature"));
                        break;
                    default:
                        dr["CheckSign"] = SignCheckError;
                        checkSignDetails.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT"));
                        break;
                }
                dr["CheckSignDetails"] = StringUtils.Join(checkSignDetails);
				return checkResult == SignCheckResult.Success || checkResult == SignCheckResult.NotSignedByServer;
            }
            finally
            {
                dr.EndEdit();
            }
        }

        /// <summary>
        /// Проверить наличие невалидированной корректной подписи указанной операции у текущего пользователя
        /// </summary>
        public bool HasSignOperation(Guid operationTypeID)
        {
            // Loads the EDS mode when the list table is absent. It then returns true on the first
            // signature whose operation type matches and whose LogicalUserID equals the current
            // user's ID converted by GuidHelper.
            if (_Content == null)
            {
                Load("EDS");
            }
            foreach (BusinessObject esign in this)
            {
                if (esign.Attributes.GetGuid("OperTypeID") == operationTypeID
                    && esign.Attributes.GetGuid("LogicalUserID") == GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when some signature in the list was made for this major version and has SignState
        /// '+'. Both values are compared as strings; for example, VersionESign 3 with MajorVersion
        /// 3 matches. Items lacking either attribute are skipped.
        /// </summary>
        public bool HasSign4AnyOperation()
        {
            log.Debug("Метод HasSign4AnyOperation, вход");

            if (_Content == null)
            {
                Load("EDS");
            }
            foreach (BusinessObject esign in this)
            {
                //Подпись только подписью, операция любая
                object oMajorVersionInSign = esign.Attributes["VersionESign"];
                object oSignState = esign.Attributes["SignState"];
                if (oMajorVersionInSign == null || oSignState == null)
                {
                    //Для папки такиех атрибутов нет.
                    continue;
                }

                if (oMajorVersionInSign.ToString() == MajorVersion.ToString() && oSignState.ToString() == "+")
                {
                    log.Debug("Метод HasSign4AnyOperation, выход. Результат:true");

                    return true;
                }
            }

            log.Debug("Метод HasSign4AnyOperation, выход. Результат:false");

            return false;
        }

        /// <summary>
        /// Signs the content as written by SaveAsTempFile, so a stored encrypted version is signed
        /// in decrypted form. It returns false, with signature null, when security is off or no
        /// temp file could be made. Errors from SignFile propagate after the temp file is deleted.
        /// </summary>
        public override bool CreateSign(SignFormat format, out byte[] signature)
        {
            signature = null;
            //при разработке может быть выключена система безопасности
            if (!SecurityContext.Current.Enabled)
            {
                log.Info("Sign. Security is turned off");
                return false;
            }

            string tempFile = SaveAsTempFile();
            if (String.IsNullOrEmpty(tempFile))
            {
                log.Warn("Метод Sign, не удалось сохранить версию во временном файле");
                return false;
            }

            try
            {
                signature=SecurityContext.Current.SignFile(tempFile, format);

                return true;
            }
            finally
            {
                try
                {
                    File.Delete(tempFile);
                }
                catch (Exception e)
                {
                    log.Error("Метод Sign, не удалось удалить временный файл", e);
                }
            }
        }
        #endregion

		#region Overrides

		/// <summary>
		/// The FILE reference resolves to a DOCUMENTFILE object, and GetParentFile relies on this.
		/// </summary>
		protected override string GetReferenceType(string name)
		{
			log.Debug("Метод GetReferenceType");

			if (name == "FILE")
                return "DOCUMENTFILE";
			else
				return base.GetReferenceType(name);
		}

		/// <summary>
		/// Adds a BODY relation to the read request only for the Body load mode, asking for the
		/// body in Full mode. Reload uses this to get the BODY row that holds the key.
		/// </summary>
		protected override void FillReadObjectNode(IObjectBuilder objectBuilder, string loadMode)
		{
			log.Debug("Метод FillReadObjectNode, вход");

			base.FillReadObjectNode(objectBuilder, loadMode);

			string bodyLoadMode = GetBodyLoadMode(loadMode);

			if (!String.IsNullOrEmpty(bodyLoadMode))
			{
				IObjectBuilder bodyNode = CreateBodyRelation(objectBuilder);
				FillBodyRelation(bodyNode, bodyLoadMode);
			}

			log.Debug("Метод FillReadObjectNode, выход");
		}

		#endregion

		#region Support func

		private static IObjectBuilder CreateBodyRelation(IObjectBuilder versionNode)
		{
			log.Debug("Метод CreateBodyRelation");

			return versionNode.CreateReference("BODY");
		}

		private static void FillBodyRelation(IObjectBuilder bodyNode, string loadMode)
		{
			log.Debug("Метод FillBodyRelation, вход");

			bodyNode.TableName = "BODY";
			bodyNode.LoadMode = loadMode;

			log.Debug("Метод FillBodyRelation, выход");
		}

		private static string GetBodyLoadMode(string loadMode)
		{
			log.Debug("Метод GetBodyLoadMode, вход");

			if (loadMode == "Body")
			{
				log.Debug("Метод GetBodyLoadMode, выход, возвращаемое значение: Full");
				return "Full";
			}

			log.Debug("Метод GetBodyLoadMode, выход, возвращаемое значение: пустая строка");
			return null;
		}

		/// <summary>
		/// Creates a temp file named from fileName and fills it from storage, or leaves it empty
		/// when storage is null (used for output targets). Any error is logged and returns null, so
		/// callers must check the result.
		/// </summary>
		private static string CreateTempFile(string fileName, ContentStorage storage)
		{
			log.DebugFormat("Метод CreateTempFile, вход. Имя файла [{0}]", fileName);

			try
			{
                string tempFile = TemporaryFilesManager.CreateTempFileName(fileName);
                if (storage != null)
                {
                    storage.SaveTo(tempFile);
                }
                else
                {
                    File.WriteAllBytes(tempFile, new byte[0]);
                }
                return tempFile;
			}
			catch (Exception ex)
			{
				log.Error("Метод CreateTempFile, ошибка при создании временного файла", ex);
				return null;
			}
		}

        /// <summary>
        /// Same as the name-based overload, but the name comes from a function the temp file
        /// manager may call with a shortening count. PathTooLongException is rethrown so that
        /// SaveAsTempFile can ask the user for another folder; other errors still return null.
        /// </summary>
        private static string CreateTempFile(Func<int, string> getFileName, ContentStorage storage, string tempPath)
        {
            log.DebugFormat("Метод CreateTempFile, вход. Имя файла [{0}]", getFileName(0));

            try
            {
                string tempFile = TemporaryFilesManager.CreateTempFileName(getFileName, tempPath);
                if (storage != null)
                {
                    storage.SaveTo(tempFile);
                }
                else
                {
                    File.WriteAllBytes(tempFile, new byte[0]);
                }
                return tempFile;
            }
            catch (PathTooLongException exc)
            {
                log.Error("Метод CreateTempFile, слишком длинное имя файла", exc);
                throw exc;
            }
            catch (Exception ex)
            {
                log.Error("Метод CreateTempFile, ошибка при создании временного файла", ex);
                return null;
            }
        }

		/// <summary>
		/// Builds the recipients of an encrypted version from the document's USERS list, keyed by
		/// user ID. An empty SID aborts with an exception, and duplicate IDs are logged with the
		/// first entry kept. Entries with the master key SID are skipped, and the master key user
		/// is added once after the loop.
		/// </summary>
		private Dictionary<long, CryptUserInfo> GetCryptUserList()
		{
			Document document = GetReference("DocumentID") as Document;

			if (document == null)
				throw new LoggedException("Метод EncodeFile, не найден родительский документ", log);

			var userList = document["USERS"];

            Dictionary<long, CryptUserInfo> result = new Dictionary<long, CryptUserInfo>();
			foreach (var user in userList.Where().Members("ID", "SID"))
			{
				string sid = user.GetString("SID");

				if (String.IsNullOrEmpty(sid))
					throw new LoggedException("Метод EncodeFile, пустой идентификатор пользователя", log);

				if (sid != MasterKeyUserSID)
				{
					long id = user.GetLong("ID");

                    if (result.ContainsKey(id))
					{
						log.WarnFormat("SID пользователя {0} встретился более одного раза!", sid);
					}
					else
					{
						result.Add(id, new CryptUserInfo(sid));
					}
				}
			}

			result.Add(MasterKeyUserID, new CryptUserInfo(MasterKeyUserSID));

			return result;
		}

		/// <summary>
		/// On UPDATE the content is not touched: CalculateMarkands receives the current _markand
		/// and the recipients, and it fills their keys. Otherwise the plain content is written to a
		/// temp file and encrypted into another one for all recipients, and the encrypted bytes
		/// replace the storage content. Key errors are remapped as in SaveAsTempFile, and both temp
		/// files are removed on every path.
		/// </summary>
		internal void EncodeFile(IObjectBuilder objectBuilder, string action)
		{
            var cryptUsers = GetCryptUserList();

            var users = cryptUsers.Values.ToArray();
			string fileName = null, encryptFileName = null;
			try
			{
				if (action == "UPDATE")
				{
					SecurityContext.Current.CalculateMarkands(_markand, users);
				}
				else
				{
					fileName = CreateTempFile(OriginalTempFile, _content);
					encryptFileName = CreateTempFile(EncodedTempFile, null);

					SecurityContext.Current.EncodeFile(fileName, encryptFileName, users);

					try
					{
						this.Storage.ImportFile(encryptFileName);
					}
					catch (Exception ex)
					{
						System.Diagnostics.Debug.Assert(false, ex.Message);

						throw new LoggedException("Метод EncodeFile, не удалось прочитать зашифрованную версию", ex, log);
					}
				}
			}
            catch (SecurityClientException scexp)
            {
                if (scexp.ErrorCode == SecurityResult.MarkantError || scexp.ErrorCode == SecurityResult.MarkantNotFound)
                    scexp = new SecurityClientException(SecurityResult.UnexpectedDocServerError, scexp, log);
                throw scexp;
            }
            finally
            {
                BackgroundTasks.JobUtils.SafeDelete(fileName);
                BackgroundTasks.JobUtils.SafeDelete(encryptFileName);
            }

			// Writes one MARKANDS child per recipient, chained with CreateNext after the first,
			// each with the user ID, the base64 key and the CREATE action. _markand ends as the
			// key of the recipient whose SID equals the current user's.
			objectBuilder = objectBuilder.CreateChild("MARKANDS");
			_markand = null;
			int markandIndex = 0;
			foreach (var pair in cryptUsers)
			{
				CryptUserInfo info = pair.Value;

				string sid = info.SID;

				if (ObjectManager.Instance.CurrentUser.SID == sid)
				{
					_markand = info.Markand;
				}

				if (markandIndex > 0)
					objectBuilder = objectBuilder.CreateNext();

				objectBuilder["ID"] = pair.Key;
				objectBuilder["Markant"] = Convert.ToBase64String(info.Markand);
				objectBuilder["action"] = "CREATE";
				markandIndex++;
			}
		}
        /// <summary>
        /// Batch variant: it always encrypts the content and adds one MARKAND create operation per
        /// recipient, pointing at the file through the context's local reference. Here the current
        /// user is matched by user ID, not by SID.
        /// </summary>
        internal void EncodeFile(ObjectBatchContext context)
        {
            log.DebugFormat("EncodeFile(NI): {0}", this.ID);

            Dictionary<long, CryptUserInfo> cryptUsers = this.GetCryptUserList();

            var users = cryptUsers.Values.ToArray();
            string fileName = null, encryptFileName = null;
            try
            {
                fileName = CreateTempFile(OriginalTempFile, _content);
                encryptFileName = CreateTempFile(EncodedTempFile, null);

                SecurityContext.Current.EncodeFile(fileName, encryptFileName, users);

                try
                {
                    this.Storage.ImportFile(encryptFileName);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.Assert(false, ex.Message);

                    throw new LoggedException("Не удалось прочитать зашифрованную версию", ex, log);
                }
            }
            catch (SecurityClientException scexp)
            {
                if (scexp.ErrorCode == SecurityResult.MarkantError || scexp.ErrorCode == SecurityResult.MarkantNotFound)
                    throw new SecurityClientException(SecurityResult.UnexpectedDocServerError, scexp, log);
                throw;
            }
            finally
            {
                BackgroundTasks.JobUtils.SafeDelete(fileName);
                BackgroundTasks.JobUtils.SafeDelete(encryptFileName);
            }

            _markand = null;
            long currentUserID = CurrentUserInstance.UserID;
            string fileRef = BatchOperation.MakeLocalRef(context.GetReferenceID());
            foreach (var pair in cryptUsers)
            {
                CryptUserInfo info = pair.Value;
                long userID = pair.Key;
                log.DebugFormat("EncodeFile(NI): user {0}, sid {1}, fileref {2}", userID, info.SID, fileRef);
                
                if (userID == currentUserID)
                {
                    _markand = info.Markand;
                }

                CreateOperation markandInsert = new CreateOperation()
                {
                    EntityName = "MARKAND",
                    Members = new Dictionary<string, object>()
                    {
                        {"ObjectRef", fileRef }, {"ID", userID}, {"Markant", info.Markand}
                    }
                };
                context.Operations.Add(markandInsert);
            }
        }

		/// <summary>
		/// Reads the current user's key from the first BODY row into _markand. It returns false
		/// when the table, the Markand column or every row is missing. A non-byte value leaves
		/// _markand unchanged but still returns true.
		/// </summary>
		private bool GetContent(bool throwError)
		{
			DataTableCollection tables=Data.Tables;

            if (!tables.Contains("BODY"))
			{
				log.Debug("Метод GetContent, выход, таблица BODY отсутствует");
				return false;
			}

            DataTable table=tables["BODY"];

			if (!table.Columns.Contains("Markand"))
			{
				log.Error("Метод GetContent, выход, колонка с ключом отсутствует");
				return false;
			}

            DataRowCollection rows=table.Rows;

            if (rows.Count == 0)
			{
				log.Warn("Метод GetContent, выход, таблица BODY пуста");
				return false;
			}

            DataRow row=rows[0];

			object markand = row["Markand"];

			if (markand is byte[])
				_markand = (byte[])markand;

			return true;
		}

        /// <summary>
        /// Сохраняет во временном файле актуальную серверную версию файла и возвращает имя файла
        /// </summary>
        /// <returns>Имя временного файла</returns>
        public string GetActualContentAsTempFile()
        {
            // New versions have nothing on the server, so only stored ones are refreshed before
            // the temp file is written.
            if (State != ObjectState.New) 
                LoadActualServerContent();

            return SaveAsTempFile();
        }

        internal void LoadActualServerContent()
        {
            // Drops the content held locally and asks the storage to ensure content again, which
            // for this object goes through FileDataSource.LoadFile.
            Storage.Discard();
            Storage.EnsureContext();
        }

		#endregion

		#region Override func

		/// <summary>
		/// A change to FileID starts an update and is always allowed; other attributes follow the
		/// base rules.
		/// </summary>
		protected override bool OnAttributeChanging(string name, object value)
		{
			if (name == "FileID")
			{
				BeginUpdate();
				return true;
			}
			else
				return base.OnAttributeChanging(name, value);
		}

		#endregion

		#region Затенения

        /// <summary>
        /// New versions pass because nothing about them is stored yet. Otherwise the parent file
        /// decides, and no parent means no right.
        /// </summary>
        public bool CheckFileStatusFlagRights(string flagName)
        {
            if (State == ObjectState.New)
            {
                return true;
            }

            DocumentFile file = GetReference("FILE") as DocumentFile;

            if (file != null)
            {
                return file.CheckFileStatusFlagRights(flagName);
            }

            return false;
        }

        public bool CheckChangeNameRight()
        {
            // Like most rights checks in this region, this one defers to the parent DocumentFile
            // and answers false when the FILE reference is not a DocumentFile.
            DocumentFile file = GetReference("FILE") as DocumentFile;
            if(file!=null)
                return file.CheckChangeNameRight();
            return false;
        }

        public bool CheckChangeStatusRight()
        {
            DocumentFile file = GetReference("FILE") as DocumentFile;
            if (file != null)
                return file.CheckChangeStatusRight();
            return false;
        }

        public bool CheckChangeFileRights()
        {
            DocumentFile file = GetReference("FILE") as DocumentFile;
            if (file != null)
                return file.CheckChangeFileRights();
            return false;
        }

        /// <summary>
        /// Unlike most checks here, a new version always passes, and the parent is loaded with all
        /// attribute groups. A missing parent is logged with an attribute dump.
        /// </summary>
        public bool CheckViewFileRights()
        {
			if(State == ObjectState.New)
			{
				return true;
			}

            DocumentFile file = GetParentFile(GroupAttributes.All);
            if (file != null)
                return file.CheckViewFileRights();
			else
			{
				log.WarnFormat("CheckViewFileRights: file==null, id {0}; {1}", ID, DumpAttributes());
				return false;
			}
				
        }

        public bool CheckDeleteVersionRights()
        {
            DocumentFile file = GetReference("FILE") as DocumentFile;
            if (file != null)
                return file.CheckDeleteVersionRights();
            return false;
        }

        public bool CheckEditFileRights()
        {
            DocumentFile file = GetReference("FILE") as DocumentFile;
            if (file != null)
                return file.CheckEditFileRights();
            return false;
        }

        public bool CheckDeleteFileRights()
        {
            DocumentFile file = GetReference("FILE") as DocumentFile;
            if (file != null)
                return file.CheckDeleteFileRights();
            return false;
        }

        /// <summary>
        /// Queries LDMAILVERSION records whose VersionID equals this version's ID. With
        /// excludeDeleted, a second condition that MailStateID is not equal to 5 is combined in. It
        /// returns true when the query yields any row, and false when the result or its table is
        /// missing.
        /// </summary>
        public bool HasSheafInstruction(bool excludeDeleted)
        {
            IEntity instruction = base.GetEntity("LDMAILVERSION");
            IAttribute versionIdAttr = instruction.GetAttribute("VersionID");
            IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, versionIdAttr, this.ID);
            if (excludeDeleted)
            {
                IAttribute instructionStateAttr = instruction.GetAttribute("MailStateID");
                var notDeletedConstraint = new AttributeConstraint(ConstraintOperations.NotEqual, instructionStateAttr, 5);
                constraint = GroupConstraint.Combine(new []{constraint, notDeletedConstraint});
            }

            string queryString = ConstraintSaver.ConstraintSave(constraint);
            DataSet queryResult = BusinessObject.DataSource.GetObjectsList("LDMAILVERSION", 0, 1, GroupAttributes.Parameters, null, queryString, null);

            if (queryResult != null)
            {
                DataTable sheafTable = queryResult.Tables["LDMAILVERSION"];
                if (sheafTable != null)
                    return sheafTable.Rows.Count > 0;
            }

            return false;
        }

		#endregion

        #region Static members

        /// <summary>
        /// Loads by ID with the Parameters attribute group.
        /// </summary>
        public static FileVersion GetInstance(Guid id)
        {
            return GetInstance(id, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Parameters);
        }

        internal static FileVersion GetInstance(DataRow row)
        {
            return (FileVersion)((IBusinessObjectFactory)ObjectManager.Instance).GetBusinessObject(row, "VERSION");
        }

        /// <summary>
        /// Поиск версии файла в контейнере. Возвращает null если версии нет или если она
        /// не содержит необходимых атрибутов.
        /// </summary>
        /// <param name="id">Идентификатор последней версии файла</param>
        /// <param name="mode">Требуемый уровень детализации атрибутов версии файла</param>
        public static FileVersion FindInstance(Guid id, GroupAttributes mode)
        {
            // Returns the cached object only if it already has the requested attributes. Mode All
            // accepts any cached instance; otherwise IsInMode must confirm. A cached version
            // lacking the mode gives null rather than being loaded.
            FileVersion ret = (FileVersion)((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(id, "VERSION");
            if (ret == null || mode == GroupAttributes.All || ret.IsInMode(mode.ToString()))
            {
                return ret;
            }
            return null;
        }

        public static FileVersion GetInstance(Guid id, GroupAttributes mode)
        {
            return (FileVersion)BusinessObject.GetInstance(id, "VERSION", mode);
        }

		public static FileVersion Create(DataRow objectData)
		{
			return (FileVersion)BusinessObject.Create(objectData, "VERSION");
		}

        /// <summary>
        /// Fills the attributes a fresh first version shows before it is stored: version 1, the
        /// current user as creator and editor, the current time and the storage length.
        /// AcceptChanges then keeps these values from being sent as changes.
        /// </summary>
        internal void SetTempAttributes(DocumentFile file)
        {
            DataRow row = AttributeRow;
            string userName = ObjectManager.Instance.CurrentUser.Name;
            DateTime dt = DateTime.Now;


            SetTempAttribute("MajorVersion", 1);
            SetTempAttribute("VerN", 1);
            SetTempAttribute("CreateDateTime", dt);
            SetTempAttribute("VersionCreatorName", userName);
            SetTempAttribute("EditData", dt);
            SetTempAttribute("EditorName", userName);
            SetTempAttribute("Size", this.Storage.Length);
            SetTempAttribute("LastEditDateTime", dt);
            SetTempAttribute("LastEditor", userName);
            row.AcceptChanges();
        }
       
        /// <summary>
        /// Copies another version's content and descriptive attributes into this one and records
        /// the source's ID in SourceFileID. An encrypted source is decrypted through SaveAsTempFile
        /// and imported as plain bytes; a plain one is copied storage to storage. AcceptChanges
        /// leaves the copied attributes unmarked.
        /// </summary>
        public void CopyData(FileVersion sourceVersion)
        {
            this.SourceFileID = sourceVersion.ID;//идентифицирует файл-источник

            sourceVersion.EnsureMode(GroupAttributes.Specified);
            if (sourceVersion.IsEncoded)
            {
                string fileName = sourceVersion.SaveAsTempFile();
                this.Storage.ImportFile(fileName);                
            }
            else
                 this.Storage.Import(sourceVersion.Storage);

            SetTempAttribute("FileName", sourceVersion.FileName);
            SetTempAttribute("FileExtension", sourceVersion.Attributes["FileExtension"]);
            SetTempAttribute("MajorVersion", sourceVersion.MajorVersion);
            SetTempAttribute("VerN", sourceVersion.Attributes["VerN"]);
            SetTempAttribute("CreateDateTime", sourceVersion.Attributes["CreateDateTime"]);
            SetTempAttribute("VersionCreatorName", sourceVersion.Attributes["VersionCreatorName"]);
            SetTempAttribute("EditData", sourceVersion.Attributes["EditData"]);
            SetTempAttribute("EditorName", sourceVersion.Attributes["EditorName"]);
            SetTempAttribute("Size", sourceVersion.Storage.Length);
            SetTempAttribute("LastEditDateTime", sourceVersion.Attributes["LastEditDateTime"]);
            SetTempAttribute("LastEditor", sourceVersion.Attributes["LastEditor"]);
            
            SetTempAttribute("FileType", sourceVersion.Attributes["FileType"]);
            this.AttributeRow.AcceptChanges();
        }
		#endregion

		#region Реляции

        /// <summary>
        /// Версии файла, которому принадлежит версия.
        /// </summary>
        public IObjectList Versions
        {
            get
            {
                // Returns the version list of the parent file, or null when there is no parent.
                DocumentFile file = GetParentFile(GroupAttributes.All);
                return file != null ? file.Versions : null;
            }
        }

        /// <summary>
        /// Заполняет версию локальным файлом: содержимое, имя и расширение.
        /// </summary>
        public void Initialize(string fullName)
        {
            // For example, 'C:\docs\report.v2.docx' gives FileName 'report.v2' and FileExtension
            // 'docx'. A path whose name is only an extension, such as '.txt', leaves the name
            // empty, and the FileName setter throws.
            Storage.ImportFile(fullName);
            FileName = System.IO.Path.GetFileNameWithoutExtension(fullName);
            Attributes["FileExtension"] = System.IO.Path.GetExtension(fullName).TrimStart('.');
        }

        /// <summary>
        /// Both overloads resolve the FILE reference. This one loads all attribute groups and
        /// returns null if the reference is not a DocumentFile.
        /// </summary>
        public IDocumentFile GetParentFile()
        {
            return GetReference("FILE", GroupAttributes.All) as DocumentFile;
        }

        public DocumentFile GetParentFile(GroupAttributes loadMode)
        {
            return GetReference("FILE", loadMode) as DocumentFile;
        }

		#endregion

        #region Access rights

        /// <summary>
        /// Copies the document's AccessID into Access, which IsEncoded reads, and the parent file's
        /// StatusID into StatusFile. It throws when the document reference is missing.
        /// </summary>
        public void UpdateAccess()
        {
            Document document = GetReference("DocumentID") as Document;
            if (document == null)
                throw new LoggedException("UpdateAcсess не найден родительский документ", log);

            long access = document.Attributes.GetLong("AccessID");
            SetTempAttribute("Access", access);

            DocumentFile file = GetParentFile(GroupAttributes.Rights | GroupAttributes.Parameters);
            SetTempAttribute("StatusFile", file.Attributes["StatusID"]);
        }
        #endregion

        #region Непонятные функции

        /// <summary>
        /// Fetches the version content from the server into fileName. BODY is removed first so that
        /// Load('Body') reads the key row afresh. In sync mode the body and key are loaded before
        /// the download, and a missing BODY row ends with callback(null) and no download. In async
        /// mode the callback is wrapped: after a successful download the body and key are loaded,
        /// and the original callback always gets the first error met, or null.
        /// </summary>
        private void Reload(string fileName, bool sync, VoidCallback callback)
		{
            //Загрузка контента теперь делается здесь, так как пользовательский код 
			//мог изменять контент версии, но ничего не сохранять. 
			//В такой ситуции полагалось, что после Discard контент будет реально возвращен с сервера
			if (Data.Tables.Contains("BODY"))
			{
				Data.Tables.Remove("BODY");
			}

			log.InfoFormat("Reload, {0}", ID);

            if (sync)
            {
                Load("Body");
                if (!GetContent(true))
                {
                    callback(null);
                    return;
                }
            }
            else
            {
                VoidCallback subCallback = callback;
                callback = delegate(Exception ex)
                {
                    if (ex != null)
                    {
                        subCallback(ex);
                        return;
                    }

                    try
                    {
                        Load("Body");
                        GetContent(true);
                    }
                    catch (Exception e)
                    {
                        log.Warn("Метод Reload. Ошибка при загрузке таблицы BODY", e);
                        ex = e;
                    }
                    finally
                    {
                        subCallback(ex);
                    }
                };
            }

            // Server errors become DocumentFileException. DocServer failures carry the file's
            // FullName in Data, access denials become NoViewRights, and internal errors use the
            // default reason. Save maps the first two to user messages.
            try
            {
                BusinessObject.DataSource.GetFileContent(ID, fileName, sync, callback);
            }
            catch (DocServerException e)
            {
                DocumentFileException ex = new DocumentFileException(e.Message, DocumentFileException.ErrorReason.DocServer, e, log);
                ex.Data["FileName"] = this.FullName;
                throw ex;
            }
            catch (AccessDeniedException e)
            {
                throw new DocumentFileException(e.Message, DocumentFileException.ErrorReason.NoViewRights, e, log);
            }
            catch (InternalServerException e)
            {
                throw new DocumentFileException(e.Message, e, log);
            }
		}

        /// <summary>
        /// Reading Storage creates the content storage if it never existed, so disposing an
        /// untouched version creates one and disposes it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Storage.Dispose();
        }

        public string GetFileNameInOS() //без удаления символов - нужно при работе с тревоги, когда имя файла уже содержит расширение
        {
            return GetFileNameInOS(0);
        }
        /// <summary>
        /// Builds an OS file name from the txtFileNameInOS resource pattern. The pattern is filled
        /// with FileName minus deleteCharacters trailing characters, the document's registration
        /// number and date, the major version and the extension. If nothing of the name is left,
        /// the result is empty. The date uses the culture's short date pattern with its separator
        /// replaced by '_'; for example, 'dd.MM.yyyy' becomes 'dd_MM_yyyy'.
        /// </summary>
        public string GetFileNameInOS(int deleteCharacters)
        {
            string filename = string.Empty;

            if (FileName.Length > deleteCharacters)
                filename = FileName.Substring(0, FileName.Length - deleteCharacters);

            if (String.IsNullOrEmpty(filename))
                return string.Empty;

            DateTimeFormatInfo dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            string dateFormatStr = dateFormat.ShortDatePattern.Replace(dateFormat.DateSeparator, "_");
            DocumentFile file = GetParentFile(GroupAttributes.Rights | GroupAttributes.Parameters);
            Document document = file.GetDocument(GroupAttributes.Rights | GroupAttributes.Parameters);

            string filenameInOS = TalbeViaResourceManager.Instance.GetString("FormsGroup", "txtFileNameInOS",
                    filename, document.RegistrationNumber,
                    document.RegistrationDate.Date.ToString(dateFormatStr),
                    MajorVersion,
                    Extension);
            // Characters not allowed in Windows file names (backslash, slash, colon, asterisk,
            // question mark, quote, angle brackets and bar) are replaced with '_'.
            return System.Text.RegularExpressions.Regex.Replace(filenameInOS, @"[\\/:\*\?""<>|]", "_");
        }
        #endregion Непонятные функции

        /// <summary>
        /// Data source handed to ContentStorage. Loads for stored versions go to Reload, while a
        /// new version has nothing on the server, so its callback is called at once with no error.
        /// </summary>
        class FileDataSource : IServerDataSource
        {
            private FileVersion _version;

            public FileDataSource(FileVersion version)
            {
                _version = version;
            }

            #region IServerDataSource Members

            public void LoadFile(string fileName, bool sync, VoidCallback callback)
            {
                if (_version.State == ObjectState.New)
                {
                    callback(null);
                    return;
                }

                _version.Reload(fileName, sync, callback);
            }

            /// <summary>
            /// Waits on the handle through the shared data source's synchronisation context and
            /// returns its result.
            /// </summary>
            public bool WaitHandle(WaitHandle handle, TimeSpan timeout)
            {
                return _version.ServerDataSource.SyncronizationContext.WaitOne(handle,timeout);
            }

            #endregion
        }
	}
}
