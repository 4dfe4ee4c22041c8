/*
 * Checks that PatchProcessor reads a patch document from a stream and applies its delete step to
 * an XmlDocument in place.
 */
namespace TalbeVia.Tests.CardConverter
{
    using System.IO;
    using System.Text;
    using System.Xml;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Patches;
    using Xunit;

    public class PatchProcessorTests
    {
        [Fact]
        public void DeleteRemovesEveryMatchedAttribute()
        {
            // The patch root is in the patches namespace. The select path is evaluated from
            // REPOSITORY, so it matches the obsolete attribute on both OBJECT elements.
            const string patch = "<patch xmlns=\"http://schemas.talbevia.ru/ContentServer/RGen/Patches/201302\">" +
                                 "<delete select=\"OBJECTS/OBJECT/@obsolete\" /></patch>";
            var document = new XmlDocument();
            document.LoadXml("<REPOSITORY><OBJECTS><OBJECT name=\"A\" obsolete=\"1\" /><OBJECT name=\"B\" obsolete=\"1\" /></OBJECTS></REPOSITORY>");

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(patch)))
                new PatchProcessor(stream, "test").Apply(document);

            // Only the attributes are removed; the elements and their name attributes stay.
            Assert.Equal("<REPOSITORY><OBJECTS><OBJECT name=\"A\" /><OBJECT name=\"B\" /></OBJECTS></REPOSITORY>", document.OuterXml);
        }
    }
}
