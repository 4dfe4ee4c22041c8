/*
 * Declares a serializable LoggedException subtype with three constructors: message plus ILog,
 * message plus inner exception plus ILog, and the protected one used during deserialization; none
 * adds behaviour beyond forwarding.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    using TalbeVia.Common.Interfaces.Exceptions;

    using log4net;

    [Serializable]
    public class InvalidInheritException : LoggedException
    {
        #region Public Constructors

        public InvalidInheritException(string message, ILog log)
            : base(message, log)
        {
        }

        public InvalidInheritException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected InvalidInheritException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion Public Constructors
    }
}
