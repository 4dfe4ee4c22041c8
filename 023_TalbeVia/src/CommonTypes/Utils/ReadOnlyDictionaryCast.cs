/*
 * Presents a dictionary of Ti values as a dictionary of Tc values without copying it: reads go
 * straight to Source, and each value is returned as Tc, which Ti derives from or implements. Every
 * member that would change the contents throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Словарь только для чтения: словарь значений типа Ti, видимый как словарь значений типа Tc.
	/// Изменения исходного словаря (Source) видны сразу.
	/// </summary>
	public sealed class ReadOnlyDictionaryCast<TKey, Tc, Ti> : IDictionary<TKey, Tc> where Ti : Tc
	{
		public ReadOnlyDictionaryCast(IDictionary<TKey, Ti> source)
		{
			Source = source;
		}

		public IDictionary<TKey, Ti> Source { get; private set; }

		public Tc this[TKey key]
		{
			get { return Source[key]; }
			set { throw new NotSupportedException(); }
		}

		public ICollection<TKey> Keys
		{
			get { return Source.Keys; }
		}

		/// <summary>
		/// Values is rebuilt as a new list on each call, so it is a snapshot, while Keys is handed
		/// over from Source as it is.
		/// </summary>
		public ICollection<Tc> Values
		{
			get { return Enumerable.Cast<Tc>(Source.Values).ToList(); }
		}

		public int Count
		{
			get { return Source.Count; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool ContainsKey(TKey key)
		{
			return Source.ContainsKey(key);
		}

		/// <summary>
		/// Reads into a Ti variable first because an out parameter of type Tc cannot receive
		/// Source's Ti value directly; the returned flag comes from Source.
		/// </summary>
		public bool TryGetValue(TKey key, out Tc value)
		{
			Ti item;
			var result = Source.TryGetValue(key, out item);
			value = item;
			return result;
		}

		/// <summary>
		/// A pair matches only if Source has the key and the stored value equals item.Value under
		/// the default comparer for Tc.
		/// </summary>
		public bool Contains(KeyValuePair<TKey, Tc> item)
		{
			Ti value;
			return Source.TryGetValue(item.Key, out value) && EqualityComparer<Tc>.Default.Equals(value, item.Value);
		}

		/// <summary>
		/// Copies by enumerating this dictionary, so pairs are placed in Source's enumeration order
		/// starting at arrayIndex.
		/// </summary>
		public void CopyTo(KeyValuePair<TKey, Tc>[] array, int arrayIndex)
		{
			foreach (var item in this)
				array[arrayIndex++] = item;
		}

		public IEnumerator<KeyValuePair<TKey, Tc>> GetEnumerator()
		{
			return Source.Select(p => new KeyValuePair<TKey, Tc>(p.Key, p.Value)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(TKey key, Tc value)
		{
			throw new NotSupportedException();
		}

		public void Add(KeyValuePair<TKey, Tc> item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Remove(TKey key)
		{
			throw new NotSupportedException();
		}

		public bool Remove(KeyValuePair<TKey, Tc> item)
		{
			throw new NotSupportedException();
		}
	}
}
