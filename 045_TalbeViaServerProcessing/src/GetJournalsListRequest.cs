/*
 * Answers a request for a list of journals of one type. It picks the repository entity for that
 * type, loads its rows with the requested attributes and the optional constraint, then runs a
 * subquery for each child relation to be loaded. Children named REGISTEREDDOCUMENT get one
 * document query per journal row, with the document entity, filter and permissions resolved for
 * each journal; other children go through the inherited subrequest logic. Results either flow
 * through one stream writer shared by all queries or are gathered into one DataSet that is
 * serialized as the response.
 */
namespace TalbeVia.Server.Processing
{
    using System;
    using System.Data;
    using System.Linq;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Exceptions;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.ServerTypes.Exceptions;
    using TalbeVia.CommonTypes.Streaming;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Data;
    using TalbeVia.Server.DataLayer.Exceptions;
    using TalbeVia.Server.DataLayer.Filters;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.DataLayer.Interfaces.Data;
    using TalbeVia.Server.DataLayer.Interfaces.Meta;
    using TalbeVia.Server.DataLayer.Interfaces.Model;
    using TalbeVia.Server.DataLayer.Logic;
    using TalbeVia.Server.DataLayer.Logic.Security;
    using TalbeVia.Server.DataLayer.Meta;
    using TalbeVia.Server.DataLayer.Nodes;
    using TalbeVia.Server.Processing.Exceptions;
    using TalbeVia.Server.Repository;
    using TalbeVia.Server.Repository.Constraints;
    using TalbeVia.Server.Repository.Interfaces;
    using IConstraint = TalbeVia.Repository.IConstraint;
    using IFilterConstraint = TalbeVia.Repository.IFilterConstraint;

    /// <summary>
    /// All settings are fixed at construction; Execute runs the queries and sets Response.
    /// </summary>
    public class GetJournalsListRequest : ReadRequest
    {
        #region Private Fields
        /// <summary>
        /// Decides which entity Execute reads: JOURNAL, CONSOLIDATEDJOURNAL or ABSTRACTJOURNAL.
        /// </summary>
        private JournalType journalType;

        private GroupAttributes groupAttributes;

        /// <summary>
        /// Together with groupAttributes, decides both the attributes loaded and which child
        /// relations GetLoadingChild returns.
        /// </summary>
        private string[] members;

        /// <summary>
        /// May be null, in which case the journal query runs without a constraint.
        /// </summary>
        private IConstraint constraint;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Parses the constraint text as XML through ConstraintLoader and passes the result to the
        /// other constructor.
        /// </summary>
        public GetJournalsListRequest(IObjectContainer container, IUserData user, JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint)
            : this(container, user, journalType, groupAttributes, members, ConstraintLoader.LoadXmlConstraints(constraint))
        {
        }

        public GetJournalsListRequest(IObjectContainer container, IUserData user, JournalType journalType, GroupAttributes groupAttributes, string[] members, IConstraint constraint)
            : base(container, user, null, null)
        {
            this.journalType = journalType;
            this.groupAttributes = groupAttributes;
            this.members = members;
            this.constraint = constraint;
        }
        #endregion
        
        #region Methods

        public override void Execute()
        {
            IServerEntity entity = null;
            var repository = this.Container.DataManager.RepositoryManager.CurrentRepository;
            if (this.journalType == JournalType.REGISTERED)
            {
                entity = repository.GetEntity("JOURNAL");
            }
            else if (this.journalType == JournalType.CONSOLIDATED)
            {
                entity = repository.GetEntity("CONSOLIDATEDJOURNAL");
            }
            else if (this.journalType == JournalType.ABSTRACT)
            {
                entity = repository.GetEntity("ABSTRACTJOURNAL");
            }

            // Built after the entity is chosen, so every later step works against that journal
            // entity.
            ReadQuery query = new ReadQuery(entity, null);

            AddLoadingAttributes(query, this.groupAttributes, this.members);

            if (this.constraint != null)
            {
                // Binds the constraint to the entity picked above before it joins the query.
                this.constraint.SetEntity(entity);
                query.AddConstraint(this.constraint);
            }

            // This non-streamed load runs in both modes. Its rows supply the journal IDs for the
            // document subqueries. In non-streamed mode it is also the DataSet that child data is
            // added to and that gets serialized.
            DataSet regDocSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            DataTable regDocTable = regDocSet.Tables[entity.Name];

            var loadingChild = this.GetLoadingChild(entity, this.groupAttributes, this.members);

            if (this.ResultSerialization == SerializationMode.STREAM)
            {
                using (var disposables = new DisposableList())
                {
                    IStreamDataWriter streamDataWriter = null;

                    // Every query in this block writes to this one stream, whose memory use is
                    // bounded by MemoryStreamLimit. The DisposableList disposes the stream and
                    // writer when the block ends, after Response has been taken.
                    var ds = new TalbeVia.CommonTypes.Streaming.HybridDoubleStream(this.MemoryStreamLimit, this.Container.DataManager.PerformanceMonitor);
                    disposables.Add(ds);
                    streamDataWriter = new StreamDataWriter(ds, entity.Name);
                    disposables.Add(streamDataWriter);
                    
                    DataFieldExtractor dataExtractor = null;
                    // The extractor is registered only when there are children, because
                    // non-document subrequests read the journal rows it collects. With no children
                    // the loop below does not run, so the extractor is never read.
                    if (loadingChild.Any())
                    {
                        dataExtractor = new DataFieldExtractor(query.Entity);
                        streamDataWriter.RegisterCallback(query.Entity.Name, true, dataExtractor);
                    }

                    // Streams the journal rows, which also feeds the extractor registered above.
                    SimpleDataLoader.GetData(Container.DataManager, query, User, streamDataWriter);
                    foreach (var child in loadingChild)
                    {
                        // Document children run one query per journal row. For example, three
                        // journals give three document queries, each writing to the same stream.
                        if (child.Entity.Name == "REGISTEREDDOCUMENT")
                        {
                            foreach (DataRow row in regDocTable.Rows)
                            {
                                long journalID = DataSetTools.AsLong(row, "ID");
                                ExecDocumentSubRequest(child, regDocSet, journalID, streamDataWriter);
                            }
                        }
                        else
                        {
                            this.ExecSubRequest(entity, child, dataExtractor.DataSet, streamDataWriter, null);
                        }
                    }

                    this.Response = streamDataWriter.GetStream();
                }
            }
            else
            {
                foreach (var child in loadingChild)
                {
                    if (child.Entity.Name == "REGISTEREDDOCUMENT")
                    {
                        foreach (DataRow row in regDocTable.Rows)
                        {
                            long journalID = DataSetTools.AsLong(row, "ID");
                            ExecDocumentSubRequest(child, regDocSet, journalID, null);
                        }
                    }
                    else
                    {
                        // Passes regDocSet as the parent data, so child results land in the
                        // DataSet that is serialized below.
                        this.ExecSubRequest(entity, child, regDocSet, null);
                    }
                }

                // If the load returned no DataSet, Response is left unset.
                if (regDocSet != null)
                {
                    this.Response = DataSerializer.SerializeDataSet(regDocSet, true);
                }
            }
        }
        
