/*
 * Maps instruction rows onto InstructionInfo, renaming the ID and the priority columns. It turns
 * the numeric send type into both a send-type value and the ReportToExecutive flag.
 */
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic.Instructions;

namespace BraleMex.DataAdapter
{
    public class InstructionInfoAdapter : CommonAdapter<InstructionInfo>
    {
        public InstructionInfoAdapter()
        {
            AddMapping("ID", "InstructionID");
            AddMapping("SendTypeID", "SendType");
            AddMapping("INSTRUCTIONPRIORITY", "PriorityID");
            AddMapping("Priority", "PriorityName");
            AddMapping("SendType", string.Empty);
            AddMapping("ATTACHEDDOCUMENT", string.Empty);
        }

        protected override bool ConvertDataValue(InstructionInfo obj, PropertyInfo destinationProperty, ref object propertyValue)
        {
            if (destinationProperty.Name == "SendType")
            {
                // One integer feeds two results. SendTypeBuilder sets ReportToExecutive on obj as
                // a side effect, and DetectSendType turns the same integer into the value stored
                // in SendType.
                SendTypeBuilder typeBuilder = new SendTypeBuilder(CommonUtils.ConvertTo<int>(propertyValue));
                obj.ReportToExecutive = typeBuilder.ReportToResposibleExecutive;
                propertyValue = WebEnumHelper.DetectSendType(CommonUtils.ConvertTo<int>(propertyValue));
                // Returning here means the base conversion never sees the raw integer.
                return true;
            }
            return base.ConvertDataValue(obj, destinationProperty, ref propertyValue);
        }
    }
}
