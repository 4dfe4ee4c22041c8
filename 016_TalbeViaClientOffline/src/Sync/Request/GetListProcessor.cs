/*
 * Turns a queued list request into a server call and wraps the returned DataSet as a sync result.
 * Execute deserializes the parameters from RequestData.Content and uses IsNamedList to choose
 * between a named-list fetch and an object-list fetch. Both fetches return Waiting when the server
 * gives back no tables and throw when the expected table is absent. Otherwise they build a
 * completed SyncMethodResult. Check polls the server for the state of a request sent earlier and
 * builds the result from the returned data once that state maps to Completed. On every completed
 * path, if the synchronizer is disposing, the result is also serialized into local storage under
 * the request ID.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using Talbevia.Client.CommonTypes;

using log4net;

#endregion

namespace TalbeVia.Client.Offline.Sync.Request
{
    public class GetListProcessor
        : AbstractProcessor, IRequestProcessor
    {
        /// <summary>
        /// One logger shared by all instances and named after the declaring type.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        internal GetListProcessor(Guid sessionId,
            ILocalDataStorage localStorage, EventHandler<SyncMethodResult> requestCompleteEvent,
            IDataLayerEventSink eventSink, ILocalDataManager localDataManager, ISynchronizer sync) :
            base(sessionId, localStorage, requestCompleteEvent, eventSink, localDataManager, sync)
        {
        }

        /// <summary>
        /// Returns null when the request has no content, and Execute treats that as Waiting rather
        /// than as an error. Otherwise Content must hold a binary-serialized GetListProcessorData,
        /// or the cast throws.
        /// </summary>
        private static GetListProcessorData GetSerialaizedParams(RequestData request)
        {
            if (request.Content == null)
            {
                return null;
            }
            BinarySerializer aSerializer = new BinarySerializer();
            return (GetListProcessorData)aSerializer.Deserialize(request.Content);
        }

        private ExecuteStatus ProcessNamedListRequest(RequestData request, GetListProcessorData requestParams, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            DateTime startTime = DateTime.UtcNow;
            log.InfoFormat("NamedList: entity {0}, id {1}, list {2}, group {3}", requestParams.ObjectType, requestParams.ObjectID, requestParams.ListName, requestParams.Group);
            log.DebugFormat("id {0}, data: {1}", request.ID, requestParams);

            // Set before the server call so that the Waiting return leaves the out parameter
            // assigned.
            result = null;
            DataSet aDataSet = connection.GetNamedList(SessionId, request.ID,
                requestParams.ObjectType, requestParams.ObjectID, requestParams.ListName, requestParams.Group,
                requestParams.Constraint, 0, -1, -1);
            // A null DataSet, or one with no tables, counts as not ready yet: the caller gets
            // Waiting and result stays null.
            if (aDataSet == null || (aDataSet.Tables.Count == 0))
            {
                return ExecuteStatus.Waiting;
            }
            
            // The answer must carry a table named after the requested list. Any other shape is
            // thrown as an error instead of being retried.
            if (!aDataSet.Tables.Contains(requestParams.ListName))
            {
                throw new TalbeVia.Common.Interfaces.Exceptions.LoggedException($"{"ProcessNamedListRequest"}: Ошибка получения данных. По запросу ID={request.ID} результат не содержит необходимой таблицы {requestParams.ListName}", log);

            }
            result = new SyncMethodResult()
            {
                Data = aDataSet,
                Request = request,
                Source = request.Source,
                RequestCompleted = true
            };
            // While the synchronizer is disposing, the result is also binary-serialized and handed
            // to LocalDataStorage.SetRequestResult, keyed by request.ID.
            if (Sync != null && Sync.IsDisposing)
            {
                BinarySerializer aSerializer = new BinarySerializer();
                LocalDataStorage.SetRequestResult(request.ID, aSerializer.Serialize(result));
            }

            // The timing covers the server call and the result handling, measured from the
            // startTime taken at method entry.
            LogLongRequest(startTime, requestParams, aDataSet);

            return ExecuteStatus.Completed;
        }

        private ExecuteStatus ProcessObjectListRequest(RequestData request, GetListProcessorData requestParams, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            DateTime startTime = DateTime.UtcNow;
            log.InfoFormat("ObjectList: entity {0}, id {1}, list {2}, group {3}", requestParams.ObjectType, requestParams.ObjectID, requestParams.ListName, requestParams.Group);
            log.DebugFormat("id {0}, data: {1}", request.ID, requestParams);

            // This follows the same flow as the named-list path, but it asks for objects of
            // ObjectType filtered by Group, Members and Constraint. The expected table is named
            // after ObjectType instead of ListName.
            DataSet xxResult = connection.GetObjectList(SessionId, request.ID,
                requestParams.ObjectType, requestParams.Group, requestParams.Members, requestParams.Constraint, 0, -1, -1, null);
            
            result = null;
            if (xxResult == null || (xxResult.Tables.Count == 0) )
            {
                return ExecuteStatus.Waiting;
            }
            if (!xxResult.Tables.Contains(requestParams.ObjectType))
            {
                throw new TalbeVia.Common.Interfaces.Exceptions.LoggedException($"{"GetObjectProcessor.Execute"}: Ошибка получения данных. По запросу ID={request.ID} результат не содержит необходимой таблицы {requestParams.ObjectType}", log);
            }
            result = new SyncMethodResult()
            {
                Data = xxResult,
                Request = request,
                Source = request.Source,
                RequestCompleted = true
            };
            if (Sync != null && Sync.IsDisposing)
            {
                BinarySerializer aSerializer = new BinarySerializer();
                LocalDataStorage.SetRequestResult(request.ID, aSerializer.Serialize(result));
            }

            LogLongRequest(startTime, requestParams, xxResult);

            return ExecuteStatus.Completed;
        }

        private static void LogLongRequest(DateTime startTime, GetListProcessorData requestParams, DataSet resultDataSet)
        {
            // Taking UtcNow at both ends keeps the duration free of local clock shifts.
            TimeSpan duration = DateTime.UtcNow - startTime;

            // A call longer than three seconds is logged as a warning with a row count; for
            // example, a 4.7 s call logs duration 4s because the long cast truncates TotalSeconds.
            // A shorter call only writes the raw TimeSpan at debug level.
            if (duration > TimeSpan.FromSeconds(3))
            {
                // The row count falls back to zero when there is no DataSet or when it has no
                // table named ListName.
                int rowCount = (resultDataSet == null) ? 0 : 
                    (resultDataSet.Tables.Contains(requestParams.ListName) ? resultDataSet.Tables[requestParams.ListName].Rows.Count : 0);
                // The placeholders are not in argument order: {3} is the duration and {4} is the
                // group.
                log.WarnFormat("long request: duration {3}s, entity {0}, id {1}, list {2}, group {4}, rowCount {5}", 
                    requestParams.ObjectType, requestParams.ObjectID, requestParams.ListName, (long)duration.TotalSeconds, requestParams.Group, rowCount);
            }
            else
            {
                log.DebugFormat("duration {0}", duration);
            }
        }

        public ExecuteStatus Execute(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            result = null;
            GetListProcessorData requestParams = GetSerialaizedParams(request);
            // Missing parameters give Waiting, not a failure.
            if (requestParams == null)
            {
                return ExecuteStatus.Waiting;
            }
            // IsNamedList alone picks the server call, and both branches follow the same return
            // and result contract.
            if (requestParams.IsNamedList)
            {
                return ProcessNamedListRequest(request, requestParams, connection, out result);
            }
            else
            {
                return ProcessObjectListRequest(request, requestParams, connection, out result);
            }
        }

        public ExecuteStatus Check(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            log.InfoFormat("GetListProcessor.Check вход {0}", request.ID);
            result = null;
            // Polls the server for the state of a request sent earlier. A null answer means
            // nothing is known yet and yields Waiting.
            RequestResult checkResult = connection.GetRequestState(SessionId, request.ID);
            if (checkResult == null)
            {
                return ExecuteStatus.Waiting;
            }
            // The server state is mapped through the base-class helper. Only Completed builds a
            // result; any other status is returned with result left null.
            ExecuteStatus status = ToExecuteStatus(checkResult.State);

            if (status == ExecuteStatus.Completed)
            {
                // Here the data comes from checkResult.Data, not from a fresh list call, and no
                // table check is made.
                result = new SyncMethodResult()
                {
                    Data = checkResult.Data,
                    Request = request,
                    Source = request.Source,
                    RequestCompleted = true
                };
                if (Sync != null && Sync.IsDisposing)
                {
                    BinarySerializer aSerializer = new BinarySerializer();
                    LocalDataStorage.SetRequestResult(request.ID, aSerializer.Serialize(result));
                }
            }
            log.InfoFormat("GetListProcessor.Check выход");
            return status;
        }
    }
}
