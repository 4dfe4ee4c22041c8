/*
 * Exposes an instruction's state as typed properties read from its Attributes store and reference
 * slots, and works out which of the current user's folders the instruction belongs in. Most flags
 * compare the "State" attribute with InstructionState or MailStates values, or compare a marker
 * string with "+". Role checks compare the current user's UserID with stored long IDs, and the
 * "OrReplacer" variants also accept an assistant. FolderID and BaseFolderName return an explicitly
 * set value first, then probe the current user's standard folders in a fixed order, and FolderID
 * finally derives a folder from role and state flags. ReceiversManager caches a
 * ListReceiversManager and rebuilds it when the instruction type or attachment changes.
 */
namespace TalbeVia.BusinessObjects
{
    #region Using directives.
    using System;
    using System.Data;
    using System.Linq;
    using log4net;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Utils;
    using static TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools;
    using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Exceptions;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.GuiBase;
    using TalbeVia.CommonConstants;
    #endregion


    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>
    {
        #region Object properties.
        /// <summary>
        /// The getter reads the RECEIVER reference slot. The setter accepts a single receiver only
        /// while Recivers is still empty.
        /// </summary>
        public IIdentifiableBusinessObject Receiver
        {
            get
            {
                log.Debug("Свойство Receiver, get");
                return this.GetReference("RECEIVER");
            }

            set
            {
                // Once Recivers holds any entry, the setter throws with a localized message
                // instead of replacing the receiver list.
                if (Recivers.Count() > 0)
                {
                    throw new InstructionReceverListExistException(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errReceverListExist"), log);
                }
                
                // The value is registered through AddReceiver before it is stored in the RECEIVER
                // slot, so if AddReceiver throws, the slot keeps its old value.
                this.AddReceiver(value);
                base.SetReference("RECEIVER", value);
            }
        }

        /// <summary>
        /// Looks up ReceiverID in the USERS vocabulary table and is true only when that row's
        /// Automated column reads exactly "+".
        /// </summary>
        public bool RecieverAutomated
        {
            get
            {
                log.Debug("Свойство RecieverAutomated, get");
                bool isAutomatic = false;
                DataTable userTable = VocabulariesLists.Instance["USERS"]._GetContent();
                DataRow userRow = userTable.Rows.FindEx(ReceiverID);
                // A receiver with no row in USERS leaves the result false.
                if (userRow != null)
                {
                    isAutomatic = userRow["Automated"].ToString() == "+";
                }

                return isAutomatic;
            }
        }

        /// <summary>
        /// The setter casts the value, so a non-null value must implement
        /// IIdentifiableBusinessObject or an InvalidCastException is raised.
        /// </summary>
        public IBusinessObject ReportReceiver
        {
            get
            {
                log.Debug("Свойство ReportReceiver, get");
                return this.GetReference("REPORTRECEIVER");
            }

            set
            {
                SetReference("REPORTRECEIVER", (IIdentifiableBusinessObject)value);
            }
        }

        public IBusinessObject ResponsibleExecutor
        {
            get
            {
                log.Debug("Свойство ResponsibleExecutor, get");
                return this.GetReference("RESPONSIBLEEXECUTOR");
            }
        }

        public IBusinessObject Initiator
        {
            get
            {
                log.Debug("Свойство Initiator, get");
                return this.GetReference("INITIATOR");
            }
        }

        /// <summary>
        /// The Guid form of the InitiatorID attribute. LInitiatorID reads the same attribute as a
        /// long, and writes go through SetInitiatorId.
        /// </summary>
        public Guid InitiatorID
        {
            get
            {
                return this.Attributes.GetGuid("InitiatorID");
            }

            set
            {
                SetInitiatorId(value);
            }
        }

        public long LInitiatorID
        {
            get
            {
                return this.Attributes.GetLong("InitiatorID");
            }
        }

        /// <summary>
        /// CreatorID and LCreatorID read the same "CreatorID" attribute, as a Guid and as a long.
        /// </summary>
        public Guid CreatorID
        {
            get
            {
                return this.Attributes.GetGuid("CreatorID");
            }
        }

        public long LCreatorID
        {
            get
            {
                return this.Attributes.GetLong("CreatorID");
            }
        }

        /// <summary>
        /// Resolves the folder in priority order: an explicit override, then the derived default
        /// for new objects, then the first FOLDERS row, then the user's standard folders, and
        /// finally the derived default.
        /// </summary>
        public Guid FolderID
        {
            get
            {
                // A non-empty value set through the setter wins over every lookup.
                if (folderID != Guid.Empty)
                    return folderID;
                // A new instruction is not yet listed anywhere, so its folder comes from its role
                // and state flags.
                if (this.State == ObjectState.New)
                    return GetDefaultFolderID();
                IObjectList foldersObject = this["FOLDERS"];
                // When a FOLDERS list is present, LoadGeneric runs and the list is fetched again
                // so its content reflects the loaded data.
                if (foldersObject != null)
                {
                    this.LoadGeneric();
                    foldersObject = this["FOLDERS"];
                }
                // Only the first FOLDERS row is used, and its FolderRef column becomes the result.
                if (foldersObject != null && foldersObject._GetContent() != null && foldersObject._GetContent().Rows.Count > 0)
                {
                    DataRow fRow = foldersObject._GetContent().Rows[0];
                    return GuidHelper.GetGuid(fRow["FolderRef"]);
                }
                else if (ObjectManager.Instance.CurrentUser["INBOX"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["INBOX"].UID;
                else if (ObjectManager.Instance.CurrentUser["DRAFTS"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["DRAFTS"].UID;
                else if (ObjectManager.Instance.CurrentUser["SENTITEMS"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["SENTITEMS"].UID;
                else if (ObjectManager.Instance.CurrentUser["UNDERCONTROL"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["UNDERCONTROL"].UID;
                else if (ObjectManager.Instance.CurrentUser["EXECUTIONCONTROL"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["EXECUTIONCONTROL"].UID;
                else if (ObjectManager.Instance.CurrentUser["INBOXARCHIVE"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["INBOXARCHIVE"].UID;
                else if (ObjectManager.Instance.CurrentUser["SENTITEMSARCHIVE"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["SENTITEMSARCHIVE"].UID;
                else if (ObjectManager.Instance.CurrentUser["CONTROLDISABLED"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["CONTROLDISABLED"].UID;
                else if (ObjectManager.Instance.CurrentUser["EXECUTIONCONTROLARCHIVE"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["EXECUTIONCONTROLARCHIVE"].UID;
                else
                    return GetDefaultFolderID();
            }
            // Setting Guid.Empty turns the override off, so the getter resolves the folder again.
            set
            {
                folderID = value;
            }
        }

        /// <summary>
        /// Rebuilds the cached manager when there is none, when its MailType differs from
        /// InstructionTypeID, or when its Document is not the current Attachment. Process runs
        /// right after each rebuild.
        /// </summary>
        public ListReceiversManager ReceiversManager
        {
            get
            {
                if (_receiversManager == null || _receiversManager.MailType != this.InstructionTypeID || _receiversManager.Document != Attachment)
                {
                    _receiversManager = new ListReceiversManager(this.InstructionTypeID, GetAllReceiversTypes(), Attachment);
                    _receiversManager.Process();
                }

                return _receiversManager;
            }
        }

        /// <summary>
        /// Reads ReceiversManager first, so a stale manager is rebuilt and processed and then
        /// processed a second time here.
        /// </summary>
        public void UpdateReceiversManager()
        {
            ReceiversManager.Process();
        }

        /// <summary>
        /// Tries the branches in order and returns the first match, so a user who holds several
        /// roles gets the earliest folder. For example, a non-report instruction in the Fulfiled
        /// state whose current user is only its receiver misses INBOX, because that branch needs
        /// IsReport for IsDone. It also misses SENTITEMS, UNDERCONTROL and EXECUTIONCONTROL, and
        /// lands in INBOXARCHIVE.
        /// </summary>
        private Guid GetDefaultFolderID()
        {
            // Because && binds tighter than ||, this reads as three alternatives: active and the
            // user is the receiver, in work as a non-report for the receiver or a co-worker, or a
            // done report for the receiver.
            if (this.IsActive && CurrentUserIsReceiver 
                || this.IsInWork && !IsReport &&  (CurrentUserIsReceiver || IsCoWorker) 
                || this.IsDone && IsReport && CurrentUserIsReceiver)
            {
                return ObjectManager.Instance.CurrentUser["INBOX"].UID;
            }
            else if ((CurrentUserIsCreator || CurrentUserIsInitiator)
                && (!IsReport && (IsActive || IsInWork || IsDone) || IsReport && IsDone))
            {
                return ObjectManager.Instance.CurrentUser["SENTITEMS"].UID;
            }
            else if (CurrentUserIsReportResiver && IsReport && !IsNotification && (IsActive || IsInWork || IsDone))
            {
                return ObjectManager.Instance.CurrentUser["UNDERCONTROL"].UID;
            }
            else if (CurentUserIsExecAuditor && !IsReport && (IsActive || IsInWork || IsDone))
            {
                return ObjectManager.Instance.CurrentUser["EXECUTIONCONTROL"].UID;
            }
            else if (CurrentUserIsReceiver && (!IsReport && (IsDone || IsCanceled || IsDeleted || IsApproved)
                || IsReport && (IsCanceled || IsDeleted || IsApproved)))
            {
                return ObjectManager.Instance.CurrentUser["INBOXARCHIVE"].UID;
            }
            else if ((CurrentUserIsCreator || CurrentUserIsInitiator || CurrentUserIsReportResiver)
                && (!IsReport && (IsCanceled || IsDeleted || IsApproved) || IsReport && IsApproved))
            {
                return ObjectManager.Instance.CurrentUser["SENTITEMSARCHIVE"].UID;
            }
            else if (CurrentUserIsReportResiver && IsReport && !IsNotification && (IsCanceled || IsDeleted || IsApproved))
            {
                return ObjectManager.Instance.CurrentUser["CONTROLDISABLED"].UID;
            }
            else if (CurentUserIsExecAuditor && !IsReport && (IsCanceled || IsDeleted || IsApproved))
            {
                return ObjectManager.Instance.CurrentUser["EXECUTIONCONTROLARCHIVE"].UID;
            }
            else 
                return GuidHelper.GetGuid(InstructionConstants.RootFolders.Drafts);
        }

        /// <summary>
        /// Returns a non-null override when one is set. Otherwise it probes the same folders in the
        /// same order as FolderID and returns the first containing folder's Name, falling back to
        /// the literal "DRAFTS".
        /// </summary>
        public string BaseFolderName
        {
            get
            {
                if (basefolderName != null)
                    return basefolderName;
                if (ObjectManager.Instance.CurrentUser["INBOX"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["INBOX"].Name;
                else if (ObjectManager.Instance.CurrentUser["DRAFTS"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["DRAFTS"].Name;
                else if (ObjectManager.Instance.CurrentUser["SENTITEMS"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["SENTITEMS"].Name;
                else if (ObjectManager.Instance.CurrentUser["UNDERCONTROL"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["UNDERCONTROL"].Name;
                else if (ObjectManager.Instance.CurrentUser["EXECUTIONCONTROL"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["EXECUTIONCONTROL"].Name;
                else if (ObjectManager.Instance.CurrentUser["INBOXARCHIVE"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["INBOXARCHIVE"].Name;
                else if (ObjectManager.Instance.CurrentUser["SENTITEMSARCHIVE"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["SENTITEMSARCHIVE"].Name;
                else if (ObjectManager.Instance.CurrentUser["CONTROLDISABLED"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["CONTROLDISABLED"].Name;
                else if (ObjectManager.Instance.CurrentUser["EXECUTIONCONTROLARCHIVE"].Contains(this))
                    return ObjectManager.Instance.CurrentUser["EXECUTIONCONTROLARCHIVE"].Name;
                else
                    return "DRAFTS";
            }
            set
            {
                basefolderName = value;
            }
        }

        /// <summary>
        /// ReportReceiverID and LReportReceiverID read the same attribute, as a Guid and as a long.
        /// </summary>
        public Guid ReportReceiverID
        {
            get
            {
                return this.Attributes.GetGuid("ReportReceiverID");
            }
        }

        public long LReportReceiverID
        {
            get
            {
                return this.Attributes.GetLong("ReportReceiverID");
            }
        }

        public Guid ReceiverID
        {
            get
            {
                return this.Attributes.GetGuid("ReceiverID");
            }
        }

        public Guid ExecAuditorID
        {
            get
            {
                return this.Attributes.GetGuid("ExecAuditorID"); 
            }
        }


        /// <summary>
        /// Supplies the list name that the ObjectList base class uses for this type.
        /// </summary>
        protected override string ListName
        {
            get
            {
                return "FILES";
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// True when PersonalInstructions has no entry with a non-empty Key. Entries keyed by
        /// Guid.Empty are ignored, and an empty collection also gives true.
        /// </summary>
        public bool IsAllTheSame
        {
            get
            {
                var personalReceivers = from persInstr in PersonalInstructions where persInstr.Key != Guid.Empty select persInstr;
                return personalReceivers.Count() == 0;
            }
        }

        public bool IsReportDone
        {
            get
            {
                return IsReport && IsDone;
            }
        }

        public bool IsProjectInstruction
        {
            get
            {
                // State is read as a decimal here and compared with MailStates, while other flags
                // read the same attribute as an int and compare it with InstructionState.
                decimal state = this.Attributes.GetDecimal("State");

                return state == (decimal)MailStates.MailIsProject;
            }
        }

        public bool IsCoExecProject
        {
            get
            {
                decimal state = this.Attributes.GetDecimal("State");

                return state == (decimal)MailStates.ExecutiveControlMail;
            }
        }

        /// <summary>
        /// A report in work counts as a project. Otherwise this gives the same result as
        /// IsProjectInstruction.
        /// </summary>
        public bool IsProjectAny
        {
            get
            {
                if (IsProjectReport)
                {
                    return true;
                }
                
                decimal state = this.Attributes.GetDecimal("State");

                return state == (decimal)MailStates.MailIsProject;
            }
        }

        public bool IsProjectReport
        {
            get
            {
                return IsReport && IsInWork;
            }
        }

        /// <summary>
        /// Compares ReportFlag with the localized "textPlus" resource string rather than with a
        /// literal "+". A missing attribute reads as false.
        /// </summary>
        public bool IsReport
        {
            get
            {
                string value = this.Attributes.GetString("ReportFlag");
                if (value == null)
                    return false;
                string TEXTPLUS = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textPlus");
                return value == TEXTPLUS;
            }
        }

        /// <summary>
        /// Reads UseControl against the localized "textPlus" resource. IsSendReport reads the same
        /// attribute against a literal "+", so the two agree only when that resource is "+".
        /// </summary>
        public bool IsTask
        {
            get
            {
                string value = this.Attributes.GetString("UseControl");
                if (value == null)
                    return false;
                string TEXTPLUS = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textPlus");
                return value == TEXTPLUS;
            }
        }

        /// <summary>
        /// An instruction counts as a notification whenever HasControl reports no control for it.
        /// </summary>
        public bool IsNotification
        {
            get
            {
                return !(HasControl(this));
            }
        }

        public bool IsExistingProject
        {
            get
            {
                return IsProjectAny && !IsNewInstruction;
            }
        }

        /// <summary>
        /// Any stored value other than "+", including a missing one, reads as false. The setter
        /// writes "+" or "-" through SetAttributeValue.
        /// </summary>
        public bool RequestReadNotification
        {
            get
            {
                string value = this.Attributes.GetString("DeliveryNotice");
                if (value == null)
                    return false;
                return value == "+";
            }
            set
            {
                string value_ = value ? "+" : "-";
                SetAttributeValue(Guid.Empty, "DeliveryNotice", value_);
            }
        }

        /// <summary>
        /// Uses the same "+"/"-" convention as RequestReadNotification, stored in ConfMessage.
        /// </summary>
        public bool IsConfedentional
        {
            get
            {
                string value = this.Attributes.GetString("ConfMessage");
                if (value == null)
                    return false;
                return value == "+";
            }
            set
            {
                string v = value ? "+" : "-";
                SetAttributeValue(Guid.Empty, "ConfMessage", v);
            }
        }

        /// <summary>
        /// All the single-state flags compare one "State" attribute, so at most one of IsActive,
        /// IsInWork, IsDone, IsDeleted and IsCanceled is true at a time.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.Attributes.GetInt("State") == (int)InstructionState.Active;
            }
        }

        public bool IsRedirect
        {
            get
            {
                // True only when RedirectFlag reads exactly 1.
                return 1.Equals(this.Attributes.GetInt("RedirectFlag"));
            }
        }

        public bool IsInWork
        {
            get
            {
                return this.Attributes.GetInt("State") == (int)InstructionState.InWork;
            }
        }

        public bool IsReplacedInWork
        {
            get
            {
                // A non-zero WorkerID counts as replaced in work.
                return this.Attributes.GetLong("WorkerID") != 0;
            }
        }

        /// <summary>
        /// True when WorkerID is the current user or a user the current user is an assistant for.
        /// </summary>
        public bool CurrentUserOrReplacerIsWorker
        {
            get
            {
                long workerID = this.Attributes.GetLong("WorkerID");
                if (workerID == ObjectManager.Instance.CurrentUser.UserID)
                    return true;
                return ObjectManager.Instance.CurrentUser.IsAssistantFor(workerID);
            }
        }

        public bool IsDone
        {
            get
            {
                return this.Attributes.GetInt("State") == (int)InstructionState.Fulfiled;
            }
        }

        public bool IsDeleted
        {
            get
            {
                return this.Attributes.GetInt("State") == (int)InstructionState.Deleted;
            }
        }

        public bool IsCanceled
        {
            get
            {
                return this.Attributes.GetInt("State") == (int)InstructionState.Declined;
            }
        }

        /// <summary>
        /// Approval means the Finished state for reports and ordinary instructions, and the Read
        /// state for notifications. IsReport is checked first, so a report always uses Finished.
        /// </summary>
        public bool IsApproved
        {
            get
            {
                int state = this.Attributes.GetInt("State");
                if (this.IsReport)
                {
                    return state == (int)InstructionState.Finished;
                }
                else if (this.IsNotification)
                {
                    return state == (int)InstructionState.Read;
                }
                else
                {
                    return state == (int)InstructionState.Finished;
                }
            }
        }

        public bool IsSendReport
        {
            get
            {
                return this.Attributes.GetString("UseControl") == "+";
            }
        }

        public bool ShouldReceiveTaskAutomatically
        {
            get
            {
                // Always false, whatever the attributes hold.
                return false;
            }
        }

        /// <summary>
        /// The current user must match ReportReceiverID exactly. The OrReplacer variant below also
        /// accepts an assistant.
        /// </summary>
        public bool CurrentUserIsReportResiver
        {
            get
            {
                return ObjectManager.Instance.CurrentUser.UserID == this.Attributes.GetLong("ReportReceiverID");
            }
        }

        public bool CurrentUserOrReplacerIsReportResiver
        {
            get
            {
                long workerID = this.Attributes.GetLong("ReportReceiverID");
                if (ObjectManager.Instance.CurrentUser.UserID == workerID)
                    return true;
                return TalbeVia.BusinessObjects.Base.SessionContext.CurrentContext.ObjectManager.CurrentUser.IsAssistantFor(workerID);

            }
        }

        /// <summary>
        /// The same two checks as above, made against ExecAuditorID.
        /// </summary>
        public bool CurentUserIsExecAuditor
        {
            get
            {
                return ObjectManager.Instance.CurrentUser.UserID == this.Attributes.GetLong("ExecAuditorID");
            }
        }

        public bool CurentUserOrReplacerIsExecAuditor
        {
            get
            {
                long workerID = this.Attributes.GetLong("ExecAuditorID");
                if (ObjectManager.Instance.CurrentUser.UserID == workerID)
                    return true;
                return TalbeVia.BusinessObjects.Base.SessionContext.CurrentContext.ObjectManager.CurrentUser.IsAssistantFor(workerID);
            }
        }

        /// <summary>
        /// A non-zero OperationID marks a document operation. DocOperationTypeId reads the same
        /// attribute as a Guid.
        /// </summary>
        public bool IsDocOperaion
        {
            get
            {
                return this.Attributes.GetLong("OperationID") != 0;
            }
        }

        public Guid DocOperationTypeId
        {
            get
            {
                return this.Attributes.GetGuid("OperationID");
            }
        }

        /// <summary>
        /// The name and caption lookups convert the operation Guid to an int before querying the
        /// vocabulary.
        /// </summary>
        public string DocOperationTypeName
        {
            get
            {
                return VocabulariesLists.Instance.GetOperTypeNameByID(DocOperationTypeId.ConvertToInt());
            }
        }

        /// <summary>
        /// Switches OPERTYPES to the Main attribute group before selecting MenuCaption by ID. It
        /// throws BusinessLayerException when no row matches and uses the first row when several
        /// match.
        /// </summary>
        private string DocOperationTypeActionName
        {
            get
            {
                IRuntimeObjectList operTypes = VocabulariesLists.Instance["OPERTYPES"];
                ((ILoadable)operTypes).EnsureMode(GroupAttributes.Main);
                var rows = operTypes.SelectMembers("MenuCaption", "ID=@1", DocOperationTypeId);
                if (rows.Count == 0)
                {
                    throw new BusinessLayerException(log, string.Format("Не найден тип операции {0}", DocOperationTypeId));
                }
                return rows[0].GetString("MenuCaption");
            }
        }

        public string DocOperationTypeCaption
        {
            get
            {
                return VocabulariesLists.Instance.GetOperTypeDisplayNameByID(DocOperationTypeId.ConvertToInt());
            }
        }

        /// <summary>
        /// The setter writes straight into Attributes, unlike the flag setters, which use
        /// SetAttributeValue.
        /// </summary>
        public int SendTypeId
        {
            get
            {
                return this.Attributes.GetInt("SendTypeID");
            }
            set
            {
                this.Attributes["SendTypeID"] = value;
            }
        }

        public string SendTypeName
        {
            get
            {
                return this.Attributes.GetString("SendType");
            }
        }

        /// <summary>
        /// Builds a new SendTypeBuilder from SendTypeId on every read, so the result follows the
        /// current SendTypeID attribute.
        /// </summary>
        public TalbeVia.Common.Interfaces.CommonTypes.MailSendingTypes SendType
        {
            get
            {
                return new TalbeVia.CommonTypes.Utils.SendTypeBuilder(SendTypeId).SendType;
            }
        }
        #endregion
    }
}
