using System;
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Locks.Service
{
	/// <summary>
	/// A compare and equality comparer for arrays of 64-bit integers.
	/// </summary>
	public sealed class LongComparer : IComparer<long[]>, IEqualityComparer<long[]>
	{
		/// <summary>
		/// Provides a common and reusable instance for the class.
		/// </summary>
		public static readonly LongComparer Instance = new LongComparer();

		#region IComparer<long[]> Members

		/// <summary>
		/// Compares to <see cref="long"/>[] objects, and determines which one is greater than the other.
		/// </summary>
		/// <param name="x">First Item</param>
		/// <param name="y">Second item</param>
		/// <returns>Zero if the two are equal, a positive number if first is greater, 
		/// and a negative number if second is greater.</returns>
		/// <remarks><para>The comparison is done by comparing the items of the first array
		/// with those in the second array in turn. If all items up the length of the
		/// shorter array are equal, then the shortest array is determined to be "less" 
		/// than the longer.</para>
		/// <para>No lock can be equal to an empty one.</para></remarks>
		public int Compare(long[] x, long[] y)
		{
			// Both arrays must be non-null, since their lengths are read here.
			Int32 minLength = System.Math.Min(x.Length, y.Length);
			for (Int32 i = 0; i < minLength; i++)
			{
				// Elements are compared in turn, so {1000000, 5} sorts before {2000000, 1}
				// whatever the ids are.
				Int32 c = x[i].CompareTo(y[i]);
				if (c != 0)
					return c;
			}

			// A prefix sorts first, so {1} is less than {1, 0}, and two empty arrays compare
			// equal.
			return x.Length.CompareTo(y.Length);
		}

		#endregion

		#region IEqualityComparer<long[]> Members


		/// <summary>
		/// Determines whether the two object are equal.
		/// </summary>
		/// <param name="x">First Item</param>
		/// <param name="y">Second item</param>
		/// <returns>True if the objects are equal, False otherwise.</returns>
		public bool Equals(long[] x, long[] y)
		{
			// Equality follows the ordering, keeping it consistent with Compare for sorted and
			// hashed use alike.
			return this.Compare(x, y) == 0;
		}

		/// <summary>
		/// Gets the hash code from an object.
		/// </summary>
		/// <param name="obj">The object for which to find the hash code.</param>
		/// <returns>Calculated hash code.</returns>
		/// <remarks>The calculation is based on the hash codes of the two first items,
		/// and by that give a good discrimination between objects, but less than using a 
		/// full-fledged algorithm on all the items. This is a deliberate decision for 
		/// improving performance.</remarks>
		public int GetHashCode(long[] obj)
		{
			// Only the first two elements are hashed, so keys that differ only after the second
			// element collide, while Equals still tells them apart.
			switch (obj.Length)
			{
				case 0:
					return 0;
				case 1:
					return obj[0].GetHashCode();
				default:
					return obj[0].GetHashCode() ^ obj[1].GetHashCode();
			}
		}
		#endregion
	}
}
