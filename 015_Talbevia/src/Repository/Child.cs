/*
 * Links an owner entity to a child entity, which is known only by name until UpdateData runs.
 * UpdateData resolves the child entity, the queued sort fields, the view right and the constraint
 * against the repository, and throws RepositoryException when any named item is missing. Until
 * then, Entity and ViewOperationRight are null and Sorting is empty. AddSorting only queues
 * attribute names, which UpdateData turns into SortEntry objects on each call.
 */
namespace TalbeVia.Repository
{
	using System.Collections;
	using TalbeVia.CommonTypes.ServerTypes;
	using TalbeVia.Repository.Interfaces;
	using System.Reflection;
	using System.Collections.Generic;
	using log4net;
	
	public abstract class Child : DataMember, IChild
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		private IEntity childEntity;
		private string childEntityName;
		private IOperationRight viewOperationRight;
		private string viewOperationName;

		private Constraint constraint;
		private bool aggregation;
		
		/// <summary>
		/// Resolved entries, rebuilt from sortingSource by every UpdateData; Sorting exposes them
		/// read-only.
		/// </summary>
		private List<SortEntry> sorting = new List<SortEntry>();
		
		/// <summary>
		/// Raw sort names as loaded. They are kept so UpdateData can be run again against a
		/// reloaded repository.
		/// </summary>
		private List<SortEntrySource> sortingSource = new List<SortEntrySource>();

		public bool IsModifying { get; private set; }

		public PreloadMode Preload { get; private set; }

		public GroupAttributes DefaultLoadMode { get; private set; }

		protected Child(Entity owner, string name, string group, string entity, string viewOperation, bool aggregation, bool isModifying, PreloadMode preload, GroupAttributes defaultMode)
			: base(owner, name, group)
		{
			log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");

			this.childEntityName = entity;
			this.viewOperationName = viewOperation;
			this.aggregation = aggregation;
			this.IsModifying = isModifying;
			this.Preload = preload;
			this.DefaultLoadMode = defaultMode;

			log.Debug("Конструктор, выход");

		}

		public override string Caption
		{
			get
			{
				// Gives an empty string until UpdateData has resolved the child entity.
				return this.Entity != null ? InternalStringUtils.GetValue(base.Caption, this.Entity.Caption) : "";
			}
		}

		public virtual bool Aggregation
		{
			get
			{
				return this.aggregation;
			}
		}

		public IEntity Entity
		{
			get
			{
				return this.childEntity;
			}
		}

		public IOperationRight ViewOperationRight
		{
			get
			{
				return this.viewOperationRight;
			}
		}

		public IConstraint Constraint
		{
			get
			{
				return constraint;
			}
			set
			{
				// The setter uses "as", so any IConstraint that is not a Constraint is stored as
				// null.
				constraint = value as Constraint;
			}
		}

		public IList<SortEntry> Sorting
		{
			get
			{
				return this.sorting.AsReadOnly();
			}
		}

		/// <summary>
		/// The attribute name is not checked here; UpdateData checks it against the child entity.
		/// </summary>
		internal void AddSorting(string attribute, SortModes sortMode)
		{
			log.Debug("Метод AddSorting, вход");

			SortEntrySource src = new SortEntrySource();
			src.SortMode = sortMode;
			src.attribute = attribute;
			this.sortingSource.Add(src);

			log.Debug("Метод AddSorting, выход");
		}

		private class SortEntrySource
		{
			public SortModes SortMode;
			public string attribute;
		}

		internal override void UpdateData(IRepository repository, bool forServer)
		{
			log.Debug("Метод UpdateData, вход");

			// The child entity must be resolved first, because the sort fields and the constraint
			// are looked up against it.
			base.UpdateData(repository, forServer);
			childEntity = repository.GetEntity(this.childEntityName);

			if(this.childEntity == null)
			{
				throw new RepositoryException("Не удалось найти сущность '" + childEntityName + "' для дочернего отношения '" + this.Name +
					"' сущности '" + this.Owner.Name + "'", log);
			}

			// Clearing the list first keeps repeated updates from duplicating entries.
			this.sorting.Clear();
			foreach(SortEntrySource src in this.sortingSource)
			{
				IAttribute attribute = this.childEntity.GetAttribute(src.attribute);
				if(attribute == null)
					throw new RepositoryException("Не удалось найти поле сортировки '" + src.attribute + "' для дочернего отношения '" + this.Name +
						"' сущности '" + this.Owner.Name + "'", log);
				this.sorting.Add(new SortEntry(attribute, src.SortMode));
			}

			// An empty right name means no right is needed, and ViewOperationRight stays null.
			if(!string.IsNullOrEmpty(viewOperationName) && !repository.Rights.ContainsKey(this.viewOperationName))
			{
				throw new RepositoryException("Не удалось найти право '" + this.viewOperationName + "' на просмотр дочернего отношения '" + this.Name +
					"' сущности '" + this.Owner.Name + "'", log);
			}

			this.viewOperationRight = string.IsNullOrEmpty(viewOperationName) ? null : (IOperationRight)repository.Rights[this.viewOperationName];

			if(this.constraint != null)
			{
				this.constraint.UpdateData(childEntity, repository);
			}

			log.Debug("Метод UpdateData, выход");
		}

		/// <summary>
		/// Gives the caption as loaded, without the fallback to the child entity's caption that the
		/// public Caption applies.
		/// </summary>
		internal string InternalCaption
		{
			get
			{
				return base.Caption;
			}
			set
			{
				base.SetCaption(value);
			}
		}
	}
}
