/*
 * Root of this namespace's data provider exceptions, deriving from the common ServerException.
 * Every constructor hands its log to the base, and the format overload turns its arguments into a
 * message before chaining.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class DataProviderException : Common.Interfaces.Exceptions.ServerException
    {
        public DataProviderException(string message, ILog log)
            : base(message, log)
        {
        }

        /// <summary>
        /// string.Format runs before the base call, so "Table {0}" with "Orders" gives "Table
        /// Orders"; a malformed format throws FormatException instead.
        /// </summary>
        public DataProviderException(ILog log, string format, params object[] args)
            : this(string.Format(format, args), log)
        {
        }

        public DataProviderException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected DataProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
