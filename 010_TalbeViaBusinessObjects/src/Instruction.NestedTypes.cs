/*
 * Holds the nested helper types of Instruction: transfer objects for group sending, result objects
 * for document send, save and move operations, a view over the instruction's data row, enums, and
 * small static selector functions used as projections. LoadPersonalInstructions maps receivers to
 * entries of PersonalInstructions. It uses the expanded receiver list when groups apply. Any
 * receiver without its own entry gets the entry keyed by Guid.Empty. When there are no receivers
 * it yields the instruction itself. Two flags are read from application settings when the type is
 * initialised and default to true when the setting is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Delegates;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Represents an instruction.
	/// </summary>
	public sealed partial class Instruction
	{
		#region private static constants & fields

		private static readonly ILog log = LogManager.GetLogger (MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly bool _cacheRelationObject = AppSettingsHelper.GetAppSettingsBool ("CacheRelationObject", true);
		/// <summary>
		/// Unlike the flag above, this one is not readonly, so it can be reassigned after
		/// initialisation.
		/// </summary>
		private static bool _checkReplacmentMailRights = AppSettingsHelper.GetAppSettingsBool ("CheckReplacementMailRights", true);

		#endregion private static constants & fields

		#region // NonActualUsersInfo
	  /// <summary>
	  /// Pairs an instruction and an attribute with a user's numeric ID and receiver Guid.
	  /// GetReceiverIdAsLong projects the numeric ID out of it.
	  /// </summary>
	  private class NonActualUsersInfo
		{
			public NonActualUsersInfo(Instruction instruction, string attribute, long userId, Guid receiverId)
			{
				Instruction = instruction;
				Attribute = attribute;
				UserId = userId;
				ReceiverId = receiverId;
			}

			public Instruction Instruction { get; set; }
			public string Attribute { get; set; }
			public long UserId { get; set; }
			public Guid ReceiverId { get; set; }
		}
		#endregion // NonActualUsersInfo

		/// <summary>
		/// Поручения по получателям: личная копия каждого получателя или общее поручение (см. LoadPersonalInstructions).
		/// </summary>
		private IEnumerable<Instruction> AsCollection
		{
			get { return LoadPersonalInstructions(); }
		}

		/// <summary>
		/// This is an iterator, so nothing runs until enumeration, and each enumeration reads the
		/// current receivers and dictionary again. A receiver without its own key requires a
		/// Guid.Empty entry in PersonalInstructions; otherwise the indexer throws. For example,
		/// with receivers A and B and entries for A and Guid.Empty, it yields A's instruction and
		/// then the Guid.Empty instruction.
		/// </summary>
		private IEnumerable<Instruction> LoadPersonalInstructions ()
		{
			if (ReceiverList.Count > 0)
			{
				// The expanded list is used only when WithGroups() is true and it has been built.
				// Otherwise the plain ReceiverList is walked.
				if (WithGroups() && _expandedRecieverList != null)
				{
					foreach (var subject in _expandedRecieverList)
					{
						var subjectExists = PersonalInstructions.ContainsKey (subject.ID);
						yield return subjectExists ? PersonalInstructions[subject.ID] : PersonalInstructions[Guid.Empty];
					}
				}
				else
				{
					foreach (var subject in ReceiverList)
					{
						var subjectExists = PersonalInstructions.ContainsKey (subject.ID);
						yield return subjectExists ? PersonalInstructions[subject.ID] : PersonalInstructions[Guid.Empty];
					}
				}
			}
			else
			{
				// With no receivers, the sequence still holds exactly one item: this instruction.
				yield return this;
			}
		}

		#region // GroupSendData
		[Serializable]
		public class GroupSendData
		{
			private IList<long> _instructions = new List<long> ();

			public IList<long> Instructions
			{
				get { return _instructions; }
				// A null assignment is replaced by an empty list, so Instructions is never null.
				// The same applies to Recipients and FailedResendOperations.
				set { _instructions = value ?? new List<long> (); }
			}
			private IList<long> _recipients = new List<long> ();

			public IList<long> Recipients
			{
				get { return _recipients; }
				set { _recipients = value ?? new List<long> (); }
			}
		}
		#endregion // GroupSendData

		#region // GroupSend*
		public class GroupSendResult
		{
			private IList<IOperationResult> _failedResendOperations = new List<IOperationResult>();

			public int TotalInstructionCount { get; set; }
			public IList<IOperationResult> FailedResendOperations
			{
				get { return _failedResendOperations; }
				set { _failedResendOperations = value ?? new List<IOperationResult> (); }
			}
		}
		#endregion // GroupSend*

		/// <summary>
		/// Gets raw data of the instruction.
		/// </summary>
		public class RawData
		{
			/// <summary>
			/// Only the first row is exposed, so reading this on an empty table throws.
			/// </summary>
			public object[] RawItems { get { return data.Rows[0].ItemArray; } }
			public DataColumnCollection Columns { get { return data.Columns; } }

			public RawData(Instruction parent)
			{
				// The table is looked up once by InstructionEntityName. The stored reference means
				// later changes to that table's rows show through RawItems.
				data = parent.InstructionData.Tables[InstructionEntityName];
			}
			#region Private Fields
			private DataTable data;
			#endregion Private Fields
		}

		#region // DocumentOperationResult*
		public class DocumentOperationResult
		{
			public enum DocumentOperationStateType { Unknown, Created, NotNeed, Error }
			private Exception _error;

			public DocumentOperationStateType DocumentOperationState { get; set; }
			/// <summary>
			/// Setting Error always switches the state to Error, even when the assigned value is
			/// null.
			/// </summary>
			public Exception Error { get { return _error; } set { _error = value; DocumentOperationState = DocumentOperationStateType.Error; } }
		}

		public class SendSaveResult: DocumentOperationResult
		{
			public bool Successful { get; set; }
			public long ID { get; set; }
		}

		public class MoveToFolderSaveResult: SendSaveResult
		{
			public bool Moved { get; set; }

			public MoveToFolderSaveResult()
			{
			}

			/// <summary>
			/// Copies a send result. Error is assigned before DocumentOperationState, so the
			/// source's state wins over the Error state that the setter forces. For example, a
			/// source with state Created and no error passes through Error and ends as Created.
			/// </summary>
			public MoveToFolderSaveResult(SendSaveResult sendSaveResult)
			{
				Successful = sendSaveResult.Successful;
				ID = sendSaveResult.ID;
				Error = sendSaveResult.Error;
				DocumentOperationState = sendSaveResult.DocumentOperationState;
			}
		}
		#endregion // DocumentOperationResult*

		#region public enums

		public enum CheckRequiredRequisitesResult
		{
			ReqDocument,
			ReqText,
			ReqDocumentOrText,
			ReqDocumentAndText,
			OK
		}

		public enum DocumentBindingMode
		{
			Default,
			CannonBeChanged,
			CanBeChanged,
			/// <summary> Связка с брифом. </summary>
			Brief = 3,
			/// <summary> Связка с документом по регистрационному номеру. </summary>
			Regnum,
			/// <summary> Связка с документом. </summary>
			ToDocument,
			/// <summary> Связка, выбранная вручную. </summary>
			Manual
		}

		public enum FaultReason
		{
			Absent,
			OddReceivers,
			Unkown
		}

		public enum InstructionTypesAvailabilityMode
		{
			Default,
			GroupForwarding
		}

		/// <summary>
		/// The values are bit flags, so All equals 3 and matches both Task and Notice in a bitwise
		/// test.
		/// </summary>
		[Flags]
		public enum InstructionTypesGroup
		{
			Task = 1,
			Notice = 2,
			All = Task | Notice
		}

		public enum PropertyName
		{
			ExecIntervalType,
			FixedExecDates
		}

		#endregion public enums

		private static Guid GetUid (SubjectInfo x) => x.ID;
		private static Guid GetTempId (SubjectInfo x) => x.ID;
		private static Guid GetUid2 (SubjectInfo x) => x.ID;
		private static long GetId2 (Guid r) => CommonTools.ConvertToLong (r);
		private static int GetOrder (Instruction x) => x.Order;
		private static int GetOrder2 (Instruction x) => x.Order;

		#region private subroutines

		private static Guid GetReceiverId(SubjectInfo receiver) => receiver.ID;
		private static long GetReceiverIdAsLong(NonActualUsersInfo item) { return item.UserId; }
		/// <summary>
		/// Intended as an aggregate step. Each key is appended followed by "; ", so the result ends
		/// with a trailing separator.
		/// </summary>
		private static string AppendWithSemicolon(string previous, KeyValuePair<CompoundKey, string> item) { return string.Concat(previous, item.Key, @"; "); }
		private static FileVersion GetDefaultVersion(DocumentFile x) => x.DefaultVersion;
		private static Guid GetUID2(FileVersion x) => x.UID;
		
		private static string GetRequisiteName(FileVersion x) => x.GetParentFile(GroupAttributes.Name).FullName;

		/// <summary>
		/// Reads the ExecDateTime column of a row and converts it through CommonUtils.ConvertTo.
		/// </summary>
		private static DateTime GetDateFromRow(DataRow x) => CommonUtils.ConvertTo<DateTime>(x["ExecDateTime"]);

		/// <summary>
		/// Builds a key holding a single ID.
		/// </summary>
		private static CompoundKey MakeCompoundKey(long id) => new CompoundKey(new long[] { id });

		#endregion private subroutines
	}
}
