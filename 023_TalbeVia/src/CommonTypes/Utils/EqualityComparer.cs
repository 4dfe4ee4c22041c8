using System.Collections;
using System.Data;
using System.Linq;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Поэлементное сравнение значений, которые не равны по Equals: таблицы сравниваются по строкам,
	/// коллекции - по элементам (в том же порядке), элементы - через CommonUtils.ObjectsEqual.
	/// </summary>
	public static class EqualityComparer
	{
		public static bool ObjectsEqual(object x, object y)
		{
			var tableX = x as DataTable;
			var tableY = y as DataTable;
			if (tableX != null && tableY != null)
				return ObjectsEqual(tableX.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToArray(),
				                    tableY.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToArray());

			var listX = x as IEnumerable;
			var listY = y as IEnumerable;
			if (listX == null || listY == null || x is string || y is string)
				return false;

			var itemsX = Enumerable.Cast<object>(listX).ToArray();
			var itemsY = Enumerable.Cast<object>(listY).ToArray();
			if (itemsX.Length != itemsY.Length)
				return false;
			for (int i = 0; i < itemsX.Length; i++)
			{
				if (!CommonUtils.ObjectsEqual(itemsX[i], itemsY[i]))
					return false;
			}
			return true;
		}
	}
}
