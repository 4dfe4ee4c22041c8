/*
 * Builds a tree of read queries from an XML request element and runs it against the data layer,
 * filling one DataSet table per level. The request element's name selects the repository entity.
 * Its tableName, loadMode, calculateCount, startFrom and count attributes set the query. Its other
 * XML attributes and nested elements add members, child relations and references, and each child
 * relation or reference becomes a nested ReadRequest. Execute reads this level first, then runs
 * every sub-request with this level's table name. Each sub-request collects linking values from
 * the parent rows and restricts its own rows to them. Document entities are read once per parent
 * row, after the query is switched to the concrete entity the data layer reports for that
 * document.
 */
using System;
using System.Data;
using System.Xml;
using System.Diagnostics;
using System.Reflection;

using System.Collections;
using System.Collections.Generic;

#pragma warning disable 1591
namespace TalbeVia.Server.Processing.Reading {
    using TalbeVia.Common.Interfaces;
    using TalbeVia.Common.Interfaces.CommonTypes;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.Common.Interfaces.ServerInterfaces;
    using TalbeVia.Common.Interfaces.ServerInterfaces.Constants;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.CommonTypes.UtilsExt;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.Constants;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Processing.Locking;
    using TalbeVia.Server.Repository.Constraints;
    using TalbeVia.Server.Repository.Interfaces;

    using log4net;
    using IAttribute = TalbeVia.Repository.IAttribute;
    using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

    internal sealed class ReadRequest {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IServerEntity _entity;
        /// <summary>
        /// Members named by XML attributes on the request element. They are kept so that
        /// HandleDocuments can re-add them when it rebuilds the query for another entity.
        /// </summary>
        private ArrayList _additionMembers = new ArrayList();
        /// <summary>
        /// Depth of the request element in the reader. Nested elements deeper than this belong to
        /// this request.
        /// </summary>
        private int initialDepth;
        /// <summary>
        /// Paging values taken from the startFrom and count attributes. Both are -1 when an
        /// attribute is absent or either one fails to parse.
        /// </summary>
        private int startFrom = -1, count = -1;
        private bool calculateCount = false;

        protected string memberGroup;

        protected string entityName;

        protected string dataTableName;

        protected ReadQuery _query;
        /// <summary>
        /// Linking pair for a sub-request. Values of constraintedParentAttribute are read from
        /// every row of the parent table, and constraintedThisAttribute must be one of them. Both
        /// stay null for a root request.
        /// </summary>
        protected IServerAttribute constraintedParentAttribute;
        protected IServerAttribute constraintedThisAttribute;
        /// <summary>
        /// Set only for many-to-many children. The IN filter on parent IDs is placed inside this
        /// constraint instead of being added directly.
        /// </summary>
        protected InQueryConstraint many2manyConstraint;
        /// <summary>
        /// Keyed by the child relation or reference. A repeated element replaces the earlier
        /// sub-request instead of adding a second one.
        /// </summary>
        private readonly IDictionary<IMember, ReadRequest> subRequests = new Dictionary<IMember, ReadRequest>();
        private IDataManagerEx dataManager;

        /// <summary>
        /// Reads one entity instance by its compound key. The key parts are matched to the entity's
        /// model keys by position, so an id of length 2 adds two Equal constraints: ModelKeys[0] =
        /// id.At(0) and ModelKeys[1] = id.At(1).
        /// </summary>
        public ReadRequest(XmlReader request, CompoundKey id, IServerRepository repository, IDataManagerEx dataManager, IRequestContext requestContext)
            : this(request, request.Name, repository, dataManager, requestContext)
        { 
            log.Debug("Конструктор(XmlReader,object), вход");
            // The base constructor sets _query to null when no attribute was selected, and then
            // nothing is read, so the key checks are skipped.
            if (_query == null)
                return;

            if (_entity.ModelKeys.Count == 0)
                throw new LoggedException("У сущности '" + entityName + "' отсутствует modelKeys", log);

            if (_entity.ModelKeys.Count != id.Length)
                throw new LoggedException("Количество переданных ключей для сущности '" + entityName + "' не соответсвует количеству modelKeys", log);

            for (int i = 0; i < id.Length; i++) {
                AttributeConstraint ac = new AttributeConstraint(ConstraintOperations.Equal, _entity.ModelKeys[i], id.At(i));
                _query.AddConstraint(ac);
            }
            log.Debug("Конструктор(XmlReader,object), выход");
        }

