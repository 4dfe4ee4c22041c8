/*
 * Packs a file ID, a document ID, the caller's last-update timestamp and an optional return list.
 * In Execute it sends them with the session ID to IDataManager.DeleteFile and returns its result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteFileRequest:ICheckedRequest, IRequest
    {
        private int _fileID;
        private int _documentID;
        private DateTime _lastUpdateTime;
        /// <summary>
        /// This is null after construction, only the ObjectsToReturn setter assigns it, and its
        /// value is passed on as is.
        /// </summary>
        private ObjectDataRequest[] _objectsToReturn;

        public int FileID
        {
            get { return _fileID; }
            set { _fileID = value; }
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

        public DeleteFileRequest(int fileID, int documentID, DateTime lastUpdateTime)
        {
            _fileID = fileID;
            _documentID = documentID;
            _lastUpdateTime = lastUpdateTime;
        }

        private DeleteFileRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The order is file, document, timestamp, return list. Swapping the two int IDs would
            // still compile without any warning, so keep them aligned with the signature.
            return dataManager.DeleteFile(sessionId, _fileID, _documentID, _lastUpdateTime, _objectsToReturn);
        }
    }
}
