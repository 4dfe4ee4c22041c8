/*
 * The report reply carries completion status and ids as headers, with the report content as the
 * streamed body.
 */
using System;
using System.ServiceModel;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;

namespace TalbeVia.CommonTypes
{
    [MessageContract()]
    public class ReportResponse : IDisposable
    {

        [MessageHeader]
        public CompletionStatus Status { get; set; }


        [MessageHeader]
        public Guid Id{get;set;}
        [MessageHeader]
        public Guid UserId { get; set; }


        [MessageBodyMember]
        public Stream Report { get; set; }

        /// <summary>
        /// Disposing releases the report stream, so its content must be read before this call. A
        /// null body is tolerated.
        /// </summary>
        public void Dispose()
        {
            if (this.Report != null)
            {
                this.Report.Dispose();
            }
        }
    }
}
