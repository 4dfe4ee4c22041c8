/*
 * Loads a list of instructions for the current user and returns it as a DataSet or a stream. The
 * source is a given folder, a document card, or the user's system box chosen by instruction type.
 * Execute calls ExecuteInternal, which first loads the parent entity row and then loads its
 * instructions child through ExecSubRequest, with paging, attribute groups and the caller's
 * constraint. If the loaded folder row has a non-zero Filter value, the work passes to a new
 * instance marked as consolidated, whose constraint limits instructions to the mail folders under
 * the root folders. For inbox-rooted reads, each receiver is checked against the user's receiver
 * ids; a mismatch reloads the user and runs one more pass that also deletes old data.
 */
using System;
using System.Collections.Generic;

using log4net;
using System.Reflection;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.DataLayer;
using System.Data;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Extensions;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using FilterConstraint = TalbeVia.Server.Repository.Constraints.FilterConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;

namespace TalbeVia.Server.Processing
{
    using Configuration = TalbeVia.Server.Constants.Configuration;
    /// <summary>
    /// Стандартный запрос для получения поручений
    /// </summary>
    public sealed class GetInstructionsListRequest : ReadRequest
    {
        private static readonly ILog log
            = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The request parameters are mutable. TranslateUnsupportedTypes may rewrite _folderId, the
        /// constructor may rewrite the paging values, and ExecuteInternal may replace _constraint
        /// and _isConsolidatedFolder.
        /// </summary>
        InstructionType _instructionType;
        long _folderId;
        long _documentId;
        int _startPosition;
        int _itemCount;
        GroupAttributes _groupAttributes;
        string[] _members;

        /// <summary>
        /// In the public constructor this comes from the XML string. During execution it may be
        /// wrapped in And groups that add a filter-folder or root-folder restriction.
        /// </summary>
        IConstraint _constraint;
        /// <summary>
        /// Only the private constructor receives true. It is called only from the filter-folder
        /// branch, which always sets a non-null _constraint first.
        /// </summary>
        bool _isConsolidatedFolder;

        bool _disableLogging;

        /// <summary>
        /// Read once, when the type is initialized, from the SkipObjectInInstruction app setting.
        /// When it is true, every read sets Hints.SkipObjectConstraint.
        /// </summary>
        static bool _skipObjectConstraint = AppSettingsHelper.GetAppSettingsBool("SkipObjectInInstruction", true);

        public static bool SkipObjectConstraint { get { return _skipObjectConstraint; } }
        /// <summary>
        /// Read once from the FilterReceiverFromShared app setting. When it is false,
        /// NeedAnalyzeReceiver returns false, so receiver checking and the second pass never
        /// happen.
        /// </summary>
        static bool enableFilterObsoleteReceivers = AppSettingsHelper.GetAppSettingsBool("FilterReceiverFromShared", true);

        /// <summary>
        /// Candidate receiver column names. FindWrongReceivers uses the first one present in the
        /// child table, so ReceiverID wins over RECEIVER. The same list tells the stream field
        /// extractor which columns to keep.
        /// </summary>
        private static readonly string[] _columnsToFilter = new string[] { WorkPlaceInstructionSchema.ReceiverID, WorkPlaceInstructionSchema.RECEIVER };


        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="container">Контейнер объектов приложения</param>
        /// <param name="user">Пользователь</param>
        /// <param name="instructionType">Тип поручения</param>
        /// <param name="folderID">ID папки с пользовательскими поручениями</param>
        /// <param name="documentID">ID карточки документа</param>
        /// <param name="startPosition">Позиция с которой начинается отбор записей</param>
        /// <param name="itemCount">Количество записей в запрошенном наборе</param>
        /// <param name="groupAttributes">Группа атрибутов, которые требуется загрузить</param>
        /// <param name="members">Список дополнительных атрибутов, которые требуется загрузить, если</param>
        /// <param name="constraint">Ограничения выборки (ограничения набора запрошенных записей)</param>
        /// <param name="disableLogging">Отключить логгирование</param>
        public GetInstructionsListRequest(IObjectContainer container, IUserData user,
            InstructionType instructionType, long folderID, long documentID,
            int startPosition, int itemCount, GroupAttributes groupAttributes,
            string[] members, string constraint, bool disableLogging)
            : this(container, user, instructionType, folderID, documentID, startPosition, itemCount, groupAttributes, members,
            ConstraintLoader.LoadXmlConstraints(constraint), false, disableLogging)
        { }

