/*
 * Checks how CSharpCodeParser.TryParse splits user code: one block for each top-level namespace,
 * with only the using directives ahead of the class taken as that namespace's usings. Unbalanced
 * braces are reported as errors, and then no namespaces are returned.
 */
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
        public void OnlyDirectivesBeforeTheClassAreTakenAsUsings()
        {
            var result = new CSharpCodeParser().TryParse(
                "namespace A { using System.IO; class X { void M() { using (var s = File.OpenRead(\"a\")) { } } } }");

            // The using statement inside M is not a directive, so System.IO is listed only once.
            Assert.Equal(new[] { "System.IO" }, ((Namespace)result.Namespaces.Single()).Usings);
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
