/*
 * A serializable base exception for the external API client, derived from LoggedException; a catch
 * for this type also catches ApplicationNotFoundException, and each of its constructors hands its
 * arguments straight to LoggedException.
 */
using System;
using System.Runtime.Serialization;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Client.ExternalApi.Exceptions
{
    [Serializable]
    public class ExternalApiClientException : LoggedException
    {
        public ExternalApiClientException(string message, ILog log) : base(message, log) { }
        /// <summary>
        /// The format string and args reach the base as given, and this class does no formatting
        /// itself.
        /// </summary>
        public ExternalApiClientException(ILog log, string format, params object[] args) : base(log, format, args) { }
        public ExternalApiClientException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        protected ExternalApiClientException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
