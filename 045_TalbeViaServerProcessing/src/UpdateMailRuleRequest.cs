/*
 * Updates one MAILRULE row from a MailRuleData object and drops the cached copy of the rule.
 * Execute first checks that data is present, that it has at least one condition, and that it names
 * no other owner. It then serializes the conditions into ConditionText, maps the other fields to
 * column values, and runs an update keyed by the rule ID inside a transaction. The cache entry for
 * that ID is invalidated just before the commit, and it is the same cache GetMailRuleRequest reads
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Members;
using TalbeVia.Server.Repository.Utils;
using log4net;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Обновление правила.
    /// Условия сериализуем в строку и записываем в поле MAILRULE.CONDITIONTEXT
    /// </summary>
    public class UpdateMailRuleRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly long _objectID;
        protected readonly MailRuleData _mailRuleData;

        public UpdateMailRuleRequest(IObjectContainer container, IUserData user, long mailRuleID, MailRuleData mailRule)
            : base(container, user, null, mailRuleID)
        {
            // Set on the base request before the update is built; the Folder value below can be
            // null.
            TreatNullAsDbNull = true;
            _objectID = mailRuleID;
            _mailRuleData = mailRule;
        }

        public override void Execute()
        {
            if (_mailRuleData != null)
                log.DebugFormat("UpdateMailRuleRequest, вход. Conditions {0}", _mailRuleData.Conditions.Count());
            else
            {
                log.DebugFormat("UpdateMailRuleRequest, вход, _mailRule==null");
                throw new ServerException("Нет данных для сохранения правила", log);
            }
            if (!_mailRuleData.Conditions.Any())
            {
                throw new ServerException("Нет данных для сохранения правила. В правиле нет ни одного условия", log);
            }
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            using (ITransactionEntry te = Container.DataManager.CreateTransaction())
            {
                const string entityName = "MAILRULE";
                var entity = repository.GetEntity(entityName);
                // An OwnerID of 0 or below, or one equal to the current user, passes; any other
                // owner is refused before anything is written.
                if (_mailRuleData.OwnerID > 0 && _mailRuleData.OwnerID != User.ID)
                {
                    throw new AccessDeniedException(log, "Пользователь с ID = {0} не имеет права менять владельца правила при выполнении операции с ID = {1}", User.ID, 2701);
                }
                // Указываем какое правило обновляем
                var dict = new Dictionary<string, object> { { entity.SingleModelKey.Name, _objectID } };
                // Обновляем правило
                var updateConditions = new Dictionary<string, object>();
                // All conditions are stored as one serialized string in a single column.
                string sConditions = MailRulesManager.SerializeConditions(_mailRuleData.Conditions);
                updateConditions.Add("ConditionText", sConditions);
                updateConditions.Add("Name", _mailRuleData.Name);
                // A FolderID of 0 is written as null; any other value is written as is.
                updateConditions.Add("Folder", _mailRuleData.FolderID == 0 ? null : (object)_mailRuleData.FolderID);
                // Booleans are stored as '+' or '-' characters; for example, IsEnabled true
                // becomes '+'.
                updateConditions.Add("Enabled", _mailRuleData.IsEnabled ? "+" : "-");
                updateConditions.Add("Order", _mailRuleData.Order);
                updateConditions.Add("IsExecuteNewAndInbox", _mailRuleData.IsExecuteNewAndInbox ? "+" : "-");
                var updateRule = new WriteQuery(entity);
                // dict supplies the key column and value that identify the row, and
                // updateConditions lists the columns to set.
                BuildUpdateQuery(updateRule, updateConditions, dict);
                updateRule.SetHints(Hints);
                SimpleDataLoader.UpdateData(Container.DataManager, updateRule, te, User);
                // Drops the cached object for this rule ID, which GetMailRuleRequest would
                // otherwise keep serving.
                Container.DataManager.Cache.InvalidateObject(_objectID);
                Container.DataManager.CommitTransaction(te);
            }
                
        }
    }
}
