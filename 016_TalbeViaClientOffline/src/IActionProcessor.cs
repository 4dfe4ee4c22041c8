/*
 * Handles a SchedulerItem in two calls, GetRequest and ProcessData, the latter taking a
 * SyncMethodResult and a completion flag.
 */
using TalbeVia.Client.Offline.Sync;

namespace TalbeVia.Client.Offline
{
    public interface IActionProcessor
    {
        ProcessResult GetRequest(SchedulerItem item);
        ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted);
    }
}
