using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Streaming
{
	/// <summary>
	/// Блок неуправляемой памяти постоянного размера, который заполняется записью с начала.
	/// Read читает с собственной позиции и сдвигает её; Read2 читает с заданной позиции, ничего не сдвигая.
	/// Блок годен (IsValid), пока не освобождён и в нём есть непрочитанные через Read данные.
	/// </summary>
	public sealed class UnmanagedMemoryChunk : IDisposable
	{
		private readonly UnmanagedBuffer _buffer;
		private readonly int _capacity;
		private int _written;
		private int _read;
		private bool _disposed;

		public UnmanagedMemoryChunk(int capacity)
		{
			_capacity = capacity;
			_buffer = new UnmanagedBuffer(capacity);
		}

		public bool IsValid
		{
			get { return !_disposed && _read < _written; }
		}

		/// <summary> Записывает сколько помещается; возвращает число записанных байт </summary>
		public int Write(byte[] buffer, int offset, int size)
		{
			int count = Math.Min(size, _capacity - _written);
			if (count > 0)
			{
				_buffer.WriteArray((ulong)_written, buffer, offset, count);
				_written += count;
			}
			return count;
		}

		public int Read(byte[] buffer, int offset, int size)
		{
			int count = Read2(_read, buffer, offset, size);
			_read += count;
			return count;
		}

		public int Read2(int position, byte[] buffer, int offset, int size)
		{
			int count = Math.Min(size, _written - position);
			if (count <= 0)
				return 0;
			_buffer.ReadArray((ulong)position, buffer, offset, count);
			return count;
		}

		public void Dispose()
		{
			_disposed = true;
			_buffer.Dispose();
		}
	}
}
