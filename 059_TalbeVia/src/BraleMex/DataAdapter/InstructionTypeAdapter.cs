/*
 * Maps instruction type rows onto InstructionTypeInfo, taking Text from the OperationMenuCaption
 * column.
 */
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.DataAdapter
{
    public class InstructionTypeAdapter : CommonAdapter<InstructionTypeInfo>
    {
        public InstructionTypeAdapter()
        {
            AddMapping("OperationMenuCaption", "Text");
        }
    }
}
