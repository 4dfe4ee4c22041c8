/*
 * Signals an argument value outside its allowed range. It has no state of its own, and each
 * constructor hands its message, parameter name, format arguments, log or serialization data
 * unchanged to LoggedArgumentException, so formatting and logging follow that base.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Значение аргумента вне допустимого диапазона
    /// </summary>
    [Serializable]
    public class LoggedArgumentOutOfRangeException : LoggedArgumentException
    {
        public LoggedArgumentOutOfRangeException(string message, ILog log)
            : base(message, log)
        {
        }

        public LoggedArgumentOutOfRangeException(string message, string paramName, ILog log)
            : base(message, paramName, log)
        {
        }

        public LoggedArgumentOutOfRangeException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected LoggedArgumentOutOfRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
