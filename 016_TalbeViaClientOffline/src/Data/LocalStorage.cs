/*
 * Keeps a per-user offline SQLite store. It builds a folder under a storage root from the server
 * address and user, derives the subfolders and database file from that folder, and pools
 * connections to the file. Each data method opens a connection or transaction scope from the pool,
 * runs its SQL and, for writes, completes the scope before disposing it. Built with the default
 * constructor, the instance has no paths or pool until OpenDatabase fills them. ReceiveId swaps a
 * locally issued id for the server id in every table that stores it, so that rows and references
 * stay linked.
 */
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Common.Client.LocalRepository;
using TalbeVia.Common.Interfaces.CommonTypes.Entity;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.XmlOperator.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.IO;
using System.Text;
using Talbevia.Client.CommonTypes;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using TalbeVia.Client.Offline.Data.RepositorySynchronization;
using LocalRequestListItem = TalbeVia.XmlOperator.Common.RequestListItem;
using ServerRequestListItem = Talbevia.Client.CommonTypes.RequestListItem;
using FileInfo = TalbeVia.Offline.Common.FileInfo;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.EntityRequests;
using Talbevia.Common.Client.Interfaces;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Common.Helpers;
using TalbeVia.Repository.Helpers;

namespace TalbeVia.Client.Offline.Data
{
    public partial class LocalStorage :
        ILocalDataStorage,
        ISchedulerDataStorage,
        IDisposable
    {
        /// <summary>Формат даты/времени, в котором данные хранятся в локальной БД</summary>
        public const string DB_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// App setting key for the storage root; OpenDatabase reads it only when no root has been
        /// set yet.
        /// </summary>
        private const string LocalStorePath = "LocalStorePath";
        private const string LocalStoreScriptsPath = "LocalStoreScriptsPath";
        /// <summary>
        /// App setting key for the pool size; InitConnectionPool passes 20 as the fallback value.
        /// </summary>
        private const string LocalStoreConnectionPoolSize = "LocalStoreConnectionPoolSize";
        private const Int32 DefaultConnectionPoolSize = 20;
        private const Int32 InnerDirectoryNameLength = 2;

        /// <summary>
        /// The three controllers are created on first access by the properties below and get this
        /// storage instance.
        /// </summary>
        private LocalAttributeController _attributes;
        private LocalSchemaController _schema;
        private EntityController _entities;

        /// <summary>
        /// Replaced by InitConnectionPool, which disposes the previous pool first.
        /// </summary>
        private ObjectPool<DbConnection> _connectionPool;

        /// <summary>
        /// Volatile because RepositoryManager reads it outside the lock in its double-checked
        /// creation.
        /// </summary>
        [NonSerialized]
        private volatile IClientRepositoryManager _repositoryManager;

        /// <summary>
        /// An empty value is the signal that OpenDatabase must still set up the paths and the pool.
        /// </summary>
        private string _localStoragePath = "";
        /// <summary>
        /// Per-user folder that every path property below is built from, so those paths change
        /// whenever InitConnectionString runs again.
        /// </summary>
        private string _currentSoragePath = "";
        private string _connectionString = "";

        internal EntityController Entities
        {
            // Created once on first access and reused after that.
            get { return _entities ?? (_entities = new EntityController(this)); }
        }

        internal LocalAttributeController Attributes
        {
            get { return _attributes ?? (_attributes = new LocalAttributeController(this)); }
        }

        internal LocalSchemaController Schema
        {
            get { return _schema ?? (_schema = new LocalSchemaController(this)); }
        }

        /// <summary>
        /// Each folder path ends with a backslash and sits directly under the per-user folder.
        /// </summary>
        public string RepositoryUpdatePath { get { return Path.Combine(_currentSoragePath, @"RepositoryUpdate\"); } }
        public string TempPath { get { return Path.Combine(_currentSoragePath, @"Temp\"); } }
        public string RepositoryPath { get { return Path.Combine(_currentSoragePath, @"Repository\"); } }
        public string DbPath { get { return Path.Combine(_currentSoragePath, @"DB\"); } }
        /// <summary>
        /// The database file lives in the DB folder, and the connection string points at this path.
        /// </summary>
        public string DbFilePath { get { return Path.Combine(DbPath, "offline.db3"); } }
        public string FilesPath { get { return Path.Combine(_currentSoragePath, @"Files\"); } }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public LocalStorage()
        {
        }

        /// <summary>
        /// Конструктор по директории
        /// </summary>
        /// <param name="localStoragePath">директория с локальным хранинилищем</param>
        /// <param name="address">адрес сервера репозитория</param>
        public LocalStorage(string localStoragePath, string address)
        {
            // Joins domain and user with an underscore, e.g. domain "CORP" and user "user1" give
            // "CORP_user1"; without a domain only the user name is used.
            var userDomain = !string.IsNullOrEmpty(Environment.UserDomainName)
                                             ? string.Format(@"{0}_{1}", Environment.UserDomainName, Environment.UserName)
                                             : Environment.UserName;
            // The connection string comes first because the pool factory takes it, and the folder
            // check runs last because it uses the path properties set here.
            InitConnectionString(localStoragePath, address, userDomain);
            InitConnectionPool();
            CheckStorageFoldersInitialized();
        }

        /// <summary>
        /// CheckDirectory is run on the per-user folder and on each of its five subfolders.
        /// </summary>
        private void CheckStorageFoldersInitialized()
        {
            // создаем каталоги, которых не существует (вдруг удалили вручную?)
            string[] storageFolders = { _currentSoragePath, RepositoryUpdatePath, TempPath, RepositoryPath, DbPath, FilesPath };
            foreach (string storageFolder in storageFolders)
                CheckDirectory(storageFolder);
        }

        /// <summary>
        /// A null root becomes an empty string, and then Path.Combine returns only the subfolder
        /// name, so the store sits relative to the current directory.
        /// </summary>
        private void InitConnectionString(string localStoragePath, string address, string userName)
        {
            if (localStoragePath == null)
                localStoragePath = String.Empty;

            _localStoragePath = localStoragePath;
            // The subfolder name comes from CombineAddressUserNameDirectoryName, so each address
            // and user pair gets its own store.
            _currentSoragePath = Path.Combine(_localStoragePath, CombineAddressUserNameDirectoryName(address, userName));
            _connectionString = String.Format("Data Source=\"{0}\";Default Timeout=1000", DbFilePath);
        }

        private void InitConnectionPool()
        {
            // создаем пул подключений для БД
            if (_connectionPool != null)
                _connectionPool.Dispose();
            // The pool size comes from the app settings and falls back to 20; each connection is
            // made by a factory bound to the current connection string.
            _connectionPool = new ObjectPool<DbConnection>(AppSettingsHelper.GetAppSettingsInt(LocalStoreConnectionPoolSize, DefaultConnectionPoolSize), new DbConnectionFactory(_connectionString));
        }

        /// <summary>
        /// Открывает транзакцию
        /// </summary>
        /// <returns>провайдер транзакции</returns>
        public ITransactionScope OpenTransactionScope()
        {
            // Write methods call Complete on this scope before it is disposed.
            return new TransactionScope(_connectionPool);
        }

        internal IConnectionScope OpenConnectionScope()
        {
            // Used for reads, which never call Complete.
            return new ConnectionScope(_connectionPool);
        }

        /// <summary>
        /// Очистка данных в окончании работы
        /// </summary>
        public void Dispose()
        {
             // закрываем пул соединений с БД Offline Storage
             if (_connectionPool != null)
                try
                {
                    // A failure here is logged and not rethrown, so disposing the storage never
                    // throws from the pool; the field is not cleared afterwards.
                    _connectionPool.Dispose();
                }
                catch (Exception e)
                {
                    Log.Error("Исключение при вызове Dispose у пула подключений.", e);
                }
        }

        internal IClientRepositoryManager RepositoryManager
        {
            get
            {
                // Double-checked creation: the field is set only after LoadFrom has finished, so a
                // thread reading it without the lock never gets a manager that is still loading.
                if (_repositoryManager == null)
                    lock (_lock)
                        if (_repositoryManager == null)
                        {
                            var createMe = new ClientRepositoryManager();
                            createMe.LoadFrom(RepositoryPath);
                            _repositoryManager = createMe;
                        }
                return _repositoryManager;
            }
        }

        internal void RefreshRepositoryManager()
        {
            // Reloads the existing manager in place from the repository folder, and creates it
            // first if it does not exist yet.
            RepositoryManager.LoadFrom(RepositoryPath);
        }

        public void OpenDatabase(string address, string login)
        {
            // Logs the address and login before any initialisation is attempted.
            Log.InfoFormat("Попытка установить подключение к локальному хранилищу:\nСтрока:{0}\nПользователь:{1}", address, login);

            try
            {
                // извлекаем имя каталога с локальным хранилищем из файла конфигурации
                if (String.IsNullOrEmpty(_localStoragePath))
                {
                    // Default root under the local application data folder; the LocalStorePath
                    // setting can override it.
                    string oflineStoreFullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"JALLEVEL\TalbeVia\Offline\");
                    // Here the login is passed as the user name, while the constructor passes
                    // domain_user, so the two ways of starting can lead to different per-user
                    // folders.
                    InitConnectionString(AppSettingsHelper.GetAppSettingsString(LocalStorePath, oflineStoreFullPath), address, login);
                    InitConnectionPool();
                }

                // Only an SQLiteException from this block is wrapped in LocalStorageException with
                // the address and login; other exceptions pass through unchanged.
                Check();

                Log.Info("Подключение к локальному хранилищу успешно установлено");
            }
            catch (System.Data.SQLite.SQLiteException exception)
            {
                // выкидываем исключение с описанием причины
                throw new LocalStorageException(Log, exception, "Не удалось установить подключение к локальному хранилищу:\nСтрока:{0}\nПользователь:{1}", address, login);
            }
        }

        public void SaveServerData(ServerDataOffline data)
        {
            using (var transactionScope = OpenTransactionScope())
            {
                using (DbCommand comm = transactionScope.Connection.CreateCommand())
                {
                    // The statement has no WHERE clause, so every row of Version is overwritten,
                    // and GetServerData reads a single row back.
                    comm.CommandText = @"UPDATE Version SET Address = @Address, Token = @Token, PasswordHash = @PasswordHash, Password = @Password;";
                    // Two addresses share one column, joined by "###": "a" and "b" are stored as
                    // "a###b".
                    comm.AddParameter("Address", data.Address + "###" + data.AppServerAdress);
                    comm.AddParameter("Token", data.Token);
                    // The hash is bound as binary so that GetServerData can cast it back to
                    // byte[].
                    comm.AddParameter("PasswordHash", data.PasswordHash).DbType = DbType.Binary;
                    // A null password is stored as an empty string, so reading it back with
                    // GetString always gets a string.
                    comm.AddParameter("Password", data.Password ?? String.Empty);
                    comm.ExecuteNonQuery();
                }
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Returns null when Version has no row.
        /// </summary>
        public ServerDataOffline GetServerData()
        {
            ServerDataOffline serverDataOffline = null;
            using (var connectionScope = OpenConnectionScope())
            {
                using (DbCommand comm = connectionScope.Connection.CreateCommand())
                {
                    comm.CommandText = @"SELECT Address, Token, PasswordHash, Password FROM Version;";
                    using (DbDataReader reader = comm.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (reader.Read())
                        {
                            // Splitting "a###b" gives Address "a" and AppServerAdress "b"; a value
                            // without the separator gives an empty AppServerAdress.
                            string[] address = reader.GetString(reader.GetOrdinal("Address")).Split(new[] { "###" }, StringSplitOptions.None);
                            serverDataOffline = new ServerDataOffline
                            {
                                Address = address.Length > 0 ? address[0] : String.Empty,
                                AppServerAdress = address.Length > 1 ? address[1] : String.Empty,
                                Token = (byte[])reader.GetValue(reader.GetOrdinal("Token")),
                                PasswordHash = (byte[])reader.GetValue(reader.GetOrdinal("PasswordHash")),
                                Password = reader.GetString(reader.GetOrdinal("Password")),
                            };
                            reader.Close();
                        }
                    }
                }
            }
            return serverDataOffline;
        }

        #region методы вызываемые синхронизацией обхекта

        public void Start()
        {
        }

        /// <summary>
        /// Получение следующего ID для нового объекта
        /// </summary>
        /// <returns></returns>
        public long NewID()
        {
            // The decrement and the read share one transaction, so the value read is the one this
            // call just changed.
            using (var transactionScope = OpenTransactionScope())
            {
                long newID;
                using (DbCommand comm = transactionScope.Connection.CreateCommand())
                {
                    comm.CommandText = "UPDATE Version SET NextNewID= NextNewID - 1;";
                    comm.ExecuteNonQuery();

                    // Returns the value before the decrement: if NextNewID is 10, it becomes 9 and
                    // the call returns 10, and the next call returns 9. With no row, ExecuteScalar
                    // gives null and the result is 0.
                    comm.CommandText = "SELECT NextNewID+1 FROM Version ORDER BY NextNewID;";
                    newID = Convert.ToInt64(comm.ExecuteScalar() ?? 0L);
                }
                transactionScope.Complete();
                return newID;
            }
        }

        public void ReceiveId(CompoundKey oldId, CompoundKey newId, String objectType)
        {
            Log.DebugFormat(@"<LocalStorage> : ReceiveId : [{0}] oldId [{1}] newId [{2}] type [{3}]", DateTime.Now, oldId.ConvertToLong(), newId.ConvertToLong(), objectType);

            // Keys with different component counts cannot be mapped onto each other, so the call
            // fails before any change is made.
            if (oldId.Length != newId.Length)
            {
                throw new LocalStorageException(Log, "Длины старого и нового идентификаторов не совпадают.");
            }

            if (newId.Equals(oldId))
            {
                return; // для несохраненных объектов (например, список, который вставляется в поле) оба ID = 0; в этом случае задействовать код не имеет смысла - вдруг программисты придумают игнорировать такие ситуации, подумав, что приёмник id будет совершать холостую работу
            }
            
            LocalEntity entity = Entities.GetEntity(objectType);

            // Keys with more than one component go through the four-column tables; one-component
            // keys go through the single ObjectID columns.
            if (oldId.Length > 1)
                ReceiveIdCompoundKey(oldId, newId, entity);
            else
                ReceiveIdSimpleKey(oldId, newId, entity);
        }

        private void ReceiveIdSimpleKey(CompoundKey oldId, CompoundKey newId, LocalEntity entity)
        {
            // Lengths match here and are at most 1, so an empty key maps to 0.
            var newIdLong = newId.Length == 1 ? newId[0].ConvertToLong() : 0;
            var oldIdLong = oldId.Length == 1 ? oldId[0].ConvertToLong() : 0;
            using (var transactionScope = OpenTransactionScope())
            {
                using (DbCommand comm = transactionScope.Connection.CreateCommand())
                {
                    comm.AddParameter("@newObjectID", newIdLong);
                    comm.AddParameter("@oldObjectID", oldIdLong);

                    // The simple-key tables are filtered by the SQL entity id, so rows that belong
                    // to other entities with the same number are left alone.
                    comm.AddParameter("@entityIDForSQL", entity.EntityIdForSql);

                    // Tables where ObjectID holds the object itself.
                    List<string> tables = new List<string>()
                    {
                        "ObjectHeader",
                        "ObjectList",
                        "ObjectListDetail",
                        "ObjectListRecord",
                        "ObjectList",// заменяем дважды, т.к. под таблицей понимаем упрощенную модель constraint
                        "ObjectRecord",
                        "ObjectRecordEx",
                        "ObjectReference",
                        // заменяем ссылку на объект, если запрос был создан относительно объекта, для которого был получен id (случай синхронизации под пользователем, не имеющим прав на создание объекта)
                        "Request_Object",
                    };
                    StringBuilder buffer = new StringBuilder();
                    // Each statement ends with ';', and that is what the split below uses to take
                    // the batch apart again.
                    string template = "UPDATE {0} SET ObjectID = @newObjectID WHERE ObjectID = @oldObjectID AND EntityIDForSQL = @entityIDForSQL;";
                    foreach (var tableName in tables)
                        buffer.AppendFormat(template, tableName);

                    // Tables where other rows refer to this object, so the references follow the
                    // new id.
                    tables = new List<string>
                    {
                        "MKeyObjectReference",
                        "ObjectList",
                        "ObjectListDetail",
                        "ObjectReference",
                    };
                    template = "UPDATE {0} SET ReferencedObjectID = @newObjectID WHERE ReferencedObjectID = @oldObjectID AND ReferencedEntityIDForSQL = @entityIDForSQL;";
                    foreach (var tableName in tables)
                        buffer.AppendFormat(template, tableName);

                    tables = new List<string>
                    {
                        "Scheduler",
                        "Scheduler_Request",
                    };
                    // Scheduler tables keep keys in four columns; a simple key is ObjectID1 with
                    // the other three set to zero, and this form is matched and rewritten.
                    template = "UPDATE {0} SET ObjectID1 = @newObjectID, ObjectID2 = 0, ObjectID3 = 0, ObjectID4 = 0 WHERE ObjectID1 = @oldObjectID AND ObjectID2 = 0 AND ObjectID3 = 0 AND ObjectID4 = 0 AND EntityIDForSQL = @entityIDForSQL;";
                    foreach (var tableName in tables)
                        buffer.AppendFormat(template, tableName);


                    string cmd = buffer.ToString();

                    // The statements run one at a time on the same command, so they all share its
                    // parameters. If one fails, the exception leaves before Complete, so the
                    // transaction scope is not completed.
                    foreach (var command in cmd.Split(new[]{';'}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        comm.CommandText = command;
                        comm.ExecuteNonQuery();
                    }
                }
                transactionScope.Complete();
            }
        }

        private void ReceiveIdCompoundKey(CompoundKey oldId, CompoundKey newId, LocalEntity entity)
        {
            // This method is only called when Length is greater than 1, so component 0 is always
            // read. A missing component becomes 0: key (7, 3) gives 7, 3, 0, 0.
            var newIdLong1 = newId.Length > 1 ? newId[0].ConvertToLong() : 0;
            var newIdLong2 = newId.Length >= 2 ? newId[1].ConvertToLong() : 0;
            var newIdLong3 = newId.Length >= 3 ? newId[2].ConvertToLong() : 0;
            var newIdLong4 = newId.Length >= 4 ? newId[3].ConvertToLong() : 0;

            var oldIdLong1 = oldId.Length > 1 ? oldId[0].ConvertToLong() : 0;
            var oldIdLong2 = oldId.Length >= 2 ? oldId[1].ConvertToLong() : 0;
            var oldIdLong3 = oldId.Length >= 3 ? oldId[2].ConvertToLong() : 0;
            var oldIdLong4 = oldId.Length >= 4 ? oldId[3].ConvertToLong() : 0;
            using (var transactionScope = OpenTransactionScope())
            {
                using (DbCommand comm = transactionScope.Connection.CreateCommand())
                {
                    comm.AddParameter("@newObjectID1", newIdLong1);
                    comm.AddParameter("@newObjectID2", newIdLong2);
                    comm.AddParameter("@newObjectID3", newIdLong3);
                    comm.AddParameter("@newObjectID4", newIdLong4);
                    comm.AddParameter("@oldObjectID1", oldIdLong1);
                    comm.AddParameter("@oldObjectID2", oldIdLong2);
                    comm.AddParameter("@oldObjectID3", oldIdLong3);
                    comm.AddParameter("@oldObjectID4", oldIdLong4);
                    // The single @entityID parameter is bound to EntityId and is used by every
                    // template in this batch.
                    comm.AddParameter("@entityID", entity.EntityId);

                    // Tables where the four columns hold the object's own key.
                    string template = "UPDATE {0} SET ObjectID1 = @newObjectID1, ObjectID2 = @newObjectID2, ObjectID3 = @newObjectID3, ObjectID4 = @newObjectID4 WHERE ObjectID1 = @oldObjectID1 AND ObjectID2 = @oldObjectID2 AND ObjectID3 = @oldObjectID3 AND ObjectID4 = @oldObjectID4 AND EntityID = @entityID;";
                    StringBuilder cmd = new StringBuilder();
                    cmd.AppendFormat(template, "MKeyObject");
                    cmd.AppendFormat(template, "MKeyObjectHeader");
                    cmd.AppendFormat(template, "MKeyObjectReference");

                    // Rows that refer to this multi-component object.
                    template = "UPDATE {0} SET ReferencedObjectID1 = @newObjectID1, ReferencedObjectID2 = @newObjectID2, ReferencedObjectID3 = @newObjectID3, ReferencedObjectID4 = @newObjectID4 WHERE ReferencedObjectID1 = @oldObjectID1 AND ReferencedObjectID2 = @oldObjectID2 AND ReferencedObjectID3 = @oldObjectID3 AND ReferencedObjectID4 = @oldObjectID4 AND ReferencedEntityID = @entityID;";
                    cmd.AppendFormat(template, "ObjectMKeyList");

                    template = "UPDATE {0} SET ObjectID1 = @newObjectID1, ObjectID2 = @newObjectID2, ObjectID3 = @newObjectID3, ObjectID4 = @newObjectID4 WHERE ObjectID1 = @oldObjectID1 AND ObjectID2 = @oldObjectID2 AND ObjectID3 = @oldObjectID3 AND ObjectID4 = @oldObjectID4 AND EntityIDForSQL = @entityID;";
                    cmd.AppendFormat(template, "Scheduler");
                    cmd.AppendFormat(template, "Scheduler_Request");

                    // Unlike the simple-key path, the whole batch is sent as one command text.
                    comm.CommandText = cmd.ToString();
                    comm.ExecuteNonQuery();
                }
                transactionScope.Complete();
            }
        }

        public void MoveBefore(Guid id, Guid origin)
        {
            using (var transactionScope = OpenTransactionScope())
            {
                using (DbCommand comm = transactionScope.Connection.CreateCommand())
                {
                    // Reads the sort position of the request to place in front of.
                    comm.CommandText = string.Format("SELECT [Order] FROM Request WHERE RequestID = '{0}';", origin);
                    // When the origin request is not found, -1 is used as its position.
                    var order = (long?) comm.ExecuteScalar() ?? -1;
                    // The moved request takes the origin's position and the origin moves one step
                    // after it: origin at 5 gives id 5 and origin 6. No other rows are shifted.
                    comm.CommandText = string.Format("UPDATE Request SET [Order] = {2} WHERE RequestID = '{0}'; UPDATE Request SET [Order] = {2}+1 WHERE RequestID = '{1}';", id, origin, order);
                    comm.ExecuteNonQuery();
                }
                transactionScope.Complete();
            }
        }

        public FileInfo GetFileInfo(long id)
        {
            FileInfo fileInfo = null;
            using (var connectionScope = OpenConnectionScope())
            {
                using (DbCommand comm = connectionScope.Connection.CreateCommand())
                {
                    // Goes from FileID to its LocalFile row to get the content hash and the stored
                    // length.
                    comm.CommandText = @"SELECT lf.HashCode, lf.Length FROM LocalFile lf JOIN File f ON lf.LocalFileID=f.LocalFileId WHERE f.FileID = @fileId;";
                    comm.AddParameter("@fileId", id);
                    using (DbDataReader dataReader = comm.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (dataReader.Read())
                        {
                            // The hash is stored as a hex string and turned back into bytes.
                            var hash = dataReader.GetString(0).HexToBytes();
                            fileInfo = new FileInfo { Hash = hash, Size = dataReader.GetInt32(1) };
                            // A database row whose content file is missing from the files folder
                            // is reported as no file at all.
                            if (!File.Exists(FileInStoragePath(fileInfo.Hash)))
                                fileInfo = null;
                        }
                    }
                }
            }
            return fileInfo;
        }

        /// <summary>
        /// Same lookup as GetFileInfo(long), but keyed directly by LocalFileID without the File
        /// table.
        /// </summary>
        private FileInfo GetFileInfoByLocalFileId(long id)
        {
            FileInfo fileInfo = null;
            using (var connectionScope = OpenConnectionScope())
            {
                using (DbCommand comm = connectionScope.Connection.CreateCommand())
                {
                    comm.CommandText = @"SELECT HashCode, Length FROM LocalFile  WHERE LocalFileID = @fileId;";
                    comm.AddParameter("@fileId", id);
                    using (DbDataReader dataReader = comm.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (dataReader.Read())
                        {
                            var hash = dataReader.GetString(0).HexToBytes();
                            // The length is read as a 32-bit integer.
                            fileInfo = new FileInfo { Hash = hash, Size = dataReader.GetInt32(1) };
                            if (!File.Exists(FileInStoragePath(fileInfo.Hash)))
                                fileInfo = null;
                        }
                    }
                }
            }
            return fileInfo;
        }

        private static FileInfo GetFileInfo(String filePath)
        {
            // A missing file gives null rather than an exception.
            if (!File.Exists(filePath))
                return null;

            FileInfo fileInfo;
            using (FileStream streamToChecksum = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The hash is computed over the whole stream; Size comes from the stream length,
                // which does not depend on the read position.
                var hash = CryptographyHelper.GetHash(streamToChecksum);
                fileInfo = new FileInfo { Hash = hash, Size = streamToChecksum.Length };
            }
            return fileInfo;
        }
        #endregion
    }
}
