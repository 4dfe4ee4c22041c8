/*
 * Runs requests whose content is sent to the server in serialized form, and turns the server's
 * RequestResult into a SyncMethodResult. Execute submits the request and Check polls its state.
 * Both pass the reply to one shared routine that maps the state and, on completion, deserializes
 * the light data.
 */
namespace TalbeVia.Client.Offline.Sync.Request
{
    using Talbevia.Client.CommonTypes;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.CommonTypes;
    using TalbeVia.Offline.Common;
    using TalbeVia.Offline.Requests;
    using System;

    public class SerializedProcessor : AbstractProcessor, IRequestProcessor
    {
        internal SerializedProcessor(Guid sessionId, ILocalDataStorage localStorage, EventHandler<SyncMethodResult> requestCompleteEvent, IDataLayerEventSink eventSink, ILocalDataManager localDataManager, ISynchronizer sync)
            : base(sessionId, localStorage, requestCompleteEvent, eventSink, localDataManager, sync)
        {
        }

        private ExecuteStatus BaseExecuteSerializedRequest(RequestData request, RequestResult requestResult, IAsyncAccessServer connection, out SyncMethodResult syncMethodResult)
        {
            ProcessRequestResult result = null;
            syncMethodResult = null;
            // A null reply from the server leaves the request Waiting, with no result.
            if (requestResult == null)
            {
                return ExecuteStatus.Waiting;
            }
            // This mapping throws for error or cancelled states, so only Waiting and Completed
            // reach the lines below.
            ExecuteStatus status = ToExecuteStatus(requestResult.State);
            if (status == ExecuteStatus.Completed)
            {
                Serializer serializer = new Serializer();
                // A missing or wrongly typed serialized payload still completes the request, just
                // without LightData.
                if (requestResult.SerializedResult != null)
                {
                    result = serializer.Deserialize(requestResult.SerializedResult) as ProcessRequestResult;
                }
                syncMethodResult = new SyncMethodResult();
                if (result != null)
                {
                    syncMethodResult.LightData = result.LightData;
                }
                syncMethodResult.Request = request;
                syncMethodResult.RequestResult = requestResult;
                syncMethodResult.Source = request.Source;
                syncMethodResult.RequestCompleted = true;
                // During shutdown the finished result is also written to local storage in binary
                // form, keyed by request id, so it is kept even if no one handles it now.
                if ((this.Sync != null) && this.Sync.IsDisposing)
                {
                    BinarySerializer binarySerializer = new BinarySerializer();
                    this.LocalDataStorage.SetRequestResult(request.ID, binarySerializer.Serialize(syncMethodResult));
                }
            }
            return status;
        }

        public ExecuteStatus Check(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            RequestResult requestResult = connection.GetRequestState(base.SessionId, request.ID);
            return this.BaseExecuteSerializedRequest(request, requestResult, connection, out result);
        }

        public ExecuteStatus Execute(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            // The request content is sent together with its Contains and Depends lists.
            RequestResult requestResult = connection.ExecuteRequest(base.SessionId, request.ID, request.Content, request.Contains, request.Depends);
            return this.BaseExecuteSerializedRequest(request, requestResult, connection, out result);
        }
    }
}
