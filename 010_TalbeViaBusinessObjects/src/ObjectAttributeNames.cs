namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Имена общих атрибутов объектов.
	/// </summary>
	public static class ObjectAttributeNames
	{
		public const string State = "State";
	}
}
