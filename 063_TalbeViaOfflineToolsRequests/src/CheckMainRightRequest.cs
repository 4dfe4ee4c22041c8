/*
 * Holds a right ID and, in Execute, asks IDataManager.CheckMainRight about it, returning that
 * result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CheckMainRightRequest:IRequest
    {
        private int _rightID;

        public int RightID
        {
            get { return _rightID; }
            set { _rightID = value; }
        }

        public CheckMainRightRequest(int rightID)
        {
            _rightID = rightID;
        }

        private CheckMainRightRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // Only the right ID is forwarded, and the session ID given to Execute is not passed
            // on.
            return dataManager.CheckMainRight(_rightID);
        }
    }
}