        /// <summary>
        /// Shared constructor for all XML-driven requests. The order matters: group members come
        /// first, then members named by XML attributes, then the depth is recorded and nested
        /// elements are consumed.
        /// </summary>
        protected ReadRequest(XmlReader request, string entityName, IServerRepository repository, IDataManagerEx dataManager, IRequestContext requestContext) {
            log.Debug("Конструктор(XmlReader), вход");
            this.entityName = entityName;
            this.dataManager = dataManager;

            _entity = repository.GetEntity(entityName);
            if (_entity == null) {
                throw new LoggedException("Сущность '" + entityName + "' не найдена в репозитории", log);
            }
            _query = new ReadQuery(_entity, null, requestContext);

            dataTableName = request.GetAttribute("tableName").GetValue(_entity.Name);
            memberGroup = request.GetAttribute("loadMode");
            string calc = request.GetAttribute("calculateCount");
            // Only the exact string "1" turns counting on. A missing attribute or a value such as
            // "true" leaves it off.
            this.calculateCount = (calc == "1");

            // Both values are parsed inside one try. For example, startFrom="10" with count="x"
            // first sets startFrom to 10, then the failure on count resets both to -1.
            try {
                this.startFrom = int.Parse(XmlUtils.GetDefaultAttribute(request, "startFrom", "-1", log));
                this.count = int.Parse(XmlUtils.GetDefaultAttribute(request, "count", "-1", log));
            } catch (Exception e) {
                log.Error("Ошибка при чтении размера порции: ", e);
                this.startFrom = -1;
                this.count = -1;
            }
            
            AddLoadingMembers();

            AddAllRequirementAttibutes(request);

            // Must be recorded before ReadChildsAndReferences, whose loop compares each element's
            // depth against it.
            initialDepth = request.Depth;

            ReadChildsAndReferences(request);

            // With no attributes there is nothing to read for this level. ExecuteInner then skips
            // its own read but still runs the sub-requests.
            if (_query.Attributes.Count == 0) {
                _query = null;
                if (memberGroup != null) {
                    log.Warn("Ни одного атрибута сущности '" + entityName + "' не входит в группу '" + memberGroup + "'");
                }
            }

            log.Debug("Конструктор(XmlReader), выход");
        }

        /// <summary>
        /// Builds a sub-request for a child relation that comes from a member group or an XML
        /// attribute rather than from a nested element. It always loads the "ListItem" group and
        /// inherits the parent's counting flag.
        /// </summary>
        protected ReadRequest(IServerChild childRelation, bool calculateCountVal, IDataManagerEx dataManager) {
            log.Debug("Конструктор(IChild), вход");
            _entity = childRelation.Entity;
            entityName = _entity.Name;
            dataTableName = childRelation.Name;

            _query = new ReadQuery(_entity, (IConstraint)null);

            memberGroup = "ListItem";
            calculateCount = calculateCountVal;

            this.dataManager = dataManager;

            AddLoadingMembers();
            // This instance's _additionMembers list is new and empty here, so only the group
            // members loaded above shape the query.
            AddAllRequirementAttibutes();
            SetChildRelation(childRelation);
            log.Debug("Конструктор(IChild), выход");
        }

        /// <summary>
        /// Builds the sub-request for a child relation described by a nested element. The base
        /// constructor has already consumed that element's own nested elements.
        /// </summary>
        protected ReadRequest(XmlReader request, IServerChild childRelation, IDataManagerEx dataManager, IRequestContext requestContext)
            : this(request, request.Name, dataManager.RepositoryManager.CurrentRepository, dataManager, requestContext) {

            log.Debug("Конструктор(XmlReader, IChild), вход");
            if (_query == null) {
                log.Warn("Не построен запрос для дочернего отношения");
                log.Debug("Конструктор(XmlReader,IChild), выход");
                return;
            }
            SetChildRelation(childRelation);

            // An element still at the request's own depth after its nested elements have been read
            // is parsed as a user constraint. It is bound to this entity before being added.
            if (!request.EOF && request.Depth == initialDepth) {
                IConstraint userConstraint = TalbeVia.Server.Repository.ConstraintLoader.LoadXmlConstraints(request);
                if (userConstraint != null) {
                    userConstraint.SetEntity(_entity);
                    _query.AddConstraint(userConstraint);
                }

            }
            log.Debug("Конструктор(XmlReader, IChild), выход");
        }

