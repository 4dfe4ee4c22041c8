/*
 * Serves scan and window requests that arrive from other threads by driving one shared MainForm on
 * the UI thread. ScanFile cancels any earlier scan, makes a new ScanContext current under _lockObj
 * and posts its InitScan to the synchronization context. Saving or closing the form then completes
 * that context's inner task, which in turn completes every waiting ScanResult task. CheckLastScan
 * adds another waiter on the current scan, and each timed waiter ends by itself after one minute.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using FenreMex.Connect.WCF;
using log4net;

namespace GarroTor
{
    public class WCFEngine
    {
        private readonly SynchronizationContext _syncContext;
        private readonly TaskScheduler _scheduler;

        /// <summary>
        /// Volatile because it is written on the UI thread (in InitScan and Disconnect) and read
        /// without the lock by callers on other threads.
        /// </summary>
        private volatile MainForm _instance;

        public WCFEngine(SynchronizationContext syncContext, TaskScheduler scheduler)
        {
            _syncContext = syncContext;
            _scheduler = scheduler;
        }

        public Task<ScanResult> ScanFile(string defaultFileName)
        {
            var instance = _instance;
            // This busy check runs outside the lock. A scan still in progress is refused with a
            // faulted task instead of being cancelled.
            if (instance != null && !instance.IsDisposed && instance._busy)
            {
                var tsc = new TaskCompletionSource<ScanResult>();
                tsc.SetException(new OperationDeniedException("Предыдущее сканирование еще не завершилось", log));
                return tsc.Task;
            }
            var context = new ScanContext(this);

            Task<ScanResult> result;
            // Cancel runs under this lock and CompletePendingRequests takes the same lock again,
            // which works because Monitor locks are reentrant on one thread.
            lock (_lockObj)
            {
                if (_currentScan != null)
                {
                    _currentScan.Cancel();
                }
                _currentScan = context;
                result = context.CreateScanResult();
            }

            // Form work has to happen on the UI thread. The task is returned at once and completes
            // only when the form is saved or closed, or when its timer runs out.
            _syncContext.Post(_ =>
            {
                context.InitScan(defaultFileName);
            }, null);
            
            return result;
        }

        // completes when scanning is done
        public Task<ScanResult> CheckLastScan() {
            lock(_lockObj) {
                // When no scan has been started, an already completed result is returned.
                if (_currentScan == null)
                {
                    var tsc = new TaskCompletionSource<ScanResult>();
                    tsc.SetResult(new ScanResult()
                    {
                        Completed = true
                    });
                    return tsc.Task;
                }

                return _currentScan.CreateScanResult();
            }
        }

        public Task<bool> Activate()
        {
            var instance = _instance;
            if (instance == null || instance.IsDisposed)
            {
                return CompletedTask<bool>.Default;
            }

            // Runs on the supplied scheduler and checks the form again there, since it may have
            // been disposed after the first check.
            return Task.Factory.StartNew(() =>
            {
                // lets check state again
                if (instance.IsDisposed) {
                    return false;
                }

                WindowsInterop.SetForegroundWindow(instance.WindowHandle);
                if (instance.WindowState == FormWindowState.Minimized)
                {
                    instance.WindowState = FormWindowState.Normal;
                }
                instance.BringToFront();
                return true;
            }, CancellationToken.None, TaskCreationOptions.None, _scheduler);
        }

        public void Shutdown()
        {
            var instance = _instance;
            if (instance == null || instance.IsDisposed)
            {
                return;
            }

            _syncContext.Post(_ =>
            {
                instance.Close();
            }, null);
        }

        public Task<bool> WarnUp()
        {
            TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
            // The form is built on a dedicated STA thread, then disposed. The task only reports
            // whether building and Init succeeded, and a failure gives false instead of a faulted
            // task.
            var thread = new Thread(WarnInternal);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(result);
            return result.Task;
        }

        private void WarnInternal(object state)
        {
            log.Debug("WarnInternal. Started");
            var tsc = CommonTools.Cast<TaskCompletionSource<bool>>(state);
            try
            {
                using (var form = new MainForm(2, true, "")) {
                    form.Init();
                }
                tsc.SetResult(true);
                log.Debug("WarnInternal. Exit");
            }
            catch (Exception e)
            {
                log.Info("Warm failed", e);
                tsc.SetResult(false);
            }
        }

        internal class ScanTempResult
        {
            private readonly TaskCompletionSource<ScanResult> tsc = new TaskCompletionSource<ScanResult>();

            /// <summary>
            /// With startTimer, the waiter ends itself after 60 * 1000 ms with a ScanResult whose
            /// Completed is not set, and the caller may then call CheckLastScan again.
            /// </summary>
            public ScanTempResult(bool startTimer)
            {
                if (startTimer)
                {
                    System.Threading.Tasks.Task.Factory.StartNewDelayed(60 * 1000, () =>
                    {
                        if (tsc.TrySetResult(new ScanResult())) {
                            log.InfoFormat("ScanTempResult. Completed by timer");
                        }
                    });
                }
            }

            public Task<ScanResult> Task {
                get {
                    return tsc.Task;
                }
            }

            public void Complete(Task<string> task) {
                // A waiter that its timer has already ended ignores the real outcome that arrives
                // later.
                if (tsc.Task.IsCompleted) {
                    return;
                }

                // Only a finished scan task can be reported. For an unfinished one, the call logs
                // a warning and leaves the waiter pending.
                if (!task.IsCompleted) {
                    log.Warn("ScanTempResult. Complete is called with incompleted task");
                    return;
                }

                if (task.IsFaulted)
                {
                    log.Info("ScanTempResult. Faulted");
                    tsc.TrySetException(task.Exception.GetBaseException());
                    return;
                }

                // A scan cancelled by a newer ScanFile reports Completed with no file name.
                if (task.IsCanceled)
                {
                    log.Info("ScanTempResult. Canceled");
                    tsc.TrySetResult(new ScanResult() {Completed = true});
                    return;
                }

                // FileName is null when the form was closed without saving.
                var fileName = task.Result;
                log.InfoFormat("ScanTempResult. Completed. FileName=[{0}]", fileName);
                tsc.TrySetResult(new ScanResult()
                {
                    Completed = true,
                    FileName = fileName
                });
            }
        }

        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly object _lockObj = new object();
        private ScanContext _currentScan;

        private sealed class ScanContext
        {
            private readonly WCFEngine _owner;
            private MainForm _mainForm;
            private readonly TaskCompletionSource<string> tsc = new TaskCompletionSource<string>();
            /// <summary>
            /// Holds the waiters from ScanFile and CheckLastScan. Every access happens under the
            /// owner's _lockObj.
            /// </summary>
            private readonly System.Collections.Generic.List<ScanTempResult> _requests = new System.Collections.Generic.List<ScanTempResult>();

            public ScanContext(WCFEngine owner)
            {
                _owner = owner;
            }

            public void InitScan(string defaultFileName)
            {
                // A scan cancelled before this posted callback ran does nothing.
                if (tsc.Task.IsCompleted)
                {
                    return;
                }
                try
                {
                    if (_owner._instance == null || _owner._instance.IsDisposed)
                    {
                        _mainForm = new MainForm(2, true, "");
                        _owner._instance = _mainForm;
                    }
                    else
                    {
                        _mainForm = _owner._instance;
                    }
                    // The handlers are attached before Init, so a save or close during the scan
                    // reaches this context; Disconnect removes them again.
                    _mainForm.Closed += OnClose;
                    _mainForm.Show();
                    if (_mainForm.WindowState == FormWindowState.Minimized)
                    {
                        _mainForm.WindowState = FormWindowState.Normal;
                    }
                    WindowsInterop.SetForegroundWindow(_mainForm.WindowHandle);
                    _mainForm.BringToFront();

                    using (new PathInjection(GetType()))
                    {
                        _mainForm.ScanFlag = true;
                        _mainForm.OleFileName = defaultFileName;
                        _mainForm._busy = true;
                        _mainForm.OnSave += OnSave;
                        _mainForm.Init();
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("InitScan. defaultFileName=[{0}] failed: {1}", defaultFileName, e);
                    // The exception is passed on to every waiter through CompletePendingRequests.
                    tsc.TrySetException(e);
                    CompletePendingRequests();
                }
            }

            private void OnSave()
            {
                // The file name is set first. Closing the form below can raise Closed and run
                // OnClose, and its TrySetResult(null) then fails, so the saved name is kept.
                if (tsc.TrySetResult(_mainForm.OleFileName))
                {
                    log.InfoFormat("Передаем строку ландоксу: {0}", _mainForm.OleFileName);
                }
                _mainForm.Close();
                Disconnect();
                CompletePendingRequests();
            }

            private void OnClose(object sender, EventArgs eventArgs)
            {
                if (tsc.TrySetResult(null))
                {
                    log.Info("Closing without Save. null returned");
                }
                else {
                    log.Debug("Closing without Save. null returned");

                }
                Disconnect();
                CompletePendingRequests();
            }

            private void Disconnect()
            {
                if (_mainForm != null)
                {
                    _mainForm.Closed -= OnClose;
                    _mainForm.OnSave -= OnSave;
                    _mainForm._busy = false;
                    // The shared reference is cleared only while it still points to this context's
                    // form.
                    if (_owner._instance == _mainForm)
                    {
                        _owner._instance = null;
                    }
                }
                GC.Collect(); // тут потенциально долгая операция
            }

            public Task<ScanResult> CreateScanResult()
            {
                // When the scan has already ended, a waiter without a timer returns that outcome
                // at once.
                if (tsc.Task.IsCompleted)
                {
                    var result = new ScanTempResult(false);
                    result.Complete(tsc.Task);
                    return result.Task;
                }
                // Finished waiters are pruned only from the front of the list, stopping at the
                // first one still pending.
                while (_requests.Count > 0 && _requests[0].Task.IsCompleted)
                {
                    _requests.RemoveAt(0);
                }
                var tempResult = new ScanTempResult(true);
                _requests.Add(tempResult);
                return tempResult.Task;
            }

            public void Cancel()
            {
                // This has no effect on a scan that already has a result; its waiters then receive
                // that result.
                tsc.TrySetCanceled();
                CompletePendingRequests();
            }

            private void CompletePendingRequests()
            {
                lock (_owner._lockObj)
                {
                    foreach (var request in _requests)
                    {
                        request.Complete(tsc.Task);
                    }
                    _requests.Clear();
                }
            }
        }
    }
}
