namespace TalbeVia.Tests.Server
{
    using TalbeVia.Repository;
    using Xunit;

    public class RepositoryAttributeTests
    {
        [Fact]
        public void AnUntypedAttributeWithNoColumnTakesItsTypeFromItsName()
        {
            var entity = new TalbeVia.Server.Repository.Entity("DOCUMENT", false, "Documents", "d", "", "", "", "Документ", null, null,
                false, true, MemberUsage.Default, false);

            var attribute = entity.AddAttribute("AuthorID", DataTypes.Unknown, "Main", null, null, false, false, false,
                null, null, null, null, null, SortModes.None, "AuthorID", "", 100, "", "1", "", 0, DataTypes.Unknown, "");

            Assert.Equal("AuthorID", attribute.Column);
            Assert.Equal(DataTypes.Numeric, attribute.Type);
        }
    }
}
