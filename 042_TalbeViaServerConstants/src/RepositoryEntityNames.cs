/*
 * Lists the entity names used to address repository objects, as string constants in a static class
 * with no state. As with the attribute names, each value is compiled into callers, so changing one
 * needs those callers rebuilt. Most values are upper-case, and USER, MEMBER, OBJECT, TASK,
 * INSTRUCTIONTYPE and INSTRUCTIONSHEAFTYPE also appear in RepositoryAttributeNames, so a search by
 * value finds both.
 */
namespace TalbeVia.Server.Constants
{
    public static class RepositoryEntityNames
    {
        public const string AbstractJournal = "ABSTRACTJOURNAL";

        public const string ChangeLog = "CHANGELOG";

        public const string Column = "COLUMN";

        public const string CurrentUser = "CURRENTUSER";

        public const string Journal = "JOURNAL";

        public const string ConsolidatedJournal = "CONSOLIDATEDJOURNAL";

        public const string Department = "DEPARTMENT";

        public const string Deputy = "DEPUTY";

        public const string Document = "DOCUMENT";

        public const string NotDeletedDocument = "NOTDELETEDDOCUMENT";

        public const string DocumentOperation = "DOCOPERATION";

        public const string DocumentCopy = "DOCUMENTCOPY";

        public const string DocumentFile = "DOCUMENTFILE";

        public const string DocumentNameRecognition = "DOCUMENTNAMERECOGNITION";

        public const string DocumentSheaf = "DOCUMENTSHEAF";

        public const string DocumentShortcut = "DOCUMENTSHORTCUT";

        /// <summary>
        /// FileVersion holds VERSION and FileVersionBody holds VERSIONBODY, while FileVersionNumber
        /// is a separate FILEVERSIONNUMBER; member names and values do not line up one to one.
        /// </summary>
        public const string FileVersion = "VERSION";

        public const string FileVersionBody = "VERSIONBODY";

        public const string Instruction = "INSTRUCTION";

        /// <summary>
        /// InstructionFile holds LDMAILVERSION; lookups match that string, not the member name.
        /// </summary>
        public const string InstructionFile = "LDMAILVERSION";

        public const string InstructionLink = "INSTRUCTIONLINK";

        public const string InstructionSheaf = "INSTRUCTIONSHEAF";

        public const string InstructionSheafType = "INSTRUCTIONSHEAFTYPE";

        public const string InstructionType = "INSTRUCTIONTYPE";

        public const string AbstractInstructionFolder = "ABSTRACTINSTRUCTIONFOLDER";

        public const string InstructionFolder = "INSTRUCTIONFOLDER";

        /// <summary>
        /// Markand here differs in spelling and case from Markant, the value of the Markant
        /// attribute in RepositoryAttributeNames, so any string comparison treats them as
        /// unrelated.
        /// </summary>
        public const string Markand = "MARKAND";

        public const string RegisteredDocument = "REGISTEREDDOCUMENT";

        /// <summary>
        /// Replacer is the one mixed-case value in this class, so a caller that upper-cases names
        /// before an ordinal comparison would not match it.
        /// </summary>
        public const string Replacer = "Replacer";

        public const string RegisteredArchiveDocument = "REGISTEREDARCHIVEDOCUMENT";

        public const string DocumentProject = "DOCUMENTPROJECT";

        public const string DocumentProjectFolder = "DOCUMENTPROJECTFOLDER";

        public const string FileVersionNumber = "FILEVERSIONNUMBER";

        public const string ReceiversList = "LISTRECEIVER";

        public const string Member = "MEMBER";

        public const string MailRule = "MAILRULE";

        public const string Filter = "FILTER";

        public const string FilterParameter = "FILTERPARAMETER";

        public const string Operation = "OPERATION";

        public const string OperationSignature = "OPERATIONESIGN";

        public const string OperType = "OPERTYPE";

        public const string RightList = "RIGHTLIST";

        public const string OperTypeRight = "OPERTYPERIGHT";

        public const string MemberRights = "MEMBERRIGHTS";

        public const string OperStateType = "OPERSTATETYPE";

        public const string ObjectESign = "OBJECTESIGN";

        public const string ObjectChangedRaw = "OBJECTCHANGERAW";

        public const string ObjectType = "OBJECTTYPE";

        public const string Object = "OBJECT";

        public const string Option = "OPTION";

        public const string Partner = "PARTNER";

        public const string SystemMemberList = "SYSTEMMEMBERLIST";

        public const string User = "USER";

        public const string ObjectViewers = "OBJECTVIEWERS";

        public const string UserViewedObject = "USERVIEWEDOBJECT";

        public const string Vocabulary = "VOCABULARY";

        public const string LD30Schedule = "LD30SCHEDULE";

        /// <summary>
        /// LD2_SESSION holds SESSION and SERVERSESSION holds SERVERSESSION, two different entities,
        /// and neither equals ModelID, the value of LD2_SessionID among the attribute names.
        /// </summary>
        public const string LD2_SESSION = "SESSION";

        public const string SERVERSESSION = "SERVERSESSION";

        public const string VocabulariesList = "VOCABULARIESLIST";

        public const string Action = "ACTION";

        public const string ActionOperType = "ACTIONOPERTYPE";

        public const string Note = "NOTE";

        public const string Task = "TASK";

        public const string TaskExecutor = "TASKEXECUTOR";
    }
}
