/*
 * Reports are read, checked and created by id; CreateReport and CheckReportParameters also take a
 * user id and return strings.
 */
using TalbeVia.CommonTypes;

namespace TalbeVia.DataProvider.Interface
{
    public interface IReportManager
    {
        ReportParameters GetReportParameters(int reportID, string languagePrefix);
        string CreateReport(decimal userID,int reportID, ReportParameters parameters);
        string CheckReportParameters(decimal userID, int reportID, ReportParameters parameters);
    }
}