        /// <summary>
        /// Выполняет подзапрос документов журнала
        /// </summary>
        /// <param name="child">Дочерняя связь</param>
        /// <param name="parentData">Данные родительского запроса.</param>
        private void ExecDocumentSubRequest(IServerChild child, DataSet parentData, long journalID, IStreamDataWriter streamDataWriter)
        {
            // Passed by ref and filled by GetDocumentSon with this journal's document entity. The
            // filter and the permission constraint are also resolved there, from the user's roles
            // and ID.
            IServerEntity dummyEntity = null;
            IFilterConstraint filter;
            GroupConstraint permissions;
            JournalList.GetDocumentSon(
                Container.DataManager,
                journalID,
                ref dummyEntity,
                out filter,
                User.Roles,
                out permissions,
                User.ID,
                false);
            
            ReadQuery query = new ReadQuery(dummyEntity, null);
            AddLoadingAttributes(query, GroupAttributes.ALL, null);
            SetDocumentChildRelation(child, query, filter);

            // Permissions are added only when GetDocumentSon returned a constraint.
            if (permissions != null)
            {
                query.AddConstraint(permissions);
            }
            
            // With a writer, results go straight to the stream and nothing is added to parentData.
            if (streamDataWriter != null)
            {
                SimpleDataLoader.GetData(Container.DataManager, query, User, streamDataWriter);
            }
            else
            {
                DataSet innerDataSet = null;
                try
                {
                    innerDataSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
                }
                catch (Exception ex)
                {
                    // Wraps any load failure in an exception that names the child relation and
                    // carries this class's logger.
                    throw new TalbeVia.CommonTypes.Exceptions.ProcessingException(log, ex, "Возникли ошибки при получении списка {0}", child.Name);
                }
                DataTable table = innerDataSet.Tables[dummyEntity.Name];
                // Tables from different journals share the entity name. The first journal's
                // documents add the table, and later journals merge their rows into it.
                DataTable existing = parentData.Tables[dummyEntity.Name];
                if (existing != null)
                {
                    existing.Merge(table);
                    return;
                }
                // A copy is added because a DataTable already owned by innerDataSet cannot also
                // belong to parentData.
                parentData.Tables.Add(table.Copy());
            }
        }

        private void SetDocumentChildRelation(IServerChild childRelation, ReadQuery query, IFilterConstraint filter)
        {
            if (childRelation.Constraint != null)
            {
                // Adds a clone rather than the child relation's own constraint object.
                query.AddConstraint(childRelation.Constraint.Clone());
            }
            
            // Sort attributes are inserted at positions 0, 1 and so on, in order. With sorts A
            // then B, the query starts with A, B ahead of the attributes added earlier.
            int num = 0;
            foreach (ServerSortEntry sort in childRelation.Sorting)
            {
                query.InsertAttribute(num, sort.Attribute, sort.SortMode, false);
                num++;
            }
            if (filter != null)
            {
                // The journal filter from GetDocumentSon is added after the relation's constraint
                // and sorting.
                query.AddConstraint(filter);
            }
        }
        #endregion

        #region Logging
        /// <summary>
        /// Used by ExecDocumentSubRequest when it wraps load failures.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
