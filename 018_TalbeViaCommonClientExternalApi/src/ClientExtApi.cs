using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.ConstrainedExecution;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.Common.Client.ExternalApi.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Interop;
using log4net;

namespace TalbeVia.Common.Client.ExternalApi
{
    /// <summary>
    /// One instance owns at most one proxy at a time. Once Dispose has moved it to Closing, no
    /// action leaves that state, so the instance cannot be reused and later operations return
    /// default results or throw OperationDeniedException.
    /// </summary>
    public class ClientExtApi : IClientExtApi
    {
        /// <summary>
        /// Lifecycle states. Only OperationExecuting and WaitForOperation count as connected.
        /// Closing has no outgoing transitions in GetNextState, so it is terminal. The Pending
        /// states hold a decision back until the running operations finish.
        /// </summary>
        private enum ClientExtApiStates
        {
            Disconnected,
            Connecting,
            Authorization,

            OperationExecuting,
            ReconnectPending,
            WaitForOperation,

            Closing,
            ClosePending, // Ожидается завершение операции
            DiconnectPending // Обрыв соединения
        }

        /// <summary>
        /// Events fed to Shift. BeginOperation and EndOperation come only from the 0-&gt;1 and
        /// 1-&gt;0 changes of _pendingOperations, not from each individual call.
        /// </summary>
        private enum Actions
        {
            Start,
            BeginOperation,
            EndOperation,
            ConnectFailed,
            ClientClosed,
            Close,
            Connected,
            Authorized,
        }

        /// <summary>
        /// Wraps process start, foreground-window permission and the two LocalRegistry reads. The
        /// internal constructor accepts any implementation, so these side effects can be replaced.
        /// </summary>
        internal interface IProcessFactory
        {
            bool StartProcess(Process process);
            void AllowSetForegroundWindow(int processId);
            IList<LocalAppInfo> GetClientPaths(out Version lastRun);
            IList<LocalHostInfo> GetApiHosts();
        }

        private sealed class ProcessFactory : IProcessFactory
        {
            public bool StartProcess(Process process)
            {
                return process.Start();
            }

            public void AllowSetForegroundWindow(int processId)
            {
                WindowsInterop.AllowSetForegroundWindow(processId);
            }

            public IList<LocalAppInfo> GetClientPaths(out Version lastRun)
            {
                return LocalRegistry.GetClientPaths(out lastRun);
            }

            public IList<LocalHostInfo> GetApiHosts()
            {
                return LocalRegistry.GetApiHosts();
            }
        }

        /// <summary>
        /// The four delays used by the connect loop, the host pings, the periodic liveness ping and
        /// WaitProxyForReady. They are copied into readonly fields in the constructor.
        /// </summary>
        internal struct Timeouts
        {
            public TimeSpan ConnectTimeout { get; set; }
            public TimeSpan RetryTimeout { get; set; }
            public TimeSpan PingTimeout { get; set; }
            public TimeSpan WaitProxyTimout { get; set; }

            /// <summary>
            /// ConnectTimeout comes from the "ApiConnectTimeout" app setting and falls back to 60
            /// seconds. The other three delays are fixed: 2 s between connect retries, a 5 s ping
            /// period and a 1 min wait for the proxy.
            /// </summary>
            public static Timeouts Default()
            {
                return new Timeouts
                {
                    ConnectTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("ApiConnectTimeout", TimeSpan.FromSeconds(60)),
                    RetryTimeout = TimeSpan.FromSeconds(2),
                    PingTimeout = TimeSpan.FromSeconds(5),
                    WaitProxyTimout = TimeSpan.FromMinutes(1)
                };
            }
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(ClientExtApi));

        /// <summary>
        /// Guards State, the version bump and the enter and leave steps inside Shift. Dispose also
        /// takes it directly for its forced close.
        /// </summary>
        private readonly object _lockState = new object();
        private readonly Version _preferredVersion;
        private readonly StartOptions _startOptions;
        private readonly ConnectOptions _connectOptions;
        private readonly IProcessFactory _processFactory;
        private readonly IPoolFactory _poolFactory;
        /// <summary>
        /// Volatile because worker tasks read it while CreateProxy and ReleaseActiveObjects swap it
        /// with Interlocked.Exchange. The previous instance is always closed after the swap.
        /// </summary>
        private volatile IClientProxy _proxy;
        /// <summary>
        /// These hold the credentials as given to the constructor, with an empty user name already
        /// turned into null. Connect, Authorize and StartNewClient read them on every connection
        /// attempt.
        /// </summary>
        private string _orignalUserName;
        private string _orignalPassword;
        private bool _originalWindowsAuth;
        private string _orignalServerUrl;
        /// <summary>
        /// Number of operations currently between BeginOper and EndOper. Only the 0-&gt;1 and
        /// 1-&gt;0 crossings reach the state machine.
        /// </summary>
        private int _pendingOperations;
        /// <summary>
        /// Signalled while the state is OperationExecuting or WaitForOperation, which means a proxy
        /// has been connected and authorized. Operations wait on it before using the proxy.
        /// </summary>
        private readonly ManualResetEventSlim _proxyReady = new ManualResetEventSlim(false);
        /// <summary>
        /// Starts signalled and is reset when the object leaves Disconnected for any state other
        /// than Closing. It is set again on entering Disconnected or Closing. Connect,
        /// AnonymousLogin, CheckHostForLife and the waits use it as a cancellation signal, and
        /// WaitForIdleAsync waits for it.
        /// </summary>
        private readonly ManualResetEventSlim _disposed = new ManualResetEventSlim(true);
        private IPeriodicTimerTask _pingTask;

        private ClientExtApiStates _state;
        private readonly StaticContextHandle<SharedContext> _sharedContext = new StaticContextHandle<SharedContext>();
        /// <summary>
        /// Bumped on every real state change, so a callback that captured an older value is
        /// rejected by Shift's version check. At int.MaxValue it is reset to 0 before the
        /// increment, so it stays positive and never equals the -1 meaning "no check".
        /// </summary>
        private int _version;

        private Exception _connectException;
        private readonly TimeSpan _connectTimeout;
        private readonly TimeSpan _retryTimeout;
        private readonly TimeSpan _pingTimeout;
        private readonly TimeSpan _waitProxyTimout;

        /// <summary>
        /// Endpoint of the host last connected in ConnectToExtApiHost. GetProxySafe uses it when it
        /// has to build a new proxy.
        /// </summary>
        private string ApiHost { get; set; }

        /// <summary>
        /// This constructor and the next one pass doLogin=false, so no credentials are stored and
        /// Authorize takes the anonymous path.
        /// </summary>
        public ClientExtApi() : this(null, StartOptions.None, ConnectOptions.None)
        {
        }

        public ClientExtApi(Version preferredVersion, StartOptions startOptions, ConnectOptions connectOptions)
            : this(false, null, null, null, preferredVersion, startOptions, connectOptions, new ProcessFactory(), new PoolFactory(), Timeouts.Default())
        {
        }

        /// <summary>
        /// This constructor and the other credential-taking ones pass doLogin=true. A null or empty
        /// userName then means Windows authentication.
        /// </summary>
        public ClientExtApi(string userName, string password) : this(userName, password, null)
        {
        }

