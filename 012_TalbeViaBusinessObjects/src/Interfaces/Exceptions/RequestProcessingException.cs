/*
 * A BusinessLayerException subclass that only forwards its constructors and adds no state. Its
 * Source is not set here.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    [Serializable]
    public class RequestProcessingException : BusinessLayerException
    {
        public RequestProcessingException(String message, ILog log) : base(message, log) { }
        /// <summary>
        /// Passes the format string and arguments to the base, which builds the message.
        /// </summary>
        public RequestProcessingException(ILog log, String format, params object[] args) : base(log, format, args) { }
        public RequestProcessingException(String message, Exception innerException, ILog log) : base(message, innerException, log) { }
        // This constructor is needed for serialization.
        protected RequestProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
