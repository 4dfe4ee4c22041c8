/*
 * Round-trips report parameters through ReportParametersParser. It parses a parameter document,
 * sets a value that holds markup characters, writes the parameters back with a template folder,
 * and parses the result again.
 */
namespace TalbeVia.Tests.Reporting
{
    using System.Linq;
    using TalbeVia.CommonTypes;
    using TalbeVia.Server.DataLayer.Reporting;
    using Xunit;

    public class ReportParametersParserTests
    {
        [Fact]
        public void ValuesAndTemplateFolderWithMarkupCharactersComeBackAsTheyWere()
        {
            var parser = new ReportParametersParser();
            var parameters = parser.Parse("<ReportParams><_Name>Docs</_Name><_1>x</_1></ReportParams>");
            parameters.OfType<ReportParameter>().Single(p => p.Id == 1).Value = "R&D <draft>";

            var xml = parser.ToXml(parameters, @"C:\R&D\Templates");

            Assert.Equal("R&D <draft>", parser.Parse(xml).OfType<ReportParameter>().Single(p => p.Id == 1).Value);
            // The ampersand in the folder must appear as an escaped entity in the raw XML, while
            // the value checked above reads back unescaped.
            Assert.Contains(@"<TemplateDir>C:\R&amp;D\Templates</TemplateDir>", xml);
        }
    }
}
