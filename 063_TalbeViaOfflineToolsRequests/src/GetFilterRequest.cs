/*
 * Holds a filter ID and, in Execute, passes it with the session ID to IDataManager.GetFilter,
 * returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class GetFilterRequest:IRequest
    {
        private int _filterID;

        public int FilterID
        {
            get { return _filterID; }
            set { _filterID = value; }
        }

        public GetFilterRequest(int filterID)
        {
            _filterID = filterID;
        }

        /// <summary>
        /// Private and empty, so FilterID is 0 for such an instance.
        /// </summary>
        private GetFilterRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetFilter(sessionId, _filterID);
        }
    }
}
