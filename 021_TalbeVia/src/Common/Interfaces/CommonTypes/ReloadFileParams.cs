/*
 * Streamed request that reloads a file's content, addressed by session, file ID and version number
 * in headers, with the new bytes in the Content stream.
 */
using System;
using System.Text;
using TalbeVia.CommonTypes.Utils;
using System.ServiceModel;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
	[MessageContract]
	public class ReloadFileParams : IDisposable, ILoggable
	{
		public ReloadFileParams()
		{
			// VersionNumber starts at -1 unless the caller sets it.
			VersionNumber = -1;
		}

		[MessageHeader]
		public Guid SessionGuid { get; set; }

		[MessageHeader]
		public long FileId { get; set; }

		[MessageHeader]
		public int VersionNumber { get; set; }

		[MessageBodyMember]
		public Stream Content { get; set; }

		public void Dispose()
		{
			if (Content != null)
				Content.Dispose();
		}

		/// <summary>
		/// Logs the session and file only; VersionNumber and the stream are not written.
		/// </summary>
		void ILoggable.WriteText(StringBuilder output, int desiredSize)
		{
			output.AppendFormat("sessionGuid={0}, fileID={1}", SessionGuid, FileId);
		}
	}
}
