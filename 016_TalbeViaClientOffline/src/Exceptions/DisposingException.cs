/*
 * Exception type derived from OfflineException with only constructors, each forwarding its message
 * or format and arguments, optional inner exception and ILog logger to the base overload with the
 * same parameters.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Client.Offline.Exceptions
{
    [Serializable]
    public class DisposingException : OfflineException
    {
        public DisposingException(string message, ILog log)
            : base(message, log)
        { }

        public DisposingException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }

        public DisposingException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        public DisposingException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args)
        { }

        /// <summary>
        /// Needed by runtime serialization alongside [Serializable]; it restores state entirely
        /// through the base class.
        /// </summary>
        protected DisposingException(SerializationInfo info, StreamingContext context)
            : base(info, context){ }
    }
}
