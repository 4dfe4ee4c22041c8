#region Using

using System.Collections.Generic;

#endregion

namespace TalbeVia.Server.Processing
{
	///<summary>
	/// Предоставляет данные для формирования списка получателей.
	///</summary>
	public interface IReceiversListDataProvider
	{
		/// <summary>
		/// Получает ID всех Групп, в которые входит часть групп пользователя.
		/// </summary>
		/// <param name="groupsIds">ID-шники групп, в которые входит пользователь.</param>
		/// <param name="receiver">Id пользователя.</param>
		/// <returns>Возвращает ID всех Групп, в которые входит часть групп пользователя.</returns>
		List<long> GetGroups(List<long> groupsIds, long receiver);

		/// <summary>
		/// Получает ID всех Ролей, в которые входит часть групп пользователя.
		/// </summary>
		/// <param name="rolesIds">ID-шники ролей, в которые входит пользователь.</param>
		/// <param name="receiver">Id пользователя.</param>
		/// <returns>ID всех Ролей, в которые входит часть групп пользователя.</returns>
		List<long> GetRoles(List<long> rolesIds, long receiver);

		/// <summary>
		/// Словарь разрешенных получателей в режиме белого списка.
		/// </summary>
		/// <param name="mailTypeId">Id типа почтового сообщения для фильтра по типу сообщения белого списка.</param>
		/// <returns>Не пустой словарь разрешенных получателей. Либо Null - Если фильтра по разрешенным получателям нет.</returns>
		Dictionary<long, long> GetAllowedReceivers(long mailTypeId);

		/// <summary>
		///	Словарь запрещенных получателей в режиме черного списка.
		/// </summary>
		/// <param name="mailTypeId">Id типа почтового сообщения для фильтра по типу сообщения черного списка.</param>
		/// <returns>Не пустой словарь запрещенных получателей. Либо Null - Если фильтра по запрещенным получателям нет.</returns>
		Dictionary<long, long> GetDeniedReceivers(long mailTypeId);

		/// <summary>
		/// Получает словарь типов получателей рассылки.
		/// </summary>
		/// <param name="receiversIds">IDs получателей.</param>
		/// <returns>Словарь Id-Тип.</returns>
		Dictionary<long, long> GetReceiversTypes(ICollection<long> receiversIds);

		///<summary>
		/// Получить имя типа получателя
		///</summary>
		///<param name="type">ID типа получателя</param>
		///<returns>Название типа получателей рассылки</returns>
		string GetReceiverTypeName(long type);

		///<summary>
		/// Получить ID подразделения пользователя, в котором находится получатель рассылки
		///</summary>
		///<param name="userId">ID пользователя</param>
		///<returns>ID подразделения или null</returns>
		long? GetDepartment(long userId);
	}
}
