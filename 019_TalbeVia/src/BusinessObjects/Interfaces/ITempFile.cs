namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Временный файл (например, печатная форма объекта).
	/// </summary>
	public interface ITempFile
	{
	}
}
