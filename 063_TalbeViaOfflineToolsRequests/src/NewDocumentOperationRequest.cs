/*
 * Records one new operation on a document. It carries thirteen values, among them object,
 * document, sub-operation, mail and member ids, an operation type name, a state, notes, comments,
 * an ordinal number, an error code, text and the last update time. Some values live in
 * auto-properties and others in explicit backing fields. Execute reads each from wherever it is
 * stored, so changes made through either kind of property take effect.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;

namespace TalbeVia.Offline.Tools.Requests
{
    public class NewDocumentOperationRequest : ICheckedRequest, IRequest
    {
        private string _notes;
        private string _comments;
        private int _ordNum;
        private int _error;
        private string _text;
        private DateTime _lastUpdateTime;

        public long ObjectID { get; set; }

        public long DocID { get; set; }

        public long SubOperID { get; set; }

        public string OperTypeName { get; set; }

        public long MailID { get; set; }

        public int StateID { get; set; }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public int OrdNum
        {
            get { return _ordNum; }
            set { _ordNum = value; }
        }

        public int Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public long MemberID { get; set; }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        /// <summary>
        /// Parameters map one-to-one onto the values Execute forwards, in the same order, with the
        /// session id placed in front.
        /// </summary>
        public NewDocumentOperationRequest(long objectID, long docID, long subOperID, string operTypeName,
            long mailID, int stateID, string notes, string comments, int ordNum, int error, 
            string text, long memberID, DateTime lastUpdateTime)
        {
            ObjectID = objectID;
            DocID = docID;
            SubOperID = subOperID;
            OperTypeName = operTypeName;
            MailID = mailID;
            StateID = stateID;
            _notes = notes;
            _comments = comments;
            _ordNum = ordNum;
            _error = error;
            _text = text;
            MemberID = memberID;
            _lastUpdateTime = lastUpdateTime;
        }

        private NewDocumentOperationRequest()
        {
        }

        #region IRequest Members

        /// <summary>
        /// All values, including null strings and zero ids, are passed through unchanged, and the
        /// data manager's result is returned as is.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.NewDocumentOperation(sessionId, ObjectID, DocID, SubOperID, OperTypeName,
                MailID, StateID, _notes, _comments, _ordNum, _error, _text, MemberID, _lastUpdateTime);
        }

        #endregion
    }
}
