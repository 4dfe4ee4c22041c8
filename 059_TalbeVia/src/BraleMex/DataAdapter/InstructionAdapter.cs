/*
 * Turns instruction rows into SingleInstructionData. It renames columns such as ID, ExecDateTime
 * and State to the class's properties, skips the ReportID column, and derives the State enum once
 * the numeric state ID is set.
 */
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic.Instructions;

namespace BraleMex.DataAdapter
{
    public class InstructionAdapter : CommonAdapter<SingleInstructionData>
    {
        public InstructionAdapter()
        {
            AddMapping("ID", "InstructionID");
            AddMapping("ExecDateTime", "ExecutionDate");
            AddMapping("ObjectID", "DocumentCopyID");
            AddMapping("State", "InstructionStateID");
            AddMapping("SendType", "SentType");
            AddMapping("ConfMessage", "Confidential");
            AddMapping("Copies", "Comments");
            // ReportID is not read into the instruction object.
            AddIgnoringField("ReportID");
        }

        protected override void PropertySetPostProcessing(SingleInstructionData obj, PropertyInfo propertyInfo, object propertyValue)
        {
            base.PropertySetPostProcessing(obj, propertyInfo, propertyValue);
            if (propertyInfo.Name == "InstructionStateID")
            {
                // Runs after the base post-processing. A null value gives Unknown; otherwise the
                // ID already stored in InstructionStateID is passed to DetectMailState.
                obj.State = (propertyValue == null) ? InstructionState.Unknown : WebEnumHelper.DetectMailState(obj.InstructionStateID);
            }
        }
    }
}
