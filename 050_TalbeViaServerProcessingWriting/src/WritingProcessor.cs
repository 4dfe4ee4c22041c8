/*
 * Executes a write request as a tree of processors. A root processor reads the object key and
 * entity name from the request XML, and then each processor locks its object through the lock
 * service, opens a transaction and walks the XML beneath its element. Elements naming a relation
 * open that relation, and each object element below gets a child processor created through the
 * processor manager, which repeats the same steps for its own subtree. Each processor keeps an
 * ActionInfo for its object and a SaveObjectResult, which it registers in its parent's result
 * lists, and it shares the parent's list of additional actions. Ordinary writes go through
 * WriteRequest, with record locking for UPDATE, while LINK and UNLINK write or delete rows of a
 * many-to-many link entity directly. Only the root hands the final result to the request's data
 * receiver, on success and on failure alike.
 */
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.Locking;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using Child = TalbeVia.Server.Repository.Child;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;
using Many2ManyChild = TalbeVia.Server.Repository.Many2ManyChild;
using One2ManyChild = TalbeVia.Server.Repository.One2ManyChild;

namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// Процессор запросов на запись
    /// </summary>
    class WritingProcessor : IWritingProcessor
    {
        /// <summary>
        /// One logger for all instances, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Properties

        /// <summary>
        /// Результат выполнения запроса
        /// </summary>
        public SaveObjectResult ProcessSaveObjectResult { get; set; } // ($rev 8630)

        /// <summary>
        /// Процессор, породивший текущий дочерний процессор.
        /// </summary>
        public IProcessor ParentProcessor { get { return parentProcessor; } }

        /// <summary>
        /// Менеджер процессоров
        /// </summary>
        public IObjectContainer Container
        {
            // Container and businessLogic are one storage slot. CreateProcessor hands this same
            // container to every child it creates, so the whole tree uses one data manager and one
            // processor manager.
            get { return businessLogic; }
            set { businessLogic = value; }
        }

        /// <summary>
        /// Used only when calling LockingProcessor in Process. ProcessRequest opens its own
        /// transaction from the data manager and does not use this property.
        /// </summary>
        public ITransactionEntry Transaction
        {
            get;
            set;
        }

        /// <summary>
        /// Backed by requestData, which Process also overwrites with the request it is handling.
        /// </summary>
        public RequestInfo Request // ($rev 8627)
        {
            get { return requestData; }
            set { requestData = value; }
        }

        /// <summary>
        /// This must be assigned before ProcessRequest runs, because ProcessRequest reads
        /// Action.Entity.Repository first. For a root processor the value is then replaced with one
        /// built from the request XML.
        /// </summary>
        public ActionInfo Action
        {
            get { return action; }
            set { action = value; }
        }

        public IList<Action> AdditionalActions {
            // The list is created lazily here, but the constructor replaces it with the parent's
            // list. As a result, only a processor without a parent ever creates a new list, and
            // every processor of one tree appends to that same list.
            get { return _additionalActions ?? ( _additionalActions = new List<Action>() ); } 
            private set { _additionalActions = value; } 
        }

        #endregion Properties

        /// <summary>
        /// KeepLock (3.0.2.2750)
        /// </summary>
        protected bool isKeepLockEnable;

        /// <summary>
        /// Конструктор для создания основного процессора
        /// </summary>
        /// <param name="parentProcessor">
        /// Родительский процессор
        /// </param>
        /// 
        public WritingProcessor(IProcessor parentProcessor)
        {
            log.Debug("Конструктор, вход");
            this.parentProcessor = parentProcessor;
            // The result starts with an empty ID and Undefined. For a child, CreateProcessor
            // overwrites the ID, and ProcessRequest turns a still-Undefined result into Success.
            ProcessSaveObjectResult = new SaveObjectResult(Guid.Empty, SaveObjectResult.SaveResults.Undefined);

            if (parentProcessor != null)
            {
                // The list is shared by reference, so actions added by any descendant are visible
                // through every processor of the same tree.
                AdditionalActions = parentProcessor.AdditionalActions;
            }
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Обработка запроса
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual void ProcessRequest(RequestInfo request)
        {
            log.Debug("Метод ProcessRequest, вход");
            // This is why Action must already be set on entry, even for a root processor whose
            // Action is rebuilt below.
            IServerRepository repository = Action.Entity.Repository;

            // Only a root processor parses its own header. A child processor gets its Action
            // ready-made from CreateProcessor, and its reader already stands on the child's
            // element.
            if (ParentProcessor == null)
            {
                //Заносим в Action информацию о запросе.
                string entityName = request.RequestXml.Name;
                string objectId = request.RequestXml.GetAttribute("objectID");
                // The objectID attribute is required on the root element. Without it the request
                // fails before any lock or transaction is taken.
                if (objectId == null)
                {
                    log.Error("Не удалось прочитать идентификатор объекта!");
                    log.Debug("Метод ProcessRequest(RequestInfo), выход");
                    throw new ProcessingException("Не удалось прочитать идентификатор объекта!", log);
                }

                // KeepLock (3.0.2.2750) begin
                isKeepLockEnable = request.RequestXml.GetAttribute("keepLock") != null;
                // KeepLock (3.0.2.2750) end

                if (!CommonUtils.MoveToNextElement(request.RequestXml))
                {
                    log.Error("Не удалось найти элемент с описанием объекта");
                    log.Debug("Метод ProcessRequest(RequestInfo), выход");
                    throw new ProcessingException("Не удалось найти элемент с описанием объекта!", log);
                }

                // #3322  убрана обертка а виде READ/UPDATE
                if (request.RequestXml.Name == "READ" || request.RequestXml.Name == "UPDATE")
                {
                    // A READ or UPDATE wrapper is passed over with one more move, so the element
                    // after it is taken as the element that names the entity.
                    CommonUtils.MoveToNextElement(request.RequestXml);
                }

                // For example, a root element DOC with objectID K followed by an UPDATE wrapper
                // and then an INVOICE element yields an ActionInfo whose first argument is "DOC".
                // That argument is what CreateProcessor later passes on as MainActionName, and the
                // entity is INVOICE from the repository.
                string actionEntityName = request.RequestXml.Name;

                action = new ActionInfo(entityName, repository.GetEntity(actionEntityName), CompoundKey.Parse(objectId));

                // The result ID starts as the client's key. Process may later replace it with the
                // key returned by WriteRequest.Execute.
                ProcessSaveObjectResult.SetID(GuidHelper.GetGuid(objectId));
            }

            // DefineLockType gives None for a non-lockable entity. LockIfFirst is still called,
            // and the handle it returns is disposed when the using block ends, whatever the
            // outcome.
            LockType lockType = DefineLockType();
            ILockServiceClient lockManager = Container.DataManager.LockService;

            using (lockManager.LockIfFirst(this.Action.ObjectID, lockType))
            {
                try
                {
                    
                    // This processor's write and all nested child processors run inside this
                    // transaction. Complete is reached only when FindProcessor returns without
                    // throwing, so any exception leaves the transaction uncompleted at disposal.
                    using (var requestTransaction = Container.DataManager.CreateTransaction())
                    {
                        this.FindProcessor(request, repository);

                        // Undefined remains when Process was skipped, for example when an
                        // ancestor's sub-action is DELETE. Such a processor still reports Success.
                        if (this.ProcessSaveObjectResult.Result == SaveObjectResult.SaveResults.Undefined)
                        {
                            this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
                        }

                        requestTransaction.Complete();
                    }
                }
                catch (Common.Interfaces.Exceptions.LoggedException)
                {
                    // An exception that is already logged keeps its type and is rethrown after the
                    // result is marked UnknownFailure. Any other exception is wrapped in a
                    // ProcessingException that keeps the original as its inner exception.
                    log.ErrorFormat("ProcessRequest,LoggedException,220: Ошибка при выполнении действия `{0}` над объектом `{1}` {2}. rethrow", Action.MainActionName, Action.Entity, Action.ObjectID);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                    throw;
                }
                catch (Exception ex)
                {
                    log.Error("Не удалось закончить обработку запроса успешно, посылаем клиенту то, что успели обработать");
                    this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                    throw new ProcessingException("Запрос прошел с ошибками - вернем клиенту то, что выполнилось", ex, log);
                }
                finally
                {
                    // The root reports its result keyed by the action's object ID even after a
                    // failure, so the client receives whatever state was reached. Results of child
                    // processors travel inside this result, in the lists built by AddInResult.
                    if (ParentProcessor == null)
                    {
                        request.DataReceiver.TakeDataLight(
                            request.ID,
                            new Dictionary<CompoundKey, ILightData>
                        {
                            { Action.ObjectID, ProcessSaveObjectResult }
                        });
                    }
                    log.Debug("Метод ProcessRequest, выход");
                }
            }
        }

        /// <summary>
        /// Определяет тип блокировки в зависимости от типа действия, подтипа дейсвтия и принадлежности объекта.
        /// </summary>
        /// <returns></returns>
        private LockType DefineLockType()
        {
            // With a lockable entity, the presence of a sub-action decides which of the two
            // default lock rules applies.
            LockType result = LockType.None;
            if (Action.Entity.IsLockable)
            {
                // определяем тип блокировки для подтипа действия
                if (Action.SubActionName != null)
                {
                    result = this.GetDefaultLockTypeBySubAction();
                }
                //определяем блокировку для операции с объектом
                else
                {
                    result = this.GetDefaultLockTypeByAction();
                }

            }
            return result;
        }

        /// <summary>
        /// Находит процессор для обработки вложенного запроса
        /// </summary>
        /// <param name="request">
        /// Запрос
        /// </param>
        private void FindProcessor(RequestInfo request, IServerRepository repository) // ($rev 8627)
        {
            // First the processor chain is validated and this processor's own element is written.
            // Then the reader moves forward through the element's subtree. An element named after
            // a relation of this entity opens that relation; any other element is an object of the
            // open relation and is handed to a child processor. For example, ORDER containing
            // ITEMS containing two ITEM elements gives ITEMS as the relation and two child
            // processors created by this processor.
            log.Debug("Метод FindProcessor, вход");
            String queryEntityName = request.RequestXml.Name;
            IServerEntity queryEntity = repository.GetEntity(queryEntityName);

            // Check walks up the whole parent chain, so a mismatch at any level aborts the request
            // before anything is written.
            if (!Check(this, repository))
            {
                throw new ProcessingException("Некорректный запрос!!!", log);
            }

            // Process is skipped when any ancestor's sub-action is DELETE. The nested elements are
            // still walked, and child processors are still created for them.
            if (NoDel(this))
            {
                Process(request);
            }

            XmlRestrictedReader startReader = request.RequestXml as XmlRestrictedReader;
            // The reader is pinned to this element's depth for the walk, and the old value is
            // saved so it can be put back after the loop.
            int oldStartReaderFixedDepth = startReader.FixedDepth;
            startReader.FixedDepth = request.RequestXml.Depth;
            // chilfInRequest holds the relation opened most recently, and chilfInRequestProcessor
            // holds the processor that will create processors for its objects.
            IServerChild chilfInRequest = null;
            ChildSaveMode childMode = ChildSaveMode.Partial;
            IWritingProcessor chilfInRequestProcessor = null;

            try
            {
                while (startReader.Read())
                {
                    switch (startReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                IServerChild parentChild = queryEntity.GetChild(startReader.Name);
                                if (parentChild != null)
                                {
                                    chilfInRequest = parentChild;
                                    chilfInRequestProcessor = this;
                                    // With childMode equal to Full, matched case-insensitively,
                                    // the existing children of this relation are deleted before
                                    // the object elements that follow are processed. A missing
                                    // attribute makes TryParse fail, so nothing is deleted.
                                    if (Enum.TryParse(startReader.GetAttribute("childMode"), true, out childMode) && childMode == ChildSaveMode.Full)
                                    {
                                        ProcessRequestInFullChildMode(chilfInRequest);
                                    }
                                }
                                else
                                {
                                    // An object element with no relation element before it is
                                    // taken to belong to the relation this processor was created
                                    // through. That relation is looked up on the parent action's
                                    // entity.
                                    if (chilfInRequest == null)
                                    {
                                        if (Action.Child != null)
                                        {
                                            chilfInRequest = Action.ParentAction.Entity.GetChild(Action.Child.Name);
                                        }
                                        else
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }
                                    }

                                    if (chilfInRequestProcessor == null &&
                                        ParentProcessor != null && (ParentProcessor is IWritingProcessor))
                                    {
                                        // In that case the parent creates the child processor, so
                                        // the object becomes a sibling of this processor, not its
                                        // child.
                                        chilfInRequestProcessor = (IWritingProcessor)ParentProcessor;
                                    }

                                    if (chilfInRequestProcessor != null)
                                    {
                                        string chilfInRequestProcessorEntityName = chilfInRequestProcessor.Action.Entity.Name;
                                        if (chilfInRequestProcessorEntityName == null)
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }
                                        IServerEntity chilfInRequestProcessorEntity = repository.GetEntity(chilfInRequestProcessorEntityName);

                                        if (chilfInRequestProcessorEntity == null)
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }
                                        if (chilfInRequest == null)
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }

                                        string requestEntityName = startReader.Name;
                                        IServerEntity requestEntity = repository.GetEntity(requestEntityName);
                                        if (requestEntity == null)
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }

                                        IList<IEntity> chilfInRequestEntityChilds = repository.GetChilds(chilfInRequest.Entity);
                                        // The element's entity must be among the entities that
                                        // repository.GetChilds returns for the relation's entity,
                                        // or be that entity itself. Otherwise the request is
                                        // rejected.
                                        if (!chilfInRequestEntityChilds.Contains(requestEntity) && chilfInRequest.Entity.Name != startReader.Name)
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }
                                    }
                                    else
                                    {
                                        string queryEntityName_ = startReader.Name;
                                        IServerEntity queryEntity_ = repository.GetEntity(queryEntityName_);
                                        if (queryEntity_ == null)
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }
                                    }

                                    int oldFixedDepth = startReader.FixedDepth;
                                    // The reader is shared with the child processor through the
                                    // new RequestInfo. Its depth is pinned to the object element
                                    // while the child runs, then restored so this loop continues
                                    // with the next element.
                                    startReader.FixedDepth = startReader.Depth;
                                    try
                                    {
                                        // A false result comes from a LINK or UNLINK aimed at a
                                        // relation that is not many-to-many, or from a link row
                                        // that could not be created.
                                        if (!chilfInRequestProcessor.CreateChildProcessor(new RequestInfo(request, startReader), chilfInRequest, repository))
                                        {
                                            throw new ProcessingException("Некорректный запрос.", log);
                                        }
                                    }
                                    catch (Common.Interfaces.Exceptions.LoggedException)
                                    {
                                        // Already-logged exceptions are rethrown unchanged.
                                        // Anything else is wrapped in a new ProcessingException.
                                        log.ErrorFormat("FindProcessor,LoggedException,365: queryEntity `{0}`. rethrow", queryEntity);
                                        throw;
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ProcessingException("Некорректный запрос.", ex, log);
                                    }
                                    startReader.FixedDepth = oldFixedDepth;
                                } /* if (parentChild != null) */
                                break;
                            }
                    } /* switch */
                }
            }
            catch (Common.Interfaces.Exceptions.LoggedException)
            {
                log.ErrorFormat("FindProcessor,LoggedException,383: queryEntity `{0}`. rethrow", queryEntity);
                throw;
            }
            catch (Exception ex)
            {
                // Errors raised while reading the XML itself are wrapped here. Because of this, a
                // malformed subtree also surfaces as an incorrect request.
                log.Error("Ошибка при чтении запроса", ex);
                log.Debug("FindProcessor, выход");
                throw new ProcessingException("Некорректный запрос.", ex, log);
            }
            // This restore runs only on normal exit. On every error path above the method throws
            // first.
            startReader.FixedDepth = oldStartReaderFixedDepth;
            log.Debug("Метод FindProcessor, выход");
        }

        /// <summary>
        /// For a one-to-many relation, all rows of the child entity whose owner reference equals
        /// this object's result ID are deleted. A relation without an owner reference is left as it
        /// is. For many-to-many, only the link rows are deleted and the child objects stay. Other
        /// kinds of relation are not touched.
        /// </summary>
        private void ProcessRequestInFullChildMode(IServerChild parentChild)
        {
            DeleteQuery deleteQuery;
            One2ManyChild one2ManyChild = (parentChild as One2ManyChild);
            if (one2ManyChild != null)
            {
                IServerReferenceAttribute parentIdAtr = one2ManyChild.OwnerReference;
                if (parentIdAtr == null)
                {
                    return;
                }
                deleteQuery = new DeleteQuery(parentChild.Entity, null);
                deleteQuery.AddAttribute(parentIdAtr, ProcessSaveObjectResult.ID);
                // One query removes all the old children. If the owner had three items, all three
                // go in a single DeleteData call.
                SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, null);
            }
            else
            {
                Many2ManyChild many2ManyChild = (parentChild as Many2ManyChild);
                if (many2ManyChild != null)
                {
                    //child lists
                    ReadQuery readChildListQuery = new ReadQuery(parentChild, parentChild.Entity, null);
                    // The read selects the child objects currently linked to this action's object,
                    // restricted by the relation's own constraint.
                    SetChildRelation(Action.Entity, many2ManyChild, readChildListQuery);

                    readChildListQuery.AddAttribute(((Child)many2ManyChild).Entity.SingleModelKey);

                    var dsObjects = SimpleDataLoader.GetData(Container.DataManager, readChildListQuery);
                    DataTable child_list = dsObjects.DataTable;
                    List<object> childObjectIdCollection = new List<object>();
                    foreach (DataRow key in child_list.Rows)
                    {
                        // Key values are collected first and deleted afterwards, so the loop below
                        // does not delete while iterating the read result.
                        childObjectIdCollection.Add(key[((Child)many2ManyChild).Entity.SingleModelKey.Name]);
                    }
                    foreach (object childObjectId in childObjectIdCollection)
                    {
                        // Each linked child gives one delete on the link entity, matching
                        // ParentRef to this action's key and ToRef to the child. Five linked
                        // children mean five delete queries.
                        deleteQuery = new DeleteQuery(many2ManyChild.LinkEntity, TalbeVia.Repository.Constraint.EmptyConstraint);
                        deleteQuery.AddAttribute(many2ManyChild.ParentRef, Action.ObjectID);
                        deleteQuery.AddAttribute(many2ManyChild.ToRef, childObjectId);
                        SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, null);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the relation's own constraint, if any. Then it adds an in-query constraint that
        /// ties the child entity's key to the ToRef column of the link entity, limited to link rows
        /// whose ParentRef equals the current action's key.
        /// </summary>
        private void SetChildRelation(IEntity parentEntity, IMany2ManyChild childRelation, ReadQuery query)
        {
            if (childRelation.Constraint != null)
            {
                // A clone is added so the query gets its own constraint object and not the one
                // stored on the relation.
                query.AddConstraint(childRelation.Constraint.Clone());
            }

            // If the parent entity has no model keys, there is no key to match, so only the
            // relation's constraint restricts the read.
            if (parentEntity.ModelKeys.Count == 0)
            {
                return;
            }

            IMany2ManyChild many2many = childRelation;
            IAttribute parentRef = many2many.ParentRef;
            // The child key used is chosen by the key number of ParentRef among the child entity's
            // model keys.
            InQueryConstraint iqc = new InQueryConstraint(childRelation.Entity.ModelKeys[childRelation.ParentRef.KeyNumber], many2many.LinkEntity, many2many.ToRef);
            // When ParentRef is null, the in-query constraint is built but never added to the
            // query.
            if (parentRef != null)
            {
                AttributeConstraint ac = new AttributeConstraint(ConstraintOperations.Equal, parentRef, Action.ObjectID, true, false);
                iqc.Constraint = ac;
                query.AddConstraint(iqc);
            }
        }

        /// <summary>
        /// Обработка запроса обработчиком объекта
        /// </summary>
        /// <param name="request">
        /// Запрос
        /// </param>
        protected virtual bool Process(RequestInfo request) // ($rev 8627)
        {
            // Parses this processor's element into a WriteRequest and, for a changed UPDATE on a
            // lockable entity, makes sure the user holds the lock. It then executes the write,
            // releases the lock unless keepLock was requested, and journals the outcome. The
            // returned true is ignored by FindProcessor.
            log.Debug("Метод Process, вход");

            // #9376
            log.Debug("Метод Process, обработка запроса : " + request.RequestXml.Name + " ID: " + Action.ObjectID);

            this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.InProgress);

            // The request handled here replaces any request stored earlier, including the one set
            // by CreateProcessor.
            requestData = request;


            // Разбираем запрос
            WriteRequest writeRequest;
            try
            {
                // If the element cannot be translated, the result becomes UnknownFailure and no
                // lock has been taken yet.
                writeRequest = new WriteRequest(Container, request.RequestXml, this);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при трансляции запроса :", ex);
                this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                log.Debug("Метод Process, выход");
                throw new ProcessingException("Ошибка при трансляции запроса.", ex, log);
            }

            // #1940 для действия UPDATE выполняем блокировку просмотренного объекта неагрегатной сущности
            CompoundKey currentInfoObjectID = Action.ObjectID;
            bool isLock = false;
            try
            {
                // определяем, надо ли проверять блокировку для сущности
                bool needCheckLock = writeRequest.Entity.IsLockable && writeRequest.IsChanged && this.Action.SubActionName != null && this.Action.SubActionName == "UPDATE";// bug 9328
                if (needCheckLock)
                {
                    // A lock the user already holds is reused as it is. Otherwise a new lock is
                    // requested, and with keepLock the request is passed to Lock as null.
                    bool isMyLockFound = LockingProcessor.IsMyLock(Container.DataManager, currentInfoObjectID, request.User, writeRequest.Entity, Transaction);
                    if (isMyLockFound)
                    {
                        isLock = true;
                    }
                    else
                    {
                        // блокируем
                        isLock = LockingProcessor.Lock(Container.DataManager, currentInfoObjectID, writeRequest.Entity, request.User, this.isKeepLockEnable ? null : request, this.Container.ProcessorManager.RightChecker, Transaction);
                    }

                    if (!isLock)
                    {
                        throw new ProcessingException("Не удалось заблокировать сущность", log);
                    }
                }

                // #1940 сохраняем изменения только, если объект заблокирован или не требуется блокировка
                if (isLock || !needCheckLock)
                {
                    // Execute returns the key the object was saved under. Unlocking, journaling
                    // and the result ID below use this key, not Action.ObjectID.
                    currentInfoObjectID = writeRequest.Execute(request);
                }

                // #1940 снимаем блокировку
                if (isLock && !this.isKeepLockEnable/*KeepLock*/)
                {
                    // isLock becomes false when Unlock succeeds. If a later step throws, the catch
                    // below tries to unlock again only if this unlock reported failure.
                    isLock = !LockingProcessor.Unlock(Container.DataManager, currentInfoObjectID, writeRequest.Entity, GuidHelper.GetGuid(request.User.ID), request, null);
                }

                // This is skipped silently for composite keys or when no operation type is set;
                // see RegisterRequestSuccess.
                RegisterRequestSuccess(request, this.Action, writeRequest.OperTypeName, currentInfoObjectID);
            }
            catch (Exception ex)
            {
                // Any failure after parsing marks the result UnknownFailure and, unless keepLock
                // is set, releases a lock this method holds.
                this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                // #1940 снимаем блокировку в случае ошибки
                if (isLock && !this.isKeepLockEnable/*KeepLock*/)
                {
                    LockingProcessor.Unlock(Container.DataManager, currentInfoObjectID, writeRequest.Entity, GuidHelper.GetGuid(request.User.ID), request, null);
                }

                log.Debug("Метод Process, выход");
                // Already-logged exceptions are rethrown without a journal entry. Other exceptions
                // are journaled only when the operation type is configured with SaveToLog.
                if (ex is Common.Interfaces.Exceptions.LoggedException)
                {
                    log.Error("Process(RequestInfo), rethrow");
                    throw;
                }
                ActionOperTypeCacheItem aotci = writeRequest.GetActionOperTypeItem(request);
                if (aotci != null && aotci.SaveToLog)
                {
                    RegisterRequestError(request, this.Action, aotci.OperTypeName, currentInfoObjectID, ex);
                }
                throw new ProcessingException("Ошибка при обработке запроса на запись.", ex, log);
            }

            this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);

            // The key returned by Execute replaces the result ID when the action has no key, or
            // when it has as many parts as the action's key.
            if (this.Action.ObjectID == null || this.Action.ObjectID.Length == currentInfoObjectID.Length)
            {
                // For example, a create whose action key is null gets the key returned by Execute.
                // A one-part action key is replaced by a one-part returned key. A two-part action
                // key is kept if Execute returned a single part.
                this.ProcessSaveObjectResult.SetID(currentInfoObjectID);
            }

            log.Debug("Метод Process, выход");
            return true;
        }

        #region Create processors

        /// <summary>
        /// Создание процессора для обработки вложенного действия
        /// </summary>
        protected IProcessor CreateProcessor(RequestInfo request, IChild parentChild, IServerRepository repository) // ($rev 8627)
        {
            // Builds the ActionInfo for a nested object element and obtains a processor for it
            // from the processor manager. If that processor is a WritingProcessor, it is also
            // prepared and registered in this processor's result.
            log.Debug("CreateProcessor(IChild)");
            string actionName = request.RequestXml.GetAttribute("action");
            if (actionName == null)
            {
                log.ErrorFormat("CreateProcessor(IChild): action==null, child {0}.{1}, node {2}", parentChild.Owner, parentChild, request.RequestXml.Name);
                throw new ProcessingException("не удалось определить действие.", log);
            }

            string entityName = request.RequestXml.Name;
            IServerEntity entity = repository.GetEntity(entityName);

            CompoundKey objectId;
            // For an entity with several model keys, each part is read from an attribute named
            // after that key. A missing part falls back to this action's key, converted to BinHex
            // and parsed back. For example, keys A and B with only A present yield A's value and
            // this object's key as B.
            if (entity.ModelKeys.Count > 1)
            {

                Guid[] keyGuids = new Guid[entity.ModelKeys.Count];
                for (int i = 0; i < entity.ModelKeys.Count; i++)
                {
                    IServerAttribute key = entity.ModelKeys[i];
                    string keyValueStr = request.RequestXml.GetAttribute(key.Name);
                    if (keyValueStr == null)
                    {
                        keyValueStr = GuidHelper.ConvertToBinHex(Action.ObjectID.ToString());
                    }
                    keyGuids[i] = GuidHelper.GetGuid(keyValueStr);
                }
                objectId = new CompoundKey(keyGuids);
            }
            else
            {
                string guidStr = request.RequestXml.GetAttribute("ID");
                if (guidStr == null)
                {
                    // For a single-key entity, an element without an ID attribute gets a null key.
                    // Such an object is not added to the parent's result by AddInResult.
                    objectId = null;
                }
                else
                {
                    objectId = GuidHelper.GetGuid(guidStr);
                }
            }
            // The new action inherits MainActionName and records this action and the relation as
            // its parent, together with the element's action name.
            ActionInfo descriptor = new ActionInfo(Action.MainActionName, entity, objectId, Action, parentChild, actionName);

            // #3455
            IProcessor childProcessor = this.businessLogic.ProcessorManager.CreateProcessor(descriptor, request, null, this);
            if (childProcessor == null)
            {
                log.ErrorFormat("CreateChildProcessor,563,throw: Не удалось создать объект процессор для действия `{0}` над объектом `{1}`! entity `{2}`, objectID={3}, MainActionName `{4}` SubActionName `{5}`", FindAction(this), entityName, entity, objectId, Action.MainActionName, Action.SubActionName);
                log.Debug("Метод CreateChildProcessor(), выход");
                throw new ProcessingException("Не удалось создать объект процессор", log);
            }

            // The descriptor and container are set before AddInResult, which reads Action.Child
            // and Action.ObjectID.
            childProcessor.Action = descriptor;
            childProcessor.Container = this.businessLogic;

            WritingProcessor writingProcessor = childProcessor as WritingProcessor;
            if (writingProcessor != null)
            {
                writingProcessor.ProcessSaveObjectResult.SetID(childProcessor.Action.ObjectID);
                // #8600_2.4ch
                writingProcessor.Request = request;
                // The child's result object is placed in this processor's result lists before the
                // child runs, so the client also sees children that failed midway.
                writingProcessor.AddInResult();

                // KeepLock (3.0.2.2750)
                writingProcessor.isKeepLockEnable = this.isKeepLockEnable;
            }

            log.Debug("Метод CreateProcessor(), выход");
            return childProcessor;
        }

        /// <summary>
        /// Создание процессора для обработки вложенного действия
        /// </summary>
        /// <param name="request">
        /// Часть запроса
        /// </param>
        /// <param name="parentChild">
        /// Описание связи с родительской сущностью
        /// </param>
        public bool CreateChildProcessor(RequestInfo request, IChild parentChild, IServerRepository repository) // ($rev 8627)
        {
            // Dispatches one nested object element according to its action attribute. LINK and
            // UNLINK are handled here directly and only for many-to-many relations. Every other
            // action gets a child processor, which runs immediately. A false result makes
            // FindProcessor reject the request.
            log.Debug("CreateChildProcessor");
            string actionName = request.RequestXml.GetAttribute("action");
            if (actionName == null)
            {
                log.ErrorFormat("CreateChildProcessor: action==null, child {0}.{1}, node {2}", parentChild.Owner, parentChild, request.RequestXml.Name);
                throw new ProcessingException("не удалось определить действие.", log);
            }

            if (actionName == "LINK")
            {
                if (parentChild is IServerMany2ManyChild)
                {
                    return Link(request, parentChild as IServerMany2ManyChild);
                }
                else
                {
                    log.Error("Метод CreateChildProcessor, выход, некорректный запрос на создание связи");
                    return false;
                }
            }
            else if (actionName == "UNLINK")
            {
                if (parentChild is IServerMany2ManyChild)
                {
                    UnLink(request, parentChild as IServerMany2ManyChild);
                    // UnLink reports no result, so UNLINK on a many-to-many relation always counts
                    // as success here.
                    return true;
                }
                else
                {
                    log.Error("Метод CreateChildProcessor, выход, некорректный запрос на разрыв связи");
                    return false;
                }
            }
            else
            {
                IProcessor childProcessor = CreateProcessor(request, parentChild, repository);
                try
                {
                    // The child runs synchronously inside the caller's lock and transaction, so
                    // its failure propagates up through every ancestor.
                    childProcessor.ProcessRequest(new RequestInfo(request));
                }
                catch (Common.Interfaces.Exceptions.LoggedException)
                {
                    // Already-logged exceptions pass through unchanged, while other exceptions are
                    // wrapped.
                    throw;
                }
                catch (Exception ex)
                {
                    log.Debug("Метод CreateChildProcessor(), выход");
                    throw new ProcessingException("Ошибка при выполнении действия", ex, log);
                }
                log.Debug("Метод CreateChildProcessor(), выход");
            }
            return true;
        }

        #endregion Create processors

        #region Helpers

        /// <summary>
        /// Заносит информацию о сохраненном объекте в родительский запрос.
        /// </summary>
        public void AddInResult()
        {
            // Registers this object's result in the parent's result under the name of the relation
            // it came through. The list for that name is created on first use. For example, two
            // items under relation LINES give one LINES list holding both results. A root
            // processor or an object without a key adds nothing.
            if (ParentProcessor != null && Action.ObjectID != null)
            {
                string pcname = Action.Child.Name;
                // #8630
                IDictionary<string, SaveListResult> pl = ( (IWritingProcessor)ParentProcessor ).ProcessSaveObjectResult.Lists;
                // The flag is true when the parent has no list under this name yet.
                bool chidlRequestObjectIdListContainsChild = !pl.ContainsKey(pcname);
                if ( chidlRequestObjectIdListContainsChild )
                {
                    SaveListResult slr1 = new SaveListResult(pcname);
                    pl.Add(pcname, slr1);
                }
    
                // #8630	SaveObjectResult.Success
                var saveListResult = pl[pcname];
                var actionObjectId = Action.ObjectID;
                saveListResult.AddObject(actionObjectId, ProcessSaveObjectResult);
            }
        }

        /// <summary>
        /// Used only to fill the error log message in CreateProcessor.
        /// </summary>
        private string FindAction(IProcessor processor)
        {
            return processor.Action.MainActionName;
        }

        /// <summary>
        /// Осуществляет мпроцедуру линка (связывание объектов при свойстве many2many)
        /// </summary>
        /// <param name="request">запрос</param>
        /// <param name="parentChild">Описание связи</param>
        /// <returns>Возвращается результат создания связи</returns>
        bool Link(RequestInfo request, Server.Repository.Interfaces.IServerMany2ManyChild parentChild) // ($rev 8627)
        {
            // Writes one row of the link entity that joins this object to the object named in the
            // element's ID attribute. For CREATE the parent key comes from the result ID, which
            // Process sets from the key returned by Execute. Otherwise it comes from the action's
            // own key.
            string parentKeyBase64;
            if (Action.SubActionName == "CREATE")
            {
                parentKeyBase64 = GuidHelper.ConvertToBinHex(ProcessSaveObjectResult.ID.ToString());
            }
            else
            {
                parentKeyBase64 = GuidHelper.ConvertToBinHex(Action.ObjectID.ToString());
            }
            string childKeyBase64 = request.RequestXml.GetAttribute("ID");
            WriteQuery query = new WriteQuery(parentChild.LinkEntity, null);
            // The parent key goes from key to string to BinHex and back to a Guid before becoming
            // a search value. The child key is parsed straight from the attribute.
            query.AddAttribute(parentChild.ParentRef, SortModes.None, true, GuidHelper.GetSearchValue(GuidHelper.GetGuid(parentKeyBase64)));
            query.AddAttribute(parentChild.ToRef, SortModes.None, true, GuidHelper.GetSearchValue(GuidHelper.GetGuid(childKeyBase64)));

            // The outcome of CreateData is returned to CreateChildProcessor, where false becomes
            // an incorrect-request error.
            return SimpleDataLoader.CreateData(Container.DataManager, query);
        }

        /// <summary>
        /// Осуществляет процедуру разрыва связи объектов при свойстве many2many
        /// </summary>
        /// <param name="request">запрос</param>
        /// <param name="parentChild">Описание связи</param>

        void UnLink(RequestInfo request, Server.Repository.Interfaces.IServerMany2ManyChild parentChild) // ($rev 8627)
        {
            string keyBase64;
            // Unlike Link, the parent key always comes from the action's key, whatever the
            // sub-action.
            keyBase64 = GuidHelper.ConvertToBinHex(Action.ObjectID.ToString());
            string childKeyBase64 = request.RequestXml.GetAttribute("ID");
            WriteQuery query = new WriteQuery(parentChild.LinkEntity, null);
            query.AddAttribute(parentChild.ParentRef, SortModes.None, true, GuidHelper.GetSearchValue(GuidHelper.GetGuid(keyBase64)));
            query.AddAttribute(parentChild.ToRef, SortModes.None, true, GuidHelper.GetSearchValue(GuidHelper.GetGuid(childKeyBase64)));

            // The delete matches the same two columns that Link writes, and it passes the
            // request's user, which Link does not.
            SimpleDataLoader.DeleteData(Container.DataManager, query, request.User);
        }

        #endregion Helpers

        /// <summary>
        /// Является ли текущее действие - копированием
        /// </summary>
        protected bool IsCopyAction()
        {
            // True only for the COPY sub-action.
            if (Action.SubActionName != null && Action.SubActionName == "COPY")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Является ли текущее действие - перемещением
        /// </summary>
        protected bool IsCutAction()
        {
            // True only for the CUT sub-action.
            if (Action.SubActionName != null && Action.SubActionName == "CUT")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Копирование или перемещение объекта
        /// </summary>
        protected virtual bool CopyCutObject(RequestInfo request)
        {
            // The base implementation does nothing and reports success; subclasses may override
            // it.
            return true;
        }

        /// <summary>
        ///  Регистрация успешной операции в журнале
        /// </summary>
        /// <param name="requestInfo"></param>
        /// <param name="action"></param>
        /// <param name="operTypeName"></param>
        /// <param name="serverID"></param>
        private void RegisterRequestSuccess(RequestInfo requestInfo, ActionInfo action, string operTypeName, CompoundKey serverID) // ($rev 8627)
        {
            // Without an operation type there is nothing to journal.
            if (string.IsNullOrEmpty(operTypeName))
            {
                return;
            }

            // Composite keys are not journaled, since the entry takes a single numeric object ID.
            if (serverID.Length > 1)
            {
                return;
            }

            // The single key part is turned into a Guid and then into a long for the journal.
            long srvid = GuidHelper.ConvertToLong(GuidHelper.GetGuid((serverID.ToArray())[0]));
            try
            {
                // A journal failure is only logged as a warning, so a completed write is never
                // failed by its journal entry.
                this.Container.DataManager.SaveOperToLog(requestInfo.User.SessionID, null, 2, operTypeName, srvid, null,
                    this.Container.DataManager.OperationTypes.GetOperationStateText(OperationStateTypes.Succeeded), null);
            }
            catch (Exception ex)
            {
                log.Warn("Ошибка при регистрации операции в БД", ex);
            }
        }

        /// <summary>
        /// Регистрация ошибки в журнале
        /// </summary>
        /// <param name="requestInfo"></param>
        /// <param name="action"></param>
        /// <param name="operTypeName"></param>
        /// <param name="serverID"></param>
        private void RegisterRequestError(RequestInfo requestInfo, ActionInfo action, string operTypeName, CompoundKey serverID, Exception error) // ($rev 8627)
        {
            // The same rules as RegisterRequestSuccess apply. The entry differs in its numeric
            // arguments, and it carries the exception message as its text.
            if (string.IsNullOrEmpty(operTypeName))
            {
                return;
            }
            if (serverID.Length > 1)
            {
                return;
            }
            long srvid = GuidHelper.ConvertToLong(GuidHelper.GetGuid((serverID.ToArray())[0]));
            try
            {
                this.Container.DataManager.SaveOperToLog(requestInfo.User.SessionID, null, 4, operTypeName, srvid, 1,
                    error.Message, null);
            }
            catch (Exception ex)
            {
                // A failure to journal the error is only warned about, so the original exception
                // is still the one thrown by Process.
                log.Warn("Ошибка при записи ошибки выполнения в БД", ex);
            }
        }

        /// <summary>
        /// Checks each processor from this one up to the root. The relation it came through must
        /// exist on its parent's entity, and its entity must be that relation's entity or one that
        /// repository.GetChilds returns for it. A processor without a parent ends the recursion
        /// with true.
        /// </summary>
        private bool Check(IProcessor processor, IServerRepository repository)
        {
            if (processor.ParentProcessor != null)
            {
                string childname = processor.Action.Child.Name;
                if (childname == null)
                {
                    return false;
                }

                IChild parentChild = processor.ParentProcessor.Action.Entity.GetChild(childname);
                if (parentChild == null)
                {
                    return false;
                }
                IList<IEntity> childs = repository.GetChilds(parentChild.Entity);


                if (!childs.Contains(processor.Action.Entity) && processor.Action.Entity.Name != parentChild.Entity.Name)
                {
                    return false;
                }
                return Check(processor.ParentProcessor, repository);
            }
            return true;
        }

        /// <summary>
        /// Returns false when any ancestor's sub-action is DELETE, and the processor's own
        /// sub-action is not examined. For example, with UPDATE at the root, DELETE on a child and
        /// a grandchild below it, the grandchild is not written but the child is.
        /// </summary>
        private bool NoDel(IProcessor processor)
        {
            // Выдает false если DELETE;
            if (processor.ParentProcessor != null)
            {
                if (processor.ParentProcessor.Action.SubActionName != null)
                {
                    if (processor.ParentProcessor.Action.SubActionName == "DELETE")
                    {
                        return false;
                    }
                }
                return NoDel(processor.ParentProcessor);
            }
            return true;
        }

        /// <summary>
        /// Returns true only for a sub-action that is set and is not UPDATE.
        /// </summary>
        protected bool NoUpdate(IProcessor processor)
        {
            // Выдает false если UPDATE или подтип действия не задан;
            if (processor.Action.SubActionName == null || processor.Action.SubActionName == "UPDATE")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set once in the constructor. Null marks the root processor, which parses the request
        /// header and reports the final result.
        /// </summary>
        IProcessor parentProcessor;
        /// <summary>
        /// Exposed as Container. It gives access to the data manager, lock service and processor
        /// manager.
        /// </summary>
        protected IObjectContainer businessLogic;
        protected RequestInfo requestData;
        /// <summary>
        /// Exposed as Action. It is replaced in ProcessRequest for a root and assigned by
        /// CreateProcessor for a child.
        /// </summary>
        private ActionInfo action;
        /// <summary>
        /// Shared with the parent processor; see AdditionalActions.
        /// </summary>
        IList<Action> _additionalActions;
    }
}
