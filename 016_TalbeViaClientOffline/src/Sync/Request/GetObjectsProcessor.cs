/*
 * Fetches a batch of objects by ID for a queued request and wraps them as a sync result. Execute
 * deserializes GetObjectsProcessorData from the request content and calls GetObjects on the server
 * connection. It returns Waiting when the parameters are missing or no objects come back. Check
 * polls the server state of a request sent earlier and, once that state maps to Completed, builds
 * the result from the objects the server reports. On both completed paths the result is also
 * serialized into local storage under the request ID while the synchronizer is disposing.
 */
#region Using Directives

using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using Talbevia.Client.CommonTypes;
using log4net;

#endregion

namespace TalbeVia.Client.Offline.Sync.Request
{
    public class GetObjectsProcessor
        : AbstractProcessor, IRequestProcessor
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        internal GetObjectsProcessor(Guid sessionId,
            ILocalDataStorage localStorage, EventHandler<SyncMethodResult> requestCompleteEvent,
            IDataLayerEventSink eventSink, ILocalDataManager localDataManager, ISynchronizer sync)
            : base(sessionId, localStorage, requestCompleteEvent, eventSink, localDataManager, sync)
        {
        }

        /// <summary>
        /// Null content yields null, which Execute reports as Waiting. Otherwise the content must
        /// deserialize to GetObjectsProcessorData, or the cast throws.
        /// </summary>
        private static GetObjectsProcessorData GetSerializedParams(RequestData request)
        {
            if (request.Content == null)
            {
                return null;
            }
            BinarySerializer aSerializer = new BinarySerializer();
            return (GetObjectsProcessorData)aSerializer.Deserialize(request.Content);
        }

        public ExecuteStatus Execute(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            log.DebugFormat("Execute: {0}", request.ID);

            // The start time is taken before deserialization, so the logged duration includes it.
            DateTime startTime = DateTime.UtcNow;
            
            result = null;
            GetObjectsProcessorData requestParams = GetSerializedParams(request);
            if (requestParams == null)
            {
                return ExecuteStatus.Waiting;
            }

            log.Info($"entity {requestParams.ObjectType}, group {requestParams.Group}, ids: {requestParams.IDList.LogShort()}");

            // The as-cast leaves members null when Members is not a string array, and that null is
            // passed to the server as is.
            string[] members = requestParams.Members as String[];
            ObjectData[] objects = connection.GetObjects(SessionId, request.ID,
                requestParams.ObjectType, requestParams.IDList, requestParams.Group, members, requestParams.Childs);
            // Both null and an empty array count as not ready, so a request whose IDs yield no
            // objects returns Waiting on each call.
            if (objects == null || objects.Length == 0)
            {
                return ExecuteStatus.Waiting;
            }

            result = new SyncMethodResult()
            {
                Request = request,
                ObjectData = objects,
                Source = request.Source,
                RequestCompleted = true
            };
            // While the synchronizer is disposing, the result is also serialized and stored
            // through LocalDataStorage under request.ID.
            if (Sync != null && Sync.IsDisposing)
            {
                BinarySerializer aSerializer = new BinarySerializer();
                LocalDataStorage.SetRequestResult(request.ID, aSerializer.Serialize(result));
            }

            LogLongRequest(startTime, requestParams);

            return ExecuteStatus.Completed;
        }

        private static void LogLongRequest(DateTime startTime, GetObjectsProcessorData requestParams)
        {
            TimeSpan duration = DateTime.UtcNow - startTime;

            // The warning threshold here is one second, tighter than the three seconds the list
            // processor uses; for example, 1.5 s logs as duration 1s after the long cast truncates
            // it.
            if (duration > TimeSpan.FromSeconds(1))
            {
                log.WarnFormat("long request: duration {3}s, entity {0}, group {1}, ids: {2}", 
                    requestParams.ObjectType, requestParams.Group, requestParams.IDList.LogShort(), (long)duration.TotalSeconds);
            }
            else
            {
                log.DebugFormat("duration {0}", duration);
            }
        }

        public ExecuteStatus Check(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            log.InfoFormat("Check: {0}", request.ID);

            result = null;
            // A null state answer gives Waiting with result left null.
            RequestResult serverResult = connection.GetRequestState(SessionId, request.ID);
            if (serverResult == null)
            {
                return ExecuteStatus.Waiting;
            }
            ExecuteStatus status = ToExecuteStatus(serverResult.State);
            // Only Completed yields a result. Its objects come from RequestedObjects, and unlike
            // Execute there is no check for an empty array.
            if (status == ExecuteStatus.Completed)
            {
                result = new SyncMethodResult()
                {
                    Request = request,
                    ObjectData = serverResult.RequestedObjects,
                    Source = request.Source,
                    RequestCompleted = true
                };
                if (Sync != null && Sync.IsDisposing)
                {
                    BinarySerializer aSerializer = new BinarySerializer();
                    LocalDataStorage.SetRequestResult(request.ID, aSerializer.Serialize(result));
                }
            }

            log.Info("Check выход");
            return status;
        }
    }
}
