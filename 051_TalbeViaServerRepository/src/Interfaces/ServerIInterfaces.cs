/*
 * Declares the server-side view of the repository model. Every interface except IBuildable extends
 * a shared repository contract (attribute, child, entity, reference, module, repository or view
 * attribute) with server-typed members such as joins, keys and SQL expressions. The types point at
 * one another: an entity reaches its repository, attributes and children, and attributes and
 * children reach back to their owning entity. Only declarations appear here, so all behaviour
 * lives in the implementers.
 */
using System;
using System.Collections.Generic;

using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;

namespace TalbeVia.Server.Repository.Interfaces
{
    /// <summary>
    /// Declared without an access modifier, so it is internal and visible only inside this
    /// assembly.
    /// </summary>
    interface IBuildable
    {
        Boolean IsValid
        {
            get;
            set;
        }

        bool Repair();
    }

    public interface IServerAttribute : IAttribute
    {
        IServerEntity Owner { get; }
        IJoin Join { get; }
        String SQLFormatString { get; }
        String ExprForCreation { get; }
        String ExprForUpdate { get; }
        String ParentFieldName { get; }
        Boolean IsAutoIncrement { get; }
        DataTypes PhysicalType { get; }
        String CalculatedExpression { get; }
    }

    public interface IServerChild : IChild
    {
        IList<ServerSortEntry> Sorting { get; }
        IServerEntity Owner { get; }
        IServerEntity Entity { get; }
    }

    public interface IServerDetailAttribute : IServerAttribute, IDetailAttribute
    {
        IServerMany2ManyChild SourceChild { get; }
        IServerAttribute SourceAttribute { get; }
        Boolean IsSourceAttributeModelOrDataBasePK { get; }

    }

    /// <summary>
    /// The central server contract. Besides its own attributes and references, an entity exposes
    /// All-prefixed counterparts, joins, parent entities and default sorting. It also offers
    /// lookups by attribute, child or reference name, by column name and by table.
    /// </summary>
    public interface IServerEntity : IEntity
    {
        IJoin RootJoin { get; }
        IServerRepository Repository { get; }

        IServerAttribute SingleModelKey { get; }
        IServerAttribute SingleDatabaseKey { get; }

        /// <summary>
        /// Key sets are typed as IList, so they keep an order and allow indexing, unlike the
        /// ICollection members below.
        /// </summary>
        IList<IServerAttribute> ModelKeys { get; }
        IList<IServerAttribute> DatabaseKeys { get; }
        IList<IServerAttribute> Keys { get; }

        ICollection<IServerAttribute> AllServerAttributes { get; }
        ICollection<IServerReferenceAttribute> AllServerReferencies { get; }
        ICollection<IServerChild> AllServerChilds { get; }

        ICollection<IServerAttribute> ServerAttributes { get; }
        ICollection<IServerReferenceAttribute> ServerReferencies { get; }

        IServerAttribute GetAttribute(String name);
        IServerChild GetChild(String name);
        IServerReferenceAttribute GetReference(String name);
        IServerAttribute GetOnlyThisEntityAttribute(String name);


        /// <summary>
        /// Keyed by the shared IAttribute contract, so a caller holding a plain attribute can find
        /// the matching server view attribute, which carries its join.
        /// </summary>
        IDictionary<IAttribute, IServerViewAttribute> AllMixedAttributes { get; }

        ICollection<IJoin> Joins { get; }

        IList<IJoin> AllJoins { get; }

        IJoin GetJoin(String table);

        IList<IServerEntity> Parents { get; }

        IEnumerable<IServerEntity> OptionalParents { get; }
        IEnumerable<IServerEntity> AllOptionalParents { get; }

        ICollection<string> OptionalParentNames { get; }


        IList<ServerSortEntry> DefaultSorting { get; }

        IServerAttribute GetAttributeByColumnName(String columnName);

        Boolean LimitLists { get; }

    }

    /// <summary>
    /// A linked attribute is tied to a source reference and a source attribute.
    /// IServerReferenceAttribute.ReferencedModelPK returns this type, so the two contracts refer to
    /// each other.
    /// </summary>
    public interface IServerLinkedAttribute : IServerAttribute, ILinkedAttribute
    {
        IServerReferenceAttribute SourceReference { get; }
        IServerAttribute SourceAttribute { get; }
    }

    /// <summary>
    /// Adds the link entity and two references, ToRef and ParentRef. Its DetailAttributes point
    /// back to it through IServerDetailAttribute.SourceChild.
    /// </summary>
    public interface IServerMany2ManyChild : IServerChild, IMany2ManyChild
    {
        IServerEntity LinkEntity { get; }
        IServerReferenceAttribute ToRef { get; }
        IServerReferenceAttribute ParentRef { get; }
        IList<IServerDetailAttribute> DetailAttributes { get; }
    }

    public interface IServerOne2ManyChild : IServerChild, IOne2ManyChild
    {
        IServerReferenceAttribute OwnerReference { get; }
    }

    public interface IServerReferenceAttribute : IServerAttribute, IReferenceAttribute
    {
        Boolean ColumnIsModelKey { get; }

        IServerEntity ServerEntity { get; }
        IServerAttribute DatabaseAttribute { get; }
        IServerAttribute ReferencedField { get; }
        IServerLinkedAttribute ReferencedModelPK { get; }
    }

    public interface IServerRepository : IRepository
    {
        /// <summary>
        /// The new modifier hides any same-named member inherited from IRepository, so callers
        /// typed as IServerRepository get server-typed collections.
        /// </summary>
        new ICollection<IServerRepositoryModule> ServerModules { get; }
        new ICollection<IServerEntity> ServerEntities { get; }

        IServerEntity GetEntity(String name);
        IServerRepositoryModule GetServerModule(String name);
    }

    public interface IServerRepositoryModule : IRepositoryModule
    {
        ICollection<IServerEntity> ServerEntities { get; }
        IServerRepository Repository { get; }
    }

    public interface IServerViewAttribute : IViewAttribute
    {
        IJoin Join { get; }
    }



}
