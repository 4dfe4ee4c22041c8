/*
 * Sync engine contract. It initialises with an address and a token, starts, waits for the first
 * load and processes requests. It adds or removes per-member sync, cancels requests, and raises
 * failure and completion events.
 */
using System;
using TalbeVia.Client.Offline.Sync;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline
{
    public interface ISynchronizer : IDisposableEx
    {
        ISyncPolicy SyncPolicy { get; }
        void Init(string dorvaDorUri, byte[] token);
        void Start();
        void WaitForInitialLoad();
        void ProcessRequests();

        void SyncObject(string entityName, CompoundKey key, string memberName);
        void RemoveSync(string entityName, CompoundKey key, string memberName);

        bool CancelRequest(Guid id, RequestCancelReason reason);

        ILocalDataManager LocalDataManager { get; set; }

        event EventHandler<ConnectionFailureArgs> OnConnectionFailure;
        /// <summary>
        /// IScheduler.OnRequestCompleted has the matching (object, SyncMethodResult) signature, so
        /// it can be attached to this event.
        /// </summary>
        event EventHandler<SyncMethodResult> OnRequestCompleted;
    }
}
