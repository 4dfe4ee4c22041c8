/*
 * Holds a mail rule object ID and the caller's last-update timestamp and, in Execute, passes them
 * with the session ID to IDataManager.DeleteMailRule, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteMailRuleRequest:ICheckedRequest, IRequest
    {
        private int _mailRuleObjID;
        private DateTime _lastUpdateTime;

        public int MailRuleObjID
        {
            get { return _mailRuleObjID; }
            set { _mailRuleObjID = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public DeleteMailRuleRequest(int mailRuleObjID, DateTime lastUpdateTime)
        {
            _mailRuleObjID = mailRuleObjID;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Private and empty, so the ID stays 0 and the timestamp stays DateTime.MinValue until the
        /// properties are set.
        /// </summary>
        private DeleteMailRuleRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.DeleteMailRule(sessionId, _mailRuleObjID, _lastUpdateTime);
        }
    }
}
