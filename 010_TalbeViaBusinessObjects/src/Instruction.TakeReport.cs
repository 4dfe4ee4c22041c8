/*
 * Handles the Instruction object's report-acceptance step and the document operation tied to an
 * instruction's attachment. TakeReport locks a report and the instruction it answers, loads their
 * full data, and can ask about active co-executors. When security is on, it merges both
 * instructions' rows and optionally signs; it then re-parents the report row, runs the take-report
 * edit, and unlocks both objects. AutoAccept uses settings and user answers to decide whether a
 * freshly created report is taken without signing. CompleteDocumentOperation checks file rights,
 * latest versions and locks, then signs the attachment or stores a signed state directly, while
 * RefuseDocumentOperation stores a denial. Both are gated by CheckDocumentAccessList.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;

using System.Text;
using System.Windows.Forms;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.BusinessObjects.Base;
using log4net;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Security.Client;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.CustomDialogTypes;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.CommonTypes.Contracts;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects
{
    public sealed partial class Instruction : ObjectList,
        IProject<IInstruction>, IProject<INotification>,
        INewArchitecture
	{
        #region INewArchitecture

        /// <summary>
		/// Операция принять отчет
		/// </summary>
        public bool TakeReport(bool withSign, bool withCoexecuterCheck, IWindowInfo owner)
        {
            // A call on a non-report only writes an error to the log; execution continues and
            // RelationObject is still treated as the answered instruction.
            if (!IsReport)
            {
                log.Error("TakeReport вызван не для отчёта");
            }
            log.Debug("INSTRUCTION.TakeReport:Начало выполнения операции - Принять отчет");
            bool res = true;
            // For a report, RelationObject is the instruction it answers; both objects are locked,
            // loaded and changed below.
            Instruction sentInstruction = RelationObject;
            if (withSign)
            {
                // The security operation is opened only when signing is requested, and before any
                // lock is taken, so that SignTakeReport later runs inside it.
                if (SecurityContext.Current.Enabled)
                {
                    SecurityContext.Current.BeginOperation();
                }
            }

            // Both the report and the instruction it answers must be locked; if either lock
            // returns a negative value a LockException is thrown. When the report locks but the
            // instruction does not, the report's lock is released before the exception is thrown.
            bool reportLocked = LockInstruction() >= 0;
            // The && short-circuits, so the instruction is locked only after the report lock
            // succeeded; that is why the else branch checks reportLocked before releasing
            // anything.
            if (reportLocked && sentInstruction.LockInstruction() >= 0)
            {
                log.Debug("INSTRUCTION.TakeReport:Отчет и поручения заблокированы.");
                try
                {
                    // Full data is needed for both objects because their Instructions tables are
                    // merged and the report row is edited further down.
                    if (!sentInstruction.IsFullData)
                    {
                        sentInstruction.FullDataLoad();
                    }
                    if (!IsFullData)
                        FullDataLoad();

                    // The flag becomes true only when the check is requested, an active child
                    // sheaf exists, and the user answers Yes; it selects the HasActiveCoExecutor
                    // option passed to OperInstruction.
                    var hasActiveCoexecuter = false;
                    if (withCoexecuterCheck)
                    {
                        // ReSharper disable once RedundantAssignment
                        if (CheckActiveCoexecuter() && BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Question, "InstractionMsgRecallActiveCoexecuter", OperationResult.MessageButtonsType.YesNo)))
                            hasActiveCoexecuter = true;
                    }

                    // Добавляем к операциям отправки отчета операцию создания сообщения о выполнении
                    CreateOperations("REPORTMESSAGE");

                    if (SecurityContext.Current.Enabled)
                    {
                        // A temporary dataset collects the rows of both the report and the
                        // answered instruction. The report's table is then cleared and refilled
                        // from it, and AcceptChanges marks the merged rows as unchanged before
                        // signing. The temporary set is cleared and disposed afterwards.
                        var _dsInstruction = new InstructionDataSet();
                        _dsInstruction.Merge(dsInstruction.Instructions);
                        _dsInstruction.Merge(sentInstruction.dsInstruction.Instructions);
                        dsInstruction.Instructions.Clear();
                        dsInstruction.Merge(_dsInstruction.Instructions);
                        dsInstruction.AcceptChanges();
                        _dsInstruction.Clear();
                        _dsInstruction.Dispose();

                        // Signing happens only when security is enabled and the caller passed
                        // withSign; without security the operation proceeds unsigned.
                        if (withSign)
                        {
                            log.Debug("Подписание принятия отчёта");
                            SignTakeReport();
                        }
                    }

                    //устанавливаем будущего родителя в поручении
                    dsInstruction.Instructions[0].F_ParentID = sentInstruction.ID;

                    // Before this call, the first row of the report's table gets the answered
                    // instruction's ID as F_ParentID. The edit then runs with that parent in
                    // place.
                    OperInstruction(InstructionEditType.InstructionTakeReport, hasActiveCoexecuter
                        ? InstructionEditTypeOptions.HasActiveCoExecutor
                        : InstructionEditTypeOptions.None);

                    // AcceptChanges commits the row edits into the dataset and marks the rows
                    // Unchanged.
                    dsInstruction.AcceptChanges();
                }
                catch (SecurityClientException e)
                {
                    // Security failures are reported under the errTakeReport resource key. This
                    // catch must stay before the general Exception catch, or it would never be
                    // reached.
                    ThrowSecurityError(e, "errTakeReport");
                }
                catch (Exception e)
                {
                    // Any other failure is wrapped in an InstructionException that carries the
                    // original exception.
                    throw new InstructionException("Ошибка в операции Принять отчет", e, log);
                }
                finally
                {
                    // This runs on both success and failure, so the report dataset is always left
                    // with accepted changes before the locks are released.
                    dsInstruction.AcceptChanges();
                    log.Debug("INSTRUCTION.TakeReport:Снятие блокировки отчета и поручения");
                    // This branch is entered only when both locks succeeded, so both objects are
                    // unlocked here, whatever the outcome.
                    UnLockInstruction();
                    sentInstruction.UnLockInstruction();
                }
            }
            else
            {
                // Here either the report lock or the instruction lock failed; only a lock that was
                // actually taken is released before the LockException.
                log.Debug("INSTRUCTION.TakeReport:Не удалось заблокировать поручение.");
                if (reportLocked)
                {
                    UnLockInstruction();
                }
                throw new LockException("InstractionMsgLock", log);
            }
            // res is never reassigned, so a normal return is true; failures reach the caller as
            // exceptions.
            return res;
        }

        /// <summary>
        /// Справедливо для отчёта.
        /// Проверяет, является ли сообщение, которое перенаправил отчёт, активным
        /// </summary>
        /// <returns></returns>
        public bool IsReportOnRedirectedMessage()
        {
            // Called on a report: the parent sheafs of the answered instruction are examined,
            // after EnsureMode makes sure the all-parents group is present.
            var report = RelationObject;
            var messages = report["PARENTSHEAFS"];
            messages.EnsureMode(GroupAttributes.AllParents);

            // Only parents linked through the copy sheaf type are considered.
            foreach (Instruction message in messages.Where("SheafTypeChild", (int)Instructions.TreeListDataSourceCreatorBase.SheafTypes.CopySheafType))
            {
                // The first parent that is a redirected task in the Active or InWork state yields
                // true; if none matches, the result is false.
                if (message.IsRedirect && message.IsTask && (message.IsActive || message.IsInWork)) return true;
            }

            return false;
        }

        /// <summary>
        /// Для отчёта. Содержательная ошибка: смотрится не последняя рассылка, как того требует doc.
        /// </summary>
        /// <returns>Если true - есть активная рассылка</returns>
        private bool CheckActiveCoexecuter()
        {
            // The RejectTaskOnCoExecutive setting defaults to true when absent; when it is false,
            // the check reports no active co-executor.
            if (!ConfigurationHelper.GetAppSettingsBool("RejectTaskOnCoExecutive", true))
                return false; //выключено по настройке

            // Works from either side: on a report, it switches to the instruction the report
            // answers.
            Instruction myReportTask = this;
            if (IsReport)
                myReportTask = this.RelationObject;

            // The sheaf search runs only when the task's responsible-executor flag is exactly
            // true; otherwise the result is false.
            if (myReportTask.IsResponsibleExecutor == true)
            {
                // смотрим есть ли активное поручение
                Instruction oHeadOfChain = myReportTask.GetChainHead();
                // Child sheafs of the chain head are loaded with SubSheafsOnly only when the
                // collection is empty, which avoids reloading a filled list.
                IRuntimeObjectList oListSheafs = oHeadOfChain["CHILDSHEAFS"];
                if (oListSheafs.Count <= 0)
                {
                    oListSheafs.LoadGeneric(GroupAttributes.SubSheafsOnly);
                }
                foreach (IBusinessObject childSheaf in oListSheafs)
                {
                    // A child in the InWork, Active or Fulfiled state counts as active, and the
                    // first such child returns true.
                    if (childSheaf.Attributes.GetInt("State") == (int)InstructionState.InWork ||
                        childSheaf.Attributes.GetInt("State") == (int)InstructionState.Active ||
                        childSheaf.Attributes.GetInt("State") == (int)InstructionState.Fulfiled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Автоматическое применение отчёта для поручения
        /// </summary>
        /// <param name="sentReport">Отчёт, который можно применить, если можно сформировать поручение на доработку, содержащее этот отчёт</param>
        /// <param name="newReportID">Идентификатор только что сформированного отчёта</param>
        /// <param name="owner">Окно вызова операции</param>
        private static bool AutoAccept(Instruction sentReport, long newReportID, IWindowInfo owner)
        {
            // A non-report argument is only logged, and the method goes on.
            if (!sentReport.IsReport)
            {
                log.Error("AutoAccept должен быть вызван над отчётом");
            }
            // The report's pending data changes are accepted before the related instruction is
            // read.
            sentReport.AcceptInstructionDataChanges();
            Instruction instruction = sentReport.RelationObject;
            // Auto-acceptance applies only when all of these hold: the instruction expects a
            // report, the current user or a replacer is its report receiver, initiator or creator
            // (or no receiver is set), and the task is not received automatically.
            if (instruction.IsSendReport && (instruction.CurrentUserOrReplacerIsReportResiver ||
                instruction.CurrentUserOrReplacerIsInitiator ||
                instruction.CurrentUserOrReplacerIsCreator ||
                instruction.ReportReceiverID == System.Guid.Empty) &&
                !instruction.ShouldReceiveTaskAutomatically
                )
            {
                bool bTakeOff = false;
                // With no report receiver (empty Guid), the report is taken without asking.
                if (instruction.ReportReceiverID == System.Guid.Empty)
                {
                    bTakeOff = true;
                }
                else
                {
                    // TakeOffActive option: "1" means never take off, "-" means take off without
                    // asking, and any other value asks the user with InstractionMsgCancelControl.
                    // For example, a value of "0" shows the question, and Yes sets bTakeOff.
                    String strTakeOffSettings = Options.GetValue("TakeOffActive");

                    if (strTakeOffSettings == "1")
                    {
                        bTakeOff = false;
                    }
                    else if (strTakeOffSettings == "-" || BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Question, "InstractionMsgCancelControl", OperationResult.MessageButtonsType.YesNo)))
                    {
                        bTakeOff = true;
                    }
                }
                if (bTakeOff == true)
                {
                    // The new report is fetched by ID, fully loaded and has its changes applied,
                    // then taken with no signing and no co-executor check. Its result becomes
                    // AutoAccept's result.
                    var newReport = GetInstance(newReportID);
                    newReport.LoadGeneric(true);
                    newReport.ApplyChanges();
                    return newReport.TakeReport(false, false, owner);
                }
            }
            // false means no automatic acceptance took place.
            return false;
        }
        
        /// <summary>
        /// Marks the receiver's document operation on the attachment as Denied with the given
        /// notes. It returns true with nothing done when there is no attachment or the receiver
        /// type is not "User".
        /// </summary>
        private bool RefuseDocumentOperation(string notes, ICustomDialog customDialog)
        {
            if (this.Attachment == null)
            {
                log.Debug("RefuseDocumentOperation: this.AttachedDocument == null");
                return true;
            }
            
            if (this.ReceiverList.GetReceiverById(this.ReceiverID).Type != "User")
            {
                return true;
            }
            

            // The attachment is loaded before the access check, which reads its attributes and
            // user list.
            this.Attachment.LoadGeneric();

            bool result = true;
            // With access, the operation is updated or created in the Denied state, and its result
            // is returned. EndChange(false) is then called on the document's operations list.
            if (this.CheckDocumentAccessList(false, null))
            {
                result = DocOperationItem.UpdateOrCreateDocumentOperation(
                    this.Attachment.ID,
                    this.DocOperationTypeName,
                    this.ReceiverID,
                    DocOperationItem.DocOperationState.Denied,
                    notes);

                var operationList = DocOperationItem.FindDocOpersList(this.Attachment.ID);
                operationList.EndChange(false);
            }
            // Отсутствует доступ к документу-основанию.
            // Идём в обход проверки и меняем состояние операции;
            else
            {
                log.WarnFormat("У пользователя нет доступа к документу-основанию {0}. Отказ по поручению с ДПО производится в обход документа.", this.Attachment.UID);
                // Without access, the operation is loaded directly by attachment ID, operation
                // type ID and receiver. If none is found, a warning is logged and the method
                // returns true.
                DocOperationItem operation = DocOperationItem.LoadDocumentOperationWithoutDocument(this.Attachment.ID, this.DocOperationTypeId,this.ReceiverID);
                if (operation == null)
                {
                    log.WarnFormat("ДПО типа {0} по документу {1} для пользователя {2} не найден.", this.DocOperationTypeId, this.Attachment.UID, this.ReceiverID);
                    return true;
                }

                // The found operation is set to Denied and stored. In this branch, result keeps
                // its initial true value.
                operation.OperState = DocOperationItem.DocOperationState.Denied;
                operation.Store();

            }

            return result;
        }
        
        /// <summary>
        /// Turns each dictionary entry into a tuple of an operation type name and the original (id,
        /// value) pair. The type name comes from the receiver attributes found for that id, or from
        /// this instruction when none are found. For example, {A: 2} becomes (A's type name, (A,
        /// 2)). The list is then handed over with the attachment ID to create non-duplicated
        /// operations.
        /// </summary>
        private void CreateDocumentOperation(Dictionary<Guid, decimal> instructions)
        {
            log.Info("CreateDocumentOperation. Вход.");
            var list = new List<Tuple<string, Tuple<Guid, decimal>>>();
            list.AddRange(instructions.Keys.Select(
                instructionId => new Tuple<string, Tuple<Guid, decimal>>(
                    (PersonalInstructions.GetRecieverAttributes(instructionId) ?? this).DocOperationTypeName,
                    new Tuple<Guid, decimal>(instructionId, instructions[instructionId]))));

            DocOperationItem.CreateNonDuplicatedDocumentOperations(
                this.Attachment.ID, list);
        }

        /// <summary>
        /// Проверяет, есть ли у документа предыдущие подписанные операции с текущим пользователем и с таким же типом.
        /// </summary>
        /// <returns></returns>
        private bool CheckPreviousDocOperation()
        {
            // Looks up this operation type for the current user, not for the instruction's
            // receiver.
            DocOperationItem oper = 
                DocOperationItem.FindDocumentOperation(
                    this.Attachment.ID,
                    DocOperationTypeName, CurrentUserID, true);
            
            // Only an existing Signed operation triggers the question. No returns false, while Yes
            // or no prior signed operation returns true.
            if (oper != null && oper.OperState == DocOperationItem.DocOperationState.Signed)
            {
                if (!BusinessLayerContext.AskUser(null, new OperationResult(MessageType.Question, "msgDocOperAlreadySigned", OperationResult.MessageButtonsType.YesNo, oper.OperTypeDisplayName )))
                {
                    log.Info("CheckPreviousDocOperation: msgDocOperAlreadySigned");
                    return false;
                }
            }
            return true;
        }

        private Guid CurrentUserID
        {
            get
            {
                // Recomputed on each read from the current user's UserID through GuidHelper.
                return GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID);
            }
        }
        
        /// <summary>
        /// Returns false when the operation type was deleted, access is missing, the user cancels a
        /// dialog, or signing fails. It returns true when there is no attachment or the operation
        /// completes.
        /// </summary>
        private bool CompleteDocumentOperation(IWindowInfo owner, string notes, ICustomDialog customDialog)
        {
            // The file list is loaded before FilesCount is read further down.
            Files.LoadGeneric(GroupAttributes.DiffList);

            if (CheckDeletedOperType())
            {
                log.WarnFormat("CompleteDocumentOperation: тип операции удалён; taskID={0}, operTypeId={1}", UID, DocOperationTypeId);
                return false;
            }

            //не найден документ
            if (this.Attachment == null)
            {
                log.Info("CompleteDocumentOperation: this.AttachedDocument == null");
                return true;
            }


            this.Attachment.LoadGeneric();
            // Access is checked with a warning shown to the user; on failure, nothing is signed or
            // stored.
            if (!CheckDocumentAccessList(true, owner))
                return false;

            // Документ подгружается целиком, поскольку стандартных проверок недостаточно: надо убедиться а наличии операций у документа.
            ((Document) this.Attachment)["DOCOPERATIONS"].Load("Operations");

            //вложения имеются
            if (FilesCount > 0)
            {
                //определяем какие последние версии файлов не просмотрены
                Dictionary<Guid, FileVersion> notLastVersions = new Dictionary<Guid, FileVersion>();
                //определяем какие файлы не последние версии
                Dictionary<Guid, FileVersion> notAllFilesViewed = new Dictionary<Guid, FileVersion>();

                // The list starts empty, so the unlock loop in finally does nothing when the
                // method leaves before files are locked.
                List<DocumentFile> lockedFilesForVersions = new List<DocumentFile>();
                try
                {
                    // Collects each file's latest (default) version; these are compared with the
                    // locked files and passed to signing.
                    var lastFileVersions = new List<FileVersion>();
                    
                        foreach (FileVersion fileVersion in this.FileVersions)
                        {
                            // For every version attached to this instruction, its parent file is
                            // loaded and that file's DefaultVersion is taken as the latest.
                            fileVersion.LoadGeneric(GroupAttributes.SubSheafsOnly);

                            var fileBd = fileVersion.GetParentFile(GroupAttributes.All);
                            fileBd.Load("List");
                            var lastVer = fileBd.DefaultVersion;
                            lastFileVersions.Add(lastVer);

                            //Документ-основание могли выложить в общую папку, но пользователь может не видеть все файлы
                            if (!lastVer.CheckViewFileRights())
                            {
                                // If the user cannot view even one latest version, the whole
                                // operation stops with a warning.
                                log.WarnFormat("{0},!CheckViewFileRights: included {1}, file {2}, last {3}, rights {4}",
                                    "CompleteDocumentOperation: ",
                                    fileVersion.ID, fileBd.ID, lastVer.ID,
                                    fileBd["RIGHTOBJECTS"].Count);

                                string msg = TalbeViaResourceManager.Instance.GetString(
                                    "MessagesGroup", "wrnDocOperFilesNoRights", this.DocOperationTypeCaption);
                                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Warning, msg, OperationResult.MessageButtonsType.OK));

                                return false;
                            }

                            //Проверка на просмотр последней версии
                            if (!lastVer.IsUserAViewer)
                            {
                                // Despite its name, this dictionary holds latest versions the
                                // current user has not viewed, keyed by UID. Dictionary.Add throws
                                // when the same UID is added twice.
                                notLastVersions.Add(lastVer.UID, lastVer);
                            }

                            //Проверка на последнюю версию
                            if (fileVersion.ID != lastVer.ID)
                            {
                                // Despite its name, this dictionary holds attached versions that
                                // are not their file's latest version.
                                notAllFilesViewed.Add(fileVersion.UID, fileVersion);
                            }

                        }


                    CustomDialogTypes.DocOperDialogResult dialogResult;

                    //Отображение окна с сообщением о наличии не последних версий
                    if (notAllFilesViewed.Count > 0)
                    {
                        // The outdated-versions dialog: Cancel stops the operation, while
                        // DoDocumentOperation or any unlisted result continues.
                        dialogResult = customDialog.ShowDialog(CustomDialogTypes.DialogType.AllLastVersions, notAllFilesViewed.Values.ToList(), DocOperationTypeCaption, DocOperationTypeActionName);

                        switch (dialogResult.DocOperationType)
                        {
                            // ImplementDocumentOperation
                            case CustomDialogTypes.DocOperationResultType.DoDocumentOperation:
                                break;

                            case CustomDialogTypes.DocOperationResultType.Cancel:
                                log.Info("CompleteDocumentOperation: не все версии файлов актуальны");
                                return false;
                        }
                    }

                    if (notLastVersions.Count > 0)
                    {
                        // The unviewed-versions dialog. ViewLastVersions opens the chosen versions
                        // and returns false, so the operation has to be started again after
                        // viewing.
                        dialogResult = customDialog.ShowDialog(CustomDialogTypes.DialogType.NotAllFilesViewed, notLastVersions.Values.ToList(), DocOperationTypeCaption, DocOperationTypeActionName);

                        switch (dialogResult.DocOperationType)
                        {
                            // ImplementDocumentOperation
                            case CustomDialogTypes.DocOperationResultType.DoDocumentOperation:
                                break;

                            case CustomDialogTypes.DocOperationResultType.ViewLastVersions:
                                List<Guid> viewLastVersionsKeys = (List<Guid>)dialogResult.Value;

                                foreach (Guid viewLastVersionsKey in viewLastVersionsKeys)
                                {
                                    // The selected keys are UIDs from notLastVersions; the viewer
                                    // gets the owner's window, or null when there is no owner.
                                    notLastVersions[viewLastVersionsKey].View(owner == null ? (IWin32Window) null : owner.Window, BusinessLayerContextProvider.BusinessContext.Application.ProcessAdapterFactory);
                                }

                                log.Info("CompleteDocumentOperation: ViewLastVersions");
                                return false;

                            case CustomDialogTypes.DocOperationResultType.Cancel:
                                log.Info("CompleteDocumentOperation: просмотрены не все файлы");
                                return false;
                        }
                    }

                    // Tries to lock the files of this instruction and returns those that were
                    // locked successfully.
                    lockedFilesForVersions = DocumentFile.LockFilesForVersions((IObjectList)this.Files, GroupAttributes.DiffList, true);
                    IEnumerable<FileVersion> lockedVers =
                        lockedFilesForVersions.Select(x => x.DefaultVersion);

                        // Latest versions whose UID does not match the default version of any file
                        // just locked are treated as locked elsewhere. For example, latest {A, B}
                        // with locked defaults {A} lists B.
                        var alreadyLockedVers = lastFileVersions
                            .Select(x => x.UID)
                            .Where(
                                fvUid => lockedVers.All(lvUid => lvUid.UID != fvUid))
                            .Select(fvUid => GetFileVersionById(owner, fvUid))
                            .ToList();
                    
                    // The user is warned with the names of the locked files; OK continues, and
                    // Cancel returns false.
                    if (alreadyLockedVers.Count() > 0)
                    {
                        //Сообщение о существовании уже заблокированных файлов
                        var filesNames = string.Join(", ", alreadyLockedVers.Select(x => x.GetParentFile(GroupAttributes.SubSheafsOnly).FullName).ToArray());
                        var msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnDocOperFilesLocked", filesNames);
                        var result = BusinessLayerContext.AskUser(null, new OperationResult(MessageType.Warning, msg, OperationResult.MessageButtonsType.OKCancel));
						if (!result)
						{
							log.Info("CompleteDocumentOperation: wrnDocOperFilesLocked");
							return false;
						}
                    }
                        


                    //Подписание
                    if (SecurityContext.Current.Enabled)
                    {
                        // With security on, a prior signed operation must be confirmed, and then
                        // the attachment is signed over all latest versions with the notes and
                        // this instruction's ID.
                        if (!CheckPreviousDocOperation())
                        {
                            return false;
                        }
                                             
                        // ReSharper disable once PossibleNullReferenceException
                        if (!((Document) this.Attachment).Sign(DocOperationTypeName, lastFileVersions.Cast<IFileSource>().ToList(),
                            notes, ID))
                        {
                            log.Info("CompleteDocumentOperation: Не удалось подписать документ 1");
                            BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Error, "errDocSignFailed"));
                            return false;
                        }
                    }
                    else
                    {
                        // With security off, a Signed state is stored directly for the current
                        // user, without a digital signature.
                        log.DebugFormat("{0}{1}", "CompleteDocumentOperation: ", "система безопасности выключена");

                        //Резервный способ (без ЭЦП)
                        if (!UpdateDocumentOperation(notes))
                        {
                            return false;
                        }
                       
                    }
                }
                finally
                {
                    //Разблокировка файлов
                    foreach (DocumentFile documentFile in lockedFilesForVersions)
                    {
                        // Every successfully locked file is unlocked on any exit after locking,
                        // including the returns inside try.
                        DataSource.UnlockObject(documentFile.UID);
                    }
                }

            }
            //вложений нет или их больше не будет
            else
            {
                // Without files, the same sign-or-store choice is made over an empty file list.
                // Here a SecurityClientException from Sign is caught, shown, and turned into
                // false.
                log.Debug("CompleteDocumentOperation: У документа нет вложенных файлов");
                if (SecurityContext.Current.Enabled)
                {
                    if (!CheckPreviousDocOperation())
                    {
                        return false;
                    }
                    try
                    {
                        if (!((Document) this.Attachment).Sign(DocOperationTypeName, new IFileSource[0],
                            notes, ID))
                        {
                            log.Debug("CompleteDocumentOperation: Не удалось подписать документ 2");
                            BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Error, "errDocSignFailed"));
                            return false;
                        }
                    }
                    catch (SecurityClientException e)
                    {
                        TalbeVia.GuiBase.SecurityHelper.ShowError(e, null, "errDocSignFailed");
                        return false;
                    }

                }
                else
                {
                    log.Debug("CompleteDocumentOperation: система безопасности выключена"); 
                    
                    //Резервный способ (без ЭЦП)
                    if (!UpdateDocumentOperation(notes))
                    {
                        return false;
                    }
                }
            }


            // When the current user is not the receiver, a receiver operation that is not yet
            // Signed can be set to Marked once the user agrees. A failure is only logged, and the
            // method still returns true.
            if (!CurrentUserIsReceiver)
            {
                //Для коллективного поручения, пользователи кроме текущего, должны быть переключены в режим "только чтение, только отметка"
                //(т.е. в состояние "Выполнено" - но не подписанное)
                DocOperationItem oper = DocOperationItem.FindDocumentOperation(this.Attachment.ID, this.DocOperationTypeName, this.ReceiverID, true);
                if (oper != null && oper.OperState != DocOperationItem.DocOperationState.Signed)
                {
                    if (BusinessLayerContext.AskUser(null, new OperationResult(MessageType.Warning, "wrnDocOperSetMarkState", OperationResult.MessageButtonsType.YesNo)))
                    {
                        if (!DocOperationItem.UpdateOrCreateDocumentOperation(
                                            this.Attachment.ID,
                                            this.DocOperationTypeName,
                                            this.ReceiverID,
                                            DocOperationItem.DocOperationState.Marked,
                                            notes))
                        {
                            log.Error("не удалось проставить отметку о выполнении ДПО");
                        }
                    }
                }
            }

            // The document's operation list is closed with EndChange(false), and its LOGS
            // collection is flagged for reload so that later reads pick up the new state.
            var operationsList = DocOperationItem.FindDocOpersList(this.Attachment.ID);
            operationsList.EndChange(false);
            ((Document) this.Attachment)["LOGS"].NeedsReload = true;
            return true;
        }

        /// <summary>
        /// Attachments that are not Document objects pass the first check. An AccessID above 0
        /// other than 1000 or 999 grants access at once. For 0, a negative value, 1000 or 999, the
        /// current user must appear in the attachment's USERS list; for example, AccessID 5 returns
        /// true, while 1000 falls through to the list.
        /// </summary>
        private bool  CheckDocumentAccessList(bool showMessage, IWindowInfo info)
        {
            var isAccessTypeOk = this.Attachment is Document ? ((Document)this.Attachment).HasAccess : true;

            // Тип доступа проверяется только у документов (не у папок и флагов).
            // Проверая его, мы действительно получаем (тип как число, список имён групп)
            if (isAccessTypeOk)
            {
                const int UnconditionlyAccessTypeID = 1000;
                const int FlagAccessTypeId = 999;
                var accessTypeId = this.Attachment.Attr<int>("AccessID", true);
                if (accessTypeId != UnconditionlyAccessTypeID && accessTypeId != FlagAccessTypeId && accessTypeId > 0)
                {
                    return true;
                }

                // Проверка для случая, когда AccessID==0: смотрим явный список пользователей.
                // (У третьего типа документа(без доступа) списоск пользователей пуст)
                var users = this.Attachment["USERS"];
                // The access list is built from the USERS collection and the attachment UID
                // converted to an int, then searched for the current user's ID.
                List<AccessUserObject> res = AccessUserObject.GetAccessList(users, GuidHelper.ConvertToInt(this.Attachment.UID));

                if (res.Any(item => item.Id == ObjectManager.Instance.CurrentUser.UserID))
                {
                    return true;
                }
            }

            // When access is denied and showMessage is set, a warning naming the operation type is
            // shown before returning false.
            if (showMessage)
            {
                var msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnNoAccessToDocument");
                var operType = VocabulariesLists.Instance.GetOperTypeDisplayNameByID(GuidHelper.ConvertToInt(this.DocOperationTypeId));
                BusinessLayerContext.ShowUserMessage(info, new OperationResult(MessageType.Warning, msg, OperationResult.MessageButtonsType.OK, operType));
            }

            return false;
        }

        private bool UpdateDocumentOperation(string notes)
        {
            // Stores the Signed state for the current user, not for the instruction's receiver,
            // together with the notes.
            return DocOperationItem.UpdateOrCreateDocumentOperation(
                this.Attachment.ID,
                this.DocOperationTypeName,
                this.CurrentUserID,
                DocOperationItem.DocOperationState.Signed,
                notes,
                true);
        }

        public bool IsChangesFiles
        {
            // Has no cached value: each read calls CheckChangesFiles again.
            get { return CheckChangesFiles(); }
        }

        public bool IsFileListChanged
        {
            // Each read calls CheckChangesFileList again.
            get { return CheckChangesFileList(); }
        }
        #endregion

    }

}
