/*
 * Starts an external executable with "-wcf <id>", connects to it over a named-pipe WCF endpoint,
 * and exposes connect, scan, warm-up, window activation and shutdown as tasks. A state machine
 * guarded by one lock drives everything. Public methods and background callbacks request actions
 * through Shift. Shift asks DefineState for the next state, then runs exit and enter steps that
 * reset or set two manual-reset events, launch the process, start a periodic ping or tear down the
 * proxy. Every real transition increments a timestamp, and background work (connect probing,
 * pings, scan polling) captures it and acts only while it is unchanged, so stale work is dropped.
 * ConnectAsync must reach Connected before ScanFileAsync is accepted, and a scan is then polled
 * through CheckScan until the client reports completion.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using FenreMex.Connect.WCF;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;

namespace FenreMex.Connect
{
    /// <summary>
    /// FenreMex process started as a WCF host.
    /// </summary>
    public sealed class FenreMexProcess : IFenreMexClient, IDisposable
    {
        #region Construction
        private readonly IProcessFactory _processFactory;
        private readonly IPoolFactory _poolFactory;
        /// <summary>
        /// Read once per type from the "FenreMexConnectTimeout" app setting, with one minute as the
        /// fallback; it bounds how long PingToConnect keeps probing a newly launched process.
        /// </summary>
        private static readonly TimeSpan _defaultConnectTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("FenreMexConnectTimeout", TimeSpan.FromMinutes(1));

        /// <summary>
        /// pingActiveTimeout is handed to TimerUtils.StartPeriodicTask when Connected is entered;
        /// connectTimeout is added to the launch time to give PingToConnect its deadline.
        /// </summary>
        internal FenreMexProcess(IProcessFactory processFactory, IPoolFactory poolFactory, TimeSpan pingActiveTimeout, TimeSpan connectTimeout)
        {
            _connectTimeout = connectTimeout;
            _processFactory = processFactory;
            _poolFactory = poolFactory;
            _pingActiveTimeout = pingActiveTimeout;
        }

        /// <summary>
        /// Uses the real registry and process implementations, a 5 second ping setting and the
        /// configured connect timeout.
        /// </summary>
        public FenreMexProcess()
            : this(new ProcessFactory(), new PoolFactory(), TimeSpan.FromSeconds(5), _defaultConnectTimeout)
        { }

        /// <summary>
        /// Each Create call returns a new ClientProxyPool; it serves both the short-lived probe
        /// proxies and the long-lived client proxy.
        /// </summary>
        private sealed class PoolFactory : IPoolFactory
        {
            public IFenreMexProxy Create(string endpoint)
            {
                return new ClientProxyPool(endpoint);
            }
        }

        /// <summary>
        /// Default implementation that forwards installation checks and path lookup to Registry,
        /// starts the real process and forwards foreground permission to WindowsInterop.
        /// </summary>
        private sealed class ProcessFactory : IProcessFactory
        {
            public bool Installed
            {
                get { return Registry.IsInstalled; }
            }

            public string FindPath()
            {
                return Registry.FindPath();
            }

            public bool StartProcess(Process process)
            {
                return process.Start();
            }

            public void AllowSetForegroundWindow(int processId)
            {
                WindowsInterop.AllowSetForegroundWindow(processId);
            }
        }
        #endregion

        #region State Machine

        /// <summary>
        /// Scanning counts as connected because a scan runs over the established connection;
        /// Connecting is neither connected nor disconnected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                lock (_lockObj)
                {
                    return _state == States.Connected
                        || _state == States.Scanning
                        ;
                }
            }
        }

        /// <summary>
        /// Closed also counts as disconnected, matching the fact that both states leave
        /// _disconnectedEvent signaled.
        /// </summary>
        public bool IsDisconnected
        {
            get
            {
                lock (_lockObj)
                {
                    return _state == States.Disconnected
                        || _state == States.Closed
                        ;
                }
            }
        }

        public bool IsScanning
        {
            get
            {
                lock (_lockObj)
                {
                    return _state == States.Scanning;
                }
            }
        }

        public bool IsClosed
        {
            get
            {
                // Closed is final, so a lock-free read of the volatile field that already sees
                // Closed can return at once; other values are re-read under the lock.
                if (_state == States.Closed)
                {
                    return true;
                }
                lock (_lockObj)
                {
                    return _state == States.Closed;
                }
            }
        }

        /// <summary>
        /// Connect to the client.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns>True if connected. False if timeout.</returns>
        /// <exception cref="OperationDeniedException"/>
        /// <exception cref="OperationCanceledException"/>
        public Task<bool> ConnectAsync(TimeSpan timeout)
        {
            log.InfoFormat("Connect. timeout={0}", timeout);
            // These checks throw synchronously to the caller instead of returning a faulted task.
            if (IsClosed)
            {
                throw new OperationDeniedException("FenreMexProcess is closed.", log);
            }
            if (!_processFactory.Installed)
            {
                throw new OperationDeniedException("Valid version of FenreMex is not installed.", log);
            }

            lock (_lockObj)
            {
                // Monitor locks are reentrant, so calling IsConnected while holding _lockObj is
                // allowed.
                if (IsConnected)
                {
                    log.Debug("Already connected");
                    return DefaultResult<bool>.FromResult(true);
                }

                // From Disconnected this moves to Connecting and launches the process
                // synchronously inside Shift; from Connecting it is skipped, so a second caller
                // simply waits on the same events.
                Shift(Actions.Start);
            }

            var tsc = new TaskCompletionSource<bool>();
            // Order matters: index 0 is the connected event, so WaitAny returning 0 means success
            // and returning 1 means the attempt ended in Disconnected or Closed.
            var handles = new WaitHandle[] { _connectedEvent, _disconnectedEvent };
            // The wait runs on a pool thread so the caller is not blocked; the continuation below
            // fires only if that task faults, and passes the base exception to the returned task.
            Task.Factory.StartNew(() =>
            {
                var result = WaitHandle.WaitAny(handles, timeout);
                log.DebugFormat("Connect. Wait result: {0} (0==ok), timeout={1}", result, timeout);
                if (result == 0)
                {
                    tsc.TrySetResult(true);
                    return;
                }

                // On timeout the task yields false but the state stays Connecting, so the
                // background connect attempt keeps running and a later ConnectAsync waits on it
                // again.
                if (result == WaitHandle.WaitTimeout)
                {
                    tsc.TrySetResult(false);
                    return;
                }

                // The disconnected event fired, meaning the launch or probing failed or the object
                // was closed, so the task is canceled.
                tsc.TrySetCanceled();
            })
                .ContinueWith(t => tsc.TrySetException(t.Exception.GetBaseException()),
                              TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

            return tsc.Task;
        }

        /// <summary>
        /// Wraps the task returned by ScanFileAsync; the Try* calls mean a second outcome only logs
        /// a warning instead of throwing.
        /// </summary>
        internal sealed class ScanContext
        {
            private readonly TaskCompletionSource<string> tsc = new TaskCompletionSource<string>();
            public Task<String> Task { get { return tsc.Task; } }

            public void Fault(Exception exception)
            {
                if (!tsc.TrySetException(exception))
                {
                    log.Warn("ScanContext.Fault Fail to fail");
                }
            }

            public void Cancel()
            {
                if (!tsc.TrySetCanceled())
                {
                    log.Warn("ScanContext.Cancel Fail to cancel");
                }
            }

            public void Complete(String fileName)
            {
                if (!tsc.TrySetResult(fileName))
                {
                    log.Warn("ScanContext.Complete fail to complete");
                }
            }
        }

        /// <summary>
        /// Scans a file.
        /// </summary>
        /// <param name="defaultFileName">Default file name. "One.tif" for example.</param>
        /// <exception cref="OperationDeniedException"/>
        /// <exception cref="OperationCanceledException"/>
        public Task<string> ScanFileAsync(string defaultFileName)
        {
            if (IsClosed)
            {
                throw new OperationDeniedException("FenreMexProcess is closed.", log);
            }

            lock (_lockObj)
            {
                if (_state == States.Scanning)
                {
                    throw new OperationDeniedException("FenreMexProcess is scanning now.", log);
                }

                if (_state != States.Connected)
                {
                    throw new OperationDeniedException("FenreMexProcess is not connected.", log);
                }

                // A proxy whose channel is no longer Opened is replaced before use; SetProxy
                // closes the old one.
                if (_clientProxy.State != CommunicationState.Opened)
                {
                    SetProxy(_poolFactory.Create(_endPoint));
                }

                // The client process is allowed to bring its window to the front before the scan
                // starts.
                _processFactory.AllowSetForegroundWindow(_clientProcessId);

                var context = new ScanContext();

                // ScanFile is called before the state shift, so if it throws the state stays
                // Connected and the exception reaches the caller.
                var checkingTask = _clientProxy.ScanFile(defaultFileName);

                Shift(Actions.BeginOperation);
                // Captured right after the shift, so CheckScan and ShiftChecked act only while
                // this same Scanning state is current.
                var scanTimestamp = _timestamp;

                log.InfoFormat("ScanFileAsync. file=[{0}], timestamp={1}", defaultFileName, scanTimestamp);
                // ExecuteSynchronously makes CheckScan run on the thread that completes the proxy
                // task.
                checkingTask.ContinueWith(t => CheckScan(t, context, scanTimestamp), TaskContinuationOptions.ExecuteSynchronously);
                return context.Task;
            }
        }

        /// <summary>
        /// Warm up client app before scanning (to check that the App is waiting for a scanning task).
        /// </summary>
        /// <exception cref="OperationDeniedException"></exception>
        /// <exception cref="OperationCanceledException"/>
        public Task WarmUpAsync()
        {
            // Closed also makes IsConnected false, so no separate closed check is needed; the
            // proxy task is returned directly, so its faults reach the caller.
            lock (_lockObj)
            {
                if (!IsConnected)
                {
                    throw new OperationDeniedException("FenreMex must be connected to warm up.", log);
                }

                log.Debug("WarmUp started");
                var result = _clientProxy.WarmUp();
                result.ContinueWith(_ => log.Debug("WarmUp completed"), TaskContinuationOptions.ExecuteSynchronously);

                return result;
            }
        }

        /// <summary>
        /// Only meaningful during a scan; in any other state a cached completed task holding 0 is
        /// returned.
        /// </summary>
        public Task ActivateWindowAsync()
        {
            log.Debug("ActivateWindow");
            if (IsClosed)
            {
                throw new OperationDeniedException("FenreMexProcess is closed.", log);
            }
            lock (_lockObj)
            {
                if (_state == States.Scanning)
                {
                    _processFactory.AllowSetForegroundWindow(_clientProcessId);
                    return _clientProxy.ActivateWindow();
                }
                log.Info("ActivateWindow. Not scanning. Ignore.");
                return DefaultResult<int>.Default;
            }
        }

        /// <summary>
        /// Close a connection safely.
        /// </summary>
        public void Shutdown()
        {
            // Close is a valid action from every non-Closed state, so this always ends in Closed.
            if (IsClosed)
            {
                return;
            }
            Shift(Actions.Close);
        }
        #endregion

        #region State transitions

        /// <summary>
        /// Transitions are defined only in DefineState; side effects of entering and leaving each
        /// state live in Shift.
        /// </summary>
        private enum States
        {
            /// <summary>
            /// Start state. Initial. 
            /// Signaled by <see cref="_disconnectedEvent"/>
            /// </summary>
            Disconnected,
            /// <summary>
            /// Connecting (launch new process)
            /// </summary>
            Connecting,
            /// <summary>
            /// Act
            /// </summary>
            Connected,
            /// <summary>
            /// Operation state
            /// </summary>
            Scanning,
            /// <summary>
            /// Closed. Final state. Can't return to the Disconnected state.
            /// Signaled by <see cref="_disconnectedEvent"/> 
            /// </summary>
            Closed,
        }

        /// <summary>
        /// Lets the constructor receive alternative installation, launch and foreground behavior.
        /// </summary>
        internal interface IProcessFactory
        {
            bool Installed { get; }
            string FindPath();
            bool StartProcess(Process process);
            void AllowSetForegroundWindow(int processId);
        }

        internal interface IPoolFactory
        {
            IFenreMexProxy Create(string endpoint);
        }

        private enum Actions
        {
            /// <summary>
            /// Connection process was started
            /// </summary>
            Start,
            /// <summary>
            /// Operation is started
            /// </summary>
            BeginOperation,
            /// <summary>
            /// Operation is done
            /// </summary>
            EndOperation,
            /// <summary>
            /// Client does not response
            /// </summary>
            ConnectFailed,
            /// <summary>
            /// Client is closed
            /// </summary>
            ClientClosed,
            /// <summary>
            /// We have to close the connection
            /// </summary>
            Close,
            /// <summary>
            /// We have successfully created the connection
            /// </summary>
            Connected
        }

        private readonly object _lockObj = new object();
        /// <summary>
        /// Starts signaled because the initial state is Disconnected.
        /// </summary>
        private readonly ManualResetEvent _disconnectedEvent = new ManualResetEvent(true);
        private readonly ManualResetEvent _connectedEvent = new ManualResetEvent(false);

        /// <summary>
        /// Volatile so the lock-free read in IsClosed sees the latest value; its default is
        /// Disconnected, the first enum member.
        /// </summary>
        private volatile States _state;

        private TimeSpan _connectTimeout;
        private IFenreMexProxy _clientProxy;
        /// <summary>
        /// Generation counter: incremented on every real transition and compared by background work
        /// to detect that the state moved on.
        /// </summary>
        private int _timestamp;
        /// <summary>
        /// Set only by a successful PingToConnect and cleared by ClearConnection; Ping does nothing
        /// while it is null.
        /// </summary>
        private string _endPoint;
        private IPeriodicTimerTask _pingTask;
        private readonly TimeSpan _pingActiveTimeout;
        private int _clientProcessId;

        /// <summary>
        /// Shifts the state on the action if it is a valid transition
        /// </summary>
        private void Shift(Actions action)
        {
            // Shift can re-enter itself under the same lock. Example: Disconnected plus Start
            // becomes Connecting with timestamp 1; InitConnection finds no path and calls
            // Shift(ConnectFailed), which moves to Disconnected with timestamp 2 and sets
            // _disconnectedEvent before the outer call returns.
            lock (_lockObj)
            {
                var newState = DefineState(_state, action);
                // An action that is not valid in the current state changes nothing, not even the
                // timestamp.
                if (newState == _state)
                {
                    log.DebugFormat("Shift: state={0}. Skipped {1}", _state, action);
                    return;
                }
                var prevState = _state;
                _state = newState;

                // Interlocked because Ping reads _timestamp without taking the lock.
                Interlocked.Increment(ref _timestamp);
                log.InfoFormat("Shift: from={0}=>{1}, by {2}. new timestamp={3}", prevState, newState, action, _timestamp);


                #region Exit
                try
                {
                    switch (prevState)
                    {
                        case States.Disconnected:
                            // Disconnected to Closed keeps the event signaled, since both states
                            // are signaled by it.
                            if (newState != States.Closed)
                            {
                                _disconnectedEvent.Reset();
                            }
                            break;

                        case States.Connected:
                            // Moving into Scanning keeps the connection and ping task; every other
                            // exit from Connected resets the event and tears the connection down.
                            if (newState != States.Scanning)
                            {
                                _connectedEvent.Reset();
                                ClearConnection();
                            }
                            break;

                        case States.Scanning:
                            // Returning to Connected keeps the connection; a disconnect or close
                            // tears it down.
                            if (newState != States.Connected)
                            {
                                _connectedEvent.Reset();
                                ClearConnection();
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    log.WarnFormat("Shift: Exit failed. from={0}=>{1}, by {2}: {3}", prevState, newState, action, e);
                }
                #endregion

                #region Enter
                try
                {
                    switch (newState)
                    {
                        case States.Disconnected:
                            _disconnectedEvent.Set();
                            break;

                        case States.Connecting:
                            InitConnection();
                            break;

                        case States.Connected:
                            _connectedEvent.Set();
                            // The ping task is only started on a fresh connection, because leaving
                            // Scanning for Connected never stopped the existing one.
                            if (prevState != States.Scanning)
                            {
                                _pingTask = TimerUtils.StartPeriodicTask(_pingActiveTimeout, () => Ping());
                            }
                            break;

                        case States.Closed:
                            _disconnectedEvent.Set();
                            // Drops any remaining proxy; when coming from Connecting, the
                            // still-running PingToConnect later sees a changed timestamp, and its
                            // ConnectFailed is ignored in Closed.
                            SetProxy(null);
                            break;
                    }
                }
                catch (Exception e)
                {
                    log.WarnFormat("Shift: Enter failed. from={0}=>{1}, by {2}: {3}", prevState, newState, action, e);
                }
                #endregion
            }
        }

        /// <summary>
        /// Ping the client and, on failure, shift to the Disconnected state.
        /// </summary>
        private void Ping()
        {
            // Copied to a local because ClearConnection may null the field on another thread.
            var endpoint = _endPoint;
            if (endpoint == null)
            {
                return;
            }

            try
            {
                // A fresh proxy is created and disposed for each ping, independent of the
                // long-lived client proxy.
                using (var proxy = _poolFactory.Create(endpoint))
                {
                    log.DebugFormat("Ping. ok. ts={0}", _timestamp);
                    proxy.Ping();
                    return;
                }
            }
            catch (Exception e)
            {
                log.Info("Ping failed.", e);
            }


            // The disconnect is deferred to a separate task and applied only if no transition
            // happened since this timestamp was read, so a failure that races a close or reconnect
            // is dropped.
            var currentTimestamp = _timestamp;
            log.InfoFormat("Ping. Schedule disconnect. ts={0}", currentTimestamp);
            Task.Factory.StartNew(() =>
            {
                lock (_lockObj)
                {
                    if (currentTimestamp == _timestamp)
                    {
                        log.InfoFormat("Ping. Force disconnect. ts={0}", _timestamp);
                        Shift(Actions.ConnectFailed);
                    }
                }
            });
        }

        /// <summary>
        /// Clear the connection state (status should be connected)
        /// </summary>
        private void ClearConnection()
        {
            // Each step is guarded on its own so one failure does not stop the rest; the method
            // always ends with no proxy and no endpoint.
            log.Debug("ClearConnection");
            try
            {
                if (_pingTask != null)
                {
                    _pingTask.Stop();
                    _pingTask = null;
                }
            }
            catch (Exception)
            {}

            try
            {
                if (_clientProxy != null)
                {
                    log.Debug("ClearConnection. Try to Shutdown");
                    _clientProxy.Shutdown();
                }
            }
            catch (Exception e)
            {
                log.Warn("Proxy Shutdown failed", e);
            }

            SetProxy(null);
            _endPoint = null;
        }

        /// <summary>
        /// Start fenremex as a separate process.
        /// </summary>
        private void InitConnection()
        {
            // Runs inside Shift's enter step, so this is the timestamp of the new Connecting
            // state; PingToConnect uses it to tell whether it is still wanted.
            var currentTimestamp = _timestamp;

            var path = _processFactory.FindPath();
            if (path == null)
            {
                log.Warn("InitConnection. FenreMex is not found");
                Shift(Actions.ConnectFailed);
                return;
            }

            // generate new ID
            var id = Guid.NewGuid().ToString("N");

            // Disposing the Process object releases only its handle, not the launched process; the
            // same id is passed on the command line and to BuildUri, so the probe targets this
            // instance's pipe.
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo(path, "-wcf " + id);

                try
                {
                    if (!_processFactory.StartProcess(process))
                    {
                        log.WarnFormat("InitConnection. FenreMex at [{0}] is not started", path);
                        Shift(Actions.ConnectFailed);
                        return;
                    }
                }
                catch (Exception e)
                {
                    log.WarnFormat("InitConnection. FenreMex start at [{0}] failed: {1}", path, e);
                    Shift(Actions.ConnectFailed);
                    return;
                }

                // The deadline is fixed here from the local clock, so probing time counts from the
                // launch, not from when the task starts.
                Task.Factory.StartNew(() => PingToConnect(id, currentTimestamp, DateTime.Now.Add(_connectTimeout)));
            }
        }

        /// <summary>
        /// Try to find client.
        /// </summary>
        /// <param name="id">Client ID</param>
        /// <param name="timestamp">Action timestamp. Allows to detect discard action.</param>
        /// <param name="endTime">End time instance.</param>
        private void PingToConnect(string id, int timestamp, DateTime endTime)
        {
            // Probes the pipe about every 500 ms until the deadline; with the default one-minute
            // timeout that is at most about 120 attempts, fewer when pings themselves take time.
            var uri = BuildUri(id);
            while (DateTime.Now < endTime)
            {
                log.DebugFormat("PingToConnect. ts={0}, Try to ping {1}", timestamp, uri);
                try
                {
                    using (var proxy = _poolFactory.Create(uri))
                    {
                        proxy.Ping();
                        // The process id is read from the probe proxy before taking the lock, and
                        // kept later for foreground permission.
                        var newProcessId = proxy.ProcessId;

                        lock (_lockObj)
                        {
                            // Only the generation that launched the process may publish the
                            // endpoint, create the long-lived proxy and shift to Connected, which
                            // sets the connected event and starts pinging.
                            if (timestamp == _timestamp)
                            {
                                log.InfoFormat("PingToConnect. ts={0}, Connected to {1}", timestamp, uri);
                                _endPoint = uri;
                                _clientProcessId = newProcessId;
                                SetProxy(_poolFactory.Create(uri));
                                Shift(Actions.Connected);
                                return;
                            }
                            log.InfoFormat("PingToConnect. Not actual ts={0}. Exit", timestamp);
                            Shift(Actions.ConnectFailed);
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    log.DebugFormat("PingToConnect. Failed. uri={0}", uri);
                }

                // Sleeping outside the lock keeps other callers and transitions free to run
                // between attempts.
                Thread.Sleep(TimeSpan.FromMilliseconds(500));

                lock (_lockObj)
                {
                    if (timestamp != _timestamp)
                    {
                        log.InfoFormat("PingToConnect. Not actual ts={0}. Exit", timestamp);
                        Shift(Actions.ConnectFailed);
                        return;
                    }
                }
            }

            // time expired
            lock (_lockObj)
            {
                // After the deadline, failure is reported only if nothing else has changed the
                // state in the meantime.
                if (timestamp == _timestamp)
                {
                    log.Info("PingToConnect. Timeout expired.");
                    Shift(Actions.ConnectFailed);
                }
            }
        }

        /// <summary>
        /// Interlocked.Exchange swaps the proxy atomically; the old one is canceled and then
        /// closed, and aborted if either call throws. Passing null just disposes the current proxy.
        /// </summary>
        private void SetProxy(IFenreMexProxy proxy)
        {
            var oldProxy = Interlocked.Exchange(ref _clientProxy, proxy);
            if (oldProxy != null)
            {
                try
                {
                    oldProxy.Cancel();
                    oldProxy.Close();
                }
                catch (Exception)
                {
                    oldProxy.Abort();
                }
            }
        }

        /// <summary>
        /// Verify the transition from the <paramref name="state"/> on the <paramref name="action"/>.
        /// If it is a valid transition return a new state,
        /// else return the previous state
        /// </summary>
        private States DefineState(States state, Actions action)
        {
            // Close leads to Closed from every non-Closed state, ConnectFailed and ClientClosed
            // lead from Connecting, Connected and Scanning to Disconnected, and Closed absorbs
            // every action; returning the same state tells Shift to skip.
            switch (state)
            {
                case States.Disconnected:
                    switch (action)
                    {
                        case Actions.Start:
                            return States.Connecting;
                        case Actions.Close:
                            return States.Closed;
                        default:
                            return state;
                    }

                case States.Connecting:
                    switch (action)
                    {
                        case Actions.ConnectFailed:
                        case Actions.ClientClosed:
                            return States.Disconnected;
                        case Actions.Close:
                            return States.Closed;
                        case Actions.Connected:
                            return States.Connected;
                        default:
                            return state;
                    }

                case States.Connected:
                    switch (action)
                    {
                        case Actions.BeginOperation:
                            return States.Scanning;
                        case Actions.ConnectFailed:
                        case Actions.ClientClosed:
                            return States.Disconnected;
                        case Actions.Close:
                            return States.Closed;
                        default:
                            return state;
                    }

                case States.Scanning:
                    switch (action)
                    {
                        case Actions.EndOperation:
                            return States.Connected;
                        case Actions.ConnectFailed:
                        case Actions.ClientClosed:
                            return States.Disconnected;
                        case Actions.Close:
                            return States.Closed;
                        default:
                            return state;
                    }

                case States.Closed:
                    return state;

                default:
                    // Only reachable with a value outside the declared enum members.
                    throw new LoggedArgumentOutOfRangeException(log, "DefineState. unexpected state: {0}", state);
            }
        }
        #endregion

        /// <summary>
        /// Check completed and continue checking while condition holds
        /// </summary>
        /// <param name="task"></param>
        /// <param name="context"></param>
        /// <param name="timestamp">Checked action timestamp</param>
        private void CheckScan(Task<ScanResult> task, ScanContext context, int timestamp)
        {
            // Each poll result re-enters this method through a continuation, forming a chain that
            // lasts until the scan ends or is discarded.
            log.DebugFormat("CheckScan. Enter. start={0}", timestamp);

            // Fault, cancellation, a null result and completion each end the operation the same
            // way: ShiftChecked(EndOperation) first, then the context is settled.
            if (task.IsFaulted)
            {
                // The state shift comes before settling the context, so code resuming from the
                // returned task already sees Connected when the timestamp still matched.
                ShiftChecked(Actions.EndOperation, timestamp);
                var exception = task.Exception.GetBaseException();
                log.InfoFormat("CheckScan. Scan faulted. ts={0}: {1}", timestamp, exception);
                context.Fault(exception);
                return;
            }

            if (task.IsCanceled)
            {
                ShiftChecked(Actions.EndOperation, timestamp);
                log.InfoFormat("CheckScan. Scan canceled. ts={0}", timestamp);
                context.Cancel();
                return;
            }

            var scanResult = task.Result;
            if (scanResult == null)
            {
                ShiftChecked(Actions.EndOperation, timestamp);
                log.WarnFormat("CheckScan. Unexpected null result. ts={0}", timestamp);
                // A missing result completes the scan with a null file name instead of faulting
                // it.
                context.Complete(null);
                return;
            }

            if (scanResult.Completed)
            {
                ShiftChecked(Actions.EndOperation, timestamp);
                log.InfoFormat("CheckScan. Complete. ts={0}, file=[{1}]", timestamp, scanResult.FileName);
                context.Complete(scanResult.FileName);
                return;
            }

            // continue checking
            lock (_lockObj)
            {
                // A disconnect or close since the scan began changed the timestamp, so polling
                // stops and the caller's task is canceled.
                if (_timestamp != timestamp)
                {
                    log.WarnFormat("CheckScan. Scan discarded. ts={0}, current={1}", timestamp, _timestamp);
                    context.Cancel();
                    return;
                }

                // The poll uses whatever proxy is current, which ScanFileAsync may have replaced.
                var continuation = _clientProxy.CheckScan();
                log.DebugFormat("CheckScan. Continue checking. timestamp={0}", timestamp);
                continuation.ContinueWith(t => CheckScan(t, context, timestamp), TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>
        /// Shift state to <paramref name="actions"/> if timestamp is actual
        /// (current state did not changed while performing source action)
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="timestamp"></param>
        private void ShiftChecked(Actions actions, int timestamp)
        {
            // Example: a scan starts at timestamp 7; a failed ping moves Scanning to Disconnected
            // and makes it 8, so a late EndOperation carrying 7 is skipped instead of acting on
            // the new state.
            lock (_lockObj)
            {
                if (_timestamp == timestamp)
                {
                    Shift(actions);
                }
                else
                {
                    log.DebugFormat("ShiftChecked. Skip org={0}, current={1}", timestamp, _timestamp);
                }
            }
        }

        /// <summary>
        /// Shutdown returns early once Closed, so disposing more than once is allowed.
        /// </summary>
        public void Dispose()
        {
            Shutdown();
        }

        public static bool IsInstalled
        {
            get
            {
                return Registry.IsInstalled;
            }
        }


        /// <summary>
        /// Used both for the probe proxies and the long-lived proxy, so both reach the pipe named
        /// after the id passed to the process.
        /// </summary>
        public static string BuildUri(string hostUID)
        {
            return string.Format("net.pipe://localhost/FenreMex_{0}", hostUID);
        }

        /// <summary>
        /// Also used by the nested ScanContext and DefaultResult-based paths through this shared
        /// static field.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Default holds one completed task per type argument with default(T); FromResult builds a
        /// new completed task on each call.
        /// </summary>
        internal static class DefaultResult<T>
        {
            static DefaultResult()
            {
                _tcs = new TaskCompletionSource<T>();

                // The static constructor runs once per closed generic type, so each
                // DefaultResult<T> has its own cached task.
                _tcs.SetResult(default(T));
            }

            private static TaskCompletionSource<T> _tcs;

            public static Task<T> Default
            {
                get { return _tcs.Task; }
            }

            public static Task<T> FromResult(T value)
            {
                var result = new TaskCompletionSource<T>();
                result.SetResult(value);
                return result.Task;
            }
        }
    }
}
