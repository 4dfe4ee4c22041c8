/*
 * Exception for failures while reading or writing local data; each constructor passes its
 * arguments unchanged to OfflineException, including the serialization constructor used when the
 * exception is deserialized.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Client.Offline.Exceptions
{
    /// <summary>
    /// Failure while reading or writing the local data store.
    /// </summary>
    [Serializable]
    public class LocalDataException : OfflineException
    {
        public LocalDataException(string message, ILog log)
            : base(message, log)
        { }

        /// <summary>
        /// The format and its arguments are passed on unformatted; the base constructor builds the
        /// message.
        /// </summary>
        public LocalDataException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }

        public LocalDataException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        protected LocalDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
