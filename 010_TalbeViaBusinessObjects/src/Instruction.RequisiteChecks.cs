/*
 * Runs pre-send checks on an instruction and its personal copies. It finds receivers who already
 * received a matching instruction, checks that start and execution dates are in order, and reports
 * receivers or users that are no longer actual. Repeat detection builds an AND group of attribute
 * constraints from the instruction's requisites and queries the data source. The ReceiverID of
 * every matching row goes into one shared set. Receivers with a personal instruction are checked
 * one at a time against that copy's requisites, and all other receivers are checked together
 * against this instruction.
 */
using System;
using System.Data;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Utils;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces.Queries;

using System.Collections.Generic;
using System.Linq;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
	public sealed partial class Instruction :
		ObjectList,
		IInstruction,
		INotification
	{
		/// <summary>
		/// Builds a constraint that matches the whole calendar day of the attribute's value, not
		/// the exact time. A value at 14:30 on some day gives "not less than that day's midnight
		/// AND less than the next midnight". DateTime.MinValue is read as unset and becomes an
		/// IsNull constraint.
		/// </summary>
		private IConstraint CreateDateConstraint(string attributeName, Instruction instruction = null)
		{
			if (instruction == null)
				instruction = this;
			var dt = instruction.Attributes.GetDateTime(attributeName);
			var attribute = Entity.GetAttribute(attributeName);
			if (dt == DateTime.MinValue)
			{
				return new AttributeConstraint(ConstraintOperations.IsNull, attribute, dt);
			}
			var attributeConstraint1 = new AttributeConstraint(ConstraintOperations.NotLess, attribute, dt.Date);
			var attributeConstraint2 = new AttributeConstraint(ConstraintOperations.Less, attribute, dt.Date.AddDays(1));
			return new GroupConstraint(ConstraintGroups.And, attributeConstraint1, attributeConstraint2);
		}

		/// <summary>
		/// One receiver gives an Equal constraint on ReceiverID. Several receivers, for example
		/// three ids, give an In constraint over an array of them.
		/// </summary>
		private IConstraint CreateReceiversConstraint(HashSet<Guid> receivers)
		{
			var attr = Entity.GetAttribute("ReceiverID");
			if (receivers.Count == 1)
				return new AttributeConstraint(ConstraintOperations.Equal, attr, receivers.First());
			else
				return new AttributeConstraint(ConstraintOperations.In, attr, receivers.ToArray());
		}

		/// <summary>
		/// Checks one personal instruction, restricting the receiver set to that copy's own
		/// receiver. The IsReplaced, IsRepeated and IsRepeatedChain flags are read from this
		/// instruction, not from the personal copy.
		/// </summary>
		private void CheckRepeatedRequisitesPersonal(Instruction instruction, HashSet<Guid> repeatedReceivers)
		{
			var groupConstraint = new GroupConstraint(ConstraintGroups.And);
			// In a repeated chain, only rows whose ID is greater than the parent and every sibling
			// in the chain sent to the same receiver count. Sheaf types 1 and 2 are skipped. The
			// parent and earlier links of the chain are therefore not reported as repeats of it.
			if (IsReplaced || IsRepeated)
			{
				var attrID = Entity.GetAttribute("ID");
				// Only rows whose ID is greater than this instruction's own ID can match, so this
				// instruction is never reported as a repeat of itself.
				var eliminateThis = new AttributeConstraint(ConstraintOperations.Great, attrID, Attributes.GetGuid("ID"));
				groupConstraint.AddSubConstraint(eliminateThis);
			}
			else if (IsRepeatedChain)
			{
				var attrID = Entity.GetAttribute("ID");
				var parentOriginal = GetInstruction(Attributes.GetLong("ParentID"));
				var eliminateParent = new AttributeConstraint(ConstraintOperations.Great, attrID, parentOriginal.ID);
				groupConstraint.SubConstraints.Add(eliminateParent);
				// The parent's child sheafs are loaded on demand when the collection is still
				// empty, so the chain walk below sees every sibling.
				var childs = parentOriginal["CHILDSHEAFS"];
				if (childs.Count <= 0)
					childs.LoadGeneric();
				var childsOrdered = childs.Cast<Instruction>().OrderBy(x => x.Order);
				foreach (var tmpInstr in childsOrdered)
				{
					var tmpTypeId = tmpInstr.Attributes.GetLong("SheafTypeID");
					if (tmpTypeId == 1 || tmpTypeId == 2)
						continue;
					if (tmpInstr.ReceiverID != instruction.ReceiverID)
						continue;
					var tmpConstraint = new AttributeConstraint(ConstraintOperations.Great, attrID, tmpInstr.ID);
					groupConstraint.SubConstraints.Add(tmpConstraint);
				}
			}

			CheckRepeatedRequisitesCommon(instruction, groupConstraint, new HashSet<Guid>() { instruction.ReceiverID }, repeatedReceivers);
		}

		/// <summary>
		/// Adds the requisite constraints shared by both paths to the caller's group, runs the
		/// query and adds each returned ReceiverID to repeatedReceivers. That set is owned by the
		/// caller and reused across calls, so a receiver found by more than one query is listed
		/// once. Whether the task or the non-task rules apply is decided by this instruction's
		/// IsTask, even when a personal copy is passed.
		/// </summary>
		private void CheckRepeatedRequisitesCommon(Instruction instruction, IGroupConstraint groupConstraint, HashSet<Guid> receivers, HashSet<Guid> repeatedReceivers)
		{
			List<int> listOfStates;
			if (IsTask)
			{
				// Tasks count as repeats only in these finished or closed states. Other
				// instructions count only when Finished or Read.
				listOfStates = new List<int>() { (int)InstructionState.Finished, (int)InstructionState.Fulfiled, (int)InstructionState.Declined, (int)InstructionState.Delayed };

				var attrID = Entity.GetAttribute("UseControl");
				// Tasks must also agree on control usage, auditor, report receiver and the start
				// and execution days.
				var useControlConstraint = new AttributeConstraint(ConstraintOperations.Equal, attrID, instruction.Attributes["UseControl"]);
				groupConstraint.SubConstraints.Add(useControlConstraint);

				var tmpConstraint = CreateGuidConstraint("ExecAuditorID", instruction);
				groupConstraint.SubConstraints.Add(tmpConstraint);
				tmpConstraint = CreateGuidConstraint("ReportReceiverID", instruction);
				groupConstraint.SubConstraints.Add(tmpConstraint);
				tmpConstraint = CreateDateConstraint("StartDate", instruction);
				groupConstraint.SubConstraints.Add(tmpConstraint);
				tmpConstraint = CreateDateConstraint("ExecutionDate", instruction);
				groupConstraint.SubConstraints.Add(tmpConstraint);
			}
			else
			{
				listOfStates = new List<int>() { (int)InstructionState.Finished, (int)InstructionState.Read };
			}
			// Only instructions created by the current user are searched, so repeats sent by other
			// users are not reported.
			var currentUser = SessionContext.CurrentContext.ObjectManager.CurrentUser;
			var attrCreatorRef = Entity.GetAttribute("CreatorRef");
			var creatorRefConstraint = new AttributeConstraint(ConstraintOperations.Equal, attrCreatorRef, currentUser.UserID);
			groupConstraint.SubConstraints.Add(creatorRefConstraint);

			var initiatorConstraint = CreateGuidConstraint("InitiatorID", instruction);
			groupConstraint.SubConstraints.Add(initiatorConstraint);

			var attrState = Entity.GetAttribute("State");
			var constraint1 = new AttributeConstraint(ConstraintOperations.In, attrState, listOfStates);
			groupConstraint.SubConstraints.Add(constraint1);

			var receiversConstraint = CreateReceiversConstraint(receivers);
			groupConstraint.SubConstraints.Add(receiversConstraint);

			var documentConstraint = CreateGuidConstraint("DocumentID", instruction);
			groupConstraint.SubConstraints.Add(documentConstraint);

			var textConstraint = CreateTextConstraint("Text", instruction);
			groupConstraint.SubConstraints.Add(textConstraint);

			// Only the ReceiverID column is requested, and the group constraint is serialized
			// through ConstraintSaver. If the result is null or lacks the instruction table,
			// nothing is added.
			var data = SessionContext.CurrentContext.DataSource.GetObjectsList(InstructionEntityName, -1, -1, GroupAttributes.ID, new string[] { "ReceiverID" }, ConstraintSaver.ConstraintSave(groupConstraint), null);
			if (data != null && data.Tables.Contains(InstructionEntityName))
			{
				foreach (DataRow receiverRow in data.Tables[InstructionEntityName].Rows)
				{
					repeatedReceivers.Add(receiverRow.AsGuid("ReceiverID"));
				}
			}
		}

		/// <summary>
		/// Returns the ids of receivers for whom a matching instruction already exists. Personal
		/// instructions are checked first, each against its own requisites. Then one combined query
		/// covers every receiver without a personal copy.
		/// </summary>
		private HashSet<Guid> CheckRepeatedRequisites()
		{
			HashSet<Guid> repeatedReceivers = new HashSet<Guid>();
			HashSet<Guid> receivers = new HashSet<Guid>();
			// With groups enabled, the expanded list is used when available, so group members are
			// checked one by one.
			var recieverList = WithGroups() && (_expandedRecieverList != null)
				? _expandedRecieverList
				: ReceiverList;

			foreach (var subject in recieverList)
			{
				// Receivers without a personal instruction are gathered here for the single
				// combined query further down.
				if (!PersonalInstructions.ContainsKey(subject.ID)) 
				{ 
					receivers.Add(subject.ID);
					continue;
				}
				var currentInstructiion = PersonalInstructions[subject.ID];
				CheckRepeatedRequisitesPersonal(currentInstructiion, repeatedReceivers);
			}

			var groupConstraint = new GroupConstraint(ConstraintGroups.And);
			if (IsReplaced || IsRepeated)
			{
				var attrID = Entity.GetAttribute("ID");
				var eliminateThis = new AttributeConstraint(ConstraintOperations.Great, attrID, Attributes.GetGuid("ID"));
				groupConstraint.AddSubConstraint(eliminateThis);
			}
			else if (IsRepeatedChain)
			{
				// Unlike the personal path, the chain constraints are nested in their own AND
				// group. Siblings are kept when their receiver is anywhere in the combined
				// receiver set, not only when it matches one receiver.
				var currentInstruction = new GroupConstraint(ConstraintGroups.And);
				var attrID = Entity.GetAttribute("ID");
				var parentOriginal = GetInstruction(Attributes.GetLong("ParentID"));
				var eliminateThis = new AttributeConstraint(ConstraintOperations.Great, attrID, parentOriginal.ID);
				currentInstruction.SubConstraints.Add(eliminateThis);
				var childs = parentOriginal["CHILDSHEAFS"];
				if (childs.Count <= 0)
					childs.LoadGeneric();
				var childsOrdered = childs.Cast<Instruction >().OrderBy(x => x.Order);
				foreach (var tmpInstr in childsOrdered)
				{
					var tmpTypeId = tmpInstr.Attributes.GetLong("SheafTypeID");
					if (tmpTypeId == 1 || tmpTypeId == 2)
						continue;
					if (!receivers.Contains(tmpInstr.ReceiverID))
						continue;
					var tmpConstraint = new AttributeConstraint(ConstraintOperations.Great, attrID, tmpInstr.ID);
					currentInstruction.SubConstraints.Add(tmpConstraint);
				}
				groupConstraint.AddSubConstraint(currentInstruction);
			}
			CheckRepeatedRequisitesCommon(this, groupConstraint, receivers, repeatedReceivers);

			return repeatedReceivers;
		}

		/// <summary>
		/// Validates the main instruction's dates, then each personal copy's, and stops at the
		/// first failure. The entry keyed by Guid.Empty is skipped.
		/// </summary>
		internal bool CheckTaskDates()
		{
			DateTime startDate = Attributes.GetDateTime("StartDate");
			DateTime endDate = Attributes.GetDateTime("ExecutionDate");
			if (!CheckTaskDates(startDate, endDate))
				return false;

			foreach (var kvp in PersonalInstructions)
			{
				if (kvp.Key == Guid.Empty)
					continue;
				var pi = kvp.Value;
				startDate = pi.Attributes.GetDateTime("StartDate");
				endDate = pi.Attributes.GetDateTime("ExecutionDate");

				if (!CheckTaskDates(startDate, endDate))
					return false;
			}

			return true;
		}

		private bool CheckTaskDates(DateTime startDate, DateTime endDate)
		{
			// With no execution date set, the dates are accepted whatever the start date is.
			if (endDate == DateTime.MinValue)
				return true;

			// Both values pass through TruncateSeconds and are compared with a 500 ms tolerance. A
			// result of zero or less is accepted, so a start that is not later than the execution
			// date passes.
			var compareResult = TimeUtils.Compare(startDate.TruncateSeconds(), endDate.TruncateSeconds()
					, TimeSpan.FromMilliseconds(500.0)) <= 0;

			return compareResult;
		}

		/// <summary>
		/// Records a rejected user held in a role attribute of this instruction or of the given
		/// personal copy. An empty Guid is skipped. receiverId tells the caller which personal copy
		/// is affected, and Guid.Empty stands for the main instruction.
		/// </summary>
		private void CheckNonActualUser(string attribute, BasicUserAutoSearchFilter filter, IList<NonActualUsersInfo> collector, Guid receiverId, Instruction instruction = null)
		{
			var currentInstruction = instruction ?? this;
			var value = currentInstruction.Attributes.GetGuid(attribute);
			if (value == Guid.Empty)
				return;

			var valueAsLong = GuidHelper.ConvertToLong(value);
			if (FilterResult.Reject == filter.Validate("USERS", valueAsLong))
				collector.Add(new NonActualUsersInfo(currentInstruction, attribute, valueAsLong, receiverId));
		}

		/// <summary>
		/// Collects the ids of actual citizens and organizations from the two vocabularies, then
		/// returns receivers of those two types that are missing from that set. Receivers of any
		/// other type are never returned.
		/// </summary>
		internal IList<SubjectInfo> CheckNonActualReceivers()
		{
			var result = new List<SubjectInfo>();
			var actualReceivers = new HashSet<Guid>();
			var vocs = CommonUtils.Cast<IVocabularyListEx>(VocabulariesLists.Instance);
			var persons = vocs.GetVocabulary("CITIZENS", true);
			var organizations = vocs.GetVocabulary("ORGANIZATIONS", true);
			actualReceivers.AddAll(persons.SelectMembers("ID", "Actual=@1", "+").Select(r => r.GetGuid("ID")));
			actualReceivers.AddAll(organizations.SelectMembers("ID", "Actual=@1", "+").Select(r => r.GetGuid("ID")));

			foreach (var subject in ReceiverList)
			{
				if (!string.Equals(subject.Type, "CITIZEN", StringComparison.OrdinalIgnoreCase)
					&& !string.Equals(subject.Type, "ORGANIZATION", StringComparison.OrdinalIgnoreCase))
					continue;

				if (!actualReceivers.Contains(subject.ID))
					result.Add(subject);
			}
			
			return result;
		}

		/// <summary>
		/// For each non-actual subject, clears the main ReceiverID (and its ReceiverName) when it
		/// matches, then drops the subject from the receiver list and its personal instruction, if
		/// present.
		/// </summary>
		internal void RemoveNonActualReceivers(IEnumerable<SubjectInfo> nonActualReceivers)
		{
			foreach (var nonActual in nonActualReceivers)
			{
				if (Attributes.GetGuid("ReceiverID") == nonActual.ID)
				{
					SetAttributeValue(nonActual.ID, "ReceiverName", null);
					Attributes["ReceiverID"] = Guid.Empty;
				}
				var subject = ReceiverList.FirstOrDefault(r => r.ID == nonActual.ID);
				if (subject != null)
				{
					ReceiverList.Remove(subject);
				}
				if (PersonalInstructions.ContainsKey(nonActual.ID))
					PersonalInstructions.Remove(nonActual.ID);
			}
		}

		/// <summary>
		/// Validates each USER receiver through the USERS filter, then the initiator, auditor and
		/// report receiver of the main instruction and of every personal copy, and returns every
		/// rejection found.
		/// </summary>
		private IList<NonActualUsersInfo> CheckNonActualUsers()
		{
			var result = new List<NonActualUsersInfo>();
			var filter = new BasicUserAutoSearchFilter(VocabulariesLists.Instance);

			foreach (var subject in ReceiverList.Where(x => string.Equals(x.Type, "USER", StringComparison.OrdinalIgnoreCase)))
			{
				var id = GuidHelper.ConvertToLong(subject.ID);
				if (FilterResult.Reject == filter.Validate("USERS", id))
				{
					// The receiver id is stored only when a personal copy exists for that user.
					// Otherwise Guid.Empty marks the main instruction.
					Guid receiverId = PersonalInstructions.ContainsKey(subject.ID) ? subject.ID : Guid.Empty;
					result.Add(new NonActualUsersInfo(this, "ReceiverID", id, receiverId));
				}
			}
			filter.ReleaseCache();

			// Role attributes of the main instruction are reported with Guid.Empty as the
			// receiver.
			CheckNonActualUser("InitiatorID", filter, result, Guid.Empty);
			CheckNonActualUser("ExecAuditorID", filter, result, Guid.Empty);
			CheckNonActualUser("ReportReceiverID", filter, result, Guid.Empty);

			foreach (var kvp in PersonalInstructions)
			{
				// The Guid.Empty key is skipped here too, as in CheckTaskDates.
				if (kvp.Key == Guid.Empty)
					continue;
				CheckNonActualUser("InitiatorID", filter, result, kvp.Key, kvp.Value);
				CheckNonActualUser("ExecAuditorID", filter, result, kvp.Key, kvp.Value);
				CheckNonActualUser("ReportReceiverID", filter, result, kvp.Key, kvp.Value);
			}

			return result;
		}

		/// <summary>
		/// Looks up a localized string by resource group and key in the shared resource manager.
		/// </summary>
		private string GetResourceText(string ResourceGroup, string key)
		{
			return TalbeViaResourceManager.Instance.GetString(ResourceGroup, key);
		}
	}
}