        /// <summary>
        /// Sub-request for a reference. The referenced entity's rows are filtered by matching its
        /// single model key against the reference column values found in the parent rows.
        /// </summary>
        protected ReadRequest(XmlReader request, IServerReferenceAttribute reference, IDataManagerEx dataManager, IRequestContext requestContext)
            : this(request, reference.Entity.Name, dataManager.RepositoryManager.CurrentRepository, dataManager, requestContext) {

            log.Debug("Конструктор(XmlReader,IReferenceAttribute), вход");
            if (_query == null) {
                log.Warn("Не построен запрос для ссылочного отношения");
                log.Debug("Конструктор(XmlReader,IReferenceAttribute), выход");
                return;
            }

                constraintedThisAttribute = reference.ServerEntity.SingleModelKey;
                constraintedParentAttribute = reference.DatabaseAttribute;
            log.Debug("Конструктор(XmlReader,IReferenceAttribute), выход");
        }


        /// <summary>
        /// Adds the relation's fixed constraint and sorting, and chooses the linking attributes
        /// that ExecuteInner later uses to filter by parent rows.
        /// </summary>
        private void SetChildRelation(IServerChild childRelation) {
            log.Debug("Метод SetChildRelation(), вход");

            // The relation's constraint is cloned so that this query gets its own constraint
            // object and does not share the relation's.
            if (childRelation.Constraint != null)
                _query.AddConstraint(childRelation.Constraint.Clone());

            // Relation sort entries are inserted at the front in their own order. With two
            // entries, they take positions 0 and 1, ahead of attributes added from the group.
            int i = 0;
            foreach (ServerSortEntry sortEntry in childRelation.Sorting) {
                _query.InsertAttribute(i, sortEntry.Attribute, sortEntry.SortMode, false);
                i += 1;
            }

            // An owner without model keys gives no value to link by, so no parent filter is set up
            // and every matching row is read.
            if (childRelation.Owner.ModelKeys.Count == 0)
                return;

            IServerReferenceAttribute ownerReference; IServerMany2ManyChild m2mChild;

            if (childRelation is IServerOne2ManyChild) {
                ownerReference = ((IServerOne2ManyChild)childRelation).OwnerReference;
                constraintedParentAttribute = childRelation.Owner.SingleModelKey;
                if (ownerReference != null) constraintedThisAttribute = ownerReference.DatabaseAttribute;
            } else if (childRelation is IServerMany2ManyChild) {
                m2mChild = childRelation as IServerMany2ManyChild;
                constraintedThisAttribute = m2mChild.ParentRef;
                constraintedParentAttribute = m2mChild.ParentRef.ReferencedField;
                many2manyConstraint = new InQueryConstraint(m2mChild.Entity.SingleDatabaseKey as IAttribute, m2mChild.LinkEntity, m2mChild.ToRef);
            }

            log.Debug("Метод SetChildRelation(), выход");
        }

