namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Стандартные режимы загрузки объектов.
	/// </summary>
	public static class StandardModes
	{
		public const string ListItem = "ListItem";
		public const string Minimal = "Minimal";
	}
}
