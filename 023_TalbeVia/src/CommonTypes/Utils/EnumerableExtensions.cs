using System;
using System.Collections.Generic;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Расширения для последовательностей
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Выполняет действие для каждого элемента последовательности по порядку
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
			{
				action(item);
			}
		}
	}
}
