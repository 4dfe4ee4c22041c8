using System.IO;
using log4net;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace TalbeVia.Common.Services.Unity
{
	/// <summary>
	/// Traces the streams the service hands out: which call returned one, of what type and length.
	/// </summary>
	public class StreamInterceptor : ICallHandler
	{
		private static readonly ILog log = LogManager.GetLogger("TalbeVia.Streams");

		public int Order { get; set; }

		public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
		{
			var result = getNext()(input, getNext);
			var stream = result.ReturnValue as Stream;
			if (stream != null && log.IsDebugEnabled)
			{
				log.DebugFormat("{0} вернул поток {1}, длина {2}", input.MethodBase.Name, stream.GetType().Name,
					stream.CanSeek ? stream.Length.ToString() : "?");
			}
			return result;
		}
	}
}
