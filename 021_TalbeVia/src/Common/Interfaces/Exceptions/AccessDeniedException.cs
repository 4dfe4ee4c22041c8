/*
 * Signals that the caller lacks rights for an operation. Every constructor except the
 * deserializing one hands its message to LoggedException, which logs it at Error level when a log
 * is given.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Недостаточно прав для выполнения операции
    /// </summary>
    [Serializable]
    public class AccessDeniedException : LoggedException
    {
        public AccessDeniedException(string message, ILog log)
            : base(message, log)
        {
        }

        public AccessDeniedException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// string.Format runs before the base constructor, so a malformed format throws
        /// FormatException and nothing is logged.
        /// </summary>
        public AccessDeniedException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        /// <summary>
        /// Код причины записывается в Data под ключом AuthorizationConstants.FaultSubCode
        /// </summary>
        public AccessDeniedException(ILog log, AccessDeniedFaultSubCodes faultSubCode, string format, params object[] args)
            : this(string.Format(format, args), log)
        {
            // The sub-code is stored by name, e.g. UserBanned as the string "UserBanned", after
            // the message has already been logged.
            Data.Add(AuthorizationConstants.FaultSubCode, faultSubCode.ToString());
        }

        protected AccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
