/*
 * Returns a mail rule by its object ID, reading it only from the data manager cache. A missing
 * entry becomes a ProcessingException; otherwise the cached MailRuleData is the Response.
 */
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Locks;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Model;
using log4net;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Запрос правила по его идентификатору (правило берется из кэша)
    /// </summary>
    public class GetMailRuleRequest : ReadRequest
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used both as the base request's object ID and as the cache key.
        /// </summary>
        private long _mailRuleID;

        public GetMailRuleRequest(IObjectContainer container, IUserData user, long mailRuleID)
            : base(container, user, null, mailRuleID)
        {
            _mailRuleID = mailRuleID;
        }

        public override void Execute()
        {
            log.DebugFormat("GetMailRuleRequest, вход. Идентификатор правила в LDOBJECT: {0}", _mailRuleID);
            MailRuleData mailRule;
            // GetItem fills mailRule through the out parameter; the null check below is what
            // detects a cache miss.
            Container.DataManager.Cache.GetItem(_mailRuleID, out mailRule);
            if (mailRule == null)
            {
                throw new ProcessingException(log, "Правило с идентификатором {0} не найдено", _mailRuleID);
            }
            Response = mailRule;
        }
    }
}
