namespace TalbeVia.Tests.CardConverter
{
    using TalbeVia.MetaData.CardConverter.BusinessLogic;
    using Xunit;

    public class ViewTests
    {
        [Fact]
        public void OracleViewWithUnaliasedRootTableAndIdFromAJoinedTableIsParsed()
        {
            Processor.DataProvider = Processor.DataProviderEnum.Oracle;
            Processor.tablesByID[9001] = new Table(9001, "V_DOCS", null, null);
            // LDERC has no alias, and the ID column comes from DOCS, which joins LDERC by ID.
            var view = new View(9001, "V_DOCS",
                "SELECT D.ID, D.PRICE * 1.5 COST, D.NAME || D.TITLE CAPTION FROM LDERC, DOCS D WHERE D.ID = LDERC.ID");

            Assert.True(view.Parse());
            Assert.Equal("LDERC", view.tablePaths["LDERC"]);
            Assert.Equal("DOCS", view.tablePaths["D"]);
            // A number is no column reference, but a second column at the end of a formula is.
            Assert.Equal("%Column% * 1.5", view.GetColumn("COST").Formula);
            Assert.Null(view.GetColumn("CAPTION"));
        }
    }
}
