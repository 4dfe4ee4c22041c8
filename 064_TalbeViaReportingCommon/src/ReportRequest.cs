/*
 * Packs a print request for transfer: user, template and session travel as message headers, while
 * the parameter list is serialized into a private stream that forms the message body. A sender
 * calls PrepareTransferWithStream before sending, and a receiver calls
 * RestoreAfterTransferFromStream to rebuild Parameters. ResetStreamTrasfer rewinds the stream so
 * it can be read again.
 */
using System.IO;
using System.Text;
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Reporting.Common
{
    [MessageContract]
    public class ReportRequest
    {
        [MessageBodyMember] 
        private Stream _parameterStream;

        [MessageHeader]
        public System.Int64 UserId { get; set; }
        
        [MessageHeader]
        public Int32 TemplateId { get; set; }

        [MessageHeader]
        public System.Guid ReportSessionId { get; set; }

        /// <summary>
        /// Not marked as a message member, so it is lost in transit unless carried through the
        /// stream.
        /// </summary>
        public List<ReportParameter> Parameters { get; set; }

        public void PrepareTransferWithStream()
        {
            if (Parameters == null)
            {
                // A null list gives a null stream, which the restore step turns back into null
                // Parameters.
                _parameterStream = null;
                return;
            }

            var memoryStream = new MemoryStream();
            var serializer = new DataContractSerializer(typeof (List<ReportParameter>));
            serializer.WriteObject(memoryStream, Parameters);
            // Rewinds so the body is read from the start of the serialized list rather than from
            // its end.
            memoryStream.Seek(0, SeekOrigin.Begin);
            _parameterStream = memoryStream;
        }

        public void ResetStreamTrasfer()
        {
            _parameterStream.Seek(0, SeekOrigin.Begin);
        }

        public void RestoreAfterTransferFromStream()
        {
            if (_parameterStream == null)
            {
                Parameters = null;
                return;
            }

            var serializer = new DataContractSerializer(typeof (List<ReportParameter>));
            Parameters = (List<ReportParameter>) serializer.ReadObject(_parameterStream);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("UserId {0}, ReportTemplateId {1}, ReportSessionId {2}{3}", UserId, TemplateId,
                            ReportSessionId, Environment.NewLine);
            if (Parameters == null)
                sb.Append("Parameters is null");
            else
            {
                sb.AppendFormat("Parameters (count = {0}):{1}", Parameters.Count, Environment.NewLine);
                foreach (var parameter in Parameters)
                    sb.AppendFormat("{0} = {1}({2}){3}", parameter.Title, parameter.Value, parameter.Type,
                                    Environment.NewLine);
            }

            return sb.ToString();
        }
    }
}
