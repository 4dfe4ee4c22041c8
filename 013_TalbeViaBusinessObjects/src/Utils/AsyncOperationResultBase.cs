namespace TalbeVia.BusinessObjects.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

    using log4net;

    /// <summary>
    /// A base class for <see cref="IAsyncOperationResult{T}"/>.
    /// </summary>
    /// <typeparam name="T">An <see cref="EventArgs"/> type that describes the result.</typeparam>
    public class AsyncOperationResultBase<T> : IAsyncOperationResult<T>
        where T : EventArgs
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly TaskCompletionSource<T> _task = new TaskCompletionSource<T>();
        /// <summary>
        /// Maps each live handler to the token that can stop its pending continuation; null while
        /// nothing waits, so a result with no subscribers keeps no dictionary.
        /// </summary>
        private Dictionary<EventHandler<T>, CancellationTokenSource> _subscriptions;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncOperationResultBase{T}"/> class.
        /// </summary>
        public AsyncOperationResultBase()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncOperationResultBase{T}"/> class.
        /// </summary>
        /// <param name="result">The result value.</param>
        public AsyncOperationResultBase(T result)
        {
            // Completes the task at once, so later subscribers go down the completed path in the
            // add accessor and get no cancellation token.
            _task.SetResult(result);
        }

        #region IAsyncOperationResult<T> Members

        /// <summary>
        /// Gets a value indicating whether the request is completed (was failed, succeded or cancelled).
        /// </summary>
        public bool IsCompleted
        {
            get { return _task.Task.IsCompleted; }
        }

        /// <summary>
        /// The event triggered when the operation is complete.
        /// </summary>
        public event EventHandler<T> Complete
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                // A handler that is already waiting is not attached twice, so it fires at most
                // once per subscription.
                if (_subscriptions != null && _subscriptions.ContainsKey(value))
                {
                    return;
                }
                
                var cancellationToken = CancellationToken.None;
                // Only an unfinished operation gets a token source; a handler added after
                // completion cannot be removed and fires anyway.
                if (!IsCompleted)
                {
                    // if the task is already completed but subscription was disposed when this method is executed the CLR will execute
                    // continuation attached below synchronously when the method returns which is not desirable.
                    var mre = new CancellationTokenSource();
                    if (_subscriptions == null)
                    {
                        _subscriptions = new Dictionary<EventHandler<T>, CancellationTokenSource>();
                    }

                    _subscriptions.Add(value, mre);
                    cancellationToken = mre.Token;
                }
                
                // Continuations run on the context, if any, captured when the handler is added, so
                // subscribing from the UI thread means the handler runs there. Faulted or
                // cancelled tasks never fire handlers.
                _task.Task.ContinueWith(
                    _ => Fire(value),
                    cancellationToken,
                    TaskContinuationOptions.NotOnFaulted | 
                    TaskContinuationOptions.NotOnCanceled | 
                    TaskContinuationOptions.ExecuteSynchronously,
                    SynchronizationContext.Current != null
                        ? TaskScheduler.FromCurrentSynchronizationContext()
                        : TaskScheduler.Default);
            }

            remove
            {
                if (value == null || _subscriptions == null)
                {
                    return;
                }

                CancellationTokenSource cancellationTokenSource;
                if (_subscriptions.TryGetValue(value, out cancellationTokenSource))
                {
                    // Cancelling the token stops the continuation if the task has not finished;
                    // once it has run, cancelling has no effect.
                    cancellationTokenSource.Cancel();
                    _subscriptions.Remove(value);

                    // so there is no overhead for base case
                    if (_subscriptions.Count == 0)
                    {
                        _subscriptions = null;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SetResult(T result)
        {
            // Only the first result counts; a second call leaves the first value and handlers in
            // place and only logs a warning.
            if (!_task.TrySetResult(result))
            {
                log.Warn("SetResult. Fail to set result. Poissibly called twice.");
            }
        }

        private void Fire(EventHandler<T> value)
        {
            try
            {
                // An exception from a subscriber is logged and swallowed so it cannot reach the
                // scheduler or keep the subscription entry from being cleared below.
                value(this, _task.Task.Result);
            }
            catch (Exception ex)
            {
                log.Warn("Fire failed", ex);
            }

            // so there is no overhead for base case
            if (_subscriptions != null)
            {
                // Drops the handler once it has fired, so a later remove finds nothing to cancel
                // and the same handler can be added again.
                _subscriptions.Remove(value);
                if (_subscriptions.Count == 0)
                {
                    _subscriptions = null;
                }
            }
        }
    }
}
