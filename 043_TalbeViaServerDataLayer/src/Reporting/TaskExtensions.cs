using System;
using System.Threading.Tasks;

namespace TalbeVia.Server.DataLayer.Reporting
{
	/// <summary>
	/// Exposes a task through the Begin/End pattern: the returned task carries state as its
	/// AsyncState and callback runs once it has finished.
	/// </summary>
	internal static class TaskExtensions
	{
		public static Task<T> ToAsync<T>(this Task<T> task, AsyncCallback callback, object state)
		{
			var tcs = new TaskCompletionSource<T>(state);
			task.ContinueWith(t => {
				if (t.IsFaulted)
					tcs.TrySetException(t.Exception.InnerExceptions);
				else if (t.IsCanceled)
					tcs.TrySetCanceled();
				else
					tcs.TrySetResult(t.Result);

				if (callback != null)
					callback(tcs.Task);
			}, TaskScheduler.Default);
			return tcs.Task;
		}
	}
}
