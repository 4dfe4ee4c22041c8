using TalbeVia.Server.DataLayer;

namespace TalbeVia.DataProvider.MSSql
{
	public class UnicodeHelper:IUnicodeHelper
	{
		#region Implementation of IUnicodeHelper

		/// <summary>
		/// Преобразует строку в Sql-строку соблюдает юникод
		/// </summary>
		/// <param name="str">Обычная .Net строка</param>
		/// <returns>Юникод Sql строка</returns>
		public string GetUnicodeStringSql(string str)
		{
			// The N prefix makes the literal nvarchar; apostrophes in str are not escaped here, so
			// the caller must double them first.
			return string.Format("N'{0}'", str);
		}

		#endregion
	}
}
