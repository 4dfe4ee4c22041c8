/*
 * Packs a version ID, a document ID, a last-update timestamp and an optional return list. In
 * Execute it sends them with the session ID to IDataManager.DeleteVersion and returns its result.
 * There are two public constructors: one takes the timestamp and the other leaves it at its
 * default.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteVersionRequest:ICheckedRequest, IRequest
    {
        private int _versionID;
        private int _documentID;
        private DateTime _lastUpdateTime;
        private ObjectDataRequest[] _objectsToReturn;

        public int VersionID
        {
            get { return _versionID; }
            set { _versionID = value; }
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

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        /// <summary>
        /// Without a timestamp argument, LastUpdateTime stays DateTime.MinValue unless the setter
        /// is used, and that value is what Execute sends.
        /// </summary>
        public DeleteVersionRequest(int versionID, int documentID)
        {
            _versionID = versionID;
            _documentID = documentID;
        }

        public DeleteVersionRequest(int versionID, int documentID, DateTime lastUpdateTime)
        {
            _versionID = versionID;
            _documentID = documentID;
            _lastUpdateTime = lastUpdateTime;
        }
        
        private DeleteVersionRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The order is version, document, timestamp, return list.
            return dataManager.DeleteVersion(sessionId, _versionID, _documentID, _lastUpdateTime, _objectsToReturn);
        }
    }
}
