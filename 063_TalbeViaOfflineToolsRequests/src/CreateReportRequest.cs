/*
 * Pairs a report ID with a ReportParameters value and, in Execute, passes both with the session ID
 * to IDataManager.CreateReport, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CreateReportRequest:IRequest
    {
        private int _reportID;
        private ReportParameters _parameters;

        public int ReportID
        {
            get { return _reportID; }
            set { _reportID = value; }
        }

        public ReportParameters Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public CreateReportRequest(int reportID, ReportParameters parameters)
        {
            _reportID = reportID;
            _parameters = parameters;
        }

        /// <summary>
        /// Private and empty, so an instance made this way has report ID 0 and default parameters
        /// until the properties are set.
        /// </summary>
        private CreateReportRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.CreateReport(sessionId, _reportID, _parameters);
        }
    }
}
