/*
 * Builds and submits instructions and reports to the server. It turns a redirected task into a
 * report, then saves, sends or operates on the instruction through DataSource and keeps the
 * instruction cache and related objects in step with the server's answer. The save, send and
 * operation paths first call SaveLocally and UpdateClientID, then the data source. They store the
 * returned server ids in _serverObjectID and _serverObjectIds through a SetServerIds overload,
 * which usually also refreshes the INSTRUCTIONS list of the owning task. A parent instruction
 * chosen by GetParentInstructionId is marked Changed so it reloads. Static helpers pick the
 * instruction-type vocabulary by user rights, and the IInstruction members hand off to report,
 * repeat and redirect routines.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using log4net;
using CommonTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools;
using DataSetTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools;
using TalbeVia.GuiBase.Client.ExtentionMethods;

namespace TalbeVia.BusinessObjects
{
    using CommonTypes.Utils;

    /// <summary>
    /// Поручение
    /// </summary>
    public sealed partial class Instruction : ObjectList, IInstruction, INewArchitecture
    {
        /// <summary>
        /// Создает отчет по поручению - результату перенаправления, не соответствующему типу (LAN-5518)
        /// </summary>
        /// <returns></returns>
        public Instruction CreateRedirectedReport()
        {
            // The check only writes to the log; the method carries on for a non-report as well.
            if(!IsReport)
                log.Error("CreateRedirectedReport вызван не для отчёта");// LAN-10598 по идее, такого не могло бы быть, но чтобы сгенерирует только для логов
            // Holds the IDs of ancestors already loaded while climbing ParentID links, so a cyclic
            // chain returns null instead of looping forever.
            var ids = new HashSet<long>();//чтобы не закольцеваться
            // The related object is switched to REPORTS_PROLONGATION mode before its redirect
            // parent is searched; each ancestor loaded below uses the same mode.
            RelationObject.EnsureMode(Instruction_Mode.REPORTS_PROLONGATION);

            Instruction taskInstruction = FindRedirectedParent(RelationObject);

            // Создавать отчеты на промежуточных перенаправлениях более не нужно, достаточно создать на последнем перенаправлении. (LAN-7558)
            // Предыдущий код идентифицировал отчеты на неперенаправленных поручениях как признак избыточности перенаправления,
            // теперь же основным критерием является наличие отчета на поручении.
            if (!taskInstruction.IsRedirect)
            {
                // Climbs ParentID links until an instruction with IsRedirect is reached. For a
                // chain A (not redirect) to B (not redirect) to C (redirect), the loop loads B,
                // then C, and stops at C.
                do
                {
                    taskInstruction = BusinessObject.GetInstance(taskInstruction.Attributes.GetGuid("ParentID"), InstructionEntityName, Instruction_Mode.REPORTS_PROLONGATION) as Instruction;
                    // A missing ancestor means there is no redirect to attach the report to, so
                    // null is returned and nothing is built.
                    if (taskInstruction == null)
                    {
                        log.Error("CreateRedirectedReport: исходное задание не найдено");
                        return null;
                    }
                    // The start instruction itself is never added to ids, so a cycle is caught the
                    // second time any ancestor is reached.
                    if (ids.Contains(taskInstruction.ID))
                    {
                        log.Error("CreateRedirectedReport: дерево поручений замкнулось");
                        return null;
                    }
                    ids.Add(taskInstruction.ID);
                }
                while (!taskInstruction.IsRedirect);
            }

            // The redirect found here is the task the new or existing report is built against.
            return CreateRedirectedReport(taskInstruction);
        }

        /// <summary>
        /// Builds the report as a copy of this instruction's raw row with report fields overridden.
        /// If LoadReportForTask finds a report already stored for the task, its ID is reused, so
        /// the result edits that report instead of creating a second one. The returned object is in
        /// state New with RelationObject set to the task.
        /// </summary>
        internal Instruction CreateRedirectedReport(Instruction initialTask)
        {
            var taskId = initialTask.ID;
            var report = LoadReportForTask(taskId);

            // The new table copies column names and types in the same order, because LoadDataRow
            // fills the row positionally from the RawItems array.
            var table = new DataTable();
            foreach (DataColumn x in MainInstructionRawData.Columns)
                table.Columns.Add(new DataColumn(x.ColumnName, x.DataType));
            // load entire row as-is
            table.LoadDataRow(MainInstructionRawData.RawItems, true);

            var row = table.Rows[0];
            row.Set("ReportFlag", "+"); // CRPT-24718
            row.Set("UseControl", "-");
            row.Set("StateName", "+");
            // Uses the existing report's ID when there is one, otherwise a freshly generated ID;
            // the new-report branch below replaces this value again.
            row.Set("ID", report == null ? (object)GenerateNewID() : report.Attributes["ID"]);
            row.Set("ParentID", taskId);
            // State is written with SetRowValue while the state name and resource columns are set
            // to the matching in-work values.
            row.SetRowValue("State", MailState.INWORK);
            row.Set("StateName", "В работе");
            row.Set("StateNameRaw", "В работе");
            row.Set("StateNameResName", "MS_INWORK");
            row.Set("StateNameResRaw", "MS_INWORK");
            row.Set("InstructionTypeName", "Отчет");
            row.Set("InstructionTypeID", 132); // REPORT = 132  еще раз - плохо хардкодить, конечно. (LAN-5518)
            row.Set("Kind", "Уведомление");
            row.Set("Result", null);

            // Creator and initiator become the current user, replacing whoever created the copied
            // instruction.
            row.Set("CreatorName", ObjectManager.Instance.CurrentUser.Name);
            row.SetRowValue("CreatorID", ObjectManager.Instance.CurrentUser.UserID);

            row.Set("InitiatorName", ObjectManager.Instance.CurrentUser.Name);
            row.Set("InitiatorID", ObjectManager.Instance.CurrentUser.UserID);

            // The subject is derived from the task's subject, not from this instruction's own
            // subject.
            row.Set("Subject", GenerateReportSubject(initialTask.Subject));

            // Создавать ли перенаправление от отчета? Конечно, нет. Отработанный механизм LAN-7558.

            Guid id;
            // The report goes to the task's ReportReceiverID when it is set; with Guid.Empty it
            // falls back to the task's creator.
            if (initialTask != null && (id = initialTask.ReportReceiverID) != Guid.Empty)
            {
                row.Set("ReceiverName", initialTask.Attributes["ReportReceiverName"]);
                row.Set("ReceiverID", id);
            }
            else
            {
                row.Set("ReceiverName", initialTask.Attributes["CreatorName"]);
                row.Set("ReceiverID", initialTask.Attributes["CreatorID"]);
            }

            Instruction reporProrogation;
            // For a new report, the ID generated above is kept as parentId and a second fresh ID
            // goes into the row, so ForwardingId holds the first generated value. For an existing
            // report, ForwardingId equals the report's own ID. GetParentInstructionId reads
            // ForwardingId later when the report is sent.
            if (report == null)
            {
                var parentId = row.AsGuid("ID");
                row.Set("ID", GenerateNewID());
                reporProrogation = CreateFromRow(row);
                // Instruction data is copied from this instruction after the object is built from
                // the row.
                reporProrogation.InstructionDataCopyFrom(this);
                reporProrogation.ForwardingId = parentId.ConvertToLong();
            }
            else
            {
                reporProrogation = CreateFromRow(row);
                reporProrogation.InstructionDataCopyFrom(this);
                reporProrogation.ForwardingId = reporProrogation.Attributes.GetLong("ID");
            }

            //LAN-1143 При положительном параметре перенаправлять отчет вместе с основным документом
            if (reporProrogation.Attributes.GetLong("ATTACHEDDOCUMENT") == 0)//но только когда ещё не привязано
            {
                var copyWithAttachment = Options.GetBool("RedirectReportWithBaseDocument");
                //LAN-1281 Было место неаккуратному использованию свойствa документа id
                if (copyWithAttachment && initialTask.Attachment != null) reporProrogation.Attachment = initialTask.Attachment;
            }

            // RelationObject lets UpdateReportCache link the report and the task in the cache
            // after the server operation.
            reporProrogation.RelationObject = initialTask;
            reporProrogation.isNewReport = report == null;
            // With IgnoreDefaultValues set, the values copied above are not overwritten by
            // defaults. isNewReport records whether no stored report was found.
            reporProrogation.IgnoreDefaultValues = true;

            reporProrogation.State = ObjectState.New;

            return reporProrogation;
        }

        internal long OperInstruction(InstructionEditType operType)
        {
            return OperInstruction(operType, 0);
        }

        /// <summary>
        /// The order matters: local save, client id, parent id, then the server call, then cache
        /// and parent updates that depend on the returned ids.
        /// </summary>
        internal long OperInstruction(
            InstructionEditType operType,
            InstructionEditTypeOptions options)
        {
            SaveLocally();
            UpdateClientID();
            // The parent id is taken before the server call; -1 means there is no parent to
            // reload.
            long parentId = GetParentInstructionId(operType);

            OperMailResult ids = DataSource.OperInstruction(dsInstruction, operType, options);
            MarkParentInstructionForReload(parentId);
            SetServerIds(ids);
            // The cache is updated with the main mail id that the server returned.
            UpdateReportCache(ids.MailID);
            return ids.MailID;
        }

        /// <summary>
        /// Drops cache entries for every server id changed by the last operation and for this
        /// object's ID. When a related object exists and the server returned a positive mail id,
        /// the relation is stored both ways, so a lookup from either the report or the task finds
        /// the other.
        /// </summary>
        private void UpdateReportCache(long mailId)
        {
            var cache = ObjectManager.Instance.InstructionCache;
            cache.ClearEntries(_serverObjectIds);
            cache.ClearIds(ID);
            if (_relationObject != null && mailId > 0)
            {
                log.DebugFormat("UpdateReportCache. mailId={0}, reportId={1}", _relationObject.ID, mailId);
                cache.SetRelationId(mailId, _relationObject.ID);
                cache.SetRelationId(_relationObject.ID, mailId);
            }
        }

        ///<summary>
        /// Сначала кэшируем на лок.файловой системе. 
        /// Если при кэшировании на локальной машине получаем ошибку ввода/вывода,
        ///  к примеру, отсутствие файла, то нет необходимости проводить кэширование на сервер
        ///</summary>
        ///<param name="saveState"></param>
        ///<returns></returns>
        private long SaveInstruction(InstructionEditType saveState)
        {
            // Same sequence as OperInstruction, but the cache is only cleared, without relation
            // links.
            SaveLocally();
            UpdateClientID();
            long parentId = GetParentInstructionId(saveState);

            SetServerIds(DataSource.SaveInstruction(dsInstruction, saveState));
            MarkParentInstructionForReload(parentId);
            UpdateInstructionCache();
            // Returns the main server id stored by SetServerIds.
            return _serverObjectID.Value;
        }

        private void UpdateInstructionCache()
        {
            var cache = ObjectManager.Instance.InstructionCache;
            cache.ClearEntries(_serverObjectIds);
        }

        private void SetServerIds(OperMailResult ids)
        {
            _serverObjectIds.Clear();
            // A MailID of 0 means the server gave no main id, so _serverObjectID becomes null
            // while changed ids are still recorded.
            if (ids.MailID != 0) _serverObjectID = ids.MailID;
            else _serverObjectID = null;
            _serverObjectIds.AddRange(ids.ChangedMailID);
            MakeParentTaskInstructionListRefresh();
        }

        protected override bool UpdateObjectData(DataRow objectData)
        {
            // Must run before the base update, while Attributes still hold the old State for
            // comparison with the incoming row.
            RefreshCacheIfNeeded(objectData);
            return base.UpdateObjectData(objectData);
        }
        private void RefreshCacheIfNeeded(DataSet newData)
        {
            // Looks up this instruction's own row by ID in the instruction table. If the table is
            // missing or holds no matching row, nothing is done.
            if (!newData.Tables.Contains(InstructionEntityName)) return;
            var instTable = newData.Tables[InstructionEntityName];
            var row = instTable.SelectWhere(AttributeConstraint.Equal("ID", ID)).FirstOrDefault();
            if (row != null)
                RefreshCacheIfNeeded(row);
        }

        private void RefreshCacheIfNeeded(DataRow newData)
        {
            // Only a real change of State is considered; a row without a State column or with an
            // equal value leaves the cache alone.
            if (!newData.Table.Columns.Contains("State")) return;
            var curStateValue = Attributes.GetInt("State");
            var newStateValue = newData.AsInt("State");
            if (newStateValue == curStateValue) return;

            #region Сброс кэша для формулы фильтра инстансов поручений
            // LAN-13035 Сброс кэша для формулы фильтра инстансов поручений
            // В случае получения обновленных данных о поручении с другим статусом
            //   с признаком активности - сбрасываем в кэше.
            // В противном случае, для перешедшего в исполнение поручение,
            //   учитывается статус "Исполняется", что делает не активным для
            //   Я-Организации поручениям, завершенным соисполнителем. 
            //   Пока не ясно, откуда конкретно удаляются ссылки на данное поручение,
            //   вероятно, с обновлением кэша отчетов по подзадачам.
            //Исполняется:1 "С подразделения ответственного", "С подразделения участника":11,"В работе":3, "С контролера задачи": 2
            var statusesActive = new[] { 1, 11, 3, 2};
            //Исполняется:3, Исполнено:4, На проверке:6, Завершено:8, "Отклонено":5
            var statusesNotActive = new[] { 3, 4, 6, 8, 5 };
            //Если у поручения меняется статус с активного на неактивный, то сбрасываем кэш
            if (statusesActive.Contains(curStateValue) && 
                statusesNotActive.Contains(newStateValue))
                    ObjectManager.Instance.InstructionCache.ClearEntries(new long[] {ID});
            #endregion
        }

        /// <summary>
        /// Finds the latest time this instruction was sent to the mail client. It returns false
        /// with lastSentTime at DateTime.MinValue when no such operation exists. It throws
        /// BusinessLayerException when loading fails.
        /// </summary>
        private bool CheckAlreadySentToMailClient(out DateTime lastSentTime)
        {
            log.Debug("CheckAlreadySentToMailClient, вход");
            lastSentTime = DateTime.MinValue;
            // The filter matches OPERATION rows whose Object is this instruction's ID and whose
            // OperationTypeID is the id of the SendProjectMail operation type. Only ExecDateTime
            // is requested.
            var operTypeId = VocabulariesLists.Instance.GetOperTypeIDByName("SendProjectMail");
            var operationEntity = Entity.Repository.GetEntity("OPERATION");
            var instAttribute = operationEntity.GetAttribute("Object");
            var condition1 = new AttributeConstraint(ConstraintOperations.Equal, instAttribute, ID);
            var typeAttribute = operationEntity.GetAttribute("OperationTypeID");
            var condition2 = new AttributeConstraint(ConstraintOperations.Equal, typeAttribute, operTypeId);
            var constraint = new GroupConstraint(ConstraintGroups.And, new[] { condition1, condition2 });

            string[] dependedAttributes = {"ExecDateTime"};
            Exception error = null;
            DataSet result = null;
            DataSource.GetObjectsList("OPERATION", -1, 1, GroupAttributes.NONE, dependedAttributes,
                ConstraintSaver.ConstraintSave(constraint), null,
                delegate(DataSet data, Exception e, ParseDataOptions options)
                    {
                        // The callback only captures the result and error; they are read right
                        // after GetObjectsList returns, so the code depends on the callback having
                        // already run by then.
                        error = e;
                        result = data;
                    }, true);

            if (error != null)
                throw new BusinessLayerException("Ошибка при загрузке операции отправки в почтовый клиент", 
                    error, log);

            if (result == null || result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0)
            {
                log.Debug("CheckAlreadySentToMailClient, не отправлялось, выход");
                return false;
            }

            // Each ExecDateTime is formatted to a string and converted back to DateTime; the
            // largest value is the last send.
            lastSentTime = result.Tables[0].Select()
                .Max(x => string.Format("{0}", x["ExecDateTime"]).ConvertTo<DateTime>());

            log.Debug("CheckAlreadySentToMailClient, отправлялось, выход");
            return true;
        }

        /// <summary>
        /// Saves locally and updates the client id before handing the dataset to the mail client
        /// call; no server ids or cache are touched.
        /// </summary>
        private void SendToMailClient()
        {
            SaveLocally();
            UpdateClientID();
            DataSource.SendInstructionProjectToMailClient(dsInstruction);
        }

        /// <summary>
        /// Отправка поручения/отчета [LAN-13937] Изменил реализацию нового оффлайна    
        /// </summary>
        /// <param name="windowInfo"></param>
        /// <returns></returns>
        private long SendInstruction(IWindowInfo windowInfo)
        {
            // Without a window the synchronous data source call is used. With a window the send
            // runs through a callback, and a waiting form is shown until the callback signals.
            SaveLocally();
            UpdateClientID();
            if (windowInfo == null)
            {
                SetServerIds(DataSource.SendInstruction(dsInstruction));
            }
            else
            {
                SendMailResult id = null;
                // The event is signalled by the callback, and the waiting form's method blocks on
                // it, so the form closes only after the server has answered.
                using (var closed = new ManualResetEvent(false))
                {
                    Exception error = null;
                    Callback<SendMailResult> callback = (r, e, o) =>
                    {
                        id = r;
                        error = e;
                        closed.Set();
                    };
                    DataSource.SendInstruction(dsInstruction, false, callback);
                    Func<bool> method = () =>
                        {
                            closed.WaitOne();
                            return true;
                        };

                    BusinessLayerContextProvider.BusinessContext.Application.CallMethodAndShowWaitingForm(method, windowInfo, "msgWaitFormSendInstr");
                    // A translated validation error is thrown as is; any other error is wrapped in
                    // BusinessLayerException with the original message.
                    if (error != null)
                    {
                        var validationError = error.TranslateCommonErrors();
                        if (validationError != null) throw validationError;
                        throw new BusinessLayerException(error.Message, error, log);
                    }
                }
                SetServerIds(id);
            }
            // Returns the first server id, or 0 when the server returned none.
            return _serverObjectIds.FirstOrDefault();
        }

        private void SetServerIds(SendMailResult ids)
        {
            _serverObjectIds.Clear();
            // A null result or one with no MailIDs clears the main id and skips the task list
            // refresh. With MailIDs {10, 11} and ChangedMailIDs {12}, the list becomes [10, 11,
            // 12] and the main id becomes 10.
            if (ids == null || ids.MailIDs.Count == 0)
            {
                _serverObjectID = null;
            }
            else
            {
                _serverObjectIds.AddRange(ids.MailIDs);
                _serverObjectIds.AddRange(ids.ChangedMailIDs);
                _serverObjectID = _serverObjectIds.First();
                MakeParentTaskInstructionListRefresh();
            }
        }

        private void SetServerIds(SaveMailResult id)
        {
            // The main id is taken as is, and the task list is refreshed on every call of this
            // overload.
            _serverObjectID = id.MailID;
            _serverObjectIds.Clear();
            _serverObjectIds.AddRange(id.ChangedMailID);
            MakeParentTaskInstructionListRefresh();
        }

        /// <summary>
        /// Отправка поручения/отчета с указанием типа отправки [LAN-13937] Изменил реализацию нового оффлайна   
        /// </summary>
        /// <param name="saveState"></param>
        /// <param name="windowInfo"></param>
        private long SendInstruction(InstructionEditType saveState, IWindowInfo windowInfo)
        {
            SaveLocally();
            UpdateClientID();
            // The parent id is taken before the send, and the parent is marked for reload only
            // after the server ids have been stored on either path.
            var parentId = GetParentInstructionId(saveState);
            if (windowInfo == null)
            {
                SetServerIds(DataSource.SendInstruction(dsInstruction, saveState));
                MarkParentInstructionForReload(parentId);
                // The synchronous path returns the main server id, while the window path returns
                // the first entry of the id list.
                return _serverObjectID.Value;
            }

            SendMailResult id = null;
            Func<bool> method = null;
            using (var closed = new ManualResetEvent(false))
            {
                Exception error = null;
                Callback<SendMailResult> callback = (r, e, o) =>
                    {
                        id = r;
                        error = e;
                        closed.Set();
                    };
                DataSource.SendInstruction(dsInstruction, saveState, false, callback);
                if (method == null)
                    method = () =>
                        {
                            closed.WaitOne();
                            return true;
                        };

                BusinessLayerContextProvider.BusinessContext.Application.CallMethodAndShowWaitingForm(method, windowInfo, "msgWaitFormSendInstr");
                if (error != null)
                {
                    var validationError = error.TranslateCommonErrors();
                    if (validationError != null) throw validationError;
                    throw new BusinessLayerException(error.Message, error, log);
                }
            }

            SetServerIds(id);
            MarkParentInstructionForReload(parentId);
            return _serverObjectIds.FirstOrDefault();
        }

        private void UpdateInstruction(string OperTypeEditObject, NameValueCollection nameValueCollection)
        {
            // Only the local save runs before the server update. The client id is not updated and
            // no server ids or caches change.
            SaveLocally();

            // создаем операцию 
            DataSource.UpdateObject(UID, OperTypeEditObject, nameValueCollection);
        }
        private void UpdateInstruction(NameValueCollection members)
        {
            SaveLocally();

            // создаем операцию
            DataSource.UpdateInstruction(UID, members);
        }
        private void MarkParentInstructionForReload(long parentInstructionId)
        {
            // Any negative id means there is no parent.
            if (parentInstructionId < 0) return;

            // Only an instruction already loaded in the object manager and still Unchanged is
            // marked Changed; objects in any other state are left as they are.
            var parentInstruction = ObjectManagerInstance.FindBusinessObject(parentInstructionId,
                InstructionEntityName) as Instruction;
            if (parentInstruction != null && parentInstruction.State == ObjectState.Unchanged)
                parentInstruction.State = ObjectState.Changed;
        }

        private void MakeParentTaskInstructionListRefresh()
        {
            // A TASK value of 0, or a task not loaded in the object manager, means there is no
            // list to refresh.
            var taskId = Attributes.GetLong("TASK");
            if (taskId == 0L) return;
            var task = ObjectManager.Instance.FindBusinessObject(taskId, "TASK").Cast<TaskInfo>(true);
            if (task == null) return;
            var list = CommonUtils.Cast<IRuntimeObjectList>(task["INSTRUCTIONS"]);
            // Ids from GetRefreshIds are deduplicated before being turned into keys, so each
            // instruction is refreshed once.
            list.RefreshObjects(GetRefreshIds().Distinct().Select(id => new CompoundKey(id)).ToArray());
        }

        private long GetParentInstructionId(InstructionEditType editType)
        {
            // Only sending a report has a parent to reload, and it is read from ForwardingId set
            // in CreateRedirectedReport. A missing ForwardingId logs a warning and gives -1, like
            // every other edit type.
            switch (editType)
            {
                //отчёт является перенаправлением и по идее, у него заполнен parent_id, но не у всех - см. комментарий в CreateRedirectedReport
                //поэтому берем родительский объект, ид которого выставляется при создании отчета. (LAN-5518)
                case InstructionEditType.OPERATION_SEND_REPORT:
                    if (ForwardingId > 0)
                    {
                        return ForwardingId;
                    }
                    else
                    {
                        var message = string.Format("Не установлен идентификатор перенаправляемого поручения: ID={0}", ID);
                        log.Warn(message);
                        return -1;
                    }
            }
            return -1;
        }

        #region Methods and expression for list objects

        public static IObjectList GetAvailableTypesList(InstructionTypesAvailabilityMode mode)
        {
            var checkGroupForward = CheckMainRight(2626/*GroupForward*/);
            var checkInstrRight = CheckMainRight(2625/*InstructionType*/);
            var dictionaryName = "";
            // In GroupForwarding mode only the instruction-type right decides the list. In Default
            // mode both rights must be granted to get the rights-based list; otherwise the
            // active-types list is used.
            switch (mode)
            {
                case InstructionTypesAvailabilityMode.GroupForwarding:
                    if (!checkInstrRight)
                        dictionaryName = "INSTRUCTIONTYPEACTIVE";
                    else
                        dictionaryName = "SENDINSTRUCTIONTYPERIGHTS";
                    break;
                case InstructionTypesAvailabilityMode.Default:
                    if (!checkGroupForward || !checkInstrRight)
                        dictionaryName = "INSTRUCTIONTYPEACTIVE";
                    else
                        dictionaryName = "INSTRUCTIONTYPERIGHTS";
                    break;
            }
            return VocabulariesLists.Instance[dictionaryName];
        }

        public static Dictionary<string, DataRow[]> GetAvailableTypes(InstructionTypesAvailabilityMode mode, InstructionTypesGroup groups)
        {
            log.DebugFormat("GetAvailableTypes: вход, mode={0}, groups={1}"
                , mode, groups);
            var list = GetAvailableTypesList(mode);
            var result1 = list._GetContent();
            // An empty vocabulary gives null instead of an empty dictionary.
            if (result1.Rows.Count == 0)
            {
                log.Debug("GetAvailableTypes: выход, result=[null]");
                return null;
            }

            var resultDict = new Dictionary<string, DataRow[]>();

            // Each requested group adds one entry keyed by its filter expression and sorted by
            // Name: Task for rows with UseControl '+', Notice for '-'. Asking for both gives two
            // entries, and asking for neither gives an empty dictionary.
            if ((groups & InstructionTypesGroup.Task) > 0)
            {
                var instrCntrols = result1.Select("'+' = UseControl", "Name  ASC");
                resultDict.Add("'+' = UseControl", instrCntrols);
            }
            if ((groups & InstructionTypesGroup.Notice) > 0)
            {
                var instrNoCntrols = result1.Select("'-' = UseControl", "Name  ASC");
                resultDict.Add("'-' = UseControl", instrNoCntrols);
            }

            log.DebugFormat("GetAvailableTypes: выход, result={0}"
               , string.Join(",", resultDict.Keys));
            return resultDict;
        }

        #endregion

        #region IInstruction Members

        IReport IInstruction.CreateReport()
        {
            return CreateReport();
        }

        /// <summary>
        /// Метод использует 3 API ОТЧЕТ ИЗ ПОРУЧЕНИЯ>СОЗДАТЬ ПОРУЧЕНИЕ ИЗ ПОРУЧЕНИЯ>Принять
        /// </summary>
        /// <returns></returns>
        public bool Accept()
        {
            // Pending changes are applied before the report is taken.
            ApplyChanges();
            return TakeReport(null);
        }

        /// <summary>
        /// ПОРУЧЕНИЕ ИЗ ПОРУЧЕНИЯ>Повторить
        /// </summary>
        /// <returns></returns>
        public IProject<IInstruction> Repeat()
        {
            return CreateRepeatedInstruction();
        }

        /// <summary>
        /// ПОРУЧЕНИЕ ИЗ ПОРУЧЕНИЯ>Повторить всю цепочку
        /// </summary>
        /// <returns></returns>
        public IProject<IInstruction> RepeatChain()
        {
            return CreateRepeatedChain();
        }

        /// <summary>
        /// ПОРУЧЕНИЕ ИЗ ПОРУЧЕНИЯ>Перенаправить в качестве поручения
        /// </summary>
        /// <param name="instructionType"></param>
        /// <returns></returns>
        public IProject<IInstruction> RedirectAsInstruction(IIdentifiableBusinessObject instructionType)
        {
            // HasControl must be true for a redirect as instruction and false for a redirect as
            // notification. A wrong type raises ArgumentException with a localized message.
            if (!HasControl(instructionType))
            {
                var ex = new ArgumentException(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errRedirectAsInstruction"));
                log.Error("Неверный тип переданного параметра. Ожидалось поручение", ex);
                throw ex;
            }

            var btext = instructionType.Attributes["Name"].ToString();
            // The type's Name and UID are passed on with the stored redirect message text; the
            // flag selects whether the forwarded object has control.
            return CreateForwardedReportByTask(true, btext, instructionType.UID, redirectedMessageText);
        }

        /// <summary>
        /// ПОРУЧЕНИЕ ИЗ ПОРУЧЕНИЯ>Перенаправить в качестве уведомления
        /// </summary>
        /// <param name="instructionType"></param>
        /// <returns></returns>
        public IProject<INotification> RedirectAsNotification(IIdentifiableBusinessObject instructionType)
        {
            if (HasControl(instructionType))
            {
                var ex = new ArgumentException(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errRedirectAsNotification"));
                log.Error("Неверный тип переданного параметра. Ожидалось уведомление", ex);
                throw ex;
            }

            var btext = instructionType.Attributes["Name"].ToString();
            return CreateForwardedReportByTask(false, btext, instructionType.UID, redirectedMessageText);
        }

        /// <summary>
        /// Дата исполнения
        /// </summary>
        public DateTime ExecutionDate
        {
            // Returns ExecutionEnd, so the two values are the same.
            get { return ExecutionEnd; }
        }

        #endregion

        #region Реализация интерфейса  IViewableObject

        /// <summary>
        /// Результат выполнения
        /// </summary>
        public ReportResult Result
        {
            get { return sj; }
            set { sj = value; }
        }

        #endregion
    }
}
