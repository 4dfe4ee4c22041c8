/*
 * Exception type for reporting errors on the server; each constructor passes its message, format
 * arguments, inner exception and logger unchanged to the matching ServerException constructor.
 */
using System;
using System.Runtime.Serialization;

using log4net;

using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Server.DataLayer.Reporting
{
    /// <summary>
    /// Serializable, together with the protected constructor below, lets the exception be rebuilt
    /// from serialized data.
    /// </summary>
    [Serializable]
    public class ReportingException : ServerException
    {
        public ReportingException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportingException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        public ReportingException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args)
        {
        }

        public ReportingException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Deserialization constructor; it restores state only through the base class.
        /// </summary>
        protected ReportingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
