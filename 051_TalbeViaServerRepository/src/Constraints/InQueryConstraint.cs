using System;
using System.Reflection;

using log4net;

using TalbeVia.Repository;

namespace TalbeVia.Server.Repository.Constraints
{
    /// <summary>
    /// InQueryConstraint. Ограничение по подзапросу. Если указан оператор сравнения соответствующий группе =, то
    /// значения данного атрибута и атрибута, указанного в подзапросе должны быть равны.
    /// Если указан оператор сравнения соответствующий группе IN, то значение данного атрибута должно
    /// входить в список значений атрибута, указанного в подзапросе.
    /// </summary>
    public class InQueryConstraint : Constraint, IInQueryConstraint
    {
        /// <summary>
        /// Имя атрибута
        /// </summary>
        public string AttributeName
        {
            get { return attributeName; }
        }

        /// <summary>
        /// Атрибут
        /// </summary>
        public IAttribute Attribute
        {
            get { return _attribute; }
        }

        /// <summary>
        /// Имя объекта в подзапросе
        /// </summary>
        public string EntityName
        {
            get { return entityName; }
        }

        /// <summary>
        /// Сущность для подзапроса
        /// </summary>
        public IEntity Entity
        {
            get { return _entity; }
        }

        /// <summary>
        /// Имя атрибута объекта в подзапросе
        /// </summary>
        public string EntityAttributeName
        {
            get { return entityAttributeName; }
        }

        /// <summary>
        /// Атрибут сущности в подзапросе
        /// </summary>
        public IAttribute EntityAttribute
        {
            get { return _entityAttribute; }
        }

        /// <summary>
        /// Выражение, определяющее дополнительные условия в подзапросе
        /// </summary>
        public IConstraint Constraint
        {
            get { return constraint; }
            // A null value leaves the current sub-constraint in place; a value that is not a
            // Constraint is stored as null.
            set { if (value != null) { constraint = value as Constraint; } }
        }

        /// <summary>
        /// Логическая операция, связанная с подзапросом
        /// </summary>
        public string BoundOperTypeName
        {
            get { return boundOperTypeName; }
        }

        private string attributeName;
        private IAttribute _attribute;
        private string entityName;
        private IEntity _entity;
        private string entityAttributeName;
        private IAttribute _entityAttribute;
        private Constraint constraint;
        private string boundOperTypeName;

        /// <summary>
        /// Конструктор. Для внутреннего использования (из репозитория)
        /// </summary>
        /// <param name="field">Имя атрибута сущности</param>
        /// <param name="objectName">Имя объекта в подзапросе</param>
        /// <param name="objectField">Имя атрибута объекта в подзапросе</param>
        /// <param name="operTypeName">Логическая операция, связанная с подзапросом</param>
        internal InQueryConstraint(string field, string objectName, string objectField, string operTypeName)
        {
            // Only names are stored here, and Attribute, Entity and EntityAttribute stay null
            // until UpdateData resolves them.
            log.Debug("Конструктор, вход");
            this.attributeName = field;
            this.entityName = objectName;
            this.entityAttributeName = objectField;
            this.boundOperTypeName = operTypeName;
            log.Debug("Конструктор, выход");
        }

        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="attribute">Атрибут, an instance of Attribute class</param>
        /// <param name="entity">Сущность для подзапроса, an instance of class that implements the IEntity interface </param>
        /// <param name="entityAttribute">Атрибут сущности в подзапросе</param>
        public InQueryConstraint(IAttribute attribute, IEntity entity, IAttribute entityAttribute)
            :this(attribute, entity, entityAttribute, null)
        {}

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="attribute">Атрибут, an instance of Attribute class</param>
        /// <param name="entity">Сущность для подзапроса, an instance of class that implements the IEntity interface </param>
        /// <param name="entityAttribute">Атрибут сущности в подзапросе</param>
        /// <param name="boundOperTypeName">Логическая операция, связанная с подзапросом</param>
        public InQueryConstraint(IAttribute attribute, IEntity entity, IAttribute entityAttribute, string boundOperTypeName)
            :this(attribute.Name, entity.Name, entityAttribute.Name, boundOperTypeName)
        {

            // The chained constructor has already read Name from attribute, entity and
            // entityAttribute, so none of them may be null. The objects are kept here so they are
            // available before UpdateData runs.
            log.Debug("Конструктор, вход");
            this._attribute = attribute;
            this._entity = entity;
            this._entityAttribute = entityAttribute;
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Обновляет данные ссылающиеся на сущность
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="Repository"></param>
        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");
            // The attribute is looked up on the outer entity, while the subquery side is resolved
            // below through the repository by entityName.
            _attribute = entity.GetAttribute(attributeName);

            if (_attribute == null) throw new RepositoryException(
                "Не удалось найти атрибут '" + attributeName + "' сущности '" + entity.Name +
                "' для ограничения!", log);

            // The subquery entity must be found before its attribute can be looked up, so this
            // order is required.
            _entity = Repository.GetEntity(entityName);
            if (_entity == null) throw new RepositoryException("Не удалось найти сущность '" + entityName, log);

            _entityAttribute = _entity.GetAttribute(entityAttributeName);

            if (_entityAttribute == null) throw new RepositoryException(
                "Не удалось найти атрибут '" + entityAttributeName + "' сущности '" + entityName +
                "' для ограничения!", log);

            // The nested constraint is resolved against the subquery entity, not the outer one,
            // because it sets conditions inside the subquery.
            if(constraint != null)
            {
                constraint.UpdateData(_entity, Repository);
            }
            log.Debug("Метод UpdateData, выход");
        }

        /// <summary>
        /// Дублирует ограничение не включая в него данные зависящие от контекста
        /// </summary>
        /// <returns>Дубликат ограничения</returns>
        /// <remarks>Метод дублировает ограничение выполняя полное копирование всех его данных, без копирования данных
        /// зависящих от контекста выполнения. Эти данные должны инициализироваться заново.</remarks>
        public override IConstraint Clone()
        {
            InQueryConstraint constraint;
            // The object constructor also reads Name from Entity and EntityAttribute, so this
            // branch needs all three resolved. UpdateData sets them in that order.
            if (Attribute != null)
            {
                constraint = new InQueryConstraint(Attribute, Entity, EntityAttribute, boundOperTypeName);
            }
            else
            {
                // A copy built from names must pass through UpdateData before Attribute, Entity or
                // EntityAttribute become available.
                constraint = new InQueryConstraint(AttributeName, EntityName, EntityAttributeName, boundOperTypeName);
            }

            // The sub-constraint is cloned as well, so the copy can be resolved without touching
            // the original's.
            if (Constraint != null)
            {
                constraint.Constraint = Constraint.Clone();
            }

            return constraint;
        }
    }
}
