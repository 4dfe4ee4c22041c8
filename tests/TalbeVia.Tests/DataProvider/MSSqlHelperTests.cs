/*
 * Checks the SQL text MSSqlHelper builds in two cases: turning a list of integer ids into a call
 * of a list table function, and assigning a query's result to a variable. Expected strings are
 * compared in full or by prefix and suffix, so any change to spacing or function names in the
 * helper fails these tests.
 */
namespace TalbeVia.Tests.DataProvider
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using TalbeVia.DataProvider.MSSql;
    using TalbeVia.Repository;
    using Xunit;

    public class MSSqlHelperTests
    {
        [Fact]
        public void LongIdListsGoToTheListFunctionsInChunksOfEightHundred()
        {
            var helper = new MSSqlHelper();
            string sql;

            // A short list becomes one comma-separated parameter of the single-list function.
            var command = new SqlCommand();
            // Three ids meet the minimum of 3 passed as the fourth argument, so they are joined
            // into @L0.
            Assert.True(helper.OptimizeInValueConstraint(command, DataTypes.Int, new[] { 5, 17, 42 }, 3, out sql));
            Assert.Equal("select /*10*/ * from dbo.LD30_Str2List (@L0)", sql);
            Assert.Equal("5,17,42", command.Parameters["@L0"].Value);

            // 2000 ids: 800, 800 and 400 in the first three of the fifty row parameters, the rest NULL.
            command = new SqlCommand();
            // 2000 ids are cut into chunks of 800: @L0 holds 1 to 800, @L1 holds 801 to 1600, @L2
            // holds 1601 to 2000 (400 ids), and @L3 to @L49 get DBNull.
            Assert.True(helper.OptimizeInValueConstraint(command, DataTypes.Int, Enumerable.Range(1, 2000).ToArray(), 3, out sql));
            Assert.Equal(50, command.Parameters.Count);
            Assert.StartsWith("select /*", sql);
            Assert.Contains("dbo.LD30_AStr2List (@L0,@L1,@L2,", sql);
            Assert.EndsWith(",@L49) ", sql);
            Assert.Equal(800, ((string)command.Parameters["@L0"].Value).Split(',').Length);
            Assert.Equal("1601", ((string)command.Parameters["@L2"].Value).Split(',').First());
            Assert.Equal(400, ((string)command.Parameters["@L2"].Value).Split(',').Length);
            Assert.Equal(DBNull.Value, command.Parameters["@L3"].Value);

            // Other types, lists under the minimum and huge lists are left to the caller's own IN.
            command = new SqlCommand();
            Assert.False(helper.OptimizeInValueConstraint(command, DataTypes.String, new[] { "a", "b", "c" }, 3, out sql));
            Assert.False(helper.OptimizeInValueConstraint(command, DataTypes.Int, new[] { 5, 17 }, 3, out sql));
            // 40001 ids are refused; 50 parameters of 800 ids each come to 40000.
            Assert.False(helper.OptimizeInValueConstraint(command, DataTypes.Int, new int[40001], 3, out sql));
            // When it refuses, sql is null and the command is left without parameters.
            Assert.Null(sql);
            Assert.Equal(0, command.Parameters.Count);
        }

        [Fact]
        public void ANestedQueryAssignsOnlyItsOuterSelectToTheVariable()
        {
            var sql = new MSSqlHelper().FixNestedQuery(
                "SELECT MAX(F_NUM) FROM T_DOC WHERE F_JOURNAL IN (SELECT F_ID FROM T_JOURNAL)", "@A0");

            Assert.Equal(" SELECT @A0= MAX(F_NUM) FROM T_DOC WHERE F_JOURNAL IN (SELECT F_ID FROM T_JOURNAL)", sql);
        }
    }
}
