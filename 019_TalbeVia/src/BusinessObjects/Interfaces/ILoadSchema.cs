using System.Collections.Generic;

using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Схема загрузки для объекта
	/// Поля и связи
	/// </summary>
	public interface ILoadSchema
	{
		/// <summary>
		/// The same fields as in IChildSchema, for the root object; the child links are in the two
		/// dictionaries below.
		/// </summary>
		IEntity Entity { get; }

		GroupAttributes EntityGroup { get; }

		List<IDataMember> EntityMembers { get; }
		
		string[] EntityMembersName { get; }

		/// <summary>
		/// Множественные связи по IEntity
		/// </summary>
		Dictionary<IChild, IChildSchema> ChildsByIChild { get; }

		/// <summary>
		/// Множественные связи по имени
		/// </summary>
		Dictionary<string, IChildSchema> ChildsByName { get; }
	}
}
