using System;
using System.ServiceModel;

namespace TalbeVia.Reporting.Common
{
    /// <summary>
    /// Запрос на получение результатов печати документа.
    /// </summary>
    [MessageContract]
    public class ReportCompletionRequest
    {
        /// <summary>
        /// Ид пользователя иницирующего запрос.
        /// </summary>
        [MessageHeader]
        public long UserId { get; set; }

        /// <summary>
        /// Ид запроса на обработку.
        /// </summary>
        [MessageHeader]
        public Guid Id { get; set; }
    }
}
