/*
 * Returns one page of documents, for a single journal, for all documents of a type, or for a
 * search folder. The entity name comes from the document type plus the journal's document type ID,
 * or is NOTDELETEDDOCUMENT for search folders. The caller's XML constraint is always applied.
 * Journals add access and filter constraints, and search folders are limited to the user's
 * available journals unless the SEARCHALLDOCUMENT operation is allowed. The main rows and each
 * child node are then loaded either straight into a stream writer or into a DataSet.
 */
using System.Data;
using System.Linq;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.DataLayer.Interfaces.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.Repository;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using FilterConstraint = TalbeVia.Server.Repository.Constraints.FilterConstraint;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;

namespace TalbeVia.Server.Processing
{
    public class GetDocumentsListRequest : ReadRequest
    {
        private readonly long _journalID;
        private readonly int _startPosition;
        private readonly int _itemCount;
        private readonly GroupAttributes _attributesGroup;
        private readonly string[] _members;
        private readonly IConstraint _constraint;
        private readonly bool _isSearchFolder;
        private readonly DocumentType _docType;
        /// <summary>
        /// When set, Execute sets the SkipFullTextSearch query hint.
        /// </summary>
        private readonly bool _skipFullTextSearch;
        #region Constructor
        /// <summary>
        /// LimitRowCount takes the count and start by ref, so it can change them for the Documents
        /// list kind before Execute uses them for paging.
        /// </summary>
        public GetDocumentsListRequest(IObjectContainer container, IUserData user, long journalID,
            int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes,
            string[] members, string constraint, DocumentType docType)
            : base(container, user, "DOCUMENTLIST", journalID)
        {
            _journalID = journalID;
            _startPosition = startPosition;
            _itemCount = itemCount;
            _isSearchFolder = isSearchFolder;
            _attributesGroup = groupAttributes;
            _members = members;
            _constraint = ConstraintLoader.LoadXmlConstraints(constraint);
            _docType = docType;
            _skipFullTextSearch = skipFullTextSearch;
            // Ограничение количества строк для данного варианта запроса
            Request.LimitRowCount(ListRequestKind.Documents, User, ref _itemCount, ref _startPosition);
        }

        #endregion

        #region Methods

        public override void Execute()
        {
            log.Debug("Метод Execute, вход");

            IServerEntity entity = null;
            var rep = Container.DataManager.RepositoryManager.CurrentRepository;
            string baseEntityName;
            // Unlike GetDocumentEntityName, an unknown type throws here instead of defaulting to
            // DOCUMENT.
            switch (_docType)
            {
                case DocumentType.RegisteredDocument:
                    baseEntityName = "REGISTEREDDOCUMENT";
                    break;
                
                case DocumentType.RegisteredArchiveDocument:
                    baseEntityName = "REGISTEREDARCHIVEDOCUMENT";
                    break;
                
                case DocumentType.DocumentProject:
                    baseEntityName = "DOCUMENTPROJECT";
                    break;
                
                case DocumentType.AllDocuments:
                    baseEntityName = "DOCUMENT";
                    break;

                default:
                    throw new ProcessingException(log, "Unknown document type: {0}", _docType);
            }
            
            // Example: RegisteredDocument with a journal whose document type ID is 42 gives
            // "REGISTEREDDOCUMENT_42", and a journal ID of -1 gives "REGISTEREDDOCUMENT". A search
            // folder overrides both cases.
            string entityName = _isSearchFolder ? "NOTDELETEDDOCUMENT"
                : (_journalID != -1 ? baseEntityName + "_" + this.GetDocumentTypeID(_journalID) : baseEntityName);
            entity = rep.GetEntity(entityName);
            if (entity == null)
                throw new ProcessingException(log, "Сущность {0} не найдена в репозитории", entityName);

            ReadQuery query = new ReadQuery(entity, null);
            ReadRequest.AddLoadingAttributes(query, _attributesGroup, _members);


            // Binds the caller's parsed constraint to the resolved entity before adding it.
            if (_constraint != null)
            {
                _constraint.SetEntity(entity);
                query.AddConstraint(_constraint);
            }
            if (!_isSearchFolder)
            {
                if (_journalID != -1)
                {
                    long journalCode = GetFilterID(_journalID);
                    IFilterConstraint filterConstraint;
                    GroupConstraint cnstr;
                    // May replace entity by ref and returns an access group constraint; the
                    // journal narrowing below uses the returned entity.
                    JournalList.GetDocumentSon(Container.DataManager, _journalID, ref entity, out filterConstraint, User.Roles, out cnstr, User.ID, false);
                    if (cnstr != null)
                    {
                        query.AddConstraint(cnstr);
                    }
                    // A positive filter ID filters on the entity key; otherwise documents are
                    // matched by ContainerID equal to the journal ID.
                    if (journalCode > 0)
                    {
                        var filter = new FilterConstraint(entity.SingleModelKey.Name, journalCode, false);
                        filter.SetEntity(entity);
                        query.AddConstraint(filter);
                    }
                    else
                    {
                        var attribute = entity.GetAttribute("ContainerID");
                        var attrC = new AttributeConstraint(ConstraintOperations.Equal, attribute, _journalID, false, false);
                        query.AddConstraint(attrC);
                    }
                }
                else
                {
                    GroupConstraint cnstr;
                    IFilterConstraint filterConstraint;
                    JournalList.GetDocumentSon(Container.DataManager, ref entity, out filterConstraint, User.Roles, out cnstr, User.ID);
                    if (cnstr != null)
                    {
                        query.AddConstraint(cnstr);
                    }
                }
            } 
            else
            {
                // Users without the SEARCHALLDOCUMENT operation are limited to their available
                // journals. If they have none, the builder supplies a blocking condition, so no
                // document matches.
                if (!Container.DataManager.CheckOper("SEARCHALLDOCUMENT", User.SessionID, 0, null))
                {
                    GroupConstraint cnstr = this.GetAvailableJournalsConstraint();
                    if (cnstr.SubConstraints.Count > 0)
                        query.AddConstraint(cnstr);
                }
            }

            // Total row count is not computed; StartFrom and Count take the possibly limited
            // values from the constructor.
            query.CalculateCount = false;
            query.StartFrom = _startPosition;
            query.Count = _itemCount;
            if (this._skipFullTextSearch)
                query.Hints.SkipFullTextSearch = true;

            // Computed before loading because the stream branch needs to know whether any child
            // will need the parent rows.
            var childNodes = GetLoadingChild(entity, _attributesGroup, _members);

            if (ResultSerialization == SerializationMode.STREAM) {
                // DisposableList releases the stream and the writer when the block ends, after
                // Response has been taken from the writer.
                using (DisposableList resourceWatcher = new DisposableList()) {
                    IStreamDataWriter mWriter = null;
                        
                    var stream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor);
                    resourceWatcher.Add(stream);

                    // формировать поток данных онлайн
                    mWriter = new StreamDataWriter(
                        stream,
                        entity.Name);
                    resourceWatcher.Add(mWriter);

                    DataFieldExtractor dataExtractor = null;
                    // The extractor is registered as a callback for the main entity's table only
                    // when there are child nodes. Its DataSet is what the sub-requests receive.
                    if (childNodes.Any()) {
                        dataExtractor = new DataFieldExtractor(query.Entity);
                        mWriter.RegisterCallback(query.Entity.Name, true, dataExtractor);
                    }

                    SimpleDataLoader.GetData(
                        Container.DataManager, 
                        query, 
                        User, 
                        mWriter);
                    
                    // dataExtractor is non-null whenever this loop runs, because it is created
                    // under the same condition that childNodes has items.
                    foreach(var child in childNodes)
                    {
                        ExecSubRequest(entity, child,
                            dataExtractor.DataSet,
                            mWriter);
                                               
                    }

                    Response = mWriter.GetStream();
                }
                    
            } else {
                // In the non-stream branch, child sub-requests add their data to the same DataSet
                // that SetResponse serialises.
                var responseDataSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
                foreach(var child in childNodes)
                {
                    ExecSubRequest(entity, child, responseDataSet);                                               
                }

                log.Debug("Метод Execute, выход");
                SetResponse(responseDataSet);
            }
        }

