namespace TalbeVia.Common.Interfaces.CommonTypes.Reports
{
    /// <summary>
    /// Итог построения отчета на сервере отчетов
    /// </summary>
    public enum CompletionStatus
    {
        COMPLETED,
        CompletedOnServer,
        CompletedWithError,
        CompletedWithInlineReport,
        ERROR,
        NOT_FOUND,
        CANCELED,
        PreparingCanceled,
    }
}
