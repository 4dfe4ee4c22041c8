/*
 * Shared base for the request processors below. It holds the session id, local storage, completion
 * event, event sink, local data manager and synchronizer that each processor uses. It also maps
 * server request states onto the simpler ExecuteStatus that those processors return.
 */
namespace TalbeVia.Client.Offline.Sync.Request
{
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Client.Offline;
    using TalbeVia.Client.Offline.Exceptions;
    using TalbeVia.Offline.Common;
    using TalbeVia.Offline.Requests;
    using log4net;
    using System;
    using System.Reflection;

    public class AbstractProcessor
    {
        private static readonly log4net.ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Internal, so processors can only be built inside this assembly. The arguments are stored
        /// as given and are not checked for null.
        /// </summary>
        internal AbstractProcessor(Guid sessionId, ILocalDataStorage localStorage, EventHandler<SyncMethodResult> requestCompleteEvent, IDataLayerEventSink eventSink, ILocalDataManager localDataManager, ISynchronizer sync)
        {
            this.SessionId = sessionId;
            this.LocalDataStorage = localStorage;
            this.OnRequestComplete = requestCompleteEvent;
            this.EventSink = eventSink;
            this.LocalDataManager = localDataManager;
            this.Sync = sync;
        }

        protected static ExecuteStatus ToExecuteStatus(RequestState state)
        {
            // Waiting stays Waiting, and both Completed and CompletedWithErrors count as
            // Completed, so partial errors still finish the request. Any other state throws
            // CheckRequestErrorException instead of returning a status.
            switch (state)
            {
                case RequestState.Waiting:
                    return ExecuteStatus.Waiting;

                case RequestState.Completed:
                case RequestState.CompletedWithErrors:
                    return ExecuteStatus.Completed;
            }
            throw new CheckRequestErrorException("Запрос выполнен с ошибкой либо отменен", _log);
        }

        protected Guid SessionId { get; private set; }

        protected ILocalDataStorage LocalDataStorage { get; private set; }

        protected EventHandler<SyncMethodResult> OnRequestComplete { get; private set; }

        protected IDataLayerEventSink EventSink { get; private set; }

        protected ILocalDataManager LocalDataManager { get; private set; }

        protected ISynchronizer Sync { get; private set; }
    }
}
