namespace TalbeVia.Repository
{
    using System.Collections.Generic;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.Repository.Interfaces;

    /// <summary>
    /// Член сущности: атрибут, ссылка, дочерний список или метод.
    /// </summary>
    public interface IMember
    {
        string Name { get; }
        string Caption { get; }
        IEntity Owner { get; }
    }

    /// <summary>
    /// Член сущности, хранящий данные и входящий в группы атрибутов.
    /// </summary>
    public interface IDataMember : IMember
    {
        /// <summary>
        /// Группа члена и все её надгруппы.
        /// </summary>
        ICollection<string> Groups { get; }
        bool IsMemberOfGroup(string group);
        bool ShowInGUI { get; }
    }

    /// <summary>
    /// Член сущности, читаемый из одной колонки.
    /// </summary>
    public interface ISimpleDataMember : IDataMember
    {
        string Column { get; }
        DataTypes Type { get; }
        bool Calculated { get; }
        int VisibleIndex { get; }
        int DefaultWidth { get; }
    }

    /// <summary>
    /// Поле сущности.
    /// </summary>
    public interface IAttribute : ISimpleDataMember
    {
        int Length { get; }
        int AutoSearchIndex { get; }
        new int VisibleIndex { get; }
        IDictionary<int, EnumValue> EnumValues { get; }
        bool ModelPrimaryKey { get; }
        bool DatabasePrimaryKey { get; }
        string FormatString { get; }
        AttributeRole RoleForAttribute { get; }
        int KeyNumber { get; }
        void FindVisibleIndexes(string name);
        bool TryParseEnumValue(string text, out int key);
    }

    /// <summary>
    /// Ссылка на другую сущность.
    /// </summary>
    public interface IReferenceAttribute : IAttribute
    {
        IEntity Entity { get; }
        IEntity ResolvedEntity { get; }
        IList<ILinkedAttribute> LinkedAttributes { get; }
        ILinkedAttribute ReferencedModelPK { get; }
        bool Required { get; }
    }

    /// <summary>
    /// Атрибут, читаемый через ссылку из атрибута связанной сущности.
    /// </summary>
    public interface ILinkedAttribute : IAttribute
    {
        IReferenceAttribute SourceReference { get; }
        IAttribute SourceAttribute { get; }
    }

    /// <summary>
    /// Атрибут списка многие-ко-многим, взятый из атрибута связующей сущности.
    /// </summary>
    public interface IDetailAttribute : IAttribute
    {
        IMany2ManyChild SourceChild { get; }
        IAttribute SourceAttribute { get; }
        bool IsLinkKey { get; }
    }

    /// <summary>
    /// Вычисляемый атрибут представления.
    /// </summary>
    public interface IViewAttribute : ISimpleDataMember
    {
        ICollection<ISimpleDataMember> DependOnAttributes { get; }
    }

    /// <summary>
    /// Атрибут представления, значение которого переводится по значению поля-переключателя.
    /// </summary>
    public interface IViewSwitchAttribute : IViewAttribute
    {
        object Translate(object sourceValue, bool allowNull);
    }

    /// <summary>
    /// Дочерний список сущности.
    /// </summary>
    public interface IChild : IDataMember
    {
        IEntity Entity { get; }
        bool Aggregation { get; }
        bool IsModifying { get; }
        PreloadMode Preload { get; }
        GroupAttributes DefaultLoadMode { get; }
        IConstraint Constraint { get; }
        IList<SortEntry> Sorting { get; }
        IOperationRight ViewOperationRight { get; }
    }

    /// <summary>
    /// Список один-ко-многим: элементы ссылаются на владельца через OwnerReference.
    /// </summary>
    public interface IOne2ManyChild : IChild
    {
        IReferenceAttribute OwnerReference { get; }
    }

    /// <summary>
    /// Список многие-ко-многим через связующую сущность LinkEntity.
    /// </summary>
    public interface IMany2ManyChild : IChild
    {
        IEntity LinkEntity { get; }
        IReferenceAttribute ParentRef { get; }
        IReferenceAttribute ToRef { get; }
        IList<IDetailAttribute> DetailAttributes { get; }
        bool Editable { get; }
    }

    /// <summary>
    /// Право на операцию над сущностью.
    /// </summary>
    public interface IOperationRight
    {
        string Name { get; }

        /// <summary>
        /// ID of the operation type the right stands for.
        /// </summary>
        long OperationID { get; }
    }

    /// <summary>
    /// Тип возвращаемого значения или параметра метода.
    /// </summary>
    public interface IExtendedDataType
    {
        DataTypes DataType { get; }
        bool IsList { get; }
        bool IsVoid { get; }
    }

    /// <summary>
    /// Метка конвертера членов репозитория (для редакторов свойств).
    /// </summary>
    public interface IMemberConverter
    {
    }
}
