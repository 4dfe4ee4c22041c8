using System;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Event data for a failed connection; Handled is a setter, so handlers report back through the
    /// same instance.
    /// </summary>
    public class ConnectionFailureArgs : EventArgs
    {
        /// <summary>
        /// Куда пытались подключиться.
        /// </summary>
        public Uri ServerAddress { get; set; }

        /// <summary>
        /// Если true, то клиент имеет возможность переподключиться.
        /// </summary>
        public bool Handled { get; set; }
        /// <summary>
        /// Токен от плохого соединения.
        /// </summary>
        public byte[] Token {get;set;}
        
        /// <summary>
        /// The result of the connection check that caused the failure.
        /// </summary>
        public ConnectionCheckResult FailureReason { get; set; }
    }
}
