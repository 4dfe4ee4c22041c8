/*
 * Exception raised while repository metadata is loaded; each constructor passes its arguments
 * straight to RepositoryException, and EntityMethod and DatabaseMethod throw it through the format
 * overload when a parameter name is declared twice.
 */
using System;

using System.Runtime.Serialization;

using log4net;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Исключения времени загружки метаданных 
    /// </summary>
    [Serializable]
    public class RepositoryLoadingException : RepositoryException
    {
        public RepositoryLoadingException(string message, ILog log) : base(message, log) { }
        public RepositoryLoadingException(string message, Exception source, ILog log) : base(message, source, log) { }
        public RepositoryLoadingException(ILog log, string format, params object[] args) : base(log, format, args) { }
        
        /// <summary>
        /// Deserialization constructor required by the Serializable attribute; state is restored by
        /// the base class.
        /// </summary>
        protected RepositoryLoadingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
