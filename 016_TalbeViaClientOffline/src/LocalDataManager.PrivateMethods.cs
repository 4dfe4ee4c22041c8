/*
 * Holds the private helpers that the offline local data manager uses to work against its local
 * storage (_localStorage), the entity repository (_repository) and the map of replaced object ids
 * (_idMap). Requests are registered in local storage through SynchronizedRegistrationRequest,
 * which takes _updateMapLock and does three things: it rewrites ids that are already mapped, drops
 * the dependencies those ids satisfied, and refreshes the last update time of checked requests
 * before RegistrationRequestInLocalStorage serializes and stores them. RunBusinessMethod and
 * InvokeBusinessMethod run a storage call either on the caller's thread or on the thread pool, and
 * report the result or a LocalDataException through a callback instead of throwing. The remaining
 * helpers maintain object viewers, read documents, count instructions, recursively mark
 * instruction trees as deleted and compute the password HMAC.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Offline.Requests;
using TalbeVia.Offline.Tools.Requests;
using IDataManager = TalbeVia.BusinessObjects.Interfaces.Data.IDataManager;
using TalbeVia.Repository;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Менеджер локальных данных
    /// </summary>
    public partial class LocalDataManager : ILocalDataManager, IDataManager, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The logger name is read from the "AdvancedOfflineLogger" app setting, and that same
        /// string is the default when the setting is absent.
        /// </summary>
        private static readonly ILog logAdvanced =
            LogManager.GetLogger(AppSettingsHelper.GetAppSettingsString("AdvancedOfflineLogger", "AdvancedOfflineLogger"));

        #region Call back methods

        #region private methods

        /// <summary>
        /// Collects the objects with negative ids that the XML element refers to into depends,
        /// using the references declared on the repository entity named by the element. Example: an
        /// attribute value of "-15" whose header says DOCUMENT adds (DOCUMENT, -15), unless that
        /// key with a case-insensitively equal type is already in depends or contains.
        /// </summary>
        private void CheckAndAddTempReferences(XmlNode objectNode, ICollection<BusinessObjectKey> depends, ICollection<BusinessObjectKey> contains)
        {
            var entity = _repository.GetEntity(objectNode.Name);
            if (entity == null)
            {
                // An element whose entity is unknown only logs a warning and leaves both
                // collections unchanged.
                log.Warn($"Объект <{objectNode.Name}> не найден в репозитории");
                return;
            }

            foreach (var reference in entity.Referencies)
            {
                var attribute = objectNode.Attributes[reference.Name];
                if (attribute == null)
                {
                    // If the element has no attribute named after the reference, the name of the
                    // referenced model's primary key is tried instead; a reference with neither
                    // attribute is skipped.
                    var pk = reference.ReferencedModelPK;
                    attribute = objectNode.Attributes[pk.Name];
                    if (attribute == null)
                    {
                        continue;
                    }
                }
                var objectID = CommonUtils.ConvertToLong(attribute.Value);
                // Only negative ids lead to a header lookup; zero and positive ids are ignored.
                if (objectID < 0)
                {
                    var objectHeader = GetObjectByID(objectID);
                    if (!depends.Any(x => x.Key == objectID && String.Compare(x.ObjectType, objectHeader.EntityName, true) == 0))
                    {
                        // Objects listed in contains are excluded, so a request is never made to
                        // depend on an object it carries itself.
                        if (!contains.Any(x => x.Key == objectID && String.Compare(x.ObjectType, objectHeader.EntityName, true) == 0))
                        {
                            depends.Add(new BusinessObjectKey(objectHeader.EntityName, objectID));
                        
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the request, or leaves Content null when the request is null, and packs it
        /// with its keys and files into a CreateRequestData marked as coming from LocalDataManager.
        /// It passes the data to _localStorage.ExecuteRequest and returns that same object to the
        /// caller.
        /// </summary>
        private CreateRequestData RegistrationRequestInLocalStorage(IRequest request, BusinessObjectKey[] contains, BusinessObjectKey[] depends, long[] files, bool pinFiles, RequestSubType subType, BusinessObjectKey mainObjectId)
        {
            log.DebugFormat("[RegistrationRequestInLocalStorage] mainObjectId = {0}", mainObjectId);

            byte[] content = null;
            if (request != null)
            {
                var serializer = new Serializer();
                content = serializer.Serialize(request);
            }

            var data = new CreateRequestData() { Content = content, Contains = contains, Depends = depends, Files = files, PinFiles = pinFiles, SubType = subType, Source = RequestSource.LocalDataManager, MainObjectId = mainObjectId };
            _localStorage.ExecuteRequest(data);
            return data;
        }
        

        /// <summary>
        /// Registers a request. The lock is taken only when there are dependencies or a main
        /// object, because only then is the id map consulted; otherwise the request goes straight
        /// to RegistrationRequestInLocalStorage.
        /// </summary>
        private CreateRequestData SynchronizedRegistrationRequest(IRequest request, BusinessObjectKey[] contains, BusinessObjectKey[] depends, long[] files, bool pinFiles, RequestSubType subType, BusinessObjectKey mainObjectId)
        {
            log.DebugFormat("[SynchronizedRegistrationRequest] mainObjectId = {0}", mainObjectId);

            CreateRequestData data = null;
            if ((depends != null && depends.Count() > 0) || mainObjectId != null)
            {
                // Lookup, rewriting and storing all happen under _updateMapLock, so any other code
                // taking the same lock cannot change the map between reading it and registering
                // the request.
                lock (_updateMapLock)
                {

                    if (depends != null && depends.Count() > 0)
                    {
                        log.DebugFormat(
                        "<LocalDataManager> : SynchronizedRegistrationRequest locked : [{0}] depends [{1}] карта [{2}]",
                        DateTime.Now, depends.ToArray().GetText(), _idMap);

                        // Example: depends [(DOC,-5),(DOC,-7)] with the map holding -5→1200 gives
                        // mappedIds {-5: 1200}. The request has -5 replaced by 1200, and depends
                        // shrinks to [(DOC,-7)].
                        Dictionary<CompoundKey, CompoundKey> mappedIds = new Dictionary<CompoundKey, CompoundKey>();
                        foreach (var depend in depends)
                        {
                            long newId;
                            if (_idMap.IsMapped((long)depend.Key, out newId))
                            {
                                mappedIds.Add(depend.Key, CommonUtils.ConvertTo<CompoundKey>(newId));
                            }
                        }
                        if (mappedIds.Count > 0)
                        {
                            ReplaceIdsInRequest(request, mappedIds);
                            log.DebugFormat("<LocalDataManager> : SynchronizedRegistrationRequest формирование Depends : [{0}] карта [{1}][{2}]", DateTime.Now, mappedIds.Keys.ToArray().GetText(), mappedIds.Values.ToArray().GetText());

                            // Dependencies whose ids were already replaced are removed, because
                            // the request now refers to the mapped ids. This can leave depends
                            // empty.
                            depends = depends.Where(x => !mappedIds.ContainsKey(x.Key)).ToArray();
                        }
                    }

                    var keyMainObjectId = mainObjectId;
                    long newMainObjectId;
                    // Only single-part keys are looked up in the map, since the lookup casts the
                    // key to a long.
                    if (mainObjectId != null && mainObjectId.Key.Length == 1)
                    {
                        if (_idMap.IsMapped((long)mainObjectId.Key, out newMainObjectId))
                        {
                            log.DebugFormat(
                           "[SynchronizedRegistrationRequest] mainObjectId {0} присутствует в карте. Новый mainObjectId = {1}",
                           mainObjectId, newMainObjectId);

                            // keyMainObjectId takes the mapped id, while mainObjectId keeps the
                            // original so that the header lookup below can try both.
                            keyMainObjectId = new BusinessObjectKey(mainObjectId.ObjectType, CommonUtils.ConvertTo<CompoundKey>(newMainObjectId));
                        }
                        else
                        {
                            log.DebugFormat(
                           "[SynchronizedRegistrationRequest] mainObjectId {0} отсутствует в карте",
                           mainObjectId);
                        }
                        // For checked requests, LastUpdateTime is overwritten with the time stored
                        // in the local header. The header is looked up first under the original id
                        // and then under the mapped one; if neither is found, only a warning is
                        // logged and the request's own time stays.
                        var checkedRequest = request as ICheckedRequest;
                        if (checkedRequest != null)
                        {
                            var header = _localStorage.GetHeader(mainObjectId);
                            if (header == null)
                            {
                                if (keyMainObjectId != null)
                                {
                                    header = _localStorage.GetHeader(keyMainObjectId);
                                    if (header == null)
                                    {
                                        log.WarnFormat("Объект с идентификатором [{0}] и [{1}] не найден в ЛХД.",
                                            mainObjectId, keyMainObjectId);
                                    }
                                }

                            }
                            if (header != null)
                            {
                                log.DebugFormat(
                                    "Запросу присваивается новое время обновления. Старое время {0}, новое {1}.",
                                    checkedRequest.LastUpdateTime, LocalDataManagerHelper.GetLastUpdateTime(header));

                                checkedRequest.LastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);
                            }
                        }

                    }
                    if (depends != null)
                    {
                        log.DebugFormat(
                            "<LocalDataManager> : SynchronizedRegistrationRequest перед сохранением : [{0}] depends [{1}]",
                            DateTime.Now, depends.ToArray().GetText());
                    }

                    // An empty dependency array is stored as null, and the request is registered
                    // under the mapped main object key.
                    data = RegistrationRequestInLocalStorage(request, contains, depends == null || depends.Count() == 0 ? null : depends, files, pinFiles, subType, keyMainObjectId);

                    if (depends != null)
                    {
                        log.DebugFormat(
                            "<LocalDataManager> : SynchronizedRegistrationRequest unlocked : [{0}] depends [{1}]",
                            DateTime.Now, depends.ToArray().GetText());
                    }
                }
            }
            else
            {
                // Without dependencies or a main object, no lock is taken and depends is passed on
                // unchanged, whether it is null or empty.
                data = RegistrationRequestInLocalStorage(request, contains, depends, files, pinFiles, subType, mainObjectId);
            }
            return data;
        }

        /// <summary>
        /// Выполнение обращений к ЛХД. Метод может выполняться асинхронно. Выполняет захват исключений при выполнении обращения.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="sync">Признак того, что обращение должно быть синхронным</param>
        /// <param name="method">Вызываемый метод</param>
        /// <param name="callback">Метод обратного вызова</param>
        private void RunBusinessMethod<T>(bool sync, LocalStorageMethodCall<T> method, Callback<T> callback)
        {
            // In the synchronous case the call and its callback both run on the caller's thread.
            if (sync)
            {
                InvokeBusinessMethod(method, callback);
            }
            else
            {
                // In the asynchronous case the call runs on a thread-pool thread. Its callback is
                // posted to SyncronizationContext, so the caller's callback runs on that context
                // rather than on the pool thread.
                ThreadPool.QueueUserWorkItem((q) => InvokeBusinessMethod(method, (x, y, z) =>
                                                                                     {
                                                                                         SyncronizationContext.Post(
                                                                                             (o) =>
                                                                                                 {
                                                                                                     callback(x, y, z);
                                                                                                 }, null);
                                                                                         
                                                                                     }
                                              ));
            }
        }

        /// <summary>
        /// Выполнение обращений к ЛХД. 
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="method">Вызываемый метод</param>
        /// <param name="callback">Метод обратного вызова</param>
        private void InvokeBusinessMethod<T>(LocalStorageMethodCall<T> method, Callback<T> callback)
        {
            T result = default(T);
            Exceptions.LocalDataException error = null;
            try
            {
                // Exceptions never escape this method; the callback in the finally block is the
                // only way a failure is reported.
                result = method();
            }
            catch (Exceptions.LocalDataException exception)
            {
                result = default(T);
                // A LocalDataException is passed to the callback as is, with the default value of
                // T as the result.
                error = exception;
            }
            catch (Exception exception)
            {
                result = default(T);
                // Any other exception is wrapped in a LocalDataException with an empty message,
                // keeping the original exception as the inner one.
                error = new LocalDataException(String.Empty, exception, log);
            }

            finally
            {
                if (callback != null)
                {
                    // The third callback argument is always the default ParseDataOptions. With a
                    // null callback, both the result and any error are discarded.
                    callback((T)result, error, default(ParseDataOptions));
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds the current user to the object's comma-separated Viewers attribute or removes them
        /// from it, and sets ViewFlag to "1" or "0". It throws LocalDataException when the header
        /// or the object's attributes are not found in local storage.
        /// </summary>
        private BusinessObjectKey[] UpdateViewer(Guid objectID, bool isViewed)
        {
            var header = _localStorage.GetObjectHeader(objectID.ConvertToLong());

            if (header == null)
            {
                throw new LocalDataException(String.Format("Объект с идентификатором <{0}> не найден в локальном хранилище", objectID), log);
            }

            var members = LocalDataManagerHelper.GetGroupMembers(header.EntityName, GroupAttributes.All, _repository, true);
            var constraint = LocalDataManagerHelper.CreateConstraintByKey(header.EntityName, ConstraintOperations.Equal, objectID, _repository);
            var list = _localStorage.GetObjectList(header.EntityName, members, constraint, -1, 1);
            var attributes = LocalDataManagerHelper.GetObjectAttributes(list);

            if (attributes == null)
            {
                throw new LocalDataException(String.Format("Аттрибуты объекта с идентификатором <{0}> не найдены в локальном хранилище", objectID), log);
            }

            var viewers = (string)attributes["Viewers"];
            var userID = LocalDataManagerHelper.GetCurrentUserID(_localStorage);
            var strUserID = userID.ToString();
            var parsedViewers = viewers.Split(',');
            if (isViewed)
            {
                if (!parsedViewers.Contains(strUserID))
                {
                    // An added id is followed by a comma, so the list keeps a trailing comma.
                    // Example: "12," with user 34 becomes "12,34,".
                    viewers = String.Concat(viewers, strUserID, ',');
                }
            }
            else
            {
                if (parsedViewers.Contains(strUserID))
                {
                    // Splitting "12,34," gives "12", "34" and an empty last item. Removing "34"
                    // and joining gives "12,", so the trailing comma survives. Only the first
                    // occurrence of the id is removed.
                    var parsed = parsedViewers.ToList();
                    parsed.Remove(strUserID);
                    viewers = String.Join(",", parsed.ToArray());
                }
            }

            var kvp = new Dictionary<String, String>() { { "Viewers", viewers }, { "ViewFlag", isViewed ? "1" : "0" } };
            _localStorage.UpdateObject(objectID, header.EntityName, kvp);

            // A key is returned only when the object's id converts to a negative long; for any
            // other id the result is null.
            return CommonUtils.ConvertToLong(objectID) < 0 ? new[] { new BusinessObjectKey(header.EntityName, objectID) } : null;
        }

        /// <summary>
        /// Reads one object by its id into a DataSet. The entity name comes from the stored object
        /// header when documentTypeID is zero or negative, and from the document type otherwise.
        /// </summary>
        private DataSet GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members, DocumentType documentType)
        {
            log.InfoFormat("GetDocument documentTypeID={0} documentID={1} groupAttributes={2} members={3} documentType={4}", documentTypeID, documentID, groupAttributes, members.LogClassArray(), documentType);

            var entityName = String.Empty;

            if (documentTypeID <= 0)
            {
                var objectHeader = _localStorage.GetObjectHeader(documentID.ConvertToLong());
                if (objectHeader == null)
                {
                    log.WarnFormat("Объект с идентификатором <{0}> в локальном хранилище не найлен.", documentID);
                    // Only a missing header returns null. When the header is found but no
                    // attributes come back, a warning is logged and the list is still returned.
                    return null;
                }
                entityName = objectHeader.EntityName;
            }
            else
            {
                entityName = LocalDataManagerHelper.GetDocumentEntityName(documentType, documentTypeID);
            }
            log.DebugFormat("GetDocument entityName определен как {0}", entityName);


            var joinedMembers = LocalDataManagerHelper.JoinMembers(entityName, groupAttributes, members, _repository);
            var constraint = LocalDataManagerHelper.CreateConstraintByKey(entityName, ConstraintOperations.Equal, documentID, _repository);
            var list = _localStorage.GetObjectList(entityName, joinedMembers, constraint);
            var attributes = LocalDataManagerHelper.GetObjectAttributes(list);
            if (attributes == null)
            {
                log.WarnFormat("Объект с идентификатором <{0}> в локальном хранилище не найлен.", documentID);
            }
            return list;
        }

        /// <summary>
        /// Counts the rows of the folder's "INSTRUCTIONS" named list after applying the XML
        /// constraint. The result is 0 when the list has no tables.
        /// </summary>
        private int GetFolderInstructionsCount(Guid folderID, string constraint)
        {
            var folderMembers = LocalDataManagerHelper.GetGroupMembers("INSTRUCTION", GroupAttributes.Card, _repository, false);

            var parsedConstraint = ConstraintLoader.LoadXmlConstraints(constraint);
            // The constraint is bound to the INSTRUCTION entity only when parsing produced one;
            // otherwise the list is read with a null constraint.
            if (parsedConstraint != null)
            {
                parsedConstraint.SetEntity(_repository.GetEntity("INSTRUCTION"));
            }

            var folderData = _localStorage.GetNamedList(folderID, "INSTRUCTIONFOLDER", "INSTRUCTIONS", parsedConstraint, folderMembers);
            return folderData.Tables.Count == 0 ? 0 : folderData.Tables[0].Rows.Count;
        }

        /// <summary>
        /// Works like GetFolderInstructionsCount, but reads the named list chosen by the
        /// instruction type from the current user's "CURRENTUSER" object.
        /// </summary>
        private int GetInstructionsCount(InstructionType instructionType, long documentID, string constraint)
        {
            var namedList = LocalDataManagerHelper.DefineInstructionListName(instructionType);

            var folderMembers = LocalDataManagerHelper.GetGroupMembers("INSTRUCTION", GroupAttributes.Card, _repository, false);

            var parsedConstraint = ConstraintLoader.LoadXmlConstraints(constraint);
            if (parsedConstraint != null)
            {
                parsedConstraint.SetEntity(_repository.GetEntity("INSTRUCTION"));
            }

            var userID = LocalDataManagerHelper.GetCurrentUserID(_localStorage);
            var folderData = _localStorage.GetNamedList(userID, "CURRENTUSER", namedList, parsedConstraint, folderMembers);

            return folderData.Tables.Count == 0 ? 0 : folderData.Tables[0].Rows.Count;
        }

        /// <summary>
        /// Marks an instruction and everything below it as deleted in local storage without
        /// removing any rows. It selects the INSTRUCTIONSHEAF links of type Children whose ParentID
        /// equals instructionID, then for each link marks the link deleted and recurses into the
        /// child found in UpdSlave.
        /// </summary>
        private void DeleteInstructions(Guid instructionID)
        {
            var instructionSheafEntity = _repository.GetEntity("INSTRUCTIONSHEAF");
            var sheafTypeAttribute = instructionSheafEntity.GetAttribute("INSTRUCTIONSHEAFTYPE");
            var parentAttribute = instructionSheafEntity.GetAttribute("ParentID");
            var childAttribute = instructionSheafEntity.GetAttribute("ChildID");
            var orderAttribute = instructionSheafEntity.GetAttribute("Order");

            var constraint = new GroupConstraint(ConstraintGroups.And, new IConstraint[] { new AttributeConstraint(ConstraintOperations.Equal, sheafTypeAttribute, (int)InstructionsSheafType.Children, true, true), new AttributeConstraint(ConstraintOperations.Equal, parentAttribute, instructionID, true, true) });
            var instructionSheafMembers = LocalDataManagerHelper.GetGroupMembers(instructionSheafEntity, GroupAttributes.View.ToString(), true);
            
            var instructionsList = _localStorage.GetObjectList("INSTRUCTIONSHEAF", instructionSheafMembers, constraint);
            var instructionsSheaf = LocalDataManagerHelper.GetObjectsCollection(instructionsList);
            foreach (DataRow row in instructionsSheaf)
            {
                var objectID = row["ObjectID"].ConvertToLong();
                _localStorage.SetLocalStatus(objectID, "INSTRUCTIONSHEAF", LocalObjectState.Deleted);
                DeleteInstructions(row["UpdSlave"].ConvertTo<Guid>());
            }
            // The instruction itself is marked only after all of its descendants, so the marking
            // runs depth-first from the leaves up.
            _localStorage.SetLocalStatus(instructionID, "INSTRUCTION", LocalObjectState.Deleted);
        }

        #endregion Call back methods



        private byte[] CalculatePasswordHash(string login, string password, bool windowsAuthentication,
            string userDomain, string userName)
        {
            var salt = new Guid(passwordSalt);

            byte[] pwdHash = null;
            using (var hmac = new HMACSHA1(salt.ToByteArray(), true))
            {
                using (var stream = new MemoryStream())
                {
                    var writer = new BinaryWriter(stream, Encoding.Unicode);
                    writer.Write(windowsAuthentication);
                    if (windowsAuthentication)
                    {
                        writer.Write((userDomain ?? string.Empty) + "\\" + (userName ?? string.Empty));
                    }
                    else
                    {
                        writer.Write(login ?? string.Empty);
                        writer.Write(password ?? string.Empty);
                    }
                    // Flushing pushes the writer's buffered bytes into the stream, and rewinding
                    // is needed because ComputeHash reads from the current position; without these
                    // two steps the hash would be taken over an empty input.
                    writer.Flush();
                    stream.Position = 0;
                    pwdHash = hmac.ComputeHash(writer.BaseStream);
                }
            }
            return pwdHash;
        }

        /// <summary>
        /// The local manager does not support this member: every call throws
        /// NotImplementedException.
        /// </summary>
        public void CopyNotes(long sourceID, long destinationID, IList<long> filter)
        {
            throw new NotImplementedException("Вызван CopyNotes у менеджера локальных данных");
        }

        public void AutoFillDocumentFolder(long folderID)
        {
            throw new NotImplementedException("Вызван AutoFillDocumentFolder у менеджера локальных данных");
        }

        /// <summary>
        /// Also unsupported here, and the exception it throws has no message.
        /// </summary>
        public void ExecuteBatch(
                BatchRequest request,
                IEnumerable<StreamSource> streams,
                bool sync,
                Callback<BatchResult> callback)
        {
            throw new NotImplementedException();
        }

        public void RefreshNewInstructionLinksRequest()
        {
            throw new NotImplementedException("Вызван RefreshNewInstructionLinksRequest у менеджера локальных данных");
        }
    }
}
