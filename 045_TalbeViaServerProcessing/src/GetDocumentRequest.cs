/*
 * Loads one document for the caller and serialises it, together with its child data, into
 * Response. GetDocumentAttributes first reads DOCUMENT to get the document's concrete entity name
 * and State. Execute then checks that name against the requested DocumentType and reads the
 * document row with the requested attributes, always adding JournalID. It then runs a sub-request
 * for each child node into the same DataSet. The request stores itself in the RequestContext as
 * IDocumentRequestInfo, so the child loads run with JournalID already filled from the main row. An
 * unresolved or mismatched entity yields an empty DOCUMENT table, and a missing row raises
 * AccessDeniedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Constants;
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
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Запрос на чтение документа, с выборкой указанных группы и атрибутов дочерних сущностей.
    /// </summary>
    public sealed class GetDocumentRequest : ReadRequest, IDocumentRequestInfo
    {
        #region Variables

        /// <summary>
        /// May arrive as zero or negative; Execute then resolves it from documentID and writes the
        /// result back here.
        /// </summary>
        private long documentTypeID;
        private long documentID;
        private GroupAttributes groupAttributes;
        /// <summary>
        /// Execute may replace this with a longer array that also contains "JournalID";
        /// Array.Resize allocates a new array, so the caller's array is left unchanged.
        /// </summary>
        private string[] members;
        private readonly DocumentType documentType;

        #endregion

        #region Constructor

        public GetDocumentRequest(IObjectContainer container, IUserData user,
            long documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members,
            DocumentType documentType, bool disableLogging)
            : base(container, user, "VIEWDOCUMENT", documentID)
        {
            this.documentTypeID = documentTypeID;
            this.documentID = documentID;
            this.groupAttributes = groupAttributes;
            this.members = members;
            this.documentType = documentType;
            // A true disableLogging turns logging off entirely (LoggingMode.None); otherwise
            // everything is logged.
            this.DefaultLoggingMode = disableLogging ? LoggingMode.None : LoggingMode.All;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Выполнение запроса.
        /// </summary>
        public override void Execute()
        {
            var rep = Container.DataManager.RepositoryManager.CurrentRepository;
            // The type ID is looked up only when none was supplied. If the lookup also fails, the
            // method only logs and carries on, so later name checks use that value, for example
            // "REGISTEREDDOCUMENT_0".
            if (documentTypeID <= 0)
            {
                documentTypeID = Request.GetObjectTypeID(Container.DataManager, documentID);
                if (documentTypeID <= 0)
                {
                    log.WarnFormat("Не удалось определить тип документа (удалён?): ID={0}, documentTypeID={1}", documentID, documentTypeID);
                }
            }

            bool isLogicalDeleted;
            string entityNameFromDoc;
            GetDocumentAttributes(out entityNameFromDoc, out isLogicalDeleted);

            // A logically deleted document is read through the general DOCUMENT entity rather than
            // its own typed entity.
            string entityName = isLogicalDeleted ? "DOCUMENT" : entityNameFromDoc;

            // For a specific type, the document's entity must equal the typed name. Example:
            // RegisteredDocument with type ID 42 gives "REGISTEREDDOCUMENT_42", and an entity of
            // "DOCUMENTPROJECT_42" or "DOCUMENT" (deleted) clears entityName. That falls through
            // to the empty result, so deleted documents come back empty unless AllDocuments is
            // requested.
            if (documentType != DocumentType.AllDocuments)
            {
                string baseEntityName = GetDocumentEntityName(documentType);
                baseEntityName = baseEntityName + "_" + documentTypeID;
                if (baseEntityName != entityName)
                {
                    entityName = null;
                }
            }

            // True when entityName is null or empty, which covers both a mismatch and
            // GetDocumentAttributes finding no row.
            if (!string.IsNullOrEmpty(entityName) == false)
            {
                log.WarnFormat("Сущность {0} не найдена в репозитории, ID={1}, documentTypeID={2}", entityName, documentID, documentTypeID);
                DataSet ds = new DataSet();
                DataTable dt = ds.Tables.Add("DOCUMENT");
                DataColumn _column = dt.Columns.Add("ID");
                // The empty result still has a DOCUMENT table with an ID key column and no rows,
                // in both serialisation modes.
                dt.PrimaryKey = new DataColumn[] { _column };

                if(ResultSerialization == SerializationMode.STREAM) {
                    // [LDMS-10211] прямая запись в поток
                    using(var stream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor))
                    using(var dataWritter = new StreamDataWriter(stream, "DOCUMENT")) {
                        dataWritter.Append(ds);
                        Response = dataWritter.GetStream();
                    }

                } else {
                    Response = DataSerializer.SerializeDataSet(ds, true);
                }
        
                return;
            }

            var currEntity = rep.GetEntity(entityName);
            // For a deleted document, the non-stream output table is later renamed to the
            // registered name, for example "REGISTEREDDOCUMENT_42", even though the data was read
            // from DOCUMENT.
            var entityNameDoc = isLogicalDeleted ? GetDocumentEntityName(DocumentType.RegisteredDocument) + "_" + documentTypeID : entityName;
            using (var transEx = new RequestContext())
            {
                var query = new ReadQuery(currEntity, null, transEx);
                // JournalID must be loaded so it can be copied into the JournalID property.
                // Example: {"Title"} becomes {"Title","JournalID"}, and null becomes
                // {"JournalID"}, which is what AddLoadingAttributes then receives.
                if (members == null || !members.Contains("JournalID"))
                {
                    if (members == null)
                        members = new string[] { "JournalID" };
                    else
                    {
                        Array.Resize(ref members, members.Length + 1);
                        members[members.Length - 1] = "JournalID";                        
                    }
                }

                ReadRequest.AddLoadingAttributes(query, groupAttributes, members);

                var attribute = currEntity.SingleModelKey;

                // Restricts the read to the single row whose model key equals documentID.
                var constraint = new AttributeConstraint(ConstraintOperations.Equal, attribute, documentID);
                query.AddConstraint(constraint);

                // Sets the context data before GetData and the sub-requests use transEx, so code
                // running inside them can see this request's JournalID and DocumentID.
                transEx.SetData<IDocumentRequestInfo>(this);

                DataSet responseDataSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
                DataTable responseDataTable;

                // Zero rows is reported as access denied, whether the row is missing or simply not
                // returned for this user.
                if (responseDataSet.Tables[0].Rows.Count > 0)
                {
                    responseDataTable = responseDataSet.Tables[0];

                    if (responseDataTable.Columns.Contains("JournalID"))
                    {
                        // Taken from the first row and assigned before the child sub-requests run.
                        JournalID = responseDataTable.Rows[0].AsLong("JournalID");
                    }
                }
                else
                {
                    log.WarnFormat("Данные по документу не получены (удалён?); id {0}, entity {1}, documentTypeID {2}", documentID, currEntity, documentTypeID);
                    throw new TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException(log, "Нет доступа к запрашиваемому документу id {0}, entity {1}, documentTypeID {2}", documentID, currEntity, documentTypeID);
                }

                var childNodes = GetLoadingChild(currEntity, groupAttributes, members);
                foreach (var child in childNodes)
                {
                    // A child named SHEAFS, matched case-insensitively, is only logged and never
                    // loaded.
                    if (string.Compare(child.Name, "SHEAFS", StringComparison.OrdinalIgnoreCase)==0)
                    {
                        log.Info("SHEAFS is a client function only");
                    }
                    else
                    {
                        ExecSubRequest(currEntity, child, responseDataSet, transEx);
                    }
                }

                if (ResultSerialization == SerializationMode.STREAM) {
                    // [LDMS-10211] прямая запись в поток
                    using(var stream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor))
                    using(var dataWritter = new StreamDataWriter(stream, currEntity.Name)) {
                        dataWritter.Append(responseDataSet);
                        Response = dataWritter.GetStream();

                    }

                } else {
                    // In stream mode the writer names the output after currEntity.Name; only this
                    // branch applies the entityNameDoc rename.
                    if (responseDataSet != null)
                    {
                        responseDataSet.Tables[0].TableName = entityNameDoc;
                        Response =
                            DataSerializer.SerializeDataSet(responseDataSet, true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads EntityName and State for documentID from DOCUMENT with the
        /// SkipRightConstraintsApply hint, which the main read in Execute does not set. With no row
        /// it returns null and false, and a result without an EntityName column throws
        /// ServerException. A State value of 6 sets isLogicalDeleted.
        /// </summary>
        private void GetDocumentAttributes(out string entityName, out bool isLogicalDeleted) {
            var rep = Container.DataManager.RepositoryManager.CurrentRepository;
            const string DOCUMENTENT_NAME = "DOCUMENT";

            var currEntity = rep.GetEntity(DOCUMENTENT_NAME);
            var entityNameAttr = currEntity.GetAttribute("EntityName");
            var stateAttr = currEntity.GetAttribute("State");

            var loadAttributes = new List<IAttributeEntry<IServerAttribute>>() {
                new AttributeEntry<IServerAttribute>(entityNameAttr),
                new AttributeEntry<IServerAttribute>(stateAttr)
            };

            var query = new ReadQuery(currEntity, loadAttributes);
            query.Hints.SkipRightConstraintsApply = true;

            var constraint = new AttributeConstraint(ConstraintOperations.Equal, currEntity.SingleModelKey, documentID);
            query.AddConstraint(constraint);

            var result = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;

            if (result.Tables[0].Rows.Count == 0) {
                log.WarnFormat("В запросе на тип сущности документа отсутствуют ответные данные: docId={0}", documentID);
                entityName = null;
                isLogicalDeleted = false;
                return;
            }

            if(result.Tables[0].Columns.Contains("EntityName") == false)
                throw new TalbeVia.Common.Interfaces.Exceptions.ServerException(log, "[{0}] отсутствует в минимальных аттрибутах сущности документа: docId={1}", "EntityName", documentID);

            entityName = Convert.ToString(result.Tables[0].Rows[0]["EntityName"]);
            isLogicalDeleted = Convert.ToInt32(result.Tables[0].Rows[0]["State"]) == 6;
        }

        /// <summary>
        /// Maps a DocumentType to its base entity name; AllDocuments and any other value map to
        /// "DOCUMENT". Callers append "_" plus the type ID.
        /// </summary>
        public static string GetDocumentEntityName(DocumentType documentType)
        {
            switch (documentType)
            {
                case DocumentType.RegisteredDocument:
                    return "REGISTEREDDOCUMENT";

                case DocumentType.RegisteredArchiveDocument:
                    return "REGISTEREDARCHIVEDOCUMENT";

                case DocumentType.DocumentProject:
                    return "DOCUMENTPROJECT";

                default:
                    return "DOCUMENT";
            }
        }

        /// <summary>
        /// Stays 0 until Execute reads it from the main row.
        /// </summary>
        public long JournalID { get; set; }

        /// <summary>
        /// The getter reads the base request's ObjectID, which the constructor passes documentID
        /// into; assignments are ignored.
        /// </summary>
        public long DocumentID
        {
            get { return this.ObjectID.Value; }
            set
            {
            }
        }

        #endregion

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
