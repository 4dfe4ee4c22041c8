/*
 * Forwards report operations to the data manager and identifies the caller by the user ID of their
 * session. The private UserID helper looks up the session, refreshes its access time and returns
 * the user's ID. Every method except EndPrepareReport goes through that helper first. Report
 * preparation is split in two: BeginPrepareReport starts it with a callback and state, and
 * EndPrepareReport passes the IAsyncResult back to collect the ReportResponse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server
{
	/// <summary>
	/// Reports: the data layer prepares them for the caller's user.
	/// </summary>
	public partial class DorvaDor
	{
		private long UserID(Guid sessionGuid)
		{
			var session = GetSession(sessionGuid);
			session.UpdateAccessTime();
			return session.UserData.ID;
		}

		public virtual string GetReports(Guid sessionGuid, int operTypeID)
		{
			return _dataManager.GetReports(UserID(sessionGuid), operTypeID);
		}

		public virtual DataTable GetParameterValuesList(Guid sessionGuid, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField)
		{
			// The user ID goes to the data manager as text, so ID 17 arrives as "17".
			return _dataManager.GetParameterValuesList(UserID(sessionGuid).ToString(), reportID, paramNum, tableName, infoField, keyField, parentField);
		}

		public virtual ReportParameters GetReportParameters(Guid sessionGuid, int reportID, string languagePrefix)
		{
			// The ID is discarded. The call is kept for the session lookup and the access-time
			// refresh it performs.
			UserID(sessionGuid);
			return _dataManager.GetReportParameters(reportID, languagePrefix);
		}

		public virtual ReportParameters GetNewReportParameters(Guid sessionGuid, int reportID, string languagePrefix)
		{
			UserID(sessionGuid);
			return _dataManager.GetNewReportParameters(reportID, languagePrefix);
		}

		public virtual IAsyncResult BeginPrepareReport(BeginPreparingReportRequest request, AsyncCallback callback, object state)
		{
			return _dataManager.BeginPrepareReport(UserID(request.SessionGuid), request.ReportId, request.ReportSessionId, request.Parameters, callback, state);
		}

		public virtual ReportResponse EndPrepareReport(IAsyncResult result)
		{
			// Takes only the IAsyncResult, so no session is looked up or refreshed here.
			return _dataManager.EndPrepareReport(result);
		}

		public virtual void CancelPrepareReport(Guid sessionGuid, Guid reportId)
		{
			_dataManager.CancelPrepareReport(UserID(sessionGuid), reportId);
		}

		public virtual List<Guid> GetCompletedReports(Guid sessionGuid)
		{
			return _dataManager.GetCompletedReports(UserID(sessionGuid));
		}

		public virtual List<ReportInfo> GetReportsState(Guid sessionGuid)
		{
			return _dataManager.GetReportsState(UserID(sessionGuid));
		}

		public virtual ReportResponse CheckReportCompletion(CheckReportCompletionRequest request)
		{
			return _dataManager.CheckReportCompletion(UserID(request.SessionGuid), request.ReportInstanceId);
		}

		public virtual string CheckReportParameters(Guid sessionGuid, int reportID, ReportParameters parameters)
		{
			return _dataManager.CheckReportParameters(UserID(sessionGuid), reportID, parameters);
		}

		public virtual CreateReportResult CreateReport(Guid sessionGuid, int reportID, ReportParameters parameters)
		{
			string fileName;
			// The data manager returns the content and supplies the file name through an out
			// parameter. The two are then paired in CreateReportResult.
			var content = _dataManager.CreateReport(UserID(sessionGuid), reportID, parameters, out fileName);
			return new CreateReportResult(content, fileName);
		}

		public virtual string GetReportLanguages(Guid sessionGuid)
		{
			UserID(sessionGuid);
			return _dataManager.GetReportLanguages();
		}
	}
}
