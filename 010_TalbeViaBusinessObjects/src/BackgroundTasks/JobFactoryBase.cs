/*
 * Base class for job factories that register each job, let a subclass build its task, and return a
 * separate task that always ends with a JobResult. Convert records the job, calls CreateTask, and
 * attaches Decorate as a continuation. Decorate classifies the outcome and collects failures. When
 * a callback is set, it waits for OnJobComplete before completing the outgoing task. A fault
 * becomes a JobResult that carries the exception, so callers read errors from the result and never
 * see a faulted task. All jobs and failed jobs are kept in two locked lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    public abstract class JobFactoryBase : IJobHandlerFactory
    {
        /// <summary>
        /// May be null; Decorate then completes the outgoing task directly without notifying
        /// anyone.
        /// </summary>
        private IJobCompleteCallback _callback;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every Convert call appends to this list, even for a repeated job, and nothing here
        /// removes entries.
        /// </summary>
        private readonly List<Job> _allJobs = new List<Job>(2048); // Need "readonly" to use lock() for thread safety.
        /// <summary>
        /// Filled from Decorate on continuation threads and drained by ExportFailedJobs.
        /// </summary>
        private readonly List<Job> _failedJobs = new List<Job>(512);

        public JobFactoryBase(IJobCompleteCallback callback)
        {
            _callback = callback;
        }

        public IList<Job> AllJobs {
            get
            {
                // AsReadOnly wraps the live list rather than copying it, so jobs added later show
                // up through the same wrapper.
                return _allJobs.AsReadOnly();
            }
        }
        /// <summary>
        /// Snapshot-and-clear, so each failure is reported once per export.
        /// </summary>
        public IList<Job> ExportFailedJobs()
        {
            lock (_failedJobs)
            {
                var list = _failedJobs.ToList();
                _failedJobs.Clear();
                return list;
            }
        }

        /// <summary>
        /// Translates job to background job and posts background job
        /// </summary>
        /// <param name="job">Job to convert to task</param>
        /// <param name="cancelToken">Cancel token</param>
        /// <returns>Task with result</returns>
        public Task<JobResult> Convert(Job job, CancellationToken cancelToken)
        {
            // Job registration.
            lock (_allJobs)
            {
                // The job is registered before CreateTask runs, so a job whose task creation
                // throws is still listed in AllJobs.
                _allJobs.Add(job);
            }

            var inTask = CreateTask(job, cancelToken);
            var tcs = new TaskCompletionSource<JobResult>().IgnoreExceptions();
            // CancellationToken.None makes Decorate run for canceled inner tasks too; otherwise
            // the outgoing task would never complete.
            inTask.ContinueWith(t => Decorate(t, job, tcs), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).IgnoreExceptions();
            log.DebugFormat("Convert. inTask={0}, outTask={1}", inTask.GetHashCode(), tcs.Task.GetHashCode());
            return tcs.Task;
        }

        
        private void Decorate(Task<JobResult> task, Job job, TaskCompletionSource<JobResult> tcs)
        {
            log.DebugFormat("Decorate. job={0}, outTask={1}, inTask={2}, status={3}", job, tcs.Task.GetHashCode(), task.GetHashCode(), task.Status);
            if (task.Status == TaskStatus.RanToCompletion)
            {
                // A completed task with Error set counts as failed, yet it is passed on unchanged
                // as a normal result.
                if (task.Result.Error != null)
                {
                    lock (_failedJobs)
                    {
                        _failedJobs.Add(job);
                    }
                }
                if (_callback != null)
                {
                    // Callback must complete even in case of exception (to track result).
                    _callback.OnJobComplete(task.Result).ContinueWith(t => CompleteDecorate(task.Result, tcs)).IgnoreExceptions();
                }
                else
                {
                    tcs.SetResult(task.Result);
                }
            }
            else
            {
                var exception = default(Exception);
                if (task.IsFaulted)
                {
                    lock (_failedJobs)
                    {
                        _failedJobs.Add(job);
                    }
                    // GetBaseException unwraps nested AggregateExceptions down to the innermost
                    // cause stored in the JobResult.
                    exception = task.Exception.GetBaseException();
                    if (_callback != null)
                    {
                        var result = new JobResult(job, exception);
                        // Callback must complete even in case of exception (to track result).
                        _callback.OnJobComplete(result).ContinueWith(t => CompleteDecorate(result, tcs)).IgnoreExceptions();
                        return;
                    }
                }
                else
                {
                    // A canceled job is not added to the failed list, and the callback is not
                    // invoked for it.
                    exception = new TaskCanceledException("Job canceled");
                }
                // Reached for a canceled job, or for a fault when no callback is set; both
                // complete the outgoing task with a result rather than an exception.
                tcs.SetResult(new JobResult(job, exception));
            }
        }
        // Even in case of exception pass job result (not exception) to user code.
        private void CompleteDecorate(JobResult result, TaskCompletionSource<JobResult> tcs)
        {
            log.DebugFormat("CompleteDecorate. job={0}, outTask={1}", result.Job, tcs.Task.GetHashCode());
            tcs.SetResult(result);
        }
        /// <summary>
        /// Subclasses supply the actual work; the task they return is wrapped by Convert and never
        /// handed out directly.
        /// </summary>
        protected abstract Task<JobResult> CreateTask(Job job, CancellationToken cancellationToken);
    }
}
