/*
 * Adds no state to ReportingException; it only gives catch blocks a separate type to match, with
 * every constructor forwarding its arguments unchanged.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Reporting.Common.Exceptions
{
    [Serializable]
    public class ReportingStoreException : ReportingException
    {
        public ReportingStoreException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportingStoreException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        /// <summary>
        /// Unlike the ready and not-ready exceptions, this hands the raw format and args to the
        /// base, so String.Format runs once, inside ReportingException.
        /// </summary>
        public ReportingStoreException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected ReportingStoreException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
