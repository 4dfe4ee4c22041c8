/*
 * Models one delete operation on a primary entity. It holds the entities that share that entity's
 * root table, a filter built by AND-ing constraints, and a set of attribute entries with values.
 * Queries link through ParentQuery chains and the ParentSeqQueries list, and the lookup methods
 * search this query first, then its parent chain, then the chain started by each sequence query.
 * CheckForID and CheckForDeleteQueryForID add a DatabaseID attribute and key-equality constraints
 * carrying the %ParentID% placeholder, both to this query and to each query in the chains started
 * by ParentSeqQueries. CheckForDep orders attribute names in OrderAttributes so that each
 * referenced attribute comes before the one depending on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer.Interfaces;
using TalbeVia.DataLayer.Interfaces.Extensions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
    public class DeleteQuery : IDeleteQuery
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Placeholder token written both as the value of the added ID attribute and as the
        /// right-hand value of every key constraint built in AddIDAttributeForDeleteQuery.
        /// </summary>
        private const string ParentIDMacro = "%ParentID%";

        readonly IList<string> _orderAttributes = new List<string>();
        readonly IList<IModifyingQuery2> _parentSeqQueries = new List<IModifyingQuery2>();
        /// <summary>
        /// The primary entity is always the first element; AddEntity appends only entities on the
        /// same root table.
        /// </summary>
        readonly IList<IServerEntity> _entities = new List<IServerEntity>();
        readonly IAttributeCollection _attributes = new AttributeCollection();
        readonly IRequestContext _requestContext;
        readonly IQueryHints _hints = new QueryHints();
        readonly IServerEntity _entity;

        public DeleteQuery(IServerEntity entity, IConstraint constraint, IRequestContext requestContext)
        {
            // A null entity is rejected because Entity.RootJoin and Entity.ModelKeys are
            // dereferenced later without checks; a null constraint is allowed and means no filter
            // yet.
            if (entity == null) throw new LoggedException("Попытка создать DeleteQuery с пустой entity!", log);
            _entity = entity;
            _entities.Add(entity);
            Constraint = constraint;
            _requestContext = requestContext;
        }

        public DeleteQuery(IServerEntity entity, IConstraint constraint) : this(entity, constraint, new RequestContext())
        {
        }

        public DeleteQuery(IServerEntity entity) : this(entity, (IConstraint)null)
        {
        }

        public IQueryHints Hints { get { return _hints; } }
        public IRequestContext RequestContext { get { return _requestContext; } }

        public int SerialNumber { get; set; }

        public bool NonParameterized { get; set; }

        public IList<string> OrderAttributes { get { return _orderAttributes; } }

        public IDeleteQuery ParentQuery { get; set; }

        IModifyingQuery2 IModifyingQuery2.ParentQuery
        {
            get { return ParentQuery; }
            // Setting through the interface routes the value through Cast<IDeleteQuery> before
            // storing it in the public property.
            set { ParentQuery = value.Cast<IDeleteQuery>(); }
        }

        public IList<IModifyingQuery2> ParentSeqQueries { get { return _parentSeqQueries; } }

        public IServerEntity Entity { get { return _entity; } }

        /// <summary>
        /// A delete query has no child part, so this is always null.
        /// </summary>
        public IServerChild Child { get { return null; } }
    
        public IList<IServerEntity> Entities { get { return _entities; } }

        public IAttributeCollection Attributes { get { return _attributes; } }

        public IConstraint Constraint { get; set; }

        public bool AddEntity(IServerEntity entity)
        {
            log.Debug("Метод AddEntity(), вход");

            log.Debug("Метод AddEntity(), выход");
            // An entity is accepted only if its root table equals the primary entity's root table
            // and it is not already listed; otherwise nothing changes and false is returned.
            if (entity != null && entity.CastDown<IServerEntity, IEntity>().RootJoin.Table == Entity.RootJoin.Table 
                && !Entities.Contains(entity))
            {
                Entities.Add(entity);
                return true;
            }
            return false;
        }

        public bool AddParentQuery(IDeleteQuery parentQuery)
        {
            log.Debug("Метод AddParentQuery(), вход");

            // Null and already-listed queries are ignored, so each sequence query appears at most
            // once.
            if (parentQuery != null && !ParentSeqQueries.Contains(parentQuery))
            {
                ParentSeqQueries.Add(parentQuery);
                log.Debug("Метод AddParentQuery(), выход");
                return true;
            }
            log.Debug("Метод AddParentQuery(), выход");
            return false;
        }

        public void AddConstraint(IConstraint additionalConstraint)
        {
            log.Debug("Метод AddConstraint(), вход");
            // The first constraint is stored as is; each later one wraps the current filter, so
            // adding a, b, c yields And(And(a, b), c).
            if (Constraint == null)
            {
                Constraint = additionalConstraint;
            }
            else
            {
                var andConstraint = new GroupConstraint(ConstraintGroups.And);
                andConstraint.AddSubConstraint(Constraint);
                andConstraint.AddSubConstraint(additionalConstraint);
                Constraint = andConstraint;
            }
            log.Debug("Метод AddConstraint(), выход");
        }

        public void AddTrustedAttribute(IServerAttribute attribute, SortModes sortMode, bool    includeInResult, object value, ValueSource source)
        {
            log.Debug("Метод AddAttribute(), вход");
            // The first entry for a name wins; later calls with the same attribute name are
            // silently ignored.
            if (!Attributes.Contains(attribute.Name))
            {
                Attributes.Add(new AttributeEntry<IServerAttribute>(attribute, sortMode, includeInResult, value, source));
            }
            log.Debug("Метод AddAttribute(), выход");
        }


        public void RemoveAttribute(IServerAttribute attributeToRemove)
        {
            log.Debug("Метод RemoveAttribute(), вход");

            Attributes.Remove(attributeToRemove.Name);

            log.Debug("Метод RemoveAttribute(), выход");
        }


        /// <summary>
        /// Searches this query's entities, then each query up the ParentQuery chain, then each
        /// chain started from a ParentSeqQueries entry; the chains must be acyclic or the recursion
        /// never ends.
        /// </summary>
        public bool IsEntityInQuery(IServerEntity entity)
        {
            if (Entities.Contains(entity))
                return true;

            for (var q = ParentQuery; q != null; q = q.ParentQuery)
                if (q.IsEntityInQuery(entity))
                    return true;

            foreach (IDeleteQuery pq in ParentSeqQueries)
                for (var q = pq; q != null; q = q.ParentQuery)
                    if (q.IsEntityInQuery(entity))
                        return true;

            return false;
        }

        public bool IsTableInQuery(string table)
        {
            foreach (var entity in Entities)
                if (entity.RootJoin.Table.Equals(table))
                    return true;

            for (var q = ParentQuery; q != null; q = q.ParentQuery)
                if (q.IsTableInQuery(table))
                    return true;

            foreach (IDeleteQuery pq in ParentSeqQueries)
                for (var q = pq; q != null; q = q.ParentQuery)
                    if (q.IsTableInQuery(table))
                        return true;

            return false;
        }

        /// <summary>
        /// Returns the first query found, in the same search order as IsEntityInQuery, that owns an
        /// entity whose root table matches; null when no query in the tree does.
        /// </summary>
        public IDeleteQuery GetQueryForTable(string table)
        {
            foreach (var entity in Entities)
                if (entity.RootJoin.Table.Equals(table))
                    return this;

            for (var q = ParentQuery; q != null; q = q.ParentQuery)
            {
                var tempQuery = q.GetQueryForTable(table);
                if (tempQuery != null)
                    return tempQuery;
            }

            foreach (IDeleteQuery pq in ParentSeqQueries)
                for (var q = pq; q != null; q = q.ParentQuery)
                {
                    var tempQuery = q.GetQueryForTable(table);
                    if (tempQuery != null)
                        return tempQuery;
                }

            return null;
        }

        /// <summary>
        /// Replaces stored values with request values. Example: stored {Name=a, Code=b}, request
        /// {Code=c}: Name=a is kept, Code=b is dropped, then Code is re-added with c if an entity
        /// has a Code attribute.
        /// </summary>
        public void CheckAttributeForDeleteQuery(IDictionary reqAttributes)
        {
            log.Debug("Метод CheckAttributesForUpdateQuery(), вход");
            var toDelete = new AttributeCollection();

            foreach (var aNxNewValue in Attributes)
            {
                var aNxVal = aNxNewValue;
                var newValue = aNxNewValue.Value;
                var attr = aNxVal.Attribute;

                // A linked attribute that points at a model primary key is swapped for its source
                // reference, keeping the same value, so the key is filtered under the reference's
                // name.
                if (attr is IServerLinkedAttribute && ((IServerLinkedAttribute)attr).SourceAttribute.ModelPrimaryKey)
                {
                    aNxVal = new AttributeEntry<IServerAttribute>(((IServerLinkedAttribute)attr).SourceReference, newValue);
                    attr = aNxVal.Attribute;
                }

                // An entry survives only if GetAttribute finds its name and the request does not
                // supply that name; a null request keeps every found entry.
                if (this.GetAttribute(attr.Name) != null)
                    if (reqAttributes == null || !reqAttributes.Contains(attr.Name))
                        toDelete.Add(aNxVal);
            }

            // The collection is rebuilt from the survivors, dropping repeated names so each name
            // appears once.
            Attributes.Clear();
            foreach (var attr in toDelete)
                if (!Attributes.Contains(attr.Attribute.Name))
                    Attributes.Add(attr);


            // Request values are added only for attributes the entities actually define; a null
            // value in the request would throw on ToString.
            foreach (var entity in Entities)
                foreach (var attr in entity.ServerAttributes)
                    if (reqAttributes != null && reqAttributes.Contains(attr.Name) &&
                        !Attributes.Contains(attr.Name))
                        this.AddAttribute(attr, reqAttributes[attr.Name].ToString());

            log.Debug("Метод CheckAttributesForUpdateQuery(), выход");
        }

        public void CheckForID()
        {
            log.Debug("Метод CheckForID(), вход");
            AddIDAttributeForDeleteQuery();

            // Each query in these chains must be a DeleteQuery instance, or the cast throws
            // InvalidCastException.
            foreach (IDeleteQuery pq in ParentSeqQueries)
                for (var q = pq; q != null; q = q.ParentQuery)
                    ((DeleteQuery)q).AddIDAttributeForDeleteQuery();
            log.Debug("Метод CheckForID(), выход");
        }

        /// <summary>
        /// Each call adds new constraints through AddConstraint, so calling it twice on the same
        /// query nests duplicate key conditions into the filter.
        /// </summary>
        private void AddIDAttributeForDeleteQuery()
        {
            log.Debug("Метод AddIDAttributeForDeleteQuery(), вход");

            IServerAttribute IDattribute = null;
            // Takes the DatabaseID attribute from the first entity that defines one.
            foreach (var entity in Entities)
            {
                IDattribute = entity.GetAttribute("DatabaseID");
                if (IDattribute != null)
                    break;
            }

            // The ID attribute is added only when neither DatabaseID nor ID is already present, so
            // an existing ID entry keeps its value.
            if (IDattribute != null && !Attributes.Contains("DatabaseID") && !Attributes.Contains("ID"))
                this.AddAttribute(IDattribute, default(SortModes), true, ParentIDMacro);

            // With a composite key, one equality constraint per key attribute is AND-ed in, all
            // with the same placeholder; otherwise only the single database key is constrained.
            if (Entity.ModelKeys.Count > 1)
            {
                foreach (var IDAttr in Entity.ModelKeys)
                    AddConstraint(new AttributeConstraint(ConstraintOperations.Equal, IDAttr, ParentIDMacro, false));
            }
            else
            {
                var IDAttr = Entity.SingleDatabaseKey;
                AddConstraint(new AttributeConstraint(ConstraintOperations.Equal, IDAttr, ParentIDMacro, false));
            }

            log.Debug("Метод AddIDAttributeForDeleteQuery(), выход");
        }

        public void CheckForDeleteQueryForID()
        {
            log.Debug("Метод CheckForDeleteQueryForID(), вход");
            AddIDAttributeForDeleteQuery();
            foreach (IDeleteQuery pq in ParentSeqQueries)
                for (var q = pq; q != null; q = q.ParentQuery)
                    ((DeleteQuery)q).AddIDAttributeForDeleteQuery();
            log.Debug("Метод CheckForDeleteQueryForID(), выход");
        }

        public void CheckForDep()
        {
            log.Debug("Метод CheckForDep(), вход");

            AddAttributeDepForCreateQuery();

            foreach (IDeleteQuery pq in ParentSeqQueries)
                for (var q = pq; q != null; q = q.ParentQuery)
                    ((DeleteQuery)q).AddAttributeDepForCreateQuery();
            log.Debug("Метод CheckForDep(), выход");
        }

        /// <summary>
        /// First collapses entries sharing a name to the one owned by the most derived entity, then
        /// builds OrderAttributes so referenced attributes precede their dependents.
        /// </summary>
        private void AddAttributeDepForCreateQuery()
        {
            log.Debug("Метод AddAttributeDepForCreateQuery(), вход");

            // The snapshot array keeps the original entries readable while entries are removed
            // from the live collection during the loop.
            var attribsArr = new IAttributeEntry<IServerAttribute>[Attributes.Count];
            Attributes.CopyTo(attribsArr, 0);

            var orderBuf = new List<IAttributeEntry<IServerAttribute>>();
            for (int i = 0; i <= Attributes.Count - 1; i++)
            {
                orderBuf.Clear();
                orderBuf.Add(attribsArr[i]);
                for (int j = i + 1; j <= Attributes.Count - 1; j++)
                {
                    if (attribsArr[i].Attribute.Name == attribsArr[j].Attribute.Name)
                    {
                        orderBuf.Add(attribsArr[j]);
                    }
                }

                if (orderBuf.Count > 1)
                {
                    var maxAttribVal = attribsArr[i];
                    foreach (var buf in orderBuf)
                    {
                        // An entry replaces the current best only when its owner is a different
                        // entity and a successor of the best's owner; the best's entry is removed
                        // by name.
                        if (buf.Attribute.Owner.Name != maxAttribVal.Attribute.Owner.Name &&
                            buf.Attribute.Owner.IsSuccessorOf(maxAttribVal.Attribute.Owner))
                        {
                            Attributes.Remove(maxAttribVal.Attribute.Name);
                            maxAttribVal = buf;
                        }
                    }
                }
            }

            foreach (var Val in Attributes)
            {
                var tmpAttr = Val.Attribute;
                var tmpAttrName = tmpAttr.Name;
                // Every entry must have a non-null value here, or ToString throws.
                var tmpValue = Val.Value.ToString();

                AttributeRole role = TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(tmpAttr, Entity);

                // Attributes that cannot be filled on the server for creation, and values that are
                // not dependency references, keep their encounter order.
                if (!role.MayBeFilledOnServerForCreation())
                {
                    if (!OrderAttributes.Contains(tmpAttrName))
                        OrderAttributes.Add(tmpAttrName);
                }
                else if (!StringUtils.IsDependedAttribute(tmpValue))
                {
                    if (!OrderAttributes.Contains(tmpAttrName))
                        OrderAttributes.Add(tmpAttrName);
                }
                else
                {
                    // For a dependency, the referenced attribute must itself be in the query or a
                    // ServerException names the bad owner and attribute.
                    var attribute = StringUtils.ExtractAttribute(tmpValue);

                    if (!OrderAttributes.Contains(attribute))
                    {
                        if (Attributes.Contains(attribute))
                            OrderAttributes.Add(attribute);
                        else
                            throw new ServerException(log, "Неверная зависимость в репозитории [{0}.{1}]", tmpAttr.Owner, tmpAttr.Name);
                    }

                    // The dependent is moved to the end so it follows its reference. Example: B
                    // depends on A and B comes first: A is added, then B, giving [A, B]; A is then
                    // skipped as already listed.
                    if (OrderAttributes.Contains(tmpAttrName))
                        OrderAttributes.Remove(tmpAttrName);

                    OrderAttributes.Add(tmpAttrName);
                }
            }
            log.Debug("Метод AddAttributeDepForCreateQuery(), выход");
        }
    }
}
