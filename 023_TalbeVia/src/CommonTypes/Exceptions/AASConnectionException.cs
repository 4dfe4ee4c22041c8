/*
 * Defines a connection-failure exception that adds no state of its own; each constructor hands its
 * arguments straight to LoggedException, and each requires an ILog alongside the message.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    using TalbeVia.Common.Interfaces.Exceptions;
    using log4net;

    [Serializable]
    public class AASConnectionException : LoggedException
    {
        #region Public Constructors

        public AASConnectionException(string message, ILog log)
            : base(message, log)
        {
        }

        public AASConnectionException(ErrorSeverity errorSeverity, string message, ILog log)
            : base(errorSeverity, message, log)
        {
        }

        public AASConnectionException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Takes the inner exception's Type instead of an instance, with the ILog first, matching
        /// the parameter order of the base overload.
        /// </summary>
        public AASConnectionException(ILog log, string message, Type innerExceptionType)
            : base(log, message, innerExceptionType)
        {
        }

        /// <summary>
        /// The runtime serializer calls this when deserializing; only base state is restored
        /// because the class declares no fields.
        /// </summary>
        protected AASConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion Public Constructors
    }
}
