/*
 * Holds a right ID and, in Execute, passes it with the session ID to
 * IDataManager.CheckMemberRight, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CheckMemberRightRequest:IRequest
    {
        private int _rightID;

        public int RightID
        {
            get { return _rightID; }
            set { _rightID = value; }
        }

        public CheckMemberRightRequest(int rightID)
        {
            _rightID = rightID;
        }

        /// <summary>
        /// Private and empty, so an instance made this way checks right ID 0 unless RightID is set.
        /// </summary>
        private CheckMemberRightRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.CheckMemberRight(sessionId, _rightID);
        }
    }
}
