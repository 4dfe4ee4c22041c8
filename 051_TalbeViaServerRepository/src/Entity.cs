/*
 * Models one repository entity: its own attributes, references, view attributes, joins, children,
 * overlays and methods are registered through the Add methods, and their inherited forms are
 * rebuilt later. UpdateReferencies resolves each own member against the repository, retrying
 * members that fail until no further progress is made. UpdateOwnData copies the own collections
 * into the "all" collections and merges in each parent's merged collections, so a parent's update
 * must already have run for its All collections to be current. It then derives the key lists,
 * sorting, changed, mixed and calculated attributes, overlay views and the flat member list.
 * Parents are resolved by name through the repository; each resolved parent records this entity as
 * a direct child, which feeds the cached descendant list that IsSuccessorOf reads.
 */
namespace TalbeVia.Server.Repository
{
    #region using

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    using log4net;

    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Server.Repository.Interfaces;

    using TalbeVia.Repository;
    using TalbeVia.Repository.Interfaces;
    using Constraint = TalbeVia.Repository.Constraint;
    using IBuildable = TalbeVia.Server.Repository.Interfaces.IBuildable;

    #endregion using


    /// <summary>
    /// Сущность
    /// </summary>
    public sealed partial class Entity : IServerEntity, IEntity
    {
        #region fields/constants definitions
        /// <summary>
        /// Operation names used as keys into _operationRights by GetViewRight, GetCreateRight,
        /// GetUpdateRight and GetDeleteRight.
        /// </summary>
        public const string EntityOperationView = "View";

        public const string EntityOperationCreate = "Create";

        public const string EntityOperationUpdate = "Update";

        public const string EntityOperationDelete = "Delete";

        /// <summary>
        /// One logger for the type, used for tracing and handed to the repository exceptions so
        /// they can log themselves.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static bool NoAsserts = false;
        /// <summary>
        /// Set through the internal Module setter; both Repository getters throw while it, or its
        /// repository, is null.
        /// </summary>
        RepositoryModule _module;

        private readonly string _name;

        private string _caption;

        internal readonly bool IsTableOwner;

        private readonly string _type;

        private bool isLockable;

        private bool isAbstract;

        /// <summary>
        /// Lazily filled descendant cache owned by GetAllChildEntities; only a forced
        /// UpdateParentRelations resets it to null.
        /// </summary>
        private IList<IServerEntity> _allChildEnties = null;

        /// <summary>
        /// Names parsed from the '%'-separated parent string. The constructor leaves it null when
        /// it finds no non-empty name, while SetParents always replaces it with a list, possibly
        /// empty.
        /// </summary>
        private List<string> _parentNames;

        /// <summary>
        /// Created by the constructor when a table is given, or on the client side by
        /// UpdateOwnData; when null, the RootJoin getter falls back to the first parent.
        /// </summary>
        private RootJoin _rootJoin;

        /// <summary>
        /// Starts as an empty list; UpdateOwnData replaces it with a read-only list of the
        /// attributes flagged ModelPrimaryKey, including inherited ones.
        /// </summary>
        private IList<IServerAttribute> _modelKeys;

        /// <summary>
        /// Filled only by UpdateOwnData: either the database-key attributes or, when there are
        /// none, the same list as _modelKeys.
        /// </summary>
        private IList<IServerAttribute> _databaseKeys;

        /// <summary>
        /// Union of model and database key attributes, built by UpdateOwnData with each attribute
        /// listed once.
        /// </summary>
        private IList<IServerAttribute> _keys;

        /// <summary>
        /// Cast view over _attributes.Values; SortedList.Values is live, so attributes added later
        /// show through without rebuilding.
        /// </summary>
        readonly ReadOnlyCollectionCast<IAttribute, IServerAttribute> _attributesRO;

        private Constraint constraint;

        private IConstraint rightsConstraint;

        /// <summary>
        /// Parent entities resolved from _parentNames by AddParent; the RootJoin getter treats the
        /// first one as the main parent.
        /// </summary>
        private IList<IServerEntity> _parents = new UniqueEntityList();

        /// <summary>
        /// Optional parents resolved from optionalParentNames by UpdateOptionalParents.
        /// </summary>
        private IList<IServerEntity> optionalParents = new UniqueEntityList();

        /// <summary>
        /// Optional parents of this entity and of all its parents, keyed by entity name and merged
        /// by UpdateOwnData; it is not cleared there, so entries from earlier runs remain.
        /// </summary>
        private Dictionary<string, IServerEntity> allOptionalParents = new Dictionary<string, IServerEntity>();

        /// <summary>
        /// Names parsed from the ','-separated optional parent string; resolved to entities only by
        /// UpdateOptionalParents.
        /// </summary>
        private List<string> optionalParentNames = new List<string>();

        readonly ReadOnlyCollectionCast<IAttribute, IServerAttribute> _changedAttributesRO;

        readonly ReadOnlyCollectionCast<IAttribute, IServerAttribute> _allChangedAttributesRO;

        /// <summary>
        /// Entities that listed this one as a parent; filled by RegisterChildEntity, which
        /// AddParent calls on the parent.
        /// </summary>
        readonly IList<IServerEntity> _directChildEntities = new UniqueEntityList();

        readonly ReadOnlyCollectionCast<IEntity,IServerEntity> _directChildEntitiesRO;

        ReadOnlyCollectionCast<IAttribute, IServerAttribute> _allAttributesRO;

        ReadOnlyListCast<IAttribute, IServerAttribute> _modelKeysRO;

        ReadOnlyListCast<IAttribute, IServerAttribute> _databaseKeysRO;

        readonly ReadOnlyDictionaryCast<IAttribute, IViewAttribute, IServerViewAttribute> _allMixedAttributesRO;

        ReadOnlyCollectionCast<IViewAttribute, IServerViewAttribute> _viewAttributesRO;

        ReadOnlyListCast<IAttribute, IServerAttribute> _keysRO;

        readonly ReadOnlyCollectionCast<IReferenceAttribute, IServerReferenceAttribute> _referenciesRO;

        ReadOnlyCollectionCast<IReferenceAttribute, IServerReferenceAttribute> _allReferenciesRO;

        readonly ReadOnlyCollectionCast<IChild, IServerChild> _childsRO;

        ReadOnlyListCast<IEntity,IServerEntity> _parentsRO;

        /// <summary>
        /// Merged sort entries (inherited plus own) rebuilt by UpdateOwnData; the read-only
        /// wrappers below look at this list.
        /// </summary>
        List<ServerSortEntry> _defaultSortingAll = new List<ServerSortEntry>();
        /// <summary>
        /// Own sort entries, collected by the AddAttribute overloads that take a sort mode; each
        /// new entry is inserted at the front.
        /// </summary>
        List<ServerSortEntry> _defaultSortingSelf = new List<ServerSortEntry>();

      /// <summary>
      /// Read-only view of _defaultSortingAll; it stays valid as long as that list is changed in
      /// place, and UpdateOwnData rebuilds it in the one branch that swaps the list.
      /// </summary>
      private System.Collections.ObjectModel.ReadOnlyCollection<ServerSortEntry> _defaultSortingRO;

        ReadOnlyListCast<SortEntry, ServerSortEntry> _defaultSortingBaseRO;

        readonly ReadOnlyListCast<IOverlay, AttributeOverlay> _overlayRO;

     
        /// <summary>
        /// Created without a comparer, so unlike most lists here its keys use the default string
        /// ordering rather than RepositoryClass.EntityNameComparer.
        /// </summary>
        SortedList<string, IOperationRight> _operationRights = new SortedList<string, IOperationRight>();

        /// <summary>
        /// Read-only to callers; AddMethod changes it through its Source list, where name matching
        /// uses RepositoryClass.EntityNameComparer.
        /// </summary>
        ReadOnlyDictionary<string, TalbeVia.Repository.Interfaces.IMethod> _methods = new ReadOnlyDictionary<string, TalbeVia.Repository.Interfaces.IMethod>(new SortedList<string, TalbeVia.Repository.Interfaces.IMethod>(RepositoryClass.EntityNameComparer));

        /// <summary>
        /// Own attributes of every kind: plain, reference, linked and detail attributes added
        /// through the Add methods, keyed by name.
        /// </summary>
        SortedList<string, IServerAttribute> _attributes = new SortedList<string, IServerAttribute>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Own view attributes keyed by name; UpdateOwnData also probes it with attribute column
        /// names to pair storing attributes with display attributes.
        /// </summary>
        SortedList<string, IServerViewAttribute> viewAttributes = new SortedList<string, IServerViewAttribute>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Own attributes that store data and have no paired view attribute; rebuilt on the server
        /// side by UpdateOwnData.
        /// </summary>
        SortedList<string, IServerAttribute> changedAttributes = new SortedList<string, IServerAttribute>(RepositoryClass.EntityNameComparer);

        SortedList<string, IServerAttribute> allChangedAttributes = new SortedList<string, IServerAttribute>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Own attributes paired with the view attribute whose name equals their column; keys are
        /// ordered and matched by SortAttributeClass.
        /// </summary>
        SortedList<IAttribute, IViewAttribute> mixedAttributes = new SortedList<IAttribute, IViewAttribute>(SortAttributeClass.Instance);

        SortedList<IAttribute, IServerViewAttribute> allMixedAttributes = new SortedList<IAttribute, IServerViewAttribute>(SortAttributeClass.Instance);

        /// <summary>
        /// Own view attributes whose column matches no storing attribute; filled on the server side
        /// by UpdateOwnData.
        /// </summary>
        SortedList<string, IViewAttribute> calculatedAttributes = new SortedList<string, IViewAttribute>(RepositoryClass.EntityNameComparer);

