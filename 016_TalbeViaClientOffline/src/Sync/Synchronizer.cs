/*
 * Runs a background loop that, on each pass, checks the background server connection and then
 * gives every request in the Pending, Waiting or WaitingForFiles state to a processor chosen by
 * its subtype, writing the new state back to local storage. A pass repeats after ProcessPeriod, or
 * sooner when ProcessRequests, SyncObject or disposal signals an event. Callers call Init to log
 * in and then Start. WaitForInitialLoad blocks until the first pass ends. Results are published
 * through OnRequestCompleted, which the scheduler subscribes to, and StartDispose and Dispose stop
 * the loop, the scheduler and the request monitor.
 */
using System;
using System.Reflection;
using System.Threading;
using log4net;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Sync.Request;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.Client.Offline.Sync
{
    /// <summary>
    /// Отправляет запросы локального хранилища серверу асинхронного доступа в фоновом потоке:
    /// новые выполняет, ждущие проверяет, о выполненных сообщает событием OnRequestCompleted
    /// (на него подписан планировщик), о потере связи - событием OnConnectionFailure. Зависшие
    /// запросы отменяет и выполненные удаляет запущенный им RequestMonitor.
    /// </summary>
    public class Synchronizer : ISynchronizer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is both the longest idle wait between passes and the time Dispose waits for the
        /// thread to finish.
        /// </summary>
        private static readonly TimeSpan ProcessPeriod = TimeSpan.FromSeconds(30);

        private readonly IAASConnection _connection;
        private readonly ILocalDataStorage _localStorage;
        private readonly IDataLayerEventSink _eventSink;
        private readonly IScheduler _scheduler;
        private readonly ISyncPolicy _syncPolicy;
        private readonly IRepositoryManager _repository;
        /// <summary>
        /// As an AutoResetEvent, several Set calls made while a pass runs wake the loop only once.
        /// </summary>
        private readonly AutoResetEvent _processEvent = new AutoResetEvent(false);
        /// <summary>
        /// It is set after every pass, whether the pass succeeded or threw, and it is never reset.
        /// </summary>
        private readonly ManualResetEvent _initialLoadEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _disposingEvent = new ManualResetEvent(false);
        /// <summary>
        /// It is volatile because the background thread polls it while other threads set it.
        /// </summary>
        private volatile bool _disposing;
        private Thread _thread;
        private RequestMonitor _requestMonitor;

        public Synchronizer(IAASConnection connection, ILocalDataStorage localStorage, IDataLayerEventSink eventSink,
            IScheduler scheduler, ISyncPolicy syncPolicy, IRepositoryManager repository)
        {
            _connection = connection;
            _localStorage = localStorage;
            _eventSink = eventSink;
            _scheduler = scheduler;
            _syncPolicy = syncPolicy;
            _repository = repository;
            // The scheduler is subscribed here, so it receives completions from the first pass on.
            OnRequestCompleted += _scheduler.OnRequestCompleted;
        }

        public ISyncPolicy SyncPolicy
        {
            get { return _syncPolicy; }
        }

        public ILocalDataManager LocalDataManager { get; set; }

        public event EventHandler<ConnectionFailureArgs> OnConnectionFailure;

        public event EventHandler<SyncMethodResult> OnRequestCompleted;

        public void Init(string dorvaDorUri, byte[] token)
        {
            // The URL is assigned before Login so that the login goes to that address.
            _connection.DorvaDorUrl = dorvaDorUri;
            _connection.Login(token);
        }

        public void Start()
        {
            _scheduler.Start();
            _requestMonitor = new RequestMonitor(_localStorage, this);
            // As a background thread, it does not keep the process alive at exit.
            _thread = new Thread(Run) { IsBackground = true, Name = "Synchronizer" };
            _thread.Start();
        }

        public void WaitForInitialLoad()
        {
            // There is no timeout: this returns once the first pass has ended or disposal has
            // begun.
            WaitHandle.WaitAny(new WaitHandle[] { _initialLoadEvent, _disposingEvent });
        }

        /// <summary>
        /// Будит фоновый поток, чтобы он забрал новые запросы.
        /// </summary>
        public void ProcessRequests()
        {
            _processEvent.Set();
        }

        public void SyncObject(string entityName, CompoundKey key, string memberName)
        {
            SyncActions action;
            switch (entityName)
            {
                case "INSTRUCTION":
                    // Only the exact names "INSTRUCTION" and "DOCUMENT" get their own actions; any
                    // other entity name, including a differently cased one, is synced as a simple
                    // object.
                    action = SyncActions.Instruction;
                    break;
                case "DOCUMENT":
                    action = SyncActions.Document;
                    break;
                default:
                    action = SyncActions.SimpleObject;
                    break;
            }
            // The item is stamped with local time (DateTime.Now), not UTC.
            _localStorage.SetItem(TranslateKey(entityName, key, memberName), action, DateTime.Now);
            _processEvent.Set();
        }

        public void RemoveSync(string entityName, CompoundKey key, string memberName)
        {
            // Unlike SyncObject, this does not wake the loop, because there is nothing new to
            // send.
            _localStorage.RemoveItem(TranslateKey(entityName, key, memberName));
        }

        /// <summary>
        /// Отменяет запрос, еще не выполненный сервером.
        /// </summary>
        public bool CancelRequest(Guid id, RequestCancelReason reason)
        {
            log.InfoFormat("CancelRequest {0}, reason {1}", id, reason);
            // Only requests still in one of these three states can move to Canceled; the result
            // reported by storage is passed back to the caller.
            return _localStorage.ChangeRequestState(id,
                new[] { LocalRequestState.Pending, LocalRequestState.Waiting, LocalRequestState.WaitingForFiles },
                LocalRequestState.Canceled);
        }

        private ScheduleKey TranslateKey(string entityName, CompoundKey key, string memberName)
        {
            return _localStorage.TranslateKey(new ScheduleKeyInfo { EntityName = entityName, Key = key, AttributeName = memberName });
        }

        private void Run()
        {
            while (!_disposing)
            {
                try
                {
                    // Catching every exception keeps the thread alive: a failed pass is logged,
                    // and the next pass runs after the usual wait.
                    ProcessPass();
                }
                catch (Exception ex)
                {
                    log.Error("Run. Ошибка обработки запросов", ex);
                }
                _initialLoadEvent.Set();
                WaitHandle.WaitAny(new WaitHandle[] { _disposingEvent, _processEvent }, ProcessPeriod);
            }
        }

        private void ProcessPass()
        {
            // When the check fails, the pass ends without touching requests, even if the handler
            // supplied a token and a new login was made; requests wait for the next pass.
            ConnectionCheckResult check = _connection.CheckBackgroundConnection(true);
            if (check != ConnectionCheckResult.Ok)
            {
                var handler = OnConnectionFailure;
                var args = new ConnectionFailureArgs { FailureReason = check };
                if (handler != null)
                    handler(this, args);
                // Обработчик может дать адрес сервера (он действует со следующего входа) и токен
                // восстановленной сессии: с ним сразу выполняется вход.
                if (args.Handled && args.ServerAddress != null)
                    _connection.ServerUrl = args.ServerAddress.ToString();
                if (args.Handled && args.Token != null)
                    _connection.Login(args.Token);
                return;
            }
            // The requests are read once per pass; anything queued afterwards waits for a later
            // pass.
            RequestData[] requests = _localStorage.GetRequests(
                new[] { LocalRequestState.Pending, LocalRequestState.Waiting, LocalRequestState.WaitingForFiles }, 0, int.MaxValue, true);
            foreach (RequestData request in requests)
            {
                // Disposal is checked between requests, so a request already being processed still
                // finishes, but the rest are left for later.
                if (_disposing)
                    return;
                ProcessRequest(request);
            }
        }

        private void ProcessRequest(RequestData request)
        {
            IRequestProcessor processor = GetProcessor(request.SubType);
            SyncMethodResult result;
            ExecuteStatus status;
            try
            {
                // A Pending request is sent for the first time; Waiting and WaitingForFiles
                // requests are polled with Check.
                status = request.State == LocalRequestState.Pending
                    ? processor.Execute(request, _connection.BackgroundConnection, out result)
                    : processor.Check(request, _connection.BackgroundConnection, out result);
            }
            catch (Exceptions.CheckRequestErrorException ex)
            {
                // Only this exception type cancels the request and reports it with Error set; any
                // other exception escapes to Run, leaves the request's state unchanged so the next
                // pass retries it, and skips the remaining requests of this pass.
                _localStorage.SetRequestState(request.ID, LocalRequestState.Canceled);
                RaiseCompleted(new SyncMethodResult { Request = request, Error = ex, Source = request.Source });
                return;
            }
            switch (status)
            {
                case ExecuteStatus.Waiting:
                    _localStorage.SetRequestState(request.ID, LocalRequestState.Waiting);
                    break;
                case ExecuteStatus.WaitingForFiles:
                    _localStorage.SetRequestState(request.ID, LocalRequestState.WaitingForFiles);
                    break;
                // Every status other than the two waiting ones counts as done; the request is
                // marked Completed even when no result is returned, and then no event is raised.
                default:
                    _localStorage.SetRequestState(request.ID, LocalRequestState.Completed);
                    if (result != null)
                        RaiseCompleted(result);
                    break;
            }
        }

        private void RaiseCompleted(SyncMethodResult result)
        {
            // Copying the delegate to a local variable prevents an unsubscribe between the null
            // check and the call from causing a NullReferenceException.
            var handler = OnRequestCompleted;
            if (handler != null)
                handler(this, result);
        }

        private IRequestProcessor GetProcessor(RequestSubType subType)
        {
            // A new processor is built for every request with the current session ID, so a
            // re-login takes effect from the next request onwards.
            Guid sessionId = _connection.SessionID;
            switch (subType)
            {
                case RequestSubType.Repository:
                    // The OnRequestCompleted delegate is passed by value, so the processor keeps
                    // the subscriber list as it was at this moment.
                    return new RepositoryProcessor(sessionId, _localStorage, OnRequestCompleted, _eventSink, LocalDataManager, this);
                case RequestSubType.UploadFile:
                    return new UploadProcessor(sessionId, _localStorage, OnRequestCompleted, _eventSink, LocalDataManager, this);
                case RequestSubType.DownloadFile:
                    return new DownloadProcessor(sessionId, _localStorage, OnRequestCompleted, _eventSink, LocalDataManager, this, _syncPolicy, _repository);
                case RequestSubType.GetObjects:
                    return new GetObjectsProcessor(sessionId, _localStorage, OnRequestCompleted, _eventSink, LocalDataManager, this);
                case RequestSubType.GetList:
                    return new GetListProcessor(sessionId, _localStorage, OnRequestCompleted, _eventSink, LocalDataManager, this);
                default:
                    // Any subtype not listed above, including Serialized, is handled as a
                    // serialized request.
                    return new SerializedProcessor(sessionId, _localStorage, OnRequestCompleted, _eventSink, LocalDataManager, this);
            }
        }

        #region IDisposableEx Members

        public void StartDispose()
        {
            _disposing = true;
            // The manual-reset event wakes the loop's wait and any WaitForInitialLoad callers, and
            // stays set.
            _disposingEvent.Set();
            _scheduler.StartDispose();
            if (_requestMonitor != null)
                _requestMonitor.Dispose();
        }

        public bool IsDisposing
        {
            get { return _disposing; }
        }

        public WaitHandle DisposingHandle
        {
            get { return _disposingEvent; }
        }

        public void Dispose()
        {
            // Once _disposing is set, a second call returns at once.
            if (_disposing)
                return;
            StartDispose();
            if (_thread != null)
                _thread.Join(ProcessPeriod);
            _scheduler.Dispose();
        }

        #endregion
    }
}
