/*
 * Pairs a report id with a language prefix and, on Execute, asks the data manager for that
 * report's parameters in that language, returning the result unchanged.
 */
using System;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Offline.Common;


namespace TalbeVia.Offline.Tools.Requests
{
    public class GetReportParametersRequest : IRequest
    {
        private int _reportID;
        private string _languagePrefix;

        public int ReportID
        {
            get { return _reportID; }
            set { _reportID = value; }
        }

        public string LanguagePrefix
        {
            get { return _languagePrefix; }
            set { _languagePrefix = value; }
        }

        public GetReportParametersRequest(int reportID, string languagePrefix)
        {
            _reportID = reportID;
            _languagePrefix = languagePrefix;
        }

        private GetReportParametersRequest()
        {
        }

        #region IRequest Members

        /// <summary>
        /// The prefix is forwarded as stored, so a null or empty prefix reaches the data manager
        /// unchanged.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetReportParameters(sessionId, _reportID, _languagePrefix);
        }

        #endregion
    }
}
