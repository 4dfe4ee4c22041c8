/*
 * Pulls jobs one at a time from an enumerable and starts a conversion task for each, using a
 * semaphore sized by the profile to cap how many run at once. Execute waits out the initial delay,
 * then runs RunJobs on the calling thread. For each job, RunJobs takes a slot, waits for the gate
 * and starts the job's task, whose continuation hands the slot back when the task ends. If no slot
 * frees up within the complete-list timeout, the job starts anyway without a slot, and its
 * continuation only logs. The stop event is checked at every wait and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Loads one be one, converts in paralell
    /// </summary>
    public class Processor : IProcessor
    {
        private readonly IEnumerable<Job> _dataSource;
        private readonly IJobHandlerFactory _converter;
        private readonly int _concurrentTasks;
        private readonly TimeSpan _initialDelay;
        private readonly TimeSpan _delayBetweenTasks;
        /// <summary>
        /// Limit on waiting for a free slot. When it lapses the job still starts, so more than
        /// _concurrentTasks jobs can be running at once.
        /// </summary>
        private readonly TimeSpan _completeListWaitTimeout;
        private readonly string _name;
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public Processor(string name, IEnumerable<Job> dataSource, IJobHandlerFactory converter, ProcessorProfile profile)
            : this(name, dataSource, converter, profile, BackgroundConfiguration.CompleteListWaitTimeout)
        { }

        /// <summary>
        /// Lets the slot-wait timeout be passed in directly. The public constructor takes it from
        /// BackgroundConfiguration.
        /// </summary>
        internal Processor
        (string name, IEnumerable<Job> dataSource, IJobHandlerFactory converter, ProcessorProfile profile, TimeSpan completeListTimeout)
        {
            _completeListWaitTimeout = completeListTimeout;
            _name = name;
            _dataSource = dataSource;
            _converter = converter;
            _concurrentTasks = profile.ConcurrentTasks;
            _initialDelay = profile.InitialDelay;
            _delayBetweenTasks = profile.DelayBetweenTasks;

            // Semaphore needs a maximum count of at least 1, so a profile with 0 or a negative
            // value runs one job at a time.
            if (_concurrentTasks < 1)
                _concurrentTasks = 1;

            if (_initialDelay < TimeSpan.Zero)
                _initialDelay = TimeSpan.Zero;

            if (_delayBetweenTasks < TimeSpan.Zero)
                _delayBetweenTasks = TimeSpan.Zero;
        }

        public void Execute(WaitHandle stopEvent, WaitHandle gateEvent, CancellationToken cancelToken)
        {
            log.InfoFormat("Execute. [{3}] #{0} concurent, {1} initial delay, {2} between tasks",
                _concurrentTasks, _initialDelay, _delayBetweenTasks, _name);

            var timer = System.Diagnostics.Stopwatch.StartNew();

            // A stop signalled during the initial delay makes WaitOne return true early, and no
            // job is pulled.
            if (stopEvent.WaitOne(_initialDelay))
            {
                log.InfoFormat("Execute. [{0}] Stop signal detected at start. Exit", _name);
                return;
            }

            // Initial count equals the maximum, so with 3 concurrent tasks the first three jobs
            // get a slot at once and the fourth waits for a release.
            using (var semaphore = new Semaphore(_concurrentTasks, _concurrentTasks))
            {
                // Jobs' watch sources are created with AttachedToParent inside this task's body,
                // so this task does not complete until each of them is completed.
                var jobsTask = new Task(() => RunJobs(stopEvent, gateEvent, cancelToken, semaphore));

                try
                {
                    jobsTask.RunSynchronously();
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Execute [{0}] failed: {1}", _name, ex);
                    throw;
                }
            }

            timer.Stop();
            log.InfoFormat("Execute. [{1}] Completed in {0}", timer.Elapsed, _name);
        }

        private void RunJobs(WaitHandle stopEvent, WaitHandle gateEvent, CancellationToken cancelToken, Semaphore semaphore)
        {
            // Stop comes first in both arrays: WaitAny returns the lowest signalled index, so stop
            // wins over a free slot or an open gate.
            var semaphoreWaitHandles = new[] { stopEvent, semaphore };
            var gateWaitHandles = new[] { stopEvent, gateEvent };

            foreach (var job in _dataSource)
            {
                // Returns 0 for stop, 1 when a slot is taken, or WaitHandle.WaitTimeout when the
                // timeout lapses.
                var waitRes = WaitHandle.WaitAny(semaphoreWaitHandles, _completeListWaitTimeout);

                if (waitRes == 0)
                {
                    log.InfoFormat("Execute. [{0}] Wait signal received. Exiting.", _name);
                    break;
                }

                bool timeoutWaitsOk = waitRes == 1;
                if (!timeoutWaitsOk)//wait timeout signal
                    log.InfoFormat("Execute. [{0}] Signal from the previous job was not received. Timeout expired", _name);

                // No timeout here: the loop blocks until the gate opens or stop is signalled.
                var result = WaitHandle.WaitAny(gateWaitHandles);//check the gate

                if (result == 0)//stopEvent got signal
                {
                    log.InfoFormat("Execute. [{0}] Wait signal received on gate. Exiting.", _name);
                    // No task will be started to release a slot taken above, so it is handed back
                    // here.
                    if(timeoutWaitsOk)//check if taken
                        SafeReleaseSemaphore(semaphore);
                    break;
                }

                var srcTask = _converter.Convert(job, cancelToken);

                // Completed by LogTaskOnEnd, or by the catch below if starting fails. Either way
                // the attached child lets jobsTask finish.
                var watchTaskSource = new TaskCompletionSource<int>(TaskCreationOptions.AttachedToParent).IgnoreExceptions();
                try
                {
                    log.DebugFormat("RunJobs. Created tsc={0}. job={1}, srcTask={2}", watchTaskSource.GetHashCode(), job, srcTask.GetHashCode());

                    // Only a job that holds a slot may release one. Otherwise a timed-out job
                    // would raise the semaphore count above what was taken.
                    if (timeoutWaitsOk)
                    {
                        srcTask.ContinueWith(t =>
                            ReleaseSemaphoreOnEnd(semaphore, t, watchTaskSource),
                            CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).IgnoreExceptions();
                    }
                    else
                    {
                        srcTask.ContinueWith(t =>
                            LogTaskOnEnd(t, watchTaskSource),
                            CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).IgnoreExceptions();
                    }

                    if (srcTask.Status == TaskStatus.Created)
                    {
                        srcTask.Start(); //ensure the task starts even if it was not started inside Convert
                    }
                }
                catch (Exception ex)
                {
                    log.WarnFormat("RunJobs. [{0}] Start task error: {1}", _name, ex);
                    // Completes the child so jobsTask is not left waiting on a job that never
                    // started.
                    if (watchTaskSource.TrySetException(ex))
                    {
                        log.DebugFormat("RunJobs. Completed tsc={0}", watchTaskSource.GetHashCode());
                    }
                    throw;
                }

                // Spaces out job starts. A stop during the pause ends the loop.
                if (stopEvent.WaitOne(_delayBetweenTasks))
                {
                    log.InfoFormat("Execute. [{0}] Wait signal received. Exiting.", _name);
                    break;
                }
            }
            log.DebugFormat("Execute. [{0}] Completing.", _name);
        }//end of task body

        protected void ReleaseSemaphoreOnEnd(
            Semaphore semaphore,
            Task<JobResult> sourceTask,
            TaskCompletionSource<int> watchTaskSource)
        {
            SafeReleaseSemaphore(semaphore);
            LogTaskOnEnd(sourceTask, watchTaskSource);
        }

        /// <summary>
        /// Release throws ObjectDisposedException if a continuation runs after Execute's using
        /// block has disposed the semaphore, and that case is ignored here.
        /// </summary>
        private static void SafeReleaseSemaphore(Semaphore semaphore)
        {
            log.Debug("SafeReleaseSemaphore");
            try
            {
                semaphore.Release();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// TrySetResult returns false when the source was already completed, for example by the
        /// start-failure path. That case is only logged.
        /// </summary>
        private void LogTaskOnEnd(Task<JobResult> task, TaskCompletionSource<int> tsc)
        {
            if (tsc.TrySetResult(1))
            {
                log.DebugFormat("LogTaskOnEnd. Completed tsc={0}", tsc.GetHashCode());
            }
            else
            {
                log.DebugFormat("LogTaskOnEnd. Failed to complete tsc={0}", tsc.GetHashCode());
            }

            if (log.IsDebugEnabled)
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    log.DebugFormat("End job. result={0}", task.Result);
                }
                else
                {
                    log.DebugFormat("End job. task status={0}", task.Status);
                }
            }
            // Each inner exception of a faulted job is logged at Info level, whatever the debug
            // setting.
            if (task.IsFaulted)
            {
                foreach (var ex in task.Exception.InnerExceptions)
                {
                    log.Info("Job Failed", ex);
                }
            }
        }
    }
}
