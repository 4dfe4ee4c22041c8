/*
 * Defines the WCF message that starts report preparation. The session, report and report-session
 * ids travel as headers, and the report parameters travel as the single streamed body. Parameters
 * has no message attribute, so it is never sent itself. The sender calls PrepareTransferWithStream
 * to write it into an XML stream, and the receiver calls RestoreAfterTransferFromStream to rebuild
 * it.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;

using System.Runtime.Serialization;
using System.IO;

namespace TalbeVia.CommonTypes
{
    [MessageContract()]
    public class BeginPreparingReportRequest
    {
        [MessageHeader]
        public Guid SessionGuid { get; set; }

        [MessageHeader]
        public int ReportId { get; set; }

        [MessageHeader]
        public Guid ReportSessionId { get; set; }

        /// <summary>
        /// This private field is still the message body, because message contract attributes also
        /// apply to non-public members. It reflects Parameters only as of the last
        /// PrepareTransferWithStream call.
        /// </summary>
        [MessageBodyMember]
        Stream _parameterStream;

        
        public ReportParameters Parameters{get;set;}


        public void PrepareTransferWithStream()
        {
            if (Parameters == null)
            {
                _parameterStream = null;
                return;
            }
            // The MemoryStream becomes the message body and is not disposed here.
            Stream dataStream = new MemoryStream();
            DataContractSerializer reflectionSerializer = new DataContractSerializer(typeof(ReportParameters));
            reflectionSerializer.WriteObject(dataStream, Parameters);

            // The stream is rewound after writing; otherwise reading would start at the end and
            // find no XML.
            dataStream.Seek(0, SeekOrigin.Begin);

            _parameterStream = dataStream;

        }

        /// <summary>
        /// The stream must be non-null, which requires an earlier PrepareTransferWithStream call
        /// with non-null Parameters.
        /// </summary>
        public void ResetStreamTransfer()
        {
            _parameterStream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads from the stream's current position. A null body maps back to null Parameters,
        /// mirroring the sending side.
        /// </summary>
        public void RestoreAfterTransferFromStream()
        {
            if (_parameterStream == null)
            {
                Parameters = null;
                return;
            }
            DataContractSerializer reflectionSerializer = new DataContractSerializer(typeof(ReportParameters));
            Parameters = (ReportParameters)reflectionSerializer.ReadObject(_parameterStream);
        }

        #region ToString()
        /// <summary>
        /// Builds one header line, then either a null note or a count line plus one line per
        /// parameter; for example, Title Year, Value 5 and TypeControl Edit give "Year = 5(Edit)".
        /// </summary>
        public override string ToString()
        {
            StringBuilder temp = new StringBuilder();
            temp.AppendFormat("Session {0}, ReportTemplateId {1}, ReportSessionId {2}{3}", this.SessionGuid, this.ReportId,
                this.ReportSessionId, Environment.NewLine);
            if (this.Parameters == null)
            {
                temp.Append("Parameters is null");
            }
            else
            {
                temp.AppendFormat("Parameters (count = {0}):{1}", this.Parameters.Count, Environment.NewLine);
                foreach (var parameter in Parameters)
                {
                    temp.AppendFormat("{0} = {1}({2}){3}", parameter.Title, parameter.Value, parameter.TypeControl, Environment.NewLine);
                }
            }
            return temp.ToString();
        }
        #endregion
    }
}
