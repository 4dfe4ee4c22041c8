/*
 * Runs server data requests against a relational database. ProcessRequest dispatches on the
 * request's action string to read, count, create, update, delete or stored-procedure handlers.
 * Each handler builds its SQL through the configured data provider's SQL builder, runs it in a
 * TransactionManager connection scope, and reports results or completion to an IServerDataReceiver
 * keyed by the request ID. Static state holds the provider, timeouts, pool options and portion
 * sizing; the type initializer loads it once from application settings, and all instances share
 * it. Instances carry only the filter, full-text and rights providers that are passed on to the
 * SQL builders. Reads stream rows into an IDataTableWriter in growing chunks, with the column
 * layout derived from the query attributes and the client version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataProvider.Interface;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.DataLayer.Transactions;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;
using log4net;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Implements IDataSource. Instance members only route work and pass the three injected
    /// providers into SQL building. Connections, provider, settings and loggers are static and
    /// shared, so creating many instances costs nothing beyond three references each.
    /// </summary>
    sealed class DataBaseConnection : IDataSource
    {
        private const string RawData = "System.Byte[]";

        /// <summary>
        /// General diagnostic log. LogErrorDbCommand writes full command dumps for failed
        /// statements here, along with long-query warnings.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Log for SQL text and parameter values. LogDebugDbCommand writes to it only when its
        /// debug level is enabled, so parameter formatting costs nothing otherwise. Execution
        /// errors are written here at error level regardless.
        /// </summary>
        private static readonly ILog sqlLog = LogManager.GetLogger("TalbeVia.SQL");

        /// <summary>
        /// Per-request progress log. Messages carry the request ID through generation, execution,
        /// success or cancellation, so one request can be followed across the handlers.
        /// </summary>
        private static readonly ILog srLog = LogManager.GetLogger("TalbeVia.ServerRequests");

        /// <summary>
        /// Assigned once by the static constructor from the DataProviderType setting. Every SQL
        /// builder, connection, value read, result-parameter lookup and exception translation in
        /// this class goes through it. If creation yields null, the type initializer throws and the
        /// class cannot be used at all.
        /// </summary>
        public static IDataProvider Provider { get; private set; }

        /// <summary>
        /// Number of rows in the first chunk ReadData sends when the receiver reported no positive
        /// count. Comes from setting PortionSize, default 100.
        /// </summary>
        private static readonly int PortionSize;

        /// <summary>
        /// Factor applied to the chunk size after each successful flush in a non-paged read. With
        /// the defaults 100 and 4, chunks are 100, 400, 1600, 6400 rows and so on.
        /// </summary>
        private static readonly int PortionMultiplier;

        /// <summary>
        /// Cache for Database. It stays empty until the first successful read of the setting.
        /// </summary>
        private static string _database;

        /// <summary>
        /// Database name read lazily from setting Database and cached. An empty value counts as
        /// missing, and since nothing is cached in that case, every access throws a LoggedException
        /// until the setting is supplied.
        /// </summary>
        internal static string Database
        {
            get
            {
                if (string.IsNullOrEmpty(_database))
                {
                    _database = AppSettingsHelper.GetAppSettingsString("Database", null);
                    if (String.IsNullOrEmpty(_database))
                    {
                        throw new LoggedException("В конфигурационном файле не указана база данных", log);
                    }
                }
                return _database;
            }
        }

        /// <summary>
        /// Provider's SQL dialect name. The static constructor reads it in its final log line,
        /// after Provider has been assigned.
        /// </summary>
        internal static string SqlType
        {
            get { return Provider.SqlType; }
        }

        /// <summary>
        /// Cache for ServerLogin; an empty value means not yet loaded.
        /// </summary>
        private static string _serverLogin;

        /// <summary>
        /// Service-account login used by the parameterless CreateConnection. It is loaded and
        /// cached like Database and throws the same way while the setting is missing or empty.
        /// </summary>
        internal static string ServerLogin
        {
            get
            {
                if (string.IsNullOrEmpty(_serverLogin))
                {
                    _serverLogin = AppSettingsHelper.GetAppSettingsString("ServerLogin", null);
                    if (string.IsNullOrEmpty(_serverLogin))
                    {
                        throw new LoggedException("В конфигурационном файле не указан логин соединения с БД", log);
                    }
                }
                return _serverLogin;
            }
        }

        /// <summary>
        /// Cache for ServerPassword; an empty value means not yet loaded.
        /// </summary>
        private static string _serverPassword;

        /// <summary>
        /// Service-account password paired with ServerLogin, loaded lazily and cached. A missing or
        /// empty setting throws on each access.
        /// </summary>
        internal static string ServerPassword
        {
            get
            {
                if (string.IsNullOrEmpty(_serverPassword))
                {
                    _serverPassword = AppSettingsHelper.GetAppSettingsString("ServerPassword", null);
                    if (string.IsNullOrEmpty(_serverPassword))
                    {
                        throw new LoggedException("В конфигурационном файле не указан пароль соединения с БД", log);
                    }
                }
                return _serverPassword;
            }
        }

        /// <summary>
        /// Both timeouts are stored in whole seconds because IDbCommand.CommandTimeout is expressed
        /// in seconds.
        /// </summary>
        private static int _readTimeout;
        private static int _sqlTimeout;

        /// <summary>
        /// Public general SQL timeout in seconds. Within this class only the startup log line reads
        /// it; count and read commands use SqlReadTimeout.
        /// </summary>
        public static int SqlTimeout
        {
            get
            {
                return _sqlTimeout;
            }
        }

        /// <summary>
        /// Timeout in seconds applied to the count and read commands built by ReadCount and
        /// ReadData.
        /// </summary>
        public static int SqlReadTimeout
        {
            get
            {
                return _readTimeout;
            }
        }

        /// <summary>
        /// Runs once before first use of the class. Timeouts, threshold and pool options are set
        /// first, then the provider, then portion sizes. The closing log line reads Pool and
        /// SqlType, so it must come after both are assigned. Any exception here, including a null
        /// provider, makes every later use of the class throw TypeInitializationException.
        /// </summary>
        static DataBaseConnection()
        {

            // The TimeSpan is truncated to whole seconds by the int cast: a configured 00:01:30.7
            // gives 90.
            TimeSpan sqlReadTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("SqlReadTimeout", TimeSpan.FromSeconds(60));
            _readTimeout = (int) sqlReadTimeout.TotalSeconds;

            TimeSpan sqlTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("SqlTimeout", TimeSpan.FromSeconds(60));
            _sqlTimeout = (int) sqlTimeout.TotalSeconds;

            // Threshold above which LogLongQuery warns; default 60 seconds.
            longQueryThreshold = AppSettingsHelper.GetAppSettingsTimeSpan("LongQueryThreshold", TimeSpan.FromSeconds(60));

            // Decides whether the service-account connection uses Windows authentication instead
            // of ServerLogin and ServerPassword; default false.
            _windowsAuthentication = AppSettingsHelper.GetAppSettingsBool("ServerWindowsAuthentication", false);

            // Options for service-account connections, exposed as Pool. Pool sizes come from
            // settings with defaults of 1000 maximum and 50 minimum.
            _poolConnectionOptions = new CreateConnectionOptions(false,
                AppSettingsHelper.GetAppSettingsInt("SqlConnectionPoolSize", 1000),
                AppSettingsHelper.GetAppSettingsInt("SqlConnectionPoolMinSize", 50));

            // Options exposed as Once for per-user connections opened with explicit credentials.
            // Both pool sizes are zero.
            _adhocConnectionOptions = new CreateConnectionOptions(true, 0, 0);

            // The provider type is named in settings and instantiated from it. The null check
            // below turns a failed creation into an ApplicationException logged through log.
            Provider = AppSettingsHelper.CreateInstanceFromSettings<IDataProvider>("DataProviderType");

            if (Provider == null)
            {
                throw new LoggedException(log, "Провайдер данных не создан", typeof(ApplicationException));
            }

            // PortionSize and PortionMultiplier are readonly and set only here, so changes need a
            // restart.
            PortionSize = AppSettingsHelper.GetAppSettingsInt("PortionSize", 100);
            log.DebugFormat("Максимальное количество записей в порции данных: {0}", PortionSize);
            PortionMultiplier = AppSettingsHelper.GetAppSettingsInt("PortionMultiplier", 4);
            log.DebugFormat("Коэфицент роста числа записей в порции {0}", PortionMultiplier);

            // Startup summary of pool sizes, timeouts and dialect. Timeouts are converted back to
            // TimeSpan for readable output.
            log.InfoFormat("SqlType={4}. Max pool size: {0}, min pool size: {1}. Read timeout: {2}, other sql timeout {3}", Pool.MaxPoolSize, Pool.MinPoolSize, TimeSpan.FromSeconds(SqlReadTimeout), TimeSpan.FromSeconds(SqlTimeout), SqlType);
        }

        #region Constructor and DataBase operations

        /// <summary>
        /// Filter manager passed unchanged into every SQL builder this instance creates. It is not
        /// null-checked here.
        /// </summary>
        private IFilterManager _filterManager;

        /// <summary>
        /// Full-text search provider handed to the SQL builders alongside the filter manager.
        /// </summary>
        private IFullTextSearchProvider _fullTextSearchProvider;

        /// <summary>
        /// Rights provider handed to the SQL builders so generated SQL can take operation rights
        /// into account.
        /// </summary>
        private IOperationRightProvider _operationRightProvider;

        /// <summary>
        /// Stores the three collaborators only; no connection or database work happens at
        /// construction.
        /// </summary>
        public DataBaseConnection(IFilterManager filterManager, IFullTextSearchProvider fullTextSearchProvider, IOperationRightProvider operationRightProvider)
        {
            _filterManager = filterManager;
            _fullTextSearchProvider = fullTextSearchProvider;
            _operationRightProvider = operationRightProvider;
        }

        /// <summary>
        /// The entry must also implement ITransactional, otherwise the cast throws
        /// InvalidCastException before anything is committed.
        /// </summary>
        public void CommitTransaction(ITransactionEntry transaction)
        {
            ((ITransactional)transaction).Complete();
        }

        /// <summary>
        /// Same cast requirement as CommitTransaction; an entry without ITransactional throws
        /// InvalidCastException.
        /// </summary>
        public void RollbackTransaction(ITransactionEntry transaction)
        {
            ((ITransactional)transaction).Rollback();
        }

        /// <summary>
        /// The transaction argument is not read. The handlers obtain their connections from
        /// TransactionManager.CreateDatabaseScope instead.
        /// </summary>
        public void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            ProcessRequest(request, receiver, requestID);
        }

        /// <summary>
        /// Entry point for one request. It validates inputs, dispatches on request.Action, and
        /// always reports completion to the receiver in the finally block.
        /// </summary>
        public void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            if (request == null || receiver == null)
                throw new LoggedException(@"Переданы неверные сслыки на запрос или получатель данных!", log);

            if (request.Query == null)
                throw new LoggedException(@"Не указан запрос!", log);

            // A query that only wants its command built is diverted before the try block. This
            // finally is therefore skipped on that path, and ExtractCommandOnly reports completion
            // itself.
            IQueryInternal internalQuery = request.Query as IQueryInternal;
            if (internalQuery != null && internalQuery.OnlyBuildCommand)
            {
                ExtractCommandOnly(request, receiver, requestID, internalQuery);
                return;
            }

            try
            {
                // Action names match exactly and case-sensitively. For example, "read" falls to
                // the default branch and throws ServerException.
                switch (request.Action)
                {
                    case "READ":
                        // READ and COUNT require an IReadQuery, and CREATE and UPDATE an
                        // IWriteQuery. DELETE accepts either IWriteQuery or IDeleteQuery. A
                        // mismatch throws before any SQL is built.
                        if (!(request.Query is IReadQuery))
                            throw new LoggedException("Неподдерживаемый тип запроса '" + request.Query.GetType().FullName + "'", log);
                        Read(request, receiver, requestID);
                        break;
                    case "COUNT":
                        if (!(request.Query is IReadQuery))
                            throw new LoggedException("Неподдерживаемый тип запроса '" + request.Query.GetType().FullName + "'", log);
                        ReadCount(request, receiver, requestID);
                        break;
                    case "CREATE":
                        if (!(request.Query is IWriteQuery))
                            throw new LoggedException("Неподдерживаемый тип запроса '" + request.Query.GetType().FullName + "'", log);
                        CreateData(request, receiver, requestID);
                        break;
                    case "DELETE":
                        if (!(request.Query is IWriteQuery || request.Query is IDeleteQuery))
                            throw new LoggedException("Неподдерживаемый тип запроса '" + request.Query.GetType().FullName + "'", log);
                        DeleteData(request, receiver, requestID);
                        break;
                    case "UPDATE":
                        if (!(request.Query is IWriteQuery))
                            throw new LoggedException("Неподдерживаемый тип запроса '" + request.Query.GetType().FullName + "'", log);
                        UpdateData(request, receiver, requestID);
                        break;
                    // CALL and CALLLIST are not type-checked here. CallMethod casts the query to
                    // CallQuery inside its own try, so a wrong type ends up as a ServerException
                    // from there.
                    case "CALL":
                        CallMethod(request, receiver, requestID);
                        break;
                    case "CALLLIST":
                        CallListMethod(request, receiver, requestID);
                        break;
                    default:
                        throw new ServerException(log, "Неизвестный тип действия `{0}`", request.Action);
                }
            }
            finally
            {
                // Completion is signalled after success and after failure alike, so the receiver
                // always learns the request ended. Any exception still propagates to the caller.
                receiver.Completed(requestID);
                log.Debug("Метод ProcessRequest(DataRequest, IServerDataReceiver, long), выход");
            }
        }

        /// <summary>
        /// Connection for the service account. Credentials come from the lazily loaded settings,
        /// and the Pool options are used.
        /// </summary>
        internal static IDbConnection CreateConnection()
        {
            return Provider.CreateConnection(Database, ServerLogin, ServerPassword, _windowsAuthentication, Pool);
        }

        /// <summary>
        /// Connection for explicit user credentials against the configured database. It uses the
        /// Once options instead of Pool.
        /// </summary>
        internal static IDbConnection CreateConnection(string login, string password, bool windowsAuthentication)
        {
            return Provider.CreateConnection(Database, login, password, windowsAuthentication, Once);
        }

        /// <summary>
        /// The login is normalised by the provider before the change, so callers may pass it in
        /// whatever form AdjustLogin accepts.
        /// </summary>
        internal static bool ChangeUserPassword(string login, string password, string newPassword)
        {
            login = Provider.AdjustLogin(login);
            return Provider.ChangeUserPassword(Database, login, password, newPassword);
        }

        #endregion

        #region Data operations

        /// <summary>
        /// Reads one table for the request. An optional count pass comes first and may size the
        /// first chunk or the page; ReadData then streams rows into a writer the receiver supplies.
        /// </summary>
        private void Read(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод Read(DbTransactionEntry, DataRequest, IServerDataReceiver), вход");
            IReadQuery query = (IReadQuery)request.Query;
            int count = 0;
            // This one name is both the table name reported with the count and the target table
            // the rows are written to.
            string tableName = request.DataTableName;
            //Порядок выполнения: сначала считаем количество, потом получаем сами данные
            //Делаем так, потому что нужно сообщать клиенту количество обрабатываемых записей для отображения в UI
            if (query.CalculateCount)
                count = ReadCount(_filterManager, _fullTextSearchProvider, _operationRightProvider, request, tableName, receiver, requestID);

            // A negative count from the receiver means no data is read and the receiver is not
            // given a table. A count of 0, meaning no count was taken or nothing matched, makes
            // the first portion PortionSize rows.
            if (count >= 0)
            {
                // Example: the count pass returns 250 without paging, so ReadData's first chunk is
                // flushed after 250 rows and the next after 1000.
                if (count == 0)
                {
                    count = PortionSize;
                }
                else if (query.HasPagingSettings)
                {
                    // ReadData takes query.Count as its page size when paging. After this line,
                    // the page limit equals the count returned by the receiver.
                    query.Count = count;
                }

                // The writer is obtained before the cache check. The finally below therefore
                // signals completion even when the cached table means no SQL runs.
                IDataWriter dataWriter = receiver.GetDataWriter(requestID);
                try
                {
                    DataSet cachedData = request.dataSet;
                    // If the request's cached DataSet already holds the table, nothing is queried
                    // and the receiver gets only completion.
                    if (cachedData == null || !cachedData.Tables.Contains(tableName))
                    {
                        // Maps the reader's default table name "Table" to tableName. No column
                        // mappings are added, so GetIndexMapping looks reader column names up in
                        // the target table unchanged.
                        DataTableMappingCollection tableMappings = new DataTableMappingCollection();
                        tableMappings.Add("Table", tableName);
                        try
                        {
                            IDataTableWriter dataTableWriter = null;
                            // Without a cached DataSet the writer creates a fresh table; with one
                            // it attaches to the DataSet so rows land beside its other tables.
                            if (cachedData == null)
                                dataTableWriter = dataWriter.GetTableWriter(tableName);
                            else
                                dataTableWriter = dataWriter.AttachToTable(cachedData, tableName);
                            // count is passed as the initial portion size. It is either
                            // PortionSize or the positive count from the receiver.
                            ReadData(request, dataTableWriter, tableMappings, requestID, count);
                        }
                        catch (LoggedException exc)
                        {
                            // A LoggedException has already been logged where it was created, so
                            // only a short line is added to log before rethrowing.
                            sqlLog.Error("Ошибка при чтении данных: ", exc);
                            log.Error("Read: Ошибка при чтении данных, rethrow");
                            throw;
                        }
                        catch (Exception exc)
                        {
                            // Any other exception is logged in full to both log and sqlLog, then
                            // rethrown unchanged.
                            sqlLog.Error("Ошибка при чтении данных: ", exc);
                            log.Error("Ошибка при чтении данных: ", exc);
                            throw;
                        }
                    }
                }
                finally
                {
                    // Reports completion to the receiver whether the read succeeded, threw, or was
                    // skipped because of the cache.
                    receiver.Completed(requestID);
                }
            }

            log.Debug("Метод Read(DbTransactionEntry, DataRequest, IServerDataReceiver), выход");
        }

        /// <summary>
        /// Handler for COUNT. It discards the value returned by the static overload; the receiver
        /// has already been given the count through TakeCount.
        /// </summary>
        private void ReadCount(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод ReadCount( DataRequest, IServerDataReceiver), вход");
            string tableName = request.DataTableName;

            ReadCount(_filterManager, _fullTextSearchProvider, _operationRightProvider, request, tableName, receiver, requestID);

            log.Debug("Метод ReadCount( DataRequest, IServerDataReceiver), выход");
        }

        /// <summary>
        /// Runs the count SQL in its own connection scope and returns what receiver.TakeCount
        /// answers. Read treats that answer as the portion or page size, or skips reading when it
        /// is negative.
        /// </summary>
        private static int ReadCount(IFilterManager filterManager,
                                    IFullTextSearchProvider fullTextSearchProvider,
                                    IOperationRightProvider operationRightProvider,
                                    DataRequest request,
                                    string tableName,
                                    IServerDataReceiver receiver,
                                    long requestID)
        {
            // The connection and command come from a TransactionManager scope, which the using
            // block disposes even when the count fails.
            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand selectCommand = connScope.CreateCommand();
                selectCommand.CommandTimeout = SqlReadTimeout;

                int count;
                try
                {
                    srLog.DebugFormat("ReadCount, запрос {0} отправлен на генерацию", requestID);
                    BuildReadCountCommand(request, selectCommand, filterManager, fullTextSearchProvider, operationRightProvider);                    
                    sqlLog.Debug("ReadCount, запрос:");
                    LogDebugDbCommand(selectCommand);
                    srLog.DebugFormat("ReadCount, запрос {0} сгенерен и отправлен на выполнение", requestID);
                    DateTime startUtc = DateTime.UtcNow;
                    // Convert.ToInt32 gives 0 for a null scalar. It throws for DBNull or for a
                    // count that is not an Int32 value, for example a 64-bit value above
                    // Int32.MaxValue. Such errors are caught below and wrapped.
                    count = Convert.ToInt32(selectCommand.ExecuteScalar());
                    // Measures only ExecuteScalar, from startUtc to now, against
                    // longQueryThreshold.
                    LogLongQuery(startUtc, selectCommand, "ReadCount");
                    srLog.DebugFormat("ReadCount, запрос {0} успешно выполнен", requestID);
                }
                catch (TalbeVia.Common.Interfaces.Exceptions.ValidationException exc)
                {
                    // Only a warning carrying the message is written here. The full command dump
                    // done for other failures is not written.
                    srLog.WarnFormat("ReadData: запрос {0} отменён из-за возникших ошибок: {1}", requestID, exc.Message);
                    throw;
                }
                catch (Exception exc)
                {
                    sqlLog.ErrorFormat("ReadCount: Ошибка при выполнении запроса\n{0}\n таймаут: {1}, ошибка:\n{2}", selectCommand.CommandText, selectCommand.CommandTimeout, exc);
                    srLog.ErrorFormat("Запрос {0} отменён из-за возникших ошибок: {1}", requestID, exc);
                    LogErrorDbCommand("ReadCount", selectCommand, exc);
                    // A count failure is logged and reported as a ServerException.
                    // Validation errors are still rethrown.
                    throw new ServerException("Ошибка при выполнении запроса", exc, log);
                }

                // The DataSet name is null when the request carries no cached DataSet. The
                // receiver's returned count may differ from the executed one.
                return receiver.TakeCount(requestID, request.dataSet == null ? null : request.dataSet.DataSetName, tableName, count);
            }
        }

        /// <summary>
        /// Executes the read SQL and streams rows into targetTable. It first builds the table
        /// header, maps reader columns to table columns, optionally skips and limits rows for
        /// paging, and flushes chunks whose size grows by PortionMultiplier.
        /// </summary>
        private void ReadData(DataRequest request, IDataTableWriter targetTable, ITableMappingCollection tableMappings, long requestID, int portionSize)
        {
            // The as-cast yields null for a non-read query; that case is logged and nothing is
            // written to the table.
            IReadQuery query = request.Query as IReadQuery;
            if (query == null)
            {
                log.Error("ReadData. Не удалось получить запрос");
                return;
            }

            //если самый первый джоин равен null, то это значит, что запрашивается 
            //список, который не определен для данного репозитория
            if (query.Entity.RootJoin == null)
                return;

            // Own connection scope for the reader. It is separate from the scope used by the count
            // pass in Read.
            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand selectCommand = connScope.CreateCommand();
                selectCommand.CommandTimeout = SqlReadTimeout;
                // Stays null until ExecuteReader succeeds, so the outer finally disposes only a
                // reader that was actually opened.
                IDataReader dataReader = null;
                try
                {
                    DateTime startUtc;
                    try
                    {
                        srLog.DebugFormat("ReadData, запрос {0} отправлен на генерацию", requestID);
                        BuildReadCommand(request, selectCommand, _filterManager, _fullTextSearchProvider, _operationRightProvider);
                        LogDebugDbCommand(selectCommand);
                        srLog.DebugFormat("ReadData, запрос {0} сгенерен и отправлен на выполнение. paging={1}, portionSize={2}", requestID, query.HasPagingSettings, portionSize);
                        startUtc = DateTime.UtcNow;
                        // startUtc is taken just before ExecuteReader, and LogLongQuery runs after
                        // the read loop, so the measured time includes streaming every row to the
                        // writer.
                        dataReader = selectCommand.ExecuteReader();
                        srLog.DebugFormat("ReadData, запрос {0} успешно выполнен. paging={1}, portionSize={2}", requestID, query.HasPagingSettings, portionSize);
                    }
                    catch (TalbeVia.Common.Interfaces.Exceptions.ValidationException exc)
                    {
                        srLog.WarnFormat("ReadData: запрос {0} отменён из-за возникших ошибок: {1}", requestID, exc.Message);
                        throw;
                    }
                    catch (Exception exc)
                    {
                        LogErrorDbCommand("ReadData", selectCommand, exc);
                        srLog.ErrorFormat("ReadData: запрос {0} отменён из-за возникших ошибок: {1}", requestID, exc);
                        throw new ServerException("Ошибка при выполнении запроса", exc, log);
                    }

                    // The collection is read through IList and its first entry taken. With the
                    // collection built in Read, that entry is the "Table" mapping.
                    ITableMapping dataMapping = null;
                    if (tableMappings != null) 
                        dataMapping = ((IList)tableMappings)[0] as ITableMapping;

                    // Checked after the reader is open; throwing here still leaves the reader to
                    // the outer finally for disposal.
                    if (targetTable == null)
                        throw new LoggedException("В схеме данных не найдена таблица", log);

                    // Columns come from the query attributes and the user's client version and
                    // data-type options. A request without user data falls back to
                    // UserData.ServerAccountWithVersion.
                    SetTableColumns(targetTable, request.Query as IReadQuery, request.userData ?? UserData.ServerAccountWithVersion);
                    // The header must be complete before GetIndexMapping, which resolves reader
                    // column names against the finished column set.
                    targetTable.CompleteHeader();

                    // colIndices[i] is the target column index for reader field i. GetIndexMapping
                    // throws if any reader column has no target column.
                    int[] colIndices = GetIndexMapping(dataMapping, dataReader, targetTable);
                    int snc = targetTable.ColumnsCount;
                    // One buffer sized to the table's columns is reused for every row passed to
                    // LoadDataRow.
                    object[] values = new object[snc];

                    // Starting at 1 makes the rowCount > portionSize check fire after exactly
                    // portionSize rows. With 100, loading the 100th row raises rowCount to 101.
                    int rowCount = 1;

                    bool paging = query.HasPagingSettings;

                    // With paging, the page size replaces the chunk size and rows before StartFrom
                    // are consumed without being loaded.
                    if (paging)
                    {
                        int start = query.StartFrom;
                        portionSize = query.Count;
                        log.DebugFormat("ReadData. Actual paging settings: start={0}, size={1}", start, portionSize);
                        if (start > 0)
                        {
                            log.DebugFormat("ReadData. Пропускаем {0} записей", start);
                            // Read is called before start > 0 is tested, so exactly start rows are
                            // consumed. Trace for start 3: decrement to 2 and read row 1, to 1 and
                            // read row 2, to 0 and read row 3, then stop. Reaching the end of the
                            // reader stops earlier.
                            do
                            {
                                start--;
                            } while (dataReader.Read() && start > 0);
                        }
                    }

                    try
                    {
                        // Evaluate data reader types check and 
                        // run-time conversion measurement...
                        bool[] dr2avt = new bool[dataReader.FieldCount];
                        // One pass over the reader's fields before the row loop decides per column
                        // whether values may be stored as read (dr2avt true) or need
                        // CommonUtils.ConvertTo.
                        for (int i = 0; i < dataReader.FieldCount; ++i)
                        {
                            Type drt = dataReader.GetFieldType(i);
                            int index = colIndices[i];
                            if (index < 0)
                                continue;

                            Type avt = targetTable.GetColumnType(index);
                            // Identical reader and column types need no conversion.
                            if (avt == drt)
                            {
                                // fine
                                dr2avt[i] = true;
                            }
                            else if (drt == typeof(Int32) ||
                                     drt == typeof(Int64) ||
                                     drt == typeof(decimal))
                            {
                                // do we need datatype adjusting?
                                if (avt == typeof(Int32) ||
                                    avt == typeof(Int64) ||
                                    avt == typeof(decimal))
                                {
                                    // Any pairing of Int32, Int64 and decimal is also marked as
                                    // needing no conversion. For example, an Int64 reader value
                                    // for an Int32 column is handed to LoadDataRow unchanged.
                                    dr2avt[i] = true;
                                }
                            }
                        }

                        // Each reader row is copied into values by column index and loaded; the
                        // loop ends when the reader is exhausted or a portion limit stops it.
                        while (dataReader.Read())
                        {
                            for (int v = 0; v < dataReader.FieldCount; v++)
                            {
                                // Values are fetched through the provider rather than the reader
                                // indexer, so the provider decides how each field is read.
                                object val = Provider.GetValue(dataReader, v);
                                int index = colIndices[v];
                                // DBNull is stored as is; a value of a column not marked in dr2avt
                                // is converted to the target column's type.
                                if (dr2avt[v] || Convert.IsDBNull(val))
                                    values[index] = val;
                                else
                                {
                                    Type avt = targetTable.GetColumnType(index);
                                    values[index] = CommonUtils.ConvertTo(val, avt);
                                }
                            }

                            targetTable.LoadDataRow(values);

                            rowCount++;
                            // When the portion is full, a paged read stops after one page.
                            // Otherwise the chunk is flushed and the next portion is
                            // PortionMultiplier times larger. Example with defaults: flushes after
                            // 100, then 400, then 1600 rows.
                            if (rowCount > portionSize)
                            {
                                if (paging)
                                    break;

                                // Any flush result other than OK stops reading and leaves the
                                // remaining rows unread; FinalFlush below still sends what was
                                // loaded.
                                FlushResult fr = targetTable.FlushChunk();
                                if (fr != FlushResult.OK)
                                    break;

                                portionSize *= PortionMultiplier;
                                rowCount = 1;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        sqlLog.Error(selectCommand.CommandText, exc);
                        throw;
                    }

                    selectCommand.Cancel(); //oracle requires to close cursor here before performing additional db-requests, see 'Case 2013-002'
                    dataReader.Close();

                    // Logged after the reader is closed, so the reported time covers execution
                    // plus the complete read.
                    LogLongQuery(startUtc, selectCommand, "ReadData");

                    targetTable.FinalFlush();//Отправляем последний chunk на Receiver, даже если он с маленьким sizeOfPortion
                }
                finally
                {
                    // Disposes the reader on every exit path, including failures in header
                    // building, mapping or the row loop.
                    if (dataReader != null)
                        dataReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Executes the delete SQL. Nothing is sent to the receiver; ProcessRequest's finally
        /// reports completion.
        /// </summary>
        private void DeleteData(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand deleteCommand = connScope.CreateCommand();
                try
                {
                    srLog.DebugFormat("DeleteData, Запрос {0} отправлен на генерацию", requestID);
                    BuildDeleteCommand(request, deleteCommand, _filterManager, _fullTextSearchProvider, _operationRightProvider);
                    LogDebugDbCommand(deleteCommand);
                    srLog.DebugFormat("DeleteData, Запрос {0} сгенерен и отправлен на выполнение\n {1}", requestID, deleteCommand.CommandText);
                    deleteCommand.ExecuteNonQuery();
                    srLog.DebugFormat("DeleteData, Запрос {0} успешно выполнен", requestID);
                }
                catch (Exception exc)
                {
                    LogErrorDbCommand("DeleteData", deleteCommand, exc);
                    sqlLog.Error("Ошибка при выполнении запроса", exc);
                    srLog.Error("Запрос " + requestID + " отменен из-за возникших ошибок", exc);
                    // The provider may turn a database exception into a more specific one, which
                    // is thrown instead. A null result means no translation, and a generic
                    // ServerException is thrown.
                    Exception transEx = Provider.TranslateException(exc);
                    if (transEx != null)
                    {
                        throw transEx;
                    }
                    throw new ServerException("Ошибка при выполнении запроса", exc, log);
                }
            }
        }

        /// <summary>
        /// Executes the insert and returns the new row's key to the receiver as a single-entry
        /// dictionary.
        /// </summary>
        private void CreateData(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            #region do_create

            // Remains Guid.Empty when no result parameter is found, and the receiver then gets
            // Guid.Empty as the key.
            Guid id = Guid.Empty;

            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand insertCommand = connScope.CreateCommand();
                try
                {
                    srLog.DebugFormat("CreateData, Запрос {0} отправлен на генерацию ", requestID);
                    BuildCreateCommand(request, insertCommand, _filterManager, _fullTextSearchProvider, _operationRightProvider);
                    LogDebugDbCommand(insertCommand);
                    srLog.DebugFormat("CreateData, Запрос {0} сгенерен и отправлен на выполнение\n{1}", requestID, insertCommand.CommandText);
                    insertCommand.ExecuteNonQuery();
                    // Read after ExecuteNonQuery, once output parameters have been filled in by
                    // the execution.
                    IDataParameter resultParameter = GetResultParameter(request, insertCommand);
                    if (resultParameter != null)
                    {
                        id = GuidHelper.GetGuid(resultParameter.Value);
                    }
                    srLog.DebugFormat("CreateData, Запрос {0} успешно выполнен. Возвращено значение: {1}", requestID, resultParameter == null ? "NULL" : resultParameter.ToString());
                }
                catch (Exception exc)
                {
                    LogErrorDbCommand("CreateData", insertCommand, exc);
                    sqlLog.Error("CreateData, Ошибка при выполнении запроса", exc);
                    srLog.Error("CreateData, Запрос " + requestID + " отменен из-за возникших ошибок", exc);
                    throw new ServerException("Ошибка при выполнении запроса", exc, log);
                }
            }
            #endregion

            // The dictionary holds one entry: the new key with null data. The receiver must read
            // the id from the key.
            receiver.TakeDataLight(requestID, (IDictionary<CompoundKey, ILightData>)new Dictionary<CompoundKey, ILightData> { { new CompoundKey(id), null } });
            srLog.DebugFormat("CreateData, Запрос {0} вернул результат на клиент", requestID);
        }

        /// <summary>
        /// An explicit result parameter name on the request takes precedence; otherwise the
        /// provider chooses the parameter. The named lookup uses the command's parameter collection
        /// indexer.
        /// </summary>
        private static IDataParameter GetResultParameter(DataRequest request, IDbCommand insertCommand)
        {
            IDataParameter resultParameter;
            if (request.ResultParameterName != null)
            {
                resultParameter = (IDataParameter)insertCommand.Parameters[request.ResultParameterName];
            }
            else
            {
                resultParameter = Provider.GetResultParameter(insertCommand);
            }
            return resultParameter;
        }

        /// <summary>
        /// Mirrors CreateData but always asks the provider for the result parameter;
        /// request.ResultParameterName is not consulted here.
        /// </summary>
        private void UpdateData(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            #region do_create

            Guid id = Guid.Empty;

            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand updateCommand = connScope.CreateCommand();
                try
                {
                    srLog.DebugFormat("UpdateData, Запрос {0} на изменение отправлен на генерацию", requestID);
                    BuildUpdateCommand(request, updateCommand, _filterManager, _fullTextSearchProvider, _operationRightProvider);
                    LogDebugDbCommand(updateCommand);
                    srLog.DebugFormat("UpdateData, Запрос {0} сгенерен и отправлен на выполнение\n{1}", requestID, updateCommand.CommandText);
                    updateCommand.ExecuteNonQuery();
                    IDbDataParameter resultParameter = Provider.GetResultParameter(updateCommand);
                    if (resultParameter != null)
                    {
                        id = GuidHelper.GetGuid(resultParameter.Value);
                    }
                    srLog.DebugFormat("UpdateData, Запрос {0} успешно выполнен. Возвращено значение: {1}", requestID, resultParameter != null ? (object)resultParameter : "NULL");
                }
                catch (Exception exc)
                {
                    LogErrorDbCommand("UpdateData", updateCommand, exc);
                    sqlLog.Error(updateCommand.CommandText, exc);
                    srLog.Error("Запрос " + requestID + " отменен из-за возникших ошибок", exc);
                    throw new ServerException("Ошибка при выполнении запроса", exc, log);
                }
            }
            #endregion

            // The Guid is converted implicitly to CompoundKey; the receiver gets one entry keyed
            // by it, or by Guid.Empty when no result came back.
            receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { id, null } });
            srLog.DebugFormat("UpdateData, Запрос {0} вернул результат на клиент", requestID);
        }

        /// <summary>
        /// Executes a stored-procedure call and converts its return value and non-input parameters
        /// to the declared data types. The receiver gets either an ID key or a CallResult.
        /// </summary>
        private void CallMethod(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            object result = null;
            IDictionary<string, object> outParams = null;
            // Requests without user data use the server account's settings for type conversion.
            IUserData userData = request.userData ?? UserData.ServerAccountWithVersion;

            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand callCommand = connScope.CreateCommand();
                try
                {
                    srLog.DebugFormat("CallMethod, запрос {0} отправлен на генерацию", requestID);
                    BuildCallCommand(request, callCommand, _filterManager, _fullTextSearchProvider, _operationRightProvider);
                    LogDebugDbCommand(callCommand);
                    srLog.DebugFormat("CallMethod, запрос {0} сгенерен и отправлен на выполнение\n{1}", requestID, callCommand.CommandText);

                    // The query must be a CallQuery whose method is an IDatabaseMethod. Otherwise
                    // the cast throws inside the try and is wrapped as a ServerException below.
                    IDatabaseMethod method = (IDatabaseMethod)((CallQuery)request.Query).Method;
                    IExtendedDataType returnType = method.ReturnType;                    
                    // AllowSpecialDate is cleared from the user's options, so the return value and
                    // out parameters are converted to types chosen without that option.
                    DataTypesOptions dataTypeOptions = userData.DataTypesOptions & ~DataTypesOptions.AllowSpecialDate;
                    // The return type picks one of four paths: no result, a typed list, a DataSet,
                    // or a scalar read from a result parameter.
                    if (returnType.IsVoid)
                    {
                        callCommand.ExecuteNonQuery();
                    }
                    else if (returnType.IsList)
                    {
                        // The list is read from the procedure's result set, using the column named
                        // by ListColumnName or the first column.
                        result = ReadList(callCommand, returnType.DataType, method.ListColumnName);
                    }
                    else if(returnType.DataType == DataTypes.DataSet)
                    {
                        // The result set is loaded into one unnamed table of a new DataSet.
                        // AcceptChanges leaves all loaded rows in the Unchanged state.
                        DataSet dataSet = new DataSet();
                        System.Data.DataTable dataTable = dataSet.Tables.Add();
                        dataTable.BeginLoadData();
                        using (IDataReader reader = callCommand.ExecuteReader())
                        {
                            dataTable.Load(reader);
                        }
                        dataTable.EndLoadData();
                        dataSet.AcceptChanges();
                        result = dataSet;
                    }
                    else
                    {
                        callCommand.ExecuteNonQuery();
                        // The scalar comes from the first extra parameter flagged IsResult. If
                        // none is declared, a ServerException is thrown even though the call has
                        // already executed.
                        IDatabaseParameter resultExtraParameter = method.ExtraDatabaseParameters.FirstOrDefault(p => p.IsResult);
                        if (resultExtraParameter == null)
                        {
                            throw new ServerException("Метод возвращает значение, но выходной параметр не объявлен", log);
                        }
                        IDataParameter resultParameter = (IDataParameter)callCommand.Parameters[resultExtraParameter.Name];
                        // A DBNull result leaves result null. Otherwise Convert.ChangeType turns
                        // it into the declared type, for example decimal 42 into Int64 42 when the
                        // declared type maps to Int64.
                        if (resultParameter.Value != DBNull.Value)
                        {
                            DataTypes dataType = returnType.DataType;
                            Type resultType = DataTypesConverter.ToType(dataType, dataTypeOptions);
                            result = Convert.ChangeType(resultParameter.Value, resultType);
                        }
                    }
                    // Every parameter whose direction is not Input is collected. outParams stays
                    // null when all parameters are inputs.
                    foreach (IParameter parameter in method.Parameters)
                    {
                        if (parameter.Direction == ParameterDirection.Input)
                            continue;
                        if (outParams == null)
                            outParams = new Dictionary<string, object>();
                        IDatabaseParameter extraParam;
                        // Parameters without a mapped database parameter are skipped and get no
                        // entry. DBNull maps to a null entry, and other values are converted to
                        // the parameter's declared type.
                        if (method.ExternalParameterMap.TryGetValue(parameter.Name, out extraParam))
                        {
                            IDataParameter dataParameter = (IDataParameter)callCommand.Parameters[extraParam.Name];
                            if (dataParameter.Value == DBNull.Value)
                            {
                                outParams.Add(parameter.Name, null);
                                continue;
                            }
                            DataTypes datatype = parameter.DataType.DataType;
                            Type outParameterType = DataTypesConverter.ToType(datatype, dataTypeOptions);
                            outParams.Add(parameter.Name, Convert.ChangeType(dataParameter.Value, outParameterType));
                        }
                    }
                }
                catch (LoggedException exc)
                {
                    LogErrorDbCommand("CallMethod", callCommand, exc);
                    throw;
                }
                catch (Exception exc)
                {
                    LogErrorDbCommand("CallMethod", callCommand, exc);
                    sqlLog.ErrorFormat("CallMethod: {0}\n{1}", callCommand.CommandText, exc);
                    srLog.ErrorFormat("Запрос {0} отменен из-за возникших ошибок.\n{1}", requestID, exc);
                    throw new ServerException("Ошибка при вызове хранимой процедуры", exc, log);
                }
            }
            // When the hint is set, the return value becomes the key: a procedure returning 15
            // yields key 15 with null data. Otherwise key 0 carries a CallResult holding the
            // return value and out parameters.
            if (request.Query.Hints.TranslateCallResultToID)
            {
                receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { CommonUtils.ConvertToLong(result), null } });
            }
            else
            {
                receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { (CompoundKey)0, new CallResult { ReturnValue = result, OutParameters = outParams } } });
            }
            srLog.DebugFormat("CallMethod, запрос {0} завершён", requestID);
        }

        /// <summary>
        /// Creates a strongly typed List&lt;T&gt; for an element type known only at run time and
        /// caches one factory per type. Reading Int64 values, for example, yields a
        /// List&lt;long&gt; instead of a list of objects.
        /// </summary>
        abstract class ListFactory
        {
            private static Dictionary<Type, ListFactory> _factories = null;

            public abstract IList CreateList();

            public static IList CreateList(Type elementType)
            {
                ListFactory factory = GetFactory(elementType);
                return factory.CreateList();
            }

            private static ListFactory GetFactory(Type elementType)
            {
                // The dictionary is created on first use. Lookups and additions happen under a
                // lock on it.
                if (_factories == null)
                {
                    _factories = new Dictionary<Type, ListFactory>();
                }

                ListFactory factory;
                lock (_factories)
                {
                    if(_factories.TryGetValue(elementType, out factory))
                    {
                        return factory;
                    }

                    // Builds GenericListFactory<T> for the element type by reflection once; later
                    // requests for that type reuse the cached instance.
                    Type factoryType = typeof(GenericListFactory<>).MakeGenericType(elementType);                
                    factory = (ListFactory)Activator.CreateInstance(factoryType);
                    _factories.Add(elementType, factory);
                }

                return factory;
            }

            /// <summary>
            /// The only concrete factory; CreateList returns an empty List&lt;T&gt;.
            /// </summary>
            private sealed class GenericListFactory<T>:ListFactory
            {
                public override IList CreateList()
                {
                    return new List<T>();
                }
            }
        }

        /// <summary>
        /// Reads one column of the command's result set into a typed list. The column is chosen by
        /// name or by index given as text, and values are converted with Convert.ChangeType.
        /// </summary>
        private static object ReadList(IDbCommand command, DataTypes listElementType, string listColumnName = null)
        {
            Type elementType = DataTypesConverter.ToType(listElementType);

            IList resultList = ListFactory.CreateList(elementType);

            // Decides how DBNull is handled: a List<T> of a value type cannot hold null through
            // IList.Add, so such rows are dropped.
            bool isValueType = elementType.IsValueType; //This may be not precise, i.e. array element can implicitly declare itself as base type

            using (IDataReader reader = command.ExecuteReader())
            {
                // Column choice: an empty name means column 0, and a numeric string is taken as
                // the index, so "2" selects the third column. Any other text is matched
                // case-insensitively against the reader's column names, and no match throws
                // ServerException.
                int listColumnIndex = 0;
                if (!string.IsNullOrEmpty(listColumnName) && !int.TryParse(listColumnName, out listColumnIndex))
                {
                    listColumnIndex = -1;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (string.Equals(reader.GetName(i), listColumnName, StringComparison.OrdinalIgnoreCase))
                        {
                            listColumnIndex = i;
                            break;
                        }
                    }
                    if (listColumnIndex < 0)
                    {
                        throw new ServerException(log, "Столбец `{0}` не найден", listColumnName);
                    }
                }

                log.DebugFormat("ReadList: listColumnIndex={0}", listColumnIndex);

                while (reader.Read())
                {
                    // DBNull rows are skipped for value types and added as null for reference
                    // types. Every other value is converted to the element type.
                    object value = reader[listColumnIndex];
                    if (value == DBNull.Value)
                    {
                        if (isValueType)
                        {
                            continue;
                        }
                        value = null;
                    }
                    else
                    {
                        value = Convert.ChangeType(value, elementType);
                    }

                    resultList.Add(value);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Executes a stored procedure that returns IDs and reads the first column of every row as
        /// Int64. The receiver gets them in a CallListResult under key 0.
        /// </summary>
        private void CallListMethod(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            IList<long> result;

            using (IDatabaseConnectionScope connScope = TransactionManager.CreateDatabaseScope())
            {
                IDbCommand callCommand = connScope.CreateCommand();
                try
                {
                    srLog.DebugFormat("CallListMethod, запрос {0} отправлен на генерацию", requestID);
                    BuildCallCommand(request, callCommand, _filterManager, _fullTextSearchProvider, _operationRightProvider);
                    LogDebugDbCommand(callCommand);
                    srLog.DebugFormat("CallListMethod, запрос {0} сгенерен и отправлен на выполнение\n{1}", requestID, callCommand.CommandText);

                    using (IDataReader dataReader = callCommand.ExecuteReader())
                    {
                        result = new List<long>();

                        while (dataReader.Read())
                        {
                            // Convert.ToInt64 throws for DBNull or for values that cannot become
                            // Int64; the catch below wraps that as a ServerException.
                            long readerID = Convert.ToInt64(dataReader[0]);
                            result.Add(readerID);
                        }
                    }
                    srLog.DebugFormat("CallListMethod, запрос {0} успешно выполнен", requestID);
                }
                catch (Exception exc)
                {
                    LogErrorDbCommand("CallListMethod", callCommand, exc);
                    sqlLog.ErrorFormat("CallListMethod: {0}\n{1}", callCommand.CommandText, exc);
                    srLog.ErrorFormat("Запрос {0} отменен из-за возникших ошибок.\n{1}", requestID, exc);
                    // A LoggedException is rethrown as is after logging; anything else is wrapped
                    // in a ServerException.
                    if (exc is LoggedException)
                        throw;
                    throw new ServerException("Ошибка при вызове хранимой процедуры", exc, log);
                }
            }
            receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { (CompoundKey)0, new CallListResult { List = result } } });
            srLog.DebugFormat("CallListMethod, запрос {0} завершён", requestID);
        }

        /// <summary>
        /// Public helper that runs a command built elsewhere. It opens no scope and sets no
        /// timeout, so the caller's command must already be ready to execute. Exceptions are
        /// translated by the provider when possible and otherwise wrapped in a LoggedException.
        /// </summary>
        public static object ExecuteScalar(IDbCommand command)
        {
            object result;
            try
            {
                // A blank debug line separates consecutive commands in the request log.
                srLog.Debug(" ");
                srLog.DebugFormat("ExecuteScalar, Команда отправлена на выполнение: ({0}) {1}", command.CommandType, command.CommandText);
                LogDebugDbCommand(command);
                result = command.ExecuteScalar();
                // The result string is built only when one of the debug logs is enabled, so the
                // provider's result-parameter lookup is skipped otherwise.
                if (sqlLog.IsDebugEnabled || srLog.IsDebugEnabled) 
                {
                    string resultLog = string.Format("Результат ExecuteScalar() : {0}, {1}\n",
                        result ?? "NULL",
                        FormatDataParameter(Provider.GetResultParameter(command)));
                    sqlLog.Debug(resultLog);
                    srLog.DebugFormat("ExecuteScalar, Команда успешно выполнена. [{0}]", resultLog);
                }
                return result;
            }
            catch (Exception exc)
            {
                LogErrorDbCommand("ExecuteScalar", command, exc);
                sqlLog.Error("Ошибка при выполнении команды", exc);
                var transEx = Provider.TranslateException(exc);
                if (transEx != null)
                {
                    throw transEx;
                }
                throw new LoggedException("Ошибка при выполнении команды", exc, log);
            }
        }

        /// <summary>
        /// Handles OnlyBuildCommand queries. The command is built without executing, stored on the
        /// query for the caller, and signalled to the receiver with a single Guid.Empty key.
        /// </summary>
        private void ExtractCommandOnly(DataRequest request, IServerDataReceiver receiver, long requestID, TalbeVia.Server.DataLayer.PrivateInterfaces.IQueryInternal internalQuery)
        {
            IDbCommand command = GetRequestCommand(request, _filterManager, _fullTextSearchProvider, _operationRightProvider);
            if (command != null)
            {
                internalQuery.Command = command;
                receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { (CompoundKey)Guid.Empty, null } });
            }

            if (receiver!=null)
            {
                receiver.Completed(requestID);
            }
        }
        #endregion

        #region Some helpful methods

        /// <summary>
        /// Builds, but does not execute, the command for a request. It returns null for a null
        /// request, a null query, a query type that does not match the action, or an action without
        /// a builder here, such as CALLLIST.
        /// </summary>
        internal static IDbCommand GetRequestCommand(DataRequest request,
                                                    IFilterManager filterManager,
                                                    IFullTextSearchProvider fullTextSearchProvider,
                                                    IOperationRightProvider operationRightProvider)
        {
            if (request == null)
                return null;

            if (request.Query == null)
                return null;

            // The command comes from the provider with a null argument instead of from a
            // connection scope.
            IDbCommand dbCommand = Provider.CreateCommand(null);

            switch (request.Action)
            {
                case "READ":
                    if (!(request.Query is IReadQuery))
                        return null;
                    BuildReadCommand(request, dbCommand, filterManager, fullTextSearchProvider, operationRightProvider);
                    break;
                case "COUNT":
                    if (!(request.Query is IReadQuery))
                        return null;
                    BuildReadCountCommand(request, dbCommand, filterManager, fullTextSearchProvider, operationRightProvider);
                    break;
                case "CREATE":
                    if (!(request.Query is IWriteQuery))
                        return null;
                    BuildCreateCommand(request, dbCommand, filterManager, fullTextSearchProvider, operationRightProvider);
                    break;
                case "DELETE":
                    if (!(request.Query is IWriteQuery || request.Query is IDeleteQuery))
                        return null;
                    BuildDeleteCommand(request, dbCommand, filterManager, fullTextSearchProvider, operationRightProvider);
                    break;
                case "UPDATE":
                    if (!(request.Query is IWriteQuery))
                        return null;
                    BuildUpdateCommand(request, dbCommand, filterManager, fullTextSearchProvider, operationRightProvider);
                    break;
                case "CALL":
                    BuildCallCommand(request, dbCommand, filterManager, fullTextSearchProvider, operationRightProvider);
                    break;
                default:
                    return null;
            }
            return dbCommand;
        }

        /// <summary>
        /// Each Build method creates a fresh SQL builder with a MacroResolver for the request and
        /// lets one Prepare call write the SQL text and parameters into the given command.
        /// </summary>
        private static void BuildReadCommand(DataRequest request, 
                                            IDbCommand command, 
                                            IFilterManager filterManager, 
                                            IFullTextSearchProvider fullTextSearchProvider,
                                            IOperationRightProvider operationRightProvider)
        {
            ISqlBuilder sqlBuilder = Provider.CreateSqlBuilder(request, command, new MacroResolver(request), filterManager, fullTextSearchProvider, operationRightProvider);
            sqlBuilder.PrepareSelect();
        }

        /// <summary>
        /// Same builder setup as BuildReadCommand, but PrepareSelectCount writes a query whose
        /// scalar result ReadCount converts to Int32.
        /// </summary>
        private static void BuildReadCountCommand(DataRequest request, 
                                                IDbCommand selectCommand, 
                                                IFilterManager filterManager, 
                                                IFullTextSearchProvider fullTextSearchProvider,
                                                IOperationRightProvider operationRightProvider)
        {
            ISqlBuilder sqlBuilder = Provider.CreateSqlBuilder(request, selectCommand, new MacroResolver(request), filterManager, fullTextSearchProvider, operationRightProvider);
            sqlBuilder.PrepareSelectCount();
        }

        /// <summary>
        /// Builder setup for DELETE; the command is later run with ExecuteNonQuery in DeleteData.
        /// </summary>
        private static void BuildDeleteCommand(DataRequest request, 
                                            IDbCommand command, 
                                            IFilterManager filterManager,
                                            IFullTextSearchProvider fullTextSearchProvider,
                                            IOperationRightProvider operationRightProvider)
        {
            ISqlBuilder sqlBuilder = Provider.CreateSqlBuilder(request, command, new MacroResolver(request), filterManager, fullTextSearchProvider, operationRightProvider);
            sqlBuilder.PrepareDelete();
            PrepareParam(command);
        }

        /// <summary>
        /// Builder setup for CREATE. The result parameter CreateData reads afterwards must be part
        /// of what PrepareCreate writes.
        /// </summary>
        private static void BuildCreateCommand(DataRequest request,
                                            IDbCommand command, 
                                            IFilterManager filterManager,
                                            IFullTextSearchProvider fullTextSearchProvider,
                                            IOperationRightProvider operationRightProvider)
        {
            ISqlBuilder sqlBuilder = Provider.CreateSqlBuilder(request, command, new MacroResolver(request), filterManager, fullTextSearchProvider, operationRightProvider);
            sqlBuilder.PrepareCreate();
            PrepareParam(command);
        }

        /// <summary>
        /// Builder setup for UPDATE; UpdateData reads the provider's result parameter after
        /// execution.
        /// </summary>
        private static void BuildUpdateCommand(DataRequest request, 
                                            IDbCommand command, 
                                            IFilterManager filterManager,
                                            IFullTextSearchProvider fullTextSearchProvider,
                                            IOperationRightProvider operationRightProvider)
        {
            ISqlBuilder sqlBuilder = Provider.CreateSqlBuilder(request, command, new MacroResolver(request), filterManager, fullTextSearchProvider, operationRightProvider);
            sqlBuilder.PrepareUpdate();
            PrepareParam(command);
        }

        /// <summary>
        /// Shared by CALL and CALLLIST; PrepareCall writes the procedure call and the parameters
        /// that CallMethod later reads back by name.
        /// </summary>
        private static void BuildCallCommand(DataRequest request, 
                                            IDbCommand callCommand, 
                                            IFilterManager filterManager,
                                            IFullTextSearchProvider fullTextSearchProvider,
                                            IOperationRightProvider operationRightProvider)
        {
            ISqlBuilder sqlBuilder = Provider.CreateSqlBuilder(request, callCommand, new MacroResolver(request), filterManager, fullTextSearchProvider, operationRightProvider);
            sqlBuilder.PrepareCall();
            PrepareParam(callCommand);
        }

        /// <summary>
        /// Adds one column per included query attribute, with names and types depending on the
        /// repository generation mode, the attribute kind and the client version. It then sets the
        /// primary key from model keys and link-key details present in the table.
        /// </summary>
        private void SetTableColumns(IDataTableWriter table, IReadQuery query, IUserData userData)
        {
            log.Debug("Метод SetTableColumns, вход");
            IRepository repo = query.Entity.Repository;
            // Starts with the model's keys; AddDetailColumn appends detail attributes that are
            // link keys, so they also become part of the primary key.
            List<IAttribute> pkAttrs = new List<IAttribute>();

            pkAttrs.AddRange(query.Entity.ModelKeys);

            // DBGeneration branch. An existing column only triggers CheckMissedReference, which
            // may add the reference's own-name column.
            if (repo.GenerationRepository == TalbeVia.CommonConstants.System.GenerationRepositoryEnum.DBGeneration)
            {
                foreach (IAttributeEntry attrEntry in query.Attributes)
                {
                    // References are named after the referenced model's key, not after the
                    // attribute itself. CheckMissedReference adds the attribute's own name as an
                    // extra column when the two differ.
                    string name = attrEntry.Attribute is IReferenceAttribute ?
                                    ((IReferenceAttribute)attrEntry.Attribute).ReferencedModelPK.Name :
                                    attrEntry.Attribute.Name;

                    if (!attrEntry.IncludeInResult)
                        continue;

                    // Several attributes can resolve to the same column name; only the first adds
                    // the column.
                    if (table.ContainsColumn(name))
                    {
                        CheckMissedReference(table, attrEntry, userData);
                        continue;
                    }

                    // Clients at or above GuidVersion get typed key and reference columns that
                    // honour IsLegacyGuidKeys; older clients get plain typed columns after the
                    // missed-reference check.
                    if (userData.ClientVersion >= VersionData.GuidVersion)
                    {
                        if (attrEntry.Attribute is IAttribute && ((IAttribute)attrEntry.Attribute).ModelPrimaryKey)
                        {
                            AddModelKeyColumn(name, attrEntry, table, userData);
                        }
                        else if (attrEntry.Attribute is IReferenceAttribute)
                        {
                            AddReferenceColumn(name, attrEntry, table, userData);
                        }
                        else if (attrEntry.Attribute is IDetailAttribute)
                        {
                            AddDetailColumn(name, pkAttrs, attrEntry, table, userData);
                        }
                        else
                        {
                            table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
                        }
                    }
                    else
                    {
                        //Для поддержки старых клиентов надо проверить не ссылается ли их атрибут на тот, что теперь pk
                        CheckMissedReference(table, attrEntry, userData);

                        if (attrEntry.Attribute is IDetailAttribute)
                        {
                            AddDetailColumn(name, pkAttrs, attrEntry, table, userData);
                        }
                        else
                        {
                            table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
                        }
                    }
                }

            }
            else if (repo.GenerationRepository == TalbeVia.CommonConstants.System.GenerationRepositoryEnum.MetaObjectGeneration)
            {
                // MetaObjectGeneration branch. It differs from DBGeneration in calling
                // CheckMissedReference for every reference before the existing-column test.
                foreach (IAttributeEntry attrEntry in query.Attributes)
                {
                    bool isReference = attrEntry.Attribute is IReferenceAttribute;

                    string name = isReference ?
                                    ((IReferenceAttribute)attrEntry.Attribute).ReferencedModelPK.Name :
                                    attrEntry.Attribute.Name;

                    if (!attrEntry.IncludeInResult)
                        continue;

                    if (isReference)
                    {
                        CheckMissedReference(table, attrEntry, userData);
                    }

                    if (table.ContainsColumn(name))
                    {
                        continue;
                    }

                    if (userData.ClientVersion >= VersionData.GuidVersion)
                    {
                        if (attrEntry.Attribute is IAttribute && ((IAttribute)attrEntry.Attribute).ModelPrimaryKey)
                        {
                            AddModelKeyColumn(name, attrEntry, table, userData);
                        }
                        else if (isReference)
                        {
                            AddReferenceColumn(name, attrEntry, table, userData);
                        }
                        else if (attrEntry.Attribute is IDetailAttribute)
                        {
                            AddDetailColumn(name, pkAttrs, attrEntry, table, userData);
                        }
                        else
                        {
                            table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
                        }
                    }
                    else
                    {
                        //Для поддержки старых клиентов надо проверить не ссылается ли их атрибут на тот, что теперь pk
                        CheckMissedReference(table, attrEntry, userData);

                        if (attrEntry.Attribute is IDetailAttribute)
                        {
                            AddDetailColumn(name, pkAttrs, attrEntry, table, userData);
                        }
                        else
                        {
                            table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
                        }
                    }
                }
            }
            else
            {
                // Any other generation mode is rejected; no columns are added and no primary key
                // is set.
                throw new ServerException("Не удалось определить свойство репозитория, которое определяет алгортим генерации репозитория. См. XML-атрибут GenerationRepository", log);
            }

            // Key names are deduplicated, and only names that actually became columns are used. A
            // key attribute not included in the query is therefore left out of the primary key.
            List<string> colNames = new List<string>();
            foreach (var colName in pkAttrs.Select(x => ((IMember)x).Name).Distinct())
            {
                if (table.ContainsColumn(colName))
                {
                    colNames.Add(colName);
                }
            }

            table.SetPrimaryKey(colNames);
            
            
            log.Debug("Метод SetTableColumns, выход");
        }

        /// <summary>
        /// Legacy GUID clients get a GUID column regardless of the attribute's declared type;
        /// others get the declared type.
        /// </summary>
        private void AddModelKeyColumn(string name, IAttributeEntry attrEntry, IDataTableWriter table, IUserData userData)
        {
            if (userData.IsLegacyGuidKeys)
            {
                table.AddColumn(name, DataTypesConverter.ToType(DataTypes.GUID, userData.DataTypesOptions));
            }
            else
            {
                table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
            }
            log.DebugFormat("В таблицу [{0}] добавлен первичный ключ [{1}]", table.DataTableName, name);
        }

        /// <summary>
        /// The reference's own-name column is added first through CheckMissedReference, then the
        /// column named after the referenced key, typed as GUID for legacy GUID clients.
        /// </summary>
        private void AddReferenceColumn(string name, IAttributeEntry attrEntry, IDataTableWriter table, IUserData userData)
        {
            CheckMissedReference(table, attrEntry, userData);
            if (userData.IsLegacyGuidKeys)
            {
                table.AddColumn(name, DataTypesConverter.ToType(DataTypes.GUID, userData.DataTypesOptions));
            }
            else
            {
                table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
            }
            log.DebugFormat("В таблицу [{0}] добавлен прилинкованный атрибут [{1}]", table.DataTableName, name);
        }

        /// <summary>
        /// Detail columns always use the attribute's declared type. A link-key detail is appended
        /// to the caller's key list and ends up in the primary key if its column exists.
        /// </summary>
        private static void AddDetailColumn(string name, List<IAttribute> modelPK, IAttributeEntry attrEntry, IDataTableWriter table, IUserData userData)
        {
            var detail = (IDetailAttribute) attrEntry.Attribute;
            table.AddColumn(name, DataTypesConverter.ToType(attrEntry.Attribute.Type, userData.DataTypesOptions));
            log.DebugFormat("В таблицу [{0}] добавлен детальный атрибут [{1}]", table.DataTableName, attrEntry.Attribute.Name);

            if (detail.IsLinkKey)
            {
                modelPK.Add(detail);
            }
        }

        /// <summary>
        /// Adds a column under a server reference attribute's own name when that name differs from
        /// the referenced key's name and the column is not the model key. For example, a reference
        /// Customer pointing at key CustomerID gets a Customer column besides CustomerID.
        /// Non-server references, existing columns and references without a referenced key are left
        /// alone.
        /// </summary>
        private void CheckMissedReference(IDataTableWriter table, IAttributeEntry attrEntry, IUserData userData)
        {
            if (!(attrEntry.Attribute is IServerReferenceAttribute))
                return;

            IServerReferenceAttribute refAttr = (IServerReferenceAttribute)attrEntry.Attribute;

            string name = refAttr.Name;

            if (table.ContainsColumn(name))
                return;

            if (refAttr.ReferencedModelPK != null)
            {
                if (!refAttr.ColumnIsModelKey) 
                {
                    if (name != refAttr.ReferencedModelPK.Name)
                    {
                        // Legacy GUID clients see the extra column as GUID; others get the
                        // reference attribute's declared type.
                        if (userData.IsLegacyGuidKeys)
                        {
                            table.AddColumn(refAttr.Name, DataTypesConverter.ToType(DataTypes.GUID, userData.DataTypesOptions));
                        }
                        else
                        {
                            table.AddColumn(refAttr.Name, DataTypesConverter.ToType(refAttr.Type, userData.DataTypesOptions));
                        }
                        log.DebugFormat("В таблицу {0} добавлен атрибут для ссылки {1}", table.DataTableName, refAttr.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns, for each reader field, the index of the matching target column, applying a
        /// column mapping rename when the mapping defines one. A reader column with no target
        /// column throws ServerException, so the returned array never holds a negative index.
        /// </summary>
        private int[] GetIndexMapping(System.Data.ITableMapping mapping, IDataReader reader, IDataTableWriter targetTable)
        {
            log.Debug("Метод GetIndexMapping(), вход");
            int[] indexMapping = new int[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string colName = reader.GetName(i);
                if (mapping != null && mapping.ColumnMappings.Contains(colName)) 
                    colName = ((IColumnMapping)mapping.ColumnMappings[colName]).DataSetColumn;

                int index = targetTable.GetColumnIndex(colName);
                if (index < 0)
                {
                    log.ErrorFormat("GetIndexMapping: В целевой таблице `{0}` не найдена колонка `{1}`!", targetTable.DataTableName, colName);
                    log.Debug("Метод GetIndexMapping(), выход с исключением");
                    throw new ServerException(log, "В целевой таблице `{0}` не найдена колонка `{1}`!", targetTable.DataTableName, colName);
                }
                indexMapping[i] = index;
                log.DebugFormat("Найдена колонка [{0}] с порядковым номером {1}", colName, i);
            }
            log.Debug("Метод GetIndexMapping(), выход");
            return indexMapping;
        }

        private static void PrepareParam(IDbCommand cmd)
        {
            IDataParameterCollection pCollection = cmd.Parameters;

            for (int x = 0; x < pCollection.Count; x++)
            {
                 var param = (IDataParameter)((IList)pCollection)[x];
            }
        }

        /// <summary>
        /// Writes the command text, marked as a stored procedure when it is one, followed by one
        /// line per parameter. It does nothing unless sqlLog debug is enabled.
        /// </summary>
        private static void LogDebugDbCommand(IDbCommand command)
        {
            if (!sqlLog.IsDebugEnabled)
            {
                return;
            }

            if (command.CommandType == CommandType.StoredProcedure)
            {
                sqlLog.DebugFormat("Stored Procedure: {0}", command.CommandText);
            }
            else
            {
                sqlLog.Debug(command.CommandText);
            }

            foreach (IDataParameter par in command.Parameters)
            {
                sqlLog.Debug(FormatDataParameter(par));
            }
        }

        /// <summary>
        /// Always writes to log: the prefix, the command text, the timeout in seconds, every
        /// parameter with its value, and the exception if one was given.
        /// </summary>
        private static void LogErrorDbCommand(string prefix, IDbCommand command, Exception exception)
        {
            if (command.CommandType == CommandType.StoredProcedure)
            {
                log.ErrorFormat("{0}: Stored Procedure: {1}", prefix, command.CommandText);
            }
            else
            {
                log.ErrorFormat("{0}: {1}", prefix, command.CommandText);
            }

            log.ErrorFormat("Timeout: {0} sec", command.CommandTimeout);

            foreach (IDataParameter par in command.Parameters)
            {
                log.Error(FormatDataParameter(par));
            }

            if (exception != null)
            {
                log.Error("Исключение: ", exception);
            }
        }

        private static string FormatDataParameter(IDataParameter parameter)
        {
            if (parameter == null)
                return string.Empty;

            string s = string.Format("[{2}] {0} ({1}) = ", parameter.ParameterName, parameter.DbType, parameter.Direction);
            if (parameter.Value == null)
            {
                s += "NULL";
            }
            else
            {
                s += string.Format("{1} <{0}>", parameter.Value.GetType(), (parameter.Value is string ? "'" + parameter.Value + "'" : parameter.Value.ToString()));
            }
            return s;
        }

        /// <summary>
        /// Set once in the static constructor from LongQueryThreshold, default 60 seconds.
        /// </summary>
        private static readonly TimeSpan longQueryThreshold;

        /// <summary>
        /// Warns only when the elapsed time strictly exceeds the threshold. With the default, a
        /// 60-second query passes silently and a 61-second one is logged with its SQL.
        /// </summary>
        private static void LogLongQuery(DateTime startUtc, IDbCommand command, string prefix)
        {
            TimeSpan executionTime = DateTime.UtcNow - startUtc;
            if (executionTime > longQueryThreshold)
            {
                log.WarnFormat("{0}: долгий запрос ({1} с): {2}", prefix, executionTime, command.CommandText);
            }
        }

        #endregion

        #region Some fields

        /// <summary>
        /// Windows authentication flag for service-account connections, read once from
        /// ServerWindowsAuthentication.
        /// </summary>
        private static readonly bool _windowsAuthentication;

        private static readonly CreateConnectionOptions _poolConnectionOptions;

        /// <summary>
        /// Connection options for pooled service-account connections created by the parameterless
        /// CreateConnection.
        /// </summary>
        internal static CreateConnectionOptions Pool
        {
            get
            {
                return _poolConnectionOptions;
            }
        }

        private static readonly CreateConnectionOptions _adhocConnectionOptions;

        /// <summary>
        /// Connection options for per-user connections opened with explicit credentials, as used by
        /// CreateConnection(login, password, windowsAuthentication).
        /// </summary>
        internal static CreateConnectionOptions Once
        {
            get
            {
                return _adhocConnectionOptions;
            }
        }

        #endregion End of some Fields
    }
}
