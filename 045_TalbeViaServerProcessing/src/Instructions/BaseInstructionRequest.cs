/*
 * Collects a batch of pending write requests for one instruction edit and runs them in a single
 * data-layer transaction. Derived classes fill Requests, and the SubRequests of nested requests,
 * with create and update requests whose IDs are future values, so a later request can refer to an
 * object that an earlier request in the same batch creates. ExecuteRequests runs the batch in
 * order, then any post-execution requests, then refreshes INSTRUCTIONSHEAF links for every
 * instruction touching the result, stamps the old instruction's change time and commits. Helpers
 * map edit modes to sheaf codes and operation names, queue operation and e-signature records, link
 * attached file versions and drop duplicate attachments.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Instructions
{
	/// <summary>
	/// Base for instruction write requests; its own Execute does nothing, and derived classes queue
	/// work and then call ExecuteRequests.
	/// </summary>
	public class BaseInstructionRequest:WriteRequest
	{
        public const string CONTENT_SENDINGUSERSGROUPUSER = "SENDINGUSERSGROUPUSERS";
        public const string CONTENT_SENDINGDEPSGROUPSDEP = "SENDINGDEPARTMENTSGROUPDEPARTMENTSPRIVATE";
        public const string CONTENT_SENDINGORGGROUPORGPRIVATE = "SENDINGORGANIZATIONSGROUPORGANIZATIONSPRIVATE";
        public const string CONTENT_SENDINGPARTNERGROUPPARTNERS = "SENDINGPARTNERGROUPPARTNERPRIVATE";
        public const string CONTENT_SENDINGUSERSGROUPUSERSDEPARTMENT = "SENDINGUSERSGROUPUSERSDEPARTMENT";

        /// <summary>
        /// The logger is keyed by the declaring type; DiscardDuplicateFiles and
        /// UpdateWithConstraintsRequest write to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        protected const int MailStateUnknown = 0;	// Состояние "<неизвестно>"
        protected const int MailStateNotActive = 1;	// Состояние "Неактуален получателю"
        protected const int MailStateActive = 2;	// Состояние "Актуален получателю"
        protected const int MailStateInWork = 3;	// Состояние "В работе"
        protected const int MailStateDone = 4;	// Состояние "Завершен"
        protected const int MailStateDeleted = 5;	// Состояние "Удален"
        protected const int MailStateApproved = 6;	// Состояние "Виза получена", добавлено для создания поручения на согласование в будущем
        protected const int MailStateRead = 7;       // Состояние "Прочитано"
        protected const int MailStateCanceled = 8;       // Состояние "Отменено"
        protected const int MailStateProject = 11;         // Состояние "Проект"

        /// <summary>
        /// Sheaf type codes handed out by GetSheafTypeByMode and GetSheafTypeCoExec; the values are
        /// not in declaration order, so refer to them by name.
        /// </summary>
        protected const int MSH_REDIRECT = 2;	// Переадресация сообщения
        protected const int MSH_REPLY = 1;       // Ответ
        protected const int MSH_REPLACE = 13;      // Замена
        protected const int MSH_REPEATE = 3;	// Переадресация сообщения повторная - не переадресует документ(0x0003)
        protected const int MSH_COPY = 5;       // копия 
        protected const int MSH_COEXEC = 4;       // совместное исполнение 
        protected const int MSH_COEXECRES = 12;      // резолюция соисполнителя 
        protected const int MSH_MAINMSG = 8;       // основной вариант сообщения 
        protected const int MSH_COEXECMSG = 9;       // резолюция 

        /// <summary>
        /// Input dataset passed to the constructor and exposed through the DataSet property.
        /// </summary>
        protected InstructionDataSet _dataSetInstr;
        /// <summary>
        /// Must be assigned before either AddOperation overload is called, because both read its
        /// INSTRUCTIONESIGNS table through this field.
        /// </summary>
        protected DataSet instructionList;

        /// <summary>
        /// Dataset column name to entity attribute name map, built once per instance in the
        /// constructor.
        /// </summary>
        protected NameValueCollection ColumnEntity;
        protected InstructionEditType _mode;
        protected InstructionEditTypeOptions _options;

        protected string operationTypeName;

        /// <summary>
        /// When set, the future ID of this request becomes the result of ExecuteRequests; when
        /// null, the passed instruction ID is returned instead.
        /// </summary>
        protected CreateObjectRequestMail createRootMailRequest;
        
        /// <summary>
        /// Executed in insertion order by ExecuteRequests and cleared only after a successful
        /// commit.
        /// </summary>
        protected IList<WriteRequest> Requests = new System.Collections.Generic.List<WriteRequest>();
        /// <summary>
        /// Source for GetSentMailIds; each entry's future ID is read after execution.
        /// </summary>
        protected readonly List<CreateObjectRequestMail> createMailItemRequests = new List<CreateObjectRequestMail>();
        /// <summary>
        /// Future IDs of changed items; GetChangedMailIds counts only those that hold a value.
        /// </summary>
        protected readonly List<IFutureValue<long>> changedItems = new List<IFutureValue<long>>();
        /// <summary>
        /// Deferred ID producers, invoked every time GetChangedMailIds is called rather than when
        /// they are added.
        /// </summary>
        protected readonly List<Func<IEnumerable<long>>> changedItemsChains = new List<Func<IEnumerable<long>>>();

        protected BaseInstructionRequest(IObjectContainer container, IUserData userData, InstructionEditType mode, InstructionEditTypeOptions options, InstructionDataSet data)
            :base(container, userData)
        {
            // A null override makes GetOperationType fall back to the mode-based name.
            operationTypeName = null;
            _mode = mode;
            _options = options;
            _dataSetInstr = data;
            var map = BuildColumnMapping();
            ColumnEntity = map;
        }

        /// <summary>
        /// Keys are dataset column names and values are entity attribute names; for example
        /// "ReceiverID" maps to "RECEIVER" and "State" to "INSTRUCTIONSTATE". Each call returns a
        /// new collection, so a caller can change its copy without affecting other instances.
        /// </summary>
        public static NameValueCollection BuildColumnMapping()
        {
            return new NameValueCollection
            {
                {"ParentID", "ParentID"},
                {"Order", "Order"},
                {"Copies", "Copies"},
                {"ExecAuditorID", "EXECAUDITOR"},
                {"InitiatorID", "INITIATOR"},
                {"ChildCount", "ChildCount"},
                {"ReceiverID", "RECEIVER"},
                {"INSTRUCTIONPRIORITY", "INSTRUCTIONPRIORITY"},
                {"SendTypeID", "SendTypeID"},
                {"InstructionTypeID", "INSTRUCTIONTYPE"},
                {"StartDate", "StartDate"},
                {"ExecutionDate", "ExecutionDate"},
                {"ExecInterval", "ExecInterval"},
                {"ExecIntervalType", "ExecIntervalType"},
                {"ReportReceiverID", "REPORTRECEIVER"},
                {"State", "INSTRUCTIONSTATE"},
                {"Text", "Text"},
                {"Subject", "Subject"},
                {"ObjectID", "ObjectID"},
                {"DocumentID", "ATTACHEDDOCUMENT"},
                {"VersionCount", "VersionCount"},
                {"WorkerID", "WORKER"},
                {"ResultID", "INSTRUCTIONRESULT"},
                {"DeliveryNotice", "DeliveryNotice"},
                {"ConfMessage", "ConfMessage"},
                {"TaskID","TASK"}
            };
        }

        public InstructionDataSet DataSet{ get { return _dataSetInstr; } }

        /// <summary>
        /// Left empty on purpose in this class; the batch is run through ExecuteRequests.
        /// </summary>
        public override void Execute()
        {
        }

        /// <summary>
        /// Returns InstructionReceiverObjectType.Instruction whenever the name cannot be parsed, so
        /// an unrecognised type name is handled as an instruction.
        /// </summary>
        public InstructionReceiverObjectType GetObjectTypeNameEnum(string typeName)
        {
            InstructionReceiverObjectType ret;
            if (EnumHelper.TryParse(typeName, false, out ret))
                return ret;
            return InstructionReceiverObjectType.Instruction;
        }

        protected long ExecuteRequests(long instrID)
        {
            // A report ID of zero means the result is not overridden by a report.
            return ExecuteRequests(instrID, 0);
        }

        /// <summary>
        /// Everything happens inside one transaction: queued requests, post-execution requests,
        /// link refresh and change-time update. If any step throws, the commit is skipped, the
        /// using block disposes the transaction and Requests keeps its entries.
        /// </summary>
        protected long ExecuteRequests(long instrID, long reportID)
        {
            long ret;
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                // The future is read only after the loop, because the root mail's ID exists only
                // once its create request has run.
                IFutureValue newInstrID = createRootMailRequest==null 
                    ? FutureDelegateValue.Fixed(instrID)
                    : createRootMailRequest.GetFutureID();
                foreach (var req in Requests)
                {
                    // Each request is marked trusted and given this request as its parent before
                    // it runs.
                    req.Hints.Trusted();
                    req.Execute(this);
                }
                ret = newInstrID.ConvertTo<long>();
                // A positive report ID replaces the instruction ID as the result, so
                // post-processing and link refresh then work on the report.
                if (reportID > 0)
                    ret = reportID;
                // Post-execution requests run before the link refresh, so links created by those
                // requests are also picked up.
                ProcessPostExecutionRequests(ret, instrID);
                UpdateInstructionLinks(ret, instrID);
                // Only an existing instruction, one with a positive ID, gets its change time set,
                // using local time.
                if (instrID>0)
                    Container.DataManager.UpdateObjectChangeTime(
                        new Dictionary<long, DateTime> { { instrID, DateTime.Now } });
                Container.DataManager.CommitTransaction(transaction);
            }
            // Clearing after the commit lets the same instance queue and run a new batch.
            Requests.Clear();
            return ret;
        }

        /// <summary>
        /// Loads every INSTRUCTIONSHEAF row whose ChildID or ParentID equals instructionID, then
        /// refreshes links for each distinct ID found at either end, plus instructionID and id2.
        /// For example, with instructionID 10, id2 0 and rows (child 10, parent 4) and (child 7,
        /// parent 10), the set is {10, 4, 7}.
        /// </summary>
        private void UpdateInstructionLinks(long instructionID, long id2)
        {
            var entity = RepositoryManager.GetEntity(Container.DataManager, "INSTRUCTIONSHEAF");
            var childRef = entity.GetReference("ChildID");
            var parentRef = entity.GetReference("ParentID");
            var query = new ReadQuery(
                entity,
                new Repository.Constraints.GroupConstraint(
                    ConstraintGroups.Or,
                    new IConstraint[]
                    {
                        new AttributeConstraint(ConstraintOperations.Equal, childRef, instructionID),
                        new AttributeConstraint(ConstraintOperations.Equal, parentRef, instructionID)
                    }));
            query.AddAttribute(childRef);
            query.AddAttribute(parentRef);
            var dt = SimpleDataLoader.GetData(Container.DataManager, query).Data.Tables[entity.Name];
            // A non-positive second ID falls back to instructionID, and the HashSet then removes
            // the duplicate.
            if (id2 <= 0)
                id2 = instructionID;
            // The query filters on instructionID only; id2 is refreshed itself, but its own sheaf
            // neighbours are not looked up.
            var idsToUpdate = new HashSet<long> { instructionID, id2 };
            long val;
            foreach (DataRow row in dt.Rows)
            {
                val = CommonUtils.ConvertToLong(row[childRef.Name]);
                idsToUpdate.Add(val);
                val = CommonUtils.ConvertToLong(row[parentRef.Name]);
                idsToUpdate.Add(val);
            }
            foreach (var id in idsToUpdate)
            {
                UpdateInstructionRequest.UpdateInstructionLinks(Container.DataManager, id, User);
            }
        }

        /// <summary>
        /// Runs the requests from the virtual hook in list order, trusted and parented to this
        /// request, inside the caller's transaction.
        /// </summary>
        private void ProcessPostExecutionRequests(long newInstructionID, long oldInstructionID)
        {
            List < IRequest > reqList = GetPostExecutionRequests(newInstructionID, oldInstructionID);
           
            foreach (var req in reqList)
            {
                req.Hints.Trusted();
                req.Execute(this);
            }

        }

        /// <summary>
        /// Hook for derived classes; the default adds no extra work.
        /// </summary>
        protected virtual List<IRequest> GetPostExecutionRequests(long newInstructionID, long oldInstructionID)
        {
            return new List<IRequest>();
        }


        /// <summary>
        /// Reject and Edit share MSH_REPLY; Reply and RedirectRepeat share MSH_REPEATE; every mode
        /// not listed, Unknown included, gets MSH_COPY.
        /// </summary>
        protected int GetSheafTypeByMode(InstructionEditType mode)
        {
            switch (mode)
            {
                case InstructionEditType.Redirect: return MSH_REDIRECT;
                case InstructionEditType.Reject:
                case InstructionEditType.Edit: return MSH_REPLY;
                case InstructionEditType.Replace: return MSH_REPLACE;
                case InstructionEditType.Reply:
                case InstructionEditType.RedirectRepeat: return MSH_REPEATE;
                case InstructionEditType.Project: return MSH_COEXEC;
                case InstructionEditType.CoExecResult: return MSH_COEXECRES;
                default: return MSH_COPY;
            }

        }

        /// <summary>
        /// Returns the co-execution code regardless of the current mode.
        /// </summary>
        protected int GetSheafTypeCoExec()
            {
            return MSH_COEXEC;
    }

        /// <summary>
        /// A non-empty operationTypeName always wins over the mode. Otherwise Reject and Complete
        /// share "TAKEMESSAGE", Replace, Reply and Vocation share "NEWREPORTVOC", and any unlisted
        /// mode gives "NEWMESSAGE".
        /// </summary>
        protected string GetOperationType()
        {
            if (!string.IsNullOrEmpty(operationTypeName))
                return operationTypeName;
            switch (_mode)
            {
                case InstructionEditType.NewProject:
                    return "NEWPROJECT";
                case InstructionEditType.SaveProject:
                    return "SAVEPROJECT";
                case InstructionEditType.Edit:
                    return "OPENMESSAGE";
                // Добавлено новое состояние "отчет"
                case InstructionEditType.EditReport:
                    return "EDITMESSAGEREPORT";
                case InstructionEditType.Report:
                    return "REPORTMESSAGE";
                case InstructionEditType.Redirect:
                    return "REDIRECTMESSAGE";
                case InstructionEditType.Reject:
                case InstructionEditType.Complete:
                    return "TAKEMESSAGE";
                case InstructionEditType.Replace:
                case InstructionEditType.Reply:
                case InstructionEditType.Vocation:
                    return "NEWREPORTVOC";
                case InstructionEditType.Recall:
                    return "RECALLMESSAGE";
                default:
                    return "NEWMESSAGE";
            }
        }

        /// <summary>
        /// Queues an OPERATION record for the object, then, when INSTRUCTIONESIGNS has a first row,
        /// an OBJECTESIGN and an OPERATIONESIGN. All three go into Requests in that order, so the
        /// operation's future ID exists before the signature requests use it.
        /// </summary>
        protected void AddOperation(IFutureValue objectID, string operTypeName)
        {
            // An empty operation name queues nothing at all, including signatures.
            if (string.IsNullOrEmpty(operTypeName))
                return;

            var members = new Dictionary<string, object>();
            members.Add("Text", "завершена успешно");
            // The operation name is resolved to a type ID now, but the object ID stays a future
            // value and is resolved only when the request runs.
            members.Add("OPERATIONTYPE", Container.DataManager.OperationTypes.GetOperTypeID(operTypeName));
            members.Add("OBJECT", objectID);
            var addOper = new CreateObjectRequestOperation("OPERATION", Container, User, members);
            Requests.Add(addOper);
            if (!instructionList.Tables.Contains("INSTRUCTIONESIGNS")) 
                return;
            var signTable = instructionList.Tables["INSTRUCTIONESIGNS"];
            // Only the first signature row is used, whatever the table holds.
            var signRow = signTable.FirstRow();
            if (signRow == null)
                return;
            // A fresh dictionary is needed because CreateObjectSign fills the one it receives and
            // hands it to its request.
            members = new Dictionary<string, object>();
            CreateObjectSign(objectID, addOper.GetFutureID(), members, signRow);
            members = new Dictionary<string, object>();
            members.Add("Operation", addOper.GetFutureID());
            Requests.Add(new CreateObjectRequestOperationESign("OPERATIONESIGN", Container, User, "ACTIVATEMESSAGE", members));
        }

        /// <summary>
        /// Same pattern as the name-based overload, but the type ID and optional signature version
        /// come from the operation row. The signature row is chosen by instructionIndex, so a
        /// non-empty INSTRUCTIONESIGNS table must have at least instructionIndex + 1 rows.
        /// </summary>
        protected void AddOperation(IFutureValue objectID, InstructionDataSet.OperationsRow operation, int instructionIndex)
        {
            var members = new Dictionary<string, object>();
            members.Add("Text", "завершена успешно");
            members.Add("OPERATIONTYPE", operation.TypeID);
            members.Add("OBJECT", objectID);
            // VersionESign is added only when the row has a signature version, so the member is
            // absent rather than null otherwise.
            if (!operation.IsSignatureVersionNull())
            {
                members.Add("VersionESign", operation.SignatureVersion);
            }
            var addOper = new CreateObjectRequestOperation("OPERATION", Container, User, members);
            Requests.Add(addOper);
            members = new Dictionary<string, object>();
            // The DataTableCollection indexer yields null for a missing table name, which the next
            // check handles.
            var rs = instructionList.Tables["INSTRUCTIONESIGNS"];
            if (rs != null && rs.Rows.Count!=0)
            {
                var row = rs.Rows[instructionIndex];
                CreateObjectSign(objectID, addOper.GetFutureID(), members, row);
            }
            // The OPERATIONESIGN record is queued only when the operation row carries a signature.
            if (!operation.IsSignatureNull())
            {
                members = new Dictionary<string, object>();
                members.Add("Sign", operation.Signature);
                members.Add("Operation", addOper.GetFutureID());
                Requests.Add(new CreateObjectRequestOperationESign("OPERATIONESIGN", Container, User, null, members));
            }
        }

        /// <summary>
        /// Fills the given dictionary and queues an OBJECTESIGN request that links the signature to
        /// both the object and its operation. A null SignDate becomes the current local time, while
        /// Version and Sign are copied from the row as they are.
        /// </summary>
        private void CreateObjectSign(IFutureValue objectID, IFutureValue operationID, Dictionary<string, object> members, DataRow instructionSignRow)
        {
            var signDate = instructionSignRow.IsNull("SignDate")
                ? DateTime.Now
                : (DateTime)instructionSignRow["SignDate"];
            members.Add("SignDate", signDate);
            members.Add("Version", instructionSignRow["SignatureVersion"]);
            members.Add("Sign", instructionSignRow["Signature"]);
            members.Add("Object", objectID);
            members.Add("Operation", operationID);
            Requests.Add(new CreateObjectRequestObjectESign("OBJECTESIGN", Container, User, 0, members));
        }

        /// <summary>
        /// Each row becomes an LDMAILVERSION link pointing at the mail's future ID. They go into
        /// the mail's SubRequests, so they run only after the mail itself is created. An empty
        /// table adds nothing.
        /// </summary>
        protected void AddAttachedFiles(CreateObjectRequestMail requestMail, DataTable table_att, string columnFileID)
        {
            foreach (DataRow row in table_att.Rows)
            {
                var members = new Dictionary<string, object>();
                members.Add("MailID", requestMail.GetFutureID());
                members.Add("VersionID", row.AsInt(columnFileID));
                requestMail.SubRequests.Add(new CreateObjectRequestMail("LDMAILVERSION", Container, User, members));
            }
        }

        /// <summary>
        /// Update variant: the table is the full new attachment set. All existing LDMAILVERSION
        /// links of the instruction are deleted first, then one link per row is recreated, so an
        /// empty table removes every attachment.
        /// </summary>
        protected void AddAttachedFiles(UpdateObjectRequestMail requestMail, DataTable table_att, string columnFileID)
        {
            var members = new Dictionary<string, object>();
            members.Add("MailID", requestMail.InstructionID);
            var delRequest = new DeleteMany2ManyRequest("LDMAILVERSION", Container, User, members);
            // The range check is skipped for the bulk delete of this instruction's links.
            delRequest.Hints.SkipRangeCheck = true;
            // The delete is queued ahead of the create requests that follow, so recreated links
            // are not removed by it.
            requestMail.SubRequests.Add(delRequest);

            foreach (DataRow row in table_att.Rows)
            {
                members = new Dictionary<string, object>();
                members.Add("MailID", requestMail.InstructionID);
                members.Add("VersionID", row.AsInt(columnFileID));
                requestMail.SubRequests.Add(new CreateObjectRequestMail("LDMAILVERSION", Container, User, members));
            }
        }

        /// <summary>
        /// Keeps the first row for each file ID and deletes later repeats. For example, IDs 5, 7, 5
        /// delete the third row and leave {5, 7}.
        /// </summary>
        protected void DiscardDuplicateFiles(DataTable table_att, string columnFileID)
        {
            if (table_att.Rows.Count == 0) return;
            var ids = new SortedSet<long>();
            // SortedSet.Add returns false for an ID already seen, and ToList forces the whole scan
            // before any row is deleted.
            var dels = table_att.AsEnumerable().Where(r => !ids.Add(r.AsLong(columnFileID))).ToList();
            if (dels.Count == 0) return;
            // Logs at most 100 IDs of each list, and only when something is dropped.
            log.WarnFormat("DiscardDuplicateFiles: before {0}, after {1}", table_att.AsEnumerable().Select(r => r.AsLong(columnFileID)).LogList(100), ids.LogList(100));
            foreach (var del in dels)
                del.Delete();
            // AcceptChanges removes the deleted rows for good, but it also resets the row state of
            // every remaining row in the table.
            table_att.AcceptChanges();
        }

        /// <summary>
        /// Returns true only for SaveProject, Replace, Reply and RedirectRepeat. Unknown is decided
        /// by the caller's flag, and every other mode returns false.
        /// </summary>
        protected bool NeedToDeletePrevious(InstructionEditType mode, bool deleteUnknown = false)
        {
            switch (mode)
            {
                case InstructionEditType.NewProject:
                case InstructionEditType.Redirect:
                case InstructionEditType.Reject:
                case InstructionEditType.Complete:
                case InstructionEditType.Edit:
                case InstructionEditType.EditReport:
                case InstructionEditType.Report:
                case InstructionEditType.Project:
                case InstructionEditType.CoExecResult:
                case InstructionEditType.Vocation:
                    return false;
                case InstructionEditType.SaveProject:
                case InstructionEditType.Replace:
                case InstructionEditType.Reply:
                case InstructionEditType.RedirectRepeat:
                    return true;
                case InstructionEditType.Unknown:
                    return deleteUnknown;
                default:
                    return false;
            }
        }

        
        /// <summary>
        /// A DBNull value is always null. Any other value counts as null only if it is empty by the
        /// given options (a case-invariant string, zero or the minimum date) and attributeName is a
        /// reference of the entity. For example, 0 for a reference attribute counts as null, but 0
        /// for a plain number does not.
        /// </summary>
        public static bool IsDbNull(object value, IEntity instructionEntity, string attributeName)
        {
            var res = Convert.IsDBNull(value);
            if (!res && value.IsNullValue(ValueCompareOptions.StringCaseInvariant | ValueCompareOptions.IgnoreZero | ValueCompareOptions.IgnoreMinDate) && instructionEntity.GetReference(attributeName) != null)
                res = true;
            return res;
        }

        /// <summary>
        /// Reads the future IDs of the created mail items, so it gives real IDs only after the
        /// requests have run.
        /// </summary>
        public List<long> GetSentMailIds()
        {
            return createMailItemRequests.Select(i => CommonTools.ConvertToLong(i.GetFutureID().GetValue())).ToList();
        }

        /// <summary>
        /// Combines the resolved futures with the output of each chain, invoked now, and a HashSet
        /// removes IDs reported by both.
        /// </summary>
        public List<long> GetChangedMailIds()
        {
            var itemIds = new HashSet<long>(changedItems.Where(i => i.HasValue).Select(i => i.Get()));
            itemIds.AddAll(changedItemsChains.SelectMany(s => s.Invoke()));
            return itemIds.ToList();
        }

        /// <summary>
        /// запрос на объект
        /// </summary>
        protected class CreateObjectRequestMail : CreateObjectRequest
        {
            /// <summary>
            /// Run after the object is created and with this request as parent, so they can use its
            /// future ID.
            /// </summary>
            public readonly IList<WriteRequest> SubRequests = new System.Collections.Generic.List<WriteRequest>();
            /// <summary>
            /// True only when the object type is exactly "INSTRUCTION".
            /// </summary>
            public readonly bool isInstruction;

            public CreateObjectRequestMail(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> members)
                : base(objectType, container, user, members)
            {
                isInstruction = objectType == "INSTRUCTION";
            }

            /// <summary>
            /// Writes into the caller's dictionary, overwriting any existing entry with the same
            /// name. A new dictionary is created only when none is passed.
            /// </summary>
            protected static IDictionary<string, object> AddMember(IDictionary<string,object> members, string name, object value)
            {
                if (members == null) 
                    members = new Dictionary<string, object>();
                members[name] = value;
                return members;
            }

            /// <summary>
            /// The base create runs first, so the new ID is available to sub-requests that
            /// reference it.
            /// </summary>
            public override void Execute()
            {
                base.Execute();
                foreach (var src in SubRequests)
                {
                    src.Hints.Trusted();
                    src.Execute(this);
                }
            }
        }

        /// <summary>
        /// Adds a ParentID member before creation; both public constructors pass their int or
        /// future parent through the private one as object.
        /// </summary>
        protected class CreateObjectRequestWithParentID : CreateObjectRequestMail
        {
            private CreateObjectRequestWithParentID(IDictionary<string, object> members, string objectType,
                IObjectContainer container, IUserData user, object parentID)
                : base(objectType, container, user, AddMember(members, "ParentID", parentID))
            {}
            public CreateObjectRequestWithParentID(string objectType, IObjectContainer container,
                IUserData user, int parentID, IDictionary<string, object> members)
                : this(members, objectType, container, user, parentID)
            {}
            public CreateObjectRequestWithParentID(string objectType, IObjectContainer container,
                IUserData user, IFutureValue parentID, IDictionary<string, object> members)
                : this(members, objectType, container, user, parentID)
            {}
        }

        /// <summary>
        /// Adds a ChildID member before creation; the future child ID is cast to object so the
        /// private constructor is chosen.
        /// </summary>
        protected class CreateObjectRequestWithChildID : CreateObjectRequestMail
        {
            private CreateObjectRequestWithChildID(string objectType, IObjectContainer container,
                IUserData user, object childID, IDictionary<string, object> members)
                : base(objectType, container, user, AddMember(members, "ChildID", childID))
            {}
            public CreateObjectRequestWithChildID(string objectType, IObjectContainer container,
                IUserData user, IFutureValue childID, IDictionary<string, object> members)
                : this(objectType, container, user, (object)childID, members)
            { }
        }

        /// <summary>
        /// Adds no behaviour to CreateObjectRequestMail; used for OPERATION records so they have
        /// their own type.
        /// </summary>
        protected class CreateObjectRequestOperation : CreateObjectRequestMail
        {
            public CreateObjectRequestOperation(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> members)
                : base(objectType, container, user, members)
            {}
        }

        protected class CreateObjectRequestObjectESign:CreateObjectRequestMail
        {
            public CreateObjectRequestObjectESign(string objectType, IObjectContainer container, IUserData user, int operationTypeID, IDictionary<string,object> members)
                :base(objectType,container, user, members)
            {
            }
        }

        protected class CreateObjectRequestOperationESign:CreateObjectRequestMail
        {
            public CreateObjectRequestOperationESign(string objectType, IObjectContainer container, IUserData user, string operationTypeName, IDictionary<string,object> members)
                :base(objectType, container, user, members)
            {
                
            }
        }

        /// <summary>
        /// Updates an existing instruction by ID and then runs its sub-requests. Because the ID is
        /// known in advance, attachment links can use InstructionID directly instead of a future.
        /// </summary>
        protected class UpdateObjectRequestMail : UpdateInstructionRequest
        {
            public readonly IList<WriteRequest> SubRequests = new System.Collections.Generic.List<WriteRequest>();

            public UpdateObjectRequestMail(IObjectContainer container, IUserData user, long ID,
                IDictionary<string, object> members)
                : base(container, user, ID, members)
            {}

            public override void Execute()
            {
                base.Execute();
                foreach (var src in SubRequests)
                {
                    src.Hints.Trusted();
                    src.Execute(this);
                }
            }
        }

        /// <summary>
        /// Updates the rows of the named entity that match every given constraint (combined with
        /// AND), not a single row picked by key.
        /// </summary>
        protected class UpdateWithConstraintsRequest : WriteRequest
        {
            private readonly IDictionary<string, object> _members;
            private string entityName;

            public UpdateWithConstraintsRequest(IObjectContainer container, IUserData user, string entityName, long objectID,
                string operationTypeName, IDictionary<string, object> members, params IAttributeConstraint[] constraints)
                : base(container, user, operationTypeName, objectID)
            {
                _members = members;
                this.entityName = entityName;
                var g = new GroupConstraint(ConstraintGroups.And);
                foreach (var cst in constraints)
                    g.AddSubConstraint(cst);
                // Stores the AND group in the base request's constraint field, which Execute uses
                // as the only filter.
                constraint = g;
            }

            /// <summary>
            /// Runs in its own transaction from the data manager, builds a write query from the
            /// members, then replaces its filter with the stored constraint group.
            /// </summary>
            public override void Execute()
            {
                var repository = Container.DataManager.RepositoryManager.CurrentRepository;
                using (var transaction = Container.DataManager.CreateTransaction())
                    try
                    {
                        var entity = repository.GetEntity(entityName);
                        IDictionary<string, object> where = new Dictionary<string, object>();
                        var query = new WriteQuery(entity, null);
                        BuildUpdateQuery(query, _members, where);
                        // The key attribute is removed so the update never writes the entity key,
                        // and parent sequence queries are cleared so no parent rows are written.
                        query.RemoveAttribute(entity.SingleDatabaseKey);
                        query.ParentSeqQueries.Clear();
                        if (constraint != null)
                        {
                            query.ClearConstraint();
                            query.AddConstraint(constraint);
                        }
                        query.SetHints(Hints);
                        SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);
                        transaction.Complete();
                    }
                    catch (Common.Interfaces.Exceptions.LoggedException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Container.DataManager.RollbackTransaction(transaction);
                        throw new Common.Interfaces.Exceptions.ServerException("Возникли ошибки при обновлении реквизитов объекта, запрос UpdateWithConstraintsRequest", ex, log);
                    }
            }
        }

    }
}
