/*
 * Keeps key/value pairs in a plain list while there are few of them and moves them into a hash
 * Dictionary once a sixth key is added. Each member checks _dictionary first, then _list, and
 * treats both being null as empty. After a switch only _dictionary is set, and the code never goes
 * back to a list, even when removals shrink it. Clear resets both fields to null, so the next Add
 * starts a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
	/// <summary>
	/// Словарь, хранящий небольшое количество элементов в списке
	/// </summary>
	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	public sealed class SmartDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// Most keys the list holds: with 5 pairs stored, adding a sixth moves all six into the
		/// dictionary.
		/// </summary>
		private const int LIST_TRESHOLD = 5;

		/// <summary>
		/// The Dictionary built on switch also uses the default comparer, so key equality is the
		/// same before and after the switch.
		/// </summary>
		private static readonly IEqualityComparer<TKey> _keyComparer = EqualityComparer<TKey>.Default;

		private IList<KeyValuePair<TKey, TValue>> _list;
		private IDictionary<TKey, TValue> _dictionary;

		public SmartDictionary()
		{
		}

		/// <summary>
		/// This is an iterator, so which storage it reads is chosen on the first MoveNext, not when
		/// the method is called.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			if (_dictionary != null)
			{
				foreach (KeyValuePair<TKey, TValue> pair in _dictionary)
					yield return pair;
			}
			else if (_list != null)
			{
				foreach (KeyValuePair<TKey, TValue> pair in _list)
					yield return pair;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			if (_dictionary != null)
			{
				_dictionary.Add(item);
				return;
			}
			// List mode goes through Add(key, value) so that the duplicate, null and threshold
			// checks apply to pairs as well.
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_list = null;
			_dictionary = null;
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			if (_dictionary != null)
				return _dictionary.Contains(item);
			// Pair lookups compare both key and value via the default KeyValuePair equality, so a
			// matching key with another value gives false.
			return _list != null && _list.Contains(item);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			if (_dictionary != null)
			{
				_dictionary.CopyTo(array, arrayIndex);
				return;
			}
			if (_list != null)
				_list.CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			if (_dictionary != null)
				return _dictionary.Remove(item);
			return _list != null && _list.Remove(item);
		}

		public int Count
		{
			get
			{
				if (_dictionary != null)
					return _dictionary.Count;
				if (_list != null)
					return _list.Count;
				return 0;
			}
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
		{
			get { return false; }
		}

		public bool ContainsKey(TKey key)
		{
			if (_dictionary != null)
				return _dictionary.ContainsKey(key);
			// Linear scan, cheap while the list has at most five entries.
			return _list != null && _list.Any(i => _keyComparer.Equals(i.Key, key));
		}

		public void Add(TKey key, TValue value)
		{
			if (_dictionary != null)
			{
				_dictionary.Add(key, value);
				return;
			}
			if (_list != null)
			{
				// The null check is done here because the list, unlike Dictionary, would accept a
				// null key on its own.
				if (ReferenceEquals(key, null))
					throw new ArgumentNullException("key", "Key is null");
				if (_list.Any(i => _keyComparer.Equals(i.Key, key)))
					throw new ArgumentException(string.Format("Key [{0}] already exist in dicionary", key), "key");
				// For example, with keys a–e stored and f added, Count is 5, so all five pairs are
				// copied, the list is dropped and f goes into the dictionary.
				if (_list.Count >= LIST_TRESHOLD)
				{
					//превышен порог - переходим на словарь
					_dictionary = new Dictionary<TKey, TValue>();
					foreach (KeyValuePair<TKey, TValue> pair in _list)
						_dictionary.Add(pair);
					_list = null;
					_dictionary.Add(key, value);
					return;
				}
				// Below the threshold the pair is appended, so enumeration in list mode follows
				// insertion order.
				_list.Add(new KeyValuePair<TKey, TValue>(key, value));
				return;
			}
			_list = new List<KeyValuePair<TKey, TValue>>(LIST_TRESHOLD + 1);
			_list.Add(new KeyValuePair<TKey, TValue>(key, value));
		}

		public bool Remove(TKey key)
		{
			if (_dictionary != null)
				return _dictionary.Remove(key);
			if (_list != null)
			{
				for (int index = 0; index < _list.Count; index++)
				{
					if (_keyComparer.Equals(_list[index].Key, key))
					{
						// Keys are unique, so the first match is the only one and the loop can
						// stop.
						_list.RemoveAt(index);
						return true;
					}
				}
			}
			return false;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			if (_dictionary != null)
				return _dictionary.TryGetValue(key, out value);
			if (_list != null)
			{
				for (int index = 0; index < _list.Count; index++)
				{
					if (_keyComparer.Equals(_list[index].Key, key))
					{
						value = _list[index].Value;
						return true;
					}
				}
			}
			// Out parameter must be set on every path; a missing key yields the type's default.
			value = default(TValue);
			return false;
		}

		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (!TryGetValue(key, out value))
					throw new KeyNotFoundException(string.Format("Key [{0}] is not found", key));
				return value;
			}
			set
			{
				if (_dictionary != null)
				{
					_dictionary[key] = value;
					return;
				}
				if (_list != null)
				{
					for (int index = 0; index < _list.Count; index++)
					{
						if (_keyComparer.Equals(_list[index].Key, key))
						{
							// KeyValuePair is immutable, so the whole pair is replaced at the same
							// index.
							_list[index] = new KeyValuePair<TKey, TValue>(key, value);
							return;
						}
					}
				}
				// An unknown key falls through to Add, which may start the list or trigger the
				// switch.
				Add(key, value);
			}
		}

		ICollection<TKey> IDictionary<TKey, TValue>.Keys
		{
			get
			{
				if (_dictionary != null)
					return _dictionary.Keys;
				// The wrapper reads the current list on each call rather than copying it.
				if (_list != null)
					return new ListWrapper<TKey>(_list, p => p.Key);
				// Empty arrays serve as read-only empty collections when nothing was ever added.
				return new TKey[0];
			}
		}

		ICollection<TValue> IDictionary<TKey, TValue>.Values
		{
			get
			{
				if (_dictionary != null)
					return _dictionary.Values;
				if (_list != null)
					return new ListWrapper<TValue>(_list, p => p.Value);
				return new TValue[0];
			}
		}

		/// <summary>
		/// Коллекция только для чтения поверх списка пар
		/// </summary>
		private class ListWrapper<T> : ICollection<T>
		{
			private IList<KeyValuePair<TKey, TValue>> _list;
			private Func<KeyValuePair<TKey, TValue>, T> _getter;

			public ListWrapper(IList<KeyValuePair<TKey, TValue>> list, Func<KeyValuePair<TKey, TValue>, T> getter)
			{
				_list = list;
				_getter = getter;
			}

			public IEnumerator<T> GetEnumerator()
			{
				foreach (KeyValuePair<TKey, TValue> pair in _list)
					yield return _getter(pair);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public void Add(T item)
			{
				throw new NotSupportedException();
			}

			public void Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains(T item)
			{
				foreach (KeyValuePair<TKey, TValue> pair in _list)
				{
					if (EqualityComparer<T>.Default.Equals(_getter(pair), item))
						return true;
				}
				return false;
			}

			public void CopyTo(T[] array, int arrayIndex)
			{
				// Copies in list order without a length check, so a short target array fails in
				// its indexer part way through.
				foreach (KeyValuePair<TKey, TValue> pair in _list)
					array[arrayIndex++] = _getter(pair);
			}

			public bool Remove(T item)
			{
				throw new NotSupportedException();
			}

			public int Count
			{
				get { return _list.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}
		}
	}
}
