using TalbeVia.CommonTypes.ServerTypes;

using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Схема загрузки для множественной связи объекта
	/// </summary>
	public interface IChildSchema
	{
		/// <summary>
		/// Загружаемая сущность
		/// </summary>
		IEntity Entity { get; }

		/// <summary>
		/// Группа атрибутов
		/// </summary>
		GroupAttributes EntityGroup { get; }

		/// <summary>
		/// Атрибуты загружаемой сущности
		/// </summary>
		System.Collections.Generic.List<IDataMember> EntityMembers { get; } 
		
		/// <summary>
		/// Мнемонические имена атрибутов
		/// </summary>
		string[] EntityMembersName { get; }

	}
}
