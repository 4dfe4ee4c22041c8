/*
 * A header-only WCF message that asks about one report instance within a session; it has no body.
 */
using System;
using System.ServiceModel;

namespace TalbeVia.CommonTypes
{
    [MessageContract()]
    public class CheckReportCompletionRequest
    {
        [MessageHeader]
        public Guid SessionGuid { get; set; }

        [MessageHeader]
        public Guid ReportInstanceId { get; set; }
    }
    
}
