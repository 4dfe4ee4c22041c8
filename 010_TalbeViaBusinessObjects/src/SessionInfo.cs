/*
 * Captures a snapshot of a session context: the core server and discovery service addresses, the
 * object manager and the session ID are all read once in the constructor and stay fixed afterwards
 * behind private setters.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Client.Core;

namespace TalbeVia.BusinessObjects
{
    public class SessionInfo : ISessionInfo
    {
        public SessionInfo(ISessionContext sessionContext)
        {
            // The core server URL is converted to its WCF form before parsing; the Uri constructor
            // throws if the string is not a well-formed absolute URI.
            CoreServerUri = new Uri(WCFHelper.ToWcfUri(sessionContext.DataSource.CoreServerUrl));
            DicoveryServerUri = new Uri(sessionContext.DataSource.GetConnectionData().Server.DiscoveryServiceUri);
            this.ObjectManager = sessionContext.ObjectManager;
            SessionID = sessionContext.DataSource.GetSessionId();
        }
        #region ISessionInfo Members

        public Uri CoreServerUri
        {
            get;
            private set;
        }
        public Uri DicoveryServerUri
        {
            get;
            private set;
        }

        public IObjectManager ObjectManager
        {
            get;
            private set;
        }

        public Guid SessionID
        {
            get;
            private set;
        }
        #endregion
    }
}