        SortedList<string, IServerReferenceAttribute> referencies = new SortedList<string, IServerReferenceAttribute>(RepositoryClass.EntityNameComparer);

        SortedList<string, IJoin> joins = new SortedList<string, IJoin>(RepositoryClass.EntityNameComparer);

        SortedList<string, IServerChild> childs = new SortedList<string, IServerChild>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Own plus inherited attributes; UpdateOwnData replaces this instance on each run, so
        /// holders of its old Values keep an outdated list.
        /// </summary>
        SortedList<string, IServerAttribute> allAttributes = new SortedList<string, IServerAttribute>(RepositoryClass.EntityNameComparer);

        SortedList<string, IServerReferenceAttribute> allReferencies = new SortedList<string, IServerReferenceAttribute>(RepositoryClass.EntityNameComparer);

        SortedList<string, IJoin> allJoins = new SortedList<string, IJoin>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Own plus inherited children; a Dictionary, so unlike the sorted "all" lists its
        /// enumeration order is not sorted by name.
        /// </summary>
        Dictionary<string, IServerChild> allChilds = new Dictionary<string, IServerChild>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Flat list of attributes, children and own view attributes, rebuilt by UpdateOwnData and
        /// scanned by GetAllGroupMembers.
        /// </summary>
        List<IDataMember> allMembers = new List<IDataMember>();

        /// <summary>
        /// Children registered through AddAgr; UpdateOwnData clears it, so it holds only what was
        /// added after the last update.
        /// </summary>
        ArrayList allAggregation = new ArrayList();

        /// <summary>
        /// Own overlays in the order AddOverlay received them; applied only when ApplyOverlays
        /// runs.
        /// </summary>
        readonly List<AttributeOverlay> _overlays = new List<AttributeOverlay>();

        /// <summary>
        /// Parents' overlays followed by own ones, keyed by name, so an own overlay replaces an
        /// inherited one of the same name.
        /// </summary>
        readonly SortedList<string, AttributeOverlay> _allOverlays = new SortedList<string, AttributeOverlay>(RepositoryClass.EntityNameComparer);

        /// <summary>
        /// Attribute and overlay pairs keyed by attribute name, returned by GetAttributeView in
        /// place of the bare attribute.
        /// </summary>
        readonly SortedList<string, AttributeView> _attributeViews = new SortedList<string, AttributeView>(RepositoryClass.EntityNameComparer);

        bool _limitLists; 

        /// <summary>
        /// Set back to true at the start of UpdateOwnData; while false, IsValid reports false and
        /// Repair does nothing.
        /// </summary>
        private bool isValid = true;

        /// <summary>
        /// Attributes with a non-negative AutoSearchIndex, sorted by UpdateOwnData by that index
        /// and then by name.
        /// </summary>
        private List<IAttribute> _autoSearchAttributes = new List<IAttribute>();
        #endregion


        #region constructors

        /// <summary>
        /// Stores the loaded definition: it checks the name, trims the type, sets the caption and
        /// usage, parses the category, creates and registers the root join when a table is given,
        /// and splits the parent names. Parent and optional parent names are only recorded here and
        /// are resolved to entities later. The parent string must not be null because it is split
        /// without a check, while a null optional parent string yields no names.
        /// </summary>
        public Entity(string name, bool isAbstract, string table, string tableAlias, string view, string parent,
                      string optionalParents, string caption,
                      string category, string type, bool isLockable, bool isTableOwner, MemberUsage usage, bool limitLists)
        {
            log.DebugFormat("Конструктор, вход name=[{0}]", name);

            _modelKeys = new List<IServerAttribute>();
            // An empty or null name is rejected here, because the name is the key under which the
            // repository and the name comparers find the entity.
            if (string.IsNullOrEmpty(name))
                throw new RepositoryLoadingException("Пустое имя сущности", log);
            _name = name;
            _type = type == null ? null : type.Trim();
            this.isLockable = isLockable;
            _caption = StringUtils.GetValue(caption, name);
            IsTableOwner = isTableOwner;
            Usage = usage;
            _limitLists = limitLists;

            // A missing category defaults to Enumeration; an unknown one is logged and stored as
            // (ObjectCategory)(-1) instead of failing the load, e.g. "Foo" gives -1.
            if (String.IsNullOrEmpty(category))
                    Category = ObjectCategory.Enumeration;
            else
            {
                // Enum.IsDefined with a string matches a member name exactly, including case, so a
                // differently cased name takes the error branch.
                if (Enum.IsDefined(typeof(ObjectCategory), category) == false)
                {
                    log.Error("Недопустимое значение при установке свойства сущности Category = " + category);
                    Category = (ObjectCategory)(-1);
                }
                else
                {
                    Category = EnumHelper.Parse<ObjectCategory>(category);
                }
            }
            this.isAbstract = isAbstract;

            if (!string.IsNullOrEmpty(table))
            {
                // The root join is also registered in joins under its alias, so Joins lists it and
                // the RootJoin setter can find and remove it.
                _rootJoin = new RootJoin(this, table, tableAlias, view);

                joins.Add(_rootJoin.Alias, _rootJoin);
            }

            // Empty segments from leading, trailing or doubled separators are skipped, and
            // repeated names are kept once, e.g. "A%%B%A" gives [A, B].
            string[] array = parent.Split(char.Parse("%"));
            foreach (string s in array)
            {
                if (s != "")
                {
                    if (_parentNames == null)
                    {
                        _parentNames = new List<string>();
                        _parentNames.Add(s);
                    }
                    else
                    {
                        if (!_parentNames.Contains(s))
                        {
                            _parentNames.Add(s);
                        }
                    }
                }
            }

            // These wrappers sit over live SortedList value views or lists that are changed in
            // place, so they track later additions; the ones over lists that UpdateOwnData
            // replaces are rebuilt there.
            _attributesRO = new ReadOnlyCollectionCast<IAttribute, IServerAttribute>(_attributes.Values);

            _referenciesRO = new ReadOnlyCollectionCast<IReferenceAttribute, IServerReferenceAttribute>(referencies.Values);

            _allReferenciesRO = new ReadOnlyCollectionCast<IReferenceAttribute, IServerReferenceAttribute>(allReferencies.Values);

            _childsRO = new ReadOnlyCollectionCast<IChild, IServerChild>(childs.Values);

            _parentsRO = new ReadOnlyListCast<IEntity, IServerEntity>(_parents);

            _changedAttributesRO = new ReadOnlyCollectionCast<IAttribute, IServerAttribute>(changedAttributes.Values);

            _allChangedAttributesRO = new ReadOnlyCollectionCast<IAttribute, IServerAttribute>(allChangedAttributes.Values);

            _directChildEntitiesRO = new ReadOnlyCollectionCast<IEntity, IServerEntity>(_directChildEntities);

            _allAttributesRO = new ReadOnlyCollectionCast<IAttribute, IServerAttribute>(allAttributes.Values);

            _modelKeysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_modelKeys);

            _databaseKeysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_databaseKeys);

            _allMixedAttributesRO = new ReadOnlyDictionaryCast<IAttribute, IViewAttribute, IServerViewAttribute>(allMixedAttributes);

            _viewAttributesRO = new ReadOnlyCollectionCast<IViewAttribute, IServerViewAttribute>(viewAttributes.Values);

