/*
 * Serializable data contract pairing a report's Guid identifier with its current ReportState.
 */
using System;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Reports
{
    [DataContract]
    public class ReportInfo
    {
        [DataMember]
        public Guid ReportId { get; set; }
        [DataMember]
        public ReportState State { get; set; }
    }
}
