/*
 * Turns report rows into ReportInfo. ParentID becomes InstructionID, ATTACHEDDOCUMENT feeds ERCID,
 * the row's own ERCID goes to BaseERCID, and ReportID is skipped. After the base build, a copy ID
 * that repeats the attached document is cleared.
 */
using TalbeVia.WebServices.Server.Interfaces;
using System.Data;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Web.BusinessLogic.Instructions;

namespace BraleMex.DataAdapter
{
    public class ReportAdapter : CommonAdapter<ReportInfo>
    {
        public ReportAdapter()
        {
            AddMapping("ID", "ReportID");
            AddMapping("ParentID", "InstructionID");
            AddMapping("ATTACHEDDOCUMENT", "ERCID");
            AddMapping("ERCID", "BaseERCID");
            AddMapping("ObjectID", "DocumentCopyID");
            AddMapping("State", "ReportStateID");
            AddMapping("StateName", "ReportState");
            AddMapping("ConfMessage", "Confidential");
            AddMapping("Copies", "Comments");
            AddIgnoringField("ReportID");
        }

        protected override void PropertySetPostProcessing(ReportInfo obj, PropertyInfo propertyInfo, object propertyValue)
        {
            base.PropertySetPostProcessing(obj, propertyInfo, propertyValue);
        }

        public override ReportInfo CreateFromRow(DataRow row)
        {
            ReportInfo result = base.CreateFromRow(row);
            // The comparison uses the raw ATTACHEDDOCUMENT column. For example, ObjectID 15 with
            // ATTACHEDDOCUMENT 15 clears the copy to 0 and unspecified, while 15 with 16 keeps 15.
            if (result.DocumentCopyID == DataSetTools.AsInt(row, "ATTACHEDDOCUMENT"))
            {
                result.DocumentCopyID = 0;
                result.DocumentCopyIDSpecified = false;
            }
            return result;
        }
    }
}
