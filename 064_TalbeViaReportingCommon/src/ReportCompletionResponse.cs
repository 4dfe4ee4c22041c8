using System;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;

namespace TalbeVia.Reporting.Common
{
    /// <summary>
    /// Ответ на запрос результатов выполнения печати документа.
    /// </summary>
    [MessageContract]
    public class ReportCompletionResponse : IDisposable
    {
        /// <summary>
        /// Результат печати.
        /// </summary>
        [MessageBodyMember]
        public System.IO.Stream Report { get; set; }

        /// <summary>
        /// Статус обработки запроса.
        /// </summary>
        [MessageHeader]
        public CompletionStatus Status { get; set; }

        /// <summary>
        /// Ид запроса на обработку.
        /// </summary>
        [MessageHeader]
        public Guid Id { get; set; }

        /// <summary>
        /// Ид пользователя инициатора запроса.
        /// </summary>
        [MessageHeader]
        public Guid UserId { get; set; }

        /// <summary>
        /// Disposing the response closes the report stream, so a caller must finish reading the
        /// report before disposing it. A null report is skipped, which lets a response without a
        /// result be disposed too.
        /// </summary>
        public void Dispose()
        {
            if (Report != null)
                Report.Dispose();
        }
    }
}
