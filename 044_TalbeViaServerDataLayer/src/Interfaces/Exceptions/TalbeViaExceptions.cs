/*
 * Defines five serializable exception types derived from ServerException. Each constructor passes
 * its arguments unchanged to the matching base constructor: a plain message or a format string
 * with args, optionally with an inner exception, plus an ILog. AlreadyDisposedException also
 * supplies a fixed default message. Each type has a protected serialization constructor alongside
 * [Serializable].
 */
using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Server.DataLayer.Interfaces.Exceptions
{
	/// <summary>
	/// Has four public constructors matching the ServerException base: a message, or a format with
	/// args, each with or without an inner exception.
	/// </summary>
	[Serializable]
	public class CacheException : ServerException
	{
		public CacheException(string message, ILog log)
			: base(message, log)
		{
		}

		/// <summary>
		/// The format and args reach the base exactly as given.
		/// </summary>
		public CacheException(ILog log, string format, params object[] args)
			: base(log, format, args)
		{
		}

		public CacheException(ILog log, Exception innerException, string format, params object[] args)
			: base(log, innerException, format, args)
		{
		}

		public CacheException(string message, Exception innerException, ILog log)
			: base(message, innerException, log)
		{
		}

		/// <summary>
		/// The formatter calls this constructor to rebuild the exception from serialized data.
		/// Without it, deserializing this type fails.
		/// </summary>
		protected CacheException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class AlreadyDisposedException : ServerException
	{
		/// <summary>
		/// Chains to the message constructor with a fixed text, so callers need to pass only the
		/// logger.
		/// </summary>
		public AlreadyDisposedException(ILog log) : this("Объект уже освобожден", log)
		{}

		public AlreadyDisposedException(string message, ILog log) : base(message, log)
		{}

		public AlreadyDisposedException(ILog log, string format, params object[] args) : base(log,format,args)
		{}

		protected AlreadyDisposedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }
	}

	/// <summary>
	/// Has the same constructor set as CacheException. Only the type differs, so callers can catch
	/// this failure on its own.
	/// </summary>
	[Serializable]
	public class SecuritySubsystemException : ServerException
	{
		public SecuritySubsystemException(string message, ILog log)
			: base(message, log)
		{
		}

		public SecuritySubsystemException(ILog log, string format, params object[] args)
			: base(log, format, args)
		{
		}

		public SecuritySubsystemException(ILog log, Exception innerException, string format, params object[] args)
			: base(log, innerException, format, args)
		{
		}

		public SecuritySubsystemException(string message, Exception innerException, ILog log)
			: base(message, innerException, log)
		{
		}

		protected SecuritySubsystemException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Has the same constructor set as CacheException.
	/// </summary>
	[Serializable]
	public class ReportManagerException : ServerException
	{
		public ReportManagerException(string message, ILog log)
			: base(message, log)
		{
		}

		public ReportManagerException(ILog log, string format, params object[] args)
			: base(log, format, args)
		{
		}

		public ReportManagerException(ILog log, Exception innerException, string format, params object[] args)
			: base(log, innerException, format, args)
		{
		}

		public ReportManagerException(string message, Exception innerException, ILog log)
			: base(message, innerException, log)
		{
		}

		protected ReportManagerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Has the same constructor set as CacheException. Only the type differs.
	/// </summary>
	[Serializable]
	public class ExchangeLibraryException : ServerException
	{
		public ExchangeLibraryException(string message, ILog log)
			: base(message, log)
		{
		}

		public ExchangeLibraryException(ILog log, string format, params object[] args)
			: base(log, format, args)
		{
		}

		public ExchangeLibraryException(ILog log, Exception innerException, string format, params object[] args)
			: base(log, innerException, format, args)
		{
		}

		public ExchangeLibraryException(string message, Exception innerException, ILog log)
			: base(message, innerException, log)
		{
		}

		/// <summary>
		/// This serialization constructor is needed for the same reason as the one in
		/// CacheException.
		/// </summary>
		protected ExchangeLibraryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
