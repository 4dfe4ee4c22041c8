/*
 * Stores the offline scheduler's tasks in a local SQLite database, along with the links between
 * tasks and the requests they run, as one part of the partial LocalStorage class. A task is
 * identified by a six-part key: entity, four object IDs and attribute. Every query on the
 * Scheduler and Scheduler_Request tables matches all six columns. SetItem inserts a waiting task
 * (Status 0) or reschedules one, and GetItemsToRun lists waiting tasks that are due. RunItem sets
 * a task's status and inserts and links its requests in one transaction, and CompleteItem removes
 * those links and puts the task back to Status 0 with a new run time. Reads open a connection
 * scope, and writes open a transaction scope that is completed only after every statement has run
 * without an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Core.Data;
using TalbeVia.Client.CommonTypes;
using TalbeVia.Client.CommonTypes.Utils;
using TalbeVia.Client.Offline.Data.ADO;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Client.Offline.Extensions;
using TalbeVia.Client.Offline.Sync;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Requests;
using TalbeVia.Repository;
using Talbevia.Client.CommonTypes;
using log4net;
using FileInfo = System.IO.FileInfo;
using System.Collections.Concurrent;
using System.ServiceModel;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Предоставляет доступ к данным локального хранения
    /// </summary>
    public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
    {
        /// <summary>
        /// Получение задачи
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <returns>Задача</returns>
        public SchedulerItem GetItem(ScheduleKey key)
        {
            Log.DebugFormat(@"LocalStorage.GetItem: поиск задачи key:{0}", key);
            // Stays null when no Scheduler row matches the key; SetItem relies on this null to
            // mean the task does not exist yet.
            SchedulerItem item = null;
            using (var scope = OpenConnectionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    // The six numeric key parts are formatted into the WHERE clause, so a row is
                    // found only when every part matches, including parts that are 0.
                    cmd.CommandText = String.Format(
                        "SELECT Status, NextRun, Action, LastRun, LastRunStatus FROM Scheduler WHERE {0} AND {1} AND {2} AND {3} AND {4} AND {5};",
                        "EntityIDForSQL = " + key.EntityID, "ObjectID1 = " + key.ObjectID1, "ObjectID2 = " + key.ObjectID2,
                        "ObjectID3 = " + key.ObjectID3, "ObjectID4 = " + key.ObjectID4, "AttributeID = " + key.AttributeID);

                    // A key identifies at most one task, so only the first row is read.
                    using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (reader.Read())
                        {
                            // A NULL NextRun becomes DateTime.MinValue, and a NULL LastRun or
                            // LastRunStatus becomes null; Status is read through GetValue and
                            // Convert.ToInt32 rather than GetInt32.
                            item = new SchedulerItem
                            {
                                Key = key,
                                Status = Convert.ToInt32(reader.GetValue(0)),
                                NextRun = reader.IsDBNull(1) ? DateTime.MinValue : reader.GetDateTime(1),
                                Action = (SyncActions) Convert.ToInt32(reader.GetInt32(2)),
                                LastRun = reader.IsDBNull(3) ? (DateTime?) null : reader.GetDateTime(3),
                                LastStatus = reader.IsDBNull(4) ? (int?) null : Convert.ToInt32(reader.GetInt32(4))
                            };
                            reader.Close();
                        }
                    }
                }
            }
            return item;
            
        }

        /// <summary>
        /// Получение задачи по связанному с ней запросу
        /// </summary>
        /// <param name="requestId">ИД запроса</param>
        /// <returns>SchedulerItem</returns>
        public SchedulerItem GetItemByRequestID(Guid requestId)
        {
            Log.DebugFormat("LocalStorage.GetItemByRequestID: поиск задачи по запросу requestID:{0}", requestId);
            SchedulerItem item = null;
            using (var scope = OpenConnectionScope())
            using (var cmd = scope.Connection.CreateCommand())
            {
                // The task is reached through its link row in Scheduler_Request, joined on all six
                // key columns; if no task links to the request (for example after CompleteItem
                // deleted the links), no row comes back and the result is null.
                cmd.CommandText = @"SELECT s.EntityIDForSQL,s.ObjectID1, s.ObjectID2, s.ObjectID3,s.ObjectID4, s.AttributeID,s.Status, s.NextRun, s.Action,s.LastRun, s.LastRunStatus 
                                        FROM Scheduler s 
                                        JOIN Scheduler_Request sr 
                                        ON sr.EntityIDForSQL = s.EntityIDForSQL AND sr.ObjectID1 = s.ObjectID1 AND sr.ObjectID2 = s.ObjectID2 AND sr.ObjectID3 = s.ObjectID3
                                        AND sr.ObjectID4 = s.ObjectID4 AND sr.AttributeID = s.AttributeID
                                        WHERE sr.RequestID =@requestId;";
                // The ID is passed in its string form, the same form RunItem uses when it writes
                // the link row.
                cmd.AddParameter("@requestId", requestId.ToString());

                using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.Read())
                    {
                        // Unlike GetItem, a NULL LastRunStatus becomes 0 here rather than null,
                        // and the key is rebuilt from the row instead of being taken from an
                        // argument.
                        item = new SchedulerItem
                                   {
                                       Key =
                                           new ScheduleKey
                                               {
                                                   EntityID = reader.GetInt64(0),
                                                   ObjectID1 = reader.GetInt64(1),
                                                   ObjectID2 = reader.GetInt64(2),
                                                   ObjectID3 = reader.GetInt64(3),
                                                   ObjectID4 = reader.GetInt64(4),
                                                   AttributeID = reader.GetInt64(5)
                                               },
                                       Status = reader.GetInt32(6),
                                       NextRun = reader.GetDateTime(7),
                                       Action = (SyncActions) reader.GetInt32(8),
                                       LastRun = reader.IsDBNull(9) ? (DateTime?) null : reader.GetDateTime(9),
                                       LastStatus = reader.IsDBNull(10) ? 0 : reader.GetInt32(10)
                                   };
                        reader.Close();
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Получение списка запросов, обрабатывающих задачу
        /// </summary>
        /// <param name="key">Ключ задачи</param>
        /// <returns>Список запросов, зарегистрированных в задаче</returns>
        public RequestData[] GetItemRequests(ScheduleKey key)
        {
            // A null key throws a logged exception before any connection is opened.
            if (key == null)
                throw new LoggedArgumentNullException(@"LocalStorage.GetItemRequests: не определен параметр key", Log);
            Log.DebugFormat("Получение запросов элемента расписания {0}", key);

            // The IDs are collected first and the connection scope is closed before the full
            // request data is loaded.
            var resultList = new List<Guid>();
            using (var scope = OpenConnectionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    cmd.CommandText = String.Format(
                        "SELECT RequestID FROM Scheduler_Request WHERE {0} AND {1} AND {2} AND {3} AND {4} AND {5};",
                        "EntityIDForSQL = " + key.EntityID, "ObjectID1 = " + key.ObjectID1, "ObjectID2 = " + key.ObjectID2,
                        "ObjectID3 = " + key.ObjectID3, "ObjectID4 = " + key.ObjectID4, "AttributeID = " + key.AttributeID);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            resultList.Add(reader.GetGuid(0));
                        }
                        reader.Close();
                    }
                }
            }
            Log.DebugFormat("для задачи {0} найдено {1} запросов", key, resultList.Count);
            // The collected IDs, which may be an empty array, are passed to GetRequestsById, which
            // builds the returned RequestData objects.
            return GetRequestsById(resultList.ToArray(), true);
        }

        /// <summary>
        /// Получение списка задач
        /// </summary>
        /// <param name="startBefore">Установленное время запуска задачи</param>
        /// <returns>Список задач</returns>
        public SchedulerItem[] GetItemsToRun(DateTime startBefore)
        {

            Log.DebugFormat(@"Получение списка незапущеных элементов. startBefore={0}", startBefore);
            var list = new List<SchedulerItem>();
            using (var scope = OpenConnectionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    // Returns only waiting tasks (Status 0) whose NextRun is strictly earlier than
                    // startBefore, with the earliest first, so a task due exactly at startBefore
                    // is not yet included.
                    cmd.CommandText = @"SELECT Status, NextRun, Action, LastRun, LastRunStatus, EntityIDForSQL, ObjectID1, ObjectID2, ObjectID3, ObjectID4, AttributeID FROM Scheduler WHERE Status = 0 AND NextRun <@nextRun ORDER BY NextRun;";
                    // The bound is passed as text in DB_DATETIME_FORMAT, the same format SetItem
                    // and CompleteItem use when they write NextRun.
                    cmd.AddParameter("@nextRun", startBefore.ToString(DB_DATETIME_FORMAT));

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SchedulerItem item = new SchedulerItem
                            {
                                Status = reader.GetInt32(0),
                                NextRun = reader.GetDateTime(1),
                                Action = (SyncActions)reader.GetInt32(2),
                                LastRun = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                                LastStatus = reader.IsDBNull(4) ? (int?)null : reader.GetInt32(4),
                                Key = new ScheduleKey
                                {
                                    EntityID = reader.GetInt64(5),
                                    ObjectID1 = reader.GetInt64(6),
                                    ObjectID2 = reader.GetInt64(7),
                                    ObjectID3 = reader.GetInt64(8),
                                    ObjectID4 = reader.GetInt64(9),
                                    AttributeID = reader.GetInt64(10)
                                }
                            };
                            list.Add(item);
                        }
                        reader.Close();
                    }
                }
            }
            Log.DebugFormat(@"LocalStorage.GetItemsToRun: вернул {0} элементов", list.Count);
            // When nothing is due the result is null, not an empty array, so callers must check
            // for null.
            return list.Count > 0 ? list.ToArray() : null;
        }

        /// <summary>
        /// Добавление задачи
        /// </summary>
        /// <param name="key">Ключ задачи</param>
        /// <param name="action">Действие</param>
        /// <param name="nextRun">Время запуска</param>
        /// <param name="options">Опции</param>
        public void SetItem(ScheduleKey key, SyncActions action, DateTime nextRun, SetItemOptions options = SetItemOptions.Default)
        {
            Log.DebugFormat(@"LocalStorage.SetItem: добавление элемента расписания key:{0} action:{1} nextRun:{2} options:{3}", key, action, nextRun, options);
            // The parameters added below are shared by whichever statement runs, the UPDATE or the
            // INSERT.
            using (var scope = OpenTransactionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    cmd.AddParameter("@objectId1", key.ObjectID1);
                    cmd.AddParameter("@objectId2", key.ObjectID2);
                    cmd.AddParameter("@objectId3", key.ObjectID3);
                    cmd.AddParameter("@objectId4", key.ObjectID4);
                    cmd.AddParameter("@entityId", key.EntityID);
                    cmd.AddParameter("@attributeId", key.AttributeID);
                    cmd.AddParameter("@action", (int)action);
                    cmd.AddParameter("@nextRun", nextRun.ToString(DB_DATETIME_FORMAT));
                    // The existing row decides the branch: no row means insert, a waiting row
                    // means reschedule, and any other status leaves the row untouched.
                    var item = GetItem(key);
                //задачи в статусе отличном от "Ожидание" не трогаем
                if (item != null)
                    {
                        // Only a waiting task is rescheduled: its Action and NextRun are replaced,
                        // and its Status, LastRun and LastRunStatus stay as they are.
                        if (item.Status == 0)
                        {
                            Log.InfoFormat("обновление существующей записи {0}", key);
                            cmd.CommandText =
                                "UPDATE Scheduler SET Action = @action, NextRun = @nextRun " +
                                "WHERE ObjectID1 = @objectId1 AND ObjectID2 = @objectId2 AND ObjectID3 = @objectId3 " +
                                "AND ObjectID4 = @objectId4 AND EntityIDForSQL = @entityId AND AttributeID = @attributeId;";
                            cmd.ExecuteNonQuery();
                        }
                        else if (item.Action != action)
                        {
                            // The task is not waiting (for example it is running). A call with the
                            // same action is ignored, but a different action throws. Example: if a
                            // running task has action A, SetItem(key, A, t) changes nothing, while
                            // SetItem(key, B, t) throws and scope.Complete is never reached.
                            throw new ArgumentException("action");
                        }
                    }
                    else
                    {
                        Log.InfoFormat(@"вставка новой записи {0} в таблицу планировщика, action {1}", key, action);
                        // A new task starts in Status 0 with LastRun and LastRunStatus left NULL,
                        // which GetItem reads back as null.
                        cmd.CommandText =
                            @"INSERT INTO Scheduler(ObjectID1, ObjectID2, ObjectID3, ObjectID4,EntityIDForSQL,  AttributeID, Status, NextRun, Action) VALUES (@objectId1, @objectId2, @objectId3, @objectId4, @entityId, @attributeId, 0, @nextRun, @action); ";
                        cmd.ExecuteNonQuery();
                    }
                }
                // This line is reached only if no exception was thrown above, so the UPDATE or
                // INSERT is committed together with nothing else.
                scope.Complete();
            }
        }

        /// <summary>
        /// Регистрация задачи как запущенной / выполняемой
        /// </summary>
        /// <param name="key">Ключ задачи</param>
        /// <param name="status">Состояние задачи</param>
        /// <param name="requests">Запросы для добавления в ЛХ</param>
        /// <returns>Массив ID идентификаторов добавленных запросов</returns>
        public Guid[] RunItem(ScheduleKey key, int status, CreateRequestData[] requests)
        {
            Log.DebugFormat(@"Регистрация задачи в ЛХ key:{0} status:{1}", key, status);
            // A null request array is treated as empty, so the call then only updates the status
            // and returns an empty array.
            if (requests == null)
                requests = new CreateRequestData[0];
            var requestIDs = new List<Guid>();
            using (var scope = OpenTransactionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    // устанавливаем статус задачи вначале, проверка запроса на последовательность будет определюящей - есть ли задача в стадии исполнения
                    Log.DebugFormat(@"обновление статуса задачи {0}", key);
                    cmd.AddParameter("@objectId1", key.ObjectID1);
                    cmd.AddParameter("@objectId2", key.ObjectID2);
                    cmd.AddParameter("@objectId3", key.ObjectID3);
                    cmd.AddParameter("@objectId4", key.ObjectID4);
                    cmd.AddParameter("@entityId", key.EntityID);
                    cmd.AddParameter("@attributeId", key.AttributeID);
                    // The status parameter is kept in a variable so it can be taken off the
                    // command before the link INSERT reuses the key parameters.
                    var statusParam = cmd.AddParameter("@status", status);
                    // LastRun is set to SQLite's local current time here; CompleteItem later
                    // overwrites it with the time its caller passes in.
                    cmd.CommandText =
                        "UPDATE Scheduler SET Status=@status, LastRun=datetime('now','localtime') WHERE ObjectID1 = @objectId1 AND ObjectID2 = @objectId2 " +
                        "AND ObjectID3 = @objectId3 AND ObjectID4 = @objectId4 AND EntityIDForSQL = @entityId AND AttributeID = @attributeId;";
                    // If no row was updated, no task has this key, and the exception leaves the
                    // transaction uncompleted, so no request is inserted.
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new LocalStorageException("Некорректное значение ключа 'ScheduleKey'",Log);
                    // The six key parameters stay on the command for the link INSERT; only @status
                    // is removed, because the INSERT has no such placeholder.
                    cmd.Parameters.Remove(statusParam);
                    // добавляем запросы и связываем их с задачей 
                    var requestIdParam = cmd.AddParameter("@requestId", string.Empty);
                    cmd.CommandText =
                        @"INSERT INTO Scheduler_Request(RequestID, ObjectID1, ObjectID2, ObjectID3, ObjectID4, EntityIDForSQL,  AttributeID) "
                        + "VALUES (@requestId, @objectId1, @objectId2, @objectId3, @objectId4, @entityId, @attributeId); ";
                    // The INSERT is prepared once and then executed once per request, with only
                    // @requestId changing.
                    cmd.Prepare();

                    foreach (var r in requests)
                    {
                        // The request is inserted before its link row is written, so each link
                        // points at a request that already exists in the same transaction.
                        var rid = InsertRequest(r);
                        Log.DebugFormat("LocalStorage.RunItem: связывание с задачей запроса {0}", r);
                        // запрос добавлен, можно установить связь
                        requestIdParam.Value = rid.ToString();
                        cmd.ExecuteNonQuery();
                        requestIDs.Add(rid);
                    }
                    
                    
                }
                scope.Complete();
            }
            // The IDs come back in the same order as the input requests.
            return requestIDs.ToArray();
        }

        /// <summary>
        /// Обновление задачи - сброс статуса, установка времени последнего запуска
        /// </summary>
        /// <param name="key">Ключ задачи</param>
        /// <param name="nextRun">Время старта задачи</param>
        /// <param name="lastRun">Время фактического запуска</param>
        /// <param name="succeed">Успех выполнения</param>
        /// <returns>Значение 'true', если статус задачи обновлен</returns>
        public bool CompleteItem(ScheduleKey key, DateTime nextRun, DateTime lastRun, bool succeed)
        {
            Log.DebugFormat(@"сброс статуса задачи key:{0} ", key);
            using (var scope = OpenTransactionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    cmd.AddParameter("@objectId1", key.ObjectID1);
                    cmd.AddParameter("@objectId2", key.ObjectID2);
                    cmd.AddParameter("@objectId3", key.ObjectID3);
                    cmd.AddParameter("@objectId4", key.ObjectID4);
                    cmd.AddParameter("@entityId", key.EntityID);
                    cmd.AddParameter("@attributeId", key.AttributeID);

                    // удаляем связь со всеми запросами
                    cmd.CommandText =
                        "DELETE FROM Scheduler_Request WHERE ObjectID1 = @objectId1 AND ObjectID2 = @objectId2 AND ObjectID3 = @objectId3 "
                        +
                        "AND ObjectID4 = @objectId4 AND EntityIDForSQL = @entityId AND AttributeID = @attributeId;";
                    // Every link for the task is removed whatever the state of the request; the
                    // count is only logged.
                    int rCnt = cmd.ExecuteNonQuery();

                    // сбрасываем статус задачи
                    cmd.CommandText =
                        "UPDATE Scheduler SET Status=0, NextRun=@nextRun, LastRun=@lastRun, LastRunStatus=@lastRunStatus " +
                        "WHERE ObjectID1 = @objectId1 AND ObjectID2 = @objectId2 AND ObjectID3 = @objectId3 " +
                        "AND ObjectID4 = @objectId4 AND EntityIDForSQL = @entityId AND AttributeID = @attributeId;";
                    cmd.AddParameter("@nextRun", nextRun.ToString(DB_DATETIME_FORMAT));
                    cmd.AddParameter("@lastRun", lastRun.ToString(DB_DATETIME_FORMAT));
                    // LastRunStatus is 0 for success and 1 for failure.
                    cmd.AddParameter("@lastRunStatus", succeed ? 0 : 1);
                    int tCnt = cmd.ExecuteNonQuery();
                    Log.DebugFormat("статус задачи обновлен - {0}  ID={1}", (tCnt > 0), key);
                    Log.DebugFormat("для задачи {0} удалено {1} связей", key, rCnt);
                    scope.Complete();
                    // Returns false when no Scheduler row has this key. The links are still
                    // deleted and the transaction is still completed in that case.
                    return tCnt > 0;
                }
            }
        }

        /// <summary>
        /// Удаление задачи
        /// </summary>
        /// <param name="key">Ключ задачи</param>
        public void RemoveItem(ScheduleKey key)
        {
            Log.DebugFormat(@"удаление задачи key:{0} ", key);
            using (var scope = OpenTransactionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    // The task row and its links are removed by the same key in one transaction;
                    // the table names come from this fixed list, and each delete count is logged.
                    foreach (var tableName in new[] { @"Scheduler", @"Scheduler_Request" })
                    {
                        cmd.CommandText = string.Format("DELETE FROM [{0}] WHERE ObjectID1 = {1} AND ObjectID2 = {2} AND ObjectID3 = {3} AND ObjectID4 = {4} AND EntityIDForSQL = {5} AND AttributeID = {6}; "
                            , tableName, key.ObjectID1, key.ObjectID2, key.ObjectID3, key.ObjectID4, key.EntityID, key.AttributeID);
                        var cnt = cmd.ExecuteNonQuery();
                        Log.DebugFormat("LocalStorage.RemoveItem: удаленo {0} задач", cnt);
                    }
                }
                // Both deletes are committed together, so a task is never left without its row but
                // with its links in this method.
                scope.Complete();
            }
        }

        /// <summary>
        /// Трансляция ключа записи на MetaObjectService в ключ записи для локального хранения
        /// </summary>
        /// <param name="keyInfo">Ключ записи на MetaObjectService</param>
        /// <returns>Ключ записи для локального хранения</returns>
        public ScheduleKey TranslateKey(ScheduleKeyInfo keyInfo)
        {
            // Key parts are converted to int and fill ObjectID1..4 in order, and missing positions
            // become 0. Example: a key of (15, 7) gives ObjectID1=15, ObjectID2=7 and
            // ObjectID3=ObjectID4=0. Parts beyond the fourth are ignored, and an empty key fails
            // at ids[0].
            var ids = keyInfo.Key.ToArray<int>();
            // The entity is found by name, and its EntityId becomes the numeric EntityID of the
            // local key.
            var entity = Entities.GetEntity(keyInfo.EntityName);
            var schedulerKey = new ScheduleKey()
            {
                ObjectID1 = ids[0],
                ObjectID2 = ids.Length > 1 ? ids[1] : 0,
                ObjectID3 = ids.Length > 2 ? ids[2] : 0,
                ObjectID4 = ids.Length > 3 ? ids[3] : 0,
                EntityID = Convert.ToInt32(entity.EntityId),
                AttributeID = 0
            };

            // AttributeID stays 0 when no attribute name is given; otherwise it is the ID of the
            // named attribute of this entity.
            if (!string.IsNullOrEmpty(keyInfo.AttributeName))
            {
                schedulerKey.AttributeID = Convert.ToInt32(Attributes.GetAttribute(entity.EntityId, keyInfo.AttributeName).AttributeId);
            }
            return schedulerKey;
        }

        /// <summary>
        /// Трансляция ключа записи для локального хранения в ключ записи на MetaObjectService
        /// </summary>
        /// <param name="key">Ключ записи для локального хранения</param>
        /// <returns>Ключ записи на MetaObjectService</returns>
        public ScheduleKeyInfo TranslateSchedulerKey(ScheduleKey key)
        {
            // This reverses TranslateKey. The entity is found by ID, and the repository's entity
            // with that name then supplies the number of model key parts.
            var entity = Entities.GetEntity(key.EntityID);
            var repository = RepositoryManager.CurrentRepository;
            IEntity repositoryEntity = repository.GetEntity(entity.Name);
            // The compound key gets one element per model key; an entity with no model keys gets a
            // single 0.
            var countKeys = repositoryEntity.ModelKeys != null ? repositoryEntity.ModelKeys.Count : 0;
            var compoundKeys = new long[countKeys];
            if (countKeys == 0)
                compoundKeys = new[] { 0L };
            else
            {
                // ObjectID1 is always copied, and each later part is copied only when the entity
                // has that many key parts. Example: key (15, 7, 0, 0) gives [15, 7] for a two-part
                // entity and [15] for a one-part entity; a zero part simply stays 0 in the array.
                compoundKeys[0] = key.ObjectID1;
                if (countKeys > 1 && key.ObjectID2 != 0)
                    compoundKeys[1] = key.ObjectID2;
                if (countKeys > 2 && key.ObjectID3 != 0)
                    compoundKeys[2] = key.ObjectID3;
                if (countKeys > 3 && key.ObjectID4 != 0)
                    compoundKeys[3] = key.ObjectID4;
            }
            var scheduleKeyInfo = new ScheduleKeyInfo
            {
                Key = new CompoundKey(compoundKeys.ToArray()),
                EntityName = entity.Name
            };
            // An AttributeID of 0 or less leaves AttributeName unset, which matches the 0
            // TranslateKey stores when there is no attribute name.
            if (key.AttributeID > 0)
            {
                scheduleKeyInfo.AttributeName = Attributes.GetAttribute(entity.EntityId, key.AttributeID).Name;
            }
            return scheduleKeyInfo;

        }

        /// <summary>
        /// Получение списка объектов, требующих актуализации (освежения данных)
        /// </summary>
        /// <returns></returns>
        public ObjectHeader[] GetObjectsToReload()
        {
            Log.Debug("LocalStorage.GetObjectsToReload: вход в метод");
            var list = new List<ObjectHeader>();
            using (var scope = OpenConnectionScope())
            using (var cmd = scope.Connection.CreateCommand())
            {
                // Selects headers with SyncMode above 0 whose LocalStatus equals the numeric value
                // of LocalObjectState.Unchanged, joined to Entity to obtain the entity name.
                cmd.CommandText = string.Format(
                    "SELECT oh.ObjectID, e.Name, oh.LastAccessTime, oh.ServerLastUpdateTime, oh.LocalStatus FROM ObjectHeader oh " +
                    "JOIN Entity e ON oh.EntityID = e.EntityID " +
                    "WHERE oh.SyncMode > 0 AND LocalStatus = {0}", Convert.ToString(Convert.ToInt32(LocalObjectState.Unchanged)));
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(
                            new ObjectHeader
                                {
                                    Key = new CompoundKey(GuidHelper.GetGuid(reader.GetInt64(0))),
                                    EntityName = reader.GetString(1),
                                    LastAccessTime = !reader.IsDBNull(2) ? reader.GetDateTime(2) : DateTime.MinValue,
                                    ServerLastUpdateTime = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                                    Status = (LocalObjectState)reader.GetInt32(4)
                                });
                    }
                    reader.Close();
                }
            }
            Log.DebugFormat("LocalStorage.GetObjectsToReload: вернул {0} записей", list.Count);
            // When nothing matches the result is null, not an empty array.
            return list.Count > 0 ? list.ToArray() : null;
        }

        /// <summary>
        /// Проверяет, что запрос - это последний "актуальный" запрос в задаче
        /// </summary>
        /// <param name="key">Ключ задачи</param>
        /// <param name="requestId">Идентификатор проверяемого запроса</param>
        /// <returns>Значение 'true', если это последний запрос в задаче</returns>
        /// <exception cref="LoggedArgumentNullException">Параметр key не может быть 'null'</exception>
        /// <exception cref="LoggedArgumentException">Параметр requestId не может быть пустым значением</exception>
        public bool IsLastRequest(ScheduleKey key, Guid requestId)
        {
            // The key and the request ID are checked before any query, and each failure throws a
            // logged exception.
            if (key == null)
                throw new LoggedArgumentNullException("key", Log);
            if (requestId == Guid.Empty)
                throw new LoggedArgumentException("requestId", Log);
            Log.DebugFormat(@"LocalStorage.IsLastRequest: вход в метод: key:{0} requestId:{1}", key, requestId);
            using (var scope = OpenConnectionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    // Looks for any other request linked to the same task that is still Pending,
                    // Prepared, Executing or Compiled; the checked request itself is excluded by
                    // its ID.
                    cmd.CommandText = string.Format(
                        @"SELECT DISTINCT 1 FROM [Scheduler_Request] sr
                          INNER JOIN [Request] r ON sr.RequestID = r.RequestID
                          WHERE 
                            sr.ObjectID1 = {0} AND sr.ObjectID2 = {1} AND sr.ObjectID3 = {2} AND sr.ObjectID4 = {3} AND
                            sr.AttributeID = {4} AND sr.EntityIDForSQL = {5} AND sr.RequestID <> '{6}' AND 
                        r.State IN ({7}, {8}, {9}, {10})",
                        key.ObjectID1, key.ObjectID2, key.ObjectID3, key.ObjectID4,
                        key.AttributeID, key.EntityID, requestId,
                        (int)LocalRequestState.Pending, (int)LocalRequestState.Prepared, (int)LocalRequestState.Executing, (int)LocalRequestState.Compiled);
                    // ExecuteScalar returns null when no row matches. Example: if the task links A
                    // (Executing) and B (Pending), IsLastRequest(key, A) is false, and it becomes
                    // true once B is in none of those four states or is unlinked.
                    var isLast = cmd.ExecuteScalar() == null;
                    Log.DebugFormat("LocalStorage.IsLastRequest: запрос key={0} requestId={1} - последний:{2}", key, requestId, isLast);
                    return isLast;
                }
            }
        }


        /// <summary>
        /// Builds a directory-name part from an address and a user name. Example: address "srv:"
        /// becomes "srv:0", then "SRV_0"; user "user.one" becomes "USER_ONE"; the result is
        /// "SRV_0_USER_ONE".
        /// </summary>
        private static string CombineAddressUserNameDirectoryName(string address, string userName )
        {
            if (address == null) address = string.Empty;
            if (userName == null) userName = string.Empty;
            // A trailing colon gets a "0" appended before the colon is replaced, so an address
            // ending in ":" still yields a non-empty tail after it.
            if (address.EndsWith(":")) address += "0";           
            // Every non-word character becomes "_" and the result is upper-cased, so "a.b" and
            // "a-b" give the same name "A_B".
            userName = StorePathRegex.Replace(userName, "_").ToUpper();
            address = StorePathRegex.Replace(address, "_").ToUpper(); 
            //Если хотя бы одно из этих значений не представлено,
            //то мы не добавляем подчеркивания между ними
            if (address.Length == 0 || userName.Length == 0) return string.Format("{0}{1}", address, userName);
            return string.Format("{0}_{1}", address, userName);
        }

        /// <summary>
        /// Null, empty or whitespace text gives null. A conversion result equal to
        /// DateTime.MinValue is also reported as null, so MinValue is never returned.
        /// </summary>
        internal static DateTime? GetDateTimeFromString(string value)
        {
            if (String.IsNullOrWhiteSpace(value))
                return null;
            var result = value.ConvertTo<DateTime>();
            if (result == DateTime.MinValue)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// A single logger for the LocalStorage class, shared by all its parts and passed to the
        /// logged exceptions thrown here.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Matches any single non-word character; CombineAddressUserNameDirectoryName uses it to
        /// replace such characters with "_".
        /// </summary>
        private static readonly Regex StorePathRegex 
            = new Regex(@"[\W]", RegexOptions.CultureInvariant|RegexOptions.Compiled);
        private static object _lock = new object();

    }
}
