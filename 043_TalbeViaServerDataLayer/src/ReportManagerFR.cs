/*
 * Adapts the report manager interface to the reporting server. BeginPrepareReport copies the
 * caller's parameters into a reporting ReportRequest and starts it asynchronously.
 * EndPrepareReport and CheckReportCompletion turn the server's completion response into a
 * ReportResponse. Every server call goes through the Accessor property, while parameter lookup
 * does not touch the reporting server at all.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Reporting.Common;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Reporting;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Default Fast Report manager: prepares reports on the reporting server through
    /// <see cref="ReportingAccessor"/>, which connects on first use. Report parameters are read
    /// as for the other reports (<see cref="ReportManager"/>).
    /// </summary>
    internal sealed class ReportManagerFR : IReportManagerFR
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDataManagerEx _dataManager;
        /// <summary>
        /// One accessor per manager, created with no connection; it is disposed together with the
        /// manager.
        /// </summary>
        private readonly ReportingAccessor _accessor = new ReportingAccessor();

        public ReportManagerFR(IDataManagerEx dataManager)
        {
            _dataManager = dataManager;
        }

        /// <summary>
        /// Init runs on every access, before each server call, and gets the data manager kept from
        /// the constructor.
        /// </summary>
        private ReportingAccessor Accessor
        {
            get
            {
                _accessor.Init(_dataManager);
                return _accessor;
            }
        }

        public ReportParameters GetReportParameters(int reportId, string languagePrefix)
        {
            // A new ReportManager is made for each call, so nothing from the lookup is cached
            // here.
            return new ReportManager(_dataManager).GetReportParameters(reportId, languagePrefix);
        }

        public IAsyncResult BeginPrepareReport(long userId, int reportId, Guid reportSessionId, ReportParameters parameters, AsyncCallback callback, object state)
        {
            log.DebugFormat("BeginPrepareReport user={0}, report={1}, session={2}", userId, reportId, reportSessionId);
            var request = new ReportRequest
            {
                UserId = userId,
                TemplateId = reportId,
                ReportSessionId = reportSessionId,
                Parameters = new List<TalbeVia.Reporting.Common.ReportParameter>()
            };
            // With null parameters the request is sent with an empty, not a null, parameter list.
            if (parameters != null)
            {
                // Both namespaces define ReportParameter, hence the full names; the source items
                // are enumerated through this cast.
                foreach (TalbeVia.CommonTypes.ReportParameter p in (IEnumerable<TalbeVia.CommonTypes.ReportParameter>)parameters)
                {
                    // TypeControl becomes Type and the value is sent as text: a value of 42
                    // arrives as "42", and a null value stays null.
                    request.Parameters.Add(new TalbeVia.Reporting.Common.ReportParameter
                    {
                        Title = p.Title,
                        Type = p.TypeControl,
                        Value = p.Value == null ? null : p.Value.ToString()
                    });
                }
            }
            request.PrepareTransferWithStream();
            return Accessor.BeginPrepareReport(request, callback, state);
        }

        public ReportResponse EndPrepareReport(IAsyncResult result)
        {
            // The result must come from BeginPrepareReport on this manager; a null completion
            // response gives a null ReportResponse.
            return ToResponse(Accessor.EndPrepareReport(result));
        }

        public void CancelPrepareReport(long userId, Guid reportId)
        {
            Accessor.CancelPrepareReport(userId, reportId);
        }

        public List<Guid> GetCompletedReports(long userId)
        {
            return Accessor.GetCompletedReports(userId);
        }

        public List<ReportInfo> GetReportsState(long userId)
        {
            return Accessor.GetReportsState(userId);
        }

        public ReportResponse CheckReportCompletion(long userId, Guid reportInstanceId)
        {
            return ToResponse(Accessor.CheckReportCompletion(new ReportCompletionRequest { UserId = userId, Id = reportInstanceId }));
        }

        private static ReportResponse ToResponse(ReportCompletionResponse response)
        {
            if (response == null)
            {
                return null;
            }
            return new ReportResponse { Status = response.Status, Id = response.Id, UserId = response.UserId, Report = response.Report };
        }

        public void Dispose()
        {
            // Uses the field rather than Accessor, so disposing does not call Init.
            _accessor.Dispose();
        }
    }
}
