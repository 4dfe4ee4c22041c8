/*
 * Packs a document ID, the caller's last-update timestamp and an optional return list. In Execute
 * it hands them with the session ID to IDataManager.DeleteDocument and returns its result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteDocumentRequest:ICheckedRequest, IRequest
    {
        private int _documentID;
        /// <summary>
        /// The constructor leaves this null, and only the property setter fills it.
        /// </summary>
        private ObjectDataRequest[] _objectsToReturn;
        private DateTime _lastUpdateTime;

        public int DocumentID
        {
            get { return _documentID; }
            set { _documentID = value; }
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

        public DeleteDocumentRequest(int documentID, DateTime lastUpdateTime)
        {
            _documentID = documentID;
            _lastUpdateTime = lastUpdateTime;
        }

        private DeleteDocumentRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The timestamp goes before the return list in this call, so keep that order if either
            // signature changes.
            return dataManager.DeleteDocument(sessionId, _documentID, _lastUpdateTime, _objectsToReturn);
        }
    }
}
