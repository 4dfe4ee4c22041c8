/*
 * Reports a failure in report operations as a LoggedException that also carries a string Code,
 * which the serialization pair below writes and reads under the key "Code".
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Ошибка при выполнении операций с отчетами; Code - код ошибки (ReportFault)
    /// </summary>
    [Serializable]
    public class ReportException : LoggedException
    {
        public ReportException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Takes its message from innerException, so passing null throws NullReferenceException
        /// before any logging.
        /// </summary>
        public ReportException(Exception innerException, ILog log)
            : base(innerException.Message, innerException, log)
        {
        }

        protected ReportException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // No constructor sets Code, so it stays null until assigned, and a null Code
            // round-trips as null.
            Code = info.GetString("Code");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Code", Code);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Код ошибки для клиента (константы ReportFault)
        /// </summary>
        public string Code { get; set; }
    }
}
