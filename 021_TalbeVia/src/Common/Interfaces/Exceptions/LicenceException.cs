/*
 * Reports a licence violation. The public constructors pass their message to LoggedException,
 * which logs it at Error level when a log is supplied.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Нарушение условий лицензии
    /// </summary>
    [Serializable]
    public class LicenceException : LoggedException
    {
        public LicenceException(string message, ILog log)
            : base(message, log)
        {
        }

        public LicenceException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Formats the message first, so a format string whose placeholders exceed args throws
        /// FormatException and logs nothing.
        /// </summary>
        public LicenceException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        protected LicenceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
