/*
 * Carries a notice's object id and the last update time the caller holds, and on Execute asks the
 * data manager to move that notice to the archive, returning the result unchanged.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;


namespace TalbeVia.Offline.Tools.Requests
{
    public class MoveNoticeToArchiveRequest : ICheckedRequest, IRequest
    {
        private int _objectID;
        private DateTime _lastUpdateTime;

        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public MoveNoticeToArchiveRequest(int objectID, DateTime lastUpdateTime)
        {
            _objectID = objectID;
            _lastUpdateTime = lastUpdateTime;
        }

        private MoveNoticeToArchiveRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // Both values are forwarded exactly as stored; a default DateTime is passed on as is.
            return dataManager.MoveNoticeToArchive(sessionId, _objectID, _lastUpdateTime);
        }

        #endregion
    }
}
