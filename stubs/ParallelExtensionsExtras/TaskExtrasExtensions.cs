// Stand-in for ParallelExtensionsExtras: Task.IgnoreExceptions and Task<T>.ToAsync (Begin/End pattern over a task).
namespace System.Threading.Tasks
{
    public static class TaskExtrasExtensions
    {
        /// <summary>Observes the task's exception so it is not rethrown as unobserved.</summary>
        public static Task IgnoreExceptions(this Task task)
        {
            task.ContinueWith(t => { var ignored = t.Exception; },
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.Default);
            return task;
        }

        /// <summary>
        /// A task usable as the IAsyncResult of a Begin method: its AsyncState is state, and
        /// callback runs once it completes.
        /// </summary>
        public static Task<TResult> ToAsync<TResult>(this Task<TResult> task, AsyncCallback callback, object state)
        {
            if (task.AsyncState == state)
            {
                if (callback != null)
                    task.ContinueWith(t => callback(t), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                return task;
            }
            var tcs = new TaskCompletionSource<TResult>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted) tcs.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) tcs.TrySetCanceled();
                else tcs.TrySetResult(t.Result);
                if (callback != null) callback(tcs.Task);
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            return tcs.Task;
        }
    }
}
