/*
 * Wraps an asynchronous data request so callers can start it, receive its data batches and learn
 * when it has finished or been canceled. Events from the underlying IRequestProcessing are first
 * matched against that request's Guid. They are then turned into state changes under one lock, and
 * the wrapper's own handlers are handed to the data manager's synchronization context through
 * Post. A private state machine holds back completion and cancellation until every posted data
 * handler has returned. Completion then runs PreFinished handlers before setting the wait handle
 * and raising Finished.
 */
namespace TalbeVia.BusinessObjects.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Threading;

    using Talbevia.Client.CommonTypes;
    using Talbevia.Client.CommonTypes.Connection;

    using log4net;

    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Data;
    using TalbeVia.BusinessObjects.Interfaces.Exceptions;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;

    /// <summary>
    /// One instance serves one request. Execute starts it once, and later calls return true without
    /// running it again.
    /// </summary>
    public sealed class RequestWrapper : IAsyncResultEx
    {
        private readonly IMultiKeyObject _initiator;
        /// <summary>
        /// Errors can be added from request callbacks, posted handlers and SetError, so they are
        /// kept in a synchronized list rather than a plain one.
        /// </summary>
        private readonly SynchronizedList<ErrorInfo> _errors = new SynchronizedList<ErrorInfo>();
        private readonly Guid _requestID;
        private readonly IRequestProcessing _requestHandle;
        private readonly ManualResetEvent _requestWaitHandle;
        private readonly DelegateStorage _dataLightReceivedEventStorage;
        private readonly DelegateStorage _dataReceivedEventStorage;
        /// <summary>
        /// Counts data batches whose handlers have been posted but have not yet returned.
        /// DataProcessed acts on the move from Completing or Canceling only when this drops to
        /// zero.
        /// </summary>
        private int _dataReceivedPending;
        private readonly FireOnceDelegateStorage _finishedEventStorage;
        private readonly FireOnceDelegateStorage _preFinishedEventStorage;
        /// <summary>
        /// Counts PreFinished passes posted but not yet finished. The wrapper becomes Completed
        /// only when this returns to zero.
        /// </summary>
        private int _preFinishedPending;
        private readonly FireOnceDelegateStorage _canceledEventStorage;
        private readonly IDataManager _dataManager;
        /// <summary>
        /// Read and written under _syncRoot by every state transition. Executed reads it without
        /// the lock.
        /// </summary>
        private RequestWrapperState _state;
        /// <summary>
        /// The same object is passed to all five delegate storages, so subscriptions and state
        /// checks synchronize on one lock.
        /// </summary>
        private readonly Object _syncRoot;
        private ParseDataOptions _receivedDataOptions = ParseDataOptions.Default;
        /// <summary>
        /// Set while data or PreFinished handlers run. WaitForComplete checks it so a handler that
        /// waits does not block on its own completion.
        /// </summary>
        private bool _isEventHandlersInvoking;

        /// <summary>
        /// The declaration order matters: Executed, the event add accessors and FirePreFinishEvent
        /// compare states with &lt; and &gt;. Completed sorts below Canceling and Canceled, so
        /// checks such as "&lt; Completed" also exclude the cancel states.
        /// </summary>
        private enum RequestWrapperState
        {
            Ready,
            Executing,
            DataReceived,
            Completing,
            PreFinishing,
            Completed,
            Canceling,
            Canceled
        }
        
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event DataEventHandler DataReceived
        {
            add
            {
                log.Debug("Событие DataReceived, add");
                _dataReceivedEventStorage.Add(value);
            }

            remove
            {
                log.Debug("Событие DataReceived, remove");
                _dataReceivedEventStorage.Remove(value);
            }        
        }

        public event LightDataEventHandler LightDataReceived
        {
            add
            {
                log.Debug("Событие LightDataReceived, add");
                _dataLightReceivedEventStorage.Add(value);
            }
            remove
            {
                log.Debug("Событие LightDataReceived, remove");
                _dataLightReceivedEventStorage.Remove(value);
            }
        }

        public event AsyncEventHandler Finished
        {
            add
            {
                log.Debug("Событие Finished, add");
                // The state check and the add happen under one lock, so a handler cannot be added
                // after the state has passed the point where Finished is raised.
                lock (_syncRoot)
                {
                    // Accepted from Ready through PreFinishing. Completed, Canceling and Canceled
                    // all compare as not less than Completed, so subscribing then throws.
                    if (_state < RequestWrapperState.Completed)
                    {
                        _finishedEventStorage.Add(value);
                    }
                    else
                    {
                        throw new RequestProcessingException("Подписка на Finished после завершения", log);
                    }
                }
            }
            remove
            {
                log.Debug("Событие Finished, remove");
                _finishedEventStorage.Remove(value);
            }
        }

        public event AsyncEventHandler PreFinished
        {
            add
            {
                log.Debug("Событие PreFinished, add");
                lock (_syncRoot)
                {
                    if (_state < RequestWrapperState.Completed)
                    {
                        _preFinishedEventStorage.Add(value);
                        // A subscriber arriving while PreFinished handlers are already pending
                        // triggers another pass. That pass raises _preFinishedPending, so
                        // Completed also waits for it.
                        if (_state == RequestWrapperState.PreFinishing)
                        {
                            FirePreFinishEvent();
                        }
                    }
                    else
                    {
                        throw new RequestProcessingException("Подписка на PreFinished после завершения", log);
                    }
                }
            }
            remove
            {
                log.Debug("Событие PreFinished, remove");
                _preFinishedEventStorage.Remove(value);
            }
        }

        public event AsyncEventHandler Canceled
        {
            add
            {
                lock (_syncRoot)
                {
                    // Because Completed sorts below Canceled, a Canceled handler is still accepted
                    // after completion. It is refused only once the wrapper is Canceled.
                    if (_state < RequestWrapperState.Canceled)
                    {
                        _canceledEventStorage.Add(value);
                    }
                    else
                    {
                        throw new RequestProcessingException("Подписка на Canceled после завершения", log);
                    }
                }
            }
            remove
            {
                _canceledEventStorage.Remove(value);
            }
        }

        public object AsyncState
        {
            get 
            {
                log.Debug("Свойство AsyncState, get");
                return null; 
            }
        }

        public bool CompletedSynchronously
        {
            get 
            {
                log.Debug("Свойство CompletedSynchronously, get");
                return false; 
            }
        }

        public ErrorInfo[] Errors
        {
            get
            {
                // Returns a copy, so callers cannot change the wrapper's error list through the
                // array.
                ErrorInfo[] result = new ErrorInfo[_errors.Count];
                for (Int32 cnt = 0; cnt < _errors.Count; ++cnt)
                {
                    result[cnt] = _errors[cnt];
                }

                return result;
            }
        }

        public Boolean HasErrors
        {
            get
            {
                return _errors.Count > 0;
            }
        }

        public Boolean IsCompleted
        {
            get
            {
                // Reflects the underlying request's own state, not the wrapper's. It can therefore
                // be true while posted PreFinished or data handlers are still pending.
                RequestState requestState = _requestHandle.State;
                return requestState == RequestState.Canceled || requestState == RequestState.Completed;
            }
        }

        public Boolean Executed
        {
            get
            {
                // True in every state after Ready. That includes the case where data arrives
                // before Execute moves the state past Ready.
                return this._state > RequestWrapperState.Ready;
            }
        }

        /// <summary>
        /// Объект верхнего уровня бизнес-объект, в наивысшем из запросов которого, содержащихся в обертке, требуется получить информацию.
        /// Например, паспорт.
        /// Это сделано для того, чтобы объект, запросивший данные, мог узнать, какие именно данные ему пришли - необходимые или необходимые ранее.
        /// </summary>
        public IMultiKeyObject Target
        {
            get
            {
                log.Debug("Свойство Target, get");
                return _initiator;
            }
        }

        public Guid UID
        {
            get 
            { 
                log.Debug("Свойство ID, get");
                return _requestID;
            }
        }
        
        private IRequestProcessing Request
        {
            get
            {
                log.Debug("Свойство Request, get");
                return _requestHandle;
            }
        }

        [Obsolete("Используйте WaitForComplete")]
        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            // The same event WaitForComplete waits on. It is set when the wrapper reaches
            // Completed or Canceled.
            get { return _requestWaitHandle; }
        }

        public Boolean WaitForComplete(TimeSpan timeout)
        {
            // The handle is set only after data and PreFinished handlers return, so waiting from
            // inside one could hold up the very processing it waits for. The call returns true at
            // once instead.
            if (_isEventHandlersInvoking)
            {
                log.WarnFormat("RequestWrapper.WaitForComplete() был вызван в одном из обработчиков события завершения запроса.");
                return true;
            }

            // Waiting goes through the data manager's synchronization context rather than blocking
            // on the handle directly.
            return DataSource.SyncronizationContext.WaitOne(_requestWaitHandle, timeout);
        }

        private IDataManager DataSource
        {
            get
            {
                log.Debug("Свойство DataSource, get");
                return _dataManager;
            }
        }

        /// <summary>
        /// Helper to indicate what data options required for current request.
        /// Used to obtain correct data model.
        /// </summary>
        public ParseDataOptions ReceivedDataOptions
        {
            get { return _receivedDataOptions; }
            set { _receivedDataOptions = value; }
        }

        /// <summary>
        /// request may be null. The UID is then a fresh Guid, no request events are subscribed, and
        /// only Execute, SetError or subscriptions can act on the wrapper.
        /// </summary>
        public RequestWrapper(IMultiKeyObject initiator,
                              IRequestProcessing request,
                              IDataManager dataManager)
        {
            log.Debug("Конструктор, вход");
            _initiator = initiator;
            _requestHandle = request;
            _dataManager = dataManager;

            if (request == null)
            {
                _requestID = Guid.NewGuid();
            }
            else
            {
                _requestID = request.Guid;
            }

            // Created before the storages because each storage is given this lock object.
            _syncRoot = new object();
            _preFinishedEventStorage = new FireOnceDelegateStorage(_syncRoot);
            _finishedEventStorage = new FireOnceDelegateStorage(_syncRoot);
            _dataReceivedEventStorage = new DelegateStorage(_syncRoot);
            _dataLightReceivedEventStorage = new DelegateStorage(_syncRoot);
            _canceledEventStorage = new FireOnceDelegateStorage(_syncRoot);
            // Starts unsignaled. It is set on the move to Canceled in CancelRequest or
            // DataProcessed, and on the move to Completed in PreFinishedProcessed.
            _requestWaitHandle = new ManualResetEvent(false);

            // Subscribes in the constructor, so request events can reach the wrapper even before
            // Execute is called.
            SubscribeToAllEvents();
            log.DebugFormat("Конструктор, выход. UID={0}", _requestID);
        }

        /// <summary>
        /// Returns false when the data manager reports the request was not executed. In that case
        /// an error is recorded and the wrapper is canceled. If ExecuteRequest throws, the wrapper
        /// is canceled the same way and the exception is rethrown.
        /// </summary>
        public Boolean Execute()
        {
            log.Debug("Метод Execute, вход");

            lock (_syncRoot)
            {
                // A second call returns true without asking the data manager again, whatever the
                // earlier outcome was.
                if (_state > RequestWrapperState.Ready)
                {
                    return true;
                }

                // The lock is released before ExecuteRequest, so request callbacks that arrive
                // during that call can take it and change the state.
                _state = RequestWrapperState.Executing;
            }


            Boolean requestExecuted;
            try
            {
                requestExecuted = DataSource.ExecuteRequest(Request);
            }
            catch (Exception exception)
            {
                log.Error("Исключение при выполнении запроса!", exception);
                _errors.Add("Исключение при выполнении запроса!");
                // CancelRequest expects Ready, Executing or DataReceived. If data arrived during
                // the call, cancellation is deferred until its handlers return.
                CancelRequest();
                throw;
            }
            
            if (false == requestExecuted)
            {
                log.Error("Не удалось исполнить запрос!");
                _errors.Add("Не удалось исполнить запрос!");
                CancelRequest();
                return false;
            }
            
            return true;
        }

        private void FireDataReceivedEvent(DataEventArgs e)
        {
            log.Debug("Метод FireDataReceivedEvent, вход");            
            FireDataReceivedEventImpl(_dataReceivedEventStorage, e);
            log.Debug("Метод FireDataReceivedEvent, выход");
        }

        private void FireLightDataReceivedEvent(DataEventArgs e)
        {
            log.Debug("Метод FireLightDataReceivedEvent, вход");
            FireDataReceivedEventImpl(_dataLightReceivedEventStorage, e);
            log.Debug("Метод FireLightDataReceivedEvent, выход");
        }

        /// <summary>
        /// Counts the batch before posting it. For example, two batches arriving in Executing give
        /// DataReceived with a pending count of 1 and then 2. Data in any state past DataReceived
        /// throws, because completion or cancellation has already begun.
        /// </summary>
        private void FireDataReceivedEventImpl(DelegateStorage handlers, DataEventArgs e)
        {
            lock (_syncRoot)
            {
                switch (_state)
                {
                    case RequestWrapperState.Ready:
                    case RequestWrapperState.Executing:
                        _state = RequestWrapperState.DataReceived;
                        _dataReceivedPending = 1;
                        break;
                    case RequestWrapperState.DataReceived:
                        ++_dataReceivedPending;
                        break;
                    default:
                        throw new RequestProcessingException(log, "Неожиданное состояние {0}", _state);
                }
            }

            // The handler runs through the synchronization context's Post, outside the lock.
            // Subscriber code therefore never runs while _syncRoot is held here.
            DataSource.SyncronizationContext.Post(delegate { HandleDataReceivedEvent(handlers, e); }, null);
        }

        /// <summary>
        /// Used for both full and light data, since both share the same pending count.
        /// </summary>
        private void HandleDataReceivedEvent(DelegateStorage handlers, DataEventArgs e)
        {
            try
            {
                try
                {
                    _isEventHandlersInvoking = true;
                    handlers.Invoke(this, e);
                }
                catch (Exception exception)
                {
                    log.Error("Исключение в обработчиках события DataReceived", exception);
                    _errors.Add("Исключение в обработчиках события DataReceived");
                }
            }
            finally
            {
                _isEventHandlersInvoking = false;
            }

            // Runs even when a handler threw, so the pending count always drops and completion or
            // cancellation is never held back by a failing subscriber.
            DataProcessed();
        }

        /// <summary>
        /// Acts only when the last pending batch finishes. Continuing the example, the counts 2 and
        /// then 1 change nothing. At 0, a request that completed meanwhile (Completing) goes to
        /// FinishRequest, and one canceled meanwhile is finalized. Otherwise the wrapper returns to
        /// Executing, ready for more data.
        /// </summary>
        private void DataProcessed()
        {
            lock (_syncRoot)
            {
                --_dataReceivedPending;
                if (_dataReceivedPending == 0)
                {
                    switch (_state)
                    {
                        case RequestWrapperState.Canceling:
                            _state = RequestWrapperState.Canceled;
                            CommonUtils.SafeSet(_requestWaitHandle);
                            FireCancelEvent();
                            return;
                        case RequestWrapperState.Completing:
                            FinishRequest();
                            return;
                        case RequestWrapperState.DataReceived:
                            _state = RequestWrapperState.Executing;
                            return;
                        default:
                            throw new RequestProcessingException(log, "Неожиданное состояние {0}", _state);
                    }
                }
            }
        }

        /// <summary>
        /// Called from FinishRequest and from a late PreFinished subscription. Each call adds one
        /// pending pass.
        /// </summary>
        private void FirePreFinishEvent()
        {
            log.Debug("Метод FirePreFinishEvent, вход");
            lock (_syncRoot)
            {
                if (_state < RequestWrapperState.Completed)
                {
                    ++this._preFinishedPending;
                }
                else
                {
                    throw new RequestProcessingException("FirePreFinishEvent после завершения", log);
                }
            }
            // Every pass invokes the whole PreFinished storage through Post. Finished waits until
            // the count of passes returns to zero.
            DataSource.SyncronizationContext.Post(HandlePreFinishedEvent, null);
            log.Debug("Метод FirePreFinishEvent, выход");
        }

        private void HandlePreFinishedEvent(object state)
        {
            AsyncEventArgs e = new AsyncEventArgs(this);
            try
            {
                try
                {
                    _isEventHandlersInvoking = true;
                    _preFinishedEventStorage.Invoke(this, e);
                }
                catch (Exception exception)
                {
                    log.Error("Исключение в обработчиках события PreFinished", exception);
                    _errors.Add("Исключение в обработчиках события PreFinished");
                }
            }
            finally
            {
                _isEventHandlersInvoking = false;
            }

            PreFinishedProcessed();
        }

        /// <summary>
        /// At zero the wrapper becomes Completed. The wait handle is set before Finished is raised,
        /// so Finished handlers that wait return at once.
        /// </summary>
        private void PreFinishedProcessed()
        {
            lock (_syncRoot)
            {
                --_preFinishedPending;
                if (_preFinishedPending == 0)
                {
                    _state = RequestWrapperState.Completed;
                    CommonUtils.SafeSet(_requestWaitHandle);
                    FireFinishEvent();
                }
            }
        }

        private void FireFinishEvent()
        {
            log.Debug("Метод FireFinishEvent, вход");

            DataSource.SyncronizationContext.Post(HandleFinishedEvent, null);
            log.Debug("Метод FireFinishEvent, выход");
        }

        /// <summary>
        /// Completed is already set and the wait handle signaled before this runs, so no state
        /// change follows the handlers. Exceptions they throw are only logged and recorded.
        /// </summary>
        private void HandleFinishedEvent(object state)
        {
            AsyncEventArgs e = new AsyncEventArgs(this);
            try
            {
                _finishedEventStorage.Invoke(this, e);
            }
            catch (Exception exception)
            {
                log.Error("Исключение в обработчиках события Finished", exception);
                _errors.Add("Исключение в обработчиках события Finished");
            }
        }

        private void FireCancelEvent()
        {
            log.Debug("Метод FireCancelEvent, вход");
            DataSource.SyncronizationContext.Post(HandleCanceledEvent, null);
            log.Debug("Метод FireCancelEvent, выход");
        }

        /// <summary>
        /// Canceled is already set and the wait handle signaled before this runs. Handler
        /// exceptions are logged and recorded like those of Finished.
        /// </summary>
        private void HandleCanceledEvent(object state)
        {
            AsyncEventArgs e = new AsyncEventArgs(this);
            try
            {
                _canceledEventStorage.Invoke(this, e);
            }
            catch (Exception exception)
            {
                log.Error("Исключение в обработчиках события Canceled", exception);
                _errors.Add("Исключение в обработчиках события Canceled");
            }
        }

        /// <summary>
        /// Subscribes only the handlers that can still fire in the current state, all under one
        /// lock. It returns false once the wrapper is Completed or Canceled, so a caller can tell
        /// that the outcome has already passed. The event accessors take the same lock again, which
        /// Monitor allows on the same thread.
        /// </summary>
        public Boolean SubscribeIfNotCompleted(AsyncEventHandler finished,
                                                      AsyncEventHandler preFinished,
                                                      AsyncEventHandler canceled,
                                                      DataEventHandler dataReceived,
                                                      LightDataEventHandler lightDataReceived)
        {
            lock (_syncRoot)
            {
                switch (_state)
                {
                    case RequestWrapperState.Ready:
                    case RequestWrapperState.Executing:
                    case RequestWrapperState.DataReceived:
                        this.DataReceived += dataReceived;
                        this.LightDataReceived += lightDataReceived;
                        this.Finished += finished;
                        // With no separate cancel handler, the finished handler is also used for
                        // cancellation.
                        this.Canceled += canceled ?? finished;
                        this.PreFinished += preFinished;
                        return true;
                    // A canceling wrapper will never finish, so Finished and PreFinished handlers
                    // are left out. Handlers for data still being processed can be added.
                    case RequestWrapperState.Canceling:
                        this.DataReceived += dataReceived;
                        this.LightDataReceived += lightDataReceived;
                        this.Canceled += canceled ?? finished;
                        return true;
                    // The request has completed but data handlers are pending. Cancellation can no
                    // longer happen here, so no Canceled handler is added.
                    case RequestWrapperState.Completing:
                        this.DataReceived += dataReceived;
                        this.LightDataReceived += lightDataReceived;
                        this.Finished += finished;
                        this.PreFinished += preFinished;
                        return true;
                    // Data is done, so only the completion events are added. The PreFinished add
                    // triggers another pass for the new handler.
                    case RequestWrapperState.PreFinishing:
                        this.Finished += finished;
                        this.PreFinished += preFinished;
                        return true;
                    case RequestWrapperState.Completed:
                    case RequestWrapperState.Canceled:
                        return false;
                    default:
                        throw new RequestProcessingException(log, "Неожиданное состояние {0}", _state);
                }
            }
        }

        /// <summary>
        /// Does nothing without a request. Otherwise it connects the request's four events to the
        /// wrapper's callbacks.
        /// </summary>
        private void SubscribeToAllEvents()
        {
            if (_requestHandle == null)
            {
                return;
            }

            _requestHandle.Completed += OnRequestFinished;
            
            _requestHandle.Canceled += OnRequestCanceled;
            
            _requestHandle.DataReceived += OnDataReceived;
            
            _requestHandle.LightDataReceived += OnLightDataReceived;
        }

        private void UnsubscribeFromAllEvents()
        {
            if (this._requestHandle == null)
            {
                return;
            }

            _requestHandle.Completed -= OnRequestFinished;
            
            _requestHandle.Canceled -= OnRequestCanceled;
            
            _requestHandle.DataReceived -= OnDataReceived;
            
            _requestHandle.LightDataReceived -= OnLightDataReceived;
        }

        /// <summary>
        /// The Guid check discards callbacks from any other request. Those are recorded as errors
        /// rather than changing state.
        /// </summary>
        private void OnDataReceived(IRequestProcessing sender,
                            DataSet data)
        {
            log.Debug("Метод OnDataReceived, вход");

            if (_requestHandle.Guid == sender.Guid)
            {
                FireDataReceivedEvent(new DataEventArgs(this, data));
            }
            else
            {
                log.Warn("Метод OnDataReceived, ID объекта, пославшего событие, не соответствует требуемому");
                _errors.Add("ID объекта, пославшего событие, не соответствует требуемому");
            }
            log.Debug("Метод OnDataReceived, выход");
        }

        private void OnLightDataReceived(IRequestProcessing sender, IDictionary<CompoundKey, ILightData> lightDatas)
        {
            log.Debug("Метод OnLightDataReceived, вход");

            if (_requestHandle.Guid == sender.Guid)
            {
                FireLightDataReceivedEvent(new DataEventArgs(this, lightDatas));
            }
            else
            {
                log.Warn("Метод OnLightDataReceived, ID объекта, пославшего событие, не соответствует требуемому");
                _errors.Add("ID объекта, пославшего событие, не соответствует требуемому");
            }
            log.Debug("Метод OnLightDataReceived, выход");
        }
        
        private void OnRequestFinished(IRequestProcessing sender)
        {
            log.Debug("Метод OnRequestFinished, вход");

            if (_requestHandle.Guid == sender.Guid)
            {
                // Unsubscribes before finishing, so the request can raise no further data or
                // cancel callbacks into this wrapper.
                UnsubscribeFromAllEvents();

                var requestState = sender.State;
                
                if (requestState == RequestState.Completed)
                {
                    log.Debug("Метод OnRequestFinished. Успешный запрос. Статус его выполнения = Completed ");
                }
                else
                {
                    log.Warn("Метод OnRequestFinished, некорректное состояние запроса");
                    _errors.Add("Некорректное состояние запроса");
                }

                // Finishes even when the request reports a state other than Completed. That case
                // is only recorded as an error first.
                FinishRequest();
            }
            else
            {
                log.Warn("Метод OnRequestFinished, ID объекта, пославшего событие, не соответствует требуемому");
                _errors.Add("ID объекта, пославшего событие, не соответствует требуемому");
            }

            log.Debug("Метод OnRequestFinished, выход");
        }

        /// <summary>
        /// If data handlers are pending, this only marks Completing, and DataProcessed calls back
        /// here once the count reaches zero. That second call finds Completing rather than
        /// DataReceived, so it proceeds to PreFinishing.
        /// </summary>
        private void FinishRequest()
        {
            lock (_syncRoot)
            {
                if (_state == RequestWrapperState.DataReceived)
                {
                    _state = RequestWrapperState.Completing;
                    return;
                }

                // Leaves the lock before FirePreFinishEvent, which takes the lock itself and posts
                // the handlers.
                _state = RequestWrapperState.PreFinishing;
            }

            FirePreFinishEvent();
        }

        private void OnRequestCanceled(IRequestProcessing sender)
        {
            log.Debug("Метод OnRequestCanceled, вход");

            if (_requestHandle.Guid == sender.Guid)
            {
                UnsubscribeFromAllEvents();

                RequestState requestState = sender.State;

                if (requestState == RequestState.Canceled)
                {
                    log.Debug("Метод OnRequestCanceled. Запрос был прерван. Статус его выполнения = Canceled");
                    // The request's own error is kept with the message, so callers can see why it
                    // was canceled.
                    _errors.Add(new ErrorInfo("Запрос отменен", sender.Error));
                }
                else
                {
                    log.Warn("Метод OnRequestCanceled, некорректное состояние запроса");
                    _errors.Add(new ErrorInfo("Некорректное состояние запроса", sender.Error));
                }

                this.CancelRequest();
            }
            else
            {
                log.Warn("Метод OnRequestCanceled, ID объекта, пославшего событие, не соответствует требуемому");
                _errors.Add("ID объекта, пославшего событие, не соответствует требуемому");
            }

            log.Debug("Метод OnRequestCanceled, выход");
        }

        /// <summary>
        /// From Ready or Executing, cancellation is immediate: the state becomes Canceled, the wait
        /// handle is set and Canceled is raised outside the lock. With data pending it only marks
        /// Canceling, and DataProcessed finishes it. Any later state throws, for example a cancel
        /// after completion has begun.
        /// </summary>
        private void CancelRequest()
        {
            lock (_syncRoot)
            {
                switch (_state)
                {
                    case RequestWrapperState.Ready:
                    case RequestWrapperState.Executing:
                        _state = RequestWrapperState.Canceled;
                        break;
                    case RequestWrapperState.DataReceived:
                        _state = RequestWrapperState.Canceling;
                        return;
                    default:
                        throw new RequestProcessingException(log, "Неожиданное состояние {0}", _state);
                }
            }
            CommonUtils.SafeSet(_requestWaitHandle);
            FireCancelEvent();
        }

        /// <summary>
        /// Lets callers record an error of their own. HasErrors then becomes true and the message
        /// appears in Errors, but the wrapper's state does not change.
        /// </summary>
        public void SetError(String message)
        {
            _errors.Add(message);
        }
    }
}
