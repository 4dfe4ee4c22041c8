/*
 * Declares the operations of a web service over an application server, plus a few shared string
 * constants. The operations open and close server sessions, list and count journals, documents,
 * folders, instructions and generic objects, read and write files and their versions, store
 * signatures, check rights, and lock objects. The list methods return a string, and the matching
 * count methods return an int. Most members carry WebMethod(true, ...), which enables ASP.NET
 * session state for the call. The Open* descriptions say they authorize and open that session, and
 * CloseSession is documented as closing it.
 */
using System.Web.Services;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.ServerTypes.XmlRequests;


namespace TalbeVia.WebService
{
    /// <summary>
    /// Members without a WebMethod attribute here, such as CloseSession, Ping and GetFile, still
    /// belong to the contract, so every implementer must provide them.
    /// </summary>
    public interface IBMWebService
    {
        /// <summary>
        /// Закрыть сессию на сервере приложений.
        /// </summary>
        bool CloseSession();

        /// <summary>
        /// Получить информацию по серверу приложений.
        /// </summary>
        bool Ping();

        /// <summary>
        /// The groupAttributes, members and constraint parameters recur across the list methods, so
        /// keep their meaning aligned when changing any of them.
        /// </summary>
        string GetJournalsList(JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint);

        /// <summary>
        /// Pages through a journal using startPosition and itemCount, and pairs with
        /// GetDocumentsCount, which takes the same journalID and constraint. For example, a count
        /// of 45 with itemCount 20 means a caller needs three calls to read everything.
        /// </summary>
        string GetDocumentsList(int journalID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

        /// <summary>
        /// File content travels as a whole byte array in a single call, so the entire file is held
        /// in memory on both ends.
        /// </summary>
        byte[] GetFile(int fileID);

        int AddFileToDocument(int documentID, int fileTypeID, string name, byte[] content);

        void SetReadFlag(int objectId, bool read);

        /// <summary>
        /// The true argument is EnableSession, which gives the call access to the per-client
        /// ASP.NET session.
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений.")]
        bool OpenServerSession(string login, string password);

        /// <summary>
        /// The same as OpenServerSession, but it also passes the client's version string to the
        /// server.
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений для определенной версии клиента.")]
        bool OpenVersionedServerSession(string login, string password, string version);

        /// <summary>
        /// This method and OpenWindowsServerSession share one description and take no credentials,
        /// because the description says the identity comes from Windows authentication on the web
        /// service.
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.")]
        bool OpenSSOSession();

        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.")]
        bool OpenWindowsServerSession();

        [WebMethod(true, Description = "Получить список фильтров для журнала.")]
        string GetFiltersList(int journalID, int userID, GroupAttributes groupAttributes, string[] members);

        [WebMethod(true, Description = "Получить реквизиты документа.")]
        string GetDocument(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging);

        [WebMethod(true, Description = "Добавить версию файла.")]
        int AddVersionToFile(int fileID, byte[] content);


        /// <summary>
        /// memberNames and memberValues are paired by position, and every value is sent as a string
        /// whatever the member's type.
        /// </summary>
        [WebMethod(true, Description = "Зарегистрировать документ в журнале.")]
        int RegisterDocument(int documentTypeID, int journalID, string[] memberNames, string[] memberValues);

        [WebMethod(true, Description = "Получить число документов в журнале.")]
        int GetDocumentsCount(int journalID, string constraint);

        /// <summary>
        /// Uses the same pairing as RegisterDocument, with names[i] matched to values[i].
        /// </summary>
        [WebMethod(true, Description = "Изменить документ.")]
        void UpdateDocument(int documentID, string[] names, string[] values);

        [WebMethod(true, Description = "Универсальный метод получения списка объектов.")]
        string GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

        [WebMethod(true, Description = "Универсальный метод получения числа объектов определенного типа.")]
        int GetObjectsCount(string objectType, string constraint);

        [WebMethod(true, Description = "Получить список подписей файла.")]
        string GetFileSignsList(int fileID, GroupAttributes groupAttributes, string[] members, string constraint);

        /// <summary>
        /// Returns the names and version IDs through two out arrays, while the bool is the method's
        /// own result.
        /// </summary>
        [WebMethod(true, Description = "Получить коллекцию с именами и идентификаторами версий модулей репозитория")]
        bool GetRepositoryModuleVersions(out string[] moduleNames, out string[] moduleVersionIDs);

        [WebMethod(true, Description = "Метод, используемый для получения текста модуля репозитория с заданным именем.")]
        string GetRepositoryModule(string name);

        [WebMethod(true, Description = "Получить список версий файла.")]
        string GetFileVersionsList(int fileId, GroupAttributes groupAttributes, string[] members);

        [WebMethod(true, Description = "Получить список параметров фильтра.")]
        string GetFilterParametersList(int IDFilter);

        [WebMethod(true, Description = "Получить список участников делопроизводственного процесса.")]
        string GetMembersList();

        [WebMethod(true, Description = "Получить список сотрудников.")]
        string GetUsersList();

        [WebMethod(true, Description = "Получить список типов файлов")]
        string GetFileTypes();
        
        [WebMethod(true, Description = "Проверить право на действие")]
        bool CheckAction(string mainAction, string subAction, object parentID, object objectID, string parentEntityName, string chilEntityName, string childName);

        [WebMethod(true, Description = "Создать объект.")]
        int CreateObject(int operationTypeID, string objectType, string parentID, string[] memberNames, string[] memberValues);

        [WebMethod(true, Description = "Удалить объект.")]
        bool DeleteObject(int operationTypeID, string objectType, int objectID);

        /// <summary>
        /// The documentID is passed alongside the fileID, and DeleteVersion follows the same
        /// pattern.
        /// </summary>
        [WebMethod(true, Description = "Удалить файл.")]
        bool DeleteFile(int fileID, int documentID);

        [WebMethod(true, Description = "Удалить версию файла.")]
        bool DeleteVersion(int versionID, int documentID);

        [WebMethod(true, Description = "Обновить объект.")]
        void UpdateObject(int operationTypeID, int objectID, string[] memberNames, string[] memberValues);

        [WebMethod(true, Description = "Получить список папок.")]
        string GetFoldersList();

        [WebMethod(true, Description = "Создать ярлык документа.")]
        string CreateDocumentShortcut(int folderID, int docID);

        [WebMethod(true, Description = "Получение списка документов для папки.")]
        string GetFolderDocumentsList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

        [WebMethod(true, Description = "Создать связку документов.")]
        int CreateDocumentSheaf(int parentID, int childID, int sheafTypeID, string comment);

        [WebMethod(true, Description = "Удалить связку документов.")]
        void DeleteDocumentSheaf(int ID);

        [WebMethod(true, Description = "Получить лист согласования.")]
        string GetDocumentOperationsList(int documentID, int startPosition, int itemCount, string constraint);

        [WebMethod(true, Description = "Перезагрузить файл.")]
        int ReloadVersion(int fileID, int versionID, byte[] content);

        [WebMethod(true, Description = "Проверить подпись файла.")]
        int CheckFileSign(int FileID, int OperID, int UserID);

        [WebMethod(true, Description = "Сохранить ЭЦП операции над документом.")]
        string SaveDocumentSign(int operationTypeID, int objectID, string operationESign, int[] filesIDs, string[] filesSigns);

        [WebMethod(true, Description = "Сохранить операцию над документом без подписи.")]
        string SaveDocumentOperation(int operationTypeID, int objectID, bool rejected, string message);

        [WebMethod(true, Description = "Сохранить ЭЦП операции над файлам.")]
        string SaveFileVersionSign(int operationTypeID, byte[] operationESign, int fileID, byte[] fileSign);

        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        string GetInstructionsFolderList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging);

        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        int GetInstructionsFolderListCount(int folderID, string constraint);

