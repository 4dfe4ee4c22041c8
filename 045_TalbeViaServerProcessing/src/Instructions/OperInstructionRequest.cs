/*
 * Runs one instruction or report operation: opening or editing a report, reporting, taking a
 * message, taking it with a new report, or recalling. It validates the submitted
 * InstructionDataSet, reads current states from the repository, and queues write requests before
 * calling the inherited ExecuteRequests. Execute works out the report and instruction IDs and
 * locks them. It checks AcceptOperation and copies the typed tables into the untyped
 * instructionList that FillMembers reads. It then dispatches to one Oper* method, attaches FILES
 * rows to mail create and update requests, and runs the queue. The Oper* methods share the
 * inherited Requests, changedItems and _mode plus the _baseTaskID field. GetPostExecutionRequests
 * reads these to add document links, activate the next task of a phased chain of INSTRUCTIONSHEAF
 * rows of type 4, or recall forwarded children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using log4net;

using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;

using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.Server.Processing.Instructions
{
    public sealed class OperInstructionRequest : BaseInstructionRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Instruction whose chain successor may be activated in GetPostExecutionRequests. Only
        /// OperOpenMessage and OperReportMessage set it, so it stays 0 for every other operation,
        /// and the activation step then does nothing.
        /// </summary>
        private long _baseTaskID;

        /// <summary>
        /// Resolves the operation type once through the inherited GetOperationType and stores it in
        /// both operationTypeName and OperTypeName. Execute, AcceptOperation and
        /// CheckRequiedRequisites later switch on that string.
        /// </summary>
        public OperInstructionRequest(IObjectContainer container, IUserData userData,
            InstructionDataSet dataSetInstr, ServerTypes.InstructionEditType mode, ServerTypes.InstructionEditTypeOptions options)
            : base(container, userData, mode, options, dataSetInstr)
        {
            operationTypeName = GetOperationType();
            OperTypeName = operationTypeName;
        }

        /// <summary>
        /// Outcome of CheckRequiedRequisites. FaultSubCode is passed as the sub code of the
        /// ValidationException when Success is false.
        /// </summary>
        public class CheckRequisitesResult
        {
            public bool Success { get; set; }
            public string FaultSubCode { get; set; }
        }

        /// <summary>
        /// Order matters. The requisites check runs before the lock. AcceptOperation runs inside
        /// the lock so the state it reads is the state the queued writes act on. The tables are
        /// copied before any Oper* method runs, because FillMembers and OperTakeMessage read
        /// instructionList. Files are attached only after the Oper* method has filled Requests.
        /// </summary>
        public override void Execute()
        {
            // Only the first Instructions row drives the ID mapping below. FillMembers can still
            // read a second row, which OperTakeReportMessage uses.
            if (DataSet.Instructions.Count < 1)
                throw new ServerException("Нет данных для сохранения поручения.", log);

            InstructionDataSet.InstructionsRow rowInstr = DataSet.Instructions[0];

            // Only OPENMESSAGE is really checked. Every other operation gets Success = true from
            // CheckRequiedRequisites.
            var checkRes = CheckRequiedRequisites();
            if (!checkRes.Success)
                throw new ValidationException(log, checkRes.FaultSubCode, null, "Ошибка проверки обязательных реквизитов отчета.");

            long reportID = 0;
            long instructionID = 0;

            // REPORTMESSAGE rows are report rows: F_ParentID holds the instruction and F_ID holds
            // the report. For every other operation, F_ID is the instruction and F_ReportID is an
            // optional report. A null in any of these maps to 0, meaning absent.
            switch (operationTypeName)
            {
                case "REPORTMESSAGE":
                    instructionID = rowInstr.IsF_ParentIDNull() ? 0 : rowInstr.F_ParentID;
                    reportID = rowInstr.IsF_IDNull() ? 0 : rowInstr.F_ID;
                    break;

                default:
                    instructionID = rowInstr.IsF_IDNull() ? 0 : rowInstr.F_ID;
                    if (!rowInstr.IsF_ReportIDNull())
                    {
                        reportID = rowInstr.F_ReportID;
                    }
                    break;
            }
            // Exclusive locking is needed only when an existing object is touched. For example, a
            // brand-new report with reportID 0 and instructionID 0 gets LockType.None, and NotZero
            // yields an empty sequence.
            LockType lockType = ((reportID > 0 || instructionID > 0)
                ? LockType.Exclusive
                : LockType.None);
            // Keeps the instruction ID from before ExecuteRequests, which may replace
            // instructionID. The pre-execution ID still reaches the change tracker below.
            long lkInstructionId = instructionID;

            // The lock covers the state check, building of the requests and ExecuteRequests. The
            // handle is disposed only after the whole try block, including its rethrows.
            using (Container.DataManager.LockService.LockIfFirst(NotZero(reportID, instructionID), lockType))
            {
                // AcceptOperation can also throw an OperationDeniedException itself, when the
                // instruction is in state 4 or 6 and no report state was found. That exception
                // propagates directly, because this call sits outside the try block.
                if (!AcceptOperation(reportID, instructionID, operationTypeName))
                {
                    throw new OperationDeniedException(log, "Недопустимая операция {2} для отчета #{0} к поручению #{1}", reportID, instructionID, operationTypeName);
                }

                // Untyped copy of the incoming tables. Table indexes 0, 1 and 2 depend on the Add
                // order: Instructions, FILES, INSTRUCTIONESIGNS.
                instructionList = new DataSet();
                try
                {
                    instructionList.Tables.Add(DataSet.Instructions.TableName);
                    foreach (DataColumn col in DataSet.Instructions.Columns)
                    {
                        // Drops the first two characters of each column name, so a column named
                        // F_ID would become ID. FillMembers and OperTakeMessage then look columns
                        // up by these shortened names.
                        instructionList.Tables[0].Columns.Add(col.ColumnName.Substring(2), col.DataType);
                    }
                    foreach (InstructionDataSet.InstructionsRow item in DataSet.Instructions.Rows)
                    {
                        // A missing ID is stored as 0 before copying. AcceptChanges on the source
                        // row then leaves it Unchanged with that value.
                        if (item.IsF_IDNull())
                            item.F_ID = 0;
                        item.AcceptChanges();
                        // ItemArray is positional, so this relies on the columns having been added
                        // in the same order as the source table's columns.
                        instructionList.Tables[0].LoadDataRow(item.ItemArray, false);
                    }

                    instructionList.Tables.Add(DataSet.FILES.TableName);
                    foreach (DataColumn col in DataSet.FILES.Columns)
                    {
                        instructionList.Tables[1].Columns.Add(col.ColumnName.Substring(2), col.DataType);
                    }
                    foreach (DataRow item in DataSet.FILES.Rows)
                    {
                        instructionList.Tables[1].LoadDataRow(item.ItemArray, false);
                    }

                    instructionList.Tables.Add(DataSet.INSTRUCTIONESIGNS.TableName);
                    foreach (DataColumn col in DataSet.INSTRUCTIONESIGNS.Columns)
                    {
                        // Unlike the two tables above, signature columns keep their full names.
                        instructionList.Tables[2].Columns.Add(col.ColumnName, col.DataType);
                    }
                    foreach (DataRow item in DataSet.INSTRUCTIONESIGNS.Rows)
                    {
                        instructionList.Tables[2].LoadDataRow(item.ItemArray, false);
                    }

                    // Stays true except for TAKEMESSAGE. It is still ignored when the FILES table
                    // has been removed.
                    bool combineAttachedFiles = true;

                    switch (operationTypeName)
                    {
                        case "OPENMESSAGE":
                            OperOpenMessage(instructionID, reportID);
                            break;

                        case "REPORTMESSAGE":
                            // Report registration sends no files. Removing the table here makes
                            // the Contains("FILES") test below skip file attachment.
                            instructionList.Tables.Remove("FILES");
                            OperReportMessage(instructionID, reportID);
                            break;

                        case "TAKEMESSAGE":
                            // Evaluated before OperTakeMessage overwrites _mode with TakeMessage.
                            // It therefore reflects the mode passed to the constructor: files are
                            // attached only for CommitExecution.
                            combineAttachedFiles = _mode == ServerTypes.InstructionEditType.CommitExecution;
                            OperTakeMessage(instructionID);
                            break;

                        case "NEWREPORTVOC":
                            combineAttachedFiles = true;
                            OperTakeReportMessage(instructionID);
                            break;

                        case "EDITMESSAGEREPORT":
                            OperEditMessageReport(instructionID);
                            break;

                        case "RECALLMESSAGE":
                            // Recall writes straight into the inherited Requests list.
                            // GetPostExecutionRequests reuses the same method with its own list.
                            OperRecallMessage(Requests, instructionID, true);
                            break;

                        default:
                            throw new ServerException(log, "Недопустимый тип операции: {0}", operationTypeName);
                    }

                    // Each queued request that NeedsFiles accepts and that is a mail create or
                    // update gets the FILES rows, keyed by the FileID column. Other request types
                    // pass the filter but get nothing.
                    if (combineAttachedFiles && instructionList.Tables.Contains("FILES"))
                    {
                        DataTable dtfiles = instructionList.Tables["FILES"];
                        foreach (var item in Requests)
                        {
                            if (NeedsFiles(item))
                            {
                                var createMailRequest = item as CreateObjectRequestMail;

                                if (createMailRequest != null)
                                {
                                    AddAttachedFiles(createMailRequest, dtfiles, "FileID");
                                }
                                else
                                {
                                    var updateMailRequest = item as UpdateObjectRequestMail;
                                    if (updateMailRequest != null)
                                        AddAttachedFiles(updateMailRequest, dtfiles, "FileID");
                                }
                            }
                        }
                    }

                    // The value returned replaces instructionID. It is what Response uses when
                    // there is no report and what the change tracker receives below.
                    instructionID = ExecuteRequests(instructionID, reportID);
                }
                catch (OperationDeniedException)
                {
                    throw;
                }
                catch (LoggedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new ServerException(log, ex, "При обработке запроса OperInstruction возникли ошибки (mode={0} operationType={1})", _mode, operationTypeName);
                }
            }


            // A report ID takes precedence. For example, with reportID 0, instructionID 10 and
            // ExecuteRequests returning 25, Response becomes 25.
            if (reportID > 0)
                Response = (int)reportID;
            else
                Response = instructionID;

            // ObjectID is an int form of Response, so an ID above int.MaxValue depends on how
            // CommonUtils.ConvertTo handles it.
            ObjectID = CommonUtils.ConvertTo<int>(Response);

            // The HashSet removes duplicates. For example, lkInstructionId 10, reportID 0 and
            // instructionID 25 give {10, 25}, while an unchanged instructionID of 10 gives just
            // {10}. Non-positive IDs are never sent.
            var ids = new HashSet<long>();
            if (lkInstructionId > 0)
                ids.Add(lkInstructionId);
            if (reportID > 0)
                ids.Add(reportID);
            if (instructionID > 0)
                ids.Add(instructionID);
            
            if (ids.Count > 0)
            {
                log.DebugFormat("Execute. Inform tracker about ids={0}", ids.LogList(100));
                Container.ChangeTrackingService.InformAboutChange(ids);
            }
        }

        /// <summary>
        /// Yields the report ID first and then the instruction ID, each only when positive. It
        /// feeds both the lock and the IN query in AcceptOperation.
        /// </summary>
        private IEnumerable<long> NotZero(long reportid, long instructionID)
        {
            if (reportid > 0)
                yield return reportid;
            if (instructionID > 0)
                yield return instructionID;
        }

        /// <summary>
        /// Reads INSTRUCTIONSTATE for the report and instruction in one query. Deleted (5) or
        /// cancelled (8) instructions are rejected for every operation. OPENMESSAGE and
        /// EDITMESSAGEREPORT get further checks. It returns true, returns false, or throws
        /// OperationDeniedException when the task is already finished.
        /// </summary>
        private bool AcceptOperation(long reportid, long instructionID, string operTypeName)
        {
            // Nothing exists yet to check, for example when a new object is being created, so the
            // operation is allowed.
            if (reportid <= 0 && instructionID <= 0)
            {
                log.DebugFormat("AcceptOperation. все по нулям. oper={0}", operTypeName);
                return true;
            }

            var repo = Container.DataManager.RepositoryManager.CurrentRepository;

            var instructionEntity = repo.GetEntity("INSTRUCTION");
            var stateAttr = instructionEntity.GetAttribute("INSTRUCTIONSTATE");
            var idAttr = instructionEntity.GetAttribute("ID");
            
            // Reports and instructions are rows of the same INSTRUCTION entity, so both IDs go
            // into one IN constraint on ID.
            var idList = NotZero(reportid, instructionID).ToList();
            var constraint = new AttributeConstraint(ConstraintOperations.In, idAttr, idList, false, false);
            var readquery = new ReadQuery(instructionEntity, constraint);
            readquery.AddAttribute(stateAttr);
            readquery.AddAttribute(idAttr);

            var result = SimpleDataLoader.GetData(Container.DataManager, readquery);

            var rows = result.DataTable;
            // An empty result rejects the operation even though one of the two IDs was positive.
            if (rows.Rows.Count == 0)
            {
                log.WarnFormat("AcceptOperation. Ни  отчета #{1}, ни поручения #{0} не найдено в БД", instructionID, reportid);
                return false;
            }

            // FirstOrDefault yields 0 when no row matches, so a zero reportid or a report missing
            // from the result gives reportState 0. A 0 skips the report-state check below.
            int reportState = rows.Rows.Cast<DataRow>().Where(i => i.AsInt(idAttr.Name) == reportid).
                Select(r => r.AsInt((stateAttr.Name))).FirstOrDefault();

            int instructionState = rows.Rows.Cast<DataRow>().Where(i => i.AsInt(idAttr.Name) == instructionID).
                Select(r => r.AsInt((stateAttr.Name))).FirstOrDefault();

            // Instruction states 5 and 8 are logged as deleted and cancelled. Both reject every
            // operation type.
            switch (instructionState)
            {
                case 5:
                    {
                        log.WarnFormat("AcceptOperation. Поручение #{0} удалено", instructionID);
                        return false;
                    }
                case 8:
                    {
                        log.WarnFormat("AcceptOperation. Поручение #{0} отменено", instructionID);
                        return false;
                    }
            }

            // Only opening and editing a report look at the states further. Every other operation
            // that gets this far is accepted.
            switch (operationTypeName)
            {
                case "OPENMESSAGE":
                case "EDITMESSAGEREPORT":
                    {
                        // A known report state decides alone. States 1, 2 and 3 allow the
                        // operation and any other state rejects it. The instruction-state test
                        // below is then never reached.
                        if (reportState > 0)
                        {
                            switch (reportState)
                            {
                                case 3:
                                case 1:
                                case 2:
                                    {
                                        return true;
                                    }

                                default:
                                    {
                                        log.WarnFormat(
                                            "AcceptOperation. Состояние {1} отчета #{0} не допускает отправку", reportid, reportState);

                                        return false;
                                    }
                            }
                        }

                        // Without a report state, an instruction in state 4 or 6 means no report
                        // is needed. This throws with reason ReportNotNeeded rather than returning
                        // false, so the caller gets a specific denial reason.
                        if (instructionState > 0)
                        {
                            switch (instructionState)
                            {
                                case 4:
                                case 6:
                                    {
                                        log.WarnFormat(
                                            "AcceptOperation. Состояние {1} поручения #{0} не допускает отправку или изменнение отчета; operationType {2}",
                                            instructionID, instructionState, operationTypeName);

                                        throw new OperationDeniedException(OperationDeniedReason.ReportNotNeeded.ToString(), "Задание уже выполнено, необходимости в отчёте нет", log);
                                    }
                            }

                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Extends the base list only for NewReportMessage and ReportMessage. Because each Oper*
        /// method overwrites _mode, these are the modes left by OperOpenMessage and
        /// OperReportMessage respectively.
        /// </summary>
        protected override List<IRequest> GetPostExecutionRequests(long newInstructionID, long oldInstructionID)
        {
            // Equal IDs are only logged as an error. Processing continues with the same ID on both
            // sides.
            if (newInstructionID == oldInstructionID)
            {
                log.ErrorFormat("дублирование id при отчете: {0}", newInstructionID);
            }

            var requests = base.GetPostExecutionRequests(newInstructionID, oldInstructionID);

            switch (_mode)
            {
                case ServerTypes.InstructionEditType.NewReportMessage:
                case ServerTypes.InstructionEditType.ReportMessage:
                    {
                        // Only a newly created report gets a document link. Both document IDs must
                        // be non-zero, and a DOCUMENTSHEAFTYPE with ID2 = 1 must exist
                        // (GetSheafTypeByID2 returns 0 otherwise).
                        if (_mode == ServerTypes.InstructionEditType.NewReportMessage)
                        {
                            IRequest newDocumentRequest = new GetInstructionDocumentIDRequest(Container, User, null, newInstructionID);
                            // Both lookups run immediately with this request as context. They are
                            // not queued.
                            newDocumentRequest.Execute(this);
                            var newDocumentID = CommonUtils.ConvertTo<decimal>(newDocumentRequest.Response);

                            IRequest oldDocumentRequest = new GetInstructionDocumentIDRequest(Container, User, null, oldInstructionID);
                            oldDocumentRequest.Execute(this);
                            var oldDocumentID = CommonUtils.ConvertTo<decimal>(oldDocumentRequest.Response);

                            if (newDocumentID != 0 && oldDocumentID != 0)
                            {
                                var sheafTypeID = GetSheafTypeByID2(1);
                                if (sheafTypeID != 0)
                                {
                                    requests.Add(new CreateDocumentSheafRequest(Container, User, oldDocumentID, newDocumentID, sheafTypeID, null));
                                }
                            }
                        }

                        var instructionEntity = Container.DataManager.RepositoryManager.GetEntity("INSTRUCTION");
                        var idAttr = instructionEntity.GetAttribute("ID");
                        // Re-reads the report just written to decide whether the chain of tasks
                        // continues.
                        var readQuery = new ReadQuery(instructionEntity, new AttributeConstraint(ConstraintOperations.Equal, idAttr, newInstructionID, true, false));
                        var stateAttr = instructionEntity.GetAttribute("INSTRUCTIONSTATE");
                        readQuery.AddAttribute(stateAttr);
                        var resultAttr = instructionEntity.GetAttribute("INSTRUCTIONRESULT");
                        readQuery.AddAttribute(resultAttr);

                        var rows = SimpleDataLoader.GetData(Container.DataManager, readQuery, User).Data.Tables[instructionEntity.Name].Rows;
                        if (rows.Count == 0)
                        {
                            log.Error("не найден созданный отчет: " + newInstructionID);
                        }
                        else
                        {
                            long reportState = CommonUtils.ConvertToLong(rows[0][stateAttr.Name]);
                            long reportResult = CommonUtils.ConvertToLong(rows[0][resultAttr.Name]);
                            // A report in state 4 with result 1501 stops the chain. Any other
                            // combination lets the next task be activated.
                            bool stopsChain = reportState == 4 && reportResult == 1501;

                            // _baseTaskID is the instruction the report was made for.
                            // GetNextInstructionIDToActivate returns -1 when there is no phased
                            // successor or it is not in state 1, so only positive IDs cause an
                            // update.
                            if (_baseTaskID > 0 && !stopsChain)
                            {
                                var taskID = GetNextInstructionIDToActivate(_baseTaskID);

                                if (taskID > 0)
                                {
                                    // checked throws an OverflowException if the task ID does not
                                    // fit in an int, instead of wrapping to a wrong ID.
                                    var taskId = checked((int)taskID);

                                    // Activation moves the task to state 2 and stamps
                                    // CreateDateTime with the local server time.
                                    var memins = new Dictionary<string, object>
                                    {
                                        { "INSTRUCTIONSTATE", 2 },
                                        { "CreateDateTime", DateTime.Now }
                                    };
                                    requests.Add(new UpdateInstructionRequest(Container, User, taskId, memins));
                                }
                            }
                        }

                        // For forwarded instructions, every child of the old instruction in state
                        // 1, 2 or 3 is recalled. Those are exactly the states OperRecallMessage
                        // accepts when canRecallInWork is true, so the state check inside never
                        // throws here.
                        if (_options.HasFlag(ServerTypes.InstructionEditTypeOptions.AsForward))
                        {
                            var chain = GetInstructionChain(oldInstructionID);
                            var recallRequests = new List<WriteRequest>();

                            foreach (int childID in chain)
                            {
                                int childState = GetInstructionState(childID);
                                if (childState == 2 || childState == 1 || childState == 3)
                                {
                                    // OperRecallMessage may add more requests to recallRequests,
                                    // for grandchildren or a next task in the chain. It also sets
                                    // _mode to RecallMessage and adds to changedItems as a side
                                    // effect.
                                    OperRecallMessage(recallRequests, childID, true);
                                }
                            }

                            requests.AddRange(recallRequests);
                        }
                        break;
                    }
            }
            return requests;
        }

        /// <summary>
        /// Maps an ID2 value of DOCUMENTSHEAFTYPE to the entity's single model key. Returns 0 when
        /// no row matches, and callers treat 0 as "no sheaf type".
        /// </summary>
        private long GetSheafTypeByID2(long sheafTypeID2)
        {
            var entity = this.Container.DataManager.RepositoryManager.GetEntity("DOCUMENTSHEAFTYPE");
            var attr_id2 = entity.GetAttribute("ID2");
            var constraint = AttributeConstraint.Equal(attr_id2, sheafTypeID2);
            var readQuery = new ReadQuery(entity, constraint);
            var idAttr = entity.SingleModelKey;
            readQuery.AddAttribute(idAttr);

            var res = SimpleDataLoader.GetData(Container.DataManager, readQuery).Data.Tables[0];
            if (res.Rows.Count == 0)
                return 0;

            var id = res.Rows[0].AsLong(idAttr.Name);

            return id;
        }

        /// <summary>
        /// Copies the row at index order of the untyped Instructions table into members, one entry
        /// per name in the inherited ColumnEntity. If the table has order rows or fewer, members
        /// stays untouched. With addIfNull false, null columns are left out so an update does not
        /// overwrite them. With true, they are sent as null.
        /// </summary>
        private void FillMembers(IDictionary<string, object> members, int order, bool addIfNull)
        {
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            var entity = repo.GetEntity("INSTRUCTION");

            var skipDbNull = !addIfNull;

            if (instructionList.Tables["Instructions"].Rows.Count > order)
            {
                DataRow row = instructionList.Tables["Instructions"].Rows[order];

                for (int i = 0; i < ColumnEntity.Count; i++)
                {
                    string name = ColumnEntity.Get(i);
                    var rowValue = row[name];

                    // ParentID is never copied from the client row. Callers add it themselves with
                    // Add, which would throw on a duplicate key if it had been copied.
                    switch (name)
                    {
                        // пропускаем поля, проставляемые на сервере
                        case ("ParentID"):
                            continue;
                    }

                    // BaseInstructionRequest.IsDbNull decides what counts as null for this
                    // attribute. Such values are either skipped or normalised to a plain null.
                    if (BaseInstructionRequest.IsDbNull(rowValue, entity, name))
                    {
                        if (skipDbNull)
                        {
                            log.DebugFormat("FillMembers. Skip updating null ref: [{0}]", name);
                            continue;
                        }
                        rowValue = null;
                    }

                    // Dictionary.Add throws on a duplicate key, so each name in ColumnEntity must
                    // appear only once.
                    members.Add(name, rowValue);
                }

                long docId = 0;
                // The attached document ID is mirrored into ERCID. Callers may later overwrite
                // ERCID with the instruction's DocumentID or remove it.
                if (members.ContainsKey("ATTACHEDDOCUMENT"))
                {
                    docId = CommonUtils.ConvertTo<long>(members["ATTACHEDDOCUMENT"]);
                    members.Add("ERCID", docId);
                }

                long reportObjectId = 0;
                if (members.ContainsKey("ObjectID"))
                {
                    reportObjectId = CommonUtils.ConvertTo<long>(members["ObjectID"]);
                }

                // The attached document becomes ObjectID only when ObjectID is missing or not
                // positive. For example, ATTACHEDDOCUMENT 42 with no ObjectID gives ObjectID 42,
                // while an existing ObjectID 7 is kept.
                if (docId > 0 && reportObjectId <= 0)
                {
                    if (members.ContainsKey("ObjectID"))
                    {
                        members["ObjectID"] = docId;
                    }
                    else
                    {
                        members.Add("ObjectID", docId);
                    }
                }
            }
        }


        /// <summary>
        /// Taking a message is allowed only from state 2. It moves the instruction to state 3,
        /// records the current user as WORKER and, if present, the read date from the first row.
        /// </summary>
        private void OperTakeMessage(long instructionID)
        {
            int state = GetInstructionState(instructionID);

            if (state != 2)
            {
                // The exception is thrown with reason OperationForbidden. It is rethrown unchanged
                // by the catch in Execute.
                var ex = new OperationDeniedException(log, "Не удалось выполнить операцию, недопустимое состояние поручения: instructionId={0}, stateId={1}, operationId={2}", instructionID, state, operationTypeName);
                ex.Reason = OperationDeniedReason.OperationForbidden.ToString();
                throw ex;
            }

            // _mode is switched after the state check, so a denied take leaves the constructor's
            // mode in place.
            _mode = ServerTypes.InstructionEditType.TakeMessage;

            var members = new Dictionary<string, object>();

            if (instructionList.Tables["Instructions"].Rows.Count > 0)
            {
                // The value must already be a DateTime. A DBNull or a string leaves ReadDate out
                // of the update.
                object readDate = instructionList.Tables["Instructions"].Rows[0]["ReadDate"];
                if (readDate is DateTime)
                {
                    members.Add("ReadDate", CommonUtils.DateToString((DateTime)readDate));
                }
            }

            members.Add("INSTRUCTIONSTATE", 3);

            members.Add("WORKER", User.ID);

            Requests.Add(new UpdateInstructionRequest(Container, User, instructionID, members));
            // The ObjectID of the request just queued is recorded as changed. Every Oper* method
            // repeats this after each update it queues.
            changedItems.Add(new FutureSimpleValue<long>(Requests[Requests.Count - 1].ObjectID.Value));
        }

        /// <summary>
        /// Takes the instruction into work and creates a new report in one operation, without
        /// checking the current state. The report's fields come from the second Instructions row
        /// (index 1), not the first. A sheaf of the TakeMessage type links the instruction to the
        /// new report.
        /// </summary>
        private void OperTakeReportMessage(long instructionID)
        {
            _mode = ServerTypes.InstructionEditType.TakeMessage;

            var memins = new Dictionary<string, object>();

            memins.Add("INSTRUCTIONSTATE", 3);
            memins.Add("WORKER", User.ID);

            Requests.Add(
                new UpdateInstructionRequest(Container,
                    User, instructionID, memins));
            changedItems.Add(new FutureSimpleValue<long>(Requests[Requests.Count - 1].ObjectID.Value));

            var memrep = new Dictionary<string, object>();

            // Order 1 means the second row. If only one row was sent, memrep starts empty and the
            // report gets just the keys added below.
            FillMembers(memrep, 1, false);

            memrep.Add("ParentID", instructionID);
            memrep.Add("SheafTypeId", GetSheafTypeByMode(_mode));

            // The instruction's DocumentID replaces whatever ERCID FillMembers copied from
            // ATTACHEDDOCUMENT. When the instruction has no positive DocumentID, ERCID is dropped
            // entirely.
            long ercID = GetErcID(instructionID);
            if (ercID > 0)
                memrep["ERCID"] = ercID;
            else
                memrep.Remove("ERCID");

            var createMailRequest = new CreateObjectRequestMail("INSTRUCTION", Container, User, memrep);
            Requests.Add(createMailRequest);

            // Remembered in the inherited createRootMailRequest as the root mail request of this
            // operation.
            createRootMailRequest = createMailRequest;

            // If the client sent operation rows, only the first is used. Otherwise an operation
            // record is built from the operation type name.
            if (DataSet.Operations.Count > 0)
                AddOperation(createMailRequest.GetFutureID(), DataSet.Operations[0], 0);
            else
                AddOperation(createMailRequest.GetFutureID(), operationTypeName);

            var memsheaf = new Dictionary<string, object>();

            // The sheaf's child ID is the future ID of the report. It is only known once the
            // create request has run.
            memsheaf.Add("ParentID", instructionID);
            memsheaf.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeByMode(_mode));

            Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container,
                User, createMailRequest.GetFutureID(), memsheaf));
        }

        /// <summary>
        /// Sends a report on an instruction. When reportid is not positive, a report of
        /// INSTRUCTIONTYPE 132 is created and linked by a sheaf. Otherwise the existing report's
        /// signatures are cancelled and the report is updated. Either way the instruction moves to
        /// state 4 and carries the report's INSTRUCTIONRESULT. _baseTaskID is set so
        /// GetPostExecutionRequests can activate the next task.
        /// </summary>
        private void OperOpenMessage(long instructionID, long reportid)
        {
            var newreport = (reportid <= 0);

            _mode = ServerTypes.InstructionEditType.NewReportMessage;

            var memrep = new Dictionary<string, object>();

            // Report fields come from the first Instructions row, leaving out null columns.
            FillMembers(memrep, 0, false);

            // No other states are allowed, so any client-supplied report state is overwritten with
            // 4 (with a warning when it differed).
            SetupReportState(reportid, memrep, 4);

            var memins = new Dictionary<string, object>();
            memins.Add("INSTRUCTIONSTATE", 4);

            // TryGetValue leaves res null when the report has no INSTRUCTIONRESULT, so the
            // instruction then gets a null result.
            object res;
            memrep.TryGetValue("INSTRUCTIONRESULT", out res);
            memins.Add("INSTRUCTIONRESULT", res);

            memins.Add("WORKER", User.ID);

            Requests.Add(new UpdateInstructionRequest(Container, User, instructionID, memins));
            changedItems.Add(new FutureSimpleValue<long>(Requests[Requests.Count - 1].ObjectID.Value));

            memrep.Add("ParentID", instructionID); //добавляем сообщению ссылку на родительское поручение
            var ercID = GetErcID(instructionID);
            if (ercID > 0)
                memrep["ERCID"] = ercID;
            else
                memrep.Remove("ERCID");

            IFutureValue objectID;

            // Both branches end with objectID set. Fixed(reportid) wraps an ID that is already
            // known, and GetFutureID stands for one assigned when the create runs.
            if (newreport)
            {
                if (memrep.ContainsKey("INSTRUCTIONTYPE"))
                {
                    memrep["INSTRUCTIONTYPE"] = 132;
                }
                else
                {
                    memrep.Add("INSTRUCTIONTYPE", 132);
                }

                memrep.Add("SheafTypeId", GetSheafTypeByMode(_mode));

                var createMailRequest = new CreateObjectRequestMail("INSTRUCTION", Container, User, memrep);
                Requests.Add(createMailRequest);
                objectID = createMailRequest.GetFutureID();
                createRootMailRequest = createMailRequest;
            }
            else
            {
                // Runs immediately with this request as context, not through the Requests queue.
                // Signatures are cancelled while the requests are still being built.
                var getReportCryptographyRequest = new CancelObjectSignaturesRequest(Container, User, reportid, "1");
                getReportCryptographyRequest.Execute(this);

                var updateMailRequest = new UpdateObjectRequestMail(Container, User, reportid, memrep);
                Requests.Add(updateMailRequest);
                objectID = FutureDelegateValue.Fixed(reportid);
                changedItems.Add(new FutureSimpleValue<long>(Requests[Requests.Count - 1].ObjectID.Value));
            }


            if (DataSet.Operations.Count > 0)
                AddOperation(objectID, DataSet.Operations[0], 0);
            else
                AddOperation(objectID, operationTypeName);

            // Only a new report needs a sheaf. An existing report is assumed to be linked already.
            if (newreport)
            {
                var memsheaf = new Dictionary<string, object>();

                memsheaf.Add("ParentID", instructionID);
                memsheaf.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeByMode(_mode));

                Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container,
                    User, objectID, memsheaf));
            }

            _baseTaskID = instructionID;
        }


        /// <summary>
        /// Writes state into memrep["INSTRUCTIONSTATE"] unless the client already supplied one of
        /// allowedStates. For example, state 3 with allowed 1: an input of 1 is kept, an input of 2
        /// is logged and replaced by 3, and a missing key is set to 3. An input equal to state is
        /// simply rewritten.
        /// </summary>
        private static void SetupReportState(long reportid, Dictionary<string, object> memrep, int state, params int[] allowedStates)
        {
            object sinput;
            if (memrep.ContainsKey("INSTRUCTIONSTATE"))
            {
                int st = CommonTools.ConvertTo<int>(memrep["INSTRUCTIONSTATE"]);

                if (st != state)
                {
                    if (allowedStates.Contains(st))
                        return;

                    log.WarnFormat("SetupReportState. Incorrect input state {0} will be skipped. Report id={1}.", memrep["INSTRUCTIONSTATE"], reportid);
                }
            }
            sinput = state;
            memrep["INSTRUCTIONSTATE"] = sinput;

        }

        /// <summary>
        /// Активация следующего поручения. (метод-обёртка без явного обращения к dataManager'у)
        /// </summary>
        /// <param name="instructionID">ID поручения</param>
        /// <returns>ID следующего поручения в цепочке или -1 если следующего поручения нет</returns>
        private long GetNextInstructionIDToActivate(long instructionID)
        {
            return GetNextInstructionIDToActivate(Container.DataManager, instructionID, User);
        }


        /// <summary>
        /// Активация следующего поручения.
        /// </summary>
        /// <param name="dataManager">DataManager</param>
        /// <param name="instructionID">ID поручения</param>
        /// <returns>ID следующего поручения в цепочке или -1 если следующего поручения нет</returns>
        internal static long GetNextInstructionIDToActivate(IDataManagerEx dataManager, long instructionID, IUserData user)
        {
            // Looks at the INSTRUCTIONSHEAF rows of type 4 where this instruction is the parent or
            // the child. The send type of the first row decides whether the chain continues. From
            // a master, the child with the lowest Order is taken. From a child, the sibling with
            // the next Order is taken. A candidate is returned only when
            // ConfirmDraftStateOfTaskInChain finds it in state 1.
            log.InfoFormat("GetNextInstructionIDToActivate({0})", instructionID);

            var instructionSheafEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTIONSHEAF");
            var attrSheafType = instructionSheafEntity.GetAttribute("INSTRUCTIONSHEAFTYPE");
            var attrParentId = instructionSheafEntity.GetAttribute("ParentID");
            var attrChildId = instructionSheafEntity.GetAttribute("ChildID");
            var attrOrder = instructionSheafEntity.GetAttribute("Order");
            var constraint = new GroupConstraint(ConstraintGroups.And, new AttributeConstraint(ConstraintOperations.Equal, attrSheafType, 4, true, true),
                new GroupConstraint(ConstraintGroups.Or, new AttributeConstraint(ConstraintOperations.Equal, attrParentId, instructionID, true, true),
                                    new AttributeConstraint(ConstraintOperations.Equal, attrChildId, instructionID, true, true)));

            var readQuery = new ReadQuery(instructionSheafEntity, constraint);
            readQuery.AddAttribute(attrParentId);
            readQuery.AddAttribute(attrChildId);
            readQuery.AddAttribute(attrOrder);
            readQuery.AddAttribute("SendTypeID");
            var result = SimpleDataLoader.GetData(dataManager, readQuery, user).Data.Tables[instructionSheafEntity.Name];

            var rows = result.Rows;

            // No chain links at all means nothing to activate. -1 is the "none" value that callers
            // test with > 0.
            if (result.Rows.Count == 0)
            {
                log.Info("Нет таких связок");
                return -1;
            }

            // Логика:
            // Найти связки подчиненные данному поручению (parentID == instructionID),
            // как только найдете самую первую достать childid.
            // Если связок подчиненных больше нет, то найти связь, у которой childid == instructionID,
            // после нахождения получить связку с parentid = childid и order = order + 1,
            // и достать childid из найденного объекта.
            
            var scalar =  CommonUtils.ConvertTo<int>(result.Rows[0]["SendTypeID"]);
            // The send type is built from the first row's SendTypeID only. All links of the chain
            // are treated as having the same send type.
            var sendTypeBuilder = new SendTypeBuilder(scalar);
            var sendType = sendTypeBuilder.SendType;

            // Only the phased send types continue; every other type returns -1.
            if (sendType != MailSendingTypes.PhasedParallel && sendType != MailSendingTypes.PhasedOnecase
                && sendType != MailSendingTypes.PhasedOnecaseByAgreement)
            {
                log.Info("Веер");
                return -1;
            }
            
            // If the first row's parent is this instruction, the instruction is the chain's
            // master. Otherwise it is a member, and the first row is the link that points to it.
            var masterInstructionId = CommonUtils.ConvertToLong(rows[0][attrParentId.Name]);

            if (masterInstructionId == instructionID)
            {
                // For the two single-executor phased types, a report on the master activates
                // nothing. Only PhasedParallel proceeds to pick the first child.
                if (sendType == MailSendingTypes.PhasedOnecase || sendType == MailSendingTypes.PhasedOnecaseByAgreement)
                {
                    log.Info("При отчёте по поручению ответственного исполнителя следующее поручение не активируем");
                    return -1;
                }

                // Первое подчиненное поручение
                DataRow master = null;
                // Finds the link with the smallest Order. For example, orders 3, 1, 2 select the
                // child of the row with order 1.
                int order = int.MaxValue;
                foreach (DataRow instr in rows)
                {
                    int ordr = CommonUtils.ConvertTo<int>(instr[attrOrder.Name]);
                    if (order > ordr)
                    {
                        master = instr;
                        order = ordr;
                    }
                }

                if (master != null)
                {
                    var instrID = CommonUtils.ConvertToLong(master[attrChildId.Name]);
                    // The chosen child must be in state 1, or nothing is activated.
                    if (!ConfirmDraftStateOfTaskInChain(dataManager, instrID, user))
                    {
                        log.InfoFormat("Следующее поручение в цепочке (taskID = {0}) не находится в состоянии Проект, не активируем его", instrID);
                        return -1;
                    }
                    return instrID;
                }

                // Reached only if no row had an Order below int.MaxValue.
                throw new ServerException(log, "Связки для головного поручения получены, но записи с order=1 не найдено. masterID={0}", masterInstructionId);
            }
            else
            {
                // Следующее подчиненное поручение
                var searchedPosition = 1 + CommonUtils.ConvertTo<int>(rows[0][attrOrder.Name]);

                // The next position is the current link's Order plus 1 under the same master. For
                // example, order 2 under master 100 looks for the type 4 link with ParentID 100
                // and Order 3.
                constraint = new GroupConstraint(ConstraintGroups.And, new AttributeConstraint(ConstraintOperations.Equal, attrSheafType, 4, true, true),
                    new AttributeConstraint(ConstraintOperations.Equal, attrParentId, masterInstructionId, true, true),
                    new AttributeConstraint(ConstraintOperations.Equal, attrOrder, searchedPosition, true, true));

                readQuery = new ReadQuery(instructionSheafEntity, constraint);
                readQuery.AddAttribute(attrChildId);
                rows = SimpleDataLoader.GetData(dataManager, readQuery, user).Data.Tables[instructionSheafEntity.Name].Rows;


                // No link at that position means the instruction was the last in the chain.
                if (rows.Count == 0)
                {
                    log.Info("Достигнут конец цепочки. searchedPosition=" + searchedPosition);
                    return -1;
                }

                var childWorkerId = CommonUtils.ConvertToLong(rows[0][attrChildId.Name]);
                if (!ConfirmDraftStateOfTaskInChain(dataManager, childWorkerId, user))
                {
                    log.InfoFormat("Следующее поручение в цепочке (taskID = {0}) не находится в состоянии проект, не активируем его", childWorkerId);
                    return -1;
                }
                return childWorkerId;
            }
        }


        /// <summary>
        /// Returns true only when the task's INSTRUCTIONSTATE is 1. A task that does not exist
        /// throws a ServerException rather than returning false.
        /// </summary>
        public static bool ConfirmDraftStateOfTaskInChain(IDataManagerEx dataManager, long taskId, IUserData user)
        {
            var instructionEntity = dataManager.RepositoryManager.GetEntity("INSTRUCTION");
            var attrId = instructionEntity.GetAttribute("ID");

            var constraint = new AttributeConstraint(ConstraintOperations.Equal, 
                attrId, taskId, true, false);

            var readQuery = new ReadQuery(instructionEntity, constraint);

            var attrState = instructionEntity.GetAttribute("INSTRUCTIONSTATE");
            readQuery.AddAttribute(attrState);

            var res = SimpleDataLoader.GetData(dataManager, readQuery, user);
            var rows = res.Data.Tables[instructionEntity.Name].Rows;

            if (rows.Count == 0)
            {
                throw new ServerException(log, "Не найдено поручение на соисполнителя. taskID={0}",
                    taskId);
            }

            long state = CommonUtils.ConvertToLong(rows[0][attrState.Name]);

            if (state != 1)
                return false;
            return true;
        }


        /// <summary>
        /// Регистрация отчета по сообщению
        /// </summary>
        /// <param name="instructionID">ид сообщения</param>
        /// <param name="reportid">ид отчета</param>
        private void OperReportMessage(long instructionID, long reportid)
        {
            // Registers a report: both the instruction and the report move to state 6. FILES was
            // removed in Execute, so no files are attached. _baseTaskID is set so the chain can
            // continue after execution.
            _mode = ServerTypes.InstructionEditType.ReportMessage;

            var memins = new Dictionary<string, object>();
            memins.Add("INSTRUCTIONSTATE", 6);
            Requests.Add(new UpdateInstructionRequest(Container, User, instructionID, memins));
            changedItems.Add(new FutureSimpleValue<long>(Requests[Requests.Count - 1].ObjectID.Value));

            var memrep = new Dictionary<string, object>();
            memrep.Add("INSTRUCTIONSTATE", 6);
            Requests.Add(new UpdateObjectRequestMail(Container, User, reportid, memrep));
            changedItems.Add(new FutureSimpleValue<long>(Requests[Requests.Count - 1].ObjectID.Value));

            // Unlike the other operations, the operation record is tied to the instruction rather
            // than the report, with 1 as the third argument.
            if (DataSet.Operations.Count > 0)
                AddOperation(FutureDelegateValue.Fixed(instructionID), DataSet.Operations[0], 1);
            else
                AddOperation(FutureDelegateValue.Fixed(instructionID), operationTypeName);

            _baseTaskID = instructionID;
        }


        /// <summary>
        /// Операция редактирования отчета.
        /// </summary>
        /// <param name="reportID">Идентификатор отчета</param>
        private void OperEditMessageReport(long reportID)
        {
            // Edits an existing report. Execute passes the row's F_ID here. TreatNullAsDbNull is
            // switched on, and FillMembers includes null columns, so fields cleared by the client
            // are written as null instead of being left unchanged.
            TreatNullAsDbNull = true;

            _mode = ServerTypes.InstructionEditType.EditMessageReport;
            var memrep = new Dictionary<string, object>();
            FillMembers(memrep, 0, true);

            // ERCID copied from ATTACHEDDOCUMENT is not sent on edit.
            if (memrep.ContainsKey("ERCID")) memrep.Remove("ERCID");

            // A client state of 1 is kept; any other state is forced to 3.
            SetupReportState(reportID, memrep, 3, 1);

            Requests.Add(new UpdateObjectRequestMail(Container, User, reportID, memrep));

            // Runs immediately, outside the queued requests. The update above only executes later,
            // so signatures are cancelled before the edited data is written.
            var getReportCryptographyRequest = new CancelObjectSignaturesRequest(Container, User, reportID, "1");
            getReportCryptographyRequest.Execute(this);

            if (DataSet.Operations.Count > 0)
            {
                // Only the first operation row is used. Extra rows are only logged.
                if (DataSet.Operations.Count > 1)
                {
                    log.Warn("OperEditMessageReport: _dataSetInstr.Operations.Count = " + DataSet.Operations.Count);
                }

                AddOperation(FutureDelegateValue.Fixed(reportID), DataSet.Operations[0], 0);
            }
            else
                AddOperation(FutureDelegateValue.Fixed(reportID), operationTypeName);
        }

        /// <summary>
        /// Recalls an instruction: it must be in state 1 or 2, or in state 3 when canRecallInWork
        /// is true. It is moved to state 8 and its reports are deleted. Depending on the chain, its
        /// children are recalled or the next task is activated. All writes go into the given list
        /// so the caller decides which queue receives them.
        /// </summary>
        private void OperRecallMessage(IList<WriteRequest> requests, long instructionID, bool canRecallInWork)
        {
            int state = GetInstructionState(instructionID);

            // Any other state throws OperationDeniedException with reason OperationForbidden. For
            // example, state 3 with canRecallInWork false is denied.
            if(state != 2 && state != 1)
            {
                if (!canRecallInWork || state != 3)
                {
                    var ex = new OperationDeniedException(log, "Не удалось выполнить операцию, недопустимое состояние поручения: instructionId={0}, stateId={1}, operationId={2}", instructionID, state, operationTypeName);
                    ex.Reason = OperationDeniedReason.OperationForbidden.ToString();
                    throw ex;
                }
            }

            _mode = ServerTypes.InstructionEditType.RecallMessage;

            var memins = new Dictionary<string, object>();
            memins.Add("INSTRUCTIONSTATE", 8);
            requests.Add(new UpdateInstructionRequest(Container, User, instructionID, memins)); //перевод поручения в состояние 'отозванные'
            changedItems.Add(new FutureSimpleValue<long>(requests[requests.Count - 1].ObjectID.Value));

            // DeletedReportValue is added to changedItems as well, alongside the request's own
            // ObjectID.
            var deleteReports = new DeleteInstructionReportsRequest(Container, User, null, instructionID); //отзыв отчетов по поручению
            requests.Add(deleteReports);
            changedItems.Add(deleteReports.DeletedReportValue);
            changedItems.Add(new FutureSimpleValue<long>(deleteReports.ObjectID.Value));

            string entityName = "INSTRUCTIONSHEAF";
            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            var attrSheafType = entity.GetAttribute("INSTRUCTIONSHEAFTYPE");
            var attrParentId = entity.GetAttribute("ParentID");
            var attrChildId = entity.GetAttribute("ChildID");
            var attrOrder = entity.GetAttribute("Order");
            // Same link query as GetNextInstructionIDToActivate: type 4 links where the
            // instruction is parent or child.
            var constraint = new GroupConstraint(ConstraintGroups.And, new AttributeConstraint(ConstraintOperations.Equal, attrSheafType, 4, true, true),
                new GroupConstraint(ConstraintGroups.Or, new AttributeConstraint(ConstraintOperations.Equal, attrParentId, instructionID, true, true),//подчиненные
                                    new AttributeConstraint(ConstraintOperations.Equal, attrChildId, instructionID, true, true)));//вышестоящие

            var readQuery = new ReadQuery(entity, constraint);
            readQuery.AddAttribute(attrParentId);
            readQuery.AddAttribute(attrChildId);
            readQuery.AddAttribute(attrOrder);
            readQuery.AddAttribute("SendTypeID");
            var result = SimpleDataLoader.GetData(Container.DataManager, readQuery, User).Data.Tables[entity.Name];

            var rows = result.Rows;

            // An instruction with no chain links needs only the two requests queued above.
            if (rows.Count > 0)
            {
                var sendTypeID = CommonUtils.ConvertTo<int>(rows[0]["SendTypeID"]);
                var sendTypeBuilder = new SendTypeBuilder(sendTypeID);
                var sendType = sendTypeBuilder.SendType;

                var masterInstructionId = CommonUtils.ConvertToLong(rows[0][attrParentId.Name]);

                // A master sent as Parallel or PhasedOnecase recalls all its children. Any other
                // case, including a master of another send type or a chain member, tries to
                // activate the next task instead.
                if (masterInstructionId == instructionID &&
                    (sendType == MailSendingTypes.Parallel || sendType == MailSendingTypes.PhasedOnecase))
                {
                    foreach (DataRow row in rows)
                    {
                        var childID = CommonUtils.ConvertToLong(row[attrChildId.Name]);

                        state = GetInstructionState(childID);

                        // Children already in state 5 or 8 are skipped. Every other child is
                        // recalled without the state check applied to the parent.
                        switch (state)
                        {
                            case 5:
                                break;

                            case 8:
                                // ничего не делаем
                                break;

                            default:
                                // checked makes a child ID outside the int range throw instead of
                                // silently wrapping.
                                var childIdInt = checked((int)childID);

                                requests.Add(new UpdateInstructionRequest(Container, User, childIdInt, memins)); //перевод поручения в состояние 'отозванные'
                                var getInstructionReportsRequest = new DeleteInstructionReportsRequest(Container, User, null, childIdInt); //отзыв отчетов по поручению
                                requests.Add(getInstructionReportsRequest);
                                // Count - 2 is the child's state update and Count - 1 is its
                                // report deletion, since both were just appended.
                                changedItems.Add(new FutureSimpleValue<long>(requests[requests.Count - 2].ObjectID.Value));
                                changedItems.Add(new FutureSimpleValue<long>(requests[requests.Count - 1].ObjectID.Value));
                                changedItems.Add(getInstructionReportsRequest.DeletedReportValue);
                                break;
                        }
                    }
                }
                else
                {
                    //активировать следующее поручение в цепочке
                    var taskID = GetNextInstructionIDToActivate(instructionID);

                    // A positive ID is the successor in state 1. It moves to state 2 with a fresh
                    // CreateDateTime, the same activation GetPostExecutionRequests performs.
                    if (taskID > 0)
                    {
                        var taskId = checked((int)taskID);

                        memins = new Dictionary<string, object>
                        {
                            { "INSTRUCTIONSTATE", 2 },
                            { "CreateDateTime", DateTime.Now }
                        };
                        requests.Add(new UpdateInstructionRequest(Container, User, taskId, memins));
                        changedItems.Add(new FutureSimpleValue<long>(requests[requests.Count - 1].ObjectID.Value));
                    }
                }
            }

        }

        /// <summary>
        /// Filters the queued requests for file attachment. Operation, sheaf, signature and
        /// report-deletion requests never get files, and neither do plain UpdateInstructionRequest
        /// objects. An UpdateObjectRequestMail is not excluded by the UpdateInstructionRequest
        /// test.
        /// </summary>
        private static bool NeedsFiles(IRequest request)
        {
            if (request is CreateObjectRequestOperation ||
                request is CreateObjectRequestWithChildID ||
                request is CreateObjectRequestObjectESign ||
                request is CreateObjectRequestOperationESign ||
                (request is UpdateInstructionRequest && !(request is UpdateObjectRequestMail)) ||
                request is DeleteInstructionReportsRequest )
                return false;

            return true;
        }


        /// <summary>
        /// Получить состояние поручения/отчета
        /// </summary>
        /// <param name="instructionId">идентификатор поручения/отчета</param>
        /// <returns></returns>
        private int GetInstructionState(long instructionId)
        {
            // Reads the INSTRUCTION attribute named State and returns the first column of the
            // single result row. A missing instruction throws ProcessingException, which Execute
            // rethrows unchanged only if it is a LoggedException and otherwise wraps.
            var instructionEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            var attrState = instructionEntity.GetAttribute("State");
            var attrId = instructionEntity.GetAttribute("ID");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, attrId, instructionId, false, false);
            var readQuery = new ReadQuery(instructionEntity, constraint);
            readQuery.AddAttribute(attrState);
            var result = SimpleDataLoader.GetData(Container.DataManager, readQuery);

            var rows = result.DataTable;
            if (rows.Rows.Count == 0)
                throw new ProcessingException(log, "GetInstructionState. Поручение #{0} не найдено в БД", instructionId);

            return CommonUtils.ConvertTo<int>(rows.Rows[0][0]);
        }

        /// <summary>
        /// Returns the instruction's DocumentID. Callers store it as the report's ERCID when
        /// positive. A missing instruction throws ProcessingException.
        /// </summary>
        private long GetErcID(long instructionId)
        {
            var instructionEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            var attrState = instructionEntity.GetAttribute("DocumentID");
            var attrId = instructionEntity.GetAttribute("ID");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, attrId, instructionId, false, false);
            var readQuery = new ReadQuery(instructionEntity, constraint);
            readQuery.AddAttribute(attrState);
            var result = SimpleDataLoader.GetData(Container.DataManager, readQuery);

            var rows = result.DataTable;
            if (rows.Rows.Count == 0)
                throw new ProcessingException(log, "GetInstructionState. Поручение #{0} не найдено в БД", instructionId);

            return CommonUtils.ConvertTo<long>(rows.Rows[0][0]);
        }

        /// <summary>
        /// Checks that an opened report carries the text and/or attached document required by the
        /// instruction's type. Other operations always pass.
        /// </summary>
        private CheckRequisitesResult CheckRequiedRequisites()
        {
            if (operationTypeName != "OPENMESSAGE")
            {
                return new CheckRequisitesResult() { Success = true };
            }

            InstructionDataSet.InstructionsRow rowInstr = DataSet.Instructions[0];

            long instructionID = rowInstr.F_ID;
            // The report result from the row selects which check type applies in
            // GetCheckReportType.
            var reportResult = (InstructionConstants.MailResult)(int)rowInstr.F_INSTRUCTIONRESULT;

            // F_ID of the first row is the instruction for OPENMESSAGE, matching the ID mapping in
            // Execute.
            var reportType = GetCheckReportType(instructionID, reportResult);

            // An empty string counts as no text. A non-null ATTACHEDDOCUMENT counts as having a
            // document.
            bool reportHasTextData = !string.IsNullOrEmpty(rowInstr.IsF_TextNull()
                ? null
                : rowInstr.F_Text);
            bool reportHasFiles = !rowInstr.IsF_ATTACHEDDOCUMENTNull();

            bool success;
            // "None" survives only through case 1, which always succeeds.
            string faultSubCode = "None";

            // Type 1: nothing required. Type 2: text required. Type 3: document required. Type 4:
            // both required. Type 5 and any other value: either one is enough. For example, type 4
            // with text but no document fails with ReportHasNoTextAndDocument.
            switch (reportType)
            {
                case 5:
                    success = reportHasFiles || reportHasTextData;
                    faultSubCode = "ReportHasNoTextOrDocument";
                    break;

                case 1:
                    success = true;
                    break;

                case 2:
                    success = reportHasTextData;
                    faultSubCode = "ReportHasNoText";
                    break;

                case 3:
                    success = reportHasFiles;
                    faultSubCode = "ReportHasNoDocument";
                    break;

                case 4:
                    success = reportHasFiles && reportHasTextData;
                    faultSubCode = "ReportHasNoTextAndDocument";
                    break;

                default:
                    success = reportHasFiles || reportHasTextData;
                    faultSubCode = "ReportHasNoTextOrDocument";
                    break;
            }

            log.InfoFormat("При проверке обязательных реквизитов отчета системный флаг имеет значение: FaultSubCode={0}, Success={1}", faultSubCode, success);

            return new CheckRequisitesResult
            {
                Success = success,
                FaultSubCode = faultSubCode
            };
        }

        /// <summary>
        /// Two lookups: first the instruction's INSTRUCTIONTYPE, then that type's check setting. A
        /// missing instruction or type throws ProcessingException.
        /// </summary>
        private int GetCheckReportType(long baseTaskID, InstructionConstants.MailResult mailResult)
        {
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            var instructionEntity = repo.GetEntity("INSTRUCTION");
            var attrInstructionType = instructionEntity.GetAttribute("INSTRUCTIONTYPE");
            var attrInstructionId = instructionEntity.GetAttribute("ID");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, attrInstructionId, baseTaskID, false, false);
            var readQuery = new ReadQuery(instructionEntity, constraint);
            readQuery.AddAttribute(attrInstructionType);
            var result = SimpleDataLoader.GetData(Container.DataManager, readQuery);

            var rows = result.DataTable;
            if (rows.Rows.Count == 0)
                throw new ProcessingException(log, "GetCheckReportType. Поручение #{0} не найдено в БД", baseTaskID);

            var value = rows.Rows[0]["INSTRUCTIONTYPE"];

            var instructionTypeEntity = repo.GetEntity("INSTRUCTIONTYPE");

            // Result 1500 selects the CheckReportTypePositive column. Every other result value
            // selects CheckReportTypeNegative.
            string fieldName = (int)mailResult == 1500
                ? "CheckReportTypePositive"
                : "CheckReportTypeNegative";

            var attrCheckReportType = instructionTypeEntity.GetAttribute(fieldName);


            attrInstructionId = instructionTypeEntity.GetAttribute("ID");
            constraint = new AttributeConstraint(ConstraintOperations.Equal, attrInstructionId, value, false, false);
            readQuery = new ReadQuery(instructionTypeEntity, constraint);
            readQuery.AddAttribute(attrCheckReportType);
            result = SimpleDataLoader.GetData(Container.DataManager, readQuery);

            rows = result.DataTable;
            if (rows.Rows.Count == 0)
                throw new ProcessingException(log, "GetCheckReportType. Тип поручения #{0} не найден в БД", value);

            int reportType = rows.Rows[0].AsInt(fieldName);

            // Values outside 1 to 5 are only logged. CheckRequiedRequisites handles them in its
            // default branch (text or document).
            if (reportType < 1 || reportType > 5)
                log.WarnFormat("При проверке обязательных реквизитов отчета системный флаг имеет некорректное значение: value={0}, result={1}", reportType, mailResult);

            log.InfoFormat("При проверке обязательных реквизитов отчета системный флаг имеет значение: value={0}, result={1}, baseTaskType={2}", reportType, mailResult, value);

            return reportType;
        }

        /// <summary>
        /// Returns the ChildID of every type 4 link whose parent is this instruction, in query
        /// order. The list is materialised, so the query runs once when called, not when the caller
        /// iterates.
        /// </summary>
        private IEnumerable<int> GetInstructionChain(long instructionID)
        {

            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTIONSHEAF");

            var attribute = entity.GetAttribute("INSTRUCTIONSHEAFTYPE");
            var parentRef = entity.GetAttribute("ParentID");
            var childRef = entity.GetAttribute("ChildID");

            var c = new GroupConstraint(ConstraintGroups.And,
                AttributeConstraint.Equal(attribute, 4),
                AttributeConstraint.Equal(parentRef, instructionID));

            var q = new ReadQuery(entity, c);

            q.AddAttribute(childRef);

            var result = SimpleDataLoader.GetData(Container.DataManager, q, User);

            var rows = result.DataTable;

            var ids = rows.Rows.Cast<DataRow>().Select(r => r.AsInt(childRef.Name));

            return ids.ToList();
        }
    }
}
