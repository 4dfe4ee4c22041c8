using System.Collections.Generic;
using System.Data;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет нетипизированную коллекцию бизнес-объектов.
	/// </summary>
	public interface IObjectList : IObjectListBase, IEnumerable<IBusinessObject>
	{
		/// <summary>
		/// Доступ к объекту списка по строке данных.
		/// </summary>
		IBusinessObject this[DataRow objectData] { get; }
	}
}
