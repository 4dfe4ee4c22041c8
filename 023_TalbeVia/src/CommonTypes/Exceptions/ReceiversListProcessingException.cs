/*
 * Specializes ProcessingException for receivers-list failures without adding state; each
 * constructor mirrors a base overload, so message formatting and everything else happens in
 * ProcessingException.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    #region Using

    using System;
    using System.Runtime.Serialization;

    using TalbeVia.CommonTypes.Exceptions;
    using log4net;

    #endregion

    [Serializable]
    public class ReceiversListProcessingException : ProcessingException
    {
        #region Constructors

        public ReceiversListProcessingException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReceiversListProcessingException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        /// <summary>
        /// Format and args are passed on unformatted, so string.Format runs once, inside
        /// ProcessingException; formatting here as well would reinterpret any braces that the
        /// arguments produce.
        /// </summary>
        public ReceiversListProcessingException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        public ReceiversListProcessingException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args) {}

        protected ReceiversListProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        #endregion
    }
}
