// Stand-in for ParallelExtensionsExtras: TaskFactory.StartNewDelayed, a task that runs its action after a delay.
using System.Threading;

namespace System.Threading.Tasks
{
    public static class TaskFactoryExtensions
    {
        /// <summary>
        /// A task that completes after millisecondsDelay.
        /// </summary>
        public static Task StartNewDelayed(this TaskFactory factory, int millisecondsDelay)
        {
            return StartNewDelayed(factory, millisecondsDelay, CancellationToken.None);
        }

        /// <summary>
        /// The factory is ignored and no argument is checked here; ParallelExtensionsExtras rejects
        /// a null factory or negative delay and uses the factory's scheduler.
        /// </summary>
        public static Task StartNewDelayed(this TaskFactory factory, int millisecondsDelay, CancellationToken cancellationToken)
        {
            var source = new TaskCompletionSource<object>();
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                source.TrySetResult(null);
            }, null, Timeout.Infinite, Timeout.Infinite);
            cancellationToken.Register(() =>
            {
                timer.Dispose();
                source.TrySetCanceled();
            });
            timer.Change(millisecondsDelay, Timeout.Infinite);
            return source.Task;
        }

        /// <summary>
        /// Runs action after millisecondsDelay, unless the token is cancelled first.
        /// </summary>
        public static Task StartNewDelayed(this TaskFactory factory, int millisecondsDelay, Action action)
        {
            return StartNewDelayed(factory, millisecondsDelay, action, CancellationToken.None);
        }

        public static Task StartNewDelayed(this TaskFactory factory, int millisecondsDelay, Action action, CancellationToken cancellationToken)
        {
            return StartNewDelayed(factory, millisecondsDelay, cancellationToken)
                .ContinueWith(_ => action(), cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
        }
    }
}
