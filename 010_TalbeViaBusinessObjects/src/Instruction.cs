/*
 * Instruction represents a task or notification message. It keeps its main data row and a
 * PersonalInstructionsCollection of per-receiver messages keyed by receiver Guid, in which
 * Guid.Empty maps to the instance itself. The explicit IProject<IInstruction> and
 * IProject<INotification> members add personal messages through CreateEmptyInstructionProject,
 * which calls Create, stores the result in PersonalInstructions and adds the receiver to
 * ReceiverList. Factory methods either go through the ObjectManager registry (GetInstruction,
 * GetWithoutRelationObject) or bypass it (GetNoCache, CreateFromRow). GetAttrbuteValue and
 * SetAttributeValue choose between the main and personal attributes by instructionPageType, which
 * Create derives from IsTask and IsReport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Instructions.InstructionPageTypes;
using TalbeVia.BusinessObjects.Registry;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.Services.InstructionSendingStatistics;
using TalbeVia.Common.Client.Interfaces.Services.MailStorageLoader;
using TalbeVia.Common.Client.Interfaces.Services.VocabularyContentProvider;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.FileArchive;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.ObjectListViewExtension;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    [EntityName("INSTRUCTION")]
    [PublicInterface(typeof(IMessage))]
    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>, INewArchitecture, ISyncLoadable, IInstruction, INotification, IReport
    {
        private const int SignVersionOnlyOperation = 65537;
        private const int SignVersionWithObject = 65539;

        private const string InstructionEntityName = "INSTRUCTION";
        ReceiverCollection _expandedRecieverList;
        private PersonalInstructionsCollection _personalInstructions;
        /// <summary>
        /// Created fresh in InitInstruction; NextChainID reads and writes only the first row of its
        /// Instructions table.
        /// </summary>
        internal InstructionDataSet dsInstruction;
        /// <summary>
        /// Always points at dsInstruction.Instructions; both are assigned together in
        /// InitInstruction.
        /// </summary>
        private InstructionDataSet.InstructionsDataTable tbInstruction;
        ListReceiversManager _receiversManager;
        #region Сведения о подписи о/е

        private long? _serverObjectID;
        private byte[] _signature;
        private int _signatureVersion;
        private bool _isServerObjectIdLoaded;
        private bool _isSignatureChecked;
        private DocumentBindingMode _documentBindingMode;
        private SignatureVersion[] _currentSignatureVersion;
        private bool _isSignatureValid;
        private bool _isSignatureRequired;
        private bool _isSignatureChanged;
        private bool _isSignatureSaved;

        #endregion
        Size instructionFormSize;
        Point instructionFormLocation;
        private Instruction _mainInstruction;
        private ReportResult _reportResult;

        IBusinessObject IProject<IInstruction>.ResponsibleExecutor
        {
            get { return ResponsibleExecutor; }
        }
        IInstruction IProject<IInstruction>.MainMessage
        {
            // For IInstruction the main message is this instance, while the INotification
            // implementation below returns the MainMessage property instead.
            get { return this; }
        }
        IEnumerable<IBusinessObject> IProject<IInstruction>.Receivers 
        {
            get{ return Recivers; } 
        }

        IEnumerable<IInstruction> IProject<IInstruction>.MessageList
        {
            get { return AsCollection; }
        }

        IInstruction IProject<IInstruction>.AddPersonalMessage(IBusinessObject member)
        {
            // The personal task gets this project's SendTypeId, replacing the controlled default
            // send type that Create assigned.
            Instruction result = CreateEmptyInstructionProject(member, true);
            result.SendTypeId = SendTypeId;
            return result;
        }
        
        void IProject<IInstruction>.AddReceiver(IBusinessObject receiver)
        {
            AddReceiver(receiver);
        }

        void IProject<IInstruction>.RemoveReceiver(IBusinessObject receiver)
        {
            RemoveReceiver(receiver);
        }

        /// <summary>
        /// The type comes from this instruction's InstructionTypeID attribute, so Create throws
        /// InstructionException when that type is flagged as a report. The new project is stored
        /// under the member's ID attribute converted to a Guid, and the member is then added to
        /// ReceiverList.
        /// </summary>
        private Instruction CreateEmptyInstructionProject(IBusinessObject member, bool useControl)
        {
            long type = Attributes.GetLong("InstructionTypeID");
            Instruction result = Create(type, useControl);
            PersonalInstructions.Add(GuidHelper.GetGuid((member.Attributes)["ID"]), result);
            AddReceiver(member);
            return result;
        }

        private void AddReceiver(IBusinessObject receiver)
        {
            // Both receiver helpers work through ReceiverList, which is created on first access,
            // so no prior setup is needed.
            var member = ReceiverCollection.GetMemberInfo(receiver);
            ReceiverList.AddReceiverWithExpand(member); 
        }

        private void RemoveReceiver(IBusinessObject receiver)
        {
            var member = ReceiverCollection.GetMemberInfo(receiver);
            // Only ReceiverList is changed here; any entry for the receiver in
            // PersonalInstructions stays in place.
            ReceiverList.Remove(member);  
        }

        IBusinessObject IProject<INotification>.ResponsibleExecutor
        {
            get { return ResponsibleExecutor; }
        }

        INotification IProject<INotification>.MainMessage
        {
            get { return MainMessage; }
        }

        IEnumerable<IBusinessObject> IProject<INotification>.Receivers
        {
            get { return Recivers; }
        }

        IEnumerable<INotification> IProject<INotification>.MessageList
        {
            get { return AsCollection; }
        }

        INotification IProject<INotification>.AddPersonalMessage(IBusinessObject member)
        {
            // Notifications are created with useControl false and keep the non-controlled send
            // type set by Create.
            Instruction result = CreateEmptyInstructionProject(member, false);
            return result;
        }

        void IProject<INotification>.AddReceiver(IBusinessObject receiver)
        {
            AddReceiver(receiver);
        }

        void IProject<INotification>.RemoveReceiver(IBusinessObject receiver)
        {
            RemoveReceiver(receiver);
        }

        public override IRuntimeObjectList this[string listName]
        {
            get
            {
                log.Debug("Свойство this[string], get");
                // Only the exact name "FILES" is served from Files; every other list name falls
                // back to the base indexer.
                if (listName == "FILES") return CommonUtils.Cast<IRuntimeObjectList>(Files);
                return base[listName];
            }
        }

        public ReceiverCollection ReceiverList
        {
            get
            {
                // The constructor resets _receiverList to null, so the collection is created on
                // first use.
                if (_receiverList == null)
                    _receiverList = new ReceiverCollection();
                return _receiverList;
            }
        }

        ///<summary>
        /// Конструктор
        ///</summary>
        /// <param name="objectData">Строка с данными по документу</param>
        public Instruction(DataRow objectData): this(objectData, true, true)
        {
            
        }

        /// <summary>
        /// With loadData false, InitData is not called here, so the caller can register the object
        /// first (GetWithoutRelationObject) or skip loading (GetNoCache). InitInstruction always
        /// runs before InitData, so dsInstruction and PersonalInstructions exist when data is
        /// loaded. AdjustExecDateInterval runs in both cases.
        /// </summary>
        private Instruction(DataRow objectData, bool setRelation, bool loadData): base(objectData)
        {
            _receiverList = null;
            IsFullData = false;
            _attachedDocument = null;
            edited = true;
            replaced = false;
            forward = 0;
            _relationObject = null;
            newReport = false;
            oldInstructionData = new DataSet();
            raw = null;
            // The trailing CRLF makes any text appended after this notice start on a new line.
            redirectedMessageText = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "noticeReiderctedMessage") + "\r\n";
            _serverObjectIds = new List<long>();
            folderID = Guid.Empty;
            basefolderName = null;
            instructionPageType = InstructionConstants.MailPageType.Undefined;
            log.Debug("Конструктор, принимающий строку данных");
            InitInstruction();
            log.DebugFormat("Создается поручение id={0}", CommonUtils.ConvertTo<int>(UID));

            if (loadData)
                InitData();
            AdjustExecDateInterval();
            Copied = false;
            DocumentBinding = DocumentBindingMode.Default;
            log.Debug("Конструктор, принимающий строку данных. Выход");
        }

        /// <summary>
        /// Copies the first INSTRUCTION row into a table with the same structure, points ReceiverID
        /// (and RECEIVER when that column exists) at the new receiver, and sets ID to 0.
        /// CreateFromRow then builds a New-state instance. The source table must have at least one
        /// row, or Rows[0] throws. The temporary table is cleared and disposed after CreateFromRow
        /// returns.
        /// </summary>
        public Instruction CloneMainInstruction(Guid newRecieverID)
        {
            DataTable table = InstructionData.Tables[InstructionEntityName];
            DataTable copy = table.Clone();
            copy.LoadDataRow(table.Rows[0].ItemArray, false);
            DataRow r = copy.Rows[0];
            DataSetTools.Set(r, "ReceiverID", newRecieverID);
            if(copy.Columns.Contains("RECEIVER"))
                DataSetTools.Set(r, "RECEIVER", newRecieverID);
            DataSetTools.Set(r, "ID", 0);
            Instruction clone = CreateFromRow(r);
            copy.Clear();
            copy.Dispose();
            return clone;
        }

        public Instruction CloneMainInstruction()
        {
            // Overload that keeps the current ReceiverID.
            return CloneMainInstruction(ReceiverID);
        }

        private bool newReport;
        private DataSet oldInstructionData;

        /// <summary>
        /// Clears the signature, invalidates the Signatures list, marks the object Obsolete and
        /// removes it from ObjectManager's registry.
        /// </summary>
        private void Invalidate()
        {
            Signature = null;
            ObjectList.Invalidate(Signatures);
            State = ObjectState.Obsolete;
            ObjectManager.Instance.UnregisterObject(this);
        }

        public long GetAttributeLong(Guid id, string attrName)
        {
            // When the attribute is missing, GetAttrbuteValue returns null, and that null is
            // passed to ConvertToLong.
            return CommonTools.ConvertToLong(GetAttrbuteValue(id, attrName));
        }

        public object GetAttrbuteValue(Guid id, string attrName)
        {
            // The main Attributes decide existence first: a name missing there yields null even if
            // a personal instruction has it.
            if (!Attributes.Contains(attrName)) return null;

            // Leader, registry, review, received and report page types read the main attributes.
            // Task, notification and dispatched-list pages read from the personal instruction.
            // Every other page type, including Undefined, falls through to the main attributes
            // after the switch.
            switch (instructionPageType)
            {
                case InstructionConstants.MailPageType.ReceivedMessageLeadersPage:
                case InstructionConstants.MailPageType.ReceivedTaskLeadersPage:
                case InstructionConstants.MailPageType.RegistryDispatchedTasksItemControl:
                case InstructionConstants.MailPageType.RewiewDispatchedTasksItemControl:
                case InstructionConstants.MailPageType.RegistryDispatchedTasksReceiversListItemControl:
                case InstructionConstants.MailPageType.RewiewDispatchedTasksReceiversListItemControl:
                case InstructionConstants.MailPageType.ReceivedMessageItemControl:
                case InstructionConstants.MailPageType.ReceivedTaskItemControl:
                case InstructionConstants.MailPageType.ReportItemControl:
                case InstructionConstants.MailPageType.ItemControlMultiFormat:
                    return Attributes[attrName];
                case InstructionConstants.MailPageType.TaskItemControl:
                case InstructionConstants.MailPageType.NotificationItemControl:
                case InstructionConstants.MailPageType.DispatchedMessageListItemPage:
                case InstructionConstants.MailPageType.DispatchedTaskListItemPage:
                    Instruction pi;
                    // An id not in the collection falls back to the Guid.Empty entry, which
                    // InitInstruction maps to this instance; an unknown id therefore reads this
                    // instance's own attribute.
                    if (!PersonalInstructions.TryGetValue(id, out pi))
                        PersonalInstructions.TryGetValue(Guid.Empty, out pi);
                    if (!pi.Attributes.Contains(attrName)) return null;
                    return pi.Attributes[attrName];
            }
            return Attributes[attrName];
        }

        public IDocument Attachment
        {
            get
            {
                log.Debug("Свойство AttachedDocument, get");
                // The "as Document" cast means a reference of another type reads as null.
                return GetReference("ATTACHEDDOCUMENT") as Document ;
            }
            set
            {                
                // The reference is stored first. Files are copied from a non-null document, and
                // SetDocument is always called, also with null.
                SetReference("ATTACHEDDOCUMENT", (IIdentifiableBusinessObject)value);
                if (value != null)
                {
                    AddFiles(value);
                }
                SetDocument((Document)value);               
            }
        }

        public long NextChainID
        {
            get
            {
                // Returns long.MinValue when there is no row or the column is null, so callers
                // compare against long.MinValue rather than checking for null.
                if (dsInstruction.Instructions.Count == 0 || dsInstruction.Instructions[0].IsF_NextChainIDNull())
                    return long.MinValue;
                return dsInstruction.Instructions[0].F_NextChainID;
            }
            // Writes the first row directly, so the setter needs at least one row in
            // dsInstruction.Instructions.
            set { dsInstruction.Instructions[0]. F_NextChainID = value; }
        }

        private bool replaced;
        private long forward;
        private bool rz;
        private bool sa;
        private DocumentBindingMode sc;
        private bool sd;
        private bool sf;
        private bool sg;
        private bool sh;
        private ReportResult sj;
        private Instruction _relationObject;
        private RawData raw;
        private string redirectedMessageText;

        private static Instruction GetWithoutRelationObject(DataRow data)
        {
            // An already-registered object is reused: it is updated from the row if the data
            // changed, otherwise it is only brought to Short mode.
            var ruo = ObjectManager.Instance.FindBusinessObject(data, InstructionEntityName) as IRuntimeBusinessObject;
            if (ruo != null)
            {
                if (!BusinessObject.UpdateObjectIfChanged(ruo, data))
                    ruo.EnsureMode(GroupAttributes.Short);

                return (Instruction)ruo;
            }
            // A new object is created without loading and registered before InitData runs. If
            // InitData throws, it is unregistered and the exception is rethrown, so the registry
            // keeps no half-initialized instance.
            Instruction result = new Instruction(data, false, false);
            ObjectManager.Instance.RegisterObject(result);
            try
            {
                result.InitData();
            }
            catch (System.Exception)
            {
                ObjectManager.Instance.UnregisterObject(result);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Neither registered with ObjectManager nor loaded through InitData, so the caller gets a
        /// standalone instance.
        /// </summary>
        public static Instruction GetNoCache(DataRow data)
        {
            Instruction ins = new Instruction(data, false, false);            
            return ins;
        }

        public static Instruction GetInstruction(DataRow data)
        {
            return (Instruction)ObjectManager.Instance.GetBusinessObject(data, InstructionEntityName);
        }

        public static Instruction GetInstruction( long id )
        {
            // The numeric id is cast to a CompoundKey for the registry lookup under the
            // INSTRUCTION entity.
            return (Instruction)ObjectManager.Instance.GetBusinessObject((CompoundKey)id, InstructionEntityName);
        }

        /// <summary>
        /// Unlike GetInstruction, this loads data but does not register the object; the instance is
        /// marked New, as a not-yet-saved copy.
        /// </summary>
        static Instruction CreateFromRow(DataRow data)
        {
            Instruction ins = new Instruction(data, false, true);
            ins.State = ObjectState.New;
            return ins;
        }
        /// <summary>
        /// Builds a new row for the INSTRUCTION entity and fills it from the INSTRUCTIONTYPES
        /// vocabulary row with the given id; types whose ReportFlag is "+" are rejected. The row is
        /// added to its table before the public constructor runs, and that constructor also calls
        /// InitData.
        /// </summary>
        public static Instruction Create(long instructionTypeID, bool useControl)
        {
            log.DebugFormat("Instruction.Create, вход: instructionTypeID={0}, useControl={1}", instructionTypeID, useControl);
            IEntity instructionEntity = SessionContext.CurrentContext.RepositoryManager.GetEntity(InstructionEntityName);
            var table = BuildTable(InstructionEntityName, instructionEntity, BuildDataTableOptions.DefinePrimaryKey);
            DataRow instructionData = table.NewRow();

            var instructionTypes = VocabulariesLists.Instance["INSTRUCTIONTYPES"]._GetContent();
            DataRow instructionTypeData = instructionTypes.Rows.FindEx(instructionTypeID);

            string instructionTypeName = instructionTypeData["Name"].ToString();
            if (instructionTypeData["ReportFlag"].ToString() == "+")
            {
                throw new InstructionException("Метод Create не предназначен для создания отчёта", log);
            }

            instructionData.Set("ID", GenerateNewID());
            instructionData.Set("INSTRUCTIONPRIORITY", 2);
            instructionData["Priority"] = "нет";

            instructionData["UseControl"] = useControl ? "+" : "-";
            instructionData["StateName"] =
                TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "InstructionStateNameAttrProject");
            instructionData["StateNameRaw"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "InstructionStateNameAttrProject");
            instructionData["StateNameResName"] = "MS_NOTACTIVE";
            instructionData.SetRowValue("State", MailState.Project);
            instructionData["InstructionTypeName"] = instructionTypeName;
            instructionData.Set("InstructionTypeID", instructionTypeID);
            // Subject starts as the type name plus ": ", e.g. type name "Check" gives "Check: ";
            // an empty type name gives an empty subject.
            instructionData["Subject"] = string.IsNullOrEmpty(instructionTypeName) ? "" : instructionTypeName + ": ";
            instructionData["Text"] = instructionTypeData["TemplateText"];
            instructionData["Operation"] = instructionTypeData["Operation"];
            instructionData["OperationID"] = instructionTypeData["OperationID"];
            instructionData["OperationMenuCaption"] = instructionTypeData["OperationMenuCaption"];
            instructionData["Kind"] = useControl ? "Задание" : "Уведомление";
            instructionData["CreateDateTime"] = DateTime.Now;
            instructionData["StartDate"] = DateTime.Now;
            instructionData["CreatorName"] = ObjectManager.Instance.CurrentUser.Name;
            instructionData.SetRowValue("CreatorID", ObjectManager.Instance.CurrentUser.UserID);
            instructionData["InitiatorName"] = ObjectManager.Instance.CurrentUser.Name;
            instructionData.Set("InitiatorID", ObjectManager.Instance.CurrentUser.UserID);
            // Only controlled instructions make the current user the report receiver and send
            // reports to the responsible executor.
            if (useControl)
            {
                instructionData["ReportReceiverName"] = ObjectManager.Instance.CurrentUser.Name;
                instructionData.Set("ReportReceiverID", ObjectManager.Instance.CurrentUser.UserID);
                instructionData["ReportsToResponsExec"] = "+";
            }
            else
            {
                instructionData["ReportsToResponsExec"] = "-";
            }
            SendTypeBuilder sendTypeBuilder = new SendTypeBuilder {
                                                    SendType = useControl ? InstructionDefaults.SendTypeControlled : InstructionDefaults.SendTypeNotControlled };
            instructionData["SendTypeID"] = sendTypeBuilder.SendTypeID;
            table.Rows.Add(instructionData);
            var result = new Instruction(instructionData);
            result.State = ObjectState.New;
            // The page type drives attribute access. Tasks get TaskItemControl, then reports get
            // ReportItemControl, and everything else gets NotificationItemControl.
            result.instructionPageType = result.IsTask
                               ? InstructionConstants.MailPageType.TaskItemControl
                               : result.IsReport
                                     ? InstructionConstants.MailPageType.ReportItemControl
                                     : InstructionConstants.MailPageType.NotificationItemControl;
            log.DebugFormat("Instruction.Create: выход, {0}", DebugHelper.VisualizeToString(instructionData));
            return result;
        }

        private readonly List<long> _serverObjectIds;
        private Guid folderID;
        private string basefolderName;
        private InstructionConstants.MailPageType instructionPageType;

        public bool IsInstructionRedirectAsControl
        {
            get
            {
                // An empty InstructionTypeID means the Display attribute group may not be loaded
                // yet, so it is loaded before the type is looked up.
                if (InstructionTypeID == Guid.Empty)
                {
                    EnsureMode(GroupAttributes.Display);
                }
                var instructionType = FindInstructionType();
                // True only when the type is found and its RedirectAsControl attribute is exactly
                // "+".
                return instructionType != null && instructionType.Attributes.GetString("RedirectAsControl") == "+";
            }
        }

        public void SetAttributeValue(Guid id, string attrName, object value)
        {
            if (!Attributes.Contains(attrName)) return;
            // Null is stored as DBNull.Value, as DataRow columns require.
            object val = value == null ? DBNull.Value : value;

            // Unlike GetAttrbuteValue, every listed page type writes to the personal instruction's
            // first INSTRUCTION row, falling back to the Guid.Empty entry (this instance). If no
            // entry is found or it lacks the attribute, the call returns silently. BlankFormPage
            // and all other types write the main Attributes.
            switch (instructionPageType)
            {
                case InstructionConstants.MailPageType.ReceivedMessageLeadersPage:
                case InstructionConstants.MailPageType.ReceivedTaskLeadersPage:
                case InstructionConstants.MailPageType.RegistryDispatchedTasksItemControl:
                case InstructionConstants.MailPageType.RewiewDispatchedTasksItemControl:
                case InstructionConstants.MailPageType.RegistryDispatchedTasksReceiversListItemControl:
                case InstructionConstants.MailPageType.RewiewDispatchedTasksReceiversListItemControl:
                case InstructionConstants.MailPageType.TaskItemControl:
                case InstructionConstants.MailPageType.NotificationItemControl:
                case InstructionConstants.MailPageType.DispatchedMessageListItemPage:
                case InstructionConstants.MailPageType.DispatchedTaskListItemPage:
                case InstructionConstants.MailPageType.ReceivedMessageItemControl:
                case InstructionConstants.MailPageType.ReceivedTaskItemControl:
                case InstructionConstants.MailPageType.ReportItemControl:
                case InstructionConstants.MailPageType.ItemControlMultiFormat:
                    Instruction pi;
                    if (!PersonalInstructions.TryGetValue(id, out pi))
                        PersonalInstructions.TryGetValue(Guid.Empty, out pi);
                    if (pi == null || !pi.Attributes.Contains(attrName)) return;
                    pi.InstructionData.Tables[InstructionEntityName].Rows[0].Set(attrName, val);
                    break;
                case InstructionConstants.MailPageType.BlankFormPage:
                default:
                    Attributes[attrName] = val;
                    break;
            }

        }

        private void InitInstruction()
        {
            // The primary key is normalized before the dataset and the personal collection are set
            // up.
            InitPrimaryKey();
            dsInstruction = new InstructionDataSet();
            tbInstruction = dsInstruction.Instructions;
            PersonalInstructions = new PersonalInstructionsCollection(this);
            // Registers this instance under Guid.Empty, the fallback entry used by
            // GetAttrbuteValue and SetAttributeValue.
            PersonalInstructions.AddRecieverAttributes(Guid.Empty, this);
            AcceptChanges();
        }

        private void InitPrimaryKey()
        {
            if (!Data.Tables.Contains(InstructionEntityName))
                return;
            DataTable table = Data.Tables[InstructionEntityName];
            var keys = table.PrimaryKey;
            DataColumn keyColumn = null;
            // A missing key or a single-column key is left as is; only compound keys are
            // rewritten.
            if (keys == null || keys.Length < 2) return;

            // The key must be cleared first because DataTable refuses to remove a column that is
            // part of the primary key. For example, a key (ID, RECEIVER) loses the RECEIVER column
            // and ends as ID alone.
            table.PrimaryKey = new DataColumn[] { };
            foreach (DataColumn key in keys)
            {
                if (key.ColumnName == "ID")
                {
                    keyColumn = key;
                }
                else
                    table.Columns.Remove(key);
            }
            if (keyColumn != null)
                table.PrimaryKey = new[] { keyColumn };
        }

        public PersonalInstructionsCollection PersonalInstructions
        {
            get { return _personalInstructions; }
            set { _personalInstructions = value; }
        }

        public RawData MainInstructionRawData
        {
            get
            {
                // Created once per instance on first access; the constructor resets raw to null.
                if (raw == null)
                {
                    raw = new RawData(this);
                }
                return raw;
            }
        }

        private IDocument CurrentAttachedDocument
        {
            get
            {
                // Prefers the cached _attachedDocument and otherwise falls back to the
                // ATTACHEDDOCUMENT reference.
                if (_attachedDocument == null)
                    return Attachment;
                return _attachedDocument;
            }
        }

        public bool IsFullDataLoad
        {
            // Mirrors the public IsFullData field, which the constructor sets to false.
            get { return IsFullData; }
        }

        private ReceiverCollection _receiverList;
        private Document _attachedDocument;
        private bool edited;
        public bool IsFullData;

        public IIdentifiableBusinessObject Creator
        {
            get
            {
                log.Debug("Свойство Creator, get");
                // Resolved through the CreatorRef reference.
                return GetReference("CreatorRef");
            }
        }
    }
}
