/*
 * Carries a MailRuleData value and, in Execute, passes it with the session ID to
 * IDataManager.CreateMailRule, returning that call's result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CreateMailRuleRequest:IRequest
    {
        private MailRuleData _mailRule;

        public MailRuleData MailRule
        {
            get { return _mailRule; }
            set { _mailRule = value; }
        }

        public CreateMailRuleRequest(MailRuleData mailRule)
        {
            _mailRule = mailRule;
        }

        /// <summary>
        /// Private and empty, and reachable only through reflection, so MailRule keeps its default
        /// until the property is set.
        /// </summary>
        private CreateMailRuleRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.CreateMailRule(sessionId, _mailRule);
        }
    }
}
