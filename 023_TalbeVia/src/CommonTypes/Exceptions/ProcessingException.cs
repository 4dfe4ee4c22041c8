/*
 * Declares a serializable ServerException subtype for processing errors; its composite-format
 * overloads build the message with string.Format before the base constructor runs, while the other
 * overloads forward the message unchanged.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    #region Using

    using System;
    using System.Runtime.Serialization;

    using TalbeVia.Common.Interfaces.Exceptions;
    using log4net;

    #endregion

    [Serializable]
    public class ProcessingException : ServerException
    {
        #region Constructors

        public ProcessingException(string message, ILog log)
            : base(message, log)
        {
        }

        public ProcessingException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        /// <summary>
        /// ILog comes first because a params array must be last; string.Format runs inside the base
        /// call, so a null format or a placeholder index beyond args throws there, and for example
        /// "Step {0} of {1}" with 2, 5 gives "Step 2 of 5".
        /// </summary>
        public ProcessingException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        public ProcessingException(ILog log, Exception innerException, string format, params object[] args)
            : base(string.Format(format, args), innerException, log)
        {
        }

        protected ProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        #endregion
    }
}
