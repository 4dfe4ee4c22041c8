namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Признак объекта, загружаемого асинхронно.
	/// </summary>
	public interface IAsyncLoadable
	{
	}
}
