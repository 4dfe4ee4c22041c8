/*
 * Serializable settings for reaching a document server: host, port, protocol code, send and
 * receive timeouts, client system ID.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    [Serializable]
    public class DocumentServerInfo
    {
        public string ServerHost { get; set; }
        public int ServerPort { get; set; }
        public int Protocol { get; set; }
        public int SendTimeout { get; set; }
        public int ReceiveTimeout { get; set; }
        public int ClientSystemID { get; set; }
    }
}