        /// <summary>
        /// Walks the elements nested under the request element. Each nested ReadRequest consumes
        /// its own subtree and leaves the reader on the next unread element, which this loop
        /// examines. The loop stops when the reader returns to the request's depth or above.
        /// </summary>
        private void ReadChildsAndReferences(XmlReader request) {
            if (!request.MoveToNextElement())
                return;

            while (request.Depth > initialDepth) {
                string childName = request.Name;
                IServerChild ch = _query.Entity.GetChild(childName);

                if (ch != null) {
                    // The child relation's element only wraps the description. The reader moves
                    // one element further, onto the element that describes the child request
                    // itself.
                    if (!request.MoveToNextElement()) {
                        log.Error("Метод ReadChildsAndReferences, отсутствует описание дочернего элемента в дочернем отношении '" + childName + "'");
                        return;
                    }

                    ReadRequest r = new ReadRequest(request, ch, this.DataManager, _query.RequestContext);
                    AddChildRequest(r, ch);
                } else if (_entity.GetReference(childName) != null) {
                    IServerReferenceAttribute reference = _entity.GetReference(childName);
                    if (subRequests.ContainsKey(reference)) {
                        subRequests.Remove(reference);
                    }
                    subRequests.Add(reference, new ReadRequest(request, reference, this.DataManager, _query.RequestContext));
                    // The parent must also read the reference column, because the sub-request
                    // filters its rows by the values in that column.
                    _query.AddAttribute(reference.DatabaseAttribute);
                } else {
                    log.Warn("Не удалось интерпретировать элемент запроса '" + childName + "'!");
                    // An unrecognised element is skipped by one element move. The loop ends if no
                    // element follows.
                    if (!request.MoveToNextElement())
                        break;
                }
            }
        }

        /// <summary>
        /// An entity attribute is selected when an XML attribute with its name is present on the
        /// request element. The XML value is ignored; only its presence counts.
        /// </summary>
        private void AddAllRequirementAttibutes(XmlReader request) {
            log.Debug("Метод AddAllRequirementAttibutes(), вход");
            ArrayList russiaWillBeBankruptInFewMonths = new ArrayList();
            foreach (IAttribute att in _entity.Attributes) {
                string attName = att.Name;
                string attValue = request.GetAttribute(attName);

                if (attValue != null) {
                    // The same members are stored in _additionMembers so they can be applied again
                    // to a rebuilt query.
                    russiaWillBeBankruptInFewMonths.Add(att);
                    _additionMembers.Add(att);
                }
            }
            // The loop casts each member to IDataMember, so children are handled as well as
            // attributes. Members of any other kind are only logged.
            foreach (IDataMember att in russiaWillBeBankruptInFewMonths) {
                if (att is IServerChild) {
                    IServerChild child = (IServerChild)att;
                    AddChildRequest(new ReadRequest(child, calculateCount, DataManager), child);
                    continue;                    
                } 
                if (att is IServerAttribute)
                {
                    _query.AddAttribute((IServerAttribute)att);
                    continue;
                } 
                log.Info("AddAllRequirementAttibutes(XmlReader): В группе встретился член сущности неизвестного типа '" + att.GetType() + "'");
            }
            log.Debug("Метод AddAllRequirementAttibutes(), выход");
        }

        /// <summary>
        /// Reapplies the members stored in _additionMembers to the current _query. HandleDocuments
        /// uses it after switching to another entity.
        /// </summary>
        private void AddAllRequirementAttibutes() {
            log.Debug("Метод AddAllRequirementAttibutes(), вход");
            // Iterates a copy of _additionMembers.
            ArrayList tmp = new ArrayList(this._additionMembers);
            foreach (IDataMember att in tmp) {
                if (att is IServerChild) {
                    IServerChild child = (IServerChild)att;
                    AddChildRequest(new ReadRequest(child, calculateCount, DataManager), child);
                    continue;                                        
                } 
                if (att is IServerAttribute)
                {
                    _query.AddAttribute((IServerAttribute)att);
                    continue;
                } 
                log.Error("AddAllRequirementAttibutes(): В группе встретился член сущности неизвестного типа '" + att.GetType() + "'");
            }
            log.Debug("Метод AddAllRequirementAttibutes(), выход");
        }

