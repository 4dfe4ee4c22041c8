namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Lifecycle of a queued request. Values may be stored, so keep the order.
    /// </summary>
    public enum LocalRequestState
    {
        Pending,
        Executing,
        Waiting,
        WaitingForFiles,
        Completing,
        Completed,
        Canceling,
        Canceled,
        Checking,
        /// <summary>
        /// Запрос подготовлен к выполнению.
        /// </summary>
        Prepared,
        /// <summary>
        /// Запрос собран и ждет отправки.
        /// </summary>
        Compiled,
    }

    /// <summary>
    /// The value 2 is not defined. Casts from settings can still produce it.
    /// </summary>
    public enum ObjectSyncMode
    {
        Always,
        Once,
        IfReferenced=3
    }

    /// <summary>
    /// Options for SetItem.
    /// </summary>
    public enum SetItemOptions
    {
        Default,
        AllowIncreaseRunTime
    }

    /// <summary>
    /// Returned as Unspecified when a result has no request.
    /// </summary>
    public enum RequestTag
    {
        Unspecified,
        InstructionSubfolders,
        InstructionList,
        InstructionProjectList,
        InstructionData,
        SubfolderData,
        ProjectData,
        DocumentHeader
    }

    /// <summary>
    /// Режим синхронизации сущности или списка (поле SyncMode таблиц Entity и Attribute): при
    /// значении больше нуля их объекты держатся в локальном хранилище, 0 - не держатся.
    /// </summary>
    public enum SyncMode
    {
        Online = 1
    }

    /// <summary>
    /// Состояние задачи планировщика (поле Status таблицы Scheduler): 0 - задача не выполняется,
    /// предыдущий запуск завершен и она ждет следующего; иначе - номер выполняемого этапа.
    /// </summary>
    public enum SchedulerItemStatus
    {
        Completed = 0
    }

    public enum RequestSource
    {
        LocalDataManager,
        Scheduler,
        /// <summary>
        /// Запрос, выполненный сервером.
        /// </summary>
        Server
    }

    /// <summary>
    /// Kinds of work a request performs.
    /// </summary>
    public enum RequestSubType
    {
        Serialized,
        Repository,
        UploadFile,
        DownloadFile,
        GetObjects,
        GetList
    }
}
