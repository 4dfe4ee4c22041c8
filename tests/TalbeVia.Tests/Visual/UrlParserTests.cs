/*
 * Checks that a link built for an object's type and GUID is read back by TryParse as lowercase
 * alias and id, and that other schemes or null are refused.
 */
namespace TalbeVia.Tests.Visual
{
    using System;
    using TalbeVia.SmartControls.Url;
    using Xunit;

    public class UrlParserTests
    {
        private static IUrlParser NewParser()
        {
            // The parser is found by name; throwOnError makes a missing type throw, and
            // CreateInstance with true accepts a non-public constructor.
            var type = typeof(IUrlParser).Assembly.GetType("TalbeVia.SmartControls.Url.UrlParser", true);
            return (IUrlParser)Activator.CreateInstance(type, true);
        }

        [Fact]
        public void ALinkMadeForAnObjectIsReadBackAsItsAliasAndId()
        {
            var parser = NewParser();
            var id = Guid.NewGuid();

            var url = parser.CreateUrl("Document", id);
            string alias, readId;

            Assert.Equal("talbevia://document/" + id.ToString("D"), url);
            // A query after the id still parses.
            Assert.True(parser.TryParse(url + "?open", out alias, out readId));
            Assert.Equal("document", alias);
            Assert.Equal(id, Guid.Parse(readId));
        }

        [Fact]
        public void TextThatIsNoLinkOfTheProgramIsNotRead()
        {
            var parser = NewParser();
            string alias, id;

            Assert.False(parser.TryParse("http://document/42", out alias, out id));
            Assert.False(parser.TryParse(null, out alias, out id));
            // Even for null input, alias comes back empty, not null.
            Assert.Equal(string.Empty, alias);
        }
    }
}
