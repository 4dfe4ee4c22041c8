/*
 * Exception for local data storage errors that passes its message, an optional inner exception and
 * an ILog to BusinessLayerException. The constructors differ only in argument order and in whether
 * the message is built from a format string.
 */
using System;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Ошибка локального хранилища данных.
    /// </summary>
    [Serializable]
    public class LocalStorageException : BusinessLayerException
    {
        public LocalStorageException(string message, ILog log)
            : base(message, log)
        {
        }

        public LocalStorageException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        /// <summary>
        /// The message is formatted here with String.Format, and the inner-exception constructor of
        /// the base receives the result. A format whose placeholders don't match args throws
        /// FormatException before the exception is created.
        /// </summary>
        public LocalStorageException(ILog log, Exception innerException, string format, params object[] args)
            : base(String.Format(format, args), innerException, log)
        {
        }

        public LocalStorageException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }
    }
}
