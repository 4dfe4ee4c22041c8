/*
 * Carries one object id and, on Execute, asks the data manager to remove a viewer for that object
 * under the session, returning the result unchanged.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;

namespace TalbeVia.Offline.Tools.Requests
{
    public class RemoveViewerRequest : IRequest
    {
        private int _objectID;

        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public RemoveViewerRequest(int objectID)
        {
            _objectID = objectID;
        }

        private RemoveViewerRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.RemoveViewer(sessionId, _objectID);
        }

        #endregion
    }
}
