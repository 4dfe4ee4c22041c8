/*
 * Static helpers that turn raw instruction data into web-facing enums and strings: a DataRow
 * becomes an instruction kind, constraint choices become constraint operations, folder types
 * become folder codes, open-mode flags become separate booleans, and send type ids and integer
 * states become enum values. The methods share no state and can be called in any order. Some throw
 * on input they cannot map, while others fall back to a default result.
 */
using System;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.WebServices.Server.Interfaces;
using System.Data;
using InstructionType = TalbeVia.CommonTypes.ServerTypes.InstructionType;

namespace TalbeVia.Web.BusinessLogic.Instructions
{
	public static class WebEnumHelper
	{
		public static InstructionKind DetectMailType(this DataRow dr)
		{
			// The row's type id is turned into a guid and then an int, and only 132 yields Report.
			// This check runs before UseControl, so a report row is never classified as a task.
			if (GuidHelper.ConvertToInt(GuidHelper.GetGuid(dr["InstructionTypeID"])) == 132)
				return InstructionKind.Report;

			// object.Equals compares the cell with the string "+", so DBNull or any other value
			// falls through to Message.
			if (dr["UseControl"].Equals("+"))
				return InstructionKind.Task;
			
			return InstructionKind.Message;
		}

		public static ConstraintOperations ToBMServiceConstraintOperation(ItemsChoiceType item)
		{
			switch (item)
			{
				// Logical and filter choices have no counterpart among the constraint operations,
				// so they throw, as does any unlisted value in the default branch.
				case ItemsChoiceType.AND:
				case ItemsChoiceType.FILTER:
				case ItemsChoiceType.NOT:
				case ItemsChoiceType.OR:
					throw new InvalidOperationException("ItemsChoiceType.NOT не соотносится с типом enum AttributeConstraint");

				case ItemsChoiceType.EQUAL:
					return ConstraintOperations.Equal;

				case ItemsChoiceType.NOTEQUAL:
					return ConstraintOperations.NotEqual;

				case ItemsChoiceType.GREAT:
					return ConstraintOperations.Great;

				case ItemsChoiceType.NOTGREAT:
					return ConstraintOperations.NotGreat;

				case ItemsChoiceType.NOTLESS:
					return ConstraintOperations.NotLess;

				case ItemsChoiceType.IN:
					return ConstraintOperations.In;

				case ItemsChoiceType.INQUERY:
					return ConstraintOperations.InQuery;

				case ItemsChoiceType.ISNOTNULL:
					return ConstraintOperations.IsNotNull;

				case ItemsChoiceType.ISNULL:
					return ConstraintOperations.IsNull;

				case ItemsChoiceType.LESS:
					return ConstraintOperations.Less;

				case ItemsChoiceType.LIKE:
					return ConstraintOperations.Like;

				default:
					throw new InvalidOperationException("Неизвестное значение перечисления ItemsChoiceType");
			}
		}

		/// <summary>
		/// Deleted maps to INBOXARCHIVE rather than a separate deleted code. An unmapped value
		/// returns descriptive text instead of throwing, so the caller gets a string that matches
		/// none of the folder codes.
		/// </summary>
		public static string InstructionType2String(InstructionType type)
		{
			switch (type)
			{
				case InstructionType.Inbox:
					return "INBOX";

				case InstructionType.Sent:
					return "SENTITEMS";

				case InstructionType.Drafts:
					return "DRAFTS";

				case InstructionType.UnderControl:
					return "UNDERCONTROL";

				case InstructionType.ExecutionControl:
					return "EXECUTIONCONTROL";

				case InstructionType.Deleted:
					return "INBOXARCHIVE";

				case InstructionType.SentArchived:
					return "SENTITEMSARCHIVE";

				case InstructionType.AntiControl:
					return "CONTROLDISABLED";

				case InstructionType.ExecutionControlArchived:
					return "EXECUTIONCONTROLARCHIVE";

				default:
					return String.Format("Неизвестное значение перечисления InstructionType - {0}", type);
			}
		}

		public static void RetrieveOpenMode(OpenMode[] openMode, out bool openFiles, out bool openDocuments, out bool openSigns, out bool openCoExecutors, out bool ignoreCoExecIfDenied, out bool fillReportID)
		{
			if (openMode != null)
			{
				// All switches on every flag at once; for example, {All} makes all five open flags
				// true.
				bool openAll = openMode.Contains(OpenMode.All);
				openFiles = openAll || openMode.Contains(OpenMode.Files);
				openDocuments = openAll || openMode.Contains(OpenMode.Documents);
				openSigns = openAll || openMode.Contains(OpenMode.ESigns);
				openCoExecutors = openAll || openMode.Contains(OpenMode.CoExecutors);
				fillReportID = openAll || openMode.Contains(OpenMode.Report);

				// This flag looks only for an explicit CoExecutors entry and ignores All. {All}
				// gives openCoExecutors true and ignoreCoExecIfDenied true, while {CoExecutors}
				// gives false.
				if (openMode.Contains(OpenMode.CoExecutors))
					ignoreCoExecIfDenied = false;
				else
					ignoreCoExecIfDenied = true;
			}
			else
			{
				// A null array opens nothing. Every out parameter must still be assigned on this
				// path.
				openFiles = false;
				openDocuments = false;
				openSigns = false;
				openCoExecutors = false;
				ignoreCoExecIfDenied = true;
				fillReportID = false;
			}
		}

		public static SendType DetectSendType(int sendTypeID)
		{
			// SendTypeBuilder decodes the id. Only the four incoming kinds are mapped, and any
			// other kind throws with the id in the message.
			var sendType = new SendTypeBuilder(sendTypeID);

			switch (sendType.SendType)
			{
				case MailSendingTypes.FanIn:
					return SendType.Fan;
				case MailSendingTypes.FanInWithBoss:
					return SendType.FanWithExecutive;
				case MailSendingTypes.SequentiallyIn:
					return SendType.Chain;
				case MailSendingTypes.SequentiallyInWithBoss:
					return SendType.ChainWithExecutive;
				default:
					throw new Exception(String.Format("Недопустимый диапазон значений SendTypeID = {0}", sendTypeID));
			}
		}

		public static InstructionState DetectMailState(int state)
		{
			// States 1 and 11 both mean Project. Any unlisted value, including 0 or a negative
			// number, becomes Unknown instead of throwing.
			switch (state)
			{
				// Проект
				case 1:
				case 11:
					return InstructionState.Project;
				// Активное (к исполнению)
				case 2:
					return InstructionState.Active;
				// В работе или в контроле
				case 3:
					return InstructionState.InWork;
				// Исполнено
				case 4:
					return InstructionState.Completed;
				// Удалено
				case 5:
					return InstructionState.Deleted;
				// Принято
				case 6:
					return InstructionState.Accepted;
                // Прочитано
                case 7:
                    return InstructionState.Read;
                // Отменено
                case 8:
                    return InstructionState.Canceled;
				default:
					return InstructionState.Unknown;
			}
		}
	}
}
