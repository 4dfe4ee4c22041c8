/*
 * Holds a mail rule id, the new MailRuleData and the caller's last update time, and on Execute
 * forwards them with the session id to the data manager's UpdateMailRule, returning its result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class UpdateMailRuleRequest : ICheckedRequest
    {
        private int _mailRuleID;
        private MailRuleData _mailRule;
        private DateTime _lastUpdateTime;

        public int MailRuleID
        {
            get { return _mailRuleID; }
            set { _mailRuleID = value; }
        }

        public MailRuleData MailRule
        {
            get { return _mailRule; }
            set { _mailRule = value; }
        }

        #region ICheckedRequest Members

        /// <summary>
        /// Implements ICheckedRequest, so code that handles checked requests can read or replace
        /// this time before Execute sends it.
        /// </summary>
        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        #endregion

        public UpdateMailRuleRequest(int mailRuleID, MailRuleData mailRule, DateTime lastUpdateTime)
        {
            _mailRuleID = mailRuleID;
            _mailRule = mailRule;
            _lastUpdateTime = lastUpdateTime;
        }

        private UpdateMailRuleRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.UpdateMailRule(sessionId, _mailRuleID, _mailRule, _lastUpdateTime);
        }
        #endregion
    }
}
