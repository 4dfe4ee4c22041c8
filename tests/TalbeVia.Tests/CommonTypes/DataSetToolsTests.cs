/*
 * Checks that SelectWhere on a DataTable returns no rows when a constraint names a column the
 * table lacks or compares with Great against null, while a usable equality still picks its one
 * row.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System.Data;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.Repository;
    using Xunit;

    public class DataSetToolsTests
    {
        [Fact]
        public void ConditionThatCannotBeAppliedSelectsNoRows()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(long));
            table.Rows.Add(1L);
            table.Rows.Add(2L);

            Assert.Empty(table.SelectWhere(AttributeConstraint.Equal("MemberID", 1L)));
            Assert.Empty(table.SelectWhere(new AttributeConstraint(ConstraintOperations.Great, "ID", null)));
            Assert.Single(table.SelectWhere(AttributeConstraint.Equal("ID", 2L)));
        }
    }
}
