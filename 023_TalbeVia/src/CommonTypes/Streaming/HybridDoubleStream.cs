/*
 * Buffers written bytes for a later read, keeping them in memory up to a limit and spilling the
 * rest to a temporary file. Write fills a linked list of 64 KB unmanaged chunks until _memoryLimit
 * bytes have been used, then appends to one temp file that is created on demand. Read drains the
 * memory chunks first and then continues from the file. OnWriteComplete rewinds the file between
 * the two phases, and Close releases both the chunks and the file.
 */
using System.IO;
using log4net;
using System.Reflection;
using System.Collections.Generic;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;

namespace TalbeVia.CommonTypes.Streaming
{
	public class HybridDoubleStream : DoubleStream
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Defaults to 524288 bytes when the MemoryStreamLimit setting is absent; the parameterless
		/// constructor uses this value with no monitor.
		/// </summary>
		private static readonly int DefaultMemoryLimit = AppSettingsHelper.GetAppSettingsInt("MemoryStreamLimit", 524288);

		public const int BUFFER_SIZE = 65536;

		private readonly LinkedList<UnmanagedMemoryChunk> _chunks = new LinkedList<UnmanagedMemoryChunk>();

		public HybridDoubleStream()
			: this(DefaultMemoryLimit, null)
		{
		}

		public const string MemoryStreamLimit = "MemoryStreamLimit";

		private readonly long _memoryLimit;

		public HybridDoubleStream(long memoryLimit, IStreamingMonitor monitor)
			: base(monitor)
		{
			_memoryLimit = memoryLimit;
		}

		public bool IsFileUsed { get { return _fileStream != null; } }

		private long _currentMemoryUsed;
		private Stream _fileStream;

		protected override int Read(byte[] buffer, int offset, int size)
		{
			// If memory supplies the whole request the file is not touched; otherwise the file
			// fills the rest of the buffer, after the bytes already read from memory.
			int readed = ReadFromMemory(buffer, offset, size);
			if (readed == size)
				return readed;
			int readedFromFile = ReadFromFile(buffer, offset + readed, size - readed);
			return readedFromFile + readed;
		}

		protected override void Write(byte[] buffer, int offset, int size)
		{
			// Example: with a limit of 524288 and 500000 bytes used, a 40000-byte write puts 24288
			// bytes in memory and 15712 in the file. Because _currentMemoryUsed only grows, every
			// write after the limit is reached goes straight to the file.
			long freeSpace = _memoryLimit - _currentMemoryUsed;
			if (freeSpace > 0)
			{
				int toMemory = size;
				if (size > freeSpace)
					toMemory = (int)freeSpace;
				WriteToMemory(buffer, offset, toMemory);
				_currentMemoryUsed += toMemory;
				if (toMemory == size)
					return;
				offset += toMemory;
				size -= toMemory;
			}
			WriteToFile(buffer, offset, size);
		}

		protected override void Close()
		{
			while (_chunks.Count > 0)
			{
				UnmanagedMemoryChunk chunk = _chunks.First.Value;
				_chunks.RemoveFirst();
				chunk.Dispose();
			}
			CloseStream();
		}

		protected override long OnWriteComplete()
		{
			if (_fileStream != null)
			{
				_fileStream.Flush();
				// Rewinds the temp file so that reading starts from its first byte once writing
				// has ended.
				_fileStream.Position = 0;
			}
			return base.OnWriteComplete();
		}

		private void WriteToMemory(byte[] buffer, int offset, int size)
		{
			if (_chunks.Count == 0)
				_chunks.AddLast(new UnmanagedMemoryChunk(BUFFER_SIZE));
			while (size > 0)
			{
				UnmanagedMemoryChunk last = _chunks.Last.Value;
				int writtedSize = last.Write(buffer, offset, size);
				offset += writtedSize;
				size -= writtedSize;
				// A new chunk is appended only when the last one took fewer bytes than remained,
				// so the last chunk is always the one being filled.
				if (size > 0)
					_chunks.AddLast(new UnmanagedMemoryChunk(BUFFER_SIZE));
			}
		}

		private int ReadFromMemory(byte[] buffer, int offset, int size)
		{
			int readed = 0;
			while (size > 0)
			{
				if (_chunks.Count == 0)
					return readed;
				UnmanagedMemoryChunk first = _chunks.First.Value;
				// A chunk reported as not valid is removed and disposed, and the loop moves on to
				// the next chunk.
				if (!first.IsValid)
				{
					_chunks.RemoveFirst();
					first.Dispose();
					continue;
				}
				int readedSize = first.Read(buffer, offset, size);
				offset += readedSize;
				size -= readedSize;
				readed += readedSize;
			}
			return readed;
		}

		private int ReadFromFile(byte[] buffer, int offset, int size)
		{
			if (_fileStream == null)
				return 0;
			int readedSize = _fileStream.Read(buffer, offset, size);
			// A zero-byte read means the file data has run out, so the file is disposed and later
			// reads get 0 from it.
			if (readedSize == 0)
				CloseStream();
			return readedSize;
		}

		private void WriteToFile(byte[] buffer, int offset, int size)
		{
			if (_fileStream == null)
			{
				// The monitor is notified once, when the first bytes overflow memory and the temp
				// file is created.
				Monitor.CreateTempFile();
				_fileStream = FileUtils.GetTempFileStream();
			}
			_fileStream.Write(buffer, offset, size);
		}

		private void CloseStream()
		{
			if (_fileStream != null)
			{
				_fileStream.Dispose();
				_fileStream = null;
			}
		}
	}
}
