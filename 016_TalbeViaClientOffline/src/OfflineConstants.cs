namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Имена сущностей репозитория, с которыми работает локальное хранилище.
    /// </summary>
    internal static class ObjectNameConsts
    {
        public const string DOCUMENT = "DOCUMENT";
        public const string DOCUMENTPROJECTFOLDER = "DOCUMENTPROJECTFOLDER";
        public const string DOCUMENTSHEAF = "DOCUMENTSHEAF";
        public const string INSTRUCTION = "INSTRUCTION";
        public const string INSTRUCTIONFOLDER = "INSTRUCTIONFOLDER";
        public const string JOURNAL = "JOURNAL";
        public const string VERSION = "VERSION";
        public const string VOCABULARY = "VOCABULARY";
    }

    /// <summary>
    /// Имена списков (папок поручений и вложенных списков) в репозитории.
    /// </summary>
    internal static class ListNameConsts
    {
        public const string DRAFTS = "DRAFTS";
        public const string EXECUTIONCONTROL = "EXECUTIONCONTROL";
        public const string EXECUTIONCONTROLARCHIVE = "EXECUTIONCONTROLARCHIVE";
        public const string FOLDERS = "FOLDERS";
        public const string INBOX = "INBOX";
        public const string INBOXARCHIVE = "INBOXARCHIVE";
        public const string SENTITEMS = "SENTITEMS";
        public const string SENTITEMSARCHIVE = "SENTITEMSARCHIVE";
        public const string UNDERCONTROL = "UNDERCONTROL";
    }

    /// <summary>
    /// Служебные поля заголовка объекта в локальном хранилище.
    /// </summary>
    internal static class CommonMemberNames
    {
        public const string EntityName = "EntityName";
        public const string ID = "ID";
        public const string LastSyncTime = "LastSyncTime";
        public const string LocalStatus = "LocalStatus";
        public const string ServerLastUpdateTime = "ServerLastUpdateTime";
        public const string SyncMode = "SyncMode";
    }

    /// <summary>
    /// Зарезервированные атрибуты и списки папок документов.
    /// </summary>
    internal static class ReservedProps
    {
        public const string ContainerID = "ContainerID";
        public const string DocID = "DocID";
        public const string DocumentEntityName = "DocumentEntityName";
        public const string DocumentServerLastUpdateTime = "DocumentServerLastUpdateTime";
        public const string EntityName = "EntityName";
        public const string ID = "ID";
        public const string ServerLastUpdateTime = "ServerLastUpdateTime";
        public const string Shortcuts = "SHORTCUTS";
        public const string Subfolders = "SUBFOLDERS";
    }

    /// <summary>
    /// Зарезервированные сущности папок документов.
    /// </summary>
    internal static class ReservedEntities
    {
        public const string DocumentProjectFolder = "DOCUMENTPROJECTFOLDER";
        public const string DocumentShortcut = "DOCUMENTSHORTCUT";
    }

    /// <summary>
    /// Имена атрибутов поручений.
    /// </summary>
    internal static class AttributeNames
    {
        public const string EntityName = "EntityName";
        public const string FolderID = "FolderID";
    }

    /// <summary>
    /// Состояние строки списка в локальном хранилище (поле LocalStatus, читается из строки как
    /// long); значения - те же, что у <see cref="TalbeVia.BusinessObjects.Interfaces.LocalObjectState"/>.
    /// </summary>
    internal enum LocalItemStatus : long
    {
        /// <summary>
        /// Создана локально, на сервер еще не отправлена.
        /// </summary>
        New = TalbeVia.BusinessObjects.Interfaces.LocalObjectState.New,
        /// <summary>
        /// Данные строки надо загрузить заново.
        /// </summary>
        Error = TalbeVia.BusinessObjects.Interfaces.LocalObjectState.NeedReload
    }

    /// <summary>
    /// Уровень синхронизации справочника в заголовке объекта (поле SyncMode): значение, отличное
    /// от нуля, держит объект в локальном хранилище.
    /// </summary>
    internal enum LocalSyncType
    {
        /// <summary>
        /// Хранятся свойства объекта справочника.
        /// </summary>
        Vocabulary = DocumentSyncLevel.Properties
    }

    /// <summary>
    /// Уровень синхронизации файла в заголовке объекта (поле SyncMode).
    /// </summary>
    internal enum DocumentSyncMode
    {
        /// <summary>
        /// Загружены свойства и содержимое.
        /// </summary>
        Full = DocumentSyncLevel.AllFileVersion
    }

    /// <summary>
    /// Типы связей поручений (записи справочника INSTRUCTIONSHEAFTYPE).
    /// </summary>
    internal enum InstructionsSheafType
    {
        /// <summary>
        /// Связь поручения с порожденными им поручениями (основное сообщение).
        /// </summary>
        Children = 8
    }
}
