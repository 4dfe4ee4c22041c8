/*
 * Handles the write request for one file of a document. Process takes the document ID from the
 * parent processor's save result and reads the name and creation date from the request XML. It
 * then holds a lock keyed by that document ID and runs the create, update, copy or cut path chosen
 * by the sub-action. Creating runs one transaction: it computes the file number, version and
 * sub-version, writes a FILEVERSIONNUMBER record that carries the session, inserts the
 * DOCUMENTFILE row, records an optional operation with signatures, clears the session field and
 * commits. A second transaction then handles nested VERSIONS, ESIGNS and MARKANDS. The shared
 * `file` field carries keys, numbers and flags between steps, so they must run in the order
 * CreateObject calls them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// The attribute names the nested Activator, which builds each instance with the parent
    /// processor passed in.
    /// </summary>
    [ProcessorActivator(typeof (Activator))]
    internal class WriteDocFileProcessor : WritingProcessor
    {
        /// <summary>
        /// One logger for the class, named after the declaring type through reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(
           MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// State shared by every step of one request: keys, file and version numbers, lock flags,
        /// the last write query and its result. Each step reads values that earlier steps stored
        /// here, so the order of calls matters.
        /// </summary>
        protected FileInfo file = new FileInfo();

        /// <summary>
        /// Copies the creator ID and the session ID from the parent writing processor's user into
        /// `file`. If the parent is not a WritingProcessor, only an error is logged and both fields
        /// keep their defaults. Any exception in this block is caught and logged, so the
        /// constructor itself does not fail on a missing request or user.
        /// </summary>
        public WriteDocFileProcessor(IProcessor parentProcessor) : base(parentProcessor)
        {
            log.Debug("Конструктор, вход");
            try
            {
                var parent = ParentProcessor as WritingProcessor;

                if (parent != null)
                {
                    // A null Request or User throws NullReferenceException here, and the catch
                    // below turns that into a log entry.
                    IUserData user = parent.Request.User;

                    log.Debug("пользователь существует ");
                    file.creatorID = user.ID;
                    log.Debug("ID создателя файла: " + file.creatorID);
                    // CreateVersionNumberRecord later writes this session into the LocSessionID
                    // column. CalculateLockSession reloads it from the parent just before that
                    // write.
                    file.LockSession = user.SessionID;
                    log.Debug("Номер сессии,которая будет блокировать файл : " + file.LockSession);
                }
                else 
                {
                    log.Error("Родительский процессор для WriteDocFileProcessor должен быть WrittingProcessor");
                }
            
            }
            catch (Exception e)
            {
                 log.Error("ID создателя файла или Номер сессии создан не корректно.Исключение :" , e);
            }
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Called from TryProcessChilds when older versions come with a newly created file. It
        /// renumbers the new file so that it becomes the newest version, and it moves its stored
        /// body to the top sub-version, which leaves the lower numbers free for the older versions.
        /// Example: currentSubVersion 5 and two VERSION elements give newVersionNumber 3 and
        /// subVersion 7. The body moves from 5 to 7, and the two older versions then take
        /// sub-versions 5 and 6.
        /// </summary>
        private void UpdateFileVersionNumber(RequestInfo request, int newVersionNumber, long currentSubVersion, long subVersion, ITransactionEntry transaction)
        {

            IServerEntity documentFileEnt = DataLayerExtensions.GetEntity(Container.DataManager.RepositoryManager, "DOCUMENTFILE");
            IServerAttribute attributePk = documentFileEnt.GetAttribute("ID");
            // Matches the DOCUMENTFILE row by its primary key, which is the server ID set in
            // CreateNewObject.
            var pkConstraint = new AttributeConstraint(ConstraintOperations.Equal, attributePk, file.ServerID, true);
            var wrQuery = new WriteQuery(documentFileEnt, pkConstraint);
            wrQuery.AddAttribute(documentFileEnt.GetAttribute("VerN"), newVersionNumber);
            wrQuery.AddAttribute(documentFileEnt.GetAttribute("SubVerN"), subVersion);
            // This update and the FILEVERSIONNUMBER update below join the caller's transaction, so
            // a rollback in TryProcessChilds undoes both.
            SimpleDataLoader.UpdateData(Container.DataManager, wrQuery, transaction);
            
            
            var typeName = "FILEVERSIONNUMBER";
            IServerEntity fileVersionNumberEnt = this.Action.Entity.Repository.GetEntity(typeName);

            IServerAttribute attributeDocumentId = fileVersionNumberEnt.GetAttribute("DocumentID");
            var documentIdConstraint = new AttributeConstraint(ConstraintOperations.Equal, attributeDocumentId, file.DocumentID);

            IServerAttribute attributeFileNumber = fileVersionNumberEnt.GetAttribute("FileNumber");
            var fileNumberConstraint = new AttributeConstraint(ConstraintOperations.Equal, attributeFileNumber, file.NumberNewFile);

            // DocumentID together with FileNumber identifies the record that
            // WritoToLDVersionNumber created for this file.
            var groupConstraint = new GroupConstraint(ConstraintGroups.And, documentIdConstraint, fileNumberConstraint);

            wrQuery = new WriteQuery(fileVersionNumberEnt, groupConstraint);
            // FileNumber is written back with the same value that the constraint matches on. Only
            // VerN and DSVerN actually change.
            wrQuery.AddAttribute(attributeFileNumber, SortModes.None, true, file.NumberNewFile);

            IServerAttribute attributeVersionNumber = fileVersionNumberEnt.GetAttribute("VerN");
            wrQuery.AddAttribute(attributeVersionNumber, SortModes.None, true, newVersionNumber);
            IServerAttribute attributeDSVersionNumber = fileVersionNumberEnt.GetAttribute("DSVerN");

            wrQuery.AddAttribute(attributeDSVersionNumber, SortModes.None, true, subVersion);

            SimpleDataLoader.UpdateData(Container.DataManager, wrQuery, transaction);

            // The whole body is buffered in memory before the delete, because after the delete
            // this buffer is the only copy left to store under the new sub-version.
            var bodyStream = new MemoryStream();

            // The document server calls are not passed the transaction; only the database updates
            // above are.
            DocumentServerWrapper.GetFileBody(Container.DataManager, this.file.DocumentID, currentSubVersion, request.User.ID, bodyStream);

            try
            {
                // A failed delete only produces a warning. The body is still stored under the new
                // sub-version below.
                DocumentServerWrapper.DeleteFileBody(Container.DataManager, this.file.DocumentID, currentSubVersion, request.User.ID);
            }
            catch (Exception ex)
            {
                log.WarnFormat("UpdateFileVersionNumber(): Ошибка удаления версии {0}_{1}. Возможно такая версия не существует на сервере документов. {2}", this.file.DocumentID, currentSubVersion, ex.Message);
            }

            // Rewinds the buffer after GetFileBody has written to it, so PutFileBody reads from
            // the start.
            bodyStream.Position = 0;
            
            // typeOfFile was set in CreateNewObject from the FileType or FileTypeID attribute.
            DocumentServerWrapper.PutFileBody(Container.DataManager, this.file.DocumentID, subVersion, request.User.ID, this.file.typeOfFile, bodyStream);
        }

        /// <summary>
        /// Takes the file name from the Name attribute and the creation time from the CreateData
        /// attribute. When the date cannot be parsed, CreateTime keeps its earlier value.
        /// </summary>
        private void InitFileInfo(RequestInfo request)
        {
            log.Debug("Метод IntiFileInfo, вход");

            file.nameFile = request.RequestXml.GetAttribute("Name");

            DateTime createTime;
            
            if(CommonUtils.TryStringToDate(request.RequestXml.GetAttribute("CreateData"),out createTime))
            {
                file.CreateTime = createTime;
            }
            log.Debug("Метод IntiFileInfo, выход");
        }

        /// <summary>
        /// Turns each child element named elementName inside the current container into its own
        /// RequestInfo, with a separate reader over that element's outer XML. With reverseElements
        /// set, each new request is inserted at the front, so elements A, B, C come out as C, B, A.
        /// </summary>
        private void CreateRequestsInfo(XmlReader request, List<RequestInfo> requests, string elementName, bool reverseElements)
        {
            log.DebugFormat("CreateRequestsInfo, element: {0}", elementName);

            var reader = request as XmlRestrictedReader;

            // FixedDepth is set to the container's depth for the duration of the loop. It is
            // restored afterwards so the caller's loop goes on under its own limit.
            int fixedDepth = reader.FixedDepth;

            reader.FixedDepth = request.Depth;

            while (CommonUtils.MoveToNextElement(reader))
            {
                if (reader.Name == elementName)
                {
                    // ReadOuterXml consumes the whole element and moves the reader past it, so the
                    // next loop pass starts at the following sibling.
                    XmlReader subRequestReader
                        = new XmlRestrictedReader(
                        new XmlTextReader(new StringReader(reader.ReadOuterXml())));

                    // Moves the new reader onto the element itself before RequestInfo wraps it.
                    CommonUtils.MoveToNextElement(subRequestReader);

                    var subRequest = new RequestInfo(requestData, subRequestReader);

                    if (reverseElements)
                    {
                        requests.Insert(0, subRequest);
                    }
                    else
                    {
                        requests.Add(subRequest);
                    }
                }
            }

            reader.FixedDepth = fixedDepth;

            log.DebugFormat("CreateRequestsInfo, requests count: {0}", requests.Count);
        }
        
        
        
        /// <summary>
        /// Attaches a signature to the file. The OperationESign attribute gives an operation ID.
        /// The stored Sign bytes are read from OPERATIONESIGN where OpID equals it, and the
        /// operation type from OPERATION where ID equals it. Both go into a SignFileVersionRequest
        /// together with the file's server ID and the bytes converted from the request's Sign
        /// attribute. If either query returns no rows, Rows[0] throws and the caller rolls back.
        /// Success always returns true; every failure is an exception.
        /// </summary>
        protected bool CreateESignature(RequestInfo request)
        {
            log.DebugFormat("CreateESignature, вход");

            var operTypeId = CommonUtils.ConvertTo<int>(request.RequestXml.GetAttribute("OperationESign"));

            IServerEntity entOperESign = DataLayerExtensions.GetEntity(Container.DataManager.RepositoryManager, "OPERATIONESIGN");
            IConstraint constraint = new AttributeConstraint(
                ConstraintOperations.Equal,
                entOperESign.GetAttribute("OpID"),
                operTypeId,
                true);

            var readQuery = new ReadQuery(entOperESign, constraint);
            readQuery.AddAttribute(entOperESign.GetAttribute("Sign"));

            // The reads use the processor's own Request.User, not the user of the sub-request
            // passed in.
            SyncDataCollector sdc = SimpleDataLoader.GetData(Container.DataManager, readQuery, Request.User);

            var signature = sdc.DataTable.Rows[0]["Sign"] as byte[];

            IServerEntity entOperation = DataLayerExtensions.GetEntity(Container.DataManager.RepositoryManager, "OPERATION");
            constraint = new AttributeConstraint(
                ConstraintOperations.Equal,
                entOperation.GetAttribute("ID"),
                operTypeId,
                true);

            readQuery = new ReadQuery(entOperation, constraint);
            readQuery.AddAttribute(entOperation.GetAttribute("OPERATIONTYPE"));

            sdc = SimpleDataLoader.GetData(Container.DataManager, readQuery, Request.User);

            int operType = CommonUtils.ConvertTo<int>(sdc.DataTable.Rows[0]["OPERATIONTYPE"]);

            byte[] json = CommonUtils.ConvertTo<byte[]>(request.RequestXml.GetAttribute("Sign"));

            var esignRequest = new SignFileVersionRequest(
                Container, 
                Request.User,
                Container.DataManager.OperationTypes.GetOperTypeName(operType),
                signature,
                (int)this.file.ServerID,
                json);
            // The business request is executed through the container and is not given the
            // transaction from TryProcessChilds.
            Container.BusinessRequestManager.Execute(esignRequest);

            log.DebugFormat("CreateESignature, выход");

            return true;
        }

        /// <summary>
        /// Hands one MARKAND element to a WriteMarkantProcessor with this processor as its parent.
        /// The child's action comes from the element's action and ID attributes and from the entity
        /// named after the element. It is linked to this action and to the MARKANDS child entity,
        /// under the same sub-action. Returns true whenever the child does not throw.
        /// </summary>
        protected bool CreateMarkand(RequestInfo request)
        {
            var markantProcessor = new WriteMarkantProcessor(this);

            string action = request.RequestXml.GetAttribute("action");
            string objectID = request.RequestXml.GetAttribute("ID");
            IServerEntity entity = DataLayerExtensions.GetEntity (Container.DataManager.RepositoryManager, request.RequestXml.Name);
            var info = new ActionInfo(action, entity, (CompoundKey)GuidHelper.GetGuid(objectID), this.Action, this.Action.Entity.GetChild("MARKANDS"), this.Action.SubActionName);

            markantProcessor.Action = info;

            markantProcessor.Container = Container;
            markantProcessor.ProcessRequest(request);
            return true;
        }

        /// <summary>
        /// Deletes every MARKAND row whose ObjectRef equals this file's server ID, inside the given
        /// transaction. The rights check is skipped and the hints are marked trusted. A failure is
        /// logged with the file ID and then rethrown.
        /// </summary>
        protected void DropMarkands(RequestInfo request, ITransactionEntry transaction)
        {
            IServerEntity entity = DataLayerExtensions.GetEntity (Container.DataManager.RepositoryManager, "MARKAND");
            IServerAttribute attribute = entity.GetAttribute("ObjectRef");
            var delQuery = new DeleteQuery(entity);

            delQuery.Hints.SkipRightConstraintsCheck = true;

            DataLayerExtensions.Trusted(delQuery.Hints);

            DataLayerExtensions.AddAttribute(delQuery, attribute, file.ServerID);
            try
            {
                SimpleDataLoader.DeleteData(Container.DataManager, delQuery, transaction, request.User);
            }
            catch (Exception)
            {
                log.Error(String.Format("Метод DropMarkands (FileID={0}) - не удалось удалить связанные марканды.", file.ServerID));
                throw;
            }
        }

        /// <summary>
        /// Returns the highest SubVerN among all DOCUMENTFILE rows of file.DocumentID. Example:
        /// rows 2, 5 and 3 give 5. An empty result gives 0. A failed query is logged at debug
        /// level, returns 0 and also resets NumberCurrentVersionOnCD to 0.
        /// </summary>
        private int GetSubVersionNumber(long docId)
        {
            log.Debug("Метод GetSubVersionNumber, вход");


            var typeName = "DOCUMENTFILE";
            IServerEntity fileVersionNumberEnt = this.Action.Entity.Repository.GetEntity(typeName);
            var readQuery = new ReadQuery(fileVersionNumberEnt);

            IServerAttribute attributeFileNumber = fileVersionNumberEnt.GetAttribute("SubVerN");
            readQuery.AddAttribute(attributeFileNumber, SortModes.None, true);

            IServerAttribute attributeDocId = fileVersionNumberEnt.GetAttribute("DocumentID");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, attributeDocId, file.DocumentID);

            readQuery.AddConstraint(constraint);

            DataTable table;

            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
            }
            catch (Exception ex)
            {
                log.Debug("Метод Process, При попытке поиска всех файлов документа произошло исключение - .Исключение:", ex);
                table = null;

                file.NumberCurrentVersionOnCD = 0;
            }



            int maxSubVersionNumber = 0;

            if (table != null)
            {
                if (table.Rows.Count != 0)
                {
                    //3. Поиск максимального номера версии redmine#4462
                    foreach (DataRow row in table.Rows)
                    {
                        // Parses the text form of the value, so a null cell turns into an empty
                        // string and int.Parse throws.
                        int subVersionNumber = int.Parse(row["SubVerN"].ToString());
                        maxSubVersionNumber = subVersionNumber > maxSubVersionNumber ? subVersionNumber : maxSubVersionNumber;
                    }
                }
            }

            log.Debug("Метод GetSubVersionNumber, выход");

            return maxSubVersionNumber;
        }

        // LD-3793
        private bool TryProcessChilds(RequestInfo request)
        {
            // Runs after a file has been created and committed. It collects the nested VERSIONS,
            // ESIGNS and MARKANDS requests, then applies them in that order inside a new
            // transaction. An exception in any group is logged, the whole transaction is rolled
            // back and false is returned. Only when all groups succeed is the transaction
            // committed and true returned.
            var reader = new XmlRestrictedReader(request.RequestXml.ReadSubtree());

            log.Debug("Метод TryProcessChilds(), вход");
            var versionRequests = new List<RequestInfo>();
            var esignRequests = new List<RequestInfo>();
            var markandRequests = new List<RequestInfo>();

            using (var transaction = Container.DataManager.CreateTransaction())
            {
                while (CommonUtils.MoveToNextElement(reader))
                {
                    if (reader.Name == "VERSIONS")
                    {
                        // Versions are collected in reverse, so the element written last in the
                        // XML becomes version 1. Example: VERSION a, then b, gives b version 1 and
                        // a version 2.
                        CreateRequestsInfo(reader, versionRequests, "VERSION", true);
                    }
                    else if (reader.Name == "ESIGNS")
                    {
                        CreateRequestsInfo(reader, esignRequests, "OBJECTESIGN", false);
                    }
                    else if (reader.Name == "MARKANDS")
                    {
                        CreateRequestsInfo(reader, markandRequests, "MARKAND", false);
                    }
                }



                if (versionRequests.Count > 0)
                {
                    try
                    {
                        // Reads the committed maximum sub-version, which already includes the file
                        // just created by CreateObject.
                        int currentSubVersion = this.GetSubVersionNumber(file.DocumentID);
                        this.UpdateFileVersionNumber(
                            request,
                            versionRequests.Count + 1,
                            currentSubVersion,
                            currentSubVersion + versionRequests.Count,
                            transaction);

                        // Older versions get numbers 1 to N and sub-versions currentSubVersion
                        // upward. Both counters advance after each call.
                        int versionNumber = 1;

                        foreach (RequestInfo subRequest in versionRequests)
                        {
                            log.DebugFormat("TryProcessVersions(). Добавляем версию №{0}", versionNumber);

                            var verionEntity = Action.Entity.GetChild("VERSIONS");
                            // The shared `file` object is passed on, so each version processor
                            // writes against this file's keys and numbers.
                            var childProcessor = this.CreateProcessor(subRequest, verionEntity, Action.Entity.Repository) as WriteDocVersionProcessor;
                            childProcessor.AddNotLastVersion(subRequest, versionNumber++, currentSubVersion++, file, transaction);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("TryProcessChilds(): {0}", ex.Message);
                        Container.DataManager.RollbackTransaction(transaction);
                        return false;
                    }
                }

                // LD-5447
                if (esignRequests.Count > 0)
                {
                    try
                    {
                        foreach (var esignRequest in esignRequests)
                        {
                            // Each signature goes through CreateESignature, which is not given
                            // this transaction. Only the database writes made with the transaction
                            // are undone on rollback.
                            this.CreateESignature(esignRequest);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("TryProcessChilds(): {0}", ex.Message);
                        Container.DataManager.RollbackTransaction(transaction);
                        return false;
                    }
                }

                if (markandRequests.Count > 0)
                {
                    try
                    {
                        foreach (RequestInfo markandRequest in markandRequests)
                        {
                            this.CreateMarkand(markandRequest);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("TryProcessChilds(): {0}", ex.Message);
                        Container.DataManager.RollbackTransaction(transaction);
                        return false;
                    }
                }

                // Runs only when every group succeeded or was empty.
                Container.DataManager.CommitTransaction(transaction);
            }

            log.Debug("Метод TryProcessChilds(), выход");

            return true;
        }


        /// <summary>
        /// The document ID has to be known before the lock is taken, because the lock is keyed by
        /// it. Each sub-action check runs in turn. Create returns the result of TryProcessChilds.
        /// Update, copy and cut return true on success. Copy and cut share CopyCutObject, which
        /// tells them apart on its own. If the handler that matches returns false, control falls
        /// through to the remaining checks and ends in the Invalid result below.
        /// </summary>
        protected override bool Process(RequestInfo request)
        {
            log.Debug("Метод Process, вход");
            string action = request.RequestXml.GetAttribute("action");

            CalculateDocID();

            InitFileInfo(request);

            ILockServiceClient lockService = Container.DataManager.LockService;

            // The returned object is disposed when the block ends, on every return path and on any
            // exception.
            using (lockService.LockIfFirst(file.DocumentID))
            {
                // Создаем файл
                if (IsCreateAction())
                {
                    if (CreateObject(request))
                    {
                        bool result = this.TryProcessChilds(request);
                        log.Debug("Метод Process, выход");
                        return result;
                    }
                }

                // Обновляем файл
                if (IsUpdateAction())
                {
                    if (UpdateObject(request))
                    {
                        log.Debug("Метод Process, выход");
                        return true;
                    }
                }

                // Копируем или перемещаем файл
                if (IsCopyAction())
                {
                    if (CopyCutObject(request))
                    {
                        log.Debug("Метод Process, выход");
                        return true;
                    }
                }

                // Копируем или перемещаем файл
                if (IsCutAction())
                {
                    if (CopyCutObject(request))
                    {
                        log.Debug("Метод Process, выход");
                        return true;
                    }
                }

                // Reached when no sub-action matched or when the matching handler returned false.
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                log.Debug("Метод Process, выход");
                return false;
            }
        }

        /// <summary>
        /// Asks the data manager for a newer file ID that replaces objID within this document. If
        /// one is found, it is stored as RestoreIDObject, the previous action ID is kept as
        /// OldIDObject, and the action is pointed at the new ID. Returns whether a replacement was
        /// found.
        /// </summary>
        protected virtual bool SetActualFileID(Guid objID, ITransactionEntry transaction)
        {
            string actualID = Container.DataManager.GetNewFileID(objID, this.file.DocumentID, transaction, this.Action.Entity.Repository);

            if (!string.IsNullOrEmpty(actualID))
            {
                this.file.RestoreIDObject = actualID;
                this.file.OldIDObject = this.Action.ObjectID.ToString();
                this.Action.SetObjectID(this.file.RestoreIDObject);
                log.Debug("Метод SetActualFileID, выход");
                return true;
            }
            log.Debug("Метод SetActualFileID, выход");
            return false;
        }

        /// <summary>
        /// Writes no data. It only settles which key the update refers to and reports it as a
        /// success. If the file row is missing and SetActualFileID finds no replacement, the result
        /// is set to Invalid and a ServerException is thrown.
        /// </summary>
        protected virtual bool UpdateObject(RequestInfo request)
        {
            log.Debug("Метод UpdateObject, вход");
            // The inner if belongs to this one, so the throw happens only when the row is missing
            // and no replacement ID exists. SetActualFileID is called here without a transaction.
            if (this.IsNotExist()) // Версия удалена - редактировать её невозможно
                if (!SetActualFileID((Guid) Action.ObjectID, null)) // пробуем найти актуальный ID файла
                {
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    log.Debug("Метод UpdateObject, выход");
                    throw new TalbeVia.Common.Interfaces.Exceptions.ServerException("Нельзя обновить несуществующий объект", log);
                }

            // When a replacement was recorded, its ID string is parsed into the key. Otherwise the
            // action's own ObjectID is used.
            if (this.file.RestoreIDObject != string.Empty)
            {
                this.file.ServerID = CompoundKey.Parse(this.file.RestoreIDObject);
            }
            else
            {
                this.file.ServerID = this.Action.ObjectID;
            }

            ProcessSaveObjectResult.SetID(this.file.ServerID);
            ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
            log.Debug("Метод UpdateObject, выход");

            return true;
        }

        /// <summary>
        /// Looks up a DOCUMENTFILE row whose DocumentID and ID both match. The action's ObjectID is
        /// converted to bin-hex form before the comparison. Returns true when no row comes back.
        /// Errors from the query are not caught and reach the caller.
        /// </summary>
        protected virtual bool IsNotExist()
        {
            log.Debug("Метод IsNotExist, вход");

            var typeName = "DOCUMENTFILE";
            IServerEntity documentFileEnt = this.Action.Entity.Repository.GetEntity(typeName);
            var readQuery = new ReadQuery(documentFileEnt);

            IServerAttribute attributeId = documentFileEnt.GetAttribute("ID");
            readQuery.AddAttribute(attributeId, SortModes.None, true);

            IServerAttribute attributeFileNumber = documentFileEnt.GetAttribute("FileNumber");
            readQuery.AddAttribute(attributeFileNumber, SortModes.None, true);

            var groupConstraint = new GroupConstraint(ConstraintGroups.And);

            IServerAttribute attributeDocId = documentFileEnt.GetAttribute("DocumentID");
            var constraintDocId = new AttributeConstraint(ConstraintOperations.Equal, attributeDocId, file.DocumentID);

            groupConstraint.AddSubConstraint(constraintDocId);

            IServerAttribute attributeFileId = documentFileEnt.GetAttribute("ID");

            string fileId = GuidHelper.ConvertToBinHex(this.Action.ObjectID.ToString());
            var constraintFileId = new AttributeConstraint(ConstraintOperations.Equal, attributeFileId, fileId);

            groupConstraint.AddSubConstraint(constraintFileId);

            readQuery.AddConstraint(groupConstraint);

            DataTable fvnTable = null;

            fvnTable = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;

            if (fvnTable != null)
            {
                if (fvnTable.Rows.Count != 0)
                {
                    log.Debug("IsNotExist, false, выход");
                    return false;
                }
            }

            log.Debug("IsNotExist, true, выход");
            return true;
        }

        /// <summary>
        /// Returns true here, so IsAddNewFile is true on the create and copy paths. It is virtual,
        /// so a subclass can return false, and the create steps then refuse with false or an
        /// exception.
        /// </summary>
        protected virtual bool IsFile()
        {
            log.Debug("Метод IsFile, вход");

            log.Debug("Метод IsFile, выход");
            return true;
        }

        /// <summary>
        /// For a new file, stores the highest FileNumber among the document's files in
        /// NumberCurrentFile. Example: 1, 3 and 2 give 3, and CalculateNumberNewFile then picks 4.
        /// A failed query sets 0, and an empty result leaves the value unchanged. Returns false
        /// only when the object is not a new file, which makes CreateObject roll back.
        /// </summary>
        protected virtual bool CalculateNumberCurrentFile()
        {
            log.Debug("Метод CalculateNumberCurrentFile, вход");
            if (file.IsAddNewFile)
            {
                var documentFileEnt = "DOCUMENTFILE";

                IServerEntity serverEnt = this.Action.Entity.Repository.GetEntity(documentFileEnt);
                var fileReadQuery = new ReadQuery(serverEnt);

                IServerAttribute attributeFileNumber = serverEnt.GetAttribute("FileNumber");
                fileReadQuery.AddAttribute(attributeFileNumber, SortModes.None, true);

                IServerAttribute attributDocId = serverEnt.GetAttribute("DocumentID");
                var constraint = new AttributeConstraint(ConstraintOperations.Equal, attributDocId, file.DocumentID);

                fileReadQuery.AddConstraint(constraint);

                DataTable table = null;
                try
                {
                    table = SimpleDataLoader.GetData(Container.DataManager, fileReadQuery).DataTable;
                }
                catch (Exception ex)
                {
                    log.Error("CalculateNumberCurrentFile: ошибка при попытке поиска всех файлов документа.", ex);
                    table = null;
                    file.NumberCurrentFile = 0;
                }

                if (table != null)
                {
                    if (table.Rows.Count != 0)
                    {
                        int maxNumber = 0;
                        int currentNumber = 0;
                        foreach (DataRow row in table.Rows)
                        {
                            currentNumber = int.Parse(row["FileNumber"].ToString());
                            maxNumber = currentNumber > maxNumber ? currentNumber : maxNumber;
                        }
                        file.NumberCurrentFile = maxNumber;
                    }
                }
                log.Debug("Метод CalculateNumberCurrentFile, выход");
                return true;
            }     
            log.Debug("Метод CalculateNumberCurrentFile, выход");
            return false;
        }

        /// <summary>
        /// The new file takes the number one above the highest existing one. Returns false for
        /// anything that is not a new file.
        /// </summary>
        protected virtual bool CalculateNumberNewFile()
        {
            log.Debug("Метод CalculateNumberNewFile, вход");
            if (file.IsAddNewFile)
            {
                file.NumberNewFile = file.NumberCurrentFile + 1;
                log.Debug("Метод CalculateNumberNewFile, выход");
                return true;
            }
            log.Debug("Метод CalculateNumberNewFile, выход");
            return false;
        }

        /// <summary>
        /// A new file starts from version 0, so CalculateNewVersion then assigns 1.
        /// </summary>
        protected virtual bool CalculateCurrentVersion()
        {
            log.Debug("Метод CalculateCurrentVersion, вход");
            if (file.IsAddNewFile)
            {
                file.NumberCurrentVersion = 0;
                log.Debug("Метод CalculateCurrentVersion, выход");
                return true;
            }
            log.Debug("Метод CalculateCurrentVersion, выход");
            return false;
        }

        /// <summary>
        /// The parent must already have saved the document, because its save-result ID becomes this
        /// file's document ID. Every query below filters on it.
        /// </summary>
        protected virtual void CalculateDocID()
        {
            log.Debug("Метод CalculateDocID, вход");
            file.DocumentID = (long)(ParentProcessor as IWritingProcessor).ProcessSaveObjectResult.ID;
            log.Debug("Метод CalculateDocID, выход");
        }

        /// <summary>
        /// Writes nothing to the database despite taking a transaction. For a new file it clears
        /// the three lock flags in `file`. For anything else it marks the result Invalid and
        /// throws.
        /// </summary>
        protected virtual void LockFile(ITransactionEntry transaction)
        {
            log.Debug("Метод LockFile, вход");
            if (file.IsAddNewFile)
            {
                file.IsLock = false;
                //ищется файл, потому флаг IS_EV_LOCK=false.
                file.ISEverLock = false;
                file.FileIsLockedbyUs = false;
            }
            else
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                log.Debug("Метод LockFile, выход");
                throw new ProcessingException("Ошибка: объект должен быть файлом", log);
            }
            log.Debug("Метод LockFile, выход");
        }

        /// <summary>
        /// Depends on CalculateCurrentVersionOnCD having run first. Example: a highest SubVerN of 4
        /// gives 5.
        /// </summary>
        protected virtual void CalculateNewVersionOnCD()
        {
            log.Debug("Метод CalculateNewVersionOnCD, вход");
            file.NumberNewVersionOnCD = file.NumberCurrentVersionOnCD + 1;
            log.Debug("Метод CalculateNewVersionOnCD, выход");
        }

        /// <summary>
        /// Ensures a FILEVERSIONNUMBER record exists for the pair of document and new file number.
        /// An existing record is updated; otherwise a new one is created. Runs only for a new file
        /// or when IsOldBD is set, and throws otherwise.
        /// </summary>
        protected virtual void WritoToLDVersionNumber(ITransactionEntry transaction)
        {
            log.Debug("Метод WritoToLDVersionNumber, вход");
            if (file.IsAddNewFile || file.IsOldBD)
            {
                bool exist = AddFileToDocumentRequestBase.ExistVersionNumber(Container, transaction, file.DocumentID, file.NumberNewFile);

                if (exist)
                {
                    this.UpdateVersionNumberRecord(transaction);
                }
                else
                {
                    this.CreateVersionNumberRecord(transaction);
                }
            }
            else
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                log.Debug("Метод WritoToLDVersionNumber, выход");
                throw new ProcessingException("Ошибка: объект должен быть файлом", log);
            }
        }

        /// <summary>
        /// Overwrites FileNumber, VerN and DSVerN on the record that matches this document and file
        /// number. Unlike CreateVersionNumberRecord, it neither sets LocSessionID nor marks the
        /// file as locked by this session. A false result or an exception sets Invalid and throws.
        /// </summary>
        protected void UpdateVersionNumberRecord(ITransactionEntry transaction)
        {
            var typeName = "FILEVERSIONNUMBER";

            IServerEntity serverEnt = this.Action.Entity.Repository.GetEntity(typeName);

            // Создаем запрос
            file.wrQuery = new WriteQuery(serverEnt);
            // устанавливаем ему параметры
            IServerAttribute attribute = serverEnt.GetAttribute("FileNumber");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.NumberNewFile);
            attribute = serverEnt.GetAttribute("VerN");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.NumberNewVersion);

            attribute = serverEnt.GetAttribute("DSVerN");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.NumberNewVersionOnCD);

            //установка констрейнта
            GroupConstraint gr = new GroupConstraint(ConstraintGroups.And);

            IServerAttribute attributeDocId = serverEnt.GetAttribute("DocumentID");
            var constraintDocId = new AttributeConstraint(ConstraintOperations.Equal, attributeDocId, file.DocumentID);

            gr.AddSubConstraint(constraintDocId);

            IServerAttribute attributeFileNumber = serverEnt.GetAttribute("FileNumber");
            var constraintFileNumber = new AttributeConstraint(ConstraintOperations.Equal, attributeFileNumber, file.NumberNewFile);

            gr.AddSubConstraint(constraintFileNumber);

            file.wrQuery.AddConstraint(gr);

            // запускаем выполнение запроса

            try
            {
                file.result = SimpleDataLoader.UpdateData(Container.DataManager, file.wrQuery, transaction);
            }
            catch (Exception ex)
            {
                log.Error("WritoToLDVersionNumber: ", ex);
                file.result = false;
            }
            if (file.result == false)
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                log.Debug("Метод WritoToLDVersionNumber, выход");
                throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
            }
        }

        /// <summary>
        /// Inserts the FILEVERSIONNUMBER record with the file number, version, sub-version,
        /// document ID and this session in LocSessionID, then sets FileIsLockedbyUs. UnLockFile
        /// later clears LocSessionID within the same transaction.
        /// </summary>
        protected void CreateVersionNumberRecord(ITransactionEntry transaction)
        {
            var typeName = "FILEVERSIONNUMBER";

            IServerEntity serverEnt = this.Action.Entity.Repository.GetEntity(typeName);

            // Создаем запрос
            file.wrQuery = new WriteQuery(serverEnt);
            // устанавливаем ему параметры
            IServerAttribute attribute = serverEnt.GetAttribute("FileNumber");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.NumberNewFile);

            attribute = serverEnt.GetAttribute("VerN");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.NumberNewVersion);

            attribute = serverEnt.GetAttribute("DSVerN");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.NumberNewVersionOnCD);

            attribute = serverEnt.GetAttribute("LocSessionID");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.LockSession);

            attribute = serverEnt.GetAttribute("DocumentID");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, file.DocumentID);

            // запускаем выполнение запроса

            try
            {
                file.result = SimpleDataLoader.CreateData(Container.DataManager, file.wrQuery, transaction);
            }
            catch (Exception ex)
            {
                log.Error("WritoToLDVersionNumber: ", ex);
                file.result = false;
            }

            if (file.result == false)
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                log.Debug("Метод WritoToLDVersionNumber, выход");
                throw new ProcessingException("Ошибка при обработке запроса на запись", log);
            }
            // Set only after a successful insert. The throw above skips it.
            file.FileIsLockedbyUs = true;
        }

        // Добавление файла в БД
        protected virtual void CreateNewObject(RequestInfo request, ITransactionEntry transaction)
        {
            // Inserts the DOCUMENTFILE row for a new file and grants rights on it, inside the
            // caller's transaction. It throws for anything that is not a new file.
            log.Debug("Метод CreateNewObject, вход");

            // A stream extracted for a multi-stream ID is held in this scope, and the using block
            // disposes it when the method leaves.
            using (var stream = new DisposableScope<Stream>())
            {
                string content = request.RequestXml.GetAttribute("Content");

                long length;

                if (MultiStream.IsStreamId(content))
                {
                    stream.Object = MultiStream.ExtractMultiStream(request, content);
                    length = stream.Object.Length;
                }
                else
                {
                    // Without Content, the size comes from the Size attribute. If that is missing
                    // too, int.Parse throws outside the try blocks below. With inline Content, the
                    // size is the decoded Base64 length, for example "QUJD" decodes to 3 bytes.
                    length = content == null ? int.Parse(request.RequestXml.GetAttribute("Size")) : Convert.FromBase64String(content).Length;
                }

                if (file.IsAddNewFile)
                {
                    // Проверка на максимальный размер файла
                    CheckFileSize(length);

                    WriteRequest insertRequest = null;

                    try
                    {
                        IDictionary<string, object> attributeValues = new Dictionary<string, object>();
                        attributeValues.Add("OrdNum", file.ordNum);
                        attributeValues.Add("FileNumber", file.NumberNewFile);
                        attributeValues.Add("VerN", file.NumberNewVersion);
                        attributeValues.Add("SubVerN", file.NumberNewVersionOnCD);

                        string statusFile = request.RequestXml.GetAttribute("StatusFile");

                        if (statusFile != null)
                        {
                            // statusFile changes only when the attribute is present; otherwise the
                            // value already in `file` is written.
                            file.statusFile = CommonUtils.ConvertTo<int>(statusFile);
                        }

                        attributeValues.Add("StatusFile", file.statusFile);
                        attributeValues.Add("Size", length);
                        // присвоить тип
                        string fileType = request.RequestXml.GetAttribute("FileType");

                        // FileTypeID serves as the fallback attribute name. typeOfFile changes
                        // only when one of the two is non-empty, but the raw string, even if null,
                        // is what goes into the attribute values.
                        if (string.IsNullOrEmpty(fileType))
                        {
                            fileType = request.RequestXml.GetAttribute("FileTypeID");
                        }

                        if (!string.IsNullOrEmpty(fileType))
                        {
                            file.typeOfFile = CommonUtils.ConvertTo<long>(fileType);
                        }

                        attributeValues.Add("FileType", fileType);

                        attributeValues.Add("CreatorRef", file.creatorID);

                        XmlReader reader = MultiStream.AdjustXmlReader(request, stream.Object, attributeValues);

                        insertRequest = new WriteRequest(Container, reader, this, attributeValues);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Ошибка при трансляции запроса :", ex);
                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                        log.Debug("Метод CreateNewObject, выход");
                        throw new ProcessingException("Ошибка при трансляции запроса", ex, log);
                    }
                    // Set before the insert so the error log below shows the action's key if
                    // Execute fails.
                    file.ServerID = Action.ObjectID;

                    try
                    {
                        // The key returned by the insert replaces the action's key and is reported
                        // as the processor's save ID.
                        file.ServerID = insertRequest.Execute(request, transaction);
                        ProcessSaveObjectResult.SetID(file.ServerID);
                        Action.SetObjectID(file.ServerID.ToString());
                    }
                    catch (Exception)
                    {
                        log.ErrorFormat("CreateNewObject,537: ошибка при сохранении файла. file.DocumentID={0}, file.ServerID={1}", this.file.DocumentID, this.file.ServerID);
                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                        log.Debug("Метод CreateNewObject, выход");
                        throw;
                    }

                    CopyRightsOnFile(transaction);

                    log.InfoFormat("CreateNewObject,548: Создан файл {0}", (long) file.ServerID);
                }
                else
                {
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    log.Debug("Метод CreateNewObject, выход");
                    throw new ProcessingException("Ошибка: объект должен быть файлом", log);
                }
            }
            log.Debug("Метод CreateNewObject, выход");
        }

        /// <summary>
        /// Asks the data manager to create rights on the new file for this document and session,
        /// within the transaction. The keys are cast to decimal. A false result is only logged and
        /// does not stop the create.
        /// </summary>
        protected virtual void CopyRightsOnFile(ITransactionEntry transaction)
        {
            // Назначаем права на файл
            var fileId = (long)file.ServerID;
            var docId = file.DocumentID;
            var sessId = Request.User.SessionID;

            log.DebugFormat("CopyRightsOnFile: fileID {0}, docID {1}", fileId, docId);
            
            bool result =
                Container.DataManager.CreateRightsOnFile(
                    (decimal)docId,
                    (decimal)sessId,
                    (decimal)fileId, transaction);

            if (result)
            {
                log.Debug("Права успешно назначены");
            }
            else
            {
                log.Error("Не удалось выдать права");
            }
        }

        /// <summary>
        /// Stores the highest SubVerN among the document's files in NumberCurrentVersionOnCD. It is
        /// the same query as GetSubVersionNumber. A failed query sets 0, and an empty result leaves
        /// the earlier value.
        /// </summary>
        protected virtual void CalculateCurrentVersionOnCD()
        {
            log.Debug("Метод CalculateCurrentVersionOnCD, вход");
            //2. Формируем запрос на выборку максимального номера версии
            var typeName = "DOCUMENTFILE";
            IServerEntity fileVersionNumberEnt = this.Action.Entity.Repository.GetEntity(typeName);
            var readQuery = new ReadQuery(fileVersionNumberEnt);

            IServerAttribute attributeFileNumber = fileVersionNumberEnt.GetAttribute("SubVerN");
            readQuery.AddAttribute(attributeFileNumber, SortModes.None, true);

            IServerAttribute attributeDocId = fileVersionNumberEnt.GetAttribute("DocumentID");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, attributeDocId, file.DocumentID);

            readQuery.AddConstraint(constraint);

            DataTable table = null;

            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
            }
            catch (Exception ex)
            {
                log.Debug("Метод Process, При попытке поиска всех файлов документа произошло исключение - .Исключение:", ex);
                table = null;

                file.NumberCurrentVersionOnCD = 0;
            }

            if (table != null)
            {
                if (table.Rows.Count != 0)
                {
                    //3. Поиск максимального номера версии redmine#4462
                    int maxNumber = 0;
                    int currentNumber = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        currentNumber = int.Parse(row["SubVerN"].ToString());
                        maxNumber = currentNumber > maxNumber ? currentNumber : maxNumber;
                    }
                    file.NumberCurrentVersionOnCD = maxNumber;
                }
            }
            log.Debug("Метод CalculateCurrentVersionOnCD, выход");
        }

        // LD-4037
        protected bool CreateObject(RequestInfo request)
        {
            // Creates the file. It refuses archived or deleted documents, then runs the number
            // calculations and writes in one transaction, so that an exception rolls all of them
            // back and rethrows. The failures of the number calculations roll back, set Invalid
            // and return false. On success the result is set to Success with the new file's ID.
            log.Debug("Метод CreateObject, вход");
            file.IsAddNewFile = IsFile();
            // GetDocumentState returns 0 when the document row is missing, and that case goes to
            // the default branch.
            long documentState = GetDocumentState(file.DocumentID);

            // Проблема неопределенного состояния может возникать, когда
            // 1) cоздан документ
            // 2) в него добавляется файл
            // 3) переходим в 1.5 ПО (Писать в нее не удается из-за блокировки файла)
            // 4) блокировка снимается по таймауту неудачной попытки
            // 5) в итоге файл НЕ добавляется, документ помечается как "неопределенное состояние"
            // Поэтому проверяем операции над объектами только если документ был в "известном" состоянии (!=0)
            switch (documentState)
            {
                case (long)DocumentStates.MovedToArchive:
                    log.ErrorFormat("У документа ИД={0} невозможно удалить файл: документ был перемешен в архив.", file.DocumentID);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    throw new OperationDeniedException(log, "У документа ИД={0} невозможно удалить файл: документ был перемешен в архив.", file.DocumentID) 
                    {
                        Reason = OperationDeniedReason.DocumentMovedToArchive.ToString(),
                    };

                // Удаленные документы в состоянии "неопределенного состояния" (DocumentStates.Uncertain = 0) подлежат восстановлению
                case (long)DocumentStates.Deleted:
                    log.ErrorFormat("У документа ИД={0} невозможно удалить файл: документ был логически удален.", file.DocumentID);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    throw new OperationDeniedException(log, "У документа ИД={0} невозможно удалить файл: документ был логически удален.", file.DocumentID) 
                    {
                        Reason = OperationDeniedReason.DocumentDeleted.ToString(),
                    };

                default:
                    break;
            }

            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                // Stored on the processor so that code sharing this processor can use the same
                // transaction.
                Transaction = transaction;

                // For a VERSION entity, the replacement ID is looked up from the parent's saved ID
                // rather than from this action's ObjectID.
                if (Action.Entity.Name != "VERSION")
                {
                    if (Action.ObjectID != null)
                    {
                        this.SetActualFileID((Guid) Action.ObjectID, transaction);
                    }
                }
                else
                {
                    this.SetActualFileID((Guid)((ParentProcessor as WritingProcessor).ProcessSaveObjectResult.ID), transaction);
                }

                // && stops at the first false, so CalculateNumberNewFile runs only after
                // CalculateNumberCurrentFile succeeds.
                if (!(CalculateNumberCurrentFile() && CalculateNumberNewFile()))
                {
                    log.Error("не удалось вычислить номер файла");
                    Container.DataManager.RollbackTransaction(transaction);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    log.Debug("Метод CreateObject, выход");
                    return false;
                }

                if (!(CalculateCurrentVersion() && CalculateNewVersion()))
                {
                    log.Error("не удалось вычислить версию файла");
                    Container.DataManager.RollbackTransaction(transaction);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    log.Debug("Метод CreateObject, выход");
                    return false;
                }

                try
                {
                    // The order matters. LockSession must be set before CreateVersionNumberRecord
                    // writes it, the current sub-version must be read before the new one is
                    // derived, and NumberNewFile, NumberNewVersion and NumberNewVersionOnCD must
                    // all exist before the version record and the file row are written.
                    CalculateLockSession();
                    LockFile(transaction);
                    CalculateCurrentVersionOnCD();
                    CalculateNewVersionOnCD();
                    WritoToLDVersionNumber(transaction);
                    CreateNewObject(request, transaction);
                    CreateOperations(request, transaction, file.ServerID);

                    // Clears LocSessionID before the commit, so the committed record carries no
                    // session. Any failure up to the commit rolls back everything written above.
                    UnLockFile(transaction);
                    Container.DataManager.CommitTransaction(transaction);
                }
                catch (Exception)
                {
                    log.ErrorFormat("CreateObject,753: при добавлении файла возникло исключение. file.DocumentID {0}, file.ServerID {1}", this.file.DocumentID, this.file.ServerID);
                    Container.DataManager.RollbackTransaction(transaction);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                    log.Debug("Метод CreateObject, выход");
                    throw;
                }
            }

            ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
            ProcessSaveObjectResult.SetID(file.ServerID);
            log.Debug("Метод CreateObject, выход");
            return true;
        }

        /// <summary>
        /// Records an operation on the new file when operationID is present and differs from
        /// GuidHelper.GetGuid(0). Key, timestamps, state, member, user and session take their
        /// creation expressions, while the type and object come from the request. The optional
        /// operationESign and objectESign attributes are Base64-decoded into OPERATIONESIGN and
        /// OBJECTESIGN rows linked to the new operation. Every failure is logged and rethrown,
        /// which rolls back CreateObject.
        /// </summary>
        protected void CreateOperations(RequestInfo request, ITransactionEntry transaction, CompoundKey fileID)
        {
            XmlReader reader = request.RequestXml;

            string strOperationID = reader.GetAttribute("operationID");

            if (strOperationID == null || GuidHelper.GetGuid(strOperationID) == GuidHelper.GetGuid(0))
            {
                return;
            }

            Guid operID = GuidHelper.GetGuid(strOperationID);

            string operESign = reader.GetAttribute("operationESign");

            CompoundKey objID = fileID;

            string objectESign = reader.GetAttribute("objectESign");

            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

            IServerEntity serverEnt = repository.GetEntity("OPERATION");
            var writeQuery = new WriteQuery(serverEnt);

            IServerAttribute attr = serverEnt.SingleDatabaseKey;
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);
            attr = serverEnt.GetAttribute("StartDateTime");
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);
            attr = serverEnt.GetAttribute("OPERATIONSTATE");
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);
            attr = serverEnt.GetAttribute("ExecDateTime");
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);
            attr = serverEnt.GetAttribute("MEMBER");
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);
            attr = serverEnt.GetAttribute("USER");
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);
            attr = serverEnt.GetAttribute("SessionID");
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            attr = serverEnt.GetAttribute("OPERATIONTYPE");
            writeQuery.AddAttribute(attr, GuidHelper.GetSQLString(operID));

            attr = serverEnt.GetAttribute("OBJECT");
            writeQuery.AddAttribute(attr, GuidHelper.GetSQLString(objID));

            attr = serverEnt.GetAttribute("VersionESign");
            // This fixed VersionESign value is written on every operation created here.
            writeQuery.AddAttribute(attr, 65539.ToString());

            Guid opeID;

            try
            {
                string failureReason;
                bool result = SimpleDataLoader.CreateData(
                    Container.DataManager, writeQuery, transaction, serverEnt.SingleDatabaseKey.Name, request.User, out failureReason);

                if (!result)
                {
                    throw new ProcessingException("Ошибка при создании операции", log);
                }

                // On success this out string holds the new operation's key, which is parsed into a
                // Guid. An empty Guid counts as a failure.
                opeID = GuidHelper.GetGuid(failureReason);

                if (opeID == Guid.Empty)
                {
                    throw new ProcessingException("Не получен идентификатор операции", log);
                }
            }
            catch (Exception ex)
            {
                log.Error("Не удалось создать операцию ", ex);
                throw;
            }

            if (operESign != null)
            {
                serverEnt = repository.GetEntity("OPERATIONESIGN");

                writeQuery = new WriteQuery(serverEnt);

                attr = serverEnt.GetAttribute("Operation");
                writeQuery.AddAttribute(attr, GuidHelper.GetSQLString(opeID));

                attr = serverEnt.GetAttribute("Sign");
                writeQuery.AddAttribute(attr, Convert.FromBase64String(operESign));

                attr = serverEnt.GetAttribute("SignState");
                writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

                try
                {
                    // This CreateData overload reports success as a bool, while the OBJECTESIGN
                    // insert below gets a count where 0 or less means failure.
                    if (!SimpleDataLoader.CreateData(Container.DataManager, writeQuery, transaction))
                    {
                        throw new ProcessingException("Ошибка при сохранении подписи операции", log);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Не удалось создать подпись операции ", ex);
                    throw;
                }
            }

            if (objectESign != null)
            {
                serverEnt = repository.GetEntity("OBJECTESIGN");

                writeQuery = new WriteQuery(serverEnt);

                attr = serverEnt.GetAttribute("Object");
                writeQuery.AddAttribute(attr, GuidHelper.GetSQLString(objID));

                attr = serverEnt.GetAttribute("Operation");
                writeQuery.AddAttribute(attr, GuidHelper.GetSQLString(opeID));

                attr = serverEnt.GetAttribute("PhysicalUserID");
                writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

                attr = serverEnt.GetAttribute("Sign");
                writeQuery.AddAttribute(attr, Convert.FromBase64String(objectESign));

                attr = serverEnt.GetAttribute("SignState");
                writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

                attr = serverEnt.GetAttribute("SignDate");
                // The signing date is the server's local clock at the moment of the insert.
                writeQuery.AddAttribute(attr, DateTime.Now);

                try
                {
                    if (SimpleDataLoader.CreateData(Container.DataManager, writeQuery, transaction, request.User) <= 0)
                    {
                        throw new ProcessingException("Ошибка при сохранении подписи файла", log);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Не удалось создать экземпляр объекта-подписи ", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Compares the sub-action name exactly and case-sensitively with "CREATE". A null name
        /// gives false.
        /// </summary>
        protected bool IsCreateAction()
        {
            log.Debug("Метод IsCreateAction, вход");

            if (Action.SubActionName != null && Action.SubActionName == "CREATE")
            {
                log.Debug("Метод IsCreateAction, выход");
                return true;
            }

            log.Debug("Метод IsCreateAction, выход");
            return false;
        }

        /// <summary>
        /// Same exact, case-sensitive match as IsCreateAction, against "UPDATE".
        /// </summary>
        protected bool IsUpdateAction()
        {
            log.Debug("Метод IsUpdateAction, вход");

            if (Action.SubActionName != null && Action.SubActionName == "UPDATE")
            {
                log.Debug("Метод IsUpdateAction, выход");
                return true;
            }

            log.Debug("Метод IsUpdateAction, выход");
            return false;
        }

        /// <summary>
        /// Always succeeds. The new version is one above the current one, for example 0 gives 1.
        /// </summary>
        protected bool CalculateNewVersion()
        {
            log.Debug("Метод CalculateNewVersion, вход");
            file.NumberNewVersion = file.NumberCurrentVersion + 1;
            log.Debug("Метод CalculateNewVersion, выход");
            return true;
        }

        /// <summary>
        /// Sets LocSessionID to an empty string on the record for this document and new file
        /// number, inside the transaction, then clears FileIsLockedbyUs. On failure it throws
        /// without setting Invalid, and CreateObject's catch sets it.
        /// </summary>
        protected void UnLockFile(ITransactionEntry transaction)
        {
            log.Debug("Метод UnLockFile, вход");
            var typeName = "FILEVERSIONNUMBER";

            IServerEntity serverEnt = this.Action.Entity.Repository.GetEntity(typeName);

            // Создаем запрос
            file.wrQuery = new WriteQuery(serverEnt);
            IServerAttribute attribute = serverEnt.GetAttribute("LocSessionID");
            file.wrQuery.AddAttribute(attribute, SortModes.None, true, "");

            GroupConstraint gr = new GroupConstraint(ConstraintGroups.And);

            IServerAttribute attributeDocId = serverEnt.GetAttribute("DocumentID");
            var constraintDocId = new AttributeConstraint(ConstraintOperations.Equal, attributeDocId, file.DocumentID);

            gr.AddSubConstraint(constraintDocId);
            IServerAttribute attributeFileNumber = serverEnt.GetAttribute("FileNumber");
            var constraintFileNumber = new AttributeConstraint(ConstraintOperations.Equal, attributeFileNumber, file.NumberNewFile);

            gr.AddSubConstraint(constraintFileNumber);

            file.wrQuery.AddConstraint(gr);

            // запускаем выполнение запроса

            try
            {
                file.result = SimpleDataLoader.UpdateData(Container.DataManager, file.wrQuery, transaction);
            }
            catch (Exception ex)
            {
                log.Error("UnLockFile: ", ex);
                file.result = false;
            }

            if (file.result == false)
            {
                log.Debug("Метод UnLockFile, выход");
                throw new ProcessingException("Ошибка при обработке запроса на запись", log);
            }
            file.FileIsLockedbyUs = false;
            log.Debug("Метод UnLockFile, выход");
        }

        /// <summary>
        /// Reloads the session ID from the parent processor's user. Any exception is logged and
        /// LockSession keeps the value from the constructor. Always returns true.
        /// </summary>
        protected bool CalculateLockSession()
        {
            log.Debug("Метод CalculateLockSession, вход");
            try
            {
                file.LockSession = (ParentProcessor as WritingProcessor).Request.User.SessionID;
            }
            catch
            {
                log.Error("Не удается получить номер сессии,которая будет блокировать файл ");
            }
            log.Debug("Метод CalculateLockSession, выход");
            return true;
        }

        // LD-4180
        protected override bool CopyCutObject(RequestInfo request)
        {
            // Copies or moves files into the document saved by the parent processor. Work happens
            // only when parentObjectType is neither VERSION nor DOCUMENTFILE. In that case
            // parentObjectID is used as a document ID, its files and bodies are read, and each one
            // is re-added through AddFileToDocumentRequest. A cut also issues DeleteFileRequest
            // for the source. The first failing file logs and returns false; other parent types
            // return true without doing anything.
            file.IsAddNewFile = IsFile();

            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                Transaction = transaction;

                string parentObjectType = request.RequestXml.GetAttribute("parentObjectType");
                string parentObjectId = request.RequestXml.GetAttribute("parentObjectID");

                //копировать/вырезать можно только файлы и версии
                if (parentObjectType != "VERSION" && parentObjectType != "DOCUMENTFILE")
                {

                    string typeName = "DOCUMENTFILE";
                    IServerEntity ent = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(typeName);
                    var readQuery = new ReadQuery(ent);

                    readQuery.AddAttribute("DocumentID");
                    readQuery.AddAttribute("Name");
                    readQuery.AddAttribute("FileTypeID");
                    readQuery.AddAttribute("ID");

                    IServerAttribute attributParentObjectId = ent.GetAttribute("DocumentID");
                    var constraint = new AttributeConstraint(ConstraintOperations.Equal, attributParentObjectId, parentObjectId);

                    readQuery.AddConstraint(constraint);


                    DataTable table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;

                    // Body rows come back keyed by the same IDs as the file rows, which lets the
                    // loop below match them.
                    DataTable filebodyTable = GetFileBody(table, request);
                    // The target is the document saved by the parent processor, cast to int for
                    // the business requests.
                    int parentID = (int)(ParentProcessor as IWritingProcessor).ProcessSaveObjectResult.ID;

                    foreach (DataRow row in filebodyTable.Rows)
                    {
                        try
                        {
                            // The body row's ID is converted to an integer to build the DataTable
                            // filter "ID = n", which finds the matching file row for its type and
                            // name.
                            DataRow[] rows = table.Select("ID = " + GuidHelper.ConvertToInt(GuidHelper.GetGuid(row["ID"])));
                            if (rows.Length != 0)
                            {
                                //Добавление
                                var fileRequest = new AddFileToDocumentRequest(Container, request.User, parentID, Convert.ToInt32(rows[0]["FileTypeID"]), rows[0]["Name"].ToString(), row["Content"] as byte[]);
                                IRequestExtender.Execute(fileRequest, this);

                                //Перемещение (для копирования это не нужно)
                                if (IsCutAction())

                                {
                                    var deleteFileRequest = new BusinessRequest.DeleteFileRequest(Container, request.User, GuidHelper.ConvertToInt(GuidHelper.GetGuid(row["ID"])));
                                    IRequestExtender.Execute(deleteFileRequest, this);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("При обработке запроса AddFileToDocument возникли ошибки.", ex);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads all non-primary-key attributes of VERSIONBODY for the IDs of the given file rows,
        /// joined into one OR constraint. Example: rows with IDs 7 and 9 produce ID = 7 OR ID = 9.
        /// The read runs under the request's user.
        /// </summary>
        public DataTable GetFileBody(DataTable table, RequestInfo request)
        {
            var typeName = "VERSIONBODY";

            IServerEntity ent = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(typeName);

            var readQuery = new ReadQuery(ent);

            foreach (IServerAttribute attr in ent.AllServerAttributes)
            {
                if (!attr.DatabasePrimaryKey)
                {
                    readQuery.AddAttribute(attr);
                }
            }
            IServerAttribute attributePk = ent.GetAttribute("ID");
            var groupConstraint = new GroupConstraint(ConstraintGroups.Or);

            foreach (DataRow row in table.Rows)
            {
                var constraint = new AttributeConstraint(ConstraintOperations.Equal, attributePk, row["ID"]);

                groupConstraint.AddSubConstraint(constraint);
            }

            readQuery.AddConstraint(groupConstraint);

            DataTable versionBodyTable = SimpleDataLoader.GetData(Container.DataManager, readQuery, request.User).DataTable;

            return versionBodyTable;
        }

        // LD-5580
        protected long GetDocumentState(long documentID)
        {
            // Reads the State of the OBJECT row whose ID equals documentID. When no data or no row
            // comes back, it returns 0.
            var typeName = "OBJECT";

            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(typeName);
            var readQuery = new ReadQuery(entity);

            IServerAttribute objectIdentifier = entity.GetAttribute("ID");
            IConstraint idConstraint = new AttributeConstraint(ConstraintOperations.Equal, objectIdentifier, documentID, false, true);
            readQuery.AddConstraint(idConstraint);

            IServerAttribute attributState = entity.GetAttribute("State");
            readQuery.AddAttribute(attributState);

            var result = SimpleDataLoader.GetData(Container.DataManager, readQuery);

            var data = result.Data;

            long documentState = 0;

            if (data != null && data.Tables[0].Rows.Count > 0)
            {
                documentState = data.Tables[0].Rows[0].AsLong("State");
            }

            return documentState;
        }

        // LD-4427 Проверка на максимальный размер файла
        protected void CheckFileSize(long length)
        {
            // OPTION - имя сущности с "глобальными настройками/опциями"
            var entityName = "OPTION";

            // Reads the MaxFileSize option, which is in kilobytes, and rejects larger files by
            // marking the result Invalid and throwing. Example: a value of 1024 gives a limit of
            // 1,048,576 bytes, so 2,000,000 bytes throws. A missing, zero or negative value means
            // no limit.
            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

            IServerAttribute attributeName = entity.GetAttribute("Name");
            AttributeConstraint constraint = AttributeConstraint.Equal(attributeName, "MaxFileSize");

            var readQuery = new ReadQuery(entity, constraint);

            // Получаем atribute по имени из entity
            IServerAttribute attributeValue = entity.GetAttribute("Value");
            readQuery.AddAttribute(attributeValue);

            // Получаем запись Value объекта Option у которого параметр Name = "MaxFileSize"
            object maxFileSize = SimpleDataLoader.GetData(Container.DataManager, readQuery).Item("Value");

            // 0 - нет ограничения по размеру, либо какие-то крайности с минусом. Или даже "не число"
            long maxFileSizeInt = maxFileSize == null ? 0 : CommonUtils.ConvertToLong(maxFileSize);
            if (maxFileSizeInt > 0 && length > maxFileSizeInt * 1024)
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Invalid);
                string message = "Невозможно добавить файл, так как его размер больше максимально допустимого ({0} КБ)";
                log.DebugFormat(message, maxFileSizeInt);
                throw new ProcessingException(log, message, maxFileSizeInt);
            }
        }

        
        /// <summary>
        /// Used by the ProcessorActivator attribute on the class to create processors. It ignores
        /// the requested type and always builds a WriteDocFileProcessor for the given parent.
        /// </summary>
        private class Activator : IProcessorActivator
        {
            IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
            {
                return new WriteDocFileProcessor(parent);
            }
        }
    }
}
