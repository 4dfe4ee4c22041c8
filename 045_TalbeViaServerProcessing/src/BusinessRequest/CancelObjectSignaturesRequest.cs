/*
 * Updates electronic signature records for one object. It finds every OBJECTESIGN row that
 * references the object and whose SignState equals the literal "+", then sets SignState on those
 * rows to the caller's new state. The update runs in one transaction using the request's Hints.
 */
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public sealed class CancelObjectSignaturesRequest : WriteRequest
	{
		private readonly long _objectID;
		private readonly string _newSignatureState;
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public CancelObjectSignaturesRequest(IObjectContainer container, IUserData user, long objectID, string newSignatureState)
				: base(container, user, null, null)
		{
			// IDs of zero or below are rejected here, before any query is built.
			if (objectID <= 0)
			{
				throw new ProcessingException(log, "Неверный идентификатор объекта {0}", objectID);
			}

			_objectID = objectID;
			_newSignatureState = newSignatureState;
		}

		public override void Execute()
		{
			log.Debug("Execute: вход");

			// Each repository lookup is checked for null and raises a RepositoryException naming
			// what was missing.
			var objectEsignEntity = Container.DataManager.RepositoryManager.GetEntity("OBJECTESIGN");
			if (objectEsignEntity == null)
			{
				throw new RepositoryException("Не найдена сущность OBJECTESIGN", log);
			}

			var refAttr = objectEsignEntity.GetReference("Object");
			if (refAttr == null)
			{
				throw new RepositoryException("Не найдена ссылка Object у сущности " + objectEsignEntity.Name, log);
			}

			var attr = objectEsignEntity.GetAttribute("SignState");
			if (attr == null)
			{
				throw new RepositoryException("Не найден атрибут SignState у сущности " + objectEsignEntity.Name, log);
			}

			// Both conditions must hold. Signature rows in any other state are left unchanged.
			var filter = new GroupConstraint(
				ConstraintGroups.And,
				new AttributeConstraint(ConstraintOperations.Equal, refAttr, _objectID, true, true),
				new AttributeConstraint(ConstraintOperations.Equal, attr, "+", true, true));

			var query = new WriteQuery(objectEsignEntity, filter);
			query.AddAttribute(attr, _newSignatureState);

			using (var transaction = Container.DataManager.CreateTransaction())
			{
				// Hints are attached before the update so the data layer applies them to this
				// write.
				query.SetHints(Hints);
				SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);

				// The commit is explicit. If UpdateData throws, this line is skipped.
				Container.DataManager.CommitTransaction(transaction);
			}

			log.Debug("Execute: выход");
		}
	}
}
