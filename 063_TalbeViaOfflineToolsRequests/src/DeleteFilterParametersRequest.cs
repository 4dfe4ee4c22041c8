/*
 * Holds a filter ID and the caller's last-update timestamp and, in Execute, passes them with the
 * session ID to IDataManager.DeleteFilterParameters, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteFilterParametersRequest:ICheckedRequest, IRequest
    {
        private int _filterID;
        /// <summary>
        /// Whatever timestamp the caller captured is sent as is, and an instance from the private
        /// constructor carries DateTime.MinValue.
        /// </summary>
        private DateTime _lastUpdateTime;

        public int FilterID
        {
            get { return _filterID; }
            set { _filterID = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public DeleteFilterParametersRequest(int filterID, DateTime lastUpdateTime)
        {
            _filterID = filterID;
            _lastUpdateTime = lastUpdateTime;
        }

        private DeleteFilterParametersRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.DeleteFilterParameters(sessionId, _filterID, _lastUpdateTime);
        }
    }
}
