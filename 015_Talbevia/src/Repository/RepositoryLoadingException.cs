/*
 * Repository exception raised for loading failures. Each constructor passes its arguments
 * unchanged to RepositoryException, and the protected constructor keeps the type serializable.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Repository
{
    [Serializable]
	public class RepositoryLoadingException : RepositoryException
	{
		public RepositoryLoadingException(string message, ILog log)
			: base(message, log)
		{ }

		public RepositoryLoadingException(string message, Exception source, ILog log)
			: base(message, source, log)
		{ }

		public RepositoryLoadingException(ILog log, string format, params object[] args)
			: base(log, format, args)
		{ }

		protected RepositoryLoadingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
