/*
 * Declares a LoggedException subtype whose constructors accept a message, an optional
 * ErrorSeverity, and an inner exception or an inner exception Type, always together with an ILog,
 * and pass them to the base unchanged.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    #region Using

    using System;
    using System.Runtime.Serialization;

    using TalbeVia.Common.Interfaces.Exceptions;
    using log4net;

    #endregion Using

    public class IllegalOperationException : LoggedException
    {
        #region Constructors

        public IllegalOperationException(string message, ILog log)
            : base(message, log)
        {
        }

        /// <summary>
        /// The severity is passed through untouched; nothing here reads or validates it.
        /// </summary>
        public IllegalOperationException(ErrorSeverity errorSeverity, string message, ILog log)
            : base(errorSeverity, message, log)
        {
        }

        public IllegalOperationException(string message, Exception innerException, ILog log) : base(message, innerException, log)
        {
        }

        public IllegalOperationException(ILog log, string message, Type innerExceptionType) : base(log, message, innerExceptionType)
        {
        }

        /// <summary>
        /// Deserialization constructor; it restores base state only, since this class declares no
        /// fields.
        /// </summary>
        protected IllegalOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion Constructors
    }
}
