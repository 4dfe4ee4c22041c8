namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Имена атрибутов пользователя.
	/// </summary>
	public static class UserAttributeNames
	{
		public const string Name = "Name";
	}
}
