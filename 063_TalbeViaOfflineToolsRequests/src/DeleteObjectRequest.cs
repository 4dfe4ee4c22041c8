/*
 * Describes deleting one object by its operation type name, its object type, a CompoundKey for the
 * object and the caller's last-update timestamp. The return list is optional and is set only
 * through its property. Execute forwards all five values with the session ID to
 * IDataManager.DeleteObject and returns that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteObjectRequest : ICheckedRequest, IRequest,IReturnedObjectsRequest
    {
        private string _operationTypeName;

        private string _objectType;

        /// <summary>
        /// This is typed as CompoundKey, unlike the int IDs of the document and file deletions.
        /// </summary>
        private CompoundKey _objectID;

        private ObjectDataRequest[] _objectsToReturn;

        private DateTime _lastUpdateTime;

        public string OperationTypeName
        {
            get { return _operationTypeName; }
            set { _operationTypeName = value; }
        }

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public CompoundKey ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public DeleteObjectRequest(string operationTypeName, string objectType, CompoundKey objectID, DateTime lastUpdateTime)
        {
            _operationTypeName = operationTypeName;
            _objectType = objectType;
            _objectID = objectID;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Private and empty, so only reflection can call it, and every field keeps its default.
        /// </summary>
        private DeleteObjectRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The timestamp comes before the return list here, matching DeleteDocument rather than
            // DeleteCascadeInstruction.
            return dataManager.DeleteObject(sessionId, _operationTypeName, _objectType, _objectID, _lastUpdateTime, _objectsToReturn);
        }
    }
}
