/*
 * Declares a disposable report manager contract: read a report's parameters for a language,
 * prepare a report asynchronously through a Begin/End pair, cancel a preparation, and query a
 * user's completed reports, report states or one report's completion. EndPrepareReport is given
 * the IAsyncResult that BeginPrepareReport returned, following the standard asynchronous pattern.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Transactions;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ReportFR;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer.PerfCounters;
using Microsoft.Practices.Unity;

namespace TalbeVia.Server.DataLayer
{
    public interface IReportManagerFR : IDisposable
    {
        ReportParameters GetReportParameters(int reportId, string languagePrefix);

        IAsyncResult BeginPrepareReport(long userId, int reportId, Guid reportSessionId, ReportParameters parameters, AsyncCallback callback, object state);

        ReportResponse EndPrepareReport(IAsyncResult result);

        void CancelPrepareReport(long userId, Guid reportId);

        List<Guid> GetCompletedReports(long userId);

        List<TalbeVia.Common.Interfaces.CommonTypes.Reports.ReportInfo> GetReportsState(long userId);

        ReportResponse CheckReportCompletion(long userId, Guid reportInstanceId);
    }
}
