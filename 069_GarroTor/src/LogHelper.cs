using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Threading;
using log4net.Appender;
using log4net.Repository;

namespace GarroTor
{
    /// <summary>
    /// Flushes every log4net buffering appender, from all repositories, every 10 seconds so that
    /// buffered log lines reach their targets during long runs.
    /// </summary>
    public class LogHelper
    {
        public static void Flush()
        {
            foreach (var appender in appenders.Object)
                appender.Flush();
        }
        private static IList<BufferingAppenderSkeleton> GetAppenders()
        {
            // The appender list is collected once, on first flush, and cached by the delayed
            // value. Appenders added to the configuration later are never flushed by this class.
            var repositories = LogManager.GetAllRepositories();
            var appendersS =
                repositories.SelectMany(r => r.GetAppenders().Where(a => a is BufferingAppenderSkeleton).Cast<BufferingAppenderSkeleton>()).ToList();
            return appendersS;
        }

        public static PeriodicTask<int> CreateFlushLogTask()
        {
            return new PeriodicTask<int>(TimeSpan.FromSeconds(10), 
                new ActionData<int>
                {
                    Action = Flush
                });
        }
        // Objects
        private static Delayed.Value<IList<BufferingAppenderSkeleton>> appenders =
                new Delayed.Value<IList<BufferingAppenderSkeleton>>(Delayed.ThreadSafety.Interlocked, GetAppenders);
        public static class Delayed
        {
            /// <summary>
            /// Represents an object whose initialization may be deferred until the instance is first accessed.
            /// </summary>
            /// <typeparam name="T">Type of object to initialize.</typeparam>
            [Serializable()]
            public class Value<T> where T: class
            {
                private readonly LogHelper.Delayed.ThreadSafety protection;
                private readonly Object lockObject;

                private volatile Func<T> creator = null;
                private volatile T storedObject = null;

                /// <summary>
                /// Initializes a new instance of the <see cref="Delayed.Value{}"/> class.
                /// </summary>
                /// <param name="protectionMode">Controls the use of locking to ensure thread safety.</param>
                /// <param name="constructor">"Factory method for creating the initial object.</param>
                /// <exception cref="ArgumentNullException"><paramref name="constructor"/> is <b>null</b></exception>
                public Value(LogHelper.Delayed.ThreadSafety protectionMode, Func<T> constructor)
                {
                    if (null == constructor)
                        throw new ArgumentNullException("constructor");

                    this.protection = protectionMode;

                    if (LogHelper.Delayed.ThreadSafety.Lock == protectionMode)
                        this.lockObject = new Object();

                    this.creator = constructor;
                }

                /// <summary>
                /// Gets the current value.
                /// </summary>
                public T Object
                {
                    // In Lock mode the creator runs under the lock without checking storedObject
                    // again. A thread that was waiting therefore calls the creator again and
                    // replaces the stored value.
                    get
                    {
                        // First check for a stored object
                        T buffer = this.storedObject;

                        // If we don't have an object previously stored, then we need to create one.
                        if (null != buffer) return buffer;

                        // Wrap storage requests...
                        if (LogHelper.Delayed.ThreadSafety.Lock == this.protection)
                        {
                            lock (this.lockObject)
                            {
                                // Create a local copy of the "stored" object.
                                buffer = this.creator();

                                // This thread is the first one, so we can "store" the value back into the class itself.
                                this.storedObject = buffer;

                                // Returning this directly to avoid a double-read of a volatile
                                return buffer;
                            }
                        }

                        // This is the default thread-safe approach. (Protects against infinite locking).
                        T value = this.creator();

                        // Store the first created object in the stored object
                        buffer = System.Threading.Interlocked.CompareExchange(ref this.storedObject, value, null);

                        // Determine which thread is the first one.
                        // If we are the first one, then the CompareExchange above will return null (the original value from "location")
                        //  and won't have changed....
                        return null == buffer ? value : buffer;
                    }
                    set
                    {
                        // Wrap this in case supplementary behavior is added.
                        if (LogHelper.Delayed.ThreadSafety.Lock == this.protection)
                        {
                            lock (lockObject)
                            {
                                this.storedObject = value;
                             }
                        }
                        else
                        {
                            this.storedObject = value;
                        }
                    }
                }
            }
            public delegate Object Function();

