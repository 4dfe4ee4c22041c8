/*
 * Holds one process-wide instance that knows the discovery and core service addresses and owns one
 * shared service session for the whole web application. On first use, Init reads the server
 * configuration and asks the discovery service for the core endpoint. GetServiceConnection gets
 * the session ID, logging in through STS when none exists, and pairs it with a pooled core client.
 * PingSession replaces a dead session, DiscardSession clears one known ID, and CloseSession ends
 * the session on the server. Every write to _sessionID happens under _lockObj; readers on the fast
 * path read the box without locking.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Talbevia.Client.CommonTypes;
using TalbeVia.Client.Core;
using TalbeVia.Common.Authentication;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Connection;
using log4net;
using STSClient = TalbeVia.Common.Authentication.STSClient;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Represents service-related rsuorces for accessing data from IIS server
    /// </summary>
    public class ServiceContext
    {
        /// <summary>
        /// Serializes opening, discarding and closing of the shared session.
        /// </summary>
        readonly object _lockObj = new object();
        readonly string _discoveryServiceUri;
        readonly Uri _talbeviaUri;
        /// <summary>
        /// A boxed ID lets the whole value be swapped through one reference; null means no session
        /// is open.
        /// </summary>
        private ValueBox<Guid> _sessionID;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// ExecutionAndPublication makes Init run at most once even under concurrent first access;
        /// Lazy caches an exception from Init as well as a result.
        /// </summary>
        private static Lazy<ServiceContext> _instance = new Lazy<ServiceContext>(Init, LazyThreadSafetyMode.ExecutionAndPublication);
        private static Version _webServicesVersion = CommonUtils.GetAssemblyVersion(typeof(PortalUtils).Assembly);


        /// <summary>
        /// Represents shared context of web server-related resources
        /// </summary>
        public static ServiceContext Instance => _instance.Value;

        /// <summary>
        /// Provides URI for talbevia discovery service
        /// </summary>
        public string DiscoveryServiceUri => _discoveryServiceUri;


        /// <summary>
        /// Provides URI for talbevia core service
        /// </summary>
        public Uri CoreServiceUri => _talbeviaUri;

        private ServiceContext(string discoveryServiceUri, Uri talbeviaUri)
        {
            _discoveryServiceUri = discoveryServiceUri;
            _talbeviaUri = talbeviaUri;
        }

        /// <summary>
        /// Both URIs are resolved once here and stay fixed for the life of the process.
        /// </summary>
        private static ServiceContext Init()
        {
            var serverBuilder = ServerUriBuilder.GetConfigData();
            var serverData = new ServerData(serverBuilder.ToString());
            using (var discoveryClient = new DiscoveryClient(serverData.DiscoveryServiceUri))
            {
                var metadata = discoveryClient.FindDorvaDor(false);
                return new ServiceContext(serverData.DiscoveryServiceUri, metadata.Endpoint);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Guid GetSessionID()
        {
            // Reads the box once into a local; if no session exists, EnsureSession opens one and
            // the box is read again.
            var currentSession = (Guid)_sessionID;
            if (currentSession == Guid.Empty)
            {
                EnsureSession();
                currentSession = (Guid)_sessionID;
            }
            return currentSession;
        }

        public void PingSession()
        {
            // With no current session the ping is skipped and a session is opened directly.
            var id = (Guid)_sessionID;
            if (id != Guid.Empty)
            {
                using (var con = Instance.GetConnection(id))
                {
                    if (con.Server.PingSession(id))
                    {
                        log.DebugFormat("PingSession. Session is living {0}", id);
                        // session is ok
                        return;
                    }
                }
                // Clears only this ID, so a session another thread already swapped in survives;
                // EnsureSession then opens a replacement.
                DiscardSession(id);
            }
            EnsureSession();
        }

        private void EnsureSession()
        {
            lock (_lockObj)
            {
                // Second check inside the lock: a thread that waited here may find the session
                // another thread just opened.
                if (_sessionID != null)
                {
                    log.DebugFormat("EnsureSession. Session exists {0}", _sessionID);
                    return;
                }
                log.InfoFormat("EnsureSession. Opening service session...");

                var authData = AuthenticationData.GetServerConfigData();
                using (var discoveryClient = new DiscoveryClient(Instance.DiscoveryServiceUri))
                {
                    // Logs in with the server's configured credentials, reporting this assembly's
                    // version and the WebApp client type.
                    var newSessionId = STSClient.Login(discoveryClient, authData, _webServicesVersion, ClientType.WebApp);
                    Interlocked.Exchange(ref _sessionID, new ValueBox<Guid>(newSessionId));
                    log.InfoFormat("EnsureSession. Opened service sessionID = {0}", newSessionId);
                }
            }
        }

        /// <summary>
        /// Compare-and-clear under the lock: a stale caller whose ID no longer matches leaves the
        /// current session untouched.
        /// </summary>
        public void DiscardSession(Guid knownSessionID)
        {
            lock (_lockObj)
            {
                var currentID = (Guid)_sessionID;
                if (currentID == knownSessionID)
                {
                    log.InfoFormat("DiscardSession. {0}", currentID);
                    Interlocked.Exchange(ref _sessionID, null);
                }
                else
                {
                    log.DebugFormat("DiscardSession. Skip discarding of {0}", knownSessionID);
                }
            }
        }

        #region Connection

        /// <summary>
        /// Each call takes a client from the pool for the core URI; the caller disposes the
        /// returned connection.
        /// </summary>
        internal IDisposableTalbeViaConnection GetConnection(Guid sessionID)
        {
            var client = CoreServiceClient.Pooled(CoreServiceUri);
            return new IDisposableTalbeViaConnection(client, sessionID);
        }

        internal IDisposableTalbeViaConnection GetServiceConnection()
        {
            var sessionID = GetSessionID();
            return GetConnection(sessionID);
        }


        #endregion

        public void CloseSession()
        {
            lock (_lockObj)
            {
                // A failure while closing is only logged.
                try
                {
                    var id = (Guid)_sessionID;
                    if (id == Guid.Empty)
                    {
                        return;
                    }
                    log.InfoFormat("CloseSession. Closing service session {0}...", id);

                    using (var con = GetConnection(id))
                    {
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("CloseSession", ex);
                }

                // Cleared even when the server close failed, so the next GetServiceConnection logs
                // in again.
                _sessionID = null;
            }
        }
    }
}
