/*
 * Serves as the base for read requests that load entity data through SimpleDataLoader and return
 * it in a chosen serialization. AddLoadingAttributes fills a ReadQuery with a group's columns plus
 * sorting and key columns. ExecSubRequest builds a query for a child relation, limits it to the
 * parent rows already loaded through SetChildRelation and SetChildDetailRelation, and then either
 * appends the child table to the parent DataSet or passes the rows to a data writer.
 * ReplaceParentID puts the collected parent keys in place of the %ParentID% placeholder inside
 * nested constraints. SetResponse and CreateDataStream turn the final DataSet into the Response
 * according to ResultSerialization and MemoryStreamLimit. Parent rows must therefore be loaded
 * before any child subrequest runs.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;
using Many2ManyChild = TalbeVia.Server.Repository.Many2ManyChild;

#endregion

namespace TalbeVia.Server.Processing
{
    public abstract class ReadRequest : Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Requests that never set ResultSerialization fall through to the default branch of
        /// SetResponse.
        /// </summary>
        private SerializationMode _serializationMode = SerializationMode.DEFAULT;

        /// <summary>
        /// Size in bytes handed to HybridDoubleStream by CreateDataStream; smaller positive values
        /// set by callers are raised back to 65536 there.
        /// </summary>
        private int _memoryStreamLimit = 65536;

        #region Constructor

        protected ReadRequest(IObjectContainer container, IUserData user, string operTypeName, object objectID) :
            base(container, user, operTypeName, objectID)
        {
        }

        protected ReadRequest(IObjectContainer container, IUserData user, string operTypeName, long objectID) :
            base(container, user, operTypeName, objectID)
        {
        }

        protected ReadRequest(IObjectContainer container, IUserData user) : base(container, user)
        {
        }

        #endregion

        #region Свойства

        public int MemoryStreamLimit
        {
            get { return _memoryStreamLimit; }
            set { _memoryStreamLimit = value; }
        }

        public SerializationMode ResultSerialization
        {
            get { return _serializationMode; }
            set { _serializationMode = value; }
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Detail attributes are never added here. Plain attributes, view attributes and child
        /// references are added from the group and then from the named members. The entity's
        /// default sort columns and its model and database keys are appended after them regardless
        /// of the group chosen.
        /// </summary>
        protected internal static void AddLoadingAttributes(ReadQuery query, GroupAttributes groupAttributes,
            string[] members)
        {
            IServerEntity entity = query.Entity;

            ICollection<IDataMember> groupAttrs = entity.GetAllGroupMembers(groupAttributes.ToString());

            foreach (IDataMember member in groupAttrs)
            {
                if (member is IDetailAttribute) continue;
                // A child relation has no column of its own, so AddReferenceFromChild adds the key
                // column that child rows refer to; any member of another type stops the request
                // with an error.
                if (member is IServerAttribute)
                    query.AddAttribute((IServerAttribute) member);
                else if (member is IServerViewAttribute)
                    query.AddViewAttribute((IServerViewAttribute) member);
                else if (member is IServerChild)
                    AddReferenceFromChild((IServerChild) member, query);
                else
                    throw new ProcessingException(log,
                        "В группе встретился атрибут неизвестного типа {0}", member.GetType());
            }
            // Extra members are looked up by name and handled like group members; a name the
            // entity doesn't have throws instead of being ignored.
            if (members != null)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    IDataMember member = entity.GetMember(members[i]);
                    if (member == null)
                        throw new ProcessingException(log, "Сущность '{0}' не содержит члена '{1}'", entity.Name,
                            members[i]);
                    if (member is IDetailAttribute) continue;
                    if (member is IServerAttribute)
                        query.AddAttribute((IServerAttribute) member);
                    else if (member is IServerViewAttribute)
                        query.AddViewAttribute((IServerViewAttribute) member);
                    else if (member is IServerChild)
                        AddReferenceFromChild((IServerChild) member, query);
                    else
                        throw new ProcessingException(log,
                            "В группе встретился атрибут неизвестного типа {0}", member.GetType());
                }
            }
            // Sort attributes are added with the flag false and after the requested columns, so a
            // column already present from the group is added again with its sort mode.
            foreach (ServerSortEntry sortEntry in entity.DefaultSorting)
            {
                query.AddAttribute(sortEntry.Attribute, sortEntry.SortMode, false);
            }
            foreach (IServerAttribute attribute in entity.ModelKeys)
            {
                query.AddAttribute(attribute);
            }
            foreach (IServerAttribute attribute in entity.DatabaseKeys)
            {
                query.AddAttribute(attribute);
            }
        }

        /// <summary>
        /// Adds to the query the parent-side column that a child relation refers to. Many-to-many
        /// relations use the column named like the parent reference's referenced field, and
        /// one-to-many relations use the entity's single model key. If neither column is found, the
        /// referenced field itself is added.
        /// </summary>
        internal static void AddReferenceFromChild(IChild child, ReadQuery query)
        {
            IServerEntity entity = query.Entity;
            IServerReferenceAttribute reference = null;
            IServerAttribute pkAttribute = null;
            if (child is IServerMany2ManyChild)
            {
                reference = (child as IServerMany2ManyChild).ParentRef;
                pkAttribute = reference != null ? entity.GetAttribute(reference.ReferencedField.Name) : null;
            }
            else if (child is IServerOne2ManyChild)
            {
                reference = (child as IServerOne2ManyChild).OwnerReference;
                pkAttribute = entity.SingleModelKey;
            }
            // Children of any other type leave reference null, and nothing is added for them.
            if (reference != null)
            {
                if (pkAttribute == null)
                    pkAttribute = reference.ReferencedField;
                query.AddAttribute(pkAttribute);
            }
        }

        /// <summary>
        /// Collects child relations from the group and from the named members into a HashSet, so a
        /// child listed in both is returned once. Plain and view attributes are passed over, and
        /// any other member type throws.
        /// </summary>
        protected IEnumerable<IServerChild> GetLoadingChild(IServerEntity entity, GroupAttributes groupAttributes,
            string[] members)
        {
            HashSet<IServerChild> childs = new HashSet<IServerChild>();

            ICollection<IDataMember> groupAttrs = entity.GetAllGroupMembers(groupAttributes.ToString());

            foreach (IDataMember member in groupAttrs)
            {
                IServerChild child = member as IServerChild;
                if (child != null)
                {
                    childs.Add(child);
                }
                else if (!(member is IAttribute) && !(member is IViewAttribute))
                {
                    throw new
                        ProcessingException(log,
                            "В группе встретился член сущности неизвестного типа '{0}'", member.GetType());
                }
            }
            if (members != null)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    IDataMember member = entity.GetMember(members[i]);
                    if (member == null)
                        throw new ProcessingException(log, "Сущность '{0}' не содержит члена [{1}]", entity, members[i]);
                    IServerChild child = member as IServerChild;
                    if (child != null)
                    {
                        childs.Add(child);
                    }
                    else if (!(member is IAttribute) && !(member is IViewAttribute))
                    {
                        throw new
                            ProcessingException(log,
                                "Встретился член сущности неизвестного типа '{0}'", member.GetType());
                    }
                }
            }
            return childs;
        }

        /// <summary>
        /// Shorthand for an unpaged load of the Default group: start and count are -1, there is no
        /// extra constraint or hints, and the parent relation is applied.
        /// </summary>
        protected void ExecSubRequest(IServerEntity parentEntity, IServerChild child, DataSet parentData,
            IRequestContext requestContext)
        {
            this.ExecSubRequest(parentEntity, child, parentData, -1, -1, GroupAttributes.Default, null, null,
                null, requestContext, true);
        }

        /// <summary>
        /// Same as the overload above with no request context.
        /// </summary>
        protected void ExecSubRequest(IServerEntity parentEntity, IServerChild child, DataSet parentData)
        {
            this.ExecSubRequest(parentEntity, child, parentData, (IRequestContext)null);
        }

        /// <summary>
        /// Writer-based shorthand with the same defaults as the DataSet shorthand: Default group,
        /// -1 paging and the parent relation applied.
        /// </summary>
        protected void ExecSubRequest(IServerEntity parentEntity, IServerChild child, DataSet parentData,
            IDataWriter requestDataWriter, IRequestContext requestContext = null)
        {
            this.ExecSubRequest(parentEntity, child, parentData, requestDataWriter, -1, -1, GroupAttributes.Default,
                null, null, null, requestContext, true);
        }

        /// <summary>
        /// Builds and runs the child query, then stores the result in parentData. The parent table
        /// must already be in parentData under parentEntity.Name, because the detail relation and
        /// SetChildRelation read it.
        /// </summary>
        protected void ExecSubRequest(IServerEntity parentEntity, IServerChild child, DataSet parentData,
            int startPosition,
            int itemCount,
            GroupAttributes groupAttributes, string[] members, IConstraint constraint, IQueryHints hints, IRequestContext requestContext,
            bool setChildRelation)
        {
            IServerEntity childEntity = child.Entity;
            ReadQuery query = new ReadQuery(child, childEntity, null, requestContext);

            AddLoadingAttributes(query, groupAttributes, members);
            if (child is Many2ManyChild)
            {
                IList<IServerDetailAttribute> detailAttributes = ((Many2ManyChild) child).DetailAttributes;
                if (detailAttributes.Count > 0)
                {
                    foreach (IServerDetailAttribute detailAttribute in detailAttributes)
                    {
                        query.AddAttribute(detailAttribute);
                    }
                    // The detail relation is set only when parent rows exist; with no parent rows
                    // the detail attributes are still loaded.
                    if (parentData.Tables[parentEntity.Name].Rows.Count > 0)
                        SetChildDetailRelation(parentEntity, child, query, parentData);
                }
            }
            if (constraint != null)
            {
                // The caller's constraint is bound to the child entity before it is added, so its
                // attributes resolve against the child's columns.
                constraint.SetEntity(childEntity);
                query.AddConstraint(constraint);
            }
            if (setChildRelation)
                this.SetChildRelation(parentEntity, child, query, parentData);
            // A value of -1 for both, as the shorthand overloads pass, asks for an unpaged load.
            query.StartFrom = startPosition;
            query.Count = itemCount;
            if (hints != null)
                query.SetHints(hints);
            DataSet result = null;
            try
            {
                result = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            }
            catch (Exception ex)
            {
                throw new
                    ProcessingException(log, ex,
                        "Возникли ошибки при получении списка {0}", child.Name);
            }
            if (result != null)
            {
                // The child table is renamed to the relation's name and a copy is added, so
                // parentData must not already hold a table of that name, because
                // DataTableCollection rejects duplicate names.
                DataTable childData = result.Tables[childEntity.Name];
                childData.TableName = child.Name;
                parentData.Tables.Add(childData.Copy());
            }
        }

        /// <summary>
        /// Builds the query in the same way as the DataSet variant but hands the rows to
        /// requestDataWriter, which maps the entity name to the child name. A null parentData skips
        /// both relation steps, so the child rows are then not limited to any parents.
        /// </summary>
        protected void ExecSubRequest(IServerEntity parentEntity, IServerChild child, DataSet parentData,
            IDataWriter requestDataWriter, int startPosition,
            int itemCount,
            GroupAttributes groupAttributes, string[] members, IConstraint constraint, IQueryHints hints, IRequestContext requestContext,
            bool setChildRelation)
        {
            IServerEntity childEntity = child.Entity;
            ReadQuery query = new ReadQuery(child, childEntity, null, requestContext);

            AddLoadingAttributes(query, groupAttributes, members);
            if (child is Many2ManyChild)
            {
                IList<IServerDetailAttribute> detailAttributes = ((Many2ManyChild) child).DetailAttributes;
                if (detailAttributes.Count > 0)
                {
                    foreach (IServerDetailAttribute detailAttribute in detailAttributes)
                    {
                        query.AddAttribute(detailAttribute);
                    }
                    if (parentData != null)
                        this.SetChildDetailRelation(parentEntity, child, query, parentData);
                }
            }
            if (constraint != null)
            {
                constraint.SetEntity(childEntity);
                query.AddConstraint(constraint);
            }
            if (setChildRelation && parentData != null)
                this.SetChildRelation(parentEntity, child, query, parentData);
            query.StartFrom = startPosition;
            query.Count = itemCount;
            if (hints != null)
                query.SetHints(hints);
            if (requestDataWriter != null)
                requestDataWriter.AddWriterMapping(child.Entity.Name, child.Name);
            SimpleDataLoader.GetData(Container.DataManager, query, User, requestDataWriter);
        }

        /// <summary>
        /// Limits a child query to the parents loaded in parentData. It adds the relation's
        /// constraint and sorting, then an IN filter over the parent keys, and finally substitutes
        /// those keys for any %ParentID% placeholder in the query constraint.
        /// </summary>
        private void SetChildRelation(IServerEntity parentEntity, IServerChild childRelation, ReadQuery query,
            DataSet parentData)
        {
            IAttribute pk = null;
            IAttribute ownerRef = null;
            InQueryConstraint m2mConstraint = null;
            if (childRelation.Constraint != null)
            {
                // A clone of the relation's constraint is added first; ReplaceParentID later
                // rewrites the query's constraint in place.
                query.AddConstraint(childRelation.Constraint.Clone());
            }
            int sortInd = 0;
            foreach (ServerSortEntry sortEntry in childRelation.Sorting)
            {
                // Relation sort entries are inserted at positions 0, 1, 2 and so on, so they lead
                // the query's sort order ahead of the entity defaults added earlier.
                query.InsertAttribute(sortInd, sortEntry.Attribute, sortEntry.SortMode, false);
                sortInd++;
            }
            // Without parent model keys, only the relation constraint and sorting apply, and the
            // children are not limited to the loaded parents.
            if (parentEntity.ModelKeys.Count == 0)
                return;
            if (childRelation is IServerOne2ManyChild)
            {
                IServerReferenceAttribute ownerReference = (childRelation as IServerOne2ManyChild).OwnerReference;
                pk = childRelation.Owner.SingleModelKey;
                if (ownerReference != null)
                    ownerRef = ownerReference.DatabaseAttribute;
            }
            else if (childRelation is IServerMany2ManyChild)
            {
                IServerMany2ManyChild m2MChild = childRelation as IServerMany2ManyChild;
                ownerRef = m2MChild.ParentRef;
                pk = m2MChild.ParentRef.ReferencedField;
                // For many-to-many relations the parent filter runs through the link entity: the
                // IN list over ParentRef is later placed inside this InQueryConstraint on the
                // child's model key chosen by KeyNumber.
                m2mConstraint = new InQueryConstraint(
                    m2MChild.Entity.ModelKeys[m2MChild.ParentRef.KeyNumber], m2MChild.LinkEntity, m2MChild.ToRef);
            }
            // Parent ids are gathered when there is an owner reference, or when the query
            // constraint is of a kind that ReplaceParentID can search for a %ParentID%
            // placeholder.
            if (ownerRef != null || query.Constraint is InQueryConstraint || query.Constraint is InFunctionConstraint ||
                query.Constraint is GroupConstraint)
            {
                DataTable parentTable = parentData.Tables[parentEntity.Name];
                if (parentTable == null)
                    throw new ProcessingException(log, "Отсутствует родительская таблица '{0}' для списка {1}",
                        parentEntity, childRelation);
                ArrayList ownerIDs = new ArrayList();

                // When the key is a reference column that isn't itself the model key, the
                // referenced model key is read from the parent rows instead.
                if (pk is IReferenceAttribute)
                {
                    IServerReferenceAttribute serverReference = pk as IServerReferenceAttribute;
                    if (!serverReference.ColumnIsModelKey && serverReference.ReferencedModelPK != null)
                    {
                        pk = serverReference.ReferencedModelPK;
                    }
                }

                // One value is collected per parent row, duplicates included; for parent rows with
                // keys 5 and 7, a one-to-many child query gets ownerRef IN (5, 7).
                foreach (DataRow row in parentTable.Rows)
                {
                    ownerIDs.Add(row[pk.Name]);
                }
                if (ownerRef != null)
                {
                    AttributeConstraint refConstraint;
                    refConstraint = new AttributeConstraint(ConstraintOperations.In, ownerRef, ownerIDs, true, false);
                    if (m2mConstraint == null)
                        query.AddConstraint(refConstraint);
                    else
                    {
                        m2mConstraint.Constraint = refConstraint;
                        query.AddConstraint(m2mConstraint);
                    }
                }
                // Runs even when ownerRef is null, so a placeholder-only relation still receives
                // the collected parent ids.
                query.Constraint = ReplaceParentID(ownerIDs, query.Constraint);
            }
        }
        
        /// <summary>
        /// Restricts the detail attributes of a many-to-many child to the loaded parents. It
        /// collects the ParentRef referenced field from every parent row and adds ParentRef IN that
        /// list, and it throws when the parent table is absent.
        /// </summary>
        private void SetChildDetailRelation(IEntity parentEntity, IChild childRelation, ReadQuery query,
            DataSet parentData)
        {
            IAttribute pk = null;
            ArrayList ownerIDs = new ArrayList();
            AttributeConstraint refConstraint;

            DataTable parentTable = parentData.Tables[parentEntity.Name];
            pk = (childRelation as Many2ManyChild).ParentRef.ReferencedField;
            if (parentTable == null)
                throw new ProcessingException(log, "Отсутствует родительская таблица '{0}'",
                    childRelation.Owner.Name);
            foreach (DataRow row in parentTable.Rows)
                ownerIDs.Add(row[pk.Name]);
            refConstraint = new AttributeConstraint(ConstraintOperations.In,
                (childRelation as Many2ManyChild).ParentRef, ownerIDs, false, false);
            query.AddConstraint(refConstraint);
        }

        /// <summary>
        /// Walks the constraint tree and returns the constraint that should replace the input.
        /// Attribute, group and in-query constraints are changed in place and returned. Function
        /// constraints can be swapped for SystemConstraint.Blocking, and any other kind is returned
        /// unchanged.
        /// </summary>
        public static IConstraint ReplaceParentID(IList values, IConstraint constraint)
        {
            AttributeConstraint attributeConstraint = constraint as AttributeConstraint;
            if (attributeConstraint != null)
            {
                // Only an In constraint whose value prints as %ParentID% is changed, and its value
                // becomes the whole list; [5, 7] turns the constraint into IN (5, 7).
                if (attributeConstraint.Operation == ConstraintOperations.In &&
                    attributeConstraint.Value.ToString() == "%ParentID%")
                {
                    attributeConstraint.Value = values;

                }
                return attributeConstraint;
            }
            GroupConstraint groupConstraint = constraint as GroupConstraint;
            if (groupConstraint != null)
            {
                // Each sub-constraint is replaced by the result of the recursive call, so a nested
                // function constraint can become Blocking inside its group.
                for (int i = 0; i < groupConstraint.SubConstraints.Count; i++)
                {
                    IConstraint subConstraint = groupConstraint.SubConstraints[i];
                    groupConstraint.SubConstraints[i] = ReplaceParentID(values, subConstraint);
                }
                return constraint;
            }
            InQueryConstraint queryConstraint = constraint as InQueryConstraint;
            if (queryConstraint != null)
            {
                queryConstraint.Constraint = ReplaceParentID(values, queryConstraint.Constraint);
                return queryConstraint;
            }
            InFunctionConstraint functionConstraint = constraint as InFunctionConstraint;
            if (functionConstraint != null)
            {
                string parameter = null;
                foreach (KeyValuePair<string, object> parameterValue in functionConstraint.ParameterValues)
                {
                    if ("%ParentID%".Equals(parameterValue.Value))
                    {
                        parameter = parameterValue.Key;
                        break;
                    }
                }
                // A function parameter takes a single value, so only values[0] is used; parents
                // [5, 7] give the parameter 5. With no parents, the whole constraint becomes
                // Blocking.
                if (parameter != null)
                {
                    if (values.Count == 0)
                    {
                        log.DebugFormat("Замена всего InFunctionConstraint на блокирующее, parameter `{0}`, method `{1}`", parameter, functionConstraint.MethodName);
                        return SystemConstraint.Blocking;
                    }
                    log.DebugFormat("Замена %ParentID% в InFunctionConstraint, parameter `{0}`, method `{1}`", parameter, functionConstraint.MethodName);
                    // The read-only view is cast to reach its underlying dictionary so that the
                    // parameter value can be replaced in place.
                    IDictionary<string, object> source =
                        ((ReadOnlyDictionary<string, object>) functionConstraint.ParameterValues).Source;
                    source[parameter] = values[0];
                }
            }
            return constraint;
        }

        protected Stream CreateDataStream(DataSet data)
        {
            // Positive limits below 64 KB are raised to 65536, so a limit of 1000 becomes 65536;
            // zero and negative limits are passed on unchanged.
            if (MemoryStreamLimit > 0 && MemoryStreamLimit < 64*1024)
                MemoryStreamLimit = 64*1024;
            using (HybridDoubleStream memStream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor))
            {
                return DataSetStreaming.CreateStream(data, Common.Interfaces.CommonTypes.Streaming.StreamOptions.CompressedAndEncrypted, memStream);
            }
        }

        protected void SetResponse(DataSet data)
        {
            // Stores data as the Response in the form chosen by ResultSerialization: bytes for
            // LD3, a stream for STREAM, the DataSet itself for DATASET, and otherwise the default
            // serializer's output.
            switch (ResultSerialization)
            {
                case SerializationMode.LD3:
                    {
                        // A null DataSet leaves Response unchanged in the LD3 and default
                        // branches, while STREAM and DATASET still assign a value derived from
                        // null.
                        if (data == null)
                            break;
                        MemoryStream stream = new MemoryStream();
                        DataSerializer.SerializeDataSet(stream, data);
                        Response = stream.ToArray();
                        stream.Close();
                        stream.Dispose();
                    }
                    break;
                case SerializationMode.STREAM:
                    Response = CreateDataStream(data);
                    break;
                case SerializationMode.DATASET:
                    Response = data;
                    break;
                default:
                    // The default branch passes true as the serializer's second argument.
                    if (data != null)
                        Response = DataSerializer.SerializeDataSet(data, true);
                    break;
            }
        }

        #endregion
    }
}
