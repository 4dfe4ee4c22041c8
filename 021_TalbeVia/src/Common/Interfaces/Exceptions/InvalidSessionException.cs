/*
 * Raised when a session cannot be used. Each public constructor lets LoggedException log the
 * message, with any inner exception, at Error level, and the protected constructor rebuilds it on
 * deserialization.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Сессия пользователя недействительна (истекла или закрыта)
    /// </summary>
    [Serializable]
    public class InvalidSessionException : LoggedException
    {
        public InvalidSessionException(string message, ILog log)
            : base(message, log)
        {
        }

        public InvalidSessionException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected InvalidSessionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
