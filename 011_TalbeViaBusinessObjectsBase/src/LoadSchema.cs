using System;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.Base
{
	public partial struct LoadSchema : ILoadSchema
	{
		/// <summary>
		/// Создание схемы загрузки. 
		/// </summary>
		/// <param name="entityGroup">Группа атрибутов, загружаемых для сущности объекта. Если null - загрузка осуществляется в соответствии с настройкой kernel.RelationDataOnLinkLoad.</param>
		/// <param name="entityMembers">Массив полей репозиторных сущностей объекта и объектов, на которые объект ссылается. Если null - загружаются все простые поля объекта.</param>
		/// <param name="childs">Множество дочерних объектов, которые должны быть загружены из БД.</param>
		/// <exception cref="ArgumentException">В множестве entityMembers найдены не репозиторные поля, принадлежащие не наследованным сущностям.</exception>
		/// <exception cref="ArgumentException">В множестве childs найдены дочерние объекты, которые принадлежат не наследованным сущностям.</exception>
		public LoadSchema(
			GroupAttributes entityGroup
			, List<IDataMember> entityMembers
			, Dictionary<IChild, IChildSchema> childs)
		{
			// The list and dictionary are stored by reference, so later changes by the caller show
			// through the properties.
			this.entityGroup = entityGroup;
			this.entityMembers = entityMembers;
			childsByIChild = childs;
			entity = null;
			if (entityMembers != null && entityMembers.Count > 0)
			{
				// Entity ends up as the most derived owner among the members. Each next owner must
				// be a successor or an ancestor of the current pick. Example: owners A, then B
				// deriving from A, give B; two sibling owners throw.
				entity = entityMembers[0].Owner;
				for (int i = 1; i < entityMembers.Count; i++)
				{
					if (entityMembers[i].Owner.IsSuccessorOf(entity))
					{
						entity = entityMembers[i].Owner;
					}
					else if (!entity.IsSuccessorOf(entityMembers[i].Owner))
					{
						throw new ArgumentException("Все элементы IDataMember должны принадлежать репозиторным сущностям, которые связаны иерархией наследования.");
					}
				}
			}

			if (childs != null && childs.Count > 0)
			{
				IChild[] keys = new IChild[childs.Keys.Count];
				childs.Keys.CopyTo(keys, 0);
				int i = 0;
				// With no members, the first child key's owner seeds the entity and the scan
				// starts at 1. Otherwise children keep narrowing the entity chosen from the
				// members.
				if (entity == null)
				{
					i = 1;
					entity = keys[0].Owner;
				}
				for (; i < keys.Length; i++)
				{
					IChild child = keys[i];
					if (keys[i].Owner.IsSuccessorOf(entity))
					{
						entity = keys[i].Owner;
					}
					else if (!entity.IsSuccessorOf(child.Owner))
					{
						throw new ArgumentException("Все элементы IDataMember должны принадлежать репозиторным сущностям, которые связаны иерархией наследования.");
					}
				}
			}
			if (entityMembers != null && entityMembers.Count > 0)
			{
				entityMembersName = new string[entityMembers.Count];
				for (int i = 0; i < entityMembers.Count; i++)
				{
					entityMembersName[i] = entityMembers[i].Name;
				}
			}
			else
			{
				entityMembersName = null;
			}

			if (childs != null && childs.Count > 0)
			{
				childsByName = new Dictionary<string, IChildSchema>();
				foreach (KeyValuePair<IChild, IChildSchema> childKvp in childs)
				{
					// Keys are IChild.Name, so two children with the same name make Dictionary.Add
					// throw ArgumentException.
					childsByName.Add(childKvp.Key.Name, childKvp.Value);
				}
			}
			else
			{
				childsByName = null;
			}
		}

		/// <summary>
		/// Создание схемы загрузки. 
		/// </summary>
		/// <param name="entityName">Сущности объекта.</param>
		/// <param name="entityGroup">Группа атрибутов, загружаемых для сущности объекта. Если null - загрузка осуществляется в соответствии с настройкой kernel.RelationDataOnLinkLoad.</param>
		/// <param name="entityMembersName">Имена полей репозиторных сущностей объекта и объектов, на которые объект ссылается. Если null - загружаются все простые поля объекта. Поля, не принадлежащие сущности объекта, игнорируются.</param>
		/// <param name="childsName">Имена объектов, которые явлаются дочерними по отношению к объекту.  Если null - должны быть загружены все дочерние объекты. Если массив существует, его размерность должна совпадать с размерностями childs.</param>
		/// <param name="childsGroup">Группы атрибутов, загружаемых для дочерних объектов. Если null - загрузка осуществляется в соответствии с настройкой kernel.RelationDataOnLinkLoad.</param>
		/// <param name="childsMembersName">Списки имён полей, сгруппированные по дочерним объектам. Загружаются только простые поля дочерних объектов. Поля, не принадлежащие сущностям дочерних объектов, игнорируются.</param>
		/// <exception cref="RepositoryException">Сущность entityName не существует в репозитории.</exception>
		public LoadSchema(
			string entityName, GroupAttributes entityGroup, string[] entityMembersName
			, string[] childsName, GroupAttributes[] childsGroup, string[][] childsMembersName)
		{
			// The name is trimmed before lookup, so a null entityName throws
			// NullReferenceException here rather than RepositoryException.
			this.entity = SessionContext.CurrentContext.RepositoryManager.GetEntity(entityName.Trim());
			if (this.entity == null)
			{
				throw new RepositoryException("Сущность `" + entityName + "` не найдена", log);
			}
			this.entityGroup = entityGroup;
			// An empty array is stored as given here, while entityMembers becomes null. The other
			// constructor turns an empty list into a null name array.
			this.entityMembersName = entityMembersName;
			if (entityMembersName != null && entityMembersName.Length > 0)
			{
				entityMembers = new List<IDataMember>();
				foreach (string mName in entityMembersName)
				{
					IDataMember member = entity.GetMember(mName);
					entityMembers.Add(member);
				}
			}
			else
			{
				entityMembers = null;
			}

			if (childsName != null && childsName.Length > 0)
			{
				// childsGroup is required whenever child names are given, one group per name in
				// the same order.
				if (childsGroup != null && childsGroup.Length == childsName.Length)
				{
					childsByIChild = new Dictionary<IChild, IChildSchema>();
					childsByName = new Dictionary<string, IChildSchema>();
					// childsMembersName is optional, but when present it is indexed in parallel
					// with childsName.
					if (childsMembersName != null && childsMembersName.Length != childsGroup.Length)
					{
						throw new ArgumentException("Если массив childsMembersName определён, то его размерность должна совпадать с размерностью массивов childsName и childsGroup.");
					}
					for (int i = 0; i < childsName.Length; i++)
					{
						IChild child = entity.GetChild(childsName[i]);
						if (child == null)
						{
							// An unresolved child is only logged, not rejected. It is kept in
							// childsByName under the requested name, never in childsByIChild. Its
							// schema gets that name where resolved children get the owner entity
							// name.
							log.InfoFormat("Child `{0}` сущности `{1}` не найден", childsName[i], entity.Name);
							string[] childMemberName = childsMembersName == null ? null : childsMembersName[i];
							ChildSchema childSchema = new ChildSchema(childsName[i], childsGroup[i], childMemberName);
							childsByName.Add(childsName[i], childSchema);
						}
						else
						{
							string[] childMemberName = childsMembersName == null ? null : childsMembersName[i];
							ChildSchema childSchema = new ChildSchema(child.Owner.Name, childsGroup[i], childMemberName);
							childsByIChild.Add(child, childSchema);
							// A repeated name in childsName makes one of these Add calls throw
							// ArgumentException.
							childsByName.Add(child.Name, childSchema);
						}

					}
				}
				else
				{
					throw new ArgumentException("Размеры массивов childsName и childsGroup должны совпадать.");
				}
			}
			else
			{
				// Without child names, a non-empty childsGroup is rejected rather than ignored.
				if (childsGroup != null && childsGroup.Length > 0)
				{
					throw new ArgumentException("Размеры массивов childsName и childsGroup должны совпадать.");
				}
				this.childsByIChild = null;
				this.childsByName = null;
			}

		}

		public IEntity Entity
		{
			get
			{
				return entity;
			}
		}
		public GroupAttributes EntityGroup
		{
			get
			{
				return entityGroup;
			}
		}
		public List<IDataMember> EntityMembers
		{
			get
			{
				return entityMembers;
			}
		}
		public string[] EntityMembersName
		{
			get
			{
				return entityMembersName;
			}
		}
		public Dictionary<IChild, IChildSchema> ChildsByIChild
		{
			get
			{
				return childsByIChild;
			}
		}

		public Dictionary<string, IChildSchema> ChildsByName
		{
			get
			{
				return childsByName;
			}
		}
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		IEntity entity;
		GroupAttributes entityGroup;
		List<IDataMember> entityMembers;
		string[] entityMembersName;
		Dictionary<IChild, IChildSchema> childsByIChild;
		Dictionary<string, IChildSchema> childsByName;
	}
}
