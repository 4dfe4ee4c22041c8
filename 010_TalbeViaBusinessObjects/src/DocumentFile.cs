using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Files;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Plugins.Processes;
using TalbeVia.Common.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;
using ClientConstants = Talbevia.Client.CommonTypes.Constants;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Файл документа: список версий файла (VERSIONS) с версией по умолчанию, блокировкой
    /// (выдача на редактирование), правами и статусом файла. Содержимое файла - содержимое его
    /// версии по умолчанию.
    /// </summary>
    public sealed partial class DocumentFile : ObjectList, IDocumentFile
    {
        private static readonly log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>Таблица файлов в данных документа.</summary>
        public const string FilesTable = "FILES";
        /// <summary>Таблица версий в данных документа.</summary>
        public const string VersionsTable = "VERSIONS";
        /// <summary>Столбец версии со ссылкой на файл.</summary>
        public const string IDName = "FileID";

        private const string SignaturesList = "ESIGNS";

        private FileVersion _defaultVersion;

        #region Constructors

        public DocumentFile(DataRow objectData)
            : base(objectData)
        {
        }

        public DocumentFile(long objectID)
            : base(objectID)
        {
        }

        #endregion

        protected override string ListName
        {
            get { return VersionsTable; }
        }

        #region Свойства

        /// <summary>
        /// Документ, к которому файл добавлен до первого сохранения документа (у такого документа
        /// ещё нет идентификатора на сервере).
        /// </summary>
        public Document CreatedDocument { get; set; }

        /// <summary>Путь к локальному файлу, из которого создан новый файл документа.</summary>
        public string LocalPath { get; set; }

        /// <summary>Размер в байтах локального файла, из которого создан новый файл документа.</summary>
        public long Size
        {
            get { return new FileInfo(LocalPath).Length; }
        }

        /// <summary>
        /// Файл выдан текущему пользователю на редактирование (выставляется по CurrentEditorID).
        /// </summary>
        public bool CheckedOut { get; set; }

        public long DocumentID
        {
            get { return Attributes.GetLong("DocumentID"); }
        }

        public long FileType
        {
            get { return Attributes.GetLong("FileType"); }
        }

        public long CurrentEditorID
        {
            get { return CurrentEditorId; }
        }

        /// <summary>
        /// Имя редактирующего файл пользователя; пусто, если файл никем не редактируется.
        /// </summary>
        public string CurrentEditorName
        {
            get
            {
                long editor = CurrentEditorId;
                if (editor == 0)
                    return string.Empty;
                IBusinessObject user = ((IObjectListBase)VocabulariesLists.Instance["USERS"])[(CompoundKey)editor];
                return user != null ? user.Attributes.GetString("Name") : string.Empty;
            }
        }

        public string FileName
        {
            get { return Attributes.GetString("FileName") ?? string.Empty; }
            set { Attributes["FileName"] = value; }
        }

        public string Extension
        {
            get
            {
                string ext = Attributes.GetString("FileExtension");
                return string.IsNullOrEmpty(ext) ? string.Empty : "." + ext;
            }
        }

        public string FullName
        {
            get { return FileName + Extension; }
        }

        /// <summary>
        /// Версия, открываемая без выбора версии: созданная для нового файла или указанная
        /// ссылкой DefaultVersionID.
        /// </summary>
        public FileVersion DefaultVersion
        {
            get { return _defaultVersion ?? GetReference("DefaultVersionID") as FileVersion; }
        }

        IFileVersion IDocumentFile.DefaultVersion
        {
            get { return DefaultVersion; }
        }

        public IObjectList Versions
        {
            get { return (IObjectList)InternalList; }
        }

        /// <summary>Подписи версий файла.</summary>
        public IObjectList VersionsSignatures
        {
            get { return base[SignaturesList]; }
        }

        public byte[] FileContent
        {
            get { return ((IFile)DefaultVersion).FileContent; }
            set { ((IFile)DefaultVersion).FileContent = value; }
        }

        public bool HasContent
        {
            get { return DefaultVersion != null && DefaultVersion.HasContent; }
        }

        public bool IsViewed
        {
            get { return DefaultVersion != null && DefaultVersion.IsViewed; }
        }

        #endregion

        #region Создание файла

        /// <summary>
        /// Инициализирует новый файл локальным файлом: имя, расширение и версия по умолчанию с
        /// содержимым файла.
        /// </summary>
        public void Initialize(string fullName)
        {
            LocalPath = fullName;
            FileName = Path.GetFileNameWithoutExtension(fullName);
            Attributes["FileExtension"] = Path.GetExtension(fullName).TrimStart('.');
            FileVersion version = CreateVersion("VERSION");
            version.Storage.ImportFile(fullName);
        }

        /// <summary>
        /// Инициализирует новый файл по образцу версии другого файла; содержимое версии по
        /// умолчанию заполняет вызывающий (FileVersion.CopyData).
        /// </summary>
        public void InitFile(string fileName, long fileType, FileVersion sourceVersion)
        {
            FileName = fileName;
            Attributes["FileType"] = fileType;
            Attributes["FileExtension"] = sourceVersion.Attributes["FileExtension"];
            CreateVersion(sourceVersion.EntityName);
        }

        private FileVersion CreateVersion(string entityName)
        {
            IEntity entity = SessionContext.CurrentContext.RepositoryManager.GetEntity(entityName);
            var version = (FileVersion)CreateNewObject(VersionsTable, entity);
            version.SetReference("FILE", this);
            version.FileName = FileName;
            version.Attributes["FileExtension"] = Attributes["FileExtension"];
            _defaultVersion = version;
            return version;
        }

        /// <summary>
        /// Заполняет временные атрибуты нового файла (как загруженные, а не изменённые).
        /// </summary>
        public void SetTempAttributes()
        {
            DateTime now = DateTime.Now;
            SetTempAttribute("CreateDateTime", now);
            SetTempAttribute("CreatorName", ObjectManager.Instance.CurrentUser.Name);
            SetTempAttribute("VersionCount", 1);
            AttributeRow.AcceptChanges();
            if (_defaultVersion != null)
                _defaultVersion.SetTempAttributes(this);
        }

        /// <summary>
        /// Добавляет версию по умолчанию в список версий и ставит на неё ссылку DefaultVersionID.
        /// </summary>
        public void CreateDefaultVersionList()
        {
            FileVersion version = DefaultVersion;
            if (version == null)
                throw new DocumentFileException("У файла нет версии по умолчанию", log);
            AddToList(VersionsTable, version);
            SetReference("DefaultVersionID", version);
        }

        /// <summary>
        /// Добавляет файл в ещё не сохранённый документ.
        /// </summary>
        public void AddToNewDocument(Document document)
        {
            CreatedDocument = document;
            if (_defaultVersion != null)
                _defaultVersion.SetReference("DocumentID", document);
            document.AddToList(FilesTable, this);
        }

        #endregion

        #region Документ и статус

        public IDocument GetDocument()
        {
            return CreatedDocument ?? GetReference("DocumentID") as Document;
        }

        /// <summary>
        /// Документ файла, загруженный в заданном режиме.
        /// </summary>
        public Document GetDocument(GroupAttributes loadMode)
        {
            var document = (Document)GetDocument();
            if (document != null)
                document.EnsureMode(loadMode);
            return document;
        }

        private IBusinessObject Status
        {
            get { return GetReference("StatusFile") as IBusinessObject; }
        }

        /// <summary>Наименование статуса файла.</summary>
        public static string GetFileStatusName(DocumentFile file)
        {
            IBusinessObject status = file.Status;
            return status != null ? status.Attributes.GetString("Name") : string.Empty;
        }

        #endregion

        #region Права

        /// <summary>
        /// Разрешает ли статус файла действие: флаг статуса из справочника FILESTATUSES.
        /// Новый файл и файл без статуса ограничений не имеют.
        /// </summary>
        public bool CheckFileStatusFlagRights(string flagName)
        {
            if (State == ObjectState.New)
                return true;
            IBusinessObject status = Status;
            if (status == null)
                return true;
            return IsFlagSet(status.Attributes[flagName]);
        }

        /// <summary>
        /// То же по флагу статуса, загруженному вместе с атрибутами самого файла.
        /// </summary>
        public bool CheckFileStatusFlagRightsFromObject(string flagName)
        {
            if (!Attributes.Contains(flagName))
                return CheckFileStatusFlagRights(flagName);
            return IsFlagSet(Attributes[flagName]);
        }

        private static bool IsFlagSet(object value)
        {
            if (value == null || value is DBNull)
                return false;
            string text = value.ToString();
            return text == "+" || text == "1" || string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        public bool CheckViewFileRights()
        {
            return State == ObjectState.New || CheckReadRight();
        }

        public bool CheckEditFileRights()
        {
            return State == ObjectState.New || CheckActionRights("UPDATE", "GETVERSIONTOEDIT");
        }

        public bool CheckChangeFileRights()
        {
            return State == ObjectState.New || CheckUpdateRight();
        }

        public bool CheckChangeNameRight()
        {
            return State == ObjectState.New || CheckActionRights("UPDATE", "FileName");
        }

        public bool CheckChangeStatusRight()
        {
            return State == ObjectState.New || CheckActionRights("UPDATE", "StatusFile");
        }

        public bool CheckDeleteFileRights()
        {
            return State == ObjectState.New || CheckActionRights("DELETE", "DELFILE");
        }

        public bool CheckDeleteVersionRights()
        {
            return State == ObjectState.New || CheckActionRights("DELETE", "DELVERSION");
        }

        /// <summary>
        /// Доступ на чтение файла для участника (пользователя или роли) по правам файла; для
        /// пользователя учитываются и его роли, запрет побеждает.
        /// </summary>
        public AccessState GetReadAccessState(Guid memberId)
        {
            if (!CheckMemberRight(ClientConstants.FileViewRight, memberId))
                return AccessState.Denied;
            if (!CheckFileStatusFlagRights("ViewFlag"))
                return AccessState.StatusProhibited;
            return AccessState.Granted;
        }

        /// <summary>
        /// Доступ текущего пользователя на запись файла.
        /// </summary>
        public AccessState GetWriteAccessState()
        {
            if (!CheckEditFileRights())
                return AccessState.Denied;
            if (!CheckFileStatusFlagRights("EditFlag"))
                return AccessState.StatusProhibited;
            return AccessState.Granted;
        }

        private bool CheckMemberRight(int right, Guid memberId)
        {
            Guid rightGuid = GuidHelper.GetGuid(right);
            RightCheckResult result = CheckRightObject(rightGuid, memberId);
            if (result == RightCheckResult.Denied)
                return false;
            bool allowed = result == RightCheckResult.Granted;

            var users = VocabulariesLists.Instance["USERS"];
            if (users.Contains(memberId))
            {
                var user = users[memberId];
                ((ILoadable)user).LoadGeneric(GroupAttributes.ListItemClient, "ROLES");
                foreach (long role in user.Attributes.GetManyChildList("Roles"))
                {
                    result = CheckRightObject(rightGuid, GuidHelper.GetGuid(role));
                    if (result == RightCheckResult.Denied)
                        return false;
                    if (result == RightCheckResult.Granted)
                        allowed = true;
                }
            }
            return allowed;
        }

        #endregion

        #region Выдача на редактирование

        /// <summary>
        /// Записывает на сервере путь редактируемой копии файла операцией operationTypeName.
        /// </summary>
        public void SetEditPath(string path, string operationTypeName)
        {
            var members = new NameValueCollection();
            members.Add("EditPath", path);
            DataSource.UpdateObject(ModelKey, operationTypeName, members);
            SetTempAttribute("EditPath", path);
        }

        /// <summary>
        /// Сбрасывает путь редактирования (возврат или отмена редактирования).
        /// </summary>
        public void ResetEditPath(string operationTypeName)
        {
            SetEditPath(null, operationTypeName);
        }

        /// <summary>
        /// Сохраняет локальный файл как новую версию или как содержимое версии по умолчанию;
        /// finished и canceled вызываются по окончании сохранения.
        /// </summary>
        public FileVersion CheckIn(string fileName, bool createNew, AsyncEventHandler finished, AsyncEventHandler canceled)
        {
            FileVersion version;
            if (createNew)
            {
                FileVersion source = DefaultVersion;
                version = CreateVersion(source != null ? source.EntityName : "VERSION");
                version.SetReference("DocumentID", GetReference("DocumentID"));
                AddToList(VersionsTable, version);
            }
            else
            {
                version = DefaultVersion;
            }
            version.Storage.ImportFile(fileName);

            IAsyncResultEx request = version.BeginStore();
            if (!request.SubscribeIfNotCompleted(finished, null, canceled, null, null) && finished != null)
                finished(this, null);
            return version;
        }

        /// <summary>
        /// Есть ли у последней версии отправленные поручения или подписи.
        /// </summary>
        public bool HasSendedInstructionOrSigh4LastVersion()
        {
            FileVersion version = DefaultVersion;
            return version != null && (version.HasSheafInstruction(true) || version.HasSign4AnyOperation());
        }

        /// <summary>
        /// Блокирует файлы версий списка; возвращает заблокированные файлы. Если файл
        /// заблокировать не удалось, он пропускается (skipLocked) или блокировки снимаются и
        /// бросается исключение.
        /// </summary>
        public static List<DocumentFile> LockFilesForVersions(IObjectList versions, GroupAttributes loadMode, bool skipLocked)
        {
            var result = new List<DocumentFile>();
            foreach (IBusinessObject item in versions)
            {
                var version = item as FileVersion;
                if (version == null)
                    continue;
                DocumentFile file = version.GetParentFile(loadMode);
                if (file == null || result.Contains(file))
                    continue;
                if (DataSource.LockObject(file.UID))
                {
                    result.Add(file);
                }
                else if (!skipLocked)
                {
                    foreach (DocumentFile locked in result)
                        DataSource.UnlockObject(locked.UID);
                    throw new DocumentFileException(string.Format("Файл {0} заблокирован", file.FullName),
                        DocumentFileException.ErrorReason.LockedByAnotherUser, log);
                }
            }
            return result;
        }

        #endregion

        #region Версии

        /// <summary>
        /// Удаляет версию файла: у нового файла - только из списка, иначе на сервере.
        /// </summary>
        public OperationResult DeleteVersion(Guid versionID)
        {
            if (!CheckDeleteVersionRights())
                return new OperationResult(MessageType.Error, "errVersionDeleteRights");

            IBusinessObject version = ((IObjectListBase)Versions)[(CompoundKey)versionID];
            if (State != ObjectState.New)
                DataSource.DeleteFileVersion(versionID, DocumentID);
            if (version != null)
                RemoveObject(VersionsTable, version);
            return new OperationResult(MessageType.None);
        }

        #endregion

        #region Кэш

        public static DocumentFile FindInstance(long fileID, GroupAttributes mode)
        {
            var file = (DocumentFile)((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject((CompoundKey)fileID, "DOCUMENTFILE");
            if (file == null || mode == GroupAttributes.All || mode == GroupAttributes.Any || file.IsInMode(mode.ToString()))
                return file;
            return null;
        }

        /// <summary>Убирает файл из кэша объектов: следующее обращение загрузит его заново.</summary>
        public void RemoveFromCache()
        {
            ((IBusinessObjectFactory)ObjectManager.Instance).UnregisterObject(this);
        }

        #endregion

        #region Содержимое (через версию по умолчанию)

        public void Save(string newFileName)
        {
            DefaultVersion.Save(newFileName);
        }

        public OperationResult Save(ShowSaveFileDialogDelegate getPath, bool checkEditRights)
        {
            return DefaultVersion.Save(getPath, checkEditRights);
        }

        public string SaveAsTempFile()
        {
            return DefaultVersion.SaveAsTempFile();
        }

        public string GetFileNameInOS()
        {
            return DefaultVersion.GetFileNameInOS();
        }

        public OperationResult View(IWin32Window owner, IProcessAdapterFactory processAdapterFactory)
        {
            return DefaultVersion.View(owner, processAdapterFactory);
        }

        public OperationResult Edit(IWin32Window owner, FileEditFinishedDelegate editFinished, IProcessAdapterFactory processAdapterFactory)
        {
            return DefaultVersion.Edit(owner, editFinished, processAdapterFactory);
        }

        public bool HasSheafInstruction(bool excludeDeleted)
        {
            return DefaultVersion.HasSheafInstruction(excludeDeleted);
        }

        public bool HasSignOperation(Guid operationTypeID)
        {
            return DefaultVersion.HasSignOperation(operationTypeID);
        }

        public bool CheckExternalSignature(DataRow dr)
        {
            return DefaultVersion.CheckExternalSignature(dr);
        }

        #endregion
    }
}
