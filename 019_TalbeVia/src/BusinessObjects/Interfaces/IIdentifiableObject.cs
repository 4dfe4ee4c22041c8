namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Объект с числовым идентификатором
	/// </summary>
	public interface IIdentifiableObject : IIdentifiable
	{
		/// <summary>
		/// Числовой идентификатор объекта
		/// </summary>
		long ID { get; }
	}
}
