/*
 * Collects the string keys for attributes, child collections, references and call parameters of
 * repository entities, as compile-time constants in one static class with no state or methods.
 * Callers use these instead of literals, so one spelling is shared. Because they are const, each
 * value is copied into calling assemblies at compile time, and a changed value takes effect there
 * only after those assemblies are rebuilt. Several constants share a value, and values differ in
 * letter case, so the constant chosen shows intent while the string itself decides what matches.
 */
namespace TalbeVia.Server.Constants
{
    /// <summary>
    /// Holding only const members, the class can't be instantiated and keeps nothing at run time;
    /// every member can serve in attribute arguments, switch case labels and default parameter
    /// values.
    /// </summary>
    public static class RepositoryAttributeNames
    {
        public const string Annotation = "Annotation";

        public const string AccessIDAttr = "AccessID";

        public const string ActionID = "ActionID";

        /// <summary>
        /// Values come in two casings, upper-case ones such as ATTACHEDDOCUMENT and mixed-case ones
        /// such as ActionID; under ordinal comparison, the .NET default for string equality,
        /// ATTACHEDDOCUMENT and AttachedDocument do not match, so the casing must be kept exactly.
        /// </summary>
        public const string AttachedDocument = "ATTACHEDDOCUMENT";

        public const string AutoAddExecutors = "AutoAddExecutors";

        /// <summary>
        /// TaskExecInterval and ExecInterval further down both hold ExecInterval, so a switch over
        /// a string cannot use both as case labels, since C# rejects duplicate constant labels.
        /// </summary>
        public const string TaskExecInterval = "ExecInterval";

        public const string TaskExecPercent = "ExecPercent";
        
        /// <summary>
        /// The Task...Ref members map to upper-case values, while ChildRef and ContainerRef below
        /// map to ...ID values; the Ref suffix alone does not say which casing a value has.
        /// </summary>
        public const string TaskEditorRef = "TASKEDITOR";
        
        public const string TaskStateRef = "TASKSTATE";
        
        public const string TaskTypeRef = "TASKTYPE";

        public const string ExecInterval = "ExecInterval";

        public const string BeginDateAttr = "BeginDate";
        
        public const string CheckReportTypePositive = "CheckReportTypePositive";
        
        public const string CheckReportTypeNegative = "CheckReportTypeNegative";

        public const string ChildRef = "ChildID";

        /// <summary>
        /// ContainerID is also the value of ContainerIDAttr and Shortcut2FolderRef; changing the
        /// string here leaves those two as they are, so lookups that matched together would then
        /// differ.
        /// </summary>
        public const string ContainerRef = "ContainerID";

        public const string ControlState = "ControlState";

        /// <summary>
        /// Comments is also the value of FilterDescription, so both resolve to one key.
        /// </summary>
        public const string Comments = "Comments";

        public const string CreateDateTime = "CreateDateTime";

        public const string DenyKeyAttr = "DenyKey";

        public const string DenyAttr = "Deny";

        public const string Deleted = "Deleted";

        public const string DepartmentIDAttr = "DepartmentID";

        /// <summary>
        /// DocumentID is shared with DocumentIDAttr further down.
        /// </summary>
        public const string DocumentRef = "DocumentID";

        public const string Documents = "DOCUMENTS";

        public const string DocumentStateName = "DocumentStateName";

        public const string DocumentType = "DocumentType";

        public const string EntityName = "EntityName";

        public const string EndDateAttr = "EndDate";

        public const string EditPathAttr = "EditPath";

        public const string EditSessionIdAttr = "EditSessionID";

        public const string ERCIDAttr = "ERCID";

        public const string ExecDateTime = "ExecDateTime";

        public const string ExecutorName = "Executor";

        public const string ExecutorsChild = "EXECUTORS";

        public const string ExecutorRef = "EXECUTOR";

        /// <summary>
        /// FileContent maps to Content while FileContentRef maps to BODY; these are two distinct
        /// keys, not a plain and an upper-case spelling of one name.
        /// </summary>
        public const string FileContent = "Content";

        public const string FileContentRef = "BODY";

        public const string FileCreatorRef = "CreatorRef";

