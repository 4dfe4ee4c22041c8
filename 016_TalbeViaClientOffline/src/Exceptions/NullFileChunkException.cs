/*
 * Adds a distinct OfflineException subtype whose constructors do nothing but pass the message or
 * format arguments, inner exception and logger to the matching base constructor, letting handlers
 * match this failure by type.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Client.Offline.Exceptions
{
    [Serializable]
    public class NullFileChunkException : OfflineException
    {
        public NullFileChunkException(string message, ILog log)
            :base(message, log)
        { }

        public NullFileChunkException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }
        
        /// <summary>
        /// Unlike the format overloads, this one takes the message first and the logger last,
        /// mirroring the base signature.
        /// </summary>
        public NullFileChunkException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        public NullFileChunkException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args)
        { }

        protected NullFileChunkException(SerializationInfo info, StreamingContext context)
            : base(info, context){ }
    }
}
