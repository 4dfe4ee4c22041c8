using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет список бизнес-объектов, допускающий внесение в него изменений.
	/// </summary>
	/// <typeparam name="T">Тип объекта в списке.</typeparam>
	public interface IModifiableList<T> : IObjectList<T> where T : class, IBusinessObject
	{
		/// <summary>Создает новый бизнес-объект.</summary>
		/// <returns>Созданный объект.</returns>
		T CreateNewObject();

		/// <summary>
		/// Создает бизнес-объект
		/// </summary>
		/// <param name="entity">Тип создаваемого объекта</param>
		/// <returns>Созданный объект</returns>
		T CreateNewObject(IEntity entity);
	}
}
