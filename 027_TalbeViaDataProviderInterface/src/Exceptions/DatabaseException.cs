/*
 * Groups database errors under DataProviderException and sits above the call, deadlock,
 * raise-error and constraint exceptions. Its constructors only pass their arguments up the chain.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class DatabaseException : DataProviderException
    {
        public DatabaseException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        public DatabaseException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected DatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
