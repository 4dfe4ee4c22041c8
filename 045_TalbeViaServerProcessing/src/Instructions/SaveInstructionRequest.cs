/*
 * Saves one instruction package. It checks the input rows, locks the existing instruction id and
 * copies the typed input tables into a plain DataSet. It then queues repository create and update
 * requests, which ExecuteRequests runs while the lock is still held. The first Instructions row
 * becomes the root instruction, and each later row becomes a child created with the root's future
 * id; every created instruction also gets an operation and attached files, and may get a sheaf
 * record. The edit mode `_mode` steers most branches: which ParentID and sheaf type are written,
 * whether older instructions are archived, whether parent links are rewritten, and which
 * post-execution requests follow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Instructions
{
    /// <summary>
    /// Shares state with BaseInstructionRequest (Requests, changedItems, createRootMailRequest,
    /// createMailItemRequests, instructionList). Execute fills that state, and the base class uses
    /// it when the requests run.
    /// </summary>
    public sealed class SaveInstructionRequest : BaseInstructionRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Options are always None here. operationTypeName is computed once and used only when the
        /// input has no Operations rows.
        /// </summary>
        public SaveInstructionRequest(IObjectContainer container, TalbeVia.Server.DataLayer.IUserData userData, 
            InstructionDataSet dataSetInstr, ServerTypes.InstructionEditType mode)
            : base(container, userData, mode, ServerTypes.InstructionEditTypeOptions.None, dataSetInstr)
        {
            operationTypeName = GetOperationType();
        }

        /// <summary>
        /// Sets Response to the id returned by ExecuteRequests. It throws before queuing anything
        /// if the Instructions table is empty, a mail check fails, a receiver repeats, or the
        /// stored instruction's state rejects the mode.
        /// </summary>
        public override void Execute()
        {
            if (DataSet != null)
                log.DebugFormat("SaveInstructionRequest, вход. Instructions {0} Operations {1} INSTRUCTIONESIGNS {2}", 
                    DataSet.Instructions.Count, DataSet.Operations.Count, DataSet.INSTRUCTIONESIGNS.Count);
            else
                log.DebugFormat("SaveInstructionRequest, вход, _dataSetInstr==null");

            // These three entities are resolved once. They are passed to IsDbNull and
            // GenerateParentLinkUpdates, so the loop does not look them up per row.
            var r = Container.DataManager.RepositoryManager.CurrentRepository;
            var instructionEntity = r.GetEntity("INSTRUCTION");
            var sheafEntity = r.GetEntity("INSTRUCTIONSHEAF");
            var operationEntity = r.GetEntity("OPERATION");

            InstructionDataSet.FILESDataTable dtFiles = DataSet.FILES;
            InstructionDataSet.InstructionsDataTable dtInstr = DataSet.Instructions;

            var instrCount = dtInstr.Count;
            // An empty input table fails here, before any lock is taken or any request is queued.
            if (instrCount < 1)
                throw new ServerException("Нет данных для сохранения поручения. Пустая входная таблица", log);

            // Row 0 is the root of the package. Its F_ID decides whether this is a new instruction
            // (0) or a save over an existing one (> 0).
            var instrRow = dtInstr[0];

            // Both checks look only at input rows, plus one INSTRUCTIONTYPE read, so they run
            // before the lock is taken.
            ValidateMail(dtInstr, log, Container.DataManager);
            CheckUniqueReceivers(dtInstr, log);

            // A null F_ID is treated as 0. The lock is held for the whole using block, so every
            // request queued below and the ExecuteRequests call run under it.
            long id = instrRow.IsF_IDNull() ? 0 : instrRow.F_ID;
            using (Container.DataManager.LockService.LockIfFirst(id, id > 0 
                ? LockType.Exclusive // в критической секции должен быть нижний уровень, т.к. продолжение не-критичных операций с высоким уровн залочит поручение с SaveType.Edit
                : LockType.Exclusive)) // в режиме Consistency берутся 2 мьютекса и проверяется, что это случай полной согласованности
            {
                if (id > 0) // проверка перенесена сюда внутрь мьютекса для предотращения изменений в процессе 
                {
                    if (!(AcceptOperation(id, _mode)))
                        throw new OperationDeniedException(log, "Поручение #{0} не допускает операции {1}", id, _mode);

                    changedItems.Add(new DataLayer.FutureSimpleValue<long>(id));
                }

                instructionList = new DataSet(); // в непрерывной цепочке к этому моменту ID еще неизвестем. записываем данные во временную таблицу.

                // Edit mode needs a positive id: MarkPreviousDeleted throws for id <= 0. Its
                // archive updates are queued ahead of every create request in this package.
                if (_mode == ServerTypes.InstructionEditType.Edit)
                    MarkPreviousDeleted(id);

                var dataset = DataSet;

                //Вставляем в коллекцию данные из Instructions
                instructionList.Tables.Add(dataset.Instructions.TableName);
                foreach (DataColumn dc in dataset.Instructions.Columns)
                {
                    // Substring(2) strips the two-character prefix, so F_RECEIVER becomes
                    // RECEIVER. A column name shorter than two characters would throw
                    // ArgumentOutOfRangeException.
                    instructionList.Tables[0].Columns.Add(dc.ColumnName.Substring(2), dc.DataType);
                }
                foreach (InstructionDataSet.InstructionsRow dr in dataset.Instructions.Rows)
                {
                    // A null F_ID is written back as 0 on the caller's row itself. AcceptChanges
                    // then marks that row unchanged before its values are copied.
                    if (dr.IsF_IDNull()) dr.F_ID = 0;
                    dr.AcceptChanges();
                    // LoadDataRow with fAcceptChanges false adds the copied values as a new row.
                    // Tables[0], [1] and [2] follow the order in which the tables are added.
                    instructionList.Tables[0].LoadDataRow(dr.ItemArray, false);
                }

                //Вставляем в коллекцию данные из FILESDataTable
                instructionList.Tables.Add(dataset.FILES.TableName);
                foreach (DataColumn dc in dataset.FILES.Columns) {
                    instructionList.Tables[1].Columns.Add(dc.ColumnName.Substring(2),dc.DataType);
                }
                foreach (DataRow dr in dataset.FILES.Rows)
                {
                    instructionList.Tables[1].LoadDataRow(dr.ItemArray, false);
                }

                //Вставляем в коллекцию данные из INSTRUCTIONESIGNS
                instructionList.Tables.Add(dataset.INSTRUCTIONESIGNS.TableName);
                foreach (DataColumn dc in dataset.INSTRUCTIONESIGNS.Columns)
                {
                    // Unlike the other two tables, the signature columns keep their names
                    // unchanged.
                    instructionList.Tables[2].Columns.Add(dc.ColumnName, dc.DataType);
                }
                foreach (DataRow dr in dataset.INSTRUCTIONESIGNS.Rows)
                {
                    instructionList.Tables[2].LoadDataRow(dr.ItemArray, false);
                }

                // prepare Create Request
                for (int i = 0; i < dtInstr.Rows.Count; i++)
                {
                    // Holds the state written for this row. The sheaf block further down uses it
                    // to decide whether a sheaf record is created for this row.
                    int currentMailStateID = 0;
                    instrRow = dtInstr[i];
                    var data = new Dictionary<string, object>();

                    // Each configured column name is read from the row as "F_" + name. A
                    // `continue` inside the switch skips data.Add, so that column is left out of
                    // the request entirely.
                    for (var ColumnIndex = 0; ColumnIndex < ColumnEntity.Count; ColumnIndex++)
                    {
                        var column = ColumnEntity.Get(ColumnIndex);
                        string drColumnName = "F_" + column;
                        object val = instrRow[drColumnName];

                        switch (column)
                        {
                            // The input state is ignored here: the root always gets 1 and every
                            // later row gets 11. For example, a three-row package is written as 1,
                            // 11, 11.
                            case "INSTRUCTIONSTATE": {
                                    if (i == 0)
                                        currentMailStateID = 1;
                                    else
                                        currentMailStateID = 11;

                                    val = currentMailStateID;
                                    break;
                                }
                            case "ParentID": {
                                    // Edit and the two Reply modes give every row the existing id
                                    // as ParentID. Redirect and BranchNode give it only to the
                                    // root. Every other mode writes no ParentID from this loop.
                                    // SheafTypeId is added only together with ParentID.
                                    switch (_mode)
                                    {
                                        case ServerTypes.InstructionEditType.Edit:
                                        case ServerTypes.InstructionEditType.ReplayToResolutionLetter:
                                        case ServerTypes.InstructionEditType.ReplayToResolution:
                                            // родитель - единственный для всех объектов пакета.
                                            val = id;
                                            data.Add("SheafTypeId", GetSheafTypeByMode(_mode));
                                            break;
                                        case ServerTypes.InstructionEditType.Redirect:
                                        case ServerTypes.InstructionEditType.BranchNode:
                                            if (i > 0)
                                                continue;
                                            val = id;
                                            data.Add("SheafTypeId", GetSheafTypeByMode(_mode));
                                            break;
                                        default:
                                            continue;
                                    }
                                    break;
                                }
                            default: {
                                    // Values that IsDbNull reports as null are omitted rather than
                                    // written. Everything else passes through AdjustInputValues,
                                    // which changes only the INSTRUCTIONSTATE column.
                                    if (IsDbNull(val, instructionEntity, column)) {

                                        log.DebugFormat("Execute. Skip updating null ref: [{0}]", column);
                                        continue;
                                    }
                                    val = AdjustInputValues(i, column, val, ref currentMailStateID);
                                    break;
                                }
                        }

                        data.Add(column, val);
                    }

                    // привязка поручения к документу
                    long containerRecID = 0;
                    // The attached document id is also written as ERCID. It becomes ObjectID when
                    // no positive ObjectID was given. For example, ATTACHEDDOCUMENT=42 with
                    // ObjectID 0 or absent gives ObjectID=42, while ObjectID=7 stays 7.
                    if (data.ContainsKey("ATTACHEDDOCUMENT")) {
                        containerRecID = data["ATTACHEDDOCUMENT"].ConvertTo<long>();
                        data.Add("ERCID", containerRecID);
                    }

                    long objectID = 0;
                    if (data.ContainsKey("ObjectID")) {
                        objectID = data["ObjectID"].ConvertTo<long>();
                    }

                    if (containerRecID > 0 && objectID <= 0) {
                        if (data.ContainsKey("ObjectID"))
                            data["ObjectID"] = containerRecID;
                        else
                            data.Add("ObjectID", containerRecID);
                    }

                    // Создание записи поручения
                    if (i == 0) {
                        // This covers modes in which the column loop skipped ParentID. The
                        // ContainsKey guard keeps Dictionary.Add from throwing when the loop
                        // already set ParentID.
                        if (id > 0 && !data.ContainsKey("ParentID")) {
                            data.Add("ParentID", id);    // Для главного поручения parentID нужно установить, чтобы родительские приказы больше не светились.
                        }

                        // The root request is kept in a field because every later row is created
                        // with its GetFutureID, so row 0 must be processed before any child row.
                        createRootMailRequest = new CreateObjectRequestMail("INSTRUCTION", Container, User, data);

                        Requests.Add(createRootMailRequest);
                        createMailItemRequests.Add(createRootMailRequest);
                        
                        // Only Edit and EditLetter rewrite parent links. The updates are attached
                        // as sub-requests of the root create request, not appended to Requests.
                        if (NeedUpdateParentLinks(_mode))
                            GenerateParentLinkUpdates(id, createRootMailRequest, instructionEntity, sheafEntity, operationEntity);
                    } else {
                        // Child rows get the root's future id rather than a real one, since the
                        // root has not been inserted yet at this point.
                        var createSlaveMailRequest = new CreateObjectRequestWithParentID("INSTRUCTION", Container, User, 
                            createRootMailRequest.GetFutureID(), data);
                        createMailItemRequests.Add(createSlaveMailRequest);
                        Requests.Add(createSlaveMailRequest);
                    }


                    // Nothing is appended to Requests between the create request above and this
                    // line, so the last element is this row's create request. The cast requires
                    // that request type to be a CreateObjectRequestMail.
                    var currentMailRequest = (CreateObjectRequestMail)Requests[Requests.Count - 1];

                    // Operations rows are matched to instruction rows by index, so a non-empty
                    // Operations table needs at least as many rows as Instructions.
                    if (DataSet.Operations.Count > 0)
                        AddOperation(currentMailRequest.GetFutureID(), DataSet.Operations[i], i);
                    else
                        AddOperation(currentMailRequest.GetFutureID(), operationTypeName);

                    // The same FILES table and F_FileID column are passed for every row of the
                    // package.
                    AddAttachedFiles(currentMailRequest, dtFiles, "F_FileID");

                    //  Создание пакета рассылок
                    if (i <= 0 || _mode == ServerTypes.InstructionEditType.ReplayToResolutionLetter) {
                        if (currentMailStateID == 0 || currentMailStateID == 1 || currentMailStateID == 11) {
                            switch (_mode) {
                                case ServerTypes.InstructionEditType.Edit:
                                case ServerTypes.InstructionEditType.ReplayToResolutionLetter:
                                case ServerTypes.InstructionEditType.ReplayToResolution:
                                    break;
                                case ServerTypes.InstructionEditType.Redirect:
                                case ServerTypes.InstructionEditType.EditLetter:
                                case ServerTypes.InstructionEditType.BranchNode:
                                    // рассылка пишется только для статуса "незаполненный"
                                    if (currentMailStateID != 1)
                                        continue;
                                    break;
                                default:
                                    continue;
                            }
                        }

                        data = new Dictionary<string, object>();
                        // ParentID here is the existing id, which is 0 for a new instruction. The
                        // sheaf is tied to this row's instruction through its future id.
                        data.Add("ParentID", id);
                        data.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeByMode(_mode));

                        Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container, User, 
                            currentMailRequest.GetFutureID(), data));
                    }
                }

                // Redirecting an existing instruction also queues a RedirectFlag=1 update on the
                // original instruction.
                if (id > 0) {
                    if (_mode == ServerTypes.InstructionEditType.Redirect) {
                        var data = new Dictionary<string, object>();
                        data.Add("RedirectFlag", 1);
                        Requests.Add(new UpdateInstructionRequest(Container, User, id, data));
                    }
                }

                // id is reassigned from ExecuteRequests inside the lock. Response takes that value
                // only after the lock is released.
                id = ExecuteRequests(id);
            } // using
            Response = id;
        }

        /// <summary>
        /// Makes three checks, in this order: all rows share one task, chain ordering is
        /// consistent, and no requested instruction type carries the report flag. It is internal
        /// static so it can be called without an instance.
        /// </summary>
        internal static void ValidateMail(InstructionDataSet.InstructionsDataTable tbl, ILog logger,
            IDataManagerEx dataManager)
        {
            var reportTypes = new HashSet<long>();
            // The builder starts as non-chain. Only row 0's F_SendTypeID can replace it; later
            // rows' send types are ignored.
            var sendTypeBuilder = new SendTypeBuilder { IsChain = false };

            long taskID = 0;

            for (var i = 0; i < tbl.Rows.Count; i++)
            {
                var row = tbl[i];
                // собираем типы запрошенных отчетов для последующей проверки
                if (!row.IsF_INSTRUCTIONTYPENull())
                    reportTypes.Add(row.F_INSTRUCTIONTYPE);

                if (i == 0 && !row.IsF_SendTypeIDNull())
                    sendTypeBuilder = new SendTypeBuilder(row.F_SendTypeID);

                // проверка единой задачи (для случая создания пакета поручений)
                if (!row.IsF_TASKNull() && row.F_TASK != 0 && taskID != 0 && taskID != row.F_TASK)
                    throw new LoggedArgumentException(log, "Вск поручения из пакета должны принадлежать одной задаче. Конфликтуют {0} и {1}", taskID, row.F_TASK);

                if (!row.IsF_TASKNull() && row.F_TASK != 0)
                    taskID = row.F_TASK;
            }

            if (sendTypeBuilder.IsChain)
            {
                int orderRes = -1;
                int orderActual = -1;
                bool diffOrder = false;
                bool orderNull = false;

                // Starting at row 1, each row's expected F_Order is its own index. orderRes and
                // orderActual keep only the last mismatch found.
                for (var i = 1; i < tbl.Rows.Count; i++)
                {
                    var row = tbl[i];
                    if (row.IsF_OrderNull())
                        orderNull = true;
                    else if (row.F_Order != i)
                    {
                        diffOrder = true;
                        orderRes = i;
                        orderActual = row.F_Order;
                    }
                }

                // The check fails only when both a null Order and a mismatched Order occur. For
                // example, Orders (5, null) in rows 1 and 2 throw with Order=5 at 1. Orders (5, 6)
                // with no null pass.
                if (orderNull && diffOrder)
                    throw new LoggedArgumentException(log, "При нестандартном порядке Order должны быть заполнены явно. Order={0} at {1}", orderActual, orderRes);
            }

            // последняя проверка, требующая дополнительных запросов в БД
            if (reportTypes.Count > 0)
            {
                var entity = dataManager.RepositoryManager.GetEntity("INSTRUCTIONTYPE");

                IConstraint constr;
                // A single type uses an equality constraint, and several types use an In list.
                // Both compare against the entity's single model key.
                if (reportTypes.Count == 1)
                    constr = AttributeConstraint.Equal(entity.SingleModelKey, reportTypes.First());
                else
                    constr = AttributeConstraint.In<long>(entity.SingleModelKey, reportTypes.ToList());

                var select = new ReadQuery(entity, constr);
                select.AddAttribute("ReportFlag");
                select.AddAttribute("ID");
                DataTable dsTypes = SimpleDataLoader.GetData(dataManager, select).DataTable;

                foreach (DataRow row in dsTypes.AsEnumerable()) {
                    // Any selected type whose ReportFlag is exactly "+" rejects the whole package.
                    if (row.AsString("ReportFlag") == "+")
                        throw new LoggedArgumentOutOfRangeException(logger, "Report type {0} is not accepted for instruction", row.AsLong("ID"));
                }
            }
        }

        /// <summary>
        /// Null receivers are skipped. HashSet.Add returns false on a repeat, so receivers 10,
        /// null, 10 throw at row 2.
        /// </summary>
        private static void CheckUniqueReceivers(InstructionDataSet.InstructionsDataTable tbl, ILog logger)
        {
            var receivers = new HashSet<long>();

            for (var i = 0; i < tbl.Rows.Count; i++)
            {
                var val = tbl[i];
                if (!val.IsF_RECEIVERNull())
                    if (!receivers.Add(val.F_RECEIVER))
                        throw new OperationDeniedException(logger, "Duplicated receiver id={0}, row #{1}", val.F_RECEIVER.ConvertTo<long>(), i);
            }
        }

        /// <summary>
        /// Reads only the stored INSTRUCTIONSTATE for the id. A missing record returns false.
        /// States 5 and 8 always return false. States 2, 3, 4 and 6 return false only for Edit and
        /// Inform. Every other state returns true.
        /// </summary>
        private bool AcceptOperation(long id, ServerTypes.InstructionEditType mode)
        {
            var r = Container.DataManager.RepositoryManager.CurrentRepository;
            var instr = "INSTRUCTION";
            var entity = r.GetEntity(instr);
            var attribute = entity.GetAttribute("INSTRUCTIONSTATE");
            var idAttr = entity.GetAttribute("ID");
            var select = new ReadQuery(entity, AttributeConstraint.Equal(idAttr, id));
            select.AddAttribute(attribute);
            var ds = SimpleDataLoader.GetData(Container.DataManager, select).DataTable;

            if (ds.Rows.Count == 0)
            {
                log.WarnFormat("AcceptOperation. Поручение #{0} не найдено в БД", id);
                return false;
            }

            var state = ds.Rows[0].AsInt(attribute.Name);
            switch (state)
            {
                case 5: // Архив
                    return false;
                case 8: // Удален
                    return false;
                case 2: // Выполняется
                case 3: // Исполнено
                case 4: // Не исполнено
                case 6:
                    switch (mode)
                    {
                        case ServerTypes.InstructionEditType.Edit:
                        case ServerTypes.InstructionEditType.Inform:
                            return false;
                        default:
                            return true;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Appends up to five requests, in a fixed order, to the base list. Each helper returns
        /// null when the mode does not match: BranchNode adds the delete and report-delete
        /// requests, EditLetter adds the two sheaf replacements, and Edit adds the redirect sheaf
        /// switch.
        /// </summary>
        protected override List<IRequest> GetPostExecutionRequests(long newInstructionID, long oldInstructionID)
        {
            log.DebugFormat("GetPostExecutionRequests: new {0} old {1}", newInstructionID, oldInstructionID);
            var ret = base.GetPostExecutionRequests(newInstructionID, oldInstructionID);

            IRequest req = GetDeleteOldInstructionRequest(oldInstructionID);
            if (req != null)
                ret.Add(req);

            req = GetDeleteReportRequest(oldInstructionID);
            if (req != null)
                ret.Add(req);

            req = GetUpdateSheafsRequestForMasterReplace(oldInstructionID, newInstructionID);
            if (req != null)
                ret.Add(req);

            req = GetUpdateSheafRequestForSlaveReplace(oldInstructionID, newInstructionID);
            if (req != null)
                ret.Add(req);

            req = GetUpdateMailSheaf4Redirect(oldInstructionID, newInstructionID);
            if (req != null)
                ret.Add(req);

            return ret;
        }

        /// <summary>
        /// Queues a state-5 update for the instruction itself and for each direct child (ParentID =
        /// id) whose state is neither 5 nor 8. These updates go into Requests before the create
        /// requests.
        /// </summary>
        private void MarkPreviousDeleted(long instructionID)
        {
            if (instructionID <= 0)
                throw new ServerException("Неверный ID сохраняемого поручения в режиме редактирования", log);

            var entity = Container.DataManager.RepositoryManager.GetEntity("INSTRUCTION");
            var select = new ReadQuery(entity, GetInstructionConstraint(instructionID)); // поручения не в архиве и не удалены, фильтры: ID, ParentID
            select.AddAttribute(entity.SingleModelKey);

            SyncDataCollector query = SimpleDataLoader.GetData(Container.DataManager, select, User);

            var ds = query.Data;
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // The ID is read as int here, although the instruction id elsewhere is a long.
                    var dbID = row["ID"].ConvertTo<int>();
                    var data = new Dictionary<string, object>();
                    data.Add("INSTRUCTIONSTATE", 5); // архивным
                    Requests.Add(new UpdateInstructionRequest(Container, User, dbID, data));
                }
            }
        }

        /// <summary>
        /// Both updates are sub-requests of the root create, so they use its future id. The first
        /// moves the UpdParent link from the old instruction to the new one, for children whose
        /// state is neither 5 nor 1. The second moves UpdObject for operations whose OBJECT is the
        /// old id.
        /// </summary>
        private void GenerateParentLinkUpdates(long instructionID, CreateObjectRequestMail rqstMail, IEntity instructionEntity, IEntity sheafEntity, IEntity operationEntity)
        {
            var data = new Dictionary<string, object>();
            data.Add("UpdParent", rqstMail.GetFutureID()); // future

            var constr1 = new AttributeConstraint(ConstraintOperations.Equal, instructionEntity.GetAttribute("ParentID"), instructionID, false, true);
            var constr2 = new AttributeConstraint(ConstraintOperations.NotEqual, instructionEntity.GetAttribute("INSTRUCTIONSTATE"), 5, false, true); // не должна быть архивной
            var constr3 = new AttributeConstraint(ConstraintOperations.NotEqual, instructionEntity.GetAttribute("INSTRUCTIONSTATE"), 1, false, true); // не должна быть незаполненной
            var upd1 = new UpdateWithConstraintsRequest(Container, User, "INSTRUCTION", instructionID, "EDITMESSAGE", data, constr1, constr2, constr3);
            rqstMail.SubRequests.Add(upd1);

            data = new Dictionary<string, object>();
            data.Add("UpdObject", rqstMail.GetFutureID()); // future

            constr1 = new AttributeConstraint(ConstraintOperations.Equal, operationEntity.GetAttribute("OBJECT"), instructionID, false, true);
            upd1 = new UpdateWithConstraintsRequest(Container, User, "OPERATION", instructionID, "EDITMESSAGE", data, constr1);
            rqstMail.SubRequests.Add(upd1);
        }

        /// <summary>
        /// Returns true only for Edit and EditLetter; every listed or unlisted mode returns false.
        /// </summary>
        private static bool NeedUpdateParentLinks(ServerTypes.InstructionEditType saveType)
        {
            switch (saveType)
            {
                case ServerTypes.InstructionEditType.Edit:
                case ServerTypes.InstructionEditType.EditLetter:
                    return true;
                case ServerTypes.InstructionEditType.Inform:
                case ServerTypes.InstructionEditType.Redirect:
                case ServerTypes.InstructionEditType.BranchNode:
                    return false;
                case ServerTypes.InstructionEditType.ReplayToResolutionLetter:
                case ServerTypes.InstructionEditType.ReplayToResolution:
                    return false;
                case ServerTypes.InstructionEditType.SendLetter:
                case ServerTypes.InstructionEditType.Inform2ReportList:
                case ServerTypes.InstructionEditType.Zveno:
                case ServerTypes.InstructionEditType.SendLetterCopy:
                case ServerTypes.InstructionEditType.ProjectResolution:
                    return false;
                default:
                    return false;
            }
        }

        private IRequest GetUpdateSheafRequestForSlaveReplace(long oldSlaveID, long newSlaveID)
        {
            // Runs only for EditLetter, using the old and new ids passed to
            // GetPostExecutionRequests.
            if (_mode == ServerTypes.InstructionEditType.EditLetter)
            {
                // при замене slave-поручения нужно заменить его в рассылке.
                return new UpdateInstructionSheafOnSlaveReplace(Container, User, oldSlaveID, newSlaveID);
            }
            return null;
        }

        private IRequest GetUpdateMailSheaf4Redirect(long originalRedirInstrID, long updatedRedirInstrID)
        {
            // Runs only for Edit. It switches the sheaf from the original instruction to the one
            // that replaced it.
            if (_mode == ServerTypes.InstructionEditType.Edit)
            {
                // рассылка должна переключиться на вновь созданное поручение
                return new UpdateMailSheaf4Redirect(Container, User, originalRedirInstrID, updatedRedirInstrID);
            }
            return null;
        }

        private IRequest GetUpdateSheafsRequestForMasterReplace(long oldMasterID, long newMasterID)
        {
            if (_mode == ServerTypes.InstructionEditType.EditLetter)
            {
                // при замене мастер-объекта эта замена должна быть видна всем соавторам, получившим данный объект
                return new UpdateInstructionCoWorkerSheafsRequest(Container, User, oldMasterID, newMasterID);
            }
            return null;
        }

        // Сохранение поручения может заместить в БД неудаленный объект (не в архиве)
        // В этом случае объект надо удалить
        private IRequest GetDeleteOldInstructionRequest(long oldInstructionID)
        {
            // Requires BranchNode and a non-zero old id. The request's third argument is null.
            if ((oldInstructionID != 0) && (_mode == ServerTypes.InstructionEditType.BranchNode))
                return new DeleteInstructionRequest(Container, User, null, oldInstructionID);

            return null;
        }

        //Сохранение поручения может заместить в БД неудаленный объект (не в архиве) - нужно удалить связанный с ним отчет при удалении объекта
        private IRequest GetDeleteReportRequest(long oldInstructionID)
        {
            if ((oldInstructionID != 0) && (_mode == ServerTypes.InstructionEditType.BranchNode))
            {
                var rv = new DeleteInstructionReportsRequest(Container, User, null, oldInstructionID);
                // The report deletion's value object is registered in changedItems when the
                // request is built, before it runs.
                changedItems.Add(rv.DeletedReportValue);
                return rv;
            }
            return null;
        }

        /// <summary>
        /// Only INSTRUCTIONSTATE is changed; other columns come back untouched. In Redirect and
        /// BranchNode, MailStateID becomes 1 for order 0 and 11 otherwise, values 1 and 11 are
        /// kept, and any other value is replaced: order 2 with input 3 returns 11. Other modes pass
        /// the value through and copy it into MailStateID.
        /// </summary>
        private object AdjustInputValues(int order, string entityName, object val, ref int MailStateID)
        {
            switch (entityName)
            {
                case "INSTRUCTIONSTATE":
                {
                    var iVal = val.ConvertTo<int>();
                    val = iVal; // ignore exceptions

                    switch (_mode) {
                        case ServerTypes.InstructionEditType.Redirect:
                        case ServerTypes.InstructionEditType.BranchNode:
                            // переотправляется только create-объект, остальные становятся отрицательными
                            MailStateID = (order == 0) ? 1 : 11;
                            switch (iVal) {
                                case 1: // нефиксированный
                                case 11: // отклоненный
                                    break;
                                default:
                                    val = MailStateID;
                                    break;
                            }
                            break;
                        default:
                            MailStateID = iVal;
                            break;
                    }

                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Builds (state ≠ 5 AND state ≠ 8) AND (ID = id OR ParentID = id). For id 100, this
        /// matches instruction 100 and its direct children that are neither archived nor deleted.
        /// </summary>
        private IConstraint GetInstructionConstraint(long id) {
            var entity = Container.DataManager.GetEntity("INSTRUCTION");
            var attrMailState = entity.GetAttribute("INSTRUCTIONSTATE");
            var c1 = new AttributeConstraint(ConstraintOperations.NotEqual, attrMailState, 5, false, true);
            var c2 = new AttributeConstraint(ConstraintOperations.NotEqual, attrMailState, 8, false, true);

            var idAttr = entity.GetAttribute("ID");
            var c3 = new AttributeConstraint(ConstraintOperations.Equal, idAttr, id, false, false);
            var parIDAttr = entity.GetAttribute("ParentID");
            var c4 = new AttributeConstraint(ConstraintOperations.Equal, parIDAttr, id, false, false);

            return GroupConstraint.Combine(c1, c2, GroupConstraint.Combine(ConstraintGroups.Or, c3, c4));
        }
    }
}
