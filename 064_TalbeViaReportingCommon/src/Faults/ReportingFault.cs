using System;

namespace TalbeVia.Reporting.Common.Faults
{
    /// <summary>
    /// Общий контракт для ошибок службы печати.
    /// </summary>
    [Serializable]
    public class ReportingFault
    {
        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        public string Message { get; set; }
    }
}
