/*
 * Declares parsing of report parameters from an XML string, and conversion back to XML given a
 * template directory.
 */
using TalbeVia.CommonTypes;

namespace  TalbeVia.Server.DataLayer.PrivateInterfaces
{
    public interface IReportParameterParser
    {
        ReportParameters Parse(string xml);
        string ToXml(ReportParameters parameters, string templateDir);
    }
}
