/*
 * Runs queued delegates on a background STA worker thread, one after another, and gives each
 * caller a Task for the outcome. QueueWorkItem turns a delegate and a TaskCompletionSource into a
 * pair of work and cancel actions and adds the pair to the queue of one lazily created Pool. The
 * Pool's Loop waits on an AutoResetEvent and drains the queue. After a pass that ran anything, it
 * starts a fresh STA thread and ends itself. Shutdown disposes the Pool, which stops the worker
 * and runs the cancel action of every item still queued.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Пулл потоков для COM операций
    /// </summary>
    public static class STAThreadPool
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// No factory is given, so the Lazy builds Pool through its parameterless constructor on
        /// the first Value access, and that starts the worker; concurrent first calls still share
        /// one Pool. After Shutdown the disposed Pool stays in place, so QueueWorkItem then throws
        /// ObjectDisposedException.
        /// </summary>
        private static Lazy<Pool> _pool = new Lazy<Pool>(LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Положить делегат в очередь на выполнение
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Task<T> QueueWorkItem<T>(Func<T> action)
        {
            var tsc = new TaskCompletionSource<T>().IgnoreExceptions();

            // Item1 is the work run on the STA thread. Item2 is the cancel: Dispose runs it for
            // items that never started, and SafeExec runs it if Item1 itself throws.
            _pool.Value.QueueItem(new Tuple<Action, Action>(() => ExecFunc(action, tsc), () => Cancel(tsc)));

            return tsc.Task;
        }

        /// <summary>
        /// Положить делегат в очередь на выполнение
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Task QueueWorkItem(Action action)
        {
            //Создавать TaskCompletionSource<int> не до конца разумно, но судя по рефлектору,
            //операция не тяжеловестная, только одно поле int32 в ней и объект созданный в конструкторе, который не явно вызывается,
            //на всякий случай.
            var t = new TaskCompletionSource<int>().IgnoreExceptions();

            _pool.Value.QueueItem(new Tuple<Action, Action>(() => ExecAction(action, t), () => Cancel(t) ));

            return t.Task;
        }

        /// <summary>
        /// Сделать Shutdown пула. Подразумевается что его будут делать когда клиент неотложно завершается.
        /// </summary>
        public static void Shutdown()
        {
            log.Debug("Shutting Down");

            // Checking IsValueCreated avoids building a Pool and starting its thread only to
            // dispose it. A second Shutdown reaches Pool.Dispose again and gets
            // ObjectDisposedException.
            if (_pool.IsValueCreated)
                _pool.Value.Dispose();

            log.Info("ShutDown completed");
        }

        private static void Cancel<T>(TaskCompletionSource<T> tsc)
        {
            // TrySetCanceled returns false when the task already has a result, fault or cancel, so
            // only a real cancellation is logged and a late cancel never throws.
            if (tsc.TrySetCanceled())
            {
                log.Info("Canceled");
            }
        }

        private static void ExecFunc<T>(Func<T> action, TaskCompletionSource<T> tsc)
        {
            try
            {
                // Any exception becomes the task's fault here instead of reaching Loop, where it
                // would send the item down the cancel path.
                T res = action.Invoke();
                tsc.TrySetResult(res);
                log.Debug("ExecFunc. Success");
            }
            catch (Exception ex)
            {
                log.Info("ExecFunc. Failed.", ex);
                tsc.TrySetException(ex);
            }
        }

        private static void ExecAction(Action action, TaskCompletionSource<int> tsc)
        {
            try
            {
                action.Invoke();
                tsc.TrySetResult(0);
                log.Debug("ExecAction. Success");
            }
            catch (Exception ex)
            {
                log.Info("ExecAction. Failed.", ex);
                tsc.TrySetException(ex);
            }
        }

        private class Pool : IDisposable
        {
            private Thread _thread;
            /// <summary>
            /// Auto-reset: each WaitOne consumes one signal, and several Set calls before a wait
            /// collapse into one, which is why Loop drains the whole queue on each wake-up.
            /// </summary>
            private AutoResetEvent _queueEvent = new AutoResetEvent(false);
            private Queue<Tuple<Action, Action>> _queue = new Queue<Tuple<Action, Action>>();
            private volatile bool _isDisposed;

            public Pool()
            {
                SetupThread();
            }

            public void QueueItem(Tuple<Action, Action> action)
            {
                // Checked first so calls after Dispose fail fast, then checked again under the
                // lock because Dispose can set the flag in between.
                if (_isDisposed)
                    throw new ObjectDisposedException("Pool");

                lock (_queue)
                {
                    if (_isDisposed)
                        return;
                    _queue.Enqueue(action);
                    _queueEvent.Set();
                }
            }

            public void Dispose()
            {
                log.Debug("Disposing");

                if (_isDisposed)
                    throw new ObjectDisposedException("Pool");

                // The flag is set before the signal, so the worker, once woken, sees it and leaves
                // without starting more items.
                _isDisposed = true;
                _queueEvent.Set();

                // Gives a running item up to 10 seconds. Join returns false if the thread is still
                // alive then, for example when a work item blocks for longer.
                if (!_thread.Join(TimeSpan.FromSeconds(10)))
                {
                    log.Warn("Dispose. Abort thread");
                    _thread.Abort();
                }

                // An unbounded wait until the thread has really ended, so the drain below never
                // runs alongside the worker.
                _thread.Join();

                lock (_queue)
                {
                    // Items that never ran get their cancel action, so their tasks end Canceled
                    // instead of staying pending.
                    while (_queue.Count > 0)
                    {
                       var item = _queue.Dequeue();
                       SafeExec(item, false);
                    }
                }
                _queueEvent.Dispose();
            }

            private void Loop()
            {
                while (true)
                {
                    try
                    {
                        _queueEvent.WaitOne();
                    }
                    catch (ObjectDisposedException)
                    {
                        // нормальная ситуация, при закрытии програмы меняется IsDisposed и объект уничтожается
                        log.Debug("Loop. QueueEvent disposed. Exit");
                        break;
                    }

                    if (_isDisposed)
                    {
                        log.Debug("Loop. Dispose detected. Exit");
                        break;
                    }

                    var refreshThread = false;

                    //Выходим из цикла, когда очередь пуста. Флаг refreshThread ставится, если что-то выполнялось,
                    //тогда поток пересоздаётся.
                    Tuple<Action, Action> action;
                    do
                    {
                        action = null;

                        // Only the dequeue is under the lock; the item runs outside it, so
                        // QueueItem callers are not blocked by long work.
                        lock (_queue)
                        {
                            if (_queue.Count > 0)
                                action = _queue.Dequeue();
                        }

                        if (action != null)
                        {
                            refreshThread = true;
                            SafeExec(action, true);
                        }

                        if (_isDisposed)
                        {
                            log.Debug("Loop. Dispose detected. Exit");
                            return;
                        }
                    } while (action != null);

                    // Example: two items queued while waiting both run in one pass, then a new STA
                    // thread starts and this one returns. If a Set came after the first wake-up,
                    // the new thread wakes, finds the queue empty, ran nothing, and simply waits
                    // again.
                    if (refreshThread)
                    {
                        try
                        {
                            SetupThread();
                        }
                        catch (Exception ex)
                        {
                            log.Warn("Thread creation failed", ex);
                            continue;
                        }

                        return;
                    }
                }
            }

            /// <summary>
            /// execMain picks Item1 (the work) or Item2 (the cancel). A throwing Item1 falls
            /// through to Item2, so its task is canceled if not already complete. A throwing Item2
            /// is only logged, so the recursion is one level deep.
            /// </summary>
            private static void SafeExec(Tuple<Action, Action> action, bool execMain)
            {
                log.Debug("SafeExec");
                try
                {
                    if (execMain)
                        action.Item1.Invoke();
                    else
                        action.Item2.Invoke();
                }
                catch (Exception ex)
                {
                    log.Warn("SafeExec. Unexpected. ", ex);
                    if (execMain)
                        SafeExec(action, false);
                }
            }

            private void SetupThread()
            {
                var thread = new Thread(Loop);
                // The apartment has to be set before Start, because SetApartmentState throws on a
                // running thread. IsBackground keeps the worker from holding the process open.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                // _thread always holds the latest started thread, so Dispose waits for the live one.
                Interlocked.Exchange(ref _thread, thread);
            }
        }
    }

}
