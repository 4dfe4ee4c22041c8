namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Бизнес-объект, имеющий идентификатор.
	/// </summary>
	public interface IIdentifiableBusinessObject : IBusinessObject, IIdentifiableObject
	{
	}
}