            _keysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_keys);

            // Both sorting views wrap _defaultSortingAll, which is empty until UpdateOwnData fills
            // it.
            _defaultSortingRO = _defaultSortingAll.AsReadOnly();

            _defaultSortingBaseRO = new ReadOnlyListCast<SortEntry, ServerSortEntry>(_defaultSortingAll);
            _overlayRO = new ReadOnlyListCast<IOverlay, AttributeOverlay>(_overlays);

            // Whitespace-only tokens are skipped and the others are kept untrimmed and once each,
            // e.g. "A, B,A" gives ["A", " B"].
            string[] optTokens = optionalParents != null ? optionalParents.Split(char.Parse(",")) : new string[]{};
            foreach (string token in optTokens)
            {
                if (!string.IsNullOrWhiteSpace(token))
                {
                    if (optionalParentNames == null)
                        optionalParentNames = new List<string>();

                    if (!optionalParentNames.Contains(token))
                        optionalParentNames.Add(token);
                }
            }

            log.Debug("Конструктор, выход");
        }
        #endregion

        #region public properties
        public MemberUsage Usage { get; private set; } 

        internal RepositoryModule Module
        {
            set
            {
                _module = value;
            }
        }

        /// <summary>
        /// Throws until the module and its repository are attached, rather than returning null.
        /// </summary>
        IRepository IEntity.Repository
        {
            get
            {
                if (_module == null || _module.Repository == null)
                {
                    throw new RepositoryException("Сущность не связанна ни с одном из загруженных репозитариев.", log);
                }

                return _module.Repository;
            }
        }

        /// <summary>
        /// Публичное свойство, которое возвращает значение поля _modelKeys
        /// </summary>
        public IList<IServerAttribute> ModelKeys
        {
            // Before UpdateOwnData this is the initial empty list; afterwards it is a read-only
            // list that includes inherited model keys.
            get
            {
                return _modelKeys;
            }
        }

        public IList<IServerAttribute> DatabaseKeys
        {
            get
            {
                return _databaseKeys;
            }
        }
        public IList<IServerAttribute> Keys
        {
            get
            {
                return _keys;
            }
        }

        /// <summary>
        /// Succeeds only when there is exactly one model key; composite keys and entities without
        /// keys throw.
        /// </summary>
        public IServerAttribute SingleModelKey
        {
            get
            {
                if (_modelKeys != null && _modelKeys.Count == 1)
                    return _modelKeys[0];

                throw new RepositoryException("Ожидался простой ключ, entity " + _name, log);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
            }
        }

        public ObjectCategory Category { get; private set; }

        public System.Collections.Generic.ICollection<string> ParentNames
        {
            get
            {
                // Can be null when the entity was constructed with no parent names and SetParents
                // was never called.
                return _parentNames;
            }
        }

        IList<IEntity> IEntity.Parents
        {
            get
            {
                return _parentsRO;
            }
        }

        public IList<ServerSortEntry> DefaultSorting
        {
            get
            {
                return _defaultSortingRO;
            }
        }

        /// <summary>
        /// Looks in allReferencies, so inherited references are found after UpdateOwnData; unknown
        /// names give null.
        /// </summary>
        public IServerReferenceAttribute GetReference(string name)
        {
            IServerReferenceAttribute attribute;
            allReferencies.TryGetValue(name, out attribute);
            return attribute;
        }

        /// <summary>
        /// Scans allAttributes in key order and compares columns ignoring case; the first match
        /// wins, and with no match the default pair's Value is null.
        /// </summary>
        public IServerAttribute GetAttributeByColumnName(string columnName)
        {
            return allAttributes.FirstOrDefault(a => StringUtils.EqualsIgnoringCase(a.Value.Column, columnName)).Value;
        }

        public bool LimitLists
        {
            get
            {
                return _limitLists;
            }
        }

        #region parent entity

        /// <summary>
        /// Публичное свойство, которое возвращает значение поля optionalParents
        /// </summary>
        public IEnumerable<IServerEntity> OptionalParents
        {
            // Filled only by UpdateOptionalParents, which UpdateOwnData calls.
            get
            {
                return optionalParents;
            }
        }

       /// <summary>
       /// Публичное свойство, которое возвращает значение поля allOptionalParents
       /// </summary>
       public IEnumerable<IServerEntity> AllOptionalParents
       {
          get
          {
             // Includes optional parents inherited from parents, not only this entity's own.
             return allOptionalParents.Values;
          }
       }

        public ICollection<string> OptionalParentNames
        {
            get
            {
                return optionalParentNames;
            }
        }

        public ICollection<IEntity> DirectChildEntities
        {
            get
            {
                return _directChildEntitiesRO;
            }
        }
        #endregion

        public bool Abstract
        {
            get
            {
                return isAbstract;
            }
        }

        /// <summary>
        /// Таблица сущности (при множественном наследовании прародительская)
        /// </summary>
        public IJoin RootJoin
        {
            // An entity without its own table uses the root join of its first parent, recursively,
            // so in multiple inheritance the first listed parent decides the table.
            get
            {
                if (_rootJoin == null && _parents != null && _parents.Count > 0)
                    return _parents[0].RootJoin;
                return _rootJoin;
            }
            // Removes the first RootJoin found in joins and stops at once, which also avoids
            // enumerating the list after it has been changed; a value that is not a RootJoin fails
            // the cast.
            internal set
            {
                foreach (KeyValuePair<string, IJoin> kvp in joins)
                {
                    if (kvp.Value is RootJoin)
                    {
                        joins.Remove(kvp.Value.Alias);
                        break;
                    }
                }
                _rootJoin = (value == null) ? null : (RootJoin)value;
            }
        }

        /// <summary>
        /// True only when model and database keys have the same count and the same columns position
        /// by position, compared exactly, e.g. "ID" and "id" differ. It needs UpdateOwnData to have
        /// set _databaseKeys.
        /// </summary>
        public bool CanUseDBID
        {
            get
            {
                if (_modelKeys.Count != _databaseKeys.Count)
                {
                    return false;
                }
                for (int i = 0; i < _modelKeys.Count; i++)
                {
                    if (_modelKeys[i].Column != _databaseKeys[i].Column)
                        return false;
                }
                return true;
            }
        }

        IAttribute IEntity.SingleModelKey
        {
            get { return SingleModelKey; }
        }

        IList<IAttribute> IEntity.ModelKeys
        {
            get { return _modelKeysRO; }
        }

        IAttribute IEntity.SingleDatabaseKey
        {
            get { return SingleDatabaseKey; }
        }

        IList<IAttribute> IEntity.Keys
        {
            get { return _keysRO; }
        }

        /// <summary>
        /// Succeeds only when exactly one database key exists; otherwise throws with the entity
        /// name.
        /// </summary>
        public IServerAttribute SingleDatabaseKey
        {
            get
            {
                if (_databaseKeys != null && _databaseKeys.Count == 1)
                    return _databaseKeys[0];

                throw new RepositoryException("Ожидался простой ключ, entity " + _name, log);
            }
        }

        IList<IAttribute> IEntity.DatabaseKeys
        {
            get { return _databaseKeysRO; }
        }

        #endregion



        #region public methods

        public ICollection<IOperationRight> OperationRights
        {
            get
            {
                // Values of the sorted list are a live view, so rights added later appear without
                // a new call.
                return _operationRights.Values;
            }
        }

        /// <summary>
        /// Свойство, которое возвращает список атрибутов сущности.
        /// </summary>
        public ICollection<IAttribute> Attributes
        {
            // Own attributes only; AllAttributes adds the inherited ones.
            get
            {
                return _attributesRO;
            }
        }

        public ICollection<IViewAttribute> ViewAttributes
        {
            get
            {
                return _viewAttributesRO;
            }
        }
        /// <summary>
        /// Свойство возвращает список аттрибутов, фактически хранящихся в сущности, т.е. без учета атрибутов для представлений.
        /// </summary>
        public ICollection<IAttribute> ChangedAttributes
        {
            get
            {
                return _changedAttributesRO;
            }
        }

        /// <summary>
        /// Свойство возвращает список аттрибутов, фактически хранящихся в сущности, т.е. без учета атрибутов для представлений.
        /// </summary>
        public ICollection<IAttribute> AllChangedAttributes
        {
            get
            {
                return _allChangedAttributesRO;
            }
        }

        public IDictionary<IAttribute, IViewAttribute> MixedAttributes
        {
            get
            {
                return mixedAttributes;
            }
        }

        /// <summary>
        /// Looks only in this entity's own attributes, so an inherited attribute of that name gives
        /// null.
        /// </summary>
        public IServerAttribute GetOnlyThisEntityAttribute(string name)
        {
            IServerAttribute attribute;
            _attributes.TryGetValue(name, out attribute);
            return attribute;
        }

        IDictionary<IAttribute, IViewAttribute> IEntity.AllMixedAttributes
        {
            get { return _allMixedAttributesRO; }
        }

        public ICollection<IViewAttribute> CalculatedAttributes
        {
            get
            {
                // Returns the live values of the list, which UpdateOwnData clears and refills.
                return calculatedAttributes.Values;
            }
        }

        public ICollection<IReferenceAttribute> Referencies
        {
            get
            {
                return _referenciesRO;
            }
        }

        public ICollection<IJoin> Joins
        {
            get
            {
                return joins.Values;
            }
        }

        public ICollection<IChild> Childs
        {
            get
            {
                return _childsRO;
            }
        }

        public ICollection<IReferenceAttribute> AllReferencies
        {
            get
            {
                return _allReferenciesRO;
            }
        }

        public IList<IJoin> AllJoins
        {
            get
            {
                // Reads the field on each call, so it sees the list that UpdateOwnData installs.
                return allJoins.Values;
            }
        }

        public IEnumerable<IChild> AllChilds
        {
            get
            {
                return allChilds.Values;
            }
        }

        public ICollection<IDataMember> AllMembers
        {
            get
            {
                return allMembers;
            }
        }

        public IDictionary<string, TalbeVia.Repository.Interfaces.IMethod> Methods
       {
           get
           {
               return _methods;
           }
       }

        public IConstraint Constraint
        {
            get
            {
                return constraint;
            }
            internal set
            {
                constraint = value as Constraint;
            }
        }

        public IConstraint RightConstraint
       {
           get
           {
               return rightsConstraint;
           }
           internal set
           {
               rightsConstraint = value;
           }
       }

        IList<SortEntry> IEntity.DefaultSorting
        {
            get { return _defaultSortingBaseRO; }
        }

        public string Type
        {
            get
            {
                return _type;
            }
        }

        public bool IsLockable
        {
            get
            {
                return isLockable;
            }
            internal set
            {
                isLockable = value;
            }
        }

        public ICollection AllAggregation
        {
            get
            {
                return allAggregation;
            }
        }

        public ICollection<IAttribute> AllAttributes
        {
            get
            {
                return _allAttributesRO;
            }
        }

        /// <summary>
        /// Returns null for an operation with no registered right instead of throwing.
        /// </summary>
        public IOperationRight GetOperationRight(string name)
        {
            if (_operationRights.ContainsKey(name) == false)
                return null;
            return _operationRights[name];
        }

        public IOperationRight GetViewRight()
        {
            return GetOperationRight(EntityOperationView);
        }

        public IOperationRight GetCreateRight()
        {
            return GetOperationRight(EntityOperationCreate);
        }

        public IOperationRight GetUpdateRight()
        {
            return GetOperationRight(EntityOperationUpdate);
        }

        public IOperationRight GetDeleteRight()
        {
            return GetOperationRight(EntityOperationDelete);
        }

        public IServerChild GetChild(string name)
        {
            IServerChild child;

            allChilds.TryGetValue(name, out child);
            return child;
        }

        IChild IEntity.GetChild(string name)
        {
            return GetChild(name);
        }

        IAttribute IEntity.GetAttribute(string name)
        {
            return GetAttribute(name);
        }

        /// <summary>
        /// Same column lookup as the public GetAttributeByColumnName, exposed under the interface
        /// return type.
        /// </summary>
        IAttribute IEntity.GetAttributeByColumnName(string columnName)
        {
            return allAttributes.FirstOrDefault(a => StringUtils.EqualsIgnoringCase(a.Value.Column, columnName)).Value;
        }

        /// <summary>
        /// Checks members in a fixed order: own and inherited attributes, then own view attributes,
        /// then own and inherited children; the first hit wins, and null means none matched.
        /// </summary>
        public IDataMember GetMember(string memberName)
        {
            if (allAttributes.ContainsKey(memberName))           
                return allAttributes[memberName];                            
            if (viewAttributes.ContainsKey(memberName))            
                return viewAttributes[memberName];            
            if (allChilds.ContainsKey(memberName))            
                return allChilds[memberName];            
            return null;
        }

        public TalbeVia.Repository.Interfaces.IMethod GetMethod(string methodName)
        {
            TalbeVia.Repository.Interfaces.IMethod method;
            _methods.TryGetValue(methodName, out method);
            return method;
        }

        IAttribute IEntity.GetOnlyThisEntityAttribute(string name)
        {
            return GetOnlyThisEntityAttribute(name);
        }

        public IViewAttribute GetCalculatedAttribute(string name)
        {
            if (calculatedAttributes.ContainsKey(name) == false)
                return null;
            return calculatedAttributes[name];
        }

        IReferenceAttribute IEntity.GetReference(string name)
        {
            return GetReference(name);
        }

        /// <summary>
        /// An empty table name means the root join, possibly inherited; any other value is looked
        /// up by alias in allJoins.
        /// </summary>
        public IJoin GetJoin(string table)
        {
            if (String.IsNullOrEmpty(table))
                return RootJoin;
            // allJoins holds inherited joins only on the server side, so on the client side a
            // parent's alias is not found here.
            return allJoins.GetByKey(table);
        }

        /// <summary>
        /// Публичное свойство, которое возвращает значение поля _parents
        /// </summary>
        public IList<IServerEntity> Parents
        {
            // The mutable list itself; adding to it directly does not register this entity as a
            // child of the new parent, which AddParent does.
            get { return _parents; }
        }

        /// <summary>
        /// Метод, возвращающий члены сущности, входящие в группу
        /// </summary>
        /// <param name="group"></param>
        public ICollection<IDataMember> GetAllGroupMembers(string group)
        {
            // Filters allMembers, so the result reflects the last UpdateOwnData run; the new list
            // is the caller's to keep.
            log.Debug("Метод GetAllGroupMembers, вход");
            List<IDataMember> result = new List<IDataMember>();
            foreach (IDataMember member in allMembers)
            {
                if (member.IsMemberOfGroup(group))
                {
                    result.Add(member);
                }
            }
            log.Debug("Метод GetAllGroupMembers, выход");
            return result;
        }

        /// <summary>
        /// True when the argument is this instance, has the same name under
        /// RepositoryClass.EntityNameComparer, or is an Entity whose descendant list contains this.
        /// An entity without parent names returns false after the name check, and a non-Entity
        /// implementation is never an ancestor here.
        /// </summary>
        public bool IsSuccessorOf(IEntity entity)
        {
            if (this == entity)
                return true;

            if (entity == null)
                return false;

            if (RepositoryClass.EntityNameComparer.Equals(entity.Name, this.Name ))
                return true;

            if (ParentNames == null)
                return false;

            Entity serverTypeEntity = entity as Entity;
            if (serverTypeEntity == null)
                return false;

            if (serverTypeEntity.GetAllChildEntities().Contains(this))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the overlaid view when an overlay applies to that name, otherwise the plain
        /// attribute, possibly inherited.
        /// </summary>
        public IAttribute GetAttributeView(string name)
        {
            AttributeView attrView;
            if (_attributeViews.TryGetValue(name, out attrView))
            {
                return attrView; 
            }
            return GetAttribute(name);
        }

        public TalbeVia.Repository.Interfaces.IOverlay GetOverlay(string name)
        {
            AttributeOverlay overlay;
            _allOverlays.TryGetValue(name, out overlay);
            return overlay;
        }

        public IList<IOverlay> Overlays
        {
            get
            {
                return _overlayRO;
            }
        }

      public ICollection<IAttribute> AutoSearchAttributes
      {
         get
         {
            return _autoSearchAttributes;
         }
      }

      /// <summary>
      /// Метод, который обновляет список атрибутов для всей иерархии сущности.
      /// </summary>
      public void UpdateOwnData(
         IServerRepository repository,
         bool forServer)
      {
         // Rebuilds the merged state in a set order: copy own collections, resolve parents and
         // optional parents, merge parent collections and sorting, apply overlays, then derive
         // members, keys, changed, mixed and calculated attributes. The merge reads each parent's
         // collections as they are now, so parents have to be updated first. forServer decides
         // whether inherited joins and the changed, mixed and calculated lists are built.
         log.Debug("Метод UpdateOwnData, вход");

         isValid = true;

            System.StringComparer comparer = RepositoryClass.EntityNameComparer;

            // A fresh copy of the own list, so members merged by an earlier run are dropped; the
            // wrapper is rebuilt because it pointed at the replaced list.
            allAttributes = new SortedList<string, IServerAttribute>(_attributes, comparer);
            _allAttributesRO = new ReadOnlyCollectionCast<IAttribute, IServerAttribute>(allAttributes.Values);

            allReferencies = new SortedList<string, IServerReferenceAttribute>(referencies, comparer);
            _allReferenciesRO = new ReadOnlyCollectionCast<IReferenceAttribute, IServerReferenceAttribute>(allReferencies.Values);

            // allJoins and allChilds have no wrapper to rebuild, since AllJoins and AllChilds read
            // the fields on each call.
            allJoins = new SortedList<string, IJoin>(joins, comparer);

            allChilds = new Dictionary<string, IServerChild>(childs, comparer);

            // Not forced, so parents already linked stay and only names not yet resolved are added
            // and registered.
            UpdateParentRelations(repository, false);
            UpdateOptionalParents(repository);

            // Own optional parents go in first; since the dictionary is keyed by name, a name
            // already present keeps its first entity.
            foreach (IServerEntity optParent in this.OptionalParents)
            {
               if (this.allOptionalParents.ContainsKey(optParent.Name) == false)
                  this.allOptionalParents.Add(optParent.Name, optParent); 
            }

            if (_parents != null && _parents.Count > 0)
            {
                // Cleared in place rather than replaced, so the read-only sorting views built
                // earlier remain valid.
                _defaultSortingAll.Clear();
                foreach (IServerEntity parentEntity in _parents)
                {
                    // The parent's merged collections are used, which is why the parent has to be
                    // updated before this entity.
                    AddMembers(allAttributes, parentEntity.AllServerAttributes);
                    AddMembers(allReferencies, parentEntity.AllServerReferencies);
                    AddMembers(allChilds, parentEntity.AllServerChilds);

                   foreach (IServerEntity optParent in parentEntity.AllOptionalParents)
                   {
                      if (this.allOptionalParents.ContainsKey(optParent.Name) == false)
                         this.allOptionalParents.Add(optParent.Name, optParent);
                   }

                    // Inherited joins are taken only on the server side and only when the alias is
                    // free, so an own join wins an alias clash.
                    foreach (IJoin join in parentEntity.AllJoins)
                    {
                        if (allJoins.ContainsKey(join.Alias) == false)
                            if (forServer)
                                allJoins.Add(join.Alias, join);
                    }
                    foreach (ServerSortEntry sortEntry in parentEntity.DefaultSorting)
                    {
                        // A parent's entry is kept only when the name still maps to that very
                        // attribute object, so an attribute redefined by this entity or taken from
                        // an earlier parent drops the inherited entry.
                        if (ReferenceEquals(allAttributes[sortEntry.Attribute.Name], sortEntry.Attribute))
                        {
                           _defaultSortingAll.Insert(0, sortEntry);//подразумеваем, что у парентов в SortEntry ссылки на их же сущности
                        }
                    }
                }
                // Own entries are appended after the inherited ones, though the name sort below
                // sets the final order.
                _defaultSortingAll.AddRange(_defaultSortingSelf);
            }
            else
            {
                // With no parents, the combined list becomes a copy of the own list, and the
                // read-only views are rebuilt over it.
                _defaultSortingAll = new List<ServerSortEntry>(_defaultSortingSelf);
                _defaultSortingRO = _defaultSortingAll.AsReadOnly();
                _defaultSortingBaseRO = new ReadOnlyListCast<SortEntry, ServerSortEntry>(_defaultSortingAll);
            }

            // The final order is by attribute name ignoring case, so insertion order does not
            // survive, e.g. entries for "name", "Code" and "id" end as Code, id, name.
            if (_defaultSortingAll.Count > 1)
            {
                _defaultSortingAll.Sort(0, _defaultSortingAll.Count, SortEntryClass.Instance);
            }

            // Runs after the merge because overlays are matched against allAttributes, which now
            // includes inherited attributes, and because parents' views are copied in.
            ApplyOverlays();

            {
                //For client side we need to create root join if there are no parents.

                if (!forServer)
                {
                    // On the client side an entity with neither its own table nor parents gets an
                    // empty root join, so RootJoin does not return null there.
                    if (_rootJoin == null)
                    {
                        if (_parents == null || _parents.Count == 0)
                        {
                          _rootJoin = new RootJoin(this, "", "");
                        }
                    }
                }

                // Rebuilt in a fixed order: merged attributes, then merged children, then own view
                // attributes.
                allMembers.Clear();

                foreach (IAttribute attr in allAttributes.Values)
                    allMembers.Add(attr);

                foreach (IChild child in allChilds.Values)
                    allMembers.Add(child);

                foreach (IViewAttribute viewAttr in viewAttributes.Values)
                    allMembers.Add(viewAttr);

                allAggregation.Clear();

                // Model keys follow allAttributes name order; database keys are keyed by column,
                // so two database-key attributes on one column keep only the last one; keys
                // collects each key attribute once.
                List<IServerAttribute> modelKeys = new List<IServerAttribute>(8);
                Dictionary<string, IServerAttribute> dbKeys = new Dictionary<string, IServerAttribute>(8);
                Dictionary<IServerAttribute, object> keys = new Dictionary<IServerAttribute, object>(8);
                _autoSearchAttributes.Clear();

                foreach (IServerAttribute attribute in allAttributes.Values)
                {
                    if (attribute.ModelPrimaryKey)
                    {
                        modelKeys.Add(attribute);
                        keys[attribute] = 1;
                    }
                    if (attribute.DatabasePrimaryKey)
                    {
                        dbKeys[attribute.Column] = attribute;
                        keys[attribute] = 1;
                    }
                    // A negative AutoSearchIndex excludes the attribute; ties on the index are
                    // broken by name ignoring case, e.g. (1,"b"), (0,"z"), (1,"A") sort as z, A,
                    // b.
                    if (attribute.AutoSearchIndex >= 0)
                    {
                       _autoSearchAttributes.Add(attribute);
                    }
                }
                _autoSearchAttributes.Sort((x, y) =>
                {
                    int result = x.AutoSearchIndex.CompareTo(y.AutoSearchIndex);
                    if (result == 0)
                    {
                        result = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                    }
                    return result;
                });

                 // From here on ModelKeys returns a read-only list, so callers cannot add to it.
                 _modelKeys = modelKeys.AsReadOnly();
                _modelKeysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_modelKeys);
                // Without declared database keys the model keys serve as database keys, and a
                // calculated model key is then rejected with an exception.
                if (dbKeys.Count == 0)
                {
                    _databaseKeys = _modelKeys;
                    _databaseKeysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_databaseKeys);
                    foreach (IAttribute a in _databaseKeys)
                    {
                        if (a.Calculated)
                        {
                            throw new RepositoryException("У сущности " + _name + " вычисляемый модельный ключ, но не объявлен базаданческий", log);
                        }
                    }
                }
                else
                {
                    // A snapshot array, so changes to the temporary dictionary after this line
                    // would not show.
                    _databaseKeys = GetReadOnlyValues(dbKeys.Values);
                    _databaseKeysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_databaseKeys);
                }
                if (_modelKeys.Count == 1 && _databaseKeys.Count == 0)
                {
                    throw new RepositoryException("У сущности " + _name + " простой модельный ключ, но нет базаданческого", log);
                }
                // An entity listing itself as an optional parent gets a warning for each model key
                // it defines itself, naming its root table.
                if (optionalParents.Contains(this))
                {
                    foreach (IAttribute ak in _modelKeys)
                    {
                        if (ak.Owner == this)
                        {
                            log.WarnFormat("Модельный ключ `{0}` определен в опциональной сущности `{1}`. Необходимо гарантировать запись в опциональной таблице `{2}`",
                                ak.Name, this.Name, this.RootJoin.Table);
                        }
                    }
                }

                _keys = GetReadOnlyValues(keys.Keys);
                _keysRO = new ReadOnlyListCast<IAttribute, IServerAttribute>(_keys);

                changedAttributes.Clear();

                mixedAttributes.Clear();

                // Server only: each own attribute except detail attributes is sorted into changed
                // or mixed. Linked attributes always count as changed; others are mixed when a
                // view attribute is named like their column, e.g. column STATUS_ID and a view
                // attribute named STATUS_ID form a pair.
                if (forServer)
                {
                    foreach (IServerAttribute attr in _attributes.Values)
                    {
                        if (attr is DetailAttribute)
                            continue;

                        if (attr is LinkedAttribute)
                        {
                            changedAttributes.Add(attr.Name, attr);
                            continue;
                        }
                        // Определить атрибуты которые хранят данные, и базируются на полях, которые хранят строки
                        // для совместного отображения
                        // (модер.атр.)
                        if (!viewAttributes.ContainsKey(attr.Column))
                            changedAttributes.Add(attr.Name, attr);
                        else
                            mixedAttributes.Add(attr, viewAttributes[attr.Column]);
                        //(строковый атрибут для отображения)
                    }
                }

                calculatedAttributes.Clear();

                // A view attribute becomes calculated when no merged attribute other than detail
                // and linked ones shares its column, compared after upper-casing. The loop
                // variable type casts each view attribute to ViewAttribute.
                if (forServer)
                {
                    foreach (ViewAttribute viewAttr in viewAttributes.Values)
                    {
                        bool collision = false;
                        foreach (IAttribute attr in allAttributes.Values)
                        {
                            if (attr is DetailAttribute || attr is LinkedAttribute)
                                continue;

                            if (attr.Column.ToUpper() == viewAttr.Column.ToUpper())
                                collision = true;
                        }
                        if (collision == false)
                            calculatedAttributes.Add(viewAttr.Name, viewAttr);
                    }
                }

                allChangedAttributes.Clear();

                allMixedAttributes.Clear();

                // Same split as above but over merged attributes, still paired only with this
                // entity's own view attributes.
                if (forServer)
                {
                    foreach (IServerAttribute attr in allAttributes.Values)
                    {
                        if (attr is DetailAttribute)
                            continue;
                        if (attr is LinkedAttribute)
                        {
                            allChangedAttributes.Add(attr.Name, attr);
                            continue;
                        }
                        // Определить атрибуты которые хранят данные, и базируются на полях, которые хранят строки
                        // для совместного отображения
                        // (модер.атр.)
                        if (!viewAttributes.ContainsKey(attr.Column))
                            allChangedAttributes.Add(attr.Name, attr);
                        else
                            allMixedAttributes.Add(attr, viewAttributes[attr.Column]);
                        //(строковый атрибут для отображения)
                    }
                }

                // Each own view attribute updates itself against the repository; the cast requires
                // the concrete ViewAttribute type.
                foreach (IServerViewAttribute viewAttr in viewAttributes.Values)
                    ((ViewAttribute)viewAttr).UpdateData(repository);

                _viewAttributesRO = new ReadOnlyCollectionCast<IViewAttribute, IServerViewAttribute>(viewAttributes.Values);

                log.Debug("Метод UpdateOwnData, выход");
            }
        }

      /// <summary>
      /// Resolves each parent name through the repository and links the ones not yet present
      /// through AddParent. A forced call first drops the parent list, its wrapper and the
      /// descendant cache so the list is rebuilt from scratch. An unknown parent name is registered
      /// as a validation error instead of being thrown, and the remaining names are still
      /// processed.
      /// </summary>
      internal void UpdateParentRelations(
          IServerRepository repository,
            bool forced)
        {
            if (forced)
            {
                _parents = null;
                _parentsRO = null;
                _allChildEnties = null;
            }
            // Прописать старых предков
            if (ParentNames != null)
            {
                foreach (string parentName in ParentNames)
                {
                    if (!string.IsNullOrEmpty(parentName))
                    {
                        IServerEntity parentEntity = repository.GetEntity(parentName);
                        if (parentEntity == null)
                        {
                            RepositoryClass.RegisterValidationError(this, log, "Не удалось найти родительскую сущность '" + parentName + "' для сущности '"
                                                                            + _name + "'");
                        }
                        else if (_parents == null || !_parents.Contains(parentEntity))
                        {
                            if (this._parents == null)
                            {
                                this._parents = new UniqueEntityList();
                                _parentsRO = new ReadOnlyListCast<IEntity, IServerEntity>(_parents);
                            }
                            AddParent(parentEntity);
                        }
                    }
                }
            }
        }
        private void UpdateOptionalParents(IServerRepository repository)
        {
            // Each name must resolve and be either this entity's own name or one of its direct
            // parent names; violations are registered as validation errors. When there are no
            // parent names, any resolvable name is accepted, e.g. with parents "A%B" the names B
            // and the entity's own name pass while C fails.
            if (optionalParentNames != null)
            {
                foreach (string optionalParentName in optionalParentNames)
                {
                    if (!string.IsNullOrEmpty(optionalParentName))
                    {
                        IServerEntity optionalParentEntity = repository.GetEntity(optionalParentName);
                        if (optionalParentEntity == null)
                        {
                            RepositoryClass.RegisterValidationError(this, log, "Не удалось найти опциональную родительскую сущность '" + optionalParentName + "' для сущности '"
                                                                            + _name + "'");
                        }
                        else if (optionalParentName != _name && _parentNames!= null && !_parentNames.Contains(optionalParentName))
                        {
                             RepositoryClass.RegisterValidationError(this, log, "Опциональная родительская сущность '" + optionalParentName + "' отсутствует в списке ближайших предков и отлична от самой сущности '"
                                                                            + _name + "'");
                        }
                        else if (!optionalParents.Contains(optionalParentEntity))
                        {
                            if (optionalParents == null)
                                optionalParents = new UniqueEntityList();
                            optionalParents.Add(optionalParentEntity);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Метод, обновляющий ссылки на внешние сущности всех атрибутов сущностей и 
        /// сортировку
        /// </summary>
        /// <param name="repository"></param>
        public void UpdateReferencies(
         IServerRepository repository,
         bool forServer)
        { 
            // Resolves joins (server only), plain attributes, then linked attributes, constraints
            // (server only) and children. Members whose UpdateData returns false are retried in
            // rounds; a round that fixes none of them throws, e.g. 3 failures, then 2, then 2
            // again ends in the exception.
            log.Debug("Метод UpdateOwnData, вход");
            if (forServer)
            {
                foreach (RootJoin join in joins.Values)
                {
                    join.UpdateData();
                }
            }
            List<Member> updFailed = new List<Member>();

            // Non-linked attributes go first because linked attributes may point to another
            // attribute of this same entity, as the comment below notes.
            foreach (DataMember member in _attributes.Values)
            {
                if (!(member is LinkedAttribute))
                    if (!member.UpdateData(repository))
                    {
                        updFailed.Add(member);
                    }
            }
            //Linked Attributes updating later because they may
            //refrence to another Attribute in this entity.
            foreach (DataMember member in _attributes.Values)
            {
                if (member is LinkedAttribute)
                    if (!member.UpdateData(repository))
                    {
                        updFailed.Add(member);
                    }
            }
            if (forServer)
            {
                if (constraint != null)
                {
                   constraint.UpdateData(this, repository);
                }
                // The rights constraint is refreshed only when it is the concrete Constraint type,
                // which carries UpdateData.
                if (rightsConstraint != null && rightsConstraint is Constraint)
                {
                   ((Constraint)rightsConstraint).UpdateData(this, repository);
                }
            }

            foreach (Child child in childs.Values)
            {
                if (!child.UpdateData(repository))
                {
                    updFailed.Add(child);
                }
            }

            // Each round retries only the members that failed the last one, so members resolved
            // earlier are not updated again.
            while (updFailed.Count != 0)
            {
                List<Member> updFailedNext = new List<Member>();
                foreach (Member member in updFailed)
                {
                    if (!member.UpdateData(repository))
                    {
                        updFailedNext.Add(member);
                    }
                }
                if (updFailedNext.Count == updFailed.Count)
                    throw new RepositoryLoadingException("Cannot update data", log);
                updFailed = updFailedNext;
            }

            log.Debug("Метод UpdateReferencies, выход");
        }
        #region block for Repair
        /// <summary>
        /// Pairs own overlays with merged attributes: overlays naming an unknown attribute are
        /// logged and skipped, and a repeated name updates the existing view. Then, for each
        /// parent, views for names not overlaid here are inherited when this entity does not own
        /// the attribute, reusing the parent's view object when it wraps the same attribute and
        /// wrapping the new attribute otherwise. _allOverlays gets parents' overlays first and own
        /// ones last, so own ones win.
        /// </summary>
        void ApplyOverlays()
        {
            log.DebugFormat("ApplyOverlays: entity {0}", this.ToString());
            // Both lists are cleared so that each update rebuilds them from scratch.
            _attributeViews.Clear();
            _allOverlays.Clear();

            IServerAttribute attr;
            AttributeView attrView;
            foreach(AttributeOverlay overlay in _overlays)
            {
                if (!allAttributes.TryGetValue(overlay.Name, out attr))
                {
                    log.WarnFormat("Не найден атрибут для оверлея `{0}`; entity `{1}`", overlay.Name, this);
                    continue;
                }
                if (_attributeViews.TryGetValue(overlay.Name, out attrView))
                {
                    attrView.Update(attr, overlay);
                    continue;
                }
                attrView = new AttributeView(attr, overlay);
                _attributeViews.Add(overlay.Name, attrView);
            }
            if (_parents != null)
            {
                foreach (Entity parentEntity in _parents)
                {
                    foreach (KeyValuePair<string, AttributeView> kvp in parentEntity._attributeViews)
                    {
                        if (!_attributeViews.ContainsKey(kvp.Key))
                        {
                            attr = GetAttribute(kvp.Key);
                            if (attr.Owner != this)
                            {
                                IAttribute a = kvp.Value.Attribute;
                                if (a == attr)
                                {
                                    _attributeViews.Add(kvp.Key, kvp.Value);
                                    continue;
                                }
                                _attributeViews.Add(kvp.Key, new AttributeView(attr, kvp.Value.Overlay));
                            }
                        }
                    }
                    foreach (KeyValuePair<string, AttributeOverlay> kvp in parentEntity._allOverlays)
                    {
                        _allOverlays[kvp.Key] = kvp.Value;
                    }
                }
            }
            foreach (AttributeOverlay overlay in _overlays)
            {
                _allOverlays[overlay.Name] = overlay;
            }
            log.Debug("ApplyOverlays, return");
        }
        #endregion

        /// <summary>
        /// Looks in allAttributes, so it finds inherited attributes only after UpdateOwnData has
        /// merged them; unknown names give null.
        /// </summary>
        public IServerAttribute GetAttribute(string name)
        {
            IServerAttribute member;

            allAttributes.TryGetValue(name, out member);

            return member;
        }

        #region Methods for server

        public IDictionary<IAttribute, IServerViewAttribute> AllMixedAttributes
        {
            get
            {
                return allMixedAttributes;
            }
        }

        /// <summary>
        /// Метод, регистрирующий дочернию сущность
        /// </summary>
        /// <param name="entity"></param>
        internal void RegisterChildEntity(IServerEntity entity)
        {
            // Called from AddParent on the parent, so a parent learns of its children only when
            // the child resolves its parent names.
            log.Debug("Метод RegisterChildEntity, вход");
            _directChildEntities.Add(entity);
            log.Debug("Метод RegisterChildEntity, выход");
        }

        /// <summary>
        /// Ignores null and children already present, matched by ArrayList.Contains.
        /// </summary>
        public void AddAgr(IChild child)
        {
            log.Debug("Метод AddAgr, вход");
            if (child != null && allAggregation.Contains(child) == false)
                allAggregation.Add(child);

            log.Debug("Метод AddAgr, выход");
        }



        #region AddAttribute


        /// <summary>
        /// Same as the full overload with an empty parentFieldName.
        /// </summary>
        public Attribute AddAttribute(
            string name,
            DataTypes type,
            string group,
            string column,
            string table,
            bool modelPK,
            bool dbPK,
            bool isRequired,            
            string calculatedExpression,
            string exprForCreation,
            string exprForUpdate,
            string attrcreateRole,
            string attrupdateRole,
            SortModes sortMode,
            string caption,
            string formatString,
            int defaultWidth,
            string sqlFormatString,
            string visibleIndex,
            string length,            
            int keyNumber,
            DataTypes physicalType,
            string autoSearchIndex)
        {
           return AddAttribute(name, type, group, column, table, modelPK, dbPK, isRequired,
              calculatedExpression, exprForCreation, exprForUpdate, attrcreateRole, attrupdateRole, sortMode,
              caption, formatString, defaultWidth, sqlFormatString, visibleIndex,
              length, keyNumber, "", 
              physicalType, autoSearchIndex);
        }

        /// <summary>
        /// Creates an own attribute and, when a sort mode is given, puts its sort entry at the
        /// front of the own sorting. A duplicate name makes the sorted list throw; the failure is
        /// logged with the entity name and the exception is rethrown unchanged.
        /// </summary>
        public Attribute AddAttribute(
            string name,
            DataTypes type,
            string group,
            string column,
            string table,
            bool modelPK,
            bool dbPK,
            bool isRequired,            
            string calculatedExpression,
            string exprForCreation,
            string exprForUpdate,
            string attrcreateRole,
            string attrupdateRole,
            SortModes sortMode,
            string caption,
            string formatString,
            int defaultWidth,
            string sqlFormatString,
            string visibleIndex,
            string length,
            int keyNumber,
            string parentFieldName,
            DataTypes physicalType,
            string autoSearchIndex)
        {
            log.Debug("Метод AddAttribute, вход");
            Attribute member = new Attribute(this, name, type, group, column, table, modelPK, dbPK, calculatedExpression, exprForCreation,
                exprForUpdate, attrcreateRole, attrupdateRole, caption, formatString, defaultWidth, sqlFormatString,
                visibleIndex, length, keyNumber, parentFieldName, physicalType, autoSearchIndex);

            if (sortMode != SortModes.None)
            {
                _defaultSortingSelf.Insert(0, new ServerSortEntry(member, sortMode));
            }

            try
            {
                _attributes.Add(name, member);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("AddAttribute. Failed name=[{0}], enity=[{1}]", name, this.Name);
                throw;
            }
            log.Debug("Метод AddAttribute, выход");
            return member;
        }

        #endregion AddAttribute

        #region AddReferences

        /// <summary>
        /// A reference is stored both in referencies and in _attributes, so ordinary attribute
        /// lookups find it and RemoveAttribute can hand it to RemoveReference.
        /// </summary>
        public ReferenceAttribute AddReference(
            string name,
            string group,
            string column,
            string table,
            bool isModelPK,
            bool isDatabasePK,
            bool columnIsdbPK,
            bool isRequired, 
            string calculatedExpression,
            string exprForCreation,
            string exprForUpdate,
            string attrcreateRole,
            string attrupdateRole,
            string toEntity,
            string visibleIndex,
            string length,
            int keyNumber,
            string parentFieldName,
            DataTypes physicalType,
            string autoSearchIndex)
        {
            log.Debug("Метод AddReference, вход");
            ReferenceAttribute member = new ReferenceAttribute(
               this, name, group, column, table, isModelPK, isDatabasePK, columnIsdbPK, isRequired, 
               calculatedExpression, exprForCreation, exprForUpdate, attrcreateRole, attrupdateRole, toEntity, visibleIndex,
               length, keyNumber, parentFieldName, physicalType, autoSearchIndex);
            try
            {
                referencies.Add(name, member);
                _attributes.Add(name, member);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("AddReference. Failed name=[{0}], enity=[{1}]", name, this.Name);
                throw;
            }
            log.Debug("Метод AddReference, выход");
            return member;
        }
        #endregion AddReferences

        #region AddViewAttribute

        /// <summary>
        /// Adds an attribute built elsewhere, without a sort entry; a duplicate name is logged and
        /// rethrown.
        /// </summary>
        public void AddAttribute(IServerAttribute attribute)
        {
            log.Debug("Метод AddAttribute, вход");
            try
            {
                _attributes.Add(attribute.Name, attribute);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("AddAttribute. Failed name=[{0}], enity=[{1}]", attribute.Name, this.Name);
                throw;
            }
            log.Debug("Метод AddAttribute, выход");
        }

        /// <summary>
        /// View attributes are kept apart from _attributes and are not inherited by UpdateOwnData;
        /// a duplicate name is logged and rethrown.
        /// </summary>
        public void AddViewAttribute(IServerViewAttribute viewAttribute)
        {
            log.Debug("Метод AddViewAttribute, вход");
            try
            {
                viewAttributes.Add(viewAttribute.Name, viewAttribute);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("AddViewAttribute. Failed name=[{0}], enity=[{1}]", viewAttribute.Name, this.Name);
                throw;
            }
            log.Debug("Метод AddViewAttribute, выход");
        }

        /// <summary>
        /// Looks only in this entity's own view attributes; unknown names give null.
        /// </summary>
        public IViewAttribute GetViewAttribute(string attributeName)
        {
            IServerViewAttribute member;
            viewAttributes.TryGetValue(attributeName, out member);
            return member;
        }

        #endregion AddViewAttribute

        #region AddAttribute2

        /// <summary>
        /// Like AddAttribute(IServerAttribute), but the sort entry is added only after the
        /// attribute has been stored.
        /// </summary>
        public void AddAttribute(IServerAttribute attribute, SortModes sortModes)
        {
            log.Debug("Метод AddAttribute, вход");
            try
            {
                _attributes.Add(attribute.Name, attribute);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("AddAttribute. Failed name=[{0}], enity=[{1}]", attribute.Name, this.Name);
                throw;
            }
            if (sortModes != SortModes.None)
            {
                _defaultSortingSelf.Insert(0, new ServerSortEntry(attribute, sortModes));
            }

            log.Debug("Метод AddAttribute, выход");
        }

        /// <summary>
        /// A method with an existing name replaces the old one, so the last added wins; the passed
        /// object is returned for chaining.
        /// </summary>
        public TalbeVia.Repository.Interfaces.IMethod AddMethod(TalbeVia.Repository.Interfaces.IMethod method)
        {
            log.DebugFormat("Метод AddMethod: [{0}]", method.Name);
            if (this._methods.ContainsKey(method.Name))
            {
              _methods.Source.Remove(method.Name);
            }
            _methods.Source.Add(method.Name, method);
            return method;
        }
        #endregion AddMember2

        #region AddJoin

        /// <summary>
        /// Joins are keyed by alias, so a repeated alias makes SortedList.Add throw, and this
        /// method does not catch it.
        /// </summary>
        public Join AddJoin(
            string table,
            string alias,
            string fromColumn,
            string fromTable,
            string toColumn,
            bool required,
            string createRole)            
        {
            log.Debug("Метод AddJoin, вход");
            Join join = new Join(this, table, alias, fromColumn, fromTable, toColumn, required, createRole);
            joins.Add(join.Alias, join);
            log.Debug("Метод AddJoin, выход");
            return join;
        }

        /// <summary>
        /// Same as the full overload with no create role.
        /// </summary>
        public Join AddJoin(
           string table,
           string alias,
           string fromColumn,
           string fromTable,
           string toColumn,
           bool required)
        {
           return AddJoin(table, alias, fromColumn, fromTable, toColumn, required, null);
        }

        #endregion AddJoin

        #region AddChild

        /// <summary>
        /// Keyed by child name; a duplicate is logged and rethrown. The child is not added to
        /// allAggregation here.
        /// </summary>
        public One2ManyChild AddOne2ManyChild(
           string name,
           string group,
           string entity,
           string viewOperation,
           string reference,
           bool aggregation,
           bool isModifying,
           PreloadMode preload,
           GroupAttributes defaultMode)
        {
            log.Debug("Метод AddOne2ManyChild, вход");
            One2ManyChild child = new One2ManyChild(this,name, group, entity, viewOperation, reference, aggregation, isModifying, preload, defaultMode);
            try
            {
                childs.Add(name, child);
            }
            catch (Exception ex)
            {
              log.ErrorFormat("AddOne2ManyChild. Failed name=[{0}], enity=[{1}]", name, this.Name);
              throw;
            }
            log.Debug("Метод AddOne2ManyChild, выход");
            return child;
        }

        public One2ManyChild AddOne2ManyChild(
            string name,
            string group,
            string entity,
            string viewOperation,
            string reference,
            bool aggregation)
        {
            // Defaults: not modifying, PreloadMode.FromIDs and GroupAttributes.IsOn.
            return AddOne2ManyChild(name, group, entity, viewOperation, reference, aggregation, false, PreloadMode.FromIDs, GroupAttributes.IsOn);
        }

        public Many2ManyChild AddMany2ManyChild(
            string name,
            string group,
            string entity,
            string viewOperation,
            string linkName,
            string parentRef,
            string toRef)
        {
            // Defaults: no aggregation, not modifying, PreloadMode.FromIDs and
            // GroupAttributes.IsOn.
            return AddMany2ManyChild(name, group, entity, viewOperation, linkName, parentRef, toRef, false, false, PreloadMode.FromIDs, GroupAttributes.IsOn);
        }

        public Many2ManyChild AddMany2ManyChild(
           string name,
           string group,
           string entity,
           string viewOperation,
           string linkName,
           string parentRef,
           string toRef,
           bool aggregation,
           bool isModifying,
           PreloadMode preload,
           GroupAttributes defaultMode)
        {
            // Keyed by child name like one-to-many children; a duplicate is logged and rethrown.
            log.Debug("Метод AddMany2ManyChild, вход");
            Many2ManyChild child = new Many2ManyChild(
               this,
               name,
               group,
               entity,
               viewOperation,
               linkName,
               parentRef,
               toRef,
               aggregation,
               isModifying,
               preload,
               defaultMode);

            try
            {
                childs.Add(name, child);
            }
            catch (Exception ex)
            {
              log.ErrorFormat("AddMany2ManyChild. Failed name=[{0}], enity=[{1}]", name, this.Name);
              throw;
            }
            log.Debug("Метод AddMany2ManyChild, выход");
            return child;
        }

        #endregion

        #region overlays

        public void AddOverlay(string name, string caption, int visibleIndex, string createRole = null, string updateRole = null)
        {
            // Only recorded here; the overlay takes effect when UpdateOwnData runs ApplyOverlays.
            // Repeated names are allowed, and a later one updates the view built from the earlier
            // one.
            _overlays.Add(new AttributeOverlay
            {
                Name = name,
                Caption = caption,
                VisibleIndex = visibleIndex,
                CreateRole = createRole,
                UpdateRole = updateRole,
            });
        }

        #endregion overlays


        #endregion Methods for server

        #endregion

        #region remove methods for datatype Entity

        public void RemoveAttribute(string attributeName)
        {
            // References go through RemoveReference so that the linked attributes built on them
            // are removed too.
            if (referencies.ContainsKey(attributeName))
            {
                RemoveReference(attributeName);
                return;
            }
            log.Debug("Метод RemoveAttribute, вход");
            // Removes only the own entry; merged collections keep the attribute until the next
            // UpdateOwnData.
            _attributes.Remove(attributeName);
            log.Debug("Метод RemoveAttribute, выход");
        }

        public void RemoveJoin(string joinName)
        {
            log.Debug("Метод RemoveJoin, вход");
            joins.Remove(joinName);
            log.Debug("Метод RemoveJoin, выход");
        }

        public void RemoveReference(string referenceName)
        {
            // Does nothing when the name is not an own reference.
            if (referencies.ContainsKey(referenceName))
            {
                IReferenceAttribute reference = GetReference(referenceName);

                List<string> deleteMembers = new List<string>();

                // Linked attributes on the reference, matched by exact name, are collected first
                // and removed afterwards, because _attributes must not change while it is being
                // enumerated.
                foreach (IAttribute member in this.Attributes)
                {
                    if (member is ILinkedAttribute)
                    {
                        string pname = (member as ILinkedAttribute).SourceReference.Name;
                        if (reference.Name.Equals(pname))
                        {
                            deleteMembers.Add(member.Name);
                        }
                    }
                }

                foreach (string name in deleteMembers)
                {
                    _attributes.Remove(name);
                }

                referencies.Remove(referenceName);
                _attributes.Remove(referenceName);
            }
        }

        #endregion  remove methods for datatype Entity

        #region Methods for client
        /// <summary>
        /// Replaces the parent names and the parent list and relinks each parent. Unlike
        /// UpdateParentRelations, an unknown name throws here. Because the names are already
        /// unique, the duplicate check catches two distinct names that resolve to the same entity,
        /// which is logged as a warning and skipped.
        /// </summary>
        public void SetParents(string parents, RepositoryClass repository)
        {
            _parentNames = new List<string>();

            string[] array = parents.Split(char.Parse("%"));
            foreach (string s in array)
            {
                if (s != "" && !_parentNames.Contains(s))
                {
                    _parentNames.Add(s);
                }
            }

            _parents = new UniqueEntityList();
            _parentsRO = new ReadOnlyListCast<IEntity, IServerEntity>(_parents);

          foreach (string pname in ParentNames)
          {
            IServerEntity parentEntity = repository.GetEntity(pname);

            if (parentEntity == null)
            {
              throw new RepositoryException("Не удалось найти родительскую сущность '" + pname + "' для сущности '"
                                           + _name + "'", log);
            }

            if (_parents != null && _parents.Contains(parentEntity))
            {
               log.Warn("Попытка добавить сущности " + this._name + " две одинаковые родительские сущности " + pname);
               continue;
            }

            AddParent(parentEntity);

          }
        }

      /// <summary>
      /// Replaces the optional parent names without resolving them; this happens on the next
      /// UpdateOptionalParents. A null string throws, since it is split without a check.
      /// </summary>
      public void SetOptionalParents(string optionalParentStr)
      {
         List<string> optionalParenNames = new List<string>();

         foreach (string parentName in optionalParentStr.Split(char.Parse(",")))
         {
            if (!string.IsNullOrWhiteSpace(parentName) && !optionalParenNames.Contains(parentName))
            {
               optionalParenNames.Add(parentName);
            }
         }

         this.optionalParentNames = optionalParenNames;
      }

        #endregion Methods for client


        internal IList<IServerEntity> GetAllChildEntities()
        {
            // Returns the cached list once built; after a hierarchy change, only a forced
            // UpdateParentRelations on this entity clears its cache.
            if (_allChildEnties != null)
                return _allChildEnties;

            IList<IServerEntity> list = new UniqueEntityList();

            // Depth-first: each direct child is followed by all of its descendants, whose caches
            // are built on the way. The loop variable type casts each child to Entity.
            foreach (Entity dce in DirectChildEntities)
            {
                list.Add(dce);

               foreach (IServerEntity e in dce.GetAllChildEntities())
                    list.Add(e);
            }

            // Only the first list stored is kept, so threads that build the list at the same time
            // all return the same instance.
            Interlocked.CompareExchange(ref _allChildEnties, list, null);

            return _allChildEnties;
        }

        /// <summary>
        /// Decides whether entity1 comes before entity2 in this entity's parent order. Direct
        /// succession decides first; otherwise each is mapped to the lowest index among this
        /// entity's parent names that descend from it, e.g. with parents [A, B], an ancestor
        /// reached through A (index 0) comes before one reached only through B (index 1). It throws
        /// when either is unreachable or both first appear under the same parent, and it needs the
        /// Repository to be attached.
        /// </summary>
        private bool IsPredecessorOf(IEntity entity1, IEntity entity2)
        {
            if (entity1.IsSuccessorOf(entity2))
                return true;
            if (entity2.IsSuccessorOf(entity1))
                return false;

            int index1 = -1;
            int index2 = -1;

            foreach (string parentName in _parentNames)
            {
                IEntity entity3 = this.Repository.GetEntity(parentName);
                if (entity3.IsSuccessorOf(entity1))
                {
                    int anum1 = _parentNames.IndexOf(parentName);
                    if (index1 == -1 || anum1 < index1)
                        index1 = anum1;
                }
                if (entity3.IsSuccessorOf(entity2))
                {
                    int anum2 = _parentNames.IndexOf(parentName);
                    if (index2 == -1 || anum2 < index2)
                        index2 = anum2;
                }
            }

            if (index1 == -1 || index2 == -1)
                throw new Exception("Сущности " + entity1.Name + ", " + entity2.Name + " должны являться предками хотя бы для одной сущности среди ближайщих предков сущности " + _name);

            if (index1 == index2)
                throw new Exception("Для сущности " + _name + " создана слишком сложная иерархия множественного наследования");

            return index1 < index2;
        }

        private void AddParent(IServerEntity entityForParent)
        {
            // Registering the child on the parent keeps the parent's descendant data, and so
            // IsSuccessorOf, aware of this entity.
            _parents.Add(entityForParent);

            if (entityForParent is Entity)
                ((Entity)entityForParent).RegisterChildEntity(this);
        }

        #region override methods

        public override string ToString()
        {
            return Name;
        }
        #endregion override methods

        /// <summary>
        /// Copies the values into a new array, so the result is a snapshot that later changes to
        /// the source do not reach.
        /// </summary>
        private static IList<T> GetReadOnlyValues<T>(ICollection<T> values)
        {
            T[] array = new T[values.Count];
            values.CopyTo(array, 0);

            return Array.AsReadOnly(array);
        }

        /// <summary>
        /// Orders sort entries by attribute name ignoring case, using the current culture's rules
        /// through CaseInsensitiveComparer.
        /// </summary>
        private class SortEntryClass : IComparer, IComparer<SortEntry>
        {
            readonly IComparer comparer = new CaseInsensitiveComparer();

            /// <summary>
            /// Non-generic path: two SortEntry objects are compared by attribute name; any other
            /// pair goes straight to the case-insensitive comparer.
            /// </summary>
            public int Compare(object x, object y)
            {
                if (x is SortEntry && y is SortEntry)
                {
                    SortEntry sortEntry1 = x as SortEntry;
                    SortEntry sortEntry2 = y as SortEntry;
                    return comparer.Compare(sortEntry1.Attribute.Name, sortEntry2.Attribute.Name);
                }
                else
                    return comparer.Compare(y, x);
            }

            private SortEntryClass()
            {
            }

            public static readonly SortEntryClass Instance = new SortEntryClass();

            /// <summary>
            /// Generic path used by List.Sort: a null entry sorts before any other entry, and the
            /// same reference compares equal.
            /// </summary>
            public int Compare(SortEntry x, SortEntry y)
            {
                if (ReferenceEquals(x, y))
                    return 0;
                if (ReferenceEquals(x, null))
                    return -1;
                if (ReferenceEquals(y, null))
                    return 1;

                return comparer.Compare(x.Attribute.Name, y.Attribute.Name);
            }
        }

        /// <summary>
        /// Orders attributes by name ignoring case; as the key comparer of the mixed dictionaries
        /// it treats names differing only in case as the same key.
        /// </summary>
        private class SortAttributeClass : IComparer<IAttribute>
        {
            readonly IComparer comparer = new CaseInsensitiveComparer();

            public int Compare(IAttribute x, IAttribute y)
            {
                return comparer.Compare(x.Name, y.Name);
            }

            private SortAttributeClass()
            {
            }

            public static readonly SortAttributeClass Instance = new SortAttributeClass();
        }

        #region Функции нама повторного использования кода

        public bool IsValid
        {
            get
            {
                // False when the flag was cleared, or when any own attribute has a builder
                // reporting it invalid; attributes without a builder count as valid, and inherited
                // attributes are not checked.
                if (!isValid)
                    return false;

                foreach (IAttribute attribute in this.Attributes)
                {
                    IBuildable buildable = AttributeBuilder.GetBuilder(attribute);

                    if (buildable != null && !buildable.IsValid)
                        return false;
                }

                return true;
            }
            set
            {
                isValid = value;
            }
        }

        /// <summary>
        /// Does nothing and returns false while the flag is cleared. Otherwise each own attribute
        /// whose builder reports it invalid gets a repair attempt; those that still fail are
        /// removed after the loop so the collection is not changed while being enumerated. The
        /// result tells whether any invalid attribute was found, e.g. two invalid, one repaired and
        /// one removed, still returns true.
        /// </summary>
        public bool Repair()
        {
            if (!isValid)
                return false;

            bool flag = false;
            List<IAttribute> invalidAttributes = new List<IAttribute>();

            foreach (IAttribute attribute in this.Attributes)
            {
                IBuildable buildable = AttributeBuilder.GetBuilder(attribute);

                if (buildable != null && !buildable.IsValid)
                {
                    flag = true;

                    if (!buildable.Repair())
                    {
                        invalidAttributes.Add(attribute);
                    }
                }
            }

            foreach (IAttribute attribute in invalidAttributes)
            {
                log.InfoFormat("Удаление невалидного аттрибута [{0}] из сущности [{1}]", attribute.Name, this.Name);
                RemoveAttribute(attribute.Name);
            }

            return flag;
        }
        #endregion


        #region Functions for get collections without attributes views

        public IServerRepository Repository
        {
            get
            {
                // Same check as the explicit interface property; both throw rather than return
                // null.
                if (_module == null || _module.Repository == null)
                {
                    throw new RepositoryException("Сущность не связанна ни с одном из загруженных репозитариев.", log);
                }

                return _module.Repository;
            }
        }

        /// <summary>
        /// Reads the current allAttributes instance; a child's UpdateOwnData merges through this,
        /// so it reflects the parent's last update.
        /// </summary>
        public ICollection<IServerAttribute> AllServerAttributes
        {
            get { return allAttributes.Values; }
        }

        public ICollection<IServerReferenceAttribute> AllServerReferencies
        {
            get { return allReferencies.Values; }
        }

        public ICollection<IServerChild> AllServerChilds
        {
            get { return allChilds.Values; }
        }

        /// <summary>
        /// Own attributes only, without inherited ones, as live values of the sorted list.
        /// </summary>
        public System.Collections.Generic.ICollection<IServerAttribute> ServerAttributes
        {
            get { return _attributes.Values; }
        }

        public System.Collections.Generic.ICollection<IServerReferenceAttribute> ServerReferencies
        {
            get { return referencies.Values; }
        }

        
        #endregion
    }
}
