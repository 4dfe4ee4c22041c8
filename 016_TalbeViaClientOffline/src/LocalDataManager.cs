/*
 * Applies the outcome of queued offline requests once the server has answered them, and exposes a
 * few session values read from local storage and service state. HandleRequestCompleted has an
 * event-handler signature and acts only on results from the server. On an error or cancellation it
 * marks the affected objects so they are sent again. Otherwise, while holding _updateMapLock, it
 * first renames local IDs to server IDs (SynchronizeIds) and then stamps the server's
 * ServerLastUpdateTime into pending checked requests (SynchronizeMainObjectIds,
 * SynchronizeMainObjectId). Last, it writes the returned object data into local storage and
 * reports deletions, new IDs and received data to the event sink.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Client.Offline.Data;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Client.Offline.Model;
using TalbeVia.Client.Offline.Sync;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Data;
using TalbeVia.CommonTypes.Utils;
using static TalbeVia.DataLayer.DataManager;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Requests;
using TalbeVia.Offline.Tools.History;
using TalbeVia.Offline.Tools.Requests;
using IDataManager = TalbeVia.BusinessObjects.Interfaces.Data.IDataManager;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.Client.Offline
{
    public partial class LocalDataManager : ILocalDataManager, IDataManager, IDisposable
    {
        private const string passwordSalt = "PASSWORD-SALT-PLACEHOLDER";

        /// <summary>
        /// Holds the constructor's context when that context already implements the project
        /// interface, and a SynchContext wrapper around it otherwise.
        /// </summary>
        private readonly TalbeVia.CommonTypes.ISynchronizationContext _syncContext;
        private readonly IServiceState _serviceState;
        private readonly IDataLayerEventSink _eventDispatcher;

        public LocalDataManager(SynchronizationContext context, IRepositoryManager repository, ILocalDataStorage localDataStorage,
            ISynchronizer synchronizer, IDataLayerEventSink eventDispatcher)
        {
            // The "as" cast gives null when the context does not implement the project interface,
            // which sends it to the wrapping branch below.
            _syncContext = context as TalbeVia.CommonTypes.ISynchronizationContext;

            if (_syncContext == null)
            {
                _syncContext = new SynchContext(context);
            }

            // The service state is created here rather than injected, and both OfflineWorkPossible
            // and IsOfflineMode read their flag from it.
            _serviceState = new OfflineServiceState();
            _repository = repository;
            _localStorage = localDataStorage;
            _synchronizer = synchronizer;
            _eventDispatcher = eventDispatcher;
        }

        #region Синхронизация

        /// <summary>
        /// Collects every local-to-server ID pair seen in completed requests, across calls;
        /// SynchronizeIds is its only writer in this class.
        /// </summary>
        private readonly IdMap _idMap = new IdMap();
        /// <summary>
        /// Guards the ID remapping and request rewriting in HandleRequestCompleted, so two
        /// completions cannot rewrite the same stored requests at once.
        /// </summary>
        private readonly object _updateMapLock = new object();

        /// <summary>
        /// Синхронизировать локальные ID со сгенерированными на сервере
        /// между локальным и серверным хранилищем
        /// </summary>
        /// <param name="result">Результат выпонения запроса</param>
        private void SynchronizeIds(SyncMethodResult result)
        {
            // Becomes true when dependent requests existed and the IDs were already renamed in
            // that branch, so the block at the end does not rename them a second time.
            bool update = false;
            // Each Map entry is a pair: element 0 is the ID the client generated and element 1 is
            // the ID the server assigned. For example, [[-5, 1200]] becomes {-5: 1200}.
            // ToDictionary throws if one local ID occurs twice.
            var idsMap = result.RequestResult.Map.ToDictionary(x => x[0], x => x[1]);
            log.DebugFormat("<LocalDataManager> : SynchronizeIds : [{0}] idsMap [{1}]", DateTime.Now, idsMap.Select(x => (long)x.Key + "  " + (long)x.Value).ToArray().GetText());
            foreach (var idPair in idsMap)
            {
                // Each pair is stored in _idMap as two longs through CompoundKey's explicit
                // conversion.
                _idMap.Set((long)idPair.Key, (long)idPair.Value);
            }

            log.DebugFormat("<LocalDataManager> : SynchronizeIds : [{0}] _idMap [{1}]", DateTime.Now, _idMap);

            //пробежимся по всем запросам, которые зависят от запроса result.Request и точно также поменяем _content
            RequestData[] dependetRequests = _localStorage.GetDependentRequests(result.RequestID, true, false, true);
            logAdvanced.DebugFormat("<LocalDataManager> : SynchronizeIds : dependetRequests:[{0}]", dependetRequests.LogClassArray());
            if (null != dependetRequests && dependetRequests.Count() > 0)
            {
                foreach (RequestData dependentData in dependetRequests)
                {
                    UpdateObjectIds(dependentData, idsMap);
                }

                foreach (var idPair in idsMap)
                {
                    // A pair whose local and server IDs are equal needs no rename. Otherwise the
                    // header is read by the old ID to get the entity name, and this must happen
                    // before ReceiveId moves the object to the new ID.
                    if (idPair.Key != idPair.Value)
                    {

                        ObjectHeader header = _localStorage.GetObjectHeader((long)idPair.Key);
                        _localStorage.ReceiveId(idPair.Key, idPair.Value, header.EntityName);
                    }
                }
                update = true;
            }
            if (null == result.RequestResult)
                return;

            // When there were no dependent requests the objects still have to take their server
            // IDs, so the same rename loop runs here.
            if (!update && result.RequestResult.Map != null)
            {
                foreach (var idPair in idsMap)
                {
                    if (idPair.Key != idPair.Value)
                    {
                        ObjectHeader header = _localStorage.GetObjectHeader((long)idPair.Key);
                        _localStorage.ReceiveId(idPair.Key, idPair.Value, header.EntityName);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Results whose Source is anything other than Server are ignored, so only server answers
        /// change local state.
        /// </summary>
        private void HandleRequestCompleted(object sender, SyncMethodResult result)
        {
            if (result.Source != RequestSource.Server)
                return;

            // Only when debug logging is on is the request content deserialized for the log; a
            // failure there is logged as a warning and does not stop processing.
            if (log.IsDebugEnabled)
            {
                Serializer ser = new Serializer();
                object req = null;
                try
                {
                    if (result.Request != null)
                    {
                        if (result.Request.Content != null)
                        {
                            req = ser.Deserialize(result.Request.Content);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.WarnFormat("<LocalDataManager>: <HandleRequestCompleted>: запрос [{0}] ошибка десериализации контента запроса при логировании [{1}] ", result.RequestID, ex.Message);
                }
                log.DebugFormat("<LocalDataManager>: <HandleRequestCompleted>: запрос [{0}] ошибка [{1}] запрос [{2}] ", result.RequestID, result.Error, req);
            }

            // A failed or cancelled request keeps its objects pending: each object the request
            // would have sent gets a status that marks it for resending. The method then returns
            // without applying any result data.
            if (result.Error != null || result.Request.State == LocalRequestState.Canceling || result.Request.State == LocalRequestState.Canceled)
            {
                //задем пометку (одну из), что надо вернуть объект на сервер, и пример зяли с SendRequest
                ObjectDataRequest[] objects = null;

                try
                {
                    // If the objects cannot be read from the request content, the error is logged
                    // and the method returns with no headers changed.
                    objects = GetObjectsToReturn(result.Request.Content);
                }
                catch (Exception ex)
                {
                    log.Error("HandleRequestCompleted: ошибка при завершении ошибочного запроса", ex);
                    return;
                }

                if (objects != null)
                {
                    foreach (var obj in objects)
                    {
                        var k = new BusinessObjectKey(obj.ObjectType, obj.ID);
                        var headerFromDb = _localStorage.GetHeader(k);
                        // A header in state New becomes NewAfterSending, and a header in any other
                        // state becomes UpdatedAfterSending.
                        var localStatus = headerFromDb.Status == LocalObjectState.New ? (int)LocalObjectState.NewAfterSending : (int)LocalObjectState.UpdatedAfterSending;
                        _localStorage.UpdateHeader(k, new Dictionary<string, string>() { { "LocalStatus", localStatus.ToString() } });
                    }
                }
                return;
            }

            // With no RequestResult there is nothing to apply.
            if (null == result.RequestResult)
                return;

            // Because && binds tighter than ||, this block runs when the map is non-empty or the
            // request has a MainObjectId.
            if (result.RequestResult.Map != null && result.RequestResult.Map.Count() > 0 || result.Request.MainObjectId != null)
            {
                try
                {
                    // Monitor.Exit in the finally block releases the lock even when a
                    // LocalDataException is thrown while requests are being rewritten.
                    System.Threading.Monitor.Enter(_updateMapLock);
                    log.Debug("HandleRequestComplete: locked");
                    if (result.RequestResult.Map != null && result.RequestResult.Map.Count() > 0)
                    {
                        // SynchronizeIds must run first. SynchronizeMainObjectIds looks up headers
                        // by the server ID, and those headers only exist once ReceiveId has
                        // renamed the objects.
                        SynchronizeIds(result);
                        SynchronizeMainObjectIds(result);
                    }
                    if (result.Request.MainObjectId != null)
                    {
                        log.DebugFormat("[HandleRequestComplete] будем обновлять ServerLastUpdateTime для mainObjectId: {0}",
                            result.Request.MainObjectId);
                        // This runs after the map-based update. SynchronizeMainObjectId skips main
                        // objects whose ID appears in the map, because SynchronizeMainObjectIds
                        // has already stamped their requests.
                        SynchronizeMainObjectId(result);
                    }
                    log.Debug("HandleRequestComplete: unlocked");
                }
                finally
                {
                    System.Threading.Monitor.Exit(_updateMapLock);
                }
            }

            //потенциально это может быть checkRequest 
            if (result.RequestResult.RequestedObjects == null || result.RequestResult.RequestedObjects.Length == 0)
                return;

            // Each object the server returned is either deleted locally or saved locally, along
            // with its header.
            foreach (var objectData in result.RequestResult.RequestedObjects)
            {
                //Удаление можно проверить только по состоянию объекта.
                if (objectData.Data == null || objectData.Data.Tables.Count == 0 || 
                    (objectData.Data.Tables.Contains(objectData.ObjectType) && objectData.Data.Tables[objectData.ObjectType].Rows.Count == 0))
                {
                    // Only the data can show that an object was deleted: no DataSet, no tables, or
                    // an empty table named after the object type. Any of these removes the local
                    // copy and raises ObjectDeleted.
                    _localStorage.DeleteObject(objectData.ID, objectData.ObjectType, false);
                    log.DebugFormat("<LocalDataManager>: <HandleRequestCompleted> удаление объекта: запрос [{0}] ObjectID [{1}] ObjectType [{2}] ",
                        result.RequestID, objectData.ID.Length == 1 ? objectData.ID.ConvertToLong().ToString() : objectData.ID.ToString(), objectData.ObjectType);
                    _eventDispatcher.ObjectDeleted(objectData.ID, objectData.ObjectType);
                    continue;
                }

                // Set to the first row of the first table that is not a named list; its columns
                // supply the header update below.
                DataRow mainRow = null;
                // Objects whose type has no entity in the repository are skipped with a warning,
                // so nothing of theirs is saved.
                IEntity entity = _repository.GetEntity(objectData.ObjectType);
                if (entity == null)
                {
                    log.WarnFormat("Сущность {0} не найдена в репозитории.", objectData.ObjectType);
                    continue;
                }

                //Получим список сопоставлений новых ID и старых из запроса
                //и для тех объектов, чьи реэлы старые ID есть в списке - обновим их ID - на новые.
                CompoundKey[] idsMapping = result.RequestResult.Map != null ? result.RequestResult.Map.FirstOrDefault(x => x[1] == objectData.ID) : null;
                // Finds the map entry whose server ID (element 1) equals this object's ID. That
                // entry's element 0 is the local ID the object had, or null if the object was not
                // renamed by this request.
                CompoundKey oldId = null;
                if (idsMapping != null)
                {
                    oldId = idsMapping[0];
                }

                foreach (DataTable t in objectData.Data.Tables)
                {
                    //Можно проверить, не относится ли пакет данных к именованному списку по наличию соотв
                    //дочернего объекта в объекте
                    IChild c = entity.GetChild(t.TableName);

                    // A table whose name matches a child of the entity holds a named list. It is
                    // saved through SaveNamedList, and its rows never become mainRow.
                    if (null != c)
                    {
                        _localStorage.SaveNamedList(objectData.ID, objectData.ObjectType, t, true);
                        continue;
                    }

                    foreach (DataRow r in t.Rows)
                    {
                        // Only the first saved row is kept for the header, even when several
                        // tables or rows are saved.
                        if (mainRow == null)
                        {
                            mainRow = r;
                        }
                        // Every row of an ordinary table is saved under the object's server ID.
                        _localStorage.SaveObject(objectData.ID, objectData.ObjectType, r);
                        log.DebugFormat("<LocalDataManager>: <HandleRequestCompleted> сохранение объекта: запрос [{0}] newID [{1}] оldID [{2}] ObjectType [{3}]",
                            result.RequestID, objectData.ID.Length == 1 ? objectData.ID.ConvertToLong().ToString() : objectData.ID.ToString(), oldId != null ? oldId.Length == 1 ? oldId.ConvertToLong().ToString() : oldId.ToString() : "<null>", objectData.ObjectType);

                    }
                }

                // A header update and the save and receive events happen only when at least one
                // ordinary row was saved.
                if (mainRow != null)
                {
                    // The local copy now matches the server, so LocalStatus is reset to Unchanged.
                    Dictionary<string, string> newData = new Dictionary<string, string>();
                    newData.Add("LocalStatus",
                        ((int)LocalObjectState.Unchanged).ToString());

                    foreach (DataColumn col in mainRow.Table.Columns)
                    {
                        // Only header attribute columns are copied into the header, and a linked
                        // attribute named EntityName is left out.
                        if (IsHeaderAttribute(col.Caption))
                        {
                            IAttribute att = _repository.GetAttribute(objectData.ObjectType, col.Caption);
                            if (!(att != null && att is ILinkedAttribute && (att as ILinkedAttribute).Name == "EntityName"))
                            {
                                if (mainRow[col.Caption] is DateTime)
                                {
                                    DateTime ddd = (DateTime)mainRow[col.Caption];
                                    log.DebugFormat("HandleRequestCompleted DateTimeColumnCaption={0} DateToString={1} RealSecs={2} RealMsecs={3}", 
                                        col.Caption, ddd.DateToString(), ddd.Second, ddd.Millisecond);
                                }
                                // DateTime values are stored in the text form DateToString
                                // produces; any other value is stored through ToString.
                                newData.Add(col.Caption, mainRow[col.Caption] is DateTime
                                    ? ((DateTime)mainRow[col.Caption]).DateToString()
                                    : mainRow[col.Caption].ToString());
                            }
                        }
                    }
                    log.DebugFormat("HandleRequestCompleted Вызов UpdateHeader Keys={0} Values={1}",
                        Delayed.ToString(() => newData.Keys.ToArray().GetText()), Delayed.ToString(() => newData.Values.ToArray().GetText()));
                    _localStorage.UpdateHeader(new BusinessObjectKey(objectData.ObjectType, objectData.ID), newData);
                    // SaveNewObject fires only when the object came back under a new server ID,
                    // and it passes both the old and the new key.
                    if (oldId != null)
                    {
                        _eventDispatcher.SaveNewObject(oldId, objectData.ID, objectData.ObjectType);
                    }
                    // ReceiveData uses the object's ID and falls back to the old local ID only
                    // when the object's ID is null.
                    _eventDispatcher.ReceiveData(objectData.ID ?? oldId, objectData.ObjectType, objectData.Data);
                }
            }
        }

        /// <summary>
        /// Reads ServerLastUpdateTime from the first row of the first requested object's own table.
        /// On any missing piece it logs a warning, returns false and leaves lastUpdateTime at
        /// DateTime.MinValue.
        /// </summary>
        private bool GetLastUpdateTime(SyncMethodResult result, out DateTime lastUpdateTime)
        {

            lastUpdateTime = DateTime.MinValue;
            if (result.RequestResult.RequestedObjects == null || result.RequestResult.RequestedObjects.Count() == 0)
            {
                log.Warn("GetLastUpdateTime: Не можем получить ServerLastUpdateTime т.к. SyncMethodResult не содержит RequestResult или RequestResult.RequestedObjects.");
                return false;
            }

            // Only RequestedObjects[0] is examined; any other returned objects do not affect the
            // time.
            ObjectData objectData = result.RequestResult.RequestedObjects[0];

            //Для большинства запросов мы получаем обратно не объекты, а наборы идентификаторов. Для таких запросов в качестве ObjectType будет указан Guid.
            if (objectData.Data == null || 
                !objectData.Data.Tables.Contains(objectData.ObjectType) || 
                objectData.Data.Tables[objectData.ObjectType].Rows.Count == 0)
            {
                log.WarnFormat("GetLastUpdateTime: Не можем получить ServerLastUpdateTime: RequestResult.RequestedObjects не содержит данных по объекту {0} {1}",
                    objectData.ID, objectData.ObjectType);
                return false;
            }

            DataRow row = objectData.Data.Tables[objectData.ObjectType].Rows[0];
            if (!row.Table.Columns.Contains("ServerLastUpdateTime"))
            {
                log.WarnFormat("GetLastUpdateTime: Не можем получить ServerLastUpdateTime т.к. таблица {0} не содержит такой столбец. Объект: {1} {2}",
                    objectData.ObjectType, objectData.ID, objectData.ObjectType);
                return false;
            }


            // ConvertTo turns the stored cell into a DateTime, which becomes the new
            // LastUpdateTime for the pending checked requests.
            lastUpdateTime = row["ServerLastUpdateTime"].ConvertTo<DateTime>();
            return true;
        }

        /// <summary>
        /// Copies the server's update time into every other pending checked request on the
        /// completed request's main object, so their stored LastUpdateTime matches the server's
        /// latest state.
        /// </summary>
        private void SynchronizeMainObjectId(SyncMethodResult result)
        {
            if (result.RequestResult.Map != null)
            {
                // If the main object's ID appears in the map as either a local or a server ID, its
                // requests were already handled by SynchronizeMainObjectIds in the same locked
                // block, so this method returns.
                var idsMap = result.RequestResult.Map.ToDictionary(x => x[0], x => x[1]);
                //Попробуем найти `обновленный ID mainObjectId`, была ли у этого объекта операция update(new id)
                //Если для того ID, который mainObjectId пришел с сервера уже прошла, то не будем обновлять LastServerupdateTime.
            
                if (idsMap.ContainsKey(result.Request.MainObjectId.Key) || idsMap.ContainsValue(result.Request.MainObjectId.Key))
                {
                    log.DebugFormat("[SynchronizeMainObjectId] запрос для ID: {0} уже обновлен.", result.Request.MainObjectId);
                    return;
                }
            }

            DateTime serverLastUpdateTime;
            // Without a server timestamp no request is changed.
            if (!GetLastUpdateTime(result, out serverLastUpdateTime))
            {
                log.WarnFormat("SynchronizeMainObjectId: Время последнего обновления на сервере не получено. Запрос {0} {1}, mainObjectID: {2}", result.Request.ID, result.Request.SubType, result.Request.MainObjectId);
                return;
            }

            // The completed request itself is excluded here, so only the other queued requests on
            // the object are rewritten.
            RequestData[] requests = _localStorage.GetRequestsByObjectId(new[] { result.Request.MainObjectId }, true).Where(x => x.ID != result.Request.ID).ToArray();
            log.DebugFormat("[SynchronizeMainObjectId] запросов для ID: {0} - [{1}]. Новая LastServerupdateTime [{2}]", result.Request.MainObjectId, requests.Length, serverLastUpdateTime);

            TalbeVia.Offline.Requests.Serializer serializer = new TalbeVia.Offline.Requests.Serializer();
            foreach (RequestData r in requests)
            {
                if (r.ID == result.Request.ID)
                    continue;

                // Requests that do not deserialize to ICheckedRequest carry no LastUpdateTime and
                // are left as they are.
                ICheckedRequest request = serializer.Deserialize(r.Content) as ICheckedRequest;
                if (request == null)
                    continue;

                log.DebugFormat("[SynchronizeMainObjectId] правим запрос {0}", r.ID);
                request.LastUpdateTime = serverLastUpdateTime;

                // The changed request is serialized back into the stored content before
                // ReplaceRequest saves it.
                r.Content = serializer.Serialize(request);
                var objects = new List<BusinessObjectKey>();
                // Contains and Depends hold plain long IDs. Each one is turned back into a typed
                // key through its header, and a missing header throws LocalDataException, which
                // stops the remaining rewrites.
                if (r.Contains != null)
                {
                    foreach (long objId in r.Contains)
                    {
                        var olHeader = _localStorage.GetObjectHeader(objId);

                        if (olHeader == null)
                        {
                            throw new LocalDataException(String.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objId), log);
                        }

                        objects.Add(new BusinessObjectKey(olHeader.EntityName, objId.ConvertTo<CompoundKey>()));
                    }
                }
                var depends = new List<BusinessObjectKey>();
                if (r.Depends != null)
                {
                    foreach (long objId in r.Depends)
                    {
                        var olHeader = _localStorage.GetObjectHeader(objId);

                        if (olHeader == null)
                        {
                            throw new LocalDataException(String.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objId), log);
                        }

                        depends.Add(new BusinessObjectKey(olHeader.EntityName, objId.ConvertTo<CompoundKey>()));
                    }
                }
                log.DebugFormat("[SynchronizeMainObjectId] вызов ReplaceRequest для запроса {0}", r.ID);
                // Empty key lists are passed as null, and the request keeps the same main object.
                _localStorage.ReplaceRequest(r.ID, r.Content, objects.Count() == 0 ? null : objects.ToArray(), depends.Count() == 0 ? null : depends.ToArray(), result.Request.MainObjectId);
            }
        }


        /// <summary>
        /// For each remapped object, stamps the server's update time into its pending checked
        /// requests and re-saves them with the object's new server ID as their main object.
        /// </summary>
        private void SynchronizeMainObjectIds(SyncMethodResult result)
        {
            log.DebugFormat("[SynchronizeMainObjectIds] Проверяем ID объекта.");
            DateTime serverLastUpdateTime;
            if (!GetLastUpdateTime(result, out serverLastUpdateTime))
            {
                log.WarnFormat("Время последнего обновления на сервере не получено. Запрос [{0}], mainObjectID: [{1}]", result.Request.ID, result.Request.MainObjectId);
                return;
            }
            log.DebugFormat("[SynchronizeMainObjectIds] serverLastUpdateTime = {0}.", serverLastUpdateTime);

            // Map is not checked for null here; the only caller in this class invokes this method
            // only when Map is non-null and non-empty.
            var idsMap = result.RequestResult.Map.ToDictionary(x => x[0], x => x[1]);
            var serializer = new TalbeVia.Offline.Requests.Serializer();
            foreach (var idPair in idsMap)
            {
                log.DebugFormat("[SynchronizeMainObjectIds] проверяем для ID: {0}.", idPair.Key.ConvertToLong());
                // The header is read by the server ID (idPair.Value), because SynchronizeIds has
                // already renamed the object. An object not found locally is skipped.
                var header = _localStorage.GetObjectHeader(idPair.Value.ConvertToLong());
                if (null == header)
                    continue;
                // The pending requests are found by the old local ID (idPair.Key) together with
                // the entity name.
                RequestData[] requests = _localStorage.GetRequestsByObjectId(new[] { new BusinessObjectKey(header.EntityName, idPair.Key) }, true);
                log.DebugFormat("[SynchronizeMainObjectIds] запросов для ID: {0} - [{1}]", idPair.Value.ConvertToLong(), requests.Length);
                foreach (RequestData r in requests)
                {

                    // Only checked requests carry a LastUpdateTime to overwrite, so every other
                    // request type is skipped.
                    ICheckedRequest request = serializer.Deserialize(r.Content) as ICheckedRequest;
                    if (request == null)
                        continue;
                    log.DebugFormat("[SynchronizeMainObjectIds] правим запрос {0}", r.ID);
                    request.LastUpdateTime = serverLastUpdateTime;


                    r.Content = serializer.Serialize(request);
                    var objects = new List<BusinessObjectKey>();
                    // The same header lookup as in SynchronizeMainObjectId rebuilds the typed
                    // Contains and Depends keys, and a missing header throws LocalDataException.
                    if (r.Contains != null)
                    {
                        foreach (long objId in r.Contains)
                        {
                            var olHeader = _localStorage.GetObjectHeader(objId);

                            if (olHeader == null)
                            {
                                throw new LocalDataException(String.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objId), log);
                            }

                            objects.Add(new BusinessObjectKey(olHeader.EntityName, objId.ConvertTo<CompoundKey>()));
                        }
                    }
                    var depends = new List<BusinessObjectKey>();
                    if (r.Depends != null)
                    {
                        foreach (long objId in r.Depends)
                        {
                            var olHeader = _localStorage.GetObjectHeader(objId);

                            if (olHeader == null)
                            {
                                throw new LocalDataException(String.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objId), log);
                            }

                            depends.Add(new BusinessObjectKey(olHeader.EntityName, objId.ConvertTo<CompoundKey>()));
                        }
                    }
                    log.DebugFormat("[SynchronizeMainObjectIds] вызов ReplaceRequest для запроса {0}", r.ID);
                    // Each rewritten request gets the server-side key as its main object, which
                    // links it to the renamed object.
                    _localStorage.ReplaceRequest(r.ID, r.Content, objects.Count() == 0 ? null : objects.ToArray(), depends.Count() == 0 ? null : depends.ToArray(), new BusinessObjectKey(header.EntityName, idPair.Value));
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the synchronizer first and then local storage; the repository and the event
        /// sink are not disposed here.
        /// </summary>
        public void Dispose()
        {
            _synchronizer.Dispose();
            _localStorage.Dispose();
        }

        #endregion


        #region ILocalDataManager Members

        /// <summary>
        /// получить контекст синхронизации
        /// </summary>
        public TalbeVia.CommonTypes.ISynchronizationContext SyncronizationContext
        {
            get { return _syncContext; }
        }

        public IServiceState ServiceState
        {
            get { return _serviceState; }
        }

        #region ISession members

        #region ISessionService members

        /// <summary>
        /// URL сервиса ядра.
        /// </summary>
        public string CoreServerUrl { get { return ServerUrl; } }

        /// <summary>
        /// Адрес сервера.
        /// </summary>
        public string ServerUrl
        {
            get
            {
                // The address is read from local storage on every access and not cached.
                ServerDataOffline data = _localStorage.GetServerData();
                return data.Address;
            }
        }

        /// <summary>
        /// Версия сервера.
        /// </summary>
        public Version ServerProductVersion
        {
            // Reports the version of the assembly that contains LocalDataManager, not a version
            // received from a server.
            get { return typeof(LocalDataManager).Assembly.GetName().Version; }
        }

        /// <summary>
        /// Текущая дата лицензии.
        /// </summary>
        public DateTime? ServerLicencedDate
        {
            // Always DateTime.MaxValue.
            get { return DateTime.MaxValue; }
        }


        #endregion

        #endregion
        #endregion

        private IRepositoryManager _repository;
        private ILocalDataStorage _localStorage;
        private ISynchronizer _synchronizer;
        /// <summary>
        /// OfflineWorkPossible and IsOfflineMode both return the local-storage availability flag of
        /// the service state made in the constructor.
        /// </summary>
        public bool OfflineWorkPossible
        {
            get { return _serviceState.IsLocalStorageAvailable; }
        }

        public bool IsOfflineMode { get { return _serviceState.IsLocalStorageAvailable; } }

    }
}
