using System;

namespace TalbeVia.BusinessObjects.Base
{
	public static class GuidGen
	{
		public static Int64 NewGuid()
		{
			// Or-ing in 2 << 13 (0x4000) makes the top 16-bit chunk nonzero before more random
			// bits are shifted in; all arithmetic stays in Int64, one 16-bit chunk at a time.
			Int64 high = (_rnd.Next(32767) | (2 << 13));
			high = (high << 16) | (UInt16)(_rnd.Next());
			high = (high << 16) | (UInt16)(_rnd.Next());
			high = (high << 16) | (UInt16)(_rnd.Next());

			return high;
		}

		public static Int64 Trim(Guid guid)
		{
			byte[] values = guid.ToByteArray();
			long result = values[7] & 0x7F;
			// Rebuilds bytes 0 to 7 in little-endian order, with the high bit of byte 7 masked.
			// The result is held in a long, so all 64 bits are kept.
			for (int i = 7; i > 0; i--) result = ((result << 8) | (long)(values[i - 1]));
			return result;
		}

		/// <summary>
		/// Random is not thread-safe, so concurrent callers share this single instance.
		/// </summary>
		static readonly Random _rnd = new Random();
	}
}
