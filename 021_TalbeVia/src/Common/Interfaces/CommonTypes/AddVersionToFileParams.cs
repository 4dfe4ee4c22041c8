/*
 * Streamed request that adds a version to an existing file. The session and file ID ride in
 * headers, and the bytes go in the Content stream, which Dispose releases.
 */
using System;
using System.Text;
using TalbeVia.CommonTypes.Utils;
using System.ServiceModel;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
	[MessageContract]
	public class AddVersionToFileParams : IDisposable, ILoggable
	{
		[MessageHeader]
		public Guid SessionGuid { get; set; }

		[MessageHeader]
		public long FileId { get; set; }

		[MessageBodyMember]
		public Stream Content { get; set; }

		public void Dispose()
		{
			if (Content != null)
				Content.Dispose();
		}

		/// <summary>
		/// Logs only the two headers and leaves the stream unread, so logging does not consume it.
		/// </summary>
		void ILoggable.WriteText(StringBuilder output, int desiredSize)
		{
			output.AppendFormat("sessionGuid={0}, fileID={1}", SessionGuid, FileId);
		}
	}
}