        /// <summary>
        /// Full constructor. The operation type for the base request is derived from the
        /// instruction type, so a request with disableLogging set gets a null operation type.
        /// </summary>
        GetInstructionsListRequest(IObjectContainer container, IUserData user,
            InstructionType instructionType, long folderID, long documentID,
            int startPosition, int itemCount, GroupAttributes groupAttributes,
            string[] members, IConstraint constraint, bool isConsolidatedFolder, bool disableLogging)
            : base(container, user, GetOperTypeId(instructionType, documentID, disableLogging), folderID)
        {
            _instructionType = instructionType;
            _folderId = folderID;
            _documentId = documentID;
            _startPosition = startPosition;
            _itemCount = itemCount;
            _groupAttributes = groupAttributes;
            _members = members;
            _constraint = constraint;
            _isConsolidatedFolder = isConsolidatedFolder;
            _disableLogging = disableLogging;

            // Runs after the fields are assigned because it takes _itemCount and _startPosition by
            // ref and may change them to the user's row limit for this request kind. A transferred
            // request receives values that were already limited, and they are limited again here.
            Request.LimitRowCount(ListRequestKind.Mail, User, ref _itemCount, ref _startPosition);
        }

        /// <summary>
        /// тип операции по типу поручения
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        static string GetOperTypeId(InstructionType type, long documentId, bool disableLogging)
        {
            // A null operation type is returned whenever logging is disabled, before the document
            // or type checks are reached.
            if (disableLogging)
                return null;
            
            // Any positive document id wins over the instruction type. For example, INBOX with
            // documentId 42 yields "DOCMESSAGE".
            if (documentId > 0)
                return "DOCMESSAGE";

            switch (type)
            {
                case InstructionType.INBOX:
                    return OperTypeId.INBOXVIEW;
                case InstructionType.PROJECTBOX:
                    return OperTypeId.PROJECTBOXVIEW;
                case InstructionType.OUTBOX:
                    return OperTypeId.OUTBOXVIEW;
                case InstructionType.INBOXARCHIVE:
                    return OperTypeId.VIEWINBOXARCHIVE;
                case InstructionType.OUTBOXARCHIVE:
                    return OperTypeId.VIEWOUTBOXARCHIVE;
                // Both archive variants map to the same operation type. Any type not listed,
                // including the BasedByData kinds, falls to ACCESSBOXVIEW.
                case InstructionType.ACCESSBOXARCHIVE1:
                case InstructionType.ACCESSBOXARCHIVE2:
                    return OperTypeId.ACCESSBOXARCHIVEVIEW;
                default:
                    return OperTypeId.ACCESSBOXVIEW;
            }

        }

        /// <summary>
        /// Метод выполняет запрос.
        /// </summary>
        public sealed override void Execute()
        {
            // The first pass returns false only when it found a receiver outside the user's set
            // and requested a user reload. The second pass runs with firstPass false, so it cannot
            // request a third pass, and its result is ignored.
            if (!ExecuteInternal(true))
                ExecuteInternal(false);
        }

