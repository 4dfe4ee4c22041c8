/*
 * Acts as the server's central data layer. The constructor builds a chain of request filters that
 * ends in a database filter, sets up the repository, cache, filter, lock, report, plugin and
 * external-data services, and then initializes them in a fixed order. Data requests and
 * transaction calls enter the chain at its head, which is the filter added last. Session, rights,
 * lock, document and mail operations mostly run one stored procedure each and turn its numeric
 * result into a bool, a number or an exception, with -1 inputs often sent as NULL. Report calls go
 * to a nested manager that caches per-parameter SQL conditions, and Shutdown releases the owned
 * services.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataProvider.Interface;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Server.DataLayer.Caching;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.DocserverCompatibility;
using TalbeVia.Server.DataLayer.Exceptions;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.DataLayer.Interfaces.Plugins;
using TalbeVia.Server.DataLayer.Locks;
using TalbeVia.Server.DataLayer.Locks.Service;
using TalbeVia.Server.DataLayer.PerfCounters;
using TalbeVia.Server.DataLayer.Plugins;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Transactions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.DataLayer.Interfaces.Repository;
using System.IO;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.DataLayer.x86;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{    
    /// <summary>
    /// Implements IDataManagerEx by owning every subsystem it creates. The fields below are filled
    /// in the constructor, and most public members either delegate to one of them or run one stored
    /// procedure through a database scope taken from TransactionManager.
    /// </summary>
    public sealed class DataManager: IDataManagerEx
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Deadline for CreateSession retries, read once per instance from the CreateSessionTimeout
        /// setting with a 10-second default. It is checked only after a deadlock, so it limits when
        /// a new attempt may start, not how long a single attempt runs.
        /// </summary>
        private readonly TimeSpan CreateSessionTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("CreateSessionTimeout", TimeSpan.FromSeconds(10));
        /// <summary>
        /// Upper bound on CreateSession attempts, 5 by default. A configured value of zero or less
        /// means the retry loop never runs and CreateSession throws at once.
        /// </summary>
        private readonly int CreateSessionMaxTryCount = AppSettingsHelper.GetAppSettingsInt("CreateSessionMaxTryCount", 5);

        /// <summary>
        /// Report facade created in the constructor and disposed in Shutdown; every report member
        /// of this class forwards to it.
        /// </summary>
        private UnionReportManager _unionReportManager;

        /// <summary>
        /// Holds the current repository. Repository_Changed moves new content into this same object
        /// through SetRepository, so RepositoryManager keeps returning the same reference for the
        /// life of the manager.
        /// </summary>
        private RepositoryManager _repository = new RepositoryManager();
        /// <summary>
        /// Taken from this assembly once per process and sent to the database as ServerVersion each
        /// time a session is created.
        /// </summary>
        private static readonly Version _dataLayerVersion = CommonUtils.GetAssemblyVersion(typeof(DataManager).Assembly);
        
        private OperationTypeList _operationTypes = new OperationTypeList();        
        private MailRulesManager _mailRuleManager = new MailRulesManager();
        /// <summary>
        /// Head of the request filter chain. AddRequestFilter makes each new filter the head, so
        /// after construction this points at the plugin manager, the last filter added.
        /// </summary>
        private IDataRequestFilter _nextFilter;
        private ILockServiceClient _lockServiceClient;
        private IExternalDataService _externalDataSubsystem;

        private IActionRightsProvider _actionRightsProvider;

        /// <summary>
        /// Created with the field and handed both to DataBaseConnection and to InitService, so one
        /// instance serves SQL generation and the Initialize step.
        /// </summary>
        private IOperationRightProvider _operationRightProvider = new OperationRightProvider();

        /// <summary>
        /// Not readonly because Shutdown disposes it and sets it to null; FilterManagerProxy
        /// forwards to this instance once the constructor assigns it.
        /// </summary>
        private FilterManager _filterManager;
        private readonly CacheManager _cacheManager;

        private readonly PluginManager _pluginManager;

        /// <summary>
        /// Watches the repository modules path; each Changed event runs Repository_Changed, which
        /// may replace the repository content. Disposed in Shutdown.
        /// </summary>
        private readonly FolderWatcher repositoryWatcher;

        private CPUMonitor _cpuMonitor;

        /// <summary>
        /// Read once per process from the DisableRangeCheck setting. When true, the constructor
        /// leaves DeleteRequestFilter and CreateRequestFilter out of the chain.
        /// </summary>
        private static bool disableRangeCheck = AppSettingsHelper.GetAppSettingsBool("DisableRangeCheck", false);

        /// <summary>
        /// Builds everything in dependency order. DataBaseConnection needs a filter manager before
        /// a real one can exist, because FilterManager needs the cache manager, which in turn needs
        /// the repository manager; the proxy fills that gap and receives the real manager later.
        /// Initialize runs last, after the whole chain and the plugin manager are in place.
        /// </summary>
        public DataManager(IPerformanceMonitor performanceMonitor)
        {
            // Stands in for the filter manager during construction. Any call reaching it before
            // Actual is assigned would dereference null, so nothing may translate filters through
            // the DataBaseConnection until the constructor has set Actual.
            FilterManagerProxy fmp = new FilterManagerProxy();            

            PerformanceMonitor = performanceMonitor;            
            // The monitor is initialized before the CPU and health monitors below receive it.
            PerformanceMonitor.Init();

            FullTextSearchProvider fullTextSearchProvider = new FullTextSearchProvider(this);

            // инициализация CPUMonitor, HealthMonitor
            _cpuMonitor = new CPUMonitor(performanceMonitor);
            HealthMonitor = new HealthMonitor(_cpuMonitor, performanceMonitor);

            // инициализация фильтров
            DataBaseConnection dbConnection = new DataBaseConnection(fmp, fullTextSearchProvider, _operationRightProvider);
            // Filters are prepended, so this database filter, added first, ends up at the tail
            // with a null NextFilter, and every later filter sits in front of the ones added
            // before it.
            AddRequestFilter(new DatabaseDataRequestFilter(dbConnection));            
            AddRequestFilter(new PostprocessingDataRequestFilter(this));
            AddRequestFilter(new DocServerDataRequestFilter(this));

            // With DisableRangeCheck set, the chain goes straight from ViewAttributeRequestFilter
            // to DocServerDataRequestFilter.
            if (!disableRangeCheck)
            {
                AddRequestFilter(new DeleteRequestFilter());
                AddRequestFilter(new CreateRequestFilter());
            }
            AddRequestFilter(new ViewAttributeRequestFilter());
            AddRequestFilter(new AddViewersRequestFilter(this));
            AddRequestFilter(new ExchangeEventsFilter());
            AddRequestFilter(new SecurityRequestFilter());            
            // Static hook on DataBaseConnection pointing back at this manager; whichever
            // DataManager is constructed last is the one it refers to.
            DataBaseConnection.Provider.DataManager = this;

            // инициализация сервера блокировки
            LockService lockService = new LockService();
            // The lock client wraps an in-process LockService created here and is exposed through
            // the LockService property.
            _lockServiceClient = new LockClient(lockService);

            // Created after the filter chain and given the repository manager and performance
            // monitor; FilterManager below depends on it.
            _cacheManager = new CacheManager(RepositoryManager, PerformanceMonitor);

            _filterManager = new FilterManager(_cacheManager, this);

            // From here on, calls made through the proxy reach the real filter manager.
            fmp.Actual = _filterManager;
                      
            _unionReportManager = new UnionReportManager(this);
                        
            // сервер доступа к внешним данным
            _externalDataSubsystem = AppSettingsHelper.CreateInstanceFromSettings<IExternalDataService>("ExternalDataProviderType");
            // An instance named by the ExternalDataProviderType setting is used when one can be
            // created; otherwise the default provider is built. A custom type is logged at warning
            // level so it stands out in the log.
            if (_externalDataSubsystem == null)
            {
                log.Debug("Для доступа к внешним данным используется провайдер по-умолчанию.");
                _externalDataSubsystem = ExternalDataProvider.Create();
            }
            else
            {
                log.WarnFormat("Для доступа к внешним данным используется объект типа {0}", _externalDataSubsystem.GetType().FullName);
            }

            // мониторинг файла репозитория
            repositoryWatcher = TalbeVia.Server.DataLayer.RepositoryManager.CreateWatcher(RepositoryManager.ModulesPath);
            // Each change notification runs Repository_Changed, which reloads the repository and
            // may swap it in.
            repositoryWatcher.Changed += new EventHandler(Repository_Changed);
            _pluginManager = new PluginManager(this);
            // The plugin manager is added last, so it becomes the head of the chain and sees every
            // request and transaction call before the built-in filters.
            AddRequestFilter(_pluginManager);

            // Runs after every field is set, because the services initialized there receive this
            // manager and may use its chain and filter manager.
            Initialize();  
        }

        /// <summary>
        /// Loads the repository again into a separate RepositoryManager and swaps it in only if it
        /// passes two checks. Fewer than 10 entities cancels the update, and a drop of more than 10
        /// only warns. For example, 120 old and 105 new entities gives 120 &gt; 115, so a warning
        /// is logged and the new content is still applied; 8 new entities is rejected. Any
        /// exception is logged and leaves the old repository in place.
        /// </summary>
        private void Repository_Changed(object sender, EventArgs e)
        {
            try
            {
                log.Debug("Задетектировано изменение репозитория");
                var repository = new RepositoryManager();
                // The version check runs before the counts are compared; if it throws, the catch
                // keeps the current repository.
                repository.EnsureServerVersion();

                int oldCount = _repository.CurrentRepository.Entities.Count;
                int newCount = repository.CurrentRepository.Entities.Count;

                if (newCount < 10)
                {
                    log.Error("Загружено менее 10 сущностей. Обновление репозитория отменено.");
                    return;
                }

                if (oldCount > newCount + 10)
                {
                    log.WarnFormat("Число сущностей репозитория сильно уменьшилось: с {0} до {1}", oldCount, newCount);
                }

                // Only the loaded content moves into the existing manager; the temporary manager
                // is dropped afterwards.
                _repository.SetRepository(repository.CurrentRepository);
                log.Warn("Версия репозитория изменена");
            }
            catch (Exception ex)
            {
                log.WarnFormat("При загрузке нового репозитория возникли ошибки", ex);
            }
        }

        #region IDataManagerEx Members

        public TalbeVia.Server.DataLayer.Interfaces.IExternalDataService ExternalDataSubsystem
        {
            get { return _externalDataSubsystem; }
        }

        public ICacheManager Cache
        {
            get { return _cacheManager; }
        }

        /// <summary>
        /// Created on first access with this manager and reused after that.
        /// </summary>
        public IActionRightsProvider ActionRightsProvider
        {
            get
            {
                if (_actionRightsProvider == null)
                {
                    _actionRightsProvider = new ActionRightsProvider(this);
                }

                return _actionRightsProvider;
            }
        }



        public IOperationRightProvider OperationRightProvider
        {
            get { return _operationRightProvider; }
        }        

        public IFilterManager FilterManager
        {
            get { return _filterManager; }
        }

        #endregion

        /// <summary>
        /// Initializes the services in a fixed order: the external data subsystem, operation types,
        /// mail rules and operation rights first, then the filter manager. Of the first four, only
        /// those implementing IInitializableDataService are actually called.
        /// </summary>
        private void Initialize()
        {
            InitService(_externalDataSubsystem);            

            InitService(_operationTypes);            
            InitService(_mailRuleManager);
            InitService(_operationRightProvider);

            _filterManager.Initialize();
        }

        #region Service initialization

        /// <summary>
        /// Prepends a filter: its NextFilter becomes the current head and it becomes the new head.
        /// Adding A and then B leaves the chain B -&gt; A, so requests reach B first.
        /// </summary>
        private void AddRequestFilter(IDataRequestFilter filter)
        {
            log.DebugFormat("Метод AddRequestFilter(), вход [{0}]", filter.GetType());
            filter.NextFilter = _nextFilter;
            _nextFilter = filter;
            log.Debug("Метод AddRequestFilter(), выход");
        }

        /// <summary>
        /// Retries CreateSessionOnce only on DeadlockException; any other exception propagates at
        /// once. With the defaults of 5 tries and 10 seconds, a deadlock on try index 4 rethrows
        /// because i + 1 equals 5, and a deadlock after the deadline rethrows even on the first
        /// try. The final throw is reached only when the configured try count is zero or less.
        /// </summary>
        public long CreateSession(long userID, long realUserID, Guid sessionGuid, Version clientVersion, ClientType clientType)
        {            
            // The deadline is fixed before the first attempt, so time spent in every attempt
            // counts against it.
            var endTime = DateTime.UtcNow + CreateSessionTimeout;
            for (int i = 0; i < CreateSessionMaxTryCount; i++)
            {
                try
                {
                    return CreateSessionOnce(userID, realUserID, sessionGuid, clientVersion, clientType);
                }
                catch (DeadlockException)
                {
                    // The bare throw keeps the original DeadlockException and its stack; otherwise
                    // the loop logs and retries at once without waiting.
                    if (i + 1 == CreateSessionMaxTryCount || DateTime.UtcNow > endTime)
                    {
                        log.ErrorFormat("CreateSession: deadlock, rethrow; i={0}, CreateSessionMaxTryCount={1}, CreateSessionTimeout {2}", i, CreateSessionMaxTryCount, CreateSessionTimeout);
                        throw;
                    }                    
                }

                log.WarnFormat("CreateSession: retry; i={0}, userID={1}", i, userID);
            }

            throw new DatabaseException(log, "CreateSession: не удалось создать сессию");
        }

        /// <summary>
        /// Creates the session inside its own transactional scope: calls LDF_NEWSESSION32, reads
        /// the new session ID from the result parameter, validates it with CheckSessionErrors and
        /// only then completes the scope. Any exception, including an access denial from
        /// validation, leaves the scope without Complete.
        /// </summary>
        private long CreateSessionOnce(long userID, long realUserID, Guid sessionGuid, Version clientVersion, ClientType clientType)
        {
            long result;

            using (var transaction = TransactionManager.CreateTransactionalScope())
            {
                IDbCommand command = transaction.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;

                command.CommandText = "LDF_NEWSESSION32";

                DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, userID);
                DataBaseConnection.Provider.CreateParameter(command, "pRealUserID", DataTypes.Int, realUserID);
                DataBaseConnection.Provider.CreateParameter(command, "SessionGUID", DataTypes.GUID, sessionGuid);
                DataBaseConnection.Provider.CreateParameter(command, "AgentType", DataTypes.Int, (int)clientType);
                // The server version comes from this assembly; a null client version is sent as a
                // null string.
                DataBaseConnection.Provider.CreateParameter(command, "ServerVersion", DataTypes.String, DataLayerVersion.ToString());                
                DataBaseConnection.Provider.CreateParameter(command, "ClientVersion", DataTypes.String, clientVersion == null ? null : clientVersion.ToString());
                DataBaseConnection.Provider.CreateParameter(command, "ServerName", DataTypes.String, Environment.MachineName);

                // The result parameter is added after the inputs and before execution; its Value
                // holds the procedure's return value once the command has run.
                IDataParameter resultDbParameter = DataBaseConnection.Provider.CreateResultParameter(command);
                DataBaseConnection.ExecuteScalar(command);               

                // A null return counts as a hard failure rather than being converted to an ID.
                if (resultDbParameter.Value == null)
                {
                    throw new LoggedException("Хранимая процедура LDF_NEWSESSION32 вернула значение NULL", log);
                }

                long sessionID = GetLongResult(resultDbParameter.Value);
                // Validation reads the SESSION row back through this manager's request chain while
                // the creating transaction is still open.
                CheckSessionErrors(sessionID);
                
                transaction.Complete();

                log.InfoFormat("CreateSession: {0}, {1}; userID {2}, realUserID {3}, agentType {4}", sessionGuid, sessionID, userID, realUserID, clientType);
                result = sessionID;
            }

            return result;
        }

        #endregion  

        /// <summary>
        /// Closes a session with LDF_CLOSESESSION on a connection from
        /// DataBaseConnection.CreateConnection, outside any transactional scope. A null or negative
        /// result is only logged as a warning; the caller gets no signal.
        /// </summary>
        public void CloseSession(long sessionID)
        {            
            using (IDbConnection connection = DataBaseConnection.CreateConnection())
            {
                IDbCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "LDF_CLOSESESSION";
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (!InterpreteValue(result.Value, "CloseSession"))
                {
                    log.WarnFormat("CloseSession: не удалось корректно закрыть сессию {0}, result {1}", sessionID, result.Value);
                }
            }
        }

        /// <summary>
        /// Обновляет сессию
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="lastValidTime"></param>
        /// <returns>
        /// <value>True</value>, когда сессия была закрыта или находилась в записи на момент обработки
        /// <value>False</value> когда сессия была обновлена извне
        /// </returns>
        public bool CloseExpiredSession(long sessionID, DateTime lastValidTime)
        {
            // Runs LDF_CloseExpiredSession with a database scope nested in a transactional scope.
            // Code -16 returns false and -6 returns true, and both return before Complete is
            // called; any other negative code throws, while zero or positive completes the scope
            // and returns true.
            using (var transaction = TransactionManager.CreateTransactionalScope())
            {
                using (var connectionScope = TransactionManager.CreateDatabaseScope())
                {
                    IDbCommand command = connectionScope.CreateCommand();
                    command.CommandType = CommandType.StoredProcedure;

                    command.CommandText = "LDF_CloseExpiredSession";
                    DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                    DataBaseConnection.Provider.CreateParameter(command, "LastValidDateTime", DataTypes.DateTime, lastValidTime);
                    var result = DataBaseConnection.Provider.CreateResultParameter(command);

                    DataBaseConnection.ExecuteScalar(command);

                    if (result.Value == null)
                    {
                        throw new ServerException("Метод CloseSessionIF, по неизвестной причине не удалось корректно закрыть сессию!", log);
                    }

                    // The value is narrowed to Int32 for the switch; the two special codes are
                    // matched before the general sign check in InterpreteValue.
                    Int32 retVal = (Int32)GetLongResult(result.Value);

                    switch (retVal)
                    {
                        case -16:   //SESSIONERROR_UpdatedOutside
                            {
                                log.DebugFormat("CloseSessionIF.Сессия {0} была обновлена извне", sessionID);
                                return false;
                            }

                        case -6:   //Session closed
                            {
                                log.DebugFormat("CloseSessionIF.Сессия {0} уже закрыта", sessionID);
                                return true;
                            }

                        default:
                            {
                                // A non-negative code only breaks out of the switch, so execution
                                // continues to Complete below.
                                if (!InterpreteValue(result.Value, "CloseSessionIF"))
                                {
                                    throw new ServerException("Метод CloseSessionIF, не удалось корректно закрыть сессию!", log);
                                }
                            }
                            break;
                    }
                }

                transaction.Complete();
            }

            return true;
        }

        #region Monitors

        /// <summary>
        /// Set once in the constructor, initialized there and disposed in Shutdown.
        /// </summary>
        public IPerformanceMonitor PerformanceMonitor { get; private set; }

        /// <summary>
        /// Объект, мониторящий за соединениями с БД, manage server'ом, внешними системами, папками внешнего хранения
        /// </summary>
        public IHealthMonitor HealthMonitor { get; private set; }

        #endregion

        public IPluginManager Plugins
        {
            get { return _pluginManager; }
        }        

        /// <summary>
        /// Reads the Error attribute of the SESSION entity for the row whose DatabaseID equals the
        /// new session ID, loaded through SimpleDataLoader and so through this manager's chain.
        /// Code 0 returns; -4 throws AccessDeniedException tagged with the UserBanned fault
        /// subcode; -2 and -3 throw a plain AccessDeniedException; every other code throws
        /// ServerException. An empty result throws LoggedException.
        /// </summary>
        private void CheckSessionErrors(long sessionID)
        {
            const string SessionEntityName = "SESSION";
            IServerEntity entity = RepositoryManager.CurrentRepository.GetEntity(SessionEntityName);
            IServerAttribute attribute = entity.GetAttribute("Error");
            // A single unsorted column is requested, so the code read below is the first column of
            // the first row.
            AttributeEntry<IServerAttribute> entry = new AttributeEntry<IServerAttribute>(attribute, SortModes.None, true);
            List<IAttributeEntry<IServerAttribute>> entries = new List<IAttributeEntry<IServerAttribute>>() { entry };

            IServerAttribute databaseIDAttribute = entity.GetAttribute("DatabaseID");
            IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, databaseIDAttribute, sessionID);
            ReadQuery query = new ReadQuery(entity, entries, constraint);
            SyncDataCollector data = SimpleDataLoader.GetData(this, query);
            DataTable rows = data.DataTable;
            if (rows == null || rows.Rows.Count <= 0)
            {
                throw new LoggedException("Пустая таблица с данными", log);
            }
            // Only the first row is used; the DatabaseID constraint is expected to match one
            // session.
            int ret = CommonTools.ConvertTo<int>(rows.Rows[0][0]);
            switch (ret)
            {
                case 0:
                    // ret = 0 в случае успеха
                    return;
                case -4:
                    var ex = new AccessDeniedException("Пользователь не может использовать систему", log);
                    // The subcode is stored as the enum name under
                    // AuthorizationConstants.FaultSubCode in the exception's Data, which lets
                    // callers tell a ban apart from the -2 and -3 denials.
                    ex.Data.Add(Common.Interfaces.Exceptions.AuthorizationConstants.FaultSubCode, Common.Interfaces.Exceptions.AccessDeniedFaultSubCodes.UserBanned.ToString());
                    throw ex;
                case -2:
                case -3:
                    throw new AccessDeniedException("Пользователь не может использовать систему", log);
                default:
                    throw new ServerException(log, "Ошибка создания сессии: {0}", ret);
            }
        }

        #region IDataManager Members

        /// <summary>
        /// Delegates to DataBaseConnection.ChangeUserPassword. Any exception, whatever its type, is
        /// rewrapped as AuthenticationException that keeps the original message and carries the
        /// original as inner exception.
        /// </summary>
        public bool ChangeUserPassword(string login, string password, string newPassword)
        {
            log.InfoFormat("ChangeUserPassword for user {0}", login);
            try
            {
                return DataBaseConnection.ChangeUserPassword(login, password, newPassword);
            }
            catch (Exception ex) 
            {
                throw new AuthenticationException(ex.Message, ex,log);
            }
        }

        /// <summary>
        /// Copies rights onto a file version through LDF_COPYFILERIGHTS30. Execution errors are
        /// logged and reported as false; otherwise the result goes through InterpreteValue, so a
        /// null or negative result is also false.
        /// </summary>
        public bool CopyRightsOnFile(decimal versionID, decimal fileID,
            ITransactionEntry transaction)
        {
            // The holder and its database scope are disposed when the block ends, including on the
            // early false return.
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_COPYFILERIGHTS30");
                DataBaseConnection.Provider.CreateParameter(command, "pFileID", DataTypes.Int, fileID);
                DataBaseConnection.Provider.CreateParameter(command, "pVersionID", DataTypes.Int, versionID);
                log.Debug("Параметры добавлены");
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                log.DebugFormat("Вызывается хранимая процедура {0}", "LDF_COPYFILERIGHTS30");
                
                try
                {
                    DataBaseConnection.ExecuteScalar(command);
                }
                catch(Exception ex)
                {
                    log.Error("Метод CopyRightsOnFile, ошибка при вызове хранимой процедуры", ex);
                    return false;
                }

                return InterpreteValue(result.Value, "CopyRightsOnFile");

            }
        }

        public bool CreateRightsOnFile(decimal docID, decimal sessionID, decimal fileID,
            ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_ADDFILERIGHTS30");
                DataBaseConnection.Provider.CreateParameter(command, "pDocumentID", DataTypes.Int, docID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pFileID", DataTypes.Int, fileID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                log.DebugFormat("Вызывается хранимая процедура {0}", "LDF_ADDFILERIGHTS30");
                try
                {
                    DataBaseConnection.ExecuteScalar(command);

                }
                catch (Exception ex)
                {
                    log.Error("Метод CreateRightsOnFile, ошибка при вызове хранимой процедуры", ex);
                    return false;
                }

                bool ret = InterpreteValue(result.Value, "CreateRightsOnFile");
                if (!ret)
                {
                    log.WarnFormat("CreateRightsOnFile: failed. docID={0}, fileID={1}", docID, fileID);
                }
                return ret;
            }
        }

        /// <summary>
        /// Looks up the FileID of the VERSION row whose DocumentID equals documentID and whose ID
        /// equals objID converted by CommonUtils.ConvertToLong. A null repository, a failed load or
        /// no matching row all return an empty string; otherwise the first row's FileID is returned
        /// as text.
        /// </summary>
        public string GetNewFileID(Guid objID, long documentID, ITransactionEntry transaction, IServerRepository repository)
        {
            if (repository == null)
            {
                return string.Empty;
            }

            const string versionEntityName = "VERSION";
            IServerEntity entity = repository.GetEntity(versionEntityName);

            // The query starts without a constraint and receives one And group that carries both
            // equality conditions.
            ReadQuery query = new ReadQuery(entity, null);
            IServerAttribute fileAttribute = entity.GetAttribute("FILE");
            query.AddAttribute(fileAttribute);

            GroupConstraint constraintMain = new GroupConstraint(ConstraintGroups.And);

            IAttribute dcIDAttribute = entity.GetAttribute("DocumentID");
            AttributeConstraint documentIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, dcIDAttribute, documentID);
            constraintMain.AddSubConstraint(documentIDConstraint);

            IAttribute verIDAttribute = entity.GetAttribute("ID");
            AttributeConstraint verIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, verIDAttribute, CommonUtils.ConvertToLong(objID));
            constraintMain.AddSubConstraint(verIDConstraint);

            query.AddConstraint(constraintMain);

            DataTable data;
            try
            {
                // With a transaction the loader receives it; otherwise the overload without a
                // transaction is used.
                if (transaction != null)
                {
                    data = SimpleDataLoader.GetData(this, query, transaction).DataTable;
                }
                else
                {
                    data = SimpleDataLoader.GetData(this, query).DataTable;
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed; setting data to null sends the method to the
                // empty-string result.
                log.Error("Метод GetNewFileID, При попытке поиска заданного файла у документа произошло исключение. Исключение:", ex);
                data = null;
            }

            if (data != null && data.Rows.Count != 0)
            {
                DataRow row = data.Rows[0];
                return row["FileID"].ToString();
            }
            else
            {
                return string.Empty;              
            }
        }

        /// <summary>
        /// Numeric counterpart of the Guid overload: matches the VERSION row by ID alone and
        /// returns its FileID through DataSetTools.AsLong, or 0 for a null repository, a failed
        /// load or no row.
        /// </summary>
        public long GetNewFileID(long objID, ITransactionEntry transaction, IServerRepository repository)
        {
            if (repository == null)
            {
                return 0;
            }
            const string versionEntityName = "VERSION";
            IServerEntity entity = repository.GetEntity(versionEntityName);

            ReadQuery query = new ReadQuery(entity, null);
            IServerAttribute fileAttribute = entity.GetAttribute("FILE");
            query.AddAttribute(fileAttribute);

            GroupConstraint constraintMain = new GroupConstraint(ConstraintGroups.And);

            IAttribute verIDAttribute = entity.GetAttribute("ID");
            AttributeConstraint verIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, verIDAttribute, objID);
            constraintMain.AddSubConstraint(verIDConstraint);

            query.AddConstraint(constraintMain);

            DataTable data = null;
            try
            {
                if (transaction != null)
                {
                    data = SimpleDataLoader.GetData(this, query, transaction).DataTable;
                }
                else
                {
                    data = SimpleDataLoader.GetData(this, query).DataTable;
                }
            }
            catch (Exception ex)
            {
                log.Error("Метод GetNewFileID, При попытке поиска заданного файла у документа произошло исключение", ex);
                data = null;
            }

            if (data != null && data.Rows.Count != 0)
            {
                DataRow row = data.Rows[0];
                return DataSetTools.AsLong(row, "FileID");
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds a viewer through LDF_ADDVIEWER. Unlike RemoveViewer, an execution error is logged
        /// with both IDs and rethrown; otherwise InterpreteValue maps the result.
        /// </summary>
        public bool AddViewer(decimal objID, decimal sessionID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_ADDVIEWER");
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Метод AddViewer, ошибка при вызове хранимой процедуры. objID={0}, sessionID={1}: {2}", objID, sessionID, ex);
                    throw;
                }

                return InterpreteValue(result.Value, "AddViewer");
            }
        }

        public IOperationTypeList OperationTypes
        {
            get { return _operationTypes; }
        }

        /// <summary>
        /// Removes a viewer through LDF_REMOVEVIEWER; execution errors are logged and returned as
        /// false.
        /// </summary>
        public bool RemoveViewer(decimal objID, decimal sessionID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_REMOVEVIEWER");
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objID);
                var result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);
                }
                catch (Exception ex)
                {
                    log.Error("Метод RemoveViewer, ошибка при вызове хранимой процедуры", ex);
                    return false;
                }
                return InterpreteValue(result.Value, "RemoveViewer");
            }
        }

        /// <summary>
        /// Creates or updates a mail report through LDF_NEMAILREPORT30 and returns the procedure's
        /// result as long. DateTime.MinValue dates and -1 IDs are sent as database NULL; for
        /// example mailStateID -1 and receiverID 42 give pMailStateID NULL and pReceiverID 42. A
        /// null result throws ServerException, and execution errors propagate.
        /// </summary>
        public long NeMailReport(long instructionID, long sessionID, DateTime deliveryDateTime, DateTime execDateTime, string text, int mailStateID, long mailTypeID, long receiverID, long objectID, long resultID, int priorityID, string copies, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_NEMAILREPORT30");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, instructionID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                // DateTime.MinValue is the no-date marker here, so that exact date can never be
                // sent as a value.
                if (deliveryDateTime == DateTime.MinValue)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pDeliveryDateTime", DataTypes.DateTime, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pDeliveryDateTime", DataTypes.DateTime, deliveryDateTime);
                }
                if (execDateTime == DateTime.MinValue)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pExecDateTime", DataTypes.DateTime, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pExecDateTime", DataTypes.DateTime, execDateTime);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pText", DataTypes.String, text);
                // The -1 check repeats for each optional ID below; zero and other negative values
                // are passed through unchanged.
                if (mailStateID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailStateID", DataTypes.Int, DBNull.Value); 
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailStateID", DataTypes.Int, mailStateID);
                }
                if (mailTypeID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailTypeID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailTypeID", DataTypes.Int, mailTypeID);
                }
                if (receiverID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pReceiverID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pReceiverID", DataTypes.Int, receiverID);
                }
                if (objectID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objectID);
                }
                if (resultID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pResultID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pResultID", DataTypes.Int, resultID);
                }
                if (priorityID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pPriorityID", DataTypes.Int, DBNull.Value);

                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pPriorityID", DataTypes.Int, priorityID);

                }
                DataBaseConnection.Provider.CreateParameter(command, "pCopies", DataTypes.String, copies);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (result.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_NEMAILREPORT30");
                }
                return GetLongResult(result.Value);
            }
        }

        public ILockServiceClient LockService
        {
            get { return _lockServiceClient; }
        }

        /// <summary>
        /// Returns the same RepositoryManager for the life of this object; reloads change its
        /// content, not the reference.
        /// </summary>
        public IServerRepositoryManager RepositoryManager
        {
            get { return _repository; }            
        }

        public static Version DataLayerVersion
        {
            get { return _dataLayerVersion; }
        }

        /// <summary>
        /// Calls LDF_ISUSERAVIEWER30 with the session ID and viewer value. Execution errors are
        /// logged and give false; otherwise InterpreteValue decides.
        /// </summary>
        public bool IsUserAViewer(string viewer, decimal sessionID, ITransactionEntry transaction)
        {            
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_ISUSERAVIEWER30");
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pViewers", DataTypes.Int, viewer);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);

                }
                catch (Exception ex)
                {
                    log.Error("Метод IsUserAViewer, ошибка при вызове хранимой процедуры", ex);
                    return false;
                }

                return InterpreteValue(result.Value, "IsUserAViewer");
            }
        }

        /// <summary>
        /// Reports whether the object is held by the given user: it reads CUREDITOR for the row
        /// whose single database key equals objectID and whose CUREDITOR equals userID. Any
        /// returned row means true, so a row held by another user yields no rows and false. The
        /// entity must expose a single database key.
        /// </summary>
        public bool IsMyLock(decimal objectID, decimal userID, IServerEntity entity, ITransactionEntry transaction)
        {
            ReadQuery query = new ReadQuery(entity, null);
            query.AddAttribute(entity.GetAttribute("CUREDITOR"));

            GroupConstraint constraintMain = new GroupConstraint(ConstraintGroups.And);
            IAttribute curAttribute = entity.GetAttribute("CUREDITOR");
            AttributeConstraint userConstraint = new AttributeConstraint(ConstraintOperations.Equal, curAttribute, userID);
            constraintMain.AddSubConstraint(userConstraint);

            IAttribute idAttribute = entity.SingleDatabaseKey;
            AttributeConstraint idConstraint = new AttributeConstraint(ConstraintOperations.Equal, idAttribute, objectID);
            constraintMain.AddSubConstraint(idConstraint);

            query.AddConstraint(constraintMain);
            DataTable data;
            if (transaction == null)
            {
                data = SimpleDataLoader.GetData(this, query).DataTable;
            }
            else
            {
                data = SimpleDataLoader.GetData(this, query, transaction).DataTable;
            }
            return (data != null && data.Rows != null && data.Rows.Count > 0);
        }

        /// <summary>
        /// Locks an object through LDF_LOCKOBJECT. Execution errors become ServerException carrying
        /// both IDs; a null or negative result is logged as an error and returned as false.
        /// </summary>
        public bool Lock(decimal objectID, decimal userID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_LOCKOBJECT");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, objectID);
                DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, userID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);
                }
                catch (Exception ex)
                {
                    throw new ServerException(log, ex, "Метод Lock, ошибка при вызове хранимой процедуры, userID={0}, objectID={1}", userID, objectID);
                }
                bool ret = InterpreteValue(result.Value, "Lock");
                if (!ret)
                {
                    log.Error("Lock: Value=" + result.Value);                    
                }
                return ret;
            }
        }

        /// <summary>
        /// Deletes an instruction with LDF_DeleteCascadeM. A null or negative result gives false
        /// with a warning, and execution errors propagate to the caller.
        /// </summary>
        public bool DeleteCascadeInstruction(decimal objectID, decimal sessionID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_DeleteCascadeM");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, objectID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                bool ret = (result.Value != null && GetLongResult(result.Value) >= 0);
                if (!ret)
                {
                    log.WarnFormat("Поручение {0} не удалось удалить, result={1}", objectID, result.Value);
                }
                return ret;
            }
        }

        /// <summary>
        /// Passes the instruction to LDF_NewEmsMProc with the state, command and member-type
        /// constants from InstructionConstants; returns true only for a non-null, non-negative
        /// result.
        /// </summary>
        public bool SendInstructionProjectToMailClient(decimal instructionID, ITransactionEntry transaction, int senderID)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_NewEmsMProc");
                DataBaseConnection.Provider.CreateParameter(command, "pMailID", DataTypes.Int, instructionID);
                DataBaseConnection.Provider.CreateParameter(command, "pStateID", DataTypes.Int, InstructionConstants.EmsmState.InWork);
                DataBaseConnection.Provider.CreateParameter(command, "pMemberID", DataTypes.Int, senderID);
                DataBaseConnection.Provider.CreateParameter(command, "pCommandID", DataTypes.Int, InstructionConstants.EmsCommandType.New);
                DataBaseConnection.Provider.CreateParameter(command, "pTypeMember", DataTypes.Int, InstructionConstants.EmsMemberType.Default);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                return result.Value != null && GetLongResult(result.Value) >= 0;
            }
        }

        /// <summary>
        /// Unlocks through LDF_UNLOCK30. Execution errors become ServerException like in Lock, but
        /// a rejected result is returned as false without the extra error log line.
        /// </summary>
        public bool Unlock(decimal objectID, decimal userID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_UNLOCK30");
                DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objectID);
                DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, userID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);

                }
                catch (Exception ex)
                {
                    throw new ServerException(log, ex, "Метод Unlock, ошибка при вызове хранимой процедуры, userID={0}, objectID={1}", userID, objectID);
                }
                return InterpreteValue(result.Value, "Unlock");
            }
        }

        /// <summary>
        /// Creates or updates a document folder through LDF_NELD30DocFolder and returns the
        /// resulting ID, or 0 on an execution error or a null result. Any negative id is sent as
        /// NULL, while ownerID, parentID and filterID become NULL only for exactly -1. A
        /// refreshInterval of -1 is replaced by 15, and pCardTypeID is always 100.
        /// </summary>
        public decimal CreateUpdateDocFolder(decimal id, decimal sessionID, decimal ownerID,
            decimal parentID, string comments, string name, decimal filterType, 
            decimal filterID, string storedProcedure, decimal refreshInterval,
            ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_NELD30DocFolder");
                if (id < 0)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, id);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                if (ownerID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOwnerID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOwnerID", DataTypes.Int, ownerID);
                }
                if (parentID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pParentID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pParentID", DataTypes.Int, parentID);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pComments", DataTypes.String, comments);
                DataBaseConnection.Provider.CreateParameter(command, "pName", DataTypes.String, name);
                DataBaseConnection.Provider.CreateParameter(command, "pCardTypeID", DataTypes.Int, 100);
                if (filterID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pFilterID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pFilterID", DataTypes.Int, filterID);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pProcName", DataTypes.String, storedProcedure);
                if (refreshInterval == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pRefreshInterval", DataTypes.Int, 15);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pRefreshInterval", DataTypes.Int, refreshInterval);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pFilterType", DataTypes.Int, filterType);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);
                }
                catch (Exception ex)
                {
                    log.Error("Метод CreateUpdateDocFolder, ошибка при вызове хранимой процедуры", ex);
                    return 0;
                }

                // The long result widens to decimal; 0 doubles as the failure value, so callers
                // cannot tell failure from a zero ID.
                return result.Value != null ? GetLongResult(result.Value) : 0;
            }
        }

        /// <summary>
        /// Releases all of a user's locks through LDF_UNLOCKALL30 on a connection from
        /// DataBaseConnection.CreateConnection rather than a TransactionManager scope. Execution
        /// errors are logged and return false.
        /// </summary>
        public bool UnlockAll(decimal userID)
        {
            using (IDbConnection connection = DataBaseConnection.CreateConnection())
            {
                IDbCommand command = DataBaseConnection.Provider.CreateCommand(connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "LDF_UNLOCKALL30";
                DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, userID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);
                }
                catch (Exception ex)
                {
                    log.Error("Метод UnlockAll, ошибка при вызове хранимой процедуры", ex);
                    return false;
                }

                return InterpreteValue(result.Value, "UnlockAll");
            }
        }

        /// <summary>
        /// Проверяет статус сессии пользователя.
        /// Если сессия обновлялась снаружи, то после проверки сессия закрывается
        /// </summary>
        /// <param name="sessionID">ID сессии</param>
        /// <param name="userID">ID пользователя</param>
        /// <param name="userPhID">ColdPhysID пользователя</param>
        /// <returns>true, если пользователь может работать в системе</returns>
        public bool CheckUserStatus(decimal sessionID, decimal userID, decimal userPhID)
        {
            // Declared outside the scope because the result is interpreted only after the
            // transactional scope has been disposed.
            IDataParameter result;
            using (var transaction = TransactionManager.CreateTransactionalScope())
            {
                IDbCommand command = transaction.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;

                command.CommandText = "LDF_CHECKUSERSTATUS30";
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, userID);
                DataBaseConnection.Provider.CreateParameter(command, "pUserPhID", DataTypes.Int, userPhID);
                result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    // Executes on the command directly instead of through
                    // DataBaseConnection.ExecuteScalar; a failure becomes LoggedException and
                    // skips Complete.
                    command.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Метод CheckUserStatus, ошибка при вызове хранимой процедуры", ex, log);
                }
                transaction.Complete();
            }

            // Null or negative means the user may not continue; that case is logged as a warning
            // with all three IDs.
            bool ret = InterpreteValue(result.Value, "CheckUserStatus");
            if (!ret)
            {
                log.WarnFormat("CheckUserStatus: failed. sessionID={0}, userID={1}, userPhID={2}", sessionID, userID, userPhID);
            }
            return ret;
        }
        
        /// <summary>
        /// Checks an operation right through LDF_CHECKOPER after resolving the operation name to
        /// its ID. For an objectID of zero or less, three operation names get an error log line,
        /// but the check still runs. Execution errors return false, and a denial is logged at info
        /// level.
        /// </summary>
        public bool CheckOper(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            if (objectID <= 0)
            {
                if (operTypeName == "NEWFILE")
                {
                    log.ErrorFormat("CheckOper 486(NEWFILE,Создание файла): journalID={0}", objectID);
                }
                else if (operTypeName == "EDITDOCUMENT")
                {
                    log.ErrorFormat("CheckOper 26(EDITDOCUMENT,Редактирование документа): journalID={0}", objectID);
                }
                else if (operTypeName == "NEWDOCUMENT")
                {
                    log.ErrorFormat("CheckOper 25(NEWDOCUMENT,Регистрация документа): journalID={0}", objectID);
                }
            }
            long operTypeID = OperationTypes.GetOperTypeID(operTypeName);
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_CHECKOPER");

                DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, operTypeID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                // Zero is sent as a null object ID; negative values go through unchanged.
                if (objectID == 0)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, null);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objectID);
                }
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                try
                {
                    DataBaseConnection.ExecuteScalar(command);

                }
                catch (Exception ex)
                {
                    log.Error("Метод CheckOper, ошибка при вызове хранимой процедуры", ex);
                    return false;
                }

                bool ret = InterpreteValue(result.Value, "CheckOper");
                if (!ret)
                {
                    log.InfoFormat("CheckOper: denied. operTypeID={0}, objectID={1}, sessionID {2}", operTypeID, objectID, sessionID);
                }
                return ret;
            }
        }

        /// <summary>
        /// Checks a right through LDF_CHECKRIGHTEX. A LoggedException passes through unchanged so
        /// it is not wrapped twice, and any other error becomes DatabaseException. Unlike
        /// CheckOper, execution failures throw instead of returning false.
        /// </summary>
        public bool CheckRightEx(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                long operTypeID = OperationTypes.GetOperTypeID(operTypeName);
                IDbCommand command = CreateTransactionCommand(connection, "LDF_CHECKRIGHTEX");
                DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, operTypeID);
                DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objectID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);


                try
                {
                    DataBaseConnection.ExecuteScalar(command);

                }
                catch (LoggedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DatabaseException("Метод CheckRightEx, ошибка при вызове хранимой процедуры", ex, log);
                }

                bool ret = InterpreteValue(result.Value, "CheckRightEx");
                if (!ret)
                {
                    log.InfoFormat("CheckRightEx: denied. operTypeID={0}, objectID={1}", operTypeID, objectID);
                }
                return ret;
            }
        }

        /// <summary>
        /// Runs CheckRightEx first and calls CheckFileDocumentAccess only when it passes, so both
        /// must succeed. The second check receives a null transaction, not the caller's.
        /// </summary>
        public bool CheckFileRight(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            bool ret = CheckRightEx(operTypeName, sessionID, objectID, transaction);

            if (ret)
            {
                ret = CheckFileDocumentAccess(sessionID, objectID, null);
            }

            return ret;
        }

        /// <summary>
        /// Runs LDF_CHECKDOCACCESS for the file ID and session with the same exception handling as
        /// CheckRightEx; a denial is logged at info level.
        /// </summary>
        public bool CheckFileDocumentAccess(decimal sessionID, decimal fileID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_CHECKDOCACCESS");
                DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, fileID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);


                try
                {
                    DataBaseConnection.ExecuteScalar(command);

                }
                catch (LoggedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DatabaseException("Метод CheckFileDocumentAccess, ошибка при вызове хранимой процедуры", ex, log);
                }

                bool ret = InterpreteValue(result.Value, "CheckFileDocumentAccess");
                if (!ret)
                {
                    log.InfoFormat("CheckFileDocumentAccess: denied. fileID={0}", fileID);
                }
                return ret;
            }
        }

        /// <summary>
        /// Transaction creation, commit and rollback all enter the chain at its head, the plugin
        /// manager, like requests do.
        /// </summary>
        public ITransactionEntry CreateTransaction()
        {
            return _nextFilter.CreateTransaction();
        }

        public IReadQuery CreateReadQuery(IEntity entity, IConstraint constraint)
        {
            return new ReadQuery(entity, constraint);
        }

        public void CommitTransaction(ITransactionEntry transaction)
        {
            _nextFilter.CommitTransaction(transaction);
        }

        /// <summary>
        /// Uses the transaction that TransactionManager reports as current when there is one, so a
        /// request made inside a transactional scope is processed with it; otherwise the overload
        /// without a transaction is used.
        /// </summary>
        public void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            var currentTransaction = TransactionManager.CurrentTransaction;
            if (currentTransaction != null)
            {
                _nextFilter.ProcessRequest(currentTransaction, request, receiver, requestID);
            }
            else
            {
                _nextFilter.ProcessRequest(request, receiver, requestID);
            }
        }

        public void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            _nextFilter.ProcessRequest(transaction, request, receiver, requestID);
        }

        public void RollbackTransaction(ITransactionEntry transaction)
        {
            _nextFilter.RollbackTransaction(transaction);
        }

        /// <summary>
        /// Builds a stored-procedure command on the holder's scope. Callers that need plain SQL
        /// pass null as the text and switch CommandType to Text afterwards.
        /// </summary>
        private static IDbCommand CreateTransactionCommand(ConnectionHolder holder, string commandText)
        {
            IDbCommand command = holder.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = commandText;
            return command;
        }

        public Version GetDatabaseVersion()
        {
            return new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Запускает хранимую процедуру по имени и значениям аргументов
        /// </summary>
        /// <param name="name">Имя процедуры</param>
        /// <param name="args">Аргументы процедуры</param>
        /// <returns>Возвращаемое значение процедуры</returns>
        public object SqlRunFunction(string name, params object[] args)
        {
            log.DebugFormat("Вход в SqlRunFunction для {0}", name);
            // Opens its own database scope, since this method takes no transaction argument.
            using (ConnectionHolder connection = new ConnectionHolder())
            {

                IDbCommand command = CreateTransactionCommand(connection, name);
                IDataParameter parSrc;
                // With arguments, the procedure's parameters are derived from the database and
                // filled by position. Parameter 0 serves as the return slot unless the provider
                // reports a dedicated result parameter, and args fill parameters 1 onward. Without
                // arguments only a result parameter is added.
                if (args.Length > 0)
                {
                    command.CommandType = CommandType.StoredProcedure;
                    DataBaseConnection.Provider.DeriveParameters(command);
                    log.DebugFormat("SqlRunFunction: {0}; args {1}, params {2}", name, args.Length, command.Parameters.Count);
                    parSrc = (IDataParameter)command.Parameters[0];
                    var resPar = DataBaseConnection.Provider.GetResultParameter(command);
                    if (resPar != null)
                    {
                        parSrc = resPar;
                    }

                    // на случай, если при неправильной работе процесса будет возвращен null
                    if (parSrc.Value == null)
                    {
                        parSrc.Value = DBNull.Value;
                    }

                    // If there are fewer args than parameters, all args are used; otherwise Count
                    // - 1 are. With 3 derived parameters, 2 args fill parameters 1 and 2, and 3 or
                    // 5 args also fill only those two, with the rest ignored.
                    int paramCount = (args.Length < command.Parameters.Count ? args.Length : command.Parameters.Count - 1);

                    for (int j = 0; j < paramCount; j++)
                    {
                        object argument = args[j];
                        IDataParameter parDst = (IDataParameter)command.Parameters[j + 1];
                        // Null arguments are sent as DBNull.
                        parDst.Value = argument ?? DBNull.Value;
                    }
                }
                else
                {
                    parSrc = DataBaseConnection.Provider.CreateResultParameter(command);
                }

                DataBaseConnection.ExecuteScalar(command);

                // Only a C# null throws here; a DBNull value is returned to the caller as is.
                if (parSrc.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат", name);
                }

                log.Debug("Выход из SqlRunFunction");

                return parSrc.Value;
            }
        }

        /// <summary>
        /// Интерпретирует результат выполнения хранимой процедуры
        /// </summary>
        /// <param name="value">Результат</param>
        /// <returns></returns>
        private static bool InterpreteValue(object value, string methodName)
        {
            // Maps a stored-procedure result to success: null is false, a negative number is false
            // and logged with the method name, and zero or positive is true. For example -5 gives
            // false, while 0 and 17 give true.
            if (value == null)
            {
                log.InfoFormat("InterpreteValue in {0}: value==null", methodName);
                return false;
            }


            long retVal = GetLongResult(value);

            if (retVal < 0)
            {
                log.InfoFormat("InterpreteValue.Ошибка БД в {1}: {0}", retVal, methodName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Преобразует объект, возращаемый сетевой библиотекой, к значению типа long
        /// </summary>
        /// <param name="value">Результат выполнения хранимой процедуры</param>
        /// <returns></returns>
        private static long GetLongResult(object value)
        {
            // Conversion is left to CommonUtils.ConvertToLong; callers that need int or decimal
            // narrow or widen the long afterwards.
            return CommonUtils.ConvertToLong(value);
        }
        #endregion        

        #region reports

        /// <summary>
        /// The report members below forward to the nested UnionReportManager without adding logic.
        /// </summary>
        public ReportParameters GetReportParameters(int reportID, string languagePrefix)
        {
            return _unionReportManager.GetReportParameters(reportID, languagePrefix);
        }

        public ReportParameters GetNewReportParameters(int reportId, string languagePrefix)
        {
            return _unionReportManager.GetNewReportParameters(reportId, languagePrefix);
        }

        public string GetReportLanguages()
        {
            return _unionReportManager.GetReportLanguages();
        }

        public string GetReports(decimal userID, int operTypeID)
        {
            return _unionReportManager.GetReports(userID, operTypeID);
        }

        public DataTable GetParameterValuesList(string userID, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField)
        {
            return _unionReportManager.GetParameterValuesList(userID, reportID, paramNum, tableName, infoField, keyField, parentField);
        }

        public string CheckReportParameters(decimal userID, int reportID, ReportParameters parameters)
        {
            return _unionReportManager.CheckReportParameters(userID, reportID, parameters);
        }

        public byte[] CreateReport(decimal userID, int reportID, ReportParameters parameters, out string fileName)
        {
            return _unionReportManager.CreateReport(userID, reportID, parameters, out fileName);
        }

        public IAsyncResult BeginPrepareReport(decimal userId, int reportId, Guid reportSessionId, ReportParameters parameters, AsyncCallback callback, object state)
        {
            return _unionReportManager.BeginPrepareReport(userId, reportId, reportSessionId, parameters, callback, state);
        }

        public ReportResponse EndPrepareReport(IAsyncResult result)
        {
            return _unionReportManager.EndPrepareReport(result);
        }

        public void CancelPrepareReport(decimal userId, Guid reportId)
        {
            _unionReportManager.CancelPrepareReport(userId, reportId);
        }

        public List<Guid> GetCompletedReports(decimal userId)
        {
            return _unionReportManager.GetCompletedReports(userId);
        }

        public List<TalbeVia.Common.Interfaces.CommonTypes.Reports.ReportInfo> GetReportsState(long userId)
        {
            return _unionReportManager.GetReportsState(userId);
        }

        public ReportResponse CheckReportCompletion(long userId, Guid reportInstanceId)
        {
            return _unionReportManager.CheckReportCompletion(userId, reportInstanceId);
        }

        /// <summary>
        /// Combines two report back ends: the ReportManager for parameter checks, report files and
        /// GetReportParameters, and an IReportManagerFR for GetNewReportParameters and the
        /// asynchronous prepare, end and cancel calls. Parameter SQL conditions returned by either
        /// are cached in SQLConditions so that GetParameterValuesList can add them to its WHERE
        /// clause later.
        /// </summary>
        private class UnionReportManager: IDisposable
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            public UnionReportManager(IDataManagerEx dataManager)
            {
                _reportManager = new ReportManager(dataManager);

                // The FR manager type comes from the ExternalFastReportProvider setting; when none
                // can be created the default ReportManagerFR is used, and a custom one is logged
                // as a warning.
                _reportManagerFR = AppSettingsHelper.CreateInstanceFromSettings<IReportManagerFR>("ExternalFastReportProvider");
                if (_reportManagerFR == null)
                {
                    log.Debug("Используется  по-умолчанию");
                    _reportManagerFR = new ReportManagerFR(dataManager);
                }
                else
                {
                    log.WarnFormat("Используется менеджер отчетов Fast Report типа {0}", _reportManagerFR.GetType().FullName);
                }
            }

            private ReportManager _reportManager;
            /// <summary>
            /// Cache of parameter conditions keyed by report ID and parameter ID written together.
            /// It is shared across requests and guarded by locking on the dictionary itself.
            /// </summary>
            private Dictionary<string, string> SQLConditions = new Dictionary<string, string>();
            private IReportManagerFR _reportManagerFR;

            public string CheckReportParameters(decimal userID, int reportID, ReportParameters parameters)
            {                
                return _reportManager.CheckReportParameters(userID, reportID, parameters);
            }

            /// <summary>
            /// ReportManager writes the report to a file and returns its path. The bytes are read
            /// and the file is deleted, so the out fileName carries a path that no longer exists
            /// when the method returns.
            /// </summary>
            public byte[] CreateReport(decimal userID, int reportID, ReportParameters parameters, out string fileName)
            {                
                fileName = _reportManager.CreateReport(userID, reportID, parameters);
                var body = File.ReadAllBytes(fileName);
                log.InfoFormat("CreateReport: user {0}, report {1}, file {2}, size {3}", userID, reportID, fileName, body.Length);
                File.Delete(fileName);
                return body;
            }

            #region SqlParameterValues

            /// <summary>
            /// Builds a SELECT over client-supplied table and column names, each checked by
            /// SqlName, then appends the cached condition for the report parameter as WHERE, with
            /// #8# replaced by the user ID. When infoField is ID the two fields swap: table T, key
            /// K and info ID give SELECT ID, K FROM T ORDER BY K. The first table of the result is
            /// returned.
            /// </summary>
            public DataTable GetParameterValuesList(string userID, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField)
            {
                using (ConnectionHolder connection = new ConnectionHolder())
                {
                    // The helper sets the stored-procedure type, which is overridden to Text
                    // because the statement is built here.
                    IDbCommand command = CreateTransactionCommand(connection, null);
                    command.CommandType = CommandType.Text;
                    if (infoField == "ID")
                    {
                        string tmp = infoField;
                        infoField = keyField;
                        keyField = tmp;
                    }
                    if (string.IsNullOrEmpty(parentField))
                    {
                        command.CommandText = string.Format("SELECT {0}, {1} FROM {2}", SqlName(keyField), SqlName(infoField), SqlName(tableName));
                    }
                    else
                    {
                        command.CommandText = string.Format("SELECT {0}, {1}, {2} FROM {3}", SqlName(keyField), SqlName(infoField), SqlName(parentField), SqlName(tableName));
                    }

                    string condition = GetSqlCondition(reportID, paramNum);
                    if (condition != string.Empty)
                    {
                        // The condition comes from an earlier GetReportParameters call and is
                        // inserted into the SQL as text; only the #8# placeholder is substituted.
                        condition = condition.Replace("#8#", userID);
                        command.CommandText += string.Format(" WHERE {0}", condition);
                    }
                    // infoField has already passed SqlName in the SELECT list, so the ORDER BY
                    // uses a checked name.
                    command.CommandText += string.Format(" ORDER BY {0}", infoField);

                    
                    DataSet result = ExecuteCommand(command);

                    if (result.Tables.Count < 1)
                    {
                        throw new LoggedException("При получении списка значений параметра отчета возникла ошибка", log);
                    }
                    return result.Tables[0];
                }
            }

            // Table and field names come from the client and cannot be parameters, so each must be
            // a plain name, optionally dotted and quoted, before it goes into the statement.
            private static readonly Regex SqlNamePattern = new Regex(@"^([\w$#]+|""[^""]+""|\[[^\]]+\])(\.([\w$#]+|""[^""]+""|\[[^\]]+\]))*\z");

            /// <summary>
            /// Accepts one or more dot-separated parts, each made of word characters, $ and #, or a
            /// double-quoted or bracketed name that does not contain its own closing character; the
            /// pattern is anchored at both ends. dbo.[Order Lines] passes, while a name with an
            /// unquoted space or a semicolon throws LoggedException, and so does null.
            /// </summary>
            private static string SqlName(string name)
            {
                if (name == null || !SqlNamePattern.IsMatch(name))
                {
                    throw new LoggedException(log, "Недопустимое имя таблицы или поля в списке значений параметра отчета: {0}", name);
                }
                return name;
            }
            #endregion
            #region Reports

            /// <summary>
            /// Gets the parameters from ReportManager and caches their conditions before returning
            /// them, so returned combo-box and edit-button parameters may carry a cache key in
            /// Condition instead of SQL.
            /// </summary>
            public ReportParameters GetReportParameters(int reportID, string languagePrefix)
            {
                ReportParameters reportParameters = _reportManager.GetReportParameters(reportID, languagePrefix);
                SaveParameterConditions(reportID, reportParameters);
                return reportParameters;                
            }

            /// <summary>
            /// Same as GetReportParameters but asks the FR manager; both share one condition cache
            /// and one key format.
            /// </summary>
            public ReportParameters GetNewReportParameters(int reportId, string languagePrefix)
            {
                ReportParameters result = _reportManagerFR.GetReportParameters(reportId, languagePrefix);
                SaveParameterConditions(reportId, result);
                return result;
            }

            /// <summary>
            /// Reads every row of ViewLDLang and returns the result serialized by DataSerializer.
            /// </summary>
            public string GetReportLanguages()
            {                
                using (ConnectionHolder connection = new ConnectionHolder())
                {
                    IDbCommand command = CreateTransactionCommand(connection, null);
                    command.CommandType = CommandType.Text;
                    command.CommandText = "select * from ViewLDLang";
                    string result = ExecuteAndSerialize(command);                    
                    return result;
                }
            }

            /// <summary>
            /// Selects reports for the operation type from ViewLDOperReportA, restricted by the
            /// LDRIGHTOBJECT rows described in the comment below. Both values are provider
            /// parameters whose placeholders are spliced into the text, with the user placeholder
            /// used in several places.
            /// </summary>
            public string GetReports(decimal userID, int operTypeID)
            {
                using (ConnectionHolder connection = new ConnectionHolder())
                {
                    IDbCommand command = CreateTransactionCommand(connection, null);
                    command.CommandType = CommandType.Text;
                    // CreateParameterEx returns an object whose ParameterSqlName is the provider's
                    // placeholder, so the values themselves stay out of the statement text.
                    var o = DataBaseConnection.Provider.CreateParameterEx(command, "pOperTypeID", DataTypes.Int, operTypeID);
                    var u = DataBaseConnection.Provider.CreateParameterEx(command, "pUserID", DataTypes.Int, userID);
                    // Поиск отчетов по оперативному доступу + по правам "Печать отчетов"
                    command.CommandText = string.Format(@"SELECT * FROM ViewLDOperReportA WHERE ""OperTypeID"" = {0} AND ID IN (SELECT ""ObjectID"" FROM LDRIGHTOBJECT 
                                        WHERE ""RightID""=529 AND ""MemberID"" IN ({1}, (SELECT ""StaffItemID"" FROM LDUSER WHERE ID = {1}))
                                               OR ""MemberID"" IN (SELECT ID FROM LDVOCABULARY INNER JOIN LDMEMBERMEMBER ON  LDVOCABULARY.ID = LDMEMBERMEMBER.""ParentID"" 
                                                               WHERE LDVOCABULARY.""ObjectTypeID"" IN (7, 80) 
                                                                    AND LDMEMBERMEMBER.""MemberID"" IN ({1}, (SELECT ""StaffItemID"" FROM LDUSER WHERE ID = {1})))
                                                   )
                                        ORDER BY ""OrdNum""", o.ParameterSqlName, u.ParameterSqlName);
                    var result = ExecuteAndSerialize(command);                    
                    return result;
                }
            }
            #endregion

            #region ReportManagerFR

            /// <summary>
            /// Asynchronous report calls go straight to the FR manager; decimal user IDs are
            /// narrowed to long.
            /// </summary>
            public IAsyncResult BeginPrepareReport(decimal userId, int reportId, Guid reportSessionId, ReportParameters parameters, AsyncCallback callback, object state)
            {
                return _reportManagerFR.BeginPrepareReport((long) userId, reportId, reportSessionId, parameters, callback, state);
            }

            public ReportResponse EndPrepareReport(IAsyncResult result)
            {
                return _reportManagerFR.EndPrepareReport(result);
            }

            public void CancelPrepareReport(decimal userId, Guid reportId)
            {
                _reportManagerFR.CancelPrepareReport((long)userId, reportId);
            }

            public List<Guid> GetCompletedReports(decimal userId)
            {
                return _reportManagerFR.GetCompletedReports((long) userId);
            }

            public List<TalbeVia.Common.Interfaces.CommonTypes.Reports.ReportInfo> GetReportsState(long userId)
            {
                return _reportManagerFR.GetReportsState(userId);
            }

            public ReportResponse CheckReportCompletion(long userId, Guid reportInstanceId)
            {
                return _reportManagerFR.CheckReportCompletion(userId, reportInstanceId);
            }

            #endregion

            #region internal_implementation

            /// <summary>
            /// Walks the report parameters, skipping the special DataPath parameter and any whose
            /// TypeControl is not COMBOBOX or EDITBUTTON, compared after ToUpper. For a new key,
            /// the parameter's Condition is stored and replaced by the key; for an existing key,
            /// the stored value is overwritten with the parameter's Condition and the parameter is
            /// left unchanged. Callers must hold the SQLConditions lock.
            /// </summary>
            private void ExtractSQLParameters(int reportID, ReportParameters parameters)
            {
                string key;
                foreach (IReportParameterRuntime par in parameters)
                {
                    //Пропускаем спецпараметр (DataPath)
                    if (par is SpecialReportParameter)
                    {
                        continue;
                    }
                    
                        //Получаем параметры, которые подлежат обработке. Для SQLPARAMETERVALUESLIST это должны быть - ComboBox или EditButton
                    if (par.TypeControl.ToUpper() != "COMBOBOX"  && par.TypeControl.ToUpper() != "EDITBUTTON")
                        continue;
                    
                    // The key is the report ID followed directly by the parameter ID: report 12
                    // and parameter 3 give "123". GetSqlCondition rebuilds it the same way from
                    // paramNum, so paramNum must equal the parameter's Id.
                    key = string.Format("{0}{1}", reportID, par.Id);
     
                    var com = par as ReportParameterComboBox;
                    if (com != null)
                    {
                        if (!SQLConditions.ContainsKey(key))    //Если ключа в справочнике еще не существует - то добавляем
                        {
                            SQLConditions.Add(key, com.Condition);
                            com.Condition = key;                //Запоминаем ключ для дальнейшего обращения
                        }
                        else
                        {            //Если уже существует - просто перезаписываем
                            SQLConditions[key] = com.Condition;
                        }
                    }
                    else
                    {
                        var sbut = par as ReportParameterEditButton;
                        if (sbut != null)
                        {
                            if (!SQLConditions.ContainsKey(key))//Если ключа в справочнике еще не существует - то добавляем
                            {
                                SQLConditions.Add(key, sbut.Condition);
                                sbut.Condition = key;           //Запоминаем ключ для дальнейшего обращения
                            }
                            else
                            {
                                SQLConditions[key] = sbut.Condition;//Если уже существует - просто перезаписываем
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Takes the lock on SQLConditions around extraction; an empty parameter list skips
            /// both.
            /// </summary>
            private void SaveParameterConditions(int reportID, ReportParameters parameters)
            {
                // Если есть параметры - то попытаемся извлечь из них данные для параметризррованного SQL
                if (parameters.Count != 0)
                {
                    lock (SQLConditions)
                    {
                        ExtractSQLParameters(reportID, parameters);
                    }
                }
            }

            /// <summary>
            /// Returns the cached condition for the report parameter, or an empty string when none
            /// was cached, which GetParameterValuesList treats as no WHERE clause.
            /// </summary>
            private string GetSqlCondition(int reportID, int paramNum)
            {
                string key = string.Format("{0}{1}", reportID, paramNum);
                lock (SQLConditions)
                {
                    if (!SQLConditions.ContainsKey(key))
                    {
                        return string.Empty;
                    }
                    return SQLConditions[key];
                }
            }

            /// <summary>
            /// Same helper as in the outer class, used by the report queries in this nested class.
            /// </summary>
            private static IDbCommand CreateTransactionCommand(ConnectionHolder holder, string commandText)
            {
                IDbCommand command = holder.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = commandText;
                return command;
            }

            /// <summary>
            /// Runs the command and serializes the one-table DataSet through
            /// DataSerializer.SerializeDataSet.
            /// </summary>
            private static string ExecuteAndSerialize(IDbCommand command)
            {
                DataSet result = ExecuteCommand(command);                
                return DataSerializer.SerializeDataSet(result, true);
            }

            // ошибка подключения к БД после запроса \ отчета
            private static DataSet ExecuteCommand(IDbCommand command)
            {   
                // Always creates exactly one table and loads all reader rows into it.
                DataSet result = new DataSet();                                
                DataTable resultTable = result.Tables.Add();
                try
                {
                    IDataReader dataReader = command.ExecuteReader();
                    resultTable.Load(dataReader);
                }
                finally
                {
                    // The connection is closed only for a command without a transaction, even when
                    // reading failed; a transaction's connection is left open.
                    if (command.Transaction == null)
                    {
                        command.Connection.Close();
                    }
                }                
                // AcceptChanges marks the loaded rows as unchanged before the DataSet is returned.
                result.AcceptChanges();

                return result;
            }
            #endregion

            /// <summary>
            /// Disposes the FR manager once and clears the field, so a second call does nothing;
            /// failures are logged, not thrown.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    if (_reportManagerFR != null)
                    {
                        _reportManagerFR.Dispose();
                        _reportManagerFR = null;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Ошибка при освобождении сервера построения отчетов.", ex);
                }                
            }
            
        }
        #endregion       

        /// <summary>
        /// Forwards every IFilterManager call to Actual, which the DataManager constructor assigns
        /// after the real FilterManager exists. Its Dispose does nothing; the real manager is
        /// disposed by Shutdown.
        /// </summary>
        private sealed class FilterManagerProxy : IFilterManager, IDisposable
        {
            private IFilterManager _filter;

            public IFilterManager Actual
            {
                get { return _filter; }
                set { _filter = value; }
            }

            public void Dispose()
            {
            }

            public IConstraint TranslateFilterConstraint(IFilterConstraint constraint, IServerEntity entity)
            {
                return Actual.TranslateFilterConstraint(constraint, entity);
            }

            public string MakeFilterSql(IFilterConstraint constraint, IReadQuery query, long userID, IParameterAllocator allocator, IValueWrapper wrapper, IMacroProviderEx attributeMacros, IUnicodeHelper unicodeHelper, IFullTextSearchProvider fullTextSearch, out IConstraint additionalConstraint)
            {
                return Actual.MakeFilterSql(constraint, query, userID, allocator, wrapper, attributeMacros, unicodeHelper, fullTextSearch, out additionalConstraint);
            }

            public IFilter FindFilter(long filterID, bool isDatabaseID)
            {
                return Actual.FindFilter(filterID, isDatabaseID);
            }

            public bool VerifyFilter(IFilter filter, IReadQuery query, IEntity entity)
            {
                return Actual.VerifyFilter(filter, query, entity);
            }

            public void RemoveFilterFromCache(long filterID)
            {
                Actual.RemoveFilterFromCache(filterID);
            }
        }

        /// <summary>
        /// Wraps a database scope from TransactionManager.CreateDatabaseScope. The transaction
        /// constructor chains to the parameterless one, so both build the scope the same way and
        /// the argument is not stored. Disposing the holder disposes the scope.
        /// </summary>
        private sealed class ConnectionHolder : IDatabaseConnectionScope, IDisposable
        {
            private IDatabaseConnectionScope scope;

            public ConnectionHolder(ITransactionEntry transaction)
                : this()
            {
            }

            public ConnectionHolder()
            {
                scope = TransactionManager.CreateDatabaseScope();
            }

            public IDbConnection Connection
            {
                get { return scope.Connection; }
            }

            public IDbCommand CreateCommand()
            {
                return scope.CreateCommand();
            }

            public void Dispose()
            {
                scope.Dispose();
            }
        }

        /// <summary>
        /// Moves a document to the archive with LDF_MOVEDOCTOARCHIVE30 and returns the result
        /// widened to decimal; a null result throws and execution errors propagate.
        /// </summary>
        public decimal MoveDocumentToArchive(decimal sessionID, decimal documentID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_MOVEDOCTOARCHIVE30");
                DataBaseConnection.Provider.CreateParameter(command, "pDocumentID", DataTypes.Int, documentID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (result.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_MOVEDOCTOARCHIVE30");
                }
                return GetLongResult(result.Value);
            }
        }

        /// <summary>
        /// Counterpart of MoveDocumentToArchive using LDF_RESTOREDOCFROMARCHIVE30, returning long
        /// with the same null handling.
        /// </summary>
        public long RestoreDocumentFromArchive(long sessionID, long documentID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_RESTOREDOCFROMARCHIVE30");
                DataBaseConnection.Provider.CreateParameter(command, "pDocumentID", DataTypes.Int, documentID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (result.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_RESTOREDOCFROMARCHIVE30");
                }
                return GetLongResult(result.Value);
            }
        }

        /// <summary>
        /// Sends the document ID, journal ID, registration number and sequence number to
        /// LDF_MOVEDOCUMENT; a null result throws ServerException.
        /// </summary>
        public long MoveDocument(long documentID, long journalID, string regNumber, int seqNumber, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_MOVEDOCUMENT");
                DataBaseConnection.Provider.CreateParameter(command, "pDocID", DataTypes.Int, documentID);
                DataBaseConnection.Provider.CreateParameter(command, "pJournalID", DataTypes.Int, journalID);
                DataBaseConnection.Provider.CreateParameter(command, "pDocN", DataTypes.String, regNumber);
                DataBaseConnection.Provider.CreateParameter(command, "pN", DataTypes.Int, seqNumber);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (result.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_MOVEDOCUMENT");
                }
                return GetLongResult(result.Value);

            }
        }

        /// <summary>
        /// Writes an operation log entry through LDF_SaveOperToLog. Nullable arguments are passed
        /// as they are, and the operation name is resolved to its type ID first.
        /// </summary>
        public long SaveOperToLog(long sessionID, long? operID, int stateID, string operTypeName, long? objectID,
            int? error, string text, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_SaveOperToLog");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, operID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, OperationTypes.GetOperTypeID(operTypeName));
                DataBaseConnection.Provider.CreateParameter(command, "pStateID", DataTypes.Int, stateID);
                DataBaseConnection.Provider.CreateParameter(command, "pError", DataTypes.Int, error);
                DataBaseConnection.Provider.CreateParameter(command, "pText", DataTypes.String, text);
                DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, objectID);

                var result = DataBaseConnection.Provider.CreateResultParameter(command); 

                DataBaseConnection.ExecuteScalar(command);

                return GetLongResult(result.Value);
            }    
        }

        /// <summary>
        /// Deletes the owner's rows in the hidden folder of LDMAILFOLDERCONTENT whose MailID also
        /// appears in the root folder for the same owner. Values are bound as parameters V0 to V2,
        /// with V1 used twice.
        /// </summary>
        public void DeleteObsoleteHiddenLinks(long rootFolderID, decimal userID, long hiddenFolderID)
        {
            using (ConnectionHolder connection = new ConnectionHolder())
            {
                IDbCommand command = CreateTransactionCommand(connection, null);
                command.CommandType = CommandType.Text;
                var p1 = DataBaseConnection.Provider.CreateParameterEx(command, "V0", DataTypes.Int, hiddenFolderID);
                var p2 = DataBaseConnection.Provider.CreateParameterEx(command, "V1", DataTypes.Int, userID);
                var p3 = DataBaseConnection.Provider.CreateParameterEx(command, "V2", DataTypes.Int, rootFolderID);
                command.CommandText = string.Format(@"DELETE FROM DBO.LDMAILFOLDERCONTENT WHERE ""FolderID"" = {0} AND ""OwnerID"" = {1} AND ""MailID"" IN (SELECT ""MailID"" FROM DBO.LDMAILFOLDERCONTENT WHERE ""FolderID"" = {2} AND ""OwnerID"" = {1})", p1.ParameterSqlName, p2.ParameterSqlName, p3.ParameterSqlName);
                DataBaseConnection.ExecuteScalar(command);
            }
        }

        public void RemoveFilterFromCache(long filterID)
        {
            FilterManager.RemoveFilterFromCache(filterID);
        }

        /// <summary>
        /// Looks the filter up by database ID. A missing filter is logged and gives false;
        /// otherwise the filter manager's own verification decides.
        /// </summary>
        public bool VerifyFilter(long filterID, IReadQuery query, IEntity entity)
        {
            var filter = FilterManager.FindFilter(filterID, true);
            if (filter == null)
            {
                log.WarnFormat("VerifyFilter. Фильтр не найден: ID={0}", filterID);
                return false;
            }
            return FilterManager.VerifyFilter(filter, query, entity);
        }

        /// <summary>
        /// Deletes a version row through LDF_DeleteVersion, where 0 means success, and only then
        /// removes the file body from the document server. A failure there is logged and swallowed,
        /// so the method still returns 0; a non-zero code skips the server call and is returned as
        /// is.
        /// </summary>
        public int DeleteFileVersion(long documentID, long versionID, long dsVersionID, long userID, ITransactionEntry transaction)
        {
            int error;
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_DeleteVersion");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, versionID);
                var result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                // The connection scope is disposed before the document server is contacted.
                error = (int)GetLongResult(result.Value);//0-успешно
            }
            if (error == 0)
            {
                try
                {
                    DocumentServerWrapper.DeleteFileBody(this, documentID, dsVersionID, userID);
                }
                catch (Exception)
                {
                    log.WarnFormat("DeleteFileVersion. Ошибка при удалении файла с сервера документов. Удаление из БД продолжиться. docID={0}, verID={1}, dsVerID={2}", documentID, versionID, dsVersionID);
                }
            }
            return error;
        }

        /// <summary>
        /// Creates or updates a visa item through LDF_NEVISAITEM. Each optional numeric argument
        /// equal to -1 is sent as NULL, as is a null or empty OperTypeName; other names are mapped
        /// to their type IDs. A null result throws, and the result is returned as decimal.
        /// </summary>
        public decimal NeVisaItem(decimal ID, decimal sessionID, decimal DocID, decimal UserID, decimal OperID, 
            decimal SubOperID, string OperTypeName, decimal MailID, int StateID, string Notes, string Comments, int ordNum,
            ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_NEVISAITEM");
                if (ID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, ID);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                if (DocID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pDocID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pDocID", DataTypes.Int, DocID);
                }
                if (UserID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pUserID", DataTypes.Int, UserID);
                }
                if (OperID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOperationID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOperationID", DataTypes.Int, OperID);
                }
                if (SubOperID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pSubstOperID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pSubstOperID", DataTypes.Int, SubOperID);
                }
                if (string.IsNullOrEmpty(OperTypeName))
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, OperationTypes.GetOperTypeID(OperTypeName));
                }
                if (MailID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailID", DataTypes.Int, MailID);
                }
                if (StateID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pStateID", DataTypes.Int, DBNull.Value );
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pStateID", DataTypes.Int, StateID);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pNotes", DataTypes.String, Notes);
                DataBaseConnection.Provider.CreateParameter(command, "pComments", DataTypes.String, Comments);
                if (ordNum == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOrdNum", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOrdNum", DataTypes.Int, ordNum);
                }
                
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (result.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_NEVISAITEM");
                }
                return GetLongResult(result.Value);
            }
        }

        /// <summary>
        /// Same -1-to-NULL mapping as NeVisaItem, here for LDF_NEWOPERATIONEX and including Error;
        /// Text is always sent as given.
        /// </summary>
        public decimal NewOperationEx(decimal ID, decimal sessionID, string OperTypeName, int StateID, int Error, string Text, 
            decimal MemberID, decimal ObjectID, decimal MailID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_NEWOPERATIONEX");
                if (ID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, ID);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                if (string.IsNullOrEmpty(OperTypeName))
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pOperTypeID", DataTypes.Int, OperationTypes.GetOperTypeID(OperTypeName));
                }
                if (StateID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pStateID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pStateID", DataTypes.Int, StateID);
                }
                if (Error == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pERROR", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pERROR", DataTypes.Int, Error);
                }
                DataBaseConnection.Provider.CreateParameter(command, "pText", DataTypes.String, Text);
                if (MemberID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMemberID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMemberID", DataTypes.Int, MemberID);
                }

                if (ObjectID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pObjectID", DataTypes.Int, ObjectID);
                }
                if (MailID == -1)
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailID", DataTypes.Int, DBNull.Value);
                }
                else
                {
                    DataBaseConnection.Provider.CreateParameter(command, "pMailID", DataTypes.Int, MailID);
                }
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                if (result.Value == null)
                {
                    throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_NEWOPERATIONEX");
                }

                return GetLongResult(result.Value);
            }
        }

        /// <summary>
        /// Deletes a document through LDF_DELETEERC; a null or negative result gives false, and
        /// execution errors propagate.
        /// </summary>
        public bool DeleteDocument(decimal documentID, decimal sessionID, ITransactionEntry transaction)
        {
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                IDbCommand command = CreateTransactionCommand(connection, "LDF_DELETEERC");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, documentID);
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);

                return (result.Value == null || GetLongResult(result.Value) < 0) ? false : true;
            }
        }

        /// <summary>
        /// Создает связку документов
        /// </summary>
        /// <param name="sessionID">ID сессии</param>
        /// <param name="parentID">ID родительского документа</param>
        /// <param name="childID">ID дочернего документа</param>
        /// <param name="sheafTypeID">ID типа связки</param>
        /// <param name="comment">комментарий</param>
        /// <param name="transaction">Транзакция</param>
        /// <returns>Код ошибки</returns>
        public int CreateDocumentSheaf(decimal sessionID, decimal parentID, decimal childID, decimal sheafTypeID, string comment, ITransactionEntry transaction)
        {
            // pID is always NULL, so each call asks the procedure for a new link. The result goes
            // from long to decimal to int and is returned as an error code.
            using (ConnectionHolder connection = new ConnectionHolder(transaction))
            {
                
                IDbCommand command = CreateTransactionCommand(connection, "LDF_NESheaf");
                DataBaseConnection.Provider.CreateParameter(command, "pID", DataTypes.Int, DBNull.Value); 
                DataBaseConnection.Provider.CreateParameter(command, "pSessionID", DataTypes.Int, sessionID);
                DataBaseConnection.Provider.CreateParameter(command, "pSheafTypeID", DataTypes.Int, sheafTypeID);
                DataBaseConnection.Provider.CreateParameter(command, "pChildID", DataTypes.Int, childID);
                DataBaseConnection.Provider.CreateParameter(command, "pParentID", DataTypes.Int, parentID);
                DataBaseConnection.Provider.CreateParameter(command, "pComments", DataTypes.String, comment);
                IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command);

                DataBaseConnection.ExecuteScalar(command);
                decimal value = (decimal)GetLongResult(result.Value);
                return (int)value;
            }
        }

        /// <summary>
        /// Runs dbo.LDF_ShrinkChangeLog without parameters; any error is logged and not rethrown.
        /// </summary>
        public void ShrinkChangeLog()
        {
            using (ConnectionHolder connection = new ConnectionHolder())
            {
                IDbCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.LDF_ShrinkChangeLog";
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("ShrinkChangeLog: {0}", ex);
                }
            }
        }

        // id  visTime, visTime
        public void UpdateObjectChangeTime(IDictionary<long, DateTime> list)
        {
            // One command with two hand-built parameters is reused for every entry; only the
            // values change per item.
            using (ConnectionHolder connection = new ConnectionHolder())
            {
                IDbCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.LD30UpdateChangeDate";

                IDataParameter idParameter = command.CreateParameter();
                idParameter.ParameterName = "id";
                idParameter.DbType = DbType.Int32;
                command.Parameters.Add(idParameter);

                IDataParameter dateParameter = command.CreateParameter();
                dateParameter.ParameterName = "date";
                dateParameter.DbType = DbType.DateTime;
                command.Parameters.Add(dateParameter);

                foreach (var item in list)
                {
                    // Non-positive IDs are skipped without a call.
                    if (item.Key <= 0)
                    {
                        continue;
                    }
                    idParameter.Value = item.Key;
                    dateParameter.Value = item.Value;

                    // Each entry gets up to 3 attempts. Success breaks out, and after 3 failures
                    // the entry is left as is and the loop moves on to the next one.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("UpdateObjectChangeTime: id={0}, date={1:o}, {2}", item.Key, item.Value, ex);
                        }
                    }
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases owned services in a fixed order. The external subsystem, filter manager and
        /// report manager are each guarded by try/catch, and the first two are set to null. The
        /// cache manager, repository watcher, monitors and plugin manager have no guard, so an
        /// exception from one of them skips the ones after it.
        /// </summary>
        public void Shutdown()
        {
            log.Info("Очистка ресурсов менеджера данных");

            try
            {
                if (_externalDataSubsystem != null)
                {
                    _externalDataSubsystem.Dispose();
                    _externalDataSubsystem = null;
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Ошибка при освобождении внешней подсистемы", ex);
            }

            try
            {
                if (_filterManager != null)
                {
                    _filterManager.Dispose();
                    _filterManager = null;
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Ошибка при очистке фильтров", ex);
            }

            try
            {
                _unionReportManager.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("Ошибка при освобождении сервера построения отчетов.", ex);
            }

            _cacheManager.Dispose();

            repositoryWatcher.Dispose();

            // The health monitor goes before the CPU monitor it was built on, and both go before
            // the performance monitor they received.
            HealthMonitor.Dispose();            
            _cpuMonitor.Dispose();            
            PerformanceMonitor.Dispose();            

            _pluginManager.Dispose();
        }

        /// <summary>
        /// Dispose and Shutdown do the same work.
        /// </summary>
        public void Dispose()
        {
            Shutdown();
        }

        #endregion

        public static FilterData ParseFilterData(DataRow dataRow, DataRow[] paramRows)
        {
            return FilterUtils.ParseFilterData(dataRow, paramRows);
        }

        #region Service initialization

        /// <summary>
        /// Calls Init with this manager only for services that implement IInitializableDataService;
        /// other objects are ignored.
        /// </summary>
        private void InitService(object service)
        {
            IInitializableDataService initializable = service as IInitializableDataService;

            if (initializable != null)
            {
                initializable.Init(this);
            }
        }

        #endregion

        /// <summary>
        /// Moves instructions between folders by calling the INSTRUCTION entity's
        /// UpdateInstructionFolder method once per entry, with the key as instruction ID and the
        /// value as new folder. A null list is logged and ignored. Each entry gets up to 3
        /// attempts, failures are logged with an attempt index starting at 0, and an entry that
        /// fails all three is skipped.
        /// </summary>
        public void UpdateInstructionsTargets(long userID, long folderID, IDictionary<long, long> list)
        {
            if (list == null)
            {
                log.ErrorFormat("UpdateInstructionsTargets: вызов обновления папок для незаданного списка правил. userId={0}", userID);
                return ;
            }
            const string InstructionEntityName = "INSTRUCTION";
            IServerEntity entity = RepositoryManager.CurrentRepository.GetEntity(InstructionEntityName);

            
            // One dictionary serves every call: ID and NewFolderID are overwritten per item, while
            // OwnerID and FolderID stay fixed.
            var parameters = new Dictionary<string, object>()
            {
                {"ID", 0},
                {"OwnerID", userID},
                {"FolderID", folderID},
                {"NewFolderID", 0},
            };
            CallQuery call = new CallQuery(entity.Methods["UpdateInstructionFolder"], parameters);
            foreach (var item in list)
            {
                parameters["ID"] = item.Key;
                parameters["NewFolderID"] = item.Value;

                for (int j = 0; j < 3; j++)
                {
                    try
                    {
                        SimpleDataLoader.CallMethod(this, call);
                        break;
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("UpdateInstructionsTargets (попытка {0}/3): instructionID={1}, folderID={2}, {3}", j, item.Key, item.Value, ex);
                    }                    
                }                
            }
        }

        public IEnumerable<MailRuleData> GetMailRules(long userID)
        {
            var ret = _mailRuleManager.GetMailRules(userID);
            return ret;
        }

        /// <summary>
        /// Sends the IDs as one comma-separated string to LDF_GetInstructionsTree and parses the
        /// comma-separated string it returns, whose result parameter is sized at 4000, into longs.
        /// For input 5 and 7 the procedure receives "5,7". An empty input returns an empty array
        /// without a database call, and a result of a single -1 throws ServerException.
        /// </summary>
        public long[] GetInstructionsTree(long[] instructionIds)
        {
            string s = String.Join(",", instructionIds);
            log.DebugFormat("GetInstructionsTree, вход. ids={0}", s);
            var ret = new long[0];

            if (instructionIds.Length > 0)
            {
                using (ConnectionHolder connection = new ConnectionHolder())
                {
                    IDbCommand command = CreateTransactionCommand(connection, "LDF_GetInstructionsTree");
                    DataBaseConnection.Provider.CreateParameter(command, "pInstructionIDs", DataTypes.String, s);
                    IDataParameter result = DataBaseConnection.Provider.CreateResultParameter(command, DataTypes.String, 4000);

                    DataBaseConnection.ExecuteScalar(command);

                    if (result.Value == null)
                    {
                        throw new ServerException(log, "Хранимая процедура {0} не вернула результат.", "LDF_GetInstructionsTree");
                    }

                    var res = ((string) result.Value).Split(',');
                    ret = new long[res.Length];
                    for (int i = 0; i < res.Length; i++)
                    {
                        // long.Parse throws on any element that is not a number, so a malformed
                        // result fails the whole call.
                        ret[i] = long.Parse(res[i]);
                    }

                    if (ret.Length == 1 && ret[0] == -1)
                    {
                        throw new ServerException(log, "Слишком большое количество итераций. {0}", "LDF_GetInstructionsTree");
                    }
                }
            }

            log.DebugFormat("GetInstructionsTree, выход. res={0}", String.Join(",", ret));
            return ret;
        }
    }
}
