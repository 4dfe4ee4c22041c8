/*
 * Marks a server breaking its own conventions. It adds nothing to ServerException and only
 * forwards each constructor to it, so logging happens in the LoggedException base.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Внутренняя ошибка сервера (нарушены его собственные соглашения)
    /// </summary>
    [Serializable]
    public class InternalServerException : ServerException
    {
        public InternalServerException(string message, ILog log)
            : base(message, log)
        {
        }

        public InternalServerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Reuses the inner exception's message, so innerException must not be null, or a
        /// NullReferenceException is thrown before anything is logged.
        /// </summary>
        public InternalServerException(Exception innerException, ILog log)
            : base(innerException.Message, innerException, log)
        {
        }

        public InternalServerException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected InternalServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
