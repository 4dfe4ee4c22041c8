/*
 * Pins down LikeParser.Like as a whole-string match: % matches any run, _ exactly one character,
 * the third argument set to true ignores case, and %% stands for a literal percent sign.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using TalbeVia.BusinessObjects.Utils.Queries;
    using Xunit;

    public class LikeParserTests
    {
        [Fact]
        public void LikeMatchesTheWholeStringWithPercentAndUnderscoreWildcards()
        {
            // As a list Select with LIKE: % is any run, _ one character, both ends are anchored.
            Assert.True(LikeParser.Like("Contract 15", "con%15", true));
            Assert.True(LikeParser.Like("abc", "a_c", false));
            Assert.False(LikeParser.Like("Contract 150", "con%15", true));
            // A leading character before "Con" fails because the pattern is anchored at the start
            // as well as at the end.
            Assert.False(LikeParser.Like("xContract 15", "con%15", true));
        }

        [Fact]
        public void LikeHonoursCaseOptionAndReadsDoublePercentAsLiteral()
        {
            // Same input and pattern as the first true case above, so only case differs: with
            // false, "C" does not match "c".
            Assert.False(LikeParser.Like("Contract 15", "con%15", false));
            Assert.True(LikeParser.Like("100%", "100%%", false));
            // "1000" fails because %% is a literal percent sign, not a wildcard.
            Assert.False(LikeParser.Like("1000", "100%%", false));
        }
    }
}
