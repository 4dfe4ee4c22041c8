/*
 * Runs list-loading jobs asynchronously and reports each one through a TaskCompletionSource. The
 * public entry points build a job context, post the work to the data source's synchronization
 * context and return the task at once. List jobs ask the list to load or ensure its mode, and they
 * complete when the list's callback fires. File jobs first try a cached .dat file in the cache
 * folder and import it on the business synchronization context; otherwise they load the list and
 * then write its table to that file on a worker thread. A context ends by result, by exception, by
 * cancellation through its token, or by an optional timer that faults it with TimeoutException;
 * the first Try* call on the completion source wins.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Streaming;
using log4net;
using System.Reflection;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    public static class JobUtils
    {
        /// <summary>
        /// Shared counter, increased with Interlocked by SetExpiration, that numbers each armed
        /// timer so the "Expired" log lines can be matched to their SetExpiration line.
        /// </summary>
        static long _expirationNumber = 0;

        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Non-generic view of a job context, so SetExpiration, OnJobError and the cancellation
        /// callback can serve both JobResult and FileJobResult jobs.
        /// </summary>
        private interface IJobContext
        {
            Job Job { get; }

            IBusinessLayerContext BusinessContext { get; }

            TimeSpan Timeout { get; }

            CancellationToken CancellationToken { get; }

            Task Task { get; }

            IJobContextExpirator ExpiredHandle { get; }

            void RegisterCancellation();

            void UnregisterCancelation();

            void Cancel();

            void TrySetException(Exception timeoutException);

            bool IsCompleted();
        }

        /// <summary>
        /// Handle the expiration timer calls; disposing it detaches it from its context so a timer
        /// that fires after the job has ended does nothing.
        /// </summary>
        private interface IJobContextExpirator : IDisposable
        {
            void Expire(long expirationNumber);
        }

        private class JobContextBase<TRes> : IJobContext, IDisposable where TRes : JobResult
        {
            private class ExpirationHandle : IJobContextExpirator
            {
                /// <summary>
                /// Volatile because Expire runs on a timer thread while Dispose runs on whatever
                /// thread completes the job; null means the job already ended.
                /// </summary>
                private volatile IJobContext _owner;

                public ExpirationHandle(IJobContext owner)
                {
                    _owner = owner;
                }

                public void Expire(long expirationNumber)
                {
                    // Read the field once into a local so a concurrent Dispose cannot null it
                    // between the check and the use.
                    var owner = _owner;
                    if (owner == null)
                    {
                        log.DebugFormat("Expired. Too late. #{0}", expirationNumber);
                        return;
                    }
                    log.DebugFormat("Expired. #{0}", expirationNumber);
                    // Drops the token registration before faulting, so a later cancellation of the
                    // token does not try to cancel an already expired job.
                    owner.UnregisterCancelation();
                    var task = owner.Task;
                    if (task.IsCompleted)
                        return;
                    // TrySetException disposes this handle as well; if another path completed the
                    // task in the meantime, the Try call simply fails.
                    owner.TrySetException(new TimeoutException("Job expired"));
                }

                public void Dispose()
                {
                    _owner = null;
                }
            }


            private Job _job;

            private IBusinessLayerContext _businessContext;

            private TaskCompletionSource<TRes> _task;

            private TimeSpan _timeout;

            private CancellationToken _cancellationToken;

            private CancellationTokenRegistration _cancelRegistration;

            private readonly IJobContextExpirator _expirationHandle;

            /// <summary>
            /// Guarded by lock(this) in RegisterCancellation and UnregisterCancelation, so the
            /// registration is made and disposed at most once per pairing, even when several steps
            /// register again.
            /// </summary>
            private bool isRegistered = false;

            public JobContextBase(Job job, IBusinessLayerContext businessContext, TaskCompletionSource<TRes> task, 
                TimeSpan timeout, CancellationToken cancellationToken)
            {
                _expirationHandle = new ExpirationHandle(this);

                _job = job;
                _businessContext = businessContext;
                _task = task;
                _timeout = timeout;
                _cancellationToken = cancellationToken;

                // When the task ends in any state (result, fault or cancel), Dispose releases the
                // timer handle, the token registration and the business context reference;
                // CancellationToken.None keeps this continuation from being skipped when the job's
                // token is canceled.
                _task.Task.ContinueWith(t => Dispose(), CancellationToken.None);
            }

            public Job Job
            {
                get { return _job; }
            }

            public IBusinessLayerContext BusinessContext
            {
                get { return _businessContext; }
            }

            public TaskCompletionSource<TRes> Task
            {
                get { return _task; }
            }

            public IJobContextExpirator ExpiredHandle
            {
                get { return _expirationHandle; }
            }

            public TimeSpan Timeout
            {
                get { return _timeout; }
            }

            public CancellationToken CancellationToken
            {
                get { return _cancellationToken; }
            }

            Task IJobContext.Task
            {
                get { return _task.Task; }
            }

            public override string ToString()
            {
                return Job.ToString();
            }

            public void RegisterCancellation()
            {
                // A token that can never be canceled needs no registration, and
                // UnregisterCancelation makes the same check.
                if (!CancellationToken.CanBeCanceled)
                    return;
                lock (this)
                {
                    if (!isRegistered)
                    {
                        // The false argument runs TryCancel on the thread that cancels the token,
                        // not on a captured synchronization context; if the token is already
                        // canceled, Register runs the callback right away.
                        _cancelRegistration = CancellationToken.Register(TryCancel, this, false);
                        isRegistered = true;
                    }
                }
            }

            public void UnregisterCancelation()
            {
                if (!CancellationToken.CanBeCanceled)
                    return;
                lock (this)
                {
                    if (isRegistered)
                    {
                        // Disposing the registration detaches TryCancel, so canceling the token
                        // afterwards no longer affects this job.
                        _cancelRegistration.Dispose();
                        isRegistered = false;
                    }
                }
            }

            private static void TryCancel(object state)
            {
                var context = CommonUtils.Cast<IJobContext>(state);
                context.Cancel();
            }

            public void Cancel()
            {
                // Disposed first so an expiration timer that fires later only logs "too late".
                _expirationHandle.Dispose();
                if (Task.TrySetCanceled())
                {
                    log.InfoFormat("TryCancel. Job {0} is canceled", Job);
                }
            }

            /// <summary>
            /// Used as a checkpoint before costly steps: true when the task already finished, or
            /// when the token was canceled (for instance while the registration was removed), in
            /// which case the job is canceled here and the task's state is returned.
            /// </summary>
            public bool IsCompleted()
            {
                if (Task.Task.IsCompleted)
                    return true;
                if (CancellationToken.IsCancellationRequested)
                {
                    Cancel();
                    return Task.Task.IsCompleted;
                }
                return false;
            }

            public void TrySetException(Exception exception)
            {
                _expirationHandle.Dispose();
                // A null exception is replaced so the task is never faulted without an exception.
                if (_task.TrySetException(exception ?? new InvalidOperationException("Undefined task error")))
                {
                    log.InfoFormat("Job {0} failed: {1}", Job, exception);
                }
            }

            public bool TrySetResult(TRes jobResult)
            {
                _expirationHandle.Dispose();
                // Fails when the task was already completed by a timeout, a cancellation or an
                // error; the caller gets false and only a log line.
                if (!_task.TrySetResult(jobResult))
                {
                    log.InfoFormat("TrySetResult. Fail to complete job {0} sucessfully", Job);

                    return false;
                }
                return true;
            }

            public void Dispose()
            {
                _expirationHandle.Dispose();
                UnregisterCancelation();
                _businessContext = null;
            }
        }

        /// <summary>
        /// Context for list jobs, which complete with a plain JobResult.
        /// </summary>
        private class JobContext : JobContextBase<JobResult>
        {
            public JobContext(Job job, IBusinessLayerContext businessContext, TaskCompletionSource<JobResult> task, 
                TimeSpan timeout, CancellationToken cancellationToken)
                : base(job, businessContext, task, timeout, cancellationToken)
            { 
            }
        }

        /// <summary>
        /// Context for file jobs; it adds the cache folder and whether the cached file must be
        /// discarded and the list reloaded.
        /// </summary>
        private class FileJobContext : JobContextBase<FileJobResult>
        {
            private string _cacheFolder;
            private Boolean forcedLoad;

            public FileJobContext(Job job, IBusinessLayerContext businessContext, TaskCompletionSource<FileJobResult> task, 
                TimeSpan timeout, string cachePath, bool forcedLoad, CancellationToken cancellationToken)
                : base(job, businessContext, task, timeout, cancellationToken)
            {
                _cacheFolder = cachePath;
                this.forcedLoad = forcedLoad;
            }

            public string CacheFolder
            {
                get { return _cacheFolder; }
            }

            public Boolean ForcedLoad
            {
                get { return forcedLoad; }
            }
        }

        /// <summary>
        /// Returns at once; the task completes with a JobResult once the list is in the job's mode
        /// (a load error is carried in the result), faults on a lookup error or timeout, and is
        /// canceled through the token.
        /// </summary>
        public static Task<JobResult> EnsureList(IBusinessLayerContext _businessLayerContext, Job job, TimeSpan timeout, CancellationToken cancelToken)
        {
            var taskSourcce = new TaskCompletionSource<JobResult>().IgnoreExceptions().IgnoreExceptions();
            var context = new JobContext(job, _businessLayerContext, taskSourcce, timeout, cancelToken);

            _businessLayerContext.DataSource.SyncronizationContext.Post(ProcessList, context);

            return taskSourcce.Task;
        }

        /// <summary>
        /// Same as EnsureList, but the list is loaded again even when it is already in the
        /// requested mode.
        /// </summary>
        public static Task<JobResult> ForceList(IBusinessLayerContext _businessLayerContext, Job job, TimeSpan timeout, CancellationToken cancelToken)
        {
            var taskSourcce = new TaskCompletionSource<JobResult>().IgnoreExceptions();
            var context = new JobContext(job, _businessLayerContext, taskSourcce, timeout, cancelToken);

            _businessLayerContext.DataSource.SyncronizationContext.Post(ProcessListFull, context);

            return taskSourcce.Task;
        }

        private static void ProcessList(object state)
        {
            InitProcessList(state, false);
        }

        private static void ProcessListFull(object state)
        {
            InitProcessList(state, true);
        }

        /// <summary>
        /// Runs on the data source's synchronization context. The timer is armed before the list
        /// lookup, so the timeout counts from here; a missing list faults the job at once.
        /// </summary>
        private static void InitProcessList(object state, bool forceLoad)
        {
            IJobContext context = null;
            try
            {
                context = CommonUtils.Cast<IJobContext>(state);
                log.InfoFormat("InitProcessList. {0}", context);

                log.DebugFormat("InitProcessList. Supplier hash={0}", context.Job.Supplier.GetHashCode());

                SetExpiration(context);

                var job = context.Job;

                // Load list from the memory store
                IObjectList list = job.GetObjectList();
                if (list == null)
                {
                    OnJobError(context, new BackgroundLoaderException(log, "InitProcessList. [{0}] is not found in [{1}]", job.ListName, job.Supplier));
                    return;
                }

                // Registered just before the asynchronous load so that canceling the token during
                // the load cancels the task; CompleteEnsureMode removes the registration again.
                context.RegisterCancellation();

                if (forceLoad)
                    list.Load(job.LoadMode, ListLoadOptions.BackgroundAsync, CompleteEnsureMode, context);
                else
                    list.EnsureMode(job.LoadMode, ListLoadOptions.BackgroundAsync, CompleteEnsureMode, context);
            }
            catch (Exception exception)
            {
                log.Warn("InitProcessList. " + context, exception);
                OnJobError(context, exception);

            }
        }

        /// <summary>
        /// Callback of Load/EnsureMode for list jobs: any load error is put into the JobResult
        /// instead of faulting the task.
        /// </summary>
        private static void CompleteEnsureMode(object sender, AsyncLoadEventArgs e)
        {
            log.DebugFormat("CompleteEnsureMode. {0}", e.State);
            // Complete job
            JobContext context = CommonUtils.Cast<JobContext>(e.State);
            context.UnregisterCancelation();
            context.TrySetResult(new JobResult(context.Job, e.Error));

            log.DebugFormat("CompleteEnsureMode. Hash=[{0}]", context.Job.Supplier.GetHashCode());
        }

        /// <summary>
        /// Completes when the list is in the job's mode, either from the cached file or by loading
        /// it and saving it to the cache; the cached file is kept.
        /// </summary>
        public static Task<FileJobResult> LoadFile(Job job, IBusinessLayerContext businessLayerContext, TimeSpan timeout, string cachePath, CancellationToken cancelToken)
        {
            var taskSourcce = new TaskCompletionSource<FileJobResult>().IgnoreExceptions();
            var context = new FileJobContext(job, businessLayerContext, taskSourcce, timeout, cachePath, false, cancelToken);

            businessLayerContext.DataSource.SyncronizationContext.Post(InitLoadFromFile, context);

            return taskSourcce.Task;
        }

        /// <summary>
        /// Like LoadFile, but the cached file is deleted and the list is loaded again.
        /// </summary>
        public static Task<FileJobResult> ReloadFile(Job job, IBusinessLayerContext businessLayerContext, TimeSpan timeout, string cachePath, CancellationToken cancelToken)
        {
            var taskSourcce = new TaskCompletionSource<FileJobResult>().IgnoreExceptions();
            var context = new FileJobContext(job, businessLayerContext, taskSourcce, timeout, cachePath, true, cancelToken);

            businessLayerContext.DataSource.SyncronizationContext.Post(InitLoadFromFile, context);

            return taskSourcce.Task;
        }

        /// <summary>
        /// Turns the job's text into a file name by dropping spaces, parentheses, square brackets
        /// and hyphens and turning commas, slashes, backslashes and colons into '#'. For example
        /// "Orders (Full), x/y" becomes "OrdersFull#x#y.dat".
        /// </summary>
        internal static string MakeFileName(Job job)
        {
            string fileName = job.ToString();
            var sb = new StringBuilder(128);
            for (int i = 0; i < fileName.Length; i++)
            {
                char chr = fileName[i];
                switch (chr)
                {
                    case ' ':
                    case '(':
                    case ')':
                    case '-':
                    case '[':
                    case ']':
                        continue;
                    case ',':
                    case '\\':
                    case '/':
                    case ':':
                        chr = '#';
                        break;
                }

                sb.Append(chr);
            }
            sb.Append(".dat");
            fileName = sb.ToString();

            return fileName;
        }

        /// <summary>
        /// Chooses, in this order: forced reload; already in the mode (success, nothing loaded); no
        /// cached file (ensure the mode from the source); otherwise read the cached file on a
        /// worker thread.
        /// </summary>
        private static void InitLoadFromFile(object state)
        {
            FileJobContext context = null;
            try
            {
                context = CommonUtils.Cast<FileJobContext>(state);
                log.InfoFormat("InitLoadFromFile. {0} force={1}", context, context.ForcedLoad);

                log.DebugFormat("InitLoadFromFile. Supplier hash={0}", context.Job.Supplier.GetHashCode());

                SetExpiration(context);

                var job = context.Job;

                // Load list from the memory store
                var list = job.GetObjectList();
                if (list == null)
                {
                    log.WarnFormat("InitLoadFromFile. [{0}] is not found in [{1}]", job.ListName, job.Supplier);
                    OnJobError(context, new InvalidOperationException("List is not found"));
                    return;
                }

                string fileName = MakeFileName(job);
                log.DebugFormat("InitLoadFromFile. Check {0}", fileName);


                context.RegisterCancellation();
                string filePath = Path.Combine(context.CacheFolder, fileName);
                if (context.ForcedLoad)
                {
                    // Forced load. Clear store 
                    SafeDelete(filePath);
                    // CompleteFileListLoad writes the freshly loaded table back to the cache file.
                    list.Load(job.LoadMode, ListLoadOptions.BackgroundAsync, CompleteFileListLoad, context);
                    return;
                }

                // Check file
                if (list.IsInMode(job.LoadMode.ToString()))
                {
                    log.DebugFormat("InitLoadFromFile. {0} already in requested mode", context);
                    OnFileJobSuccess(context, null, false);
                    return;
                }

                if (!File.Exists(filePath))
                {
                    list.EnsureMode(job.LoadMode, ListLoadOptions.BackgroundAsync, CompleteFileListLoad, context);
                    return;
                }

                // IO operation
                Task.Factory.StartNew(() => LoadFileFromDisk(filePath, list, context), context.CancellationToken).IgnoreExceptions();
            }
            catch (Exception exception)
            {
                log.Warn("InitLoadFromFile. "+context, exception);
                OnJobError(context, exception);
            }
        }

        /// <summary>
        /// Runs on a worker thread and posts all list work back to the business synchronization
        /// context. A file that does not hold exactly one data set with one table named after the
        /// job's list is deleted, and the job falls back to ensuring the mode from the source.
        /// </summary>
        private static void LoadFileFromDisk(string filePath, IObjectList list, FileJobContext context)
        {
            var taskName = Delayed.ToString(() => Path.GetFileName(filePath));
            log.DebugFormat("LoadFileFromDisk. Load {0}", taskName);
            try
            {
                // Check for cancellation
                if (context.IsCompleted())
                    return;

                // Registration is needed again here because the import and the fallback happen
                // later on another thread; the isRegistered flag keeps this from registering
                // twice.
                context.RegisterCancellation();

                // Load tables from a Stream
                IList<DataSet> dataSets;
                using (var stream = File.OpenRead(filePath))
                {
                    dataSets = new DataStreamReader(stream).ReadDataSets();
                }

                if (dataSets == null || dataSets.Count != 1 || dataSets[0].Tables.Count != 1)
                {
                    log.WarnFormat("LoadFileFromDisk. Invalid format in [{0}]", filePath);
                    SafeDelete(filePath);
                    context.BusinessContext.SynchronizationContext.Post(_ => EnsureFileListMode(list, context), null);
                    return;
                }

                string tableName = dataSets[0].Tables[0].TableName;
                var job = context.Job;
                string listName = job.ListName;
                if (tableName != listName)
                {
                    log.WarnFormat("LoadFileFromDisk. List names [{0}] and [{1}] doesn't match in [{2}]", tableName, listName, filePath);
                    SafeDelete(filePath);
                    context.BusinessContext.SynchronizationContext.Post(_ => EnsureFileListMode(list, context), null);
                    return;
                }

                // The data set is handed to ImportTable through the closure; the job is not
                // completed here but only after the import.
                context.BusinessContext.SynchronizationContext.Post(_ => ImportTable(list, context, dataSets[0]), null);
                log.DebugFormat("LoadFileFromDisk. Complete [{0}]", taskName);
            }
            catch (Exception exception)
            {
                log.Warn("LoadFileFromDisk", exception);
                OnJobError(context, exception);
                return;
            }
        }

        /// <summary>
        /// Fallback after an unusable cache file; the load result is handled by
        /// CompleteFileListLoad, which then writes a new cache file.
        /// </summary>
        private static void EnsureFileListMode(IObjectList list, FileJobContext context)
        {
            log.DebugFormat("EnsureFileListMode. {0}", context);

            context.RegisterCancellation();
            list.EnsureMode(context.Job.LoadMode, ListLoadOptions.BackgroundAsync, CompleteFileListLoad, context);
        }

        /// <summary>
        /// Imports the cached table into the supplier with the Refresh option and completes the job
        /// with loaded=true.
        /// </summary>
        private static void ImportTable(IObjectList list, FileJobContext context, DataSet ds)
        {
            bool success = true;

            log.DebugFormat("ImportTable. {0}", context);
            try
            {
                // Removed before the import so that canceling the token cannot end the task while
                // ParseData is changing the list.
                context.UnregisterCancelation();
                
                // Check for cancellation
                if (context.IsCompleted())
                    return;
                
                if (list.IsInMode(context.Job.LoadMode.ToString()))
                {
                    log.DebugFormat("ImportTable. {0} is already in {1}", context, context.Job.LoadMode);
                    return;
                }

                var supplier = CommonUtils.Cast<IRuntimeBusinessObject>(context.Job.Supplier);
                supplier.ParseData(ds, new ParseDataSchema(ParseDataOptions.Default, context.Job.ListName, ParseDataOptions.Refresh));

                log.DebugFormat("ImportTable. Complete {0}, rows {1}", context, Delayed.ToString(() => ds.Tables[0].Rows.Count));
                OnFileJobSuccess(context, null, true);
                // The flag stays true only on the two early returns, so the finally block then
                // completes the job with loaded=false; after the cancellation return that result
                // is rejected because the task is already done.
                success = false;

            }
            catch (Exception exception)
            {
                log.Warn("ImportTable", exception);
                OnJobError(context, exception);
                success = false;
            }
            finally
            {
                if (success)
                {
                    OnFileJobSuccess(context, null, false);
                }
            }
        }

        /// <summary>
        /// Callback of Load/EnsureMode for file jobs. A load error completes the job with a
        /// FileJobResult carrying the error; otherwise the list's table is checked, serialized into
        /// a stream and saved to the cache file before the job completes.
        /// </summary>
        private static void CompleteFileListLoad(object sender, AsyncLoadEventArgs e)
        {
            log.DebugFormat("CompleteFileListEnsure. {0}", e.State);
            // Complete job
            FileJobContext context = CommonUtils.Cast<FileJobContext>(e.State);

            log.DebugFormat("CompleteFileListEnsure. Hash=[{0}]", context.Job.Supplier.GetHashCode());
            context.UnregisterCancelation();

            if (e.Error != null)
            {
                OnFileJobSuccess(context, e.Error, false);
                return;
            }

            // Check for cancellation
            if (context.IsCompleted())
                return;

            var list = context.Job.GetObjectList();

            var table = list._GetContent();
            if (table == null)
            {
                OnJobError(context, new BackgroundLoaderException(log, "No table in list {0}", context));
                return;
            }
            // The table name must equal the list name, because LoadFileFromDisk rejects a cached
            // file whose table name differs from the job's list name.
            if (table.TableName != list.Name)
            {
                OnJobError(context, new BackgroundLoaderException(log, "List name [{0}] and [{1}] table name don't match in {2}", list.Name, table.TableName, context));
                return;
            }

            // Check for cancellation
            if (context.IsCompleted())
                return;

            // Save list to the memory stream
            Stream memoryStream = null;
            try
            {
                // Save list to the memory stream
                using (var ioStream = new UnmanagedDoubleStream(null))
                {
                    memoryStream = DataSetStreaming.CreateStream(StreamOptions.None, ioStream, table);
                }
                // Do Asynchromously
                Task.Factory.StartNew(() => SaveListStream(memoryStream, context), CancellationToken.None).IgnoreExceptions();
            }    
            catch(Exception exception)
            {
                log.Warn("CompleteFileListEnsure. Start SaveListStream Task", exception);
                if (memoryStream != null)
                    memoryStream.Dispose();

                OnJobError(context, exception);
            }

            log.DebugFormat("TryToSaveLoadedList. List {0} exports {1} rows", context, table.Rows.Count);
        }

        /// <summary>
        /// Writes the serialized table to the cache file and only then completes the job; on
        /// failure the job is faulted and the partly written file is removed.
        /// </summary>
        private static void SaveListStream(Stream memoryStream, FileJobContext context)
        {
            string filePath = null;
            try
            {
                string fileName = MakeFileName(context.Job);
                log.DebugFormat("SaveListStream. Save [{0}]", fileName);

                filePath = Path.Combine(context.CacheFolder, fileName);
                using (var fileStream = File.Create(filePath))
                {
                    memoryStream.CopyStream(fileStream);
                }
                OnFileJobSuccess(context, null, false);
                log.DebugFormat("SaveListStream. Success [{0}]", fileName);
            }
            catch (Exception exception)
            {
                log.Warn("SaveListStream", exception);
                OnJobError(context, exception);
                SafeDelete(filePath);
            }
            finally
            {
                memoryStream.Dispose();
            }
        }

        /// <summary>
        /// Completes a file job with a result, not a fault; error is the load error, if any, and
        /// loaded tells whether the list was filled from the cache file.
        /// </summary>
        private static void OnFileJobSuccess(FileJobContext context, Exception error, bool loaded)
        {
            context.TrySetResult(new FileJobResult(context.Job, error, loaded));
        }

        private static void OnJobError(IJobContext context, Exception error)
        {
            // Unregistering first keeps a cancellation of the token from racing with the fault.
            context.UnregisterCancelation();
            context.TrySetException(error);
        }

        /// <summary>
        /// A null path or a missing file is ignored, and an IOException during deletion is only
        /// logged; other exceptions reach the caller.
        /// </summary>
        internal static void SafeDelete(string filePath)
        {
            if (filePath != null && File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (IOException exception)
                {
                    log.InfoFormat("SafeDelete. [{0}]: {1}", filePath, exception);
                }
            }
        }

        /// <summary>
        /// A zero or negative timeout means the job never expires. Otherwise a delayed task calls
        /// the expiration handle; for example a 30-second timeout gives 30000 ms. The job's token
        /// is passed to the delayed task.
        /// </summary>
        private static void SetExpiration(IJobContext context)
        {
            if (context.Timeout <= TimeSpan.Zero)
                return;
            int timeoutMs = (int)context.Timeout.TotalMilliseconds;

            long no = Interlocked.Increment(ref _expirationNumber);
            log.DebugFormat("SetExpiration. #{0}, ms={1}", no, timeoutMs);
            Task.Factory.StartNewDelayed(timeoutMs, () => Expired(context.ExpiredHandle, no), context.CancellationToken).IgnoreExceptions();
        }

        private static void Expired(IJobContextExpirator context, long expirationNumber)
        {
            context.Expire(expirationNumber);
        }
    }
}
