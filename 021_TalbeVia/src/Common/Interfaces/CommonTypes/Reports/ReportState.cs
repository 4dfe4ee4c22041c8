namespace TalbeVia.Common.Interfaces.CommonTypes.Reports
{
    /// <summary>
    /// Состояние построения отчета
    /// </summary>
    public enum ReportState
    {
        NotReady,
        Preparing,
        Ready,
        Success,
        Error,
        Canceled,
        ServerFail,
        Timeout,
        // The reporting server's service reads the states that ReportProxy sets under these names.
        ERROR = Error,
        CANCELED = Canceled,
        COMPLETED = Ready,
    }
}
