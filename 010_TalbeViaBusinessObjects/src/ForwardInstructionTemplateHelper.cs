/*
 * Fills a text template for forwarded instructions by replacing ~Name~ style placeholders with
 * values taken from an instruction, the logged-in user and the clock. ProceedTemplates is the
 * public entry point: it strips apostrophes and plus signs, then runs one string.Replace per
 * placeholder in a fixed order, each value coming from a private helper. The instruction-based
 * helpers return an empty string when the instruction is null, and the receiver and initiator
 * helpers switch to the related instruction when given a report. Sub-unit and position are not
 * read from the instruction but looked up by user Guid in the USERS vocabulary.
 */
using System;

namespace TalbeVia.BusinessObjects
{
	public class ForwardInstructionTemplateHelper
	{
		//~Reporter_Name~
		private const string ReporterName = "~Reporter_Name~";
		//~Reporter_ID~
		private const string ReporterID = "~Reporter_ID~";
		//~Reporter_SubUnit~
		private const string ReporterSubUnit = "~Reporter_SubUnit~";
		//~Reporter_Position~
		private const string ReporterPosition = "~Reporter_Position~";

		//~ReportReceiver_Name~
		private const string ReportReceiverName = "~ReportReceiver_Name~";
		//~ReportReceiver_ID~
		private const string ReportReceiverID = "~ReportReceiver_ID~";
		//~ReportReceiver_SubUnit~
		private const string ReportReceiverSubUnit = "~ReportReceiver_SubUnit~";
		//~ReportReceiver_Position~
		private const string ReportReceiverPosition = "~ReportReceiver_Position~";

		//~Sender_Name~
		private const string SenderName = "~Sender_Name~";
		//~Sender_ID~
		private const string SenderID = "~Sender_ID~";
		//~Sender_SubUnit~
		private const string SenderSubUnit = "~Sender_SubUnit~";
		//~Sender_Position~
		private const string SenderPosition = "~Sender_Position~";

		//~JobInitiator_Name~
		private const string JobInitiatorName = "~JobInitiator_Name~";
		//~JobInitiator_ID~
		private const string JobInitiatorID = "~JobInitiator_ID~";
		//~JobInitiator_SubUnit~
		private const string JobInitiatorSubUnit = "~JobInitiator_SubUnit~";
		//~JobInitiator_Position~
		private const string JobInitiatorPosition = "~JobInitiator_Position~";

		//~CurrentUser_Name~
		private const string CurrentUserName = "~CurrentUser_Name~";
		//~CurrentUser_ID~
		private const string CurrentUserID = "~CurrentUser_ID~";
		//~CurrentUser_SubUnit~
		private const string CurrentUserSubUnit = "~CurrentUser_SubUnit~";
		//~CurrentUser_Position~
		private const string CurrentUserPosition = "~CurrentUser_Position~";

		//~DateCreated~
		private const string DateCreated = "~DateCreated~";
		//~DateReported~
		private const string DateReported = "~DateReported~";
		//~DateCurrent~
		private const string DateCurrent = "~DateCurrent~";

		//~NewLine~
		private const string NewLine = "~NewLine~";

		/// <summary>
		/// res must not be null. Replacements run one after another over the changing string, so a
		/// value inserted early is itself scanned by every later Replace. For example, a sender
		/// name containing ~NewLine~ would come out with a line break, because NewLine is replaced
		/// last. Placeholders are matched case-sensitively, and every occurrence of each one is
		/// replaced.
		/// </summary>
		public static string ProceedTemplates(Instruction instruction, string res)
		{
			// Stripping ' and + before any substitution removes these characters from the template
			// text only, while values inserted afterwards keep theirs; a template of 'A'+'B'
			// becomes AB.
			res = res.Replace("'", "").Replace("+", "");
			res = res.Replace(ReporterName, Reporter_Name(instruction));
			res = res.Replace(ReporterID, Reporter_ID(instruction));
			res = res.Replace(ReporterSubUnit, Reporter_SubUnit(instruction));
			res = res.Replace(ReporterPosition, Reporter_Position(instruction));

			res = res.Replace(ReportReceiverName, ReportReceiver_Name(instruction));
			res = res.Replace(ReportReceiverID, ReportReceiver_ID(instruction));
			res = res.Replace(ReportReceiverSubUnit, ReportReceiver_SubUnit(instruction));
			res = res.Replace(ReportReceiverPosition, ReportReceiver_Position(instruction));

			res = res.Replace(SenderName, Sender_Name(instruction));
			res = res.Replace(SenderID, Sender_ID(instruction));
			res = res.Replace(SenderSubUnit, Sender_SubUnit(instruction));
			res = res.Replace(SenderPosition, Sender_Position(instruction));

			res = res.Replace(JobInitiatorName, JobInitiator_Name(instruction));
			res = res.Replace(JobInitiatorID, JobInitiator_ID(instruction));
			res = res.Replace(JobInitiatorSubUnit, JobInitiator_SubUnit(instruction));
			res = res.Replace(JobInitiatorPosition, JobInitiator_Position(instruction));

			// The current-user values do not depend on the instruction, so they are filled in even
			// when instruction is null.
			res = res.Replace(CurrentUserName, CurrentUser_Name());
			res = res.Replace(CurrentUserID, CurrentUser_ID());
			res = res.Replace(CurrentUserSubUnit, CurrentUser_SubUnit());
			res = res.Replace(CurrentUserPosition, CurrentUser_Position());

			res = res.Replace(DateCreated, Date_Created(instruction));
			res = res.Replace(DateReported, Date_Reported(instruction));
			res = res.Replace(DateCurrent, Date_Current());

			res = res.Replace(NewLine, New_Line());

			return res;
		}

