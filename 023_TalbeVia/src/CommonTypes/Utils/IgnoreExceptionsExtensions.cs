using System.Threading.Tasks;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Отметка ошибок задач как обработанных (как CommonTools.IgnoreExceptions), записанная как расширения
	/// </summary>
	public static class IgnoreExceptionsExtensions
	{
		public static TaskCompletionSource<T> IgnoreExceptions<T>(this TaskCompletionSource<T> source)
		{
			return CommonTools.IgnoreExceptions(source);
		}

		/// <summary>
		/// Отмечает ошибку задачи как обработанную, чтобы она не считалась незамеченной; возвращает ту же задачу
		/// </summary>
		public static Task IgnoreExceptions(this Task task)
		{
			task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}
	}
}
