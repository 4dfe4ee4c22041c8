/*
 * Fetches report instructions from the server as a DataSet. Each method builds an AND constraint
 * on the INSTRUCTION entity that pairs one key (the row ID, or ParentID for child reports) with
 * InstructionTypeID equal to Report. It serializes that constraint to XML through
 * GroupConstraintBuilder and passes it to GetObjectsListData, so rows of any other instruction
 * type are left out even when the ID matches.
 */
using System.Data;

using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Utils;

using TalbeVia.WebServices.Server.Classes;
using TalbeVia.WebServices.Server.Interfaces;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;

namespace BraleMex.Instructions
{
	public static class ReportHelper
	{
		public static DataSet GetReportDataSet(ITalbeViaConnection connection, int reportId, GroupAttributes groupAttrib)
		{
			var builder = GroupConstraintBuilder.CreateGroupAND("INSTRUCTION");
			builder.AddEqualConstraint("ID", reportId);
			builder.AddEqualConstraint("InstructionTypeID", (int)InstructionTypeID.Report);
			return connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTION", -1, -1, groupAttrib, null,
				builder.ConstraintXML, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
		}

		public static DataSet GetChildReportDataSet(ITalbeViaConnection connection, int parentId, GroupAttributes groupAttrib)
		{
			var builder = GroupConstraintBuilder.CreateGroupAND("INSTRUCTION");
			builder.AddEqualConstraint("ParentID", parentId);
			builder.AddEqualConstraint("InstructionTypeID", (int)InstructionTypeID.Report);
			return connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTION", -1, -1, groupAttrib, null,
				builder.ConstraintXML, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
		}
	}
}
