/*
 * Packs an object ID, the caller's last-update timestamp and an optional list of ObjectDataRequest
 * entries. In Execute it hands them with the session ID to IDataManager.DeleteCascadeInstruction
 * and returns its result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteCascadeInstructionRequest:ICheckedRequest, IRequest, IReturnedObjectsRequest
    {
        private int _objectID;
        /// <summary>
        /// The constructor does not set this, so it stays null unless assigned through
        /// ObjectsToReturn before Execute.
        /// </summary>
        private ObjectDataRequest[] _objectsToReturn;
        private DateTime _lastUpdateTime;

        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public DeleteCascadeInstructionRequest(int objectID, DateTime lastUpdateTime)
        {
            _objectID = objectID;
            _lastUpdateTime = lastUpdateTime;
        }

        private DeleteCascadeInstructionRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // Here the return list comes before the timestamp, the reverse of DeleteDocument's
            // argument order, so keep each call aligned with its own signature.
            return dataManager.DeleteCascadeInstruction(sessionId, _objectID, _objectsToReturn, _lastUpdateTime);
        }
    }
}
