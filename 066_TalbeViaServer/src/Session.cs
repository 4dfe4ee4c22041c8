/*
 * Represents one client connection on the server: it tracks when the client last acted, decides
 * from that whether the session is still valid, and keeps a table of the client's in-flight XML
 * requests keyed by a process-wide counter. ExecuteRequest registers a Request, wires its cancel
 * and completion events to OnFinishRequest so the request removes itself, and hands it to the
 * processor queue, while synchronous business requests go straight to the business request
 * manager. User data sits in a refresh cache that reloads from the user data provider and
 * reapplies the session fields and overwrites. Two locks guard the state, and where both are held
 * _stateLockObj is taken before _timeLockObj. A nested ClosedSession reports itself closed and
 * invalid and refuses request execution.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.Interfaces;
using log4net;
using TalbeVia.Server.Processing;
using TalbeVia.Server.DataLayer;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.PrivateConfiguration;

namespace TalbeVia.Server
{
    /// <summary>
    /// Объект описывает сессию как подключение клиента.
    /// В контектсе обрабатывются все запросы клиента. <br/>
    /// В рамках сессии реализована работа с запросами:
    /// добавление запроса, отмена запроса клиентом.
    /// </summary>
    internal sealed class Session : ISession

    {
        /// <summary>
        /// Guards the request table and the _closing transitions; where both locks are needed it is
        /// taken before _timeLockObj.
        /// </summary>
        private readonly object _stateLockObj = new object();
        /// <summary>
        /// Guards _lastAccessTime, _lastSavedStamp and _deleteTime.
        /// </summary>
        private readonly object _timeLockObj = new object();

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly DateTime? _endDeputyDate;
        private UserDataCache _userData;
        /// <summary>
        /// Starts at construction time, so a new session is valid for a full _sessionLifeTime
        /// before any request arrives.
        /// </summary>
        private DateTime _lastAccessTime = DateTime.Now;
        /// <summary>
        /// Set a day back so that the first ShouldSaveTimestamp call after construction finds
        /// _lastAccessTime later and reports true.
        /// </summary>
        private DateTime _lastSavedStamp = DateTime.Now.AddDays(-1);
        /// <summary>
        /// A hundred years ahead keeps an open session far from deletion until Close moves this to
        /// _keepDeletedTime from the moment of closing.
        /// </summary>
        private DateTime _deleteTime = DateTime.Now.AddYears(100);
        private readonly IProcessorManager _requestQueue;
        private readonly IBusinessRequestManager _businessRequestManager;
        private readonly IDataManagerEx _dataManager;
        private readonly IUserDataProvider _userDataProvider;
        /// <summary>
        /// Maps request ID to Request; the list is non-generic, so keys are boxed longs and lookups
        /// with a long match them.
        /// </summary>
        private readonly SortedList _requests;
        private readonly Guid _guid;
        private readonly long _databaseID;
        /// <summary>
        /// Static, so request IDs are unique across all sessions in the process; because
        /// Interlocked.Increment returns the new value, the first ID handed out is 1.
        /// </summary>
        private static long _nextRequestID = 0;

        /// <summary>
        /// Read once per process from the application settings, falling back to the configured
        /// default.
        /// </summary>
        private static TimeSpan _sessionLifeTime = AppSettingsHelper.GetAppSettingsTimeSpan("SessionLifeTime",
                                                          Constants.Configuration.DefaultSessionLifeTime);

        /// <summary>
        /// How long after Close the session's DeleteTime lies.
        /// </summary>
        private static TimeSpan _keepDeletedTime = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Refresh period passed to UserDataCache as its base lifetime.
        /// </summary>
        private static TimeSpan _userDataRefresh = LocalCacheItem.MinimalCachedItemLiveTime;
        /// <summary>
        /// volatile so the checks made outside the lock see a Close from another thread; writers
        /// still change it under _stateLockObj.
        /// </summary>
        private volatile bool _closing;

        private UserOverwrites _userOverwrites;

        public Guid ID
        {
            get
            {
                log.Debug("Свойство ID, get");
                return _guid;
            }
        }

        public DateTime? EndDeputyDate
        {
            get
            {
                log.Debug("Свойство EndDeputyDate, get");
                return _endDeputyDate;
            }
        }

        public IUserData UserData
        {

            get
            {
                log.Debug("Свойство IUserData, get");
                // The value comes from UserDataCache, whose Create override obtains a fresh copy
                // through LoadUserData.
                return _userData.Get();
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                log.Debug("Свойство LastAccessTime, get");
                // Read under _timeLockObj so the 64-bit value is read consistently with the
                // writers in UpdateAccessTime and RestoreAccessTime.
                lock (_timeLockObj)
                {
                    return _lastAccessTime;
                }
            }
        }

        public long DatabaseID
        {
            get { return _databaseID; }
        }

        public Session(IUserData userData, IObjectContainer container, long databaseID, Guid sessionGuid, 
            Version clientVersion, UserOverwrites userOverwrites)
        {
            // A null argument falls back to the shared UserOverwrites.Instance, which both
            // SetupUserData calls then use.
            _userOverwrites = userOverwrites ?? UserOverwrites.Instance;
            log.Debug("Конструктор, вход");
            _requestQueue = container.ProcessorManager;
            _dataManager = container.DataManager;
            // Mutates the passed userData: databaseID becomes its SessionID and the overwrites are
            // applied before the object is cached.
            SetupUserData(_userOverwrites, userData, databaseID, clientVersion, userData.PhysiсalUserID);
            _userDataProvider = container.UserDataProvider;

            // Runs after SetupUserData so the cached item already carries the session fields;
            // _userDataProvider is also set by now for later reloads.
            _userData = new UserDataCache(userData, this);
            _businessRequestManager = container.BusinessRequestManager;
            _databaseID = databaseID;

            _guid = sessionGuid;
            _requests = new SortedList();
            log.Debug("Конструктор, выход");

        }

        public DateTime DeleteTime
        {
            get
            {
                lock (_timeLockObj)
                {
                    return _deleteTime;
                }
            }
            private set
            {
                lock (_timeLockObj)
                {
                    _deleteTime = value;
                }
            }
        }

        public DateTime? StartDeputyTime
        {
            // This class returns null for both deputy times.
            get { return null; }
        }

        public DateTime? EndDeputyTime
        {
            get { return null; }
        }

        /// <summary>
        /// Closed means invalid (closing or timed out) and with no requests left, so an expired
        /// session with two pending requests still reports false until both finish or are
        /// cancelled.
        /// </summary>
        public bool IsClosed()
        {
            log.Debug("Свойство Closed, get, вход");

            if (!IsValid())
            {
                log.Debug("Свойство Closed, get, блокирование RequestsLock на чтение");
                int requestCount = 0;
                lock (_stateLockObj)
                {

                    if (_requests != null)
                    {
                        requestCount = _requests.Count;
                    }
                    else
                    {
                        log.Warn("Свойство Closed, get, Списка объектов не существует ");
                    }

                    log.DebugFormat("Свойство Closed, get, кол-во объектов с описанием запросов: {0}",
                                    requestCount);
                }
                log.Debug("Свойство Closed, get, разблокирование RequestsLock на чтение");

                if (requestCount == 0)
                {
                    log.Debug("Свойство Closed, get, выход");
                    return true;
                }
            }

            log.Debug("Свойство Closed, get, выход");
            return false;
        }

        /// <summary>
        /// Valid while the time since last access does not exceed _sessionLifeTime; with a lifetime
        /// of 20 minutes, an access 19 minutes ago is valid and one 21 minutes ago is not, and
        /// exactly 20 still counts as valid.
        /// </summary>
        public bool IsValid()
        {
            log.Debug("Свойство Valid, get");

            // Closing takes precedence over freshness, so a session closed a moment after activity
            // is invalid at once.
            if (_closing)
                return false;

            TimeSpan timeOut;

            lock (_stateLockObj)
            {
                timeOut = DateTime.Now.Subtract(LastAccessTime);
                log.DebugFormat("Свойство Valid, Время жизни сессии #{0}: {1}", _guid, timeOut);
                return timeOut <= _sessionLifeTime;
            }
        }

        public void UpdateAccessTime()
        {
            if (_closing)
                return;

            lock (_stateLockObj)
            {
                // Checked again inside the lock so an update racing with Close cannot refresh the
                // time after _closing has been set.
                if (_closing)
                    return;

                lock (_timeLockObj)
                {
                    _lastAccessTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Reports whether there was access since the last save and, if so, moves the saved mark to
        /// nextSaveTime so that access is not reported twice; with access at 10:05 and the mark at
        /// 10:00 it returns true, and a second call with no new access returns false.
        /// </summary>
        public bool ShouldSaveTimestamp(DateTime nextSaveTime)
        {
            lock(_timeLockObj)
            {
                if (_lastAccessTime > _lastSavedStamp)
                {
                    _lastSavedStamp = nextSaveTime;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reopens the session: clears _closing, pushes DeleteTime a year ahead and moves the
        /// access time only forward, so restoring an older time leaves the current one in place.
        /// </summary>
        public void RestoreAccessTime(DateTime accessTime)
        {
            lock (_stateLockObj)
            {
                _closing = false;

                lock (_timeLockObj)
                {
                    // The setter locks _timeLockObj again, which Monitor allows because this
                    // thread already holds it.
                    DeleteTime = DateTime.Now.AddYears(1);
                    if (accessTime > _lastAccessTime)
                    {
                        _lastAccessTime = accessTime;
                        // Matching the saved mark to the restored time keeps ShouldSaveTimestamp
                        // from reporting that same time as new access.
                        _lastSavedStamp = accessTime;
                    }
                }
            }
        }

        /// <summary>
        /// With checkValidity false every request is cancelled; with true only those whose Valid is
        /// false.
        /// </summary>
        public void ClearRequests(bool checkValidity)
        {
            log.Debug("Метод ClearRequests, блокирование RequestsLock на чтение");

            lock (_stateLockObj)
            {
                if (_requests != null)
                {
                    try
                    {

                        // An exception from any request ends the loop and is only logged, not
                        // rethrown to the caller.
                        foreach (Request request in _requests.Values)
                        {
                            if (!checkValidity || !request.Valid)
                            {
                                request.Cancel();
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Произошла ошибка при очищении запросов:", e);
                    }
                }
                else
                {
                    log.Warn("Метод ClearRequests, Списка объектов Requests не существует");
                }
            }
            log.Debug("Метод ClearRequests, разблокирование RequestsLock на чтение");
        }


        /// <summary>
        /// Sets _closing first so IsValid and UpdateAccessTime see it, then cancels every request
        /// and schedules deletion _keepDeletedTime from now.
        /// </summary>
        public void Close()
        {
            log.Debug("Метод Close, вход");

            // Repeat calls return here without taking the lock.
            if (_closing)
                return;

            lock (_stateLockObj)
            {
                _closing = true;

                log.Debug("Метод Close, блокирование RequestsLock на чтение");

                ClearRequests(false);

                DeleteTime = DateTime.Now.Add(_keepDeletedTime);

                log.Debug("Метод Close, выход");
            }
        }

        /// <summary>
        /// Fetches the user again by the previous copy's ID, clones it and reapplies the session
        /// fields from the previous copy; a missing user becomes AccessDeniedException.
        /// </summary>
        private IUserData LoadUserData(IUserData previous)
        {
            log.DebugFormat("RefreshUserData. Refreshing. UserID={0}", previous.ID);

            var userData = _userDataProvider.GetUser(previous.ID);
            if (userData == null)
                throw new TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException("UserData is not valid", log);

            userData = userData.Clone();
            // previous.SessionID holds the databaseID set at construction, so it passes through as
            // the databaseId argument.
            SetupUserData(_userOverwrites, userData, previous.SessionID, previous.ClientVersion, previous.PhysiсalUserID);

            return userData;
        }

        /// <summary>
        /// Returns null rather than throwing when the session has expired; otherwise registers the
        /// request, dispatches it to the processor queue and returns it.
        /// </summary>
        public IServerRequest ExecuteRequest(XmlReader requestXml, bool fullResponce, Guid requestGuid, 
            IRequestContext context)
        {

            log.Debug("Метод ExecuteRequest, вход");

            // если сессия протухла, вернуть null
            if (!IsValid())
            {
                log.Debug("Метод ExecuteRequest, выход");
                log.Error(String.Concat("Время жизни сессии '", ID.ToString(""), "' истекло!"));
                return null;
            }

            //обновить время последней активности в сессии (запрос)
            UpdateAccessTime();

            long nextID = GenerateRequestID();

            var request = new Request(nextID, requestXml, this);

            // Subscribed before the request enters the table, so a cancel or completion raised
            // later removes the entry through OnFinishRequest.
            request.RequestCanceled += OnCancelRequest;
            request.RequestCompleted += OnFinishRequest;

            log.Debug("Метод ExecuteRequest, блокирование RequestsLock на запись");
            try
            {
                lock (_stateLockObj)
                {
                    // SortedList.Add throws on a duplicate key, which the catch below turns into a
                    // cancelled request and a ServerException.
                    _requests.Add(request.ID, request);
                }
            }
            catch (Exception e)
            {
                log.Error("При добавлении нового запроса возникло исключение: ", e);
                request.Canceled(request.ID);

                log.Debug("Метод ExecuteRequest кидаем исключение");
                throw new TalbeVia.Common.Interfaces.Exceptions.ServerException(
                    "Не удалось добавить запрос к списку объектов с описанием запросов",
                    log);
            }

            log.Debug("Метод ExecuteRequest, разблокирование RequestsLock на запись");

            // Reading UserData here goes through the cache and may reload the user.
            var info = new RequestInfo(request, request.ID, requestXml, UserData, context);

            if (_requestQueue == null)
            {
                log.Error("Нет соединения с бизнес логикой! Отмена запроса.");
                request.Canceled(request.ID);

                log.Debug("Метод ExecuteRequest кидаем исключение");
                throw new TalbeVia.Common.Interfaces.Exceptions.ServerException("Очередь запросов не создана", log);
            }
            try
            {
                _requestQueue.Execute(info);
            }
            catch (LoggedException e)
            {
                request.Canceled(request.ID);
                log.ErrorFormat("ExecuteRequest ({0}). Ошибка при посылке запроса на обработку! Отмена запроса.",
                                DorvaDor.BuildVersion);
                log.Debug("Метод ExecuteRequest прокидываем исключение блокировки дальше", e);
                throw;
            }
            catch (Exception e)
            {
                request.Canceled(request.ID);
                log.ErrorFormat("ExecuteRequest ({0}). Ошибка при посылке запроса на обработку! Отмена запроса.",
                                DorvaDor.BuildVersion);
                log.Debug("Метод ExecuteRequest кидаем исключение", e);
                throw new TalbeVia.Common.Interfaces.Exceptions.ServerException("Ошибка в очереди запросов", e, log);
            }
            log.Debug("Метод ExecuteRequest, выход");
            return request;
        }

        /// <summary>
        /// Returns null both for an expired session and for an unknown ID, since the non-generic
        /// SortedList indexer yields null for a missing key.
        /// </summary>
        public IServerRequest GetRequestByID(long requestID)
        {
            log.Debug("Метод GetRequestByID, вход");

            // если сессия протухла, вернуть null
            if (!IsValid())
            {
                return null;
            }

            //обновить время последней активности в сессии (запрос)
            UpdateAccessTime();

            log.Debug("Метод ExecuteRequest, блокирование RequestsLock на чтение");
            Object request = null;
            try
            {
                lock (_stateLockObj)
                {
                    request = _requests[requestID];
                }
            }
            catch (Exception e)
            {
                log.Error("При извлечении требуемого запроса возникло исключение : ", e);
            }
            log.Debug("Метод ExecuteRequest, разблокирование RequestsLock на чтение");
            if (request == null)
            {
                return null;
            }

            log.Debug("Метод GetRequestByID, выход");
            return (Request)request;
        }

        /// <summary>
        /// Synchronous path: because UpdateAccessTime runs before the validity check, that check
        /// fails here only when the session is closing, and the call then throws
        /// InvalidSessionException instead of returning null.
        /// </summary>
        public Object ExecuteRequest(Processing.IRequest request)
        {
            log.Debug("Метод ExecuteRequest, вход");

            //обновить время последней активности в сессии (запрос)
            UpdateAccessTime();

            // если сессия протухла, выдать исключение с текстом "тайм-аут!"
            if (!IsValid())
            {
                log.Debug("Метод ExecuteRequest, выход");
                throw new TalbeVia.Common.Interfaces.Exceptions.InvalidSessionException("Время жизни сессии " + ID + " истекло!", log);
            }

            _businessRequestManager.Execute(request);

            log.Debug("Метод ExecuteRequest, выход");
            // The business request manager is expected to fill Response during Execute.
            return request.Response;
        }

        /// <summary>
        /// Forwards to the processor queue only; the entry leaves _requests when the request raises
        /// its cancel or completion event.
        /// </summary>
        public void CancelRequest(long requestID)
        {
            _requestQueue.Cancel(requestID);
        }

        private static long GenerateRequestID()
        {
            log.Debug("Метод GenerateRequestID");

            // Atomic increment so concurrent sessions never receive the same ID.
            var nextID = System.Threading.Interlocked.Increment(ref _nextRequestID);

            return nextID;
        }

        /// <summary>
        /// Cancellation and completion share the same removal.
        /// </summary>
        private void OnCancelRequest(RequestCanceledEventArgs args)
        {

            OnFinishRequest(args.RequestID);

        }

        private void OnFinishRequest(long requestID)
        {
            log.Debug("Метод OnFinishRequest, вход");
            log.Debug("Метод OnFinishRequest, блокирование RequestsLock на запись");
            try
            {
                lock (_stateLockObj)
                {
                    // SortedList.Remove ignores a missing key, so a request that is both cancelled
                    // and completed is removed once without error.
                    _requests.Remove(requestID);
                }
            }
            catch (Exception e)
            {
                log.Error("При удалении запроса возникло исключение : ", e);
            }
            log.Debug("Метод OnFinishRequest, разблокирование RequestsLock на запись");
            log.Debug("Метод OnFinishRequest, выход");
        }

        internal void InvalidateUserData()
        {
            _userData.Invalidate();
        }


        /// <summary>
        /// Holds the session's user data with _userDataRefresh as its lifetime; Create reloads
        /// through the owning session, and an item whose IsValid is false counts as unusable.
        /// </summary>
        class UserDataCache : CachedItemHolder<IUserData>
        {
            Session owner;
            public UserDataCache(IUserData item, Session owner)
                : base(_userDataRefresh, item)
            {
                this.owner = owner;
            }

            protected override IUserData Create(IUserData previous)
            {
                return owner.LoadUserData(previous);
            }

            protected override bool IsValid(IUserData item)
            {
                return item.IsValid;
            }
        }

        /// <summary>
        /// Writes the session fields onto the user data before the overwrites run, so
        /// AdjustUserData sees and may change them.
        /// </summary>
        private static void SetupUserData(UserOverwrites userOverwrites, IUserData userData, long databaseId, Version clientVersion, long physiсalUserId)
        {
            userData.SessionID = databaseId;
            userData.ClientVersion = clientVersion;
            userData.PhysiсalUserID = physiсalUserId;
            userOverwrites.AdjustUserData(userData);
        }

        /// <summary>
        /// Models a session already gone: closed, invalid, DatabaseID -1, last access 20 minutes
        /// before creation and deletion 20 minutes after; state calls do nothing and request calls
        /// throw NotSupportedException.
        /// </summary>
        sealed class ClosedSession : ISession
        {
            private Guid id;
            private DateTime expired = DateTime.Now.AddMinutes(20);
            private DateTime accessed = DateTime.Now.AddMinutes(-20);
            public ClosedSession(Guid id)
            {
                this.id = id;
            }


            public bool IsClosed()
            {
                return true;
            }

            public bool IsValid()
            {
                return false;
            }

            public long DatabaseID
            {
                get { return -1; }
            }

            public Guid ID
            {
                get { return id; }
            }

            public IUserData UserData
            {
                get { throw new NotSupportedException(); }
            }

            public DateTime LastAccessTime
            {
                get { return accessed; }
            }

            public DateTime DeleteTime
            {
                get { return expired; }
            }

            public DateTime? StartDeputyTime
            {
                get; private set;
            }

            public DateTime? EndDeputyTime
            {
                get; private set;
            }

            public object ExecuteRequest(Processing.IRequest request)
            {
                throw new NotSupportedException();
            }

            public void RestoreAccessTime(DateTime accessTime)
            {
            }

            public void Close()
            {
            }

            public IServerRequest ExecuteRequest(XmlReader requestXml, bool fullResponce, Guid requestGuid,
                IRequestContext context)
            {
                throw new NotSupportedException();
            }

            public IServerRequest GetRequestByID(long requestID)
            {
                throw new NotSupportedException();
            }

            public void UpdateAccessTime()
            {
            }


            public bool ShouldSaveTimestamp(DateTime nextSaveTime)
            {
                return false;
            }


            public void ClearRequests(bool checkValidity)
            {
            }


            public void CancelRequest(long requestID)
            {
            }
        }

        /// <summary>
        /// Gives callers an ISession for a known ID without user data or a container.
        /// </summary>
        public static ISession CreateClosedSession(Guid sessionID)
        {
            return new ClosedSession(sessionID);
        }
    }
}
