/*
 * Asks the data manager to lock one object under the session. It can also name extra object data,
 * as ObjectDataRequest entries, to be returned with the result. Execute forwards the id and that
 * list and returns the data manager's result unchanged.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using ObdeRa.Requests;


namespace TalbeVia.Offline.Tools.Requests
{
    public class LockObjectRequest : IRequest, IReturnedObjectsRequest
    {
        private int _objectID;
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        /// <summary>
        /// With this constructor the list of objects to return stays null, and Execute passes null
        /// to LockObject.
        /// </summary>
        public LockObjectRequest(int objectID)
        {
            _objectID = objectID;
        }

        /// <summary>
        /// The array is stored by reference, not copied.
        /// </summary>
        public LockObjectRequest(int objectID, ObjectDataRequest[] objectsToReturn)
        {
            _objectID = objectID;
            _objectsToReturn = objectsToReturn;
        }

        private LockObjectRequest()
        {
        }
        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.LockObject(sessionId, _objectID, _objectsToReturn);
        }

        #endregion
    }
}
