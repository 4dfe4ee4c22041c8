/*
 * Exposes only the leading bytes of a buffer as an enumerable, so part of an array can be read
 * without allocating a trimmed copy.
 */
using System.Collections;
using System.Collections.Generic;

namespace TalbeVia.Common.Interfaces.CommonTypes.MuitiStream
{
    /// <summary>
    /// Первые count байт массива как последовательность
    /// </summary>
    internal sealed class ByteRange : IEnumerable<byte>
    {
        /// <summary>
        /// Only the reference is held, so changes to the array before enumeration show up in the
        /// sequence.
        /// </summary>
        private readonly byte[] _array;
        private readonly int _count;

        public ByteRange(byte[] array, int count)
        {
            _array = array;
            _count = count;
        }

        public IEnumerator<byte> GetEnumerator()
        {
            // Reads lazily, and count must not exceed the array length.
            for (int i = 0; i < _count; i++)
                yield return _array[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
