/*
 * Returns a named child list of a container object, such as a document's list of related items, as
 * a DataSet or as a stream. Execute first tries the list cache, but only in refresh mode. It then
 * tries to hand the request over to another request type. Otherwise it loads the single container
 * row and runs a sub-request for the list below it. In stream mode, the container row and the list
 * rows go through one StreamDataWriter. That writer writes into either a caller-supplied
 * DoubleStream or a new hybrid stream, and callers may register per-table filters on it
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.Processing.ListCache;
using Constraint = TalbeVia.Repository.Constraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	/// <summary>
	/// Запрос получения списка
	/// </summary>
	public sealed class GetNamedListRequest : ReadRequest
	{
	    private readonly CompoundKey _containerID;
	    private readonly string _containerType;
	    private readonly string _listName;
	    private readonly int _skip;
	    private readonly int _count;
	    private readonly GroupAttributes _listMode;
	    private readonly string[] _additionalMembers;
	    private readonly string _listConstraint;
        /// <summary>
        /// Flag set; only the Refresh bit is read here. It turns on the cache lookup and marks the
        /// request as background for the user.
        /// </summary>
        private GetListOptions _getListOptions; 

        /// <summary>
        /// Created on the first AddStreamFilter call and left null if none is added. Each tuple
        /// holds a table name, a data-filter flag and a callback. The entries are registered on the
        /// writer in the order they were added.
        /// </summary>
        private List<Tuple<string, bool, IDataWriterCallback>> _streamFilters = null;
        /// <summary>
        /// Set through SetStreamHolder. When set, it is used instead of a new stream and is not
        /// disposed here, so the caller keeps ownership of it.
        /// </summary>
        private DoubleStream _streamHolder = null;

	    public GetNamedListRequest(IObjectContainer container, IUserData user,
	        CompoundKey containerID, string containerType, string listName, int skip, int count, 
	        GroupAttributes listMode, string[] additionalMembers = null, string listConstraint = null, GetListOptions options = default(GetListOptions))
            : base(container, user, null, null)
	    {
	        _listConstraint = listConstraint;
	        _additionalMembers = additionalMembers;
	        _listMode = listMode;
	        _count = count;
	        _skip = skip;
	        _listName = listName;
	        _containerType = containerType;
	        _containerID = containerID;
            _getListOptions = options;
	    }

        public override bool IsBackgroundForUser { get { return (_getListOptions & GetListOptions.Refresh) != 0; } }

	    #region Methods

        public void AddStreamFilter(string tableName, bool isDataFilter, IDataWriterCallback callback)
        {
            // The list is created lazily, so a request with no filters never allocates it.
            if (_streamFilters == null)
            {
                _streamFilters = new List<Tuple<string, bool, IDataWriterCallback>>();
            }
            _streamFilters.Add(new Tuple<string, bool, IDataWriterCallback>(tableName, isDataFilter, callback));
        }

	    /// <summary>
	    /// Выполнить запрос
	    /// </summary>
	    public override void Execute()
	    {
            // проверка кэша + заполнение его
            if (ListCacheUtils.ListCacheEnabled &&
                IsRefreshMode &&
                TryGetCachedList())
            {
                return ;
            }

            // выполняем транляцию запроса в запрос другого типа
            IRequest newRequest = TranslateRequest();

            // в случае удачнйо трансляции происходит перенаправление текушего запроса другому
            if (newRequest != null) 
            {
                log.DebugFormat("GetNamedListRequest: транслирован в {0}, container {1}", newRequest.GetType().Name, _containerID);
                // The other request produces the response in place of this one, so this request
                // must not go on to load data itself.
                Container.BusinessRequestManager.ReturnTransferToRequest(this, newRequest);
                return;
            }

            // рабочий цикл запроса
            using (var disposables = new DisposableList())
            {
                IStreamDataWriter dataWriter = null;
                if (ResultSerialization == SerializationMode.STREAM)
                {
                    // The caller's stream is deliberately not added to the disposables list; only
                    // a stream created here is disposed when the using block ends.
                    var ds = _streamHolder; 
                    if (ds == null)
                    {
                        ds = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor);
                        disposables.Add(ds);
                    }
                    
                    dataWriter = new StreamDataWriter(ds, _containerType);
                    disposables.Add(dataWriter);

                    // Callbacks are registered before GetData writes anything, so every table
                    // written afterwards passes through them.
                    if (_streamFilters != null)
                    {
                        foreach (var tuple in _streamFilters)
                        {
                            dataWriter.RegisterCallback(tuple.Item1, tuple.Item2, tuple.Item3);
                        }
                    }
                }

                var data = GetData(dataWriter);
                // GetData returns a DataSet when there is no writer, or when the container record
                // was missing even in stream mode. Otherwise it returns the writer, and Response
                // becomes its stream.
                var dataSet = data as DataSet;
                if (dataSet != null)
                {
                    SetResponse(dataSet);
                }
                else
                {
                    Response = dataWriter.GetStream();
                }
            }
	    }

        private bool IsRefreshMode { get { return (_getListOptions & GetListOptions.Refresh) != 0; } }

        private bool TryGetCachedList()
        {
            // A null list ID means this combination of container, list, paging, mode, members,
            // constraint and user is not cacheable.
            var listId = ListCacheUtils.CanBeCached(
                Container.DataManager.RepositoryManager.CurrentRepository,
                _containerID,
                _containerType,
                _listName,
                _skip,
                _count,
                _listMode,
                _additionalMembers,
                _listConstraint,
                User
            );

            if (listId == null)
            {
                return false;
            }

            DataSet ds;
            // When the container record does not exist, the answer is an empty DataSet. True is
            // returned so that Execute stops there.
            if (!GetContainerDataSet(GetEntity(_containerType), out ds))
            {
                SetResponse(ds);
                return true;
            }

            // Maps the serialization mode to the cached form. STREAM maps to Stream, DATASET maps
            // to DataSet, and any other mode falls back to String.
            ListResultType resultType = ListResultType.String;
            if (ResultSerialization == SerializationMode.STREAM)
            {
                resultType = ListResultType.Stream;
            }
            else if (ResultSerialization == SerializationMode.DATASET)
            {
                resultType = ListResultType.DataSet;
            }

            var result = Container.DataManager.Cache.GetListData(listId, resultType);
            if (result == null)
            {
                // A cache miss returns false, and Execute then builds the list normally.
                return false;
            }

            Response = result;
            log.InfoFormat("TryGetCachedList. Get cached container={0}", listId);
            return true;
        }

        /// <summary>
	    /// Получить список
	    /// </summary>
	    private object GetData(IStreamDataWriter parentData)
	    {
            var containerEntity = GetEntity(_containerType);
	        var listChild = containerEntity.GetChild(_listName);
            // The client's XML constraint is parsed first; for one entity it is then wrapped in
            // extra conditions.
            var entConstraint = ConstraintLoader.LoadXmlConstraints(_listConstraint);
	        var entityName = containerEntity.Name;
            // для получения списка ДОКУМЕНТОВ РАСПОЗНАЮ переопределим отбор - для распознавания имен
            if (entityName == "DOCUMENTNAMERECOGNITION")
	        {
	            entConstraint = GetDocumentNameRecognitionConstraint(entConstraint);
	        }

            DataSet resultData;
	        // A missing container row ends the request with the empty DataSet, and no sub-request
	        // is run.
	        if (!GetContainerDataSet(containerEntity, out resultData))
	        {
	            return resultData;
	        }

            IServerEntity childEntity = listChild.Entity;
            // Local copies are used so that LimitRowCount can shrink the requested page by ref
            // without changing the stored fields.
            int count = _count, skip = _skip;
            
            if (childEntity.LimitLists)
            {
                Request.LimitRowCount(ListRequestKind.Documents, User, ref count, ref skip);
            }

            using (var context = new RequestContext())
	        {
                if (containerEntity.IsSuccessorOf(GetEntity("DOCUMENT")))
                {
                    var documentInfo = new DocumentRequestInfo
                    {
                        DocumentID = ObjectID.ConvertToLong()
                    };
                    context.SetData<IDocumentRequestInfo>(documentInfo);
                    // When the request has no object ID, the document ID is taken from the A_ID of
                    // the loaded container row. This happens only if that row exists; abstract or
                    // keyless containers leave the DataSet without tables.
                    if (!ObjectID.HasValue && resultData.Tables.Count > 0 && resultData.Tables[0].Rows.Count > 0)
                    {
                        context.GetData<IDocumentRequestInfo>().DocumentID= DataSetTools.AsLong(resultData.Tables[0].Rows[0], MainConstants.A_ID);
                    }

                    // The check runs only for document containers, and only after the document
                    // info has been put into the context.
                    if (string.Compare(listChild.Name, "SHEAFS", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        throw new OperationDeniedException(log,
                            "SHEAFS is a client function only");
                    }
                }

                if (parentData == null)
                {
                    ExecSubRequest(containerEntity, listChild, resultData, skip, count, 
                        _listMode, _additionalMembers, entConstraint, null, context, true);
                }
                else
                {
                    // The container row is written to the stream first so that the list tables
                    // follow it. The writer itself is returned instead of the DataSet.
                    parentData.Append(resultData);
                    ExecSubRequest(containerEntity, listChild, 
                        resultData, parentData, skip, count, 
                        _listMode, _additionalMembers, entConstraint, null, context, true);
                    return parentData;
                }
            }


	        return resultData;
	    }

        private bool GetContainerDataSet(IEntity containerEntity, out DataSet dataSet)
        {
            // An empty DataSet is assigned up front, so callers get a non-null object even on the
            // false path.
            dataSet = new DataSet();

            // Abstract entities and entities without model keys have no row to load, so success is
            // reported with the empty DataSet.
            if (containerEntity.Abstract || containerEntity.ModelKeys.Count == 0)
            {
                return true;
            }
            var constraint = Constraint.CreateModelKeyConstraint(_containerID, containerEntity);

	        var query = new ReadQuery(containerEntity, constraint);
            // Only the container's own attributes are loaded (NoMembers), and at most one row is
            // read by its model key.
            ReadRequest.AddLoadingAttributes(query, GroupAttributes.NoMembers, null);
            query.StartFrom = 0;
            query.Count = 1;

            var loadResult = Container.DataManager.GetData(query, User);
            var ds = loadResult.Data;

            if (ds.Tables[0].Rows.Count == 0)
            {
                log.InfoFormat("GetContainerDataSet. Отсутсвует запись для [{0}]={1}", containerEntity, _containerID);
                return false;
            }

            dataSet = ds;
            return true;
        }

        private IConstraint GetDocumentNameRecognitionConstraint(IConstraint baseConstraint)
	    {
            var jConstraint = GetAvailableJournalsConstraint();

            const string parameterName = "SheafDateInterval";
            var daysText = this.GetOption<string>(parameterName);
            // Int32.Parse throws if the option is missing or not numeric. For example, "30" gives
            // a lower bound 30 days before the current local time.
            var days = Int32.Parse(daysText);
            var date = DateTime.Now.AddDays(-days);
            // ограничение по дате регистрации
            var eRegisteredDocument = GetEntity(MainConstants.E_REGISTEREDDOCUMENT);
            var regDateAttr = eRegisteredDocument.GetAttribute(MainConstants.A_REGISTRATIONDATE);
	        var registrationDateConstraint = new AttributeConstraint(ConstraintOperations.NotLess, regDateAttr, date);
            const ConstraintGroups group = ConstraintGroups.And;
	        // All three conditions must hold: the registration date is on or after the bound, the
	        // journal is available to the user, and the client's own constraint is met.
	        return new GroupConstraint(@group, registrationDateConstraint, jConstraint, baseConstraint);
	    }

	    private IConstraint GetAvailableJournalsConstraint()
	    {
	        return GetDocumentsListRequest.GetAvailableJournalsConstraint(User, Container.DataManager);
	    }

        private IServerEntity GetEntity(string entityName)
        {
            return Container.DataManager.RepositoryManager.GetEntity(entityName);
        }

        // устанавливает поток - как ресурс, ответственность за обход которого лежит на вызывающей стороне  
        public void SetStreamHolder(DoubleStream streamHolder)
        {
            _streamHolder = streamHolder;
        }

	    /// <summary>
        /// Превращает запрос GetNamedListRequest в запрос другого типа.
        /// Первоначально для нужд фасетного поиска
        /// </summary>
        /// <returns>Запрос другого типа. null если запрос не подлежит трансляции</returns>
        private IRequest TranslateRequest()
        {
            IServerEntity entity = GetEntity(_containerType);
            string entityName = entity.Name;
            switch (entityName)
            {
                // Only instruction folders can be translated; every other entity falls through to
                // return null.
                case MainConstants.E_INSTRUCTIONFOLDER:
                    {
                        var listChild = entity.GetChild(_listName);
                        if (listChild.Name == MainConstants.A_INSTRUCTIONS)
                        {
                            var containerID = (long) _containerID;

	                        var dataSource = Container.DataManager;
                            // Only consolidated folders are redirected; ordinary instruction
                            // folders are listed by the normal path.
                            var isConsolidated = InstructionUtils.IsConsolidated(containerID, dataSource);
                            if (isConsolidated)
                            {
                                log.DebugFormat("TranslateRequest: consolidated folder {0}", containerID);
                                var folderRootType = InstructionUtils.GetRootForFolder(containerID, dataSource); 
                                InstructionType folderType;
                                InstructionUtils.DetectFolderType(folderRootType, out folderType);
                                // The paging, mode, members and constraint of this request are
                                // passed through. MemoryStreamLimit and ResultSerialization are
                                // copied as well, so the replacement answers in the same format.
                                return new GetInstructionsListRequest(Container, User, folderType, containerID, -1, _skip, _count, _listMode, _additionalMembers, _listConstraint, false)
                                {
                                    Container = Container,
                                    MemoryStreamLimit = MemoryStreamLimit,
                                    ResultSerialization = ResultSerialization
                                };
                            }
                        }
                    }
                    break;
            }
           
            return null;
        }

        #endregion

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
