/*
 * Wraps one report result for an event; the public setter lets any holder replace it.
 */
using TalbeVia.CommonTypes;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
    public class AnaliticalReportEventArgs
    {
        public AnaliticalReportEventArgs(IReportResult result)
        {
            Result = result;
        }
        public IReportResult Result { get; set; }
    }
}
