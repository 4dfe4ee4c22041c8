/*
 * Defines a constructor-only OfflineException subtype whose overloads pass message or format
 * arguments, inner exception and logger straight to the base.
 */
using System;
using System.Runtime.Serialization;

namespace TalbeVia.Client.Offline.Exceptions
{
    using log4net;
    /// <summary>
    /// Pairs with the protected (SerializationInfo, StreamingContext) constructor below, which
    /// runtime serialization uses to rebuild instances.
    /// </summary>
    [Serializable]
    public class VocabularySyncException: OfflineException
    {
        public VocabularySyncException(string message, ILog log):base(message, log){}

        public VocabularySyncException(string message, Exception innerException, ILog log):base(message, innerException, log){}

        public VocabularySyncException(ILog log, string format, params object[] args):base(log, format, args){}
        
        public VocabularySyncException(ILog log, Exception innerException, string format, params object[] args):base(log, innerException, format, args){}

        protected VocabularySyncException(SerializationInfo info, StreamingContext context) : base(info, context){ }
    }
}
