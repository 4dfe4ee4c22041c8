/*
 * Implements saving, locking, archiving and folder linking for an instruction business object,
 * which also acts as a notification and a report. SaveObject picks a path from the object state
 * and kind: SaveReport, InstructionTakeForWork or SaveProject. SaveProject runs SaveObjectImpl,
 * which chooses an InstructionEditType, signs when the security context is enabled, saves through
 * SaveInstruction and re-registers the object under the ID that comes back. Lock and unlock
 * wrappers turn failures into integer codes, and InstructionTakeForWork uses them around server
 * operations, releasing whichever object it locked if an error occurs. Folder links are
 * INSTRUCTIONLINK objects keyed by MailIDRef and FolderRef.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Types;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository.SQLTypes;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.CommonConstants;

namespace TalbeVia.BusinessObjects
{
    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>, INewArchitecture, ISyncLoadable,
        IInstruction, INotification, IReport, IMessage
    {
        public void CreateFileTable()
        {
            // Calling this more than once is harmless, because the FILES table is only built when
            // the DataSet does not already contain it.
            if (!Data.Tables.Contains("FILES"))
            {
                DataTable dataTable = new DataTable("FILES");
                // The ID column type comes from GuidHelper, so the key column matches the
                // identifier type used elsewhere in the data set.
                dataTable.Columns.Add("ID", GuidHelper.GetIDType());
                dataTable.Columns.Add("FileName", typeof(string));
                dataTable.Columns.Add("FileID", GuidHelper.GetIDType());
                dataTable.Columns.Add("FileExtension", typeof(string));
                // ID is the primary key, so the table rejects two rows with the same ID.
                dataTable.PrimaryKey = new[] { dataTable.Columns["ID"] };
                Data.Tables.Add(dataTable);
            }
        }

        protected override IObjectList GetReferenceList(string name)
        {
            log.Debug("Метод GetReferenceList");
            // These six attribute names all resolve to the shared MEMBERS vocabulary list. Any
            // other name falls through to the base class lookup.
            if (name == "CreatorRef" ||
                name == "EXECAUDITOR" ||
                name == "INITIATOR" ||
                name == "RECEIVER" ||
                name == "REPORTRECEIVER" ||
                name == "RESPONSIBLEEXECUTOR")
            
                return VocabulariesLists.Instance["MEMBERS"];
            
            return base.GetReferenceList(name);
        }

        protected override string GetReferenceType(string name)
        {
            log.Debug("Метод GetReferenceType");
            // An attached document can be of more than one entity type, so its reference type is
            // read from the AttachedEntityName attribute instead of being fixed.
            if (name == "ATTACHEDDOCUMENT")
                return Attributes.GetString("AttachedEntityName");
            return base.GetReferenceType(name);
        }

        public override string GetListItemLoadMode(string listName, string objectLoadMode)
        {
            log.Debug("Метод GetListItemLoadMode");
            // Adds only a debug log entry. The load mode is whatever the base class returns.
            return base.GetListItemLoadMode(listName, objectLoadMode);
        }

        private void CreateInstructionLink(long targetFolderID)
        {
            // Links this instance by its own ID. The static overload does the actual work.
            CreateInstructionLink(ID, targetFolderID);
        }

        private static void CreateInstructionLink(long instructionId, long targetFolderID)
        {
            NameValueCollection relationAttr = new NameValueCollection();
            // The link record pairs the instruction (MailIDRef) with the folder (FolderRef). An
            // empty operation type is passed to CreateObject.
            relationAttr.Add(
                "MailIDRef", instructionId.ToString());
            relationAttr.Add(
                "FolderRef", targetFolderID.ToString());
            try
            {
                // Any failure here is rethrown as an InstructionException with a localized message
                // and the original exception as its inner exception.
                DataSource.CreateObject(string.Empty, "INSTRUCTIONLINK", relationAttr);
            }
            catch (Exception e)
            {
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionMoveToFolder");
                throw new InstructionException(message, e, log);
            }
        }

        private bool DeleteInstructionLink(long folderID)
        {
            // Instance form of the delete: it removes this instruction's link to the given folder.
            return DeleteInstructionLink(ID, folderID);
        }

        private static bool DeleteInstructionLink(long instructionId, long folderID)
        {
            NameValueCollection relationAttr = new NameValueCollection();
            relationAttr.Add("MailIDRef", instructionId.ToString());
            relationAttr["FolderRef"] = folderID.ToString();
            long currentUserId = ObjectManager.Instance.CurrentUser.UserID;
            // The delete filter also carries the current user's ID as OwnerID. Only a link that
            // matches the mail, the folder and this owner is targeted.
            relationAttr["OwnerID"] = currentUserId.ToString();
            bool result = false;
            try
            {
                // Returns the result of DeleteMany2Many. Failures are not reported through false
                // but are wrapped in an InstructionException.
                result = DataSource.DeleteMany2Many("INSTRUCTIONLINK", relationAttr);
            }
            catch (Exception e)
            {
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionMoveToRootFolder");
                throw new InstructionException(message, e, log);
            }
            return result;
        }

        public bool UpdateInstructionLink(Guid targetFolderId)
        {
            // EndUpdate is always called once the update has started, even when saving fails.
            NameValueCollection relationAttr = new NameValueCollection();
            // REGION: Увязывание сообщения через MAIL_ID
            Guid id = (Guid)Attributes["ID"];
            // Unlike the long-based link methods, this one takes Guid identifiers and converts
            // them to int through GuidHelper before building the relation attributes.
            int mailId = GuidHelper.ConvertToInt(id);
            relationAttr.Add("MailIDRef", mailId.ToString());
            int folderId = GuidHelper.ConvertToInt(targetFolderId);
            relationAttr["FolderRef"] = folderId.ToString();
            // OWNER_ID is needed to check access rights. The user ID is narrowed to int to match
            // the other int-based values sent with this link.
            int currentUserId = (int)ObjectManager.Instance.CurrentUser.UserID;
            // REGION: добавление OWNER_ID (нужно для проверки прав доступа)
            relationAttr["OwnerID"] = currentUserId.ToString();
            // ParentID is set to the same folder value as FolderRef.
            relationAttr["ParentID"] = folderId.ToString();
            VocabulariesLists.Instance.BeginUpdate();
            try
            {
                // The instruction is saved locally before the link object is created, inside the
                // same BeginUpdate/EndUpdate bracket on the vocabulary lists.
                SaveLocally();
                DataSource.CreateObject(OperTypeNewObject, "INSTRUCTIONLINK", relationAttr);
            }
            catch (Exception e)
            {
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionMoveToFolderFromFolder");
                throw new InstructionException(message, e, log);
            }
            finally
            {
                VocabulariesLists.Instance.EndUpdate();
            }
            // This only returns true; every failure comes back as an InstructionException.
            return true;
        }

        private void SetInitiatorId(Guid id)
        {
            // The initiator is copied onto every personal instruction so that the per-receiver
            // copies stay consistent with this one.
            Attributes["InitiatorID"] = id;
            foreach (KeyValuePair<Guid, Instruction> k in PersonalInstructions)
                k.Value.Attributes["InitiatorID"] = id;
        }

        private void SetInstructionDefaultAttr()
        {
            // Only an empty subject gets a default: the instruction type name followed by a colon,
            // so a type named "Control" gives "Control:".
            if (Attributes["Subject"] == null)
                Attributes["Subject"] =
                    (string)Attributes["InstructionTypeName"] + ":";
        }

        protected override void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
        {
            // The cache is refreshed before the base class applies the incoming data, and the
            // execution date interval is adjusted after, once the new attribute values are in
            // place.
            RefreshCacheIfNeeded(objectData);
            base.ReceiveData(objectData, exception, options);
            AdjustExecDateInterval();
        }

        public void Load()
        {
            // A full load with the ProceduralDetail attribute group.
            LoadSchema loadSchema = new LoadSchema(GroupAttributes.ProceduralDetail, null, null);
            Load(loadSchema, null, true, null, null);
        }

        /// <summary>
        /// Подгрузить только атрибуты, не нужно использовать со старой физической архитектурой
        /// </summary>
        public void LoadGeneric(bool setRelationObject)
        {
            // The setRelationObject argument is not used. The call goes straight to the base
            // LoadGeneric.
            base.LoadGeneric();
        }

        [Obsolete()]
        public void SetRelationObject()
        {
        }

        [Obsolete()]
        public void SetRelationObject(long masterId)
        {
        }

        void SetReadDateAndCreateNotice(IWindowInfo windowInfo)
        {
            // Because && binds tighter than ||, the state test reads: active, or in work, or a
            // report that is done. The read date is written only once, when it is still null and
            // the current user is a receiver.
            if ((IsActive || IsInWork || IsReport && IsDone) && Attributes["ReadDate"] == null && CurrentUserIsReceiver)
            {
                // Pending attribute changes are accepted before ReadDate is set, and accepted
                // again after it is read back. This leaves the object unmodified at the end.
                Attributes.AcceptChanges();
                // A fixed non-null value is written only to mark the instruction as read. The real
                // ReadDate is loaded back from the Responce group right after the update.
                Attributes["ReadDate"] = new DateTime(1900, 1, 1, 1, 1, 1);
                UpdateInstruction(null, FillObjectData());
                LoadGeneric(GroupAttributes.Responce, new[] { "ReadDate" });
                Attributes.AcceptChanges();
                AcceptChanges();
                // The sender is notified only when the instruction asked for a read notification.
                if (RequestReadNotification) 
                {
                    SendViewNotification(windowInfo);
                }
            }
        }


        public override bool IsUserAViewer
        {
            get
            {
                return base.IsUserAViewer;
            }
            set
            {
                // Nothing is done for unsaved objects or when the flag already has the requested
                // value, so the server is not called twice for the same change.
                if (State == ObjectState.New || IsUserAViewer == value)
                    return;
                // The state is held at ReadOnly while the server is called, then set back
                // to Loaded. An exception here leaves it at ReadOnly.
                State = ObjectState.ReadOnly;
                if (value)
                {
                    // Becoming a viewer also counts as reading: the read date may be set and a
                    // read notification sent.
                    DataSource.AddViewer(UID);
                    SetReadDateAndCreateNotice(null);
                }
                else
                    DataSource.RemoveViewer(UID);
                base.IsUserAViewer = value;
                // The change is published through the business context's synchronization context,
                // so subscribers are notified on that context.
                EventsPublisher.Instance.FireInstructionViewersChanged(BusinessLayerContextProvider.BusinessContext.SynchronizationContext, this, new EventArgs());
                State = ObjectState.Unchanged;
            }
        }

        private void SendViewNotification(IWindowInfo windowInfo)
        {
            // The notification is a new Instruction made through Create. Its text, receiver and
            // receiver list are filled in below, and then it is sent.
            Instruction notification = (Instruction)Create(130L, false);
            //Сформируем текст уведомления
            string noticeText;
            // With an attachment, the text describes the registered document (number, date and
            // journal) and may append its annotation. Without one, a shorter text with the date,
            // type and receiver is used.
            if (Attachment != null)
            {
                var noticeTextWhenDocumentAttached = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "noticeTextWhenDocumentAttached");
                string journalName = string.Empty;
                if (Attachment.Journal != null)
                {
                    journalName = ((IBusinessObject) Attachment.Journal).Attributes.GetString("Name");
                }
                if(string.IsNullOrEmpty(journalName))
                {
                    string attachmentName = ((IBusinessObject)Attachment).Attributes.GetString("Name");
                    // When the journal name is missing, it is cut from the attachment name. It
                    // starts two characters after the first colon and the last character is
                    // dropped. For "Reg: ABC)", IndexOf gives 3, pos is 5 and Substring(5, 3)
                    // yields "ABC".
                    int pos = attachmentName.IndexOf(':') + 2;
                    journalName = attachmentName.Substring(pos, attachmentName.Length - pos - 1);
                }

                noticeText = string.Format(noticeTextWhenDocumentAttached,
                                           Attributes["CreateDateTime"],
                                           Attributes["InstructionTypeName"],
                                           Attachment.RegistrationNumber,
                                           Attachment.RegistrationDate.ToShortDateString(),
                                           journalName,
                                           Attributes["ReceiverName"]);
                var annotation = ((IBusinessObject)Attachment).Attributes.GetString("Annotation");
                if (!string.IsNullOrEmpty(annotation))
                {
                    var noticeDocumentAnnotation = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "noticeDocumentAnnotation");
                    // The annotation text is prefixed with a space so that it reads as a
                    // continuation of the main notice text.
                    string annotString = string.Format(" " + noticeDocumentAnnotation, annotation);
                    noticeText = noticeText + annotString;
                }
            }
            else
            {
                var noticeText2 = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "noticeText");
                noticeText = string.Format(noticeText2,
                                           Attributes["CreateDateTime"],
                                           Attributes["InstructionTypeName"],
                                           Attributes["ReceiverName"]);
            }
            notification.SetAttributeValue(Guid.Empty, "Text", noticeText);
            Guid creatorId = GuidHelper.GetGuid(Attributes["CreatorID"]);
            // The read notification goes back to the creator of this instruction, both as the
            // ReceiverID attribute and as the single entry in the receiver list.
            notification.SetAttributeValue(Guid.Empty, "ReceiverID", creatorId);
            notification.ReceiverList.Add(new SubjectInfo(creatorId, String.Empty, String.Empty, "User"));
            notification.Send(false, null, windowInfo);
        }

        public void MoveNoticeToArchive()
        {
            int state = Attributes.GetInt("State");
            string useControl = Attributes.GetString("UseControl");
            string reportFlag = Attributes.GetString("ReportFlag");
            // Archiving is allowed only for an active notice that has no control or report flag
            // ("-" in both attributes), and only when the current user or their replacer is the
            // receiver. In every other case a BusinessLayerException is thrown.
            if (state == (int)InstructionState.Active && useControl == "-" && reportFlag == "-" && CurrentUserOrReplacerIsReceiver)
            {
                // The object is held ReadOnly during the server move and then set to Unchanged. If
                // the move throws, it stays ReadOnly.
                State = ObjectState.ReadOnly;
                DataSource.MoveInstructionToArchive(ID);
                State = ObjectState.Unchanged;
            }
            else
                throw new BusinessLayerException(log, "Перемещать в архив можно только уведомления в состоянии Активно и если текущий пользователь является получателем.", new object[] { });
        }

        public void MoveReportToArchive()
        {
            log.InfoFormat("MoveReportToArchive: {0}", this.ID);
            // The Flags attribute group must be loaded before the state can be changed and saved.
            EnsureMode(GroupAttributes.Flags);
            // The object State (the ObjectState of the business object) and the State attribute
            // (the InstructionState stored on the server) are different values. An object already
            // marked Deleted is left alone.
            if (State == ObjectState.Deleted)
                return;
            State = ObjectState.ReadOnly;
            Attributes["State"] = (int)InstructionState.Deleted;
            // Archiving a report means setting its InstructionState to Deleted and saving it as an
            // ordinary edit.
            DataSource.UpdateObject(ID, OperTypeEditObject, FillObjectData());
            State = ObjectState.Unchanged;
        }

        public int LockInstruction()
        {
            try
            {
                // A new or unsaved object is only logged as an error. The lock attempt still goes
                // ahead.
                if (State == ObjectState.New || GuidHelper.IsNewObjectID(UID))
                    log.Error("LockInstruction вызван для нового объекта id=" + UID);
                LockObject();
                // Returns 0 when the lock now belongs to the current user and -1 otherwise.
                // Exceptions also give -1 instead of propagating.
                return IsMyLock ? 0 : -1;
            }
            catch (Exception e)
            {
                log.Error("Метод LockInstruction. Не удалось заблокировать поручение: " + e.Message);
                return -1;
            }
        }

        public int UnLockInstruction()
        {
            try
            {
                if (State == ObjectState.New || GuidHelper.IsNewObjectID(UID))
                {
                    log.Error("UnLockInstruction вызван для нового объекта id=" + UID);
                }
                // A forwarded instruction also releases the lock on its source. The in-memory
                // source object is used if ObjectManager has it; otherwise the lock is released
                // directly by the source's Guid.
                if (IsForward)
                {
                    Instruction source = ObjectManager.Instance.FindBusinessObject(new CompoundKey(ForwardingId), InstructionEntityName) as Instruction;
                    if (source != null)
                        source.UnlockObject();
                    else
                        DataSource.UnlockObject(GuidHelper.GetGuid(ForwardingId));
                }
                UnlockObject();
                // The codes are the reverse of LockInstruction's test: 0 once the current user no
                // longer holds the lock, -1 if they still do or if an exception occurred.
                return IsMyLock ? -1 : 0;
            }
            catch (Exception e)
            {
                log.Error("Метод UnLockInstruction. Не удалось разблокировать поручение: " + e.Message);
                return -1;
            }
        }

        public int RecallInstruction()
        {
            // Pending edits are applied before the recall. An exception from ApplyChanges is not
            // caught here.
            ApplyChanges();
            try
            {
                OperInstruction(InstructionEditType.RecallInstruction);
                return 0;
            }
            catch (OperationDeniedException operationDeniedException)
            {
                log.Error("RecallInstruction: ", operationDeniedException);
                // A denied recall shows a warning only when the reason is an incorrect state.
                // Other denial reasons are only logged.
                if (operationDeniedException.Reason == OperationDeniedReason.IncorrectState.ToString())
                {
                    BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, "errRecallNotActive"));
                }
            }
            catch (Exception e)
            {
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, "errInstructionRecall"));
                log.Warn("Метод RecallInstruction. Не удалось отозвать поручения : " + e.Message);

            }
            finally
            {
                // The instruction data set is accepted on every path, success or failure, so later
                // saves do not resend these rows.
                dsInstruction.AcceptChanges();
            }
            return -1;
        }


        public bool IsResponsibleExecutor
        {
            get
            {
                // Only the Decision and Deadline send types can have a responsible executor. The
                // instruction qualifies when it is the head of its own chain.
                if (SendType == MailSendingTypes.Decision || SendType == MailSendingTypes.Deadline)
                {
                    Instruction chainHead = GetChainHead();
                    if (ID == chainHead.ID)
                        return true;
                }
                return false;
            }
        }


        public bool HaveCoExecutor
        {
            get
            {
                Instruction chainHead = GetChainHead();
                // The child sheafs are read from the chain head and loaded with the Main group
                // when the list is empty. The result is true when any row has SheafTypeParent
                // equal to 4.
                IRuntimeObjectList childSheafs = chainHead["CHILDSHEAFS"];
                if (childSheafs.Count <= 0)
                    childSheafs.LoadGeneric(GroupAttributes.Main);
                return childSheafs.Count > 0
                       && childSheafs._GetContent().AsEnumerable().Any(row => row.AsInt("SheafTypeParent") == 4);
            }
        }


        public int DeleteInstruction()
        {
            // Cascade delete by UID: 0 when the data source reports success, -1 otherwise.
            if (DataSource.DeleteCascadeInstruction(UID))
                return 0;
            return -1;
        }

        public long SaveReport()
        {
            ApplyChanges();
            if (GuidHelper.IsNewObjectID(UID))
            {
                log.Error("SaveReport вызван для нового отчёта");
            }
            // A report edit is recorded as EDITMESSAGEREPORT. When the security context is
            // enabled, the same code is used to sign the instructions and operations before they
            // are sent.
            CreateOperations("EDITMESSAGEREPORT");
            if (SecurityContext.Current.Enabled)
            {
                SecurityContext.Current.BeginOperation();
                SignInstructions("EDITMESSAGEREPORT");
                SignOperations();
            }
            // The value returned by the AddReport operation is passed back to the caller after the
            // object is invalidated and the saved event is raised.
            long result = OperInstruction(InstructionEditType.AddReport);
            Invalidate();
            FireObjectSaved();
            return result;
        }
        public int InstructionTakeForWork()
        {
            // lockedInstruction tracks which object the error handlers must unlock. It starts as
            // this instance and switches to RelationObject once that object is locked in the
            // new-report branch.
            Instruction lockedInstruction = this;
            try
            {
                ApplyChanges();
                int returnValue;
                // A new report cannot exist on the server yet, so the lock is taken on the related
                // instruction, and the report is created by the TakeForWorkAsReport operation.
                if (IsReport && GuidHelper.IsNewObjectID(UID))
                {
                    returnValue = RelationObject.LockInstruction();
                    if (returnValue >= 0)
                    {
                        lockedInstruction = RelationObject;
                        dsInstruction.Instructions.LoadDataRow(dsInstruction.Instructions[0].ItemArray, false);
                        CreateOperations("TAKEMESSAGE");
                        //Наложение ЭЦП
                        if (SecurityContext.Current.Enabled)
                        {
                            SecurityContext.Current.BeginOperation();
                            SignInstructions("NEWREPORTVOC");
                            SignOperations();
                        }
                        // F_ID is pointed at the related instruction before the operation. The ID
                        // the server returns becomes this report's ID, and listeners are told
                        // about the change from the old ID to the new one.
                        dsInstruction.Instructions[0].F_ID = RelationObject.ID;
                        long newReportId = OperInstruction(InstructionEditType.TakeForWorkAsReport);
                        State = ObjectState.Changed;
                        long update = ID;
                        SetTempAttribute("ID", newReportId);
                        FireGuidChanged(update, ID);
                        dsInstruction.AcceptChanges();
                        returnValue = RelationObject.UnLockInstruction();
                        // After unlocking, the related instruction's Flags group is reloaded to
                        // pick up its state after the take-for-work.
                        RelationObject.LoadGeneric(GroupAttributes.Flags);
                    }
                    else
                    {
                        BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, "errTakeForWorkLock"));
                        return -1;
                    }
                }
                else
                    if (IsReport)
                    {
                        if (RelationObject != null)
                        {
                            RelationObject.ApplyChanges();
                            InstructionDataSet updDs = new InstructionDataSet();
                            updDs.Merge(RelationObject.dsInstruction.Instructions);
                            updDs.Merge(dsInstruction.Instructions);
                            dsInstruction.Instructions.Clear();
                            dsInstruction.Merge(updDs.Instructions);
                            dsInstruction.Instructions[0].F_INSTRUCTIONSTATE = (int)InstructionState.InWork;
                            dsInstruction.AcceptChanges();
                            if (SecurityContext.Current.Enabled)
                            {
                                Sign(1, "TAKEMESSAGE");
                            }
                            OperInstruction(InstructionEditType.TakeForWorkReport);
                            updDs.Clear();
                            updDs.Dispose();
                        }
                    }
                    else
                    {
                        // An ordinary instruction is locked, taken into work and unlocked. If the
                        // lock cannot be taken, the user gets a warning and -1 is returned without
                        // any exception.
                        returnValue = LockInstruction();
                        if (returnValue >= 0)
                        {
                            OperInstruction(InstructionEditType.TakeForWork);
                            dsInstruction.AcceptChanges();
                            returnValue = UnLockInstruction();
                        }
                        else
                        {
                            BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, "errTakeForWorkLock"));
                            return -1;
                        }
                    }
                // Success returns 1; every handled failure shows a message, unlocks
                // lockedInstruction and returns -1.
                return 1;
            }
            catch (SecurityClientException e)
            {
                SecurityHelper.ShowError(e, null, "errTakeForWork");
                lockedInstruction.UnLockInstruction();
                return -1;
            }
            catch (OperationDeniedException exception)
            {
                log.Error("InstructionTakeForWork: ", exception);
                // An incorrect-state denial gets its own message, errTakeForWorkNotActive. Any
                // other denial reason uses the general errTakeForWork message.
                var message = exception.Reason == OperationDeniedReason.IncorrectState.ToString() ? "errTakeForWorkNotActive" : "errTakeForWork";
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, message));
                lockedInstruction.UnLockInstruction();
                return -1;
            }
            catch (Exception exception)
            {
                log.Error("InstructionTakeForWork: ", exception);
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, "errTakeForWork"));
                lockedInstruction.UnLockInstruction();
                return -1;
            }
        }

        /// <summary>
        /// Подготовить и сохранить проект. Вызывается из Instruction.SaveObject().
        /// </summary>
        /// <returns>Результат сохранения</returns>
        public SendSaveResult SaveProject()
        {
            // If SaveObjectImpl throws, the exception propagates and no result is returned. Only
            // errors from the document operation step are captured in result.Error.
            var result = new SendSaveResult();

            // Особенность 3-й физической архитектуры: чтобы сохранить Null, нужно назначить пустое значение
            if (ReceiverList.Count == 0)
                Attributes["ReceiverID"] = null;

            SaveObjectImpl();
            // The forward marker is cleared after a successful save.
            forward = 0;

            result.Successful = true;
            result.ID = ID;

            try
            {
                result.DocumentOperationState = CreateDocOperForProject();
                if (Attachment != null)
                {
                    IObjectList instructions = Attachment["INSTRUCTIONS"];
                    // The attachment's INSTRUCTIONS list is marked for reload so that it shows the
                    // saved project.
                    instructions.NeedsReload = true;
                }
            }
            catch (Exception e)
            {
                result.Error = e;
            }
            return result;
        }

        public sealed override void SaveObject()
        {
            // An existing project report is saved through SaveReport, a new report through
            // InstructionTakeForWork (its return code is not checked), and a project instruction
            // through SaveProject. Any other combination throws an InstructionException.
            if (State != ObjectState.New && IsProjectReport)
            {
                log.Debug("SaveObject. Сохраняем отчет без новой версии.");
                SaveReport();
            }
            else
            {
                if (IsReport && State == ObjectState.New)
                {
                    log.Debug("SaveObject. Сохраняем новый проект отчета.");
                    int r = InstructionTakeForWork();
                }
                else if (IsProjectInstruction)
                {
                    log.Debug("SaveObject. Сохраняем проект поручения.");
                    SaveProject();
                }
                else
                {
                    log.Warn("SaveObject. Произошла попытка сохранить сообщение через " +
                        "некорректный сценарий.");
                    throw new InstructionException("SaveObject. Произошла попытка сохранить сообщение через " +
                        "некорректный сценарий.", log);
                }
            }

        }

        private void SaveObjectImpl()
        {
            try
            {
                SetInstructionDefaultAttr();
                ApplyChanges();
                // The operation code depends only on whether the object is new. It is used both to
                // record operations and to sign them.
                string operCode = (State == ObjectState.New) ? "NEWMESSAGE" : "EDITMESSAGE";
                CreateOperations(operCode);
                // The edit type is chosen by later flags overriding earlier ones: Forward, then
                // Replace, then AddRepetitionReport, with co-execution last. An instruction that
                // is both forwarded and repeated is saved as AddRepetitionReport.
                InstructionEditType editType =
                    State == ObjectState.New ? InstructionEditType.NewInstruction : InstructionEditType.EditInstruction;
                if (IsForward)
                    editType = InstructionEditType.Forward;
                if (IsReplaced)
                    editType = InstructionEditType.Replace;
                if (IsRepeated)
                    editType = InstructionEditType.AddRepetitionReport;
                if (IsCoExec)
                {
                    editType = SendType == MailSendingTypes.Report
                                   ? InstructionEditType.AddCoExecutionReport
                                   : InstructionEditType.AddCoExecution;
                }
                if (SecurityContext.Current.Enabled)
                {
                    SecurityContext.Current.BeginOperation();
                    SignInstructions(operCode);
                    SignOperations();
                }

                LoadNotes();
                
                // The object is unregistered before the save and registered again afterwards,
                // because the save gives it a new ID. The old UID is kept so that the change can
                // be announced.
                Guid oldID = UID;
                ObjectManager.Instance.UnregisterObject(this);
                bool isNewInstruction = IsNewInstruction;
                long relationId = SaveInstruction(editType);
                SetTempAttribute("ID", relationId);
                // The forwarding source is unlocked only when a new forwarded instruction was
                // created.
                if (IsForward && isNewInstruction) DataSource.UnlockObject(GuidHelper.GetGuid(ForwardingId));
                ObjectManager.Instance.RegisterObject(this);
                FireGuidChanged(oldID, UID);
                EventsPublisher.Instance.FireObjectGuidChanged(BusinessLayerContextProvider.BusinessContext.SynchronizationContext, this, new Events.ObjectGuidChangedEventArgs(oldID, UID));
                InstructionDataSet.InstructionsRow row = dsInstruction.Instructions[0];
                // The ID field of the first instruction row is refreshed from the new ID
                // attribute.
                SetValueField(row, dsInstruction.Instructions.F_IDColumn.ColumnName, "ID");
                if (IsProjectAny)
                    CopyNotes(relationId, null);
                // Saving a repeated report archives the report it repeats.
                if (IsRepeated && RelationObject != null)
                    RelationObject.MoveReportToArchive();
                if (IsProjectInstruction)
                {
                    long f = GuidHelper.ConvertToLong(FolderID);
                    // A project instruction is linked to its folder unless the folder value is 0
                    // or the Drafts root folder.
                    if (f != 0 && f != InstructionConstants.RootFolders.Drafts)
                        CreateInstructionLink(f);
                }

                Invalidate();
                State = ObjectState.Unchanged;
                FireObjectSaved();
            }
            catch (SecurityClientException e)
            {
                // Security failures are reported through ThrowSecurityError. Any other exception,
                // including an InstructionException raised while linking the folder, is wrapped
                // again with the localized errInstructionSave message.
                ThrowSecurityError(e, "errInstructionSave");
            }
            catch (Exception exception)
            {
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionSave");
                throw new InstructionException(message, exception, log);
            }
        }
    }
}
