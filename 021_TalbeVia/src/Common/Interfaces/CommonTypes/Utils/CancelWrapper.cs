/*
 * Exposes a task that ends with the source task's result, fault or cancellation, or is cancelled
 * as soon as the token fires, whichever comes first. Both paths complete one TaskCompletionSource
 * through Try calls, so whichever comes second does nothing. Cancelling through the token does not
 * stop the source task.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    internal sealed class CancelWrapper<T>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private CancellationTokenRegistration _registration;

        private readonly TaskCompletionSource<T> _tsc = new TaskCompletionSource<T>();

        public CancelWrapper(Task<T> source, CancellationToken token)
        {
            // With ExecuteSynchronously, an already finished source runs Save here, before
            // _registration is assigned, so that Dispose call has no effect; the check below
            // covers this.
            source.ContinueWith(Save, TaskContinuationOptions.ExecuteSynchronously);
            _registration = token.Register(Cancelled);
            // due to probable race contiuation/registration should be cancelled
            if (_tsc.Task.IsCompleted)
                _registration.Dispose();
        }

        private void Cancelled()
        {
            _registration.Dispose();
            if (_tsc.TrySetCanceled())
                log.Debug("Cancelled by token");
        }

        private void Save(Task<T> task)
        {
            _registration.Dispose();
            if (task.Status == TaskStatus.RanToCompletion)
            {
                if (_tsc.TrySetResult(task.Result))
                    log.Debug("Completed");
            }
            else if (task.IsFaulted)
            {
                // Only the first inner exception is passed on, and any others in the
                // AggregateException are dropped.
                if (_tsc.TrySetException(task.Exception.InnerException))
                    log.Debug("Faulted");
            }
            else
            {
                if (_tsc.TrySetCanceled())
                    log.Debug("Canceled by source task");
            }
        }

        public Task<T> Wrapped
        {
            get { return _tsc.Task; }
        }
    }
}