        public ClientExtApi(string userName, string password, string serverAddress)
            : this(userName, password, serverAddress, null, StartOptions.None, ConnectOptions.None)
        {
        }

        public ClientExtApi(string userName, string password, Version preferredVersion, StartOptions startOptions, ConnectOptions connectOptions)
            : this(userName, password, null, preferredVersion, startOptions, connectOptions)
        {
        }

        public ClientExtApi(string userName, string password, string serverAddress, Version preferredVersion, StartOptions startOptions, ConnectOptions connectOptions)
            : this(true, userName, password, serverAddress, preferredVersion, startOptions, connectOptions, new ProcessFactory(), new PoolFactory(), Timeouts.Default())
        {
        }

        /// <summary>
        /// ValidatePath runs first, so the constructor throws ApplicationNotFoundException when no
        /// client executable matches the options. The final Shift(Actions.Start) moves Disconnected
        /// to Connecting and schedules the connect task right away.
        /// </summary>
        internal ClientExtApi(bool doLogin, string userName, string password, string serverAddress, Version preferredVersion,
            StartOptions startOptions, ConnectOptions connectOptions, IProcessFactory processFactory, IPoolFactory poolFactory, Timeouts time)
        {
            log.InfoFormat("ctor. with login={0} version={1}, start={2}, connect={3}", doLogin, preferredVersion, startOptions, connectOptions);
            _preferredVersion = preferredVersion;
            _startOptions = startOptions;
            _connectOptions = connectOptions;
            _processFactory = processFactory;
            _poolFactory = poolFactory;
            _connectTimeout = time.ConnectTimeout;
            _retryTimeout = time.RetryTimeout;
            _pingTimeout = time.PingTimeout;
            _waitProxyTimout = time.WaitProxyTimout;
            
            ValidatePath();

            if (doLogin)
            {
                log.InfoFormat("ctor. userName=[{0}], server=[{1}]", userName, serverAddress);
                // An empty name is folded into null so that both select Windows authentication
                // below. For example, ("", "pw") stores a null user name and sets
                // _originalWindowsAuth to true.
                if (userName == string.Empty)
                    userName = null;
                _orignalUserName = userName;
                if (userName == null)
                {
                    _originalWindowsAuth = true;
                }
                _orignalPassword = password;
                _orignalServerUrl = serverAddress;
            }

            Shift(Actions.Start);
        }

        /// <summary>
        /// Reads and writes are not locked here. Writes happen inside Shift under _lockState, or
        /// under the same lock in Dispose's forced path, so the public properties see a possibly
        /// stale but whole value.
        /// </summary>
        private ClientExtApiStates State { get { return _state; } set { _state = value; } }
        public string UserName { get; private set; }
        public bool IsIdle { get { return State == ClientExtApiStates.Disconnected; } }

        /// <summary>
        /// ReconnectPending and every other state report false. Only a connected and authorized
        /// proxy, whether busy or idle, counts.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                switch (State)
                {
                    case ClientExtApiStates.OperationExecuting:
                    case ClientExtApiStates.WaitForOperation:
                        return true;
                    case ClientExtApiStates.ReconnectPending:
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// ClosePending counts as closed even though an operation is still running, so new
        /// operations are refused from the moment Close is requested.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                switch (State)
                {
                    case ClientExtApiStates.Closing:
                    case ClientExtApiStates.ClosePending:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Set to null on entering Connecting and to the task's inner exception by OnConnectFailed
        /// and OnAuthorizeFailed. Interlocked.Exchange publishes the change to other threads.
        /// </summary>
        public Exception ConnectException { get { return _connectException; } private set { Interlocked.Exchange(ref _connectException, value); } }

        private int ClientProcessId { get; set; }

        /// <summary>
        /// Does nothing once closed. It throws OperationDeniedException when no proxy is available,
        /// and rethrows any ping failure after logging it. Unlike the operations, it does not
        /// trigger a connect.
        /// </summary>
        public void Ping()
        {
            if (IsClosed)
                return;

            var proxy = GetProxySafe();
            if (proxy == null)
            {
                throw new OperationDeniedException("Not connected to any client", log);
            }
            log.DebugFormat("Ping: {0}", proxy.Endpoint.Address);
            try
            {
                proxy.Ping(true);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Ping failed: {0}, {1}", proxy.Endpoint.Address, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Completes at once with true when _disposed is already set. Otherwise a worker thread
        /// blocks on the event and returns false if the timeout passes first.
        /// </summary>
        public Task<bool> WaitForIdleAsync(TimeSpan timeout)
        {
            return _disposed.IsSet
                ? DefaultResult<bool>.FromResult(true)
                : Task.Factory.StartNew(() => { return _disposed.Wait(timeout); });
        }

        /// <summary>
        /// A closed object answers with the shared default task, whose result is false. When the
        /// proxy is not ready yet, Shift(Start) kicks off a connection from Disconnected, or marks
        /// ReconnectPending from DiconnectPending, before waiting. The result is true only when
        /// _proxyReady wins the WaitAny; a signalled _disposed, meaning the attempt ended, or a
        /// timeout gives false.
        /// </summary>
        public Task<bool> WaitForReadyAsync(TimeSpan timeout)
        {
            if (IsClosed)
            {
                return DefaultResult<bool>.Default;
            }

            if (_proxyReady.IsSet)
                return DefaultResult<bool>.FromResult(true);

            Shift(Actions.Start);
            return Task.Factory.StartNew(() => WaitHandle.WaitAny(new WaitHandle[] {_proxyReady.WaitHandle, _disposed.WaitHandle}, timeout) == 0);
        }

        /// <summary>
        /// The closed check throws here, before ExecuteOpAsync, which would otherwise quietly
        /// return a default task. types is logged through Joined, so the list is joined only if the
        /// message is written.
        /// </summary>
        public Task<VocabularyResult> SelectVocabularyAsync(long ownerFormHandle, string[] types, VocabularySelectionInfo selectionInfo)
        {
            if (IsClosed)
            {
                throw new OperationDeniedException("Already closed", log);
            }
            return ExecuteOpAsync(p => p.SelectVocabularyAsync(ownerFormHandle, types, selectionInfo), "SelectVocabularyAsync: ownerFormHandle={0}, multiple={1}, types={2}", true, ownerFormHandle, Joined(types));
        }

        public Task<IList<long>> SelectDocumentAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo)
        {
            if (IsClosed)
            {
                throw new OperationDeniedException("Already closed", log);
            }

            return ExecuteOpAsync(p => p.SelectDocumentAsync(ownerFormHandle, selectionInfo), "SelectDocumentAsync: ownerFormHandle={0}, multiple{1}", true, ownerFormHandle);
        }

        public Task<IList<long>> SelectUserAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo)
        {
            if (IsClosed)
            {
                throw new OperationDeniedException("Already closed", log);
            }
            return ExecuteOpAsync(p => p.SelectUserAsync(ownerFormHandle, selectionInfo), "SelectUserAsync. ownerFormHandle={0}, multiple={1}", true, ownerFormHandle);
        }

        public Task<IList<long>> SelectJournalAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo)
        {
            if (IsClosed)
            {
                throw new OperationDeniedException("Already closed", log);
            }
            return ExecuteOpAsync(p => p.SelectJournalAsync(ownerFormHandle, selectionInfo), "SelectJournalAsync. ownerFormHandle={0}, multiple={1}", true, ownerFormHandle);
        }

        /// <summary>
        /// Unlike the other operations, this one does not start a connection. It is skipped while
        /// not connected and otherwise runs synchronously through ExecuteOp.
        /// </summary>
        public void ActivateWindow(long ownerFormHandle)
        {
            if (!IsConnected)
            {
                log.InfoFormat("ActivateWindow. Skipped as not connected. ownerFormHandle={0}",  ownerFormHandle);
                return;
            }
            ExecuteOp(p => p.ActivateWindow(ownerFormHandle), "ActivateWindow. ownerFormHandle={0}", true, ownerFormHandle);
        }

        public Task ShowObjectByUrlAsync(string uri)
        {
            if (IsClosed)
            {
                throw new OperationDeniedException("Already closed", log);
            }

            return ExecuteOpAsync(p => p.ShowObjectByUrlAsync(uri), "ShowObjectByUrlAsync. url=[{0}]", true, uri);
        }

        /// <summary>
        /// Raises ClientClosed. Depending on the state, this drops back to Disconnected, or to
        /// DiconnectPending while an operation is still running, which waits for it to end.
        /// </summary>
        public void Stop()
        {
            if (IsClosed)
                return;
            Shift(Actions.ClientClosed);
        }

        /// <summary>
        /// Requests Close, which reaches Closing at once from an idle state or after the last
        /// operation from ClosePending. It then waits up to 15 s for _disposed. If the wait runs
        /// out, the state is forced to Closing under the lock and the proxy and ping task are
        /// released anyway.
        /// </summary>
        public void Dispose()
        {
            Shift(Actions.Close);

            if (!_disposed.Wait(TimeSpan.FromSeconds(15)))
            {
                log.Warn("Dispose. Forced disconnect.");
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_lockState, ref lockTaken);
                    State = ClientExtApiStates.Closing;
                    _disposed.Set();
                    ReleaseActiveObjects();
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_lockState);
                }
            }

