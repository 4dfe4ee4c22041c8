/*
 * Streamed request for adding a file to a document. The session, document, file type and name
 * travel as message headers, so the body holds only the Content stream. Dispose releases that
 * stream.
 */
using System;
using System.Text;
using TalbeVia.CommonTypes.Utils;
using System.ServiceModel;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
	[MessageContract]
	public class AddFileToDocumentParams : IDisposable, ILoggable
	{
		[MessageHeader]
		public Guid SessionGuid { get; set; }

		[MessageHeader]
		public long DocumentId { get; set; }

		[MessageHeader]
		public long FileTypeId { get; set; }

		[MessageHeader]
		public string Name { get; set; }

		[MessageBodyMember]
		public Stream Content { get; set; }

		public void Dispose()
		{
			if (Content != null)
				Content.Dispose();
		}

		/// <summary>
		/// This is an explicit interface member, reachable only through ILoggable. It writes the
		/// four header values but never touches Content, and desiredSize is not used.
		/// </summary>
		void ILoggable.WriteText(StringBuilder output, int desiredSize)
		{
			output.AppendFormat("sessionGuid={0}, documentId={1}, fileTypeId={2}, name=[{3}]", 
				SessionGuid, DocumentId, FileTypeId, Name);
		}
	}
}
