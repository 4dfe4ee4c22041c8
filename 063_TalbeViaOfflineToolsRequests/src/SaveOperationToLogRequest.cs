/*
 * Writes one operation entry to the log through the data manager. It carries an optional operation
 * id, a state id, an operation type name, an optional object id, an optional error code and a
 * text. Execute forwards all six with the session id to SaveOperToLog and returns the result.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;

namespace TalbeVia.Offline.Tools.Requests
{
    public class SaveOperationToLogRequest : IRequest
    {
        /// <summary>
        /// Set only through the constructor, since it has no property; Execute still forwards it.
        /// </summary>
        private int? _operID;
        private int _stateID;
        private string _operTypeName;
        private int? _objectID;
        private int? _error;
        private string _text;

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public int? Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public int? ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public string OperTypeName
        {
            get { return _operTypeName; }
            set { _operTypeName = value; }
        }

        public int StateID
        {
            get { return _stateID; }
            set { _stateID = value; }
        }

        /// <summary>
        /// The nullable values are stored as given, so null ids or a null error reach SaveOperToLog
        /// as null.
        /// </summary>
        public SaveOperationToLogRequest(int? operID, int stateID, string operTypeName, int? objectID, int? error, string text)
        {
            _operID = operID;
            _stateID = stateID;
            _operTypeName = operTypeName;
            _objectID = objectID;
            _error = error;
            _text = text;
        }

        private SaveOperationToLogRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The argument order follows the constructor's, with the session id put first.
            return dataManager.SaveOperToLog(sessionId, _operID, _stateID, _operTypeName,
                _objectID, _error, _text);
        }

        #endregion
    }
}
