using System;
using System.Collections.Specialized;
using System.Data;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Repository;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    /// <summary>
    /// Сборщик запроса. Помогает создавать запросы на сервер. Не является потокобезопасным!
    /// </summary>
    public interface IRequestBuilder
    {
        /// <summary>
        /// Возвращает текущую версию запроса
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Возвращает или задает описание запроса
        /// </summary>
        RequestOptions Options { get; set; }

        /// <summary>
        /// Выполняет запрос
        /// </summary>
        /// <returns>Возвращает true, если в процессе обработки выполнялась синхронизация, иначе - false</returns>
        bool Execute();

        /// <summary>
        /// Подготавливает запрос к выполнению, но не выполняет его
        /// </summary>
        /// <returns>Возвращает обработчик выполнения запроса</returns>
        IRequestProcessing Prepare();

        /// <summary>
        /// Создает действие на чтение
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="objectID">ID объекта</param>
        /// <param name="setLock">Указывает, нужно ли устанавливать блокировку</param>
        /// <returns>Созданное действие</returns>
        IActionBuilder CreateReadAction(string objectType, CompoundKey objectID, bool setLock);

        /// <summary>
        /// Создает действие на обновление
        /// </summary>
        /// <param name="containerType">Тип контейнера, в котором должен лежать объект (может быть пустой строкой)</param>
        /// <param name="list">Имя списка, в котором должен лежпать объект (может быть пустой строкой)</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="containerID">ID контейнера, в котором должен лежать объект (может быть пустым ключом)</param>
        /// <param name="keepLock">Указывает, нужно ли оставлять объект заблокированным после обновления</param>
        /// <returns>Созданное действие</returns>
        IActionBuilder CreateUpdateAction(string containerType, string list, string objectType, CompoundKey containerID, bool keepLock);

        /// <summary>
        /// Создает действие на блокировку
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="containerID">ID объекта</param>
        /// <returns>Созданное действие</returns>
        IActionBuilder CreateLockAction(string objectType, CompoundKey containerID);

        /// <summary>
        /// Создает действие на разблокировку
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="containerID">ID объекта</param>
        /// <returns>Созданное действие</returns>
        IActionBuilder CreateUnlockAction(string objectType, CompoundKey containerID);

        /// <summary>
        /// Создает действие на подписание
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="objectID">ID документа</param>
        /// <returns>Созданное действие</returns>
        IActionBuilder CreateSignAction(string objectType, CompoundKey objectID);

        /// <summary>
        /// Создает действие на удаление объекта и/или его подчиненных объектов
        /// </summary>
        /// <param name="containerType">Тип контейнера, в котором лежит удаляемый объект (может быть пустой строкой)</param>
        /// <param name="list">Имя списка, в котором лежит удаляемый объект (может быть пустой строкой)</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="containerID">ID контейнера, в котором лежит удаляемый объект (может быть пустым ключом)</param>
        /// <param name="keepLock">Указывает, нужно ли оставлять объект заблокированным после обновления</param>
        /// <returns>Созданное действие</returns>
        IActionBuilder CreateDeleteAction(string containerType, string list, string objectType, CompoundKey containerID, bool keepLock);

        /// <summary>
        /// Присоединяет к запросу поток данных
        /// </summary>
        /// <param name="stream">Присоединяемый поток данных</param>
        /// <returns>Имя присоединенного потока данных</returns>
        string AttachStream(StreamSource stream);
    }

    /// <summary>
    /// Carries the object and container identity of one request action. ContainerID and
    /// ContainerType locate the object inside its owner, and AttributeName names the collection
    /// being updated. The setters leave these values open to change after the action is created, so
    /// whatever code turns the action into a request reads whatever values are set at that moment.
    /// ContainerType and ContainerID may stay empty when the object is addressed directly rather
    /// than through a container list.
    /// </summary>
    public interface IRequestObjects
    {
        /// <summary>
        /// Возвращает или задает идентификатор объекта
        /// </summary>
        CompoundKey ObjectID { get; set; }

        /// <summary>
        /// Возвращает или задает тип объекта
        /// </summary>
        string ObjectType { get; set; }

        /// <summary>
        /// Возвращает или задает идентификатор контейнера, в котором лежит объект
        /// </summary>
        CompoundKey ContainerID { get; set; }

        /// <summary>
        /// Возвращает или задает тип контейнера, в котором лежит объект
        /// </summary>
        string ContainerType { get; set; }

        /// <summary>
        /// Возвращает или задает имя многообразия, обновляемого в данном действии
        /// </summary>
        string AttributeName { get; set; }
    }

    /// <summary>
    /// Описывает параметры запроса
    /// </summary>
    [Flags()]
    public enum RequestOptions
    {
        /// <summary>
        /// These values are bit flags under the Flags attribute, so combined values are legal at
        /// the type level. None is zero, which means no receive behaviour is requested, and any
        /// test against None has to compare the whole value for equality because a bitwise AND with
        /// zero never yields a set flag.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// ReplaceDataOnReceive and AddDataOnReceive occupy separate bits, 0x1 and 0x2, so a caller
        /// can set both at once and get the value 0x3. Nothing in this declaration rejects that
        /// combination, so any code that reads Options has to decide which flag wins when both are
        /// present, and a change to one branch must keep the other consistent.
        /// </summary>
        ReplaceDataOnReceive = 0x1,
        /// <summary>
        /// A new member of this enum must take the next unused power of two, which here is 0x4.
        /// Reusing 0x1 or 0x2, or choosing a value such as 0x3, would overlap existing bits and
        /// make combined values impossible to tell apart when they are tested with a bitwise AND.
        /// </summary>
        AddDataOnReceive = 0x2,
        /// <summary>
        /// Сервер возвращает результат частями.
        /// </summary>
        SplitDataResults = 0x4,
        /// <summary>
        /// Полученные строки сливаются с таблицей списка, а не заменяют ее.
        /// </summary>
        MergeData = 0x8,
        RecursiveLoad = 0x10,
        CheckSecurityOnLists = 0x20,
        NoDocuments = 0x40,
        DontLogReadingActions = 0x80,
        FillImplicitAttributes = 0x100,
        FullPathRecreate = 0x200
    };

    /// <summary>
    /// Представляет интерфейс для управления данными, в том числе подключение к серверу, передача и получение данных.
    /// </summary>
    public interface IDataManager : IDisposable
    {
        /// <summary>
        /// Возвращает идентификатор сессии
        /// </summary>
        Guid GetSessionId();

        /// <summary>
        /// Интерфейс сервиса синхронизации.
        /// </summary>
        /// <remarks>
        /// Может быть равна <see langword="null"/>.
        /// </remarks>
        ISynchronizationContext SyncronizationContext { get; }
        /// <summary>
        /// Holds the state of the service as the manager currently sees it. This contract places no
        /// null rule on it, unlike SyncronizationContext directly above, whose remarks say it may
        /// be null. Callers should therefore not assume the two properties share the same
        /// nullability, and should check each one by its own rule before use.
        /// </summary>
        IServiceState ServiceState { get; }

        /// <summary>
        /// Возвращает путь подключения к серверу для команд.
        /// </summary>
        string CoreServerUrl { get; }

        /// <summary>
        /// Возвращает путь подключения к серверу загрузки файлов.
        /// </summary>
        string ServerUrl { get; }

        /// <summary>
        /// Возвращает версию сервера
        /// </summary>
        Version ServerProductVersion { get; }

        /// <summary>
        /// Возвращает дату окончания действия лицензии сервера
        /// </summary>
        DateTime? ServerLicencedDate { get; }

        /// <summary>
        /// Указывает, можно ли отключиться от сервера и продолжить работать локально.
        /// </summary>
        bool OfflineWorkPossible { get; }

        /// <summary>
        /// Возвращает true если клиент работает отключившись от сервера.
        /// </summary>
        /// <remarks>Предполагается, что клиенту будет сообщено об отключении пользователям, и он намерено прекратил работу с сервером.</remarks>
        bool IsOfflineMode { get; }

        /// <summary>
        /// Событие, которое генерируется, когда сессия клиента больше больше не действительна на сервере.
        /// </summary>
        event EventHandler SessionInvalidation;

        /// <summary>
        /// Создает объект, помогающий собирать сложные запросы на сервер
        /// </summary>
        /// <returns>Созданный построитель запросов</returns>
        IRequestBuilder CreateRequestBuilder();

        /// <summary>
        /// Подготавливает запрос к выполнению, но не выполняет его.
        /// </summary>
        /// <param name="textXml">Таблицы для передачи на сервер для внесения изменений.</param>
        /// <param name="streams">Потоки, присоединяемые к запросу</param>
        /// <returns>Возвращает объект, который можно использовать для выполнения запроса на сервер в дальнейшем</returns>
        IRequestProcessing PrepareRequest(string textXml, IEnumerable<StreamSource> streams);

        /// <summary>
        /// Выполняет запрос.
        /// </summary>
        /// <param name="requestHandle">Подготавливает запрос для выполнения</param>
        /// <returns>Возвращает true, если в процессе обработки выполнялась синхронизация, иначе - false</returns>
        bool ExecuteRequest(IRequestProcessing requestHandle);

        /// <summary>
        /// Выполняет запрос на установку соединения с сервером и инициализацию представления в соответствии с версией сервером.
        /// </summary> 
        /// <param name="url">Путь к серверу для соединения.</param>
        /// <remarks>В случае ошибки генерируется соответствующее исключение.</remarks>
        void NewConnection(string url);

        /// <summary>
        /// Выполняет синхронизацию глобального репозитария.
        /// Предполагаетс, что в полученном репозитарии в таблице объектов объекты идут с установленным DataLastUpdateUTC в порядке, который можно использовать при сохранении в локальную БД
        /// </summary>
        bool SynchronizeRepository(IRepositoryManager repositoryManager);

        /// <summary>
        /// Выполняет запрос серверу на аутентификацию пользователя в соответствии с полученными данными.
        /// </summary>
        /// <param name="authentication">Данные запроса на аутентификацию. Должны быть предварительно зашифрованы.</param>
        void Authenticate(AuthenticationData authentication);

        /// <summary>
        /// Производит проверку авторизации к web-сервису
        /// </summary>
        /// <param name="authenticationData">Данные для авторизации</param>
        /// <param name="ldServerUri">Адрес сервера workflow</param>
        void CheckLogin(AuthenticationData authenticationData, string ldServerUri);

        /// <summary>
        /// Смена пароля
        /// </summary>
        /// <param name="data">Данные для смены пароля</param>
        void ChangeUserPassword(ChangePasswordData data);

        /// <summary>
        /// Возвращает данные о подключении к последнему серверу
        /// </summary>
        ConnectionData GetConnectionData();
        #region LDOffline
        
        /// <summary>
        /// Проверяет наличие и доступность локальной db
        /// </summary>
        void CheckOfflineDB(string server, string login);

        /// <summary>
        /// Создает пустую локальную БД
        /// </summary>
        void CreateOfflineDB(string server, string login);

        /// <summary>
        /// Синхронизирует сервер и локальную БД(db.data, db.lock) (клиентская синхронизация)
        /// </summary>
        void SynchronizeOfflineDB(string server, string login);

        #endregion
        /// <summary>
        /// Проверяет наличие у пользователя прав на выполнение действия
        /// </summary>
        /// <param name="action">Имя действия</param>
        /// <param name="modelKey">Ключ объекта, с которым выполняется действие</param>
        /// <param name="entityName">Имя сущности, с которой выполняется действие</param>
        /// <returns>True, если у пользователя достаточно прав</returns>
        bool CheckActionRights(string action, CompoundKey modelKey, string entityName);

        /// <summary>
        /// Проверяет наличие у пользователя прав на выполнение действия
        /// </summary>
        /// <param name="mainAction">Действие над контейнером</param>   
        /// <param name="modelKey">Ключ объекта модели</param>
        /// <param name="entityName">Имя сущности</param>
        /// <param name="subAction">Действие над подчиненным объектом</param>
        /// <param name="parentModelKey">Ключ родительской модели</param>
        /// <param name="parentEntityName">Имя сущности родительской модели</param>
        /// <param name="childName">Имя отношения</param>
        /// <returns>True, если у пользователя достаточно прав</returns>
        bool CheckActionRights(
            string mainAction,
            CompoundKey modelKey,
            string entityName,
            string subAction,
            CompoundKey parentModelKey,
            string parentEntityName,
            string childName);

        /// <summary>
        /// Создает объект с заданными атрибутами. Объекту автоматически присваивается дата-время создания записи (GetDate).
        /// После создания объект автоматически блокируется за данным клиентом (если это требуется).
        /// </summary>
        /// <param name="operationTypeName">Операция создания объекта</param>
        /// <param name="objectType">Тип создаваемого объекта.</param>
        /// <param name="members">Атрибуты и их значения, которые должны быть установлены у создаваемого объекта.</param>
        /// <returns>Ключ созданного объекта</returns>
        CompoundKey CreateObject(string operationTypeName, string objectType, NameValueCollection members);

        /// <summary>
        /// Изменяет атрибуты объекта. При изменении осуществляется проверка прав пользователя на регистрацию указанного объекта.
        /// Объекту автоматически присваивается дата-время изменения записи (GetDate)
        /// </summary>
        /// <param name="objectID">Ключ обновляемого объекта</param>
        /// <param name="operationTypeName">Тип операции по изменению объекта.</param>
        /// <param name="members">Атрибуты и их значения, которые должны быть установлены у объекта.</param>
        void UpdateObject(CompoundKey objectID, string operationTypeName, NameValueCollection members);
        /// <summary>
        /// This is the variant of UpdateObject that takes the sync flag and a VoidCallback,
        /// following the same sync and callback pattern used elsewhere in this interface. When sync
        /// is true the request is made synchronously, otherwise asynchronously, and the callback is
        /// the hook for learning that the request has finished. objectID, operationTypeName and
        /// members carry the same meaning as in UpdateObject above.
        /// </summary>
        void UpdateObjectEx(CompoundKey objectID, string operationTypeName, NameValueCollection members, bool sync, VoidCallback callback);

        /// <summary>
        /// Удаляет объект. При изменении осуществляется проверка прав пользователя на регистрацию.
        /// </summary>
        /// <param name="objectType">Тип удаляемого объекта</param>
        /// <param name="objectID">Ключ удаляемого объекта</param>
        /// <param name="operationTypeName">Тип операции</param>
        void DeleteObject(CompoundKey objectID, string objectType, string operationTypeName);
        /// <summary>
        /// This is the variant of DeleteObject that takes the sync flag and a VoidCallback. When
        /// sync is true the request is made synchronously, otherwise asynchronously, and the
        /// callback signals completion. The parameter order matches DeleteObject exactly, with the
        /// object key first and then the type and operation, so objectID comes before objectType in
        /// both methods.
        /// </summary>
        void DeleteObjectEx(CompoundKey objectID, string objectType, string operationTypeName, bool sync, VoidCallback callback);

        /// <summary>
        /// Помечает объект как логически удаленный.
        /// Фактически устанавливает атрибуту ObjectStateCode объекта соответсвующее значение.
        /// </summary>
        /// <param name="objectID">Ключ удаляемого объекта</param>
        /// <param name="objectType">Тип удаляемого объекта</param>
        /// <param name="operationTypeName">Тип операции пометки документа</param>
        void DeleteObjectLogical(CompoundKey objectID, string objectType, string operationTypeName);

        /// <summary>
        /// Изменяет атрибуты объекта.
        /// </summary>
        /// <param name="objectType">Тип изменяемого объекта</param>
        /// <param name="operationTypeName">Тип операции по регистрации</param>
        /// <param name="version">Версия объекта</param>
        /// <param name="members">Атрибуты и их значения, которые должны быть установлены у объекта</param>
        void UpdateObjectWithType(string operationTypeName, string objectType, VersionOption version, IDictionary<string, string> members);

        /// <summary>
        /// Удаляет файл из БД и с диска вместе со всеми версиями
        /// </summary>
        /// <param name="fileID">ID файла</param>
        /// <param name="documentID">ID документа</param>
        void DeleteFile(Guid fileID, Guid documentID);

        /// <summary>
        /// Удаляет указанную версию файла с диска.
        /// В том случае, когда удаляется текущая версия, в таблицу FileData копируются данные следующей версии.
        /// </summary>
        /// <param name="versionID">На какую версию указывает</param>
        /// <param name="documentID">ID документа</param>
        /// <returns>Номер новой текущей версии</returns>
        long DeleteFileVersion(Guid versionID, long documentID);

        /// <summary>
        /// Перемещает документ в архив, при этом он устанавливается в соответствующее состояние и для него создается операция.
        /// Перемещение в архив осуществлятеся без проверки наличия каких-либо прав у пользователя,
        /// поскольку он проверяется при регистрации операции.
        /// </summary>
        /// <param name="documentID">ID перемещаемого документа</param>
        /// <param name="checkActiveInstruction">Признак необходимости проверки наличия активных поручений</param>
        void MoveDocumentToArchive(long documentID, bool checkActiveInstruction);

        /// <summary>
        /// Восстанавливает документ из архива
        /// </summary>
        /// <param name="documentID">ID восстанавливаемого документа</param>
        void RestoreDocumentFromArchive(long documentID);

        /// <summary>
        /// Перемещает поручение и в папку Поручения архива
        /// </summary>
        /// <param name="instructionID">Id перемещаемого поручения</param>
        /// <returns>Id папки, из которой перемещали поручение</returns> 
        long MoveInstructionToArchive(long instructionID);

        /// <summary>
        /// Перемещает поручение из папки папку
        /// </summary>
        /// <param name="instructionID">ID перемещаемого поручения</param>
        /// <param name="sourceFolderID">ID папки, из которой происходит перемещение</param>
        /// <param name="destinationFolderID">ID папки, в которую происходит перемещение</param>
        void MoveInstructionToFolder(long instructionID, long sourceFolderID, long destinationFolderID);
        /// <summary>
        /// Получает количество объектов содержащихся в таблице указанного типа.
        /// </summary>
        /// <param name="objectType">Имя таблицы, в которой следует найти число объектов.</param>
        /// <param name="constraint">
        /// Условие поиска объектов, имя атрибута в котором содержит выражение фильтрации должно предсталять собой конкатенацию слова "Constraint" и типа объекта
        /// </param>
        /// <param name="callback">Функция, вызываемая по окончании асинхронного запроса с параметрами, содержащими полученное число объектов.</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param> 
        void GetObjectsCount(string objectType, string constraint, Callback<int> callback, bool sync);

        /// <summary>
        /// Получает количество объектов содержащихся в таблице указанного типа.
        /// </summary>
        /// <param name="objectType">Имя таблицы, в которой следует найти число объектов.</param>
        /// <param name="constraint">Условие поиска объектов, имя атрибута в котором содержит выражение фильтрации должно предсталять собой конкатенацию слова "Constraint" и типа объекта</param>
        int GetObjectsCount(string objectType, string constraint);

        /// <summary>
        /// Получает объекты заданного типа из таблицы.
        /// </summary>
        /// <param name="objectType">Имя типа объекта.</param>
        /// <param name="startPosition">Начальная позиция в списке возвращаемых объектов.</param>
        /// <param name="itemCount">Количество объектов в возвращаемом списке.</param>
        /// <param name="groupAttributes">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются для каждой записи. Если нужны все атрибуты - null.</param>
        /// <param name="constraint">Условия фильтрации объектов, формат записи: [attrName1]='value1'[and|or]..., получает некоторый атрибут объекта по имени)</param>
        /// <param name="childModes">Словарь, ключем которого является имя многообразия в таблице объектов, а значением - режим загрузки для него
        /// Если многообразие не содержится в таблице, то устанавливается режим загрузки многообразия по умолчанию</param>
        /// <param name="callback">Метод, вызываемый при завершении асинхронного запроса с результатами.</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        void GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, DataSetCallback callback, bool sync);

        /// <summary>
        /// Получает объекты заданного типа из таблицы.
        /// </summary>
        /// <param name="objectType">Имя типа объекта.</param>
        /// <param name="startPosition">Начальная позиция в списке возвращаемых объектов.</param>
        /// <param name="itemCount">Количество объектов в возвращаемом списке.</param>
        /// <param name="groupAttributes">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются для каждой записи. Если нужны все атрибуты - null.</param>
        /// <param name="constraint">Условия фильтрации объектов, формат записи: [attrName1]='value1'[and|or]..., получает некоторый атрибут объекта по имени)</param>
        /// <param name="childModes">Словарь, ключем которого является имя многообразия в таблице объектов, а значением - режим загрузки для него
        /// Если многообразие не содержится в таблице, то устанавливается режим загрузки многообразия по умолчанию</param>
        DataSet GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes = null);

        /// <summary>
        /// Получает часть списка поручений.
        /// </summary>
        /// <param name="instructionType">Тип поручений</param>
        /// <param name="startPosition">Начальная позиция в списке возвращаемых поручений.</param>
        /// <param name="itemCount">Количество поручений в возвращаемом списке.</param>
        /// <param name="groupAttributes">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются для каждого поручения. Если нужны все атрибуты - null.</param>
        /// <param name="constraint">Условия фильтрации объектов, формат записи: ([[attrName1]='value1'[and|or]...], получает некоторый атрибут дополнения по имени)</param>
        /// <param name="callback">Возвращаемый объект - в данном случае DataSet</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param> 
        void GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, DataSetCallback callback, bool sync);

        /// <summary>
        /// Получает часть списка поручений из указанной папки
        /// </summary>
        /// <param name="instructionType">Тип поручений</param>
        /// <param name="folderID">Id папки</param>
        /// <param name="startPosition">Начальная позиция в списке возвращаемых поручений.</param>
        /// <param name="itemCount">Количество поручений в возвращаемом списке.</param>
        /// <param name="groupAttributes">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются для каждого поручения. Если нужны все атрибуты - null.</param>
        /// <param name="constraint">Условия фильтрации объектов, формат записи: ([[attrName1]='value1'[and|or]...], получает некоторый атрибут дополнения по имени)</param>
        /// <param name="callback">Возвращаемый объект - в данном случае DataSet</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param> 
        void GetInstructionsList(
            InstructionType instructionType,
            int folderID,
            int startPosition,
            int itemCount,
            GroupAttributes groupAttributes,
            string[] members,
            string constraint,
            DataSetCallback callback,
            bool sync);

        /// <summary>
        /// Запрашивает количество всех поручений указанной папки
        /// </summary>
        /// <param name="folderID">Id папки</param>
        /// <param name="constraint">Условия фильтрации объектов, формат записи: ([[attrName1]='value1'[and|or]...], получает некоторый атрибут дополнения по имени)</param>
        /// <param name="callback">Вызывается на завершении получения количества</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        void GetFolderInstructionsCount(Guid folderID, string constraint, Callback<int> callback, bool sync);

        /// <summary>
        /// Возвращает количество поручений указанного типа
        /// </summary>
        /// <param name="instructionType">Тип поручений</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="constraint">Условия фильтрации поручений, формат записи: ([[attrName1]='value1'[and|or]...], получает некоторый атрибут из поручения по имени)</param>
        /// <param name="callback">Вызывается на завершении получения количества</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        void GetInstructionsCount(InstructionType instructionType, long documentID, string constraint, Callback<int> callback, bool sync);

        /// <summary>
        /// Возвращает количество непрочитанных входящих поручений для текущего пользователя
        /// </summary>
        /// <param name="instructionType">Тип поручений</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        /// <param name="callback">Метод, вызываемый при завершении асинхронного запроса с результатами.</param>
        void GetUnreadInstructionsCount(InstructionType instructionType, bool sync, Callback<long> callback);

        /// <summary>
        /// Возвращает количество непрочитанных поручений пользователя в папке
        /// </summary>
        void GetUnreadFolderInstructionsCount(long folderId, bool sync, Callback<long> callback);

        /// <summary>
        /// Возвращает данные, служащие для отображения в окнах дерева поручений в окне документа и окне корреспонденции
        /// </summary>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        void GetInstructionsTreeData(long[] instructionIds, Callback<DataSet> callback, bool sync);

        /// <summary>
        /// Возвращает задание
        /// </summary>
        /// <param name="taskID">Ключ задания.</param>
        /// <param name="groupAttributes">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются для каждой записи. Если нужны все атрибуты - null.</param>
        /// <param name="callback">Возвращаемый объект - в данном случае DataTable</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        void GetTask(Guid taskID, GroupAttributes groupAttributes, string[] members, DataSetCallback callback, bool sync);

        /// <summary>
        /// Асинхронно получает из БД документ указанного типа с заданным ID и вызывает метод обратного вызова по окончании запроса.
        /// </summary>
        /// <param name="documentTypeID">Тип документа.</param>
        /// <param name="documentID">Ключ документа.</param>
        /// <param name="groupAttributes">Определяет какие документы возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются. Если нужны все атрибуты - null.</param>
        /// <param name="documentType">Тип документа (Текущий\Архив)</param>
        /// <param name="callback">Возвращаемый объект - в данном случае DataTable</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members,
            DocumentType documentType, DataSetCallback callback, bool sync);

        /// <summary>
        /// This overload matches GetDocument above but adds disableLogging at the end of the list.
        /// The other overload carries no such flag, so only this one lets a caller choose whether
        /// the load is logged. All other parameters, including the document type, the attribute
        /// group, the member list, the callback and the sync flag, keep the meaning documented on
        /// the first overload.
        /// </summary>
        void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members,
            DocumentType documentType, DataSetCallback callback, bool sync, bool disableLogging);

        /// <summary>
        /// Получает из БД часть списка документов указанного типа и с заданными атрибутами.
        /// По окончании запроса выполнения запроса вызывает метод обратного вызова 
        /// </summary>
        /// <param name="documentType">Тип документов для загрузки.(currentDocument, archiveDocument, searchDoc, removedDocument)</param>
        /// <param name="journalId">Идентификатор журнала для поиска.</param>
        /// <param name="startPosition">Начальная позиция в списке возвращаемых документов.</param>
        /// <param name="itemCount">Количество документов в возвращаемом списке.</param>
        /// <param name="isSearchFolder">Признак поисково папки</param>
        /// <param name="skipFullTextSearch">Признак того что полнотектовый поиск не должен учитываться</param>
        /// <param name="groupAttributes">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="members">Перечень атрибутов, которые возвращаются для каждой записи. Если нужны все атрибуты - null.</param>
        /// <param name="constraint">Условия фильтрации объектов, формат записи: ([[attrName1]='value1'[and|or]...], получает некоторый атрибут дополнения по имени)</param>
        /// <param name="callback">Возвращаемый объект - в данном случае DataSet</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param> 
        void GetDocumentList(DocumentType documentType, long journalId, int startPosition, int itemCount,
            bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes, string[] members, string constraint, DataSetCallback callback, bool sync);

        /// <summary>
        /// Асинхронно получает из БД список, отвечающий заданным критериям, и вызывает метод обратного вызова по окончании запроса.
        /// </summary>
        /// <param name="containerID">Ключ контейнера.</param>
        /// <param name="containerType">Тип контейнера..</param>
        /// <param name="listName">Имя списка.</param>
        /// <param name="skip">Начальная позиция в списке возвращаемых объектов.</param>
        /// <param name="count">Количество объектов в возвращаемом списке.</param>
        /// <param name="listMode">Определяет какие объекты возвращаются для обработки - заблокированные или все.</param>
        /// <param name="additionalMembers">Перечень атрибутов, которые возвращаются для каждой записи. Если нужны все атрибуты - null.</param>
        /// <param name="listConstraint">Дополнительный фильтр для записей списка</param>
        /// <param name="options">Опции поиска</param>
        /// <param name="callback">Возвращаемый объект - в данном случае DataTable</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        /// <remarks>Не будет работаь, в случае если операция не может быть выполнена</remarks>
        void GetNamedList(
            CompoundKey containerID,
            string containerType,
            string listName,
            int skip,
            int count,
            GroupAttributes listMode,
            string[] additionalMembers,
            string listConstraint,
            GetListOptions options,
            DataSetCallback callback,
            bool sync);

        /// <summary>
        /// Получае правило для обработки почты 
        /// </summary>
        /// <param name="mailRuleID">ID правила для обработки почты</param>
        /// <returns>Данные для обработки почты</returns>
        MailRuleData GetMailRule(long mailRuleID);

        /// <summary>
        /// Создает правило обработки почты 
        /// </summary>
        /// <param name="mailRule">Данные для обработки почты</param>
        /// <returns>Созданное правило</returns>
        long CreateMailRule(MailRuleData mailRule);

        /// <summary>
        /// Обновляет провило обработки почты 
        /// </summary>
        /// <param name="mailRuleID">ID обновляемого правила</param>
        /// <param name="mailRule">Данные для обработки почты</param>
        void UpdateMailRule(long mailRuleID, MailRuleData mailRule);

        /// <summary>
        /// Удаляет правило обработки почты 
        /// </summary>
        /// <param name="mailRuleObjID">ID удаляемого правила</param>
        void DeleteMailRule(long mailRuleObjID);

        /// <summary>
        /// Запуск обработки правила почтого ящика
        /// </summary>
        /// <param name="mailRuleID">Id обрабатываемого ящика</param>
        bool ExecuteMailRule(long mailRuleID);

        /// <summary>
        /// Возвращает фильтр документов
        /// </summary>
        /// <param name="filterID">ID фильтра</param>
        FilterData GetFilter(long filterID);

        /// <summary>
        /// Создает фильтр документов
        /// </summary>
        /// <param name="filter">Данные фильтра</param>
        long CreateFilter(FilterData filter);

        /// <summary>
        /// Обновляет фильтр документов
        /// </summary>
        /// <param name="filterID">ID обновляемого фильтра</param>
        /// <param name="filter">Данные фильтра</param>
        void UpdateFilter(long filterID, FilterData filter);

        /// <summary>
        /// Удаляет фильтр документов
        /// </summary>
        /// <param name="filterObjID">ID удаляемого фильтра</param>
        void DeleteFilter(long filterObjID);

        /// <summary>
        /// Регистрирует в БД на сервере второго пользователя-"просматривателя" документа или образца операции
        /// </summary>
        /// <param name="objectID">ID документа или образца операции</param>   
        void AddViewer(Guid objectID);

        /// <summary>
        /// Удаляет в БД на сервере второго пользователя-"просматривателя" документа или образца операции
        /// </summary>
        /// <param name="objectID">ID документа или образца операции</param>   
        void RemoveViewer(Guid objectID);

        /// <summary>
        /// Проверка наличия прав у члена мультиобъекта по идентификатору права
        /// </summary>
        /// <param name="rightID">Идентификатор права</param>
        /// <returns>Есть ли право</returns>     
        bool CheckUserMemberRight(long rightID);

        /// <summary>
        /// Проверка наличия прав у пользователя по идентификатору права (без учета маски MultiObjectID)
        /// </summary>
        /// <param name="rightID">Идентификатор права</param>
        /// <returns>Есть ли право</returns>     
        bool CheckMainRight(long rightID);

        /// <summary>
        /// Удаляет связи вторичного member'a м-м (идентификаторы которого содержатся в NameValueCollection).
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Атрибуты с NameValueCollection и их значения, которые должны быть установлены у объекта.</param>
        /// <returns>Удаены - да|нет</returns>       
        bool DeleteMany2Many(string objectType, NameValueCollection members);

        /// <summary>
        /// Создает связи вторичного member'a м-м.
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Атрибуты с NameValueCollection и их значения, которые должны быть установлены у объекта.</param>
        /// <returns>Созданы - да|нет</returns>       
        bool CreateMany2Many(string objectType, NameValueCollection members);

        /// <summary>
        /// Создает документ-ярлык для документа, который хранится в таблице ShortcutDocuments
        /// При создании документа документу присваивается новый номер (Id проекта в реестре).
        /// Операция выполняется без проверки прав.
        /// </summary>
        /// <param name="folderID">в какую папку осуществлять сохранение</param>
        /// <param name="documentID">на какой документ ссылается</param>
        /// <remarks>При необходимости можно расширить таблицу для хранения других данных</remarks> 
        void CreateDocumentShortcut(long folderID, long documentID);

        /// <summary>
        /// Блокирует документ с указанным ID или образец операции
        /// </summary>
        /// <param name="objectID">ID документа или образца операции</param>
        /// <returns>True, если объект удалось заблокировать</returns>
        bool LockObject(Guid objectID);

        /// <summary>
        /// Снимает блокировку с документа или образца операции
        /// </summary>
        /// <param name="objectID">ID документа или образца операции</param>
        /// <returns>True, если блокировка была вообще установлена</returns>
        bool UnlockObject(Guid objectID);

        /// <summary>
        /// Перемещает документ в новый журнал, перенумерует его и всех связанных с ним потомков и партнеров.
        /// Не проверяет наличие прав доступа, блокировки и какие-либо еще параметры в архиве
        /// </summary>
        void MoveDocument(long documentID, long journalID, string regNumber, int seqNumber, bool renumber);

        /// <summary>
        ///Получает время последнего изменения объекта.
        /// </summary>
        /// <param name="objectID">Ключ объекта.</param>
        /// <param name="entityName">Имя объекта.</param>
        /// <param name="keyAttributeName">Имя ключевого поля объекта.</param>
        /// <param name="lastCheck">Время последней проверки.</param>
        /// <param name="lastEditAttributeName">Имя аттрибута содержащего время последнего изменения.</param>
        /// <param name="createAttributeName">Имя аттрибута содержащего время создания объекта.</param>
        DateTime DateTimeObjectChanged(Guid objectID, string keyAttributeName, DateTime lastCheck, string entityName, string lastEditAttributeName, string createAttributeName);

        /// <summary>
        /// Ищет названия по указанной (начальной) подстрокe. Например по подстроке 'abc' будут найдены записи 'abcd' и 'abcde', но не будет 'Xabc'
        /// </summary>
        /// <param name="nameSubstring">Строка поиска без wildcard-символов</param>
        /// <param name="fieldType">Поле</param>
        /// <returns>Записи</returns>
        DataSet FindNamesBySubstring(string nameSubstring, string fieldType);

        /// <summary>
        /// Метод создания операции
        /// </summary>
        long NewDocumentOperation(long objectID, long DocID, long SubOperID, string OperTypeName, long MailID, int StateID,
            string Notes, string Comments, int ordNum, int Error, string Text, long MemberID);

        /// <summary>
        /// Метод подписывания документа без регистрации операции.
        /// </summary>
        /// <param name="operTypeName">Тип операции</param>
        /// <param name="objectID">ID объекта</param>
        /// <param name="operESign">Электронная подпись операции. Если не задана, будет вычислена автоматически.</param>
        /// <param name="files">Файлы. Где Key - Дескриптор файла, a Value - Электронная подпись файла.</param>
        /// <param name="markOper">Указывает, нужно ли устанавливать признак подписания у созданной операции</param>
        /// <param name="operationData">Дополнительные данные для создаваемой операции</param>
        /// <param name="docOperationData">Дополнительные данные для создаваемой операции над документом</param>
        string SaveDocumentSign(string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files, bool markOper,
            IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object> docOperationData);

        /// <summary>
        /// Изменяет порядок поручений в папке
        /// </summary>
        /// <param name="instrWithOrders">Коллекция поручений и их новых порядковых номеров в документе</param>
        void UpdateInstructionsOrder(IDictionary<long, int> instrWithOrders);

        /// <summary>
        /// Переводит клиента в автономный режим работы
        /// </summary>
        /// <remarks>Предполагается, что клиенту будет сообщено об отключении пользователям, и он намерено прекратил работу с сервером.</remarks>
        void SwitchToOfflineMode();

        /// <summary>
        /// Экспортирует документ в формат XML
        /// </summary>
        /// <param name="documentID">идентификатор документа</param>
        /// <param name="options">опции экспорта</param>
        string ExportDocumentToXml(Guid documentID, XmlExportOptions options);

        /// <summary>
        /// Экспортирует объекты справочников в формат XML
        /// </summary>
        string ExportVocabularyElementsToXml(string objectType, IEnumerable<Guid> objectIDs,  XmlExportOptions options);

        /// <summary>
        /// Запускает выполнение процедуры регистрации документа из xml-строки
        /// </summary>
        /// <param name="xml">xml-строка</param>
        /// <param name="journalId">Id журнала</param>
        int RegisterDocumentFromXml(string xml, long journalId);

        /// <summary>
        /// Возвращает данные, необходимые для построения меню отчетов
        /// </summary>
        /// <param name="operTypeID">Идентификатор типа операции</param>
        DataRow[] GetReports(int operTypeID);

        /// <summary>
        /// Возвращает значение параметра для построения списка значений
        /// </summary>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="paramNum">Порядковый номер параметра месте с краткой информацией о формировании отчета</param>
        /// <param name="tableName">От какой сущности берется список</param>
        /// <param name="infoField">Какие поля</param>
        /// <param name="keyField">По какому поля берется значение</param>
        /// <param name="parentField">По какому полю определяется родительский элемент</param>
        DataTable GetParameterValuesList(int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField);

        /// <summary>
        /// Возвращает список доступных языков отчетов
        /// </summary>
        DataRow[] GetReportsLanguages();

        /// <summary>
        /// Возвращает текущее время сервера
        /// </summary>
        DateTimeOffset GetServerTime();

        /// <summary>
        /// Возвращает возможные параметры для построения отчета
        /// </summary>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="languagePrefix">Префикс языка интерфейса</param>
        IReportParametersRuntime GetReportParameters(int reportID, string languagePrefix);

        /// <summary>
        /// Возвращает возможные параметры для построения отчета
        /// </summary>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="languagePrefix">Префикс языка интерфейса</param>
        IReportParametersRuntime GetNewReportParameters(int reportID, string languagePrefix);

        /// <summary>
        /// Формирует отчет
        /// </summary>
        /// <param name="reportId">Идентификатор отчета</param>
        /// <param name="parameters">Параметры отчета</param>
        /// <param name="reportSessionId">Текущая сессия отчета</param>
        /// <returns>Поток отчета</returns>
        Stream GetReport(int reportId, ReportParameters parameters, Guid reportSessionId);

        /// <summary>
        /// Прекращает работу отчета с заданной сессией
        /// </summary>
        /// <param name="reportSessionId">Сессия отчета</param>
        void CancelReport(Guid reportSessionId);

        /// <summary>
        /// Takes the report id and a set of IReportParameters and returns a string. This differs
        /// from GetReport, which takes the concrete ReportParameters together with a report session
        /// and returns a Stream. This method takes no session id, so CancelReport, which is keyed
        /// by report session, has no handle here to stop the work it starts.
        /// </summary>
        string CreateReport(int id, IReportParameters rp);

        /// <summary>
        /// Удаление всех параметров, сохраненных с фильтрами
        /// </summary>
        /// <param name="filterID">ID фильтра</param>       
        void DeleteFilterParameters(Guid filterID);

        /// <summary>
        /// Каскадное удаление поручения
        /// </summary>
        /// <param name="objectID">Id поручения</param>
        /// <returns>Успешность операции</returns>
        bool DeleteCascadeInstruction(Guid objectID);

        /// <summary>
        /// Выполняет заданную операцию с поручением
        /// </summary>
        /// <param name="instructionDataSet">Данные о поручениях</param>
        /// <param name="instructionEditType">Тип операции</param>
        /// <param name="instructionEditTypeOption">Дополнительные данные для операции</param>
        OperMailResult OperInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, InstructionEditTypeOptions instructionEditTypeOption);

        /// <summary>
        /// Создание зависимых поручений для выбранного Перечня лиц
        /// </summary>
        /// <param name="instructionDataSet">Данные о Поручениях колонтитулов</param>
        /// <returns>Результат выполнения</returns>
        SendMailResult SendInstruction(InstructionDataSet instructionDataSet);

        /// <summary>
        /// Создание зависимых поручений для выбранного Перечня лиц в асинхронном режиме
        /// </summary>
        void SendInstruction(InstructionDataSet instructionDataSet, bool sync, Callback<SendMailResult> callback);

        /// <summary>
        /// Takes the same InstructionDataSet that the SendInstruction overloads take, but declares
        /// no return value, no sync flag and no callback. Callers therefore get no SendMailResult
        /// from this method, unlike the SendInstruction overloads that return one or deliver it
        /// through a callback, and they cannot choose between synchronous and asynchronous
        /// execution.
        /// </summary>
        void SendInstructionProjectToMailClient(InstructionDataSet instructionDataSet);

        /// <summary>
        /// Создание зависимых поручений для выбранного Перечня лиц
        /// </summary>
        /// <param name="instructionDataSet">Данные о Поручениях колонтитулов</param>
        /// <param name="instructionEditType">Тип создания проекта поручения</param>
        void SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, bool sync, Callback<SendMailResult> callback);

        /// <summary>
        /// This is the synchronous form of the SendInstruction overload above that takes an
        /// InstructionEditType, sync and callback. Here the SendMailResult is returned directly
        /// instead of being passed to a callback, so no sync flag is needed. The instructionDataSet
        /// and instructionEditType parameters carry the same meaning in both overloads.
        /// </summary>
        SendMailResult SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType);

        /// <summary>
        /// Сохранение проектов зависимых Поручений для выбранного Перечня лиц
        /// </summary>
        /// <param name="instructionDataSet">Данные о Поручениях колонтитулов</param>
        /// <param name="instructionEditType">Тип создания проекта поручения</param>
        /// <returns>Результат выполнения</returns>
        SaveMailResult SaveInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType);

        /// <summary>
        /// Метод установки статуса поручения
        /// </summary>
        /// <param name="instructionID">ID поручения</param>
        /// <param name="members">Атрибуты (коллекция установленных атрибутов) 
        /// поручения и их значения, которые должны быть установлены у объекта.</param>
        void UpdateInstruction(Guid instructionID, NameValueCollection members);

        /// <summary>
        /// Выполняет поиск имени типа документа по идентификатору
        /// </summary>
        /// <param name="objectID">Идентификатор типа</param>
        /// <returns>Имя типа документа</returns>
        string GetObjectTypeName(int objectID);

        /// <summary>
        /// Переводит документ в состояние "Удален".
        /// Также осуществляется рекурсивный поиск и перевод в состояние "Удален" всех его потомков, 
        /// а также потомков потомков и так далее. Вид мультиссылки ChildDocuments при этом так же учитывается.
        /// </summary>
        /// <param name="objectID">Ключ документа.</param>
        bool DeleteDocument(Guid objectID);

        /// <summary>
        /// Переводит документ из состояния "Удален" обратно в тоже состояние, из которого он был переведен в состояние Удален.
        /// </summary>
        /// <param name="documentID">Идентификатор удаляемого документа</param>
        bool UndeleteDocument(long documentID);

        
		/// <summary>
        /// Создает операцию в первой попавшейся регистрирующей либо очищающей таблице
        /// </summary>
        /// <param name="operID">Идентификатор типа операции</param>
		/// <param name="operTypeName">Имя типа операции</param>
        /// <param name="stateID">Идентификатор состояния объекта после выполнения операции</param>
		/// <param name="objectID">Ключ объекта, для которого выполняется операция</param>
		/// <param name="errorCode">Код ошибки, с которой выполнилась операция</param>
		/// <param name="text">Дополлнительная информация об ошибках при выполнении операции</param>
		Guid CreateOperation(int? operID, string operTypeName, Guid stateID, CompoundKey objectID, int? errorCode, string text);
        #region For Offline mode

        /// <summary>
        /// Блокировать файлы заданных версий
        /// </summary>
        long[] LockFilesForVersions(long[] versionIDs, bool ignoreLockErrors);
        #endregion

		#region Синхронизация

        /// <summary>
        /// Starts the manager's synchronization work and sits under the synchronization region.
        /// This contract states no required order relative to NewConnection, Authenticate or
        /// NewLocalConnection, and no outcome for calling it more than once, so any implementation
        /// or caller has to settle those rules for itself.
        /// </summary>
        void Start();

        #endregion

        /// <summary>
        /// Устанавливает подключение к локальному хранилищу
        /// </summary>
        void NewLocalConnection(ConnectionData connectionData);

        /// <summary>
        /// Создает соединение с внешним хранилищем
        /// </summary>
        /// <param name="action">Вид действия с внешним хранилищем</param>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="entityName">Имя сущности</param>
        /// <param name="containerID">Идентификатор контейнера</param>
        /// <param name="containerType">Имя типа контейнера</param> 
        /// <param name="containerList">Имя колонки с именем списка</param>
        /// <returns>Объект для работы с хранилищем</returns>
        ILocalStorageConnection OpenLocalConnection(LocalAction action, CompoundKey id, string entityName, CompoundKey containerID, string containerType, string containerList);

        /// <summary>
        /// Возвращает новый отрицательный идентификатор для локального хранилища
        /// </summary>        
        long NewLocalID();

        /// <summary>
        /// Вызывает метод сущности на сервере
        /// </summary>
        void CallMethod(string entityName, string methodName, IDictionary<string, object> arguments, bool sync, Callback<CallResult> callback);

        /// <summary>
        /// Получает потоковые данные для версии файла
        /// </summary>
        /// <param name="versionId">идентификатор версии</param>
        /// <param name="tempFileName">временный путь для файла</param>
        /// <param name="sync">Если верно - запрос выполняется синхронно, иначе - асинхронно</param>
        /// <param name="callback">функция обратного вызова</param>
        void GetFileContent(long versionId, string tempFileName, bool sync, VoidCallback callback);

        /// <summary>слияние версий в справочнке
        /// сливает все версии кроме текущей
        /// </summary>
        /// <param name="objectID">ID текущей версии</param>
        void MergeVocabularyVersions(long objectID);

        /// <summary>
        /// Объединение организаций и сотрудников
        /// </summary>
        /// <param name="doubleIDs">Список ID дубликатов</param>
        /// <param name="destinationID">ID оставляемой версии</param>
        void WriteOffPartner(long[] doubleIDs, long destinationID);

        /// <summary>
        /// Takes a source id, a destination id and a list of long values named filter. The
        /// signature gives no rule for a null or empty filter, nor for the case where sourceID
        /// equals destinationID. Callers must rely on the implementation for those cases and should
        /// not assume either one is rejected or simply ignored.
        /// </summary>
        void CopyNotes(long sourceID, long destinationID, IList<long> filter);

        /// <summary>
        /// Возвращает списки, находящиеся в общем репозитарий созданные этим пользователем
        /// </summary>
        IList<ListInfo> GetSharedRepositoryLists();

        /// <summary>
        /// Автоматическое заполнение папки документов по заранее описанным правилам
        /// </summary>
        void AutoFillDocumentFolder(long folderID);

        /// <summary>
        /// Передает на сервер серию запросов, упакованных в контейнер и возвращает результат обработки
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <param name="streams">Потоки, присоединяемые к запросу</param>
        /// <param name="sync">Указывает, синхронно ли должен быть выполнен запрос</param>
        /// <param name="callback">Метод обратного вызова</param>
        void ExecuteBatch(BatchRequest request, IEnumerable<StreamSource> streams, bool sync, Callback<BatchResult> callback);

        /// <summary>
        /// Выполняет обновление списка непрочитанных поручений на сервере.
        /// </summary>
        void RefreshNewInstructionLinksRequest();
    }
}
