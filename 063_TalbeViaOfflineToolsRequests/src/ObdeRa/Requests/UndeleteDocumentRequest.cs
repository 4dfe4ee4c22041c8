/*
 * Holds a document id, a last update time and optional objects to return, and on Execute passes
 * them with the session id to the data manager's UndeleteDocument call, returning its result
 * unchanged.
 */
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Requests;
using System;

namespace ObdeRa.Requests
{
    public class UndeleteDocumentRequest : ICheckedRequest
    {
        private long _documentID;
        private ObjectDataRequest[] _objectsToReturn;
        private DateTime _lastUpdateTime;

        public long DocumentID
        {
            get { return _documentID; }
            set { _documentID = value; }
        }

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        #region ICheckedRequest Members

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        #endregion

        /// <summary>
        /// ObjectsToReturn is not set here, so it stays null and reaches UndeleteDocument as null
        /// unless the property is assigned before Execute.
        /// </summary>
        public UndeleteDocumentRequest(long documentID, DateTime lastUpdateTime)
        {
            _documentID = documentID;
            _lastUpdateTime = lastUpdateTime;
        }

        private UndeleteDocumentRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.UndeleteDocument(sessionId, _documentID, _lastUpdateTime, _objectsToReturn);
        }
        #endregion
    }
}
