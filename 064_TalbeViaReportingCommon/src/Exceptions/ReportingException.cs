/*
 * Base reporting exception: each constructor hands a message, an optional inner exception and an
 * ILog to LoggedException, and the other exceptions in this namespace derive from it.
 */
using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Reporting.Common.Exceptions
{
    [Serializable]
    public class ReportingException : LoggedException
    {
        public ReportingException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportingException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        /// <summary>
        /// Formatting happens before the base call, so a malformed format string throws
        /// FormatException from String.Format rather than producing this exception.
        /// </summary>
        public ReportingException(ILog log, string format, params object[] args)
            : base(String.Format(format, args), log)
        {
        }

        protected ReportingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
