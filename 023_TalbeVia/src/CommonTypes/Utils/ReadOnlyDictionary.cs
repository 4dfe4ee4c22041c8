using System.Collections.Generic;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Словарь только для чтения поверх другого словаря; Source - обёрнутый словарь
	/// </summary>
	public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
	{
		public ReadOnlyDictionary(IDictionary<TKey, TValue> source)
			: base(source)
		{
		}

		public IDictionary<TKey, TValue> Source
		{
			get { return Dictionary; }
		}
	}
}
