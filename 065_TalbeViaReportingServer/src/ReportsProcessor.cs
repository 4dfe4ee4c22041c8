/*
 * Process registers a TaskContext per report Id, starts PerformTask on a pool task and starts a
 * timer through DelayPreparation. The timer and PerformTask race to complete the same
 * TaskCompletionSource, and whichever calls TrySetResult first decides the answer. If the timer
 * wins, PerformTask later discards its stream and raises ReportReady. A continuation on the pool
 * task removes the context and cancels the TaskCompletionSource if nothing answered. Cancel can
 * reach a report only while its context is still registered.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Reporting.Common;
using log4net;

namespace TalbeVia.Reporting.Server
{
    using CommonTypes = TalbeVia.Common.Interfaces.CommonTypes;

    /// <summary>
    /// Runs each report on a pool task and answers through a TaskCompletionSource. The answer
    /// carries the report stream when preparation ends within WaitingTimeout (a failed report
    /// gets its status and no stream), otherwise CompletedOnServer. Reports not returned in the
    /// answer are handed out through ReportReady.
    /// </summary>
    class ReportsProcessor : IReportsProcessor
    {
        #region Fields

        /// <summary>
        /// Holds only reports whose PerformTask has not yet finished; the continuation set up in
        /// Process removes each entry.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TaskContext> _reportContexts = new ConcurrentDictionary<Guid, TaskContext>();

        /// <summary>
        /// Backing delegate for ReportReady, updated without locks by the custom accessors.
        /// </summary>
        private EventHandler<ReportEventArg> ReportReadyHandler;

        #endregion

        public ReportsProcessor()
        {
            log.Debug("ReportsProcessor ctor вход");

            WaitingTimeout = TimeSpan.FromSeconds(30);

            log.Debug("ReportsProcessor ctor выход");
        }

        #region IReportProcessor

        /// <summary>
        /// Each accessor builds the combined or reduced delegate and swaps it in only if the field
        /// is unchanged, retrying otherwise, so concurrent subscribe and unsubscribe calls are
        /// never lost.
        /// </summary>
        public event EventHandler<ReportEventArg> ReportReady
        {
            add
            {
                EventHandler<ReportEventArg> handler, comparand;
                handler = ReportReadyHandler;
                do
                {
                    comparand = handler;
                    var newHandler = (EventHandler<ReportEventArg>)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler<ReportEventArg>>(ref ReportReadyHandler, newHandler, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler<ReportEventArg> handler, comparand;
                handler = ReportReadyHandler;
                do
                {
                    comparand = handler;
                    var newHandler = (EventHandler<ReportEventArg>)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler<ReportEventArg>>(ref ReportReadyHandler, newHandler, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Defaults to 30 seconds; DelayPreparation truncates it to whole milliseconds.
        /// </summary>
        public TimeSpan WaitingTimeout { get; set; }

        public Task<ReportCompletionResponse> Process(IReport report)
        {
            log.Debug("Process enter");
            
            if (report == null)
            {
                log.Warn("Process. Параметор report не может быть null.");
                throw new ArgumentNullException("report");
            }

            // The report Id becomes the task's AsyncState.
            var tcs = new TaskCompletionSource<ReportCompletionResponse>(report.Id);
            var tokenSource = new CancellationTokenSource();

            var context = new TaskContext
                {
                    CompletionSource = tcs,
                    Report = report,
                    Token = tokenSource
                };

            // A duplicate Id is rejected before any task or timer starts.
            if (!_reportContexts.TryAdd(report.Id, context))
            {
                log.DebugFormat("Ошибка при сохранении отчета в очереди подготовки; reportId= {0}", report.Id);
                throw new ArgumentException("Аргумент с таким ключём уже существует.");
            }

            var perform = Task.Factory.StartNew(PerformTask, context);
            perform.IgnoreExceptions();
            
            // Runs after PerformTask ends, even if it threw. TrySetCanceled has no effect once a
            // result was set, so callers see a canceled task only when neither racer answered.
            perform.ContinueWith(_ =>
                {
                    tcs.TrySetCanceled();
                    TaskContext finished;
                    _reportContexts.TryRemove(report.Id, out finished);
                });

            // The timer starts after PerformTask is queued, so a fast report can answer before the
            // timeout runs.
            context.DelayPreparation(WaitingTimeout);

            log.Debug("Process exit");
            return tcs.Task;
        }

        /// <summary>
        /// Marks the report canceled and sets the token; PerformTask checks the token before and
        /// after Prepare.
        /// </summary>
        public void Cancel(Guid reportId)
        {
            log.Debug("Cancel вход");

            TaskContext context;
            if(!_reportContexts.TryGetValue(reportId, out context))
            {
                log.WarnFormat("Cancel. Отчет {0} не найден в очереди подготовки.", reportId);
                return;
            }
            
            context.Report.Cancel();
            context.Token.Cancel();

            log.Debug("Cancel выход");
        }

        #endregion

        #region Helper

        /// <summary>
        /// Runs on the pool: checks the token, prepares unless canceled, checks the token again,
        /// then answers the caller inline or hands the report to ReportReady.
        /// </summary>
        private void PerformTask(object o)
        {
            log.Info("PerformTask enter");

            var context = o.Cast<TaskContext>();
            var report = context.Report;
            var tcs = context.CompletionSource;

            log.DebugFormat("PerformTask. Begin prepare, ReportSessionId {0}", report.Id);
            if (!CancelPreparation(context))
            {
                report.Prepare();
                log.DebugFormat("PerformTask. Ready , ReportSessionId {0}", report.Id);
            }

            if (CancelPreparation(context))
            {
                log.Info("PerformTask. Подготовка была отменена. Выходим");
            }

            // Goes to ReportReady when the timer already answered, or when the report finished in
            // a non-Ready state as judged by IsCompleted.
            if (tcs.Task.IsCompleted || (report.State.IsCompleted() && report.State != CommonTypes.Reports.ReportState.Ready))
            {
                log.DebugFormat("PerformTask. Task is completed, ReportSessionId {0}", report.Id);
                OnReportReady(report);
                log.DebugFormat("PerformTask. Saved to ReportCollection, ReportSessionId {0}", report.Id);
            }
            else
            {
                log.DebugFormat("PerformTask. Report is ready, ReportSessionId {0}", report.Id);
                bool resultIsSeted = false;
                Stream reportStream = null;
                try
                {
                    // Error gets Stream.Null; any other state asks GetReportStream, which throws
                    // unless Ready and is caught below.
                    reportStream = report.State == CommonTypes.Reports.ReportState.Error ? Stream.Null : report.GetReportStream();
                    var completionStatus = GetReportCompletionStatus(report);
                    resultIsSeted = context.TrySetResult(completionStatus, reportStream);
                }
                catch (Exception e)
                {
                    log.Error("Ошибка получения потока из отчета или обработки результата", e);
                }

                // A false result means the timer answered first or something threw. The unread
                // stream is disposed and the report is raised through ReportReady.
                if (!resultIsSeted)
                {
                    log.Debug("PerformTask. Result doesn't seted. Timeout elpsed earlier");
                    //разворачиваемся и закрываем ресурсы. 
                    if (reportStream != null)
                        reportStream.Dispose();

                    OnReportReady(report);
                    log.DebugFormat("PerformTask. Saved to ReportCollection, ReportSessionId {0}", report.Id);
                }
            }

            log.Info("PerformTask exit");
        }

        /// <summary>
        /// Error maps to CompletedWithError, Canceled to PreparingCanceled, and anything else
        /// (Ready, for one) to CompletedWithInlineReport.
        /// </summary>
        private CommonTypes.Reports.CompletionStatus GetReportCompletionStatus(IReport report)
        {
            switch (report.State)
            {
                case CommonTypes.Reports.ReportState.Error:
                    return CommonTypes.Reports.CompletionStatus.CompletedWithError;
                case CommonTypes.Reports.ReportState.Canceled:
                    return CommonTypes.Reports.CompletionStatus.PreparingCanceled;
                default:
                    return CommonTypes.Reports.CompletionStatus.CompletedWithInlineReport;
            }
        }

        /// <summary>
        /// Besides reporting the token, also cancels the report so its State agrees.
        /// </summary>
        private bool CancelPreparation(TaskContext context)
        {
            if (context.Token.Token.IsCancellationRequested)
            {
                context.Report.Cancel();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copying the delegate to a local first keeps a concurrent unsubscribe from nulling it
        /// between the check and the call.
        /// </summary>
        protected virtual void OnReportReady(IReport report)
        {
            var handler = ReportReadyHandler;
            if (handler != null)
            {
                handler(this, new ReportEventArg(report));
            }
        }

        #endregion

        #region Helper Types

        /// <summary>
        /// Per-report state shared by Process, PerformTask, the timer continuation and Cancel.
        /// </summary>
        private class TaskContext
        {
            public TaskCompletionSource<ReportCompletionResponse> CompletionSource { get; set; }
            public IReport Report { get; set; }
            public CancellationTokenSource Token { get; set; }

            /// <summary>
            /// The timeout is truncated to int milliseconds; 30 s gives 30000.
            /// </summary>
            public void DelayPreparation(TimeSpan timeout)
            {
                var delay = Task.Factory.StartNewDelayed((int)timeout.TotalMilliseconds);
                delay.ContinueWith(_ =>
                    {
                        log.DebugFormat("DelayPreparation. Timeout elapsed. {0}", Report.Id);

                        // Fails harmlessly when PerformTask already answered.
                        var result = TrySetResult(CommonTypes.Reports.CompletionStatus.CompletedOnServer, Stream.Null);
                        if (!result)
                        {
                            log.Debug("DelayTask. Result not seted. Prepare finished before timeout elapsed");
                        }
                    });
                delay.IgnoreExceptions();
            }

            /// <summary>
            /// Both racers answer through here; TaskCompletionSource.TrySetResult succeeds for the
            /// first caller only and returns false for every later one.
            /// </summary>
            public bool TrySetResult(CommonTypes.Reports.CompletionStatus status, Stream reportStream)
            {
                var result = CompletionSource.TrySetResult(new ReportCompletionResponse { Id = Report.Id, Status = status, Report = reportStream });
                return result;
            }
        }

        #endregion

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
