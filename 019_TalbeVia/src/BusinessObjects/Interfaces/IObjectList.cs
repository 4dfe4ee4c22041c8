using System.Collections.Generic;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет коллекцию бизнес-объектов.
	/// </summary>
	public interface IObjectList<T> : IObjectListBase, IEnumerable<T>
		where T : class, IBusinessObject
	{
		/// <summary>
		/// Получает или задает индексатор, возвращающий объект по указанному идентификатору.
		/// </summary>
		T this[CompoundKey objectID]{ get; }

		///<summary>
		/// Возвращает список объекьтов
		///</summary>
		///<param name="query">Запрос</param>
		///<param name="args">Параметры запроса</param>
		IList<T> Select(string query, params object[] args);
		///<summary>
		/// Возвращает список объекьтов
		///</summary>
		///<param name="query">Запрос</param>
		///<param name="options">Params</param>
		IList<T> Select(IQueryCriteria query, ValueCompareOptions options);
	}
}
