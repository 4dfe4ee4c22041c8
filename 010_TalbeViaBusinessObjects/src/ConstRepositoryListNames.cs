using Talbevia.Client.CommonTypes;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Имена списков репозитория, которыми пользуются бизнес-объекты (значения из <see cref="Constants"/>).
	/// </summary>
	public static class ConstRepositoryListNames
	{
		public const string Documents = Constants.Documents;
		public const string Numbers = Constants.Numbers;
		public const string Journals = Constants.Journals;
		/// <summary>Группа атрибутов списка на клиенте.</summary>
		public const string ListItemClient = Constants.ListItemClientMode;
	}

	/// <summary>
	/// Имена таблиц в данных бизнес-объектов.
	/// </summary>
	public static class ConstTableNames
	{
		public const string Columns = Constants.Columns;
	}
}
