/*
 * Carries an operation type id and, on Execute, asks the data manager for the reports linked to it
 * under the given session, returning the result unchanged.
 */
using System;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Offline.Common;


namespace TalbeVia.Offline.Tools.Requests
{
    public class GetReportsRequest : IRequest
    {
        private int _operTypeID;

        public int OperTypeID
        {
            get { return _operTypeID; }
            set { _operTypeID = value; }
        }

        public GetReportsRequest(int operTypeID)
        {
            _operTypeID = operTypeID;
        }

        private GetReportsRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetReports(sessionId, _operTypeID);
        }

        #endregion
    }
}