        public const string FileIsViewed = "FileIsViewed";

        public const string FileSize = "Size";

        public const string FileStatusRef = "StatusFile";

        public const string FileSubversion = "SubVerN";

        public const string Filter = "Filter";

        /// <summary>
        /// Name is the value of FilterName, FilterParamName, OptionName and NameAttr; because the
        /// string is the same, only the surrounding entity can tell these apart.
        /// </summary>
        public const string FilterName = "Name";

        public const string FilterRefID = "RefID";

        public const string FilterIsSQL = "IsSQL";

        public const string FilterConditionText = "ConditionText";
        
        /// <summary>
        /// The LD3 variants are separate keys with their own values, kept next to ConditionText and
        /// Properties rather than replacing them.
        /// </summary>
        public const string FilterConditionTextForLD3 = "LD3ConditionText";

        public const string FilterDescription = "Comments";

        /// <summary>
        /// OwnerID is also the value of the OwnerID and FolderOwnerID members.
        /// </summary>
        public const string FilterOwnerRef = "OwnerID";

        public const string FilterNumericTableRef = "NumericTableID";

        public const string FilterTableRef = "TableID";

        public const string FilterTableName = "TableName";

        public const string FilterParamControlClass = "ControlClass";

        public const string FilterParamDataTypeID = "DataTypeID";

        public const string FilterParamDisplayLabel = "DisplayLabel";

        /// <summary>
        /// Number is shared with SeqNumberAttr.
        /// </summary>
        public const string FilterParamNumber = "Number";

        public const string FilterParamProperties = "Properties";
        
        public const string FilterParamPropertiesLd3 = "LD3Properties";

        public const string FilterParamName = "Name";

        /// <summary>
        /// FilterParamFilterRef holds ID, the same string as IDAttr, and not FilterID, which is a
        /// different key at the end of the class.
        /// </summary>
        public const string FilterParamFilterRef = "ID";

        public const string FilterParameters = "FILTERPARAMETERS";

        public const string Inbox = "INBOX";

        public const string Instruction2FileRef = "VersionID";

        public const string InstructionRef = "MailID";

        public const string DocIDAttr = "DocID";

        public const string ContainerIDAttr = "ContainerID";

        public const string InstructionSheafType = "INSTRUCTIONSHEAFTYPE";

        public const string InstructionSheafTypeID = "SheafTypeId";

        public const string InstructionState = "INSTRUCTIONSTATE";

        public const string InstructionResult = "INSTRUCTIONRESULT";

        public const string Instructions = "INSTRUCTIONS";

        public const string JournalID = "JournalID";

        public const string Journal2CardRef = "CardID";

        public const string Journal2FilterRef = "FilterRefID";

        public const string JournalName = "JournalName";

        public const string ServerLastUpdateTime = "ServerLastUpdateTime";

        public const string LastEditDateTime = "LastEditDateTime";

        public const string Link2FolderRef = "FolderRef";

        public const string Link2InstructionRef = "MailIDRef";

        public const string Markant = "Markant";

        public const string MailExecAuditorName = "ExecAuditorName";

        public const string MailCreatorName = "CreatorName";

        public const string MailInitiatorName = "InitiatorName";

        public const string MailReceiverName = "ReceiverName";

        public const string MailReportReceiverName = "ReportReceiverName";

        public const string MailResult = "Result";

        public const string StateNameAttr = "StateName";

        public const string MailTypeName = "InstructionTypeName";

        public const string InstructionRespReceiver = "RespReceiver";

        public const string InstructionRespReceiverResName = "RespReceiverResName";

        public const string MailTypeID = "MailTypeID";

        public const string MemberID = "MemberID";

        public const string Member = "MEMBER";

        public const string Modified = "Modified";

        public const string Notes = "Notes";

        public const string NumericID = "NumericID";

        public const string ObjectRef = "ObjectRef";

        /// <summary>
        /// ObjectSignatureVersion is Version, while SignatureVersion further down is VersionESign;
        /// the two are not interchangeable.
        /// </summary>
        public const string ObjectSignatureVersion = "Version";

        public const string ObjectTypeID = "ObjectTypeID";

        public const string ObjectTypeName = "ObjectTypeName";

