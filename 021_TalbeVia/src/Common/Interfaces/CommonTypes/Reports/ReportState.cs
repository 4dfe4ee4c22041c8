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
        ERROR,
        Canceled,
        CANCELED,
        COMPLETED,
        ServerFail,
        Timeout,
    }
}
