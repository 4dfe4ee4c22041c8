using Talbevia.Client.CommonTypes;

namespace TalbeVia.Connection.Offline
{
    /// <summary>
    /// Provides asynchronous API implementing by Server directly (as Web Service)
    /// </summary>
    public interface IAsyncAccessServerWrapper : IAsyncAccessServer
    {
        bool IsServerOpen { get; }
        /// <summary>
        /// Stores the server used for asynchronous calls; IsServerOpen reports whether it is
        /// available.
        /// </summary>
        void SaveServer(IAsyncAccessServer server);
    }
}
