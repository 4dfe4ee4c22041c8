/*
 * Scheduler storage. Items are read, set, run, completed and removed by ScheduleKey or by request
 * Guid, and keys are converted each way between ScheduleKey and ScheduleKeyInfo.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline
{
    public interface ISchedulerDataStorage
    {
        SchedulerItem GetItem(ScheduleKey key);
        SchedulerItem GetItemByRequestID(Guid requestId);
        RequestData[] GetItemRequests(ScheduleKey key);
        SchedulerItem[] GetItemsToRun(DateTime startBefore);
        /// <summary>
        /// options defaults to SetItemOptions.Default, so callers may omit it.
        /// </summary>
        void SetItem(ScheduleKey key, SyncActions action, DateTime nextRun, SetItemOptions options = SetItemOptions.Default);
        Guid[] RunItem(ScheduleKey key, int status, CreateRequestData[] requests);
        bool CompleteItem(ScheduleKey key, DateTime nextRun, DateTime lastRun, bool succeed);
        void RemoveItem(ScheduleKey key);
        /// <summary>
        /// TranslateKey and TranslateSchedulerKey convert in opposite directions between the two
        /// key types.
        /// </summary>
        ScheduleKey TranslateKey(ScheduleKeyInfo keyInfo);
        ScheduleKeyInfo TranslateSchedulerKey(ScheduleKey key);
        ObjectHeader[] GetObjectsToReload();
        bool IsLastRequest(ScheduleKey key, Guid requestID);
        RequestData[] GetRequestsByObjectId(BusinessObjectKey[] ids, bool includeData);
    }
}
