using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;
using static TalbeVia.DataLayer.DataManager;
using TalbeVia.Repository;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using log4net;
using System.IO;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Этот класс определяет какие запросы нужно выполнять в режиме offline
    /// </summary>
    public class OfflineDataFilter : IDataManager, IDisposable
    {
        /// <summary>
        /// This is never null after the constructor. A plain SynchronizationContext is wrapped when
        /// it does not implement the interface.
        /// </summary>
        private ISynchronizationContext _syncContext;

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Удалённый сервер
        /// </summary>
        internal IOnlineDataManager _onlineDataManager;

        /// <summary>
        /// Сервис, отвечающий за локальную версию базы данных для Offline клиентов
        /// </summary>
        internal ILocalDataManager _localDataManager;

        private IFilterPolicy _filterPolicy;

        private IServiceState _asyncPolicy;

        private IClientRepositoryManager _repository;

        /// <summary>
        /// This holds the encoded password from the last Authenticate call for silent re-login. It
        /// stays null until Authenticate runs.
        /// </summary>
        private SecureString _password;

        private string _user;

        /// <summary>
        /// The delegating user from the last login, replayed when authorization is lost.
        /// </summary>
        private long? _delegatingUserID;

        private IAASConnection _connection;

        /// <summary>
        /// Этот класс определяет какие запросы нужно выполнять в режиме offline
        /// </summary>
        public OfflineDataFilter(SynchronizationContext context, IFilterPolicy filterPolicy,
            IServiceState asyncPolicy, IOnlineDataManager onlineDataManager,
            ILocalDataManager localDataManager, IClientRepositoryManager repository, IAASConnection connection)
        {
            _syncContext = context as ISynchronizationContext; // если context содержит и SynchronizationContext, а это именно так при работе из клиента, то dataManager умеет синхронизироваться без участия GUI
            if (_syncContext == null)
                _syncContext = new SynchContext(context); // но на случай, если DataManager'ом будет пользоваться урезанный клиент (у которого ISynchronizationContext не реализуется)
            _filterPolicy = filterPolicy;
            _repository = repository;
            _asyncPolicy = asyncPolicy;
            _onlineDataManager = onlineDataManager;
            _localDataManager = localDataManager;
            _connection = connection;
        }

        /// <summary>
        /// Обработать ошибку подключения к серверу
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void HandleConnectionFailure(object sender, ConnectionFailureArgs args)
        {
            // Only two failure reasons are handled. For any other reason, or when the needed
            // service is not available, Handled stays false and the caller has to deal with the
            // failure.
            switch (args.FailureReason)
            {
                case ConnectionCheckResult.ServerFailure:
                    // On a server failure, the async access server endpoint is returned as the
                    // reconnection address. The check reads the online manager's own state, not
                    // the ServiceState property of this class.
                    if (_onlineDataManager.ServiceState.IsOnlineServerAvailable)
                    {
                        var endpoint = _onlineDataManager.GetServiceAdress(typeof(IAsyncAccessServer));
                        args.ServerAddress = endpoint.Endpoint;
                        args.Handled = true;
                    }
                    break;

                case ConnectionCheckResult.AuthorizationLost:
                    if (_onlineDataManager.ServiceState.IsAuthorizationAvailable)
                    {

                        // The stored credentials come from the last Authenticate call on this
                        // object. The password is kept encoded and is decoded only for the length
                        // of this re-login.
                        var pass = LocalDataManagerHelper.DecodeString(_password);

                        // Re-login always uses login and password, even if the first login was a
                        // Windows login. The delegating user is replayed so the new session acts
                        // for the same user as before.
                        var auth = new AuthenticationData
                            {
                                Login = _user,
                                Password = pass,
                                IsWindowsAuthentication = false,
                                DelegatingUserID = _delegatingUserID
                            };

                        _onlineDataManager.Authenticate(auth);

                        // The new token is read only after Authenticate returns, so the handler
                        // gets the token of the restored session.
                        var newToken = _onlineDataManager.GetLoginToken();
                        args.Token = newToken;
                        args.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Получает идентификатор сессии
        /// </summary>
        /// <returns>Идентификатор сессии. Возвращает <see cref="Guid.Empty"/> если пользователь не аутентифицирован</returns>
        public Guid GetSessionId()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Освобождает онлайн и локальный менеджеры данных
        /// </summary>
        public void Dispose()
        {
            // Both managers are disposed and cleared, so a second Dispose does nothing. After
            // Dispose, any routed call finds a null manager. The explicit cast requires each
            // manager to implement IDisposable and throws InvalidCastException if it does not.
            if (_onlineDataManager != null)
            {
                ((IDisposable)_onlineDataManager).Dispose();
                _onlineDataManager = null;
            }
            if (_localDataManager != null)
            {
                ((IDisposable)_localDataManager).Dispose();
                _localDataManager = null;
            }
        }

        #region IDataManager Members

        public ISynchronizationContext SyncronizationContext
        {
            get { return _syncContext; }
        }

        /// <summary>
        /// Состояние сервиса
        /// </summary>
        public IServiceState ServiceState
        {
            // This returns the state passed to the constructor. The online checks in Authenticate,
            // Start, SynchronizeRepository and HandleConnectionFailure read the online manager's
            // own state instead.
            get { return _asyncPolicy; }
        }

        /// <summary>
        /// Url используемого сервера.
        /// </summary>
        public string ServerUrl
        {
            get
            {
                // The URL is always read from the local manager, even while requests go online.
                return _localDataManager.ServerUrl;
            }
        }

        public Version ServerProductVersion
        {
            get
            {
                // The version comes from the assembly that holds LocalDataManager on the client,
                // not from a server.
                Assembly assembly = typeof(LocalDataManager).Assembly;
                return assembly.GetAssemblyVersion();
            }
        }

        public DateTime? ServerLicencedDate
        {
            get
            {
                return new DateTime(2999, 1, 1);
            }
        }

        /// <summary>
        /// Возможна работа в offline режиме?
        /// </summary>
        public bool OfflineWorkPossible
        {
            // Offline work possible and offline mode both read the same flag, so they are always
            // equal.
            get { return ServiceState.IsLocalStorageAvailable; }
        }

        public bool IsOfflineMode
        {
            get { return ServiceState.IsLocalStorageAvailable; }
        }

        /// <summary>
        /// Событие возникающее при невалидации сессии, если сессия была невалидирована, то
        /// после будет возвращен Exception с сообщением MessageTypes.ErrorConnectingToServer и последующие
        /// обращения к методу будут также возвращать Exception с этим сообщением
        /// </summary>
        public event EventHandler SessionInvalidation
        {
            // Only session loss on the online side is reported. Handlers are attached to the
            // online manager itself, so they must be added and removed before Dispose clears it.
            add { _onlineDataManager.SessionInvalidation += value; }
            remove { _onlineDataManager.SessionInvalidation -= value; }
        }

        /// <summary>
        /// Создаёт новый экземпляр построителя команды, формирующего xmlcommand
        /// </summary>
        /// <returns></returns>
        public IRequestBuilder CreateRequestBuilder()
        {
            // The builder gets this filter, not one of the managers, so requests it builds are
            // routed again for each call.
            return new RequestBuilder(1, this, _repository);
        }

        /// <summary>
        /// Подготавливает запрос к отправке, возвращая объект, по которому можно произвести выполнение запроса <see cref="ExecuteRequest"/>
        /// </summary>
        /// <param name="textXml"></param>
        /// <param name="streams"></param>
        /// <returns></returns>
        public IRequestProcessing PrepareRequest(string textXml, IEnumerable<StreamSource> streams)
        {
            log.InfoFormat("PrepareRequest: {0}", textXml.LogStart(350));
            // определяем каким слоем DataManager выполняется запрос и выполняем его с помощью этого слоя
            var key = _localDataManager.ParseRequest(textXml);
            // The attribute name parsed from the request is passed as the list name. This call and
            // the one in MoveDocument are the only callers that pass a list name.
            IDataManager manager = GetDefinedDataManager(key.ObjectID, key.ObjectType,
                                                         key.ContainerID, key.ContainerType, key.AttributeName);

            return manager.PrepareRequest(textXml, streams);
        }

        /// <summary>
        /// Получает адрес сервиса аутентификации
        /// </summary>
        /// <param name="url">Адрес сервера</param>
        public void NewConnection(string url)
        {
            // Only the online side gets the new address. The local side learns server addresses
            // through Authenticate.
            _onlineDataManager.NewConnection(url);
        }

        /// <summary>
        /// Выполняет аутентификацию текущего пользователя
        /// </summary>
        /// <param name="authentication">Описание параметров аутентификации. Можно использовать классы
        /// <see cref="UsernameAuthentication"/> и <see cref="WindowsAuthentication"/></param>
        public void Authenticate(Talbevia.Client.CommonTypes.AuthenticationData authentication)
        {
            // The credentials are kept before the online check, so they are stored even when the
            // server is unavailable. HandleConnectionFailure replays them later to get a new token
            // without asking the user again.
            _password = LocalDataManagerHelper.EncodeString(authentication.Password);
            _user = authentication.Login;
            _delegatingUserID = authentication.DelegatingUserID;
            // The server is logged into only when it is reachable and its authorization service is
            // available. Then the server addresses and the fresh token are handed to the local
            // store so it can find the server later for sync. Local authentication at the end
            // always runs, so offline work stays possible without a server.
            if (_onlineDataManager.ServiceState.IsOnlineServerAvailable && _onlineDataManager.ServiceState.IsAuthorizationAvailable)
            {
                _onlineDataManager.Authenticate(authentication);

                // The token is read right after Authenticate so it belongs to this login. Reading
                // it earlier could give a token from an earlier session or none at all.
                var token = _onlineDataManager.GetLoginToken();
                var asyncAccessServer = _onlineDataManager.GetServiceAdress(typeof(IAsyncAccessServer));
                var discoveryAddress = this._onlineDataManager.GetServiceAdress(typeof(IDiscovery));
                var connectionData = new ConnectionData();
                connectionData.Server = new ServerData();
                // The address order is the async access server first, then discovery. Code that
                // reads ServerData.Adresses by position depends on this order.
                connectionData.Server.Adresses = new[] { asyncAccessServer, discoveryAddress };
                connectionData.User = authentication;
                _localDataManager.NewLocalConnection(connectionData);
                // Endpoint.OriginalString keeps each address exactly as it was given, not in the
                // normalized form Uri would print. The password is passed here in plain form, not
                // the encoded copy kept in _password.
                _localDataManager.SaveServerData(discoveryAddress.Endpoint.OriginalString, asyncAccessServer.Endpoint.OriginalString,
                                             authentication.Login, authentication.Password, authentication.IsWindowsAuthentication, token);
            }
            // The local manager is authenticated after the server data is saved, so the local
            // layer sees the new connection data when it logs in.
            _localDataManager.Authenticate(authentication);
        }

        /// <summary>
        /// Проверяет пользователя (логин, пароль) на доступ к БД
        /// </summary>
        public virtual void CheckLogin(AuthenticationData authenticationData, string ldServerUri)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Изменяет пароль
        /// </summary>
        public void ChangeUserPassword(ChangePasswordData data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Возвращает данные подключения
        /// </summary>
        public ConnectionData GetConnectionData()
        {
            throw new NotImplementedException();
        }

 
        /// <summary>
        /// Проверяет расхождения локальной копии с БД
        /// </summary>
        public void CheckOfflineDB(string server, string login)
        {
            // This is passed straight to the local manager. The policy is not asked.
            _localDataManager.CheckOfflineDB(server, login);
        }

        /// <summary>
        /// Создает локальную копию БД
        /// </summary>
        public void CreateOfflineDB(string server, string login)
        {
            // The local copy is created by the local manager alone. The server and login are
            // passed through unchanged.
            _localDataManager.CreateOfflineDB(server, login);
        }

        /// <summary>
        /// Синхронизирует локальную копию с БД
        /// </summary>
        public void SynchronizeOfflineDB(string server, string login)
        {
            // The sync is driven entirely by the local manager. This filter does not check whether
            // the server is available first.
            _localDataManager.SynchronizeOfflineDB(server, login);
        }

        /// <summary>
        /// Создает новый объект
        /// </summary>
        /// <param name="operationTypeName">Имя типа операции, выполняемой над объектом или nothing/Nothing/String.Empty, если операция не выполняется</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Атрибуты</param>
        /// <returns>Идентификатор созданного объекта</returns>
        public CompoundKey CreateObject(string operationTypeName, string objectType, NameValueCollection members)
        {
            log.Info("Вход в метод CreateObject");

            CompoundKey parentID = null;
            // ParentID is read as an int and becomes the container key. If it is missing or empty,
            // the container stays null and routing uses the object type alone. For example,
            // ParentID "15" routes the new object as a child of container 15.
            var strParentId = members["ParentID"];
            if (!string.IsNullOrEmpty(strParentId))
                parentID = strParentId.ConvertTo<int>();

            IDataManager manager = GetDefinedDataManager(null, objectType, parentID, null);
            return manager.CreateObject(operationTypeName, objectType, members);
        }

        /// <summary>
        /// Удаляет объект. В случае локального сервера просто удаляет, в случае удаленного - пытается синхронизировать локальные изменения,
        /// потом удаляет, если не получается - ставит в очередь на удаление
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="operationTypeName">Имя типа операции, выполняемой над объектом или nothing/Nothing/String.Empty, если операция не выполняется</param>
        /// <param name="sync">Флаг синхронного или асинхронного выполнения запроса</param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false</param>
        /// <returns></returns>
        public void DeleteObjectEx(CompoundKey objectID, string objectType, string operationTypeName,
                                   bool sync, VoidCallback callback)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Помечает логически объект как удаленный
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="operationTypeName">Имя операции</param>
        public void DeleteObjectLogical(CompoundKey objectID, string objectType, string operationTypeName)
        {
            log.InfoFormat("Вход в метод DeleteObject");
            IDataManager manager = GetDefinedDataManager(objectID, objectType, null, null);
            manager.DeleteObjectLogical(objectID, objectType, operationTypeName);
        }

        /// <summary>
        /// Удаляет файл 
        /// </summary>
        /// <param name="fileID">Идентификатор файла</param>
        /// <param name="documentID">Идентификатор документа</param>
        public void DeleteFile(Guid fileID, Guid documentID)
        {
            log.Info("Вход в метод DeleteFile");
            // The file is routed as DOCUMENTFILE inside its DOCUMENT, so a local document keeps
            // its file deletes local.
            IDataManager manager = GetDefinedDataManager(fileID, "DOCUMENTFILE", documentID, "DOCUMENT");
            manager.DeleteFile(fileID, documentID);
        }

        /// <summary>
        /// Удаление версии файла, если она последняя для документа
        /// </summary>
        /// <param name="versionID">Идентификатор версии</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <returns></returns>
        public long DeleteFileVersion(Guid versionID, long documentID)
        {
            log.Info("Вход в метод DeleteFileVersion");
            // The version is routed under the type "File" with the document as its container.
            IDataManager manager = GetDefinedDataManager(versionID, "File", documentID, "DOCUMENT");
            return manager.DeleteFileVersion(versionID, documentID);
        }

        /// <summary>
        /// Перемещение документа в архив
        /// </summary>
        /// <param name="documentID">Идентификатор</param>
        /// <param name="checkActiveInstruction">Проверять документ на наличие активных поручений для исполнителя?</param>
        public void MoveDocumentToArchive(long documentID, bool checkActiveInstruction)
        {
            log.Info("MoveDocumentToArchive");
            IDataManager manager = GetDefinedDataManager(documentID, "DOCUMENT", null, null);
            manager.MoveDocumentToArchive(documentID, checkActiveInstruction);
        }

        /// <summary>
        /// Восстановление из архива. Необходим для двойной синхронизации при восстановлении документа.
        /// </summary>
        /// <param name="documentID"></param>
        public void RestoreDocumentFromArchive(long documentID)
        {
            log.Info("RestoreDocumentFromArchive");
            IDataManager manager = GetDefinedDataManager(documentID, "DOCUMENT", null, null);
            manager.RestoreDocumentFromArchive(documentID);
        }

        /// <summary>
        /// Перемещение поручения в архив
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения</param>
        /// <returns>Идентификатор поручения</returns>
        public long MoveInstructionToArchive(long instructionID)
        {
            log.InfoFormat("Вход в метод MoveInstructionToArchive");
            IDataManager manager = GetDefinedDataManager(instructionID, "INSTRUCTION", null, null);
            return manager.MoveInstructionToArchive(instructionID);
        }

        /// <summary>
        /// Перемещение поручения из одной папки в другую
        /// </summary>
        /// <param name="instructionID">Идентификатор перемещаемого поручения</param>
        /// <param name="sourceFolderID">Исходная папка хранения</param>
        /// <param name="destinationFolderID">Папка куда перемещается поручение</param>
        public void MoveInstructionToFolder(long instructionID, long sourceFolderID, long destinationFolderID)
        {
            log.InfoFormat("Вход в метод MoveInstructionToFolder");
            IDataManager manager = GetDefinedDataManager(instructionID, "INSTRUCTION", null, null);
            manager.MoveInstructionToFolder(instructionID, sourceFolderID, destinationFolderID);
        }

        /// <summary>
        /// Получает количество объектов определённого типа
        /// </summary>
        /// <param name="objectType">Тип объекта </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки (можно использовать класс <see cref="TalbeVia.Repository.ConstraintSerializator"/></param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetObjectsCount(string objectType, string constraint, Callback<int> callback, bool sync)
        {
            log.InfoFormat("Вход в метод GetObjectsCount");
            IDataManager manager = GetDefinedDataManager(null, objectType, null, null);
            manager.GetObjectsCount(objectType, constraint, callback, sync);
        }

        /// <summary>
        /// Получает количество объектов определённого типа
        /// </summary>
        /// <param name="objectType">Тип объекта </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки (можно использовать класс <see cref="TalbeVia.Repository.ConstraintSerializator"/></param>
        /// <returns>Число запрашиваемых объектов</returns>
        public int GetObjectsCount(string objectType, string constraint)
        {
            log.InfoFormat("Вход в метод GetObjectsCount");
            IDataManager manager = GetDefinedDataManager(null, objectType, null, null);
            return manager.GetObjectsCount(objectType, constraint);
        }

        public void GetFolderInstructionsCount(Guid folderID, string constraint, Callback<int> callback, bool sync)
        {
            log.InfoFormat("Вход в метод GetFolderInstructionsCount");
            IDataManager manager = GetDefinedDataManager(null, "INSTRUCTIONS", folderID, "INSTRUCTIONFOLDER");
            manager.GetFolderInstructionsCount(folderID, constraint, callback, sync);
        }

        /// <summary>
        /// Возвращает количество поручений входящих в папку с идентификатором instructionFolderID
        /// </summary>
        /// <param name="instructionType">Тип поручения</param>
        /// <param name="documentID">Идентификатор документа связанного с поручением</param>
        /// <param name="constraint">Описание условий, по которым будет идти фильтрация поручений, если null, то фильтрации не будет
        /// например: 
        ///
        /// &lt;?xml version="1.0" encoding="utf-8" standalone="yes"?> 
        /// &lt;AttributeConstraint type="TalbeVia.Repository.AttributeConstraint"> 
        /// &lt;childOper>present&lt;/childOper> 
        /// &lt;childType>Mail&lt;/childType> 
        /// &lt;childKey>F_ID&lt;/childKey> 
        /// &lt;oper type="TalbeVia.Repository.PresentConstraintOperation" /> 
        /// &lt;/AttributeConstraint> 
        /// </param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetInstructionsCount(InstructionType instructionType, long documentID,
                                         string constraint, Callback<int> callback, bool sync)
        {
            log.Info("GetInstructionsCount");
            // CURRENTUSER is passed as the container type with no container key, so the count is
            // routed by the current user's scope.
            IDataManager manager = GetDefinedDataManager(null, "INSTRUCTION", null, "CURRENTUSER");
            manager.GetInstructionsCount(instructionType, documentID, constraint, callback, sync);
        }

        /// <summary>
        /// Возвращает количество непрочитанных входящих поручений текущего пользователя
        /// </summary>
        /// <param name="instructionType">Тип поручения</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        /// <param name="callback">DataManagerHandle объекта, вызвавшего метод GetDataObject. По этому объекту определяется в объекте,
        /// какой запрос обработал сервер</param>
        /// <returns>количество непрочитанных входящих поручений текущего пользователя</returns>
        public void GetUnreadInstructionsCount(InstructionType instructionType, bool sync,
                                               Callback<long> callback)
        {
            // This always goes online with no routing. The local store never serves this count.
            var manager = (IDataManager)_onlineDataManager;
            manager.GetUnreadInstructionsCount(instructionType, sync, callback);
        }

        /// <summary>
        /// Возвращает количество непрочитанных входящих поручений текущего пользователя, относящихся к определённой папке
        /// </summary>
        /// <param name="folderId">ID папки</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        /// <param name="callback">DataManagerHandle объекта, вызвавшего метод GetDataObject. По этому объекту определяется в объекте,
        /// какой запрос обработал сервер</param>
        /// <returns>количество непрочитанных входящих поручений текущего пользователя, относящихся к определённой папке</returns>
        public void GetUnreadFolderInstructionsCount(long folderId, bool sync,
                                                     Callback<long> callback)
        {
            // This always goes online. The folder is not checked against the offline policy.
            var manager = (IDataManager)_onlineDataManager;
            manager.GetUnreadFolderInstructionsCount(folderId, sync, callback);
        }

        /// <summary>
        /// Получает данные о дереве поручений, в котором поручение instructionID - является первым его звеном
        /// </summary>
        /// <param name="instructionIDs">Идентификаторы найденных поручений, необходимо для построения дерева </param>
        /// <param name="callback">DataSetHandle в который будет помещён возвращенный результат<see cref="DataSetCallback" /></param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        /// <returns>DataSet, где:/r/n
        /// "InstructionTree" - содержит информацию о строении дерева поручений
        /// "TreesAttributes" - содержит информацию об атрибутах инструкций содержащихся в дереве
        /// </returns>
        public void GetInstructionsTreeData(long[] instructionIds, Callback<DataSet> callback, bool sync)
        {
            // The instruction tree always comes from the online manager.
            var manager = (IDataManager)_onlineDataManager;
            manager.GetInstructionsTreeData(instructionIds, callback, sync);
        }

        /// <summary>
        /// Получает список объектов определённого типа
        /// </summary>
        /// <param name="documentType">Тип документов</param>
        /// <param name="journalId">Id журнала определённого thtdjnmebhevb doctjht</param>
        /// <param name="startPosition">Позиция в выборке, с которой нужно начать выборку</param>
        /// <param name="itemCount">Количество запрашиваемых объектов</param>
        /// <param name="isSearchFolder">Возвращает список объектов удовлетворяющих условию в определённой папке, или за всё время существования объекта</param>
        /// <param name="skipFullTextSearch">Пропуск полнотекстового поиска при его наличии в литерале</param>
        /// <param name="groupAttributes">Группа атрибутов объекта</param>
        /// <param name="members">Имена атрибутов, которые нужно получить </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки (можно использовать класс <see cref="TalbeVia.Repository.ConstraintSerializator"/></param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false.
        ///  В качестве параметра передаётся DataTable с атрибутами объекта</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        /// <returns>DataTable с атрибутами объекта или NULL, если sync==false</returns>
        public void GetDocumentList(DocumentType documentType, long journalId, int startPosition, int itemCount,
                                    bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes,
                                    string[] members, string constraint, DataSetCallback callback,
                                    bool sync)
        {
            log.Info("GetDocumentList");
            // Document lists always go online, whatever the journal or constraint.
            IDataManager manager = _onlineDataManager;
            manager.GetDocumentList(documentType, journalId, startPosition, itemCount, isSearchFolder,
                                    skipFullTextSearch,
                                    groupAttributes, members, constraint, callback, sync);
        }

        /// <summary>
        /// Возвращает именованный список объектов
        /// </summary>
        /// <param name="containerID">Id контейнера в котором лежит список</param>
        /// <param name="containerType">Тип контейнера в котором лежит список</param>
        /// <param name="listName">наименование списка</param>
        /// <param name="skip">Позиция в выборке, с которой нужно начать выборку</param>
        /// <param name="count">Количество запрашиваемых объектов</param>
        /// <param name="listMode">Группа атрибутов объекта </param>
        /// <param name="additionalMembers">Имена атрибутов, которые нужно получить </param>
        /// <param name="listConstraint">Критерии поиска объекта в виде xml строки (можно использовать класс <see cref="TalbeVia.Repository.ConstraintSerializator"/></param>
        /// <param name="options">Доп опции получения списка</param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false.
        ///  В качестве параметра передаётся DataTable с атрибутами объекта</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        /// <returns>DataTable с атрибутами объекта или NULL, если sync==false</returns>
        public void GetNamedList(CompoundKey containerID, string containerType, string listName, int skip, int count,
                                 GroupAttributes listMode, string[] additionalMembers, string listConstraint,
                                 GetListOptions options, DataSetCallback callback, bool sync)
        {
            log.Info("GetNamedList");
            IDataManager manager = GetDefinedDataManager(null, null, containerID, containerType, listName);
            manager.GetNamedList(containerID, containerType, listName, skip, count, listMode, additionalMembers,
                                 listConstraint, options, callback, sync);
        }

        /// <summary>
        /// Получает данные о почтовом правиле
        /// </summary>
        /// <param name="mailRuleID">Идентификатор почтового правила</param>
        /// <returns>Данные о почтовом правиле</returns>
        public MailRuleData GetMailRule(long mailRuleID)
        {
            log.Info("GetMailRule");
            IDataManager manager = GetDefinedDataManager(mailRuleID, "MAILRULE", null, null);
            return manager.GetMailRule(mailRuleID);
        }

        /// <summary>
        /// Создает новое почтовое правило
        /// </summary>
        /// <param name="mailRule">Сведения о почтовом правиле</param>
        public long CreateMailRule(MailRuleData mailRule)
        {
            log.InfoFormat("Вход в метод CreateMailRule");
            IDataManager manager = GetDefinedDataManager(mailRule.ID, "MAILRULE", null, null);
            return manager.CreateMailRule(mailRule);
        }

        /// <summary>
        /// Обновляет данные о почтовом правиле
        /// </summary>
        /// <param name="mailRuleID">Идентификатор почтового правила</param>
        /// <param name="mailRule">Сведения о почтовом правиле</param>
        public void UpdateMailRule(long mailRuleID, MailRuleData mailRule)
        {
            log.InfoFormat("Вход в метод UpdateMailRule");
            IDataManager manager = GetDefinedDataManager(mailRuleID, "MAILRULE", null, null);
            manager.UpdateMailRule(mailRuleID, mailRule);
        }

        /// <summary>
        /// Удаляет почтовое правило
        /// </summary>
        /// <param name="mailRuleObjID">Идентификатор почтового правила</param>
        public void DeleteMailRule(long mailRuleObjID)
        {
            log.InfoFormat("Вход в метод DeleteMailRule");
            IDataManager manager = GetDefinedDataManager(mailRuleObjID, "MAILRULE", null, null);
            manager.DeleteMailRule(mailRuleObjID);
        }

        /// <summary>
        /// Выполняет почтовое правило
        /// </summary>
        /// <param name="mailRuleID">Идентификатор почтового правила</param>
        public bool ExecuteMailRule(long mailRuleID)
        {
            log.InfoFormat("Вход в метод ExecuteMailRule");
            IDataManager manager = GetDefinedDataManager(mailRuleID, "MAILRULE", null, null);
            return manager.ExecuteMailRule(mailRuleID);
        }


        /// <summary>
        /// Получает описание фильтра.
        /// </summary>
        /// <param name="filterID">Идентификатор фильтра</param>
        /// <returns><see cref="FilterData"/></returns>
        public FilterData GetFilter(long filterID)
        {
            log.InfoFormat("Вход в метод GetFilter");
            IDataManager manager = GetDefinedDataManager(filterID, "FILTER", null, null);
            return manager.GetFilter(filterID);
        }

        /// <summary>
        /// Удаляет фильтр с сервера
        /// </summary>
        /// <param name="filterObjID">Идентификатор фильтра</param>
        public void DeleteFilter(long filterObjID)
        {
            log.InfoFormat("Вход в метод DeleteFilter");
            IDataManager manager = GetDefinedDataManager(filterObjID, "FILTER", null, null);
            manager.DeleteFilter(filterObjID);
        }

        /// <summary>
        /// Добавляет объект в список просматриваемых текущим ползователем
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        public void AddViewer(Guid objectID)
        {
            log.InfoFormat("Вход в метод AddViewer");
            IDataManager manager = GetDefinedDataManager(objectID, null, null, null);
            manager.AddViewer(objectID);
        }

        /// <summary>
        /// Убирает текущего пользователя из списка просматриваемых
        /// Возможно (ID = Guid.Empty) Убирает текущего пользователя из списка ВСЕХ просматриваемых (при вызове CloseForm клиента)
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        public void RemoveViewer(Guid objectID)
        {
            log.InfoFormat("Вход в метод RemoveViewer");
            IDataManager manager = GetDefinedDataManager(objectID, null, null, null);
            manager.RemoveViewer(objectID);
        }

        /// <summary>
        /// Проверяет, имеется ли у пользователя заданное право
        /// </summary>
        /// <param name="rightID">Идентификатор права</param>
        /// <returns>Наличие заданного права</returns>
        public bool CheckUserMemberRight(long rightID)
        {
            log.Info("CheckUserMemberRight");
            IDataManager manager = GetDefinedDataManager(rightID, null, null, null);
            return manager.CheckUserMemberRight(rightID);
        }

        /// <summary>
        /// Проверяет основное право доступа
        /// <para>Проверяет, имеется ли у пользователя или его подразделения прямое право доступа</para>
        /// <para>на чтение организационной единицы с заданным <paramref name="rightID">идентификатором</paramref></para>
        /// </summary>
        /// <param name="rightID">Идентификатор права, для которого проверяется наличие основного права доступа</param>
        /// <returns>Наличие заданного основного права</returns>
        public bool CheckMainRight(long rightID)
        {
            log.Info("CheckMainRight");
            IDataManager manager = GetDefinedDataManager(rightID, null, null, null);
            return manager.CheckMainRight(rightID);
        }

        /// <summary>
        /// Удаляет связь многие к многим
        /// </summary>
        /// <param name="objectType">Тип объекта связи</param>
        /// <param name="members">Имена и значения атрибутов связи</param>
        public bool DeleteMany2Many(string objectType, NameValueCollection members)
        {
            log.Info("DeleteMany2Many");
        
            // получаем компаунд кей
            CompoundKey key = GetKeyFromAttributes(objectType, members);

            // определяем какой менеджер должен выполнить операцию по удалению
            IDataManager manager = GetDefinedDataManager(key, objectType, null, null);
            // When the link itself routes online, the objects it points to are checked too. If any
            // one of them lives in the local store, the delete is done locally so the local copy
            // loses the link.
            if (!(manager is ILocalDataManager))
            {
                // Необходимо также проверить есть ли в members свойство с ИД, объектом, равным текущему объекту на сервере,
                // Если есть, такое же свойство в локальной бд, то выполнить удаление в локальной бд

                // получаем информацию об объекте
                var entity = _repository.GetEntity(objectType);

                // если тип объекта не определён - выходим
                if (entity == null)
                {
                    // If the link type is not in the repository, the references cannot be listed,
                    // so the delete goes online after the warning.
                    log.WarnFormat("Сущность <{0}> не найдена в репозитории.", objectType);
                    return manager.DeleteMany2Many(objectType, members);
                }

                // получаем ссылочные атрибуты объекта
                foreach (IReferenceAttribute reference in entity.Referencies)
                {
                    // если переданное значение ссылочного атрибута не содержит идентификатора текущего объекта - продолжаем цикл
                    if (!members.AllKeys.Contains(reference.Name)) continue;

                    // определяем идентификатор референсного объекта
                    var referenceKey = members[reference.Name].ConvertTo<CompoundKey>();

                    // находим менеджер данных для текущего объекта
                    manager = GetDefinedDataManager(referenceKey, null, null, null);

                    // если необходима локальная синхронизация - выполняем её
                    if (manager is ILocalDataManager)
                    {
                        // The first referenced object that routes locally ends the search. Later
                        // references are not checked.
                        return manager.DeleteMany2Many(objectType, members);
                    }
                }
            }
            // This is reached when the link routes locally, or when no referenced object routed
            // locally. In the second case the manager left from the loop is the online one.
            return manager.DeleteMany2Many(objectType, members);
        }

        /// <summary>
        /// Создаёт связь многие ко многим
        /// </summary>
        /// <param name="objectType">Тип объекта связи</param>
        /// <param name="members">Имена и значения атрибутов связи</param>
        public bool CreateMany2Many(string objectType, NameValueCollection members)
        {
            log.InfoFormat("Вход в метод CreateMany2Many");

            // получаем компаунд кей
            CompoundKey key = GetKeyFromAttributes(objectType, members);

            // определяем какой менеджер должен выполнить операцию
            IDataManager manager = GetDefinedDataManager(key, objectType, null, null);

            return manager.CreateMany2Many(objectType, members);
        }

        /// <summary>
        /// Создаёт ярлык документа в папке <paramref name="folderID">folderID</paramref>
        /// </summary>
        /// <param name="folderID">Идентификатор папки в которой создаётся ярлык</param>
        /// <param name="documentID">Идентификатор документа</param>
        public void CreateDocumentShortcut(long folderID, long documentID)
        {
            log.Info("CreateDocumentShortcut");

            // получаем информацию об объекте
            var entity = _repository.GetEntity("DOCUMENT");

            List<long> ids = new List<long>();
            foreach (IAttribute keyAttr in entity.ModelKeys)
            {
                if (keyAttr.Name == "FolderID")
                    ids.Add(folderID);
                else if (keyAttr.Name == "ID")
                    ids.Add(documentID);
            }

            CompoundKey key = new CompoundKey(ids.ToArray());
            // The key is built in the order of the document's model keys, and only FolderID and ID
            // are filled in. For example, keys [FolderID, ID] with folder 5 and document 17 give
            // the key (5, 17). Any other key attribute is left out, so the key gets shorter.
            IDataManager manager = GetDefinedDataManager(key, "DOCUMENT", folderID, "DocFolder");
            manager.CreateDocumentShortcut(folderID, documentID);
        }

        /// <summary>
        /// Изменение статуса «Редактируемый» на «Просматриваемый» для указанного объекта
        /// </summary>
        /// <param name="objectID">Идентификатор объекта, который будет переведен из редактируемого в просматриваемый</param>
        /// <returns>true - объект разблокирован, false - объект только заблокирован </returns>
        public bool LockObject(Guid objectID)
        {
            log.Info("LockObject");
            IDataManager manager = GetDefinedDataManager(objectID, null, null, null);
            return manager.LockObject(objectID);
        }

        /// <summary>
        /// Разблокирует объект
        /// </summary>
        /// <param name="objectID"></param>
        /// <returns></returns>
        public bool UnlockObject(Guid objectID)
        {
            log.Info("UnlockObject");
            IDataManager manager = GetDefinedDataManager(objectID, null, null, null);
            return manager.UnlockObject(objectID);
        }

        /// <summary>
        /// Перемещает документ в другой справочник
        /// </summary>
        /// <param name="documentID">Идентификатор перемещаемого документа</param>
        /// <param name="journalID">Идентификатор справочника - назначения документа</param>
        /// <param name="regNumber">Регистрационный номер (обязательный) в справочнике - назначения документа, если в новом справочнике нумерация выключена, то передается пустая строка</param>
        /// <param name="seqNumber">Регистрационный порядковый номер в справочнике(не обязательный). При нумерации инстукций = 0. При нумерации документов = 0 , если сквозная нумерация, иначе m_NumOrdNumeratorID</param>
        /// <param name="renumber">Необходимо ли перенумеровать учетки. (Обычно для таких справочников как КОНТРОЛЬ ИСПОЛНЕНИЯ(назначение резолюции) и ДЕЛА(сдать/списать) )</param>
        public void MoveDocument(long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
        {
            log.Info("MoveDocument");
            // The DOCUMENTS list name lets the policy route a move by the target journal's list,
            // not only by the document.
            IDataManager manager = GetDefinedDataManager(documentID, "DOCUMENT", journalID, "JOURNAL", "DOCUMENTS");
            manager.MoveDocument(documentID, journalID, regNumber, seqNumber, renumber);
        }

        /// <summary>
        /// Возвращает дату последнего модифицирования объекта. Если objectID = Guid.Empty, если объект с указанным идентификатором отсутствует, то считается,
        /// что объект был последний раз отредактирован DateTime.MaxValue. Эта функция имеет смысл только для он-лайн клиента, как правило,
        /// off-line клиент будет использовать собственные механизмы синхронизации с сервером.
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="objectKeyAttributeName">Наименование атрибута, который не отностится к первичному ключу</param>
        /// <param name="lastCheck">Дата последней проверки изменения объекта</param>
        /// <param name="entityName">Имя типа объекта</param>
        /// <param name="lastEditAttributeName">Наименование атрибута сущности, в котором хранится дата последнего редактирования</param>
        /// <param name="createAttributeName">Наименование атрибута сущности, в котором хранится дата создания</param>
        /// <returns>
        /// Если параметр lastCheck не указан, то возвращается дата последнего редактирования объекта,<b>
        /// если равно DateTimeEx.MinValue</b>  - значит объект отсутствует,<b>
        /// если равно DateTimeEx.MaxValue</b>  - значит значит объект удален. <b>
        /// Если параметр lastCheck указан, то возвращается дата последнего редактирования<b> 
        /// если равно lastCheck</b>  - значит ничего не менялось,<b>
        /// если равно DateTimeEx.MinValue</b>  - значит объект отсутствует,<b>
        /// если равно DateTimeEx.MaxValue</b>  - значит объект удален,<b>
        /// если не равно в этих значениям</b>  - значит что-то изменилось в объекте. </returns>
        public DateTime DateTimeObjectChanged(Guid objectID, string objectKeyAttributeName, DateTime lastCheck,
                                              string entityName, string lastEditAttributeName,
                                              string createAttributeName)
        {
            log.Info("DateTimeObjectChanged");
            var manager = GetDefinedDataManager(objectID, entityName, null, null);
            return manager.DateTimeObjectChanged(objectID, objectKeyAttributeName, lastCheck,
                                                 entityName, lastEditAttributeName, createAttributeName);
        }

        /// <summary>
        /// Найти список всех фамилий пользователей, содержащих указанную подстроку <paramref name="nameSubstring">nameSubstring</paramref>
        /// </summary>
        /// <param name="nameSubstring">Подстроку которая должна содержать необходимые ФИО</param>
        /// <param name="fieldType">Тип поля</param>
        /// <returns>Список всех фамилий пользователей, содержащих указанную подстроку </returns>
        public DataSet FindNamesBySubstring(string nameSubstring, string fieldType)
        {
            log.Info("FindNamesBySubstring");
            var manager = GetDefinedDataManager(null, "NAMES", null, "NAMESLIST");
            return manager.FindNamesBySubstring(nameSubstring, fieldType);
        }


        /// <summary>
        /// Создает новую запись для DOCOPERATION
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="DocID">Идентификатор документа</param>
        /// <param name="SubOperID">Идентификатор подоперации</param>
        /// <param name="OperTypeName">Имя типа операции</param>
        /// <param name="MailID">Идентификатор ???</param>
        /// <param name="StateID">Идентификатор состояния</param>
        /// <param name="Notes">Заметки</param>
        /// <param name="Comments">Комментарии</param>
        /// <param name="ordNum">Порядковый номер</param>
        /// <param name="Error">Код ошибки</param>
        /// <param name="Text">Текст сообщения</param>
        /// <param name="MemberID">Идентификатор участников операции (авторов подписей)</param>
        public long NewDocumentOperation(long objectID, long DocID, long SubOperID, string OperTypeName, long MailID,
                                         int StateID, string Notes, string Comments, int ordNum, int Error, string Text,
                                         long MemberID)
        {
            log.InfoFormat("Вход в метод NewDocumentOperation");
            IDataManager manager = GetDefinedDataManager(null, "DOCOPERATION", DocID, "DOCUMENT");
            return manager.NewDocumentOperation(objectID, DocID, SubOperID, OperTypeName, MailID, StateID, Notes,
                                                Comments, ordNum, Error, Text, MemberID);
        }


        /// <summary>
        /// Подписывает документ и создает запись об этом в таблице операций  и отправляет ответ по почте
        /// </summary>
        public string SaveDocumentSign(string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files, bool markOper, IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object>docOperationData)
        {
            log.InfoFormat("Вход в метод SaveDocumentSign");
            // The document is named as the container type, but the object id is passed as the
            // object key.
            IDataManager manager = GetDefinedDataManager(objectID, "OPERATION", null, "DOCUMENT");
            return manager.SaveDocumentSign(operTypeName, objectID, operESign, files, markOper, operationData, docOperationData);
        }

        /// <summary>
        /// Обновляет порядок инструкции
        /// </summary>
        /// <param name="instrWithOrders">Словарь, где: ключ - идентификатор инструкции, значение - новое значение порядка</param>
        public void UpdateInstructionsOrder(IDictionary<long, int> instrWithOrders)
        {
            log.InfoFormat("Вход в метод UpdateInstructionsOrder");
            IDataManager manager;
            foreach (var pair in instrWithOrders)
            {
                // Only the first entry the dictionary yields picks the manager. The whole
                // dictionary then goes to that manager in one call, so all instructions are taken
                // to live on the same side. An empty dictionary does nothing.
                manager = GetDefinedDataManager(GuidHelper.GetGuid(pair.Key), "INSTRUCTION", null, null);
                manager.UpdateInstructionsOrder(instrWithOrders);
                break;
            }
        }

        /// <summary>
        /// Ничего не делает
        /// </summary>
        public void SwitchToOfflineMode()
        {
            // do nothing
        }

        /// <summary>
        /// Возвращает список отчетов, которые можно выполнить с заданным типом операции
        /// </summary>
        /// <param name="operTypeID">Id типа операции</param>
        /// <returns>Список отчетов, которые можно выполнить с заданным типом операции</returns>
        public DataRow[] GetReports(int operTypeID)
        {
            log.Info("GetReports");
            // No object information is given, so the layer depends only on how the policy treats
            // an all-null request.
            IDataManager manager = GetDefinedDataManager(null, null, null, null);
            return manager.GetReports(operTypeID);
        }

        /// <summary>
        /// Возвращает список значений любого списочного параметра любого отчета
        /// </summary>
        /// <param name="reportID">Идентификатор вида отчета</param>
        /// <param name="paramNum">Номер параметра</param>
        /// <param name="tableName">Таблица параметра</param>
        /// <param name="infoField">Поле отображения</param>
        /// <param name="keyField">Ключевое поле</param>
        /// <param name="parentField">Родительское поле</param>
        /// <returns>Список с значениями списочного параметра отчета</returns>
        public DataTable GetParameterValuesList(int reportID, int paramNum, string tableName, string infoField,
                                                string keyField, string parentField)
        {
            log.InfoFormat("Вход в метод GetParameterValuesList");
            IDataManager manager = GetDefinedDataManager(reportID, "REPORT", null, "VOCABULARIESLIST");
            return manager.GetParameterValuesList(reportID, paramNum, tableName, infoField, keyField, parentField);
        }

        /// <summary>
        /// Получает перечень языков, на которых возможно формирование отчетов
        /// </summary>
        /// <returns>Перечень языков</returns>
        public DataRow[] GetReportsLanguages()
        {
            log.Info("GetReportsLanguages");
            // This is routed the same way as GetReports, with nothing but nulls for the policy to
            // see.
            IDataManager manager = GetDefinedDataManager(null, null, null, null);
            return manager.GetReportsLanguages();
        }

        /// <summary>
        /// Возвращает универсальное время текущего сервера с точностью до 10-ми миллисекунд с учетом временной зоны, с которой подключен клиент к серверу.
        /// </summary>
        /// <returns>Время</returns>
        public DateTimeOffset GetServerTime()
        {
            // Server time always comes from the local manager and is never routed.
            return _localDataManager.GetServerTime();
        }

        /// <summary>
        /// Возвращает структуру параметров отчета по его Id.
        /// Метод возвращает только структурированные параметры, значения которых известны в момент их получения (при загрузке технологии)
        /// </summary>
        /// <param name="reportID">Id вида отчета (например, для 'Документов'=9)</param>
        /// <param name="languagePrefix">Префикс языка</param>
        /// <returns></returns>
        public IReportParametersRuntime GetReportParameters(int reportID, string languagePrefix)
        {
            log.InfoFormat("Вход в метод GetReportParameters");
            var manager = GetDefinedDataManager(reportID, "REPORT", null, "VOCABULARIESLIST");
            return manager.GetReportParameters(reportID, languagePrefix);
        }
         /// <summary>
        /// Возвращает структуру параметров отчета по его Id на основании данных из репозитория
        /// включая параметры типа RdOgr
        /// каждый параметр xml содержит значение по умолчанию
        /// Метод возвращает только структурированные параметры, значения которых известны в момент их получения
        /// </summary>
        /// <param name="reportID">Id вида отчета (например, для 'задачи'=4)</param>
        /// <param name="languagePrefix">Префикс языка</param>
        /// <returns></returns>
        public IReportParametersRuntime GetNewReportParameters(int reportID, string languagePrefix)
        {
            throw new NotImplementedException();
        }



        /// <summary>
        /// Получает отчет с указанным ID.
        /// </summary>
        /// <param name="reportId">Id отчета (например, для 'задачи'=4)</param>
        /// <param name="parameters">Параметры отчета</param>
        /// <param name="reportSessionId">Сессия печати отчета. Если отчет большой, то сервер может постранично возвращать отчет. В этом случае параметр используется при запросе следующих страниц</param>
        public Stream GetReport(int reportId, ReportParameters parameters, Guid reportSessionId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Отменяет формирование отчета по переданному Id сессии. Если Guid.Empty, то отчет формируется полностью.
        /// </summary>
        /// <param name="reportSessionId"></param>
        public void CancelReport(Guid reportSessionId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Удаляет параметры фильтра
        /// </summary>
        /// <param name="filterID">Идентификатор фильтра</param>
        public void DeleteFilterParameters(Guid filterID)
        {
            log.InfoFormat("Вход в метод DeleteFilterParameters");
            IDataManager manager = GetDefinedDataManager(filterID, "FILTER", null, "VOCABULARIESLIST");
            manager.DeleteFilterParameters(filterID);
        }

        #endregion

        #region IOnlineDataManager Members

        /// <summary>
        /// Удаляет поручение и связанные с ним.
        /// </summary>
        /// <param name="objectID">Идентификатор поручения, которое необходимо удалить</param>
        /// <returns>True - если объект и все его дочерние объекты недоступны, иначе False. Если по идентификатору поручения ничего не найдено, возвращается True.</returns>
        public bool DeleteCascadeInstruction(Guid objectID)
        {
            log.InfoFormat("Вход в метод DeleteCascadeInstruction");
            IDataManager manager = GetDefinedDataManager(objectID, "INSTRUCTION", null, null);
            return manager.DeleteCascadeInstruction(objectID);
        }

        /// <summary>
        /// Обновляет объект.
        /// </summary>
        /// <param name="instructionID">Id объекта</param>
        /// <param name="members">Атрибуты</param>
        public void UpdateInstruction(Guid instructionID, NameValueCollection members)
        {
            log.Info("UpdateInstruction");
            IDataManager manager = GetDefinedDataManager(instructionID, "INSTRUCTION", null, null);
            manager.UpdateInstruction(instructionID, members);
        }

        #endregion

        #region IDataManager Members

        /// <summary>
        /// Возвращает наименование типа объекта по идентификатору объекта
        /// </summary>
        /// <param name="objectID">Id объекта</param>
        /// <returns>наименование типа объекта по идентификатору объекта</returns>
        public string GetObjectTypeName(int objectID)
        {
            log.Info("GetObjectTypeName");
            IDataManager manager = GetDefinedDataManager(objectID, "DOCUMENT", null, null);
            return manager.GetObjectTypeName(objectID);
        }

        /// <summary>
        /// Удаляет объект.
        /// </summary>
        /// <param name="objectID">Id объекта</param>
        /// <returns>True - если объект и все его дочерние объекты удалены, иначе False</returns>
        public bool DeleteDocument(Guid objectID)
        {
            log.Info("DeleteDocument");
            IDataManager manager = GetDefinedDataManager(objectID, "DOCUMENT", null, null);
            return manager.DeleteDocument(objectID);
        }

        /// <summary>
        /// Восстановить документ в регистрационной карточке
        /// </summary>
        /// <param name="documentID">Идентификатор документа</param>
        public bool UndeleteDocument(long documentID)
        {
            log.InfoFormat("Вход в метод UndeleteDocument");
            IDataManager manager = GetDefinedDataManager(documentID, "DOCUMENT", null, null);
            return manager.UndeleteDocument(documentID);
        }

        /// <summary>
        /// Блокирует список файлов с заданными Version.
        /// </summary>
        /// <param name="versionIDs">Версия файла, который необходимо заблокировать</param>
        /// <param name="ignoreErrors">Пропускать версии, по которым возникли ошибки, работать с теми, по которым ошибок не произошло</param>
        public long[] LockFilesForVersions(long[] versionIDs, bool ignoreErrors)
        {
            log.InfoFormat("Вход в метод LockFilesForVersions");

            // The first version picks the manager for the whole batch. An empty array throws
            // IndexOutOfRangeException before anything is locked.
            IDataManager manager = GetDefinedDataManager(versionIDs[0], "Version", null, "DOCUMENTFILE");
            return manager.LockFilesForVersions(versionIDs, ignoreErrors);
        }

        /// <summary>
        /// Подключение к БД
        /// </summary>
        public void Start()
        {
            // The online side is started only when the server is reachable and its authorization
            // service is available. The local side always starts, and starts last, so offline work
            // does not depend on the server.
            if (_onlineDataManager.ServiceState.IsOnlineServerAvailable && _onlineDataManager.ServiceState.IsAuthorizationAvailable)
            {
                _onlineDataManager.Start();
            }
            _localDataManager.Start();
        }

        /// <summary>
        /// Новое соединение с локальной базой
        /// </summary>
        public void NewLocalConnection(ConnectionData connectionData)
        {
            // The connection data goes only to the local store and does not change the online
            // connection.
            _localDataManager.NewLocalConnection(connectionData);
        }

        /// <summary>
        /// Открыть соединение с базой данных
        /// </summary>
        /// <param name="action">Действие</param>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="entityName">Имя объекта</param>
        /// <param name="containerID">Имя контейнера</param>
        /// <param name="containerType">Тип контейнера</param>
        /// <param name="containerList">Список контейнеров</param>
        /// <returns></returns>
        public ILocalStorageConnection OpenLocalConnection(LocalAction action, CompoundKey id, string entityName,
                                                           CompoundKey containerID, string containerType,
                                                           string containerList)
        {
            return _localDataManager.OpenLocalConnection(action, id, entityName, containerID, containerType,
                                                         containerList);
        }

        /// <summary>
        /// Получить новый LocalId
        /// </summary>
        /// <returns>Новый LocalId</returns>
        public long NewLocalID()
        {
            return _localDataManager.NewLocalID();
        }

        /// <summary>
        /// Создает состояние, операцию и связи для состояния, операции и объекта
        /// </summary>
        /// <param name="operID">Id операции</param>
        /// <param name="operTypeName">Наименование типа операции</param>
        /// <param name="stateID">Id состояния</param>
        /// <param name="objectID">Идентификатор объекта над которыми мы производим операцию</param>
        /// <param name="errorCode">Код ошибки</param>
        /// <param name="text">Текст сообщения (пользовательский)</param>
        /// <returns>Id созданного состояния</returns>
        public Guid CreateOperation(int? operID, string operTypeName, Guid stateID, CompoundKey objectID,
                                    int? errorCode, string text)
        {
            log.InfoFormat("Вход в метод CreateOperation");
            // The object the operation applies to is passed as the container, so an operation
            // follows the layer of its object.
            IDataManager manager = GetDefinedDataManager(null, "OPERATION", objectID, null);
            return manager.CreateOperation(operID, operTypeName, stateID, objectID, errorCode, text);
        }

        /// <summary>
        /// Сохраняет поручение в базе данных
        /// </summary>
        /// <param name="instructionDataSet">Объект поручения</param>
        /// <param name="instructionEditType">Тип действия над поручением</param>
        public SaveMailResult SaveInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType)
        {
            log.InfoFormat("Вход в метод SaveInstruction");
            // The first instruction row picks the manager for the whole dataset, so the dataset
            // must hold at least one instruction.
            IDataManager manager = GetDefinedDataManager(instructionDataSet.Instructions[0].F_ID, "INSTRUCTION", null, null);
            return manager.SaveInstruction(instructionDataSet, instructionEditType);
        }

        /// <summary>
        /// Определяет менеджер для отправки поручения по прикреплённым документам
        /// </summary>
        /// <param name="instructionDataSet">Объект поручения</param>
        /// <returns></returns>
        private IDataManager GetDefinedManagerForSendInstructionViaDatasetAnalyzing(InstructionDataSet instructionDataSet)
        {
            // Finds a manager from the documents attached to the instruction rows. A local
            // destination wins. The first attached document that routes locally stops the search.
            // Online matches are not kept, so the result is either the local manager or null. It
            // is null when no row has an attached document or none of them routes locally.
            IDataManager result = null;
            foreach (var row in instructionDataSet.Instructions)
                if (!row.IsF_ATTACHEDDOCUMENTNull())
                {
                    result = GetDefinedDataManager(row.F_ATTACHEDDOCUMENT, "DOCUMENT", null, null);
                    if (result is ILocalDataManager)
                        break; //приоретет локальных отправок
                    // The online match is dropped on purpose so the search goes on to the next
                    // row. Callers then fall back to routing by the instruction itself instead of
                    // by an online document.
                    result = null;
                }
            return result;
        }

        public SendMailResult SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType)
        {
            log.InfoFormat("Вход в метод SendInstruction instructionEditType={0}", instructionEditType);
            IDataManager manager = GetDefinedManagerForSendInstructionViaDatasetAnalyzing(instructionDataSet);
            // There is no local attachment, so the first instruction row decides. The fixed key
            // and DRAFTS container are passed to the policy as given. The dataset must hold at
            // least one instruction row.
            if (manager==null)
            manager = GetDefinedDataManager(instructionDataSet.Instructions[0].F_ID, "INSTRUCTION",2102,"DRAFTS");
            var sendMailResult = manager.SendInstruction(instructionDataSet, instructionEditType);
            log.InfoFormat("Выход из метода SendInstruction instructionEditType={0}, id={1}", instructionEditType, sendMailResult);
            return sendMailResult;
        }

        public SendMailResult SendInstruction(InstructionDataSet instructionDataSet)
        {
            log.Info("SendInstruction");

            IDataManager manager = GetDefinedManagerForSendInstructionViaDatasetAnalyzing(instructionDataSet);
            if (manager == null)
            {
                manager = GetDefinedDataManager(
                    instructionDataSet.Instructions[0].F_ID, "INSTRUCTION", 2102, "DRAFTS");
            }

            var result = manager.SendInstruction(instructionDataSet);
            log.Info("SendInstruction, return");

            return result;
        }

        public void SendInstruction(InstructionDataSet instructionDataSet, bool sync,
            Callback<SendMailResult> callback)
        {
            log.InfoFormat("Вход в метод SendInstruction");
            // This uses the same fallback as the other SendInstruction overloads. A local attached
            // document takes priority over routing by the instruction.
            IDataManager manager = GetDefinedManagerForSendInstructionViaDatasetAnalyzing(instructionDataSet) 
                ?? GetDefinedDataManager(instructionDataSet.Instructions[0].F_ID, "INSTRUCTION", 2102, "DRAFTS");
            manager.SendInstruction(instructionDataSet, sync, callback);
        }

        /// <summary>
        /// Отправить поручение
        /// </summary>
        public void SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, bool sync, Callback<SendMailResult> callback)
        {
            log.InfoFormat("Вход в метод SendInstruction");
            IDataManager manager = GetDefinedManagerForSendInstructionViaDatasetAnalyzing(instructionDataSet)
                ?? GetDefinedDataManager(instructionDataSet.Instructions[0].F_ID, "INSTRUCTION", 2102, "DRAFTS");
            manager.SendInstruction(instructionDataSet, instructionEditType, sync, callback);
        }

        /// <summary>
        /// Отправить операцию с поручением
        /// </summary>
        public OperMailResult OperInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, InstructionEditTypeOptions instructionEditTypeOption)
        {
            log.InfoFormat("Вход в метод OperInstruction");
            // Unlike SendInstruction, attached documents are not checked here. Only the first
            // instruction row decides the manager.
            var manager = GetDefinedDataManager(instructionDataSet.Instructions[0].F_ID, "INSTRUCTION", null, null);
            var result = manager.OperInstruction(instructionDataSet, instructionEditType, instructionEditTypeOption);

            log.InfoFormat("Выход в метод OperInstruction");
            return result;
        }

        /// <summary>
        /// Сформировать печатную форму отчета
        /// </summary>
        /// <param name="id">Id изводи</param>
        /// <param name="rp">Параметры отчета</param>
        /// <returns></returns>
        public string CreateReport(int id, IReportParameters rp)
        {
            log.InfoFormat("Вход в метод CreateReport");
            IDataManager manager = GetDefinedDataManager(id, "REPORT", null, "VOCABULARIESLIST");
            return manager.CreateReport(id, rp);
        }

        /// <summary>
        /// Выполняет экспорт указанного элемента справочника в xml со всеми вложенными объектами
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="objectIDs">Идентификатор элемента справочника</param>
        /// <param name="options">Параметры экспорта</param>
        /// <returns>xml</returns>
        public string ExportVocabularyElementsToXml(string objectType, IEnumerable<Guid> objectIDs,
                                                    XmlExportOptions options)
        {
            log.InfoFormat("Вход в метод ExportVocabularyElementsToXml");

            IDataManager manager;
            string result;

            // The first identifier picks the manager, and the full set is exported by that manager
            // in one call. An empty set reaches the throw below.
            foreach (var id in objectIDs)
            {
                manager = GetDefinedDataManager(id, objectType, null, "VOCABULARIESLIST");
                result = manager.ExportVocabularyElementsToXml(objectType, objectIDs, options);
                return result;
            }

            throw new Exception("Не возможно экспортировать елементы. Пустая коллекция идентификаторов объектов");
        }

        /// <summary>
        /// Выполняет экспорт документа в xml со всеми вложенными объектами
        /// </summary>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="options">Параметры экспорта</param>
        /// <returns>xml</returns>
        public string ExportDocumentToXml(Guid documentID, XmlExportOptions options)
        {
            log.InfoFormat("Вход в метод ExportDocumentToXml");
            IDataManager manager = GetDefinedDataManager(documentID, "DOCUMENT", null, null);
            return manager.ExportDocumentToXml(documentID, options);
        }

        /// <summary>
        /// Создает документ и добавляет файлы и версии в соответствии с xml
        /// </summary>
        /// <param name="xml">XML данные о документе</param>
        /// <param name="journalId">Id укрупненного вида документов</param>
        public int RegisterDocumentFromXml(string xml, long journalId)
        {
            log.InfoFormat("Вход в метод RegisterDocumentFromXml");
            IDataManager manager = GetDefinedDataManager(journalId, "JOURNAL", null, null);
            return manager.RegisterDocumentFromXml(xml, journalId);
        }

        /// <summary>
        /// Обновляет фильтр
        /// </summary>
        /// <param name="filterID">Идентификатор фильтра</param>
        /// <param name="filter">Описаник фильтра</param>
        public void UpdateFilter(long filterID, FilterData filter)
        {
            log.InfoFormat("Вход в метод UpdateFilter");
            IDataManager manager = GetDefinedDataManager(filterID, "FILTER", null, null);
            manager.UpdateFilter(filterID, filter);
        }

        /// <summary>
        /// Создает фильтры
        /// </summary>
        /// <param name="filter">Описаник фильтра</param>
        /// <returns>Идентификатор созданного фильтра</returns>
        public long CreateFilter(FilterData filter)
        {
            log.InfoFormat("Вход в метод CreateFilter");
            IDataManager manager = GetDefinedDataManager(null, "FILTER", null, null);
            return manager.CreateFilter(filter);
        }

        public void GetTask(Guid taskID, GroupAttributes groupAttributes, string[] members,
                            DataSetCallback callback, bool sync)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Получает документ с указанным ID.
        /// </summary>
        /// <param name="documentTypeID">Id вида документа (например, для 'задачи'=4)</param>
        /// <param name="documentID">Id документа</param>
        /// <param name="groupAttributes">Группа атрибутов документа</param>
        /// <param name="members">Атрибуты, которые нужно получить. Если null, то будет такой же эффект, что и при Simple</param>
        /// <param name="documentType">Тип документа (например, регистрируемый, задача, проект)</param>
        /// <param name="callback">Метод, вызываемый при положительном завершении обработки сервером запроса, если sync==false</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members,
                                DocumentType documentType, DataSetCallback callback, bool sync)
        {
            // This overload always passes disableLogging as true.
            GetDocument(documentTypeID, documentID, groupAttributes, members, documentType, callback, sync, true);
        }

        /// <summary>
        /// Получает документ с указанным ID.
        /// </summary>
        /// <param name="documentTypeID">Id вида документа (например, для 'задачи'=4)</param>
        /// <param name="documentID">Id документа</param>
        /// <param name="groupAttributes">Группа атрибутов документа</param>
        /// <param name="members">Атрибуты, которые нужно получить. Если null, то будет такой же эффект, что и при Simple</param>
        /// <param name="documentType">Тип документа (например, регистрируемый, задача, проект)</param>
        /// <param name="callback">Метод, вызываемый при положительном завершении обработки сервером запроса, если sync==false</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members,
                                DocumentType documentType, DataSetCallback callback, bool sync, bool disableLogging)
        {
            log.InfoFormat(
                "GetDocument: documentTypeID {0}, documentID {1}, groupAttributes {2}, members {3}, documentType {4}, sync {5}",
                documentTypeID, documentID, groupAttributes, members.LogClassArray(), documentType, sync);

            var entityName = (string)null;

            // A typed entity name is built only for a positive document type id. Zero or a
            // negative id leaves the name null, so routing rests on the document id alone. For
            // example, Registered with type id 7 gives "REGISTEREDDOCUMENT_7", and any type not
            // listed gives "DOCUMENT_7".
            if (documentTypeID > 0)
            {

                switch (documentType)
                {
                    case DocumentType.Registered:
                        entityName = "REGISTEREDDOCUMENT" + "_" + documentTypeID;
                        break;
                    case DocumentType.RegisteredArchive:
                        entityName = "REGISTEREDARCHIVEDOCUMENT" + "_" + documentTypeID;
                        break;
                    case DocumentType.DocumentProject:
                        entityName = "DOCUMENTPROJECT" + "_" + documentTypeID;
                        break;
                    default:
                        entityName = "DOCUMENT" + "_" + documentTypeID;
                        break;
                }

            }

            IDataManager manager = GetDefinedDataManager(documentID, entityName, null, null);
            manager.GetDocument(documentTypeID, documentID, groupAttributes, members, documentType, callback, sync,
                                disableLogging);
        }

        /// <summary>
        /// Получает список поручений из папки
        /// </summary>
        /// <param name="instructionType">Тип поручения</param>
        /// <param name="folderID">Идентификатор папки поручений</param>
        /// <param name="startPosition">Позиция в выборке, с которой нужно начать выборку</param>
        /// <param name="itemCount">Количество запрашиваемых объектов</param>
        /// <param name="groupAttributes">Группа атрибутов объекта</param>
        /// <param name="members">Имена атрибутов, которые нужно получить </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки</param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetInstructionsList(InstructionType instructionType, int folderID, int startPosition, int itemCount,
                                        GroupAttributes groupAttributes, string[] members, string constraint,
                                        DataSetCallback callback, bool sync)
        {
            log.InfoFormat("Вход в метод GetInstructionsList");
            IDataManager manager = GetDefinedDataManager(null, "INSTRUCTION", folderID, "INSTRUCTIONFOLDER");
            manager.GetInstructionsList(instructionType, folderID, startPosition, itemCount, groupAttributes, members,
                                        constraint, callback, sync);
        }

        /// <summary>
        /// Получает список поручений определённого типа
        /// </summary>
        /// <param name="instructionType">Тип поручения</param>
        /// <param name="startPosition">Позиция в выборке, с которой нужно начать выборку</param>
        /// <param name="itemCount">Количество запрашиваемых объектов</param>
        /// <param name="groupAttributes">Группа атрибутов объекта</param>
        /// <param name="members">Имена атрибутов, которые нужно получить </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки</param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount,
                                        GroupAttributes groupAttributes, string[] members, string constraint,
                                        DataSetCallback callback, bool sync)
        {
            log.Info("GetInstructionsList");
            // The instruction type name is passed as the container type, so each type can be
            // routed on its own.
            IDataManager manager = GetDefinedDataManager(null, "INSTRUCTION", null, instructionType.ToString());
            manager.GetInstructionsList(instructionType, startPosition, itemCount, groupAttributes, members,
                                        constraint, callback, sync);
        }

        #endregion

        /// <summary>
        /// Этот метод определяет в каком режиме клиент должен работать
        /// </summary>

        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="containerID">Ключ контейнера, в котором лежит объект</param>
        /// <param name="containerType">Тип контейнера, в котором лежит объект</param>
        /// <param name="listName">наименование списка</param>
        /// <returns>Возвращает менеджер, который выполнит запрос</returns>
        private IDataManager GetDefinedDataManager(CompoundKey objectID, string objectType, CompoundKey containerID,
                                                   string containerType, string listName=null)
        {
            log.DebugFormat("GetDefinedDataManager: objectID {0}, objectType {1}, containerID {2}, containerType {3}, listName {4}", 
                objectID, objectType, containerID, containerType, listName);
            // This is the only place that picks a layer. If the filter policy marks the request as
            // offline, the local manager handles it. Everything else goes to the online manager,
            // with no fallback when the server is down. The policy gets the arguments as the
            // caller passed them, nulls included, so what it sees is all routing can rest on.
            if (_filterPolicy.IsOfflineRequest(objectID, objectType, containerID, containerType, listName))
            {
                log.InfoFormat("offline: objectID {0}, objectType {1}, containerID {2}, containerType {3}, listName {4}", 
                    objectID, objectType, containerID, containerType, listName);
                return _localDataManager;
            }

            log.InfoFormat("online: {0} {1}", objectType, listName);
            return _onlineDataManager;
        }

        /// <summary>
        /// Возвращает сконструированый <see cref="CompoundKey"/>
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Cвойства объекта</param>
        /// <returns>Сконструированый <see cref="CompoundKey"/></returns>
        private CompoundKey GetKeyFromAttributes(string objectType, NameValueCollection members)
        {
            var linkObject = _repository.GetEntity(objectType);
            // The key has one component per model key attribute, in the order the repository lists
            // them. Every key attribute must be present in members and convert to a Guid. For
            // example, an entity keyed by [LeftID, RightID] with both values present gives a
            // two-part key with LeftID first.
            CompoundKey key = new CompoundKey(linkObject.ModelKeys.Select(attribute =>
            {
                return members[attribute.Name].ConvertTo<Guid>();
            }).ToArray());
            return key;
        }

        private void SetObjectIdAndContainerIdFromAttributeConstraint(string objectType, ref CompoundKey id, ref CompoundKey containerId, AttributeConstraint constraint)
        {
            IEntity entityDescription = _repository.GetEntity(objectType);
            // Keys are taken only for entities with one model key and only from equality
            // constraints. A range or a compound key gives no routing information. Attribute names
            // are matched without regard to case. For example, "parentid = 42" on a single-key
            // entity sets the container key to 42 and leaves the object key as it was.
            if (entityDescription.ModelKeys.Count == 1 && constraint.Operation == ConstraintOperations.Equal)
            {
                if (String.Compare(entityDescription.SingleModelKey.Name, constraint.AttributeName, true)==0)
                    id = constraint.Value.ConvertTo<CompoundKey>();
                if (String.Compare("ParentID", constraint.AttributeName, true) == 0)
                    containerId = constraint.Value.ConvertTo<CompoundKey>();
                // A reference attribute whose referenced primary key is known counts as the
                // container, the same as ParentID. It is checked after ParentID, so it overwrites
                // the container key with the same constraint value.
                if (entityDescription.GetAttribute(constraint.AttributeName) is IReferenceAttribute)
                {
                    var at = ((IReferenceAttribute)entityDescription.GetAttribute(constraint.AttributeName));
                    if (at.ReferencedModelPK != null)
                        containerId = constraint.Value.ConvertTo<CompoundKey>();
                }
            }
        }

        /// <summary>
        /// Pulls an object key and a container key out of a constraint string so list queries can
        /// be routed by them. A null or empty constraint leaves both keys null, so routing rests on
        /// the object type alone.
        /// </summary>
        private void SetObjectIdAndContainerIdFromConstraint(string objectType, ref CompoundKey id, ref CompoundKey containerId, string constraint)
        {
            if (String.IsNullOrEmpty(constraint))
                return;
            var constraintObj = ConstraintLoader.LoadXmlConstraints(constraint);
            // A single attribute constraint is read directly.
            if (constraintObj is AttributeConstraint)
            {
                SetObjectIdAndContainerIdFromAttributeConstraint(objectType, ref id, ref containerId, (AttributeConstraint)constraintObj);
                return;
            }
            // Only the direct attribute sub-constraints of a group are read. Nested groups and
            // other constraint kinds add nothing. When several sub-constraints match, the later
            // one overwrites the key set by the earlier one.
            if (constraintObj is GroupConstraint)
            {
                var groupConstraint = (GroupConstraint)constraintObj;
                foreach (var subConstraint in groupConstraint.SubConstraints)
                {
                    if (subConstraint is AttributeConstraint)
                    {
                        SetObjectIdAndContainerIdFromAttributeConstraint(objectType, ref id, ref containerId, (AttributeConstraint)subConstraint);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Получает список объектов определённого типа
        /// </summary>
        /// <param name="objectType">Тип объекта </param>
        /// <param name="startPosition">Позиция в выборке, с которой нужно начать выборку</param>
        /// <param name="itemCount">Количество запрашиваемых объектов</param>
        /// <param name="groupAttributes">Группа атрибутов объекта</param>
        /// <param name="members">Имена атрибутов, которые нужно получить </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки (можно использовать класс <see cref="ConstraintSerializator"/></param>
        /// <param name="childModes">Режимы загрузки дочерних объектов</param>
        /// <returns>DataSet с атрибутами объекта</returns>
        public DataSet GetObjectsList(string objectType, int startPosition, int itemCount,
                                      GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes)
        {
            log.InfoFormat("GetObjectsList вход objectType={0} startPosition={1} itemCount={2} groupAttributes={3} members={4} constraint={5}",
                objectType, startPosition, itemCount, groupAttributes, members.LogClassArray(), constraint);

            CompoundKey objectId = null;
            CompoundKey containerId = null;
            SetObjectIdAndContainerIdFromConstraint(objectType, ref objectId, ref containerId, constraint);
            
            IDataManager manager = GetDefinedDataManager(objectId, objectType, containerId, null);
            return manager.GetObjectsList(objectType, startPosition, itemCount, groupAttributes, members, constraint,
            childModes);
        }

        /// <summary>
        /// Получает список объектов определённого типа
        /// </summary>
        /// <param name="objectType">Тип объекта </param>
        /// <param name="startPosition">Позиция в выборке, с которой нужно начать выборку</param>
        /// <param name="itemCount">Количество запрашиваемых объектов</param>
        /// <param name="groupAttributes">Группа атрибутов объекта</param>
        /// <param name="members">Имена атрибутов, которые нужно получить </param>
        /// <param name="constraint">Критерии поиска объекта в виде xml строки (можно использовать класс <see cref="ConstraintSerializator"/></param>
        /// <param name="childModes">Режимы загрузки дочерних объектов</param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false.
        ///  В качестве параметра передаётся DataTable с атрибутами объекта</param>
        /// <param name="sync">Синхронный вызов функции или асинхронный</param>
        public void GetObjectsList(string objectType, int startPosition, int itemCount,
                                   GroupAttributes groupAttributes, string[] members, string constraint,
                                   Dictionary<string, ChildLoadMode> childModes, DataSetCallback callback, bool sync)
        {
            log.InfoFormat("GetObjectsList c DataSetCallback вход objectType={0} startPosition={1} itemCount={2} groupAttributes={3} members={4} constraint={5}",
                objectType, startPosition, itemCount, groupAttributes, members.LogClassArray(), constraint);

            CompoundKey objectId = null;
            CompoundKey containerId = null;
            SetObjectIdAndContainerIdFromConstraint(objectType, ref objectId, ref containerId, constraint);

            IDataManager manager = GetDefinedDataManager(objectId, objectType, containerId, null);
            manager.GetObjectsList(objectType, startPosition, itemCount, groupAttributes, members, constraint,
             childModes, callback, sync);
        }

        /// <summary>
        /// Редактирует объект.
        /// </summary>
        /// <param name="objectID">Id объекта</param>
        /// <param name="operationTypeName">Имя типа операции, выполняемой над объектом или nothing/Nothing/String.Empty, если операция не выполняется</param>
        /// <param name="members">Атрибуты</param>
        /// <param name="sync">Флаг синхронного или асинхронного выполнения запроса</param>
        /// <param name="callback">Метод, вызываемый при завершении обработки сервером запроса, если sync==false</param>
        public void UpdateObjectEx(CompoundKey objectID, string operationTypeName, NameValueCollection members,
                                   bool sync, VoidCallback callback)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Удаляет объект. В случае локального сервера просто удаляет, в случае удаленного - пытается синхронизировать локальные изменения,
        /// потом удаляет, если не получается - ставит в очередь на удаление
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="operationTypeName">Имя типа операции, выполняемой над объектом или nothing/Nothing/String.Empty, если операция не выполняется</param>
        public void DeleteObject(CompoundKey objectID, string objectType, string operationTypeName)
        {
            log.Info("DeleteObject");
            IDataManager manager = GetDefinedDataManager(objectID, objectType, null, null);
            manager.DeleteObject(objectID, objectType, operationTypeName);
        }

        /// <summary>
        /// Редактирует объект.
        /// </summary>
        /// <param name="objectID">Id объекта</param>
        /// <param name="operationTypeName">Имя типа операции, выполняемой над объектом или nothing/Nothing/String.Empty, если операция не выполняется</param>
        /// <param name="members">Атрибуты, которые нужно редактировать</param>
        public void UpdateObject(CompoundKey objectID, string operationTypeName, NameValueCollection members)
        {
            log.InfoFormat("Вход в метод UpdateObject");

            // Only the object key is known, so the policy must decide from the key alone.
            IDataManager manager = GetDefinedDataManager(objectID, null, null, null);
            manager.UpdateObject(objectID, operationTypeName, members);
        }

        /// <summary>
        /// Обновить объект, не зная его id
        /// </summary>
        /// <param name="operationTypeName">Имя типа операции, выполняемой над объектом или nothing/Nothing/String.Empty, если операция не выполняется</param>
        /// <param name="objectType">Тип обновляемого объекта</param>
        /// <param name="version">Опция версионирования</param>
        /// <param name="members">Члены объекта</param>
        public void UpdateObjectWithType(string operationTypeName, string objectType,
                                         VersionOption version, IDictionary<string, string> members)
        {
            log.InfoFormat("Вход в метод UpdateObjectWithType");

            // No key is known before the update, so the object type alone decides the layer.
            IDataManager manager = GetDefinedDataManager(null, objectType, null, null);
            manager.UpdateObjectWithType(operationTypeName, objectType, version, members);
        }

        /// <summary>
        /// Проверяет право доступа, имеющееся для пользователя, к определённому объекту
        /// </summary>
        /// <param name="mainAction">Действие с объектом, для которого делается проверка прав</param>
        /// <param name="modelKey">Идентификатор объекта, для которого делается проверка прав</param>
        /// <param name="entityName">Имя типа объекта, для которого делается проверка прав</param>
        /// <param name="subAction">Действие с объектом, которое нужно рассматривать как дополнительное к mainAction</param>
        /// <param name="parentModelKey">Идентификатор родительского объекта, для которого делается проверка прав. Если null, то проверяются права только на основной объект</param>
        /// <param name="parentEntityName">Имя типа родительского объекта, для которого делается проверка прав. Если null, то проверяются права только на основной объект</param>
        /// <param name="childName">Имя дочерней ссылки</param>
        public bool CheckActionRights(string mainAction, CompoundKey modelKey, string entityName, string subAction,
                                      CompoundKey parentModelKey, string parentEntityName, string childName)
        {
            log.InfoFormat("Вход в метод CheckActionRights");
            // Both the object and its parent are passed to the policy, so a local parent can route
            // a check on an online-looking object.
            IDataManager manager = GetDefinedDataManager(modelKey, entityName, parentModelKey, parentEntityName);
            return manager.CheckActionRights(mainAction, modelKey, entityName, subAction, parentModelKey, parentEntityName, childName);
        }

        /// <summary>
        /// Проверяет право доступа, имеющееся для пользователя, к определённому объекту
        /// </summary>
        /// <param name="action">Действие с объектом, для которого делается проверка прав</param>
        /// <param name="modelKey">Идентификатор объекта, для которого делается проверка прав</param>
        /// <param name="entityName">Имя типа объекта, для которого делается проверка прав</param>
        public bool CheckActionRights(string action, CompoundKey modelKey, string entityName)
        {
            log.Info("CheckActionRights,3");
            IDataManager manager = GetDefinedDataManager(modelKey, entityName, null, null);
            return manager.CheckActionRights(action, modelKey, entityName);
        }

        /// <summary>
        /// Синхронизирует локальную репозиторию с репозиторией с сервера и обновляет имя сохранённой репозитории
        /// </summary>
        /// <param name="repositoryManager">Синхронизируемый менеджер репозитории</param>
        public bool SynchronizeRepository(IRepositoryManager repositoryManager)
        {
            // The server copy of the repository is the source when it can be reached. If it cannot
            // be reached, or its sync fails, the copy last saved at RepositoryUpdatePath is
            // loaded. Either way the local manager is then synced to the repository held in
            // _repository, not to the one in the parameter.
            var repositoryPath = _localDataManager.RepositoryUpdatePath;
            var isSynchronized = false;

            if (_onlineDataManager.ServiceState.IsOnlineServerAvailable && _onlineDataManager.ServiceState.IsAuthorizationAvailable)
            {
                isSynchronized = _onlineDataManager.SynchronizeRepository(_repository);
                if (isSynchronized)
                {
                    // The file is saved only after a successful server sync, so a failed sync
                    // never overwrites the last good copy that offline starts load from.
                    _repository.SaveTo(repositoryPath);
                }
            }
            if (isSynchronized == false)
            {
                // This runs both when the server is unavailable and when its sync returned false,
                // so the local sync below always works from a loaded repository.
                _repository.LoadFrom(repositoryPath);
            }

            // The return value is the result of the local sync. A successful server sync followed
            // by a failed local sync still returns false.
            var result= _localDataManager.SynchronizeRepository(_repository);

            return result;
        }

        /// <summary>
        /// Выполняет запрос с помощью IRequestHandle
        /// </summary>
        /// <param name="requestHandle"></param>
        public bool ExecuteRequest(IRequestProcessing requestHandle)
        {
            // The layer is chosen by the runtime type of the handle that PrepareRequest returned,
            // not by parsing the request again. A handle made by the local manager is taken to be
            // an OfflineRequestProcessing and must go back to the local manager. Any other handle
            // type goes online.
            if (requestHandle is OfflineRequestProcessing)
            {
                log.DebugFormat("ExecuteRequest: запрос {0} идёт через Offline режим", requestHandle.Guid);
                return _localDataManager.ExecuteRequest(requestHandle);
            }

            log.DebugFormat("ExecuteRequest: запрос {0} идёт через Online режим", requestHandle.Guid);
            return _onlineDataManager.ExecuteRequest(requestHandle);
        }

        #region IDataManager Members

        /// <summary>
        /// Отправка инструкция по почте на уровне проекта
        /// </summary>
        public void SendInstructionProjectToMailClient(InstructionDataSet instructionDataSet)
        {
            log.InfoFormat("Вход в метод SendInstructionProjectToMailClient");
            // The fixed key and DRAFTS are passed as the object key and type, not as a container
            // as in SendInstruction.
            var manager = GetDefinedDataManager(2102, "DRAFTS", null, null);
            manager.SendInstructionProjectToMailClient(instructionDataSet);
        }

        /// <summary>
        /// Вызов пользовательского серверного метода
        /// </summary>
        /// <param name="entityName">Название сущности, которой принадлежит метод</param>
        /// <param name="methodName">Название метода</param>
        /// <param name="arguments">Аргументы метода</param>
        /// <param name="sync">Синхронный ли вызов?</param>
        /// <param name="callback">Callback, когда sync==false</param>
        public void CallMethod(string entityName, string methodName, IDictionary<string, object> arguments, bool sync, Callback<CallResult> callback)
        {
            throw new NotImplementedException("Вызван CallMethod у OfflineDataFilter");
        }

        #endregion

        #region IDataManager Members

        public void GetFileContent(long versionId, string tempFileName, bool sync, VoidCallback callback)
        {
            // File content is always fetched online, even when the document routes locally.
            _onlineDataManager.GetFileContent(versionId, tempFileName, sync, callback);
        }

        #endregion

        /// <summary>
        /// Объединяет версии элемента справочника
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        public void MergeVocabularyVersions(long objectID)
        {
            log.InfoFormat("Вход в метод MergeVocabularyVersions");
            // The long id is wrapped as a one-part key with no type, so the policy decides by id
            // alone.
            IDataManager manager = GetDefinedDataManager(new CompoundKey(new[] { objectID }), null, null, null);
            manager.MergeVocabularyVersions(objectID);
        }

        /// <summary>
        /// Списывает контрагентов
        /// </summary>
        /// <param name="doubleIDs">Идентификаторы списываемых контрагентов</param>
        /// <param name="destinationID">Идентификатор объекта, на котрый будет списан контрагент</param>
        public void WriteOffPartner(long[] doubleIDs, long destinationID)
        {
            log.InfoFormat("Вход в метод WriteOffPartner");
            // The destination alone picks the layer, and the duplicates in doubleIDs go to the
            // same manager.
            IDataManager manager = GetDefinedDataManager(new CompoundKey(new[] { destinationID }), null, null, null);
            manager.WriteOffPartner(doubleIDs, destinationID);
        }

        /// <summary>
        /// Получает список shared репозитория
        /// </summary>
        public IList<ListInfo> GetSharedRepositoryLists()
        {
            log.InfoFormat("Вход в метод GetSharedRepositoryLists");
            // Shared lists are routed by the vocabulary list, with no object or container key.
            var manager = GetDefinedDataManager(null, "VOCABULARY", null, "VOCABULARIESLIST");
            return manager.GetSharedRepositoryLists();
        }

        /// <summary>
        /// Копирует поручения
        /// </summary>
        /// <param name="sourceID">ID копируемого поручения</param>
        /// <param name="destinationID">Конечное поручение</param>
        /// <param name="filter">Фильтр полей для передачи в метод CheckMemberToken</param>
        public void CopyNotes(long sourceID, long destinationID, IList<long> filter)
        {
            log.InfoFormat("Вход в метод CopyNotes");
            IDataManager manager = GetDefinedDataManager(sourceID, "INSTRUCTION",null,null);
            manager.CopyNotes(sourceID, destinationID, filter);
        }

        /// <summary>
        /// Метод, создающий документ и подставляющий в него дефолтные блоки
        /// </summary>
        /// <param name="folderID">ID папки, в которую будет добавлен документ</param>
        public void AutoFillDocumentFolder(long folderID)
        {
            log.InfoFormat("Вход в метод AutoFillDocumentFolder");
            IDataManager manager = GetDefinedDataManager(folderID, "DOCUMENTPROJECTFOLDER", null, null);
            manager.AutoFillDocumentFolder(folderID);
        }

        #region IFileStreamTransfer Members

        public void ExecuteBatch(TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchRequest request, IEnumerable<StreamSource> streams, bool sync, Callback<TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchResult> callback)
        {
            // Batches always go to the online manager. Their contents are not routed one by one.
            _onlineDataManager.ExecuteBatch(request, streams, sync, callback);
        }

        #endregion

        #region IDataManager Members


        public string CoreServerUrl
        {
            // The core server URL also comes from the local manager only.
            get { return _localDataManager.CoreServerUrl; }
        }

        #endregion

        #region IConnectionStatusEvents Members


        public void RefreshNewInstructionLinksRequest()
        {
            throw new NotImplementedException("Вызван RefreshNewInstructionLinksRequest у OfflineDataFilter");
        }

        #endregion
    }
}
