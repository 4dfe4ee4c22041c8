/*
 * Holds one Instruction per receiver, keyed by the receiver's Guid, with the Guid.Empty entry
 * acting as the common main page. New receiver entries are cloned from that common page and tagged
 * with the parent instruction's UID and the receiver's name from the parent's receiver list.
 * Removing the parent's first receiver can first copy that receiver's attributes and references
 * back onto the common page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.BusinessObjects
{
	public sealed class PersonalInstructionsCollection : Dictionary<Guid, Instruction>
	{
		private Instruction parentInstruction = null;

		public PersonalInstructionsCollection(Instruction _parentInstruction)
			: base()
		{
			this.parentInstruction = _parentInstruction;
		}

		public PersonalInstructionsCollection(PersonalInstructionsCollection personalInstructionList, Instruction _parentInstruction)
			: base(personalInstructionList)
		{
			this.parentInstruction = _parentInstruction;
		}

		public Instruction AddRecieverAttributes(System.Guid idReciever)
		{
			if (!this.ContainsKey(idReciever))
			{
				// The Guid.Empty entry must already exist, or the dictionary indexer throws
				// KeyNotFoundException.
				Instruction newInstruction = this[Guid.Empty].CloneMainInstruction(idReciever);
				newInstruction.Attributes["ID"] = this.parentInstruction.UID;
				newInstruction.Attributes["ReceiverID"] = idReciever;
				// ReceiverName is taken from the first matching entry in the parent's receiver
				// list; with no match, this method does not set it.
				foreach (SubjectInfo subInfo in this.parentInstruction.ReceiverList)
				{
					if (idReciever.Equals(subInfo.ID))
					{
						newInstruction.Attributes["ReceiverName"] = subInfo.Name;
						break;
					}
				}
				this.Add(idReciever, newInstruction);
			}
			return this[idReciever];
		}

		/// <summary>
		/// An existing entry wins: if the key is already present, newInstruction is ignored and the
		/// stored instance is returned.
		/// </summary>
		public Instruction AddRecieverAttributes(System.Guid idReciever, Instruction newInstruction)
		{
			if (!this.ContainsKey(idReciever))
			{
				this.Add(idReciever, newInstruction);
			}
			return this[idReciever];
		}

		public void DelRecieverAttributes(System.Guid receiverId, bool doCommonPage)
		{
			if (this.ContainsKey(receiverId))
			{
				SubjectInfo firstReceiver = this.parentInstruction.ReceiverList.FirstReceiver;
				bool isFirstReceiverWork = firstReceiver != null ? receiverId.Equals(firstReceiver.ID) : false;
				Instruction commonMainPage = this[Guid.Empty];

				// Only when the removed receiver is the parent's first receiver and doCommonPage
				// is true are its attributes and references carried over to the common page before
				// removal.
				if (isFirstReceiverWork && doCommonPage == true)
				{
					if (commonMainPage.State != TalbeVia.BusinessObjects.Interfaces.ObjectState.WaitingAddOrCopy)
						commonMainPage.EnsureMode(TalbeVia.CommonTypes.ServerTypes.GroupAttributes.All);
					Instruction recieverMainPage = this[receiverId];
					foreach (string attrName in recieverMainPage.Attributes.Keys)
					{
						// Key attributes, ParentID and Order are skipped, so the common page keeps
						// its own values for these.
						if ((recieverMainPage.KeyNames.Contains(attrName)) || (attrName == "ParentID") || (attrName == "Order")) continue;
						commonMainPage.Attributes[attrName] = recieverMainPage.Attributes[attrName];
					}
					commonMainPage.Attributes["State"] = 1;
					commonMainPage.SetReference("INITIATOR", recieverMainPage.Initiator as TalbeVia.BusinessObjects.Interfaces.IIdentifiableBusinessObject);
					commonMainPage.SetReference("REPORTRECEIVER", recieverMainPage.ReportReceiver as TalbeVia.BusinessObjects.Interfaces.IIdentifiableBusinessObject);
					commonMainPage.SetReference("EXECAUDITOR", recieverMainPage.ExecAuditor as TalbeVia.BusinessObjects.Interfaces.IIdentifiableBusinessObject);
				}
				this.Remove(receiverId);
				// After any removal, the common page is marked New unless it is waiting to be
				// added or copied.
				if (commonMainPage.State != TalbeVia.BusinessObjects.Interfaces.ObjectState.WaitingAddOrCopy)
					commonMainPage.State = TalbeVia.BusinessObjects.Interfaces.ObjectState.New;
			}
		}

		public Instruction GetRecieverAttributes(System.Guid idReciever)
		{
			Instruction personalInstruction;
			// TryGetValue leaves personalInstruction null when the receiver is absent, so callers
			// get null rather than an exception.
			this.TryGetValue(idReciever, out personalInstruction);
			return personalInstruction;
		}
	}
}
