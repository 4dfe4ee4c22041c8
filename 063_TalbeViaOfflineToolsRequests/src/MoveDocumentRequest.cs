/*
 * Describes moving one document into a journal. It carries a registration number, a sequence
 * number, a renumber flag, and the last update time the caller holds for the document. Execute
 * forwards all six values with the session id to the data manager's MoveDocument and returns its
 * result.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;


namespace TalbeVia.Offline.Tools.Requests
{
    public class MoveDocumentRequest : ICheckedRequest, IRequest
    {
        private int _documentID;
        private int _journalID;
        private string _regNumber;
        private int _seqNumber;
        private bool _renumber;
        private DateTime _lastUpdateTime;

        public int DocumentID
        {
            get { return _documentID; }
            set { _documentID = value; }
        }

        public int JournalID
        {
            get { return _journalID; }
            set { _journalID = value; }
        }

        public string RegNumber
        {
            get { return _regNumber; }
            set { _regNumber = value; }
        }

        public int SeqNumber
        {
            get { return _seqNumber; }
            set { _seqNumber = value; }
        }

        public bool Renumber
        {
            get { return _renumber; }
            set { _renumber = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        /// <summary>
        /// Stores the six values as passed, with no checks. The regNumber string may be null, and
        /// seqNumber and renumber are kept independently of each other.
        /// </summary>
        public MoveDocumentRequest(int documentID, int journalID, string regNumber,
            int seqNumber, bool renumber, DateTime lastUpdateTime)
        {
            _documentID = documentID;
            _journalID = journalID;
            _regNumber = regNumber;
            _seqNumber = seqNumber;
            _renumber = renumber;
            _lastUpdateTime = lastUpdateTime;
        }

        private MoveDocumentRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The argument order here matches the constructor's parameter order, with the session
            // id put first.
            return dataManager.MoveDocument(sessionId, _documentID, _journalID, _regNumber, _seqNumber, _renumber, _lastUpdateTime);
        }

        #endregion
    }
}
