/*
 * Exception for background loading failures; each constructor passes its message, inner exception
 * or format arguments, together with the logger, on to BusinessLayerException.
 */
using System;
using System.Runtime.Serialization;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	[Serializable]
	public class BackgroundLoaderException : BusinessLayerException
	{
		public BackgroundLoaderException(string message, ILog log) : base(message, log) { }

		public BackgroundLoaderException(ILog log, string format, params object[] args) : base(log, format, args) { }

		public BackgroundLoaderException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
		
		/// <summary>
		/// Lets the exception be rebuilt on deserialization, matching the Serializable attribute on
		/// the class.
		/// </summary>
		protected BackgroundLoaderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
