/*
 * Carries an array of source ids and one destination id, and Execute sends them with the session
 * id to the data manager's WriteOffPartner, returning its result.
 */
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class WriteOffVocabularyRequest : IRequest
    {
        private long[] _sourceIDs;
        private long _destinationID;

        /// <summary>
        /// The doubleIDs property reads and writes _sourceIDs, so the constructor's doubleIDs
        /// argument is what WriteOffPartner receives as the source ids.
        /// </summary>
        public long[] doubleIDs
        {
            get { return _sourceIDs; }
            set { _sourceIDs = value; }
        }

        public long DestinationID
        {
            get { return _destinationID; }
            set { _destinationID = value; }
        }

        public WriteOffVocabularyRequest(long[] doubleIDs, long destinationID)
        {
            _sourceIDs = doubleIDs;
            _destinationID = destinationID;
        }

        private WriteOffVocabularyRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(System.Guid sessionId, IDataManager dataManager)
        {
            return dataManager.WriteOffPartner(sessionId, _sourceIDs, _destinationID);
        }
        #endregion
    }
}
