/*
 * Message that sends a list of batch operations for one session, with their binary contents in a
 * single body stream. Operations is created on first read, and setting EmptyStream to true plugs
 * in a NoStream, so a request without contents still has a body. Dispose releases and clears the
 * stream, and ToString renders the session and each operation's Dump for logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[MessageContract]
	public class BatchRequest : IDisposable
	{
		private IList<BatchOperation> _operations;
		private bool _emptyStream;

		[MessageHeader]
		public Guid SessionGuid { get; set; }

		[MessageHeader]
		public IList<BatchOperation> Operations
		{
			get
			{
				// Lazy creation means the getter never returns null; assigning null only makes the
				// next read create a new empty list.
				if (_operations == null)
					_operations = new List<BatchOperation>();

				return _operations;
			}
			set { _operations = value; }
		}

		[MessageHeader]
		public bool EmptyStream
		{
			get { return _emptyStream; }
			set
			{
				_emptyStream = value;
				// Setting false leaves any earlier MultiStream in place.
				if (value)
					MultiStream = new NoStream();
			}
		}

		[MessageBodyMember]
		public Stream MultiStream { get; set; }

		public void Dispose()
		{
			if (MultiStream != null)
			{
				MultiStream.Dispose();
				// Nulling the reference makes a second Dispose call do nothing.
				MultiStream = null;
			}
		}

		public override string ToString()
		{
			// A request with no operations logs as "<nop>", with no session info.
			if (Operations == null || Operations.Count == 0)
				return "<nop>";
			var sb = new StringBuilder(1024);
			sb.Append("sessionID=");
			sb.Append(SessionGuid);
			if (MultiStream != null)
				sb.Append(" attached streams=true");
			sb.AppendLine();
			foreach (var op in Operations)
				op.Dump(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Zero-length read-only stream: Read always returns 0, so a reader sees end of data at
		/// once. Writes, seeks and length changes are ignored.
		/// </summary>
		private sealed class NoStream : Stream
		{
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { return 0; }
			public override void SetLength(long value) { }
			public override int Read(byte[] buffer, int offset, int count) { return 0; }
			public override void Write(byte[] buffer, int offset, int count) { }
			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { return 0; } }
			public override long Position { get { return 0; } set { } }
		}
	}
}
