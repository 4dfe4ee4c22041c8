/*
 * Checks a data request's user and its entity's right constraints before passing the request on to
 * the base request filter. Both ProcessRequest overloads run PrepareRequest first. On failure, the
 * plain overload reports Canceled to the receiver and the transactional overload throws
 * AccessDeniedException. For READ and COUNT the check also adds to the query each RightConstraint
 * found on the entity and its ancestors, so the query is changed before it goes on. For DELETE and
 * UPDATE the check only looks for a constraint and leaves the query as it is.
 */
using System.Collections.Generic;
using System.Reflection;
using log4net;

using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    sealed class SecurityRequestFilter : EmptyDataRequestFilter
    {
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод ProcessRequest(), вход");
            // A refused request never reaches base. The receiver gets Canceled with the same
            // requestID, which completes a SyncDataCollector waiting on it.
            if (!PrepareRequest(request))
			{
                log.ErrorFormat("Не прошла проверка прав на выполнение запроса [{0}]! Возможно, у сущности запроса нет ограничения на права.", request);
				receiver.Canceled(requestID);

                log.Debug("Метод ProcessRequest(), выход");
                return;
			}

            base.ProcessRequest(request, receiver, requestID);

            log.Debug("Метод ProcessRequest(), выход");
        }

        public override void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            log.DebugFormat("Метод ProcessRequest {0}, вход", request);

            // Here refusal throws instead of calling receiver.Canceled, so neither base nor the
            // receiver sees the request.
            if (!PrepareRequest(request))
			{
				throw new AccessDeniedException(log, "Не прошла проверка прав на выполнение запроса [{0}]! Возможно, у сущности запроса нет ограничения на права.", request);
			}

            base.ProcessRequest(transaction, request, receiver, requestID);

            log.Debug("Метод ProcessRequest(), выход");
        }

		/// <summary>
		/// Returns whether the request may go on, and the order of the tests matters. A missing
		/// user context refuses first. A system user, a null query and the
		/// SkipRightConstraintsApply hint then each pass without touching the query. Actions other
		/// than READ, COUNT, DELETE and UPDATE leave rightCheckResult at true.
		/// </summary>
		private bool PrepareRequest(DataRequest request)
		{
            log.Debug("Метод PrepareRequest(), вход");

			if (request.userData == null)
			{
                log.Debug("Метод PrepareRequest(), выход - не установлен  контекст пользователя");
				return false;
			}

			if (request.userData.IsSystem)
			{
                log.Debug("Метод PrepareRequest(), выход используется серверный контекст пользователя");
				return true;
			}
			if (request.Query == null)
			{
                log.Debug("Метод PrepareRequest(), выход запрос не определен");
				return true;
			}
			if (request.Query.Hints != null && request.Query.Hints.SkipRightConstraintsApply)
			{
				log.Debug("Метод PrepareRequest(), запрос требует не накладывать ограничения");

				return true;
			}

			var query = request.Query;

			var rightCheckResult = true;
            if (request.Action == "READ" || request.Action == "COUNT")
			{
                rightCheckResult = AddConstraints(query.Entity, query, new HashSet<IEntity>());
			}
            else if (request.Action == "DELETE" || request.Action == "UPDATE")
			{
                rightCheckResult = HasRightConstraint(query.Entity, new HashSet<IEntity>());
			}
			
			// SkipRightConstraintsCheck only overrides a failed result. For READ and COUNT, any
			// constraints found have already been added to the query by this point.
			if (request.Query.Hints != null && request.Query.Hints.SkipRightConstraintsCheck && !rightCheckResult)
			{
				log.DebugFormat("PrepareRequest. {0} No right constraint ignored due to hint", request);
				rightCheckResult = true;
			}

			if (!rightCheckResult)
			{
				log.DebugFormat("PrepareRequest.Entity or all parents of {0} has no right constraints", query.Entity);
			}

			log.Debug("Метод PrepareRequest(), выход ");
			
			return rightCheckResult;
		}

		/// <summary>
		/// Searches depth-first up the Parents graph and stops at the first entity with either a
		/// RightConstraint or a Constraint. The visited test comes after the constraint tests, so
		/// the set only stops a second walk of an entity's parents. Example: A has parent B, B has
		/// parent A, and neither has constraints. A is recorded, then B is recorded, then A is
		/// found in the set and false comes back up.
		/// </summary>
		static bool HasRightConstraint(IEntity entity, HashSet<IEntity> hashSet)
		{
			if (entity.RightConstraint != null)
			{
				log.DebugFormat("hasRightConstraint. [{0}] right contraint found", entity);
				return true;
			}

			if (entity.Constraint != null)
			{
				log.DebugFormat("hasRightConstraint. [{0}] contraint found", entity);
				return true;
			}

			//to prevent endless loop
			if (hashSet.Contains(entity)) return false;
			hashSet.Add(entity);

			if (entity.Parents == null) return false;

			foreach (var parent in entity.Parents)
			{
				if (HasRightConstraint(parent, hashSet)) return true;
			}

			return false;
		}

		/// <summary>
		/// An entity is recorded when first visited. Each constraint is therefore added once even
		/// when several parents reach it, and a cycle of parents ends.
		/// </summary>
		internal static bool AddConstraints(IEntity entity, IQuery query, ICollection<IEntity> entities)
		{
			bool atLeastOne = false;
			if (!entities.Contains(entity))
			{
				entities.Add(entity);
				if (entity.RightConstraint != null)
				{
					atLeastOne = true;
					query.AddConstraint(entity.RightConstraint);
				}

				if (entity.Parents != null)
				{
					// Every parent is visited even after a constraint has been found, so all
					// reachable RightConstraints are added. Unlike HasRightConstraint, a plain
					// Constraint does not count here. Example: entity E has no constraint and
					// parents P1 and P2, each with a RightConstraint. P1 and P2 each add theirs,
					// and E returns true.
					foreach (var parent in entity.Parents)
					{
						var res = AddConstraints(parent, query, entities);
						if (!atLeastOne) atLeastOne = res;
					}
				}
			}

			return atLeastOne;
		}
	}
}
