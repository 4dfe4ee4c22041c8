/*
 * Carries one object id and, on Execute, asks the data manager to unlock that object for the given
 * session, returning the manager's result.
 */
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class UnlockObjectRequest : IRequest
    {
        private int _objectID;


        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public UnlockObjectRequest(int objectID)
        {
            _objectID = objectID;
        }

        private UnlockObjectRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(System.Guid sessionId, IDataManager dataManager)
        {
            return dataManager.UnlockObject(sessionId, _objectID);
        }
        #endregion
    }
}
