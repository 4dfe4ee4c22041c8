/*
 * Declares a DocServerException subtype for full-text search failures; it has only the message,
 * inner-exception and deserialization constructors, and each forwards its arguments unchanged to
 * the base.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    #region Using

    using System;
    using System.Runtime.Serialization;

    using TalbeVia.Common.Interfaces.Exceptions;
    using log4net;

    #endregion

    public class FullTextSearchException : DocServerException
    {
        #region Constructors

        public FullTextSearchException(string message, ILog log)
            : base(message, log)
        {
        }

        public FullTextSearchException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Used only when an instance is deserialized; there are no extra fields to restore.
        /// </summary>
        protected FullTextSearchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
