/*
 * Deletes one LDMAILVERSION row, identified by a compound key, after checking the instruction it
 * belongs to. Execute maps each key part to the model key at the same position and takes the part
 * named MailID as the instruction id. It then reads that instruction. Deletion is allowed only to
 * the instruction's creator or initiator, and only in the Project, Registered, Rejected or
 * OnConfirm states. For OnConfirm, CheckParentMailState also requires the parent instruction to be
 * in Registered or Project. The delete and the commit run in one transaction, only after every
 * check has passed.
 */
using System;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public class DeleteMailVersionRequest : WriteRequest
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The key parts must be in the same order as the entity's ModelKeys, because Execute pairs
		/// them by index.
		/// </summary>
		private CompoundKey _objectID;

		public DeleteMailVersionRequest(CompoundKey objectId, IObjectContainer container, IUserData user,
		                                string operTypeName)
			: base(container, user, operTypeName, null)
		{
			_objectID = objectId;
		}

		public override void Execute()
		{
			IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
			IServerEntity theMailVersionEntity = repository.GetEntity("LDMAILVERSION");
			IEntity instructionEntity = repository.GetEntity("INSTRUCTION");

			using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
			{
				#region resolve query

				var resolveQuery = new DeleteQuery(theMailVersionEntity, null);
				resolveQuery.SetHints(Hints);
				// The delete skips right constraint checks. Access here rests on the creator or
				// initiator test further down.
				resolveQuery.Hints.SkipRightConstraintsCheck = true;
				// -1 stays in place if no model key is named MailID (compared ignoring case).
				// Together with a part of zero or less, this makes the check below throw.
				long instructionID = -1;
				for (int q = 0; q < theMailVersionEntity.ModelKeys.Count; q++)
				{
					IServerAttribute modelKey = theMailVersionEntity.ModelKeys[q];
					// Example: with ModelKeys [MailID, X] and key (42, 3), MailID is set to 42 and
					// instructionID becomes 42.
					long key = _objectID.At(q);
					resolveQuery.AddAttribute(modelKey, key);
					if (string.Compare(modelKey.Name, "MailID", StringComparison.OrdinalIgnoreCase) == 0)
						instructionID = key;
				}
				if (instructionID <= 0)
					throw new OperationDeniedException(log, "Не определен идентификатор поручения");

				#endregion

				#region get mail field values

				var requestQuery = new ReadQuery(instructionEntity,
				                                 AttributeConstraint.Equal(instructionEntity.SingleModelKey,
				                                                           instructionID));
				requestQuery.AddAttribute("CreatorID");
				requestQuery.AddAttribute("InitiatorID");
				requestQuery.AddAttribute("ParentID");
				requestQuery.AddAttribute("INSTRUCTIONSTATE");
				requestQuery.Hints.SkipRightConstraintsCheck = true;
				var requestTable = SimpleDataLoader.GetData(Container.DataManager, requestQuery, User).DataTable;
				// A missing instruction stops the request before any delete is attempted.
				if (requestTable == null || requestTable.Rows.Count == 0)
					throw new OperationDeniedException(log, "Поручение с ID={0} не найдено", instructionID);
				var mailDataRow = requestTable.Rows[0];

				// Either match is enough: a user who is the initiator but not the creator passes.
				if (mailDataRow.AsLong("CreatorID") != User.ID
				    && mailDataRow.AsLong("InitiatorID") != User.ID)
					throw new AccessDeniedException(log, "У вас не прав изменять поручение с ID={0}", instructionID);

				var instructionState =
					(MailState) mailDataRow.AsInt("INSTRUCTIONSTATE");
				// Any other state throws, and the state is named in the message.
				if (instructionState != MailState.Project &&
				    instructionState != MailState.Registered &&
				    instructionState != MailState.Rejected &&
				    instructionState != MailState.OnConfirm)
					throw new OperationDeniedException(log, "Поручение с ID={0} находится в состоянии {1} и не может быить изменено",
					                                   instructionID, instructionState);

				// Only OnConfirm needs the parent check. The other allowed states go straight on
				// to the delete.
				switch(instructionState)
				{
					case MailState.OnConfirm:
						CheckParentMailState(instructionID, repository, instructionEntity,
						                     mailDataRow.AsLong("ParentID"));
						break;
				}
				#endregion

				// exec
				SimpleDataLoader.DeleteData(Container.DataManager, resolveQuery, User);
				Container.DataManager.CommitTransaction(transaction);
			}
		}

		/// <summary>
		/// Finds the parent through INSTRUCTIONSHEAF: a row whose ChildID is mailID and whose type
		/// is ApprovingConfirm or ConfirmationClosed. That row's ParentID takes precedence, and
		/// parentFromRow from the instruction row is used only when no such row exists.
		/// </summary>
		private void CheckParentMailState(long mailID, IRepository repository, IEntity mailEntity, long parentFromRow)
		{
			// определение родительского поручения через связь в блоке согласования
			IAttribute instructionSheadAttrChild =
				repository.GetEntity("INSTRUCTIONSHEAF").GetAttribute("ChildID");
			IAttribute instructionSheadAttrType =
				repository.GetEntity("INSTRUCTIONSHEAF").GetAttribute("INSTRUCTIONSHEAFTYPE");
			IConstraint instructionSheadConstraint =
				GroupConstraint.Combine(
					AttributeConstraint.Equal(instructionSheadAttrChild, mailID),
					AttributeConstraint.In(instructionSheadAttrType,
					                       new[]
					                       {
					                       	((int) NonEmptySignatureSheetTypes.ApprovingConfirm),
					                       	((int) ClosedStateSignatureSheetTypes.ConfirmationClosed)
					                       })
					);

			var instructionSheadQuery = new ReadQuery(repository.GetEntity("INSTRUCTIONSHEAF"),
			                                 instructionSheadConstraint);
			instructionSheadQuery.AddAttribute("ParentID");
			instructionSheadQuery.Hints.Trusted();
			
			long parentMailID = parentFromRow;
			var instructionSheadTable = SimpleDataLoader.GetData(Container.DataManager, instructionSheadQuery, User).DataTable;
			// If several sheaf rows match, the first one returned is used.
			if (instructionSheadTable != null && instructionSheadTable.Rows.Count > 0)
				parentMailID = instructionSheadTable.Rows[0].AsLong("ParentID");


			// Получение статуса родительского поручения,
			var parentMailQuery = new ReadQuery(
				mailEntity,
				AttributeConstraint.Equal(mailEntity.SingleModelKey, parentMailID));
			parentMailQuery.AddAttribute("INSTRUCTIONSTATE");
			parentMailQuery.Hints.Trusted();
			var parentMailTable =
				SimpleDataLoader.GetData(Container.DataManager, parentMailQuery, User).DataTable;
			// A parent that cannot be read rejects the change instead of letting it pass.
			if (parentMailTable == null || parentMailTable.Rows.Count == 0)
				throw new OperationDeniedException(log, "Не получено родительское поручение с ID={1} для поручения соисполнителя с ID={0}",
					mailID, parentMailID);
			var parentMailDataRow = parentMailTable.Rows[0];
			var parentMailState =
				(MailState) parentMailDataRow.AsInt("INSTRUCTIONSTATE");
			
			// Registered and Project return normally. Every other parent state throws, which
			// blocks the delete in Execute.
			switch (parentMailState)
			{
				case MailState.Registered:
				case MailState.Project:
					return;
				default:
					throw new OperationDeniedException(log, "Родительской поручение с ID={0} находится в состоянии {1} и исходное поручение c ID={2} не может быить изменено",
													   parentMailID, parentMailState, mailID);
			}
		}
	}
}
