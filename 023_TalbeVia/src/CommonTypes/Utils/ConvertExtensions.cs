using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Преобразования значения по правилам CommonTools (как CommonUtils), записанные как расширения
	/// </summary>
	public static class ConvertExtensions
	{
		public static T ConvertTo<T>(this object value)
		{
			return CommonTools.ConvertTo<T>(value);
		}

		public static long ConvertToLong(this object value)
		{
			return CommonTools.ConvertToLong(value);
		}

		public static int ConvertToInt(this object value)
		{
			return CommonTools.ConvertTo<int>(value);
		}
	}
}
