namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Бизнес-объект клиента, имеющий идентификатор.
	/// </summary>
	public interface IIdentifiableRuntimeBusinessObject : IIdentifiableBusinessObject, IRuntimeBusinessObject
	{
	}
}
