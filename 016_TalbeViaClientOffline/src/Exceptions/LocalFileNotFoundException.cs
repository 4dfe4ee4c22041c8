/*
 * Defines an exception type with no state or behaviour of its own; every constructor passes its
 * arguments unchanged to the matching LocalDataException constructor.
 */
namespace TalbeVia.Client.Offline.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    using log4net;

    /// <summary>
    /// Exception thrown when trying to access non-existent files from local folder
    /// </summary>
    public class LocalFileNotFoundException : LocalDataException
    {
        #region Constructors

        public LocalFileNotFoundException(string message, ILog log) : base(message, log) { }

        /// <summary>
        /// The params array must come last, so the log is taken first and any number of format
        /// arguments follow the format string.
        /// </summary>
        public LocalFileNotFoundException(ILog log, string format, params object[] args)
            : base(log, format, args) { }

        public LocalFileNotFoundException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {

        }

        /// <summary>
        /// Called when the exception is rebuilt from SerializationInfo during deserialization.
        /// </summary>
        protected LocalFileNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        #endregion
    }
}
