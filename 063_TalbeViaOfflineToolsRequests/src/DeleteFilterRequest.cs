/*
 * Holds a filter object ID and the caller's last-update timestamp and, in Execute, passes them
 * with the session ID to IDataManager.DeleteFilter, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteFilterRequest:ICheckedRequest, IRequest
    {
        private int _filterObjID;
        private DateTime _lastUpdateTime;

        public int FilterObjID
        {
            get { return _filterObjID; }
            set { _filterObjID = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public DeleteFilterRequest(int filterObjID, DateTime lastUpdateTime)
        {
            _filterObjID = filterObjID;
            _lastUpdateTime = lastUpdateTime;
        }

        private DeleteFilterRequest()
        {
        }

        /// <summary>
        /// There is no return list here, unlike the document and file deletions, so only the
        /// session, the ID and the timestamp are sent.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.DeleteFilter(sessionId, _filterObjID, _lastUpdateTime);
        }
    }
}
