/*
 * Saves, moves and sends instructions. Store and SaveProjectToFolder persist drafts and reports.
 * MoveToFolder looks at the source and target folders and chooses one of three actions: archive a
 * notification, send a project, or do a plain server-side move. Send runs the full dispatch: it
 * applies edits, expands group receivers into one instruction row each, validates, adds operation
 * rows, signs them when security is on, saves locally and calls the server. After a successful
 * send it copies notes and records document operations keyed by receiver. GroupSend redirects many
 * stored instructions to one shared recipient list and collects per-instruction failures instead
 * of stopping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces;

using CommonOperationResult = TalbeVia.Common.Client.ApiInterfaces.OperationResult;
using ValidationException = TalbeVia.Common.Interfaces.Exceptions.ValidationException;
using CommonTalbeViaResourceManager = TalbeVia.GuiBase.TalbeViaResourceManager;
using log4net;
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Collections;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ViewOperations;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;



namespace TalbeVia.BusinessObjects
{
	public sealed partial class Instruction : ObjectList,
        IProject<IInstruction>, IProject<INotification>,
        INewArchitecture
	{
        /// <summary>
        /// Persists through SaveObject and reports success. Any failure is logged and rethrown
        /// unchanged, so Succeed is the only value this method ever returns.
        /// </summary>
        public override StoreResult Store()
		{
			try
			{
				SaveObject();
				return StoreResult.Succeed;
			}
			catch (Exception ex)
			{
				log.Error("Ошибка при сохранении поручения", ex);
				// A bare throw keeps the original exception and its stack trace for the caller.
				throw;
			}
		}

        /// <summary>
        /// Saves the instruction as a project and then places it in targetFolder. A new report is
        /// taken into work instead of being saved directly. An existing report that is in work is
        /// saved as a report. Any other existing instruction is saved as a fresh copy under a new
        /// ID. A failure while creating document operations is stored in Error and not thrown, so
        /// Successful stays true in that case.
        /// </summary>
        public SendSaveResult SaveProjectToFolder(InstructionFolder targetFolder, IWindowInfo windowInfo)
        {
            SendSaveResult res = new SendSaveResult();
            
            // With no receivers, the receiver attribute is cleared so the saved record carries no
            // receiver.
            if(ReceiverList.Count == 0)
                Attributes["ReceiverID"] = null;
            
            // The folder is captured before any save, so the later comparison uses the folder the
            // instruction was in when the call began.
            InstructionFolder sourceFolder = GetCurrentFolder();
            
            if(State == ObjectState.New )
            {
                if (IsReport)
                {
                    // A negative result from taking the report into work aborts with Successful
                    // false. Nothing is saved or moved in that case.
                    if (InstructionTakeForWork() < 0)
                    {
                        res.Successful = false;
                        return res;
                    }
                    // After the report is taken into work, the related object is reloaded with all
                    // attributes.
                    RelationObject.LoadGeneric(GroupAttributes.All);
                }
                else
                    SaveObjectImpl();
            }
            else
            {
                if (IsReport && IsInWork)
                {
                    SaveReport();
                }
                else
                {
                    // Instead of updating in place, the object is removed from the factory
                    // registry, given a newly generated ID and marked New. SaveObjectImpl
                    // therefore inserts a copy under the new ID.
                    Factory.UnregisterObject(this);
                    SetTempAttribute("ID", GenerateNewID());
            
                    State = ObjectState.New; // Пометка сохраняемого объекта как нового
                    SaveObjectImpl();
                }
            }

            // The move runs only when the folder IDs differ. Saving into the current folder skips
            // MoveToFolder entirely.
            if (sourceFolder.ID != targetFolder.ID)
                MoveToFolder(sourceFolder, targetFolder, null, windowInfo);

        	res.Successful = true;

            try
            {
                res.DocumentOperationState = CreateDocOperForProject();
            }
            catch (Exception ex)
            {
                res.Error = ex;
            }

            return res;
        }

        /// <summary>
        /// Returns NotNeed when there is no attachment or no document operation type. Otherwise
        /// every user receiver is mapped to -1, rather than to a created instruction ID as in Send.
        /// Document operations are then created inside a BeginChange/EndChange pair on the attached
        /// document's operation list.
        /// </summary>
        private DocumentOperationResult.DocumentOperationStateType CreateDocOperForProject()
        {
            if (Attachment == null || DocOperationTypeId == Guid.Empty)
                return DocumentOperationResult.DocumentOperationStateType.NotNeed;

            // GetUsersOnly limits the keys to user receivers, so group entries get no document
            // operation here.
            var instructionReceiversIds = ReceiverList.GetUsersOnly().Select(x => x.ID).ToList();
            // читаем список операций текущего документа
            IModifiableRuntimeObjectList docOperations =
                DocOperationItem.FindDocOpersList(Attachment.ID);

            docOperations.BeginChange();
            var dsDocOperations = new Dictionary<Guid, decimal>();

            // Dictionary.Add throws ArgumentException if the same user ID appears twice in the
            // list.
            foreach (var item in instructionReceiversIds)
            	dsDocOperations.Add(item, -1);

            CreateDocumentOperation(dsDocOperations);

            docOperations.EndChange();

            return DocumentOperationResult.DocumentOperationStateType.Created;
        }

        /// <summary>
        /// Checks its preconditions in order and throws on the first failure: the project is saved,
        /// the current user may send, every receiver is a User or GroupUser, and IsAllTheSame
        /// holds. If an earlier mail-client send is found, the user must confirm an OK/Cancel
        /// question, and cancelling returns false. Failures inside SendToMailClient are rewrapped
        /// with the localized errInstructionCantSend message.
        /// </summary>
        public bool SendProjectToMailClient(IWindowInfo owner)
        {
            if (State == ObjectState.New)
            {
                throw new InstructionStateException("errInstructionProjectNotSaved", log);
            }

            if (!CanSendProjectToMailClient)
            {
                throw new InstructionStateException("errInstructionCantSend", log);
            }

            foreach (var receiver in ReceiverList)
            {
                switch (receiver.Type)
                {
                    case "User":
                    case "GroupUser":
                        break;
                    default:
                        throw new InstructionDataException("errInstructionServiceRecievers", log);
                }
            }

            if (!IsAllTheSame)
                throw new InstructionDataException("errInstructionAllTheSame", log);


            DateTime sendingDate;
            if (CheckAlreadySentToMailClient(out sendingDate))
            {
                // The question is formatted with the creation date, the type name and the previous
                // sending date. Any answer that is not true returns false without sending.
                if (!((bool)BusinessLayerContext.AskUser(owner,
                    new OperationResult(MessageType.Question, "qstSendToMailClientAgain",
                                        OperationResult.MessageButtonsType.OKCancel,
                                        new object[] {
                                            CreateDateTime.ToShortDateString(), InstructionTypeName,
                                            sendingDate.ToShortDateString()
                                        }))))
                    return false;
            }

            // The full load runs outside the try, so its exceptions propagate unwrapped. Only
            // SendToMailClient failures get the localized message.
            FullDataLoad();
            try
            {
                SendToMailClient();
            }
            catch (Exception ex)
            {
                string errMsg = CommonTalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionCantSend");
                throw new InstructionException(errMsg, ex, log);
            }
            
            return true;
        }

        /// <summary>
        /// True only for a project instruction, when the current user has both the MailClient and
        /// Form flags and the current user or their replacer is the creator.
        /// </summary>
        public bool CanSendProjectToMailClient
        {
            get
            {
                if (!IsProjectInstruction)
                {
                    return false;
                }

                if (!CurrentUserIsMailClient || !CurrentUserHasMailClientForm)
                {
                    return false;
                }
                if(!CurrentUserOrReplacerIsCreator)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Only the attribute value 1 counts as enabled. Every other value reads as false.
        /// </summary>
        public bool CurrentUserIsMailClient
        {
            get { return ((IObjectManager) ObjectManager.Instance).CurrentUser.Attributes.GetInt("MailClient") == 1; }
        }

        /// <summary>
        /// Like the MailClient flag, only the value 1 on the Form attribute counts.
        /// </summary>
        public bool CurrentUserHasMailClientForm
        {
            get { return ((IObjectManager) ObjectManager.Instance).CurrentUser.Attributes.GetInt("Form") == 1; }
        }

        /// <summary>
        /// Picks the action from the folders. Example: an active notification that is not a report,
        /// moved from Inbox to InboxArchive, is locked, archived and unlocked. A project moved from
        /// Drafts to an Outgoing-type folder is sent, then relocated from SentItems to that folder.
        /// Any other combination is a plain server move of this instruction's ID. Moved reports
        /// whether the chosen action completed.
        /// </summary>
        public MoveToFolderSaveResult MoveToFolder(InstructionFolder sourceFolder, InstructionFolder targetFolder, ICustomDialog customDialog, IWindowInfo windowInfo)
        {
            var res = new MoveToFolderSaveResult();
            long sourceFolderId = sourceFolder.ID;
            long targetFolderId = targetFolder.ID;

            if ((sourceFolderId == InstructionConstants.RootFolders.Inbox || sourceFolder.BaseFolderType == InstructionType.Arrived || sourceFolder.BaseFolderType == InstructionType.Rejected) 
                && (targetFolderId == InstructionConstants.RootFolders.InboxArchive || targetFolder.BaseFolderType == InstructionType.Archived)
                && IsNotification && !IsReport && IsActive)
            {
                try
                {
                    // A negative lock result throws here. The catch below then releases the lock
                    // and rewraps the error.
                    if (LockInstruction() < 0)
                    {
                        string msg = CommonTalbeViaResourceManager.Instance.GetString("MessagesGroup", "errorLockMoveToArchive");
                        throw new InstructionException(msg, log);
                    }
                    MoveNoticeToArchive();
                    UnLockInstruction();
                }
                catch (Exception ex)
                {
                    // The lock is released on any failure, including a failed lock. The error is
                    // rewrapped as errorMoveToArchive, so the specific message survives only as
                    // the inner exception.
                    UnLockInstruction();
                    string createErrMsg = CommonTalbeViaResourceManager.Instance.GetString("MessagesGroup", "errorMoveToArchive");
                    throw new InstructionException(createErrMsg, ex, log);
                }
                  
                    
                res.Moved = true;
                return res;
            }
            
            if (((sourceFolderId == InstructionConstants.RootFolders.Drafts || sourceFolder.BaseFolderType == InstructionType.Projects 
               || (sourceFolder.BaseFolderType == InstructionType.Rejected && IsProjectAny)) && (targetFolderId == InstructionConstants.RootFolders.SentItems || targetFolder.BaseFolderType == InstructionType.Outgoing)))
            {
                // Moving a project into an outgoing folder is treated as sending it, with UI
                // validation enabled.
                SendSaveResult sendRes = Send(customDialog, windowInfo);
                if (sendRes.Successful)
                {
                    // Sending places the new instruction in SentItems. A different outgoing-type
                    // target needs a second move keyed by the new ID from sendRes, not by this
                    // object's ID.
                    if (targetFolderId != InstructionConstants.RootFolders.SentItems)
                    {
                        try
                        {
                            SessionContext.CurrentContext.DataSource.MoveInstructionToFolder(sendRes.ID, InstructionConstants.RootFolders.SentItems, targetFolderId);
                        }
                        catch (Exception ex)
                        {
                            string createErrMsg = CommonTalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionMoveToFolder");
                            throw new InstructionException(createErrMsg, ex, log);
                        }
                    }
                }
                // The result copies the send outcome, and Moved mirrors its success. A failed send
                // leaves the instruction unmoved.
                res = new MoveToFolderSaveResult(sendRes) {Moved = sendRes.Successful};
                return res;
            }
          
            try
            {
                // The plain move uses this instruction's own ID and the original source folder.
                SessionContext.CurrentContext.DataSource.MoveInstructionToFolder(ID, sourceFolderId, targetFolderId);
            }
            catch (Exception ex)
            {
                string createErrMsg = CommonTalbeViaResourceManager.Instance.GetString("MessagesGroup", "errInstructionMoveToFolder");
                throw new InstructionException(createErrMsg, ex, log);
            }
            res.Moved = true;
            return res;
        }

        /// <summary>
        /// Статический метод. Команда вкл/выкл видимости команды 'Отправить сообщение' в меню формы
        /// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Needs to be refactored to non-static method")]
		public static bool HasSendRightsForType(long typeId)
        {
            // Флаг запроса на перегрузку. 
            VocabulariesLists.Instance["SENDINSTRUCTIONTYPERIGHTS"].NeedsReload = true;
            // Выбираем из справочника прав пользователя 'SENDINSTRUCTIONTYPERIGHTS'
            DataTable dt = VocabulariesLists.Instance["SENDINSTRUCTIONTYPERIGHTS"]._GetContent();

            // The rights vocabulary is marked for reload before being read, so each call reads
            // fresh rights. The result is true at the first row whose ID matches typeId.
            foreach (DataRow dr in dt.Rows)
            {
                // The boxed Equals matches only when the column value is itself a long equal to
                // typeId.
                if (dr["ID"].Equals(CommonUtils.ConvertTo<long>(typeId)))
                    return true;
            }
            return false;
        }

        public InstructionFolder GetCurrentFolder()
        {
            return InstructionFolder.GetByID(FolderID);
        }

        /// <summary>
        /// The dialog-based overload always validates with UI.
        /// </summary>
        public SendSaveResult Send(ICustomDialog dialog, IWindowInfo windowInfo)
        {
            return Send(true, dialog, windowInfo);
        }

        /// <summary>
        /// Returns a SendSaveResult whose Successful stays false when validation fails or the
        /// server rejects receivers. ID receives the server's ID for the main instruction. State
        /// becomes Exists only after the server call succeeds. Document operation errors are stored
        /// in Error rather than thrown.
        /// </summary>
        public SendSaveResult Send(bool validateWithUi, ICustomDialog dialog, IWindowInfo windowInfo)
        {
            log.Info("Send() вход.");
            log.InfoFormat("Receivers order: {0}", ReceiverList.Select(x => x.ID).LogList());

            var res = new SendSaveResult();
            // The attached document is checked first, and files are loaded fully. Pending edits
            // are applied before receivers are read.
            CheckAttachedDocumentExists();
            Files.EnsureMode(GroupAttributes.All);
			ApplyChanges();

            ReceiverCollection expandedReceivers = ReceiverList;
		    IList<string> notAllowedReceiversFromSendingGroups = new List<string>();

			// Expansion runs only when group receivers are present. It rebuilds the instruction
			// rows per individual receiver and collects the names of groups left empty, which
			// Validate then receives.
			if (WithGroups())
				expandedReceivers = ExpandInstructionTable(notAllowedReceiversFromSendingGroups);

            log.InfoFormat("expandedReceivers order after expanding: {0}", expandedReceivers.Select(x => x.ID).LogList());

			// With validateWithUi false, validation is skipped entirely and only a warning is
			// logged.
			if (validateWithUi)
			{
				if (!Validate(notAllowedReceiversFromSendingGroups, dialog, windowInfo))
				{
					log.InfoFormat("Отправка поручения не удалась, не прошла проверка. id={0}", UID);
					return res;
				}
			}
			else
				log.Warn("Send(), 3236: !validateWithUi");

            // Operation rows are added before signing, so SignOperations sees them.
            CreateOperations("NEWMESSAGE");

            // BeginOperation precedes signing. Instructions are signed before operations, and only
            // when security is enabled.
            if (SecurityContext.Current.Enabled)
            {
            	SecurityContext.Current.BeginOperation();
                SignInstructions("NEWMESSAGE");
                SignOperations();
            }

            // The local save comes before the server call, so the sent data includes the operation
            // rows and signatures.
            SaveLocally();

			try
			{
                InstructionEditType editType = GetEditType();
                // The edit type selects the server call. A repeated instruction with a related
                // object also has that related report moved to the archive.
                if (editType != InstructionEditType.EditNew)
                {
                    res.ID = SendInstruction(editType, windowInfo);
                    if(IsRepeated && RelationObject != null )
                        RelationObject.MoveReportToArchive();
                }
                else
					res.ID = SendInstruction(windowInfo);
			}
			catch (ValidationException ex)
			{
                log.Error("Send:", ex);
                // A ValidationException carrying per-object messages is turned into a dialog and a
                // failed result. The dialog lists every current receiver together with the
                // rejection messages. Without objects, the exception propagates.
                if (ex.Objects != null && ex.Objects.Count > 0)
                {
                    List<IRecieverInfo> notAllowedReceivers = new List<IRecieverInfo>();
                    foreach (SubjectInfo subject in ReceiverList) notAllowedReceivers.Add(subject);

                    Dictionary<CompoundKey, string> notAllowedSubjectsWithMessage = new Dictionary<CompoundKey, string>();
                    foreach (KeyValuePair<long, string> pair in ex.Objects)
                    {
                        // Keys are converted to CompoundKey. A duplicate converted key would make
                        // Add throw.
                        notAllowedSubjectsWithMessage.Add(CommonUtils.ConvertTo<CompoundKey>(pair.Key), CommonUtils.ConvertTo<string>(pair.Value));
                    }
                    // With no dialog, the failure is still returned, just without being shown.
                    if (dialog != null)
                        dialog.ShowDialog(CustomDialogTypes.DialogType.DeniedReceiversExist, notAllowedReceivers, notAllowedSubjectsWithMessage);
                    
                    res.Successful = false;
                    return res;
                }
                else
                {
                    throw;
                }
			}

            // Notes are copied for non-forwarded projects. Example: receivers A and B, initiator A
            // and report receiver C give A, B, C. CopyNotes then also adds the current user.
            if (IsProjectAny && !IsForward)
            {
                var il = expandedReceivers.Select(x => x.ID).ToList();
                if (InitiatorID != Guid.Empty)
                    if (!il.Contains(InitiatorID))
                        il.Add(InitiatorID);

                if (ReportReceiverID != Guid.Empty)
                    if (!il.Contains(ReportReceiverID))
                        il.Add(ReportReceiverID);
                CopyNotes(res.ID, il);
            }

            res.Successful = true;
			State = ObjectState.Exists;

            // Document operations are attempted only when there is an attachment. Their errors go
            // to Error, so the send still counts as successful.
            var doc = (Document) Attachment;
	        if (doc != null) {
                if (DocOperationTypeId != Guid.Empty)
                {
                    log.InfoFormat("expandedReceivers before select ids: {0}",
                          expandedReceivers.Select(x => x.ID).LogList());

                    var expandedReceiversIds = expandedReceivers.Select(x => x.ID).ToList();
                    log.DebugFormat("Send: операции листа согласования, {0} пользователей", expandedReceiversIds.Count);

                    try
                    {
                        // читаем список операций текущего документа
                        IModifiableRuntimeObjectList docOperations =
                            DocOperationItem.FindDocOpersList(doc.ID);

                        docOperations.BeginChange();
                        // Unlike the project path, keys map to the IDs of the instructions
                        // actually created for each receiver.
                        CreateDocumentOperation(GetCreatedInstructions(res.ID));
                        docOperations.EndChange();
                        res.DocumentOperationState = DocumentOperationResult.DocumentOperationStateType.Created;
                    }
                    catch (Exception ex) {
                        res.Error = ex;
                    }
                }
                else {
                    res.DocumentOperationState = DocumentOperationResult.DocumentOperationStateType.NotNeed;
                }

                // обновляем список операций с документом
                var instrList = (IModifiableRuntimeObjectList) doc["INSTRUCTIONS"];
                // The document's instruction list is flagged for reload in every attachment case,
                // whether or not operations were created.
                instrList.NeedsReload = true;
	        }

			log.Info("Send(). Выход.");
            return res;
        }

        /// <summary>
        /// Queries every instruction whose ID or ParentID equals mainInstructionID, meaning the
        /// main one and those created under it. Results are sorted by Order ascending, and each
        /// ReceiverID is mapped to its instruction ID. The dictionary is empty when no table comes
        /// back. A receiver appearing twice makes Add throw.
        /// </summary>
        private Dictionary<Guid, decimal> GetCreatedInstructions(long mainInstructionID)
        {
            var childIDconstraint = new AttributeConstraint(ConstraintOperations.Equal,
                this.GetAttributeByColumn("ID"),
                mainInstructionID);

            var parentIDconstraint = new AttributeConstraint(ConstraintOperations.Equal,
                this.GetAttributeByColumn("ParentID"),
                mainInstructionID);

            var constraint = new GroupConstraint(ConstraintGroups.Or, childIDconstraint, parentIDconstraint);

            var ds = DataSource.GetObjectsList(InstructionEntityName, -1, -1, GroupAttributes.MinimumWithRecovery, null,
                                               ConstraintSaver.ConstraintSave(constraint), null);

            var result = new Dictionary<Guid, decimal>();

            if (ds == null || ds.Tables.Count == 0)
                return result;

            DataTable data = ds.Tables[0];

            // Sorting through DefaultView and then ToTable yields rows in Order sequence for the
            // loop below.
            data.DefaultView.Sort = "Order ASC";
            var sortedData = data.DefaultView.ToTable();

            foreach (DataRow row in sortedData.Rows) {
                result.Add(row["ReceiverID"].GetGuid(), CommonUtils.ConvertTo<decimal>(row["ID"]));
            }
            return result;
        }

        /// <summary>
        /// Loads the NOTES child list with all attributes.
        /// </summary>
        private void LoadNotes()
        {
            ((ILoadable)((ObjectListContainer)this)["NOTES"]).LoadGeneric(GroupAttributes.All);
        }
        
        /// <summary>
        /// Copies notes from this instruction to toInstructionID, limited to the given receivers.
        /// The current user is appended to the caller's list, which the list is mutated to hold. A
        /// null list passes null limits to the data source, and the Guids are converted to long.
        /// </summary>
        public void CopyNotes(long toInstructionID, List<Guid> recievers)
        {
            if (recievers != null)
                if (!recievers.Contains(((IObjectManager)ObjectManager.Instance).CurrentUser.UID))
                    recievers.Add( ((IObjectManager)ObjectManager.Instance).CurrentUser.UID);
            List<long> lvls = null;
            if(recievers != null)
                lvls = recievers.Select(r => r.ConvertToLong()).ToList();

			DataSource.CopyNotes(ID, toInstructionID, lvls);
        }

		/// <summary>
		/// Checks the flags in this precedence order. Example: an instruction that is both
		/// forwarded and repeated yields ForwardInstruction. Co-execution by label yields
		/// CoExecAdd; any other sending type yields CoExecRequest.
		/// </summary>
		private InstructionEditType GetEditType()
		{
            if (IsForward) return InstructionEditType.ForwardInstruction;
            if (IsReplaced) return InstructionEditType.EditReplaced;
            if (IsRepeated) return InstructionEditType.CopyNew;
            if (IsRepeatedChain) return InstructionEditType.CopyChainStart;
            if (IsCoExec) return SendType == MailSendingTypes.ByLabel ? InstructionEditType.CoExecAdd : InstructionEditType.CoExecRequest; 
            return InstructionEditType.EditNew;
		}

		/// <summary>
		/// Binds this object to the DRAFTS list of the current user.
		/// </summary>
		protected override ContainerInfo GetContainerInfo()
		{
			var res = new ContainerInfo {EntityName = "CURRENTUSER", ListName = "DRAFTS"};

			return res;
		}

        /// <summary>
        /// Keeps only the receivers of receiverType. When some are dropped, they are removed from
        /// target as well, and the ref list is replaced. Example: a group expanding to three
        /// subjects, one of them not a User, shrinks to two, and the third leaves the cache. When
        /// nothing is dropped, both lists stay unchanged.
        /// </summary>
        private void FilterObjects(ref ReceiverCollection expandedReceivers, ReceiverCollection target, string receiverType)
        {
            var filteredReceivers = ReceiversManager.FilterObjects(expandedReceivers, receiverType);
            if (expandedReceivers.Count > filteredReceivers.Count)
            {
                // удалить из исходного
                foreach (SubjectInfo subjectInfo in expandedReceivers)
                    if (!filteredReceivers.Contains(subjectInfo))
                        target.Remove(subjectInfo);

                // заменить расширенное
                expandedReceivers = filteredReceivers;
            }
                
        }

        /// <summary>
        /// Rebuilds the instruction rows so each unique individual receiver gets its own row. Row i
        /// of the snapshot is matched to the i-th entry of ReceiverList. Example: receivers U1 and
        /// group G containing U2 and U1, with rows r0 and r1. U1 copies r0 with receiver U1, and G
        /// copies r1 with receiver U2. The repeated U1 is skipped, leaving two rows.
        /// </summary>
        private ReceiverCollection ExpandInstructionTable(IList<string> emptyGroups)
		{
            _expandedRecieverList = new ReceiverCollection();

            ReceiverCollection receiversList;

            InstructionDataSet.InstructionsDataTable existedInstructions = dsInstruction.Instructions;
            // Clone copies the schema and Merge copies the rows, so the snapshot survives the
            // Clear below.
            DataTable ordered = existedInstructions.Clone();
            ordered.Merge(existedInstructions);
            
            existedInstructions.Clear();

            int index = 0;

			var processedReceiversCache = new ReceiverCollection();
			foreach (SubjectInfo subjectInfo in ReceiverList)
            {
                switch (subjectInfo.Type)
                {
                    case "GroupUser":
                    case "PersonalGroupUser":
                        receiversList = ReceiverList.AddRecieversFromUserGroup(subjectInfo, processedReceiversCache);

                        // фильтруем
                        FilterObjects(ref receiversList, processedReceiversCache, "User");
                        break;
                    case "SendingGroupDepartment":
                    case "PrivateSendingGroupDepartment":
                        receiversList = ReceiverList.AddRecieversFromDepGroup(subjectInfo, processedReceiversCache);

                        // фильтруем
                        FilterObjects(ref receiversList, processedReceiversCache, "Department");
                        break;
                    case "SendingGroupOrgPartner":
                    case "PrivateSendingGroupOrgPartner":
                        receiversList = ReceiverList.AddRecieversFromOrgGroup(subjectInfo, processedReceiversCache);

                        // фильтруем
                        FilterObjects(ref receiversList, processedReceiversCache, "Organization");
                        break;
                    case "SendingGroupPartner":
                    case "PrivateSendingGroupPartner":
                        receiversList = ReceiverList.AddRecieversFromPartnerGroup(subjectInfo, processedReceiversCache);

                        // фильтруем
                        FilterObjects(ref receiversList, processedReceiversCache, "Citizen");
                        break;
                    default:
                        // Ordinary receivers pass through as a single-entry list without
                        // filtering.
                        receiversList = new ReceiverCollection {subjectInfo};
                        break;
                }
                // если после откидывания ненужного никого нет - запомнить пустую группу
                if (!receiversList.Any())
                    emptyGroups.Add(subjectInfo.Name);
                // добавить нужных в список
                foreach (SubjectInfo subj in receiversList)
                    if (!_expandedRecieverList.Contains(subj))
                    {
                        _expandedRecieverList.Add(subj);
                        // LoadDataRow with false keeps each new row in the Added state. Its
                        // receiver column is then overwritten with the subject ID.
                        existedInstructions.LoadDataRow(ordered.Rows[index].ItemArray, false);
                        existedInstructions[existedInstructions.Count-1].F_RECEIVER = subj.ID.ConvertToLong();
                    }
                // переходим на новое поручение
                index++;
                // очищаем коллекцию
                processedReceiversCache.Clear();
            }
            return _expandedRecieverList;
		}

        /// <summary>
        /// Adds one operation row of the named type for each instruction in the collection. An
        /// ESignature of 0 leaves SignatureVersion unset, and 2 selects SignVersionOnlyOperation.
        /// Any other value, including a missing attribute read as int.MinValue, selects
        /// SignVersionWithObject.
        /// </summary>
        private void CreateOperations(string operationTypeName)
        {
            long opId = VocabulariesLists.Instance.GetOperTypeIDByName(operationTypeName);
            IBusinessObject opType = VocabulariesLists.Instance["OPERTYPES"][(CompoundKey)opId];

			int signVersion = -1;
			switch (opType.Attributes.GetInt("ESignature", int.MinValue, int.MinValue))
			{
				case 0:
					signVersion = 0;
					break;
				case 2:
					signVersion = SignVersionOnlyOperation;
					break;
				default:
					signVersion = SignVersionWithObject;
					break;
			}


		    foreach (Instruction instruction in AsCollection)
		    {
		        InstructionDataSet.OperationsDataTable operTable = dsInstruction.Operations;
		        InstructionDataSet.OperationsRow opRow = operTable.NewOperationsRow();
                opRow.TypeID = opId;
		        opRow.InstructionID = instruction.ID;
		        if (signVersion != 0)
		            opRow.SignatureVersion = signVersion;
		        operTable.AddOperationsRow(opRow);
		    }
        }

		/// <summary>
		/// Throws on null input. For each ID it loads all attributes, replaces the receivers with
		/// the shared recipients and redirects. A failure is recorded with its message and the loop
		/// continues. The result counts the total but does not list successes.
		/// </summary>
		public static GroupSendResult GroupSend(GroupSendData resendData)
		{
			log.Info("Вход в метод 'Instruction.GroupSend'");
			if (resendData == null)
			{
				throw new ArgumentNullException("resendData");
			}

			var res = new GroupSendResult();
			res.TotalInstructionCount = resendData.Instructions.Count;

			foreach (long instructionId in resendData.Instructions)
			{
				try
				{
					var instruction = GetInstance(instructionId);
					instruction.Load("AllAttributes");
					instruction._receiverList = new ReceiverCollection();
                    foreach (long recipient in resendData.Recipients)
					{
                        // Each recipient long is converted to a Guid and added with group
                        // expansion. Name and other details are left null.
                        var id = CommonUtils.ConvertTo<Guid>(recipient);
						instruction._receiverList.AddReceiverWithExpand(new SubjectInfo(id, null, null, null));
					}

					instruction.Redirect(instruction.FindInstructionType());
				}
				catch (Exception ex)
				{
					res.FailedResendOperations.Add(new OperationResult(MessageType.Error, ex.Message));
				}
			}

			return res;
		}

		/// <summary>
		/// Builds a filter on the attribute's text, defaulting to this instruction. A null or empty
		/// value gives an IsNull constraint, so empty text matches unset rows rather than empty
		/// strings.
		/// </summary>
		private IConstraint CreateTextConstraint(string attributeName, Instruction instruction = null)
		{
			if (instruction == null)
				instruction = this;

			IAttribute attribute = Entity.GetAttribute(attributeName);
			string text = instruction.Attributes.GetString(attributeName);

			if (string.IsNullOrEmpty(text))
				return new AttributeConstraint(ConstraintOperations.IsNull, attribute, text);
			return new AttributeConstraint(ConstraintOperations.Equal, attribute, text);
		}

        /// <summary>
        /// Same pattern for Guid attributes: Guid.Empty becomes an IsNull constraint, and any other
        /// value an Equal constraint.
        /// </summary>
        private IConstraint CreateGuidConstraint(string attributeName, Instruction instruction = null)
        {
			if (instruction == null)
				instruction = this;

			IAttribute attribute = Entity.GetAttribute(attributeName);
            Guid guidValue = instruction.Attributes.GetGuid(attributeName);

			if (guidValue == Guid.Empty)
				return new AttributeConstraint(ConstraintOperations.IsNull, attribute, guidValue);
			return new AttributeConstraint(ConstraintOperations.Equal, attribute, guidValue);
        }
    }
}
