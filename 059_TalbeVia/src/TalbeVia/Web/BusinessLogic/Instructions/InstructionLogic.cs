/*
 * Works out which roles the current user holds on one instruction and returns them as flags. The
 * id-based overload loads the instruction with its control pages and takes the first adapted row.
 * It then resolves the current user, checks whether that user is the receiver, and passes
 * everything to the data-based overload. That overload only compares ids and state and makes no
 * server calls. The flag setters are private, so instances come only from these methods.
 */
using System.Collections.Generic;
using System.Linq;

using BraleMex.DataAdapter;
using BraleMex.Instructions;
using BraleMex.Utils;

using TalbeVia.CommonTypes.ServerTypes;

using System.Data;
using TalbeVia.Web.BusinessLogic.Utils;
using TalbeVia.WebServices.Server.Interfaces;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;

namespace TalbeVia.Web.BusinessLogic.Instructions
{
	public class InstructionLogic : IInstructionFlags
	{
		public bool Input { get; private set; }
		public bool Output { get; private set; }
		public bool Project { get; private set; }
		public bool ControlExecAuditor { get; private set; }
		public bool ControlReportReceiver { get; private set; }

		public static IInstructionFlags GetInstructionLogics(ITalbeViaConnection connection, long instructionId)
		{
			// Получение данных поручения и данных контроля выполнения
			DataSet dataSet = InstructionFacade.GetInstructionsDataSet(connection, instructionId, GroupAttributes.Default | GroupAttributes.ControlPages, true);
			// Only the first adapted row is used; when there is none the method returns null
			// rather than a flag set, so callers must check for null.
			List<SingleInstructionData> lData = Adapters.GetInstruction().GetObjectList(dataSet.Tables["INSTRUCTION"]);
			var singleInstructionData = lData.FirstOrDefault();
			if (singleInstructionData != null)
			{
				int userId = BMHelper.GetCurrentUser(connection);
				bool isReceiver = IsUserReceiver(connection, userId, singleInstructionData.ReceiverID);
				return GetInstructionLogics(singleInstructionData, userId, isReceiver);
			}

			return null;
		}

		/// <summary>
		/// Each flag is set on its own, so one user can hold several roles; a creator who is also
		/// the execution auditor gets both Output and ControlExecAuditor.
		/// </summary>
		public static IInstructionFlags GetInstructionLogics(SingleInstructionData instructionData, int currentUserId, bool isReceiver)
		{
			InstructionLogic flags = new InstructionLogic();
			//задаем флаг для создателя поручения
			if (instructionData.CreatorID == currentUserId)
			{
				flags.Output = true;
			}
			else
			{
				flags.Output = false;
			}
			//задаем флаг для исполнителя
			if (isReceiver)
			{
				flags.Input = true;
			}
			else
			{
				flags.Input = false;
			}
			//задаем флаг для контролера исполнения
			if (instructionData.ExecAuditorID == currentUserId)
			{
				flags.ControlExecAuditor = true;
			}
			else
			{
				flags.ControlExecAuditor = false;
			}
			//задаем флаг для приемника отчетов
			if (instructionData.ReportReceiverID == currentUserId)
			{
				flags.ControlReportReceiver = true;
			}
			else
			{
				flags.ControlReportReceiver = false;
			}
			//задаем флаг для проекта
			if (instructionData.InstructionStateID == (int)InstructionStateTypeID.Project || instructionData.InstructionStateID == (int)InstructionStateTypeID.ProjectAccepted)
			{
				// Both the Project and ProjectAccepted states count as a project; any other state
				// clears the flag.
				flags.Project = true;
			}
			else
			{
				flags.Project = false;
			}

			return flags;
		}

		/// <summary>
		/// A direct id match returns at once with no server call. Otherwise the receiver's member
		/// info decides: a department matches when the user's ReceiverDepartments holds the
		/// receiver id, a role matches on direct role membership through the member's ObjectId, and
		/// any other member type gives false.
		/// </summary>
		private static bool IsUserReceiver(ITalbeViaConnection connection, int userId, int receiverId)
		{
			//признак того, что в качестве испонителя указан текущий пользователе
			bool receiverIsUser = receiverId == userId;
			if (receiverIsUser)
			{
				return true;
			}

			//получаем информацию об испольнителе
			var memberInfo = BMHelper.GetMemberInfo(connection, receiverId);
			//в случае если испольнителем поручения является отдел, то реализуем проверку через таблицу receiverdepartment
			if (memberInfo.OfType(InstructionReceiverObjectType.Department))
			{
				var user = BMHelper.GetUserInfo(connection, userId);
				return user.ReceiverDepartments.Contains(receiverId);
			}

			if (memberInfo.OfType(InstructionReceiverObjectType.Role))
			{
				return BMHelper.IsUserInRoleDirect(connection, userId, memberInfo.ObjectId);
			}

			return false;
		}
	}
}
