/*
 * Carries one report parameter as three strings; ReportRequest serializes lists of these into its
 * parameter stream.
 */
using System;
using System.ServiceModel;

namespace TalbeVia.Reporting.Common
{
    [MessageContract]
    public class ReportParameter
    {
        [MessageBodyMember]
        public String Title { get; set; }

        [MessageBodyMember]
        public String Type { get; set; }

        [MessageBodyMember]
        public String Value { get; set; }
    }
}
