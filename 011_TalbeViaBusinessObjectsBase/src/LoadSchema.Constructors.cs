using System.Collections.Generic;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Base
{
	public partial struct LoadSchema
	{
		/// <summary>
		/// Создание схемы загрузки только по группе атрибутов: загружаются все простые поля объекта, дочерние объекты не задаются.
		/// </summary>
		/// <param name="entityGroup">Группа атрибутов, загружаемых для сущности объекта.</param>
		public LoadSchema(GroupAttributes entityGroup)
			: this(entityGroup, null, null)
		{
		}

		/// <summary>
		/// Создание схемы загрузки по группе атрибутов и полям сущности, без дочерних объектов.
		/// </summary>
		/// <param name="entityGroup">Группа атрибутов, загружаемых для сущности объекта.</param>
		/// <param name="entityMembers">Поля репозиторных сущностей объекта. Если null - загружаются все простые поля объекта.</param>
		public LoadSchema(GroupAttributes entityGroup, List<IDataMember> entityMembers)
			: this(entityGroup, entityMembers, null)
		{
		}

		/// <summary>
		/// Создание схемы загрузки сущности entityName с перечисленными полями, без дочерних объектов.
		/// </summary>
		/// <param name="entityName">Сущности объекта.</param>
		/// <param name="entityGroup">Группа атрибутов, загружаемых для сущности объекта.</param>
		/// <param name="entityMembersName">Имена полей сущности объекта.</param>
		public LoadSchema(string entityName, GroupAttributes entityGroup, params string[] entityMembersName)
			: this(entityName, entityGroup, entityMembersName, null, null, null)
		{
		}
	}
}
