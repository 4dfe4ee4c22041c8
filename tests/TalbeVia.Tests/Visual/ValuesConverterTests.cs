/*
 * Checks that IsTreeView is true for the Tree category and false for Catalog, with null as the
 * first argument both times.
 */
namespace TalbeVia.Tests.Visual
{
    using TalbeVia.FlexibleCard.Controllers;
    using TalbeVia.Repository;
    using Xunit;

    public class ValuesConverterTests
    {
        [Fact]
        public void OnlyTreeCategoryListsGiveTreeValues()
        {
            Assert.True(ValuesConverter.IsTreeView(null, ObjectCategory.Tree));
            Assert.False(ValuesConverter.IsTreeView(null, ObjectCategory.Catalog));
        }
    }
}
