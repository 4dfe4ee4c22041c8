/*
 * Holds a data-modifying query against one table: the entities it writes, a name-keyed set of
 * attribute entries with values, a constraint that grows by AND, hints, and links to a chain of
 * parent queries plus a list of sequence queries. The lookups (IsEntityInQuery, IsTableInQuery,
 * GetQueryForTable) search this query first, then the ParentQuery chain, then each sequence root
 * and its own chain. The Check methods rewrite Attributes in place from attribute roles that
 * GetRole computes with OriginalEntity, so that property should be set before they run. CheckForID
 * and CheckForUpdateQueryForID add a DatabaseID entry and key constraints carrying the %ParentID%
 * text. CheckForDep drops repeated attribute names and fills OrderAttributes so that an attribute
 * whose value refers to another comes after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.CustomAttributes;
using TalbeVia.Server.DataLayer.ExtensionInterfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>
	/// Implements IWriteQuery and IQueryInternal. The only inputs it validates are a null entity in
	/// the constructor and the rules in the add and check methods.
	/// </summary>
	public sealed class WriteQuery : IWriteQuery, IQueryInternal
	{        		
        /// <summary>
        /// Stored as a literal value in the DatabaseID attribute and in the key equality
        /// constraints. This class never replaces it with a real identifier.
        /// </summary>
        private const string ParentIDMacro = "%ParentID%";
        
		/// <summary>
		/// One logger for the class. Most methods write Debug entry and exit lines to it.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Filled by AddAttributeDepForCreateQuery with names in dependency order. It is never
		/// cleared here, so a second run only appends or moves names.
		/// </summary>
		private readonly IList<string> _orderAttributes = new List<string>();
        /// <summary>
        /// Entries go in through AddParentQuery, which refuses duplicates. CheckForID casts every
        /// entry to WriteQuery.
        /// </summary>
        private readonly IList<IModifyingQuery2> _parentSeqQueries = new List<IModifyingQuery2>();
        /// <summary>
        /// The constructor entity is always the first element. Other entities must share its root
        /// table (see AddEntity).
        /// </summary>
        private readonly IList<IServerEntity> _entities = new List<IServerEntity>();
        /// <summary>
        /// Keyed by attribute name: Contains, indexer and Remove all take the name, so one entry
        /// per name is the normal state.
        /// </summary>
        private readonly IAttributeCollection _attributes = new AttributeCollection();
        private readonly IQueryHints _hints = new QueryHints();
        private readonly IRequestContext _requestContext;
        private readonly IServerEntity _entity;

        #region ctor
	    /// <summary>
	    /// Takes the table name from the entity's root join.
	    /// </summary>
	    public WriteQuery(IServerEntity entity, IConstraint constraint)
            : this(entity, entity.RootJoin.Table, constraint)
        {            
        }

        /// <summary>
        /// No constraint and the entity's root table; AddConstraint or AddAttributeIDForUpdateQuery
        /// can add constraints later.
        /// </summary>
        public WriteQuery(IServerEntity entity)
            : this(entity, (IConstraint)null)
        {
        }

        /// <summary>
        /// Main constructor. A null entity throws a LoggedException. Table may differ from the
        /// entity's root table, while the table lookups compare only entity root tables.
        /// </summary>
        public WriteQuery(IServerEntity entity, string table, IConstraint constraint,
            IRequestContext requestContext)
        {
            if (entity == null)
            {
                throw new LoggedException("Попытка создать WriteQuery с пустой entity!", log);
            }
            _entity = entity;
            _entities.Add(entity);
            Constraint = constraint;
            Table = table;
            _requestContext = requestContext;
        }

        // ReSharper disable once CodeAnnotationAnalyzer
        public WriteQuery(IServerEntity entity, string table, IConstraint constraint) : 
            this(entity, table, constraint, new RequestContext())
        {            
        }
        #endregion

        /// <summary>
        /// The UpdateKeys hint read by AddAttributeIDForUpdateQuery comes from here. The instance
        /// is created with the query and never replaced.
        /// </summary>
        public IQueryHints Hints
        {
            get { return _hints; }
        }

        /// <summary>
        /// Set once in the constructor; the three-argument constructor supplies a new
        /// RequestContext.
        /// </summary>
        public IRequestContext RequestContext
        {
            get { return _requestContext; }
        }

        /// <summary>
        /// Returns the live list, so callers see the order that CheckForDep builds.
        /// </summary>
        public IList<string> OrderAttributes
        {
            get { return _orderAttributes; }
        }

        /// <summary>
        /// Forms a singly linked chain that the lookups follow until null. The chain must end, or
        /// the loops never stop.
        /// </summary>
        public IWriteQuery ParentQuery { get; set; }

        public bool ForCreate { get; set; }

		/// <summary>
		/// Exposes the same backing property through the IModifyingQuery2 interface.
		/// </summary>
		IModifyingQuery2 IModifyingQuery2.ParentQuery 
		{
			get { return ParentQuery; }
			// Goes through Cast<IWriteQuery>() so the stored value stays typed as IWriteQuery.
			set { ParentQuery = value.Cast<IWriteQuery>(); }
		}

        /// <summary>
        /// Live list: adding to it directly skips AddParentQuery's null and duplicate checks.
        /// </summary>
        public IList<IModifyingQuery2> ParentSeqQueries { get { return _parentSeqQueries; } }

	    public IServerEntity Entity
	    {
            get { return _entity; }
	    }
        /// <summary>
        /// Always null for this query type.
        /// </summary>
        public IServerChild Child
        {
            get { return null; }
        }

        /// <summary>
        /// Live list: adding directly skips AddEntity's table check.
        /// </summary>
        public IList<IServerEntity> Entities { get { return _entities; } }
        public IAttributeCollection Attributes { get { return _attributes; } }

        public IConstraint Constraint { get; set; }  

		/// <summary>
		/// Private setter, so the table is fixed by the constructor.
		/// </summary>
		public string Table { get; private set; }

        public IAddedJoin AddedJoin { get; set; }

        public IEntity OriginalEntity { get; set; }

        /// <summary>
        /// Adds an entity only if it is not null, not already present and has the same root table
        /// as Entity. Example: for a query on table A, an entity rooted at B returns false and
        /// leaves Entities unchanged.
        /// </summary>
        public bool AddEntity(IServerEntity entity)
		{
			log.Debug("Метод AddEntity(), вход");
            log.Debug("Метод AddEntity(), выход");
            // CastDown to IEntity reads RootJoin through the base interface for the table
            // comparison.
            if (entity != null && entity.CastDown<IServerEntity, IEntity>().RootJoin.Table == Entity.RootJoin.Table &&
                !Entities.Contains(entity))
            {
                Entities.Add(entity);
                return true;
            }
		    return false;			
		}		
		
		/// <summary>
		/// Returns false for null or an already listed query, so each sequence root is stored at
		/// most once.
		/// </summary>
		public bool AddParentQuery(IWriteQuery parentQuery)
		{
			log.Debug("Метод AddParentQuery(), вход");
            if (parentQuery != null && !ParentSeqQueries.Contains(parentQuery))
            {
                ParentSeqQueries.Add(parentQuery);
                log.Debug("Метод AddParentQuery(), выход");
                return true;
            }
		    log.Debug("Метод AddParentQuery(), выход");
		    return false;
		}
		
		/// <summary>
		/// The first call stores the constraint as is. Each later call wraps the current one and
		/// the new one in an AND group. Example: adding c1, c2, c3 gives And(And(c1, c2), c3).
		/// </summary>
		public void AddConstraint(IConstraint additionalConstraint)
		{
			log.Debug("Метод AddConstraint(), вход");
			// ReSharper disable ExpressionIsAlwaysNull
			if (Constraint == null)
			{
				Constraint = additionalConstraint;
			}
			else
			{
				// A new group is made on every call, so an earlier group is nested rather than
				// extended.
				var constr = new GroupConstraint(ConstraintGroups.And);
				constr.AddSubConstraint(Constraint);
				constr.AddSubConstraint(additionalConstraint);
				Constraint = constr;
			}
			log.Debug("Метод AddConstraint(), выход");
            // ReSharper restore ExpressionIsAlwaysNull			
		}

        /// <summary>
        /// Drops every accumulated constraint, including key constraints added by
        /// AddAttributeIDForUpdateQuery.
        /// </summary>
        public void ClearConstraint()
        {
            Constraint = null;
        }

        /// <summary>
        /// Same as AddTrustedAttribute, with the source marked ValueSource.Unknown.
        /// </summary>
        public void AddAttribute(IServerAttribute attributeToAdd, SortModes sortMode, bool includeInResult, object value)
		{
	        AddTrustedAttribute(attributeToAdd, sortMode, includeInResult, value, ValueSource.Unknown);
	    }

        /// <summary>
        /// Keeps one entry per name. A new attribute with the name of an existing entry replaces it
        /// only when its owner IsSuccessorOf the old owner. Otherwise the call does nothing, and
        /// the new value and sort mode are lost.
        /// </summary>
        public void AddTrustedAttribute(IServerAttribute attributeToAdd, SortModes sortMode, bool includeInResult,
            object value, ValueSource source)
		{
			log.Debug("Метод AddAttribute(), вход");
			// Existence is tested by name only, so same-named attributes of different owners
			// compete here.
			if(Attributes.Contains(attributeToAdd.Name))
			{
				// ReSharper disable once PossibleNullReferenceException
				var prevOwner = Attributes[attributeToAdd.Name].Attribute.Owner;
				var newOwner = attributeToAdd.Owner;
				// Example: an entry from base entity P, then one from entity C with
				// C.IsSuccessorOf(P) true, leaves C's entry. In the reverse order, P's entry is
				// ignored.
				if(newOwner.IsSuccessorOf(prevOwner))
				{
					// Removes before adding because the collection holds one entry per name.
					Attributes.Remove(attributeToAdd.Name);
                    Attributes.Add(new AttributeEntry<IServerAttribute>(attributeToAdd, sortMode, includeInResult, value, source));
                }
            }
			else
            {
                Attributes.Add(new AttributeEntry<IServerAttribute>(attributeToAdd, sortMode, includeInResult, value, source));
            }
			log.Debug("Метод AddAttribute(), выход");
		}

		/// <summary>
		/// Removes by name, so it drops whichever entry has that name, whatever its owner.
		/// </summary>
		public void RemoveAttribute(IServerAttribute attributeToRemove)
		{
			log.Debug("Метод RemoveAttribute(), вход");
			Attributes.Remove(attributeToRemove.Name);
			log.Debug("Метод RemoveAttribute(), выход");
		}

		/// <summary>
		/// True if the entity is listed here, anywhere up the ParentQuery chain, or in any sequence
		/// root or that root's chain.
		/// </summary>
		public bool IsEntityInQuery(IServerEntity entity)
		{
			if (Entities.Contains(entity))
			{
                return true;
			}

		    // Each recursive call also walks its own parents, so ancestors can be visited more
		    // than once; the answer is the same.
		    for (IWriteQuery query = ParentQuery; query != null; query = query.ParentQuery)
            {
                if (query.IsEntityInQuery(entity))
                {
                    return true;
                }
            }

		    // Sequence roots are searched after the parent chain, in list order. Each root is
		    // followed up its ParentQuery links.
		    foreach (IWriteQuery _seqRoot in ParentSeqQueries)
		    {
		        for (IWriteQuery seqQuery = _seqRoot; seqQuery != null; seqQuery = seqQuery.ParentQuery)
		        {
		            if (seqQuery.IsEntityInQuery(entity))
		            {
		                return true;
		            }
		        }
		    }

		    return false;
		}

		/// <summary>
		/// Compares the root-join tables of entities, not the Table property. A query built with a
		/// different table name does not match on that name.
		/// </summary>
		public bool IsTableInQuery(string table)
		{
		    foreach (IServerEntity entity in Entities)
		    {
                if (entity.RootJoin.Table == table)
                {
                    return true;
                }
		    }

		    // The same search order as IsEntityInQuery: self, parent chain, then sequence roots
		    // and their chains.
		    for (IWriteQuery query = ParentQuery; query != null; query = query.ParentQuery)
            {
                if (query.IsTableInQuery(table))
                {
                    return true;
                }
            }

		    foreach (IWriteQuery _seqRoot in ParentSeqQueries)
		    {
		        for (IWriteQuery seqQuery = _seqRoot; seqQuery != null; seqQuery = seqQuery.ParentQuery)
		        {
		            if (seqQuery.IsTableInQuery(table))
		            {
		                return true;
		            }
		        }
		    }

		    return false;
		}

        /// <summary>
        /// Returns the first query whose entities have the given root table: this query, then the
        /// parent chain, then the sequence roots in order. Returns null if none does.
        /// </summary>
        public IWriteQuery GetQueryForTable(string table)
		{
		    foreach (IServerEntity entity in Entities)
		    {
                if (entity.RootJoin.Table == table)
                {
                    return this;
                }
		    }

		    for (IWriteQuery query = ParentQuery; query != null; query = query.ParentQuery)
            {
                // The recursive call searches that ancestor's own parents and sequences too, so a
                // hit can come from any branch above it.
                IWriteQuery writeQuery = query.GetQueryForTable(table);
		        if (writeQuery != null)
		        {
		            return writeQuery;
		        }
		    }

		    foreach (IWriteQuery _seqRoot in ParentSeqQueries)
		    {
		        for (IWriteQuery seqQuery = _seqRoot; seqQuery != null; seqQuery = seqQuery.ParentQuery)
		        {
                    IWriteQuery writeQuery = seqQuery.GetQueryForTable(table);
                    if (writeQuery != null)
		            {
                        return writeQuery;
		            }
		        }
		    }

		    return null;
		}
		
		/// <summary>
		/// Treats every request attribute as untrusted.
		/// </summary>
		public void CheckAttributesForUpdateQuery(IDictionary<string, object> reqAttributes)
		{
		    CheckAttributesForUpdateQuery(reqAttributes, null);
		}

        /// <summary>
        /// Rebuilds Attributes for an update in three passes. First it filters the current entries
        /// into validatedAttributes by role. Then it refills Attributes from that list without
        /// duplicate names. Last it adds request values and server-side ExprForUpdate defaults for
        /// every server attribute of every entity.
        /// </summary>
        public void CheckAttributesForUpdateQuery(IDictionary<string, object> reqAttributes,
            ICollection<string> trustedAttributes)
		{
            // A null list is replaced, so the later Contains calls need no null check.
            if (trustedAttributes == null)
            {
                trustedAttributes = new List<string>();
            }

            log.Debug("Метод CheckAttributesForUpdateQuery(), вход");

			// Temporary list: entries that survive the role checks are copied here before
			// Attributes is cleared.
			var validatedAttributes = new AttributeCollection();
            foreach (var attr in Attributes)
            {
                // entry may be replaced below, while value stays the one given to the original
                // entry.
                var entry = attr;
                var value = attr.Value;

                var attribute = entry.Attribute;
                // A linked attribute whose source is a model primary key is written through its
                // SourceReference. The new entry keeps the value and source and is always sorted
                // ascending and included.
                var linkedAttribute = attribute as IServerLinkedAttribute;
                // ReSharper disable once PossibleNullReferenceException
                if (linkedAttribute != null && linkedAttribute.SourceAttribute.ModelPrimaryKey)
                {
                    attribute = linkedAttribute.SourceReference;
                    entry = new AttributeEntry<IServerAttribute>(attribute, SortModes.Ascending, true, value, entry.Source);
                    // If the reference attribute already has its own entry, that entry wins and
                    // the linked one is dropped. The check reads the original Attributes, not
                    // validatedAttributes.
                    if (Attributes.Contains(attribute.Name))
                    {
                        log.InfoFormat("CheckAttributesForUpdateQuery: присоединённый ключ {0}: ссылке {1}.{2} уже задано значение, пропускаем", linkedAttribute, Entity, attribute);
                        continue;
                    }
                }

                // The role is computed for the possibly swapped attribute and for OriginalEntity.
                var role = TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(attribute, OriginalEntity);

                // Entries whose name this.GetAttribute returns null for are dropped.
                if (this.GetAttribute(attribute.Name) == null)
                {
                    continue;
                }

                // Dropped here but added again in the third pass from reqAttributes, so the
                // request's value replaces the one held.
                if (reqAttributes != null && reqAttributes.ContainsKey(attribute.Name))
                {
                    // реквизит задан в запросе, оставляем
                    continue;
                }

                // реквизит не задан в запросе, смотрим роль и условия заполнения

                if (role.IsFillOnServerForUpdate() && !string.IsNullOrEmpty(attribute.ExprForUpdate))
                {
                    // нужно заполнить на сервере и условие заполнения есть, выкидываем реквизит из списка - его заполнят
                    continue;
                }

                // With a server check role and a non-empty ExprForUpdate, only negative numbers
                // are dropped: decimal and Int32 directly, Guid through
                // GuidHelper.ConvertStringToDecimal. All other values are kept.
                if (role.IsCheckOnServerForUpdate() && !string.IsNullOrEmpty(attribute.ExprForUpdate))
                {
                    // свойство TOrderable является Int32
                    // согласно процедуре tmporder_put числовые значения < 0  специальные для проверки наличия параметра  у кубика
                    if( value is decimal ){
                        if( (decimal)value < 0 ) continue;
                    } else if ( value is Int32){
                        if ( (Int32)value < 0) continue;
                    } else if ( value is Guid) {
                        // The Guid goes through its string form before conversion.
                        if (GuidHelper.ConvertStringToDecimal(value.ToString()) < 0) continue;
                    }
                }
                else if (role.IsUnusedForUpdate())
                {
                    continue;
                }

                // Kept entries hold their value and source, possibly under the reference
                // attribute.
                validatedAttributes.Add(entry);
            }

            ((ICollection<IAttributeEntry<IServerAttribute>>)Attributes).Clear();

            // If two linked keys map to the same reference, both reach validatedAttributes; only
            // the first one added back is kept.
            foreach (var attr in validatedAttributes)
            {
                if (!Attributes.Contains(attr.Attribute.Name))
                {
                    ((ICollection<IAttributeEntry<IServerAttribute>>)Attributes).Add(attr);
                }
            }

            // Third pass: every server attribute of every entity in Entities, not only those
            // already in the query.
            foreach (var entity in Entities)
            {
                foreach (var attr in entity.ServerAttributes)
                {
                    //не заполнять реквизиты DbID*
                    var attrName = attr.Name;
                    // Example: "Order$DBID" has length 10, so the index is 5 and Substring(5, 5)
                    // is "$DBID", giving true. A name that is exactly "$DBID" gives 0 and stays
                    // false.
                    var resIndexOf = attrName.Length - "$DBID".Length;
                    var isDBIDAttribute = false;
                    if (resIndexOf > 0)
                    {
                        isDBIDAttribute = string.Compare(attrName.Substring(resIndexOf, "$DBID".Length), "$DBID") == 0;
                    }

                    // Request values are added only for names not already present, and only with
                    // the attribute taken from an entity. The $DBID flag does not apply here.
                    if (reqAttributes != null && reqAttributes.ContainsKey(attr.Name) && !Attributes.Contains(attr.Name))
                    {
                        //если реквизита нет в запросе - если он в запросе есть - то все ок
                        if (trustedAttributes.Contains(attr.Name))
                        {
                            //пометить как trusted
                            this.AddTrustedAttribute(attr, reqAttributes[attr.Name], ValueSource.Internal);
                        }
                        else
                        {
                            // Names not in trustedAttributes go in through the untrusted overload.
                            this.AddAttribute(attr, reqAttributes[attr.Name]);
                        }
                    }

                    // Uses the may-be-filled role, a wider test than the fill role used in the
                    // first pass.
                    var attrRole = TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(attr, OriginalEntity);

                    // The ExprForUpdate text itself becomes the value, added as trusted. It is
                    // skipped for $DBID names and for names already set by the request or kept
                    // above.
                    if (attrRole.MayBeFilledOnServerForUpdate() && !string.IsNullOrEmpty(attr.ExprForUpdate) && !isDBIDAttribute && !Attributes.Contains(attr.Name))
                    {
                        // нужно заполнить на сервере и условие заполнения есть, переносим его значение по-умолчанию из 
                        // репозитория в ExprForUpdate
                        //запрещаем серверную подстановку для ядерных реквизитов
                        this.AddTrustedAttribute(attr, attr.ExprForUpdate);
                    }
                }
            }

			// On return, Attributes holds only kept entries, request values and server defaults.
			// Any earlier insertion order is lost.
			log.Debug("Метод CheckAttributesForUpdateQuery(), выход");
		}

        /// <summary>
        /// Rebuilds Attributes for a create, by the same rules as CheckAttributesForUpdateQuery but
        /// with the creation roles and ExprForCreation. A null trustedAttributes is treated as empty.
        /// </summary>
        public void CheckAttributesForCreateQuery(IDictionary<string, object> reqAttributes,
            ICollection<string> trustedAttributes = null)
        {
            // Same null handling as the update variant.
            if (trustedAttributes == null)
            {
                trustedAttributes = new List<string>();
            }

            log.Debug("Метод CheckAttributesForCreateQuery(), вход");

            // Same three passes as CheckAttributesForUpdateQuery, using the creation roles and
            // ExprForCreation.
            var validatedAttributes = new AttributeCollection();
            foreach (var attr in Attributes)
            {
                var entry = attr;
                var value = attr.Value;

                var attribute = entry.Attribute;
                var linkedAttribute = attribute as IServerLinkedAttribute;
                // Primary-key linked attributes are swapped for their reference as in the update
                // pass, but here the skip is not logged.
                if (linkedAttribute != null && linkedAttribute.SourceAttribute.ModelPrimaryKey)
                {
                    attribute = linkedAttribute.SourceReference;
                    entry = new AttributeEntry<IServerAttribute>(attribute, SortModes.Ascending, true, value, entry.Source);
                    if (Attributes.Contains(attribute.Name))
                    {
                        continue;
                    }
                }

                var role = TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(attribute, OriginalEntity);

                if (this.GetAttribute(attribute.Name) == null)
                {
                    continue;
                }

                // Dropped here and re-added from reqAttributes in the third pass, so the request
                // value wins.
                if (reqAttributes != null && reqAttributes.ContainsKey(attribute.Name))
                {
                    // реквизит задан в запросе, оставляем
                    continue;
                }

                if (role.IsFillOnServerForCreation() && !string.IsNullOrEmpty(attribute.ExprForCreation))
                {
                    // реквизит заполнит сервер
                    continue;
                }

                // With a server check role, negative decimal, Int32 or Guid-derived values are
                // dropped; others are kept.
                if (role.IsCheckOnServerForCreation() && !string.IsNullOrEmpty(attribute.ExprForCreation))
                {
                    if( value is decimal ){
                        if( (decimal)value < 0 ) continue;
                    } else if ( value is Int32){
                        if ( (Int32)value < 0) continue;
                    } else if ( value is Guid) {
                        if (GuidHelper.ConvertStringToDecimal(value.ToString()) < 0) continue;
                    }
                }
                else if (role.IsUnusedForCreation())
                {
                    continue;
                }

                validatedAttributes.Add(entry);
            }

            ((ICollection<IAttributeEntry<IServerAttribute>>)Attributes).Clear();

            // Duplicate names are skipped, so the first validated entry with a name is kept.
            foreach (var attr in validatedAttributes)
            {
                if (!Attributes.Contains(attr.Attribute.Name))
                {
                    ((ICollection<IAttributeEntry<IServerAttribute>>)Attributes).Add(attr);
                }
            }

            foreach (var entity in Entities)
            {
                foreach (var attr in entity.ServerAttributes)
                {
                    var attrName = attr.Name;
                    // Same $DBID suffix test as in the update method.
                    var resIndexOf = attrName.Length - "$DBID".Length;
                    var isDBIDAttribute = false;
                    if (resIndexOf > 0)
                    {
                        isDBIDAttribute = string.Compare(attrName.Substring(resIndexOf, "$DBID".Length), "$DBID") == 0;
                    }

                    // Trusted request names are added with ValueSource.Internal, all others
                    // through the untrusted overload.
                    if (reqAttributes != null && reqAttributes.ContainsKey(attr.Name) && !Attributes.Contains(attr.Name))
                    {
                        if (trustedAttributes.Contains(attr.Name))
                        {
                            this.AddTrustedAttribute(attr, reqAttributes[attr.Name], ValueSource.Internal);
                        }
                        else
                        {
                            this.AddAttribute(attr, reqAttributes[attr.Name]);
                        }
                    }

                    var attrRole = TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(attr, OriginalEntity);

                    // The ExprForCreation text is stored as the value, except for $DBID names and
                    // names already present.
                    if (attrRole.MayBeFilledOnServerForCreation() && !string.IsNullOrEmpty(attr.ExprForCreation) && !isDBIDAttribute && !Attributes.Contains(attr.Name))
                    {
                        // значение по умолчанию из репозитория (ExprForCreation) заполняет сервер
                        this.AddTrustedAttribute(attr, attr.ExprForCreation);
                    }
                }
            }

            log.Debug("Метод CheckAttributesForCreateQuery(), выход");
        }

		#region Служебные методы для запросов на создание

		// Добавляет в запрос аттрибут ID + Отверт на случай если его нет + добавляет 
		private void AddIDAttributeForCreateQuery()
		{
			log.Debug("Метод AddIDAttributeForCreateQuery(), вход");
            // здесь без 3м слоём! явно нужны коллекции дб реквизитов у сущности
			IServerAttribute dbIDAttribute = null;
		    // Takes the DatabaseID attribute of the first entity in Entities that has one.
		    foreach (var entity in Entities)
		    {
                dbIDAttribute = entity.GetAttribute("DatabaseID");
                if (dbIDAttribute != null)
                {
                    break;
                }
		    }

		    // No entry is added if no entity has DatabaseID or the query already holds one; the
		    // value is the placeholder text with an Unknown source.
		    if (dbIDAttribute != null && !Attributes.Contains("DatabaseID")) 
		    {
				AddAttribute(dbIDAttribute, SortModes.None, true, ParentIDMacro);
			}			
			log.Debug("Метод AddIDAttributeForCreateQuery(), выход");
		}

		/// <summary>
		/// Метод для проверки и дополнения create запроса, которые включаются во внешние транзакции
		/// </summary>
		public void CheckForID()
		{
			log.Debug("Метод CheckForID(), вход");
			AddIDAttributeForCreateQuery();
		    // Recurses into each sequence query's own sequence list, but does not follow
		    // ParentQuery links. The foreach cast throws if an entry is not a WriteQuery.
		    foreach (WriteQuery parentQuery in ParentSeqQueries)
		    {
		        parentQuery.CheckForID();
		    }
			log.Debug("Метод CheckForID(), выход");
		}
        #endregion

        /// <summary>
        /// Служебные методы для запросов на обновление
        /// </summary>
        private void AddAttributeIDForUpdateQuery()
        {
            log.Debug("Метод AddAttributeIDForUpdateQuery(), вход");
            // With the UpdateKeys hint and an existing constraint, neither the DatabaseID entry
            // nor the key constraints are added.
            if (Hints.UpdateKeys && Constraint != null)
            {
                log.Info("Hints.UpdateKeys: не добавляем дополнительное ограничение по ключу");
                return;
            }
            IServerAttribute atr = null;
            foreach (IServerEntity serverEntity in Entities)
            {
                atr = serverEntity.GetAttribute("DatabaseID");
                if (atr != null)
                {
                    break;
                }
            }

            // Also skipped when an "ID" entry exists, so an explicit ID is not paired with
            // DatabaseID.
            if (atr != null && !Attributes.Contains("DatabaseID") && !Attributes.Contains("ID"))
            {
                AddAttribute(atr, SortModes.None, true, ParentIDMacro);
            }

            // Several model keys give one equality per key, each compared with the placeholder and
            // AND-ed in. Otherwise only SingleDatabaseKey is used. Each call adds the constraints
            // again.
            if (Entity.ModelKeys.Count > 1)
            {
                foreach (var key in Entity.ModelKeys)
                {
                    IAttributeConstraint constr = new AttributeConstraint(
                            ConstraintOperations.Equal, key, ParentIDMacro, false, false);

                    AddConstraint(constr);
                }
            }
            else
            {
                var dbkey = Entity.SingleDatabaseKey;
                IAttributeConstraint dbConstr = new AttributeConstraint(
                            ConstraintOperations.Equal, dbkey, ParentIDMacro, false, false);
                AddConstraint(dbConstr);
            }

            log.Debug("Метод AddAttributeIDForUpdateQuery(), выход");
        }
        /// <summary>
        /// Метод для проверки и дополнения update запроса, которые включаются во внешние транзакции
        /// </summary>
        public void CheckForUpdateQueryForID()
        {
            log.Debug("Метод CheckForUpdateQueryForID(), вход");
            // Walks each sequence root and its ParentQuery chain, but not the sequences of those
            // queries. The cast requires every visited query to be a WriteQuery.
            AddAttributeIDForUpdateQuery();
            foreach (IWriteQuery _updRoot in ParentSeqQueries)
            {
                //проходим по цепочке внешних транзакций вверх
                for (IWriteQuery curQuery = _updRoot; curQuery != null; curQuery = curQuery.ParentQuery)
                {
                    ((WriteQuery)curQuery).AddAttributeIDForUpdateQuery();
                }
            }
            log.Debug("Метод CheckForUpdateQueryForID(), выход");
        }
        /// <summary>
        /// Runs the dependency ordering on this query and on every query reached through the
        /// sequence roots and their parent chains.
        /// </summary>
        public void CheckForDep()
        {
            log.Debug("Метод CheckForDep(), вход");
            AddAttributeDepForCreateQuery();
            foreach (IWriteQuery _updRoot in ParentSeqQueries)
            {
                //проходим по цепочке внешних транзакций вверх
                for (IWriteQuery curQuery = _updRoot; curQuery != null; curQuery = curQuery.ParentQuery)
                {
                    ((WriteQuery)curQuery).AddAttributeDepForCreateQuery();
                }
            }
            log.Debug("Метод CheckForDep(), выход");
        }
        /// <summary>
        /// Removes repeated names, keeping the most derived owner, then appends names to
        /// OrderAttributes so each attribute whose value names another comes after that attribute.
        /// </summary>
        private void AddAttributeDepForCreateQuery()
        {
            log.Debug("Метод AddAttributeDepForCreateQuery(), вход");
            // A snapshot, so removals during the loop do not move the entries being compared.
            var atrs = new IAttributeEntry<IServerAttribute>[Attributes.Count];
            Attributes.CopyTo(atrs, 0);
            var tmpLst = new List<IAttributeEntry<IServerAttribute>>();
            //для дублирующихсч атрибутов оставляем только на верхней сущности!!!
            for (var i = 0; i <= Attributes.Count - 1; i++)
            {
                tmpLst.Clear();
                tmpLst.Add(atrs[i]);
                for (var j = i + 1; j <= Attributes.Count - 1; j++)
                {
                    // Collects all later entries with the same name as entry i.
                    if (atrs[i].Attribute.Name == atrs[j].Attribute.Name)
                    {
                        tmpLst.Add(atrs[j]);
                    }
                }
                if (tmpLst.Count > 1)
                {
                    var curAtr = atrs[i];
                    foreach (var atr in tmpLst)
                    {
                        // Moves to an entry only when its owner has a different name and
                        // IsSuccessorOf the current one. The removal is by name, so it acts on the
                        // shared name in the live collection.
                        if ((atr.Attribute.Owner.Name != curAtr.Attribute.Owner.Name) && (atr.Attribute.Owner.IsSuccessorOf(curAtr.Attribute.Owner)))
                        {
                            Attributes.Remove(curAtr.Attribute.Name);
                            curAtr = atr;
                        }
                    }
                }
            }

            // The second part reads the deduplicated Attributes, not the snapshot.
            foreach (var attributeEntry in Attributes)
            {
                var att = attributeEntry.Attribute;
                // Non-string values become null here, so only string values can express a
                // dependency.
                var s = attributeEntry.Value as string;
                // default(IAttribute) is null, so this only skips entries without an attribute.
                if (att != default(IAttribute))
                {
                    var role = TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(att, OriginalEntity);
                    // Attributes the server never fills are ordered as they come, with no
                    // dependency check.
                    if (!role.MayBeFilledOnServerForCreation())
                    {
                        if (!OrderAttributes.Contains(att.Name))
                            OrderAttributes.Add(att.Name);
                    }
                    else if (!StringUtils.IsDependedAttribute(s))
                    {
                        // если не отношение, не ссылка - добавляем
                        if (!OrderAttributes.Contains(att.Name))
                            OrderAttributes.Add(att.Name);
                    }
                    else
                    {
                        // -- если ссылка - то сначала те атрибуты, от которых зависит эта ссылка
                        // -- извлекаем атрибут, если есть в списке добавляем если нет ошибка в настройка репозитория
                        var attrFromRef = StringUtils.ExtractAttribute(s);
                        // The referenced attribute is placed first if it is not already ordered.
                        // If it is not in the query at all, a ServerException names the owner and
                        // attribute.
                        if (!OrderAttributes.Contains(attrFromRef))
                        {
                            if (Attributes.Contains(attrFromRef))
                                OrderAttributes.Add(attrFromRef);
                            else
                                throw new ServerException(log, "Неверная зависимость в репозитории [{0}.{1}]", att.Owner, att.Name);
                        }
                        // -- добавляем если еще не добавили (какой-то другой реквизит мог от этого
                        // другого зависить)
                        if (OrderAttributes.Contains(att.Name))
                            OrderAttributes.Remove(att.Name);
                        // Removing and re-adding moves the dependent name to the end. Example: B
                        // whose value refers to A gives ..., A, B even if B was listed earlier.
                        OrderAttributes.Add(att.Name);
                    }
                }
            }
            log.Debug("Метод AddAttributeDepForCreateQuery(), выход");
        }

        /// <summary>
        /// Plain storage for IQueryInternal callers; no method here reads it.
        /// </summary>
        bool IQueryInternal.OnlyBuildCommand { get; set; }
        /// <summary>
        /// Plain storage for the command that IQueryInternal callers set and read.
        /// </summary>
        IDbCommand IQueryInternal.Command { get; set; }
    }
}
