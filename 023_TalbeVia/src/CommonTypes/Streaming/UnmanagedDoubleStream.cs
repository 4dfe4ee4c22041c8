/*
 * Holds written data in a linked list of unmanaged memory chunks of BUFFER_SIZE bytes each. Write
 * fills the last chunk and appends new ones as needed. Read drains from the first chunk and
 * discards invalid ones. Close disposes every remaining chunk.
 */
using System.Collections.Generic;

using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;

namespace TalbeVia.CommonTypes.Streaming
{
	/// <see cref="UnmanagedMemoryChunk"/>
	public class UnmanagedDoubleStream : DoubleStream
	{
		/// <seealso cref="Write"/>
		internal const int BUFFER_SIZE = 65536;


		#region Chunks property
		private LinkedList<UnmanagedMemoryChunk> _chunks = new LinkedList<UnmanagedMemoryChunk>();
		protected LinkedList<UnmanagedMemoryChunk> Chunks
		{
			get { return _chunks; }
		}
		#endregion

		public UnmanagedDoubleStream(IStreamingMonitor monitor)
			: base(monitor)
		{
		}

		#region DoubleStream overrides
		protected override int Read(byte[] buffer, int offset, int size)
		{
			int total_read = 0;
			while (size > 0)
			{
				if (Chunks.Count == 0)
					return total_read;

				UnmanagedMemoryChunk chunk = Chunks.First.Value;
				// An invalid chunk is unlinked and disposed, and reading moves on to the next one.
				if (!chunk.IsValid)
				{
					Chunks.RemoveFirst();
					chunk.Dispose();
					continue;
				}

				int read = chunk.Read(buffer, offset, size);
				offset += read;
				size -= read;
				total_read += read;
			}
			// This can be less than size if the chunks run out, and it is 0 when no chunks remain.
			return total_read;
		}

		protected override void Write(byte[] buffer, int offset, int size)
		{
			if (Chunks.Count == 0)	// first ever chunk:
				Chunks.AddLast(new UnmanagedMemoryChunk(BUFFER_SIZE));

			while (size > 0)
			{
				UnmanagedMemoryChunk chunk = Chunks.Last.Value;
				int written = chunk.Write(buffer, offset, size);
				offset += written;
				size -= written;

				// For example, if the last chunk accepts 65536 of 100000 bytes, the remaining
				// 34464 go into a newly appended chunk on the next pass.
				if (size > 0)	// means our write-end reached
					Chunks.AddLast(new UnmanagedMemoryChunk(BUFFER_SIZE));
			}
		}

		protected override void Close()
		{
			// Each chunk is unlinked before it is disposed, so the list never holds a disposed
			// chunk.
			while (Chunks.Count > 0)
			{
				UnmanagedMemoryChunk chunk = Chunks.First.Value;
				Chunks.RemoveFirst();
				chunk.Dispose();
			}
		}
		#endregion

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
