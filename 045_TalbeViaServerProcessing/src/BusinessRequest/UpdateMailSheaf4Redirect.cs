/*
 * Redirects mail-sheaf links from one object to another. INSTRUCTIONSHEAF rows of type
 * MailSheafType.Ссылка that reference the old ID through ChildID or through ParentID are changed
 * to reference the new ID. Execute runs two updates in one transaction, one per reference column,
 * each built from CreateMailSheafConstraint for the filter and CreateUpdatableMembers for the
 * value, and commits once after both. Already-logged exceptions pass through; others are wrapped
 * in a ProcessingException.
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
	public sealed class UpdateMailSheaf4Redirect : WriteRequest {
		private readonly long _oldID;
		private readonly long _newID;

		public UpdateMailSheaf4Redirect(
			IObjectContainer container, IUserData user, long oldId, long newId
		) : base(container, user) {
			_oldID = oldId;
			_newID = newId;
		}

		/// <summary>
		/// Метод, реализующий основную логику обработки запроса.
		/// </summary>
		public override void Execute() {
			log.DebugFormat("oldSlaveID {0} newSlaveID {1}", _oldID, _newID);
			using (var transaction = Container.DataManager.CreateTransaction()) {
				try {
					var entity = RepositoryManager.GetEntity(Container.DataManager, "INSTRUCTIONSHEAF");
					// ChildID is handled first, then ParentID. A row holding the old ID in both
					// columns is matched by each pass and ends with both columns set to the new
					// ID.
					var refAttrs = new[] { "ChildID", "ParentID"};
					foreach (var refAttr in refAttrs) {
						var constraint = CreateMailSheafConstraint(entity, refAttr);
						var writeQuery = new WriteQuery(entity, constraint);
						// The request's hints are copied first, and UpdateKeys is then switched on
						// for this query.
						writeQuery.SetHints(Hints);
						writeQuery.Hints.UpdateKeys = true;

						var members = CreateUpdatableMembers(refAttr);
						BuildUpdateQuery(writeQuery, members);

						// Both passes use the same transaction, so the single commit below covers
						// both. An exception in the second pass leaves before the commit.
						SimpleDataLoader.UpdateData(Container.DataManager, writeQuery, transaction, User);
						}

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
		/// Maps the column being redirected to _newID, for example ParentID to _newID on the second
		/// pass.
		/// </summary>
		private IDictionary<string, object> CreateUpdatableMembers(string refAttrName) {
			var result = new Dictionary<string, object>() {
				{
					refAttrName, _newID
				}
			};

			return result;
		}


		private IConstraint CreateMailSheafConstraint(
			IEntity instructionSheaf,
			string refAttrName
		) {
			var childAttr = instructionSheaf.GetAttribute(refAttrName);
			var instructionSheafType = instructionSheaf.GetAttribute("INSTRUCTIONSHEAFTYPE");

			var constraint = new AttributeConstraint(ConstraintOperations.Equal, childAttr, _oldID, false, false);
			var constraint2 = new AttributeConstraint(
				ConstraintOperations.Equal,
				instructionSheafType,
				MailSheafType.Ссылка, 
				false, 
				false
			);

			// Both conditions must hold. With old 5 and new 7 on the ParentID pass, a Ссылка row
			// with ParentID 5 gets ParentID 7; rows of other types keep 5.
			return new GroupConstraint(ConstraintGroups.And, constraint, constraint2);
		}

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
	}
}
