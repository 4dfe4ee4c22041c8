using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Параметры поиска по умолчанию
	/// </summary>
	public static class OptionConstants
	{
		/// <summary>
		/// Сравнение при выборке из списка по запросу: как в SQL (DBNull как null, без учёта регистра)
		/// </summary>
		public const ValueCompareOptions SEARCH_SETTINGS_DEFAULT = ValueCompareOptions.SqlDefault;
	}
}
