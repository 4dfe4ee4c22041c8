using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Streaming
{
	public class UnmanagedMultiReadStream : UnmanagedDoubleStream
	{
		public UnmanagedMultiReadStream(IStreamingMonitor monitor)
			: base(monitor)
		{
		}

		protected override bool MultipleReadAllowed
		{
			get { return true; }
		}

		protected override DoubleStream.ReadStream CreateReadStream()
		{
			return new MultiReadStream(this);
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region MultiReadStream
		/// <summary>
		/// Each reader keeps its own position as a chunk node plus offset and never removes chunks,
		/// so several readers can walk the same chain independently.
		/// </summary>
		protected class MultiReadStream : DoubleStream.ReadStream
		{
			// note #1: _chunk may be invalid - check on start and every start of read()
			// note #2: read may be called & return read=0 if we are not sure in stream end,
			//            because chunk may be written by some writer. So remain caution.
			private LinkedListNode<UnmanagedMemoryChunk> _chunk;
			// note: _offset < chunk.ContentLength only if this stream currently within such chunk
			private int _offset;

			public MultiReadStream(DoubleStream doubleStream)
				: base(doubleStream)
			{
				UnmanagedMultiReadStream parent = CommonUtils.Cast<UnmanagedMultiReadStream>(doubleStream);
				// The start is fixed here. If the chain holds no valid chunk yet, this reader
				// stays at null and every Read returns 0.
				_chunk = parent.Chunks.First;
				SkipInvalidChunks();
			}

			private void SkipInvalidChunks()
			{
				while (_chunk != null && !_chunk.Value.IsValid)
					_chunk = _chunk.Next;
			}

			/// <summary>
			/// A single read() can read possibly multiple chunks.
			/// Buffered write() guarantees the total read size can never
			/// exceed Int32 possible range.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				if (_chunk == null)
					return 0;
				int total_read = 0;
				var chunk = _chunk.Value;
				while (count > 0)
				{
					int read = chunk.Read2(_offset, buffer, offset, count);
					// Zero from Read2 means this chunk has nothing past _offset. Move to the next
					// valid chunk from its start, and stop once none is left.
					while (read == 0)
					{
						_chunk = _chunk.Next;
						SkipInvalidChunks();
						if (_chunk == null)
							return total_read;
						_offset = 0;
						chunk = _chunk.Value;
						read = chunk.Read2(_offset, buffer, offset, count);
					}

					total_read += read;
					count -= read;
					offset += read;
					_offset += read;
				}
				return total_read;
			}
		}
		#endregion
	}
}
