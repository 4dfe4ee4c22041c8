/*
 * Stores imported files under a path built from their content hash and records them in the
 * LocalFile table. It also reads and sets the sync modes of entities and attributes, deletes
 * locally stored objects, reads object headers, and writes attribute values row by row into object
 * tables. Database writes here go through OpenTransactionScope and the reads here go through
 * OpenConnectionScope; commands come from the scope's connection and get their values through
 * AddParameter. DeleteObject chooses a compound-key or simple-key path from the entity's IsMKey
 * flag and wraps it in an outer scope, and each helper opens its own scope inside that one.
 * GetHeader and GetObjectHeader both pass their single row to ReadObjectHeader, which depends on
 * the column order of their SELECT lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Offline.Common.Helpers;
using FileInfo = TalbeVia.Offline.Common.FileInfo;

namespace TalbeVia.Client.Offline.Data
{
    public partial class LocalStorage
    {
        /// <summary>
        /// Импорт файла из потока данных
        /// </summary>
        /// <param name="stream">Поток исходных данных</param>
        /// <returns>Информация о таблице, если таковая задана</returns>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="stream"/> is not readable.</exception>
        /// <exception cref="LocalDataException">Unable to import file.</exception>
        /// <exception cref="ObjectDisposedException">Объект не существует.</exception>
        public FileInfo ImportFile(Stream stream)
        {
            Log.Debug("LocalStorage.ImportFile: вход в метод");
            // The hash is the only input to the storage path, and its hex form is the key of the
            // LocalFile row, so equal content maps to the same path and record.
            var hash = CryptographyHelper.GetHash(stream);
            var filePath = FileInStoragePath(hash);
            CheckDirectory(filePath);
            var existedFileInfo = GetFileInfo(filePath);
            // A record whose stored hash equals the new one means the content is already stored,
            // so that record is returned without copying the file or touching the database.
            if (existedFileInfo != null && hash.SequenceEqual(existedFileInfo.Hash))
            {
                Log.Debug("LocalStorage.ImportFile: выход из метода");
                return existedFileInfo;
            }
            try
            {
                FileInfo result;
                // FileMode.Create truncates any file already at the path, so old content is
                // overwritten rather than appended to.
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    Log.DebugFormat("выполняется копирование файла {0}", hash.ToHex());

                    // Copies in 64 KiB chunks. Read returns 0 only at end of stream, and only the
                    // r bytes actually read are written.
                    const int bufferSize = 64 * 1024;
                    var buffer = new byte[bufferSize];
                    // Rewinds the source so the copy starts at the first byte wherever hashing
                    // left the position; setting Position needs a seekable stream.
                    stream.Position = 0;
                    int r;
                    while ((r = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileStream.Write(buffer, 0, r);
                    }
                    // Size is the length of the written file after every chunk is copied, not a
                    // length reported by the source stream.
                    result = new FileInfo { Hash = hash, Size = fileStream.Length };
                }

                //запись о файле в базу
                if (existedFileInfo == null)
                {
                    // With no prior record, InsertFileDb gets a null name, so the hash hex becomes
                    // the file's original name.
                    InsertFileDb(null, result);
                }
                else
                {
                    //обновлять только длину, имя файла не трогаем
                    Log.InfoFormat("файл {0} изменился. Будет произведено обновление", existedFileInfo.Hash.ToHex());
                    using (var tx = OpenTransactionScope())
                    {
                        using (var cmd = tx.Connection.CreateCommand())
                        {
                            // Only Length and LastAccessTime change, so the OriginalName set at
                            // first import is kept. The row is matched by the hex form of the
                            // hash.
                            cmd.CommandText = "UPDATE LocalFile SET Length=@length, LastAccessTime=datetime('now','localtime') WHERE HashCode=@hash;";
                            cmd.AddParameter("@hash", result.Hash.ToHex());
                            cmd.AddParameter("@length", result.Size);

                            var affectedRows = cmd.ExecuteNonQuery();
                            // A count other than one is only logged, and the method still returns
                            // the new FileInfo.
                            if (affectedRows != 1)
                            {
                                Log.WarnFormat("Было изменено {0} файлов {1}", affectedRows, result.Hash.ToHex());
                            }
                        }
                        // Complete is reached only after the UPDATE ran without throwing.
                        tx.Complete();
                    }
                }
                return result;
            }
            catch (IOException exception)
            {
                // Only IOException is wrapped, with the hash hex in the message. Other exceptions
                // from hashing or the database propagate unchanged.
                throw new LocalDataException(
                    string.Format("Ошибка импорта файла {0}", hash.ToHex()), exception, Log);
            }
        }

        /// <summary>
        /// Upserts a LocalFile row keyed by the hash hex. It tries UPDATE first and INSERTs only
        /// when no row matched, so calling it twice for one hash leaves a single row with the
        /// latest length and name.
        /// </summary>
        private void InsertFileDb(string fileName, FileInfo fileInfo)
        {
            Log.DebugFormat("сохранение файла {0} в БД ЛХД", fileInfo.Hash.ToHex());

            using (var tx = OpenTransactionScope())
            {
                using (var cmd = tx.Connection.CreateCommand())
                {
                    var hashString = fileInfo.Hash.ToHex();

                    cmd.CommandText = "UPDATE LocalFile SET Length=@length,OriginalName=@originalName,LastAccessTime=datetime('now','localtime') WHERE HashCode=@hash;";
                    cmd.AddParameter("@hash", hashString);
                    cmd.AddParameter("@length", fileInfo.Size);
                    // A null or empty fileName stores the hash hex as OriginalName, which is the
                    // case for every call from ImportFile.
                    cmd.AddParameter("@originalName", String.IsNullOrEmpty(fileName) ? hashString : fileName);

                    var updated = cmd.ExecuteNonQuery();
                    if (updated == 0)
                    {
                        // The INSERT names no columns, so it relies on the table's column order: a
                        // null first value, then hash, length, original name and local access
                        // time. It reuses the parameters already bound for the UPDATE.
                        cmd.CommandText = "INSERT INTO LocalFile VALUES(null,@hash,@length,@originalName,datetime('now','localtime'))";
                        cmd.ExecuteNonQuery();
                    }
                }
                // The update and the possible insert share this scope and are completed together.
                tx.Complete();
            }
        }

        /// <summary>
        /// Sets the sync mode of a whole entity when attributeName is empty, otherwise of an
        /// attribute, and reports whether any row changed. Rejecting negative modes keeps -1 free
        /// as GetEntitySyncMode's not-found value.
        /// </summary>
        public bool SetEntitySyncMode(string entityName, string attributeName, int mode)
        {
            if (mode < 0)
            {
                throw new LoggedArgumentException("Отрицательное значение режима синхронизации.", "mode", Log);
            }

            if (string.IsNullOrEmpty(entityName))
            {
                throw new LoggedArgumentNullException("Не указано имя сущности", "entityName", Log);
            }

            bool result;
            using (var tx = OpenTransactionScope())
            {
                using (var command = tx.Connection.CreateCommand())
                {
                    // In the attribute form, the subquery takes attributes named attributeName on
                    // every entity that shares EntityIDForMap with the named entity, so one call
                    // can change that attribute on several mapped entities. Rows already at the
                    // mode are skipped.
                    command.CommandText = string.IsNullOrEmpty(attributeName)
                        ? "UPDATE Entity SET SyncMode=@syncMode WHERE Name=@entityName"
                        : "\r\nUPDATE Attribute\r\nSET SyncMode=@syncMode\r\nWHERE SyncMode<>@syncMode AND AttributeId in\r\n(SELECT AttributeId\r\nFROM Attribute a JOIN Entity e0 ON a.EntityID=e0.EntityID JOIN Entity e ON e.EntityIDForMap=e0.EntityIDForMap\r\nWHERE e.Name=@entityName AND a.Name=@attributeName\r\n)";
                    command.AddParameter("@entityName", entityName);
                    command.AddParameter("@syncMode", mode);

                    // The attribute parameter is bound only when the attribute query is used.
                    if (!string.IsNullOrEmpty(attributeName))
                    {
                        command.AddParameter("@attributeName", attributeName);
                    }

                    var count = command.ExecuteNonQuery();
                    // In the attribute form, a call where every matching row already has the mode
                    // returns false because of the SyncMode<>@syncMode filter. The entity form has
                    // no such filter.
                    result = count > 0;
                }
                tx.Complete();
            }

            return result;
        }

        /// <summary>
        /// Reads the sync mode of an entity or, when attributeName is given, of the attribute with
        /// that name on any entity sharing the named entity's EntityIDForMap. ExecuteScalar takes
        /// the first row when several match, and no row yields -1.
        /// </summary>
        public int GetEntitySyncMode(string entityName, string attributeName)
        {
            using (var scope = OpenConnectionScope())
            {
                using (var command = scope.Connection.CreateCommand())
                {
                    command.CommandText = string.IsNullOrEmpty(attributeName)
                        ? "Select SyncMode FROM Entity WHERE Name=@entityName"
                        : "Select a.SyncMode FROM Attribute a JOIN Entity e0 ON a.EntityID=e0.EntityID " +
                          "JOIN Entity e ON e.EntityIDForMap=e0.EntityIDForMap " +
                          "WHERE e.Name=@entityName AND a.Name=@attributeName";
                    command.AddParameter("@entityName", entityName);

                    if (!string.IsNullOrEmpty(attributeName))
                    {
                        command.AddParameter("@attributeName", attributeName);
                    }

                    var rawResult = command.ExecuteScalar();
                    return rawResult != null ? Convert.ToInt32(rawResult) : -1;
                }
            }
        }

        /// <summary>
        /// Deletes the object with key id from the entity named entityName and returns false when
        /// it has no header. keepReferencies is passed only to the simple-key path.
        /// </summary>
        public bool DeleteObject(CompoundKey id, string entityName, bool keepReferencies)
        {
            Log.DebugFormat(
                "<LocalStorage> : DeleteObject : [{0}] id [{1}] type [{2}]",
                DateTime.Now, id, entityName);
            // The resolved LocalEntity supplies IsMKey, EntityId and EntityIdForSql, which choose
            // the tables and the id used by the deletes.
            var entity = Entities.GetEntity(entityName);
            //так как выполняется много запросов здесь нужна транзакция
            using (var tx = OpenTransactionScope())
            {
                // IsMKey equal to 1 selects the four-part MKey tables; any other value takes the
                // simple-key path.
                var result = entity.IsMKey == 1
                    ? DeleteObjectWithCompoundKey(id, entity)
                    : DeleteObjectWithSimpleKey(id, entity, keepReferencies);
                tx.Complete();
                return result;
            }
        }

        /// <summary>
        /// Deletes a compound-key object from the MKey tables and its scheduler entries, and
        /// removes ObjectMKeyList rows that point to it. Returns false when no MKeyObjectHeader row
        /// exists, in which case nothing is deleted.
        /// </summary>
        private bool DeleteObjectWithCompoundKey(CompoundKey id, LocalEntity entity)
        {
            var id1 = id.Length > 1 ? GuidHelper.ConvertToLong(id[0]) : 0;
            // Missing key parts become 0, e.g. a two-part key gives id3 = id4 = 0, so every header
            // column ObjectID1..4 is compared to a value.
            var id2 = id.Length >= 2 ? GuidHelper.ConvertToLong(id[1]) : 0;
            var id3 = id.Length >= 3 ? GuidHelper.ConvertToLong(id[2]) : 0;
            var id4 = id.Length >= 4 ? GuidHelper.ConvertToLong(id[3]) : 0;
            bool result;
            using (var tx = OpenTransactionScope())
            {
                using (var cmd = tx.Connection.CreateCommand())
                {
                    cmd.AddParameter("@objectID1", id1);
                    cmd.AddParameter("@objectID2", id2);
                    cmd.AddParameter("@objectID3", id3);
                    cmd.AddParameter("@objectID4", id4);
                    cmd.AddParameter("@entityId", entity.EntityId);


                    cmd.CommandText =
                        "SELECT 1 " +
                        "FROM MKeyObjectHeader " +
                        "WHERE ObjectID1 = @objectID1 AND ObjectID2 = @objectID2 AND ObjectID3 = @objectID3 " +
                        "AND ObjectID4 = @objectID4 AND EntityID = @entityID;";

                    // The header probe decides the whole outcome; without a header no table is
                    // touched.
                    var headerExists = cmd.ExecuteScalar() != null;
                    if (!headerExists)
                    {
                        result = false;
                    }
                    else
                    {
                        // All deletes run as one batch with the same bound parameters. The
                        // Scheduler tables are matched on their EntityIDForSQL column using the
                        // entity's EntityId, and the final statement removes ObjectMKeyList rows
                        // whose referenced key is this object.
                        cmd.CommandText =
                        "DELETE FROM MKeyObject WHERE ObjectID1 = @objectID1 AND ObjectID2 = @objectID2 AND ObjectID3 = @objectID3 " +
                        "AND ObjectID4 = @objectID4 AND EntityID = @entityID;" +

                        "DELETE FROM MKeyObjectReference WHERE ObjectID1 = @objectID1 AND ObjectID2 = @objectID2 AND ObjectID3 = @objectID3 " +
                        "AND ObjectID4 = @objectID4 AND EntityID = @entityID;" +

                        "DELETE FROM Scheduler WHERE ObjectID1 = @objectID1 AND ObjectID2 = @objectID2 AND ObjectID3 = @objectID3 " +
                        "AND ObjectID4 = @objectID4 AND EntityIDForSQL = @entityID;" +

                        "DELETE FROM Scheduler_Request WHERE ObjectID1 = @objectID1 AND ObjectID2 = @objectID2 AND ObjectID3 = @objectID3 " +
                        "AND ObjectID4 = @objectID4 AND EntityIDForSQL = @entityID;" +

                        "DELETE FROM MKeyObjectHeader WHERE ObjectID1 = @objectID1 AND ObjectID2 = @objectID2 AND ObjectID3 = @objectID3 " +
                        "AND ObjectID4 = @objectID4 AND EntityID = @entityID;" +

                        "DELETE FROM ObjectMKeyList WHERE ReferencedObjectID1 = @objectID1 AND ReferencedObjectID2 = @objectID2 " +
                        "AND ReferencedObjectID3 = @objectID3 AND ReferencedObjectID4 = @objectID4 AND ReferencedEntityID = @entityId";
                        cmd.ExecuteNonQuery();
                        result = true;
                    }
                }

                tx.Complete();
            }

            return result;
        }

        /// <summary>
        /// Deletes a simple-key object's data rows, scheduler entries and list links. When
        /// keepReferencies is set and other objects still reference it, the header stays with
        /// SyncMode 0 instead of being removed.
        /// </summary>
        private bool DeleteObjectWithSimpleKey(CompoundKey id, LocalEntity entity, bool keepReferencies)
        {
            // A key with other than exactly one part yields -1 as the object id.
            long objectId = id.Length == 1 ? GuidHelper.ConvertToLong(id[0]) : -1;

            bool result;
            using (var tx = OpenTransactionScope())
            {
                using (var cmd = tx.Connection.CreateCommand())
                {
                    cmd.AddParameter("@objectID", objectId);
                    cmd.AddParameter("@entityIDForSQL", entity.EntityIdForSql);

                    cmd.CommandText = "SELECT * " +
                        "FROM ObjectHeader WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;";

                    bool headerExists;
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Any returned row counts as an existing header.
                        headerExists = reader.Read();
                    }

                    if (!headerExists)
                    {
                        //объект не найден, ничего не удаляем
                        result = false;
                    }
                    else
                    {
                        var referenciesExists = false;

                        // The reference probes run only when keepReferencies is true; otherwise
                        // referenciesExists stays false and the header is deleted.
                        if (keepReferencies)
                        {
                            cmd.CommandText = string.Format(
                                    "SELECT * FROM {0} WHERE ReferencedObjectID = @objectID AND ReferencedEntityIDForSQL = @entityIDForSQL",
                                    "ObjectReference");
                            using (var reader = cmd.ExecuteReader())
                            {
                                referenciesExists = reader.Read();
                            }

                            cmd.CommandText = string.Format(
                                    "SELECT * FROM {0} WHERE ReferencedObjectID = @objectID AND ReferencedEntityIDForSQL = @entityIDForSQL",
                                    "MKeyObjectReference");
                            using (var reader = cmd.ExecuteReader())
                            {
                                // An incoming reference in either ObjectReference or
                                // MKeyObjectReference is enough to keep the header.
                                referenciesExists = referenciesExists || reader.Read();
                            }
                        }

                        // These deletes run in both cases: the object's list, record and request
                        // rows; its scheduler entries, where ObjectID2..4 = 0 marks a simple key;
                        // ObjectList rows pointing to it; and its outgoing references.
                        cmd.CommandText = 
                                "DELETE FROM ObjectListDetail WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectListRecord WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectMKeyList WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectRecord WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectRecordEx WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM Request_Object WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM Scheduler WHERE ObjectID1 = @objectID AND ObjectID2 = 0 AND ObjectID3 = 0 AND ObjectID4 = 0 AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM Scheduler_Request WHERE ObjectID1 = @objectID AND ObjectID2 = 0 AND ObjectID3 = 0 AND ObjectID4 = 0 AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectList WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectList WHERE ReferencedObjectID = @objectID AND ReferencedEntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectReference WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;";

                        if (referenciesExists)
                        {
                            // A referenced object keeps its ObjectHeader row with SyncMode set to
                            // 0, and the incoming reference rows are left in place.
                            cmd.CommandText += 
                                "UPDATE ObjectHeader SET SyncMode = 0 " +
                                "WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;";
                        }
                        else
                        {
                            // Without kept references, the header goes, and so do the incoming
                            // references in both reference tables.
                            cmd.CommandText +=
                                "DELETE FROM ObjectHeader WHERE ObjectID = @objectID AND EntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM ObjectReference WHERE ReferencedObjectID = @objectID AND ReferencedEntityIDForSQL = @entityIDForSQL;" +
                                "DELETE FROM MKeyObjectReference WHERE ReferencedObjectID = @objectID AND ReferencedEntityIDForSQL = @entityIDForSQL;";
                        }
                        cmd.ExecuteNonQuery();
                        result = true;
                    }
                }
                tx.Complete();
            }

            return result;
        }

        /// <summary>
        /// Получает заголовок объекта
        /// </summary>
        /// <param name="key">Ключ объекта, заголовок которого необходимо получить</param>
        /// <returns></returns>
        public ObjectHeader GetHeader(BusinessObjectKey key)
        {
            ObjectHeader result = null;
            Log.Debug("LocalStorage.GetHeader: Открывается соедиение c SQLite");
            // Looks up the header for key.ObjectType and the key parts and returns null when none
            // matches. Keys with more than one part are read from MKeyObjectHeader joined on
            // EntityID, and single-part keys from ObjectHeader joined on EntityIDForSQL.
            using (var globalScope = OpenConnectionScope())
            {
                using (var cmd = globalScope.Connection.CreateCommand())
                {
                    var select = string.Format(@"
SELECT e.[Name] as EntityName, oh.LastAccessTime, oh.ServerLastUpdateTime, oh.LocalStatus, oh.SyncMode
FROM {0} oh
JOIN Entity e ON oh.{1}=e.{1}
WHERE e.[Name]=@entityName", 
                    (key.Key.Length > 1) ? "MKeyObjectHeader" : "ObjectHeader", 
                    (key.Key.Length > 1) ? "EntityID" : "EntityIDForSQL");

                    if (key.Key.Length > 1)
                    {
                        var keyPart = String.Empty;
                        for (var i = 0; i < key.Key.Length; i++)
                        {
                            // Each key part adds one condition, e.g. a two-part key appends " AND
                            // ObjectID1=@objectid1 AND ObjectID2=@objectid2". ObjectID columns
                            // beyond the key's length are not filtered.
                            keyPart += String.Format(" AND ObjectID{0}=@objectid{0}", i + 1);
                            // Key parts are Guids, turned into the stored long form by
                            // GuidHelper.ConvertToLong.
                            cmd.AddParameter(String.Format("@objectid{0}", i + 1), GuidHelper.ConvertToLong(key.Key[i]));
                        }

                        select += keyPart;
                    }
                    else
                    {
                        select += " AND ObjectID=@objectid";
                        cmd.AddParameter("@objectid", GuidHelper.ConvertToLong(key.Key[0]));
                    }
                    cmd.AddParameter("@entityName", key.ObjectType);

                    cmd.CommandText = select;
                    cmd.Prepare();
                    Log.Debug("LocalStorage.GetHeader: осуществляем вызов SQL запроса");
                    // SingleRow reads at most one header. The SELECT's column order must match the
                    // indexes used by ReadObjectHeader.
                    using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (reader.Read())
                        {
                            Log.Debug("LocalStorage.GetHeader: Заполняет возвращаемый объект полученными данными");
                            // The header's key is the one passed in, not a value read from the
                            // row.
                            result = ReadObjectHeader(reader, key.Key);
                        }
                        reader.Close();
                    }
                }
            }
            Log.Debug("LocalStorage.GetHeader: выход");
            return result;
        }

        /// <summary>
        /// Получает заголовок объекта
        /// </summary>
        /// <param name="id">Идентификатор объекта, заголовок которого необходимо получить</param>
        /// <returns></returns>
        public ObjectHeader GetObjectHeader(long id)
        {
            ObjectHeader result = null;
            // Finds a simple-key header by numeric object id alone, limited to rows whose
            // EntityIDForSQL is 0, and joins Entity on EntityID instead of EntityIDForSQL. Returns
            // null when no row matches.
            using (var globalScope = OpenConnectionScope())
            {
                using (var cmd = globalScope.Connection.CreateCommand())
                {
                    cmd.CommandText = @"SELECT 
                    e.Name as EntityName,
                    oh.LastAccessTime,
                    oh.ServerLastUpdateTime,
                    oh.LocalStatus,
                    oh.SyncMode
                    FROM ObjectHeader oh
                    JOIN Entity e ON oh.EntityID=e.EntityID
                    WHERE oh.ObjectID=@objectid AND oh.EntityIDForSQL=0";
                    cmd.AddParameter("@objectid", id);
                    using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (reader.Read())
                        {
                            // The numeric id is turned back into a one-part CompoundKey through
                            // GuidHelper.GetGuid for the returned header.
                            result = ReadObjectHeader(reader, new CompoundKey(new Guid[] { GuidHelper.GetGuid(id) }));
                        }
                        reader.Close();
                    }
                }
            }
            return result;
        }

        private static ObjectHeader ReadObjectHeader(IDataReader reader, CompoundKey key)
        {
            // Fills an ObjectHeader from columns 0 to 4 in a fixed order: entity name, last access
            // time, server update time, local status and sync mode.
            var header = new ObjectHeader();
            header.Key = key;
            header.EntityName = reader.GetString(0);
            // A null last access time becomes DateTime.MinValue, while a null server time below
            // stays null and a present one goes through CommonUtils.ConvertTo.
            header.LastAccessTime = reader.IsDBNull(1) ? DateTime.MinValue : reader.GetDateTime(1);
            header.ServerLastUpdateTime = reader.IsDBNull(2) ? (DateTime?)null : CommonUtils.ConvertTo<DateTime>(reader[2]);
            // LocalStatus and SyncMode are read with no null check, and the status integer is cast
            // straight to LocalObjectState.
            header.Status = (LocalObjectState)reader.GetInt32(3);
            header.SyncMode = reader.GetInt32(4);

            return header;
        }

        /// <summary>
        /// Сохраняет объект в базу данных
        /// </summary>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="baseKeyParameters">Ключ</param>
        /// <param name="attributes">Атрибуты таблицы объекта</param>
        /// <param name="members">Значения атрибутов</param>
        private void PutObject(string tableName,
            Dictionary<string, IDbDataParameter> baseKeyParameters,
            IEnumerable<ILocalBaseAttribute> attributes, Dictionary<string, object> members)
        {
            // Single-record form: row numbers come from RowNumber and columns from FieldName.
            PutObject(tableName, baseKeyParameters, attributes, members, false);
        }

        /// <summary>
        /// Сохраняет объект в базу данных
        /// </summary>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="baseKeyParameters">Ключ</param>
        /// <param name="attributes">Атрибуты таблицы объекта</param>
        /// <param name="members">Значения атрибутов</param>
        /// <param name="listMode">Признак таблицы с множеством записей для объекта</param>
        private void PutObject(string tableName, Dictionary<string, IDbDataParameter> baseKeyParameters,
            IEnumerable<ILocalBaseAttribute> attributes, Dictionary<string, object> members, bool listMode)
        {
            //запрос для проверки, заданы ли значения параметров
            var parameters = new Dictionary<string, IDbDataParameter>(baseKeyParameters);

            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }

            var attributesList = attributes.ToList();

            // Every row of the object is written inside this one scope, which is completed only
            // after the last row.
            using (var tx = OpenTransactionScope())
            {
                using (var cmdCheck = tx.Connection.CreateCommand())
                {
                    var parameterRowNumber = cmdCheck.CreateParameter("@rowNumber", 0);
                    // RowNumber is added to the copied dictionary, so the caller's
                    // baseKeyParameters stays unchanged. This one parameter is reused, and its
                    // value is set again for each row below.
                    parameters.Add("RowNumber", parameterRowNumber);

                    var sb = new StringBuilder(
                        parameters.Sum(kvp => kvp.Key.Length + kvp.Value.ParameterName.Length) + (parameters.Count * 5));
                    foreach (var kvp in parameters)
                    {
                        // Keys are column names and values their parameters, e.g. {ObjectID:
                        // @objectID, RowNumber: @rowNumber} gives "ObjectID=@objectID AND
                        // RowNumber=@rowNumber". The same clause is the WHERE of both the probe
                        // and the UPDATE.
                        sb.AppendFormat("{0}={1} AND ", kvp.Key, kvp.Value.ParameterName);
                    }
                    // Drops the final " AND ", which is five characters. The builder is never
                    // empty here because RowNumber is always present.
                    sb.Length -= 5; //удаляем хвостовой AND
                    var parameterClause = sb.ToString();

                    // Table and column names go into the SQL text as given; only values are bound
                    // as parameters.
                    cmdCheck.CommandText = string.Format("SELECT 1 FROM {0} WHERE {1}", tableName, parameterClause);
                    // Each distinct row number becomes one table row, taken from ListRowNumber in
                    // list mode and from RowNumber otherwise. List mode needs every attribute to
                    // be an ILocalAttribute, or the cast throws.
                    var rowNumbers =
                        attributesList.Select(
                        a => listMode ? ((ILocalAttribute)a).ListRowNumber : a.RowNumber).Distinct();
                    foreach (var currentRowNumber in rowNumbers)
                    {
                        parameterRowNumber.Value = currentRowNumber;
                        // Only attributes of the current row that have an entry in members under
                        // their Name are written. Columns of attributes without an entry are not
                        // part of the statement.
                        var attributesForInsert = attributesList.Where(
                            t => (listMode && ((ILocalAttribute)t).ListRowNumber == currentRowNumber
                                || !listMode && t.RowNumber == currentRowNumber) && members.ContainsKey(t.Name)
                            ).ToArray();
                        // Numbering restarts for each row, so the first value is @param0. Each row
                        // builds a new UPDATE or INSERT command, so the names do not clash.
                        var parameterNumber = -1;

                        //добавляем параметры
                        cmdCheck.AddOrUpdateParameters(parameters.Values);
                        cmdCheck.Prepare();
                        // Whether the probe finds a row decides between UPDATE and INSERT for this
                        // row number.
                        var exists = cmdCheck.ExecuteScalar() != null;
                        if (exists)
                        {
                            //если строки нет, делаем INSERT, если есть - UPDATE
                            using (var cmdUpdate = tx.Connection.CreateCommand())
                            {
                                cmdUpdate.AddOrUpdateParameters(parameters.Values);
                                var stringBuilder = new StringBuilder(
                                    attributesForInsert.Sum(a => a.FieldName.Length) + (attributesForInsert.Length) * 10);
                                foreach (var attribute in attributesForInsert)
                                {
                                    var val = members[attribute.Name];
                                    var type = val != null ? val.GetType() : typeof(object);
                                    // Guid values are stored as their string form and DateTime
                                    // values as DB_DATETIME_FORMAT text; anything else, including
                                    // null, is bound as it is.
                                    var parameter = cmdUpdate.AddParameter(
                                        string.Format("@param{0}", ++parameterNumber),
                                        (val != null && type == typeof(Guid))
                                        ? val.ToString()
                                        : ((type == typeof(DateTime)) ? ((DateTime)val).ToString(DB_DATETIME_FORMAT) : val));
                                    // List mode writes to ListFieldName columns and other tables
                                    // to FieldName.
                                    stringBuilder.Append(listMode ? ((ILocalAttribute)attribute).ListFieldName : attribute.FieldName);
                                    stringBuilder.Append("=");
                                    stringBuilder.Append(parameter.ParameterName);
                                    stringBuilder.Append(",");
                                }
                                // If no attribute of this row has a value, the UPDATE is skipped.
                                // Otherwise the trailing comma is dropped first.
                                if (stringBuilder.Length > 0)
                                {
                                    stringBuilder.Length -= 1;
                                    cmdUpdate.CommandText = string.Format(
                                        "UPDATE {0} SET {1} WHERE {2}",
                                        tableName, stringBuilder, parameterClause);
                                    cmdUpdate.ExecuteNonQuery();
                                }
                            }
                        }
                        else
                        {
                            using (var cmdInsert = tx.Connection.CreateCommand())
                            {
                                cmdInsert.AddOrUpdateParameters(parameters.Values);
                                var attributeNameLength = attributesForInsert.Sum(a => a.FieldName.Length) + attributesForInsert.Length;
                                var stringBuilderColumn = new StringBuilder(attributeNameLength);
                                var stringBuilderValue = new StringBuilder(attributesForInsert.Length * 9);
                                foreach (var attribute in attributesForInsert)
                                {
                                    var val = members[attribute.Name];
                                    var type = val != null ? val.GetType() : typeof(object);
                                    // Values are converted the same way as for the UPDATE branch.
                                    var parameter = cmdInsert.AddParameter(
                                        string.Format("@param{0}", ++parameterNumber),
                                        (val != null && type == typeof(Guid))
                                        ? val.ToString()
                                        : ((type == typeof(DateTime)) ? ((DateTime)val).ToString(DB_DATETIME_FORMAT) : val));
                                    //prefix для нормального добавления пустой коллекции
                                    stringBuilderColumn.Append(",");
                                    stringBuilderColumn.Append(
                                        listMode ? ((ILocalAttribute)attribute).ListFieldName : attribute.FieldName);
                                    stringBuilderValue.Append(",");
                                    stringBuilderValue.Append(parameter.ParameterName);
                                }
                                // A row none of whose attributes has a value is not inserted, so
                                // no row holding only key columns is created.
                                if (stringBuilderColumn.Length > 0)
                                {
                                    //колонки с ключом
                                    var requiredParameterNameLength = parameters.Keys.Sum(@field => @field.Length)
                                        + parameters.Count;
                                    var requiredColumn = new StringBuilder(requiredParameterNameLength);
                                    // The key column names and their parameter names are built in
                                    // two passes over the same dictionary. They stay aligned
                                    // because Keys and Values enumerate in the same order.
                                    foreach (var @field in parameters.Keys)
                                    {
                                        requiredColumn.Append(@field);
                                        requiredColumn.Append(",");
                                    }
                                    requiredColumn.Length -= 1;
                                    //значения колонок с ключом
                                    var requiredValueNameLength = parameters.Values.Sum(parameter => parameter.ParameterName.Length)
                                        + parameters.Count;
                                    var requiredValue = new StringBuilder(requiredValueNameLength);
                                    foreach (var parameter in parameters.Values)
                                    {
                                        requiredValue.Append(parameter.ParameterName);
                                        requiredValue.Append(",");
                                    }
                                    requiredValue.Length -= 1;

                                    // Key columns come first, and each value column brings its own
                                    // leading comma. For example, keys ObjectID and RowNumber with
                                    // one value give "INSERT INTO T(ObjectID,RowNumber,Col)
                                    // VALUES(@objectID,@rowNumber,@param0)".
                                    cmdInsert.CommandText = string.Format("INSERT INTO {0}({1}{3}) VALUES({2}{4})",
                                        tableName, requiredColumn, requiredValue, stringBuilderColumn, stringBuilderValue);
                                    cmdInsert.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }
                // Reached only when every row's probe and write ran without throwing.
                tx.Complete();
            }
        }
    }
}
