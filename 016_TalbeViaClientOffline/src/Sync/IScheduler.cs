/*
 * Scheduler contract with a settable ISynchronizer and a completion handler shaped like an event
 * handler; PostProcessAction lists outcomes, several of them conditioned on being last.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline.Sync
{
    public interface IScheduler : IDisposableEx
    {
        void OnRequestCompleted(object sender, SyncMethodResult dataResult);
        ISynchronizer Synchronizer { get; set; }
        void Validate();
        void Start();
    }

    public enum PostProcessAction
    {
        Continue,
        Complete,
        CompleteAndRemove,
        Fail,
        CompleteIfLast,
        RemoveIfLast,
        FailIfLast
    }
}
