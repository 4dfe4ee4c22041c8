/*
 * Defines an exception for failed database calls. Each public constructor passes its message,
 * inner exception or format arguments, and the log, unchanged to DatabaseException. The protected
 * constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;
using log4net;

// ReSharper disable once CheckNamespace

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class CallException : DatabaseException
    {
        public CallException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// The message is built further up, in DataProviderException, by string.Format, so format
        /// and args must match.
        /// </summary>
        public CallException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected CallException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
