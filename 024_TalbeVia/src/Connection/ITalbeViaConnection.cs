/*
 * Declares the client-side contract for a server connection. It covers setup from server data or
 * endpoint URIs, authentication or registration of a session, preparing and executing requests
 * that carry streams, a login token, connection data, and closing. PrepareRequest returns the
 * IRequestProcessing object that ExecuteRequest takes.
 */
using System;
using System.Collections.Generic;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.CommonTypes;

namespace TalbeVia.Connection
{
    public interface ITalbeViaConnection
    {
        /// <summary>
        /// Get new proxy for server
        /// </summary>
        IDorvaDorExtension Server { get; }

        string ServerUrl { get; }
        Guid SessionID { get; }
        bool IsReadyToUse { get; }
        string DiscoveryServiceUrl { get; }

        void Initialize(ServerData serverData);
        void Authenticate(AuthenticationData data, string version, ClientType agent);
        void ChangePassword(ChangePasswordData data);
        /// <summary>
        /// The request text and its stream sources go in together, so any attached streams are
        /// fixed when the request is prepared.
        /// </summary>
        IRequestProcessing PrepareRequest(string requestText, IEnumerable<StreamSource> streams);
        bool ExecuteRequest(IRequestProcessing requestMonitor);
        void Close();
        void RestartRequestTimer();
        byte[] GetLoginToken();
        ConnectionData GetConnectionData();
        void InitServerObject(string serverEndpointUri, string discoveryServiceEndpointUri, bool ping);
        void RegisterNewSession(ConnectionData data, string version, Guid session, ClientType agent);
    }
}
