/*
 * Report outcome: Confirm is 0 and Refuse is 1, settable through IReport.Result.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.Common.Client.ApiInterfaces
{
    public enum ReportResult
    {
        Confirm,
        Refuse
    }
}
