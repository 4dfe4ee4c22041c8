/*
 * Checks a drafted instruction before it is sent and tidies its attachment and file data. Validate
 * runs a fixed chain of checks: send rights, receivers, the responsible executor, task dates,
 * repeated sends, empty groups and roles, the attached document, and finally ValidateFiles. It
 * stops at the first failing check and returns false. Several checks ask the user through
 * BusinessLayerContext or the optional ICustomDialog, and some fix the receiver list as a side
 * effect before returning false. The helpers below resolve object types through
 * BusinessObject.DataSource and cached vocabularies, and expose attribute-backed properties of the
 * instruction.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Repository;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Представляет документ - Поручение
    /// </summary>
    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>, INewArchitecture, ISyncLoadable, IInstruction, INotification, IReport, IMessage
    {
        /// <summary>
        /// Returns true only when every check passes, so the order of the blocks is the order in
        /// which the user sees problems. Checks that change data, such as removing receivers that
        /// are no longer current, still return false, so the caller has to validate again against
        /// the corrected list. When dialog is null, the checks that rely on it either reject
        /// silently or are skipped.
        /// </summary>
        private bool Validate(IEnumerable<string> emptyGroups, ICustomDialog dialog, IWindowInfo owner)
        {
            // The send-rights check applies only to users who hold main right 2625; users without
            // it skip the whole block. Such a user also needs the member right with the same code
            // and send rights for this instruction type, and failing either shows the same error
            // text.
            if (ObjectManager.Instance.CurrentUser.HasMainRight(2625L))
            {
                string errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errSendInstructionRights");

                if (ObjectManager.Instance.CurrentUser.HasMemberRight(2625L))
                {
                    // The instruction type ID is turned into an int because HasSendRightsForType
                    // takes the numeric form of the type.
                    var instrTypeId = InstructionTypeID.ConvertToInt();
                    if (!HasSendRightsForType(instrTypeId))
                    {
                        BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, errMessage));
                        log.WarnFormat("Недостаточно прав для отправки поручения. id={0}", UID);
                        return false;
                    }
                }
                else
                {
                    BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, errMessage));
                    log.WarnFormat("Недостаточно прав для отправки поручения. id={0}", UID);
                    return false;
                }
            }

            #region Checking Receivers List

            // An empty receiver list is rejected first, before the later checks read
            // ReceiverList.FirstReceiver.
            if (ReceiverList.Count == 0)
            {
                var errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "InstractionMsgErrorReciever");
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, errMessage));
                log.WarnFormat("Поручение невалидно: нет получателей. id={0}", UID);
                return false;
            }

            // Receivers that are no longer current are handled as a whole: No keeps the list and
            // cancels the send, while Yes removes them. Both answers return false, so a send after
            // the cleanup needs a new call.
            var nonActualReceivers = CheckNonActualReceivers();
            if (nonActualReceivers.Any())
            {
                var userChoise =
                    BusinessLayerContext.AskUserWithResult(
                        owner,
                        new OperationResult(MessageType.Question, TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnNonActualUsers"), OperationResult.MessageButtonsType.YesNo));
                if (userChoise == OperationResult.UserChoise.No)
                {
                    log.InfoFormat("Неактуальные получатели в адресатах сообщения: {0}. Пользователь отказался удалить.",
                                   nonActualReceivers.Select(x => x.ID).LogList(100));
                    return false;
                }
                RemoveNonActualReceivers(nonActualReceivers);
                return false;
            }
            // Each entry names an instruction, the attribute that points at a user who is no
            // longer current, that user's ID and the receiver key used when clearing the matching
            // name attribute.
            var nonActualUsersInfos = CheckNonActualUsers();
            if (nonActualUsersInfos.Any())
            {
                var userChoise =
                    BusinessLayerContext.AskUserWithResult(
                        owner,
                        new OperationResult(MessageType.Question, TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnNonActualUsers"), OperationResult.MessageButtonsType.YesNo));
                if (userChoise == OperationResult.UserChoise.No)
                {
                    log.InfoFormat("Неактуальные сотрудники в адресатах сообщения: {0}. Пользователь отказался удалить.",
                                 nonActualUsersInfos.Select(x => x.UserId).LogList(100));
                    return false;
                }
                foreach (var nonActualUsersInfo in nonActualUsersInfos)
                {
                    switch (nonActualUsersInfo.Attribute)
                    {
                        case "ReceiverID":
                            // The receiver ID and name are cleared only when the attribute still
                            // holds this user's ID. The receiver itself is removed from the list
                            // whether or not that is true.
                            if (nonActualUsersInfo.Instruction.Attributes.GetLong(nonActualUsersInfo.Attribute) == nonActualUsersInfo.UserId)
                            {
                                nonActualUsersInfo.Instruction.SetAttributeValue(nonActualUsersInfo.ReceiverId, "ReceiverName", null);
                                nonActualUsersInfo.Instruction.Attributes[nonActualUsersInfo.Attribute] = Guid.Empty;
                            }
                            // Removing the first receiver makes the next one first. If that next
                            // receiver had a personal instruction, it would now become the common
                            // one, so the user is asked whether its messages should be cancelled
                            // while its personal attributes are dropped.
                            var isReceiverBecomesCommon = false;
                            var firstRec = ReceiverList.GetReceiverById(nonActualUsersInfo.UserId.GetGuid());
                            if (firstRec != null)
                            {
                                isReceiverBecomesCommon = firstRec == ReceiverList.FirstReceiver;
                                ReceiverList.Remove(firstRec);
                                if (PersonalInstructions.ContainsKey(firstRec.ID))
                                    PersonalInstructions.Remove(firstRec.ID);
                            }
                            var nextFirstReceiver = ReceiverList.FirstReceiver;
                            if (isReceiverBecomesCommon && nextFirstReceiver != null && PersonalInstructions.ContainsKey(nextFirstReceiver.ID))
                            {
                                var cancelMessages = ResourceMessageBox.ShowQuestion(
                                    owner,
                                    string.Format(
                                        GetResourceText("MessagesGroup", "msgInstructionPersonalBecomeCommonAfterDelWithoutCancel"),
                                        nextFirstReceiver.Name, firstRec.Name),
                                    MessageBoxButtons.YesNo) == DialogResult.Yes;
                                PersonalInstructions.DelRecieverAttributes(nextFirstReceiver.ID, cancelMessages);
                            }
                            break;
                        // The initiator, report receiver and execution auditor cases only clear
                        // the name attribute and empty the ID. Attributes not listed in the switch
                        // are left untouched.
                        case "InitiatorID":
                            nonActualUsersInfo.Instruction.SetAttributeValue(nonActualUsersInfo.ReceiverId, "InitiatorName", null);
                            nonActualUsersInfo.Instruction.Attributes[nonActualUsersInfo.Attribute] = Guid.Empty;
                            break;
                        case "ReportReceiverID":
                            nonActualUsersInfo.Instruction.SetAttributeValue(nonActualUsersInfo.ReceiverId, "ReportReceiverName", null);
                            nonActualUsersInfo.Instruction.Attributes[nonActualUsersInfo.Attribute] = Guid.Empty;
                            break;
                        case "ExecAuditorID":
                            nonActualUsersInfo.Instruction.SetAttributeValue(nonActualUsersInfo.ReceiverId, "ExecAuditorName", null);
                            nonActualUsersInfo.Instruction.Attributes[nonActualUsersInfo.Attribute] = Guid.Empty;
                            break;
                    }
                }
                // After the user agrees to the cleanup the send still stops, so the edited
                // instruction can be checked again.
                return false;
            }
            // проверяем список получателей: не должно быть запрещенных получателей
            var invalidRecievers = ReceiversManager.ValidateReceivers(ReceiverList);
            // Denied receivers abort the send. The dialog gets a copy of the whole receiver list
            // as IRecieverInfo items together with the invalid ones; with no dialog the rejection
            // happens without any message.
            if (invalidRecievers.Count() > 0)
            {
                log.WarnFormat("Validate(): в списке получателей содержатся запрещенные получатели: {0}",
                               invalidRecievers.Aggregate("", (ac, d) => ac + d.Key + "; "));
                var recs = new List<IRecieverInfo>();
                foreach (var rec in ReceiverList)
                    recs.Add(rec);
                if (dialog != null)
                    dialog.ShowDialog(CustomDialogTypes.DialogType.DeniedReceiversExist, recs, invalidRecievers);
                return false;
            }

            #endregion

            // Проверим, что ответственный исполнитель это сотрудник
            var firstReceiverID = ReceiverList.FirstReceiver.ID;
            var id = firstReceiverID.ConvertToInt();
            // The executor has to be a real user only for tasks with the executive flag set and
            // without co-worker mode; a role or group in first place fails here.
            if (IsTask && IsExecutiveOn && !IsCoWorker && !IsUser(id))
            {
                var errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "InstractionMsgErrorRecieverNotUser");
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, errMessage));
                log.InfoFormat("Поручение невалидно: ответсвенный исполнитель - не сотрудник. id={0}", UID);
                return false;
            }
            // если это задание, то проверяем даты исполнения
            if (IsTask && !CheckTaskDates())
            {
                var errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "InstractionMsgErrorDateStart");
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult("InstractionMsgErrorDateStart", MessageType.Error, errMessage, OperationResult.MessageButtonsType.OK));
                log.InfoFormat("Поручение невалидно: дата окончания меньше даты отправки. Пользователь отменил операцию. id={0}", UID);
                return false;
            }

            // проверка, отправлялось ли такое поручение этим получателям
            var resentReceivers = CheckRepeatedRequisites();
            if (resentReceivers.Any())
            {
                log.DebugFormat("Найдены получатели для которых такое поручение уже отправлялось: {0}", resentReceivers.LogList(100));
                var repeatedReceivers = new List<SubjectInfo>();
                // When the list contains groups and an expanded list has been built, repeats are
                // matched against the expanded members, since the IDs found may belong to users
                // inside a group rather than to a listed receiver.
                var localReceiverList = (WithGroups() && _expandedRecieverList != null) ? _expandedRecieverList : ReceiverList;
                foreach (var rec in localReceiverList)
                {
                    var recInfo = rec as SubjectInfo;
                    if (resentReceivers.Contains(recInfo.ID))
                        repeatedReceivers.Add(recInfo);
                }
                // A single repeated receiver gets a yes/no question with that receiver's name.
                // Several go to the custom dialog. Without a dialog the send continues without
                // asking.
                if (repeatedReceivers.Count == 1)
                {
                    var postProccessText =
                        string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnInstructionAlreadyExists"),
                                      repeatedReceivers.First().Name);

                    var userChoise =
                        BusinessLayerContext.AskUserWithResult(
                            owner,
                            new OperationResult(MessageType.Question,
                                                postProccessText,
                                                OperationResult.MessageButtonsType.YesNo));
                    if (userChoise == OperationResult.UserChoise.No)
                    {
                        log.Info("Поручение c повторными реквизитами. Пользователь отказался повторно отправить сообщение.");
                        return false;
                    }
                }
                else if (dialog != null)
                {
                    var result = dialog.ShowDialog(CustomDialogTypes.DialogType.RepeatedInstructionsExist, repeatedReceivers);
                    if (result == DialogResult.No)
                    {
                        log.Info("Поручение c повторными реквизитами. Пользователь отказался повторно отправить сообщение.");
                        return false;
                    }
                }
            }

            // Если у задания дата окончания меньше текущей - спрашиваем разрешение на отправку
            if (IsTask)
            {
                // DateTime.MinValue means no execution date, so no warning is shown. Only calendar
                // dates are compared: an end date of yesterday 23:59 warns when checked today at
                // 00:01, but an end date of today at an earlier hour does not.
                var execdate = Attributes.GetDateTime("ExecutionDate");
                if (execdate != DateTime.MinValue && execdate.Date < DateTime.Now.Date)
                {
                    var userChoise =
                        BusinessLayerContext.AskUserWithResult(
                            owner,
                            new OperationResult("wrnExecDateLessThenCurrentDate", MessageType.Warning, "wrnExecDateLessThenCurrentDate", OperationResult.MessageButtonsType.YesNo));
                    if (userChoise == OperationResult.UserChoise.No)
                    {
                        log.Debug("Дата окончания задания меньше текущей даты. Пользователь отклонил отправку поручения.");
                        return false;
                    }
                }
            }

            // Если в списке есть пустые получательные группы, выдаем предупреждение
            if (emptyGroups != null && (emptyGroups.Any()))
            {
                var postProccessText = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errEmptySendingGroup"),
                                                     string.Join(", ", emptyGroups));
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, postProccessText));
                log.WarnFormat("Поручение {0} невалидно. {1}", UID, postProccessText);
                return false;
            }
            #region Checking Empty Roles

            // Roles are checked here, separately from sending groups. Each role receiver whose
            // group has no members adds its name to a ';'-joined list, for example "Role A;Role
            // B", and any entry rejects the send.
            var emptyRoles = new StringBuilder();
            foreach (SubjectInfo receiver in ReceiverList)
            {
                var info = receiver;
                // Receivers of any type other than "Role" are skipped in this loop, even group
                // types that IsGroupEmpty also knows about.
                if (info.Type != "Role") continue;
                var grID = info.ID.ConvertToInt();
                if (IsGroupEmpty(grID))
                {
                    if (emptyRoles.Length > 0)
                        emptyRoles.Append(';');
                    emptyRoles.Append(info.Name);
                }
            }

            if (emptyRoles.Length > 0)
            {
                var postProccessText = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "InstractionMsgErrorEmtyRole"), emptyRoles);
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, postProccessText));
                log.WarnFormat("Поручение {0} невалидно: есть роли без участников: {1}", UID, emptyRoles);
                return false;
            }

            #endregion

            // With an attached document, DocumentAccessValidator checks that the receivers may see
            // it. It gets the dialog and owner so it can ask the user itself.
            if (Attachment != null)
            {
                if (!new DocumentAccessValidator(Attachment, ReceiverList, dialog, owner).Validate())
                    return false;
            }

            // проверяем присоединенные файлы
            return ValidateFiles(dialog, owner);
        }

        /// <summary>
        /// Drops the attachment when its document no longer exists. It counts DOCUMENT objects
        /// whose ID equals Attachment.ID; a count of zero clears Attachment and calls RemoveFiles,
        /// so the instruction does not keep file links to a deleted document.
        /// </summary>
        private void CheckAttachedDocumentExists()
        {
            log.Debug("CheckAttachedDocumentExists, вход");
            if (Attachment == null)
            {
                log.Debug("Нет документа");
                log.Debug("CheckAttachedDocumentExists, выход");
                return;
            }
            var entity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity("DOCUMENT");
            var attr0 = entity.GetAttribute("ID");
            var constraint0 = new AttributeConstraint(ConstraintOperations.Equal, attr0, Attachment.ID, false, true);
            var result = BusinessObject.DataSource.GetObjectsCount("DOCUMENT", ConstraintSaver.ConstraintSave(constraint0)) != 0;
            if (!result)
            {
                log.Debug("Документ удален");
                Attachment = null;
                RemoveFiles();
            }
            log.Debug("CheckAttachedDocumentExists, выход");
        }

        /// <summary>
        /// Runs only when the first instructions row has an attached-document value. The first
        /// branch covers a non-report with a document ID other than 0 and no file rows, where the
        /// user may still agree to send without files. Otherwise it checks file access rights, file
        /// versions and, for repeated instructions, the file list. Every question can stop the
        /// send; reaching the end returns true.
        /// </summary>
        private bool ValidateFiles(ICustomDialog dialog, IWindowInfo owner)
        {
            if (!dsInstruction.Instructions[0].IsF_ATTACHEDDOCUMENTNull())
            {
                if (!IsReport && dsInstruction.Instructions[0].F_ATTACHEDDOCUMENT != 0 && dsInstruction.FILES.Count == 0)
                {
                    var errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnAttachedFilesListIsEmpty");
                    if (!BusinessLayerContext.AskUser(owner, new OperationResult("wrnAttachedFilesListIsEmpty", MessageType.Warning, errMessage, OperationResult.MessageButtonsType.YesNo)))
                    {
                        log.InfoFormat("Поручение невалидно: нет присоединенных файлов. Пользователь отказался отправлять. id={0}", UID);
                        return false;
                    }
                }
                else
                {
                    if (IsReport)
                    {
                        //проверка прав доступа к документам только у исполнителя
                        var filesValidation = CheckReportReceiverFileAccess();
                        if (filesValidation.Count > 0)
                        {
                            var templateResourceString = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnReportReceiverNoFileViewRights");

                            var warningTest =
                                string.Format(
                                    templateResourceString,
                                    Receiver.Attributes.GetString("Name"),
                                    string.Join(", ", filesValidation));
                            var result = BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Warning, warningTest, OperationResult.MessageButtonsType.OKCancel));

                            if (!result) return false;
                        }
                    }
                    else
                    {
                        // For an ordinary instruction, the rows of the returned table list the
                        // access gaps. A null table or an empty one means there is nothing to
                        // show.
                        var filesValidation = CheckReceiversFileAccess();
                        if (filesValidation != null && filesValidation.Rows.Count > 0)
                        {
                            if (dialog != null)
                            {
                                var result = dialog.ShowDialog(CustomDialogTypes.DialogType.NotAllReceversHaveAccessToFiles, filesValidation);
                                // Only an explicit Cancel stops the send; any other access choice
                                // in the dialog lets validation go on.
                                if (result.FileAccessType == CustomDialogTypes.FileAccessResultType.Cancel) return false;
                            }
                        }
                    }
                    if (IsChangesFiles)
                    {
                        // Three answers are handled for outdated file versions: Yes refreshes them
                        // through UpdateFileVersions, No sends the old versions, and Cancel
                        // aborts. Reports use a different message key.
                        var postProccessString = IsReport ? "wrnOldVersionsAttachedFilesReport" : "wrnOldVersionsAttachedFiles";
                        var userChoise = BusinessLayerContext.AskUserWithResult(owner,
                                                      new OperationResult(postProccessString,
                                                                          MessageType.Warning, postProccessString,
                                                                          OperationResult.MessageButtonsType.YesNoCancel));
                        if (userChoise == OperationResult.UserChoise.Cancel)
                        {
                            log.InfoFormat("Поручение невалидно: версии файлов не актуальны. Пользователь отказался отправлять. id={0}", UID);
                            return false;
                        }

                        if (userChoise == OperationResult.UserChoise.Yes)
                            UpdateFileVersions();
                    }

                    // The file-list question is asked only for repeated instructions or repeated
                    // chains whose attached file list has changed.
                    if ((IsRepeated || IsRepeatedChain)
                        && IsFileListChanged)
                    {
                        var userChoise =
                            BusinessLayerContext.AskUserWithResult(owner,
                                                      new OperationResult(
                                                          "wrnOldListAttachedFiles",
                                                          MessageType.Question,
                                                          "wrnOldListAttachedFiles",
                                                          OperationResult.MessageButtonsType.YesNo));
                        if (userChoise == OperationResult.UserChoise.No)
                        {
                            log.InfoFormat("Поручение невалидно: список файлов не актуальны. Пользователь отказался отправлять. id={0}", UID);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as one receiver is a user, department, organisation or partner
        /// sending group, whether public or private. Roles and "OrganizationGroup" do not count
        /// here, and an empty list returns false.
        /// </summary>
        private bool WithGroups()
        {
            foreach (var subjectInfo in ReceiverList)
            {
                switch (subjectInfo.Type)
                {
                    case "GroupUser":
                    case "PersonalGroupUser":
                    case "SendingGroupDepartment":
                    case "PrivateSendingGroupDepartment":
                    case "SendingGroupOrgPartner":
                    case "PrivateSendingGroupOrgPartner":
                    case "SendingGroupPartner":
                    case "PrivateSendingGroupPartner":
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Maps each receiver ID to its entry in the cached USERS vocabulary, in receiver-list
        /// order. Each lookup result is added as it stands.
        /// </summary>
        private IEnumerable<IBusinessObject> Recivers
        {
            get
            {
                var result = new List<IBusinessObject>();
                foreach (SubjectInfo item in ReceiverList)
                {
                    var bo = VocabulariesLists.Instance["USERS"][item.ID];
                    result.Add(bo);
                }

                return result;
            }
        }


        /// <summary>
        /// The getter always returns this instance. The setter stores the given instruction as the
        /// main one and, if its UID is not yet among the personal instructions, adds it there with
        /// Order 0 so it sorts first.
        /// </summary>
        private Instruction MainMessage
        {
            get { return this; }
            set
            {
                _mainInstruction = value;

                if (!PersonalInstructions.ContainsKey(value.UID))
                {
                    PersonalInstructions.Add(value.UID, value);
                    value.Order = 0;
                }
            }
        }

        #region HelperMetods

        /// <summary>
        /// The object type is resolved through the data source by numeric ID. IsUser and
        /// IsGroupEmpty branch on the returned type name.
        /// </summary>
        private string GetObjectTypeName(int objectId)
        {
            return BusinessObject.DataSource.GetObjectTypeName(objectId);
        }

        private bool IsUser(int id)
        {
            return (GetObjectTypeName(id) == "User");
        }


        /// <summary>
        /// Builds an equality constraint on the ParentID attribute of linkEntity for the given
        /// group, saves it to its string form and counts the matching rows. A count of zero means
        /// the group has no members.
        /// </summary>
        private bool IsGroupEmptyImpl(int groupId, string linkEntity)
        {
            var entity = GetEntity(linkEntity);

            var idAttribute = entity.GetAttribute("ParentID");
            var isParentZero = new AttributeConstraint(ConstraintOperations.Equal, idAttribute, groupId, true, false);

            string constraint = ConstraintSaver.ConstraintSave(isParentZero);
            int cnt = BusinessObject.DataSource.GetObjectsCount("ALLSENDINGUSERSGROUPUSERS", constraint);
            return cnt == 0;
        }
        /// <summary>
        /// Chooses the membership entity from the group's object type. Types not listed, including
        /// plain users, count as not empty, so they never block a send. Lookup errors are logged
        /// and rethrown.
        /// </summary>
        private bool IsGroupEmpty(int groupId)
        {
            try
            {
                switch (GetObjectTypeName(groupId))
                {
                    case "SendingGroupDepartment":
                    case "PrivateSendingGroupDepartment":
                        return IsGroupEmptyImpl(groupId, "SENDINGDEPSGROUPSDEP");
                    case "OrganizationGroup":
                    case "SendingGroupOrgPartner":
                    case "PrivateSendingGroupOrgPartner":
                        return IsGroupEmptyImpl(groupId, "SENDINGORGGROUPORGPRIVATE");
                    case "SendingGroupPartner":
                    case "PrivateSendingGroupPartner":
                        return IsGroupEmptyImpl(groupId, "SENDINGPARTNERGROUPPARTNERPRIVATE");
                    case "GroupUser":
                    case "PersonalGroupUser":
                    case "Role":
                        return IsGroupEmptyImpl(groupId, "ALLSENDINGUSERSGROUPUSERS");
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
                throw;
            }
        }

        #region обработка вложений

        /// <summary>
        /// Commits the pending changes of the underlying data so they become the new baseline for
        /// RejectChanges.
        /// </summary>
        private void AcceptChanges()
        {
            Data.AcceptChanges();
        }

        /// <summary>
        /// Rolls the data back to the last accepted state. Only the Changed state is reset to
        /// Unchanged; other states such as new or deleted are kept.
        /// </summary>
        private void RejectChanges()
        {
            Data.RejectChanges();
            if (State == ObjectState.Changed)
                State = ObjectState.Unchanged;
        }

        #endregion

        #endregion


        /// <summary>
        /// An instruction type uses control when its UseControl attribute equals the localised
        /// "textPlus" text from FormsGroup. A missing value means no control, and a null type
        /// throws ArgumentNullException.
        /// </summary>
        private bool HasControl(IBusinessObject instructionType)
        {
            if (instructionType == null)
            {
                log.Error("Instruction.HasControl - Передан Null объект");
                throw new ArgumentNullException("instructionType");
            }
            string useControl = instructionType.Attributes.GetString("UseControl");
            if (useControl == null)
                return false;
            return
               useControl == TalbeViaResourceManager.Instance.GetString("FormsGroup", "textPlus");
        }

        /// <summary>
        /// Looks the type up in the cached INSTRUCTIONTYPES vocabulary. On a miss it loads the
        /// whole vocabulary with all attributes and looks again, and a found type is made sure to
        /// hold all attributes. It returns null if the type still cannot be found.
        /// </summary>
        private IBusinessObject FindInstructionType()
        {
            var instructionTypes = VocabulariesLists.Instance["INSTRUCTIONTYPES"];
            IBusinessObject instructionType = instructionTypes[InstructionTypeID];
            if (instructionType == null)
            {
                instructionTypes.LoadGeneric(GroupAttributes.All);
                instructionType = instructionTypes[InstructionTypeID];
            }
            if (instructionType != null)
                instructionType.EnsureMode(GroupAttributes.All);
            return instructionType;
        }

        /// <summary>
        /// Устанавливает инициирующего поручения пользователя
        /// </summary>
        public void SetInitiator(long InitiatorID)
        {
            // The initiator is written to every instructions row and to the attribute, so the
            // table and the attribute view stay in step.
            foreach (InstructionDataSet.InstructionsRow r in tbInstruction.Rows)
            {
                r.F_INITIATOR = InitiatorID;
            }
            this.Attributes["InitiatorID"] = InitiatorID;
        }

        /// <summary>
        /// Комментарии
        /// </summary>
        public string Comment
        {
            get { return Attributes.GetString("Copies"); }
            // The comment is kept in the "Copies" attribute and cut to 1024 characters; a
            // 1500-character text keeps only its first 1024.
            set { if (value.Length > 1024) value = value.Substring(0, 1024); Attributes["Copies"] = value; }
        }

        /// <summary>
        /// Текст в поле "Тема"
        /// </summary>
        public string Subject
        {
            get { return Attributes.GetString("Subject"); }
            set { Attributes["Subject"] = value; }
        }

        /// <summary>
        /// Состояние отправленного документа
        /// </summary>
        public MailState MessageState
        {
            get
            {
                // The state is kept as a GUID; it is converted to a long and then cast to
                // MailState.
                return (MailState)(GuidHelper.ConvertToLong(Attributes.GetGuid("State")));
            }
        }

        public int DocumentCopyId
        {
            get
            {
                // The copy ID is kept in the "ObjectID" attribute as a GUID. The getter turns it
                // into an int, and the setter turns the int back into a GUID and writes it with
                // Guid.Empty as the receiver key.
                return Attributes.GetGuid("ObjectID").ConvertToInt();
            }
            set
            {
                var val = GuidHelper.GetGuid(value);
                SetAttributeValue(Guid.Empty, "ObjectID", val);
            }
        }

		public DateTime DeliveryDate
		{
			get
			{
				// Returns DateTime.MinValue-style values as stored; no conversion is applied to
				// the DeliveryDate attribute.
				return Attributes.GetDateTime("DeliveryDate");
			}
		}

        #region IMessage

        /// <summary>
        /// Отправляет поручение.
        /// </summary>
        /// <returns>Результат работы операции.</returns>
        public IOperationResult Send()
        {
            // Delegates to the overload with a null argument, so this IMessage entry point sends
            // with that overload's defaults.
            return Send(null);
        }

        #endregion
    }
}
