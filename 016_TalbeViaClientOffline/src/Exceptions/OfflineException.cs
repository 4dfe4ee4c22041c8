/*
 * Base exception for the offline client, built on LoggedException, which takes the logger with
 * every message. Three constructors forward directly, and one formats its message first. The
 * protected constructor restores the exception during deserialization.
 */
using System;
using System.Runtime.Serialization;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Client.Offline.Exceptions
{
    /// <summary>
    /// Base of the offline client's exceptions; the message is written to the caller's logger.
    /// </summary>
    [Serializable]
    public class OfflineException : LoggedException
    {
        public OfflineException(string message, ILog log)
            : base(message, log)
        { }

        public OfflineException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }

        public OfflineException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        /// <summary>
        /// The message is formatted here with string.Format because the base constructor used only
        /// takes a finished message; a placeholder index beyond the length of args throws
        /// FormatException before the base constructor runs.
        /// </summary>
        public OfflineException(ILog log, Exception innerException, string format, params object[] args)
            : base(string.Format(format, args), innerException, log)
        { }

        protected OfflineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
