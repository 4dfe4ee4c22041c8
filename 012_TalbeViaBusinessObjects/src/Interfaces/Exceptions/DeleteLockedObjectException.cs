/*
 * Adds no state or behaviour of its own. Each constructor forwards a message, a format string with
 * arguments, or an inner exception, together with the logger, to BusinessLayerException.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    public class DeleteLockedObjectException : BusinessLayerException
    {
        public DeleteLockedObjectException(string message, ILog log) : base(message, log) { }
        public DeleteLockedObjectException(ILog log, string format, params object[] args) : base(log, format, args) { }
        public DeleteLockedObjectException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        // This constructor is needed for serialization.
        protected DeleteLockedObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
