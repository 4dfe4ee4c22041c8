/*
 * Restricts an attribute of the current entity to the values of an attribute in another entity,
 * with an optional nested constraint applied to that other entity. It can be built from names,
 * resolved later by UpdateData, or from already resolved objects whose names are copied.
 * UpdateData looks up the attribute, the other entity and its attribute in turn and throws
 * RepositoryException at the first one it cannot find. Clone copies whichever form is present and
 * clones the nested constraint as well.
 */
using System.Reflection;
using log4net;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository
{
	public class InQueryConstraint : Constraint, IInQueryConstraint
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private string attributeName;
		private IAttribute _attribute;
		private string entityName;
		private IEntity _entity;
		private string entityAttributeName;
		private IAttribute _entityAttribute;
		private Constraint constraint;
		private string boundOperTypeName;

		/// <summary>
		/// Name-only form; the object fields stay null until UpdateData resolves them.
		/// </summary>
		internal InQueryConstraint(string field, string objectName, string objectField, string operTypeName)
		{
			log.Debug(@"Конструктор, вход");

			attributeName = field;
			entityName = objectName;
			entityAttributeName = objectField;
			boundOperTypeName = operTypeName;

			log.Debug(@"Конструктор, выход");
		}

		public InQueryConstraint(IAttribute attribute, IEntity entity, IAttribute entityAttribute)
			: this(attribute, entity, entityAttribute, null)
		{
		}

		/// <summary>
		/// Chains to the name constructor so the name fields are filled from the objects, then
		/// stores the objects themselves.
		/// </summary>
		public InQueryConstraint(IAttribute attribute, IEntity entity, IAttribute entityAttribute, string boundOperTypeName)
			: this(attribute.Name, entity.Name, entityAttribute.Name, boundOperTypeName)
		{
			log.Debug(@"Конструктор, вход");

			_attribute = attribute;
			_entity = entity;
			_entityAttribute = entityAttribute;

			log.Debug(@"Конструктор, выход");
		}

		public string AttributeName { get { return attributeName; } }
		public string EntityName { get { return entityName; } }
		public string EntityAttributeName { get { return entityAttributeName; } }
		public string BoundOperTypeName { get { return boundOperTypeName; } }

		public IConstraint Constraint
		{
			get { return constraint; }
			// A null value is ignored, so an existing nested constraint cannot be cleared through
			// this setter.
			set { if (value != null) constraint = value as Constraint; }
		}

		public IAttribute Attribute { get { return _attribute; } }

		public IEntity Entity { get { return _entity; } }

		public IAttribute EntityAttribute { get { return _entityAttribute; } }

		internal override void UpdateData(IEntity entity, IRepository Repository)
		{
			log.Debug(@"Метод UpdateData, вход");

			// The attribute is looked up on the entity passed in, while the other two names are
			// resolved through the repository.
			_attribute = entity.GetAttribute(attributeName);

			if (_attribute == null)
			{
				throw new RepositoryException("Не удалось найти атрибут '" + attributeName + "' сущности '" + entity.Name + "' для ограничения!", log);
			}

			_entity = Repository.GetEntity(entityName);

			if (_entity == null)
			{
				throw new RepositoryException("Не удалось найти сущность '" + entityName, log);
			}

			_entityAttribute = _entity.GetAttribute(entityAttributeName);

			if (_entityAttribute == null)
			{
				throw new RepositoryException("Не удалось найти атрибут '" + entityAttributeName + "' сущности '" + entityName + "' для ограничения!", log);
			}

			// The nested constraint is resolved against the other entity, since it filters that
			// entity's rows.
			if (constraint != null)
				constraint.UpdateData(_entity, Repository);

			log.Debug(@"Метод UpdateData, выход");
		}

		public override IConstraint Clone()
		{
			// Uses the object form when the attribute is already resolved, so the copy needs no
			// further UpdateData; otherwise it copies the names.
			InQueryConstraint res = Attribute != null
										? new InQueryConstraint(Attribute, Entity, EntityAttribute, boundOperTypeName)
										: new InQueryConstraint(attributeName, entityName, entityAttributeName, boundOperTypeName);

			// The nested constraint is cloned rather than shared between the copies.
			if (this.Constraint != null)
				res.Constraint = this.Constraint.Clone();

			return res;
		}
	}
}
