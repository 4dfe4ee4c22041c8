using System;
using System.Diagnostics;
using log4net;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace TalbeVia.Common.Services.Unity
{
	/// <summary>
	/// Writes each call of the service to its log: entry and duration at debug level, a failure
	/// as an error.
	/// </summary>
	public class LoggingInterceptor : ICallHandler
	{
		private readonly ILog _log;

		public LoggingInterceptor(Type serviceType)
		{
			_log = LogManager.GetLogger(serviceType);
		}

		public int Order { get; set; }

		public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
		{
			var name = input.MethodBase.Name;
			_log.DebugFormat("{0}. Вызов", name);
			var watch = Stopwatch.StartNew();
			var result = getNext()(input, getNext);
			if (result.Exception != null)
				_log.Error(string.Format("{0}. Ошибка через {1} мс", name, watch.ElapsedMilliseconds), result.Exception);
			else
				_log.DebugFormat("{0}. Завершен за {1} мс", name, watch.ElapsedMilliseconds);
			return result;
		}
	}
}
