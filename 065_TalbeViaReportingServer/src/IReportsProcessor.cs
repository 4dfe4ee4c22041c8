/*
 * Declares asynchronous report processing that returns a completion response and raises
 * ReportReady, with a settable waiting timeout and cancellation by report id.
 */
using System;
using System.Threading.Tasks;
using TalbeVia.Reporting.Common;

namespace TalbeVia.Reporting.Server
{
    public interface IReportsProcessor
    {
        Task<ReportCompletionResponse> Process(IReport report);

        event EventHandler<ReportEventArg> ReportReady;

        TimeSpan WaitingTimeout { get; set; }

        void Cancel(Guid reportId);
    }
}
