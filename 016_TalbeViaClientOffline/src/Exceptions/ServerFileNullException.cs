/*
 * Declares an OfflineException subtype with no own fields or logic. Its constructors forward the
 * message or format string and arguments, optional inner exception and logger to the base, so it
 * differs from its siblings only by type for catch clauses.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Client.Offline.Exceptions
{
    [Serializable]
    public class ServerFileNullException : OfflineException
    {
        public ServerFileNullException(string message, ILog log)
            :base(message, log)
        { }

        public ServerFileNullException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }
        
        public ServerFileNullException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args)
        { }

        public ServerFileNullException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        /// <summary>
        /// Protected constructor used when an instance is deserialized; state is restored by the
        /// base class.
        /// </summary>
        protected ServerFileNullException(SerializationInfo info, StreamingContext context)
            : base(info, context){ }
    }
}