        /// <summary>
        /// Adds every member of the loadMode group to the query, whether attribute, view attribute
        /// or child relation, then appends the entity's default sorting.
        /// </summary>
        private void AddLoadingMembers() {
            log.Debug("Метод AddLoadingMembers(), вход");
            // Without a group, the method returns before the default sorting is added too.
            if (String.IsNullOrEmpty(memberGroup))
                return;
            ICollection<IDataMember> members = _entity.GetAllGroupMembers(memberGroup);
            foreach (IDataMember obj in members) {
                if (obj is IServerChild) {
                    IServerChild child = (IServerChild)obj;
                    AddChildRequest(new ReadRequest(child, calculateCount, DataManager), child);
                    continue;
                }
                if (obj is IServerAttribute) {
                    _query.AddAttribute((IServerAttribute)obj);
                    continue;
                }
                if (obj is IServerViewAttribute) {
                    _query.AddViewAttribute((IServerViewAttribute)obj);
                    continue;
                }
                log.Error("AddLoadingMembers(): В группе встретился член сущности неизвестного типа '" + obj.GetType() + "'");
            }
            foreach (ServerSortEntry sortEntry in _entity.DefaultSorting)
                _query.AddAttribute(sortEntry.Attribute, sortEntry.SortMode, false);
            log.Debug("Метод AddLoadingMembers(), выход");
        }


        /// <summary>
        /// Registers a sub-request and makes this query also read the parent-side key the child
        /// filters by. Without that key the parent table would have no column for the child to
        /// collect IDs from.
        /// </summary>
        private void AddChildRequest(ReadRequest request, IServerChild child) {
            if (subRequests.ContainsKey(child))
                subRequests.Remove(child);
            subRequests.Add(child, request);
            // The sub-request's query is null when no attributes were selected for it, so the
            // child is recorded on it only when a query exists.
            if (subRequests[child]._query != null) subRequests[child]._query.Child = child;
            IServerReferenceAttribute reference = null;
            IServerAttribute att = null;
            if (child is IServerMany2ManyChild) {
                reference = ((IServerMany2ManyChild)child).ParentRef;
                att = reference != null ? reference.ReferencedField : null;
            } else if (child is IServerOne2ManyChild) {
                reference = ((IServerOne2ManyChild)child).OwnerReference;
                att = reference != null ? reference.ServerEntity.SingleModelKey : null;
            }

            if (att != null) _query.AddAttribute(att);
        }

        public IDataManagerEx DataManager { get { return dataManager; } }

        /// <summary>
        /// Document entities get per-row handling. HandleDocuments returns true when it has already
        /// executed the request, so the normal path runs only when it returns false.
        /// </summary>
        public void Execute(RequestInfo requestInfo, DataSet dataSet, string parentTableName, DataCollector collector) {
            log.Debug("Метод Execute(), вход entityName='" + entityName + "'");
            if (!HandleDocuments(requestInfo, dataSet, parentTableName, collector)) {
                ExecuteInner(requestInfo, dataSet, parentTableName, collector);
            }
            log.Debug("Метод Execute(), выход entityName='" + entityName + "'");
        }

