/*
 * Provides lazily built query constraints for the current user's instruction folders, such as
 * inbox, drafts, sent items and their archives, cached in static fields for the life of the
 * process. Each public property passes its own backing field by reference, together with a
 * factory, to GetInitializedConstraint, which builds the constraint on first access and returns
 * the cached one afterwards. The folder factories fetch the Constraint of a named child of the
 * CURRENTUSER repository entity, while the unread constraint is built by InstructionUtils. Because
 * the factories read SessionContext.CurrentContext, a cached constraint reflects whichever session
 * was current on its first access.
 */
using System;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
	public class PredefinedConstraints
	{
		/// <summary>
		/// One lock is shared by every property, so first-time builds of different constraints also
		/// wait for each other.
		/// </summary>
		private static readonly object sync = new object();

		static IConstraint _unreadInstructionConstraint;
		static IConstraint _inboxInstructionConstraint;
		static IConstraint _draftInstructionConstraint;
		static IConstraint _consolidateInstructionConstraint;
		static IConstraint _sentInstructionConstraint;
		static IConstraint _underControlInstructionConstraint;
		static IConstraint _executionControlInstructionConstraint;
		static IConstraint _initiatedInstructionConstraint;
		static IConstraint _archivedInboxInstructionConstraint;
		static IConstraint _archivedSentInstructionConstraint;
		static IConstraint _controlDisabledInstructionConstraint;
		static IConstraint _archivedExecutionControlConstraint;
		static IConstraint _archivedInitiatedInstructionConstraint;

		/// <summary>
		/// Each property is paired with its own field; if two properties shared a field, they would
		/// return the same cached constraint.
		/// </summary>
		public static IConstraint UnreadInstruction => GetInitializedConstraint(ref _unreadInstructionConstraint, CreateUnreadInstructionConstraint);
		public static IConstraint InboxInstruction => GetInitializedConstraint(ref _inboxInstructionConstraint, GetInboxInstructionConstraint);
		public static IConstraint DraftInstruction => GetInitializedConstraint(ref _draftInstructionConstraint, GetDraftInstructionConstraint);
		public static IConstraint SentInstruction => GetInitializedConstraint(ref _sentInstructionConstraint, GetSentInstructionConstraint);
		public static IConstraint UnderControlInstruction => GetInitializedConstraint(ref _underControlInstructionConstraint, GetUnderControlInstructionConstraint);
		public static IConstraint ExecutionControlInstruction => GetInitializedConstraint(ref _executionControlInstructionConstraint, GetExecutionControlInstructionConstraint);
		public static IConstraint InitiatedInstruction => GetInitializedConstraint(ref _initiatedInstructionConstraint, GetInitiatedInstructionConstraint);
		public static IConstraint ArchivedInboxInstruction => GetInitializedConstraint(ref _archivedInboxInstructionConstraint, GetArchivedInboxInstructionConstraint);
		public static IConstraint ArchivedSentInstruction => GetInitializedConstraint(ref _archivedSentInstructionConstraint, GetArchivedSentInstructionConstraint);
		public static IConstraint ControlDisabledInstruction => GetInitializedConstraint(ref _controlDisabledInstructionConstraint, GetControlDisabledInstructionConstraint);
		public static IConstraint ArchivedExecutionControlInstruction => GetInitializedConstraint(ref _archivedExecutionControlConstraint, GetArchivedExecutionControlInstructionConstraint);
		public static IConstraint InitiatedArchivedInstruction => GetInitializedConstraint(ref _archivedInitiatedInstructionConstraint, GetInitiatedArchiveInstructionConstraint);

		/// <summary>
		/// The outer null test lets later reads skip the lock. The inner test ensures that when two
		/// threads race on first access, only the one that enters the lock first calls initMethod,
		/// and the other returns its result. If initMethod returns null, nothing is cached and the
		/// next access calls it again.
		/// </summary>
		private static T GetInitializedConstraint<T>(ref T constraint, Func<T> initMethod) 
			where T : class
		{
			if (constraint == null)
			{
				lock (sync)
				{
					if (constraint == null)
						constraint = initMethod();
				}
			}
			return constraint;
		}

		/// <summary>
		/// Resolves the CURRENTUSER entity from the session's repository and returns the constraint
		/// attached to its child with the given name, such as INBOX or SENTITEMS.
		/// </summary>
		private static IConstraint GetCurrentUserChildConstraint(string childName)
		{
			var entity = SessionContext.CurrentContext.RepositoryManager.GetEntity("CURRENTUSER");
			var child = entity.GetChild(childName);
			return child.Constraint;
		}
		private static IConstraint CreateUnreadInstructionConstraint()
		{
			// Unlike the folder constraints, this one is built by InstructionUtils for the
			// INSTRUCTION entity rather than read from a CURRENTUSER child.
			return Talbevia.Client.CommonTypes.InstructionUtils.BuildUnreadObjectsConstraint(SessionContext.CurrentContext.RepositoryManager, "INSTRUCTION");
		}

		private static IConstraint GetInboxInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("INBOX");
		}

		private static IConstraint GetDraftInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("DRAFTS");
		}

		private static IConstraint GetConsolidateInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("CONSOLIDATEDINSTRUCTIONFOLDERS");
		}

		private static IConstraint GetSentInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("SENTITEMS");
		}

		private static IConstraint GetUnderControlInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("UNDERCONTROL");
		}

		private static IConstraint GetExecutionControlInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("EXECUTIONCONTROL");
		}

		private static IConstraint GetInitiatedInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("INITIATED");
		}

		private static IConstraint GetArchivedInboxInstructionConstraint()
		{
			// Archive folders are separate CURRENTUSER children, so the live and archived views
			// get distinct cached constraints.
			return GetCurrentUserChildConstraint("INBOXARCHIVE");
		}

		private static IConstraint GetArchivedSentInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("SENTITEMSARCHIVE");
		}

		private static IConstraint GetControlDisabledInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("CONTROLDISABLED");
		}

		private static IConstraint GetArchivedExecutionControlInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("EXECUTIONCONTROLARCHIVE");
		}

		private static IConstraint GetInitiatedArchiveInstructionConstraint()
		{
			return GetCurrentUserChildConstraint("INITIATEDARCHIVE");
		}
	}
}
