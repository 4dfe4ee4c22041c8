/*
 * Sends an instruction (a message) to one or more recipients on the server, either as a new
 * instruction or as a redirect of an existing one. Execute copies the client dataset's recipient,
 * file and signature tables into an untyped DataSet and validates the recipients. It then queues
 * write requests on the inherited Requests list: updates to the old instruction, a root
 * INSTRUCTION create, child creates for further recipients, sheaf links, operations, attached
 * files and task-executor additions. All queued requests run inside one transaction, and the
 * returned id becomes Response. GetPostExecutionRequests later adds follow-up requests, driven by
 * the mode and by the flag that Execute sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using static TalbeVia.CommonTypes.Utils.CommonUtils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.DataLayer.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Repository;
using DataRow = System.Data.DataRow;
using TalbeVia.Server.DataLayer.SimpleData;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.Instructions
{
    /// <summary>
    /// Обработка поручения.
    /// 
    /// агрегирует набор транзакций по сохранению поручения, приложений и операций.
    /// Реализует синхронизацию доступа, контроль, сбор ответа сервера.
    /// </summary>
    public sealed class SendInstructionRequest : BaseInstructionRequest
    {
        /// <summary>
        /// Будет ли вычисляться и обновляться бирку переадресации.
        /// </summary>
        private bool _needUpdateMailSheaf;
        /// <summary>
        /// One logger for the class, named after its declaring type; it is also passed to the
        /// exceptions this class throws.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="container"> </param>
        /// <param name="userData">данные о пользователе</param>
        /// <param name="instructionDataSet">набор данных</param>
        /// <param name="mode">режим сохранения</param>
        public SendInstructionRequest(IObjectContainer container, IUserData userData, InstructionDataSet instructionDataSet, InstructionEditType mode)
            : base(container, userData, mode, 0, instructionDataSet)
        {
        }

        /// <summary>
        /// Выполнить запрос.
        /// </summary>
        public override void Execute()
        {
            // Reset at every Execute so the redirect sheaf update in GetPostExecutionRequests runs
            // by default; only the two delegate branches below turn it off.
            _needUpdateMailSheaf = true;
            if (_dataSetInstr != null)
            {
                // Logs only the row counts of the incoming tables, not their contents.
                log.DebugFormat("SendInstructionRequest, вход. Instructions {0} Operations {1} INSTRUCTIONESIGNS {2}",
                                _dataSetInstr.Instructions.Count, _dataSetInstr.Operations.Count,
                                _dataSetInstr.INSTRUCTIONESIGNS.Count);
            }
            else
            {
                log.DebugFormat("SendInstructionRequest, вход, _dataSetInstr==null");
            }
            // The same repository gives the INSTRUCTION entity used by IsDbNull when building
            // fields, and is passed on for task reads.
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            IEntity serverEntity = repository.GetEntity("INSTRUCTION");
            // In InstructionSave mode with no operation type yet, "ACTIVATEMESSAGE" is used;
            // otherwise GetOperationType decides. This name is used only when the dataset carries
            // no operation rows.
            operationTypeName = ((_mode == InstructionEditType.InstructionSave) && string.IsNullOrEmpty(operationTypeName)) ? "ACTIVATEMESSAGE" : GetOperationType();
            // instructionList ends up with three tables by position: 0 recipients/instructions, 1
            // files, 2 signatures. The rest of Execute addresses them by index, so this order must
            // hold.
            instructionList = new DataSet();
            int oldInstructionID = 0;
            if (_dataSetInstr != null && _dataSetInstr.Instructions.Rows.Count > 0)
            {
                var oldInstr = _dataSetInstr.Instructions.Rows[0] as InstructionDataSet.InstructionsRow;
                // The value is 0 with no rows, -1 when the first row has a null F_ID, otherwise
                // that id. Only a positive id takes an exclusive lock on the source instruction
                // before anything new is created.
                oldInstructionID = (oldInstr.IsF_IDNull()) ? -1 : CommonUtils.ConvertTo<int>(oldInstr.F_ID);
            }
            // сначала лочим исходное поручение, потом создаем в БД новые поручения. 
            using (var writeLock = LockClientExtenders.LockIfFirst(Container.DataManager.LockService, (long)oldInstructionID, (oldInstructionID > 0) ? LockType.Exclusive : LockType.Shared))
            {


                // instructionList is filled only when a client dataset was supplied.
                if (_dataSetInstr != null)
                {
                    var dataSetInstr = _dataSetInstr;
                    if (dataSetInstr.Instructions.Rows.Count == 0)
                    {
                        // An empty instruction table usually means the message went to a mailing
                        // group with no members.
                        throw new ValidationException("Список получателей сообщения пуст! Возможно, сообщение было отправлено на пустую группу рассылки.", log);
                    }

                    // Mail validation runs on the typed rows before they are copied and before any
                    // request is queued.
                    SaveInstructionRequest.ValidateMail(dataSetInstr.Instructions, log, Container.DataManager);
                    instructionList.Tables.Add(dataSetInstr.Instructions.TableName);
                    //prefix fields  for instructions table
                    foreach (DataColumn col in dataSetInstr.Instructions.Columns)
                    {
                        // Substring(2) drops the first two characters of each column name, so F_ID
                        // becomes ID. The later lookups of "ID", "RECEIVER", "TASK" and
                        // "INSTRUCTIONTYPE" rely on these short names.
                        instructionList.Tables[0].Columns.Add(col.ColumnName.Substring(2), col.DataType);
                    }
                    foreach (InstructionDataSet.InstructionsRow row in dataSetInstr.Instructions.Rows)
                    {
                        // A null F_ID becomes 0, so the copied ID column always holds a number.
                        // DataSetTools.AsInt then reads 0 rather than the -1 used for the lock.
                        if (row.IsF_IDNull())
                        {
                            row.F_ID = 0;
                        }
                        row.AcceptChanges();
                        // LoadDataRow copies values by position, so the new table must keep the
                        // source column order; this holds because the columns were added in that
                        // order above.
                        instructionList.Tables[0].LoadDataRow(row.ItemArray, false);
                    }

                    instructionList.Tables.Add(dataSetInstr.FILES.TableName);
                    // prefix fields for files table
                    foreach (DataColumn col in dataSetInstr.FILES.Columns)
                    {
                        // File columns are shortened the same way; the "FileID" used later is the
                        // shortened name.
                        instructionList.Tables[1].Columns.Add(col.ColumnName.Substring(2), col.DataType);
                    }
                    foreach (DataRow row in dataSetInstr.FILES.Rows)
                    {
                        instructionList.Tables[1].LoadDataRow(row.ItemArray, false);
                    }

                    instructionList.Tables.Add(dataSetInstr.INSTRUCTIONESIGNS.TableName);
                    foreach (DataColumn col in dataSetInstr.INSTRUCTIONESIGNS.Columns)
                    {
                        // Signature columns keep their full names, unlike the two tables above.
                        instructionList.Tables[2].Columns.Add(col.ColumnName, col.DataType);
                    }
                    foreach (DataRow row in dataSetInstr.INSTRUCTIONESIGNS.Rows)
                    {
                        instructionList.Tables[2].LoadDataRow(row.ItemArray, false);
                    }
                }

                // flgTable holds one row per recipient. Row 0 becomes the root instruction and
                // rows 1 and later become its children.
                var flgTable = instructionList.Tables[0];
                var attachTable = instructionList.Tables[1];
                // клонируем таблицу получателей и мержем со старой
                var receiveFlagsCopy = flgTable.Clone();
                // Clone copies only the schema, and Merge brings the rows in, so the first-row
                // values are read from a copy and not from flgTable itself.
                receiveFlagsCopy.Merge(flgTable);
                var receiveRows = receiveFlagsCopy.Rows;
                var columns = flgTable.Columns;
                // ID of the first recipient row. It is 0 for a new message because null F_ID was
                // set to 0, and positive when an existing instruction is redirected. Every
                // "oldInstructionId > 0" branch below depends on it.
                var oldInstructionId = DataSetTools.AsInt(receiveRows[0], "ID");           // идентификатор поручения
                var sendType = DataSetTools.AsInt(receiveRows[0], "SendTypeID");// способ отправки

                if (_mode == InstructionEditType.InstructionDelegate)
                {
                    //если переадресовываем поручения, то по-умолчанию конечные статусы считаем - новыми
                    int oldInstructionState = GetOldInstructionState(oldInstructionId);
                    // For a plain redirect, the sheaf update runs only when the old instruction is
                    // in state 1. An instruction that is not found gives -1 and disables it.
                    _needUpdateMailSheaf = oldInstructionState == 1;
                }
                else if (_mode == InstructionEditType.DelegateWithReplaceEachOther)
                {
                    // Replace-each-other delegation never updates the redirect sheaf.
                    _needUpdateMailSheaf = false;
                }



                // Only a warning: a non-save mode without a source id still goes on as a new send.
                if (oldInstructionId <= 0 && _mode != InstructionEditType.InstructionSave && _mode != InstructionEditType.InstructionSaveIsNew)
                {
                    log.WarnFormat("id {0}, mode {1}", oldInstructionId, _mode);
                }
                // The first non-zero TASK among all recipient rows, or 0 when no row names a task.
                var taskId = flgTable.Rows.Cast<DataRow>().Select(r => DataSetTools.AsLong(r, "TASK")).FirstOrDefault(r => r != 0);
                ReceiverTypeCache readonlyReceiversTypeCache = null;
                DataTable executors = null;
                
                if (taskId != 0)
                {
                    // executors and the type cache stay null unless a task exists and has
                    // AutoAddExecutors set. With null executors, no task-executor requests are
                    // queued for any recipient.
                    PrepareExecutorsData(taskId, repository, flgTable, out executors, out readonlyReceiversTypeCache);
                }

                // The send type of the first row applies to all recipients. The three flags choose
                // child states, SheafTypeId and sheaf link types below.
                var sendTypeReadonly = new SendTypeBuilder(sendType);
                var personalMode = sendTypeReadonly.SendType == MailSendingTypes.PersonalForControl;
                var acquaint = sendTypeReadonly.SendType == MailSendingTypes.Acquaint;
                var moveToDocflow = sendTypeReadonly.SendType == MailSendingTypes.ForRegistration;

                // если получателей --> создаем новые (.SetDefault) поручение и несколько групп биржевых связей
                receiveRows = flgTable.Rows;
                // Second emptiness check, now against the copied table that the loops below read.
                if (receiveRows.Count == 0)
                {
                    throw new OperationDeniedException("Список получателей пустой!", log);
                }

                #region Проверки на существование exception
                // Every recipient is checked before any request is queued, so a bad row aborts the
                // whole send with nothing written.
                for (int i = 0; i < receiveRows.Count; i++)
                {
                    var receiver = DataSetTools.AsLong(receiveRows[i], "RECEIVER");
                    if (receiver == 0)
                    {
                        // RECEIVER reads 0 when missing or null; the message gives the row index
                        // and its ID.
                        throw new LoggedArgumentNullException(log, "Получатель не задан в поручении #{0}, id={1}", i, DataSetTools.AsLong(receiveRows[i], "ID"));
                    }
                    // GetObjectType is called for its effect on TypeName, which the next line
                    // reads. The two calls must stay in this order.
                    GetObjectType(receiver);
                    var objectType = GetObjectTypeNameEnum(TypeName);
                    switch (objectType)
                    {
                        // Any group type still in the list means groups were not expanded into
                        // individual recipients, so the send is refused.
                        case InstructionReceiverObjectType.Mailgroup:
                        case InstructionReceiverObjectType.Positiongroup:
                        case InstructionReceiverObjectType.Schemegroup:
                        case InstructionReceiverObjectType.Taskgroup:
                        case InstructionReceiverObjectType.Departmentgroup:
                        case InstructionReceiverObjectType.Partnergroup:
                        case InstructionReceiverObjectType.Executorsgroup:
                        case InstructionReceiverObjectType.Userssgroup:
                            throw new ValidationException("В списке получателей есть нераскрытые группы рассылки!", log);

                    }
                }

                // The check is on when the setting is absent, and a per-request hint can skip it.
                bool receiversListEnabled = AppSettingsHelper.GetAppSettingsBool("ReceiversListEnabled", true);
                if (receiversListEnabled && !Hints.SkipReceiversListCheck)
                {
                    // до этого момента INSTRUCTIONTYPE все время указывает на MailTypeId  (тип сообщения).
                    var receiversIds = new List<long>();
                    foreach (DataRow row in flgTable.Rows)
                    {
                        receiversIds.Add(DataSetTools.AsLong(row, "RECEIVER"));
                    }

                    // The mail type is taken from the first row only and applies to the whole
                    // recipient list.
                    long mailTypeId = DataSetTools.AsLong(flgTable.Rows[0], "INSTRUCTIONTYPE");
                    var receiversTypes = GetAllReceiversTypesForMailType(mailTypeId);
                    IReceiversListDataProvider dataProvider = new ReceiversListDataProvider(Container.DataManager, new UserDataProvider(Container.DataManager), User);
                    var checker = new ReceiversListChecker(receiversIds, mailTypeId, receiversTypes, dataProvider);
                    // Check returns the disallowed receivers as key/value pairs. Any entry aborts
                    // the send, and the pairs are logged and passed in the exception.
                    var disallowedReceiversIDs = checker.Check();
                    if (disallowedReceiversIDs != null && disallowedReceiversIDs.Count > 0)
                    {
                        var sb = new StringBuilder();
                        foreach (var disallowedReceiver in disallowedReceiversIDs)
                        {
                            sb.AppendFormat("[{0} {1}] ", disallowedReceiver.Key, disallowedReceiver.Value);
                        }
                        log.Error("Количество запрещенных пользователей : " + disallowedReceiversIDs.Count + " Список:" + sb);
                        throw new ValidationException(log, "None", disallowedReceiversIDs, "Список получателей содержит запрещенные элементы");
                    }
                }
                #endregion

                // Values of the first recipient row feed the root instruction's fields.
                var rowValues = receiveRows[0].ItemArray;
                var queryFields = new Dictionary<string, object>();
                // Stays true for new messages. For an existing source, LockIf's result replaces it
                // and is passed to ObjectUnlock at the end.
                var needLock = true;

                if (oldInstructionId > 0)
                {
                    // AcceptOperation checks the stored state of the source. Because the old
                    // instruction gets state 5 below and state 5 is refused there, a second send
                    // from the same source is rejected.
                    if (!AcceptOperation(oldInstructionId, _mode))
                    {
                        throw new OperationDeniedException(log, "Поручение #{0} не допускает операции {1}", oldInstructionId, _mode);
                    }
                    needLock = UpdateInstructionRequest.LockIf(Container.DataManager, User, oldInstructionId, null);
                    queryFields.Add("INSTRUCTIONSTATE", 5);

                    if (_mode == InstructionEditType.DelegateWithReplaceEachOther)
                    {
                        // Replace-each-other mode updates the whole chain. The lambda defers
                        // reading UpdatedMailIds until the chain request has run.
                        var chainRequest = new UpdateInstructionChainRequest(Container, User, oldInstructionId, queryFields);
                        Requests.Add(chainRequest);
                        changedItemsChains.Add(() => chainRequest.UpdatedMailIds);
                    }
                    else if (NeedToDeletePrevious(_mode))
                    {
                        // Other modes update only the source instruction, and only when
                        // NeedToDeletePrevious allows it.
                        Requests.Add(new UpdateInstructionRequest(Container, User, oldInstructionId, queryFields));
                    }
                    else
                    {
                        log.DebugFormat("Режим {0}: поручение {1} не будет удалено", _mode, oldInstructionId);
                    }
                    // The source id is recorded as changed in every mode, even when no update
                    // request was queued.
                    changedItems.Add(new FutureSimpleValue<long>(oldInstructionId));
                }

                queryFields = new Dictionary<string, object>();

                // ColumnEntity pairs database names with dataset keys. Each column is looked up by
                // database name first and by key second.
                for (int fldIndex = 0; fldIndex < ColumnEntity.Count; fldIndex++)
                {
                    string dbName = ColumnEntity.Get(fldIndex);
                    string dtName = ColumnEntity.GetKey(fldIndex);
                    // на первой записи может отсутствовать, 
                    int index = columns.IndexOf(dbName);
                    if (index < 0)
                    {
                        index = columns.IndexOf(dtName);
                    }
                    object value = rowValues[index];
                    switch (dbName)
                    {
                        case "INSTRUCTIONSTATE":
                            // The root instruction is always written with state 2, whatever the
                            // row holds.
                            value = 2;
                            break;
                        case "ParentID":
                            if (oldInstructionId <= 0)
                            {
                                // ParentID is left out for a new message. For a redirect, it
                                // points at the source and a SheafTypeId chosen by mode is added.
                                continue;
                            }
                            else
                            {
                                value = oldInstructionId;
                            }
                            queryFields.Add("SheafTypeId", GetSheafTypeByMode(_mode));
                            break;
                        default:
                            // Empty values for entity columns are skipped rather than written as
                            // null.
                            if (IsDbNull(value, serverEntity, dbName))
                            {
                                log.DebugFormat("Execute. Skip updating null ref: [{0}]", dbName);
                                continue;
                            }
                            break;
                    }
                    queryFields.Add(dbName, value);
                }
                //6416-15 использование ObjectID вместо AttachedDocument. При получении использовать AttachedDocument при сохранении - ObjectID.
                //6416-15 Так же нужно добавить ERCID.
                long attachedDocument = 0;
                // Example: ATTACHEDDOCUMENT 77 with ObjectID absent or 0 gives ERCID 77 and
                // ObjectID 77. An ObjectID that is already positive is kept.
                if (queryFields.ContainsKey("ATTACHEDDOCUMENT"))
                {
                    attachedDocument = CommonUtils.ConvertTo<long>(queryFields["ATTACHEDDOCUMENT"]);
                    queryFields.Add("ERCID", attachedDocument);
                }
                long objectId = 0;
                if (queryFields.ContainsKey("ObjectID"))
                {
                    objectId = CommonUtils.ConvertTo<long>(queryFields["ObjectID"]);
                }
                if (attachedDocument > 0 && objectId <= 0)
                {
                    if (queryFields.ContainsKey("ObjectID"))
                    {
                        queryFields["ObjectID"] = attachedDocument;
                    }
                    else
                    {
                        queryFields.Add("ObjectID", attachedDocument);    
                    }
                }
                
                // The key always exists after this, default null, so the assignments below and the
                // create request can rely on it.
                if (!queryFields.ContainsKey("SheafTypeId"))
                {
                    queryFields.Add("SheafTypeId", null);
                }
                if (_mode == InstructionEditType.DelegateWithControl || _mode == InstructionEditType.DelegateWithReplaceEachOther)
                {
                    int? oldInstructionStateNullable = GetSheafType(oldInstructionId);
                    // Delegation with control or replacement keeps the source's SheafTypeId when
                    // it is positive. A missing source (null) or 0 gives null.
                    queryFields["SheafTypeId"] = (oldInstructionStateNullable > 0) ? oldInstructionStateNullable : null;
                }
                else if (instructionList.Tables[0].Rows.Count > 1)
                {
                    //6416-47 - тип биржи, который мы объявляем до того, как создаем группу рассылки.
                    if (sendTypeReadonly.HasResponsibleExecutive)
                    {
                        // With more than one recipient and not delegating, a responsible-executive
                        // send type gives 8 and a chain gives 9; other types keep the earlier
                        // value.
                        queryFields["SheafTypeId"] = 8;
                    }
                    else if (sendTypeReadonly.IsChain)
                    {
                        queryFields["SheafTypeId"] = 9;
                    }
                }

                Requests.Add(new CreateObjectRequestMail("INSTRUCTION", Container, User, queryFields));
                // The request is read back from the end of the list. It is kept as the root so
                // that children, sheaf links and GenerateLinkUpdates can use its future id.
                var request = (CreateObjectRequestMail)Requests[Requests.Count - 1];
                createRootMailRequest = request;
                createMailItemRequests.Add(request);

                #region Обновление данных о задачах для наших группировок
                if (executors != null)
                {

                    // Task executor handling for the first recipient, who owns the root
                    // instruction.
                    var allaap = CreateAddReceiverToTaskRequest(taskId, executors, DataSetTools.AsLong(receiveRows[0], "RECEIVER"), readonlyReceiversTypeCache);
                    if (allaap != null)
                    {
                        Requests.Add(allaap);
                    }
                }
                #endregion

                if (oldInstructionId > 0)
                {
                    //DO-18: Добавление поручения в бирку.
                    queryFields = new Dictionary<string, object>();
                    queryFields.Add("ParentID", oldInstructionId);
                    queryFields.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeByMode(_mode));
                    queryFields.Add("ChildID", request.GetFutureID());
                    // For a redirect, an INSTRUCTIONSHEAF row links the source as parent to the
                    // new root as child. The child id is a future value, resolved when the
                    // requests run.
                    Requests.Add(new CreateObjectRequestMail("INSTRUCTIONSHEAF", Container, User, queryFields));
                    if (_mode == InstructionEditType.DelegateWithControl)
                    {
                        // Only delegation with control also queues the link updates on the root
                        // request.
                        GenerateLinkUpdates(oldInstructionId);
                    }
                }


                //6416-47 prepare
                int operationIndex = 0;
                if (_dataSetInstr == null||_dataSetInstr.Operations.Count == 0)
                {
                    // Without operation rows, the root gets an operation of the computed type.
                    // Otherwise it takes operation row 0.
                    AddOperation(request.GetFutureID(), operationTypeName);
                }
                else
                {
                    AddOperation(request.GetFutureID(), _dataSetInstr.Operations[operationIndex], operationIndex);
                }
                // Duplicate FileID rows are removed once here, because the same attach table is
                // attached to the root and then to every child.
                DiscardDuplicateFiles(attachTable, "FileID");
                AddAttachedFiles(request, attachTable, "FileID");
                
                //если и вправду групповая рассылка, 
                if (instructionList.Tables[0].Rows.Count > 1)
                {
                    // Starts at 1 because row 0 already became the root.
                    for (var i = 1; i < flgTable.Rows.Count; i++)
                    {
                        var row = receiveRows[i];
                        int order = DataSetTools.AsInt(row, "Order");
                        if (order == 0 && sendTypeReadonly.IsChain)// Если цепочка --> создаются группы по-порядку. 
                        {
                            order = i;
                            // In a chain with no order set, the row's index becomes its order and
                            // is written back before ItemArray is read. Example: row 2 gets Order
                            // 2, which then reaches the child's fields.
                            row.SetField<int>("Order", order);
                        }
                        rowValues = row.ItemArray;
                        queryFields = new Dictionary<string, object>();
                        queryFields.Add("INSTRUCTIONSTATE", 5);
                        var idValue = rowValues[columns.IndexOf("ID")];
                        // A null ID becomes int.MinValue, so such rows never queue an update of a
                        // previous instruction.
                        idValue = (Convert.IsDBNull(idValue) ? int.MinValue : CommonUtils.ConvertTo<int>(idValue));
                        if (NeedToDeletePrevious(_mode) && (int)idValue > 0)
                        {
                            Requests.Add(new UpdateInstructionRequest(Container, User, (int)idValue, queryFields));
                        }
                        queryFields = new Dictionary<string, object>();
                        for (int fldIndex = 0; fldIndex < ColumnEntity.Count; ++fldIndex)
                        {
                            string dbName = ColumnEntity.Get(fldIndex);
                            string dtName = ColumnEntity.GetKey(fldIndex);
                            // на последующих записях может отсутствовать, 
                            int index = columns.IndexOf(dbName);
                            if (index < 0)
                            {
                                index = columns.IndexOf(dtName);
                            }

                            object value = rowValues[index];
                            switch (dbName)
                            {
                                case "INSTRUCTIONSTATE":
                                    // Example: in personal mode, order 1 gives state 2 and order 2
                                    // gives state 1. Acquaint sends give 1 for every child.
                                    value = ((order > 1 && personalMode) || acquaint) ? 1 : 2;
                                    break;
                                case "ParentID":
                                    // Children never take ParentID from the row; the parent comes
                                    // from the root's future id in the create request.
                                    continue;
                                default:
                                    if (IsDbNull(value, serverEntity, dbName))
                                    {
                                        log.DebugFormat("Execute. Skip updating null ref: [{0}]", dbName);
                                        continue;
                                    }
                                    break;
                            }
                            queryFields.Add(dbName, value);
                        }
                        //6416-15 использование ObjectID вместо AttachedDocument. При получении использовать AttachedDocument при сохранении - ObjectID.
                        //6416-15 Так же нужно добавить ERCID.
                        attachedDocument = 0;
                        if (queryFields.ContainsKey("ATTACHEDDOCUMENT"))
                        {
                            attachedDocument = CommonUtils.ConvertTo<long>(queryFields["ATTACHEDDOCUMENT"]);
                            queryFields.Add("ERCID", attachedDocument);
                        }
                        objectId = 0;
                        if (queryFields.ContainsKey("ObjectID"))
                        {
                            objectId = CommonUtils.ConvertTo<long>(queryFields["ObjectID"]);
                        }
                        if (attachedDocument > 0 && objectId <= 0)
                        {
                            if (queryFields.ContainsKey("ObjectID"))
                            {
                                queryFields["ObjectID"] = attachedDocument;
                            }
                            else
                            {
                                queryFields.Add("ObjectID", attachedDocument);                                
                            }
                        }
                        if (!moveToDocflow)
                        {
                            // Every child gets SheafTypeId 9 except in sends for registration.
                            queryFields.Add("SheafTypeId", 9);
                        }
                        // The child is created under the root's future id and tracked with the
                        // other created mail items.
                        Requests.Add(new CreateObjectRequestWithParentID("INSTRUCTION", Container, User, createRootMailRequest.GetFutureID(), queryFields));
                        request = (CreateObjectRequestMail)Requests[Requests.Count - 1];
                        createMailItemRequests.Add(request);

                        #region Обновление данных о задачах для наших группировок
                        if (executors != null)
                        {

                            // Task executor handling for this child's recipient. It uses the same
                            // executors table, which CreateAddReceiverToTaskRequest extends in
                            // place.
                            var allaap = CreateAddReceiverToTaskRequest(taskId, executors, DataSetTools.AsLong(row, "RECEIVER"), readonlyReceiversTypeCache);
                            if (allaap != null)
                            {
                                Requests.Add(allaap);
                            }
                        }
                        #endregion

                        // operationIndex pairs each instruction with the operation row at the same
                        // position: row 0 goes to the root and row i to child i. When operations
                        // are supplied, there must be at least as many as recipients. With 3
                        // recipients and 2 operations, the third recipient throws.
                        operationIndex++;
                        if (_dataSetInstr == null || _dataSetInstr.Operations.Count == 0)
                        {
                            AddOperation(request.GetFutureID(), operationTypeName);
                        }
                        else
                        {
                            if (operationIndex >= _dataSetInstr.Operations.Count)
                            {
                                throw new ValidationException(log,
                                                              "Число операций меньше, чем число отправляемых поручений, id={0}",
                                                              oldInstructionId);
                            }
                            AddOperation(request.GetFutureID(), _dataSetInstr.Operations[operationIndex], operationIndex);
                        }
                        // Each child gets the same deduplicated attachments as the root.
                        AddAttachedFiles(request, attachTable, "FileID");

                        // Each child is linked to the root by an INSTRUCTIONSHEAF row. Its type
                        // depends on the send mode: personal with order, registration, acquaint,
                        // or co-execution.
                        queryFields = new Dictionary<string, object> {{"ParentID", createRootMailRequest.GetFutureID()}};
                        if (order > 0 && personalMode)
                        {
                            queryFields.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeCoExec());
                            queryFields.Add("Order", order);
                            // Personal mode with an order keeps that order on the sheaf link.
                            Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container, User, request.GetFutureID(), queryFields));

                        }
                        else if (moveToDocflow) //если переадресовывают на регистрацию
                        {
                            // Registration sends use the sheaf type of the
                            // InstructionSaveToDocflow mode.
                            queryFields.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeByMode(InstructionEditType.InstructionSaveToDocflow));
                            Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container, User, request.GetFutureID(), queryFields));
                        }
                        else if (acquaint)//если переадресовывают на ознакомление
                        {
                            queryFields.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeCoExec());

                            if (order > 0)
                            {
                                // Acquaint links carry an order only when one is positive.
                                queryFields.Add("Order", order);
                            }

                            Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container, User, request.GetFutureID(), queryFields));
                        }
                        else
                        {
                            queryFields.Add("INSTRUCTIONSHEAFTYPE", GetSheafTypeCoExec());
                            Requests.Add(new CreateObjectRequestWithChildID("INSTRUCTIONSHEAF", Container, User, request.GetFutureID(), queryFields));
                        }
                    } // loop over Receiver table
                }
                if (oldInstructionId > 0)
                {
                    if (_mode == InstructionEditType.InstructionDelegate)
                    {
                        queryFields = new Dictionary<string, object>();
                        // A plain redirect marks the source with RedirectFlag 1. It is queued
                        // after all creates, so it runs last among the queued requests.
                        queryFields.Add("RedirectFlag", 1);

                        var updateReq = new UpdateInstructionRequest(Container, User, oldInstructionId, queryFields);
                        Requests.Add(updateReq);
                    }
                }

                //транзакция, в рамках которой поручения регистрируются в БД.
                using (ITransactionEntry tx = Container.DataManager.CreateTransaction())
                {
                    // Every queued request runs inside this transaction, and the id it returns
                    // becomes the Response.
                    long newId = ExecuteRequests(oldInstructionId);
                    if (oldInstructionId > 0)
                    {
                        // The source is unlocked in the same transaction, using the needLock
                        // decision from LockIf.
                        Request.ObjectUnlock(Container.DataManager, needLock, oldInstructionId, User, tx);
                    }
                    // Reached only when the requests and the unlock did not throw.
                    tx.Complete();
                    Response = newId;
                }
            }
        }

        /// <summary>
        /// Если задача назначена с флага "автоматически назначать исполнителей", то нужно проверить, 
        /// нет ли получетелей, которые выпали из задачи. В этом случае нужно создать запрос с добавлением их в задачу.
        /// <see cref="SendInstructionRequest.Execute"/>
        /// </summary>
        /// <param name="taskId">идентификатор задачи</param>
        /// <param name="repository">хранилище</param>
        /// <param name="table">таблица получателей.</param>
        /// <param name="executors">исполнители в задаче</param>
        /// <param name="receiverData">кеш типов получателей.</param>
        private void PrepareExecutorsData(long taskId,  IServerRepository repository, DataTable table, out DataTable executors, 
            out ReceiverTypeCache receiverData)
        {
            // Both outputs stay null unless the task has AutoAddExecutors set.
            receiverData = null;
            executors = null;
           
            IServerEntity sentaskEntity = repository.GetEntity("TASK");
            // Reads only the AutoAddExecutors flag of the task with the given key, with the
            // sending user's rights.
            var query = new ReadQuery(sentaskEntity, AttributeConstraint.Equal(sentaskEntity.SingleModelKey, taskId));
            query.AddAttribute(sentaskEntity.GetAttribute("AutoAddExecutors"));
            DataTable taskServ = SimpleDataLoader.GetData(Container.DataManager, query, User).DataTable;
            if (taskServ.Rows.Count == 0)
            {
                // No row means the task is missing or not visible to this user, and the whole send
                // stops.
                throw new OperationDeniedException(log, "Не найдена в БД или нет доступа к задаче с id={0}, user={1}", taskId, User.ID);
            }
            // The flag is stored as a string and read as false when it cannot be converted.
            var autoAddExecutors = DataSetTools.AsString(taskServ.Rows[0], "AutoAddExecutors").ConvertToBool(false);
            //если стоит флаг - авто добавлять исполнителя --> его нужно будет исполнителя создавать, если их нет
            //проверяем, есть ли данные о исполнителях
            if (autoAddExecutors)
            {
                IServerEntity taskexecEntity = repository.GetEntity("TASKEXECUTOR");
                IServerAttribute taskexec_taskAttr = taskexecEntity.GetAttribute("TASK");
                query = new ReadQuery(sentaskEntity.GetChild("EXECUTORS"), taskexecEntity,
                    AttributeConstraint.Equal(taskexec_taskAttr, taskId));
                query.AddAttribute("EXECUTOR");
                query.AddAttribute("Deleted");
                query.AddAttribute("OrdNum");
                // The executor list is read with the server account, not the sending user. Deleted
                // and OrdNum are loaded for the later find-or-restore logic.
                executors = SimpleDataLoader.GetData(Container.DataManager, query, UserData.ServerAccount).DataTable;
                IReceiversListDataProvider dataProvider = new ReceiversListDataProvider(Container.DataManager, new UserDataProvider(Container.DataManager), User);
                var receivers = table.AsEnumerable().Select(r => DataSetTools.AsLong(r, "RECEIVER")).ToList();
                // The cache is built once for all recipients, so the later per-recipient
                // IsTaskExecutor calls use it.
                receiverData = new ReceiverTypeCache(dataProvider, receivers);
            }
        }

        /// <summary>
        /// Находит есть ли исполнитель в задаче в таблице executors
        /// </summary>
        /// <param name="taskId">идентификатор задачи</param>
        /// <param name="executors">исполнители, назначенные в задачу</param>
        /// <param name="receiver">получатели</param>
        /// <param name="receiverData">кеш типов получателей</param>
        /// <returns>значсение</returns>
        private WriteRequest CreateAddReceiverToTaskRequest(long taskId, DataTable executors, long receiver, ReceiverTypeCache receiverData)
        {
            if (executors.PrimaryKey.Length != 1)
            {
                // A key on EXECUTOR is set on first use so Rows.Find works. This requires each
                // executor to appear only once in the table.
                executors.PrimaryKey = new DataColumn[] { executors.Columns["EXECUTOR"] };
            }
            DataRow row = executors.Rows.Find(receiver);
            if (row == null)
            {
                // A recipient not in the task is added only if the cache says it can be an
                // executor. Otherwise a debug line is logged and null returned.
                if (receiverData.IsTaskExecutor(receiver))
                {
                    row = executors.NewRow();
                    row.SetField<long>("EXECUTOR", receiver);
                    row.SetField<string>("Deleted", "-");
                    // Example: with 3 executors, the new row gets OrdNum 4. After Rows.Add the
                    // count is 4, so the request sends 4 as well.
                    row.SetField<int>("OrdNum", executors.Rows.Count + 1);
                    executors.Rows.Add(row);
                    // The local row stays in the table, so a later recipient of the same send
                    // finds it and queues no second create.
                    executors.AcceptChanges();
                    IDictionary<string, object> data = new Dictionary<string, object>
                        {
                            { "TASK", taskId },
                            { "EXECUTOR", receiver },
                            { "Deleted", "-" },
                            { "OrdNum", executors.Rows.Count }
                        };
                    // Created with the server account, matching how the executor list was read.
                    return new CreateObjectRequest("TASKEXECUTOR", Container, UserData.ServerAccount, data);
                }
                log.DebugFormat("CreateAddReceiverToTaskRequest. Receiver {0} is not a valid executor", receiver);
            } else if (DataSetTools.AsString(row, "Deleted").ConvertToBool(false))
            {
                IDictionary<string, object> data = new Dictionary<string, object>
                        {
                            { "TASK", taskId },
                            { "EXECUTOR", receiver },
                            { "Deleted", "-" },
                        };
                // An executor marked deleted is restored by setting Deleted back to "-"; task and
                // executor identify the row in the data.
                return new UpdateObjectRequest(Container, UserData.ServerAccount, null, "TASKEXECUTOR", data);
            }
            // Null when the recipient is already an active executor.
            return null;
        }

        /// <summary>
        /// Получение состояния поручения.
        /// </summary>
        /// <param name="oldInstrId">id</param>
        /// <returns>состояние поручения</returns>
        private int GetOldInstructionState(long oldInstrId)
        {
            IServerEntity instructionEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            var query = new ReadQuery(instructionEntity, null);
            var constrId = instructionEntity.GetAttribute("ID");
            var stateId = instructionEntity.GetAttribute("INSTRUCTIONSTATE");
            query.AddAttribute(stateId);
            var constrOldInstrId = new AttributeConstraint(ConstraintOperations.Equal, constrId, oldInstrId, false, false);
            query.AddConstraint(constrOldInstrId);
            // Reads only INSTRUCTIONSTATE for the given ID. The first column of the first row is
            // that state.
            DataTable state = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
            log.DebugFormat("Получено записей: {0}", state.Rows.Count);
            if (state.Rows.Count < 1)
            {
                // -1 marks an instruction that was not found.
                return -1;
            }
            return state.Rows[0][0].ConvertTo<int>();
        }
        /// <summary>
        /// Возвращает типы активных получателей для типа сообщения. Получение списка для проверки вызова групп рассылок сообщений, запрещенных к отправке.
        /// </summary>
        /// <param name="mailTypeId">ID типа сообщения</param>
        /// <returns>список типов</returns>
        public string[] GetAllReceiversTypesForMailType(long mailTypeId)
        {
            // Reads the receiver types configured for the mail type, matched on MAIlTYPEID.
            IServerEntity irtEnt = Container.DataManager.RepositoryManager.GetEntity("INSTRUCTIONRECEIVERTYPE");
            IConstraint constr = new AttributeConstraint(ConstraintOperations.Equal, irtEnt.GetAttribute("MAIlTYPEID"), mailTypeId, true, false);
            var query = new ReadQuery(irtEnt, constr);
            query.AddAttribute(irtEnt.GetAttribute("ObjectTypeName"));
            var data = SimpleDataLoader.GetData(Container.DataManager, query);
            if (data.DataTable == null || data.DataTable.Rows.Count == 0)
            {
                // No configuration gives an empty array rather than null.
                return new string[0];
            }
            var res = new List<string>();
            foreach (DataRow row in data.DataTable.Rows)
            {
                // Type names are uppercased before they go to ReceiversListChecker.
                res.Add(DataSetTools.AsString(row, "ObjectTypeName").ToUpper());
            }
            return res.ToArray();
        }

        
        /// <summary>
        /// Операция допустима?
        /// </summary>
        /// <param name="id">id объекта</param>
        /// <param name="mode">Режим</param>
        /// <returns></returns>
        private bool AcceptOperation(int id, InstructionEditType mode)
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            const string EntityName = "INSTRUCTION";
            IServerEntity instructionEntity = repository.GetEntity(EntityName);
            IServerAttribute stateAttr = instructionEntity.GetAttribute("INSTRUCTIONSTATE");
            IServerAttribute keyAttr = instructionEntity.GetAttribute("ID");
            var query = new ReadQuery(instructionEntity, AttributeConstraint.Equal(keyAttr, id));
            query.AddAttribute(stateAttr);
            DataTable data = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
            // An instruction that is not found refuses every operation.
            if (data.Rows.Count == 0)
            {
                log.WarnFormat("AcceptOperation. Поручение #{0} не найдено в БД", id);
                return false;
            }
            var state = DataSetTools.AsInt(data.Rows[0], stateAttr.Name);
            switch (state)
            {
                // States 5 and 8 refuse every mode.
                case 5:
                    return false;
                case 8:
                    return false;
                case 2:
                case 3:
                case 4:
                case 6:
                    switch (mode)
                    {
                        // States 2, 3, 4 and 6 refuse only InstructionSaveIsNew and Terminate.
                        // Example: state 3 with InstructionDelegate returns true.
                        case InstructionEditType.InstructionSaveIsNew:
                        case InstructionEditType.Terminate:
                            return false;
                        default:
                            return true;
                    }
                default:
                    // Any other state, including 1, allows every mode.
                    return true;
            }
        }

        /// <summary>
        /// Reads the SheafTypeId of the instruction with the given id. Returns null when the
        /// instruction is not found, which the caller turns into a null field.
        /// </summary>
        private int? GetSheafType(int id)
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            const string EntityName = "INSTRUCTION";
            IServerEntity instructionEntity = repository.GetEntity(EntityName);
            IServerAttribute stateAttr = instructionEntity.GetAttribute("SheafTypeId");
            IServerAttribute keyAttr = instructionEntity.GetAttribute("ID");
            var query = new ReadQuery(instructionEntity, AttributeConstraint.Equal(keyAttr, id));
            query.AddAttribute(stateAttr);
            DataTable data = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
            if (data.Rows.Count == 0)
            {
                log.WarnFormat("GetSheafType. Поручение #{0} не найдено в БД", id);
                return null;
            }
            return DataSetTools.AsInt(data.Rows[0], stateAttr.Name);
        }

        /// <summary>
        /// Вернуть запросы, выполняемые после завершения
        /// </summary>
        /// <param name="newInstructionID"> </param>
        /// <param name="oldInstructionID"> </param>
        /// <returns> Запросы </returns>
        protected override List<IRequest> GetPostExecutionRequests(long newInstructionID, long oldInstructionID)
        {
            // Runs after the main requests with the new and old ids. The order is co-workers
            // update, report deletion, then the redirect sheaf update.
            var postRequests = new List<IRequest>();
            var sub1 = GetUpdateCoWorkersRequest(newInstructionID);
            if (sub1 != null)
            {
                postRequests.Add(sub1);
            }
            var sub2 = GetUpdateReportRequest(oldInstructionID);
            if (sub2 != null)
            {
                postRequests.Add(sub2);
            }
            // Set in Execute; only the two delegation modes can turn it off.
            if (_needUpdateMailSheaf)
            {
                var sub3 = GetUpdateMailSheaf4Redirect(oldInstructionID, newInstructionID);
                if (sub3 != null)
                {
                    postRequests.Add(sub3);
                }
            }
            return postRequests;
        }

        /// <summary>
        /// Возвращает запрос на обновление связей бирки переадресации  
        /// <see cref="GetPostExecutionRequests"/> 
        /// </summary>
        /// <param name="originalRedirInstrID">id поручения переадресации</param>
        /// <param name="updatedRedirInstrID">id поручения клонированного</param>
        /// <returns></returns>
        private IRequest GetUpdateMailSheaf4Redirect(long originalRedirInstrID, long updatedRedirInstrID)
        {
            // Always returns a request; the null check in the caller never skips it.
            return new UpdateMailSheaf4Redirect(Container, User, originalRedirInstrID, updatedRedirInstrID);
        }

        /// <summary>
        /// Only in Coworkers mode with at least one instruction row. The first row's F_ID is
        /// recorded as changed and its co-worker sheafs are updated for the new instruction.
        /// </summary>
        private IRequest GetUpdateCoWorkersRequest(long createdInstructionID)
        {
            if (DataSet.Instructions.Count != 0 && _mode == InstructionEditType.Coworkers)
            {
                InstructionDataSet.InstructionsRow row = DataSet.Instructions[0];
                changedItems.Add(new FutureSimpleValue<long>(row.F_ID));
                return new UpdateInstructionCoWorkerSheafsRequest(Container, User, row.F_ID, createdInstructionID);
            }
            return null;
        }

        /// <summary>
        /// Only in Coworkers mode with instruction rows. Reports of the original instruction are
        /// deleted, and the value that tracks the deletion is added to changedItems.
        /// </summary>
        private IRequest GetUpdateReportRequest(long originalInstructionID)
        {
            if (DataSet.Instructions.Rows.Count != 0 && _mode == InstructionEditType.Coworkers)
            {
                var req = new DeleteInstructionReportsRequest(Container, User, null, originalInstructionID);
                changedItems.Add(req.DeletedReportValue);
                return req;
            }
            return null;
        }

        /// <summary>
        /// Сгенерировать операции и поручение обновления для режима Делегирование с контролем.
        /// </summary>
        /// <param name="originalInstructionId">Исходный запрос</param>
        private void GenerateLinkUpdates(long originalInstructionId)
        {
            var originalInstructionIdFuture = createRootMailRequest.GetFutureID();
            var request = new UpdateInstructionSheafsOnReplace(Container, User, originalInstructionId, originalInstructionIdFuture);

            // The update is attached to the root create request instead of the main list, so it
            // goes with the request whose future id it uses.
            createRootMailRequest.SubRequests.Add(request);
        }
    }
}