        public const string OwnerID = "OwnerID";

        public const string FolderOwnerID = "OwnerID";

        /// <summary>
        /// ParentID is held by both ParentID and ParentFolderID.
        /// </summary>
        public const string ParentID = "ParentID";

        public const string ParentFolderID = "ParentID";

        public const string RedirectFlag = "RedirectFlag";

        public const string PhysicalUserName = "PhysicalUser";

        public const string ReadDateAttr = "ReadDate";

        public const string RegistrationDate = "RegistrationDate";

        public const string RegNumberAttr = "RegistrationNumber";

        public const string RootID = "RootID";

        public const string SendType = "SendTypeID";

        public const string SeqNumberAttr = "Number";

        /// <summary>
        /// Shortcut2DocumentRef repeats the DocID value of DocIDAttr, and Shortcut2FolderRef
        /// repeats ContainerID.
        /// </summary>
        public const string Shortcut2DocumentRef = "DocID";

        public const string Shortcut2FolderRef = "ContainerID";

        public const string StartDateTime = "StartDateTime";

        public const string StaffRef = "STAFFITEM";

        public const string StateIDAttr = "StateID";

        public const string SubstOperationIDAttr = "SubstOperationID";

        public const string Text = "Text";

        public const string TaskRef = "TASK";

        public const string UpdFolderID = "FolderID";

        public const string NewFolderID = "NewFolderID";

        public const string UpdMaster = "UpdMaster";

        public const string UpdObject = "UpdObject";

        public const string UpdParent = "UpdParent";

        public const string UpdSlave = "UpdSlave";

        public const string NameAttr = "Name";

        public const string LogModeAttr = "LogMode";

        public const string IDAttr = "ID";

        public const string InstructionType = "INSTRUCTIONTYPE";

        public const string InitiatorID = "InitiatorID";

        public const string CreatorID = "CreatorID";

        public const string File = "FILE";

        public const string FileID = "FileID";

        public const string InstructionFolderOperationTypes = "OperTypes";

        public const string Operation = "Operation";

        public const string OperationID = "OpID";

        public const string OperTypeID = "OperTypeID";

        public const string OperTypeName = "OperTypeName";

        public const string RightID = "RightID";

        /// <summary>
        /// Operation2ExecutorRef holds MEMBER, the same value as Member, and Operation2ObjectRef
        /// holds OBJECT, the same as Object.
        /// </summary>
        public const string Operation2ExecutorRef = "MEMBER";

        public const string Operation2ObjectRef = "OBJECT";

        public const string Operation2SessionRef = "SessionID";

        public const string OperationStateRef = "OPERATIONSTATE";

        /// <summary>
        /// OperationTypeRef and OperationTypeID both hold OPERATIONTYPE, and OperTypes has the same
        /// value as InstructionFolderOperationTypes.
        /// </summary>
        public const string OperationTypeRef = "OPERATIONTYPE";

        public const string OperationTypeID = "OPERATIONTYPE";

        public const string OperTypes = "OperTypes";

        public const string OptionValue = "Value";

        public const string OptionName = "Name";

        public const string ParentObjectTypeID = "ParentObjectTypeID";

        public const string OptionDocLogicalDeleting = "DocLogicalDeleting";

        /// <summary>
        /// User and UserRef both hold USER.
        /// </summary>
        public const string User = "USER";

        public const string LicTypeNameAttr = "LicTypeName";

        public const string DepartmentIndexAttr = "DepartmentIndex";

        public const string PositionNameAttr = "PositionName";

        public const string CountMembersAttr = "CountMembers";

        public const string UserRef = "USER";

        public const string UserID = "UserID";

        public const string PhysicalUserID = "PhysicalUserID";

        public const string ReceiverID = "ReceiverID";

        public const string ReportReceiverID = "ReportReceiverID";

        public const string Sign = "Sign";

        public const string SignatureVersion = "VersionESign";

        public const string Sign2ObjectRef = "Object";

        public const string Sign2OperationRef = "Operation";

        public const string SignDate = "SignDate";

        public const string SignState = "SignState";

        public const string State = "State";

        public const string ReportFlag = "ReportFlag";

