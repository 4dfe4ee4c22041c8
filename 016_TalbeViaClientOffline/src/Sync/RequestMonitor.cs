/*
 * Runs a periodic cleanup of locally stored requests. A timer task calls Execute every
 * ExecutionPeriod. Pending, waiting and waiting-for-files requests older than
 * TimeToExecuteRequest, counted from their creation, are cancelled as expired through the
 * synchronizer. Canceled and completed requests are deleted from storage once
 * TimeToCompleteRequest has passed since they executed. StartDispose signals a ManualResetEvent
 * that Execute checks before and during each pass, so a running pass stops early.
 */
namespace TalbeVia.Client.Offline.Sync
{
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Common;
    using TalbeVia.Common.Interfaces.CommonTypes;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using log4net;
    using System;
    using System.Reflection;
    using System.Threading;

    public class RequestMonitor : IRequestMonitor, IDisposableEx, IDisposable
    {
        private readonly ManualResetEvent _disposingHandle;
        private readonly IPeriodicTimerTask _task;
        private readonly ILocalDataStorage _localStorage;
        private readonly ISynchronizer _synchronizer;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The logger name comes from the AdvancedOfflineLogger setting and is used only for debug
        /// listings of whole request arrays.
        /// </summary>
        private static readonly ILog logAdvanced = LogManager.GetLogger(AppSettingsHelper.GetAppSettingsString("AdvancedOfflineLogger", "AdvancedOfflineLogger"));

        public RequestMonitor(ILocalDataStorage localStorage, ISynchronizer syncronizer)
        {
            this.IsDisposing = false;
            this._localStorage = localStorage;
            this._synchronizer = syncronizer;
            // Default values are 60 s to keep finished requests, a 180 s timer period, and 12000 s
            // (200 minutes) before unfinished requests expire.
            this.TimeToCompleteRequest = AppSettingsHelper.GetAppSettingsTimeSpan("TimeToCompleteRequest", TimeSpan.FromSeconds(60.0));
            this.ExecutionPeriod = AppSettingsHelper.GetAppSettingsTimeSpan("ExecutionPeriod", TimeSpan.FromSeconds(180.0));
            this.TimeToExecuteRequest = AppSettingsHelper.GetAppSettingsTimeSpan("TimeToExecuteRequest", TimeSpan.FromSeconds(12000.0));
            // Periodic runs are scheduled from the constructor, so no separate start call is
            // needed.
            this._task = TimerUtils.StartPeriodicTask(this.ExecutionPeriod, new Action(this.Execute));
            this._disposingHandle = new ManualResetEvent(false);
        }

        public void Dispose()
        {
            // Signalling first lets a pass that is already running return early before the timer
            // is stopped and disposed.
            this.StartDispose();
            this._task.Stop();
            this._task.Dispose();
        }

        public void Execute()
        {
            log.Info("Execute, вход");
            // WaitOne(10) waits up to 10 ms for the disposal signal and returns true once it is
            // set, so a signalled monitor skips the whole pass.
            if (!this._disposingHandle.WaitOne(10))
            {
                RequestData[] requests = null;
                LocalRequestState[] states = new LocalRequestState[] { LocalRequestState.Pending, LocalRequestState.Waiting, LocalRequestState.WaitingForFiles };
                requests = this._localStorage.GetRequests(states, -1, -1, false);
                if ((requests != null) && (requests.Length > 0))
                {
                    log.InfoFormat("Execute(105), pending requests {0}", requests.Length);
                    logAdvanced.DebugFormat("Execute Начало отмены запросов requests={0}", new object[] { requests.LogClassArray() });
                    foreach (RequestData request in requests)
                    {
                        if (this._disposingHandle.WaitOne(10))
                        {
                            return;
                        }
                        // Age is measured from CreateTime with local DateTime.Now. With the
                        // default 12000 s, a request created 3 h 30 m ago (12600 s) is cancelled.
                        if ((DateTime.Now - request.CreateTime) > this.TimeToExecuteRequest)
                        {
                            log.InfoFormat("Execute Отменяется запрос request.ID={0}", request.ID);
                            this._synchronizer.CancelRequest(request.ID, RequestCancelReason.Expired);
                        }
                    }
                    log.DebugFormat("Execute Завершение отмены запросов", new object[0]);
                }
                else
                {
                    log.Info("Execute(120), pending requests empty");
                }
                states = new LocalRequestState[] { LocalRequestState.Canceled, LocalRequestState.Completed };
                requests = this._localStorage.GetRequests(states, -1, -1, false);
                if ((requests != null) && (requests.Length > 0))
                {
                    log.InfoFormat("Execute(128), completed requests {0}", requests.Length);
                    logAdvanced.DebugFormat("Execute Начало удаления запросов requests={0}", new object[] { requests.LogClassArray() });
                    foreach (RequestData request2 in requests)
                    {
                        if (this._disposingHandle.WaitOne(10))
                        {
                            return;
                        }
                        // Deletion uses ExecTime instead of CreateTime. With the default of 60 s,
                        // a request completed 90 s ago is removed, while one completed 30 s ago
                        // waits for a later pass.
                        if ((DateTime.Now - request2.ExecTime) > this.TimeToCompleteRequest)
                        {
                            log.InfoFormat("Execute Удаляется запрос request.ID={0}", request2.ID);
                            this._localStorage.DeleteRequest(request2.ID);
                        }
                    }
                    log.DebugFormat("Execute Заверешение удаления запросов ", new object[0]);
                }
                else
                {
                    log.Info("Execute(143), completed requests empty");
                }
                log.Info("Execute, выход");
            }
        }

        public void StartDispose()
        {
            // The event is manual-reset, so once set it stays signalled for every later WaitOne.
            this.IsDisposing = true;
            this._disposingHandle.Set();
        }

        public TimeSpan TimeToExecuteRequest { get; private set; }

        public TimeSpan ExecutionPeriod { get; private set; }

        public TimeSpan TimeToCompleteRequest { get; private set; }

        public bool IsDisposing { get; private set; }

        public WaitHandle DisposingHandle
        {
            get
            {
                return this._disposingHandle;
            }
        }
    }
}
