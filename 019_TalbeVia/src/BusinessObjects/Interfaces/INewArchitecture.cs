namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Признак бизнес-объекта новой архитектуры.
	/// </summary>
	public interface INewArchitecture
	{
	}
}
