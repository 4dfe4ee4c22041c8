/*
 * Wraps a List so that counting, indexed reading and appending each run under a lock on the inner
 * list; no removal is offered.
 */
using System.Collections.Generic;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Список, изменяемый и читаемый под блокировкой
	/// </summary>
	public class SynchronizedList<T>
	{
		private readonly List<T> _items = new List<T>();

		public int Count
		{
			get { lock (_items) return _items.Count; }
		}

		public T this[int index]
		{
			get { lock (_items) return _items[index]; }
		}

		public void Add(T item)
		{
			lock (_items) _items.Add(item);
		}
	}
}