        /// <summary>
        /// Applies the static builder to this request's user and data manager.
        /// </summary>
        private GroupConstraint GetAvailableJournalsConstraint()
        {
            return GetAvailableJournalsConstraint(this.User, this.Container.DataManager);
        }

        /// <summary>
        /// Builds an OR group from the user's registers: an In condition on JournalID for the
        /// available register codes, plus one subquery per consolidated register that has a
        /// database filter. When neither list yields anything, the group holds only a blocking
        /// condition, so no document matches.
        /// </summary>
        public static GroupConstraint GetAvailableJournalsConstraint(IUserData user, IDataManagerEx dataManager)
        {
            // Both parts are built against the DOCUMENT entity: JournalID for the In condition and
            // the model key for each subquery.
            var cnstr = new GroupConstraint(ConstraintGroups.Or);
            var entity = dataManager.RepositoryManager.GetEntity("DOCUMENT");
            GroupConstraint fc;
            var journalCodes = JournalList.GetAvailableRegJournals(dataManager, user.Roles, out fc, user.ID);

            if (journalCodes != null && journalCodes.Count > 0)
            {
                var attribute = entity.GetAttribute("JournalID");
                var attrConstraint = new AttributeConstraint(ConstraintOperations.In, attribute, journalCodes, false, true);
                cnstr.AddSubConstraint(attrConstraint);
            }

            var journals = JournalList.GetConsolidatedJournalsList(dataManager, user.Roles, user.ID);
            if (journals != null && journals.Count > 0)
            {
                var cnstrGrp = new GroupConstraint(ConstraintGroups.Or);

                var currAttr = entity.SingleModelKey;
                // Each consolidated journal must name an entity with an ID attribute, or
                // ProcessingException is thrown. Journals without a FilterDatabaseID are checked
                // but add no subquery.
                foreach (var jlist in journals)
                {
                    var currEntity = dataManager.RepositoryManager.GetEntity(jlist.DocumentTypeName);
                    if (currEntity == null)
                    {
                        throw new ProcessingException(log, "Сущность '{0}' не найдена в репозитории!", jlist.DocumentTypeName);
                    }

                    var attr = currEntity.GetAttribute("ID");
                    if (attr == null)
                    {
                        throw new ProcessingException(log, "Атрибут 'ID' не найден в сущности {0}!", jlist.DocumentTypeName);
                    }

                    // Matches DOCUMENT keys against the ID values of the journal's entity,
                    // restricted by that journal's database filter.
                    var inConstr = new InQueryConstraint(currAttr, currEntity, attr);

                    if (jlist.FilterDatabaseID.HasValue)
                    {
                        var filter = new FilterConstraint(currEntity.SingleModelKey.Name, jlist.FilterDatabaseID.Value);
                        filter.SetEntity(currEntity);
                        inConstr.Constraint = filter;
                        cnstrGrp.AddSubConstraint(inConstr);
                    }
                }

                if (cnstrGrp.SubConstraints.Count > 0)
                    cnstr.AddSubConstraint(cnstrGrp);
            }

            if (cnstr.SubConstraints.Count == 0)
                cnstr.AddSubConstraint(SystemConstraint.Blocking);
            return cnstr;
        }

        #endregion

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
