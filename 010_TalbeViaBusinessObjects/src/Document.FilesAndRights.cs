/*
 * Loads a document's data from the server and keeps its cached state current, manages its files
 * and file versions, exports and registers documents as XML, and checks user rights and access
 * levels. Every file operation first calls EnsureActualState, which compares the cached State
 * attribute with the server's value and reloads main attributes on a mismatch, and then hands the
 * work to StateStrategy. Server reads pass a callback that stores the returned DataSet and error
 * in local variables, which are read as soon as the call returns. Access checks go through the
 * document's user access list, the current, creator and physical users, and, for level 1000, the
 * security client's recipient check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Utils;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using log4net;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Документ.
    /// </summary>
    public partial class Document : CardDescribed, IRuntimeDocument
    {
        #region BusinessObject Members

        /// <summary>
        /// Определить правила разбора данных для списков
        /// </summary>
        /// <param name="state"></param>
        /// <param name="result">Результат</param>
        /// <param name="exception">Исключение</param>
        /// <returns>реализация правил разбора данных</returns>
        /// <remarks>Если метод вернет null, результаты запроса разбираться не будут, запрос считается ленивым</remarks>
        protected override ParseDataSchema GetParseListDataSchema(ObjectListSupplier.ListCallbackState state, DataSet result, Exception exception)
        {
            // если грузим список файлов, то надо разобрать версии
            if (state.List.Name == Sheafs.Name)
                return ParseDataSchema.Get(ParseDataOptions.Sheafs);

            // Every list except the one named Sheafs.Name uses the base class's parsing rules.
            return base.GetParseListDataSchema(state, result, exception);
        }

        #endregion

        /// <summary>
        /// After the base load, a document still in the Uncomplete state gets a second load of the
        /// same entity group and member names from the schema, with the same sync flag and
        /// callback.
        /// </summary>
        public override void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            base.Load(loadSchema, constraint, sync, asyncCallback, asyncState);
            if (State == ObjectState.Uncomplete)
            {
                Load(loadSchema.EntityGroup, loadSchema.EntityMembersName, sync, asyncCallback, asyncState);
            }
        }

        /// <summary>
        /// Skips the load when the object is already in the "AllAttributes" mode, so repeated calls
        /// do not go to the server again.
        /// </summary>
        public void Load()
        {
            if (!IsInMode("AllAttributes"))
            {
                Load(GroupAttributes.AllAttributes);
            }
        }

        public void Load(GroupAttributes loadMode, params string[] additionalMembers)
        {
            // A new document has nothing stored on the server yet, so the load is skipped with
            // only a warning.
            if (State == ObjectState.New)
            {
                log.WarnFormat("Load(GroupAttributes,params string[]): вызвана загрузка для нового объекта. id={0}, entity {1}", ModelKey, EntityName);
                return;
            }
            // Loads synchronously (true) with no callback or callback state.
            Load(loadMode, additionalMembers, true, null, null);
        }

        /// <summary>
        /// Unlike Load(GroupAttributes, ...), this has no check for a new object and always runs
        /// the synchronous load.
        /// </summary>
        public override void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers)
        {
            Load(loadMode, additionalMembers, true, null, null);
        }

        /// <summary>
        /// Before the base read action is built, the document's key attributes are fetched again to
        /// learn its current entity name and card ID. Null or empty data is only logged, and the
        /// base read still runs.
        /// </summary>
        protected override IActionBuilder CreateReadAction(IRequestBuilder request, bool setLock)
        {
            DataSet data = LoadActualDocumentData(ID);
            if (data == null)
            {
                log.ErrorFormat("Данные документа не получены: ID={0}", ID);
            }
            else if (data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0)
            {
                log.ErrorFormat("По документу пришли пустые данные: ID={0}", ID);
            }
            else
            {
                // When the received type differs from the current one, the strategy is rebuilt
                // from the first table's name and its first row.
                if (AdjustDataSetIfReceivedTypeChanged(data))
                    UpdateStrategy(data.Tables[0].TableName, data.Tables[0].Rows[0]);
                // Only the first row of the first table is used for EntityName and CardID.
                DataTable table = data.Tables[0];
                ((IDictionary<string, object>)Attributes).Add("EntityName", table.Rows[0]["EntityName"]);
                ((IDictionary<string, object>)Attributes).Add("CardID", table.Rows[0]["CardID"]);
            }
            return base.CreateReadAction(request, setLock);
        }

        /// <summary>
        /// Reads only key attributes for the given ID. The callback writes into local variables, so
        /// reading ds and loadError right after GetDocument relies on the callback having run
        /// before the call returns; otherwise ds stays null.
        /// </summary>
        private static DataSet LoadActualDocumentData(long uid)
        {
            var schema = new LoadSchema(GroupAttributes.KeyAttributes, null, null);
            DataSet ds = null;
            Exception loadError = null;
            DataSource.GetDocument(-1, uid, schema.EntityGroup, schema.EntityMembersName, DocumentType.All,
                new DataSetCallback((data, error, options) =>
                {
                    ds = data;
                    loadError = error;
                }), true);
            // The callback's error is rethrown as BusinessLayerException, keeping its message and
            // inner exception.
            if (loadError != null)
                throw new BusinessLayerException(loadError.Message, loadError.InnerException, log);
            return ds;
        }

        public static string ExportToXml(Guid documentID, XmlExportOptions options)
        {
            return DataSource.ExportDocumentToXml(documentID, options);
        }

        /// <summary>
        /// withDicts chooses DocumentWithDictionaries instead of Document. The XML is built for
        /// this document's UID and then saved to filePath.
        /// </summary>
        public void ExportToXml(string filePath, bool withDicts)
        {
            XmlExportOptions options = withDicts ? XmlExportOptions.DocumentWithDictionaries : XmlExportOptions.Document;
            string xml = DataSource.ExportDocumentToXml(UID, options);
            XmlUtils.SaveXml(xml, filePath);
        }

        public static int RegisterDocumentFromXml(string xml, long journalId)
        {
            return DataSource.RegisterDocumentFromXml(xml, journalId);
        }

        /// <summary>
        /// Compares extensions case-insensitively by upper-casing both sides, but compares file
        /// names exactly. extension must not be null. Returns the first match, or null if nothing
        /// matches or the match is not an IDocumentFile.
        /// </summary>
        public IDocumentFile GetFileByFullName(string fileName, string extension)
        {
            extension = extension.ToUpper();
            IFile found = null;
            foreach (IFile file in Files)
            {
                if (file.FileName == fileName && file.Extension.ToUpper() == extension)
                {
                    found = file;
                    break;
                }
            }
            return found as IDocumentFile;
        }

        public bool CheckAllowAddFile()
        {
            // The state is refreshed first because the strategy's answer depends on the document's
            // current state.
            EnsureActualState();
            return StateStrategy.CheckAllowAddFile();
        }

        /// <summary>
        /// The journal is either the containing Journal or, for an ArchiveJournal, its registration
        /// journal. Its RIGHTS member is loaded before the right is checked.
        /// </summary>
        public bool CheckAddFileToJournalRight()
        {
            Journal journal = null;
            object container = ((IObjectListBase)ContainerList).Container;
            if (container is Journal)
            {
                journal = (Journal)container;
            }
            else if (container is ArchiveJournal)
            {
                var archiveJournal = (ArchiveJournal)container;
                journal = archiveJournal.GetRegistrationJournal();
            }
            ((ILoadable)journal["RIGHTS"]).Load("RIGHTS");
            return journal.CheckCreateFileRight();
        }

        public IOperationResult AddFiles(IEnumerable<string> fileNames)
        {
            // Like every file operation below, this first syncs the cached state with the server
            // so that StateStrategy acts on the server's state.
            EnsureActualState();
            return StateStrategy.AddFiles(fileNames);
        }

        public IOperationResult AddFile(string fullName, long fileStatusID, string fileName)
        {
            EnsureActualState();
            return StateStrategy.AddFile(fullName, fileStatusID, fileName);
        }

        public IOperationResult AddFile(string fullName)
        {
            EnsureActualState();
            return StateStrategy.AddFile(fullName);
        }

        public OperationResult DeleteFile(Guid fileID)
        {
            EnsureActualState();
            return StateStrategy.DeleteFile(fileID);
        }

        public OperationResult DeleteFileVersion(Guid versionID, Guid fileID)
        {
            EnsureActualState();
            return StateStrategy.DeleteFileVersion(versionID, fileID);
        }

        /// <summary>
        /// Example: cached State 3 and server State 5 lead to a reload of main attributes, while
        /// equal values skip the reload.
        /// </summary>
        private void EnsureActualState()
        {
            decimal actualState = GetActualDocumentState();
            if (Attributes.GetDecimal("State") != actualState)
            {
                LoadGeneric(GroupAttributes.MainAttributes);
            }
        }

        /// <summary>
        /// Marks the signatures, files and operations lists as needing a reload.
        /// </summary>
        private void OnFileListChanged()
        {
            ((IObjectListBase)Signatures).NeedsReload = true;
            ((IObjectListBase)Files).NeedsReload = true;
            ((IObjectListBase)DocOperations).NeedsReload = true;
        }

        /// <summary>
        /// A cached State of 0 returns 0 without a server call, so EnsureActualState never reloads
        /// such a document. Missing or empty data also gives 0, which triggers a reload when the
        /// cached State is nonzero.
        /// </summary>
        private decimal GetActualDocumentState()
        {
            if (Attributes.GetDecimal("State") == 0m)
                return 0m;

            var schema = new LoadSchema(GroupAttributes.KeyAttributes, null, null);
            DataSet ds = null;
            Exception loadError = null;
            DataSource.GetDocument(-1, ID, schema.EntityGroup, schema.EntityMembersName, DocumentType.All,
                new DataSetCallback((data, error, options) =>
                {
                    ds = data;
                    loadError = error;
                }), true);
            if (loadError != null)
                throw new BusinessLayerException(loadError.Message, loadError.InnerException, log);
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return 0m;
            // State is read from the first row's "State" column and converted to decimal.
            return CommonUtils.ConvertTo<decimal>(ds.Tables[0].Rows[0]["State"]);
        }

        /// <summary>
        /// Reloads key attributes together with the FILES and VERSIONS members. It then removes the
        /// file from the FILES list and evicts any cached DocumentFile with that ID, so the file is
        /// built again the next time it is used.
        /// </summary>
        public void RefreshFileVersion(long fileID)
        {
            LoadGeneric(GroupAttributes.KeyAttributes, "FILES", "VERSIONS");
            IBusinessObject file = this[(CompoundKey)fileID];
            if (file != null)
                RemoveObject("FILES", file);
            DocumentFile cached = DocumentFile.FindInstance(fileID, GroupAttributes.Any);
            if (cached != null)
            {
                cached.RemoveFromCache();
            }
        }

        private DocumentFile CreateNewFile(string path)
        {
            // The new file is created empty and then initialized from the given path.
            log.InfoFormat("CreateNewFile: к документу {0} добавляется новый файл `{1}`", ModelKey, path);
            DocumentFile file = CreateNewEmptyFile();
            file.Initialize(path);
            return file;
        }

        /// <summary>
        /// The file is created in the document's internal list, which must be a
        /// ModifiableObjectList. Otherwise, or when the created object is not a DocumentFile, a
        /// DocumentFileException is thrown.
        /// </summary>
        private DocumentFile CreateNewEmptyFile()
        {
            var list = InternalList as ModifiableObjectList;
            if (list == null)
            {
                throw new DocumentFileException("Внутренний список не является модифицируемым", log);
            }
            var file = ((SimpleObjectList)list).CreateNewObject() as DocumentFile;
            if (file == null)
            {
                throw new DocumentFileException("Новый файл не создан", log);
            }
            file.SetReference("DocumentID", this);
            // A document that is not yet saved is also passed as CreatedDocument, in addition to
            // the DocumentID reference.
            if (State == ObjectState.New)
                file.CreatedDocument = this;
            // Every new file starts with the default status from FileStatusOriginal.
            file.SetReference("StatusFile", FileStatusOriginal);
            return file;
        }

        /// <summary>
        /// Scans the FILESTATUSES vocabulary on each access and returns the first status whose
        /// DefaultFlag is "+", or null when none has it.
        /// </summary>
        public static IIdentifiableBusinessObject FileStatusOriginal
        {
            get
            {
                foreach (IIdentifiableBusinessObject status in BusinessObject.VocabulariesList["FILESTATUSES"])
                {
                    if (((IBusinessObject)status).Attributes.GetString("DefaultFlag") == "+")
                    {
                        return status;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Files and CreateNewEmptyFile both use InternalList, so newly created files appear in
        /// this list.
        /// </summary>
        public IModifiableList<IFile> Files
        {
            get { return (IModifiableList<IFile>)InternalList; }
        }

        /// <summary>
        /// The document is its own list container.
        /// </summary>
        public IObjectListContainer Belongs
        {
            get { return this; }
        }

        /// <summary>
        /// Списки документа по имени списка.
        /// </summary>
        public IObjectListContainer ObjectList
        {
            get { return this; }
        }

        /// <summary>
        /// Reads the DOCOPERATIONS list through the base class's name indexer.
        /// </summary>
        public IObjectList DocOperations
        {
            get { return base["DOCOPERATIONS"]; }
        }

        public IModifiableList<IDocumentOperation> AgreementList
        {
            // Caches the DocOperations list cast to IModifiableList<IDocumentOperation>. If the
            // cast gives null, nothing is cached and the cast is tried again on the next read. The
            // setter replaces the cached list.
            get { return _agreementList ?? (_agreementList = DocOperations as IModifiableList<IDocumentOperation>); }
            set { _agreementList = value; }
        }

        public FileVersion GetLastVersionOfFile(Guid fileId)
        {
            // Cast<DocumentFile> throws InvalidCastException if any element of Files is not a
            // DocumentFile. An unknown fileId gives null.
            DocumentFile file = Files.Cast<DocumentFile>().FirstOrDefault(f => f.UID == fileId);
            return file != null ? file.DefaultVersion : null;
        }

        public DocumentFile GetNewFile(CompoundKey id)
        {
            return (DocumentFile)GetNewObject(id);
        }

        /// <summary>
        /// Returns one file for each version, in the order of the versions, so two versions of one
        /// file give that file twice. The lookup order is: the files list by the version's
        /// ModelKey, then a file with the same FileNumber attribute, then the version's parent file
        /// after its key attributes are loaded. When all three fail, BusinessLayerException is
        /// thrown.
        /// </summary>
        public IList<DocumentFile> GetFilesForVersions(IObjectList versions)
        {
            if (versions.Count < 0)
                return null;

            IModifiableList<IFile> files = Files;
            var result = new List<DocumentFile>(versions.Count);
            foreach (FileVersion version in versions)
            {
                var file = (DocumentFile)((IObjectList<IFile>)files)[version.ModelKey];
                if (file == null)
                {
                    if (version.Attributes.Contains("FileNumber"))
                    {
                        int fileNumber = version.Attributes.GetInt("FileNumber");
                        foreach (DocumentFile candidate in files)
                        {
                            if (fileNumber == candidate.Attributes.GetInt("FileNumber"))
                            {
                                file = candidate;
                                break;
                            }
                        }
                    }
                    if (file == null)
                    {
                        version.LoadGeneric(GroupAttributes.KeyAttributes);
                        file = version.GetParentFile(GroupAttributes.Any);
                    }
                }
                if (file == null)
                {
                    throw new BusinessLayerException(log, "Не найден файл для версии id={0}", new object[] { version.ModelKey });
                }
                result.Add(file);
            }
            return result;
        }

        /// <summary>
        /// Returns the sources, keeping up-to-date versions and asking the user whether outdated
        /// ones should be replaced by the file's default version.
        /// </summary>
        public IList<IFileSource> CheckNewFileVersions(IWindowInfo owner, IList<IFileSource> sources, bool isReport)
        {
            IList<IFileSource> result = new List<IFileSource>();
            IList<IFileSource> outdated = new List<IFileSource>();
            // Every element is cast to IDocumentViewDocument, so a source not implementing it
            // throws InvalidCastException. Sources that are not FileVersion are added to the
            // result without a version check.
            foreach (IDocumentViewDocument source in sources)
            {
                if (!(source is FileVersion))
                {
                    result.Add((IFileSource)source);
                    continue;
                }

                // Both the version and its parent file get their main attributes loaded, so that
                // major version numbers can be compared.
                FileVersion version = CommonUtils.Cast<FileVersion>(source);
                version.LoadGeneric(GroupAttributes.MainAttributes);
                DocumentFile file = version.GetParentFile(GroupAttributes.MainAttributes);
                file.LoadGeneric(GroupAttributes.MainAttributes);
                // A version is current when its major version equals that of the file's default
                // version. Example: version 2 of a file whose default is 3 counts as outdated.
                if (file.DefaultVersion.MajorVersion == version.MajorVersion)
                    result.Add((IFileSource)source);
                else
                    outdated.Add((IFileSource)source);
            }

            // Outdated sources are added after all current ones, so the result order can differ
            // from the input order. Example: [A v2 (latest 2), B v1 (latest 3)] gives [A], then
            // B's version 3 if the user agrees, or B v1 if not.
            if (outdated.Count > 0)
            {
                string question = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "qstOpenLastVersionsInMessage");
                string details = string.Empty;
                foreach (IFileSource source in outdated)
                {
                    var version = (FileVersion)source;
                    int lastVersion = ((DocumentFile)version.GetReference("FILE")).DefaultVersion.MajorVersion;
                    int currentVersion = version.MajorVersion;
                    // The details for each file are joined with ", \n" and put into the question's
                    // format placeholder.
                    if (!string.IsNullOrEmpty(details))
                        details += ", \n";
                    // isReport chooses which text is used for each file: name, latest major
                    // version, current major version.
                    string key = isReport ? "textCheckVersionsInReport" : "textCheckVersionsInMessage";
                    details += TalbeViaResourceManager.Instance.GetString("MessagesGroup", key, new object[] { ((IFile)source).FileName, lastVersion, currentVersion });
                }
                question = string.Format(question, details);

                if (BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Question, question)))
                {
                    foreach (IFileSource source in outdated)
                    {
                        FileVersion lastVersion = ((DocumentFile)((FileVersion)source).GetReference("FILE")).DefaultVersion;
                        result.Add((IFileSource)lastVersion);
                    }
                }
                else
                {
                    foreach (IFileSource source in outdated)
                    {
                        result.Add(source);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the USERS list and the files and versions in main-attribute mode, then marks every
        /// DocumentFile and FileVersion as Unchanged so they no longer count as pending changes.
        /// </summary>
        public void FilesChanged()
        {
            ((ILoadable)base["USERS"]).LoadGeneric(GroupAttributes.MainAttributes);
            ((ILoadable)Files).EnsureMode(GroupAttributes.MainAttributes);
            if (Files.Count > 0)
            {
                foreach (IFile item in Files)
                {
                    var file = item as DocumentFile;
                    if (file == null)
                        continue;

                    ((ILoadable)file.Versions).EnsureMode(GroupAttributes.MainAttributes);
                    foreach (IBusinessObject versionObject in file.Versions)
                    {
                        var version = versionObject as FileVersion;
                        if (version != null)
                            version.State = ObjectState.Unchanged;
                    }
                    file.State = ObjectState.Unchanged;
                }
            }
        }

        /// <summary>
        /// A document without a Journal loads its main attributes before the base read-right check
        /// runs.
        /// </summary>
        public override bool CheckReadRight()
        {
            if (Journal == null)
            {
                Load(GroupAttributes.MainAttributes);
            }
            return base.CheckReadRight();
        }

        public bool CheckMoveToArchiveRight()
        {
            // Each right check passes a fixed action code to CheckActionRights.
            return CheckActionRights("ARCHIVE");
        }

        public bool CheckRestoreFromArchiveRight()
        {
            return CheckActionRights("DEARCHIVE");
        }

        public bool CheckDisplayAllInstructionsRight()
        {
            return CheckActionRights("DISPLAY_ALL_DOCUMENT_INSTRUCTIONS");
        }

        public bool CheckDisplayProjectInstructionsRight()
        {
            return CheckActionRights("DISPLAY_PROJECT_DOCUMENT_INSTRUCTIONS");
        }

        /// <summary>
        /// Collects the users who would lose access at newAccessLevel. Checks cover each user on
        /// the access list, then the current user, the creator from CreatorID, and the physical
        /// user when it differs from the current user ID. CheckAccessUser may also add users to or
        /// remove them from the access list.
        /// </summary>
        public List<AccessUserObject> CheckAccessUsers(int newAccessLevel)
        {
            var denied = new List<AccessUserObject>();
            foreach (AccessUserObject user in UserAccessList)
            {
                if (!denied.Contains(user) && !CheckAccessUser(user, newAccessLevel, true))
                    denied.Add(user);
            }

            var manager = (IObjectManager)ObjectManager.Instance;
            long currentUserId = manager.CurrentUser.UserID;
            var currentUser = new AccessUserObject((int)currentUserId, manager.CurrentUser.Name, true);
            // The current user is checked with addUser false, so passing the check never adds them
            // to the access list.
            if (!denied.Contains(currentUser) && !CheckAccessUser(currentUser, newAccessLevel, false))
                denied.Add(currentUser);

            int creatorId = Attributes.GetInt("CreatorID");
            var creator = new AccessUserObject(creatorId, CurrentUser.GetUserNameById(creatorId), true);
            if (!denied.Contains(creator) && !CheckAccessUser(creator, newAccessLevel, true))
                denied.Add(creator);

            if (manager.CurrentUser.UserID != manager.CurrentUser.PhysicalUserID)
            {
                long physicalUserId = manager.CurrentUser.PhysicalUserID;
                var physicalUser = new AccessUserObject((int)physicalUserId, CurrentUser.GetUserNameById((int)physicalUserId), true);
                if (!denied.Contains(physicalUser) && !CheckAccessUser(physicalUser, newAccessLevel, true))
                    denied.Add(physicalUser);
            }
            return denied;
        }

        /// <summary>
        /// Only level 1000 runs the confidential check. A user who fails it is removed from the
        /// access list if present, and false is returned. Otherwise, when addUser is set and the
        /// user is not on the list, they are added with "+" or "-" according to HasRightsAccess.
        /// </summary>
        private bool CheckAccessUser(AccessUserObject accessUser, int newAccessLevel, bool addUser)
        {
            if (newAccessLevel == 1000)
            {
                List<AccessUserObject> allowed = CheckUsersForConfidential(new List<AccessUserObject> { accessUser });
                if (allowed.Count == 0)
                {
                    if (AccessUserExist(UserAccessList, accessUser.Id))
                    {
                        AccessUser.DeleteAccessUser(IntID, accessUser.Id, base["USERS"]);
                    }
                    return false;
                }
            }
            if (addUser && !AccessUserExist(UserAccessList, accessUser.Id))
            {
                AccessUser.AddAccessUser(IntID, accessUser.Id, accessUser.HasRightsAccess ? "+" : "-");
            }
            return true;
        }

        /// <summary>
        /// Users whose ID has no SID are logged and skipped, so they are never allowed. The same
        /// SID twice, for example from a repeated user ID, makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public static List<AccessUserObject> CheckUsersForConfidential(List<AccessUserObject> userObjects)
        {
            var allowed = new List<AccessUserObject>();
            IEnumerable<int> userIds = userObjects.Select(x => x.Id);
            var usersBySid = new Dictionary<string, int>();
            foreach (int userId in userIds)
            {
                string sid = CurrentUser.GetUserSIDById(userId);
                if (string.IsNullOrEmpty(sid))
                    log.InfoFormat("CheckUsersForConfidential: userID {0}, sid `{1}`, пропускаем", userId, sid);
                else
                    usersBySid.Add(sid, userId);
            }

            // With no SIDs, the security service is not called and the empty list is returned.
            if (usersBySid.Count == 0)
                return allowed;

            // All SIDs are checked in one call. Each SID returned must be one that was sent,
            // otherwise the dictionary lookup throws KeyNotFoundException.
            CryptUserInfo[] infos = ((ISecurityClient)SecurityContext.Current).CryptCheckRecipients(usersBySid.Keys.ToArray());
            foreach (CryptUserInfo info in infos)
            {
                int userID = usersBySid[info.SID];
                AccessUserObject user = userObjects.FirstOrDefault(x => x.Id == userID);
                // Only results equal to SS_RES_OK count as allowed. The allowed users come back in
                // the order the service returns them.
                if (info.Result == SecurityResult.SS_RES_OK)
                {
                    allowed.Add(user);
                }
            }
            return allowed;
        }

        /// <summary>
        /// Works like the list overload but takes and returns plain user IDs.
        /// </summary>
        public static ICollection<int> CheckUsersForConfidential(ICollection<int> userIds)
        {
            var usersBySid = new Dictionary<string, int>();
            foreach (int userId in userIds)
            {
                string sid = CurrentUser.GetUserSIDById(userId);
                if (string.IsNullOrEmpty(sid))
                    log.InfoFormat("CheckUsersForConfidential: userID {0}, sid `{1}`, пропускаем", userId, sid);
                else
                    usersBySid.Add(sid, userId);
            }

            // As in the list overload, when no user has a SID the security service is not called
            // and no user counts as allowed.
            if (usersBySid.Count == 0)
                return new List<int>();

            CryptUserInfo[] infos = ((ISecurityClient)SecurityContext.Current).CryptCheckRecipients(usersBySid.Keys.ToArray());
            var allowed = new List<int>();
            foreach (CryptUserInfo info in infos)
            {
                int userId = usersBySid[info.SID];
                if (info.Result == SecurityResult.SS_RES_OK)
                {
                    allowed.Add(userId);
                }
            }
            return allowed;
        }
    }
}
