/*
 * Declares an OfflineException subtype that adds no state or behaviour of its own, so callers can
 * catch it apart from its sibling exceptions. Every constructor hands its message or format string
 * and arguments, optional inner exception and log4net logger unchanged to the matching base
 * constructor.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Client.Offline.Exceptions
{
    [Serializable]
    public class CheckRequestErrorException : OfflineException
    {
        public CheckRequestErrorException(string message, ILog log)
            : base(message, log)
        { }

        public CheckRequestErrorException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }

        public CheckRequestErrorException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args)
        { }

        public CheckRequestErrorException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        protected CheckRequestErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context){ }
    }
}
