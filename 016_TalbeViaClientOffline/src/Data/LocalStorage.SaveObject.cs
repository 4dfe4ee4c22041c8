/*
 * Writes business objects into the local SQLite store. SaveObject filters the incoming attribute
 * values against the entity's schema. Inside one transaction scope it then writes the main record,
 * the list record, the header's EntityId, the reference rows and the blob record, all addressed by
 * the key-column parameters that CheckExistsObjectHeader returns. The DataRow overload and
 * UpdateObject turn their input into that same path, and UpdateObject then hands any system header
 * members to UpdateHeader. SetLocalStatus and UpdateHeader change only header rows, choosing
 * MKeyObjectHeader or ObjectHeader and the key columns from the entity's IsMKey value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Offline.Common;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    ///     Локальное хранилище объектов
    /// </summary>
    public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
    {
        /// <summary>
        /// Сохранение атрибутов объекта
        /// </summary>
        /// <param name="id">идентификатор объекта</param>
        /// <param name="type">тип объекта</param>
        /// <param name="data">объект,содержащий значения атрибутов</param>
        public void SaveObject(CompoundKey id, String type, IAttributeCollection data)
        {
            Log.DebugFormat("SaveObject, id {0}, type {1}", id, type);
            // A null or empty collection writes nothing and opens no transaction.
            if (data == null || data.Count == 0) return;
            var entity = Entities.GetEntity(type);
            // When IsMKey is 2, the caller's key is replaced by a one-part key; new long[1] is
            // zero-filled, so every such object of this entity is stored under the key value 0.
            if (entity.IsMKey == 2) id = new CompoundKey(new long[1]);
            // The attribute schema of the entity drives every later write: which columns go to
            // which table, which attributes are references and which hold blobs.
            var attr = Attributes.GetAttributeSchema(entity.EntityId);


            // Because && binds tighter than ||, the filter keeps every non-header attribute, plus
            // EntityName only if the schema declares an EntityName attribute that is not a
            // LinkedAttribute. Other header names such as LocalStatus are dropped here and are
            // only written through UpdateHeader.
            var attributes = data
                .Where(kvp => !Attributes.SystemHeaderAttributes.ContainsKey(kvp.Key) ||
                        kvp.Key == "EntityName" && attr.Any(a => a.Name == kvp.Key && a.AttributeType != AttributeTypeEnum.LinkedAttribute))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // If only header attributes were supplied, nothing remains to save and the method
            // returns before validation or any transaction.
            if (attributes.Count == 0) return;

            // The remaining names are checked against the schema before anything is written, so a
            // bad name fails without a partial write.
            Attributes.CheckMembers(attr, attributes.Keys.ToArray());
            Log.Debug("SaveObject: OpenTransactionScope");
            using (ITransactionScope scope = OpenTransactionScope())
            {

                // The returned dictionary maps key column names to parameters. It is reused below
                // both for WHERE clauses and as the leading values of the reference INSERT, so its
                // order matters there.
                var idParams = CheckExistsObjectHeader(id, entity);

                // Main record: only attributes with a positive RowNumber, leaving out blob, key
                // and linked attributes; those are handled by the reference and blob steps or are
                // not stored here. IsMKey 1 selects the multi-key table.
                PutObject(entity.IsMKey == 1 ? "MKeyObject" : "ObjectRecord", idParams, attr.Where(
                    a => a.RowNumber > 0 &&
                    a.AttributeType != AttributeTypeEnum.HasBlob &&
                    a.AttributeType != AttributeTypeEnum.IsKey &&
                    a.AttributeType != AttributeTypeEnum.LinkedAttribute
                    ).Cast<ILocalBaseAttribute>(),
                    attributes);
                // Multi-key entities have no list record. Other entities also get their
                // ListRowNumber attributes, blobs excluded, copied into ObjectListRecord.
                if (entity.IsMKey != 1)
                    PutObject("ObjectListRecord", idParams, attr.Where
                        (a => a.ListRowNumber > 0 && a.AttributeType != AttributeTypeEnum.HasBlob).Cast<ILocalBaseAttribute>(),
                        attributes, true);
                object oEntityName;
                // An EntityName value that is null or empty leaves the header's EntityId
                // unchanged.
                if (attributes.TryGetValue("EntityName", out oEntityName) && oEntityName != null)
                {
                    string entityName = oEntityName.ToString();
                    if (!string.IsNullOrEmpty(entityName))
                    {
                        //змінюємо EntityName в самому верхньому записі ObjectHeader
                        try
                        {
                            using (var cmd = scope.Connection.CreateCommand())
                            {
                                // Initial capacity is the fixed prefix plus, per key column, its
                                // name, its parameter name, the "=" and the 5 characters of " AND
                                // ".
                                var sb = new StringBuilder("UPDATE ObjectHeader SET EntityId=@newEntityId WHERE ".Length +
                                                           idParams.Sum(p => p.Key.Length + p.Value.ParameterName.Length + 1 + 5));
                                // The table name is chosen from IsMKey; the WHERE clause ANDs
                                // every key column with its parameter, for example "ObjectID=@p1
                                // AND EntityIDForSQL=@p2".
                                sb.AppendFormat("UPDATE {0} SET EntityId=@newEntityId WHERE ", entity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader");
                                foreach (var param in idParams)
                                {
                                    sb.Append(param.Key);
                                    sb.Append("=");
                                    sb.Append(param.Value.ParameterName);
                                    sb.Append(" AND ");
                                }
                                // Cuts the trailing " AND " (5 characters) left by the loop.
                                sb.Length -= 5;
                                cmd.CommandText = sb.ToString();
                                cmd.AddOrUpdateParameters(idParams.Values);
                                // The new EntityId is resolved from the name given in the data,
                                // not from the type argument.
                                cmd.AddParameter("@newEntityId", Entities.GetEntity(entityName).EntityId);
                                cmd.Prepare();
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure of the EntityId update is rethrown as
                            // LocalStorageException carrying the target name. The scope is then
                            // not completed.
                            throw new LocalStorageException(
                                String.Format("LocalStorage.UpdateObject: Ошибка при изменении EntityName на {0}", entityName), ex, Log);
                        }
                    }
                }
                // References are rewritten from scratch. All existing reference rows of this
                // object are deleted, then one row is inserted per non-zero reference value, so an
                // attribute set to null or 0 ends up with no row.
                using (var cmd = scope.Connection.CreateCommand())
                {
                    //Удаляем ссылки перед вставкой новых
                    var param4Id = new Dictionary<string, IDbDataParameter>(idParams);
                    cmd.CommandText = string.Format(
                        "DELETE FROM {0} WHERE {1}",
                        entity.IsMKey == 1 ? "MKeyObjectReference" : "ObjectReference",
                        string.Join(" AND ", idParams.Select((keyParam) =>
                            string.Format("{0}={1}", keyParam.Key, keyParam.Value.ParameterName)).ToArray()));
                    cmd.AddOrUpdateParameters(param4Id.Values);
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();

                    using (var cmdReferencedObject = scope.Connection.CreateCommand())
                    {
                        // Ensures a placeholder ObjectHeader row exists for the referenced object;
                        // the NOT EXISTS guard makes it a no-op when the header is already
                        // present. The three placeholders are filled by string formatting with
                        // numeric values, while the WHERE uses the bound parameters.
                        const string insertPattern = @"INSERT INTO ObjectHeader 
SELECT {0},{1},{2},0,0,null,null,null 
WHERE NOT EXISTS (SELECT 1 FROM ObjectHeader WHERE ObjectID=@referencedObjectId AND EntityIDForSQL=@referencedEntityIDForSQL);";
                        // The key parameters are attached to this command as well, though the
                        // pattern text references only the three parameters added next.
                        cmdReferencedObject.AddOrUpdateParameters(param4Id.Values);
                        var pEntityId = cmdReferencedObject.AddParameter("@entityId", 0);
                        var pReferencedObjectId = cmdReferencedObject.AddParameter("@referencedObjectId", 0);
                        var pReferencedEntityIDForSQL = cmdReferencedObject.AddParameter("@referencedEntityIDForSQL", 0);
                        cmdReferencedObject.Prepare();

                        using (var cmd2 = scope.Connection.CreateCommand())
                        {
                            cmd2.AddOrUpdateParameters(param4Id.Values);
                            var pAttributeId = cmd2.AddParameter("@attributeId", 0);
                            // AttributeId is added after the key parameters, so the INSERT value
                            // list is the key columns, then AttributeId, then the referenced
                            // object id and its EntityIDForSQL, matching the reference table's
                            // column order.
                            param4Id.Add("AttributeId", pAttributeId);
                            cmd2.CommandText = string.Format("INSERT INTO {0} VALUES ({1},@referencedObjectId, @referencedEntityIDForSQL )",
                                                             entity.IsMKey == 1 ? "MKeyObjectReference" : "ObjectReference",
                                                             string.Join(",", param4Id.Values.Select(a => a.ParameterName).ToArray()));

                            // Only Reference and KeyReference attributes produce reference rows; a
                            // missing or null value is skipped.
                            foreach (var item in attr.Where(a => a.AttributeType == AttributeTypeEnum.Reference || 
                                                              a.AttributeType == AttributeTypeEnum.KeyReference))
                            {
                                object oid;
                                if (attributes.TryGetValue(item.Name, out oid) && oid!=null)
                                {

                                    // A value converting to 0 is treated as no reference and
                                    // produces neither a placeholder header nor a reference row.
                                    var cvId = oid.ConvertToLong();
                                    if (cvId != 0L)
                                    {
                                        //From metadata
                                        var refAttr = (IReferenceAttribute)RepositoryManager.GetAttribute(type, item.Name);
                                        var destEnt = Entities.GetEntity(refAttr.Entity.Name);

                                        // A base attribute id, when present, is stored instead of
                                        // the attribute's own id.
                                        pAttributeId.Value = item.BaseAttributeId ?? item.AttributeId;
                                        pReferencedObjectId.Value = cvId;
                                        pReferencedEntityIDForSQL.Value = destEnt.EntityIdForSql;
                                        pEntityId.Value = destEnt.EntityId;
                                        //Каждая сущность в отдельности
                                        cmdReferencedObject.CommandText = string.Format(
                                            insertPattern,
                                            pReferencedObjectId.Value,
                                            pReferencedEntityIDForSQL.Value,
                                            pEntityId.Value);
                                        cmdReferencedObject.ExecuteNonQuery();

                                        //Ссылки из нашего объекта
                                        cmd2.AddOrUpdateParameters(new[]
                                                                       {
                                                                           pReferencedObjectId,
                                                                           pReferencedEntityIDForSQL
                                                                       });
                                        cmd2.Prepare();
                                        cmd2.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }
                }

                // Blob attributes are written to ObjectRecordEx only for one-part keys; multi-part
                // keys skip this step.
                if (id.Length == 1)
                    PutObject(id.Length == 1 ? "ObjectRecordEx" : "MKeyObjectRecordEx", idParams, attr.Where(
                        a => a.AttributeType == AttributeTypeEnum.HasBlob).Cast<ILocalBaseAttribute>(), attributes);

                // Completing the scope is the last step; an exception anywhere above leaves it
                // uncompleted.
                scope.Complete();
            }
            Log.DebugFormat("SaveObject, return, id {0} type {1}", id, type);
        }


        /// <summary>
        /// Сохранение атрибутов объекта
        /// </summary>
        /// <param name="id">идентификатор объекта</param>
        /// <param name="type">тип объекта</param>
        /// <param name="data">строка, содержаящая атрибуты объекта</param>
        public void SaveObject(CompoundKey id, string type, DataRow data)
        {
            // An empty row saves nothing. Otherwise the row is wrapped in an AttributeCollection
            // whose two delegates accept every column and do nothing, then saved through the main
            // overload.
            if (data == null || data.ItemArray.Length == 0) return;
            var col = new AttributeCollection(data, (a,v) => true, (a,v) => {});
            SaveObject(id, type, col);
        }

        public void SetLocalStatus(CompoundKey objectId, String objectType, LocalObjectState localStatus)
        {
            // Changes only the LocalStatus column of the header row; object records and references
            // are untouched.
            Log.DebugFormat("LocalStorage.SetLocalStatus: вход id={0} type={1} на {2}", objectId, objectType, localStatus);
            var entity = Entities.GetEntity(objectType);
            using (ITransactionScope scope = OpenTransactionScope())
            {
                using (DbCommand cmd = scope.Connection.CreateCommand())
                {
                    var pList = new List<IDbDataParameter>();
                    //формируем параметры идентификаторов
                    if (entity.IsMKey == 1)
                    {
                        // For multi-key entities the key always fills ObjectID1 to ObjectID4: a
                        // two-part key {5, 9} gives ObjectID1=5, ObjectID2=9, ObjectID3=0,
                        // ObjectID4=0, and EntityID is also matched.
                        for (var i = 0; i < objectId.Length; i++)
                        {
                            pList.Add(cmd.AddParameter(string.Format("ObjectID{0}", i + 1), objectId[i].ConvertToLong()));
                        }

                        for (var i = objectId.Length; i < 4; i++)
                        {
                            pList.Add(cmd.AddParameter(string.Format("ObjectID{0}", i + 1), 0));
                        }

                        pList.Add(cmd.AddParameter("EntityID", entity.EntityId));
                    }
                    else
                    {
                        // Single-key entities match on the first key part and the entity's
                        // EntityIDForSQL; other key parts are ignored.
                        pList.Add(cmd.AddParameter("ObjectID", objectId[0].ConvertToLong()));
                        pList.Add(cmd.AddParameter("EntityIDForSQL", entity.EntityIdForSql));
                    }
                    cmd.AddParameter("Status", (int)localStatus);
                    // Each parameter name is used both as the column name and, with "@", as the
                    // placeholder, so the list of names and the header columns must agree.
                    cmd.CommandText =
                        string.Format(
                            "UPDATE {0} SET LocalStatus=@Status WHERE {1};",
                            entity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader",
                            string.Join(" AND ", pList.Select(k =>
                            string.Format("{0}=@{0}", k.ParameterName)).ToArray()));
                    // If no header row matches, nothing is inserted; the log entry only notes that
                    // the status was not changed.
                    int cntRows = cmd.ExecuteNonQuery();
                    Log.DebugFormat("LocalStorage.SetLocalStatus: Статус объекта id={0} type={1} {3}изменился на {2}",
                                    objectId, objectType,
                                    localStatus, cntRows == 0 ? "не " : string.Empty);
                }
                scope.Complete();
            }
        }
        /// <summary>
        /// Members are copied into a one-row DataTable whose columns are all strings, then saved
        /// through SaveObject, which ignores the header names. Those header names are then written
        /// separately through UpdateHeader.
        /// </summary>
        public void UpdateObject(CompoundKey objectId, string objectType, IDictionary<string, string> members)
        {
            //для использования наработок метода SaveObject преобразуем входной параметр members (IDictionary<string, ?>) в DataTable.
            //в таблице присутствует единственная строка, соответствующая параметру метода members.
            var tbl = new DataTable();

            // столбец типа DataTable (свойства для обозначения наименования и доступности столбца)
            foreach (var item in members)
            {
                // Each member name becomes one column; dictionary keys are unique, so Add cannot
                // meet a duplicate name.
                tbl.Columns.Add(item.Key);
            }

            var row = tbl.NewRow();
            foreach (var item in members)
            {
                row[item.Key] = item.Value;
            }
            //строка типа DataRow (свойства для обозначения порядкового номера, данных и состояния строки)
            tbl.Rows.Add(row);

            // An empty members dictionary gives a row with no items, so SaveObject returns at once
            // and UpdateHeader is not called either.
            SaveObject(objectId, objectType, row);

            // Only names listed in SystemHeaderAttributes reach UpdateHeader. EntityName may reach
            // both paths: SaveObject when the schema declares it, and UpdateHeader always.
            var headerMembers =
                members.Where(attr => Attributes.SystemHeaderAttributes.ContainsKey(attr.Key))
                .ToDictionary(attr => attr.Key, pair => pair.Value);
            // The key is replaced by the zero one-part key for IsMKey 2, matching the substitution
            // in SaveObject.
            if (headerMembers.Count > 0)
                UpdateHeader(new BusinessObjectKey(objectType,
                    Entities.GetEntity(objectType).IsMKey == 2 ? new CompoundKey(new long[1]) : objectId), headerMembers);
        }

        /// <summary>
        /// Builds an UPDATE of the header row from the recognised header members and returns true
        /// when at least one row was changed, or when there was nothing to set.
        /// </summary>
        public bool UpdateHeader(BusinessObjectKey key, IDictionary<string, string> members)
        {
            var entity = Entities.GetEntity(key.ObjectType);
            var paramsList = new List<DbParameter>();
            var paramsWhereList = new List<DbParameter>();
            // entity.IsMKey decides the header layout here; unlike
            // SetLocalStatus, missing parts are not padded with zeros.
            if (entity.IsMKey == 1)
            {
                for (var i = 0; i < key.Key.Length; i++)
                {
                    // Multi-key WHERE parameters are ObjectID1 up to the key length, then
                    // EntityID; a two-part key gives ObjectID1, ObjectID2 and EntityID.
                    paramsWhereList.Add(new SQLiteParameter(String.Format("ObjectID{0}", i + 1), GuidHelper.ConvertToLong(key.Key[i])));
                }
                paramsWhereList.Add(new SQLiteParameter("EntityID", entity.EntityId));
            }
            else
            {
                paramsWhereList.Add(new SQLiteParameter("ObjectID", key.Key.ConvertToLong()));
                paramsWhereList.Add(new SQLiteParameter("EntityIDForSQL", entity.EntityIdForSql));
            }
            foreach (var item in members)
            {
                try
                {
                    //шаг 1
                    //проверка на EntityName. Его нельзя обновить тут
                    if (String.Compare(item.Key, "EntityName", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A change of EntityName is allowed only when both the current and the
                        // target entity have EntityIdForSql 0. Naming the current entity is
                        // skipped rather than rewritten, and a null value is an error.
                        if (item.Value != null)
                        {
                            LocalEntity destEntity = Entities.GetEntity(item.Value);
                            if (entity.Name == destEntity.Name)
                                continue;

                            if (entity.EntityIdForSql != 0)
                            {
                                throw new InvalidInheritException(
                                    String.Format(
                                        "Запрашиваемый объект Id= '{0}' type='{1}' не является наследником от Object. Изменение типа (EntityName) недопустимо.",
                                        key.Key, key.ObjectType), Log);
                            }

                            if (destEntity.EntityIdForSql != 0)
                            {
                                throw new InvalidInheritException(
                                    String.Format("Целевая cущность EntityName = '{0}' не является наследником от Object", item.Value), Log);
                            }
                            paramsList.Add(new SQLiteParameter("EntityID", destEntity.EntityId));
                            continue;
                        }
                        throw new LocalStorageException("UpdateHeader: Не определена целевая сущность", Log);
                    }

                    //Шаг 2
                    //прверка на SyncMode
                    if (String.Compare(item.Key, "SyncMode", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // SyncMode and LocalStatus are converted to long; a conversion error is
                        // caught below and rethrown with the member name.
                        paramsList.Add(new SQLiteParameter("SyncMode", item.Value.ConvertToLong()));
                        continue;
                    }

                    //Шаг 3
                    //проверка на LocalStatus
                    if (String.Compare(item.Key, "LocalStatus", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        paramsList.Add(new SQLiteParameter("LocalStatus", item.Value.ConvertToLong()));
                        continue;
                    }

                    //Шаг 4
                    // проверка на LastAccessTime
                    if (String.Compare(item.Key, "LastAccessTime", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The three time members are parsed by GetDateTimeFromString before
                        // binding.
                        paramsList.Add(new SQLiteParameter("LastAccessTime", GetDateTimeFromString(item.Value)));
                        continue;
                    }

                    // проверка на LastSyncTime
                    if (String.Compare(item.Key, "LastSyncTime", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        paramsList.Add(new SQLiteParameter("LastSyncTime", GetDateTimeFromString(item.Value)));
                        continue;
                    }

                    // проверка на ServerLastUpdateTime
                    if (String.Compare(item.Key, "ServerLastUpdateTime", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        paramsList.Add(new SQLiteParameter("ServerLastUpdateTime", GetDateTimeFromString(item.Value)));
                        continue;
                    }
                    //врядли такое когда-нибудь получится
                    throw new Exception(String.Format("Атрибут '{0}' не определен", item.Key));
                }
                catch (InvalidCastException ex)
                {
                    // Each rethrow keeps the original exception as the inner one and adds the name
                    // of the member that failed.
                    throw new InvalidCastException(
                        String.Format("Метод 'UpdateHeader'. Ошибка преобразования параметра '{0}'", item.Key), ex);
                }
                catch (FormatException f)
                {
                    throw new FormatException(String.Format("Метод 'UpdateHeader'. Ошибка преобразования параметра '{0}'", item.Key), f);
                }
                catch (InvalidInheritException e)
                {
                    throw new InvalidInheritException("Метод 'UpdateHeader'. Неверный тип наследования", e, Log);
                }
                catch (Exception e)
                {
                    // Any other exception, unless it is one of the three types caught above, is
                    // wrapped in a plain Exception naming this method.
                    throw new Exception("Ошибка в методе 'UpdateHeader':", e);
                }
            }

            // When every member was skipped, for example an EntityName equal to the current
            // entity, no command is run and the result is true.
            if (paramsList.Count == 0)
                return true;
            
            // Sorting by name gives the SET clause a fixed column order regardless of the
            // dictionary's enumeration order.
            paramsList.Sort((a,b)=>string.CompareOrdinal(a.ParameterName, b.ParameterName));

            Log.DebugFormat("Обновление заголовка у объекта {0}, обновление атрибутов {1}", 
                Delayed.ToString( ()=>StringExtensions.GetText(paramsWhereList.Select(p=>string.Format("{0}={1}", p.ParameterName, p.Value)).ToArray())), 
                Delayed.ToString( ()=>StringExtensions.GetText(paramsList.Select(p=>p.ParameterName).ToArray())));

            // Capacity: each name appears twice, plus "=@" and " AND " (7 characters) per item.
            var sbWhere = new StringBuilder(paramsWhereList.Sum(p=>p.ParameterName.Length)*2+paramsWhereList.Count*7);
            foreach (var p in paramsWhereList)
            {
                sbWhere.AppendFormat("{0}=@{0} AND ", p.ParameterName);
            }
            // The WHERE list always has at least two items for the layouts above, so trimming the
            // last " AND " never cuts into a name.
            sbWhere.Length -= 5;//remove last AND

            // Capacity: each name twice, plus "=@" and "," (3 characters) per item.
            var sbMembers = new StringBuilder(paramsList.Sum(p=>p.ParameterName.Length)*2+paramsList.Count*3);
            foreach (var p in paramsList)
            {
                sbMembers.AppendFormat("{0}=@{0},", p.ParameterName);
            }
            sbMembers.Length -= 1;//remove last comma

            // The statement runs in its own transaction scope after all members were validated, so
            // a rejected member never causes a partial header update.
            using (ITransactionScope scope = OpenTransactionScope())
            {
                bool res;
                using (DbCommand cmd = scope.Connection.CreateCommand())
                {
                    cmd.AddOrUpdateParameters(paramsList);
                    cmd.AddOrUpdateParameters(paramsWhereList);

                    cmd.CommandText = String.Format(
                        "UPDATE {0} SET {1} WHERE {2}", 
                        entity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader", 
                        sbMembers.ToString(), 
                        sbWhere.ToString());
                    // The result reports whether a header row matched; a missing header row yields
                    // false without an exception.
                    res = cmd.ExecuteNonQuery() > 0;
                }
                scope.Complete();
                return res;
            }

        }
    }
}
