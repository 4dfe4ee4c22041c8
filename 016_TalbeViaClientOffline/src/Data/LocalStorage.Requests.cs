/*
 * Stores and reads queued requests in the local SQLite database: the Request row itself, its
 * object links in Request_Object (tagged with a link type), its pinned local files in
 * Request_LocalFile, and its result body in RequestResult. Writes run inside scopes from
 * OpenTransactionScope and count only once Complete is called, while reads use
 * OpenConnectionScope. InsertRequest writes the Request row first and then adds the depends,
 * contains and file links, each in its own scope. Reads load Request rows, sort them by Order and,
 * when includeData is set, fill in the linked objects and files. A main object key is stored as
 * four ObjectID columns plus EntityID, and unused key parts are stored as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using log4net;
using TalbeVia.CommonTypes;
using FileInfo = TalbeVia.Offline.Common.FileInfo;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using ObdeRa;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Хранилище данных на основе SQLite
    /// </summary>
    public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
    {
        /// <summary>
        /// Creates a Request row and its links, and returns the new RequestID. The queue position
        /// is one step after the current maximum: with MAX([Order]) = 30 the new row gets 40. On an
        /// empty table it gets 0.
        /// </summary>
        private Guid InsertRequest(CreateRequestData request)
        {
            Log.Debug("LocalStorage.InsertRequest: вход в метод");

            // The id is created in code rather than by the database, and it is stored as text
            // through ToString, as all RequestID parameters in this file are.
            var id = Guid.NewGuid();
            using (var sc = this.OpenTransactionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    //свободный номер очереди
                    var order = 0L;
                    cmd.CommandText = "SELECT MAX([Order]) FROM Request";
                    var obj = cmd.ExecuteScalar();
                    // On an empty table MAX returns SQL NULL, which ExecuteScalar yields as
                    // DBNull. In that case order stays 0.
                    if (obj != DBNull.Value)
                        order = Convert.ToInt64(obj) + 10;

                    //формирование списка полей и значений для вставки
                    var fields = "RequestID, CreateTime, SubType, Source, Body, [Order], Priority, State,[Tag]";
                    // CreateTime comes from SQLite's own local clock through
                    // datetime('now','localtime'), not from the .NET process.
                    var values = "@requestId, datetime('now','localtime'), @subtype, @source, @data, @order, @priority, @state,@tag";

                    // The key and entity columns are only named in the INSERT when a main object
                    // is given. Otherwise those columns take whatever the table supplies by
                    // default.
                    if (request.MainObjectId != null)
                    {
                        var entity = Entities.GetEntity(request.MainObjectId.ObjectType);
                        CompoundKey key = request.MainObjectId.Key;
                        fields += ",ObjectID1,ObjectID2,ObjectID3,ObjectID4,EntityID";
                        values += ",@objectId1,@objectId2,@objectId3,@objectId4,@entityId";

                        cmd.AddParameter("@entityId", entity.EntityIdForSql);
                        for (int i = 0; i < key.Length; i++)
                        {
                            cmd.AddParameter(String.Format("@objectId{0}", i + 1), GuidHelper.ConvertToLong(key[i]));
                        }
                        // Unused key slots are padded with 0 so that every row has four ObjectID
                        // values. For example, a two-part key (5, 9) is stored as 5, 9, 0, 0.
                        // GetRequestsByObjectId looks rows up with the same padding.
                        for (int i = key.Length; i < 4; i++)
                        {
                            cmd.AddParameter(String.Format("@objectId{0}", i + 1), 0);
                        }
                    }

                    //формирование запроса на вставку                    
                    cmd.CommandText = string.Format("INSERT INTO Request({0}) VALUES ({1});", fields, values);

                    cmd.AddParameter("@requestId", id.ToString());
                    cmd.AddParameter("@subtype", request.SubType);
                    cmd.AddParameter("@source", request.Source);
                    cmd.AddParameter("@data", request.Content);
                    cmd.AddParameter("@order", order);
                    cmd.AddParameter("@tag", request.Tag);
                    cmd.AddParameter("@priority", request.Priority);
                    cmd.AddParameter("@state", request.State);
                    
                    cmd.ExecuteNonQuery();
                }
                sc.Complete();
            }
            // The link inserts run only after the Request row's scope has completed. Each one
            // opens its own transaction scope and uses the new id as the RequestID.
            this.InsertRequestDepends(id, request);
            this.InsertRequestContains(id, request);
            this.InsertRequestFiles(id, request);

            Log.Debug("LocalStorage.InsertRequest: выход из метода");

            return id;
        }

        /// <summary>
        /// Converts file version ids into BusinessObjectKey values of type "VERSION" using
        /// CommonUtils.ConvertTo&lt;Guid&gt;, then hands them to the object overload. A null or
        /// empty collection returns without touching the database.
        /// </summary>
        private void InsertRequestObjects(Guid requestId, ICollection<long> files, int linkType)
        {
            if (files == null || files.Count == 0)
                return;
            this.InsertRequestObjects(requestId, files.Select(id => new BusinessObjectKey("VERSION", CommonUtils.ConvertTo<Guid>(id))).ToList(), linkType);
        }

        /// <summary>
        /// Links each object to the request with the given link type. INSERT ... SELECT copies the
        /// object only when a matching ObjectHeader row exists for both the id and the entity, so a
        /// missing header inserts nothing instead of failing in SQL.
        /// </summary>
        private void InsertRequestObjects(Guid requestId, ICollection<BusinessObjectKey> objects, int linkType)
        {
            Log.DebugFormat("сохранение объектов запроса {0} типа {1}", requestId, linkType);
            if (objects == null || objects.Count == 0)
                return;

            using (var sc = this.OpenTransactionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO Request_Object SELECT @requestId, @objectId, EntityIDForSQL,@linkType FROM ObjectHeader WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId;";
                    cmd.AddParameter("@requestId", requestId.ToString());
                    cmd.AddParameter("@linkType", linkType);

                    // Both parameters start with dummy 0L values so the command can be prepared
                    // once. Each loop pass then only replaces the values and runs the same
                    // prepared statement again.
                    var p1 = cmd.AddParameter("@objectId", 0L);
                    var p2 = cmd.AddParameter("@entityId", 0L);
                    cmd.Prepare();
                    //
                    foreach (var item in objects)
                    {
                        var entity = Entities.GetEntity(item.ObjectType);
                        CheckExistsObjectHeader(item.Key, entity);
                        //
                        p1.Value = CommonUtils.ConvertToLong(item.Key);
                        p2.Value = entity.EntityIdForSql;
                        var result = cmd.ExecuteNonQuery();
                        // Zero affected rows means the SELECT found no ObjectHeader row for this
                        // object. The exception leaves the method before sc.Complete, so this
                        // scope's inserts are not committed.
                        if (result == 0)
                        {
                            throw new LoggedArgumentOutOfRangeException(Log,
                                "Невозможно поместить в запрос (requestId={0}) объект (objectId={1}) тип {2} - отсутствует соответствующая запись для объекта в ObjectHeader",
                                requestId, item, linkType);
                        }
                    }
                }
                sc.Complete();
            }
        }

        /// <summary>
        /// Stores the request's Depends ids as links of type RequestObjectLinkTypeEnum.Depends. An
        /// empty or null list writes nothing.
        /// </summary>
        private void InsertRequestDepends(Guid requestId, CreateRequestData request)
        {
            this.InsertRequestObjects(requestId, request.Depends, (int)RequestObjectLinkTypeEnum.Depends);
        }

        /// <summary>
        /// Stores the request's Contains ids as links of type RequestObjectLinkTypeEnum.Contains,
        /// through the same object overload.
        /// </summary>
        private void InsertRequestContains(Guid requestId, CreateRequestData request)
        {
            this.InsertRequestObjects(requestId, request.Contains, (int)RequestObjectLinkTypeEnum.Contains);
        }

        /// <summary>
        /// Добавляет список файлов в запрос. Используется перед отправкой их на сервер
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="request">CreateRequestData.Files - список id Версий</param>
        private void InsertRequestFiles(Guid requestId, CreateRequestData request)
        {
            // Without files there is nothing to link in either mode.
            if (request.Files == null || request.Files.Length == 0)
                return;

            // With PinFiles set, each FileID is mapped to its LocalFileId through the File table
            // and written to Request_LocalFile. A FileID with no File row inserts nothing, and the
            // affected-row count is not checked. Without PinFiles, the ids go to Request_Object
            // with link type File, where a missing ObjectHeader throws.
            if (request.PinFiles)
            {
                using (var sc = this.OpenTransactionScope())
                {
                    using (var cmd = sc.Connection.CreateCommand())
                    {
                        cmd.CommandText = "INSERT INTO Request_LocalFile SELECT @requestId, LocalFileId FROM File WHERE FileID=@fileId;";
                        cmd.AddParameter("@requestId", requestId.ToString());
                        cmd.Prepare();
                        var p2 = cmd.AddParameter("@fileId", 0L);

                        foreach (var item in request.Files)
                        {
                            p2.Value = item;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    sc.Complete();
                }
            }
            else
                this.InsertRequestObjects(requestId, request.Files, (int)RequestObjectLinkTypeEnum.File);
        }

        /// <summary>
        /// Rewrites Body, and when a main object is given, also rewrites the four key columns and
        /// EntityID. Order, State, Priority and the link tables are left untouched. An unknown id
        /// only logs a warning.
        /// </summary>
        private void UpdateRequestData(Guid id, CreateRequestData request)
        {
            using (var sc = this.OpenTransactionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    string dataFields = string.Empty;
                    if (request.MainObjectId != null)
                    {
                        var entity = Entities.GetEntity(request.MainObjectId.ObjectType);
                        CompoundKey key = request.MainObjectId.Key;
                        dataFields = ",ObjectID1=@objectId1,ObjectID2=@objectId2,ObjectID3=@objectId3,ObjectID4=@objectId4,EntityID=@entityId";

                        cmd.AddParameter("@entityId", entity.EntityIdForSql);
                        for (int i = 0; i < key.Length; i++)
                        {
                            cmd.AddParameter(String.Format("@objectId{0}", i + 1), GuidHelper.ConvertToLong(key[i]));
                        }
                        for (int i = key.Length; i < 4; i++)
                        {
                            cmd.AddParameter(String.Format("@objectId{0}", i + 1), 0);      
                        }
                    }

                    // With no main object, dataFields is empty and the statement becomes just SET
                    // Body=@body ... WHERE RequestID=@requestId.
                    cmd.CommandText = string.Format("UPDATE Request SET Body=@body {0} WHERE RequestID=@requestId;", dataFields);                                            
                    cmd.AddParameter("@body", request.Content);
                    cmd.AddParameter("@requestId", id.ToString());

                    var result = cmd.ExecuteNonQuery();
                    if (result == 0)
                        Log.WarnFormat("Тело запроса {0} не было изменено", id);
                }
                sc.Complete();
            }
        }

        private void RemoveRequest(Guid id)
        {
            using (var sc = this.OpenTransactionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    var sqlQueries = new List<string>
                        {
                            "DELETE FROM Request_LocalFile WHERE RequestID = @requestId; ",
                            "DELETE FROM Request_Object WHERE RequestID = @requestId;",
                            "DELETE FROM Scheduler_Request WHERE RequestID=@requestId;",
                            "DELETE FROM Request WHERE RequestID = @requestId;"
                        };

                    cmd.AddParameter("@requestId", id.ToString());
                    var rowsAffected = 0;
                    foreach (var sql in sqlQueries)
                    {
                        cmd.CommandText = sql;
                        rowsAffected += cmd.ExecuteNonQuery();
                    }

                    // rowsAffected adds up all four deletes, so the message is logged only when
                    // none of the tables held anything for this id.
                    if (rowsAffected == 0)
                        Log.InfoFormat("удалено {0} записей для запроса {1}", rowsAffected, id);
                }
                sc.Complete();
            }
        }

        /// <summary>
        /// Clears only the object and local-file links, leaving the Request row and its
        /// Scheduler_Request rows in place. This lets the links be written again without recreating
        /// the request.
        /// </summary>
        private void RemoveRequestObjects(Guid id)
        {
            using (var sc = this.OpenTransactionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    var sqlQueries = new List<string>
                        {
                            "DELETE FROM Request_LocalFile WHERE RequestID = @requestId;",
                            "DELETE FROM Request_Object WHERE RequestID = @requestId;"
                        };

                    cmd.AddParameter("@requestId", id.ToString());
                    var rowsAffected = 0;
                    foreach (var sql in sqlQueries)
                    {
                        cmd.CommandText = sql;
                        rowsAffected += cmd.ExecuteNonQuery();
                    }

                    if (rowsAffected == 0)
                        Log.InfoFormat("удалено {0} объектов для запроса {1}", rowsAffected, id);
                }
                sc.Complete();
            }
        }

        /// <summary>
        /// Runs one prepared single-row SELECT per id. Ids with no Request row are skipped, so the
        /// result can be shorter than the input. The result is ordered by Order, not by the order
        /// of the input ids. Body is column 13 only when includeData adds it.
        /// </summary>
        private RequestData[] GetRequestsById(Guid[] requests, bool includeData)
        {
            if (requests.Length == 0)
                return new RequestData[0];

            var result = new List<RequestData>();

            using (var sc = this.OpenConnectionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT ObjectID1,ObjectID2,ObjectID3,ObjectID4,EntityId,[Order],Priority, CreateTime, State, SubType, Source, Tag, ExecTime " +
                        (includeData ? ",Body " : "") + "FROM Request WHERE RequestID = @requestId;";
                    var p1 = cmd.AddParameter("@requestId", String.Empty);
                    cmd.Prepare();

                    foreach (var id in requests)
                    {
                        p1.Value = id.ToString();

                        using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                        {
                            if (reader.Read())
                            {
                                BusinessObjectKey key = null;
                                // A NULL EntityId means the request has no main object, and
                                // MainObjectId stays null. Otherwise the key is rebuilt from all
                                // four columns, padding zeros included: a key stored as 5, 9, 0, 0
                                // comes back as a four-part key.
                                if (!reader.IsDBNull(4))
                                {
                                    var entity = Entities.GetEntity(reader.GetInt64(4));
                                    //заполняем
                                    var keyVal = new CompoundKey(new object[] {
                                            reader.GetInt64(0),reader.GetInt64(1),reader.GetInt64(2),reader.GetInt64(3)});
                                    key = new BusinessObjectKey(entity.Name, keyVal);
                                }

                                var r = new RequestData
                                {
                                    ID = id,
                                    MainObjectId = key,
                                    Order = reader.GetInt32(5),
                                    Priority = reader.GetInt32(6),
                                    CreateTime = reader.GetDateTime(7),
                                    State = (LocalRequestState)reader.GetInt32(8),
                                    SubType = (RequestSubType)reader.GetInt32(9),
                                    Source = (RequestSource)reader.GetInt32(10),
                                    Tag = (RequestTag)reader.GetInt32(11)
                                };
                                if (!reader.IsDBNull(12))
                                    r.ExecTime = reader.GetDateTime(12);
                                if (includeData)
                                    r.Content = reader.IsDBNull(13) ? null : (byte[])reader.GetValue(13);

                                result.Add(r);
                            }
                            reader.Close();
                        }
                    }

                    //сортируем по свойству Order

                    result = result.OrderBy(item => item.Order).ToList();
                }
            }
            // Link lists and local files are loaded only when full data is requested and at least
            // one request was found. Each call opens its own connection scope.
            if (includeData && result.Count > 0)
            {
                this.FillRequestsObjects(result);
                this.FillRequestsFiles(result);
            }

            return result.ToArray();
        }

        /// <summary>
        /// For each request, reads its LocalFileIDs and resolves each one through
        /// GetFileInfoByLocalFileId. LocalFiles is assigned only when at least one file is found,
        /// so otherwise it keeps its current value.
        /// </summary>
        private void FillRequestsFiles(IEnumerable<RequestData> result)
        {
            using (var sc = this.OpenConnectionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT LocalFileID FROM Request_LocalFile WHERE RequestID = @requestId;";
                    var p1 = cmd.AddParameter("@requestId", String.Empty);
                    cmd.Prepare();

                    foreach (var request in result)
                    {
                        p1.Value = request.ID.ToString();

                        var files = new List<FileInfo>();

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                files.Add(this.GetFileInfoByLocalFileId(reader.GetInt64(0)));
                            }
                            reader.Close();
                        }

                        if (files.Count > 0)
                            request.LocalFiles = files.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Reads every Request_Object row for each request and sorts the ObjectIDs into Contains,
        /// Depends and Files by link type. Link types outside these three are ignored. Each array
        /// is assigned only when it is non-empty, so empty groups leave the property unchanged.
        /// </summary>
        private void FillRequestsObjects(IEnumerable<RequestData> result)
        {
            using (var sc = this.OpenConnectionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT ObjectID, LinkType FROM Request_Object WHERE RequestID = @requestId;";
                    var p1 = cmd.AddParameter("@requestId", String.Empty);
                    cmd.Prepare();

                    foreach (var request in result)
                    {
                        p1.Value = request.ID.ToString();

                        var containsId = new List<long>();
                        var dependsId = new List<long>();
                        var fileId = new List<long>();

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var objectId = reader.GetInt64(0);
                                var linkType = (RequestObjectLinkTypeEnum)reader.GetInt32(1);

                                switch (linkType)
                                {
                                    case RequestObjectLinkTypeEnum.Contains:
                                        containsId.Add(objectId);
                                        break;
                                    case RequestObjectLinkTypeEnum.Depends:
                                        dependsId.Add(objectId);
                                        break;
                                    case RequestObjectLinkTypeEnum.File:
                                        fileId.Add(objectId);
                                        break;
                                    default:
                                        break;
                                }
                            }

                            reader.Close();
                        }

                        if (containsId.Count > 0)
                            request.Contains = containsId.ToArray();
                        if (dependsId.Count > 0)
                            request.Depends = dependsId.ToArray();
                        if (fileId.Count > 0)
                            request.Files = fileId.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Finds all requests whose main object matches each key, comparing all four key columns
        /// and the entity. Missing key parts are compared as 0, matching the padding in
        /// InsertRequest: key (7) is looked up as 7, 0, 0, 0. The rows from all keys are merged and
        /// then sorted by Order.
        /// </summary>
        public RequestData[] GetRequestsByObjectId(BusinessObjectKey[] ids, bool includeData)
        {
            if (ids.Length == 0)
                return new RequestData[0];

            var result = new List<RequestData>();

            using (var sc = this.OpenConnectionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT RequestID,[Order],Priority, CreateTime, State, SubType, Source, Tag, ExecTime " +
                        (includeData ? ",Body " : "") + "FROM Request WHERE ObjectID1=@objectId1 AND ObjectID2=@objectId2 AND ObjectID3=@objectId3 AND ObjectID4=@objectId4 AND EntityID=@entityId;";
                    var p1 = cmd.AddParameter("@objectId1", 0L);
                    var p2 = cmd.AddParameter("@objectId2", 0L);
                    var p3 = cmd.AddParameter("@objectId3", 0L);
                    var p4 = cmd.AddParameter("@objectId4", 0L);
                    var p5 = cmd.AddParameter("@entityId", 0L);
                    cmd.Prepare();

                    foreach (var objectKey in ids)
                    {
                        // Key[0] is always used as ObjectID1. Only the higher parts fall back to 0
                        // when the key is shorter.
                        p1.Value = CommonUtils.ConvertToLong(objectKey.Key[0]);
                        p2.Value = objectKey.Key.Length > 1 ? CommonUtils.ConvertToLong(objectKey.Key[1]) : 0L;
                        p3.Value = objectKey.Key.Length > 2 ? CommonUtils.ConvertToLong(objectKey.Key[2]) : 0L;
                        p4.Value = objectKey.Key.Length > 3 ? CommonUtils.ConvertToLong(objectKey.Key[3]) : 0L;
                        p5.Value = Entities.GetEntity(objectKey.ObjectType).EntityIdForSql;

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // MainObjectId is set to the caller's key object itself, not
                                // rebuilt from the columns.
                                var r = new RequestData
                                {
                                    ID = reader.GetGuid(0),
                                    MainObjectId = objectKey,
                                    Order = reader.GetInt32(1),
                                    Priority = reader.GetInt32(2),
                                    CreateTime = reader.GetDateTime(3),
                                    State = (LocalRequestState)reader.GetInt32(4),
                                    SubType = (RequestSubType)reader.GetInt32(5),
                                    Source = (RequestSource)reader.GetInt32(6),
                                    Tag = (RequestTag)reader.GetInt32(7)
                                };
                                if (!reader.IsDBNull(8))
                                    r.ExecTime = reader.GetDateTime(8);
                                if (includeData)
                                    r.Content = reader.IsDBNull(9) ? null : (byte[])reader.GetValue(9);

                                result.Add(r);
                            }
                            reader.Close();
                        }
                    }

                    //сортируем по свойству Order

                    result = result.OrderBy(item => item.Order).ToList();
                }
            }
            if (includeData && result.Count > 0)
            {
                this.FillRequestsObjects(result);
                this.FillRequestsFiles(result);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Finds requests in state 0 that have a LinkType 1 link to some object that requestId
        /// holds through a LinkType 0 link. For example, if request A has object 42 as LinkType 0
        /// and request B has 42 as LinkType 1, then B is returned for A. The request itself is
        /// excluded by the &lt;&gt; condition, and DISTINCT removes repeats.
        /// </summary>
        public RequestData[] GetDependentRequests(Guid requestId, bool newIdOnly, bool recursive, bool includeData)
        {
            Log.DebugFormat("получение списка ожидающих запросов, зависимых от {0}", requestId);
            var ids = new List<Guid>();

            using (var sc = this.OpenConnectionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText =
                        string.Format(
                            "SELECT DISTINCT r_depends.RequestID " +
                            "FROM Request r_contains " +
                            "INNER JOIN Request_Object ro_contains ON r_contains.RequestID = ro_contains.RequestID " +
                            "INNER JOIN Request_Object ro_depends  ON ro_contains.ObjectID = ro_depends.ObjectID " +
                            "INNER JOIN Request r_depends          ON ro_depends.RequestID = r_depends.RequestID " +
                            "WHERE r_depends.RequestID <> r_contains.RequestID " +
                            "AND r_contains.RequestID = @requestId " +
                            "AND r_depends.[State] = {0} " +
                            "AND ro_contains.LinkType = 0 " +
                            "AND ro_depends.LinkType = 1",
                            0);
                    cmd.AddParameter("@requestId", requestId.ToString());
                    // newIdOnly keeps only objects with negative ObjectIDs. The clause is appended
                    // after the format string, so it joins the WHERE with AND.
                    if (newIdOnly)
                        cmd.CommandText += " AND ro_contains.ObjectID < 0";

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            ids.Add(reader.GetGuid(0));

                        reader.Close();
                    }
                }
            }
            // The loop walks the list as it grows, one level per id. Each id is collected once, so
            // ids already seen are not walked again.
            if (recursive)
                for (var i = 0; i < ids.Count; i++)
                    foreach (var dep in this.GetDependentRequests(ids[i], newIdOnly, false, false))
                        if (dep.ID != requestId && !ids.Contains(dep.ID))
                            ids.Add(dep.ID);

            // The returned array is ordered by Order, not by the order in which the ids were
            // found, and ids with no Request row drop out.
            return this.GetRequestsById(ids.ToArray(), includeData);
        }

        /// <summary>
        /// Возвращает результат выполнения запроса из базы локального приложения
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public byte[] GetRequestResult(Guid requestId)
        {
            Log.DebugFormat("получение результата выполнения запроса {0}", requestId);
            using (var sc = OpenConnectionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT Body FROM RequestResult WHERE RequestID = @requestID";
                    cmd.AddParameter("@requestId", requestId.ToString());

                    return (byte[])cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Сохраняет результат выполнения запроса в базе локального приложения
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="result"></param>
        /// <returns>false в случае запроса за пределами срока хранения</returns>
        public bool SetRequestResult(Guid requestId, byte[] result)
        {
            Log.DebugFormat("сохранение результата выполнения запроса {0}", requestId);
            // Returns false when the request is not in the Request table, so results are only kept
            // for requests that still exist.
            if (GetRequestsById(new[] { requestId }, false).Length == 0)
                return false;

            using (var sc = this.OpenTransactionScope())
            {
                bool countRows;
                using (var cmd = sc.Connection.CreateCommand())
                {
                    // A null result deletes the stored row. Otherwise an INSERT or an UPDATE is
                    // chosen by checking whether a result is already stored. The returned flag is
                    // true only if a row was actually affected, so deleting a result that does not
                    // exist returns false.
                    if (result == null)
                        cmd.CommandText = "DELETE FROM RequestResult WHERE RequestID = @requestID";
                    else
                    {
                        cmd.CommandText = GetRequestResult(requestId) == null ?
                            "INSERT INTO RequestResult(RequestID, Body) VALUES(@requestID, @body)" :
                            "UPDATE RequestResult SET Body = @body WHERE RequestID = @requestID";
                        cmd.AddParameter("@body", result);
                    }
                    cmd.AddParameter("@requestId", requestId.ToString());

                    countRows = cmd.ExecuteNonQuery() > 0;
                }

                sc.Complete();

                return countRows;
            }
        }

        /// <summary>
        /// Обновляет состояние запроса в базе локального приложения
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="oldStates"></param>
        /// <param name="newState"></param>
        public bool ChangeRequestState(Guid requestId, LocalRequestState[] oldStates, LocalRequestState newState)
        {
            Log.DebugFormat("ChangeRequestState вход. requestId={0} oldStates={1} newState={2}", requestId, oldStates.LogStructArray(), newState);

            if (oldStates == null || oldStates.Length == 0)
                throw new LoggedArgumentNullException(Log, "LocalStorage.ChangeRequestState: не определен параметр oldStates");

            // The states are written into the SQL as their integer values instead of being passed
            // as parameters. That is why an empty list is rejected above: an empty list would give
            // IN ().
            var whereStates = string.Join(",", oldStates.Select(state => ((int)state).ToString()).ToArray());

            bool changed;
            using (var sc = this.OpenTransactionScope())
            {
                using (var cmd = sc.Connection.CreateCommand())
                {
                    cmd.CommandText =
                        string.Format(
                            "UPDATE Request SET State = {0} " +
                            "WHERE RequestID = @requestId AND State IN ({1});", (int)newState, whereStates);
                    cmd.AddParameter("@requestId", requestId.ToString());

                    var result = cmd.ExecuteNonQuery();

                    // The extra lookup runs only when warnings are enabled. It reports why the
                    // update missed: either the request does not exist or its current state is not
                    // one of the listed states.
                    if (result < 1 && Log.IsWarnEnabled)
                    {
                        var srequest = GetRequestsById(new[] {requestId}, false);
                        var stateInfo = srequest == null || srequest.Length == 0
                                ? "Запрос отсутствует в лхд"
                                : string.Format("текущий статус - {0}", srequest[0].State);

                        Log.WarnFormat("Состояние запроса id={0} не изменилось с States=[{1}] на State={2}. Причина:{3}, результат запроса {4}", 
                            requestId, string.Join(",", oldStates.Select(s=>s.ToString()).ToArray()), newState, stateInfo, result);
                    }

                    changed = result > 0;
                }

                sc.Complete();
            }

            return changed;
        }

        /// <summary>
        /// Checks whether any reference row points at the object. Single-part keys are checked in
        /// ObjectReference and multi-part keys in MKeyObjectReference. In both cases only the first
        /// key part is compared with ReferencedObjectID, and the entity is matched by name through
        /// the Entity table.
        /// </summary>
        public bool IsObjectReferenced(BusinessObjectKey key)
        {
            if (key == null)
                throw new LoggedArgumentNullException("LocalStorage.IsObjectReferenced: key=null", Log);
            if (key.Key == null)
                throw new LoggedArgumentException("LocalStorage.IsObjectReferenced: key.Key == null - CompoundKey равен 'null'", Log);
            if (key.Key.Length == 0)
                throw new LoggedArgumentException("LocalStorage.IsObjectReferenced: key.Key.Length == 0 - пустой CompoundKey", Log);

            int objectId = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools.ToArray<int>(key.Key)[0];

            using (var sc = OpenConnectionScope())
            using (var cmd = sc.Connection.CreateCommand())
            {
                cmd.CommandText = string.Format(
                    "SELECT DISTINCT 1 " +
                    "FROM [Entity] e INNER JOIN [ObjectHeader] oh ON e.EntityID = oh.EntityID " +
                    "                INNER JOIN [{0}] [or] ON oh.ObjectID = [or].ReferencedObjectID " +
                    "WHERE e.Name = @entityName AND oh.ObjectID = @objectId",
                        key.Key.Length == 1 ? "ObjectReference" : "MKeyObjectReference");
                cmd.AddParameter("@entityName", key.ObjectType);
                cmd.AddParameter("@objectId", objectId);

                // SELECT DISTINCT 1 returns either one row or none, so a non-null scalar means at
                // least one reference exists.
                var result = cmd.ExecuteScalar() != null;

                Log.DebugFormat("IsObjectReferenced key={0} - вернул {1}", key, result);

                return result;
            }
        }
    }
}
