/*
 * ReportingException subtype for the report-is-ready case, so callers can catch it on its own; it
 * adds no state and only forwards constructor arguments.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Reporting.Common.Exceptions
{
    [Serializable]
    public class ReportingReportIsReadyException : ReportingException
    {
        public ReportingReportIsReadyException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportingReportIsReadyException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        /// <summary>
        /// Formats here and passes the finished text to the base message constructor; for example
        /// format "{0} done" with args 5 gives the message "5 done".
        /// </summary>
        public ReportingReportIsReadyException(ILog log, string format, params object[] args)
            : base(String.Format(format, args), log)
        {
        }

        protected ReportingReportIsReadyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
