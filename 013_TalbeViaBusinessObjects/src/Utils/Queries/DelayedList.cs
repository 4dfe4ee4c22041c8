/*
 * Wraps a source list as a read-only list of converted items, running the converter on each source
 * item only the first time it is reached and caching the result. Each read path goes through
 * GetInnerList, which fills the cache from the start up to the needed position, so items are
 * converted in index order and at most once. Mutating members throw NotSupportedException.
 */
namespace TalbeVia.BusinessObjects.Utils.Queries {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class DelayedList<TSrc, TDst>: IList<TDst> {
		private IList<TSrc> _source;
		private IList<TDst> _list;
		private Func<TSrc, TDst> _convert;

		/// <summary>
		/// A null source gives an empty list with the cache already set and no converter.
		/// </summary>
		public DelayedList(IList<TSrc> source, Func<TSrc, TDst> convert) {
			if (source == null) {
				_list = new TDst[0];
				_source = new TSrc[0];
				return;
			}
			_source = source;
			_convert = convert;
        }

		#region IList<TDst> Members

		public int Count { get {
			return _source.Count;
		}}

		public TDst this[int index] { get {
			// Converts everything up to the index first; for example, index 2 on a fresh list
			// converts items 0, 1 and 2.
			return GetInnerList(index + 1)[index];
			}
		}

		#endregion

		#region IEnumerable<TDst> Members

		public IEnumerator<TDst> GetEnumerator() {
			GetInnerList(0);
			// Cached items are reused, so stopping the enumeration early leaves the later items
			// unconverted.
			for (var i = 0; i < _source.Count; i++) {
				if (_list.Count <= i) {
					_list.Add(_convert(_source[i]));
				}
				yield return _list[i];
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

		#region ICollection<TDst> Members

		void ICollection<TDst>.Add(TDst item) {
			throw new NotSupportedException("Collection is read-only");
		}

		void ICollection<TDst>.Clear() {
			throw new NotSupportedException("Collection is read-only");
		}

		bool ICollection<TDst>.Contains(TDst item) {
			// A lookup by value has to convert every item first.
			return GetInnerList(_source.Count).Contains(item);
		}

		void ICollection<TDst>.CopyTo(TDst[] array, int arrayIndex) {
			GetInnerList(_source.Count).CopyTo(array, arrayIndex);
		}

		bool ICollection<TDst>.Remove(TDst item) {
			throw new NotSupportedException("Collection is read-only");
		}

		bool ICollection<TDst>.IsReadOnly { get { return true; }}

		#endregion

		#region IList<TDst> Members

		int IList<TDst>.IndexOf(TDst item) {
			return GetInnerList(_source.Count).IndexOf(item);
		}

		void IList<TDst>.Insert(int index, TDst item) {
			throw new NotSupportedException("Collection is read-only");
		}

		public void RemoveAt(int index) {
			throw new NotSupportedException("Collection is read-only");
		}

		TDst IList<TDst>.this[int index] { get {return this[index];} set {
			throw new NotSupportedException("Collection is read-only");
		}}

		#endregion

		/// <summary>
		/// Clamps the request to the source size.
		/// </summary>
		private IList<TDst> GetInnerList(int requiredCount) {
			if (_list == null) {
				_list = new List<TDst>(_source.Count);
			}
			if (requiredCount > _source.Count) { requiredCount = _source.Count; }
			if (_list.Count < requiredCount) {
				for (var i = _list.Count; i < requiredCount; i++) {
					_list.Add(_convert(_source[i]));
				}
			}
			return _list;
		}
	}
}
