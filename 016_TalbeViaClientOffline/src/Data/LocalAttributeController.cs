/*
 * Reads and writes attribute schema rows in the local SQLite store and keeps two lazy caches:
 * attribute arrays per entity id and detail-attribute arrays per list attribute id. Every read
 * funnels through ReadAttribute, which picks the concrete attribute class by type and, for
 * MultiList, fills its detail attributes from the detail cache. Schema by entity id or entity name
 * is cached, while schema by object key is queried every time and deduplicated through
 * DistinctScheme. Inserts and updates run in a transaction scope and do not touch either cache,
 * and ClearCache empties only the entity map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Exceptions;
using System.Data.Common;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Helpers;
using log4net;

namespace TalbeVia.Client.Offline.Data {
    internal class LocalAttributeController {
        /// <summary>
        /// Entity e is joined to the attribute's owner e0 through e.EntityIDForMap. This lists, for
        /// each entity, the attributes of the entity it maps to, and returns e's own id as
        /// BaseEntityId. ReadAttribute reads these thirteen columns by position, so their order
        /// must not change.
        /// </summary>
        private const string SelectAttributesSchemeCommand = @"
SELECT a.AttributeId,a.EntityId,a.Name,a.AttributeType,a.AttributeDataType,a.SyncMode,a.RowNumber,a.FieldName,a.ListRowNumber,a.ListFieldName, a.SourceAttributeID, a.BaseAttributeID, e.EntityId as [BaseEntityId]
FROM Attribute a 
JOIN Entity e0 ON a.EntityID=e0.EntityID
JOIN Entity e ON e.EntityIDForMap=e0.EntityID
";

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Filled by GetAttributeSchema(long) and emptied by ClearCache. An entity with no
        /// attributes is cached as an empty array.
        /// </summary>
        private readonly ConcurrentDictionary<long, ILocalAttribute[]> _entityAttributeMap = new ConcurrentDictionary<long, ILocalAttribute[]>();
        private readonly LocalStorage _storage;

        /// <summary>
        /// Keyed by the list attribute's id and filled by GetDetailAttributeSchema. No code here
        /// ever clears it.
        /// </summary>
        private readonly ConcurrentDictionary<long, LocalDetailAttribute[]> _detailAttributes = new ConcurrentDictionary<long, LocalDetailAttribute[]>();

        /// <summary>
        /// Header column names that CheckMembers accepts even though they are not attribute rows.
        /// </summary>
        public readonly Dictionary<string, Type> SystemHeaderAttributes = new Dictionary<string, Type> {
            {"EntityName", typeof (string)},
            {"LocalStatus", typeof (int)},
            {"SyncMode", typeof (int)},
            {"LastAccessTime", typeof (DateTime)},
            {"ServerLastUpdateTime", typeof (DateTime)},
            {"LastSyncTime", typeof (DateTime)}
        };

        public LocalAttributeController(LocalStorage storage) {
            _storage = storage;
        }

        /// <summary>
        /// Groups attributes by RowNumber, keeping input order within each group. Empty input gives
        /// an empty dictionary.
        /// </summary>
        public static Dictionary<long, List<ILocalAttribute>> PrepareScheme(IEnumerable<ILocalAttribute> list) {
            var dict = new Dictionary<long, List<ILocalAttribute>>();
            foreach (var attribute in list) {
                List<ILocalAttribute> row;
                if (!dict.TryGetValue(attribute.RowNumber, out row)) {
                    row = new List<ILocalAttribute>();
                    dict.Add(attribute.RowNumber, row);
                }
                row.Add(attribute);
            }

            return dict;
        }

        /// <summary>
        /// Removes duplicates, keeping the first match in place unless a later duplicate is the
        /// entity's own attribute. For example, if "Price" comes first with EntityId 5 and
        /// BaseEntityId 7, then again with both 7, the second replaces the first at the same index
        /// and a warning is logged. A duplicate whose EntityId differs from BaseEntityId is dropped
        /// silently.
        /// </summary>
        public static ILocalAttribute[] DistinctScheme(IEnumerable<ILocalAttribute> list) {
            var res = new List<ILocalAttribute>();
            foreach (var attribute in list) {
                // Two attributes match when they share a Name. They also match when both are
                // Simple or both are HasBlob and they share FieldName and RowNumber.
                var exist = res.FindIndex(a => a.Name == attribute.Name || ((a.AttributeType == AttributeTypeEnum.Simple || a.AttributeType == AttributeTypeEnum.HasBlob)
                                                          &&
                                                          a.AttributeType == attribute.AttributeType &&
                                                          a.FieldName == attribute.FieldName &&
                                                          a.RowNumber == attribute.RowNumber)
                    );
                if (exist >= 0) {
                    if (attribute.EntityId == attribute.BaseEntityId) {
                        Log.WarnFormat("обнаружен конфликт атрибутов. Сущность {0}, атрибут {1}", attribute.EntityId, attribute.Name);
                        res[exist] = attribute;
                    }
                } else {
                    res.Add(attribute);
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Reads by column ordinal, so the SELECT must list columns in the order of
        /// SelectAttributesSchemeCommand. Column 12 is read without a null check, so every query
        /// must supply it.
        /// </summary>
        private ILocalAttribute ReadAttribute(IDataRecord reader) {
            var type = (AttributeTypeEnum)reader.GetInt32(3);
            ILocalAttribute res;
            switch (type) {
                case AttributeTypeEnum.MultiList:
                    res = new LocalListAttribute();
                    break;
                case AttributeTypeEnum.LinkedAttribute:
                    res = new LocalLinkedAttribute();
                    break;
                default:
                    res = new LocalAttribute();
                    break;
            }

            res.AttributeId = reader.GetInt64(0);
            res.EntityId = reader.GetInt64(1);
            res.Name = reader.GetString(2);
            res.AttributeType = (AttributeTypeEnum)reader.GetInt32(3);
            res.AttributeDataType = (AttributeDataTypeEnum)reader.GetInt32(4);
            res.SyncMode = (SyncModeEnum)reader.GetInt32(5);
            res.RowNumber = reader.GetInt32(6);
            res.FieldName = reader.IsDBNull(7) ? null : reader.GetString(7);
            res.ListRowNumber = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
            res.ListFieldName = reader.IsDBNull(9) ? null : reader.GetString(9);
            res.SourceAttributeId = reader.IsDBNull(10) ? (long?)null : reader.GetInt64(10);
            res.BaseAttributeId = reader.IsDBNull(11) ? (long?)null : reader.GetInt64(11);
            res.BaseEntityId = reader.GetInt64(12);

            // Detail attributes come from the cached GetDetailAttributeSchema. On a cache miss it
            // opens its own transaction scope while this reader is still open.
            if (type == AttributeTypeEnum.MultiList)
                ((LocalListAttribute)res).DetailAttributes.AddRange(GetDetailAttributeSchema(res.AttributeId));

            return res;
        }

        public void ClearCache() {
            // Only the entity map is cleared; cached detail attributes remain.
            _entityAttributeMap.Clear();
        }

        /// <summary>
        /// The lookup uses the cached schema. SingleOrDefault throws InvalidOperationException if
        /// two rows share the id, and a missing id raises LocalStorageException.
        /// </summary>
        public ILocalAttribute GetAttribute(long entityId, long attributeId) {
            var res = GetAttributeSchema(entityId)
                .SingleOrDefault(a => a.AttributeId == attributeId);
            if (res == null)
                throw new LocalStorageException(Log, "Не найден атрибут {0} у сущности {1}", attributeId, entityId);
            return res;
        }

        /// <summary>
        /// The entity name is turned into an id through _storage.Entities.GetEntityId, then the
        /// cached per-id schema is searched.
        /// </summary>
        public ILocalAttribute GetAttribute(string entityName, long attributeId) {
            var res = GetAttributeSchema(entityName)
                .SingleOrDefault(a => a.AttributeId == attributeId);
            if (res == null)
                throw new LocalStorageException(Log, "Не найден атрибут {0} у сущности {1}", attributeId, entityName);
            return res;
        }

        /// <summary>
        /// Matching is by exact Name comparison. Two attributes with the same name make
        /// SingleOrDefault throw rather than pick one.
        /// </summary>
        public ILocalAttribute GetAttribute(long entityId, string attributeName) {
            var res = GetAttributeSchema(entityId)
                .SingleOrDefault(a => a.Name == attributeName);
            if (res == null)
                throw new LocalStorageException(Log, "Не найден атрибут {0} у сущности {1}", attributeName, entityId);
            return res;
        }

        public ILocalAttribute GetAttribute(string entityName, string attributeName) {
            var res = GetAttributeSchema(entityName)
                .SingleOrDefault(a => a.Name == attributeName);
            if (res == null)
                throw new LocalStorageException(Log, "Не найден атрибут {0} у сущности {1}", attributeName, entityName);
            return res;
        }


        public ILocalAttribute[] GetAttributeSchema(long entityId) {
            // GetOrAdd may run the factory more than once under concurrent first access, but only
            // one array is stored. Later calls return that same array until ClearCache.
            return _entityAttributeMap.GetOrAdd(entityId,id => {
                var list = new List<ILocalAttribute>();
                using (var scope = _storage.OpenConnectionScope()) {
                    using (var command = scope.Connection.CreateCommand()) {
                        // The constant ends with a newline, so appending the WHERE clause yields
                        // valid SQL.
                        command.CommandText = SelectAttributesSchemeCommand + @"WHERE e.EntityId=@entityId";
                        command.AddParameter("@entityId", id);
                        using (var reader = command.ExecuteReader()) {
                            while (reader.Read()) {
                                var attribute = ReadAttribute(reader);
                                list.Add(attribute);
                            }
                        }
                    }
                    return list.ToArray();
                }
            });
        }

        public ILocalAttribute[] GetAttributeSchema(CompoundKey key) {
            var list = new List<ILocalAttribute>();
            using (var scope = _storage.OpenConnectionScope()) {
                using (var command = scope.Connection.CreateCommand()) {
                    var condition = string.Empty;
                    if (key.Length > 1) {
                        for (var i = 0; i < key.Length; i++) {
                            if (i > 0)
                                condition += "AND ";
                            condition += string.Format("ObjectID{0}=@objectid{0} ", i + 1);
                            command.AddParameter(string.Format("@objectid{0}", i + 1), key[i]);
                        }
                    } else {
                        condition = "ObjectID=@objectid";
                        command.AddParameter("@objectid", key[0]);
                    }
                    command.CommandText = string.Format(@"
SELECT a.AttributeId,a.EntityId,a.Name,a.AttributeType,a.AttributeDataType,a.SyncMode,a.RowNumber,a.FieldName,a.ListRowNumber,a.ListFieldName, a.SourceAttributeID, a.BaseAttributeID, e.EntityId as [BaseEntityId]
FROM Attribute a 
JOIN Entity e0 ON a.EntityID=e0.EntityID
JOIN Entity e ON e.EntityIDForMap=e0.EntityID
JOIN {0} oh ON e.EntityID=oh.EntityID WHERE {1}",
    (key.Length == 1 ? "ObjectHeader" : "MKObjectHeader"),condition);
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var attribute = ReadAttribute(reader);
                            list.Add(attribute);
                        }
                    }
                }
            }
            // Rows are passed through DistinctScheme, so name or field collisions are resolved the
            // same way for every object key.
            return DistinctScheme(list);
        }

        public ILocalAttribute[] GetAttributeSchema(string objectType) {
            return GetAttributeSchema(_storage.Entities.GetEntityId(objectType));
        }

        public void CheckMembers(ILocalAttribute[] attributeSchema, string[] members) {
            // A member passes if it names a schema attribute, a system header column, or a detail
            // attribute of any MultiList in the schema. With members {"Name","LocalStatus","Qty"},
            // a Name attribute and a list detail "Qty", nothing is left and nothing is thrown.
            // Otherwise the leftovers are joined with " , " into the exception.
            var outMembers = members.Where(m => !attributeSchema.Any(a => a.Name == m) && !SystemHeaderAttributes.ContainsKey(m)).ToArray();
            foreach (var listAttribute in attributeSchema.Where(a => a.AttributeType == AttributeTypeEnum.MultiList)) {
                var detailList = GetDetailAttributeSchema(listAttribute.AttributeId);
                outMembers = outMembers.Where(m => detailList.FirstOrDefault(a => a.Name == m) == null).ToArray();
            }
            if (outMembers.Length > 0)
                throw new LoggedArgumentOutOfRangeException(Log, "В запросе присутствуют поля отсутствующие в репозитории:\r\n{0}", String.Join(" , ", outMembers));
        }

        /// <summary>
        /// AttributeId is not inserted, so SQLite assigns the row id. last_insert_rowid on the same
        /// connection reads that id back into the passed object. The entity cache is not updated,
        /// so a cached schema lacks the new attribute until ClearCache.
        /// </summary>
        public void InsertAttribute(ILocalAttribute attribute) {
            using (var transaction = _storage.OpenTransactionScope()) {
                using (var command = transaction.Connection.CreateCommand()) {
                    command.CommandText = "INSERT INTO Attribute ([EntityID],[Name],[AttributeType],[AttributeDataType],[SyncMode],[RowNumber],[FieldName],[ListRowNumber],[ListFieldName],[SourceAttributeID],[BaseAttributeID]) Values(@entityId, @name, @attributeType, @attributeDataType, @syncMode, @rowNumber, @fieldName, @listRowNumber, @listFieldName, @sourceAttributeId, @baseAttributeId);";
                    command.AddParameter("@entityId", attribute.EntityId);
                    command.AddParameter("@name", attribute.Name);
                    command.AddParameter("@attributeType", attribute.AttributeType);
                    command.AddParameter("@attributeDataType", attribute.AttributeDataType);
                    command.AddParameter("@syncMode", attribute.SyncMode);
                    command.AddParameter("@rowNumber", attribute.RowNumber);
                    command.AddParameter("@fieldName", attribute.FieldName);
                    command.AddParameter("@listRowNumber", attribute.ListRowNumber);
                    command.AddParameter("@listFieldName", attribute.ListFieldName);
                    command.AddParameter("@sourceAttributeId", attribute.SourceAttributeId);
                    command.AddParameter("@baseAttributeId", attribute.BaseAttributeId);

                    command.ExecuteNonQuery();

                    command.CommandText = "SELECT last_insert_rowid();";
                    var rowid = Convert.ToInt64(command.ExecuteScalar());
                    attribute.AttributeId = rowid;
                }
                // Complete is reached only after the new id has been read back.
                transaction.Complete();
            }
        }

        /// <summary>
        /// The row is found by EntityId and Name, so neither can be changed here and AttributeId is
        /// ignored. If no row matches, nothing changes and no error is raised; ExecuteScalar's
        /// result is discarded.
        /// </summary>
        internal void UpdateAttribute(ILocalAttribute attribute) {
            using (var transaction = _storage.OpenTransactionScope()) {
                using (var command = transaction.Connection.CreateCommand()) {
                    command.CommandText = @"
UPDATE Attribute 
SET 
    AttributeType=@attributeType, 
    AttributeDataType=@attributeDataType, 
    SyncMode=@syncMode, 
    RowNumber=@rowNumber, 
    FieldName=@fieldName, 
    ListRowNumber=@listRowNumber, 
    ListFieldName=@listFieldName, 
    SourceAttributeId=@sourceAttributeId,
    BaseAttributeId=@baseAttributeId
WHERE
    EntityId=@entityId
    AND Name=@name;";
                    command.AddParameter("@entityId", attribute.EntityId);
                    command.AddParameter("@name", attribute.Name);
                    command.AddParameter("@attributeType", attribute.AttributeType);
                    command.AddParameter("@attributeDataType", attribute.AttributeDataType);
                    command.AddParameter("@syncMode", attribute.SyncMode);
                    command.AddParameter("@rowNumber", attribute.RowNumber);
                    command.AddParameter("@fieldName", attribute.FieldName);
                    command.AddParameter("@listRowNumber", attribute.ListRowNumber);
                    command.AddParameter("@listFieldName", attribute.ListFieldName);
                    command.AddParameter("@sourceAttributeId", attribute.SourceAttributeId);
                    command.AddParameter("@baseAttributeId", attribute.BaseAttributeId);

                    command.ExecuteScalar();
                }
                transaction.Complete();
            }
        }


        /// <summary>
        /// Reads only the rows owned directly by the entity, without the EntityIDForMap join and
        /// without the cache. It supplies -1 as column 12 because ReadAttribute reads that column
        /// without a null check.
        /// </summary>
        public List<ILocalAttribute> FetchEntityAttributes(long entityId) {
            var list = new List<ILocalAttribute>();
            using (var scope = _storage.OpenConnectionScope()) {
                using (var command = scope.Connection.CreateCommand()) {
                    command.CommandText = @"
SELECT a.AttributeId,a.EntityId,a.Name,a.AttributeType,a.AttributeDataType,a.SyncMode,a.RowNumber,a.FieldName,a.ListRowNumber,a.ListFieldName, a.SourceAttributeID, a.BaseAttributeID, -1 as [BaseEntityId]
FROM Attribute a WHERE a.EntityId=@entityId";

                    command.AddParameter("@entityId", entityId);

                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var attribute = ReadAttribute(reader);
                            list.Add(attribute);
                        }
                        reader.Close();
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// SELECT * is read by ordinal: 0 is the id, 2 the name, 3 the field name and 4 the row
        /// number. Column 1 is skipped because ListAttributeId is taken from the key, and FieldName
        /// is read without a null check.
        /// </summary>
        internal LocalDetailAttribute[] GetDetailAttributeSchema(long attributeId) {
            return _detailAttributes.GetOrAdd(attributeId, id => {
                var list = new List<LocalDetailAttribute>();
                using (var transaction = _storage.OpenTransactionScope()) {
                    using (var command = transaction.Connection.CreateCommand()) {
                        command.CommandText = "SELECT * FROM DetailAttribute WHERE ListAttributeId=@attributeId;";
                        command.AddParameter("@attributeId", id);
                        command.Prepare();
                        using (var reader = command.ExecuteReader()) {
                            while (reader.Read()) {
                                list.Add(new LocalDetailAttribute {
                                    DetailAttributeId = reader.GetInt64(0),
                                    ListAttributeId = id,
                                    Name = reader.GetString(2),
                                    FieldName = reader.GetString(3),
                                    RowNumber = reader.GetInt32(4)
                                });
                            }
                        }
                    }
                    // The read-only work is completed as a transaction before the array is
                    // returned and cached.
                    transaction.Complete();
                    return list.ToArray();
                }
            });
        }

        /// <summary>
        /// Uses the same insert-then-last_insert_rowid pattern as InsertAttribute, writing the id
        /// into DetailAttributeId. A list whose details are already cached will not show the new
        /// row.
        /// </summary>
        public void InsertDetailAttribute(LocalDetailAttribute attribute) {
            using (var transaction = _storage.OpenTransactionScope()) {
                using (var command = transaction.Connection.CreateCommand()) {
                    command.CommandText = "INSERT INTO DetailAttribute ([ListAttributeID],[Name],[FieldName],[RowNumber]) Values(@attributeId, @name, @fieldName, @rowNumber);";
                    command.AddParameter("@attributeId", attribute.ListAttributeId);
                    command.AddParameter("@name", attribute.Name);
                    command.AddParameter("@rowNumber", attribute.RowNumber);
                    command.AddParameter("@fieldName", attribute.FieldName);

                    command.ExecuteNonQuery();

                    command.CommandText = "SELECT last_insert_rowid();";
                    var rowid = Convert.ToInt64(command.ExecuteScalar());
                    attribute.DetailAttributeId = rowid;
                }
                transaction.Complete();
            }
        }

        /// <summary>
        /// The row is found by ListAttributeId and Name, and only RowNumber and FieldName change.
        /// The cached detail array is not refreshed.
        /// </summary>
        internal void UpdateDetailAttribute(LocalDetailAttribute attribute) {
            using (var transaction = _storage.OpenTransactionScope()) {
                using (var command = transaction.Connection.CreateCommand()) {
                    command.CommandText = @"
UPDATE DetailAttribute 
SET 
    RowNumber=@rowNumber, 
    FieldName=@fieldName
WHERE
    ListAttributeId=@attributeId 
    AND Name=@name;";

                    command.AddParameter("@attributeId", attribute.ListAttributeId);
                    command.AddParameter("@name", attribute.Name);
                    command.AddParameter("@rowNumber", attribute.RowNumber);
                    command.AddParameter("@fieldName", attribute.FieldName);

                    command.ExecuteScalar();
                }
                transaction.Complete();
            }
        }
    }
}
