/*
 * Handles the server requests for per-user mail rules. CreateMailRuleRequest validates a rule,
 * binds it to the current user, and stores it as a new object inside a transaction.
 * DeleteMailRuleRequest removes a rule by its key inside a transaction. ExecuteMailRuleRequest
 * applies one rule, or all of the user's rules, to the instructions linked to a mail folder. It
 * holds a per-user lock while it works out each instruction's target folder and writes the moves
 * in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Constants;
using TalbeVia.CommonTypes.ServerTypes;
using LockItemConstants = TalbeVia.Server.DataLayer.Locks.LockItemConstants;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;

namespace TalbeVia.Server.Processing
{
	/// <summary>
	/// Создание правила для автоматической обработки электронной почты
	/// </summary>
	public class CreateMailRuleRequest : WriteRequest
	{
		protected readonly MailRuleData _mailRule;

		public CreateMailRuleRequest(IObjectContainer container, IUserData user, MailRuleData mailRule) 
			: base(container, user)
		{
			_mailRule = mailRule;
		}

		/// <summary>
		/// Выполняет обработку запроса
		/// </summary>
		public override void Execute()
		{
		    // A null rule is logged and rejected before anything else, and a rule without
		    // conditions is rejected next. Neither case reaches the database.
		    if (_mailRule != null)
		    {
                _log.DebugFormat("CreateMailRuleRequest, вход. Conditions {0}", _mailRule.Conditions.Count());
		    }
            else
		    {
                _log.DebugFormat("CreateMailRuleRequest, вход, _mailRule==null");
                throw new ServerException("Нет данных для сохранения правила", _log);
            }
		    if (_mailRule.Conditions.Any() == false)
		    {
                throw new ServerException("Нет данных для сохранения правила. В правиле нет ни одного условия", _log);
            }

            long resultRuleId = 0;

            var parameters = new Dictionary<string, object>();
		    // The conditions are stored as a single serialized text value, not as separate rows.
		    var conditionText = MailRulesManager.SerializeConditions( _mailRule.Conditions);
            parameters.Add(MainConstants.A_CONDITIONTEXT, conditionText);
            parameters.Add(MainConstants.A_FOLDER, _mailRule.FolderID);
            // Boolean flags are stored as "+" for true and "-" for false.
            parameters.Add(MainConstants.A_ENABLED, _mailRule.IsEnabled ? "+" : "-");
            parameters.Add(MainConstants.A_NAME, _mailRule.Name);
            parameters.Add(MainConstants.A_ORDER, _mailRule.Order);
            parameters.Add(MainConstants.A_ISEXECUTENEWANDINBOX, _mailRule.IsExecuteNewAndInbox ? "+" : "-");

            var ownerId = _mailRule.OwnerID; 
		    // A zero or negative owner means "current user". Any other owner must equal the
		    // current user, or the request fails.
		    if (ownerId <= 0)
		    {
                ownerId = User.ID;
		    }
		    else if (ownerId != User.ID)
		    {
                throw new ProcessingException(
                    _log, 
                    "Пользователь с ID = {0} не может созадавать правила для другого пользователя при выполнении операции с ID = {1}",
                    User.ID,
                    2700
                );
		    }
		    parameters.Add(MainConstants.A_OWNER, ownerId);

            using (var transaction = Container.DataManager.CreateTransaction())
		    {
                var createMailRuleRequest = new CreateObjectRequest(MainConstants.E_MAILRULE, Container, User, parameters);
                createMailRuleRequest.Execute(this);
                // The child CreateObjectRequest answers with the new object's ID. It is converted
                // to long before the commit.
                resultRuleId = Convert.ToInt64(createMailRuleRequest.Response);
                Container.DataManager.CommitTransaction(transaction);
            }

            Response = resultRuleId;
		}

        private static readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

    /// <summary>
    /// Удаление правила для автоматической обработки электронной почты
    /// </summary>
    public class DeleteMailRuleRequest : WriteRequest
    {
        private readonly long _objectID;

        /// <summary>
        /// Удаление правила для автоматической обработки электрроной почты
        /// </summary>
        public DeleteMailRuleRequest(IObjectContainer container, IUserData user, long objectID)
            : base(container, user, null, objectID)
        {
            // Set before any work, so null values are treated as database nulls for this request.
            TreatNullAsDbNull = true;
            _objectID = objectID;
        }

        public override void Execute()
        {
            IServerRepository rep = Container.DataManager.RepositoryManager.CurrentRepository;
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                var eMailRule = rep.GetEntity(MainConstants.E_MAILRULE);
                // No extra constraint is passed; the query is narrowed only by the rule's single
                // model key.
                DeleteQuery query1 = new DeleteQuery(eMailRule, null);
                query1.AddAttribute(eMailRule.SingleModelKey, _objectID);
                Container.DataManager.DeleteData(query1, transaction, User);

                Container.DataManager.CommitTransaction(transaction);
            }
        }

        private static readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
    /// <summary>
    /// Применение правила для автоматической обработки электронной почты
    /// </summary>
    public class ExecuteMailRuleRequest : ReadRequest
    {
        private readonly long _mailRuleID;
        private readonly long _folderID;

        public ExecuteMailRuleRequest(IObjectContainer container, IUserData user, long mailRuleID, long folderID) 
			: base(container, user, null, null)
		{
		    _mailRuleID = mailRuleID;
            // A zero folder ID is replaced by a fixed default folder ID before processing.
            _folderID = folderID == 0 ? 1999L : folderID;
		}

		/// <summary>
		/// Выполняет обработку запроса
		/// </summary>
		public override void Execute()
		{
		    try
		    {
		        ProcessRule(_mailRuleID, _folderID, User, Container.DataManager);
                // Response is set to false before the exception is rethrown, so the caller still
                // receives the error.
                Response = true;
		    }
		    catch (Exception e)
		    {
		        _log.Error("При применении правила возникли ошибки", e);
                Response = false;
		        throw;
		    }

		}

        public static void ProcessRule(long mailRuleID, long folderID, IUserData user, IDataManagerEx dataManager)
		{
            // The lock is keyed by user ID, so two rule runs for the same user cannot overlap.
            using (dataManager.LockService.Lock(LockItemConstants.GetMailRuleKey(user.ID)))
		    {
                List<MailRuleData> mailRules;
		        // A nonzero rule ID picks that single rule from the cache, and a missing rule
		        // raises an error. Zero means every rule of the user.
		        if (mailRuleID != 0)
		        {
                    MailRuleData mailRule;
                    dataManager.Cache.GetItem(mailRuleID, out mailRule);
                    if (mailRule == null)
                    {
                        throw new ProcessingException(_log,
                            "Правило с идентификатором {0} не найдено",
                            mailRuleID
                        );
                    }
                    mailRules = new List<MailRuleData> { mailRule };
		        }
		        else
		        {
                    mailRules = dataManager.GetMailRules(user.ID).ToList();
                }

                if (!mailRules.Any()) 
                {
                    _log.Debug("Не обнаружено правил для применения");
                    return; // нечего выполнять, правил нет
                }

                // Only the distinct columns named by any condition are loaded. For example, two
                // rules that both test the same column load it once.
                var columnNames = mailRules
                    .SelectMany(p => p.Conditions)
                    .Select(p => p.ColumnName)
                    .Distinct()
                    .ToList();

                var repository = dataManager.RepositoryManager.CurrentRepository;
                var instructionEntity = repository.GetEntity(MainConstants.E_INSTRUCTION);
                var linkEntityName = MainConstants.E_INSTRUCTIONLINK;
                var linkEntity = repository.GetEntity(linkEntityName);
                InQueryConstraint inQueryConstraint = new InQueryConstraint(instructionEntity.GetAttribute(MainConstants.A_ID), linkEntity, linkEntity.GetAttribute(MainConstants.A_MAILID));
                // Link rows must belong to the user, given as the "%UserIdWithVersion%" parameter,
                // and must sit in the folder being processed.
                AttributeConstraint aEMailTask = new AttributeConstraint(ConstraintOperations.In, linkEntity.GetAttribute(MainConstants.A_OWNERID), "%UserIdWithVersion%");
                AttributeConstraint aEMailFolder = new AttributeConstraint(ConstraintOperations.Equal, linkEntity.GetAttribute(MainConstants.A_FOLDERID), folderID);

                inQueryConstraint.Constraint = new GroupConstraint(ConstraintGroups.And, aEMailTask, aEMailFolder);

                ReadQuery query = new ReadQuery(instructionEntity, inQueryConstraint);
                AddLoadingAttributes(query, GroupAttributes.NoMembers, columnNames.ToArray());

                var data = dataManager.GetData(query, user).Data;
                var sourceTable = data.Tables[0];
                var targetFolders = new Dictionary<long, long>();
                // проходим по всем поручениям папки
                foreach (DataRow row in sourceTable.Rows)
                {
                    var folder = MailRulesManager.GetTargetFolder(row, mailRules);
                    // Instructions with a negative result are left out of the map; the others are
                    // keyed by instruction ID.
                    if (folder >= 0)
                    {
                        targetFolders.Add(row[MainConstants.A_ID].ConvertToLong(), folder);
                    }
                }

                // All moves found are handed over in one call, together with the user and the
                // source folder. An empty map is passed as well.
                dataManager.UpdateInstructionsTargets(user.ID, folderID, targetFolders);
            }
		}

        private static readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
