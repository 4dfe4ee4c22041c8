using BraleMex.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// InstructionFacade.IsUserInOrganizationUnit checks a unit's members only when the server names
    /// the unit's type OrganizationUnit, in whatever letter case it stores it.
    /// </summary>
    public class LDMemberInfoTests
    {
        [Fact]
        public void MemberTypeMatchesTheServerNameIgnoringCaseOnly()
        {
            var unit = new LDMemberInfo { ObjectId = 7, TypeName = "ORGANIZATIONUNIT" };

            Assert.True(unit.OfType(InstructionReceiverObjectType.OrganizationUnit));
            Assert.False(unit.OfType(InstructionReceiverObjectType.Department));
        }
    }
}
