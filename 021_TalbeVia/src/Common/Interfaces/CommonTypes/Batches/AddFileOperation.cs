/*
 * Batch step describing a file to add to a document. Every field is a data member, and Dump echoes
 * each one for logging.
 */
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public sealed class AddFileOperation : BatchOperation
	{
		[DataMember]
		public long DocumentId { get; set; }

		[DataMember]
		public long DocumentLocalIdRef { get; set; }

		[DataMember]
		public long FileTypeId { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public int ContentID { get; set; }

		[DataMember]
		public long SourceFileID { get; set; }

		[DataMember]
		public bool HasSignedOperation { get; set; }

		/// <summary>
		/// Writes one log line: the shared type, localId and tag prefix, then each field in a fixed
		/// order. The closing newline keeps BatchRequest.ToString at one line per operation.
		/// </summary>
		protected internal override void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.Append("docId=");
			sb.Append(DocumentId);
			sb.Append(" docRefId="); sb.Append(DocumentLocalIdRef);
			sb.Append(" name=["); sb.Append(Name); sb.Append("]");
			sb.Append(" fileTypeID="); sb.Append(FileTypeId);
			sb.Append("  contentId=");
			sb.Append(ContentID);
			sb.Append(" SourceFileID=").Append(SourceFileID);
			sb.Append(" HasSignedOperation=").Append(HasSignedOperation);
			sb.AppendLine();
		}
	}
}
