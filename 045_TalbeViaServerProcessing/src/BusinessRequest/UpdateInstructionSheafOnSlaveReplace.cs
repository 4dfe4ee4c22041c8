/*
 * Rewrites instruction-sheaf rows when one subordinate object is replaced by another. Every
 * INSTRUCTIONSHEAF row whose ChildID equals the old ID and whose type is MailSheafType.СсылкаNew
 * gets ChildID set to the new ID. Execute builds the filter with CreateCoWorkerConstraint and the
 * new value with CreateUpdatableMembers, runs one update inside a transaction and commits.
 * LoggedException passes through unchanged; any other exception is wrapped in a
 * ProcessingException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest {
	public sealed class UpdateInstructionSheafOnSlaveReplace : WriteRequest {
		/// <summary>
		/// ID searched for in ChildID; only rows holding it are rewritten.
		/// </summary>
		private readonly long _oldSlaveID;
		/// <summary>
		/// Value written into ChildID of each matched row.
		/// </summary>
		private readonly long _newSlaveID;

		public UpdateInstructionSheafOnSlaveReplace(
			IObjectContainer container, IUserData user, long oldSlaveID, long newSlaveID
		) : base(container, user) {
			_oldSlaveID = oldSlaveID;
			_newSlaveID = newSlaveID;
		}

		/// <summary>
		/// Метод, реализующий основную логику обработки запроса.
		/// </summary>
		public override void Execute() {
			log.DebugFormat("oldSlaveID {0} newSlaveID {1}", _oldSlaveID, _newSlaveID);
			using (var transaction = Container.DataManager.CreateTransaction()) {
				try  {
					var entity = RepositoryManager.GetEntity(Container.DataManager,
						@"INSTRUCTIONSHEAF");
					var constraint = CreateCoWorkerConstraint(entity);
					var writeQuery = new WriteQuery(entity, constraint);

					var members = CreateUpdatableMembers();
					BuildUpdateQuery(writeQuery, members);

					// The commit below runs only if this call returns; an exception leaves the
					// using block with no commit.
					SimpleDataLoader.UpdateData(Container.DataManager, writeQuery, User);

					Container.DataManager.CommitTransaction(transaction);
				} 
				catch (LoggedException) {
					throw;
				}
				catch (Exception e) {
					throw new ProcessingException("Возникли ошибки при обновлении связок поручений", e, log);
				}
			}
		}

		/// <summary>
		/// Single entry mapping the ChildID column to _newSlaveID; these are the values the update
		/// writes.
		/// </summary>
		private IDictionary<string, object> CreateUpdatableMembers() {
			var result = new Dictionary<string, object>() {
				{
					"ChildID", _newSlaveID
				}
			};
			
			return result;
		}


		private IConstraint CreateCoWorkerConstraint(IEntity instructionSheaf) {
			var childAttr = instructionSheaf.GetAttribute("ChildID");
			var instructionSheafType = instructionSheaf.GetAttribute("INSTRUCTIONSHEAFTYPE");

			var constraint = new AttributeConstraint(ConstraintOperations.Equal, childAttr, _oldSlaveID, true, true);
			var constraint2 = new AttributeConstraint(ConstraintOperations.Equal, instructionSheafType, MailSheafType.СсылкаNew, false, false);

			// Both conditions must hold. With old 10 and new 20, a row with ChildID 10 and type
			// СсылкаNew becomes ChildID 20, while a row with ChildID 10 of another type is left
			// alone.
			return new GroupConstraint(ConstraintGroups.And, constraint, constraint2);
		}

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
	}
}
