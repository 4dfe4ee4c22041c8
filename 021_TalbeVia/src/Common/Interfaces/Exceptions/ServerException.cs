/*
 * Base for server-side request failures. Each public constructor builds its message, formatting it
 * with string.Format where a format is given, and lets LoggedException log it at Error level with
 * any inner exception.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Ошибка выполнения запроса на сервере
    /// </summary>
    [Serializable]
    public class ServerException : LoggedException
    {
        public ServerException(string message, ILog log)
            : base(message, log)
        {
        }

        public ServerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        public ServerException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        /// <summary>
        /// Putting the inner exception second keeps this overload distinct from the format-only one
        /// above.
        /// </summary>
        public ServerException(ILog log, Exception innerException, string format, params object[] args)
            : base(string.Format(format, args), innerException, log)
        {
        }

        protected ServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
