/*
 * Asks the data manager to move one document to the archive, passing the last update time the
 * caller holds. It also passes a flag, CheckActiveInstruction, and an optional list of object data
 * to return. Execute forwards all four values with the session id and returns the result
 * unchanged.
 */
using System;
using log4net;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using System.Data.SqlClient;
using ObdeRa.Requests;


namespace TalbeVia.Offline.Tools.Requests
{
    public class MoveDocumentToArchiveRequest : ICheckedRequest, IRequest, IReturnedObjectsRequest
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

        /// <summary>
        /// Defaults to false when the two-argument constructor is used.
        /// </summary>
        public bool CheckActiveInstruction { get; set; }

        public MoveDocumentToArchiveRequest(int documentID, DateTime lastUpdateTime)
        {
            _documentID = documentID;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so the document id and time are set before
        /// the flag and the return list.
        /// </summary>
        public MoveDocumentToArchiveRequest(int documentID, DateTime lastUpdateTime,
            bool checkActiveInstruction, ObjectDataRequest[] objectsToReturn)
            :this(documentID, lastUpdateTime)
        {
            _objectsToReturn = objectsToReturn;
            CheckActiveInstruction = checkActiveInstruction;
        }

        private MoveDocumentToArchiveRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // After the short constructor, false and null are sent for the flag and the return
            // list.
            return dataManager.MoveDocumentToArchive(sessionId, _documentID, _lastUpdateTime, CheckActiveInstruction, _objectsToReturn);
        }

        #endregion
    }
}
