/*
 * Pairs a request with the server connection it should run against, and defers the actual work to
 * a delegate that callers attach later.
 */
namespace TalbeVia.Client.Offline.Sync
{
    using Talbevia.Client.CommonTypes;
    using System;

    public class QueueItem
    {
        private RequestData _request;
        private IAsyncAccessServer _connection;

        public QueueItem(RequestData request, IAsyncAccessServer connection)
        {
            this._request = request;
            this._connection = connection;
        }

        public void Execute()
        {
            // Execute does nothing while no Action is set, so an item can be queued before its
            // handler is known.
            if (this.Action != null)
            {
                this.Action(this._request, this._connection);
            }
        }

        public Action<RequestData, IAsyncAccessServer> Action { get; set; }

        public RequestData Request()
        {
            return this._request;
        }
    }
}