        internal bool ExecuteInternal(bool firstPass)
        {
            IServerEntity entity = null;
            IServerRepository repos = Container.DataManager.RepositoryManager.CurrentRepository;
            // Old data is deleted only on the retry pass triggered by wrong receivers.
            bool deleteOldData = !firstPass;

            // This must run before the branch checks below. For OUTBOXARCHIVE and
            // AccessBoxArchiveNeedCheck it replaces a missing folder id with a fixed system
            // folder, so those types are read as folders from here on.
            TranslateUnsupportedTypes();

            // Exactly one shape of arguments is accepted: a folder without a document, a document
            // without a folder, no folder and no document, or a consolidated request. Anything
            // else, such as folder 5 with document 7, throws at the else branch.
            if (_folderId > 0 && _documentId == -1 && !_isConsolidatedFolder)
            {
                // анализируем поручения в указанной папке
                UpdateFolderOnRead(_folderId, deleteOldData);
                entity = repos.GetEntity(WorkPlaceSchema.ABSTRACTINSTRUCTIONFOLDER);
            }
            else if (_documentId > 0 && _folderId == -1)
            {
                //рассматриваем поручения по карточке документа

                entity = repos.GetEntity(DocumentSchema.ENTITY_NAME);
            }
            else if (_documentId == -1 && _folderId == -1 || _isConsolidatedFolder)
            {
                // анализируем поручения по папке пользователя

                // Для системных папок надо обновить атрибуты при загрузке
                if (_instructionType == InstructionType.INBOX)
                {
                    // System boxes are refreshed before reading, so the instruction rows loaded
                    // later reflect the update. On the retry pass, old shared mail is deleted as
                    // well.
                    UpdateFolderOnRead(WorkPlaceSchema.INBOX, deleteOldData);
                }
                else if (_instructionType == InstructionType.INBOXARCHIVE)
                {
                    UpdateFolderOnRead(WorkPlaceSchema.INBOXARCHIVE, deleteOldData);
                }

                // A consolidated request reads through the abstract folder entity even when no
                // folder id was given, so the Filter check below is skipped for it.
                if (!_isConsolidatedFolder)
                {
                    entity = repos.GetEntity(WorkPlaceSchema.CURRENTUSER);
                }
                else
                {
                    entity = repos.GetEntity(WorkPlaceSchema.ABSTRACTINSTRUCTIONFOLDER);
                }
            }
            else
            {
                throw new ServerException(log, "Некорректно переданы параметры в конструктор объекта GetInstructionsListRequest. folderID={0}, documentID={1}, instructionType={2}", _folderId, _documentId, _instructionType);
            }

            if (_documentId == -1)
            {
                // Instruction rules are applied only when no document card is being read.
                InstructionUtils.ProcessRules(Container.DataManager, User, _instructionType);
            }

            DataSet dataSet = null;
            ReadQuery baseQuery = new ReadQuery(entity);
            // The first query loads only the parent entity row with the Instructions attribute
            // group. The instructions themselves come from the second query.
            AddLoadingAttributes(baseQuery, GroupAttributes.Instructions, null);
            // отчечаем папку
            if (_folderId > 0 && !_isConsolidatedFolder)
            {
                // For a consolidated request the folder key is not constrained here, because the
                // filter constraint built earlier restricts the instructions instead.
                AttributeConstraint ac = AttributeConstraint.Equal(entity.SingleModelKey,
                   _folderId);
                baseQuery.AddConstraint(ac);
            }
            // отсекаем документ
            if (_documentId > 0)
            {
                AttributeConstraint ac = AttributeConstraint.Equal(entity.SingleModelKey,
                       _documentId);
                baseQuery.AddConstraint(ac);
            }
            try
            {
                // выполняем первый запрос
                dataSet = SimpleDataLoader.GetData(Container.DataManager, baseQuery, User).Data;
                // An empty result is thrown inside the try block, so the catch below wraps it in a
                // second ProcessingException that carries the entity name.
                if (dataSet == null
                    || dataSet.Tables.Count == 0)
                {
                    throw new ProcessingException(log,
                        "Возвратился пустой набор данных типа {0}, запрос GetInstructionsListRequest",
                        entity.Name);
                }
            }
            catch (Exception ex)
            {
                throw new ProcessingException(log, ex,
                    "Возникли ошибки при получении объекта типа {0}, запрос GetInstructionsListRequest",
                    entity.Name);
            }

            // Decided before any data is read, from the folder's root or from the instruction
            // type. See NeedAnalyzeReceiver.
            bool needFilterReceiver
                = NeedAnalyzeReceiver(_folderId, _instructionType, Container.DataManager);
            // выполняем второй запрос
            IServerChild child = entity.GetChild(WorkPlaceSchema.INSTRUCTIONS);

            // Without a folder, document or consolidation, the child is chosen by instruction
            // type. For example, an INBOX request reads the child that TypeToChild maps INBOX to,
            // and an unmapped type is refused.
            if (_folderId <= 0 && _documentId <= 0 && !_isConsolidatedFolder)
            {
                //для папок, не являющихся родительскими (т.е. ежедневник, входящие и т.д. а не конкретная папка) 
                //делаем отбор поручений только по их типу
                string childName;
                if (!InstructionMaps.TypeToChild.TryGetValue(_instructionType, out childName))
                    throw new OperationDeniedException(log, "Недопустимый тип поручения: {0}", _instructionType);

                child = entity.GetChild(childName);
            }

            int rootFolderId = 0;
            List<long> rootFolders = new List<long>(10);
            // For BasedByData kinds the roots are the base folders computed for the user folder.
            // An empty list is an error, because the consolidated constraint below needs at least
            // one root.
            if (_instructionType == InstructionType.BasedByData
                || _instructionType == InstructionType.BasedByDataNeedCheck)
            {
                List<long> brd = InstructionUtils.ConstructBaseFoldersForUserFolder(_folderId,
                    Container.DataManager, User);
                if (brd.Count == 0)
                    throw new ProcessingException(log, "Не определены базовые для папки: folderID={0}", _folderId);
                rootFolders.AddAll(brd);
            }
            else if (_folderId <= 0 || InstructionMaps.RootFolders.TryGetValue(_instructionType, out rootFolderId))
            {
                // папка не указана или корневая папка определена по типу поручения
                rootFolders.Add(rootFolderId);
            }
            else
            {
                throw new ProcessingException(log, "Неожиданный тип поручений {0} у пользователя", _instructionType);
            }

            if (!_isConsolidatedFolder)
            {
                DataTable dTable = dataSet.Tables[0];
                if (dTable != null && dTable.Rows.Count > 0)
                {
                    if (dTable.Columns.Contains(WorkPlaceSchema.Filter))
                    {
                        // Only the first row is examined. A non-null, non-zero Filter value marks
                        // the folder as a filter folder, and it is served by a new consolidated
                        // request instead of this one.
                        object folder = dTable.Rows[0][WorkPlaceSchema.Filter];

                        if (folder != null && folder != DBNull.Value)
                        {
                            // Результатом запроса была папка. Выполняем повторный запрос для этой папки

                            int newFolder = CommonUtils.ConvertTo<int>(folder);
                            if (newFolder != 0)
                            {
                                // This instance is also marked consolidated, and the value is
                                // passed to the new request. Its constructor cannot otherwise
                                // receive true.
                                _isConsolidatedFolder = true;
                                // The filter is combined with any caller constraint by And. For
                                // example, caller constraint C and filter folder 12 give And(C,
                                // Filter(key, 12)).
                                FilterConstraint filterConstraint = new FilterConstraint(child.Entity.SingleModelKey.Name, newFolder, false);
                                filterConstraint.SetEntity(child.Entity);
                                if (_constraint == null)
                                    _constraint = filterConstraint;
                                else
                                {
                                    GroupConstraint gs = new GroupConstraint(ConstraintGroups.And);
                                    gs.AddSubConstraint(_constraint);
                                    gs.AddSubConstraint(filterConstraint);
                                    _constraint = gs;
                                }

                                GetInstructionsListRequest newRequest =
                                    new GetInstructionsListRequest(Container, User,
                                    _instructionType, _folderId, _documentId,
                                    _startPosition, _itemCount, _groupAttributes,
                                    _members, _constraint, _isConsolidatedFolder, _disableLogging);

                                // The constructor does not take these settings, so they are copied
                                // before the hand-off. Returning true keeps Execute from starting
                                // a retry pass.
                                newRequest.Container = Container;
                                newRequest.MemoryStreamLimit = MemoryStreamLimit;
                                newRequest.ResultSerialization = ResultSerialization;
                                Container.BusinessRequestManager.TransferToRequest(newRequest);
                                return true;
                            }

                        }
                    }
                }
            }

            // Hints are set just before the sub-request so that both the streaming and the DataSet
            // paths receive them.
            if (Configuration.ReadViaTempTable)
            {
                Hints.ReadViaTempTable = true;
            }

            if (SkipObjectConstraint)
            {
                Hints.SkipObjectConstraint = true;
            }

            bool executeSubRequest;
            if (_isConsolidatedFolder)
            {
                IServerEntity abstractInstructionFolderEntity = repos.GetEntity(WorkPlaceSchema.ABSTRACTINSTRUCTIONFOLDER);
                // The child is reset to the generic instructions child, undoing any choice made by
                // type earlier. The link entity's FolderID and the ParentRef/ToRef references come
                // from its many-to-many definition.
                child = entity.GetChild(WorkPlaceSchema.INSTRUCTIONS);
                IMany2ManyChild instructionsChild = child as IMany2ManyChild;
                var fromRef = instructionsChild.ParentRef;

                // Without a parent reference, _constraint is left as it is and only the filter
                // constraint applies.
                if (fromRef != null)
                {
                    GroupConstraint gs = new GroupConstraint(ConstraintGroups.And);
                    gs.AddSubConstraint(_constraint);

                    // Each root adds an in-query on the instruction key. It takes the link entity
                    // rows whose FolderID is among the results of GetUserAllMailFolders, called
                    // with that root and IncludeParent 1. One root adds the in-query directly;
                    // several roots are joined by Or.
                    if (rootFolders.Count == 1)
                    {
                        InQueryConstraint inSubConstraint = new InQueryConstraint(instructionsChild.Entity.ModelKeys[instructionsChild.ParentRef.KeyNumber],
                                instructionsChild.LinkEntity, instructionsChild.ToRef);
                        var param = new KeyValuePair<string, object>[]{ new KeyValuePair<string,object>("FolderID", rootFolders[0]), 
                            new KeyValuePair<string,object>("IncludeParent", 1)};
                        InFunctionConstraint inConstraint = new InFunctionConstraint(instructionsChild.LinkEntity.GetAttribute("FolderID"),
                            abstractInstructionFolderEntity.GetMethod("GetUserAllMailFolders"), param);
                        inSubConstraint.Constraint = inConstraint;
                        gs.AddSubConstraint(inSubConstraint);
                    }
                    else
                    {
                        GroupConstraint orGroup = new GroupConstraint(ConstraintGroups.Or);
                        foreach (long rootFolder in rootFolders)
                        {
                            InQueryConstraint inSubConstraint = new InQueryConstraint(instructionsChild.Entity.ModelKeys[instructionsChild.ParentRef.KeyNumber],
                                instructionsChild.LinkEntity, instructionsChild.ToRef);
                            var param = new KeyValuePair<string, object>[]{ new KeyValuePair<string,object>("FolderID", rootFolder), 
                            new KeyValuePair<string,object>("IncludeParent", 1)};
                            InFunctionConstraint inConstraint = new InFunctionConstraint(instructionsChild.LinkEntity.GetAttribute("FolderID"),
                                abstractInstructionFolderEntity.GetMethod("GetUserAllMailFolders"), param);
                            inSubConstraint.Constraint = inConstraint;
                            orGroup.AddSubConstraint(inSubConstraint);
                        }
                        gs.AddSubConstraint(orGroup);
                    }
                    
                    // The final constraint is And(existing constraint, root-folder restriction).
                    // It is stored back in _constraint and passed to ExecSubRequest.
                    _constraint = gs;
                }

                // The consolidated path passes false and every other path passes true. This is the
                // only difference in how ExecSubRequest is called between them.
                executeSubRequest = false;
            }
            else
            {
                executeSubRequest = true;
            }

            using (DisposableList disposeList = new DisposableList())
            {
                IStreamDataWriter memoryDataWriter = null;
                // In DataSet mode the receivers are read from the loaded data itself. In stream
                // mode the child rows go to the stream, so they are read from the extractor
                // instead.
                DataSet receiversData = dataSet;

                if (ResultSerialization == SerializationMode.STREAM)
                {
                    //Создать поток памяти
                    var memoryStream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor);
                    // The stream and the writer are owned by disposeList and disposed when the
                    // using block ends, after Response has been obtained from the writer.
                    disposeList.Add(memoryStream);

                    //Создать врайтер с данными
                    memoryDataWriter = new StreamDataWriter(memoryStream, entity.Name);
                    disposeList.Add(memoryDataWriter);
                    memoryDataWriter.Append(dataSet);
                    var fieldExtractor = new DataFieldExtractor(child.Name, child.Entity, _columnsToFilter);
                    // The callback is registered before ExecSubRequest so that it sees the child
                    // rows as they are written. It keeps only the receiver columns, which
                    // FindWrongReceivers needs afterwards.
                    memoryDataWriter.RegisterCallback(child.Name, true, fieldExtractor);

                    ExecSubRequest(entity, child, dataSet, memoryDataWriter,
                        _startPosition, _itemCount,
                        _groupAttributes, _members, _constraint, Hints, null, executeSubRequest);
                    receiversData = fieldExtractor.DataSet;
                }
                else
                    ExecSubRequest(entity, child, dataSet,
                        _startPosition, _itemCount,
                        _groupAttributes, _members, _constraint, Hints, null, executeSubRequest);

                if (needFilterReceiver)
                {
                    // The check runs only on the first pass. This limits the reload-and-retry
                    // cycle to one extra pass.
                    if (firstPass
                        && FindWrongReceivers(receiversData, child))
                    {
                        // иногда бывает, что RAM выбирает по какой-то стратегии неверный индекс
                        // поэтому перезагружаем пользователя и отсылаем запрос заного
                        log.WarnFormat("ExecuteInternal: Запрошен второй проход для очистки поручений. userID={0}",
                            User.ID);
                        // The user is reloaded before returning false, so the retry pass sees a
                        // refreshed receiver set.
                        User.RequestReload();
                        return false;
                    }
                }
                // This runs only when neither a folder nor a document was given; a folder set by
                // TranslateUnsupportedTypes counts as given.
                if (_documentId == -1 && _folderId == -1)
                {
                    // если загружали и оглавления папки - удалить, потому что отдаем список поручений, а не папку
                    dataSet.Tables.Remove(WorkPlaceSchema.CURRENTUSER);
                }

                if (memoryDataWriter == null)
                {
                    SetResponse(dataSet);
                }
                else
                    Response = memoryDataWriter.GetStream();

            }
            return true;
        }

