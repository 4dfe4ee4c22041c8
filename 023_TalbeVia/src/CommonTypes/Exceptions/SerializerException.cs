/*
 * Declares a serializable LoggedException subtype for serialization failures; its format overloads
 * build the message from a composite format string and arguments with string.Format, and the plain
 * overloads forward the message as given.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    using TalbeVia.Common.Interfaces.Exceptions;

    using log4net;

    [Serializable]
    public class SerializerException : LoggedException
    {
        #region Constructors

        public SerializerException(string message, ILog log)
            : base(message, log)
        {
        }

        /// <summary>
        /// ILog leads because a params array must be the last parameter; with format "Cannot read
        /// {0}" and arg "Order" the message becomes "Cannot read Order", and a mismatched
        /// placeholder throws FormatException instead.
        /// </summary>
        public SerializerException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        public SerializerException(ILog log, Exception innerException, string format, params object[] args)
            : base(string.Format(format, args), innerException, log)
        {
        }

        public SerializerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected SerializerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
