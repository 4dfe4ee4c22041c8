using System;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Операции над датами и интервалами
	/// </summary>
	public static class TimeUtils
	{
		/// <summary> Отбрасывает миллисекунды (и более мелкие доли), сохраняя Kind </summary>
		public static DateTime TruncateMs(this DateTime value)
		{
			return new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
		}

		/// <summary> Отбрасывает секунды и их доли, сохраняя Kind </summary>
		public static DateTime TruncateSeconds(this DateTime value)
		{
			return new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerMinute, value.Kind);
		}

		public static TimeSpan Max(this TimeSpan x, TimeSpan y)
		{
			return x >= y ? x : y;
		}

		public static TimeSpan Min(this TimeSpan x, TimeSpan y)
		{
			return x <= y ? x : y;
		}

		/// <summary>
		/// Сравнивает даты с точностью accuracy: разница меньше accuracy даёт 0, иначе -1 или 1
		/// </summary>
		public static int Compare(DateTime x, DateTime y, TimeSpan accuracy)
		{
			var difference = x - y;
			if (difference.Duration() < accuracy)
				return 0;
			return difference < TimeSpan.Zero ? -1 : 1;
		}
	}
}
