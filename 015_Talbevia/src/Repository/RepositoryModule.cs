/*
 * Named container of entities, keyed by name in a sorted list ordered by the repository's
 * entity-name comparer. AddEntity creates an entity, links it to this module and stores it.
 * RemoveEntity unlinks the entity and records it in DeletedEntities. Callers see the entities only
 * through a read-only view typed as IEntity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository
{
	public class RepositoryModule : IRepositoryModule
	{
		private RepositoryClass _repository;

		public RepositoryModule(string name)
		{
			_name = name;
		}

		public IRepository Repository
		{
			get { return _repository; }
			// The stored value becomes null if the given repository is not a RepositoryClass.
			internal set { _repository = value as RepositoryClass; }
		}

		public ICollection<IEntity> Entities
		{
			get { return entities.Values; }
		}

		public IEntity GetEntity(string name)
		{
			// Unlike FindEntity, this does no containment check before indexing.
			return entities[name];
		}

		public string Name
		{
			get { return _name; }
		}

		public Entity AddEntity(string name, bool isAbstract, string table, string tableAlias, string view, string parent,
			string caption, string category, string type, bool isLocable, bool isTableOwner, MemberUsage usage)
		{
			log.Debug("Метод AddEntity(), вход");

			Entity entity = new Entity(name, isAbstract, table, tableAlias, view, parent, caption, category, type, isLocable, isTableOwner, usage);
			entity.Module = this;
			// SortedList.Add throws ArgumentException for a name already present under the
			// comparer.
			entities.Source.Add(name, entity);
			
			log.Debug("Метод AddEntity(), выход");
			return entity;
		}

		public Entity AddEntity(string name, bool isAbstract, string table, string tableAlias, string view, string parent, string caption, string type, bool isLocable)
		{
			// Shorthand overload that uses category "None", no table ownership and usage 0.
			return AddEntity(name, isAbstract, table, tableAlias, view, parent, caption, "None", type, isLocable, false, 0);
		}

		public void RemoveEntity(string name)
		{
			if (!entities.ContainsKey(name))
			{
				return;
			}

			// Only concrete Entity instances are removed; any other entry is left in place without
			// notice.
			Entity entity = entities[name] as Entity;
			if (entity == null)
			{
				return;
			}

			entity.Module = null;
			entities.Source.Remove(name);
			// The removed entity is kept in DeletedEntities, which nothing in this class clears.
			DeletedEntities.Add(entity);
		}

		public Guid VersionID { get; set; }

		public IEntity FindEntity(string name)
		{
			if (!entities.ContainsKey(name))
			{
				return null;
			} return entities[name];
		}

		private readonly string _name;
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		internal readonly List<IEntity> DeletedEntities = new List<IEntity>();

		private readonly ReadOnlyDictionaryCast<string, IEntity, Entity> entities =
			new ReadOnlyDictionaryCast<string, IEntity, Entity>(new SortedList<string, Entity>(RepositoryClass.EntityNameComparer));
	}
}
