using System;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Разбор имён (и чисел) значений перечислений
	/// </summary>
	public static class EnumHelper
	{
		/// <exception cref="ArgumentException">строка не является значением T</exception>
		public static T Parse<T>(string value)
		{
			return Parse<T>(value, false);
		}

		public static T Parse<T>(string value, bool ignoreCase)
		{
			return (T)Enum.Parse(typeof(T), value, ignoreCase);
		}

		public static bool TryParse<T>(this string value, bool ignoreCase, out T result)
		{
			try
			{
				result = Parse<T>(value, ignoreCase);
				return true;
			}
			catch (ArgumentException)
			{
				result = default(T);
				return false;
			}
		}
	}
}