        /// <summary>
        /// Reads this level into the DataSet, then runs each sub-request with the name of the table
        /// just filled.
        /// </summary>
        void ExecuteInner(RequestInfo requestInfo, DataSet dataSet, string parentTableName, DataCollector collector) {
            
            log.Debug("Метод ExecuteInner(), вход entityName='" + entityName + "'");

            #region DYN READ
            bool doDynReplacement = false;
            if (_query != null) {
                // An abstract entity returns before the sub-requests are executed too.
                if (_query.Entity.Abstract) {
                    log.Error("Запрашивается абстрактная сущность '" + _query.Entity.Name + "'  - запрос не обслуживается");
                    return;
                }

                // Keys are always read, so that sub-requests of this level can link their rows to
                // it.
                foreach (IServerAttribute key in _entity.Keys) {
                    _query.AddAttribute(key);
                }

                #region Составление list'a родителей

                DataTable parentTable = dataSet.Tables[parentTableName];
                // The parent table is missing for a root request, and then no parent filter is
                // added.
                if (parentTable != null) {
                    ArrayList parentIDS = new ArrayList();
                    if (constraintedParentAttribute is IServerReferenceAttribute) {
                        IServerReferenceAttribute reff = (IServerReferenceAttribute)constraintedParentAttribute;
                        // When the reference column is not the model key, the model primary key it
                        // refers to is used to collect values instead. The original attribute is
                        // restored after the read.
                        if (!reff.ColumnIsModelKey && reff.ReferencedModelPK != null) {
                            constraintedParentAttribute = reff.ReferencedModelPK;
                            doDynReplacement = true;
                        }
                    }

                    // One value is collected per parent row. For example, parent rows with keys 5,
                    // 7 and 9 give an In constraint on constraintedThisAttribute over (5, 7, 9).
                    // With zero parent rows the list is empty.
                    foreach (DataRow row in parentTable.Rows) {                        
                            if (constraintedParentAttribute != null)
                                parentIDS.Add(row[constraintedParentAttribute.Name]);
                    }

                    if (constraintedThisAttribute != null) {
                        AttributeConstraint batman = new AttributeConstraint(ConstraintOperations.In, constraintedThisAttribute, parentIDS, true, false);
                        if (many2manyConstraint == null) {
                            _query.AddConstraint(batman);
                        } else {
                            many2manyConstraint.Constraint = batman;
                            _query.AddConstraint(many2manyConstraint);
                        }
                    }

                    // The collected parent IDs are also passed to ReplaceParentID from
                    // TalbeVia.Server.Processing.ReadRequest, and its result becomes the query's
                    // whole constraint.
                    _query.Constraint = TalbeVia.Server.Processing.ReadRequest.ReplaceParentID(parentIDS, _query.Constraint);

                }



                #endregion


                _query.CalculateCount = calculateCount;
                _query.StartFrom = this.startFrom;
                _query.Count = this.count;
                DataRequest request = new DataRequest("READ", _query, dataTableName, dataSet);
                request.userData = requestInfo.User;
                // The collector's current table name is set only while the data manager processes
                // this request, and it is cleared afterwards.
                collector.CurrentTableName = request.DataTableName;
                DataManager.ProcessRequest(request, collector, requestInfo.ID);
                collector.CurrentTableName = null;

                // The table name actually used by the data layer is kept. Sub-requests look up
                // their parent table by this name.
                dataTableName = request.DataTableName;


                if (doDynReplacement) {
                    constraintedParentAttribute = CommonUtils.Cast<IServerLinkedAttribute>(constraintedParentAttribute).SourceReference;                    
                }
            }
            #endregion

            // Runs before the sub-requests execute, so any rule processing for the current user's
            // folders happens before those folders are read.
            ProcessInstructionRootFolders(requestInfo.User);

            foreach (ReadRequest subRequest in subRequests.Values) {
                subRequest.Execute(requestInfo, dataSet, dataTableName, collector);
            }

            log.Debug("Метод ExecuteInner(), выход entityName='" + entityName + "'");
        }

        /// <summary>
        /// For each sub-request on a child of the CURRENTUSER entity, the child is mapped to a
        /// folder InstructionType and the instruction rules for that type are processed. Children
        /// that match none of the listed folders are skipped.
        /// </summary>
        private void ProcessInstructionRootFolders(IUserData user) {
            IEntity userEntity = _entity.Repository.GetEntity("CURRENTUSER");
            foreach (IMember m in subRequests.Keys) {
                IChild child = m as IChild;
                if (child != null && child.Owner == userEntity) {
                    InstructionType type;
                    if (child == userEntity.GetChild("INBOX")) {
                        type = InstructionType.Inbox;
                    } else if (child == userEntity.GetChild("DRAFTS")) {
                        type = InstructionType.Drafts;
                    } else if (child == userEntity.GetChild("SENTITEMS")) {
                        type = InstructionType.SentItems;
                    } else if (child == userEntity.GetChild("UNDERCONTROL")) {
                        type = InstructionType.UnderControl;
                    } else if (child == userEntity.GetChild("EXECUTIONCONTROL")) {
                        type = InstructionType.ExecutionControl;
                    } else if (child == userEntity.GetChild("INBOXARCHIVE")) {
                        type = InstructionType.InboxArchive;
                    } else if (child == userEntity.GetChild("SENTITEMSARCHIVE")) {
                        type = InstructionType.SentItemsArchive;
                    } else if (child == userEntity.GetChild("CONTROLDISABLED")) {
                        type = InstructionType.ControlDisabled;
                    } else if (child == userEntity.GetChild("EXECUTIONCONTROLARCHIVE")) {
                        type = InstructionType.ExecutionControlArchive;
                    } else
                        continue;

                    InstructionUtils.ProcessRules(DataManager, user, type);
                }
            }
        }

