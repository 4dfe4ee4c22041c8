using System.Threading.Tasks;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Отметка ошибок задач как обработанных (как CommonTools.IgnoreExceptions), записанная как расширение TaskCompletionSource
	/// </summary>
	public static class IgnoreExceptionsExtensions
	{
		public static TaskCompletionSource<T> IgnoreExceptions<T>(this TaskCompletionSource<T> source)
		{
			return CommonTools.IgnoreExceptions(source);
		}
	}
}
