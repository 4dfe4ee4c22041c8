/*
 * Works out which operations the current user may perform on an instruction or report and answers
 * related permission questions for the instruction card. It also keeps the send-type flags and the
 * instruction's content in sync. Role checks compare user IDs with
 * VersionedVocabularyEntry.CompareByIDWithVersions under "USER", and widen to replacers only when
 * _checkReplacmentMailRights is set. Send-type properties rebuild a SendTypeBuilder from
 * SendTypeId on every access, and changes persist only through SetSendType. The relation ID and
 * the replacer ID set are kept in the shared ObjectManager.Instance.InstructionCache.
 * MainInstructionDataFixing must run before MainInstructionDataRestore, because the restore merges
 * back the snapshot the fixing step takes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Extensions;
using TalbeVia.BusinessObjects.Types;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.Extensions;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Extensions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects
{
    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>
    {
        /// <summary>
        /// Builds the set of operations offered to the current user from the user's roles, the
        /// report flag, the control flag and MessageState; each rule below adds at most one type.
        /// </summary>
        public List<InstructionType> GetInstructionTypesList()
        {
            // A HashSet keeps each type once even when two rules grant it, as both Archive rules
            // and both uses of archiveNotificationAfterSend can. Its enumeration order is
            // unspecified, so callers should not rely on the order of the returned list.
            var instuctionTypes = new HashSet<InstructionType>();

            // Every role property is read once into a local because several of them build checkers
            // or run versioned ID comparisons, and each is tested many times below.
            bool currentUserIsReceiver = CurrentUserIsReceiver;
            bool isReport = IsReport;
            bool useControl = Attributes.GetString("UseControl") == "+";
            bool isCurrentUserReportReceiver = IsCurrentUserReportReceiver;
            var state = MessageState;
            // In work and assigned to this user: the WorkerID attribute must equal the current
            // user's ID exactly, with no versioned comparison.
            var isInWorkAndUserCorrect = IsInWork && Attributes.GetLong("WorkerID") == ObjectManager.Instance.CurrentUser.UserID;
            var currentUserIsCreator = CurrentUserIsCreator;
            var currentUserIsInitiator = CurrentUserIsInitiator;
            var currentUserIsExecAduitor = CurentUserIsExecAuditor;
            // True only when the ArchiveNotificationAfterSend option is "+", the instruction is
            // not a report, UseControl is off and the state is Done. Example: option "+", not a
            // report, no control, state Done gives true; any report gives false.
            var archiveNotificationAfterSend =
                Options.GetValue("ArchiveNotificationAfterSend") == "+" //Архивировать уведомления после полного выполнения
                    && !isReport
                    && !useControl
                    && state == MailState.Done;


            // A receiver may archive a Done item, and may also archive a report that is still
            // InProgress; a non-report that is InProgress does not qualify here.
            if (currentUserIsReceiver && ((state == MailState.Done) || (state == MailState.InProgress && isReport)))
                instuctionTypes.Add(InstructionType.Archive);
            // The second Archive route does not require the user to be a receiver: a Confirmed
            // non-report the user has taken in work also qualifies.
            if (state == MailState.Confirmed && !isReport && isInWorkAndUserCorrect)
                instuctionTypes.Add(InstructionType.Archive);


            // The outer parentheses make receiver status required for both branches: non-reports
            // in five states (including InProgress and ConfirmingCleanup), or reports in
            // Completed, Rejected or Executed only.
            if (currentUserIsReceiver && (new[] { MailState.InProgress, MailState.Completed, MailState.Rejected, MailState.Executed, MailState.ConfirmingCleanup }.Contains(state) && !isReport || new[] { MailState.Completed, MailState.Rejected, MailState.Executed }.Contains(state) && isReport))
                instuctionTypes.Add(InstructionType.ResolutionInstructor);
            // Printing is for the creator only: a non-report in Confirmed, InProgress or Done, or
            // a report that is InProgress.
            if ((currentUserIsCreator) && (((!isReport) && (new[] { MailState.Confirmed, MailState.InProgress, MailState.Done }.Contains(state))) ||
                ((isReport) && (state == MailState.InProgress))))
                instuctionTypes.Add(InstructionType.InstructionPrint);
            // The archive option grants DeleteCommand only inside this creator-or-initiator
            // condition, unlike the DeleteDraftResolutionSheet rule further down.
            if ((currentUserIsCreator || currentUserIsInitiator)
                && ((!isReport && (new[] { MailState.Completed, MailState.Rejected, MailState.Executed, MailState.ConfirmingCleanup }.Contains(state))) ||
                    isReport && (new[] { MailState.Completed, MailState.Rejected, MailState.Executed }.Contains(state)) ||
                    archiveNotificationAfterSend))
                instuctionTypes.Add(InstructionType.DeleteCommand);
            // Example: a report in Confirmed gives Edit to any user; a Draft gives Edit only to
            // the creator or the initiator.
            if ((((currentUserIsCreator || currentUserIsInitiator) && (state == MailState.Draft))
                 || (isReport && (state == MailState.Confirmed))))
                instuctionTypes.Add(InstructionType.Edit);
            // Resolution rules for the report receiver need UseControl "+" on a non-report.
            // Confirmed, InProgress or Done allow assigning; Completed, Rejected or Executed allow
            // confirming cleanup.
            if ((isCurrentUserReportReceiver) && (useControl && !isReport) && (new[] { MailState.Confirmed, MailState.InProgress, MailState.Done }.Contains(state)))
                instuctionTypes.Add(InstructionType.AssignResolution);
            if ((isCurrentUserReportReceiver) && (useControl && !isReport) && (new[] { MailState.Completed, MailState.Rejected, MailState.Executed }.Contains(state)))
                instuctionTypes.Add(InstructionType.ConfirmCleanup);
            // Execution-auditor rules also apply to non-reports only and split the states the same
            // way as the report-receiver rules, with ConfirmingCleanup added to the cleanup group.
            if ((currentUserIsExecAduitor) && (!isReport) && (new[] { MailState.Confirmed, MailState.InProgress, MailState.Done }.Contains(state)))
                instuctionTypes.Add(InstructionType.AssignFinalResolution);
            if ((currentUserIsExecAduitor) && (!isReport) && (new[] { MailState.Completed, MailState.Rejected, MailState.Executed, MailState.ConfirmingCleanup }.Contains(state)))
                instuctionTypes.Add(InstructionType.CleanupAndRejectFinalResolution);
            if (currentUserIsInitiator && !isReport && (new[] { MailState.Confirmed, MailState.InProgress, MailState.Done }.Contains(state)))
                instuctionTypes.Add(InstructionType.RevisionResolutionSheet);
            // Here archiveNotificationAfterSend stands outside the initiator test, so once it is
            // true this type is added for any user.
            if ((currentUserIsInitiator && !isReport && (new[] { MailState.Completed, MailState.Rejected, MailState.Executed, MailState.ConfirmingCleanup }.Contains(state))) || archiveNotificationAfterSend)
                instuctionTypes.Add(InstructionType.DeleteDraftResolutionSheet);

            return instuctionTypes.ToList();
        }

        /// <summary>
        /// True for every send type except AllForReading.
        /// </summary>
        public bool IsResponsible
        {
            get
            {
                MailSendingTypes sendType = new SendTypeBuilder(SendTypeId).SendType;
                return sendType != MailSendingTypes.AllForReading;
            }
        }

        public bool HasResponsibleExecutor
        {
            get
            {
                SendTypeBuilder sBuilder = new SendTypeBuilder(SendTypeId);
                return sBuilder.HasResponsibleExecutive;
            }
            set
            {
                // The builder is rebuilt from the stored SendTypeId, so nothing changes until
                // SetSendType writes it back.
                SendTypeBuilder sBuilder = new SendTypeBuilder(SendTypeId);
                // Turning the responsible executive off also clears reporting to that executive,
                // so the flags never end up reporting to a missing executive.
                if (!value)
                {
                    sBuilder.ReportToResposibleExecutive = false;
                }

                sBuilder.HasResponsibleExecutive = value;

                SetSendType(sBuilder);
            }
        }

        public bool IsReportsToResponsExec
        {
            get
            {
                return new SendTypeBuilder(SendTypeId).ReportToResposibleExecutive;
            }
        }

        public bool IsCoWorker
        {
            get
            {
                // Compared with string.Equals, which is case-sensitive and ordinal, so only the
                // exact value "CoExecutor" marks a co-worker.
                string recieverInRoute = Attributes.GetString("RespReceiver");
                return recieverInRoute.Equals("CoExecutor");
            }
        }

        public Guid InstructionTypeID
        {
            get
            {
                return Attributes.GetGuid("InstructionTypeID");
            }
        }

        public string InstructionTypeName
        {
            get
            {
                // Gives an empty string when no instruction type is found, otherwise the type's
                // Name attribute converted to string.
                IBusinessObject instructionType = FindInstructionType();
                return instructionType == null
                           ? string.Empty
                           : CommonUtils.ConvertTo<string>(instructionType.Attributes["Name"]);
            }
        }

        /// <summary>
        /// Признак того что поручение создано путем редактирования (параметр в таблице INSTRUCTION EDITED)
        /// </summary>
        public bool IsEdited
        {
            get { return edited; }
            set { edited = value; }
        }

        public bool IsRepeated
        {
            get { return rz; }
            set { rz = value; }
        }

        /// <summary>
        /// Признак того что поручение создано путем редактирования составного поручения
        /// </summary>
        public bool IsRepeatedChain
        {
            get { return sa; }
            set { sa = value; }
        }

        /// <summary>Тип связки документа к поручению </summary>
        public DocumentBindingMode DocumentBinding
        {
            get { return sc; }
            set { sc = value; }

        }

        /// <summary>
        /// Признак того что поручение создано путем замены
        /// </summary>
        public bool IsReplaced
        {
            get { return replaced; }
            set { replaced = value; }
        }

        /// <summary>
        /// Признак того что поручение создано путем пересылки
        /// </summary>
        public bool IsForward
        {
            // Zero means no source instruction; any other value is the ID the instruction was
            // forwarded from.
            get { return forward != 0L; }
        }

        /// <summary>
        /// ID поручения из которого сделали пересылку
        /// </summary>
        public long ForwardingId
        {
            get { return forward; }
            // Setting this always empties ReceiverList first, even when the same ID is assigned
            // again.
            set { ReceiverList.Clear(); forward = value; }
        }

        /// <summary>
        /// Признак игнорирования значений по умолчанию при заполнении карточки на сервере
        /// </summary>
        public bool IgnoreDefaultValues
        {
            get { return sd; }
            set { sd = value; }
        }

        public bool AgreementList
        {
            get { return sf; }
            set { sf = value; }
        }

        public bool Copied
        {
            get { return sg; }
            set { sg = value; }
        }

        public bool IsCoExec
        {
            get { return sh; }
            set { sh = value; }
        }

        /// <summary>
        /// Признак того что поручение назначено пользователю
        /// </summary>
        public bool IsCurrentUserOrReplacerObviousReceiver
        {
            get
            {
                // An instruction with no receiver is never assigned to anyone, replacers included.
                if (Receiver == null)
                    return false;

                // An exact ID match returns before the versioned comparison runs.
                if (Receiver.ID == BusinessObject.CurrentUserInstance.UserID)
                    return true;

                if (VersionedVocabularyEntry.CompareByIDWithVersions(
                                                            Receiver.ID,
                                                            BusinessObject.CurrentUserInstance.UserID,
                                                            "USER"))
                    return true;

                // Replacers are considered only when _checkReplacmentMailRights is set; otherwise
                // the checks above decide.
                if (!_checkReplacmentMailRights)
                    return false;

                // Each replacer ID from the cached set is compared with the receiver in the same
                // versioned way as the current user.
                var replacerIds = GetActualReplacerIds(ObjectManager.Instance.InstructionCache);
                foreach (var id in replacerIds)
                {
                    if ((VersionedVocabularyEntry.CompareByIDWithVersions(
                                                            Receiver.ID,
                                                            id,
                                                            "USER")))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Поручение принадлежит текущему пользователю(получатель)
        /// </summary>
        public bool CurrentUserIsReceiver
        {
            get
            {
                
                    // Delegates to the static check with this instance's AttributeRow, so the
                    // static form can also be used on a bare row.
                    return CheckIsCurrentUserReceiver(AttributeRow);
                
            }
        }

        public static bool CheckIsCurrentUserReceiver(DataRow instructionRow)
        {
            var instructionCache = ObjectManager.Instance.InstructionCache;

            // A new checker is built on each call from the current session context, the row and
            // the shared instruction cache.
            var checker = new Instructions.InstructionReceiverCheckerClient(SessionContext.CurrentContext, instructionRow,instructionCache);

            return checker.IsUserReceiver(ObjectManager.Instance.CurrentUser.UserID);
        }

        public bool CurrentUserOrReplacerIsReceiver
        {
            get
            {
                return CheckIsCurrentUserOrReplacerReceiver(AttributeRow);
            }
        }

        public static bool CheckIsCurrentUserOrReplacerReceiver(DataRow instructionRow)
        {
            // The current user is checked first. Replacers are tried only when that fails and
            // _checkReplacmentMailRights is set.
            if (CheckIsCurrentUserReceiver(instructionRow))
                return true;

            if (!_checkReplacmentMailRights)
                return false;
            var replacerIds = GetActualReplacerIds(ObjectManager.Instance.InstructionCache);

            // A single checker is reused for every replacer ID instead of being rebuilt in the
            // loop.
            var checker = new Instructions.InstructionReceiverCheckerClient(SessionContext.CurrentContext, instructionRow, ObjectManager.Instance.InstructionCache);

            foreach (var id in replacerIds)
            {
                if (checker.IsUserReceiver(id))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the IDs of users the current user is an assistant for, taken from
        /// ObjectManager.Instance.Replacers. The set is computed on the first call and stored in
        /// the cache. Later calls return the stored set, so an empty result is reused too, as long
        /// as the cache holds it.
        /// </summary>
        private static IEnumerable<long> GetActualReplacerIds(TalbeVia.BusinessObjects.Interfaces.IInstructionCache cache)
        {
            var actual = cache.ActualReceivers;
            if (actual != null)
                return actual;

            var result = ObjectManager.Instance.Replacers.Select(v => v.Value.UserId)
                                      .Where(x => BusinessObject.CurrentUserInstance.IsAssistantFor(x));
            // The HashSet drops a user ID that appears in several replacer entries.
            actual = new HashSet<long>(result);
            cache.ActualReceivers = actual;

            return actual;
        }

        /// <summary>
        /// Текущий пользователь является получателем отчета (только для отчетов)
        /// </summary>
        public bool IsCurrentUserReportReceiver
        {
            get
            {
                var result = false;

                // Without a report receiver the answer is false. Otherwise the receiver's ID
                // attribute is compared with the current user by version.
                if (ReportReceiver != null)
                {
                    var reportReceiverId = ReportReceiver.Attributes.GetLong("ID");
                    result = VersionedVocabularyEntry.CompareByIDWithVersions(reportReceiverId, ObjectManager.Instance.CurrentUser.UserID, "USER");
                }

                return result;
            }
        }

        public bool IsSentToInitiator
        {
            get
            {
                // A plain equality of IDs, with no versioned comparison, unlike the role checks
                // above.
                return InitiatorID == ReceiverID;
            }
        }

        /// <summary>
        /// Связанное 
        /// </summary>
        public Instruction RelationObject
        {
            get
            {
                // Loads the relation lazily. A null cache entry means unknown, so the object loads
                // the relation itself. Zero means no relation is known, and the property keeps
                // returning null without loading. Any other ID is fetched through ObjectManager
                // and cast to Instruction. Example: cache holds 0 → null; cache holds 42 → object
                // 42.
                if (_relationObject == null)
                {
                    long? relationId = ObjectManager.Instance.InstructionCache.GetRelationId(ID);

                    if (!relationId.HasValue)
                    {
                        LoadRelationObject();
                    }
                    else if (relationId != 0)
                    {
                        _relationObject = CommonTools.Cast<Instruction>(ObjectManager.Instance.GetBusinessObject(relationId.Value, InstructionEntityName), true);
                    }
                }

                return _relationObject;
            }
            set
            {
                // Direct assignment is logged and then written to the shared cache, so later reads
                // for this ID skip the lookup.
                log.DebugFormat("RelationObject. set directly={0}", value);
                _relationObject = value;
                UpdateRelationCache();
            }
        }

        private void UpdateRelationCache()
        {
            // A null relation is stored as 0, which the getter reads as no relation.
            var relationId = _relationObject == null ? 0 : _relationObject.ID;
            ObjectManager.Instance.InstructionCache.SetRelationId(ID, relationId);
        }

        public bool isNewReport
        {
            // Plain flag with no logic of its own.
            get { return newReport; }   // Для функции печати без предварительного отображения
            set { newReport = value; }
        }

        public bool IsTakeInWorkEnabled
        {
            get
            {
                // Only the first receiver is examined; with none, taking in work is never enabled.
                var recipientInfo = ReceiverList.FirstReceiver;

                if (recipientInfo == null)
                {
                    return false;
                }

                // Requires an active task. The first receiver must be the current user by version,
                // or be a Role or a Department, which are allowed for any user.
                return IsTask && IsActive
                       && ((VersionedVocabularyEntry.CompareByIDWithVersions(ObjectManager.Instance.CurrentUser.UserID, recipientInfo.LongID, "USER") || recipientInfo.Type.Equals("Role"))
                        || recipientInfo.Type.Equals("Department"));
            }
        }

        public bool IsRecieverRoleOrDepartment
        {
            get
            {
                var recipientInfo = ReceiverList.FirstReceiver;

                if (recipientInfo == null)
                {
                    return false;
                }

                // Same task and active test as above, but true only for Role or Department
                // receivers, whoever the user is.
                return IsTask && IsActive && (recipientInfo.Type.Equals("Role") || recipientInfo.Type.Equals("Department"));
            }
        }

        /// <summary>
        /// Доступность редактирования параметров поручения
        /// Доступно для:
        /// - автора
        /// - инициатора
        /// - получателя отчета
        /// </summary>
        public bool IsEditRightEnabled
        {
            get
            {
                var userid = ObjectManager.Instance.CurrentUser.UserID;

                // Edit rights come from the user's own role, from the replaced flag, or from a
                // replacer's role, checked in that order.
                return CheckEditRightEnabled(userid) || IsReplaced || IsReplacerEditRightEnabled;
            }
        }

        private bool IsReplacerEditRightEnabled
        {
            get
            {
                // Without replacement rights, replacers never grant edit access.
                if (!_checkReplacmentMailRights)
                    return false;

                // Reads ObjectManager.Instance.Replacers directly rather than the cached replacer
                // set, and stops at the first replaced user who holds edit rights.
                var enabled = ObjectManager.Instance.Replacers
                                           .Select(v => v.Value.UserId)
                                           .Where(user => ObjectManager.Instance.CurrentUser.IsAssistantFor(user))
                                           .Any(user => CheckEditRightEnabled(user));

                return enabled;
            }
        }

        private bool CheckEditRightEnabled(long userid)
        {
            // A user may edit when matching, by version, the creator, the initiator or the report
            // receiver.
            return VersionedVocabularyEntry.CompareByIDWithVersions(userid, LCreatorID, "USER")
                   || VersionedVocabularyEntry.CompareByIDWithVersions(userid, LInitiatorID, "USER")
                   || VersionedVocabularyEntry.CompareByIDWithVersions(userid, LReportReceiverID, "USER");
        }

        /// <summary>
        /// Доступность создания повторного поручения: $PermissionToCreateRepeatedTask
        /// </summary>
        public bool IsRepeatAvailable
        {
            get
            {
                // Relies on the related instruction's edit rights, so reading this may load the
                // relation through RelationObject.
                return IsReport && IsDone && RelationObject.IsEditRightEnabled;
            }
        }

        /// <summary>
        /// true - если текущий пользователь инициатор документа
        /// </summary>
        public bool CurrentUserIsInitiator
        {
            get
            {
                // Reads InitiatorID from the attributes rather than the typed initiator property,
                // and compares it by version with the current user.
                var initiatorId = Attributes.GetLong("InitiatorID");
                return VersionedVocabularyEntry.CompareByIDWithVersions(ObjectManager.Instance.CurrentUser.UserID, initiatorId, "USER");
            }
        }

        public bool CurrentUserOrReplacerIsInitiator
        {
            get
            {
                var initiatorId = Attributes.GetLong("InitiatorID");
                // The current user is checked by version; for the assistant case IsAssistantFor
                // decides on the initiator's ID.
                if (VersionedVocabularyEntry.CompareByIDWithVersions(ObjectManager.Instance.CurrentUser.UserID, initiatorId, "USER"))
                    return true;

                return SessionContext.CurrentContext.ObjectManager.CurrentUser.IsAssistantFor(initiatorId);
            }
        }

        public bool CurrentUserIsCreator
        {
            get
            {
                // Same pattern for the creator: a versioned match or, in the replacer variant
                // below, the assistant relation.
                var creatorId = Attributes.GetLong("CreatorID");
                return VersionedVocabularyEntry.CompareByIDWithVersions(ObjectManager.Instance.CurrentUser.UserID, creatorId, "USER");
            }
        }

        public bool CurrentUserOrReplacerIsCreator
        {
            get
            {
                var creatorId = Attributes.GetLong("CreatorID");
                if (VersionedVocabularyEntry.CompareByIDWithVersions(ObjectManager.Instance.CurrentUser.UserID, creatorId, "USER"))
                    return true;

                return ObjectManager.Instance.CurrentUser.IsAssistantFor(creatorId);
            }
        }

        /// <summary>
        /// Признак Поручение согласование: Связка по очереди?"
        /// </summary>
        public bool IsChain
        {
            get
            {
                // A chain is any send type that InstructionConstants.IsFan does not report as a
                // fan.
                return !InstructionConstants.IsFan(SendType);
            }
            set
            {
                SendTypeBuilder sBuilder = new SendTypeBuilder(SendTypeId);

                sBuilder.IsChain = value;

                // Switching the chain off also drops the responsible executive before the builder
                // is written back.
                if (!value)
                    sBuilder.HasResponsibleExecutive = false;

                SetSendType(sBuilder);
            }
        }


        /// <summary>
        /// Признак того что нужно менять представление ведомости рассылки на представление ведомости ознакомления
        /// Признак установлен в случае если в ведомости рассылки один из элементов назначен на ознакомление
        /// </summary>
        public bool IsExecSelected
        {
            // True for the two executive send types unless the route marks this receiver as a
            // co-executor.
            get { return (SendType == MailSendingTypes.ToExecutivesForControl || SendType == MailSendingTypes.ToExecutives) && !IsCoWorker; }
        }

        /// <summary>
        /// Содержимое документа.
        /// </summary>
        public DataSet InstructionData
        {
            get
            {
                return Data;
            }
            // The setter merges only the CHILDSHEAFS, PARENTSHEAFS and FILES tables into Data; the
            // instruction's own table is left untouched.
            private set
            {
                MergeChild("CHILDSHEAFS", value);
                MergeChild("PARENTSHEAFS", value);
                MergeChild("FILES", value);
            }
        }

        /// <summary>
        /// Copies one named table from source into Data, either merging into the existing table or
        /// adding a copy, and does nothing when source lacks it.
        /// </summary>
        private void MergeChild(string childName, DataSet source)
        {
            if (Data.Tables[childName] == null)
            {
                if (source.Tables[childName] != null)
                {
                    // Clone copies only the schema, and the rows are merged in. The copy is needed
                    // because a DataTable can belong to only one DataSet, and Tables.Add rejects a
                    // table that already has one.
                    DataTable table = source.Tables[childName].Clone();
                    table.Merge(source.Tables[childName]);
                    Data.Tables.Add(table);
                }
            }
            else if (source.Tables[childName] != null)
                Data.Tables[childName].Merge(source.Tables[childName]);
        }

        /// <summary>
        /// Фиксация контента документа при открытии карточки документа.
        /// </summary>
        public void MainInstructionDataFixing()
        {
            // The previous snapshot is cleared and disposed before a fresh one is made, so only
            // the latest fixing is kept.
            oldInstructionData.Clear();
            oldInstructionData.Dispose();
            oldInstructionData = new DataSet();
            // preserveChanges false copies current values. AcceptChanges then marks every snapshot
            // row Unchanged, so the snapshot acts as a clean baseline.
            oldInstructionData.Merge(InstructionData, false);
            
            oldInstructionData.AcceptChanges();
        }

        /// <summary>
        /// Откат контента документа, для отмены изменений.
        /// </summary>
        public void MainInstructionDataRestore()
        {
            // Only the main entity table is rolled back. Merging with preserveChanges false lets
            // snapshot values overwrite the current ones, and the snapshot is then discarded, so
            // each restore needs a fresh fixing first.
            InstructionData.Tables[InstructionEntityName].Merge(oldInstructionData.Tables[InstructionEntityName], false);
            
            oldInstructionData.Clear();
            oldInstructionData.Dispose();
            oldInstructionData = new DataSet();
        }

        public void InstructionDataCopyFrom(Instruction instruction)
        {
            // Goes through the private setter, so only the three child tables of the other
            // instruction are merged in.
            InstructionData = instruction.InstructionData;
        }

        /// <summary>
        /// Тип страницы поручения, нужно для различения типа дополнительного поля ( "Дополнительное поле поручения"("INSTRUCTION") или "Дополнительное поле резолюционного листа"("INSTRUCTIONSHEET") )
        /// </summary>
        public InstructionConstants.MailPageType InstructionPageType
        {
            get { return instructionPageType; }
            set { instructionPageType = value; }
        }

        public bool IsChangedInstructionData
        {
            get
            {
                // True as soon as any personal instruction is New or Changed; with no personal
                // instructions the result is false.
                foreach (KeyValuePair<System.Guid, Instruction> personalInstructionData in PersonalInstructions)
                {
                    switch (personalInstructionData.Value.State)
                    {
                        case ObjectState.New:
                        case ObjectState.Changed:
                            return true;
                        default:
                            continue;
                    }
                }
                return false;
            }
        }

        public bool AreReceiversDefined
        {
            // At least one entry in ReceiverList counts as defined.
            get { return ReceiverList.Count > 0; }
        }

        public bool IsExecutiveOn
        {
            get
            {
                // Notifications never have executives, whatever their send type.
                if (IsNotification)
                {
                    return false;
                }

                switch (SendType)
                {
                    case MailSendingTypes.ToExecutives:
                    case MailSendingTypes.ToExecutivesForControl:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// These operation type codes identify creating, editing and deleting this kind of object.
        /// </summary>
        public override string OperTypeNewObject
        {
            get { return "NEWMESSAGE"; }
        }

        public override string OperTypeEditObject
        {
            get { return "EDITMESSAGE"; }
        }

        public override string OperTypeDeleteObject
        {
            get { return "DELMESSAGE"; }
        }

        public Size InstructionFormSize
        {
            get
            {
                return instructionFormSize;
            }
            set
            {
                instructionFormSize = value;
            }
        }

        public Point InstructionFormLocation
        {
            get
            {
                return instructionFormLocation;
            }
            set
            {
                instructionFormLocation = value;
            }
        }

        /// <summary>
        /// Признак того, что поручение было создано недавно, и ему был присвоен новый ID
        /// </summary>
        public bool IsNewInstruction
        {
            // Decided from UID alone by GuidHelper.IsNewObjectID.
            get { return GuidHelper.IsNewObjectID(UID); }
        }

        /// <summary>
        /// Можно ли текущему пользователю создавать отчеты
        /// </summary>
        public bool IsPossibilityCreateReport
        {
            get
            {
                var user = ObjectManager.Instance.CurrentUser;
                // Looks up the current user's row in the USERS vocabulary. Report creation is
                // refused only when its Automated column is "+".
                var users = VocabulariesLists.Instance["USERS"]._GetContent();
                var user1Row = users.Rows.FindEx(user.UserID);
                return (user1Row["Automated"].ToString() != "+");
            }
        }

        public long[] GetRefreshIds()
        {
            // With no server ID, no relation and no pending server IDs, only this object's own ID
            // needs refreshing. Reading RelationObject here may already trigger loading the
            // relation.
            if (!_serverObjectID.HasValue && RelationObject == null && _serverObjectIds.Count == 0)
                return new[] { ID };

            // Collects pending server IDs, this ID, this object's server ID, and the related
            // instruction's ID and server ID. The list is not deduplicated.
            var ids = new List<long>(_serverObjectIds.Count + 10);
            ids.AddRange(_serverObjectIds);
            ids.Add(ID);
            if (ServerObjectID.HasValue)
                ids.Add(ServerObjectID.Value);

            if (RelationObject != null)
            {
                ids.Add(RelationObject.ID);
                if (RelationObject.ServerObjectID.HasValue)
                    ids.Add(RelationObject.ServerObjectID.Value);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Используется для корректного обновления (при редактировании)
        /// </summary>
        public long? ServerObjectID
        {
            get
            {
                return _serverObjectID;
            }
        }

        #region Task

        public IROList<IReceiverInfo> ReceiversInfo
        {
            get { return ReceiverList.ReceiversInfo; }
        }


        public IRuntimeTask Task
        {
            get
            {
                // The TASK reference is cast down to IRuntimeTask.
                return CommonTools.CastDown<IRuntimeTask, IIdentifiableBusinessObject>(GetReference("TASK"), true);
            }
            set
            {
                SetReference("TASK", value);
                // Every personal instruction gets the same TASK reference, so none of them keeps
                // an old task.
                foreach (var personalInstructionData in PersonalInstructions)
                {
                    personalInstructionData.Value.SetReference("TASK", value);
                }
            }
        }

        #endregion
    }
}