            // A fresh shared-context handle is created and closed by a continuation ten seconds
            // later. Only then is this instance's own handle disposed.
            var delay = new StaticContextHandle<SharedContext>();
            CommonTools.Delayed(TimeSpan.FromSeconds(10)).ContinueWith(_ => delay.Close());
            _sharedContext.Dispose();
        }

        /// <summary>
        /// Probes one endpoint with a throwaway proxy and returns its client state. The proxy is
        /// disposed by the using block whether the probe succeeds or fails. With retryCount 3 it
        /// tries up to three times and waits 1 s after the first and second failures but not after
        /// the last. A set disposed event, checked up front or during a wait, returns the enum's
        /// zero value. With retryCount 0 no attempt is made and the host counts as failed straight
        /// away.
        /// </summary>
        internal static ClientApiStates CheckHostForLife(string host, int retryCount, bool removeFailedHosts, ManualResetEventSlim disposed, IPoolFactory poolFactory)
        {
            if (disposed.IsSet)
                return 0L; // canceled
            log.DebugFormat("CheckHostForLife. Checking [{0}]", host);
            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    using (IClientProxy proxy = poolFactory.Create(host))
                    {
                        proxy.Ping(false);
                        var state = proxy.ClientState();
                        log.DebugFormat("CheckHostForLife. Valid host [{0}], state={1}", host, state);
                        return state;
                    }
                }
                catch (Exception ex)
                {
                    log.InfoFormat("CheckHostForLife. host fail #{0}: [{1}]: {2}", i, host, ex.GetBaseException().Message);
                }

                if (i < retryCount - 1)
                {
                    if (disposed.Wait(1000))
                        return 0L; // canceled
                }
            }

            // After all tries fail, the host entry is either deleted through LocalRegistry or only
            // logged, depending on the flag. PingHosts passes false, so its pings never delete
            // entries.
            if (removeFailedHosts)
            {
                log.WarnFormat("CheckHostForLife. Remove [{0}]", host);
                LocalRegistry.DeleteHostEntry(host);
            }
            else
            {
                log.InfoFormat("CheckHostForLife. Invalid host [{0}]", host);
            }
            return ClientApiStates.CommunicationFailed;
        }

        // private

        private void Connect()
        {
            // Despite its name, this local holds IsUserConnect, meaning credentials or Windows
            // authentication are in use. StartNewClient receives it as sendUserParams.
            var windowsAuth = IsUserConnect(_orignalUserName, _originalWindowsAuth);

            ValidatePath();
            bool connected = ConnectToExtApiHost(_orignalUserName, _originalWindowsAuth, _preferredVersion, _connectOptions);
            if (connected)
            {
                Shift(Actions.Connected);
                return;
            }

            StartNewClient(_orignalUserName, _orignalPassword, windowsAuth);

            // With the defaults, polling lasts up to 60 s with 2 s waits between tries, so about
            // thirty attempts at most. Each attempt may itself spend up to the connect timeout
            // pinging hosts.
            var end = DateTime.Now.Add(_connectTimeout);
            while (!ConnectToExtApiHost(_orignalUserName, _originalWindowsAuth, _preferredVersion, _connectOptions))
            {
                if (DateTime.Now > end)
                {
                    throw new ExternalApiClientException("Не смогли подключиться к клиенту", log);
                }
                // The retry pause doubles as a cancellation point. A Close or ClientClosed that
                // sets _disposed ends the loop with ConnectFailed instead of an exception.
                if (_disposed.Wait(_retryTimeout))
                {
                    log.Info("Connect canceled due to stop request");
                    Shift(Actions.ConnectFailed);
                    return;
                }
            }
            Shift(Actions.Connected);
        }

        /// <summary>
        /// The version is read before any work, so the result of an authorization started under an
        /// older state is discarded by Shift. Without credentials, the client state is polled
        /// synchronously. Otherwise Authenticate runs on the proxy and CompleteAuth handles its
        /// task.
        /// </summary>
        private void Authorize()
        {
            int version = _version;

            bool userConnect = IsUserConnect(_orignalUserName, _originalWindowsAuth);

            if (!userConnect)
            {
                AnonymousLogin(version);
                return;
            }
            var proxy = GetProxySafe();
            var authenticate = proxy.Authenticate(_orignalUserName, _orignalPassword, _orignalServerUrl);
            authenticate.ContinueWith(t => CompleteAuth(t, version));
        }

        /// <summary>
        /// Anonymous only when there is no user name and Windows authentication is off. That
        /// combination occurs only with the doLogin=false constructors.
        /// </summary>
        internal static bool IsUserConnect(string userName, bool windowsAuth)
        {
            return windowsAuth || userName != null;
        }

        /// <summary>
        /// Polls the client state once a second while it reports CalcPending. PublicConnection,
        /// ForbidConnection and NoUi count as success; any other state or a missing proxy counts as
        /// failure. Failures are checked against the captured version, but the success Shift is
        /// not.
        /// </summary>
        private void AnonymousLogin(int version)
        {
            while (true)
            {
                IClientProxy proxy = GetProxySafe();
                if (proxy == null)
                {
                    log.Info("Authorize Failed. Proxy is null");
                    Shift(Actions.ConnectFailed, version);
                    return;
                }
                var clientState = proxy.ClientState();

                if (clientState == ClientApiStates.PublicConnection
                    || clientState == ClientApiStates.ForbidConnection
                    || clientState == ClientApiStates.NoUi)
                {
                    log.Info("Authorize succeeded");
                    Shift(Actions.Authorized);
                    return;
                }
                if (clientState == ClientApiStates.CalcPending)
                {
                    log.DebugFormat("Authorize. Wait for authorization");
                    if (!_disposed.Wait(TimeSpan.FromSeconds(1)))
                        continue;
                    log.Info("Authorize Failed. Object dispose detected.");
                    Shift(Actions.ConnectFailed, version);
                    return;
                }
                log.InfoFormat("Authorize Failed. Unexpected client state: {0}", clientState);
                Shift(Actions.ConnectFailed, version);
                return;
            }
        }

        /// <summary>
        /// Any fault, cancellation or false result from Authenticate becomes ConnectFailed. Because
        /// each Shift carries the version captured in Authorize, a result arriving after Close or a
        /// new attempt is ignored.
        /// </summary>
        private void CompleteAuth(Task<bool> task, int version)
        {
            if (task.IsFaulted)
            {
                log.Warn("CompleteAuth. Failed", task.Exception.GetBaseException());
                Shift(Actions.ConnectFailed, version);
                return;
            }
            if (task.IsCanceled)
            {
                log.Warn("CompleteAuth. Canceled");
                Shift(Actions.ConnectFailed, version);
                return;
            }
            bool result = task.Result;

            if (!result)
            {
                log.Warn("CompleteAuth. returned false");
                Shift(Actions.ConnectFailed, version);
                return;
            }

            Shift(Actions.Authorized, version);
        }

        /// <summary>
        /// Waits up to 3 s for client verification and ignores whether it finished. It then applies
        /// the same SelectPath rules as StartNewClient and throws when no executable is left.
        /// </summary>
        private void ValidatePath()
        {
            _sharedContext.Instance.VerifyClientsTask.Wait(TimeSpan.FromSeconds(3));
            Version lastRun;
            var apps = _processFactory.GetClientPaths(out lastRun);
            apps = SelectPath(apps, _preferredVersion, _startOptions, lastRun);
            if (apps.Count == 0)
            {
                throw new ApplicationNotFoundException("Не найден путь к TalbeVia3.exe. Запустите клиентское приложение хотя бы один раз.", log);
            }
        }

        /// <summary>
        /// Filters and orders installed client entries. A null or empty list passes through
        /// unchanged. ExactVersion keeps only equal versions and switches sorting off;
        /// NotLessVersion keeps versions at or above the preference. A LastRun match narrows the
        /// list and also switches sorting off. For example, versions 3.1, 3.2 and 3.5 with
        /// preference 3.2 and NotLessVersion give 3.5, 3.2, so StartNewClient launches 3.5 unless
        /// PreferOldVersions is set.
        /// </summary>
        internal static IList<LocalAppInfo> SelectPath(IList<LocalAppInfo> apps, Version preferedVersion, StartOptions startOptions, Version lastRun)
        {
            if (apps == null || apps.Count == 0)
                return apps;
            var extraUiSearch = true;
            if (preferedVersion != null)
            {
                if (startOptions.HasFlag(StartOptions.ExactVersion))
                {
                    apps = apps.Where(i => i.Version == preferedVersion).ToList();
                    extraUiSearch = false;
                }
                else if (startOptions.HasFlag(StartOptions.NotLessVersion))
                {
                    apps = apps.Where(i => i.Version >= preferedVersion).ToList();
                }
            }
            // When no entry matches the last-run version, the list is left as it was and the
            // normal ordering still applies.
            if (lastRun != null && startOptions.HasFlag(StartOptions.LastRun) && apps.Count > 0)
            {
                List<LocalAppInfo> byLastRun = apps.Where(i => i.Version == lastRun).ToList();
                if (byLastRun.Count != 0)
                {
                    apps = byLastRun;
                    extraUiSearch = false;
                }
            }
            if (extraUiSearch && apps.Count > 1)
            {
                apps = startOptions.HasFlag(StartOptions.PreferOldVersions) ? apps.OrderBy(v => v.Version).ToList() : apps.OrderByDescending(v => v.Version).ToList();
            }
            return apps;
        }

        /// <summary>
        /// Swaps in a new proxy for host and closes the one it replaces. An empty host, or any
        /// exception from creating the proxy, returns false and leaves the caller to try the next
        /// host.
        /// </summary>
        private bool CreateProxy(string host, string userName)
        {
            try
            {
                log.InfoFormat("CreateProxy. host=[{0}], user=[{1}]", host, userName);
                if (string.IsNullOrEmpty(host))
                {
                    log.Warn("CreateProxy: no host argument.");
                    return false;
                }

                var prevProxy = Interlocked.Exchange(ref _proxy, _poolFactory.Create(host));
                CloseProxy(prevProxy);

                log.Info("CreateProxy end.");
                return true;
            }
            catch (Exception ex)
            {
                log.Warn("CreateProxy error.", ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the host pipeline: registry hosts, filtered by login and version, pinged in
        /// parallel, then reordered by runtime state. It then connects to the first host whose
        /// proxy can be created. The ping on the new proxy is not caught here, so its failure
        /// leaves the method with an exception.
        /// </summary>
        private bool ConnectToExtApiHost(string login, bool windowsAuth, Version preferedVersion, ConnectOptions connectOptions)
        {
            IList<LocalHostInfo> hosts = _processFactory.GetApiHosts();
            // In anonymous mode login is null and windowsAuth false, so fullLogin is built from
            // those values and decides how PreSelectHosts filters by login.
            string fullLogin = LocalRegistry.BuildUserName(login, windowsAuth);
            hosts = PreSelectHosts(hosts, fullLogin, preferedVersion, connectOptions);
            bool connectInAuthState = !IsUserConnect(login, windowsAuth);
            Dictionary<string, ClientApiStates> hostStates;
            hosts = PingHosts(hosts, connectInAuthState, out hostStates);
            hosts = ApplyHostRuntimeInfo(hosts, hostStates, connectOptions);
            foreach (LocalHostInfo host in hosts)
            {
                if (CreateProxy(host.Endpoint, host.LoginName))
                {
                    IClientProxy proxy = GetProxySafe();
                    proxy.Ping(true);
                    // -1 stands for an unknown process. It is still stored and later passed to
                    // AllowSetForegroundWindow.
                    int processId = -1;
                    try
                    {
                        processId = proxy.ProcessId;
                        log.DebugFormat("ConnectToExtApiHost. connect to process={0}", processId);
                    }
                    catch (Exception ex)
                    {
                        log.Info("ConnectToExtApiHost. Get ProcessId failed. Use -1", ex);
                    }

                    ApiHost = host.Endpoint;
                    UserName = host.LoginName;
                    ClientProcessId = processId;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Used only with PreferMainForm and more than one host. Tuples compare item by item and
        /// false sorts before true. The ascending key (!hasMainWindow, version) therefore puts
        /// hosts with a main window first and older versions first. The descending key
        /// (hasMainWindow, version) puts main-window hosts first and newer versions first. Every
        /// host passed in comes from PingHosts, which keeps only endpoints that are keys of
        /// hostStates, so the indexer finds each one.
        /// </summary>
        internal static IList<LocalHostInfo> ApplyHostRuntimeInfo(IList<LocalHostInfo> hosts, Dictionary<string, ClientApiStates> hostStates, ConnectOptions connectOptions)
        {
            if (hosts == null || hosts.Count == 0)
                return hosts;
            if (connectOptions.HasFlag(ConnectOptions.PreferMainForm) && hosts.Count > 1)
            {
                hosts = connectOptions.HasFlag(ConnectOptions.PreferOldVersions)
                    ? hosts.OrderBy(h => Tuple.Create(!hostStates[h.Endpoint].HasMainWindow(), h.Version)).ToList()
                    : hosts.OrderByDescending(h => Tuple.Create(hostStates[h.Endpoint].HasMainWindow(), h.Version)).ToList();
            }
            return hosts;
        }

        /// <summary>
        /// Probes every host on its own task with a single try and waits at most the connect
        /// timeout for all of them. Tasks still running when the wait ends are simply left out. The
        /// out dictionary is assigned even on the empty-input early return.
        /// </summary>
        private IList<LocalHostInfo> PingHosts(IList<LocalHostInfo> hosts, bool connectInAuthState, out Dictionary<string, ClientApiStates> hostStates)
        {
            var states = new Dictionary<string, ClientApiStates>();
            hostStates = states;
            if (hosts == null || hosts.Count == 0)
                return hosts;

            var pingTasks = new List<Task<Tuple<string, ClientApiStates>>>();
            foreach (LocalHostInfo localHostInfo in hosts)
            {
                LocalHostInfo closureHost = localHostInfo;
                Task<Tuple<string, ClientApiStates>> checkTask = Task.Factory.StartNew(() => Tuple.Create(closureHost.Endpoint, CheckHostForLife(closureHost.Endpoint, 1, removeFailedHosts: false, disposed: _disposed, poolFactory: _poolFactory)));
                pingTasks.Add(checkTask);
            }
            try
            {
                // CheckHostForLife catches its own exceptions, so the AggregateException handler
                // only logs whatever still surfaces from WaitAll. It does not stop the hosts that
                // did finish from being used.
                Task.WaitAll(pingTasks.ToArray(), _connectTimeout);
            }
            catch (AggregateException ex)
            {
                foreach (var inner in ex.InnerExceptions)
                {
                    log.InfoFormat("PingHosts. inner error: {0}", inner.Message);
                }
            }
            foreach (Task<Tuple<string, ClientApiStates>> pingTask in pingTasks.Where(t => t.Status == TaskStatus.RanToCompletion))
            {
                string endpoint = pingTask.Result.Item1;
                ClientApiStates state = pingTask.Result.Item2;
                // Active hosts are always kept. CalcPending hosts are kept only for anonymous
                // connects, where AnonymousLogin waits for that state to clear.
                if (state.IsActive() || (connectInAuthState && state == ClientApiStates.CalcPending))
                {
                    log.DebugFormat("PingHosts. Include host [{0}] in state {1}", endpoint, state);
                    states[endpoint] = state;
                }
                else
                {
                    log.InfoFormat("PingHosts. Skip host [{0}] in state {1}", endpoint, state);
                }
            }
            return hosts.Where(h => states.ContainsKey(h.Endpoint)).ToList();
        }

        /// <summary>
        /// A null fullLogin keeps all hosts; otherwise the login name must match ignoring case. The
        /// version rules mirror SelectPath without the LastRun step: ExactVersion filters and
        /// disables sorting, NotLessVersion filters, and the rest sort newest first unless
        /// PreferOldVersions is set.
        /// </summary>
        internal static IList<LocalHostInfo> PreSelectHosts(IList<LocalHostInfo> hosts, string fullLogin, Version preferedVersion, ConnectOptions connectOptions)
        {
            if (hosts == null || hosts.Count == 0)
                return hosts;

            List<LocalHostInfo> minHosts = new List<LocalHostInfo>();
            foreach (LocalHostInfo localHostInfo in hosts)
            {
                if (fullLogin == null || StringComparer.OrdinalIgnoreCase.Equals(localHostInfo.LoginName, fullLogin))
                    minHosts.Add(localHostInfo);
            }
            if (minHosts.Count == 0)
            {
                log.DebugFormat("PreSelectHosts. isEmpty minHosts after select by name={0}", fullLogin);
                return minHosts;
            }
            else
            {
                bool extraHostSearch = true;
                if (preferedVersion != null)
                {
                    if (connectOptions.HasFlag(ConnectOptions.ExactVersion))
                    {
                        minHosts = minHosts.Where(i => i.Version == preferedVersion).ToList();
                        extraHostSearch = false;
                    }
                    else if (connectOptions.HasFlag(ConnectOptions.NotLessVersion))
                    {
                        minHosts = minHosts.Where(i => i.Version >= preferedVersion).ToList();
                    }
                }
                if (extraHostSearch && minHosts.Count > 1)
                {
                    minHosts = connectOptions.HasFlag(ConnectOptions.PreferOldVersions)
                        ? minHosts.OrderBy(v => v.Version).ToList()
                        : minHosts.OrderByDescending(v => v.Version).ToList();
                }
                return minHosts;
            }
        }

        /// <summary>
        /// Launches the first executable chosen by SelectPath. ClickOnce entries are started
        /// through their activation URL instead of a local path. A false return from StartProcess
        /// becomes ExternalApiClientException. The Process object is disposed after the start, and
        /// the new client is not waited for here.
        /// </summary>
        private void StartNewClient(string userName, string password, bool sendUserParams)
        {
            Version lastRun;
            var apps = _processFactory.GetClientPaths(out lastRun);
            apps = SelectPath(apps, _preferredVersion, _startOptions, lastRun);
            if (apps.Count == 0)
            {
                throw new ApplicationNotFoundException("Не обнаружено установленных клиентских приложений TalbeVia. Приложение TalbeVia3.exe должно быть запущено хотя бы 1 раз.", log);
            }
            var app = apps.First();

            var localPath = app.LocalPath;
            if (app.IsClickOnce)
            {
                localPath = app.ActivationUrl;
            }
            log.InfoFormat("StartNewClient. Start process. user=[{0}], sendUserParams={1},  path=[{2}]", userName, sendUserParams, localPath);

            using (var process = new Process {StartInfo = {FileName = localPath}, EnableRaisingEvents = false})
            {
                // Without credentials or a server address, the process is started with no
                // arguments at all.
                if (!sendUserParams && _orignalServerUrl == null)
                {
                    if (!_processFactory.StartProcess(process))
                        throw new ExternalApiClientException(log, "Process [{0}] can not be started", localPath);
                    return;
                }

                // The argument string is assembled from parts. Windows authentication with server
                // "srv" gives "-service -w -a:srv", and credentials give "-service -u:name
                // -p:secret". A server address alone gives " -a:srv" with a leading space.
                var sb = new StringBuilder();
                if (sendUserParams)
                {
                    if (_originalWindowsAuth)
                    {
                        sb.Append("-service -w");
                    }
                    else
                    {
                        sb.AppendFormat("-service -u:{0} -p:{1}", userName, password);
                    }
                }

                if (_orignalServerUrl != null)
                {
                    sb.AppendFormat(" -a:{0}", _orignalServerUrl);
                }

                process.StartInfo.Arguments = sb.ToString();

                if (!_processFactory.StartProcess(process))
                    throw new ExternalApiClientException(log, "Process [{0}] can not be started", localPath);
            }
        }

        /// <summary>
        /// Runs periodically while connected, every ping timeout. A failed ping schedules
        /// ClientClosed on a separate task, so this callback returns without taking the state lock.
        /// The captured version makes that Shift a no-op if the state has changed since the
        /// failure.
        /// </summary>
        private void TaskPing()
        {
            var proxy = GetProxySafe();
            if (proxy == null)
                return;
            try
            {
                proxy.Ping(true);
            }
            catch (Exception ex)
            {
                log.Info("TaskPing. Failed", ex);
                int checkedVersion = _version;
                Task.Factory.StartNew(() => Shift(Actions.ClientClosed, checkedVersion));
            }
        }

        /// <summary>
        /// Synchronous operation path. A closed object yields default(TRes). Otherwise the
        /// connection is started if needed and the call waits for readiness, which may throw before
        /// any counting. BeginOper and the finally EndOper then bracket the proxy call, so the
        /// count stays balanced when the call throws.
        /// </summary>
        private TRes ExecuteOp<TRes>(Func<IClientProxy, TRes> executeOpFunc, string format, bool setWindow, params object[] args)
        {
            if (IsClosed)
            {
                log.DebugFormat("ExecuteOp. Closing. {0}", Format(format, args));
                return default(TRes);
            }

            log.InfoFormat("ExecuteOp. Starting {0}", Format(format, args));
            Shift(Actions.Start);
            WaitProxyForReady();
            BeginOper();
            try
            {
                if (setWindow)
                {
                    // Gives the client process permission to bring its own window to the
                    // foreground. The process id was recorded in ConnectToExtApiHost.
                    _processFactory.AllowSetForegroundWindow(ClientProcessId);
                }
                var proxy = GetProxySafe();
                var result = executeOpFunc(proxy);
                log.InfoFormat("ExecuteOp. Completed {0}.", Format(format, args));
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ExecuteOp. Failed, {0}: {1}", Format(format, args), ex);
                throw;
            }
            finally
            {
                EndOper();
            }
        }

        /// <summary>
        /// Lets Task-returning proxy calls use the generic path below through a wrapper from
        /// TaskHelper.
        /// </summary>
        private Task ExecuteOpAsync(Func<IClientProxy, Task> executeOpFunc, string format, bool setWindow, params object[] args)
        {
            return ExecuteOpAsync(TaskHelper.WrapVoidTask(executeOpFunc), format, setWindow, args);
        }

        /// <summary>
        /// Like ExecuteOp, except that the operation stays counted until the returned task
        /// finishes. EndOper runs in a continuation, or at once when the call throws synchronously
        /// or returns null. The original task is returned, not a continuation, so callers see its
        /// own result or fault. A closed object gets the shared default task.
        /// </summary>
        private Task<TRes> ExecuteOpAsync<TRes>(Func<IClientProxy, Task<TRes>> executeOpFunc, string format, bool setWindow, params object[] args)
        {
            var operName = Format(format, args);
            if (IsClosed)
            {
                log.DebugFormat("ExecuteOpAsync. Closing. {0}", operName);
                return DefaultResult<TRes>.Default;
            }

            log.InfoFormat("ExecuteOpAsync. Starting {0}.", operName);
            Shift(Actions.Start);
            WaitProxyForReady();
            BeginOper();
            Task<TRes> task;
            try
            {
                if (setWindow)
                {
                    _processFactory.AllowSetForegroundWindow(ClientProcessId);
                }
                var proxy = GetProxySafe();
                task = executeOpFunc(proxy);

            }
            catch (Exception ex)
            {
                log.ErrorFormat("ExecuteOpAsync. Failed, {0}: {1}", operName, ex);
                EndOper();
                throw;
            }

            if (task == null)
            {
                log.WarnFormat("ExecuteOpAsync. Operation returns null. {0}", operName);
                EndOper();
                return DefaultResult<TRes>.Default;
            }

            // Both continuations run synchronously on the completing thread. The state can
            // therefore reach WaitForOperation, or a pending close or reconnect can proceed, as
            // soon as the last operation finishes.
            task.ContinueWith(_ => EndOper(), TaskContinuationOptions.ExecuteSynchronously);
            task.ContinueWith(t => LogTask(t, operName), TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }
        
        /// <summary>
        /// Returns an object whose ToString builds the message, so string.Format runs only if the
        /// logger actually renders the argument. Without arguments the format string itself is
        /// used.
        /// </summary>
        private object Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            return new Delayed(format, args);
        }

        private void LogTask(Task task, object format)
        {
            if (task.IsFaulted)
            {
                log.ErrorFormat("Failed. {0}: {1}", format, task.Exception.GetBaseException());
                return;
            }
            log.InfoFormat("Completed. {0}", format);
        }

        /// <summary>
        /// Caches the formatted text once built. PublicationOnly lets concurrent first calls each
        /// build the string and keeps one result, and an exception from string.Format is not
        /// cached.
        /// </summary>
        private class Delayed
        {
            private readonly string _format;
            private readonly object[] _args;
            private Lazy<string> _lazy;

            private string Build()
            {
                return string.Format(_format, _args);
            }

            public Delayed(string format, object[] args)
            {
                _format = format;
                _args = args;
                _lazy = new Lazy<string>(Build, LazyThreadSafetyMode.PublicationOnly);
            }

            public override string ToString()
            {
                return _lazy.Value;
            }
        }

        /// <summary>
        /// Default is a single completed task shared by all callers, with result default(T): false
        /// for bool and null for reference types. FromResult creates a new completed task on each
        /// call.
        /// </summary>
        internal static class DefaultResult<T>
        {
            private static readonly TaskCompletionSource<T> _tcs;

            static DefaultResult()
            {
                _tcs = new TaskCompletionSource<T>();
                _tcs.SetResult(default(T));
            }

            public static Task<T> Default { get { return _tcs.Task; } }

            public static Task<T> FromResult(T value)
            {
                var tcs = new TaskCompletionSource<T>();
                tcs.SetResult(value);
                return tcs.Task;
            }
        }

        /// <summary>
        /// Defers string.Join until the log message is rendered, in the same way as Delayed.
        /// </summary>
        private class DelayedJoin
        {
            private readonly string[] _types;

            public DelayedJoin(string[] types)
            {
                _types = types;
            }

            public override string ToString()
            {
                return string.Join(",", _types);
            }
        }

        /// <summary>
        /// Null or empty arrays are logged as "[empty]" instead of a blank.
        /// </summary>
        private object Joined(string[] types)
        {
            if (types == null || types.Length == 0)
                return "[empty]";
            return new DelayedJoin(types);
        }

        /// <summary>
        /// Only the call that brings the counter back to zero raises EndOperation. For example, two
        /// overlapping operations move it 1, 2, 1, 0, and only that last step reaches Shift.
        /// </summary>
        private void EndOper()
        {
            if (Interlocked.Decrement(ref _pendingOperations) == 0)
                Shift(Actions.EndOperation);
        }

        /// <summary>
        /// Only the first concurrent operation raises BeginOperation. In DiconnectPending that
        /// action is ignored, so an operation counted there does not reactivate the connection.
        /// </summary>
        private void BeginOper()
        {
            if (Interlocked.Increment(ref _pendingOperations) == 1)
                Shift(Actions.BeginOperation);
        }

        /// <summary>
        /// Adapts a void proxy call to the generic ExecuteOp by returning a dummy null result.
        /// </summary>
        private void ExecuteOp(Action<IClientProxy> executeOpFuncNoRes, string format, bool setWindow, params object[] args)
        {
            ExecuteOp(p =>
            {
                executeOpFuncNoRes(p);
                return (object)null;
            }, format, setWindow, args);
        }

        /// <summary>
        /// Blocks until the proxy is ready, the connection ends, or the proxy wait timeout passes
        /// (1 min by default). WaitAny reports the lowest signalled index, so a ready proxy wins
        /// even if _disposed is also set.
        /// </summary>
        private void WaitProxyForReady()
        {
            var resultIndex = WaitHandle.WaitAny(new WaitHandle[] { _proxyReady.WaitHandle, _disposed.WaitHandle }, _waitProxyTimout);
            if (resultIndex == 0) // proxy
                return;
            if (resultIndex == 1)
            {
                throw new ExternalApiClientException(log, "Fail to connect.");
            }
            // timeout
            throw new ExternalApiClientException(log, "Timeout expired. Proxy is not ready for {0}.", _waitProxyTimout);
        }

        /// <summary>
        /// Single entry point for state changes, serialized by _lockState. A checkedVersion of 0 or
        /// more that no longer matches _version rejects the call; the default -1 skips the check.
        /// It returns true only when the state actually changed. beforeMove runs after the new
        /// state is stored but before the leave and enter steps, and its exceptions are only
        /// logged.
        /// </summary>
        private bool Shift(Actions action, int checkedVersion = -1, Action beforeMove = null)
        {
            lock (_lockState)
            {
                if (checkedVersion >= 0 && checkedVersion != _version)
                {
                    log.InfoFormat("Shift. Skipped due to version mismatch. action={0}, checkedVersion={1}, actualVersion={2}", action, checkedVersion, _version);
                    return false;
                }
                var prevState = State;
                var nextState = GetNextState(action, prevState);
                if (nextState == prevState)
                {
                    log.DebugFormat("Shift. No moving. State={0}, action={1}", prevState, action);
                    return false;
                }

                log.InfoFormat("Shift. Move {0}=>{1}, action={2}", prevState, nextState, action);
                State = nextState;

                if(beforeMove!=null)
                {
                    try
                    {
                        beforeMove();
                    }
                    catch (Exception ex)
                    {
                        log.WarnFormat("Shift. beforeMove action failed. Move {0}=>{1}, action={2}: {3}", prevState, nextState, action, ex);
                    }
                }

                try
                {
                    // Leave steps. Leaving Disconnected for any state except Closing resets
                    // _disposed, which marks the object busy. Moving between OperationExecuting
                    // and WaitForOperation keeps the proxy and ping alive; any other move out of
                    // that pair tears them down through OnLeaveActiveStates.
                    switch (prevState)
                    {
                        case ClientExtApiStates.Disconnected:
                            if (nextState != ClientExtApiStates.Closing)
                                _disposed.Reset();
                            break;
                        case ClientExtApiStates.OperationExecuting:
                            if (nextState != ClientExtApiStates.WaitForOperation)
                                OnLeaveActiveStates();
                            break;
                        case ClientExtApiStates.WaitForOperation:
                            if (nextState != ClientExtApiStates.OperationExecuting)
                                OnLeaveActiveStates();
                            break;
                        case ClientExtApiStates.Closing:
                            break;
                        case ClientExtApiStates.ClosePending:
                            break;
                        case ClientExtApiStates.DiconnectPending:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.WarnFormat("Shift. Leave event failed. Move {0}=>{1}, action={2}: {3}", prevState, nextState, action, ex);
                }

                // The version changes before the enter step, and callbacks started below capture
                // the new value. For example, going from 5 to 6 on entering Authorization gives
                // the authorize task version 6. If a Close moves the state on (version 7) first,
                // the task's later ConnectFailed with 6 is dropped.
                if (_version == int.MaxValue)
                    _version = 0;
                Interlocked.Increment(ref _version);

                try
                {
                    int version = _version;
                    // Enter steps. Connecting and Authorization start background work whose faults
                    // come back through OnConnectFailed or OnAuthorizeFailed with the captured
                    // version. Disconnected and Closing release the proxy and signal _disposed.
                    // The two active states mark the proxy ready and restart the ping.
                    switch (nextState)
                    {
                        case ClientExtApiStates.Disconnected:
                            ReleaseActiveObjects();
                            _disposed.Set();
                            break;
                        case ClientExtApiStates.Connecting:
                            ConnectException = null;
                            _sharedContext.Instance.VerifyClientsTask.ContinueWith(_ => Connect())
                            .ContinueWith(task => OnConnectFailed(task, version), TaskContinuationOptions.OnlyOnFaulted);
                            break;
                        case ClientExtApiStates.Authorization:
                            Task.Factory.StartNew(Authorize).ContinueWith(task => OnAuthorizeFailed(task, version),
                                TaskContinuationOptions.OnlyOnFaulted);
                            break;
                        case ClientExtApiStates.OperationExecuting:
                            OnEnterActiveStates();
                            break;
                        case ClientExtApiStates.WaitForOperation:
                            OnEnterActiveStates();
                            break;
                        case ClientExtApiStates.Closing:
                            ReleaseActiveObjects();
                            _disposed.Set();
                            break;
                        case ClientExtApiStates.ClosePending:
                            break;
                        case ClientExtApiStates.DiconnectPending:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Shift. Enter event failed. Move {0}=>{1}, action={2}: {3}", prevState, nextState, action, ex);
                    // A failed enter step is swallowed when moving to Closing or Disconnected, so
                    // shutdown still completes. For any other target state, the exception reaches
                    // the caller of Shift while the new state stays stored.
                    if (nextState != ClientExtApiStates.Closing && nextState != ClientExtApiStates.Disconnected)
                        throw;
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the task's inner exception in ConnectException within the same locked move to
        /// Disconnected, so readers see the cause once the state changes. With a stale version,
        /// neither the state nor ConnectException is touched.
        /// </summary>
        private void OnAuthorizeFailed(Task task, int version)
        {
            if (!task.IsFaulted) return;
            log.Warn("Authorize. Failed", task.Exception.GetBaseException());
            Shift(Actions.ConnectFailed, version, () =>
            {
                ConnectException = task.Exception.InnerException;
            });
        }

        /// <summary>
        /// Same as OnAuthorizeFailed, but for faults from the Connect continuation, including the
        /// timeout exception and ApplicationNotFoundException from ValidatePath.
        /// </summary>
        private void OnConnectFailed(Task task, int version)
        {
            if (!task.IsFaulted) return;
            log.Warn("Connect. Failed", task.Exception.GetBaseException());
            Shift(Actions.ConnectFailed, version, () =>
            {
                ConnectException = task.Exception.InnerException;
            });
        }

        /// <summary>
        /// Stops the periodic ping and takes the proxy out of _proxy before closing it. Other
        /// threads then see null rather than a proxy being closed.
        /// </summary>
        private void ReleaseActiveObjects()
        {
            log.Debug("ReleaseActiveObjects. Starting");

            if (_pingTask != null)
            {
                _pingTask.Dispose();
                _pingTask = null;
            }

            var prevProxy = Interlocked.Exchange(ref _proxy, null);
            CloseProxy(prevProxy);

            log.Debug("ReleaseActiveObjects. Exit.");
        }
        
        /// <summary>
        /// Cancels pending work on the proxy, then aborts it if it is Faulted, leaves it alone if
        /// it is already Closing or Closed, and closes it otherwise. Any failure falls back to
        /// Abort, and errors from Abort are only logged, so callers never see an exception from
        /// here.
        /// </summary>
        private static void CloseProxy(IClientProxy proxy)
        {
            if (proxy == null)
                return;

            try
            {
                proxy.Cancel();
                switch (proxy.State)
                {
                    case CommunicationState.Faulted:
                        proxy.Abort();
                        break;
                    case CommunicationState.Closing:
                        break;
                    case CommunicationState.Closed:
                        break;
                    default:
                        proxy.Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Info("CloseProxy. Fail to close", ex);
                try
                {
                    proxy.Abort();
                }
                catch (Exception ex2)
                {
                    log.Info("CloseProxy. Fail to abort", ex2);
                }
            }
        }

        /// <summary>
        /// Runs on every entry into OperationExecuting or WaitForOperation. The ping timer is
        /// therefore replaced each time an operation begins or ends, and a running ping task is
        /// disposed before the new one is created.
        /// </summary>
        private void OnEnterActiveStates()
        {
            log.Debug("OnEnterActiveStates");
            _proxyReady.Set();
            if (_pingTask != null)
                _pingTask.Dispose();
            _pingTask = TimerUtils.StartPeriodicTask(_pingTimeout, TaskPing);
        }

        /// <summary>
        /// Runs only when leaving the active pair for another state. After this, WaitProxyForReady
        /// blocks again until a new connection is authorized.
        /// </summary>
        private void OnLeaveActiveStates()
        {
            log.Debug("OnLeaveActiveStates");
            _pingTask.Stop();
            _proxyReady.Reset();
            _proxy.Cancel();
        }

        /// <summary>
        /// Pure transition table. Any combination not listed keeps prevState, which Shift treats as
        /// no move. Normal path: Disconnected -Start-&gt; Connecting -Connected-&gt; Authorization
        /// -Authorized-&gt; WaitForOperation, then switching between WaitForOperation and
        /// OperationExecuting. Close from an idle state goes straight to Closing; while an
        /// operation runs it goes through ClosePending.
        /// </summary>
        private static ClientExtApiStates GetNextState(Actions action, ClientExtApiStates prevState)
        {
            var nextState = prevState;
            switch (prevState)
            {
                case ClientExtApiStates.Disconnected:
                    switch (action)
                    {
                        case Actions.Start:
                            nextState = ClientExtApiStates.Connecting;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.Closing;
                            break;
                    }
                    break;
                case ClientExtApiStates.Connecting:
                    switch (action)
                    {
                        case Actions.ConnectFailed:
                            nextState = ClientExtApiStates.Disconnected;
                            break;
                        case Actions.ClientClosed:
                            nextState = ClientExtApiStates.Disconnected;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.Closing;
                            break;
                        case Actions.Connected:
                            nextState = ClientExtApiStates.Authorization;
                            break;
                    }
                    break;
                case ClientExtApiStates.Authorization:
                    switch (action)
                    {
                        case Actions.ConnectFailed:
                            nextState = ClientExtApiStates.Disconnected;
                            break;
                        case Actions.ClientClosed:
                            nextState = ClientExtApiStates.Disconnected;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.Closing;
                            break;
                        case Actions.Authorized:
                            nextState = ClientExtApiStates.WaitForOperation;
                            break;
                    }
                    break;
                case ClientExtApiStates.OperationExecuting:
                    switch (action)
                    {
                        case Actions.EndOperation:
                            nextState = ClientExtApiStates.WaitForOperation;
                            break;
                        // A client loss during an operation waits in DiconnectPending for the last
                        // EndOperation instead of dropping straight to Disconnected. The leave
                        // step still cancels the proxy right away.
                        case Actions.ClientClosed:
                            nextState = ClientExtApiStates.DiconnectPending;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.ClosePending;
                            break;
                    }
                    break;
                case ClientExtApiStates.WaitForOperation:
                    switch (action)
                    {
                        case Actions.BeginOperation:
                            nextState = ClientExtApiStates.OperationExecuting;
                            break;
                        case Actions.ClientClosed:
                            nextState = ClientExtApiStates.Disconnected;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.Closing;
                            break;
                    }
                    break;
                // Reached when Start arrives while a lost connection is still finishing its
                // operation. The last EndOperation then starts a fresh connect instead of going to
                // Disconnected.
                case ClientExtApiStates.ReconnectPending:
                    switch (action)
                    {
                        case Actions.EndOperation:
                            nextState = ClientExtApiStates.Connecting;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.ClosePending;
                            break;
                    }
                    break;

                // Close already requested; Closing is entered when the last running operation
                // reports its end.
                case ClientExtApiStates.ClosePending:
                    if (action == Actions.EndOperation)
                        nextState = ClientExtApiStates.Closing;
                    break;

                case ClientExtApiStates.DiconnectPending:
                    switch (action)
                    {
                        case Actions.BeginOperation:
                            // skip
                            break;
                        case Actions.Start:
                            nextState = ClientExtApiStates.ReconnectPending;
                            break;
                        case Actions.Close:
                            nextState = ClientExtApiStates.ClosePending;
                            break;
                        case Actions.EndOperation:
                            nextState = ClientExtApiStates.Disconnected;
                            break;
                    }
                    break;
            }
            return nextState;
        }

        /// <summary>
        /// Hands GetObjectSafe the _proxy field, a check that rejects a Faulted proxy, a factory
        /// that creates a proxy for ApiHost, and CloseProxy. ApiHost is the endpoint recorded by
        /// the last successful ConnectToExtApiHost.
        /// </summary>
        private IClientProxy GetProxySafe()
        {
            return CommonTools.GetObjectSafe(ref _proxy, p => p.State != CommunicationState.Faulted, () => _poolFactory.Create(ApiHost), CloseProxy);
        }
    }
}
