/*
 * Reports a document server failure. Both public constructors log the message at Error level
 * through LoggedException when given a log, and the protected one restores the exception during
 * deserialization.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Ошибка сервера документов
    /// </summary>
    [Serializable]
    public class DocServerException : LoggedException
    {
        public DocServerException(string message, ILog log)
            : base(message, log)
        {
        }

        public DocServerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected DocServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