        /// <summary>
        /// Handles DOCUMENT, REGISTEREDDOCUMENT and REGISTEREDARCHIVEDOCUMENT when a query exists.
        /// For these, the read runs once per parent row against the entity the data layer reports
        /// for that document.
        /// </summary>
        bool HandleDocuments(RequestInfo requestInfo, DataSet dataSet, string parentTableName, DataCollector collector)
        {
			log.DebugFormat("Метод HandleDocuments(), вход entityName='{0}'", entityName);
            bool isArchive = entityName == "REGISTEREDARCHIVEDOCUMENT";
            if (_query != null && (entityName == "DOCUMENT" || entityName == "REGISTEREDDOCUMENT" || isArchive))
            {
				log.DebugFormat("Метод HandleDocuments(), подменяем запрос на наследника entityName='{0}'", entityName);
                DataTable parentTable = dataSet.Tables[parentTableName];
                // Without a parent table there are no document IDs to resolve. The request is
                // executed once as it stands and reported as handled.
                if (parentTable == null) {
					log.ErrorFormat("Отсутствует родительская таблица '{0}'", parentTableName);
                    ExecuteInner(requestInfo, dataSet, parentTableName, collector);
                    return true;
                }

                // Entity, query and linking attribute are saved for each row and restored at the
                // end of it. This lets the next row start from the original request, and three
                // parent rows mean three separate reads into the DataSet.
                foreach (DataRow parentRow in parentTable.Rows) {
                    IServerEntity docEntity = this._entity;
                    ReadQuery query = this._query;
                    IServerAttribute thisAttribute = this.constraintedThisAttribute;

                    long docId = DataSetTools.AsLong(parentRow, constraintedParentAttribute.Name);
                    IFilterConstraint cons;
                    GroupConstraint accessConstraints;
                    // Can replace _entity with another entity for this document. It also returns a
                    // filter constraint and access constraints, using the user's roles, the user
                    // ID and the archive flag.
                    JournalList.GetDocumentSon(DataManager, docId, ref _entity, out cons, requestInfo.User.Roles, out accessConstraints, requestInfo.User.ID, isArchive);
                    if (docEntity == _entity) {
                        this._query = new ReadQuery(_entity, query.Attributes, query.Constraint);
                    } else {
                        this.entityName = _entity.Name;
                        this._query = new ReadQuery(_entity, query.Constraint);
                        AddLoadingMembers();
                        AddAllRequirementAttibutes();
                        foreach (IAttributeEntry<IServerAttribute> descriptionPart in query.Attributes) {
                            _query.AddAttribute(_entity.GetAttribute(descriptionPart.Attribute.Name), descriptionPart.SortMode, descriptionPart.IncludeInResult);
                        }
                    }

                    // When a document filter is returned, it replaces the parent IN filter,
                    // because constraintedThisAttribute is cleared for this row.
                    if (cons != null) {
                        this.constraintedThisAttribute = null;
                        this._query.AddConstraint(cons);
                    }

                    if (accessConstraints != null) {
                        _query.AddConstraint(accessConstraints);
                    }

                    int oldStartFrom = this.startFrom;
                    int oldCount = this.count;
                    // The paging values may be changed for document lists and this user. They are
                    // put back after the read so each row starts from the requested values.
                    Request.LimitRowCount(ListRequestKind.Documents, requestInfo.User, ref this.count, ref this.startFrom);

                    bool oldViaTempTable = _query.Hints.ReadViaTempTable;
                    ExecuteInner(requestInfo, dataSet, parentTableName, collector);
                    this.startFrom = oldStartFrom;
                    this.count = oldCount;
                    this.constraintedThisAttribute = thisAttribute;
                    this._query.Hints.ReadViaTempTable = oldViaTempTable;

                    this._query = query;
                    this._entity = docEntity;
                    this.entityName = _entity.Name;
                }
                return true;
            }
			log.DebugFormat("Метод HandleDocuments(), выход entityName='{0}'", entityName);
            return false;
        }
    }
}
