/*
 * Caches the rows of the local Entity table in a dictionary keyed by name. The dictionary is
 * loaded on the first read of All and guarded by _lock. Lookups by name or by EntityId go through
 * that cache and throw LocalStorageException when nothing matches. InsertEntity and Update first
 * write inside a transaction scope and then replace the cached entry, but only if the cache is
 * already loaded; otherwise the next load reads the row from the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Extenders;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Сущности локального хранилища (таблица Entity). Все сущности читаются один раз и держатся
    /// в памяти по имени; вставка и изменение пишутся в БД и в кэш.
    /// </summary>
    internal class EntityController
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly LocalStorage _storage;
        private readonly object _lock = new object();
        /// <summary>
        /// Null until the first read of All, and loaded from then on.
        /// </summary>
        private Dictionary<string, LocalEntity> _all;

        public EntityController(LocalStorage storage)
        {
            _storage = storage;
        }

        /// <summary>
        /// Все сущности хранилища по имени.
        /// </summary>
        public Dictionary<string, LocalEntity> All
        {
            get
            {
                // The lock makes concurrent first reads call Load only once.
                lock (_lock)
                {
                    if (_all == null)
                        _all = Load();
                    return _all;
                }
            }
        }

        public LocalEntity GetEntity(string name)
        {
            LocalEntity entity;
            // The null check comes first because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key. Here a null name gives the same
            // LocalStorageException as an unknown name.
            if (name == null || !All.TryGetValue(name, out entity))
                throw new LocalStorageException(Log, "Сущность {0} не найдена в локальном хранилище", name);
            return entity;
        }

        public LocalEntity GetEntity(long entityId)
        {
            // EntityId is not a dictionary key, so this scans every cached entity and takes the
            // first match.
            var entity = All.Values.FirstOrDefault(e => e.EntityId == entityId);
            if (entity == null)
                throw new LocalStorageException(Log, "Сущность {0} не найдена в локальном хранилище", entityId);
            return entity;
        }

        public long GetEntityId(string name)
        {
            return GetEntity(name).EntityId;
        }

        /// <summary>
        /// Добавляет сущность; EntityId берется из БД. Не заданные (отрицательные) EntityIdForMap и
        /// EntityIdForSql получают собственный идентификатор сущности.
        /// </summary>
        public void InsertEntity(LocalEntity entity)
        {
            using (var transaction = _storage.OpenTransactionScope())
            {
                using (var command = transaction.Connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO Entity ([Name],[EntityIDForSQL],[EntityIDForMap],[SyncMode],[IsMKey]) Values(@name, @entityIdForSql, @entityIdForMap, @syncMode, @isMKey);";
                    command.AddParameter("@name", entity.Name);
                    command.AddParameter("@entityIdForSql", entity.EntityIdForSql);
                    command.AddParameter("@entityIdForMap", entity.EntityIdForMap);
                    command.AddParameter("@syncMode", entity.SyncMode);
                    command.AddParameter("@isMKey", entity.IsMKey);
                    command.ExecuteNonQuery();

                    command.CommandText = "SELECT last_insert_rowid();";
                    // SQLite's last_insert_rowid() gives the rowid of the last insert on this
                    // connection. That is why it runs on the same command right after the INSERT.
                    entity.EntityId = Convert.ToInt64(command.ExecuteScalar());
                }
                // A negative id means not set. For example, inserting with EntityIdForMap -1 and
                // EntityIdForSql 5 and getting EntityId 12 gives Map 12 and Sql 5. The row is then
                // rewritten in the same transaction.
                if (entity.EntityIdForMap < 0 || entity.EntityIdForSql < 0)
                {
                    if (entity.EntityIdForMap < 0)
                        entity.EntityIdForMap = entity.EntityId;
                    if (entity.EntityIdForSql < 0)
                        entity.EntityIdForSql = entity.EntityId;
                    Update(transaction, entity);
                }
                transaction.Complete();
            }

            // The cache is touched only after the scope is disposed, so if a statement throws, the
            // cached dictionary stays as it was.
            lock (_lock)
            {
                if (_all != null)
                    _all[entity.Name] = entity;
            }
        }

        /// <summary>
        /// Записывает сущность по ее EntityId.
        /// </summary>
        public void Update(LocalEntity entity)
        {
            using (var transaction = _storage.OpenTransactionScope())
            {
                Update(transaction, entity);
                transaction.Complete();
            }

            lock (_lock)
            {
                if (_all != null)
                    _all[entity.Name] = entity;
            }
        }

        /// <summary>
        /// Shared by InsertEntity and the public Update, so that the id fix-up runs inside the
        /// insert's own transaction.
        /// </summary>
        private static void Update(IConnectionScope scope, LocalEntity entity)
        {
            using (var command = scope.Connection.CreateCommand())
            {
                command.CommandText = "UPDATE Entity SET [Name]=@name, [EntityIDForSQL]=@entityIdForSql, [EntityIDForMap]=@entityIdForMap, [SyncMode]=@syncMode, [IsMKey]=@isMKey WHERE [EntityID]=@entityId;";
                command.AddParameter("@name", entity.Name);
                command.AddParameter("@entityIdForSql", entity.EntityIdForSql);
                command.AddParameter("@entityIdForMap", entity.EntityIdForMap);
                command.AddParameter("@syncMode", entity.SyncMode);
                command.AddParameter("@isMKey", entity.IsMKey);
                // The row is matched by EntityId, so the name can be rewritten like the other
                // columns.
                command.AddParameter("@entityId", entity.EntityId);
                command.ExecuteNonQuery();
            }
        }

        private Dictionary<string, LocalEntity> Load()
        {
            var result = new Dictionary<string, LocalEntity>();
            using (var scope = _storage.OpenConnectionScope())
            using (var command = scope.Connection.CreateCommand())
            {
                command.CommandText = "SELECT [EntityID],[Name],[EntityIDForSQL],[EntityIDForMap],[SyncMode],[IsMKey] FROM Entity";
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var entity = new LocalEntity
                        {
                            EntityId = reader.GetInt64(0),
                            Name = reader.GetString(1),
                            EntityIdForSql = reader.GetInt64(2),
                            EntityIdForMap = reader.GetInt64(3),
                            SyncMode = (SyncModeEnum)reader.GetInt32(4),
                            IsMKey = reader.GetInt32(5)
                        };
                        // Dictionary.Add throws ArgumentException if two rows share a name.
                        result.Add(entity.Name, entity);
                    }
                }
            }
            return result;
        }
    }
}
