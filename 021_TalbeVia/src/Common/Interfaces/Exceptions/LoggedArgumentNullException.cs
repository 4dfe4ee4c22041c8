/*
 * Signals that a required argument was not supplied. It adds no state or behavior, and every
 * constructor, including the format-based and deserializing ones, passes its arguments unchanged
 * to LoggedArgumentException, so formatting and logging follow that base class.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Не передан обязательный аргумент
    /// </summary>
    [Serializable]
    public class LoggedArgumentNullException : LoggedArgumentException
    {
        public LoggedArgumentNullException(string message, ILog log)
            : base(message, log)
        {
        }

        public LoggedArgumentNullException(string message, string paramName, ILog log)
            : base(message, paramName, log)
        {
        }

        public LoggedArgumentNullException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected LoggedArgumentNullException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
