namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Имена сущностей фильтров.
    /// </summary>
    public static class EntityName
    {
        public const string FILTER = "FILTER";
        public const string FILTERPARAMETER = "FILTERPARAMETER";
        public const string FILTERPARAMETERS = "FILTERPARAMETERS";
    }

    /// <summary>
    /// Имена системных сущностей.
    /// </summary>
    public static class SystemEntities
    {
        public const string ABSTRACTJOURNAL = "ABSTRACTJOURNAL";
        public const string JOURNAL = "JOURNAL";
        public const string REGISTEREDDOCUMENT = "REGISTEREDDOCUMENT";
        public const string RIGHT = "RIGHT";
    }

    /// <summary>
    /// Имена атрибутов системных сущностей.
    /// </summary>
    public static class AttributeNames
    {
        public const string ID = "ID";
        public const string CARDID = "CARDID";
        public const string FILTERID = "FILTERID";
        public const string FILTERREFID = "FILTERREFID";
        public const string MEMBERID = "MEMBERID";
        public const string RIGHTID = "RIGHTID";
        public const string NUMBER = "NUMBER";
        public const string VIEWERS = "VIEWERS";
    }

    /// <summary>
    /// Имена сущностей (E_) и атрибутов (A_) почтовых правил, папок и поручений.
    /// </summary>
    public static class MainConstants
    {
        public const string E_MAILRULE = "MAILRULE";
        public const string E_INSTRUCTION = "INSTRUCTION";
        public const string E_INSTRUCTIONFOLDER = "INSTRUCTIONFOLDER";
        public const string E_INSTRUCTIONLINK = "INSTRUCTIONLINK";
        public const string E_REGISTEREDDOCUMENT = "REGISTEREDDOCUMENT";
        public const string A_ID = "ID";
        public const string A_NAME = "NAME";
        public const string A_ORDER = "ORDER";
        public const string A_OWNER = "OWNER";
        public const string A_OWNERID = "OWNERID";
        public const string A_FOLDER = "FOLDER";
        public const string A_FOLDERID = "FOLDERID";
        public const string A_MAILID = "MAILID";
        public const string A_ENABLED = "ENABLED";
        public const string A_CONDITIONTEXT = "CONDITIONTEXT";
        public const string A_ISEXECUTENEWANDINBOX = "ISEXECUTENEWANDINBOX";
        public const string A_INSTRUCTIONS = "INSTRUCTIONS";
        public const string A_REGISTRATIONDATE = "REGISTRATIONDATE";
    }

    /// <summary>
    /// Имена сущностей, папок, списков и колонок рабочего места поручений.
    /// </summary>
    public static class WorkPlaceSchema
    {
        public const string ABSTRACTINSTRUCTIONFOLDER = "ABSTRACTINSTRUCTIONFOLDER";
        public const string CURRENTUSER = "CURRENTUSER";
        public const string INSTRUCTIONS = "INSTRUCTIONS";
        /// <summary> Папка *Входящие* (InstructionConstants.Folder.Inbox). </summary>
        public const long INBOX = 1999;
        /// <summary> Папка *Архив входящих* (InstructionConstants.Folder.InboxArchive). </summary>
        public const long INBOXARCHIVE = 2107;
        /// <summary> Код не задаёт ID этой папки: новый, отличный от известных системных папок (1999, 2100-2111, 2162-2179). </summary>
        public const long INBOXNMCARCHIVE = 2180;
        /// <summary> Папка *Архив исходящих* (InstructionConstants.Folder.SentItemsArchive). </summary>
        public const long OUTBOXARCHIVE = 2108;
        public const string Filter = "Filter";
    }

    /// <summary>
    /// Имя сущности документа.
    /// </summary>
    public static class DocumentSchema
    {
        public const string ENTITY_NAME = "DOCUMENT";
    }

    /// <summary>
    /// Имена операций просмотра папок поручений (как InstructionFolderTypesHelper).
    /// </summary>
    public static class OperTypeId
    {
        public const string INBOXVIEW = "INBOXVIEW";
        public const string PROJECTBOXVIEW = "PROJECTBOXVIEW";
        public const string OUTBOXVIEW = "OUTBOXVIEW";
        public const string VIEWINBOXARCHIVE = "VIEWINBOXARCHIVE";
        public const string VIEWOUTBOXARCHIVE = "VIEWOUTBOXARCHIVE";
        public const string ACCESSBOXARCHIVEVIEW = "ACCESSBOXARCHIVEVIEW";
        public const string ACCESSBOXVIEW = "ACCESSBOXVIEW";
    }

    /// <summary>
    /// Колонки получателя в списке поручений.
    /// </summary>
    public static class WorkPlaceInstructionSchema
    {
        public const string RECEIVER = "RECEIVER";
        public const string ReceiverID = "ReceiverID";
    }

    /// <summary>
    /// Имена типов операций, по которым проверяются права.
    /// </summary>
    public static class OperationID
    {
        public const string EDITFILTER = "EDITFILTER";
    }

    /// <summary>
    /// Имена списков объектов.
    /// </summary>
    public static class ObjectNames
    {
        public const string VOCABULARIESLIST = "VOCABULARIESLIST";
    }

    /// <summary>
    /// Имена дочерних списков объектов.
    /// </summary>
    public static class ObjectChildren
    {
        public const string SHEAFS = "SHEAFS";
    }
}
