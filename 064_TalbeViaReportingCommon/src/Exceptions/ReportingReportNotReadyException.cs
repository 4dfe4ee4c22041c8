/*
 * ReportingException subtype for the report-not-ready case, letting a catch block tell it apart
 * from the ready case; it carries no fields of its own.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Reporting.Common.Exceptions
{
    [Serializable]
    public class ReportingReportNotReadyException : ReportingException
    {
        public ReportingReportNotReadyException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportingReportNotReadyException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        public ReportingReportNotReadyException(ILog log, string format, params object[] args)
            : base(String.Format(format, args), log)
        {
        }

        /// <summary>
        /// Deserialization constructor; without it a serialized instance of this [Serializable]
        /// type could not be rebuilt, since the base chain restores message and state from info.
        /// </summary>
        protected ReportingReportNotReadyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
