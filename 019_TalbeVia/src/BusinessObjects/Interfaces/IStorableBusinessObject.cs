namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Бизнес-объект с идентификатором, который может быть сохранен и удален.
	/// </summary>
	public interface IStorableBusinessObject : IIdentifiableBusinessObject, IStorable
	{
	}
}
