/*
 * Tracks the current session by subscribing, at construction, to the session-changed event of the
 * shared events publisher and re-raising it as SessionChanged with a fresh SessionInfo snapshot.
 * The last context seen is kept so GetCurrentSession can build a snapshot on demand. Dispose
 * removes the subscription.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    public class SessionObserver : ISessionObserver
    {
        public event SessionChangedEventHandler SessionChanged;
        private ISessionContext _currentSession;

        /// <summary>
        /// Owns the publisher subscription so that Dispose can detach the handler; without it the
        /// publisher would keep calling into this observer.
        /// </summary>
        private readonly DisposableList _subscriptions = new DisposableList();

        public SessionObserver()
        {
            _subscriptions.Add(new SessionChangedSubscription(EventsPublisher.Instance,
                                                              Instance_SessionChanged));
        }

        #region ISessionObserver Members

        public ISessionInfo GetCurrentSession()
        {
            // If no session change has arrived yet, _currentSession is null and there is no
            // session to report.
            return _currentSession == null ? null : GetSessionInfo(_currentSession);
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        #endregion

        /// <summary>
        /// Each call builds a new SessionInfo, so callers get a snapshot that does not follow later
        /// session changes.
        /// </summary>
        private ISessionInfo GetSessionInfo(ISessionContext sessionContext)
        {
            return new SessionInfo(sessionContext);
        }

        private void Instance_SessionChanged(object sender, EventArgs e)
        {
            // The sender is cast to ISessionContext; a sender of another type throws
            // InvalidCastException before anything is stored.
            _currentSession = (ISessionContext) sender;
            if (SessionChanged != null)
            {
                SessionChanged(sender, new SessionChangedEventArgs(GetSessionInfo(_currentSession)));
            }
        }


        public sealed class SessionChangedSubscription :
            DisposableSubscription<IEventsPublisher, EventHandler>
        {
            public SessionChangedSubscription(IEventsPublisher control,
                                              EventHandler handler)
                : base(control, handler)
            {
            }

            protected override void Subscribe(IEventsPublisher control, EventHandler handler)
            {
                control.SessionChanged += handler;
            }

            protected override void Unsubscribe(IEventsPublisher control, EventHandler handler)
            {
                control.SessionChanged -= handler;
            }
        }
    }
}