        [WebMethod(true, Description = "Получить список поручений конкретного пользователя по типу поручений.")]
        string GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging);

        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        int GetInstructionsListCount(InstructionType instructionType, string constraint);

        [WebMethod(true, Description = "Получить реквизиты поручения.")]
        string GetInstruction(int instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging);

        [WebMethod(true, Description = "Получение списка документов при полнотекстовом поиске.")]
        string GetDocmentsFullTextSearch(string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

        /// <summary>
        /// This is the only attribute here without true; since EnableSession defaults to false, the
        /// call does not use session state.
        /// </summary>
        [WebMethod(Description = "Возвращает текущую версию сервиса")]
        string GetServiceVersion();

        /// <summary>
        /// Takes an array of version IDs and returns an int array of file IDs, which the
        /// description calls the current files.
        /// </summary>
        [WebMethod(true, Description = "Лочит файлы для версий и возвращает актуальные файлы")]
        int[] LockFilesForVersions(int[] versions);

        /// <summary>
        /// Блокирует объект за данной сессией.
        /// </summary>
        /// <param name="objectID">ID объекта типа TBL_DOC</param>
        [WebMethod(true, Description = "Блокировка объекта")]
        bool LockObject(int objectID);

        /// <summary>
        /// Разблокирует объекта за данной сессией.
        /// </summary>
        /// <param name="objectID">ID объекта типа TBL_DOC</param>
        [WebMethod(true, Description = "Разблокировка объекта")]
        bool UnlockObject(int objectID);

        [WebMethod(true, Description = "Удалить объект по составному ключу.")]
        bool DeleteObjectByKey(int operationTypeID, string objectType, string[] keyNames, int[] keyValues);


        [WebMethod(true, Description = "Обновить объект.")]
        void UpdateObjectWithType(int operationTypeID, string objectType, string[] memberNames, string[] memberValues);
    }

    /// <summary>
    /// These are const strings, so C# copies their values into every assembly that references them,
    /// and changing one requires rebuilding those assemblies.
    /// </summary>
    public static class SessionConstants
    {
        public const string PhysUserID = "PhysUserID";
        public const string UserSessionName = "UserSession";
        public const string CfgSessionParameters = "Parameters";
    }
}
