/*
 * Keeps key-value pairs in a List, so enumeration, Keys and Values follow insertion order, and
 * every lookup scans the list comparing keys with the default equality comparer, taking time
 * proportional to Count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Небольшой словарь на списке: перечисляет пары в порядке добавления; поиск - перебором.
	/// </summary>
	public class ListDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly List<KeyValuePair<TKey, TValue>> _items = new List<KeyValuePair<TKey, TValue>>();
		private readonly IEqualityComparer<TKey> _comparer = EqualityComparer<TKey>.Default;

		/// <summary>
		/// Returns the position of the first pair whose key matches, or -1; the other members treat
		/// a negative index as the key being absent.
		/// </summary>
		private int IndexOf(TKey key)
		{
			return _items.FindIndex(p => _comparer.Equals(p.Key, key));
		}

		public TValue this[TKey key]
		{
			get
			{
				var index = IndexOf(key);
				if (index < 0)
					throw new KeyNotFoundException();
				return _items[index].Value;
			}
			// Setting an absent key appends the pair at the end; setting an existing key
			// overwrites the pair in place, so the order is kept. For example, after adding a then
			// b, this[a] = x still enumerates a, b.
			set
			{
				var index = IndexOf(key);
				if (index < 0)
					_items.Add(new KeyValuePair<TKey, TValue>(key, value));
				else
					_items[index] = new KeyValuePair<TKey, TValue>(key, value);
			}
		}

		/// <summary>
		/// Keys and Values build a new list on each call, so later changes to the dictionary do not
		/// show in a list already returned.
		/// </summary>
		public ICollection<TKey> Keys
		{
			get { return _items.Select(p => p.Key).ToList(); }
		}

		public ICollection<TValue> Values
		{
			get { return _items.Select(p => p.Value).ToList(); }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <exception cref="System.ArgumentException">ключ уже есть</exception>
		public void Add(TKey key, TValue value)
		{
			if (IndexOf(key) >= 0)
				throw new System.ArgumentException("An item with the same key has already been added");
			_items.Add(new KeyValuePair<TKey, TValue>(key, value));
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_items.Clear();
		}

		/// <summary>
		/// Contains and Remove of a pair compare both key and value through KeyValuePair equality,
		/// unlike ContainsKey and Remove(key), which look at the key alone.
		/// </summary>
		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return _items.Contains(item);
		}

		public bool ContainsKey(TKey key)
		{
			return IndexOf(key) >= 0;
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			_items.CopyTo(array, arrayIndex);
		}

		public bool Remove(TKey key)
		{
			var index = IndexOf(key);
			if (index < 0)
				return false;
			_items.RemoveAt(index);
			return true;
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			return _items.Remove(item);
		}

		/// <summary>
		/// On a miss value is default(TValue) and the result is false.
		/// </summary>
		public bool TryGetValue(TKey key, out TValue value)
		{
			var index = IndexOf(key);
			value = index < 0 ? default(TValue) : _items[index].Value;
			return index >= 0;
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
