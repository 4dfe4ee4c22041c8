/*
 * Describes a DeleteObjectLogical call for one object by its operation type name, its object type,
 * a CompoundKey and the caller's last-update timestamp, plus an optional return list that is set
 * only through its property. Execute forwards all five values with the session ID to
 * IDataManager.DeleteObjectLogical and returns that result. Its fields and constructor match
 * DeleteObjectRequest, and only the data manager method differs.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Requests;

namespace ObdeRa.Requests
{
    public class DeleteObjectLogicalRequest : ICheckedRequest, IRequest, IReturnedObjectsRequest
    {
        private string _operationTypeName;

        private string _objectType;

        private CompoundKey _objectID;

        /// <summary>
        /// This is null after construction because the constructor does not take it.
        /// </summary>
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

        public DeleteObjectLogicalRequest(string operationTypeName, string objectType, CompoundKey objectID,
            DateTime lastUpdateTime)
        {
            _operationTypeName = operationTypeName;
            _objectType = objectType;
            _objectID = objectID;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Private and empty, so only reflection can call it.
        /// </summary>
        private DeleteObjectLogicalRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The timestamp comes before the return list, as in DeleteObjectRequest.
            return dataManager.DeleteObjectLogical(sessionId, _operationTypeName, _objectType, _objectID, _lastUpdateTime, _objectsToReturn);
        }
    }
}
