using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет список бизнес-объектов, допускающий внесение в него изменений.
	/// </summary>
	public interface IModifiableList : IObjectList
	{
		/// <summary>Создает новый бизнес-объект.</summary>
		/// <returns>Созданный объект.</returns>
		IBusinessObject CreateNewObject();

		/// <summary>
		/// Создает бизнес-объект.
		/// </summary>
		/// <param name="entity">Тип создаваемого объекта</param>
		/// <returns>Созданный объект</returns>
		IBusinessObject CreateNewObject(IEntity entity);
	}
}
