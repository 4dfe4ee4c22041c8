namespace TalbeVia.CommonTypes.UtilsExt
{
	/// <summary>
	/// Расширения для строк.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Значение строки или defaultValue, если строка null или пуста.
		/// </summary>
		public static string GetValue(this string value, string defaultValue)
		{
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}
	}
}
