/*
 * Declares an exception for an unavailable server that derives directly from System.Exception
 * rather than a logging base, so none of its constructors take an ILog.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    #region Using

    using System;
    using System.Runtime.Serialization;

    #endregion Using

    public class ServerIsNotAvailableException : Exception
    {
        #region Public Constructors

        public
            ServerIsNotAvailableException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// With no message argument, the base receives the fixed text "Server is not Available", so
        /// Message is never empty for this overload.
        /// </summary>
        public
            ServerIsNotAvailableException()
            : base("Server is not Available")
        {
        }

        public
            ServerIsNotAvailableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected
            ServerIsNotAvailableException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion Public Constructors
    }
}
