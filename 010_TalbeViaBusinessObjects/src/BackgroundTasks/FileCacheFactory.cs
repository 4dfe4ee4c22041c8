/*
 * Turns each job into a task that loads one file into a local cache directory, and adapts that
 * task's file-specific result into the plain job result the base class expects. A per-factory flag
 * picks between reloading and loading for every job, and the constructor makes sure the cache
 * directory exists first. CreateTask starts the file task and hands it to DecorateFileJob, whose
 * continuation runs Translate. Translate records each job whose result was loaded from a file
 * without error. ExportJobsLoadedFromFile later drains that record under the same lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Factory that creates background jobs loading files into the local cache.
    /// </summary>
    public class FileCacheFactory : JobFactoryBase
    {
        /// <summary>
        /// Directory handed to every load call; it is created in the constructor if it does not
        /// exist yet.
        /// </summary>
        private readonly string _cachePath;
        private IBusinessLayerContext _context;
        private TimeSpan _timeout;
        private bool _forceLoad;

        /// <summary>
        /// Public entry uses the default cache path; the internal constructor lets a caller supply
        /// its own directory.
        /// </summary>
        public FileCacheFactory(IBusinessLayerContext context, IJobCompleteCallback callback, bool forceLoad, TimeSpan timeout)
            : this(callback, context, forceLoad, timeout, BackgroundConfiguration.DefaultCachePath())
        {
        }
        internal FileCacheFactory(IJobCompleteCallback callback, IBusinessLayerContext context, bool forceLoad, TimeSpan timeout, string cachePath)
            : base(callback)
        {
            _context = context;
            _timeout = timeout;
            _forceLoad = forceLoad;
            _cachePath = cachePath;
            if (!Directory.Exists(_cachePath))
                Directory.CreateDirectory(_cachePath);
            log.InfoFormat("FileCacheFactory. Cache path=[{0}]", _cachePath);
        }

        /// <summary>
        /// Guarded by a lock on itself, because Translate adds to it from continuation threads
        /// while export may run at the same time.
        /// </summary>
        private IList<Job> _loadedFromFile = new List<Job>();
        /// <summary>
        /// Returns a snapshot and clears the list, so each recorded job is handed out once; an
        /// immediate second call returns an empty list.
        /// </summary>
        public IList<Job> ExportJobsLoadedFromFile()
        {
            lock (_loadedFromFile)
            {
                var list = _loadedFromFile.ToList();
                _loadedFromFile.Clear();
                return list;
            }
        }
        /// <summary>
        /// Sealed so subclasses can only replace CreateFileTask, never skip the Translate step that
        /// records loaded files.
        /// </summary>
        protected sealed override Task<JobResult> CreateTask(Job job, CancellationToken cancellationToken)
        {
            var fileTask = CreateFileTask(job, cancellationToken);
            return DecorateFileJob(fileTask, cancellationToken);
        }

        protected virtual Task<FileJobResult> CreateFileTask(Job job, CancellationToken cancelToken)
        {
            // With forceLoad true, every job of this factory goes to ReloadFile; otherwise every
            // job goes to LoadFile.
            var fileTask =_forceLoad ? 
                JobUtils.ReloadFile(job, _context, _timeout, _cachePath, cancelToken) : 
                JobUtils.LoadFile(job, _context, _timeout, _cachePath, cancelToken);
            return fileTask;
        }
        private Task<JobResult> DecorateFileJob(Task<FileJobResult> sourceTask, CancellationToken cancellationToken)
        {
            var tsc = new TaskCompletionSource<JobResult>().IgnoreExceptions();
            // Passing CancellationToken.None lets Translate run even after cancellation, so tsc is
            // settled for every outcome of the file task.
            sourceTask.ContinueWith(fileTask => Translate(sourceTask, tsc), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).IgnoreExceptions();
            return tsc.Task;
        }

        private void Translate(Task<FileJobResult> sourceTask, TaskCompletionSource<JobResult> tsc)
        {
            try
            {
                if (sourceTask.Status == TaskStatus.RanToCompletion)
                {
                    var result = sourceTask.Result;
                    // A result carrying an Error is not recorded here, but it still completes tsc
                    // as a normal result; the base Decorate then counts it as failed.
                    if (result.LoadedFromFile && result.Error == null)
                    {
                        lock (_loadedFromFile)
                        {
                            _loadedFromFile.Add(result.Job);
                        }
                    }
                    tsc.SetResult(result);
                }
                else if (sourceTask.IsCanceled)
                {
                    tsc.SetCanceled();
                }
                else
                {
                    // Only the first inner exception is forwarded; if the file task faulted with
                    // several, the rest are dropped.
                    var exc = sourceTask.Exception.InnerException;
                    tsc.SetException(exc);
                }
            }
            catch (Exception exc)
            {
                log.Warn("Translate. Unexpected error.");
                // TrySetException is used because tsc may already be completed if the failure came
                // from one of the Set calls above.
                tsc.TrySetException(exc);
            }
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
