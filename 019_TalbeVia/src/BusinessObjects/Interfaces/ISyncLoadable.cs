namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Признак объекта, загружаемого синхронно.
	/// </summary>
	public interface ISyncLoadable
	{
	}
}
