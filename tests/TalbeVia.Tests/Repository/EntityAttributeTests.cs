/*
 * Checks attribute lookup and type inference on a repository entity. Lookup by name ignores case
 * and gives null for a name that was never added. Attributes added with the Unknown type get a
 * type from their column: OwnerID and AuthorID give Integer, UID gives GUID and Title gives
 * String. With no column, the attribute's own name is used as the column, and a view attribute
 * named ShownID is typed GUID.
 */
namespace TalbeVia.Tests.Repository
{
    using TalbeVia.Repository;
    using Xunit;

    public class EntityAttributeTests
    {
        /// <summary>
        /// Adds an attribute of Unknown type with Main and the given column; every other argument
        /// is fixed.
        /// </summary>
        private static void Add(Entity entity, string name, string column)
        {
            entity.AddAttribute(name, DataTypes.Unknown, "Main", column, false, false, false, false, null, null,
                SortModes.None, name, "", 100, "1", "", 0, "");
        }

        [Fact]
        public void AttributesAreFoundByNameIgnoringCaseAndAnUntypedOneTakesItsTypeFromTheColumn()
        {
            var module = new RepositoryModule("MAIN");
            Entity entity = module.AddEntity("Document", false, "Documents", "d", "", "", "Документ", null, null,
                false, true, MemberUsage.Default);
            Add(entity, "Owner", "OwnerID");
            Add(entity, "Key", "UID");
            Add(entity, "Title", "Title");

            Assert.Same(entity.GetOnlyThisEntityAttribute("Owner"), entity.GetOnlyThisEntityAttribute("OWNER"));
            Assert.Null(entity.GetOnlyThisEntityAttribute("Author"));
            Assert.Equal(DataTypes.Integer, entity.GetOnlyThisEntityAttribute("owner").Type);
            Assert.Equal(DataTypes.GUID, entity.GetOnlyThisEntityAttribute("Key").Type);
            Assert.Equal(DataTypes.String, entity.GetOnlyThisEntityAttribute("Title").Type);

            // With no column given, the column is the attribute's name and the type comes from it.
            Add(entity, "AuthorID", null);
            Assert.Equal("AuthorID", entity.GetOnlyThisEntityAttribute("AuthorID").Column);
            Assert.Equal(DataTypes.Integer, entity.GetOnlyThisEntityAttribute("AuthorID").Type);
            // A view attribute named ShownID with no column gets GUID, unlike the entity attribute
            // AuthorID, which gets Integer.
            Assert.Equal(DataTypes.GUID, new ViewAttribute(entity, "ShownID", DataTypes.Unknown, "Main", null, -1, 0, "").Type);
        }
    }
}
