/*
 * Adds IsCompleted to ReportState, which is true only for Success, ServerFail and Timeout and
 * false for every other state.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Reports;

namespace TalbeVia.Reporting.Server
{
    public static class ReportStateExtentions
    {
        public static bool IsCompleted(this ReportState state)
        {
            return state == ReportState.Success ||
                   state == ReportState.ServerFail ||
                   state == ReportState.Timeout;
        }
    }
}
