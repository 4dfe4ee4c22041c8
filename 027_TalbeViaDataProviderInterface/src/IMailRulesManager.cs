/*
 * A disposable store that finds mail rules by id, drops single rules from its cache and lists them
 * per user.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;

namespace TalbeVia.DataProvider.Interface
{
    public interface IMailRulesManager : IDisposable
    {
        MailRuleData FindMailRule(long mailRuleId);
        void RemoveMailRuleFromCache(long mailRuleId);
        IEnumerable<MailRuleData> GetMailRules(long userID);
    }
}