		#region Functions returning information

		/// <summary>
		/// The reporter is read from the creator attributes of the instruction itself, with no
		/// switch to a related instruction.
		/// </summary>
		private static string Reporter_Name(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return currentInstruction.Attributes.GetString("CreatorName");
			}
			else
				return string.Empty;
		}

		private static string Reporter_ID(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				// The ID text comes from CreatorID read as an integer, while the sub-unit and
				// position helpers below read the same attribute as a Guid.
				return currentInstruction.Attributes.GetInt("CreatorID").ToString();
			}
			else
				return string.Empty;
		}

		private static string Reporter_SubUnit(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return GetSubUnit(currentInstruction.Attributes.GetGuid("CreatorID"));
			}
			else
				return string.Empty;
		}

		private static string Reporter_Position(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return GetPosition(currentInstruction.Attributes.GetGuid("CreatorID"));
			}
			else
				return string.Empty;
		}

		private static string ReportReceiver_Name(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return currentInstruction.Attributes.GetString("ReportReceiverName");
			}
			else return string.Empty;
		}

		private static string ReportReceiver_ID(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return currentInstruction.Attributes.GetInt("ReportReceiverID").ToString();
			}
			else return string.Empty;
		}

		private static string ReportReceiver_SubUnit(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return GetSubUnit(currentInstruction.Attributes.GetGuid("ReportReceiverID"));
			}
			else return string.Empty;
		}

		private static string ReportReceiver_Position(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return GetPosition(currentInstruction.Attributes.GetGuid("ReportReceiverID"));
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Sender values read the same creator attributes as the reporter helpers, so ~Sender_*~
		/// and ~Reporter_*~ placeholders produce identical text.
		/// </summary>
		private static string Sender_Name(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return currentInstruction.Attributes.GetString("CreatorName");
			}
			else
				return string.Empty;
		}

		private static string Sender_ID(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return currentInstruction.Attributes.GetInt("CreatorID").ToString();
			}
			else
				return string.Empty;
		}

		private static string Sender_SubUnit(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return GetSubUnit(currentInstruction.Attributes.GetGuid("CreatorID"));
			}
			else
				return string.Empty;
		}

		private static string Sender_Position(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				return GetPosition(currentInstruction.Attributes.GetGuid("CreatorID"));
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Like the report receiver, the initiator is read from the related instruction when the
		/// current one is a report that has one.
		/// </summary>
		private static string JobInitiator_Name(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return currentInstruction.Attributes.GetString("InitiatorName");
			}
			else return string.Empty;
		}

		private static string JobInitiator_ID(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return currentInstruction.Attributes.GetInt("InitiatorID").ToString();
			}
			else return string.Empty;
		}

		private static string JobInitiator_SubUnit(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return GetSubUnit(currentInstruction.Attributes.GetGuid("InitiatorID"));
			}
			else
				return string.Empty;
		}

		private static string JobInitiator_Position(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				if (currentInstruction.IsReport && currentInstruction.RelationObject != null)
					currentInstruction = currentInstruction.RelationObject;
				return GetPosition(currentInstruction.Attributes.GetGuid("InitiatorID"));
			}
			else
				return string.Empty;
		}

		private static string CurrentUser_Name()
		{
			return ObjectManager.Instance.CurrentUser.Name;
		}

		private static string CurrentUser_ID()
		{
			return ObjectManager.Instance.CurrentUser.UserID.ToString();
		}

		private static string CurrentUser_SubUnit()
		{
			// The integer UserID is turned into a Guid by GuidHelper so that it can serve as the
			// key for the USERS vocabulary lookup.
			return GetSubUnit(TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID));
		}

		private static string CurrentUser_Position()
		{
			return GetPosition(TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID));
		}

		private static string Date_Created(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				// The creation date is returned as the stored string without reformatting, unlike
				// ~DateCurrent~, which uses the current culture's short date pattern.
				return currentInstruction.Attributes.GetString("CreateDateTime");
			}
			else
				return string.Empty;
		}

		private static string Date_Reported(Instruction currentInstruction)
		{
			if (currentInstruction != null)
			{
				// ~DateReported~ is filled from the ExecutionDate attribute.
				return currentInstruction.Attributes.GetString("ExecutionDate");
			}
			else
				return string.Empty;
		}

		private static string Date_Current()
		{
			// Only today's date is used, with no time part, formatted with the current culture's
			// short date pattern.
			return System.DateTime.Today.ToShortDateString();
		}

		private static string New_Line()
		{
			// Placeholders become a carriage return followed by a line feed.
			return "\r\n";
		}

		/// <summary>
		/// Looks the user up in the USERS vocabulary by Guid and returns PositionName; when the
		/// lookup yields null, the placeholder becomes an empty string rather than an error.
		/// </summary>
		private static string GetPosition(Guid ID)
		{
			var user = VocabulariesLists.Instance["USERS"][ID];
			if (user != null)
				return user.Attributes.GetString("PositionName");

			return string.Empty;
		}

		/// <summary>
		/// Same lookup as GetPosition, but returns DepartmentName for the sub-unit placeholders.
		/// </summary>
		private static string GetSubUnit(Guid ID)
		{
			var user = VocabulariesLists.Instance["USERS"][ID];
			if (user != null)
				return user.Attributes.GetString("DepartmentName");

			return string.Empty;
		}
		#endregion
	}
}
