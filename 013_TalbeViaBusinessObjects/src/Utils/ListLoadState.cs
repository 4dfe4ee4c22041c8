/*
 * Tracks whether a list load is in progress and notifies waiters and subscribers when it ends.
 * BeginLoad creates a LoadOperationContext holding the requested group, an optional wait handle
 * and queued callbacks. EndServerOperation marks the server step done. EndLoad clears the context,
 * records the group on success, signals any waiting thread, then runs the caller's callback
 * followed by the subscribed ones. WaitForComplete and SubscribeOnComplete act only while a
 * context exists, so they matter only between BeginLoad and EndLoad; AlwaysReady supplies a state
 * that is never loading.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using log4net;


namespace TalbeVia.BusinessObjects.Utils
{
    public class ListLoadState : ILoadStateInternal
    {
        #region static

        private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static ILoadState _ready = new ReadyState();

        #endregion

        #region AlwaysReady

        /// <summary>
        /// Stateless ILoadState that reports no load in progress: waiting succeeds at once,
        /// subscription is refused, and the group is None rather than the Undefined that a new
        /// ListLoadState starts with.
        /// </summary>
        private sealed class ReadyState : ILoadState
        {
            bool ILoadState.SubscribeOnComplete(EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
            {
                return false;
            }

            bool ILoadState.WaitForComplete(TimeSpan timeout, ISynchronizationContext context)
            {
                return true;
            }

            bool ILoadState.IsLoading
            {
                get { return false; }
            }

            GroupAttributes ILoadState.LoadedGroup
            {
                get { return GroupAttributes.None; }
            }
        }

        #endregion

        #region internal class LoadOperationContext

        /// <summary>
        /// Per-load record created by BeginLoad and dropped by EndLoad; it holds the group to adopt
        /// on success, a wait handle present only while a thread waits, and the subscribers to
        /// notify.
        /// </summary>
        private class LoadOperationContext
        {
            #region private fields

            private ManualResetEvent _waitHandle;
            private readonly GroupAttributes _loadMode;
            private bool _serverOperationComplete;

            #endregion

            #region public ctor

            public LoadOperationContext(GroupAttributes loadMode)
            {
                _loadMode = loadMode;
            }

            #endregion

            #region public properties

            public GroupAttributes LoadMode
            {
                get { return _loadMode; }
            }

            public ManualResetEvent WaitHandle
            {
                get { return _waitHandle; }
                set { _waitHandle = value; }
            }

            public System.Collections.Generic.List<Tuple<EventHandler<AsyncLoadEventArgs>, object>> Callbacks
            {
                get { return _callbacks; }
            }

            public bool IsServerOperationComplete
            {
                get { return _serverOperationComplete; }
            }

            #endregion

            #region public methods

            public void OnServerComplete()
            {
                _serverOperationComplete = true;
            }

            /// <summary>
            /// Null callbacks are ignored, the list is created only on the first real subscriber,
            /// and duplicate callbacks are kept, so each is invoked once per Add.
            /// </summary>
            public void Add(EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
            {
                if (asyncCallback == null)
                {
                    return;
                }

                if (_callbacks == null)
                {
                    _callbacks = new System.Collections.Generic.List<Tuple<EventHandler<AsyncLoadEventArgs>, object>>();
                }

                _callbacks.Add(new Tuple<EventHandler<AsyncLoadEventArgs>, object>(asyncCallback, asyncState));
            }

            #endregion

            #region private fields

            private System.Collections.Generic.List<Tuple<EventHandler<AsyncLoadEventArgs>, object>> _callbacks;

            #endregion
        }

        #endregion

        #region private fields

        private LoadOperationContext _currentLoadContext;

        #endregion

        #region public static properties

        public static ILoadState AlwaysReady
        {
            get { return _ready; }
        }

        #endregion

        #region implementation of ILoadState

        /// <summary>
        /// False tells the caller no load is active and no callback will come; otherwise the
        /// callback joins the current context and runs when EndLoad fires events.
        /// </summary>
        public bool SubscribeOnComplete(EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            log.Debug("SubscribeOnComplete");
            var current = _currentLoadContext;
            if (current == null)
            {
                log.Debug("SubscribeOnComplete. No active loading. Return.");
                return false;
            }
            current.Add(asyncCallback, asyncState);
            return true;
        }

        /// <summary>
        /// Returns true at once when nothing is loading or the server step has finished; otherwise
        /// blocks until EndLoad sets the handle or the timeout passes, and returns false on
        /// timeout.
        /// </summary>
        public bool WaitForComplete(TimeSpan timeout, ISynchronizationContext context)
        {
            log.DebugFormat("WaitForComplete. timeout={0}", timeout);

            var current = _currentLoadContext;
            if (current == null)
            {
                log.Debug("WaitForComplete. No active loading. Return.");
                return true;
            }

            var ctx = _currentLoadContext;

            if (_currentLoadContext.IsServerOperationComplete)
            {
                log.WarnFormat("WaitForComplete. Server operation already completed.");
                return true;
            }

            // A second waiter reuses the handle already installed, so both wake on the same signal
            // from EndLoad.
            var oldWaitHandle = ctx.WaitHandle;
            if (oldWaitHandle != null)
            {
                log.WarnFormat("WaitForComplete. WaitHandler already was assigned.");
                return WaitForComplete(timeout, context, oldWaitHandle);
            }

            // The handle lives only for this wait; finally detaches it from the context before it
            // is disposed, so a later EndLoad does not reach a handle from a finished wait.
            try
            {
                using (var handle = new ManualResetEvent(false))
                {
                    ctx.WaitHandle = handle;
                    return WaitForComplete(timeout, context, handle);
                }
            }
            finally
            {
                ctx.WaitHandle = null;
            }
        }

        public bool IsLoading
        {
            // True from BeginLoad until EndLoad clears the context.
            get { return _currentLoadContext != null; }
        }

        /// <summary>
        /// Changed only by an EndLoad with no error, so a failed load keeps the previously loaded
        /// group.
        /// </summary>
        public GroupAttributes LoadedGroup
        {
            get { return _group; }
        }

        #endregion

        #region internal methods

        public void BeginLoad(GroupAttributes group)
        {
            log.DebugFormat("BeginLoad. group = {0}", group);
            // Replaces any existing context, so waiters and subscribers of an earlier unfinished
            // load are no longer reached through this state.
            _currentLoadContext = new LoadOperationContext(group);
        }

        public void EndServerOperation()
        {
            // From here WaitForComplete returns true at once, even before EndLoad runs.
            _currentLoadContext.OnServerComplete();
        }

        public void EndLoad(object sender, Exception error, EventHandler<AsyncLoadEventArgs> callback, object asyncState)
        {
            log.DebugFormat("EndLoad. error = {0}", error);

            // The context is cleared before signalling and callbacks, so handlers already see
            // IsLoading as false.
            var current = _currentLoadContext;
            _currentLoadContext = null;

            // With no context only the caller's callback runs and the loaded group stays
            // unchanged.
            if (current == null)
            {
                log.Warn("EndLoad. Context is null");
                InvokeCallback(sender, error, callback, asyncState);
                return;
            }

            if (error == null)
            {
                _group = current.LoadMode;
            }

            CommonUtils.SafeSet(current.WaitHandle);
            
            // The caller's own callback runs before subscribers registered through
            // SubscribeOnComplete.
            InvokeCallback(sender, error, callback, asyncState);
            FireEvents(sender, error, current);
        }

        public void EndLoadSafe(object sender, Exception error, EventHandler<AsyncLoadEventArgs> callback, object asyncState)
        {
            // Unlike EndLoad, returns without invoking the callback when no load is active.
            if (_currentLoadContext == null)
            {
                log.Info("EndLoadSafe. return by no context");
                return;
            }
            EndLoad(sender, error, callback, asyncState);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Undefined until the first load that ends without error.
        /// </summary>
        private GroupAttributes _group = GroupAttributes.Undefined;

        private static bool WaitForComplete(TimeSpan timeout, ISynchronizationContext context, WaitHandle handle)
        {
            // The synchronization context decides how to block on the handle; false means the
            // timeout elapsed before EndLoad set it.
            bool result = context.WaitOne(handle, timeout);

            if (result == false)
            {
                log.WarnFormat("WaitForComplete. Timeout {0} is expired", timeout);
            }

            return result;
        }


        private static void FireEvents(object sender, Exception error, LoadOperationContext current)
        {
            log.Debug("FireEvents");
            var infos = current.Callbacks;

            if (infos == null)
            {
                log.Debug("FireEvents. No subscriptions");
                return;
            }

            foreach (var info in infos)
            {
                InvokeCallback(sender, error, info.Item1, info.Item2);
            }
        }

        /// <summary>
        /// Each handler receives AsyncLoadEventArgs built from true, its own state and the load
        /// error; an exception from one handler is logged and swallowed, so later subscribers in
        /// FireEvents still run.
        /// </summary>
        private static void InvokeCallback(object sender, Exception error, EventHandler<AsyncLoadEventArgs> eventHandler, object state)
        {
            try
            {
                if (eventHandler != null)
                {
                    eventHandler(sender, new AsyncLoadEventArgs(true, state, error));
                }
            }
            catch (Exception ex)
            {
                log.Warn("FireEvents. Subscriber notification failed. To be continued.. ", ex);
            }
            
        }

        #endregion
    }


    /// <summary>
    /// Immutable data for an event about loading a list: the target list, the group being loaded
    /// and the load options.
    /// </summary>
    public class LoadingEventArgs : EventArgs
    {
        #region private fields

        private readonly ILoadOptions _options;
        private readonly GroupAttributes _loadMode;
        private readonly IObjectList _objectList;

        #endregion
         
        #region public ctor

        public LoadingEventArgs(IObjectList objectList, GroupAttributes loadMode, ILoadOptions options)
        {
            _options = options;
            _objectList = objectList;
            _loadMode = loadMode;
        }

        #endregion

        #region public propertiess

        public IObjectList ObjectList
        {
            get { return _objectList; }
        }

        public GroupAttributes LoadMode
        {
            get { return _loadMode; }
        }

        public ILoadOptions Options
        {
            get { return _options; }
        }

        #endregion
    }
}
