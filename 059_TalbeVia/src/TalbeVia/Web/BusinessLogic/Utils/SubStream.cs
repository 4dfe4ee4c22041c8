/*
 * Holds a read-only window over part of another stream, and a set that records when each item was
 * added. SubStream seeks its source to the window start and clamps reads at the window end.
 * TimebasedSet keeps a hash set for lookups plus a queue in insertion order, so expiry can stop at
 * the first entry that is recent enough.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using log4net;

namespace TalbeVia.Web.BusinessLogic.Utils
{
	sealed class SubStream : Stream
	{
		private Stream _source;
		private long _start;
		private int _length;
		private long _read;

		/// <summary>
		/// A source that cannot seek is taken to be already at the start, and read positions are
		/// then counted as start plus the bytes read so far.
		/// </summary>
		public SubStream(Stream source, long start, int length)
		{
			_start = start;
			_source = source;
			_length = length;

			try
			{
				_source.Seek(_start, SeekOrigin.Begin);
			}
			catch (NotSupportedException)
			{
			}
			catch (IndexOutOfRangeException)
			{
				_source.Seek(0, SeekOrigin.End);
			}
		}

		public override void Flush()
		{
			_source.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			long currentPosition = _source.CanSeek ? _source.Position : _start + _read;
			// Clamps count to what is left of the window. With start 100, length 50, position 140
			// and count 20, only 10 bytes are read, and at 150 the method returns 0.
			if (currentPosition + count >= _start + _length)
			{
				long size = _start + _length - currentPosition;
				if (size <= 0)
				{
					return 0;
				}

				count = (int)size;
			}

			int read = _source.Read(buffer, offset, count);
			_read += read;
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { return _length; }
		}

		public override long Position
		{
			get { return _source.Position- _start; }
			set
			{
				throw new NotSupportedException();
			}
		}
	}

	[Serializable]
	public sealed class TimebasedSet<T> : IEnumerable<T>
	{
		private HashSet<T> keys = new HashSet<T>();
		private Queue<KeyValuePair<T, DateTimeOffset>> values = new Queue<KeyValuePair<T, DateTimeOffset>>();

		public int Count
		{ get { return keys.Count; } }

		/// <summary>
		/// A duplicate returns false and keeps its first timestamp.
		/// </summary>
		public bool Add(T value)
		{
			if (!keys.Add(value))
				return false;
			values.Enqueue(new KeyValuePair<T, DateTimeOffset>(value, DateTimeOffset.UtcNow));

			return true;
		}

		/// <summary>
		/// Drops items stamped strictly before the given time. This works because Add stamps each
		/// new item with the current UTC time, so the queue stays in time order.
		/// </summary>
		public void RemoveBefore(DateTimeOffset time)
		{
			var offset = time.ToUniversalTime();
			while (values.Count > 0)
			{
				var next = values.Peek();
				if (next.Value >= offset)
					break;
				keys.Remove(next.Key);
				values.Dequeue();
			}
		}

		public bool Contains(T value)
		{
			return keys.Contains(value);
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (var pair in values)
				yield return pair.Key;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			foreach (var pair in values)
				yield return pair.Key;
		}
	}
}
