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
        Checking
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

    public enum RequestSource
    {
        LocalDataManager,
        Scheduler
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
