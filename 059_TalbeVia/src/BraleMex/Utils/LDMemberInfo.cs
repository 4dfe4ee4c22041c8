/*
 * Holds an object ID with a type name. OfType compares that name with an enum value's name,
 * ignoring case.
 */
using System;
using TalbeVia.CommonTypes.ServerTypes;

namespace BraleMex.Utils
{
    public class LDMemberInfo
    {
        public int ObjectId { get; set; }
        public string TypeName { get; set; }

        public bool OfType(InstructionReceiverObjectType typeName)
        {
            return String.Compare(typeName.ToString(), TypeName, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
