/*
 * Pairs a core service client with a session id and closes that session on the server when asked.
 */
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces;
using System;

namespace TalbeVia.Web.BusinessLogic
{
    public class ITalbeViaConnection
    {
        private readonly ICoreServiceClient _client;
        private Guid _sessionId;

        public ITalbeViaConnection(ICoreServiceClient client, Guid sessionId)
        {
            _client = client;
            _sessionId = sessionId;
        }

        public ICoreServiceClient Server { get { return _client; } }
        
        public Guid SessionID
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        /// <summary>
        /// The id is cleared only after CloseSession returns; if that call throws, the old id
        /// stays.
        /// </summary>
        public void Close()
        {
            Server.CloseSession(SessionID);
            SessionID = Guid.Empty;
        }

    }
}
