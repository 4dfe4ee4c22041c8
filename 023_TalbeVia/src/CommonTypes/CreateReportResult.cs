/*
 * Returns a finished report as raw content bytes plus a file name; because the setters are
 * private, both values are set once in the constructor.
 */
using System.Runtime.Serialization;

namespace TalbeVia.CommonTypes
{
    [DataContract]
    public class CreateReportResult
    {
        public CreateReportResult(byte[] reportContent, string reportFileName)
        {
            ReportContent = reportContent;
            ReportFileName = reportFileName;
        }

        [DataMember]
        public byte[] ReportContent { get; private set; }

        [DataMember]
        public string ReportFileName { get; private set; }
    }
}
