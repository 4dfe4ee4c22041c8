/*
 * Checks how QueryFactory turns query text with @n placeholders into criteria that QueryEngine
 * evaluates against a three-row DOCUMENTS table. Each test compares the sorted IDs of the matched
 * rows. The tests fix two parsing rules: how far not reaches, and the direction of a comparison
 * whose value stands on the left.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System.Data;
    using System.Linq;
    using TalbeVia.BusinessObjects.Utils.Queries;
    using TalbeVia.CommonTypes.Utils;
    using Xunit;

    public class QueryFactoryTests
    {
        private static long[] Select(string query, params object[] args)
        {
            // As a list Select: the text is parsed, then matched against the list's rows.
            var table = new DataTable("DOCUMENTS");
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("STATE", typeof(long));
            table.Columns.Add("PAGES", typeof(long));
            table.Rows.Add(1L, 1L, 2L);
            table.Rows.Add(2L, 2L, 2L);
            table.Rows.Add(3L, 2L, 9L);
            var criteria = new QueryFactory().Parse(query, args);
            return new QueryEngine(criteria, table, ValueCompareOptions.ConvertDbNull).Select()
                .Select(r => (long)r["ID"]).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void NotNegatesOnlyTheComparisonThatFollowsIt()
        {
            // Row 1 has STATE 1, so not STATE = 1 keeps rows 2 and 3. Then PAGES = 2 drops row 3,
            // which has 9 pages, and only ID 2 is left.
            Assert.Equal(new[] { 2L }, Select("not STATE = @1 and PAGES = @2", 1L, 2L));
            Assert.Equal(new[] { 2L, 3L }, Select("(not STATE = @1)", 1L));
        }

        [Fact]
        public void ValueOnTheLeftKeepsTheDirectionOfTheComparison()
        {
            // 5 < PAGES holds only for row 3 with its 9 pages. The mirrored 5 >= PAGES matches
            // rows 1 and 2, which have 2 pages each.
            Assert.Equal(new[] { 3L }, Select("@1 < PAGES", 5L));
            Assert.Equal(new[] { 1L, 2L }, Select("@1 >= PAGES", 5L));
        }
    }
}
