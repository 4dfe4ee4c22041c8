using System.Collections.Generic;
using System.Threading;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Словарь, который не меняется на глазах у читателей: AddRange строит новую копию и подменяет ею прежнюю,
	/// а Dictionary отдаёт текущую копию только для чтения.
	/// </summary>
	public class ImmutableDictionary<TKey, TValue>
	{
		private IDictionary<TKey, TValue> _dictionary = new System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
		private readonly object _writeLock = new object();

		public IDictionary<TKey, TValue> Dictionary
		{
			get { return Volatile.Read(ref _dictionary); }
		}

		/// <summary> Добавляет пары (существующие ключи получают новые значения) </summary>
		public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
		{
			lock (_writeLock)
			{
				var copy = new Dictionary<TKey, TValue>(_dictionary);
				foreach (var item in items)
					copy[item.Key] = item.Value;
				Volatile.Write(ref _dictionary, new System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>(copy));
			}
		}
	}
}
