/*
 * Wraps a generic collection as a non-generic ICollection without copying it, so Count,
 * enumeration and CopyTo always read the source's current contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Необобщённая коллекция (ICollection) поверх ICollection&lt;T&gt;; изменения исходной коллекции видны сразу
	/// </summary>
	public class LegacyCollection<T> : ICollection
	{
		private readonly ICollection<T> _source;
		/// <summary>
		/// SyncRoot is an object owned by this wrapper alone; locking it does not block code that
		/// changes the source directly.
		/// </summary>
		private readonly object _syncRoot = new object();

		public LegacyCollection(ICollection<T> source)
		{
			_source = source;
		}

		public int Count
		{
			get { return _source.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return _syncRoot; }
		}

		/// <summary>
		/// Writes items one at a time from index through Array.SetValue, so the target array's
		/// element type must accept T.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			foreach (var item in _source)
				array.SetValue(item, index++);
		}

		public IEnumerator GetEnumerator()
		{
			return _source.GetEnumerator();
		}
	}
}
