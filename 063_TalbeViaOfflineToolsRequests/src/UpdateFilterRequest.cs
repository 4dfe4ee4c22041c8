/*
 * Packs a filter id, the new FilterData and the caller's last update time, and Execute hands all
 * three with the session id to the data manager's UpdateFilter, returning its result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class UpdateFilterRequest : ICheckedRequest
    {
        private int _filterID;
        private FilterData _filter;
        private DateTime _lastUpdateTime;
        public int FilterID
        {
            get { return _filterID; }
            set { _filterID = value; }
        }
        public FilterData Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }
        #region ICheckedRequest Members

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        #endregion

        /// <summary>
        /// All three values are stored as given with no checks here, so a null Filter is passed on
        /// to UpdateFilter.
        /// </summary>
        public UpdateFilterRequest(int filterID, FilterData filter, DateTime lastUpdateTime)
        {
            _filterID = filterID;
            _filter = filter;
            _lastUpdateTime = lastUpdateTime;
        }

        private UpdateFilterRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.UpdateFilter(sessionId, _filterID, _filter, _lastUpdateTime);
        }
        #endregion
    }
}
