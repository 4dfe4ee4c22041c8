/*
 * Checks two repository behaviours. An attribute added to an entity as "AuthorID" with
 * DataTypes.Unknown comes out with column "AuthorID" and a numeric type. A module saved to XML
 * writes the join of its view field as the entity's "d" value, not as the view attribute's "TOTAL"
 * column.
 */
namespace TalbeVia.Tests.Server
{
    using TalbeVia.CommonConstants.System;
    using TalbeVia.Repository;
    using Xunit;

    public class RepositoryAttributeTests
    {
        [Fact]
        public void AnUntypedAttributeWithNoColumnTakesItsTypeFromItsName()
        {
            var entity = new TalbeVia.Server.Repository.Entity("DOCUMENT", false, "Documents", "d", "", "", "", "Документ", null, null,
                false, true, MemberUsage.Default, false);

            // The type is passed as DataTypes.Unknown, so the numeric type asserted below can only
            // come from AddAttribute itself.
            var attribute = entity.AddAttribute("AuthorID", DataTypes.Unknown, "Main", null, null, false, false, false,
                null, null, null, null, null, SortModes.None, "AuthorID", "", 100, "", "1", "", 0, DataTypes.Unknown, "");

            Assert.Equal("AuthorID", attribute.Column);
            Assert.Equal(DataTypes.Numeric, attribute.Type);
        }

        [Fact]
        public void ASavedViewFieldNamesItsJoinNotItsColumn()
        {
            var repository = new TalbeVia.Server.Repository.RepositoryClass();
            var module = new TalbeVia.Server.Repository.RepositoryModule("MAIN");
            var entity = module.AddEntity("DOCUMENT", false, "Documents", "d", "", "", "", "Документ", null, null,
                false, true, MemberUsage.Default, false);
            entity.AddViewAttribute(new TalbeVia.Server.Repository.ViewAttribute(entity, "Total", DataTypes.Integer, "Main", "TOTAL", null, -1, 100, "Итого"));
            repository.AddModule(module, GenerationRepositoryEnum.newgeneration);

            // The second argument is passed as true, and the returned XmlDocument is queried
            // directly.
            var document = new TalbeVia.Server.Repository.RepositorySaver(repository, "").RepositoryModuleToXmlDocument(module, true);

            // SelectSingleNode with "//" takes the first VIEWFIELD anywhere in the document. The
            // expected "d" is the fourth argument given to AddEntity, while the view attribute's
            // own column argument is "TOTAL".
            Assert.Equal("d", document.SelectSingleNode("//VIEWFIELD").Attributes["join"].Value);
        }
    }
}