        public const string KeyID = "KeyID";

        public const string UserSID = "UserSID";

        public const string ObjectID = "ObjectID";

        public const string Object = "OBJECT";

        public const string Order = "Order";

        public const string OrdNum = "OrdNum";

        public const string Viewers = "Viewers";

        public const string ViewFlag = "ViewFlag";

        public const string Visor = "Visor";

        public const string ObjectType = "ObjectType";

        public const string TypeName = "TypeName";

        public const string VocObjID = "VocObjID";

        public const string IsEnabled = "Enabled";

        /// <summary>
        /// Owner and OWNER differ only in case; under ordinal comparison they are two keys, but
        /// under a case-insensitive comparer such as StringComparer.OrdinalIgnoreCase they collide,
        /// for example as keys of one dictionary.
        /// </summary>
        public const string Owner = "Owner";

        public const string OWNER = "OWNER";

        public const string Folder = "Folder";

        public const string CheckRight = "CheckRight";

        public const string SaveToLog = "SaveToLog";

        public const string OverrideRightID = "OverrideRightID";

        public const string ActionName = "ActionName";

        public const string FileType = "FileType";
        
        public const string UseControlAttr = "UseControl";

        public const string IsExecuteNewAndInbox = "IsExecuteNewAndInbox";

        public const string LastRun = "LastRun";

        public const string IsModifying = "IsModifying";

        public const string ServerVersion = "ServerVersion";

        public const string ClientVersion = "ClientVersion";

        public const string HostName = "HostName";

        public const string ServerName = "ServerName";
        /// <summary>
        /// LD2_SessionID holds ModelID; the value, not the name, is what any lookup matches.
        /// </summary>
        public const string LD2_SessionID = "ModelID";

        /// <summary>
        /// From here the values include camelCase strings such as newDocumentOperation and
        /// reorderDocumentOperations next to PascalCase ones; a member name's case need not follow
        /// its value's, as ReorderDocumentOperations shows.
        /// </summary>
        public const string UpdateInstructionLinks = "UpdateInstructionLinks";

        public const string GetUserAllMailFolders = "GetUserAllMailFolders";

        public const string UpdateInstructionFolder = "UpdateInstructionFolder";

        public const string newDocumentOperation = "newDocumentOperation";

        public const string ReorderDocumentOperations = "reorderDocumentOperations";

        public const string InstructionIDParam = "InstructionID";

        public const string GetOrphanInstructions = "GetOrphanInstructions";

        public const string StartTimeParam = "StartTime";

        public const string EndTimeParam = "EndTime";

        public const string UpdateFolderOnRead = "UpdateFolderOnRead";

        /// <summary>
        /// FolderIDParam holds FolderID, the same value as UpdFolderID.
        /// </summary>
        public const string FolderIDParam = "FolderID";
        public const string DeleteOldDParam = "DeleteOld";
        /// <summary>
        /// CreateMethod holds upper-case CREATE, unlike the mixed-case values around it.
        /// </summary>
        public const string CreateMethod = "CREATE";

        public const string CheckInstructionMoveToFolder = "CheckInstructionMoveToFolder";

        public const string BaseFolderIDParam = "BaseFolderID";

        public const string CheckExistenceParam = "CheckExistence";

        public const string UserOperTypesParam = "UserOperTypes";

        public const string CheckActionRightMethod = "CheckActionRight";

        public const string AccessDoc = "AccessDoc";

        public const string FileNumberAttr = "FileNumber";

        public const string DocumentIDAttr = "DocumentID";

        /// <summary>
        /// DSVerN, VerN and the SubVerN of FileSubversion are three distinct keys.
        /// </summary>
        public const string DSVerNAttr = "DSVerN";

        public const string VerNAttr = "VerN";

        public const string CurrentEditor = "CUREDITOR";

        public const string DocumentSheafs = "SHEAFS";

        public const string FilterType = "FilterType";

        public const string ProcName = "ProcName";

        /// <summary>
        /// FilterID differs from both FilterRefID, the value of Journal2FilterRef, and RefID, the
        /// value of the member named FilterRefID.
        /// </summary>
        public const string FilterID = "FilterID";
    }
}
