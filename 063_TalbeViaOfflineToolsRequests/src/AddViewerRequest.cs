/*
 * Wraps one object ID as a request whose Execute passes it, with the caller's session ID, to
 * IDataManager.AddViewer and returns that call's result unchanged.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class AddViewerRequest:IRequest
    {
        private int _objectID;
        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public AddViewerRequest(int objectID)
        {
            _objectID = objectID;
        }

        /// <summary>
        /// Private and empty, so only reflection can create an instance this way, and ObjectID then
        /// stays 0 until it is set.
        /// </summary>
        private AddViewerRequest()
        {
            
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.AddViewer(sessionId, _objectID);
        }
    }
}
