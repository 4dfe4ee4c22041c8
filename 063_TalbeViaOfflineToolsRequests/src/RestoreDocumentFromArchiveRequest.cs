/*
 * Asks the data manager to restore one archived document, passing the last update time the caller
 * holds and an optional list of object data to return. Execute forwards these with the session id
 * and returns the result unchanged.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Tools.Requests
{
    public class RestoreDocumentFromArchiveRequest : ICheckedRequest, IRequest, IReturnedObjectsRequest
    {
        private int _documentID;
        private DateTime _lastUpdateTime;
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public int DocumentID
        {
            get { return _documentID; }
            set { _documentID = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public RestoreDocumentFromArchiveRequest(int documentID, DateTime lastUpdateTime)
        {
            _documentID = documentID;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Chains to the two-argument constructor, which sets the id and time first, and then
        /// stores the return list by reference.
        /// </summary>
        public RestoreDocumentFromArchiveRequest(int documentID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn)
            :this(documentID, lastUpdateTime)
        {
            _objectsToReturn = objectsToReturn;
        }

        private RestoreDocumentFromArchiveRequest()
        {
        }
        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // After the two-argument constructor, the return list is null and is sent as null.
            return dataManager.RestoreDocumentFromArchive(sessionId, _documentID, 
                _lastUpdateTime, _objectsToReturn);
        }

        #endregion
    }
}
