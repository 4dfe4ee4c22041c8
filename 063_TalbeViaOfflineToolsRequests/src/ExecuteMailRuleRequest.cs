/*
 * Holds a mail rule ID and, in Execute, passes it with the session ID to
 * IDataManager.ExecuteMailRule, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class ExecuteMailRuleRequest:IRequest
    {
        private int _mailRuleID;

        public int MailRuleID
        {
            get { return _mailRuleID; }
            set { _mailRuleID = value; }
        }

        public ExecuteMailRuleRequest(int mailRuleID)
        {
            _mailRuleID = mailRuleID;
        }

        /// <summary>
        /// Private and empty, so MailRuleID is 0 for an instance made this way.
        /// </summary>
        private ExecuteMailRuleRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.ExecuteMailRule(sessionId, _mailRuleID);
        }
    }
}
