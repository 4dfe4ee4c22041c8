namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Сравнение значений по правилам CommonUtils.CompareByValue, записанное как расширение
	/// </summary>
	public static class CompareExtensions
	{
		public static bool CompareByValue(this object obj1, object obj2)
		{
			return CommonUtils.CompareByValue(obj1, obj2);
		}
	}
}
