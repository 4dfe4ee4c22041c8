/*
 * Turns the XML of an offline save request into local work. Files are imported into local storage,
 * and temporary (negative) identifiers are sorted into "contains" lists for objects the request
 * creates and "depends" lists for objects it only refers to. A success result tree is built that
 * mirrors the request's lists, along with the data requests that later reload each touched object.
 * ParseUpdateRequest is the entry point: it walks entity nodes through ParseUpdateLists and
 * ParseUpdateObject, which recurse into nested lists and send FILES nodes to the file methods.
 * Separate helpers gather temporary IDs from instruction data sets and entity reference members,
 * resolving each one through the local store or the ID map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Transactions;
using System.Xml;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Core;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Requests;
using TalbeVia.Repository;
using log4net;
using TalbeVia.CommonTypes.Exceptions;
using ObdeRa;
using System.Data.SQLite;

namespace TalbeVia.Client.Offline
{
    public partial class LocalDataManager : ILocalDataManager
    {
        #region Parse Request & Response

        /// <summary>
        /// Imports one file or file version node and records it as created. The base64 Content
        /// attribute is decoded into local storage and bound to the node's ID. The upload request
        /// is registered, and a success result is added to the last list of saveObjectResult.
        /// Callers must therefore add the target list (FILES or VERSIONS) before calling. fileName
        /// is the base name; the extension comes from the referenced FILETYPE object.
        /// </summary>
        private TalbeVia.CommonTypes.SaveObjectResult ParseCreateFileOrVersion(XmlNode objectNode,
                                                                               List<BusinessObjectKey>
                                                                                   contains,
                                                                               List<BusinessObjectKey> depends,
                                                                               Dictionary<long, ExtractedFileData>
                                                                                   filesMap,
                                                                               TalbeVia.CommonTypes.SaveObjectResult
                                                                                   saveObjectResult,
                                                                               IList<ObjectDataRequest>
                                                                                   objectDataRequests,
                                                                               string fileName)
        {
            TalbeVia.CommonTypes.SaveObjectResult fileResult = null;
            XmlAttribute contentAttribute = objectNode.Attributes["Content"];
            if (contentAttribute == null)
                throw new LocalDataException("Отсутствует содержимое файла", log);
            string content = contentAttribute.Value;
            // The content is taken off the node, so whatever later reads objectNode carries no
            // file body, only the attributes set below.
            objectNode.Attributes.Remove(contentAttribute);

            XmlAttribute idAttribute = objectNode.Attributes["ID"];
            if (idAttribute == null)
                throw new LocalDataException("Отсутствует временный идентификатор файла", log);
            string temporaryIdFile = idAttribute.Value;
            var fileID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(temporaryIdFile);

            // A negative ID is a temporary one created on the client, so the file is added to
            // contains. The lambda skips duplicates, comparing the type case-insensitively, so
            // "DocumentFile"/-3 and "DOCUMENTFILE"/-3 count as the same key.
            if (fileID < 0 &&
                contains.All(x => (x.Key != fileID) || (string.Compare(x.ObjectType, objectNode.Name, true) != 0)))
            {
                contains.Add(new BusinessObjectKey(objectNode.Name, fileID));
            }

            XmlAttribute statusIDAttribute = objectNode.Attributes["StatusID"];
            //По умолчанию
            long fileStatusID = 1600;
            if (statusIDAttribute == null || string.IsNullOrEmpty(statusIDAttribute.Value))
            {
                log.Warn("Отсутствует статус файла. Файлу будет присвоен статус [1600].");
            }
            else fileStatusID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(statusIDAttribute.Value);

            // Collects temporary references on this node into depends/contains before the file is
            // stored.
            CheckAndAddTempReferences(objectNode, depends, contains);

            // Convert.FromBase64String throws FormatException on content that is not valid base64,
            // before anything is written to storage.
            byte[] data = Convert.FromBase64String(content);

            TalbeVia.Offline.Common.FileInfo fi = null;
            using (Stream stream = new MemoryStream(data))
            {
                // ImportFile stores the bytes and returns their FileInfo (hash and size). AddFile
                // then ties that stored content to the file's ID.
                fi = _localStorage.ImportFile(stream);

                _localStorage.AddFile(
                    fileID,
                    fi);
                // Dictionary.Add throws if the same file ID appears twice in one request, so each
                // file or version ID must be unique across the whole parse.
                filesMap.Add(fileID, new ExtractedFileData(fileStatusID, fi.Hash));
            }
            // The node's StatusID is replaced with the string form of this GUID, whether or not
            // the attribute existed. The original status survives only in filesMap.
            Guid StressPrivat = GuidHelper.GetGuid(1602);
            if( statusIDAttribute != null )
                statusIDAttribute.Value = CommonUtils.ConvertTo<string>(StressPrivat);
            else
            {
                statusIDAttribute = objectNode.OwnerDocument.CreateAttribute("StatusID");
                objectNode.Attributes.Append(statusIDAttribute);
                statusIDAttribute.Value = CommonUtils.ConvertTo<string>(StressPrivat);
            }
            //Добавление атрибута размера файла
            XmlAttribute sizeDataAttribute = objectNode.OwnerDocument.CreateAttribute("Size");
            // Size comes from the imported FileInfo, not from any value in the request.
            sizeDataAttribute.Value = fi.Size.ToString();
            objectNode.Attributes.Append(sizeDataAttribute);
            //Добавление имени файла

            XmlAttribute fileTypeID = objectNode.Attributes["FileType"];
            if (fileTypeID == null)
                throw new LocalDataException("В запросе отсутствует идентификатор типа файла", log);
            string fileIdString = fileTypeID.Value;
            // Looks up the FILETYPE object whose key equals the request's FileType value, fetching
            // at most one row from local storage to read its Extension.
            var groupMembers = LocalDataManagerHelper.GetGroupMembers("FILETYPE", GroupAttributes.NoLW,
                                                                      _repository, true);
            var constraint = LocalDataManagerHelper.CreateConstraintByKey("FILETYPE", ConstraintOperations.Equal,
                                                                          fileIdString, _repository);
            var dataSet = _localStorage.GetObjectList("FILETYPE", groupMembers,
                                                      constraint, 0, 1);
            var dataRow = LocalDataManagerHelper.GetObjectAttributes(dataSet);
            if (dataRow == null)
                throw new LocalDataException(
                    string.Format("Объект [FILETYPE] c идентификатором [{0}] не найден в локальном хранилище.", fileIdString), log);

            string fileExtension = dataRow["Extension"] as string;
            // For example, fileName "report" with Extension "pdf" gives the local name
            // "report.pdf". If Extension is not a string, the "as" cast gives null and the name
            // becomes "report.".
            _localStorage.SetLocalFileName(fi, fileName + "." + fileExtension);

            // Queues the upload as a synchronized request. The file ID is the affected object and
            // the collected depends are its prerequisites.
            SynchronizedRegistrationRequest(
                null,
                null,
                depends.ToArray(),
                new[] { fileID },
                true,
                RequestSubType.UploadFile,
                null);

            // Takes the list most recently added to saveObjectResult. Add the FILES or VERSIONS
            // list just before this call, or the result lands in the wrong list.
            TalbeVia.CommonTypes.SaveListResult fileLists = (saveObjectResult.Lists.Last()).Value;
            var compoundKey = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertTo<CompoundKey>(fileID);
            fileResult = new TalbeVia.CommonTypes.SaveObjectResult(compoundKey, SaveObjectResult.SaveResults.Success);
            fileLists.AddObject(compoundKey, fileResult);

            // Asks for the file object to be reloaded with its "Full" member group, so the client
            // sees the status and size written above.
            var fileDataRequest = new ObjectDataRequest
            {
                ID = compoundKey,
                Group = GroupAttributes.LW,
                ObjectType = objectNode.Name,
                Members =
                    LocalDataManagerHelper.GetGroupMembers(objectNode.Name, "Full",
                                                           _repository, true)
            };
            objectDataRequests.Add(fileDataRequest);

            return fileResult;
        }

        /// <summary>
        /// Dispatches a node from a FILES list by its action. CREATE imports the content; UPDATE
        /// only records the ID and a result. After that, the version nodes in the node's child
        /// lists are imported. Any other action leaves fileResultObject null and returns without
        /// touching child lists.
        /// </summary>
        private void ParseOperationsWithFiles(XmlNode objectNode, List<BusinessObjectKey> contains,
                                            List<BusinessObjectKey> depends,
                                            Dictionary<long, ExtractedFileData> filesMap,
                                            TalbeVia.CommonTypes.SaveObjectResult saveObjectResult,
                                            IList<ObjectDataRequest> objectDataRequests)

        {
            // The name is shared by the file and every version parsed below, since each version
            // call receives the same fileName.
            string fileName;
            XmlAttribute fileNameAttribute = objectNode.Attributes["Name"];
            if (fileNameAttribute == null || string.IsNullOrEmpty(fileNameAttribute.Value))
            {
                log.Warn("В запросе отсутствует имя файла. Файлу присвоится имя '0'.");
                fileName = "0";
            }
            else
                fileName = fileNameAttribute.Value;


            TalbeVia.CommonTypes.SaveObjectResult fileResultObject = null;
            // The action is matched case-insensitively, so "create" and "Create" both take the
            // CREATE branch.
            string operation = objectNode.Attributes["action"].Value;

            if (string.Compare(operation, "CREATE", true) == 0)
            {
                fileResultObject = ParseCreateFileOrVersion(objectNode, contains, depends, filesMap, saveObjectResult,
                                                            objectDataRequests, fileName);
            }
            else if (string.Compare(operation, "UPDATE", true) == 0)
            {
                // An UPDATE carries no content here. The node only needs an ID, which becomes the
                // result key and the reload request.
                XmlAttribute idFileNodeAttribute = objectNode.Attributes["ID"];
                if (idFileNodeAttribute == null)
                    throw new LocalDataException("Отсутствует временный идентификатор файла", log);
                string temporaryIdFile = idFileNodeAttribute.Value;
                var fileID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(temporaryIdFile);

                //Добавление информации об обновляющих файлах
                if (fileID < 0 &&
                    contains.All(x => (x.Key != fileID) || (string.Compare(x.ObjectType, objectNode.Name, true) != 0)))
                {
                    contains.Add(new BusinessObjectKey(objectNode.Name, fileID));
                }

                var compoundKey = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertTo<CompoundKey>(fileID);
                fileResultObject = new TalbeVia.CommonTypes.SaveObjectResult(compoundKey, SaveObjectResult.SaveResults.Success);
                // Like ParseCreateFileOrVersion, this writes into the last list of
                // saveObjectResult, which is the FILES list added by ParseUpdateObject.
                var saveResult = saveObjectResult.Lists.Last();
                saveResult.Value.AddObject(compoundKey, fileResultObject);

                //На клиенте необходимо обновить 
                var fileDataRequest = new ObjectDataRequest
                {
                    ID = compoundKey,
                    Group = GroupAttributes.LW,
                    ObjectType = objectNode.Name,
                    Members =
                        LocalDataManagerHelper.GetGroupMembers(objectNode.Name, "Full",
                                                               _repository, true)
                };
                objectDataRequests.Add(fileDataRequest);
            }

            if (fileResultObject == null)
                return;

            //Парсинг списков(Только Versions)
            foreach (XmlNode listNode in objectNode.ChildNodes) //Может не содержать ни одного дочернего узла
            {
                // A VERSIONS list is added for each child list before its versions are parsed.
                // ParseCreateFileOrVersion then writes each version's result into it through
                // Lists.Last().
                fileResultObject.AddList("VERSIONS", new TalbeVia.CommonTypes.SaveListResult("VERSIONS"));
                //Парсинг объектов для версий файла
                foreach (XmlNode versionNode in listNode.ChildNodes)
                {
                    XmlAttribute actionVersionNodeAttribute = versionNode.Attributes["action"];
                    if (actionVersionNodeAttribute == null)
                        throw new LocalDataException(
                            string.Format("Отсутствует аттрибут [action] в запросе "), log);
                    string operationVersion = actionVersionNodeAttribute.Value;
                    // Both CREATE and UPDATE versions go through the full import, so each version
                    // node must carry Content, ID and FileType. Version nodes with other actions
                    // are skipped silently.
                    if (string.Compare(operationVersion, "CREATE", true) == 0 ||
                        string.Compare(operationVersion, "UPDATE", true) == 0)
                    {
                        ParseCreateFileOrVersion(versionNode, contains, depends, filesMap, fileResultObject,
                                                 objectDataRequests, fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one object node inside a list. FILES objects go to the file path. Any other
        /// object gets its temporary ID classified, a success result in the parent's list named
        /// after its parent node, a reload request, and recursive parsing of its own child lists.
        /// </summary>
        private void ParseUpdateObject(XmlNode objectNode, List<BusinessObjectKey> contains,
                                     List<BusinessObjectKey> depends,
                                     Dictionary<long, ExtractedFileData> filesMap,
                                     TalbeVia.CommonTypes.SaveObjectResult saveObjectResult,
                                     IList<ObjectDataRequest> objectDataRequests)
        {
            TalbeVia.CommonTypes.SaveObjectResult thisObject = null;
            // The parent element's name is the list name that ParseUpdateLists has already added
            // to saveObjectResult; the lookup on Lists[parentType] below relies on that.
            string parentType = objectNode.ParentNode.Name;
            string userOperation = objectNode.Attributes["action"].Value;

            if (parentType == "FILES")
            {
                TalbeVia.CommonTypes.SaveListResult thisSaveList = new TalbeVia.CommonTypes.SaveListResult(parentType);
                // The FILES list is added right before the call because the file methods put their
                // results into saveObjectResult's last list.
                saveObjectResult.AddList(parentType, thisSaveList);

                ParseOperationsWithFiles(objectNode, contains, depends, filesMap, saveObjectResult,
                                         objectDataRequests);
            }
            else
            {
                string id = objectNode.Attributes["ID"].Value;
                var tempID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(id);

                // Only negative (temporary) IDs are tracked. CREATE puts the object in contains
                // and UPDATE puts it in depends, each skipping an existing entry with the same key
                // and a case-insensitively equal type. For example, "-7" on node "TASK" with
                // action "UPDATE" adds TASK/-7 to depends once.
                if (tempID < 0)
                {
                    if (string.Compare(userOperation, "CREATE", true) == 0 &&
                        contains.All(
                            x => (x.Key != tempID) || (string.Compare(x.ObjectType, objectNode.Name, true) != 0)))
                    {
                        contains.Add(new BusinessObjectKey(objectNode.Name, tempID));
                    } 
                    else if (string.Compare(userOperation, "UPDATE", true) == 0 &&
                        depends.All(
                            x => (x.Key != tempID) || (string.Compare(x.ObjectType, objectNode.Name, true) != 0)))
                    {
                        depends.Add(new BusinessObjectKey(objectNode.Name, tempID));
                    }
                }

                var saveList = saveObjectResult.Lists[parentType];
                // The result key comes from the parsed long, while the reload request below
                // converts the raw attribute string.
                var objectKey = CommonUtils.ConvertTo<CompoundKey>(tempID);
                thisObject = new TalbeVia.CommonTypes.SaveObjectResult(objectKey, SaveObjectResult.SaveResults.Success);
                saveList.AddObject(objectKey, thisObject);
                var dataRequest = new ObjectDataRequest
                {
                    Group = GroupAttributes.LW,
                    ID = CommonUtils.ConvertTo<CompoundKey>(id),
                    ObjectType = objectNode.Name,
                    Members =
                        LocalDataManagerHelper.GetGroupMembers(objectNode.Name, "Full",
                                                               _repository, true)
                };
                objectDataRequests.Add(dataRequest);

                // Recursion: the object's child nodes are treated as lists whose entries come back
                // into this method, with thisObject as their parent result.
                ParseUpdateLists(objectNode, contains, depends, filesMap, thisObject, objectDataRequests);
            }
            // Runs for both branches, after the node's own children have been parsed.
            CheckAndAddTempReferences(objectNode, depends, contains);
        }

        /// <summary>
        /// Each child of node is a list. A list result named after the child is added to saveResult
        /// first, then every object in it is parsed against saveResult. ParseUpdateObject finds the
        /// list again by that name.
        /// </summary>
        private void ParseUpdateLists(XmlNode node, List<BusinessObjectKey> contains, List<BusinessObjectKey> depends,
                                    Dictionary<long, ExtractedFileData> filesMap,
                                    TalbeVia.CommonTypes.SaveObjectResult saveResult,
                                    IList<ObjectDataRequest> objectDataRequests)
        {
            foreach (XmlNode list in node.ChildNodes)
            {
                if (saveResult != null)
                {
                    TalbeVia.CommonTypes.SaveListResult saveList = new TalbeVia.CommonTypes.SaveListResult(list.Name);
                    saveResult.AddList(list.Name, saveList);

                    foreach (XmlNode objectNode in list.ChildNodes)
                    {
                        ParseUpdateObject(objectNode, contains, depends, filesMap, saveResult, objectDataRequests);
                    }
                }
                else
                {
                    throw new LocalDataException("Идентифиткатор объекта верхнего уровня в запросе по старой архитектуре не включен в запрос", log);
                }
            }
        }

        /// <summary>
        /// Entry point for an update request. The root objectID becomes the top result in
        /// localResponse, and each child of actionNode named after a repository entity is parsed as
        /// a container of lists. Returns every reload request gathered along the way.
        /// </summary>
        private ObjectDataRequest[] ParseUpdateRequest(XmlNode actionNode,
                                                      List<BusinessObjectKey> contains,
                                                      List<BusinessObjectKey> depends,
                                                      Dictionary<long, ExtractedFileData> filesMap,
                                                      IDictionary<CompoundKey, ILightData> localResponse
            )
        {
            IList<ObjectDataRequest> objectDataRequests = new List<ObjectDataRequest>();

            XmlAttribute rootIDAttribute = actionNode.Attributes["objectID"];
            if (rootIDAttribute == null)
                throw new LocalDataException("Отсутствует идентификатор объекта в запросе", log);
            string tempID = rootIDAttribute.Value;
            var rootID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(tempID);

            // A temporary root is only referred to by this request, so it goes to depends, under
            // the type given by objectType. No duplicate check is made here.
            if (rootID < 0)
            {
                XmlAttribute objectTypeAttribute = actionNode.Attributes["objectType"];
                if (objectTypeAttribute == null)
                    throw new LocalDataException("Отсутствует тип объекта в запросе", log);
                depends.Add(new BusinessObjectKey(objectTypeAttribute.Value, rootID));
            }

            var rootCompoundKey = CommonUtils.ConvertTo<CompoundKey>(rootID);
            var thisObject = new TalbeVia.CommonTypes.SaveObjectResult(rootCompoundKey, SaveObjectResult.SaveResults.Success);
            localResponse.Add(rootCompoundKey, thisObject);

            foreach (XmlNode listNode in actionNode.ChildNodes)
            {
                // Children whose names are not entities known to the repository are ignored.
                if (_repository.GetEntity(listNode.Name) != null)
                {
                    ParseUpdateLists(listNode, contains, depends, filesMap, thisObject, objectDataRequests);
                }
            }
            return objectDataRequests.ToArray();
        }

        /// <summary>
        /// Reads the whole stored file for objectID into a one-row "BODY" table. Content holds the
        /// bytes and Markand is left null. Throws LocalFileNotFoundException when the ID has no
        /// stored file, and LocalDataException when reading fails.
        /// </summary>
        private DataTable ParseVersionBody(CompoundKey objectID)
        {
            DataTable result = new DataTable("BODY");

            var file = _localStorage.GetFileInfo(TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(objectID));
            if (file == null)
                throw new LocalFileNotFoundException(string.Format("Файл <{0}> не найден в локальном хранилище.", objectID), log);
            using (var stream = _localStorage.OpenFile(file.Hash))
            {
                // The buffer is sized to the full stream length so the body is returned in a
                // single row.
                byte[] array = new byte[stream.Length];
                try
                {
                    stream.Read(array, 0, array.Length);
                }
                catch (Exception e)
                {
                    throw new LocalDataException(string.Format("Ошибка чтения файла с идентификатором {0}.", objectID), e, log);
                }
                
                result.Columns.Add("Content", typeof(byte[]));
                result.Columns.Add("Markand", typeof(byte[]));
                result.Rows.Add(array, null);
            }
            return result;
        }

        /// <summary>
        /// Finds an object header by ID. When the ID is not stored directly, it is translated
        /// through _idMap and looked up again. Throws if the ID is unmapped or the mapped ID is
        /// also missing, so callers never get null.
        /// </summary>
        private ObjectHeader GetObjectByID(long id)
        {
            var existObjectHeader = _localStorage.GetObjectHeader(id);
            if (existObjectHeader == null)
            {
                long newID;
                if (!_idMap.IsMapped(id, out newID))
                {
                    throw new LocalDataException(
                        string.Format(
                            "Объект с идентификатором <{0}> не найден в локальном хранилище. Так же идентификатор объекта не найден в карте идентификаторов.",
                            id), log);
                }
                existObjectHeader = _localStorage.GetObjectHeader(newID);
                if (existObjectHeader == null)
                {
                    throw new LocalDataException(
                        string.Format("Объект с новым идентификатором <{0}> не найден ни в локальном хранилище.", newID),
                        log);
                }
            }
            return existObjectHeader;
        }

        /// <summary>
        /// Scans an instruction data set for temporary IDs. Negative attached-document and ERC IDs
        /// go to depends under the entity name from their stored header. Negative client IDs go to
        /// contains as INSTRUCTION, and negative file IDs go to depends as DOCUMENTFILE. Duplicates
        /// are skipped by key and case-insensitive type.
        /// </summary>
        private void CollectInstructionTempIds(InstructionDataSet instructionDataSet, out IList<BusinessObjectKey> contains, out IList<BusinessObjectKey> depends)
        {
            contains = new List<BusinessObjectKey>();
            depends = new List<BusinessObjectKey>();

            foreach (InstructionDataSet.InstructionsRow instructionsRow in instructionDataSet.Instructions.Rows)
            {
                long attachedDocID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(instructionsRow["F_ATTACHEDDOCUMENT"]);
                if (attachedDocID < 0)
                {
                    // GetObjectByID throws for a temporary ID that is neither stored nor mapped,
                    // so one unknown reference aborts the whole collection.
                    var objectHeader = GetObjectByID(attachedDocID);
                    if (depends.All(x => (x.Key != attachedDocID) || (string.Compare(x.ObjectType, objectHeader.EntityName, true) != 0)))
                    {
                        depends.Add(new BusinessObjectKey(objectHeader.EntityName, attachedDocID));
                    }
                }

                long ercID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(instructionsRow["F_ERCID"]);
                if (ercID < 0)
                {
                    var objectHeader = GetObjectByID(ercID);
                    if (depends.All(x => (x.Key != ercID) || (string.Compare(x.ObjectType, objectHeader.EntityName, true) != 0)))
                    {
                        depends.Add(new BusinessObjectKey(objectHeader.EntityName, ercID));
                    }
                }

                long clientID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(instructionsRow["F_ClientID"]);
                if (clientID < 0)
                {
                    if (contains.All(x =>(x.Key != clientID) || (string.Compare(x.ObjectType, "INSTRUCTION",true) != 0)))
                    {
                        contains.Add(new BusinessObjectKey("INSTRUCTION", clientID));
                    }
                }
            }

            //file table
            foreach (InstructionDataSet.FILESRow filesRow in instructionDataSet.FILES.Rows)
            {
                long fileID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(filesRow["F_FileID"]);
                if (fileID<0)
                {
                    if (depends.All(x => (x.Key != fileID) || (string.Compare(x.ObjectType, "DOCUMENTFILE", true) != 0)))
                    {
                        depends.Add(new BusinessObjectKey("DOCUMENTFILE", fileID));
                    }
                }
            }

            // Empty results come back as null rather than empty lists, so callers must check for
            // null.
            if (contains.Count == 0)
                contains = null;
            if (depends.Count == 0)
                depends = null;
        }

        #endregion

        #region Complex Methods

        /// <summary>
        /// Returns the temporary references found in members, or null when there are none.
        /// </summary>
        internal BusinessObjectKey[] CollectDepends(IEntity entity, NameValueCollection members)
        {
            var dependences = new List<BusinessObjectKey>();
            CollectDepends(entity, members, dependences);
            return dependences.Count == 0 ? null : dependences.ToArray();
        }

        /// <summary>
        /// For each reference attribute of the entity that appears in members, the referenced ID is
        /// read. Negative IDs are added to depends under the entity name of their stored object,
        /// skipping entries already present.
        /// </summary>
        internal void CollectDepends(IEntity entity, NameValueCollection members, IList<BusinessObjectKey> depends)
        {
            foreach (var referenceAttribute in entity.Referencies)
            {                
                if (members.AllKeys.Contains(referenceAttribute.Name))
                {
                    string strValue = members[referenceAttribute.Name];
                    // An empty reference value falls back to the member named after the referenced
                    // model's primary key. If that member is absent or empty too, the reference is
                    // skipped.
                    if (String.IsNullOrEmpty(strValue))
                    {
                        var refModelPK = referenceAttribute.ReferencedModelPK;
                        if (!members.AllKeys.Contains(refModelPK.Name))
                            continue;
                        strValue = members[refModelPK.Name];
                        if (String.IsNullOrEmpty(strValue))
                            continue;
                    }

                    var objectID = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(strValue);                    

                    if (objectID < 0)
                    {
                        // Resolves the temporary ID to get its entity type. This throws when the
                        // ID is neither stored nor mapped.
                        var existObjectHeader = GetObjectByID(objectID);
                        if (depends.All(x => (x.Key != objectID) || (string.Compare(x.ObjectType, existObjectHeader.EntityName, true) != 0)))
                        {
                            depends.Add(new BusinessObjectKey(existObjectHeader.EntityName, objectID));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
