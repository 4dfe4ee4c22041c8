/*
 * Carries one mail rule id and, on Execute, asks the data manager for that rule under the given
 * session, returning its result unchanged.
 */
using System;
using log4net;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using System.Data.SqlClient;


namespace TalbeVia.Offline.Tools.Requests
{
    public class GetMailRuleRequest : IRequest
    {
        private int _mailRuleID;

        public int MailRuleID
        {
            get { return _mailRuleID; }
            set { _mailRuleID = value; }
        }

        public GetMailRuleRequest(int mailRuleID)
        {
            _mailRuleID = mailRuleID;
        }

        /// <summary>
        /// Leaves the rule id at its default of 0.
        /// </summary>
        private GetMailRuleRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetMailRule(sessionId, _mailRuleID);
        }
    }
}
