/*
 * Maintains one client connection to the server: it finds the service through a discovery
 * endpoint, authenticates through the token service to get a session id, and sends text requests
 * (optionally with attached streams) to the thread pool, where each one is processed and reported
 * back through a DataReceiver. Initialize or InitServerObject must run before Authenticate,
 * because Authenticate creates its session against ServerUrl. All mutable state (session id,
 * connection data, the request list and the keep-alive timer) is guarded by the SyncRoot of the
 * request list. The timer periodically checks the session and re-authenticates with the stored
 * credentials when the server reports it invalid.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Connection.Interfaces;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using Talbevia.Client.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Request;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.UserControl;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Connection
{
    /// <summary>
    /// Класс, отвечающий за установление соединения с сервером по протоколу WCF, сериализацию и десериализацию запросов
    /// </summary>
    public class TalbeViaConnectionBase : IDisposableTalbeViaConnection, IServerConnectionHost
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string SessionPingTime = "SessionPingTime";
        private const string UseStreamMethods = "UseStreamMethods";
        /// <summary>
        /// Pending requests keyed by request Guid, so CloseSession can cancel every one still
        /// tracked; its SyncRoot is also the lock object for the whole instance.
        /// </summary>
        private readonly SortedList _requests;
        /// <summary>
        /// Keep-alive period in milliseconds from the SessionPingTime setting, default 180000
        /// (three minutes); used as both the due time and the period of the session timer.
        /// </summary>
        private readonly int _waitingTime;
        /// <summary>
        /// Read once per process when the type is initialised (default true); each instance copies
        /// it into streamed, so changing the setting later has no effect on running instances.
        /// </summary>
        private static readonly bool streamedTransfer = AppSettingsHelper.GetAppSettingsBool(UseStreamMethods, true);
        private readonly bool streamed = streamedTransfer;

        private ConnectionData _connectionData;
        private string _version;
        private ClientType _agent;
        private Timer _requestTimer;
        private IServerProxy _serverProxy;
        /// <summary>
        /// Serialized security token from the last successful Authenticate; GetLoginToken returns
        /// it as is, and it is null until then.
        /// </summary>
        private byte[] _token;

        public TalbeViaConnectionBase()
        {
            _requests = new SortedList();
            // The proxy gets this instance as its host and stays uninitialised until
            // InitServerObject hands it a server pool.
            _serverProxy = new ServerProxy(this);
            _waitingTime = AppSettingsHelper.GetAppSettingsInt(SessionPingTime, 180000);
        }

        #region Implementation of IDisposableTalbeViaConnection

        /// <summary>
        /// Прервать текущие запросы и закрыть сессию. Отключиться от сервера
        /// </summary>
        public virtual void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Получить данные инициализированного соединения
        /// </summary>
        public Talbevia.Client.CommonTypes.Connection.IDorvaDorExtension Server
        {
            get { return _serverProxy; }
        }

        /// <summary>
        /// Строка подключения к серверу
        /// </summary>
        public string ServerUrl { get; private set; }

        public string DiscoveryServiceUrl { get; private set; }

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        public Guid SessionID { get; private set; }

        public bool Streamed
        {
            get { return streamed; }
        }

        /// <summary>
        /// Возвращает true, если соединение с сервером установлено
        /// </summary>
        public bool IsReadyToUse { get { return _serverProxy.IsServerOpen;} }

        /// <summary>
        /// Первоначальное соединение с сервером
        /// </summary>
        /// <param name="serverData">Сервер</param>
        public void Initialize(ServerData serverData)
        {
            log.InfoFormat("Initialize: server={0}", serverData);
            InitServerObject(serverData);
        }

        /// <summary>
        /// Аутентификация пользователя на сервере
        /// </summary>
        /// <param name="data">Учетные данные полоьзователя</param>
        /// <param name="version"> </param>
        /// <param name="agent"> </param>
        public void Authenticate(AuthenticationData data, string version, ClientType agent)
        {
            SecurityTokenContainer securityTokenContainer;
            // The new session is created before the old one is closed, so CloseSession below still
            // sees the previous SessionID and cancels that session's tracked requests; with no
            // previous session it returns at once.
            Guid sessionId = CreateSession(ServerUrl, data, version, agent, out securityTokenContainer);
            _token = SecurityTokenSerializer.Serialize(securityTokenContainer.Token);

            // Passing true makes any failed request cancellation throw, which aborts the
            // re-authentication before the new session is registered.
            CloseSession(true);

            _connectionData = new ConnectionData();
            _connectionData.Server = new ServerData();
            string discoveryServiceUrl = DiscoveryServiceUrl;
            string serverObjectUrl = ServerUrl;
            // Rebuilds the address list from the URLs stored by InitServerObject, in WCF form: the
            // discovery contract first, then the server contract.
            _connectionData.Server.Adresses = new[]
                {
                    new EndpointMetadata()
                        {Endpoint = new Uri(WCFHelper.ToWcfUri(discoveryServiceUrl)), ContractTypeName = ServerData.DiscoveryContract},
                    new EndpointMetadata()
                        {Endpoint = new Uri(WCFHelper.ToWcfUri(serverObjectUrl)), ContractTypeName = ServerData.DorvaDorContract}
                };
            _connectionData.User = data;
            // Stores user, version and agent so that ExecuteRequest and TryOpenNewSession can
            // later re-authenticate with the same values, and starts the keep-alive timer for
            // sessionId.
            RegisterNewSession(_connectionData, version, sessionId, agent);
        }

        public void ChangePassword(ChangePasswordData data)
        {
            log.InfoFormat("ChangePassword: server=[{0}], login=[{1}]", ServerUrl, _connectionData.User);

            // The old password is checked locally against the stored credentials (ordinal
            // comparison) before the token service is called, so a wrong old password never
            // reaches the server. Needs a registered session, because _connectionData is null
            // before Authenticate and after ResetSessionData.
            if (!string.Equals(_connectionData.User.Password, data.OldPassword))
            {
                throw new AuthenticationException(string.Empty, log);
            }

            string wcfUri = WCFHelper.ToWcfUri(ServerUrl);
            SecurityTokenContainer securityTokenContainer = STSClient.ChangeUserPassword(_connectionData.User, wcfUri, data);
            FaultCodeUtils.CheckFaultCode(securityTokenContainer.Fault, securityTokenContainer.FaultMessage, securityTokenContainer.FaultSubCode);

            // The stored password is updated only after the fault check, so later automatic
            // re-authentication uses the new password only if the change succeeded.
            _connectionData.User.Password = data.NewPassword;
        }

        /// <summary>
        /// Создать новую сессию
        /// </summary>
        public static Guid CreateSession(string serverUri, AuthenticationData data, string version, ClientType agent)
        {
            SecurityTokenContainer securityTokenContainer;
            return CreateSession(serverUri, data, version, agent, out securityTokenContainer);
        }

        /// <summary>
        /// Создать новую сессию
        /// </summary>
        private static Guid CreateSession(string serverUri, AuthenticationData data, string version, ClientType agent, out SecurityTokenContainer securityTokenContainer)
        {
            log.InfoFormat("CreateSession: server=[{0}], login=[{1}], agent={2}", serverUri, data, agent);
            // An empty or null version becomes a null Version; otherwise it is parsed by
            // System.Version, for example "2.1.0", and a malformed string throws before any
            // network call.
            Version v = null;
            if (!string.IsNullOrEmpty(version))
            {
                v = new Version(version);
            }

            string wcfUri = WCFHelper.ToWcfUri(serverUri);
            try
            {
                if (data.IsWindowsAuthentication)
                {
                    securityTokenContainer = STSClient.GetTokenByWindowsAuth(data, wcfUri, v, null);
                }
                else
                {
                    securityTokenContainer = STSClient.GetTokenByUserNameAuth(data, wcfUri, v, null);
                }
            }
            catch (MessageSecurityException)
            {
                DiagnoseTimeDifference(wcfUri);
                throw;
            }
            // The token container carries a fault code instead of throwing, so it is checked here
            // before SessionID is read from it.
            FaultCodeUtils.CheckFaultCode(securityTokenContainer.Fault, securityTokenContainer.FaultMessage, securityTokenContainer.FaultSubCode);
            Guid sessionID = securityTokenContainer.SessionID;

            log.InfoFormat("CreateSession. Created session: {0}", sessionID);
            return sessionID;
        }

        /// <summary>
        /// Диагностировать разницу во времени в случае исключения безопасности. Возможно времени не синхронизированно
        /// </summary>
        public static void DiagnoseTimeDifference(string dorvaDorUri)
        {
            // Every exception is logged and swallowed, so a failed diagnosis never replaces the
            // security exception that CreateSession rethrows.
            try
            {
                DateTimeOffset now = DateTimeOffset.UtcNow;
                DateTimeOffset serverTime = GetServerTime(dorvaDorUri);
                DateTimeOffset local = DateTimeOffset.Now;
                log.InfoFormat("DiagnoseTimeDifference: server time {0:o}, now {1:o}, local {2:o}", serverTime, now, local);
                // Five-minute tolerance: with server time 12:00:00Z and client 12:06:00Z, the
                // absolute difference is six minutes, which is over the limit, so an error is
                // logged. DateTimeOffset subtraction compares instants, so the local-time check is
                // not affected by the time zone offset.
                var timeOffset = new TimeSpan(0, 5, 0);
                if ((now - serverTime).Duration() > timeOffset || (local - serverTime).Duration() > timeOffset)
                {
                    log.ErrorFormat(
                        "DiagnoseTimeDifference: server time {0:o}, now {1:o}, local {2:o}; разница во времени между клиентом и сервером должна быть не более 5 минут!",
                        serverTime, now, local);
                }
            }
            catch (Exception ex)
            {
                log.Error("Не удалось продиагностировать разницу во времени с сервером", ex);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private static DateTimeOffset GetServerTime(string dorvaDorUri)
        {
            // The URI passed in is treated as a discovery endpoint; the real service address is
            // resolved from it first.
            var discoveryEndpoint = new EndpointMetadata()
            {
                Endpoint = new Uri(dorvaDorUri),
                ContractTypeName = ServerData.DiscoveryContract,
            };
            string talbeViaServiceUri = DiscoverDorvaDor(discoveryEndpoint);
            // Takes a server instance from the pool for that address; disposing the holder at the
            // end of the using block releases it again.
            using (IPoolableObjectHolder<IDorvaDor> instance = ServerPool.GetServerPool(talbeViaServiceUri).GetDisposable())
            {
                return ((ICoreService)instance.Object).GetServerTime();
            }
        }

        internal static T WCFRetry<T>(Func<T> action)
        {
            // Uses the proxy's default retry count with a random pause of 20 to 40 ms between
            // attempts.
            return WCFRetry(ServerProxy.DefaultRetries, action, 20, 40);
        }

        internal static T WCFRetry<T>(int retries, Func<T> action, int minDelayMs, int maxDelayMs)
        {
            // Arguments are clamped rather than rejected: retries below 1 become one attempt, a
            // negative minimum becomes 0, and a maximum below the minimum is raised to it.
            if (retries < 1)
            {
                retries = 1;
            }
            if (minDelayMs < 0)
            {
                minDelayMs = 0;
            }
            if (maxDelayMs < minDelayMs)
            {
                maxDelayMs = minDelayMs;
            }

            EndpointNotFoundException lastException = null;
            // Only EndpointNotFoundException is retried; any other exception leaves on the first
            // attempt. With retries = 3 there are three attempts, each failure followed by a
            // random delay, and then the last failure is wrapped in a CommunicationFaultException.
            for (int i = 0; i < retries; i++)
            {
                try
                {
                    return action();
                }
                catch (EndpointNotFoundException e)
                {
                    log.Debug("WCFRetry", e);
                    lastException = e;
                    ServerProxy.RandomDelay(minDelayMs, maxDelayMs);
                }
            }
            log.ErrorFormat("WCFRetry. Превышено число повторений {0}", retries);
            throw new CommunicationFaultException(lastException, log);
        }

        /// <summary>
        /// Закрыть сессию и соединение с сервером
        /// </summary>
        public void Close()
        {
            log.InfoFormat("Close. sessionId={0}", SessionID);
            // The timer is stopped first, so ReviveSession cannot start re-authenticating while
            // the connection is being torn down.
            lock (SyncRoot)
            {
                CloseTimer();
            }

            // With no open server the session is not closed on the server and SessionID keeps its
            // value.
            if (!_serverProxy.IsServerOpen)
            {
                log.Debug("Метод Close, выход, нет соединения с сервером");
                return;
            }

            log.Debug("Метод Close, блокирование списка Requests");
            lock (SyncRoot)
            {
                // Passing false means failed request cancellations are only logged, so Close
                // always goes on to close the proxy.
                CloseSession(false);
                _serverProxy.Close();
                ServerUrl = String.Empty;
            }
            log.Debug("Метод Close, разблокирование списка Requests");
        }

        /// <summary>
        /// Подготовить запрос к принятию. После подготовки запроса,
        /// он готов к отправке на сервер
        /// </summary>
        /// <param name="requestText">Строка запроса</param>
        /// <param name="streams"></param>
        /// <returns>Объект, отслеживающий состояние запроса</returns>
        public IRequestProcessing PrepareRequest(string requestText, IEnumerable<StreamSource> streams)
        {
            // The receiver is bound to the proxy and to the SessionID current at preparation time,
            // and each prepared request gets its own Guid.
            var dataReceiver = new DataReceiver(Server, SessionID); 
            var requestGuid = Guid.NewGuid();
            return new RequestProcessing(dataReceiver, requestGuid, requestText, streams);
        }

        /// <summary>
        /// Выполнить запрос к серверу. При этом выполняется сериализация запроса и отправка его на сервер.
        /// После выполнения запроса отчет о ходе выполнения и результат запроса сообщаются через
        /// структуру данных.
        /// </summary>
        /// <param name="requestMonitor">Объект, мониторящий состояние выполнения запроса</param>
        public bool ExecuteRequest(IRequestProcessing requestMonitor)
        {
            log.Debug("Метод ExecuteRequest, блокирование списка Requests");
            lock (SyncRoot)
            {
                // Returns false rather than throwing when the proxy has no open server, so the
                // caller can tell "not sent" apart from a processing failure.
                if (!IsReadyToUse)
                {
                    log.Debug("Метод ExecuteRequest, выход, нет соединения с сервером");
                    return false;
                }

                // The finish handlers remove the request from the tracking list once it is
                // canceled or completed.
                requestMonitor.Canceled += OnFinishRequest;
                requestMonitor.Completed += OnFinishRequest;

                var requestProcessing = requestMonitor as RequestProcessing;
                if (requestProcessing == null)
                {
                    throw new ConnectionException("Параметр должен быть типа RequestProcessing!", log);
                }
                // Registered before queuing, so CloseSession can send a cancel for it even while
                // it is still running on the pool.
                AddRequest(new RequestEntry(requestProcessing.Receiver, requestProcessing));

                bool allOk = false;
                try
                {
                    // If the pool refuses the work item, the server is pinged and, when it is
                    // reachable, the session is re-created with the stored credentials, version
                    // and agent, and the request is queued once more.
                    if (!QueueRequest(requestProcessing))
                    {
                        try
                        {
                            if (((ICoreService) Server).Ping())
                            {
                                ConnectionData connectionData = GetConnectionData();
                                Authenticate(connectionData.User, _version, _agent);
                                if (!QueueRequest(requestProcessing)) return false;
                            }
                            else
                            {
                                log.WarnFormat("Метод {0}: не удалось отправить запрос на сервер: сервер недоступен.",
                                    System.Reflection.MethodInfo.GetCurrentMethod().Name);
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Метод {0}: не удалось отправить запрос на сервер: {1}",
                                System.Reflection.MethodInfo.GetCurrentMethod().Name, ex);
                            return false;
                        }

                        // Re-authentication closes the old session, which cancels tracked
                        // requests; if the receiver has reached the canceled state the request is
                        // reported as not sent.
                        if (requestProcessing.Receiver.State == RequestState.Canceled)
                        {
                            return false;
                        }
                    }
                    allOk = true;
                }
                finally
                {
                    // Any path that returns false or throws undoes the registration and the event
                    // subscriptions, so no stale entry remains in the list.
                    if (!allOk)
                    {
                        RemoveRequest(requestProcessing.Guid);
                        requestMonitor.Canceled -= OnFinishRequest;
                        requestMonitor.Completed -= OnFinishRequest;
                    }
                }

                // A successfully queued request restarts the keep-alive countdown, so the session
                // check runs only after a full idle period.
                RestartRequestTimer();
            }
            log.Debug("Метод ExecuteRequest, разблокирование списка Requests");
            return true;
        }

        /// <summary>
        /// Рестартовать таймер поддержания сессии
        /// </summary>
        public void RestartRequestTimer()
        {
            lock (SyncRoot)
            {
                if (_requestTimer != null)
                {
                    // Resets both due time and period; with the default 180000 the next
                    // ReviveSession call comes three minutes after this point.
                    _requestTimer.Change(_waitingTime, _waitingTime);
                }
                else
                {
                    // The timer exists only while a session is registered, so without a session
                    // this only logs a warning.
                    log.Warn("RestartTimer: таймер неактивен");
                }
            }
        }

        /// <summary>
        /// Методом, регистрирующим WCF-сервис и подключающимся к нему
        /// </summary>
        /// <param name="data"></param>
        private void InitServerObject(ServerData data)
        {
            string talbeViaServiceUri = DiscoverDorvaDor(data.DiscoveryEndpoint);
            string discoveryServiceUri = data.DiscoveryServiceUri;
            InitServerObject(talbeViaServiceUri, discoveryServiceUri, true);
        }

        public void InitServerObject(string serverEndpointUri, string discoveryServiceEndpointUri, bool ping)
        {
            IObjectPool<IDorvaDor> pool = ServerPool.GetServerPool(serverEndpointUri);
            if (ping)
            {
                // Pings once before the proxy is switched over; unreachable endpoints are retried
                // by WCFRetry, while a ping that returns false throws a ConnectionException at
                // once, because WCFRetry does not catch that type.
                WCFRetry(() =>
                    {
                        using (IPoolableObjectHolder<IDorvaDor> dorvaDorHolder = pool.GetDisposable())
                        {
                            if (!(((ICoreService) dorvaDorHolder.Object).Ping()))
                            {
                                throw new ConnectionException(String.Format("Сервер не отвечает [{0}]", serverEndpointUri), log);
                            }
                        }
                        // The value is ignored; WCFRetry only accepts a function with a result.
                        return 0;
                    });
            }

            // The URLs and the proxy pool are switched together under the lock, so readers never
            // see a URL without the matching pool.
            lock (SyncRoot)
            {
                DiscoveryServiceUrl = discoveryServiceEndpointUri;
                ServerUrl = serverEndpointUri;

                _serverProxy.Init(pool);
            }
        }

        public static string DiscoverDorvaDor(EndpointMetadata endpointMetadata)
        {
            log.InfoFormat("DiscoverDorvaDor: discovery url={0}", endpointMetadata.Endpoint);

            string talbeViaDiscoveryUri = ServerData.BuildDiscoveryServiceUri(endpointMetadata);

            string dorvaDorUri;
            using (var discoveryClient = new DiscoveryClient(talbeViaDiscoveryUri))
            {
                // Net.TCP is preferred unless the discovery endpoint itself is HTTP, and only
                // unsecured endpoints are searched for.
                Uri preferedTransport = TalbeViaDiscovery.NetTcp;
                if (ServerData.IsHttp(endpointMetadata.Endpoint))
                {
                    preferedTransport = TalbeViaDiscovery.Http;
                }
                // First() throws InvalidOperationException when discovery returns no matching
                // endpoint.
                EndpointMetadata addressInfo = discoveryClient.Find(new FindCriteria(typeof (IDorvaDor), preferedTransport, TalbeViaDiscovery.NotSecured)).First();
                // The address found is resolved relative to the discovery URI.
                dorvaDorUri = WCFHelper.ResolveEndpointAddress(talbeViaDiscoveryUri, addressInfo);
            }
            return dorvaDorUri;
        }

        /// <summary>
        /// Attaches to a session id that already exists instead of authenticating; the stored data
        /// has only the server, with no user, a null version and the WinForm agent.
        /// </summary>
        public void InitializeSession(ServerData server, Guid sessionID)
        {
            log.InfoFormat("InitializeSession: server={0}, sessionID={1}", server, sessionID);

            Initialize(server);

            var data = new ConnectionData();
            data.Server = server;
            RegisterNewSession(data, null, sessionID, ClientType.WinForm);

        }

        /// <summary>
        /// Forgets the session only locally: unlike CloseSession it sends no cancels and does not
        /// close the session on the server.
        /// </summary>
        public void DetachSession()
        {
            log.InfoFormat("DetachSession: {0}", SessionID);

            lock (SyncRoot)
            {
                if (SessionID == Guid.Empty)
                {
                    log.Debug("Метод DetachSession, выход, сессия уже закрыта");
                    return;
                }
                ResetSessionData();
            }
            log.Debug("Метод DetachSession, выход");
        }

        //используется для таймера восстановления сессии
        private void ReviveSession(object timerState)
        {
            // The timer state is the session id captured when the timer was created; if SessionID
            // has changed since then, this tick belongs to an older session and does nothing.
            var sessionId = (Guid)timerState;
            log.InfoFormat("ReviveSesion: sesisonId={0}", sessionId);
            
            if (!IsSpecificSessionOpen(sessionId))
            {
                log.InfoFormat("ReviveSession: Сессия неактивна");
                return;
            }

            if (!_serverProxy.IsServerOpen)
            {
                log.InfoFormat("ReviveSession: Соединение с сервером неактивно");
                return;
            }

            // A live session ends the tick. InvalidSessionException falls through to
            // re-authentication, while any other failure gives up until the next tick.
            try
            {
                if (((ICoreService)Server).PingSession(sessionId))
                {
                    return;
                }
            }
            catch (InvalidSessionException) { }
            catch (Exception ex)
            {
                log.WarnFormat("Метод ReviveSession: не удалось проверить сессию. {0}", ex);
                return;
            }

            try
            {
                // A new session is opened only if the server itself answers; otherwise the next
                // tick tries again.
                if (!((ICoreService)Server).Ping())
                {
                    log.WarnFormat("Метод ReviveSession: сервер недоступен");
                    return;
                }
                TryOpenNewSession();
            }
            catch (Exception ex)
            {
                log.WarnFormat("Метод ReviveSession: не удалось соединиться с сервером. {0}", ex);
            }
        }

        private void TryOpenNewSession()
        {
            log.InfoFormat("TryOpenNewSession: начало. sessionId={0}, login={1}, windows={2}, agent={3}",
                SessionID, _connectionData.User.Login, _connectionData.User.IsWindowsAuthentication, _agent);

            ConnectionData connectionData;
            string version;
            ClientType agent;
            // The state is checked again under the lock because the session may have been closed
            // since the timer fired.
            lock (SyncRoot)
            {
                if (!IsSessionOpen)
                {
                    log.Warn("TryOpenNewSession: попали на закрытую сессию");
                    return;
                }
                // Credentials, version and agent are copied before CloseSession, because
                // ResetSessionData sets _connectionData to null.
                connectionData = GetConnectionData();
                version = _version;
                agent = _agent;

                CloseSession(false);
                try
                {
                    // By now SessionID is empty, so the CloseSession inside Authenticate returns
                    // at once; a failure is logged and rethrown to ReviveSession, which logs it as
                    // a warning.
                    Authenticate(connectionData.User,version, agent);
                }
                catch (Exception ex)
                {
                    log.Error("Метод ReviveSession: не удалось восстановить сессию.", ex);
                    throw;
                }
            }
        }

        public bool IsSessionOpen
        {
            get
            {
                bool isOpen;
                lock (SyncRoot)
                {
                    isOpen = SessionID != Guid.Empty;
                }
                return isOpen;
            }
        }

        /// <summary>
        /// Compares with the given id under the lock, so a timer tick from a replaced session sees
        /// false.
        /// </summary>
        private bool IsSpecificSessionOpen(Guid sessionID)
        {
            bool isOpen;
            lock (SyncRoot)
            {
                isOpen = SessionID == sessionID;
            }
            return isOpen;
        }

        public void RegisterNewSession(ConnectionData data, string version, Guid session, ClientType agent)
        {
            log.InfoFormat("RegisterNewSession: login=[{0}], sessionId={1}", data.User, session);
            lock (SyncRoot)
            {
                _connectionData = data;
                _version = version;
                _agent = agent;
                // SessionID is set before CreateTimer, so the new timer carries the new id as its
                // state.
                SessionID = session;

                _requestTimer = CreateTimer();
            }
        }

        /// <summary>
        /// Закрыть существующую сессию
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "Need to rethrow")]
        private void CloseSession(bool throwError)
        {
            log.InfoFormat("CloseSession: закрытие сессии: {0}", SessionID);

            ServerResult serverResult;
            lock (SyncRoot)
            {
                // An empty SessionID means no session is open; returning here makes repeated
                // closes harmless.
                if (SessionID == Guid.Empty)
                {
                    log.Debug("Метод CloseSession, выход, сессия уже закрыта");
                    return;
                }

                log.Debug("Метод CloseSession, блокирование списка Requests");
                RequestEntry request;

                // Для каждого запроса отправить на сервер сообщение об отмене запроса
                foreach (object x in _requests.Values)
                {
                    if (x == null) continue;
                    request = (RequestEntry)x;

                    serverResult = ((IDorvaDor)Server).CancelRequest(request.DataReceiver.ID, SessionID);

                    if (serverResult != ServerResult.NoError)
                    {
                        if (throwError)
                        {
                            throw new ConnectionException("Не удалось отменить запрос на сервере: " + serverResult, log);
                        }
                        log.Warn("Не удалось отменить запрос на сервере: " + serverResult);
                    }
                }
                _requests.Clear();

                try
                {
                    if (!((ICoreService)Server).CloseSession(SessionID))
                    {
                        log.Info("Не удалось закрыть сессию на сервере. Возможно уже была закрыта");
                    }
                }
                finally
                {
                    // The timer is disposed even if the server close call throws; the local
                    // session data is reset only when that call returns.
                    CloseTimer();
                }
                ResetSessionData();
            }
            log.Debug("Метод CloseSession, разблокирование списка Requests");
        }

        private void ResetSessionData()
        {
            // Monitor locks are re-entrant, so this also works when it is called from CloseSession
            // or DetachSession, which already hold the lock.
            lock (SyncRoot)
            {
                SessionID = Guid.Empty;
                _requests.Clear();
                _connectionData = null;
                CloseTimer();
            }
        }

        /// <summary>
        /// Инициализировать и запустить таймер Request
        /// </summary>
        protected virtual Timer CreateTimer()
        {
            // The first tick comes after one full waiting period and then repeats at the same
            // interval, each time passing the session id current at creation.
            return new Timer(ReviveSession, SessionID, _waitingTime, _waitingTime);
        }

        /// <summary>
        /// Закрыть таймер Request
        /// </summary>
        private void CloseTimer()
        {
            // Not locked itself; every caller holds SyncRoot. Setting the field to null makes a
            // second call do nothing.
            if (_requestTimer != null)
            {
                log.Debug("Метод CloseTimer, остановка таймера");
                _requestTimer.Dispose();
                _requestTimer = null;
            }
        }

        /// <summary>
        /// Поставить запрос в очередь на выполнение в ThreadPool
        /// </summary>
        private bool QueueRequest(RequestProcessing requestProcessing)
        {
            log.DebugFormat("Метод QueueRequest. requestProcessing.Guid = {0}", requestProcessing.Guid);
            // The request runs on a pool thread; the result only shows whether it was queued.
            return ThreadPool.QueueUserWorkItem(ProcessRequest, requestProcessing);
        }

        private void ProcessRequest(object state)
        {
            var requestProcessing = state as RequestProcessing;
            if (requestProcessing == null)
            {
                log.Warn("Переданный объект не является объектом мониторинга запроса!");
                return;
            }
            DataReceiver dataReceiver = requestProcessing.Receiver;
            try
            {
                ProcessRequestResult processRequestResult;
                // Requests with attached streams go through the streamed contract; plain requests
                // send only the text.
                if (requestProcessing.HasStreams)
                {
                    processRequestResult = ProcessMultiStreamRequest(requestProcessing);
                }
                else
                {
                    processRequestResult = Server.ProcessRequestAdv(requestProcessing.RequestText, SessionID, requestProcessing.Guid);
                }
                // The receiver is notified in a fixed order: accepted, then the response if there
                // is one, then completed. Any exception along the way is reported through Canceled
                // instead of being thrown from a pool thread.
                dataReceiver.RequestAccepted(requestProcessing.Guid, 0);
                if (processRequestResult != null)
                {
                    dataReceiver.ProcessRequestResponse(processRequestResult);
                }
                dataReceiver.Completed(0);
            }
            catch (Exception ex)
            {
                // по основной методике ошибки выполнения запроса отправлять через события
                log.ErrorFormat("ProcessRequest: {0}", ex);
                dataReceiver.Canceled(0, ex);
            }
        }

        private ProcessRequestResult ProcessMultiStreamRequest(RequestProcessing requestProcessing)
        {
            var request = new ProcessRequestStreamed
                {
                    RequestID = requestProcessing.Guid,
                    SessionID = SessionID,
                    XmlLength = -1,
                };

            // The request text is UTF-8 encoded and combined with the attached streams into one
            // output stream; XmlLength records the byte count of the text, for example 12 bytes
            // for "<r>abc</r>  ".
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(requestProcessing.RequestText);
            var multiStreamProvider = new MultiStreamProvider(bytes, requestProcessing.Streams);
            
            ProcessRequestResultStreamed result;
            using (var outputStream = new MultiStreamOutput(multiStreamProvider))
            {
                request.XmlLength = bytes.Length;
                request.RequestXmlStream = outputStream;
                result = ((IDorvaDor)Server).ProcesMultiStreamedRequest(request);
                // Position after the call shows how many bytes were written to the combined
                // stream.
                log.InfoFormat("ProcessMultiStreamRequest: size {0}", outputStream.Position);
            }
            
            var ret = new ProcessRequestResult
                {
                    Counts = result.Counts,
                    LightData = result.LightData,
                    State = result.State,
                };

            // The data stream is read through a buffer of MemoryLimitSize, and ToArray reads all
            // data sets before the streams are disposed.
            using (var buffStream = new BufferedStream(result.AllDataStream, ServerProxy.MemoryLimitSize))
            using (var dataStream = new DataStreamReader(buffStream))
            {
                ret.AllData = dataStream.ReadDataSets().ToArray();
            }
            return ret;
        }

        private void AddRequest(RequestEntry request)
        {
            log.Debug("Метод AddRequest, блокирование списка Requests");

            lock (SyncRoot)
            {
                // A Guid that is already tracked is ignored, so registering the same request twice
                // keeps the first entry.
                if (!_requests.ContainsKey(request.RequestProcessing.Guid))
                {
                    _requests.Add(request.RequestProcessing.Guid, request);
                }
            }

            log.Debug("Метод AddRequest, разблокирование списка Requests");
        }

        private void OnFinishRequest(IRequestProcessing sender)
        {
            RemoveRequest(sender.Guid);
        }

        private void RemoveRequest(Guid requestGuid)
        {
            log.Debug("Метод RemoveRequest, блокирование списка Requests");

            lock (SyncRoot)
            {
                _requests.Remove(requestGuid);
            }

            log.Debug("Метод RemoveRequest, разблокирование списка Requests");
        }

        public byte[] GetLoginToken()
        {
            return _token;
        }

        #region Implementation of IDorvaDorHost
        /// <summary>Копия данных о подключении</summary>
        public ConnectionData GetConnectionData()
        {
            // Never returns null: with no registered session a placeholder is built with an empty
            // address list and a blank user. Otherwise a clone is returned, so callers cannot
            // change the stored state.
            if (_connectionData == null)
            {
                var emptyData = new ConnectionData();
                emptyData.Server = new ServerData();
                emptyData.Server.Adresses = new EndpointMetadata[0];
                emptyData.User = new AuthenticationData();
                return emptyData;
            }
            return _connectionData.Clone();
        }
        #endregion Implementation of IDorvaDorHost

        #endregion

        /// <summary>
        /// Every lock in the class uses this object; since Monitor is re-entrant, locked methods
        /// can call each other.
        /// </summary>
        private object SyncRoot { get { return _requests.SyncRoot; } }

        /// <summary>
        /// Turns a Begin/End asynchronous pair into a blocking call. If Begin completes
        /// synchronously, the callback does nothing and End is called directly; otherwise the
        /// callback calls End, stores its result or exception, and releases the wait.
        /// </summary>
        public static T CallSync<T>(IDorvaDor actualServer, 
            Func<IDorvaDor, AsyncCallback, Object, IAsyncResult> begin,
            Func<IDorvaDor, IAsyncResult, T> end)
        {
            using (var evt = new ManualResetEventSlim(false))
            {
                var result = default(T);
                Exception fault = null;

                AsyncCallback cb = asyncResult =>
                    {
                        // когда в debug нажимаешь "resume" при заходе в breakpoint, то CompletedSynchronously = true!
                        if (asyncResult.CompletedSynchronously)
                        {
                            log.Debug("CallSync. Completed sync. Callback skipped.");
                            return;
                        }

                        log.Debug("CallSync. Callback enter");
                        try
                        {
                            result = end(actualServer, asyncResult);
                        }
                        catch (Exception ex)
                        {
                            log.Error("CallSync. Fault in end", ex);
                            fault = ex;
                        }
                        log.Debug("CallSync. Callback left");
                        evt.Set();
                    };

                IAsyncResult iar = begin(actualServer, cb, null);

                if (iar.CompletedSynchronously)
                {
                    log.Debug("CallSync. Sync complete.");
                    return end(actualServer, iar);
                }

                // Waits with no timeout until the callback signals.
                evt.Wait();

                if (fault != null)
                {
                    log.ErrorFormat("CallSync. Rethrow fault: {0}", fault.Message);
                    // Rethrowing the stored exception object resets its stack trace to this point;
                    // the message is logged first.
                    throw fault;
                }
                return result; 
            }
        }
    }
}
