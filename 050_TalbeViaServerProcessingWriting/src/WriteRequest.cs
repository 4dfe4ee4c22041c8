/*
 * Turns one XML request element into a tree of write queries for a server entity, runs it through
 * the data manager and returns the key it gets back. The constructors store the container, read
 * the element's attributes and call WriteRequestConst. For versioned entities, WriteRequestConst
 * can split off a stored-procedure call query, and it then builds a CREATE or UPDATE query through
 * a nested preparer. For CREATE it also adds the container reference and replaces the parent-ID
 * and user-ID markers. Execute checks action rights and runs any call query first, passing its key
 * into the main query through a future value. It then sends the main query and blocks on a
 * receiver until the resulting key arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository;
using log4net;
using TalbeVia.Server.Processing.BusinessRequest;

namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// Запрос на запись сущности в БД.
    /// </summary>
    class WriteRequest
    {
        /// <summary>
        /// log4net Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Exposes the query-building steps of the base TalbeVia.Server.Processing.WriteRequest to
        /// this class. Only the two Build methods are called, and Execute throws if reached.
        /// </summary>
        private sealed class WriteRequestPreparer : TalbeVia.Server.Processing.WriteRequest
        {
            public WriteRequestPreparer(IObjectContainer container, IUserData user)
                : base(container, user)
            {
            }
            public void BuildCreateQuery(WriteQuery createQuery,
                    IDictionary<string, object> strAttributes,
                    IDictionary<string, object> reqAttributes,
                    ICollection<string> trustedAttributes)
            {
                // Passes the query's own Entity as the entity argument, so the query's entity
                // drives what the base build produces.
                base.BuildCreateQuery(createQuery, createQuery.Entity, strAttributes, reqAttributes, trustedAttributes);
            }
            public void BuildUpdateQuery(WriteQuery updateQuery,
                    IDictionary<string, object> strAttributes,
                    IDictionary<string, object> reqAttributes, 
                    ICollection<string> trustedAttributes)
            {
                base.BuildUpdateQuery(updateQuery, strAttributes, reqAttributes, trustedAttributes);
            }
            public override void Execute()
            {
                throw new NotSupportedException();
            }
        }

        private const string sqlExpr = " SELECT {0} FROM {1} WHERE {2}";
        #region Атрибуты класса
        /// <summary>
        /// Holds the processor cast with `as`, so it is null when the given processor is not an
        /// IWritingProcessor; most later steps dereference or cast it.
        /// </summary>
        protected IWritingProcessor _processor;

        #region Дополнительный запрос для процедур хранимых в БД
        /// <summary>
        /// Set only in WriteRequestConst; Execute, GetKey and the rights checks all read it, so it
        /// must be set before Execute runs.
        /// </summary>
        private IServerEntity _entity = null;
        /// <summary>
        /// The root of the query tree; stays null when the entity has no RootJoin, and is reset to
        /// null when building leaves it with no attributes and no parent query.
        /// </summary>
        protected WriteQuery _query = null;
        /// <summary>
        /// Non-null only when the entity needs a call query and CreateCallQuery accepted the
        /// action; Execute runs it before the main query.
        /// </summary>
        protected CallQuery _callQuery = null;
        /// <summary>
        /// Placeholder stored as the value of the single model key in the ordinary attributes;
        /// Execute fills it with the call query's key before the main query is sent.
        /// </summary>
        protected FutureSimpleValue<CompoundKey> _futureKey = null;
        /// <summary>
        /// Set to "UPDATE" when a call query was built, and then takes precedence over the
        /// request's own action in Execute.
        /// </summary>
        private string _overwriteAction;
        #endregion

        /// <summary>
        /// Caller-supplied attributes passed to the builders as reqAttributes; ReplaceContainerRef
        /// creates it when null and adds the container reference; GetKey reads it before the
        /// ordinary attributes.
        /// </summary>
        protected IDictionary<string, object> _enforcingAttributes = null;
        /// <summary>
        /// Attributes read from the XML element, without "action"; after a call query is built,
        /// only the attributes it did not use.
        /// </summary>
        protected IDictionary<string, object> _ordinaryAttributes = null;
        protected ICollection<string> _trustedAttributes = null;
        #endregion

        #region Доступ  к запросу
        public WriteQuery Query { get { return _query; } }
        public IServerEntity Entity { get { return _entity; } }
        #endregion

        #region Properties
        /// <summary>
        /// False when no query was built; otherwise true if some level of the tree holds two or
        /// more attributes.
        /// </summary>
        public bool IsChanged
        {
            get { return CountAttributes(_query); }
        }
        #endregion

        /// <summary>
        /// Подсчитывает количество атрибутов, рекурсивно вложенного запроса запросов
        /// </summary>
        /// <param name="q"></param>
        private bool CountAttributes(WriteQuery q)
        {
            if(q != null)
            {
                // A query holding exactly one attribute does not count as changed; it takes at
                // least two.
                if(q.Attributes != null && q.Attributes.Count > 1)
                {
                    return true;
                }
                if (q.ParentQuery != null && q.ParentQuery.Attributes != null &&
                    q.ParentQuery.Attributes.Count > 1)
                {
                    return true;
                }
                // Only ParentSeqQueries are recursed into; ParentQuery is checked at this one
                // level only.
                if(q.ParentSeqQueries != null)
                {
                    foreach(WriteQuery query in q.ParentSeqQueries)
                    {
                        if(CountAttributes(query))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolved through Container on each access, so Container must be assigned before anything
        /// that reads DataManager.
        /// </summary>
        public IDataManagerEx DataManager
        {
            get { return Container.DataManager;}
        }

        public IObjectContainer Container
        {
            get;
            set;
        }

        /// <summary>
        /// Конструктор для явного ограничения
        /// </summary>
        /// <param name="request"></param>
        /// <param name="processor"></param>
        public WriteRequest(IObjectContainer container, XmlReader request, IProcessor processor)
        {
            // Assigned before WriteRequestConst because the call-query path reads DataManager
            // through it.
            Container = container;
            log.Debug("Конструктор, вход");
            // In this constructor the enforcing and trusted attribute collections stay null and go
            // to the builders as null.
            _processor = processor as IWritingProcessor;
            WriteRequestConst(request, processor.Action.Entity);
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Forwards with a null trusted-attribute collection.
        /// </summary>
        public WriteRequest(IObjectContainer container, XmlReader request, IProcessor processor,
            IDictionary<string, object> ReqAtritutes)
            :this(container, request, processor,ReqAtritutes, null)
        {
            
        }
        /// <summary>
        /// Sets only the container and builds no query, so WriteRequestConst has to run before
        /// Execute, which reads _entity.
        /// </summary>
        protected WriteRequest(IObjectContainer container)
        {
            Container = container;
        }



        public WriteRequest(IObjectContainer container, XmlReader request, IProcessor docProcessor, 
            IDictionary<string, object> attributes,
            ICollection<string> trustedAttributes)
        {
            log.Debug("Конструктор, вход");

            _processor = docProcessor as IWritingProcessor;
            _enforcingAttributes = attributes;
            _trustedAttributes = trustedAttributes; 
            // Starts as an empty dictionary; WriteRequestConst replaces it unless the entity has
            // no RootJoin.
            _ordinaryAttributes = new Dictionary<string, object>();
            Container = container;
            // Casts _processor back to IProcessor, so docProcessor must implement
            // IWritingProcessor or this line dereferences null.
            WriteRequestConst(request, ((IProcessor)_processor).Action.Entity);


            log.Debug("Конструктор, выход");
        }


        #region Методы класса

        protected void BuildCreateQuery(WriteQuery createQuery,
            IDictionary<string, object> strAttributes,
            IDictionary<string, object> reqAttributes,
            ICollection<string> trustedAttributes)
        {
            // Creates a new preparer on each call, using the user of the WritingProcessor's
            // request, so _processor must be a WritingProcessor here.
            WriteRequestPreparer preparer = new WriteRequestPreparer(Container, ((WritingProcessor)_processor).Request.User);
            preparer.BuildCreateQuery(createQuery, strAttributes, reqAttributes, trustedAttributes);
        }

        private void BuildUpdateQuery(
                WriteQuery updateQuery,
                IDictionary<string, object> strAttributes,
                IDictionary<string, object> reqAttributes,
                ICollection<string> trustedAttributes)
        {
            WriteRequestPreparer preparer = new WriteRequestPreparer(Container, ((WritingProcessor)_processor).Request.User);
            preparer.BuildUpdateQuery(updateQuery, strAttributes, reqAttributes, trustedAttributes);
        }

        /// <summary>
        /// Тут учитывается и действие, и сущность. Поэтому эту процедуру и надо переопределять в наследниках
        /// </summary>
        /// <param name="request"></param>
        /// <param name="entity"></param>
        protected void WriteRequestConst(XmlReader request, IServerEntity entity)
        {
            log.Debug("Метод WriteRequestConst, вход");
            _entity = entity;
            // Without a RootJoin no query is built and _query stays null, so Execute later only
            // logs a warning and returns the processor's current ID.
            if(_entity.RootJoin == null)
            {
                log.DebugFormat("WriteRequestConst: _entity.RootJoin == null, entity `{0}`", entity);
                return;
            }
            // Null when the element has no attributes at all.
            _ordinaryAttributes = ExtractAttributes(request);
            // Read before the call-query branch, which may replace it with "UPDATE".
            string action = request.GetAttribute("action");
            if (UpdateVersionedObjectRequest.IsNeedCallQuery(_entity))
            {
                IDictionary<string, object> unusedAttributes;
                // Splits the attributes: the call query takes some of them, and the rest come back
                // in unusedAttributes.
                _callQuery = CreateCallQuery(request, _ordinaryAttributes, out unusedAttributes);
                if (_callQuery != null)
                {
                    _callQuery.Hints.TranslateCallResultToID = true;
                    // The remaining attributes become the ordinary set; when none come back, an
                    // empty dictionary is used so the key placeholder can still be added.
                    if (unusedAttributes == null) 
                        _ordinaryAttributes = new Dictionary<string, object>();
                    else
                        _ordinaryAttributes = unusedAttributes;
                    // Once a call query exists, the main query updates the row that the call
                    // returns, so CREATE and NEWVERSION are both turned into UPDATE here and again
                    // in Execute.
                    _overwriteAction = action = "UPDATE";
                    _futureKey = new FutureSimpleValue<CompoundKey>();
                    // The key attribute gets the unresolved future; Execute sets it after the call
                    // query returns a key.
                    _ordinaryAttributes[_entity.SingleModelKey.Name] = _futureKey;
                }
            }
            _query = new WriteQuery(_entity, _entity.RootJoin.Table, null);
            // The container reference has to be in the enforcing attributes before the build reads
            // them, and markers can be replaced only once the tree exists.
            if (action == "CREATE")
            {
                ReplaceContainerRef();
                BuildCreateQuery(_query, _ordinaryAttributes, _enforcingAttributes, _trustedAttributes);
                ReplaceMacrosInCreateQueryTree(_query);
            }
            else
                if (action == "UPDATE")
                {
                    BuildUpdateQuery(_query, _ordinaryAttributes, _enforcingAttributes, _trustedAttributes);
                }
            // A query left with no attributes and no parent query is dropped; Execute then returns
            // early without contacting the data manager.
            if (_query.Attributes.Count == 0 && _query.ParentQuery == null)
            {
                _query = null;
            }
            log.Debug("Метод WriteRequestConst, выход");
        }

        /// <summary>
        /// Walks the query and, recursively, its ParentSeqQueries; a ParentQuery is not visited
        /// here.
        /// </summary>
        private void ReplaceMacrosInCreateQueryTree(IWriteQuery query)
        {
            log.Debug("ReplaceMacrosInCreateQueryTree, вход");
            ReplaceMacrosInCreateQuery(query);
            foreach (IWriteQuery parentQuery in query.ParentSeqQueries)
            {
                ReplaceMacrosInCreateQueryTree(parentQuery);
            }

            log.Debug("ReplaceMacrosInCreateQueryTree, выход");
        }

        /// <summary>
        /// Замена макросов для запросов типа CREATE
        /// </summary>
        /// <param name="wrQuery"></param>
        private void ReplaceMacrosInCreateQuery(IWriteQuery wrQuery)
        {
            log.Debug("ReplaceMacrosInCreateQuery, вход");

            log.DebugFormat("entity {0} attributes {1}", wrQuery.Entity, wrQuery.Attributes.Count);
            // Only non-null string values whose attribute role allows server filling on creation
            // are examined.
            foreach (var attr in wrQuery.Attributes)
            {
                if (attr != null)
                {
                    IServerAttribute serverAttribute = attr.Attribute;

                    string value = attr.Value as string;
                    if (value != null)
                    {
                        // The role is taken relative to the root query's OriginalEntity, even
                        // while a parent query is being processed.
                        var role = serverAttribute.GetRole(Query.OriginalEntity);
                        if (role.MayBeFilledOnServerForCreation())
                        {
                            #region Замена маркера для родительского действия
                            // When a value holds both markers, only this branch runs, so %UserID%
                            // stays in the value.
                            if (value.IndexOf("%ParentRequestID%") >= 0)
                            {
                                log.DebugFormat("замена: {0}", value);

                                const string marc = "%ParentRequestID%";
                                string pid = "";
                                string wrkvalue = value;
                                // With a parent processor whose saved ID is usable, the marker is
                                // replaced by that ID as a GUID in bin-hex form; otherwise the
                                // whole value becomes an empty string.
                                if (((WritingProcessor)_processor).ParentProcessor != null)
                                {
                                    string id = ((IWritingProcessor)((WritingProcessor)_processor).ParentProcessor).ProcessSaveObjectResult.ID.ToString();
                                    string zeroID = new Guid("{9148A97E-0000-0000-0000-000000000000}").ToString();
                                    // An ID that is empty, "0" or equal to the fixed GUID string
                                    // is treated as having no parent ID.
                                    if (!String.IsNullOrEmpty(id) && id != "0" && id != zeroID)
                                    {
                                        pid = GuidHelper.GetGuid(id).ToString();
                                        pid = GuidHelper.ConvertToBinHex("ID", pid);
                                        wrkvalue = value.Replace(marc, pid);
                                    }
                                    else
                                    {
                                        // Clears the entire value, not just the marker.
                                        wrkvalue = pid;
                                    }
                                }
                                else
                                {
                                    log.Error("Нет номера у родительского запроса!!");
                                    wrkvalue = pid;
                                }
                                attr.Value = wrkvalue;
                            }
                            else
                            #endregion
                            #region Замена маркера для пользователя
                            if (value.IndexOf("%UserID%") >= 0)
                            {
                                // Для внутренних процессов - получаем ID текущего пользователя и пишем
                                string userIDStr = "";
                                // Without a WritingProcessor that has a request, the marker is
                                // replaced by an empty string and the rest of the value is kept.
                                if (_processor is WritingProcessor && ((WritingProcessor)_processor).Request != null)
                                {
                                    string guidUser = ((WritingProcessor)_processor).Request.User.ID.ToString();
                                    userIDStr = guidUser;
                                }
                                else
                                {
                                    log.Warn("ID пользователя не задан");
                                }
                                string wrkvalue = value.Replace("%UserID%", userIDStr);
                                attr.Value = wrkvalue;
                            }
                            #endregion
                        }
                    }
                }
            }
            log.Debug("ReplaceMacrosInCreateQuery, выход");
        }
        /// <summary>
        /// Подстановка атрибута-ссылки на контейнер - после этого не требуется передачи ссылки на контейнер 
        /// </summary>
        /// 
        private void ReplaceContainerRef()
        {
            // Works only for an action whose Child is a One2ManyChild with an OwnerReference;
            // otherwise it returns without changes.
            ActionInfo action = _processor.Action;

            var child = action.Child as One2ManyChild;
            if(child == null)
                return;
            var containerReference = child.OwnerReference;
            if (containerReference == null)
                return;

            // Assumes a parent processor that implements IWritingProcessor and has already saved
            // its object.
            IWritingProcessor parentProcessor = (IWritingProcessor)_processor.ParentProcessor;
            CompoundKey objectID = parentProcessor.ProcessSaveObjectResult.ID;
            // The reference holds one value, so a parent key with more than one part, such as a
            // two-part key, raises ProcessingException.
            if (objectID.Length != 1)
            {
                throw new ProcessingException("Составной ключ контейнера не поддерживается", log);
            }

            if (_enforcingAttributes == null) _enforcingAttributes = new Dictionary<string, object>();
            // Written into the enforcing attributes under the reference's name, replacing any
            // value already stored there.
            _enforcingAttributes[containerReference.Name] = objectID;
        }

        /// <summary>
        /// Извлечение атрибутов из XML
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private IDictionary<string, object> ExtractAttributes(XmlReader reader)
        {
            // Returns null for an element with no attributes, not an empty dictionary.
            if (reader.HasAttributes)
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                log.DebugFormat("Attributes of <{0}>", reader.Name);

                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    log.DebugFormat("{0}=`{1}`", reader.Name, reader.Value);
                    // The action is read separately with GetAttribute and is never treated as
                    // data.
                    if (reader.Name == "action") continue;
                    // XML forbids repeated attribute names on one element, so Add does not meet a
                    // duplicate key.
                    attributes.Add(reader.Name, reader.Value);
                }
                // Moves the reader back to the element node after the attribute loop.
                reader.MoveToElement();
                return attributes;
            }
            return null;
        }

        private CallQuery CreateCallQuery(XmlReader request, IDictionary<string, object> ordinaryAttributes, 
            out IDictionary<string, object> unusedAttributes)
        {
            unusedAttributes = null;
            string action = request.GetAttribute("action");
            // Other actions yield no call query and a null unusedAttributes, so WriteRequestConst
            // keeps the original attributes.
            if (action != "CREATE" && action != "UPDATE" && action != "NEWVERSION")
            {
                log.WarnFormat("Такой тип действия не поддерживается: [{0}]", action);
                return null;
            }
            var callQuery = UpdateVersionedObjectRequest.CreateCallQuery(_entity, DataManager, ordinaryAttributes,
                null, action, out unusedAttributes);
            return callQuery;
        }

        /// <summary>
        /// Wraps the caller's receiver for one request: it records the returned key and signals
        /// when the request is completed or cancelled.
        /// </summary>
        private class WriteRequestDataReceiver : IServerDataReceiver
        {
            private readonly IServerDataReceiver originReceiver;
            private CompoundKey ID;
            private readonly LazyEvent completed = new LazyEvent();
            /// <summary>
            /// Stays true unless TakeDataLight is called; a cancelled request therefore leaves it
            /// true, and the caller throws ServerException.
            /// </summary>
            private bool dataIsEmpty = true;

            public WriteRequestDataReceiver(IServerDataReceiver originReceiver)
            {
                log.Debug("Конструктор, вход");
                this.originReceiver = originReceiver;
                // Starts as the key for an empty GUID, which is returned if no data arrives.
                ID = (CompoundKey)Guid.Empty;
                log.Debug("Конструктор, выход");
            }

            public CompoundKey GuidObj
            {
                get
                {
                    log.Debug("Свойство GuidObj, get");
                    return ID;
                }
            }

            public bool IsDataEmpty
            {
                get
                {
                    log.Debug("Свойство QueryIsFall, get");
                    return dataIsEmpty;
                }
            }

            public void Wait()
            {
                // Blocks until Completed or Canceled fires.
                completed.WaitForComplete();
            }

            public int TakeCount(long requestID, string dataSetName, string tableName, int count)
            {
                log.Debug("Метод TakeCount, вход");
                log.Debug("Метод TakeCount, выход");
                // Row counts are forwarded unchanged to the wrapped receiver.
                return originReceiver.TakeCount(requestID, dataSetName, tableName, count);
            }

            public void Completed(long requestID)
            {
                completed.Complete();
            }

            public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
            {
                // When several entries arrive, the last one that yields a key wins; a non-empty
                // key is used directly, and otherwise a CallResult's return value becomes the key.
                foreach (var registration in data)
                {
                    if (!registration.Key.IsEmpty)
                        ID = registration.Key;
                    else
                    {
                        var result = registration.Value as CallResult;
                        if (result != null)
                            ID = new CompoundKey(result.ReturnValue);
                    }
                }
                if (ID == null)
                    ID = new CompoundKey(new long[1]);
                    
                // Any call marks data as present, even one with an empty dictionary.
                dataIsEmpty = false;
            }

            public void Canceled(long requestID)
            {
                completed.Complete();
            }

            /// <summary>
            /// This receiver is used only through ProcessRequest, Wait and the result properties.
            /// </summary>
            public void RequestAccepted(Guid requestGuid, long requestID)
            {
                throw new NotSupportedException();
            }

            public IDataWriter GetDataWriter(long requestID)
            {
                throw new NotSupportedException();
            }
        }

        #region Свойства структуры Request
        /// <summary>
        /// Set only when the operation type found for the request is flagged SaveToLog.
        /// </summary>
        public string OperTypeName { get; private set; }
        public long? ObjectID { get; private set; }
        #endregion Properties 

        /// <summary>
        /// Исполнение запроса
        /// </summary>
        /// <remarks>
        /// ID передается отдельно 
        /// прим: <Request type="MOVE" ParentID="0" ID="101" Name="Администрация пр party" />
        /// </remarks>
        public CompoundKey Execute(RequestInfo requestInfo, ITransactionEntry transaction)
        {
            // A GUID-form ID goes through decimal to long; any other non-empty value must parse as
            // long, so for example "101" gives 101 and a non-numeric value throws FormatException.
            string id = requestInfo.RequestXml.GetAttribute("ID");
            if (!string.IsNullOrEmpty(id))
            {
                if (GuidHelper.IsGuid(id))
                {
                    ObjectID = (long?)GuidHelper.ConvertStringToDecimal(id);
                }
                else
                {
                    ObjectID = long.Parse(id);
                }
            }

            var operType = GetActionOperTypeItem(requestInfo);
            if (operType != null && operType.SaveToLog)
            {
                OperTypeName = operType.OperTypeName;
            }

            log.Debug("Метод Execute(), вход _entity.Name ='" + _entity.Name + "'");
            // Throws AccessDeniedException before any query is sent when the provider requires a
            // check and the user lacks rights.
            if (DataManager.ActionRightsProvider.IsNeedToCheck(_entity) && !HasActionRights(requestInfo))
            {
                throw new AccessDeniedException("Недостаточно прав", log);
            }

            CompoundKey myLastCreatedObjectID;
            // The call query must run first: its key either is the result when no main query
            // remains, or fills the future in the main query's key attribute.
            if (_callQuery != null)
            {
                myLastCreatedObjectID = ExecuteCallQuery(requestInfo, transaction);
                if (_query == null)
                    return myLastCreatedObjectID;
                _futureKey.Set(myLastCreatedObjectID);
            }
            // Nothing to write, so the ID already held by the processor is returned.
            if(_query == null)
            {
                log.Warn("Пустой запрос  - не будем выполнять!!!");
                return _processor.ProcessSaveObjectResult.ID;
            }
            if (_query.Entity.Abstract)
            {
                log.Error("Запрашивается абстрактная сущность '" + _query.Entity.Name + "'  - запрос не обслуживается");
                return _processor.ProcessSaveObjectResult.ID;
            }
            string action = requestInfo.RequestXml.GetAttribute("action");
            // After a call query the forced "UPDATE" replaces the request's action.
            if (_overwriteAction != null)
                action = _overwriteAction;
            if (!string.IsNullOrEmpty(action))
            {
                string requestType;
                // DELETE is accepted here even though WriteRequestConst builds only CREATE and
                // UPDATE; any other action returns the processor's ID unchanged.
                switch (action)
                {
                    case "CREATE":
                    case "UPDATE":
                    case "DELETE":
                        requestType = action;
                        break;
                    default:
                        log.WarnFormat("Такой тип действия не поддерживается [{0}]", action);
                        return _processor.ProcessSaveObjectResult.ID;
                }
                
                DataRequest dataRequest = new DataRequest(requestType, _query);
                dataRequest.userData = requestInfo.User;
                var dataReceiver = new WriteRequestDataReceiver(requestInfo.DataReceiver);
                // The transaction is passed as given, including the null from the single-argument
                // overload.
                DataManager.ProcessRequest(transaction, dataRequest, dataReceiver, requestInfo.ID);

                // Waits for completion; a request that ends without data is reported as a
                // ServerException.
                dataReceiver.Wait();
                if (dataReceiver.IsDataEmpty)
                {
                    throw new ServerException("Запрос не выполнен. Завершен с ошибками.", log);
                }

                CompoundKey createdID = dataReceiver.GuidObj;

                return createdID;
            }
            else
            {
                log.Debug("Метод Execute(), выход _entity.Name ='" + _entity.Name + "'");
                return _processor.ProcessSaveObjectResult.ID;
            }
        }

        /// <summary>
        /// Runs without a transaction.
        /// </summary>
        public CompoundKey Execute(RequestInfo requestInfo)
        {
            return Execute(requestInfo, null);
        }

        private CompoundKey ExecuteCallQuery(RequestInfo requestInfo, ITransactionEntry transaction)
        {
            if (_callQuery == null)
            {
                return _processor.ProcessSaveObjectResult.ID;
            }

            DataRequest callRequest = new DataRequest("CALL", _callQuery);
            callRequest.userData = requestInfo.User;
            var callReceiver = new WriteRequestDataReceiver(requestInfo.DataReceiver); 
            // With no transaction, the overload that takes none is used.
            if (transaction != null)
                DataManager.ProcessRequest(transaction, callRequest, callReceiver, requestInfo.ID);
            else
                DataManager.ProcessRequest(callRequest, callReceiver, requestInfo.ID);
            
            callReceiver.Wait();
            if (callReceiver.IsDataEmpty)
            {
                throw new ServerException("Запрос не выполнен. Завершен с ошибками.", log);
            }

            CompoundKey callID = callReceiver.GuidObj;
            // Expands the returned key to cover every model key when the entity has more than one.
            callID = GetKey(callID);
            CompoundKey oldID = _processor.ProcessSaveObjectResult.ID;
            return callID;
        }

        /// <summary>
        /// With one model key or none, the key is returned as is. Otherwise an array is built in
        /// ModelKeys order: auto-increment keys take mainKey and the others take enforcing values,
        /// then ordinary values, or stay 0. For example, keys (auto Id, TypeId) with TypeId=5
        /// enforced and mainKey 42 give [42, 5].
        /// </summary>
        private CompoundKey GetKey(CompoundKey mainKey)
        {
            IList<IServerAttribute> modelKeys = _entity.ModelKeys;
            if (modelKeys.Count <= 1) return mainKey;
            long[] keys = new long[modelKeys.Count];
            int i = 0;
            foreach (IServerAttribute attribute in modelKeys)
            {
                if (attribute.IsAutoIncrement)
                {
                    // The cast (long)mainKey uses CompoundKey's explicit conversion to long.
                    keys[i] = (long)mainKey;
                }
                else if ( _enforcingAttributes != null && _enforcingAttributes.ContainsKey(attribute.Name) )
                {
                    keys[i] = CommonUtils.ConvertToLong(_enforcingAttributes[attribute.Name]);
                }
                else if ( _ordinaryAttributes != null && _ordinaryAttributes.ContainsKey(attribute.Name) )
                {
                    keys[i] = CommonUtils.ConvertToLong(_ordinaryAttributes[attribute.Name]);
                }
                i++;
            }
            return new CompoundKey(keys);
        }

        #endregion

        public ActionOperTypeCacheItem GetActionOperTypeItem(RequestInfo requestInfo)
        {
            string type = requestInfo.RequestXml.GetAttribute("action");
            long id = requestInfo.RequestXml.GetAttribute("ID").ConvertTo<long>();
            string stateAttr = requestInfo.RequestXml.GetAttribute("StateID");
            // A missing StateID is treated as state 0.
            long state = stateAttr == null ? 0 : stateAttr.ConvertTo<long>();
            var operType = DataManager.ActionRightsProvider.GetActionOperTypeItem(_entity, id, type, state);
            return operType;
        }

        protected bool HasActionRights(RequestInfo requestInfo)
        {
            // Returns true at once for entities whose provider does not require a check; the
            // lookup below uses the same action, ID and state values as GetActionOperTypeItem.
            if (!DataManager.ActionRightsProvider.IsNeedToCheck(_entity)) 
                return true;
            string type = requestInfo.RequestXml.GetAttribute("action");
            long id = requestInfo.RequestXml.GetAttribute("ID").ConvertTo<long>();
            string stateAttr = requestInfo.RequestXml.GetAttribute("StateID");
            long state = stateAttr == null ? 0 : stateAttr.ConvertTo<long>();
            bool rights = DataManager.ActionRightsProvider.HasActionRights(_entity, id, type, state, requestInfo.User);
            return rights;
        }
    }
}
