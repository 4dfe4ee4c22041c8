/*
 * Exception types for the repository layer, all built on LoggedException and each taking the ILog
 * that the base class receives. RepositorySavingException derives from RepositoryException, so a
 * handler for RepositoryException also catches saving failures, while SwitchTranslationException
 * is a separate branch. Each is [Serializable] and keeps the protected (SerializationInfo,
 * StreamingContext) constructor that deserialization of such types needs.
 */
namespace TalbeVia.Repository
{
    using System;
    using System.Runtime.Serialization;

    using log4net;

    using TalbeVia.Common.Interfaces.Exceptions;

    [Serializable]
    public class SwitchTranslationException : LoggedException
    {
        public SwitchTranslationException(string message, ILog log)
            : base(message, log)
        {
            
        }

        /// <summary>
        /// Formats with string.Format before delegating, so a format string whose placeholders
        /// exceed args throws FormatException instead of this exception.
        /// </summary>
        public SwitchTranslationException(ILog log, string format, params object[] args)
            : this(string.Format(format, args), log)
        {

        }

        public SwitchTranslationException(string message, Exception source, ILog log)
            : base(message, source, log)
        {

        }

        protected SwitchTranslationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }

    [Serializable]
    public class RepositoryException : LoggedException
    {
        public RepositoryException(string message, ILog log)
            : base(message, log)
        {
            
        }

        public RepositoryException(ILog log, string format, params object[] args)
            : this(string.Format(format, args), log)
        {

        }

        public RepositoryException(string message, Exception source, ILog log)
            : base(message, source, log)
        {

        }

        protected RepositoryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }

    [Serializable]
    public class RepositorySavingException : RepositoryException
    {
        public RepositorySavingException(string message, ILog log)
            : base(message, log)
        {
            
        }

        public RepositorySavingException(string message, Exception source, ILog log)
            : base(message, source, log)
        {

        }

        /// <summary>
        /// Unlike its other constructors, this one goes through RepositoryException's format
        /// overload, which does the string.Format.
        /// </summary>
        public RepositorySavingException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {

        }

        protected RepositorySavingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
