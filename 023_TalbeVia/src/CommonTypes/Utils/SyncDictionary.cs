/*
 * Wraps a Dictionary so that every read and write takes the lock on SyncRoot, letting threads
 * share it one call at a time. Keys, Values and enumeration copy the contents into a list under
 * the lock, so callers iterate a snapshot without holding the lock, and changes made by other
 * threads meanwhile do not disturb that iteration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Словарь, все операции которого выполняются под блокировкой SyncRoot; Keys, Values и перечисление
	/// возвращают снимок содержимого.
	/// </summary>
	public class SyncDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
		private readonly object _syncRoot = new object();

		/// <summary>
		/// Callers can lock SyncRoot themselves to make several calls, such as ContainsKey followed
		/// by Add, act as one step; the lock is reentrant, so the dictionary's own locking inside
		/// those calls still works.
		/// </summary>
		public object SyncRoot
		{
			get { return _syncRoot; }
		}

		public TValue this[TKey key]
		{
			get { lock (_syncRoot) return _items[key]; }
			set { lock (_syncRoot) _items[key] = value; }
		}

		public ICollection<TKey> Keys
		{
			get { lock (_syncRoot) return _items.Keys.ToList(); }
		}

		public ICollection<TValue> Values
		{
			get { lock (_syncRoot) return _items.Values.ToList(); }
		}

		public int Count
		{
			get { lock (_syncRoot) return _items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Throws ArgumentException for a key already present, as Dictionary.Add does; the indexer
		/// setter overwrites instead.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			lock (_syncRoot) _items.Add(key, value);
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			lock (_syncRoot) _items.Clear();
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			lock (_syncRoot) return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item);
		}

		public bool ContainsKey(TKey key)
		{
			lock (_syncRoot) return _items.ContainsKey(key);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			lock (_syncRoot) ((ICollection<KeyValuePair<TKey, TValue>>)_items).CopyTo(array, arrayIndex);
		}

		public bool Remove(TKey key)
		{
			lock (_syncRoot) return _items.Remove(key);
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			lock (_syncRoot) return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Remove(item);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock (_syncRoot) return _items.TryGetValue(key, out value);
		}

		/// <summary>
		/// The list is built under the lock and only its enumerator is returned, so the lock is
		/// already released while the caller iterates.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			lock (_syncRoot) return _items.ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
