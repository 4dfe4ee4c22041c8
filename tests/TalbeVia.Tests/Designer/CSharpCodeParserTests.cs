namespace TalbeVia.Tests.Designer
{
    using System.Linq;
    using TalbeVia.Designer.Host.CodeParser;
    using Xunit;

    public class CSharpCodeParserTests
    {
        [Fact]
        public void UserCodeIsSplitIntoNamespaceBlocks()
        {
            var result = new CSharpCodeParser().TryParse("namespace A { class X { } }\nnamespace B { }");

            Assert.False(result.HasErrors);
            Assert.Equal(2, result.Namespaces.Count());
        }

        [Fact]
        public void UnbalancedBracesAreRejected()
        {
            var result = new CSharpCodeParser().TryParse("namespace A { class X { }");

            Assert.True(result.HasErrors);
            Assert.Null(result.Namespaces);
        }
    }
}
