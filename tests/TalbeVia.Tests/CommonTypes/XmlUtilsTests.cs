/*
 * Checks that SaveXml, given text that is not well-formed XML, throws an XmlException and leaves
 * the contents of an existing target file unchanged; the temp file is deleted whatever the
 * outcome.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System.IO;
    using System.Xml;
    using TalbeVia.CommonTypes;
    using Xunit;

    public class XmlUtilsTests
    {
        [Fact]
        public void MalformedTextLeavesTheExistingFileAsItWas()
        {
            var fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllText(fileName, "<card><field>kept</field></card>");

                Assert.ThrowsAny<XmlException>(() => XmlUtils.SaveXml("<card><field>", fileName));

                Assert.Equal("<card><field>kept</field></card>", File.ReadAllText(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
