/*
 * Checks the failure codes of COMSearchCore.Query. It returns -2 for a server URI that is not an
 * address and -1 for a well-formed one that nothing answers, and in both cases it leaves no result
 * array.
 */
namespace TalbeVia.Tests.Search
{
    using Jallevel.SearchEngine.Core.Services;
    using Xunit;

    public class COMSearchCoreTests
    {
        [Fact]
        public void QueryAnswersWithTheCodeOfTheFailureAndKeepsNoResults()
        {
            var core = new COMSearchCore();
            FoundingFiles[] files;

            core.ServerURI = "not an address";
            Assert.Equal(-2, core.Query("report", out files));
            Assert.Null(files);

            core.ServerURI = "http://localhost:1/sites/archive";
            Assert.Equal(-1, core.Query("report", out files));
            Assert.Null(files);
            Assert.Null(core.FoundingFiles);
        }
    }
}
