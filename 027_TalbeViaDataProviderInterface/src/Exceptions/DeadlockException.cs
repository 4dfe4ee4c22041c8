/*
 * Marks a database deadlock. It offers only the message-and-inner-exception constructor, so no
 * format overload is available, plus the protected constructor that serialization needs.
 */
using System;
using System.Runtime.Serialization;
using log4net;

// ReSharper disable once CheckNamespace

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class DeadlockException : DatabaseException
    {
        public DeadlockException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected DeadlockException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