        /// <summary>
        /// Returns true on the first child row whose receiver is not among the user's receiver ids.
        /// For example, with ids {5, 7} and rows 5, 9, 7, it logs 9 and returns true. An empty
        /// table returns false.
        /// </summary>
        bool FindWrongReceivers(DataSet data, IChild child)
        {
            HashSet<long> userReceivers = null;
            // Built as a set so that each row costs one lookup instead of a scan of the user's
            // receiver array.
            userReceivers = new HashSet<long>(User.UserAsReceiverArray);
            DataTable dt = data.Tables[child.Name];
            DataColumn dc = null;
            foreach (string col in _columnsToFilter)
            {
                dc = dt.Columns[col];
                if (dc != null)
                    break;
            }

            if (dc == null)
                return false; // колонка не найдена - это не должно произойти, но на всякий случай используем как флаг успешного респонса

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The cell is converted to long before the lookup, so the receiver column may hold
                // any type that CommonUtils.ConvertToLong accepts.
                long x = CommonUtils.ConvertToLong(dt.Rows[i][dc]);
                if (!userReceivers.Contains(x))
                {
                    log.WarnFormat("FindWrongReceivers. Found {3}. User={0}, folder={1}, type={2}.",
                        User.ID, _folderId, _instructionType, x);
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Decides whether the receiver check applies. Either setting disables it first. With a
        /// folder, the check applies only when the folder is the inbox or its archive, or when its
        /// root is. Without a folder, it applies only to the INBOX and INBOXARCHIVE types.
        /// </summary>
        private static bool NeedAnalyzeReceiver(long folderId, InstructionType instructionType, IDataManagerEx dataManager)
        {
            if (!enableFilterObsoleteReceivers)
            {
                log.Debug("NeedFilterReceiver. Advanced receiver filtering disabled");
                return false;
            }

            if (InstructionUtils.AlwaysDeleteOldSharedMail)
            {
                log.Debug("NeedFilterReceiver. Не используем фильтрацию, потому что не нужно");
                return false;
            }

            if (folderId > 0)
            {
                // A requested folder that is itself a system root is accepted without the root
                // lookup.
                switch (folderId)
                {
                    case WorkPlaceSchema.INBOX:
                    case WorkPlaceSchema.INBOXARCHIVE:
                        {
                            log.DebugFormat("NeedFilterReceiver. Requested root folder {0}",
                                folderId);
                            return true;
                        }
                }

                // Other folders are resolved to their root, and the same two roots are checked
                // again. Any other root returns false without looking at the instruction type.
                folderId = InstructionUtils.GetRootForFolder(folderId, dataManager);

                log.DebugFormat("NeedFilterReceiver. Detected root folder {0}",
                                folderId);

                switch (folderId)
                {
                    case WorkPlaceSchema.INBOX:
                    case WorkPlaceSchema.INBOXARCHIVE:
                        {

                            return true;
                        }
                }
                return false;
            }

            log.DebugFormat("NeedFilterReceiver. Check by instruction type {0}",
                instructionType);

            switch (instructionType)
            {
                case InstructionType.INBOX:
                case InstructionType.INBOXARCHIVE:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Applies only when neither a folder nor a document was given, and only to the two types
        /// listed. Other types keep a folder id of zero or less and are served by type.
        /// </summary>
        void TranslateUnsupportedTypes()
        {
            if (_folderId <= 0 && _documentId <= 0)
            {
                switch (_instructionType)
                {
                    case InstructionType.OUTBOXARCHIVE:
                        {
                            _folderId = WorkPlaceSchema.OUTBOXARCHIVE;
                        }
                        break;
                    case InstructionType.AccessBoxArchiveNeedCheck:
                        {
                            _folderId = WorkPlaceSchema.INBOXNMCARCHIVE;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Passes the current container's data manager and user. deleteOldSharedMail is true only
        /// on the retry pass.
        /// </summary>
        private void UpdateFolderOnRead(long folderID, bool deleteOldSharedMail)
        {
            InstructionUtils.UpdateFolderOnRead(folderID,
                Container.DataManager, User, deleteOldSharedMail);
        }
    }
}
