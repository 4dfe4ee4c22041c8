/*
 * Checks that ReplaceElement swaps the element at a character position in a semicolon-separated
 * string and keeps its surrounding separator.
 */
namespace TalbeVia.Tests.Visual
{
    using TalbeVia.VisualControls.Utils;
    using Xunit;

    public class StringElementsHelperTests
    {
        [Fact]
        public void ReplacingAMiddleElementKeepsItsSeparator()
        {
            int newIndex;

            Assert.Equal("a; X;c", StringElementsHelper.ReplaceElement("a; b;c", 4, "X", out newIndex));
            Assert.Equal(4, newIndex);
        }
    }
}
