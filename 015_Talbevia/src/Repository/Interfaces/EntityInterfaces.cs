/*
 * Declares read-only contracts for repository metadata. An entity exposes its keys, attributes,
 * references, child lists, methods and parents, and is reached through an IRepository. The
 * repository also holds modules, attribute groups and operation rights, and IRepositoryManager
 * hands out the current repository. Groups are named by strings: IGroup lists sub- and supergroup
 * names, and IGroupCollection resolves a name to an IGroup. Only getters and lookups are declared,
 * so callers can read this metadata but cannot change it through these interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.CommonConstants.System;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Сущность репозитория: ключи, атрибуты, ссылки, дочерние списки, методы и родители.
    /// </summary>
    public interface IEntity
    {
        string Name { get; }
        string Caption { get; }
        string Type { get; }
        ObjectCategory Category { get; }
        MemberUsage Usage { get; }
        bool Abstract { get; }
        bool CanUseDBID { get; }
        bool IsLockable { get; }
        IRepository Repository { get; }

        /// <summary>
        /// ParentNames holds the parent entities as strings, while Parents holds them as IEntity
        /// objects.
        /// </summary>
        ICollection<string> ParentNames { get; }
        IList<IEntity> Parents { get; }
        ICollection<IEntity> DirectChildEntities { get; }

        /// <summary>
        /// Keys come in two kinds, model and database, each offered both as one attribute and as a
        /// list, and there is also a separate Keys list.
        /// </summary>
        IAttribute SingleModelKey { get; }
        IList<IAttribute> ModelKeys { get; }
        IList<IAttribute> Keys { get; }
        IAttribute SingleDatabaseKey { get; }
        IList<IAttribute> DatabaseKeys { get; }

        /// <summary>
        /// Most member kinds come as this entity's own collection and as an All- collection.
        /// MixedAttributes pairs a plain attribute, used as the dictionary key, with a view
        /// attribute.
        /// </summary>
        ICollection<IAttribute> Attributes { get; }
        ICollection<IAttribute> AllAttributes { get; }
        ICollection<IAttribute> AllChangedAttributes { get; }
        ICollection<IAttribute> AutoSearchAttributes { get; }
        ICollection<IViewAttribute> ViewAttributes { get; }
        ICollection<IViewAttribute> CalculatedAttributes { get; }
        IDictionary<IAttribute, IViewAttribute> MixedAttributes { get; }
        IDictionary<IAttribute, IViewAttribute> AllMixedAttributes { get; }
        ICollection<IReferenceAttribute> Referencies { get; }
        ICollection<IReferenceAttribute> AllReferencies { get; }
        ICollection<IChild> Childs { get; }
        IEnumerable<IChild> AllChilds { get; }
        ICollection<IDataMember> AllMembers { get; }
        /// <summary>
        /// AllAggregation is an untyped ICollection, as is the result of IRepository.GetAgr, so the
        /// caller must cast its elements.
        /// </summary>
        ICollection AllAggregation { get; }
        IDictionary<string, IMethod> Methods { get; }
        IList<IOverlay> Overlays { get; }

        /// <summary>
        /// Constraint and RightConstraint are IConstraint trees built from the constraint
        /// interfaces, such as group, not and attribute constraints.
        /// </summary>
        IConstraint Constraint { get; }
        IConstraint RightConstraint { get; }
        IList<SortEntry> DefaultSorting { get; }

        IOperationRight GetCreateRight();
        /// <summary>
        /// Each lookup takes a name and returns a single member interface. GetAttributeByColumnName
        /// searches by storage column instead of member name.
        /// </summary>
        IAttribute GetAttribute(string name);
        IAttribute GetOnlyThisEntityAttribute(string name);
        IAttribute GetAttributeByColumnName(string columnName);
        IAttribute GetAttributeView(string name);
        IViewAttribute GetViewAttribute(string attributeName);
        IReferenceAttribute GetReference(string name);
        IChild GetChild(string name);
        IDataMember GetMember(string memberName);
        IMethod GetMethod(string methodName);
        IOverlay GetOverlay(string name);
        /// <summary>
        /// Returns the members of one group; IDataMember.IsMemberOfGroup tests membership for a
        /// single member.
        /// </summary>
        ICollection<IDataMember> GetAllGroupMembers(string group);
        bool IsSuccessorOf(IEntity entity);
    }

    /// <summary>
    /// Источник текущего репозитория.
    /// </summary>
    public interface IRepositoryManager
    {
        IRepository CurrentRepository { get; }
    }
}

namespace TalbeVia.Repository.Interfaces
{
    /// <summary>
    /// Репозиторий: модули, сущности, группы и права.
    /// </summary>
    public interface IRepository
    {
        ICollection<IRepositoryModule> Modules { get; }
        ICollection<IEntity> Entities { get; }
        IGroupCollection Groups { get; }
        /// <summary>
        /// Rights is keyed by string, and GetRight also takes a name string.
        /// </summary>
        IDictionary<string, IOperationRight> Rights { get; }
        Guid GroupsVersionID { get; }
        GenerationRepositoryEnum GenerationRepository { get; }

        IEntity GetEntity(string name);
        IEntity FindEntityByType(string typeName);
        IRepositoryModule GetModule(string name);
        IOperationRight GetRight(string name);
        IList<IEntity> GetChilds(IEntity entity);
        ICollection GetAgr(string name);
        bool ContainsEntity(IEntity entity);
    }

    /// <summary>
    /// Модуль репозитория - файл описания сущностей.
    /// </summary>
    public interface IRepositoryModule
    {
        string Name { get; }
        Guid VersionID { get; }
        IRepository Repository { get; }
        ICollection<IEntity> Entities { get; }
        IEntity GetEntity(string name);
        IEntity FindEntity(string name);
    }

    /// <summary>
    /// Метод сущности.
    /// </summary>
    public interface IMethod : IMember
    {
        IExtendedDataType ReturnType { get; }
        MemberUsage Usage { get; }
        /// <summary>
        /// Parameters keeps the parameters in order, and GetParameter takes a parameter's name.
        /// </summary>
        IList<IParameter> Parameters { get; }
        IParameter GetParameter(string name);
    }

    /// <summary>
    /// Параметр метода сущности.
    /// </summary>
    public interface IParameter
    {
        string Name { get; }
        /// <summary>
        /// Direction uses System.Data.ParameterDirection, which has the values Input, Output,
        /// InputOutput and ReturnValue.
        /// </summary>
        System.Data.ParameterDirection Direction { get; }
        IExtendedDataType DataType { get; }
        bool Required { get; }
    }

    /// <summary>
    /// Наложение на атрибут: подпись, порядок и роли, переопределённые для представления.
    /// </summary>
    public interface IOverlay
    {
        string Name { get; }
        string Caption { get; }
        int VisibleIndex { get; }
        string CreateRole { get; }
        string UpdateRole { get; }
    }
}

namespace TalbeVia.Common.Interfaces.Repository.Interfaces
{
    /// <summary>
    /// Группа атрибутов и её место в иерархии групп.
    /// </summary>
    public interface IGroup
    {
        string Name { get; }
        /// <summary>
        /// SubGroups and AllSuperGroups hold group names rather than IGroup objects, so each name
        /// has to be resolved through the IGroupCollection indexer.
        /// </summary>
        IList<string> SubGroups { get; }
        IList<string> AllSuperGroups { get; }
        bool ContainSupergroup(string supergroupName);
    }

    /// <summary>
    /// Группы атрибутов репозитория.
    /// </summary>
    public interface IGroupCollection : IEnumerable<IGroup>
    {
        IGroup this[string name] { get; }
        /// <summary>
        /// TypeDefaultGroup maps one string to another. GetDefaultMemberType takes a type name and
        /// returns a string.
        /// </summary>
        IDictionary<string, string> TypeDefaultGroup { get; }
        bool Contains(string name);
        string GetDefaultMemberType(string typeName);
    }
}
