/*
 * Batch step describing a new version for a file, given by FileId or FileLocalIdRef, together with
 * its content ID, source file and signed flag.
 */
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public sealed class AddVersionOperation : BatchOperation
	{
		[DataMember]
		public long FileId { get; set; }

		[DataMember]
		public long FileLocalIdRef { get; set; }

		[DataMember]
		public int ContentID { get; set; }

		[DataMember]
		public long SourceFileID { get; set; }

		[DataMember]
		public bool HasSignedOperation { get; set; }

		/// <summary>
		/// Writes the shared prefix, then the five fields on the same line, ending with a newline.
		/// </summary>
		protected internal override void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.Append("fileID="); sb.Append(FileId);
			sb.Append(" fileRefID="); sb.Append(FileLocalIdRef);
			sb.Append("  contentId="); sb.Append(ContentID);
			sb.Append(" SourceFileID=").Append(SourceFileID);
			sb.Append(" HasSignedOperation=").Append(HasSignedOperation);
			sb.AppendLine();
		}
	}
}
