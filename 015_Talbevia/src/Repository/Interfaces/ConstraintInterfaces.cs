namespace TalbeVia.Repository
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using TalbeVia.Repository.Interfaces;

    /// <summary>
    /// Ограничение на выборку объектов сущности.
    /// </summary>
    public interface IConstraint
    {
        /// <summary>
        /// Привязывает ограничение к сущности, разрешая имена атрибутов.
        /// </summary>
        void SetEntity(IEntity entity);

        /// <summary>
        /// Копия ограничения без данных, зависящих от контекста.
        /// </summary>
        IConstraint Clone();
    }

    /// <summary>
    /// Ограничение, которое при сохранении может записывать значения флагов по умолчанию.
    /// </summary>
    public interface IFormattableConstraint
    {
        bool WriteDefaults { get; }
    }

    /// <summary>
    /// Сравнение атрибута со значением.
    /// </summary>
    public interface IAttributeConstraint : IConstraint, IFormattableConstraint
    {
        ConstraintOperations Operation { get; }
        IAttribute Attribute { get; }
        string AttributeName { get; }
        object Value { get; set; }
        bool ConstantValue { get; }
        bool DatabaseValue { get; }
    }

    /// <summary>
    /// Сохранённый фильтр с параметрами.
    /// </summary>
    public interface IFilterConstraint : IConstraint
    {
        bool IsDatabaseID { get; }
        long ID { get; }
        IAttribute Attribute { get; }
        NameValueCollection Parameters { get; }
    }

    /// <summary>
    /// Группа подограничений, объединённых по AND или OR.
    /// </summary>
    public interface IGroupConstraint : IConstraint
    {
        ConstraintGroups GroupType { get; }
        IList<IConstraint> SubConstraints { get; }
    }

    /// <summary>
    /// Отрицание подограничения.
    /// </summary>
    public interface INotConstraint : IConstraint
    {
        IConstraint SubConstraint { get; }
    }

    /// <summary>
    /// Значение атрибута входит в выборку атрибута другой сущности.
    /// </summary>
    public interface IInQueryConstraint : IConstraint
    {
        IAttribute Attribute { get; }
        string AttributeName { get; }
        IEntity Entity { get; }
        string EntityName { get; }
        IAttribute EntityAttribute { get; }
        string EntityAttributeName { get; }
        string BoundOperTypeName { get; }
        IConstraint Constraint { get; }
    }

    /// <summary>
    /// Значение атрибута входит в результат метода сущности.
    /// </summary>
    public interface IInFunctionConstraint : IConstraint
    {
        IAttribute Attribute { get; }
        string AttributeName { get; }
        IMethod Function { get; }
        string MethodOwnerName { get; }
        string MethodName { get; }
        IDictionary<string, object> ParameterValues { get; }
    }

    /// <summary>
    /// Полнотекстовый поиск по содержимому файлов.
    /// </summary>
    public interface IFileContentConstraint : IConstraint
    {
        string Query { get; }
    }
}
