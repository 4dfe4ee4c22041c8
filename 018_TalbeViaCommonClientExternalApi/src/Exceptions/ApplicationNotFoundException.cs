/*
 * A serializable exception, derived from ExternalApiClientException, whose constructors pass their
 * message, format arguments, inner exception and ILog unchanged to the base class and add no state
 * of their own.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Client.ExternalApi.Exceptions
{
    [Serializable]
    public class ApplicationNotFoundException : ExternalApiClientException
    {
        public ApplicationNotFoundException(string message, ILog log) : base(message, log) { }
        public ApplicationNotFoundException(ILog log, string format, params object[] args) : base(log, format, args) { }
        public ApplicationNotFoundException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        /// <summary>
        /// Lets the serializable type be rebuilt from SerializationInfo; the data goes to the base
        /// constructor and this class reads nothing extra.
        /// </summary>
        protected ApplicationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
