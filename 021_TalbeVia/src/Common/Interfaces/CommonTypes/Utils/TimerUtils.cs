/*
 * Runs delegates on System.Threading.Timer callbacks in three ways: once, repeatedly with
 * synchronous actions, or repeatedly with Task-returning factories. Each is built by a static
 * factory method that creates and arms a private task object. Every task type creates its timer
 * disarmed and arms it as a one-shot, so a periodic task rearms only after a run finishes and the
 * period counts from the end of one run to the start of the next. Synchronous actions travel in
 * ActionData, which holds a parameterless or a typed delegate plus an optional hook called before
 * stopping. Exceptions from actions are logged as warnings instead of reaching the timer thread.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    public static class TimerUtils
    {
        /// <summary>
        /// Запускает однократную задачу по таймеру
        /// </summary>
        public static ITimerTask StartOneTimeTask(TimeSpan time, Action action)
        {
            // Wraps the parameterless action with int as the type argument; that int is never
            // read, because only Action is set and ActionData.Execute calls Action when it is
            // present.
            return new OneTimeTask<int>(time, new ActionData<int>() {Action = action});
        }

        public static ITimerTask StartOneTimeTask<T>(TimeSpan time, Action<T> action, T args)
        {
            // args is captured once here and passed to the single call of action, which happens at
            // most once.
            return new OneTimeTask<T>(time, new ActionData<T>() {ActionT = action, Args = args});
        }

        /// <summary>
        /// Запускает периодическую задачу по таймеру.
        /// </summary>
        /// <param name="time">Интервал</param>
        /// <param name="action">Действие</param>
        public static IPeriodicTimerTask StartPeriodicTask(TimeSpan time, Action action)
        {
            // Passing only the interval uses it as the initial delay too, so with 30 seconds the
            // first run comes 30 seconds after this call.
            return new PeriodicTask<int>(time, new ActionData<int>() {Action = action});
        }

        public static IPeriodicTimerTask StartPeriodicTask(TimeSpan time, Action action, Action prepareStop)
        {
            // prepareStop is called by Stop, PrepareStop and Dispose before the timer is disarmed,
            // and it does not wait for a running action to finish.
            return new PeriodicTask<int>(time, new ActionData<int>() {Action = action, PrepareStop = prepareStop});
        }

        /// <summary>
        /// Запускает периодическую задачу по таймеру.
        /// </summary>
        /// <param name="delay">Задержка перед первым срабатыванием</param>
        /// <param name="period">Интервал</param>
        /// <param name="action">Действие</param>
        public static IPeriodicTimerTask StartPeriodicTask(TimeSpan delay, TimeSpan period, Action action)
        {
            // Example: delay 5 s, period 30 s, action taking 10 s; runs start at about 5 s, 45 s
            // and 85 s, since each interval is counted from the end of the previous run.
            return new PeriodicTask<int>(delay, period, new ActionData<int>() {Action = action});
        }

        public static IPeriodicTimerTask StartPeriodicTask(TimeSpan delay, TimeSpan period, Action action,
                                                           Action prepareStop)
        {
            return new PeriodicTask<int>(delay, period, new ActionData<int>() {Action = action, PrepareStop = prepareStop});
        }

        /// <summary>
        /// Запускает периодическую задачу по таймеру.
        /// </summary>
        /// <param name="time">Интервал</param>
        /// <param name="action">Действие</param>
        public static IPeriodicTimerTask StartPeriodicTask<T>(TimeSpan time, Action<T> action, T args)
        {
            return new PeriodicTask<T>(time, new ActionData<T>() {ActionT = action, Args = args});
        }

        /// <summary>
        /// Запускает периодическую задачу по таймеру.
        /// </summary>
        /// <param name="delay">Задержка перед первым срабатыванием</param>
        /// <param name="period">Интервал</param>
        /// <param name="action">Действие</param>
        public static IPeriodicTimerTask StartPeriodicTask<T>(TimeSpan delay, TimeSpan period, Action<T> action, T args)
        {
            return new PeriodicTask<T>(delay, period, new ActionData<T>() {ActionT = action, Args = args});
        }

        public static IPeriodicTimerTask StartPeriodicTask<T>(TimeSpan delay, TimeSpan period, Action<T> action,
                                                              T args,
                                                              Action prepareStop)
        {
            return new PeriodicTask<T>(delay, period, new ActionData<T>() {ActionT = action, Args = args, PrepareStop = prepareStop});
        }

        public static IPeriodicTimerAsyncTask StartPeriodicAsyncTask(TimeSpan time, Func<Task> actionFactory)
        {
            // The factory is called on each tick to produce a fresh Task, and the next tick is
            // scheduled only after that Task completes.
            return new PeriodicAsyncTask(time, actionFactory);
        }

        public static IPeriodicTimerAsyncTask StartPeriodicAsyncTask(TimeSpan delay, TimeSpan time, Func<Task> actionFactory)
        {
            return new PeriodicAsyncTask(delay, time, actionFactory);
        }

        /// <summary>
        /// Logger named after TimerUtils, used by ActionData, PeriodicTask and PeriodicAsyncTask;
        /// OneTimeTask declares its own log field, which hides this one inside that class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Help classes

        /// <summary>
        /// Holds whichever delegate the factory method set, either Action or ActionT with its Args,
        /// plus the optional PrepareStop hook that PeriodicTask reads directly.
        /// </summary>
        private sealed class ActionData<T>
        {
            public Action Action { get; set; }

            public Action<T> ActionT { get; set; }

            public T Args { get; set; }

            public Action PrepareStop { get; set; }

            public ActionData<T> Clone()
            {
                return new ActionData<T>() {Action = Action, ActionT = ActionT, Args = Args};
            }

            /// <summary>
            /// Action wins if both delegates are set; if neither is set the call does nothing and
            /// logs nothing. Exceptions from the delegate propagate to the calling task, which logs
            /// them.
            /// </summary>
            public void Execute()
            {
                if (Action != null)
                {
                    log.Debug("Выполнение действия по расписанию.");
                    Action();
                    return;
                }
                if (ActionT != null)
                {
                    log.Debug("Выполнение действия по расписанию.");
                    ActionT(Args);
                    return;
                }
            }
        }

        /// <summary>
        /// Fires the action at most once and then disposes its own timer; execLock serialises the
        /// run against Dispose, so a Stop issued during the run blocks until the action returns.
        /// </summary>
        private sealed class OneTimeTask<T> : ITimerTask
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            private Timer timer;
            private readonly ActionData<T> action;
            private readonly object execLock = new object();

            public OneTimeTask(TimeSpan time, ActionData<T> actionData)
            {
                action = actionData;
                // The timer is created disarmed and armed only after the field is assigned, so a
                // callback with a zero or very short delay cannot find timer still null and skip
                // the run.
                timer = new Timer(Callback, this, -1, -1);
                // A period of -1 milliseconds disables repetition, so the timer fires once.
                timer.Change(time, TimeSpan.FromMilliseconds(-1));
            }


            /// <summary>
            /// Stopping and disposing are the same here; once stopped, a one-time task cannot be
            /// rearmed.
            /// </summary>
            public void Stop()
            {
                Dispose();
            }


            public void Dispose()
            {
                lock (execLock)
                {
                    // A second Dispose, or one after the run has finished, returns here, so
                    // disposing more than once is harmless.
                    if (timer == null)
                    {
                        return;
                    }
                    log.Debug("Dispose");
                    // Execute checks this field under the same lock, so a callback already queued
                    // on the thread pool sees null and does not run the action.
                    Timer cachedTimer = timer;
                    timer = null;
                    cachedTimer.Dispose();
                }
            }

            private static void Callback(object state)
            {
                // state is the instance passed to the Timer constructor; the static callback only
                // forwards to it.
                var task = state as OneTimeTask<T>;
                if (task == null)
                {
                    return;
                }
                task.Execute();
            }

            private void Execute()
            {
                try
                {
                    lock (execLock)
                    {
                        // Covers a Stop that ran between the timer firing and this lock being
                        // taken.
                        if (timer == null)
                        {
                            return;
                        }
                        action.Execute();
                    }
                }
                catch (Exception exception)
                {
                    log.Warn("Ошибка выполнения задани по расписанию", exception);
                }
                finally
                {
                    // Runs after the lock block has been left and also when the action threw, so
                    // the timer is released either way; Dispose takes execLock again.
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Repeats the action by rearming a one-shot timer after each run, so runs never overlap.
        /// execLock is held for a whole run, while configLock guards only the timer and the started
        /// flag, letting a stop disarm the timer without waiting for a run to end.
        /// </summary>
        private sealed class PeriodicTask<T> : IPeriodicTimerTask
        {
            private Timer timer;
            private readonly ActionData<T> actionInfo;
            private readonly TimeSpan timeout;
            /// <summary>
            /// Volatile because IsStarted and PrepareStop read or write it without a lock.
            /// </summary>
            private volatile bool started;

            public PeriodicTask(TimeSpan time, ActionData<T> actionData)
                : this(time, time, actionData)
            {
            }


            private readonly object execLock = new object();
            private readonly object configLock = new object();

            public PeriodicTask(TimeSpan delay, TimeSpan time, ActionData<T> actionData)
            {
                timeout = time;
                actionInfo = actionData;
                timer = new Timer(Callback, this, -1, -1);
                // Arms the timer at once, so no Start call is needed after construction.
                StartInternal(delay);
            }


            public bool IsStarted
            {
                get { return started; }
            }


            /// <summary>
            /// Takes execLock, so when a run is in progress Start waits for it to finish before
            /// arming the timer for one full interval.
            /// </summary>
            public void Start()
            {
                lock (execLock)
                {
                    StartInternal(timeout);
                }
            }

            /// <summary>
            /// Requests a stop without blocking: true means no run was in progress, false means a
            /// run holds execLock and will finish, with started already false so it will not rearm.
            /// In both cases the hook is called and the timer disarmed.
            /// </summary>
            public bool PrepareStop()
            {
                bool lockAcquired = false;
                try
                {
                    // Cleared before trying the lock, so a run holding execLock sees false in its
                    // finally block and leaves the timer disarmed.
                    started = false;
                    // A zero timeout makes TryEnter return at once instead of waiting for a
                    // running action.
                    lockAcquired = Monitor.TryEnter(execLock, 0);
                    if (lockAcquired)
                    {
                        if (actionInfo.PrepareStop != null)
                        {
                            actionInfo.PrepareStop();
                        }

                        // configLock is taken inside execLock here, the same order Start, Execute
                        // and Dispose use; configLock is never held while waiting for execLock.
                        StopInternal();
                        return true;
                    }
                }
                finally
                {
                    if (lockAcquired)
                    {
                        Monitor.Exit(execLock);
                    }
                }
                // Reached only while a run holds execLock, so the hook and the disarm happen
                // alongside that run, guarded by configLock alone.
                if (actionInfo.PrepareStop != null)
                {
                    actionInfo.PrepareStop();
                }
                StopInternal();
                return false;
            }


            /// <summary>
            /// The hook runs before waiting, possibly while an action is executing; the lock then
            /// makes Stop block until that run has returned.
            /// </summary>
            public void Stop()
            {
                if (actionInfo.PrepareStop != null)
                {
                    actionInfo.PrepareStop();
                }
                
                lock (execLock)
                {
                    StopInternal();
                }
            }


            /// <summary>
            /// Stop first so any run has finished, then the timer is detached under both locks so
            /// later StopInternal calls return early, and it is disposed outside the locks.
            /// </summary>
            public void Dispose()
            {
                Stop();
                Timer cachedTimer;
                lock (execLock)
                {
                    lock (configLock)
                    {
                        cachedTimer = timer;
                        timer = null;
                    }
                }

                if (cachedTimer != null)
                {
                    cachedTimer.Dispose();
                }
            }


            /// <summary>
            /// Arms a single shot after timeSpan; the repetition comes from Execute calling this
            /// again after each run.
            /// </summary>
            private void StartInternal(TimeSpan timeSpan)
            {
                lock (configLock)
                {
                    timer.Change(timeSpan, TimeSpan.FromMilliseconds(-1));
                    started = true;
                }
            }

            private static void Callback(object state)
            {
                var task = state as PeriodicTask<T>;
                task.Execute();
            }

            private void Execute()
            {
                try
                {
                    lock (execLock)
                    {
                        // A tick that was already queued when a stop cleared the flag is dropped
                        // here.
                        if (!started)
                        {
                            return;
                        }
                        actionInfo.Execute();
                    }
                }
                catch (Exception exception)
                {
                    log.Warn("Ошибка выполнения периодического задания по расписанию", exception);
                }
                finally
                {
                    // Read under execLock again. A Stop during the run leaves it false, so
                    // the timer stays disarmed.
                    lock (execLock)
                    {
                        if (started)
                        {
                            StartInternal(timeout);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns early once Dispose has detached the timer; otherwise clears started and
            /// disarms with -1, -1.
            /// </summary>
            private void StopInternal()
            {
                lock (configLock)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    started = false;
                    timer.Change(-1, -1);
                }
            }
        }

        /// <summary>
        /// Runs an async action repeatedly, rearming only after the returned Task completes, and
        /// lets callers await the stop. All transitions happen under _lockObj: Timer (armed,
        /// waiting) goes to Executing and back to Timer; a stop moves Timer straight to Stopped, or
        /// Executing to Stopping until the action ends; Dispose uses Disposing and Disposed the
        /// same way.
        /// </summary>
        private sealed class PeriodicAsyncTask : IPeriodicTimerAsyncTask
        {
            private enum States
            {
                Timer,
                Executing,
                Stopping,
                Stopped,
                Disposing,
                Disposed
            }

            private Timer _timer;
            private readonly TimeSpan _timeout;
            private readonly Func<Task> _asyncActionData;

            /// <summary>
            /// Volatile so IsStarted and PrepareStop can read it without taking _lockObj.
            /// </summary>
            private volatile States _state;
            private readonly object _lockObj = new object();
            /// <summary>
            /// Created by the first stop request and shared by later ones until a Start cancels it;
            /// completed on reaching Stopped or Disposed.
            /// </summary>
            private TaskCompletionSource<object> _stoppedTask;



            public PeriodicAsyncTask(TimeSpan time, Func<Task> actionFactory)
                : this(time, time, actionFactory)
            {
            }

            public PeriodicAsyncTask(TimeSpan delay, TimeSpan time, Func<Task> actionFactory)
            {
                _timeout = time;
                _asyncActionData = actionFactory;
                // Created disarmed with null state, since TimerCallback is an instance method and
                // needs no state object.
                _timer = new Timer(TimerCallback, null, -1, -1);
                StartInternal(delay);
            }

            /// <summary>
            /// A task stopped mid-run reports false at once, even though its action may still be
            /// running.
            /// </summary>
            public bool IsStarted
            {
                get
                {
                    var state = _state;
                    return state == States.Timer || state == States.Executing;
                }
            }


            public void Start()
            {
                lock (_lockObj)
                {
                    // Skips the rearm while armed or running; from Stopping, IsStarted is false,
                    // so StartInternal turns the pending stop back into a running state.
                    if (IsStarted)
                    {
                        return;
                    }
                    StartInternal(_timeout);
                }
            }

            /// <summary>
            /// Non-blocking: requests the stop and returns true only if it has already taken
            /// effect, meaning no action was running; otherwise the state becomes Stopped when the
            /// running action ends.
            /// </summary>
            public bool PrepareStop()
            {
                StopInternalAsync();
                return _state == States.Stopped || 
                    _state == States.Disposed;
            }

            public Task StopAsync()
            {
                return StopInternalAsync();
            }


            /// <summary>
            /// Blocks until the running action's Task completes; if a Start cancels the pending
            /// stop meanwhile, Wait throws an AggregateException wrapping a TaskCanceledException.
            /// </summary>
            public void Stop()
            {
                var task = StopInternalAsync();
                if (task.IsCompleted)
                {
                    return;
                }
                task.Wait();
            }


            public void Dispose()
            {
                Timer cachedTimer ;
                Task stopTask;
                lock (_lockObj)
                {
                    // _lockObj is re-entrant, so StopAsync can take it again here; the switch then
                    // turns the pending or finished stop into a dispose, which makes StartInternal
                    // refuse any later restart. From Timer, StopAsync leaves Stopped, which
                    // becomes Disposed.
                    stopTask = StopAsync();
                    switch (_state)
                    {
                        case States.Stopping:
                            _state = States.Disposing;
                            log.Debug("Dispose. Stopping -> Disposing");
                            break;
                        case States.Stopped:
                            _state = States.Disposed;
                            log.Debug("Dispose. Stopped -> Disposed");
                            break;
                    }
                }
                // The wait happens outside _lockObj because CompleteTask must take that lock to
                // finish the stop.
                try
                {
                    if (!stopTask.IsCompleted)
                    {
                        stopTask.Wait();
                    }
                }
                catch (Exception exc)
                {
                    log.Warn("Dispose. Stop failed.", exc);
                }

                // Detached under the lock so StopInternalAsync, which checks _timer for null, no
                // longer touches it.
                lock (_lockObj)
                {
                    cachedTimer = _timer;
                    _timer = null;
                }

                if (cachedTimer != null)
                {
                    cachedTimer.Dispose();
                }
            }

            /// <summary>
            /// Throws once disposing has begun. A pending stop Task is cancelled so its waiters see
            /// the stop overridden. From Stopping, the running action simply continues and
            /// CompleteTask will rearm; in Executing nothing changes; otherwise the one-shot timer
            /// is armed.
            /// </summary>
            private void StartInternal(TimeSpan timeSpan)
            {
                lock (_lockObj)
                {
                    if (_state == States.Disposing || _state == States.Disposed)
                    {
                        throw new ObjectDisposedException("Periodic async task is disposed");
                    }
                    // The source is removed, not just cancelled, so the next stop creates a fresh
                    // one.
                    var tcs = Interlocked.Exchange(ref _stoppedTask, null);
                    if (tcs != null)
                    {
                        tcs.TrySetCanceled();
                    }
                    if(_state == States.Stopping)
                    {
                        log.Debug("StartInternal. Stopping -> Executed");
                        _state = States.Executing;
                        return;
                    }
                    if (_state == States.Executing)
                    {
                        log.Debug("StartInternal. Skip in Executed state");
                        return;
                    }
                    _state = States.Timer;
                    _timer.Change(timeSpan, TimeSpan.FromMilliseconds(-1));
                }
            }

            /// <summary>
            /// Holds _lockObj for the whole body, including the synchronous part of the factory
            /// call.
            /// </summary>
            private void TimerCallback(object state)
            {
                lock (_lockObj)
                {
                    Task task;
                    // Timer and Executing fall through to start a run; Stopping and Disposing
                    // finish a pending stop if a tick arrives while one is waiting.
                    switch (_state)
                    {
                        case States.Stopping:
                            _state = States.Stopped;
                            _stoppedTask.TrySetResult(null);
                            log.Debug("TimerCallback. Stopping -> Stopped");
                            return;
                        case States.Disposing:
                            _state = States.Disposed;
                            _stoppedTask.TrySetResult(null);
                            log.Debug("TimerCallback. Disposing -> Disposed");
                            return;
                        case States.Stopped:
                        case States.Disposed:
                            log.Debug("TimerCallback. Already stopped");
                            return;
                    }

                    // A null factory, a null Task or an exception from the factory each put the
                    // state back to Timer, and the finally block rearms, so a failing factory is
                    // retried every interval.
                    try
                    {
                        _state = States.Executing;
                        log.Debug("TimerCallback. Timer -> Executing");
                        
                        if (_asyncActionData == null)
                        {
                            log.Info("TimerCallback. Action is not set");
                            _state = States.Timer;
                            log.Debug("TimerCallback. Executing -> Timer");
                            return;
                        }
                        task = _asyncActionData();
                        if (task == null)
                        {
                            log.WarnFormat("TimerCallback. Factory returns null: {0}", _asyncActionData);
                            _state = States.Timer;
                            log.Debug("TimerCallback. Executing -> Timer");
                            return;
                        }

                        // The continuation runs CompleteTask whether the Task succeeds, faults or
                        // is cancelled; if it starts before this callback returns, it waits on
                        // _lockObj.
                        task.ContinueWith(CompleteTask);
                        return;
                    }
                    catch (Exception exception)
                    {
                        log.Warn("TimerCallback. Ошибка выполнения периодического задания по расписанию",
                                 exception);
                        _state = States.Timer;
                        log.Debug("TimerCallback. Executing -> Timer");
                    }
                    finally
                    {
                        // Only the failure paths leave the state as Timer; after a successful
                        // start it is still Executing and CompleteTask does the rearm.
                        if (_state == States.Timer)
                        {
                            StartInternal(_timeout);
                        }
                    }
                }
            }

            /// <summary>
            /// Logs a fault, then either finishes a pending stop or returns to Timer and arms the
            /// next interval; with a 30 s period and a 10 s action, runs start 40 s apart.
            /// </summary>
            private void CompleteTask(Task task)
            {
                // GetBaseException unwraps the AggregateException to its innermost cause.
                if (task.IsFaulted)
                {
                    log.Warn("CompleteTask. Periodic task faulted", task.Exception.GetBaseException());
                }

                lock (_lockObj)
                {
                    switch (_state)
                    {
                        case States.Stopping:
                            _state = States.Stopped;
                            _stoppedTask.TrySetResult(null);
                            log.Debug("CompleteTask. Stopping -> Stopped");
                            return;
                        case States.Disposing:
                            _state = States.Disposed;
                            _stoppedTask.TrySetResult(null);
                            log.Debug("CompleteTask. Disposing -> Disposed");
                            return;
                        case States.Stopped:
                        case States.Disposed:
                            log.Debug("CompleteTask. Already stopped");
                            return;
                        default:
                            log.Debug("CompleteTask. Executing -> Timer");
                            _state = States.Timer;
                            StartInternal(_timeout);
                            return;
                    }
                }
            }

            /// <summary>
            /// Disarms the timer first so no new tick starts a run. From Timer the stop completes
            /// at once; from Executing it stays pending until CompleteTask or TimerCallback sees
            /// Stopping. Repeated calls return the same Task.
            /// </summary>
            private Task StopInternalAsync()
            {
                lock (_lockObj)
                {
                    // Creates a completion source only if none exists, keeping one shared Task for
                    // concurrent or repeated stop calls.
                    Interlocked.CompareExchange(ref _stoppedTask, new TaskCompletionSource<object>(), null);
                    if (_timer != null)
                    {
                        // _timer is null after Dispose has detached it.
                        _timer.Change(-1, -1);
                    }
                    switch (_state)
                    {
                        case States.Timer:
                            _state = States.Stopped;
                            _stoppedTask.SetResult(null);
                            log.Debug("StopInternalAsync. Timer -> Stopped");
                            break;
                        case States.Executing:
                            _state = States.Stopping;
                            log.Debug("StopInternalAsync. Executing -> Stopping");
                            break;
                        case States.Stopping:
                        case States.Stopped:
                        case States.Disposing:
                        case States.Disposed:
                            return _stoppedTask.Task;
                    }
                    return _stoppedTask.Task;
                }
            }
        }

        #endregion
    }
}
