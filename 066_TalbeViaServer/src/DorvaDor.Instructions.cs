/*
 * Exposes the instruction, filter and mail-rule operations of the server. Each method wraps its
 * arguments in a business request built for the session's user and hands that request to Run or
 * Execute. The lambda receives the user, so no method here resolves the session itself. Send, save
 * and oper calls go through Run, which returns a request whose accessors give the resulting mail
 * IDs. Every other call goes through Execute, which returns the request's typed result or nothing.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Processing.Instructions;

namespace TalbeVia.Server
{
	/// <summary>
	/// Instructions (mail), filters and mail rules.
	/// </summary>
	public partial class DorvaDor
	{
		#region Instructions

		/// <summary>
		/// The result carries two ID lists from the same finished request: the mails it sent and
		/// the mails it changed.
		/// </summary>
		public virtual SendMailResult SendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			var request = Run(sessionGuid, user => new SendInstructionRequest(this, user, instruction, mode));
			return new SendMailResult { MailIDs = request.GetSentMailIds(), ChangedMailIDs = request.GetChangedMailIds() };
		}

		public virtual SaveMailResult SaveInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			var request = Run(sessionGuid, user => new SaveInstructionRequest(this, user, instruction, mode));
			// Response becomes the mail ID through Convert.ToInt64. A numeric string such as "42"
			// gives 42 and a null Response gives 0, while text that is not a number throws
			// FormatException.
			return new SaveMailResult { MailID = Convert.ToInt64(request.Response), ChangedMailID = request.GetChangedMailIds() };
		}

		/// <summary>
		/// Shaped like SaveInstruction, except that the options flags also reach the request. The
		/// result is built the same way, from Response and the changed mail IDs.
		/// </summary>
		public virtual OperMailResult OperInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode, InstructionEditTypeOptions options)
		{
			var request = Run(sessionGuid, user => new OperInstructionRequest(this, user, instruction, mode, options));
			// The same Convert.ToInt64 rule applies as in SaveInstruction: null gives 0, and a
			// non-numeric Response throws.
			return new OperMailResult { MailID = Convert.ToInt64(request.Response), ChangedMailID = request.GetChangedMailIds() };
		}

		public virtual bool SendInstructionProjectToMailClient(Guid sessionGuid, InstructionDataSet instruction)
		{
			return Execute<bool>(sessionGuid, user => new SendInstructionProjectToMailClientRequest(this, user, instruction));
		}

		public virtual void UpdateInstruction(Guid sessionGuid, long instructionID, IDictionary<string, object> members)
		{
			Execute(sessionGuid, user => new UpdateInstructionRequest(this, user, instructionID, members));
		}

		/// <summary>
		/// Takes a whole map of instruction IDs to order numbers, so several instructions are
		/// reordered by one request instead of one call each.
		/// </summary>
		public virtual void UpdateInstructionsOrder(Guid sessionGuid, IDictionary<long, int> instrWithOrders)
		{
			Execute(sessionGuid, user => new UpdateInstructionOrderRequest(this, user, instrWithOrders));
		}

		public virtual void MoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID, long destinationFolderID)
		{
			// Both the source and the destination folder go to the request, so the caller must
			// know which folder currently holds the instruction.
			Execute(sessionGuid, user => new MoveInstructionToFolderRequest(this, user, instructionID, sourceFolderID, destinationFolderID));
		}

		public virtual long MoveNoticeToArchive(Guid sessionGuid, long objectID)
		{
			return Execute<long>(sessionGuid, user => new MoveToArchiveRequest(this, user, null, objectID));
		}

		/// <summary>
		/// objectID is an int here, unlike the long instruction IDs elsewhere in this file, so only
		/// IDs up to 2147483647 can be passed.
		/// </summary>
		public virtual bool DeleteCascadeInstruction(Guid sessionGuid, int objectID)
		{
			return Execute<bool>(sessionGuid, user => new DeleteCascadeInstructionRequest(this, user, objectID));
		}

		public virtual void RefreshNewInstructionLinks(Guid sessionGuid)
		{
			Execute(sessionGuid, user => new RefreshNewInstructionLinksRequest(this, user));
		}

		#endregion Instructions

		#region Filters

		public virtual FilterData GetFilter(Guid sessionGuid, int filterID)
		{
			return Execute<FilterData>(sessionGuid, user => new GetFilterRequest(this, user, filterID));
		}

		public virtual long CreateFilter(Guid sessionGuid, FilterData filter)
		{
			// Returns the long that CreateFilterRequest produces, while GetFilter, UpdateFilter
			// and DeleteFilter take int IDs.
			return Execute<long>(sessionGuid, user => new CreateFilterRequest(this, user, filter));
		}

		public virtual void UpdateFilter(Guid sessionGuid, int filterID, FilterData filter)
		{
			Execute(sessionGuid, user => new UpdateFilterRequest(this, user, filterID, filter));
		}

		public virtual void DeleteFilter(Guid sessionGuid, int filterObjID)
		{
			Execute(sessionGuid, user => new DeleteFilterRequest(this, user, filterObjID));
		}

		public virtual void DeleteFilterParameters(Guid sessionGuid, int filterID)
		{
			Execute(sessionGuid, user => new DeleteFilterParametersRequest(this, user, filterID));
		}

		#endregion Filters

		#region Mail rules

		public virtual MailRuleData GetMailRule(Guid sessionGuid, long mailRuleID)
		{
			return Execute<MailRuleData>(sessionGuid, user => new GetMailRuleRequest(this, user, mailRuleID));
		}

		public virtual long CreateMailRule(Guid sessionGuid, MailRuleData mailRule)
		{
			return Execute<long>(sessionGuid, user => new CreateMailRuleRequest(this, user, mailRule));
		}

		public virtual void UpdateMailRule(Guid sessionGuid, long mailRuleID, MailRuleData mailRule)
		{
			Execute(sessionGuid, user => new UpdateMailRuleRequest(this, user, mailRuleID, mailRule));
		}

		public virtual void DeleteMailRule(Guid sessionGuid, long mailRuleID)
		{
			Execute(sessionGuid, user => new DeleteMailRuleRequest(this, user, mailRuleID));
		}

		public virtual bool ExecuteMailRule(Guid sessionGuid, long mailRuleID)
		{
			// The request gets the rule ID together with a fixed 0, and the bool it produces is
			// returned unchanged.
			return Execute<bool>(sessionGuid, user => new ExecuteMailRuleRequest(this, user, mailRuleID, 0));
		}

		#endregion Mail rules
	}
}