            /// <summary>
            /// Used to enable/disable thread-protect for "delayed"-created instances of a class.
            /// </summary>
            public enum ThreadSafety
            {
                /// <summary>
                /// Use the <see cref="System.Threading.Interlocked"/> class to ensure safe object creation. This is the default behavior.
                /// </summary>
                /// <remarks>
                /// Interlocked protection for multiple-threaded applications protects against the
                /// situation where an infinite wait on a lock is possible if the creator object
                /// requires access to the cached instance to function. Locking protection should
                /// be used with caution.
                /// </remarks>
                Interlocked = 0,

                /// <summary>
                /// Use a lock object to ensure safe object creation.
                /// </summary>
                /// <remarks>
                /// You should only apply this safety mode when 100 percent certain that the creator
                /// callback is limited for use with the particular instance and does not apply to
                /// multiple instances of the same class.
                /// </remarks>
                Lock = 1
            }

        }
        /// <summary>
        /// A one-shot timer is re-armed after each run, so runs never overlap and the next run
        /// starts a full interval after the previous one finishes, not on a fixed schedule.
        /// </summary>
        public sealed class PeriodicTask<T> : IDisposable
        {
            private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            private System.Threading.Timer timer;
            private readonly LogHelper.ActionData<T> actionInfo;

            private readonly object execLock = new object();
            private readonly object configLock = new object();

            private readonly TimeSpan timeout;
            private volatile bool started;

            public PeriodicTask(TimeSpan time, LogHelper.ActionData<T> actionData)
            {
                timeout = time;
                actionInfo = actionData;
                // The timer is created disarmed (-1, -1) and armed only after actionInfo is set,
                // so the callback can never see a half-built task.
                timer = new System.Threading.Timer(Callback, this, -1, -1);
                StartInternal();
            }

            private void StartInternal()
            {
                lock (configLock)
                {
                    timer.Change(timeout, TimeSpan.FromMilliseconds(-1));
                    started = true;
                }
            }

            public void Stop()
            {
                lock (execLock)
                    StopInternal();
            }

            public void Dispose()
            {
                // Stops under execLock first, which waits for a running action to finish before
                // the timer is released.
                Stop();
                System.Threading.Timer oldTimer;
                lock (execLock)
                lock (configLock)
                {
                    oldTimer = timer;
                    timer = null;
                }
                if (oldTimer != null)
                    oldTimer.Dispose();
            }

            private static void Callback(object state)
            {
                (state as LogHelper.PeriodicTask<T>).Execute();
            }

            private void Execute()
            {
                try
                {
                    lock (execLock)
                    {
                        // Checked under execLock, so a run already queued when Stop was called
                        // does nothing.
                        if (!started) return;
                        actionInfo.Execute();
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Ошибка выполнения переиодического задания по расписанию", e);
                }
                finally
                {
                    // Re-arms only while the task is still started. A Stop that happens during the
                    // action prevents the re-arm.
                    lock (configLock)
                    {
                        if (started)
                            timer.Change(timeout, TimeSpan.FromMilliseconds(-1));
                    }
                }
            }

            private void StopInternal()
            {
                lock (configLock)
                {
                    // After Dispose the timer is null, so a later Stop does nothing instead of
                    // throwing.
                    if (timer == null) return;
                    started = false;
                    timer.Change(-1, -1);
                }
            }
        }
        public sealed class ActionData<T>
        {
            private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            public Action Action { get; set; }

            public Action<T> ActionT { get; set; }

            public T Args { get; set; }

            /// <summary>
            /// Выполнить действие по расписанию.
            /// </summary>
            /// <exception cref="Exception">Ошибка выполнения действия по расписанию.</exception>
            public void Execute()
            {
                // Action takes priority. ActionT with Args runs only when Action is null, and
                // nothing runs when both are null.
                if (Action != null)
                {
                    log.Debug("Выполнение действия по расписанию.");
                    Action();
                }
                else if (ActionT != null)
                {
                    log.Debug("Выполнение действия по расписанию.");
                    ActionT(Args);
                }
            }
        }
    }
}
