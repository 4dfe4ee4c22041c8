/*
 * Carries out object operations for a client that works against local storage. Writes update the
 * local copy where they need to, then build a typed request and end with a call to
 * SynchronizedRegistrationRequest. Objects whose numeric ID is negative get special handling:
 * their keys are gathered into an array passed as the third argument of that call, and lists that
 * end up empty are passed as null. ExecuteRequest is the XML entry point. It expects the handle
 * made by PrepareRequest, answers READ actions straight from local data through the handle's
 * receiver, and merges the other actions into one registered request. Rights checks always pass,
 * and authentication only re-initialises the synchronizer from stored server data.
 */
using System;
using System.Collections.Generic;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Client.Offline.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Client.Offline.Exceptions;
using System.Xml;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using System.Collections.Specialized;
using System.Linq;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;
using System.Data;
using TalbeVia.Offline.Tools.Requests;
using ObdeRa.Requests;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Локальный менеджер данных
    /// </summary>
    public partial class LocalDataManager : ILocalDataManager
    {
        /// <summary>
        /// Требуется произвести повторную аутентификацию менеджера данных.
        /// </summary>
        public event EventHandler SessionInvalidation
        {
            // The event has no field of its own; handlers are kept in the sessionInvalidation
            // delegate, so anything raising the event must invoke that field.
            add { sessionInvalidation += value; }
            remove { sessionInvalidation -= value; }
        }

        public IRequestBuilder CreateRequestBuilder()
        {
            // The builder is given this manager and the same repository instance the other
            // operations here use.
            return new RequestBuilder(1, this, _repository);
        }

        public IRequestProcessing PrepareRequest(string textXml, System.Collections.Generic.IEnumerable<StreamSource> streams)
        {
            // Each prepared request gets its own receiver, which ExecuteRequest later reads back
            // through the handle's Receiver.
            var receiver = new OfflineDataReceiver();
            // The handle's Guid comes from a new local ID. ExecuteRequest turns it back into a
            // long with ConvertToLong and uses that as the request ID in every receiver call.
            return new OfflineRequestProcessing(receiver, CommonUtils.ConvertTo<Guid>(NewLocalID()), textXml);
        }

        /// <summary>
        /// Takes the handle from PrepareRequest; the cast yields null for any other implementation.
        /// Returns true on every path that does not throw, so callers learn about failures only
        /// through exceptions.
        /// </summary>
        public bool ExecuteRequest(IRequestProcessing requestHandle)
        {
            var pks = new List<BusinessObjectKey>();
            var fileVersions = new List<BusinessObjectKey>();
            ObjectDataRequest[] fromRequest = null;
            var handler = requestHandle as OfflineRequestProcessing;
            var receiver = handler.Receiver;
            var files = new Dictionary<long, ExtractedFileData>();
            var requestDocument = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // request text.
            requestDocument.XmlResolver = null;
            requestDocument.LoadXml(handler.RequestText);
            XmlNodeList actionNodes = LocalDataManagerHelper.GetActionNodes(requestDocument);

        // Every action node is handled in turn. READ answers on its own and skips the shared
        // registration below, while any other node marks the request to be queued once.
        var needsRegistration = false;
        foreach ( XmlNode actionNode in actionNodes)
        {
               // Node names are matched case-sensitively. A lowercase "read" takes no case, falls
               // to needsRegistration and is queued rather than answered.
               switch (actionNode.Name)
               {
                   case "READ":
                       CheckBodyLoadMode(actionNode);
                       // The READ result comes from local data only. No request is registered for
                       // it.
                       var data = ParseReadRequest(actionNode);
                       // When outputDataName is present, the result set is renamed so the receiver
                       // gets it under the name the caller asked for.
                       if (actionNode.Attributes["outputDataName"] != null)
                       {
                           data.DataSetName = actionNode.Attributes["outputDataName"].Value;
                       }
                       var requestID = CommonUtils.ConvertToLong(requestHandle.Guid);
                       receiver.TakeData(requestID, data);
                       // No lock is taken locally. A request with a lock attribute always gets a
                       // Success LockingResult keyed by its objectID attribute, which must then be
                       // present and convertible to a long.
                       if (actionNode.Attributes["lock"] != null)
                       {
                           var key = CommonUtils.ConvertTo<long>(actionNode.Attributes["objectID"].Value);
                           receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { key,  new LockingResult(LockingResult.LockResults.Success)}});
                       }
                       // Completion is signalled once per READ node, right after its data. A
                       // request with two READ nodes therefore completes twice on the same request
                       // ID.
                       receiver.Completed(requestID);
                       continue;
                   case "UPDATE":
                       // A fresh map is used for each UPDATE node. ParseUpdateRequest fills it,
                       // and it goes to the receiver at once, so keys are reported node by node
                       // rather than at the end.
                       IDictionary<CompoundKey, ILightData> newKeys = new Dictionary<CompoundKey, ILightData>();
                       // pks, fileVersions and files are declared before the loop and keep growing
                       // over all UPDATE nodes. The single registration after the loop therefore
                       // carries the keys, files and objects to return of all of them.
                       var updateObjects = ParseUpdateRequest(actionNode, pks, fileVersions, files, newKeys);
                       // The first UPDATE node's array is taken as is; later ones are appended.
                       // For example, arrays of 2 and 3 objects give one array of 5.
                       fromRequest = fromRequest == null ? updateObjects : fromRequest.Concat(updateObjects).ToArray();
                       // The keys are reported to the receiver before the request is registered
                       // below. A failure during registration comes after the caller already holds
                       // these keys.
                       receiver.TakeDataLight(CommonUtils.ConvertToLong(requestHandle.Guid), newKeys);
                       break;
               }
               needsRegistration = true;
            }
            if (needsRegistration)
            {
            
              // This part also runs for actions other than READ and UPDATE. fromRequest holds the
              // objects of all UPDATE nodes, or null.
              IRequest request = null;
              var hasFiles = false;
              // With extracted files, the request text is the loaded document serialized again
              // rather than the raw text. hasFiles tells the registration call that file data
              // travels with it.
              if (files.Count > 0)
              {
                  request = new XmlRequest(requestDocument.OuterXml, files, fromRequest);
                  hasFiles = true;
              }
              else
              {
                 request = new XmlRequest(handler.RequestText, null, fromRequest);
              }

                // Empty key lists become null here, not empty arrays, in line with the other
                // operations in this class.
                SynchronizedRegistrationRequest( request, pks.Count==0? null : pks.ToArray(), fileVersions.Count==0? null : fileVersions.ToArray(),
                    null, hasFiles, RequestSubType.Serialized);

                // Completes the request under the same ID used by the TakeDataLight calls in the
                // loop.
                receiver.Completed(CommonUtils.ConvertToLong(handler.Guid));
            }
            return true;
        }

        /// <summary>
        /// Returns true only when objectType is VERSION and some child named VERSION has loadMode
        /// BODY, all compared case-insensitively. For example, objectType="version" with a child
        /// &lt;Version loadMode="body"/&gt; gives true, while a missing objectType gives false.
        /// </summary>
        private bool CheckBodyLoadMode(XmlNode actionNode)
        {
            var objectTypeAttr = actionNode.Attributes["objectType"];
            if (objectTypeAttr == null || (string.Compare(objectTypeAttr.Value, "VERSION", true) != 0))
            {
                return false;
            }
            foreach (XmlNode typeNode in actionNode.ChildNodes)
            {
                // Text and comment children have null Attributes, so they are skipped here instead
                // of failing on the indexer.
                if ((string.Compare(typeNode.Name, "VERSION", true) == 0) && typeNode.Attributes!=null)
                {
                    var loadModeAttr = typeNode.Attributes["loadMode"];
                    if (loadModeAttr!=null && string.Compare(loadModeAttr.Value, "BODY", true)==0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Устанавливает URL для приема/передачи данных
        /// </summary>
        /// <param name="url"></param>
        public void NewConnection(string url)
        {
        }

        /// <summary>
        /// Производит синхронизацию репозитория.
        /// </summary>
        /// <param name="repositoryManager">Локальный репозиторий</param>
        /// <returns>Признак успешного завершения</returns>
        public bool SynchronizeRepository(IRepositoryManager repositoryManager)
        {
            try
            {
                // Synchronizes the manager's _repository through local storage.
                _localStorage.SynchronizeRepository(_repository as IClientRepositoryManager);
            }
            catch (Exception ex)
            {
                // Any exception from synchronization is logged and turned into false, so callers
                // must check the result instead of catching.
                log.ErrorFormat("Ошибка обновления репозитория: {0}", ex);
                return false;
            }
            return true;
        }

        public void Authenticate(AuthenticationData authentication)
        {
            log.Debug("Аутентификация");
            // Credentials are not checked. The server address and token stored locally are read on
            // every call.
            var serverData = _localStorage.GetServerData();
            if (_synchronizer != null)
            {
                // Without a synchronizer the call does nothing beyond logging. Otherwise the
                // synchronizer is re-initialised with the stored address and token.
                _synchronizer.Init(serverData.AppServerAdress, serverData.Token);
            }
        }

        public void CheckLogin(AuthenticationData authenticationData, string ldServerUri)
        {
            throw new NotSupportedException();
        }

        public void ChangeUserPassword(ChangePasswordData data)
        {
            throw new NotSupportedException();
        }

        public ConnectionData GetConnectionData()
        {
            throw new NotSupportedException();
        }

        public void CheckOfflineDB(string server, string login)
        {
        }

        public void CreateOfflineDB(string server, string login)
        {
        }

        public void SynchronizeOfflineDB(string server, string login)
        {
        }

        public Boolean CheckActionRights(string action, CompoundKey modelKey, string entityName)
        {
            /*локально проверка не осуществляется (нужен сеанс)*/
            log.Debug("Проверка прав локльно не производится");
            return true;
        }

        /// <summary>
        /// Like the shorter overload, this returns true for any combination of actions, keys and
        /// names.
        /// </summary>
        public Boolean CheckActionRights(String mainAction, CompoundKey modelKey, string entityName,
                                         String subAction, CompoundKey parentModelKey, string parentEntityName, string childName)
        {
            log.Debug("Проверка прав локльно не производится");
            return true;
        }

        public CompoundKey CreateObject(String operationTypeName, String objectType, NameValueCollection members)
        {
            // NameValueCollection keys are unique, and the indexer joins repeated values with
            // commas. A key "Tag" added as "a" and "b" arrives here as "a,b", and the attribute
            // values stay strings.
            var attrValues = new Dictionary<string, object>(members.Count);
            foreach (string key in members.AllKeys)
            {
                attrValues.Add(key, members[key]);
            }
            int parentID = 0;
            // ParentID defaults to 0 when it is missing or empty. Any other value must convert to
            // an int or the conversion throws.
            if (!string.IsNullOrEmpty(members["ParentID"]))
            {
                parentID = CommonUtils.ConvertTo<int>(members["ParentID"]);
            }
            var r = new ObjectDataRequest();

            // The new key is formed from the entity definition and the supplied members, and that
            // same key is returned to the caller.
            var entity = _repository.GetEntity(objectType);
            var newObjID = LocalDataManagerHelper.FormKey(entity, members);
            r.ID = newObjID;
            r.Members = null;
            r.ObjectType = objectType;
            r.Group = GroupAttributes.None;
            IRequest request = new CreateObjectRequest(operationTypeName, objectType, parentID,  attrValues, 
                r==null? null : new[]{r});
            // The key is listed in pks only when it has one part and that part is negative. A key
            // -5 of type T gives [(T, -5)]; a key 12, or any two-part key, gives null.
            var pks = newObjID.Length == 1 && CommonUtils.ConvertTo<int>(newObjID) < 0 ? new[]{new BusinessObjectKey(objectType, newObjID)} : null;
            // Gathers the keys the new object depends on, judged from its members; they go in as
            // the third registration argument.
            var fileVersions = CollectDepends(entity, members);
            // Nothing is written to local storage for the new object in this method; registering
            // the request is the only effect.
            SynchronizedRegistrationRequest(request, pks, fileVersions, null, false, RequestSubType.Serialized);
            return newObjID;
        }

        /// <summary>
        /// Requires a local header and a repository entity for the object; each missing piece
        /// throws LocalDataException before anything is changed.
        /// </summary>
        public void UpdateObject(CompoundKey objectID, String operationTypeName, NameValueCollection members)
        {
            IList<BusinessObjectKey> fileVersions = new List<BusinessObjectKey>();
            var id = CommonUtils.ConvertToLong(objectID);
            Repository.IEntity entity;
            var header = _localStorage.GetObjectHeader((long)id);
            if (header == null)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objectID), log);
            }
            // A negative object ID puts the object itself into the key list sent with the request,
            // ahead of any keys CollectDepends adds.
            if (id < 0)
            {
                fileVersions.Add(new BusinessObjectKey(header.EntityName, id));
            }

            entity = _repository.GetEntity(header.EntityName);
            if (entity == null)
            {
                throw new LocalDataException(string.Format("Сущноcть c именем <{0}> не найдена в репозитории.", header.EntityName), log);
            }
            // This overload appends the dependent keys to the list built so far, instead of
            // returning a new array.
            CollectDepends(entity, members, fileVersions);
            // Header attributes are written to the local header at once, before the request is
            // registered. The same key can also appear in the request body below if the entity
            // defines it too.
            var headerMembers = members.AllKeys.Where(IsHeaderAttribute).ToDictionary(key => key, key => members[key]);
            if (headerMembers.Count > 0)
            {
                _localStorage.UpdateObjectHeader(CommonUtils.ConvertTo<int>(objectID), headerMembers);
            }

            // Only members that the entity defines as attributes go into the request. Any other
            // key is dropped from the request, though it may already have changed the header.
            var memberValues = new Dictionary<string, object>(members.Count);
            foreach (string key in members.AllKeys)
            {
                var attrRepo = entity.GetAttribute(key);
                if (attrRepo!=null)
                {
                    memberValues.Add(key, members[key]);
                }
            }
            // The header's last update time is read and passed into the request together with the
            // member values.
            var lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);
            var r = new ObjectDataRequest();
            r.ID = objectID;
            r.Members = null;
            r.ObjectType = header.EntityName;
            r.Group = GroupAttributes.None;
            IRequest request = new UpdateObjectRequest(operationTypeName, CommonUtils.ConvertTo<int>(objectID), memberValues, lastUpdateTime, 
                new[]{r}, header.EntityName);

            SynchronizedRegistrationRequest(request, null, fileVersions.Count==0? null : fileVersions.ToArray(), null, false, RequestSubType.Serialized);
        }

        public void UpdateObjectEx(CompoundKey objectID, String operationTypeName, NameValueCollection members, bool sync,
            VoidCallback callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Marks the object locally, then registers a delete request. The object key is also passed
        /// as the last argument of the registration call.
        /// </summary>
        public void DeleteObject(CompoundKey objectID, String objectType, String operationTypeName)
        {
            log.DebugFormat("Удаление объекта key={0} type={1}", objectID, objectType);
            IList<BusinessObjectKey> fileVersions = new List<BusinessObjectKey>();
            var objectKey = new BusinessObjectKey(objectType, objectID);
            var header = _localStorage.GetHeader(objectKey);
            if (header == null)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objectID), log);
            }
            // Each part of the compound key is checked on its own. A key (-3, 7) adds only -3,
            // under the entity name from its own header, and throws if that header is missing.
            var keys = objectID.ToArray();
            foreach (var key in keys)
            {
                var id = CommonUtils.ConvertToLong(key);
                if (id<0)
                {
                    var h = _localStorage.GetObjectHeader((long)id);
                    if (h == null)
                    {
                        throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", id), log);
                    }
                    fileVersions.Add(new BusinessObjectKey(h.EntityName, id));
                }
            }
            // LocalStatus is set to "2" on the local header before registration. If registration
            // fails, the local change stays in place.
            _localStorage.UpdateHeader(objectKey, new Dictionary<string, string>{{"LocalStatus", "2"}});

            var lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);
            var r = new ObjectDataRequest();
            r.ID = objectID;
            r.ObjectType = objectType;
            r.Group = GroupAttributes.None;
            r.Members = null;
            var objectsToReturn = new[] {r};
            var request = new DeleteObjectRequest(operationTypeName, objectType, objectID, lastUpdateTime);
            request.ObjectsToReturn = objectsToReturn;

            // The object key is passed as the trailing argument, as in the other deletes in this
            // file.
            SynchronizedRegistrationRequest(request, null, fileVersions.Count==0? null : fileVersions.ToArray(), null, false, RequestSubType.Serialized, objectKey);
        }

        public void DeleteObjectEx(CompoundKey objectID, String objectType, String operationTypeName, bool sync,
            VoidCallback callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Follows DeleteObject step for step, including the same LocalStatus update. The only
        /// difference is that it builds a DeleteObjectLogicalRequest.
        /// </summary>
        public void DeleteObjectLogical(CompoundKey objectID, String objectType, String operationTypeName)
        {
            log.DebugFormat("Удаление объекта key={0} type={1}", objectID, objectType);
            IList<BusinessObjectKey> fileVersions = new List<BusinessObjectKey>();
            var objectKey = new BusinessObjectKey(objectType, objectID);
            var header = _localStorage.GetHeader(objectKey);
            if (header == null)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objectID), log);
            }
            var keys = objectID.ToArray();
            foreach (var key in keys)
            {
                var id = CommonUtils.ConvertToLong(key);
                if (id < 0)
                {
                    var h = _localStorage.GetObjectHeader((long)id);
                    if (h == null)
                    {
                        throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", id), log);
                    }
                    fileVersions.Add(new BusinessObjectKey(h.EntityName, id));
                }
            }
            _localStorage.UpdateHeader(objectKey, new Dictionary<string, string> { { "LocalStatus", "2" } });

            var lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);

            var r = new ObjectDataRequest();
            r.ID = objectID;
            r.ObjectType = objectType;
            r.Group = GroupAttributes.None;
            r.Members = null;
            var objectsToReturn = new[] {r};

            var request = new DeleteObjectLogicalRequest(operationTypeName, objectType, objectID, lastUpdateTime);
            request.ObjectsToReturn = objectsToReturn;

            SynchronizedRegistrationRequest(request, null, fileVersions.Count==0? null : fileVersions.ToArray(), null, false, RequestSubType.Serialized, objectKey);
        }

        public void UpdateObjectWithType(string operationTypeName, string objectType, VersionOption version,
            IDictionary<string, string> members)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The file ID is converted to a long to test its sign. A negative value adds a
        /// DOCUMENTFILE key; a negative document ID adds the document under the entity name read
        /// from its header.
        /// </summary>
        public void DeleteFile(Guid fileID, Guid documentID)
        {
           
            IList<BusinessObjectKey> fileVersions = new List<BusinessObjectKey>();
            long versionid = CommonUtils.ConvertToLong(fileID);
            if (versionid < 0)
            {
                fileVersions.Add(new BusinessObjectKey("DOCUMENTFILE", versionid));
            }

            var id = CommonUtils.ConvertToLong(documentID);
            if (id < 0)
            {
                var h = _localStorage.GetObjectHeader((long)id);
                if (h == null)
                {
                    throw new LocalDataException(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище.", id), log);
                }
                fileVersions.Add(new BusinessObjectKey(h.EntityName, id));
            }
            // The file is marked Deleted locally before its last update time is read and the
            // request is registered.
            _localStorage.SetLocalStatus(fileID, "DOCUMENTFILE", LocalObjectState.Deleted);
            var lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(fileID, _localStorage);
            var r = new ObjectDataRequest();
            // The request refers to the file and the document by int conversions of their Guids,
            // while the sign checks above use long conversions of the same values.
            r.ID = CommonUtils.ConvertTo<int>(fileID);
            r.ObjectType = "DOCUMENTFILE";
            r.Group = GroupAttributes.None;
            var removeInfo = new DeleteFileRequest(CommonUtils.ConvertTo<int>(fileID), CommonUtils.ConvertTo<int>(documentID),
                lastUpdateTime);
            removeInfo.ObjectsToReturn = new[] { r };

            // The file's own key goes in as the trailing argument, next to the key list.
            SynchronizedRegistrationRequest(removeInfo, null, fileVersions.Count == 0 ? null : fileVersions.ToArray(),
                null, false, RequestSubType.Serialized,
                new BusinessObjectKey("DOCUMENTFILE",
                    CommonUtils.ConvertTo<CompoundKey>(fileID)));
        }

        /// <summary>
        /// Same sequence as DeleteFile, but for a VERSION object. Whatever the inputs, it returns 0
        /// once the request is registered.
        /// </summary>
        public Int64 DeleteFileVersion(Guid versionID, long documentID)
        {
            IList<BusinessObjectKey> fileVersions = new List<BusinessObjectKey>();
            long versionid = CommonUtils.ConvertToLong(versionID);
            if (versionid < 0)
            {
                fileVersions.Add(new BusinessObjectKey("VERSION", versionid));
            }

            var id = CommonUtils.ConvertToLong(documentID);
            if (id < 0)
            {
                var h = _localStorage.GetObjectHeader((long)id);
                if (h == null)
                {
                    throw new LocalDataException(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище.", id), log);
                }
                fileVersions.Add(new BusinessObjectKey(h.EntityName, id));
            }
            _localStorage.SetLocalStatus(versionID, "VERSION", LocalObjectState.Deleted);
            var lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(versionID, _localStorage);
            var r = new ObjectDataRequest();
            r.ID = CommonUtils.ConvertTo<int>(versionID);
            r.ObjectType = "VERSION";
            r.Group = GroupAttributes.None;
            var removeInfo = new DeleteVersionRequest(CommonUtils.ConvertTo<int>(versionID), CommonUtils.ConvertTo<int>(documentID),
                lastUpdateTime);
            removeInfo.ObjectsToReturn = new[] { r };

            SynchronizedRegistrationRequest(removeInfo, null, fileVersions.Count == 0 ? null : fileVersions.ToArray(),
                null, false, RequestSubType.Serialized,
                new BusinessObjectKey("VERSION",
                    CommonUtils.ConvertTo<CompoundKey>(versionID)));

            return 0;
        }

        public void MoveDocumentToArchive(long documentID, bool checkActiveInstruction)
        {
            log.InfoFormat("++++ ЛДМ : MoveDocumentToArchive вход: DocumentID = {0} ++++", CommonUtils.ConvertToLong(documentID));
            BusinessObjectKey[] lockedObjects = null;
            // The header is read before any local change. Its entity name is therefore the
            // pre-archive one, and it is used for lastUpdateTime and for the key in the final
            // registration call.
            var documentHeader = _localStorage.GetObjectHeader(documentID);
            if (documentHeader == null)
            {
                throw new LocalDataException(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище.", documentID), log);
            }
            // A negative document ID is the only case that sends the document's key with the
            // request; otherwise null is passed.
            if (documentID < 0)
            {
                lockedObjects = new[] { new BusinessObjectKey(documentHeader.EntityName, documentID) };
            }

            var constr = LocalDataManagerHelper.CreateConstraintByKey(documentHeader.EntityName, ConstraintOperations.Equal, documentID, _repository);
            var attributesNames = LocalDataManagerHelper.GetGroupMembers(documentHeader.EntityName, GroupAttributes.Main, _repository, true);
            // Loads the document's main-group attributes with a constraint on its key, and takes
            // the first row found.
            var dataSet = _localStorage.GetObjectList(documentHeader.EntityName, attributesNames, constr, -1, 1);
            // ищем карточку:
            var archiveDocumentEntityName = string.Empty;
            // When no row is found, the local copy is left unchanged and archiveDocumentEntityName
            // stays empty. The request is still registered, with an empty object type to return.
            if (dataSet.Tables.Count > 0)
            {
                var documentTypeTable = dataSet.Tables[0];
                if (documentTypeTable.Rows.Count > 0)
                {
                    var documentRow = documentTypeTable.Rows[0];
                    var documentCardID = CommonUtils.ConvertTo<int>(documentRow["CardID"]);

                    // Change documen`s type.
                    archiveDocumentEntityName = "REGISTEREDARCHIVEDOCUMENT" + "_" + documentCardID;
                    var dict = new Dictionary<string, string>();
                    dict.Add("State", "5");
                    dict.Add("EntityName",
                             archiveDocumentEntityName);
                    _localStorage.UpdateObject(documentID, archiveDocumentEntityName, dict);
                    // update journal
                    if (documentRow["JournalID"] != null && documentRow["JournalID"].ToString() != string.Empty)
                    {
                        var jID = CommonUtils.ConvertTo<CompoundKey>(documentRow["JournalID"]);
                        // The document moves to the archive list by a remove then an add under the
                        // same journal ID. If the add throws, the document is left in neither
                        // list.
                        _localStorage.DeleteFromList(jID,
                                                                      "JOURNAL",
                                                                      "DOCUMENTS",
                                                                      (CompoundKey)documentID);
                        _localStorage.AddToList(jID,
                                                                     "ARCHIVEJOURNAL",
                                                                     "ARCHIVEDOCUMENTS",
                                                                     (CompoundKey)documentID);
                    }
                }
            }

            var lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(documentHeader);
            // The int document ID and the header's last update time go into the request, with
            // checkActiveInstruction passed on as given.
            var request = new MoveDocumentToArchiveRequest(CommonUtils.ConvertTo<int>(documentID), lastUpdateTime, checkActiveInstruction, null);
            var r = new ObjectDataRequest();
            r.ID = CommonUtils.ConvertTo<int>(documentID);
            r.ObjectType = archiveDocumentEntityName;
            // The returned object is requested with MultiEntityGroup under the new archive entity
            // name, not the entity name it had before the move.
            r.Group = GroupAttributes.MultiEntityGroup;
            request.ObjectsToReturn = new[] { r };

            SynchronizedRegistrationRequest(request, null, lockedObjects, null, false, RequestSubType.Serialized,
                new BusinessObjectKey(documentHeader.EntityName, CommonUtils.ConvertTo<CompoundKey>(documentID)));
            log.Info("++++ ЛДМ : MoveDocumentToArchive выход ++++");
        }
    }
}
