/*
 * Signals a failure while building SQL. It derives straight from DataProviderException rather than
 * DatabaseException, so handlers that catch DatabaseException don't catch it. The format
 * constructor formats first, then chains.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class SqlBuilderException : DataProviderException
    {
        public SqlBuilderException(string message, ILog log)
            : base(message, log)
        { }

        /// <summary>
        /// A placeholder with no matching argument makes String.Format throw FormatException before
        /// this exception is created.
        /// </summary>
        public SqlBuilderException(ILog log, string format, params object[] args)
            : this(String.Format(format, args), log)
        {
        }

        public SqlBuilderException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected SqlBuilderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
