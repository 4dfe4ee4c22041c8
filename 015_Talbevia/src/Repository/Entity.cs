/*
 * Holds the metadata of one repository entity: its attributes, references, child collections, view
 * attributes, methods, overlays, operation rights and keys. Loading code fills the own collections
 * through the Add methods and parses parent names from a '%'-separated string.
 * UpdateParentRelations resolves those names into parent entities, and linking a parent registers
 * this entity among the parent's direct children, which feeds the cached descendant list used by
 * IsSuccessorOf. UpdateOwnData then rebuilds the merged "all" collections from the own ones plus
 * each parent's merged collections, so a parent's UpdateOwnData must run first for its members to
 * be inherited. UpdateReferencies afterwards lets members and constraints resolve against the
 * repository, and IsValid and Repair delegate to per-attribute builders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Repository.Triggers;
using TalbeVia.Server.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Interfaces;

namespace TalbeVia.Repository {
    /// <summary>
    /// Класс описывающий сущность системы.
    /// </summary>
    public sealed class Entity : IEntity {

        /// <summary>
        /// Operation names used as keys into operationRights by the GetViewRight, GetCreateRight,
        /// GetUpdateRight and GetDeleteRight helpers.
        /// </summary>
        public const string EntityOperationView   = "View";
        public const string EntityOperationCreate = "Create";
        public const string EntityOperationUpdate = "Update";
        public const string EntityOperationDelete = "Delete";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set through the Module setter; the Repository getter throws while it is unset.
        /// </summary>
        private RepositoryModule        _module;
        private readonly string         name;
        private string                  caption;
        internal readonly bool          IsTableOwner;
        private readonly string         type;
        private bool                    isLockable;
        private bool                    isAbstract;
        /// <summary>
        /// Distinct parent names in first-seen order, or null when no non-empty name was given;
        /// IsSuccessorOf relies on the null, and IsPredecessorOf relies on the order.
        /// </summary>
        private List<string>            parentNames;
        /// <summary>
        /// Starts as an empty list in the constructor, and UpdateOwnData replaces it with a
        /// read-only list of the merged attributes marked as model primary key.
        /// </summary>
        private IList<IAttribute>       modelKeys;
        /// <summary>
        /// Null until UpdateOwnData runs, so CanUseDBID and DatabaseKeys need that call first; it
        /// aliases modelKeys when no attribute is a database primary key.
        /// </summary>
        private IList<IAttribute>       databaseKeys;
        /// <summary>
        /// Distinct union of the model-key and database-key attributes, rebuilt by UpdateOwnData.
        /// </summary>
        private IList<IAttribute>       keys;
        /// <summary>
        /// The Constraint setter stores the value through "as Constraint", so a value of any other
        /// IConstraint type ends up null here.
        /// </summary>
        private Constraint              constraint;
        private IConstraint             rightsConstraint;
        private readonly TalbeVia.Common.Interfaces.CommonTypes.Utils.ReadOnlyListCast<IOverlay, AttributeOverlay> _overlayRO;

        /// <summary>
        /// Replaced by null on a forced UpdateParentRelations and recreated there when a parent is
        /// found.
        /// </summary>
        private IList<IEntity>          parents                 = new UniqueEntityList();
        /// <summary>
        /// Filled by child entities through AddParent and RegisterChildEntity, and read by
        /// GetAllChildEntities.
        /// </summary>
        private readonly IList<IEntity> _directChildEntities    = new UniqueEntityList();
        /// <summary>
        /// defaultSortingSelf collects only this entity's sort entries, each new one placed first;
        /// defaultSortingAll is the merged and sorted list that UpdateOwnData rebuilds and
        /// DefaultSorting exposes.
        /// </summary>
        private List<SortEntry>         defaultSortingAll       = new List<SortEntry>();
        private List<SortEntry>         defaultSortingSelf      = new List<SortEntry>();
        private SortedList<string, IOperationRight> operationRights = new SortedList<string, IOperationRight>();
        /// <summary>
        /// Exposed read-only through Methods; AddMethod changes the wrapped list through Source.
        /// </summary>
        private TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<string, IMethod> methods =
            new TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<string, IMethod>(
                new SortedList<string, IMethod>(RepositoryClass.EntityNameComparer));
        /// <summary>
        /// Own attributes keyed by name, including references, because AddReference adds to both
        /// this list and referencies.
        /// </summary>
        private SortedList<string, IAttribute>          attributes           = new SortedList<string, IAttribute>(RepositoryClass.EntityNameComparer);
        private SortedList<string, IViewAttribute>      viewAttributes       = new SortedList<string, IViewAttribute>(RepositoryClass.EntityNameComparer);
        /// <summary>
        /// changedAttributes and mixedAttributes split own attributes, and the "all" pair splits
        /// merged attributes; all four are filled only when UpdateOwnData runs with forServer.
        /// </summary>
        private SortedList<string, IAttribute>          changedAttributes    = new SortedList<string, IAttribute>(RepositoryClass.EntityNameComparer);
        private SortedList<string, IAttribute>          allChangedAttributes = new SortedList<string, IAttribute>(RepositoryClass.EntityNameComparer);
        private SortedList<IAttribute, IViewAttribute>  mixedAttributes      = new SortedList<IAttribute, IViewAttribute>(SortAttributeClass.Instance);
        private SortedList<IAttribute, IViewAttribute>  allMixedAttributes   = new SortedList<IAttribute, IViewAttribute>(SortAttributeClass.Instance);
        /// <summary>
        /// View attributes whose column matches no plain merged attribute, rebuilt by
        /// UpdateOwnData.
        /// </summary>
        private SortedList<string, IViewAttribute>      calculatedAttributes = new SortedList<string, IViewAttribute>(RepositoryClass.EntityNameComparer);
        private SortedList<string, IReferenceAttribute> referencies          = new SortedList<string, IReferenceAttribute>(RepositoryClass.EntityNameComparer);
        private SortedList<string, IChild>              childs               = new SortedList<string, IChild>(RepositoryClass.EntityNameComparer);
        /// <summary>
        /// Merged own-plus-inherited collections; UpdateOwnData starts them as copies of the own
        /// collections, and the lookup methods read from them.
        /// </summary>
        private SortedList<string, IAttribute>          allAttributes        = new SortedList<string, IAttribute>(RepositoryClass.EntityNameComparer);
        private SortedList<string, IReferenceAttribute> allReferencies       = new SortedList<string, IReferenceAttribute>(RepositoryClass.EntityNameComparer);
        private Dictionary<string, IChild>              allChilds            = new Dictionary<string, IChild>(RepositoryClass.EntityNameComparer);
        /// <summary>
        /// Rebuilt by UpdateOwnData in this order: merged attributes, merged children, then own
        /// view attributes.
        /// </summary>
        private List<IDataMember>                       allMembers           = new List<IDataMember>();
        /// <summary>
        /// Cleared by UpdateOwnData, so AddAgr calls made before it are lost.
        /// </summary>
        private ArrayList                               allAggregation       = new ArrayList();
        /// <summary>
        /// Own overlays in the order AddOverlay added them; _allOverlays and _attributeViews are
        /// the merged results that ApplyOverlays builds.
        /// </summary>
        private readonly List<AttributeOverlay>         _overlays            = new List<AttributeOverlay>();
        private readonly SortedList<string, AttributeOverlay> _allOverlays   = new SortedList<string, AttributeOverlay>(RepositoryClass.EntityNameComparer);
        private readonly SortedList<string, AttributeView>    _attributeViews = new SortedList<string, AttributeView>(RepositoryClass.EntityNameComparer);
        /// <summary>
        /// Reset to true at the start of UpdateOwnData and set from outside through the IsValid
        /// setter.
        /// </summary>
        private bool                                    isValid              = true;
        /// <summary>
        /// Merged attributes with a non-negative AutoSearchIndex, sorted by UpdateOwnData.
        /// </summary>
        private List<IAttribute>                        _autoSearchAttributes = new List<IAttribute>();

	    /// <summary>
	    /// Информация об использовании сущности
	    /// </summary>
	    public MemberUsage Usage { get; private set; }

	    #region конструктор, методы инициализации сущности - взаимодействие с репозиторием

	    /// <summary>
        /// Конструктор класса описывающего сущность системы
        /// </summary>
        public Entity(string name, bool isAbstract, string table, string tableAlias, string view, string parent,
                      string caption, string category, string type, bool isLockable, bool isTableOwner, MemberUsage usage) {
			log.DebugFormat("Конструктор, вход name=[{0}]", name);
			// Created before anything else so that ModelKeys, SingleModelKey and CanUseDBID see an
			// empty list instead of null before UpdateOwnData runs.
			modelKeys = new List<IAttribute>();			
            if (string.IsNullOrEmpty(name)) {
                throw new RepositoryLoadingException("Пустое имя сущности", log);
            }
            this.name               = name;
            // A null type stays null, and any other type is stored without surrounding whitespace.
            this.type               = type == null ? null : type.Trim();
            this.isLockable         = isLockable;
            this.caption            = InternalStringUtils.GetValue(caption, name);
            IsTableOwner            = isTableOwner;
            Usage                   = usage;
            _overlayRO              = new TalbeVia.Common.Interfaces.CommonTypes.Utils.ReadOnlyListCast<IOverlay, AttributeOverlay>(_overlays);

            // A null or empty category falls back to Catalog.
            if(string.IsNullOrEmpty(category)) {
                Category            = ObjectCategory.Catalog;
            }
            else {
                // Enum.IsDefined with a string matches enum member names exactly, so a misspelled
                // category is only logged and stored as the value -1 instead of stopping the load.
                if(!Enum.IsDefined(typeof(ObjectCategory), category)) {
                    log.Error("Недопустимое значение при установке свойства сущности Category = " + category);
                    Category        = ((ObjectCategory)(-1));
                }
                else {
                    Category        = TalbeVia.CommonTypes.Utils.EnumHelper.Parse<ObjectCategory>(category);
                }
            }
            this.isAbstract         = isAbstract;

            // The parent string must not be null. Empty segments are skipped and repeats dropped,
            // so "A%B%%A" gives the parent names [A, B].
            string[]    arr         = parent.Split(new char[] { char.Parse("%") });
            foreach(string s in arr) {
                if(s != "") {
                    // The list is created on the first non-empty name, so ParentNames stays null
                    // rather than empty when there are no parents.
                    if(parentNames == null) {
                        parentNames = new List<string>();
                        parentNames.Add(s);
                    }
                    else {
                        if(!parentNames.Contains(s)) {
                            parentNames.Add(s);
                        }
                    }
                }
            }
			log.Debug("Конструктор, выход");
        }

        internal RepositoryModule Module {
            set { _module = value; }
        }

        /// <summary>
        /// Throws RepositoryException until a module with a repository has been assigned through
        /// Module.
        /// </summary>
        public IRepository Repository {
            get {
                if (_module == null || _module.Repository == null) {
                    throw new RepositoryException("Сущность не связанна ни с одном из загруженных репозитариев.", log);
                }
                return _module.Repository;
            }
        }

        public string Name {
            get { return name; }
        }

        public string Caption {
            get { return caption; }
            set { caption = value; }
        }

        public ObjectCategory Category { get; private set; }

        public ICollection<string> ParentNames {
            get { return parentNames; }
        }

        public IList<IEntity> Parents {
            get { return parents; }
        }

        public ICollection<IEntity> DirectChildEntities {
            get { return _directChildEntities; }
        }

        public bool Abstract {
            get { return isAbstract; }
        }

        /// <summary>
        /// True when model and database keys have the same count and the same column at every
        /// position, as with a model key [Id] and a database key [Id] on the same column. When no
        /// attribute is a database key, databaseKeys is the modelKeys list itself, so this yields
        /// true.
        /// </summary>
        public bool CanUseDBID {
            get {
                if (modelKeys.Count != databaseKeys.Count) {
                    return false;
                }
                for (int i = 0; i < modelKeys.Count; i++) {
                    if (modelKeys[i].Column != databaseKeys[i].Column) {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Throws unless exactly one model key exists, so composite or missing keys are rejected
        /// here.
        /// </summary>
        public IAttribute SingleModelKey {
            get {
                if (modelKeys != null && modelKeys.Count == 1) {
                    return modelKeys[0];
                }
                throw new RepositoryException("Ожидался простой ключ, entity " + name, log);
            }
        }

        public IList<IAttribute> ModelKeys {
            get { return modelKeys; }
        }

        public IList<IAttribute> Keys {
            get { return keys; }
        }

        /// <summary>
        /// Throws unless exactly one database key exists, including before UpdateOwnData has set
        /// databaseKeys.
        /// </summary>
        public IAttribute SingleDatabaseKey {
            get {
                if (databaseKeys != null && databaseKeys.Count == 1) {
                    return databaseKeys[0];
                }
                throw new RepositoryException("Ожидался простой ключ, entity " + name, log);
            }
        }

        public IList<IAttribute> DatabaseKeys {
            get { return databaseKeys; }
        }

        public ICollection<IOperationRight> OperationRights {
            get { return operationRights.Values; }
        }

        public ICollection<IAttribute> Attributes {
            get { return attributes.Values; }
        }

        public ICollection<IViewAttribute> ViewAttributes {
            get { return viewAttributes.Values; }
        }

        public ICollection<IAttribute> ChangedAttributes {
            get { return changedAttributes.Values; }
        }

        public ICollection<IAttribute> AllChangedAttributes {
            get { return allChangedAttributes.Values; }
        }

        public IDictionary<IAttribute, IViewAttribute> MixedAttributes {
            get { return mixedAttributes; }
        }

        public IDictionary<IAttribute, IViewAttribute> AllMixedAttributes {
            get { return allMixedAttributes; }
        }

        public ICollection<IViewAttribute> CalculatedAttributes {
            get { return calculatedAttributes.Values; }
        }

        public ICollection<IReferenceAttribute> Referencies {
            get { return referencies.Values; }
        }

        public ICollection<IChild> Childs {
            get { return childs.Values; }
        }

        public ICollection<IReferenceAttribute> AllReferencies {
            get { return allReferencies.Values; }
        }

        public IEnumerable<IChild> AllChilds {
            get { return allChilds.Values; }
        }

        public ICollection<IDataMember> AllMembers {
            get { return allMembers; }
        }

        public IDictionary<string, IMethod> Methods {
            get { return methods; }
        }

        public IConstraint Constraint {
            get { return constraint; }
            internal set { constraint = value as Constraint; }
        }

        public IConstraint RightConstraint {
            get { return rightsConstraint; }
            internal set { rightsConstraint = value; }
        }

        /// <summary>
        /// Returns a read-only wrapper over the merged list built by the last UpdateOwnData,
        /// already sorted by attribute name.
        /// </summary>
        public IList<SortEntry> DefaultSorting {
            get { return defaultSortingAll.AsReadOnly(); }
        }

        public string Type {
            get { return type; }
        }

        public bool IsLockable {
            get { return isLockable; }
            internal set { isLockable = value; }
        }

        public ICollection AllAggregation {
            get { return allAggregation; }
        }

        public ICollection<IAttribute> AllAttributes {
            get { return allAttributes.Values; }
        }

        /// <summary>
        /// Returns null for an unknown operation name instead of throwing.
        /// </summary>
        public IOperationRight GetOperationRight(string name) {
            if (!operationRights.ContainsKey(name)) {
                return null;
            }
            return operationRights[name];
        }

        public IOperationRight GetViewRight() {
            return GetOperationRight(EntityOperationView);
        }

        public IOperationRight GetCreateRight() {
            return GetOperationRight(EntityOperationCreate);
        }

        public IOperationRight GetUpdateRight() {
            return GetOperationRight(EntityOperationUpdate);
        }

        public IOperationRight GetDeleteRight() {
            return GetOperationRight(EntityOperationDelete);
        }

        /// <summary>
        /// Looks in the merged children, so inherited children are found only after UpdateOwnData.
        /// </summary>
        public IChild GetChild(string name) {
            if (!allChilds.ContainsKey(name)) {
                return null;
            }
            return allChilds[name];
        }

        /// <summary>
        /// Looks in the merged attributes; use GetOnlyThisEntityAttribute to ignore inherited ones.
        /// </summary>
        public IAttribute GetAttribute(string name) {
            if (!allAttributes.ContainsKey(name)) {
                return null;
            }
            return allAttributes[name];
        }

        /// <summary>
        /// Scans the merged attributes in name order and returns the first one whose column
        /// matches; with no match the default pair's Value, which is null, is returned.
        /// </summary>
        public IAttribute GetAttributeByColumnName(string columnName) {
            return allAttributes.FirstOrDefault(pair => InternalStringUtils.Equal(pair.Value.Column, columnName)).Value;
        }

        /// <summary>
        /// Tries merged attributes first, then own view attributes, then merged children, so when
        /// names collide the attribute wins; returns null when none matches.
        /// </summary>
        public IDataMember GetMember(string memberName) {
            if (allAttributes.ContainsKey(memberName)) {
                return allAttributes[memberName];
            }
            if (viewAttributes.ContainsKey(memberName)) {
                return viewAttributes[memberName];
            }
            if (allChilds.ContainsKey(memberName)) {
                return allChilds[memberName];
            }
            return null;
        }

        /// <summary>
        /// TryGetValue leaves the method null when the name is absent.
        /// </summary>
        public IMethod GetMethod(string methodName) {
            IMethod method;
            methods.TryGetValue(methodName, out method);
            return method;
        }

        public IAttribute GetOnlyThisEntityAttribute(string name) {
            if (!attributes.ContainsKey(name)) {
                return null;
            }
            return attributes[name];
        }

        public IReferenceAttribute GetReference(string name) {
            if (allReferencies.ContainsKey(name)) {
                return allReferencies[name];
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on each call by filtering allMembers, so its contents follow the last
        /// UpdateOwnData.
        /// </summary>
        public ICollection<IDataMember> GetAllGroupMembers(string group) {
            log.Debug("Метод GetAllGroupMembers, вход");
            List<IDataMember> result = new List<IDataMember>();
            foreach (IDataMember member in allMembers) {
                if (member.IsMemberOfGroup(group)) {
                    result.Add(member);
                }
            }
            log.Debug("Метод GetAllGroupMembers, выход");
            return result;
        }

        /// <summary>
        /// True for the same instance or for an entity with an equal name under EntityNameComparer,
        /// and false for null, for an entity without parents, or for a target that is not an
        /// Entity. Otherwise it asks whether this entity is in the target's descendant list: if C
        /// has parent B and B has parent A, A's descendants are [B, C], so C.IsSuccessorOf(A) is
        /// true and A.IsSuccessorOf(C) is false.
        /// </summary>
        public bool IsSuccessorOf(IEntity entity) {
            if (ReferenceEquals(this, entity)) {
                return true;
            }
            if (entity == null) {
                return false;
            }
            if (RepositoryClass.EntityNameComparer.Equals(entity.Name, Name)) {
                return true;
            }
            if (ParentNames == null) {
                return false;
            }
            Entity other = entity as Entity;
            if (other == null) {
                return false;
            }
            return other.GetAllChildEntities().Contains(this);
        }

        /// <summary>
        /// Prefers the attribute view built from an overlay and falls back to the plain merged
        /// attribute.
        /// </summary>
        public IAttribute GetAttributeView(string name) {
            AttributeView view;
            if (_attributeViews.TryGetValue(name, out view)) {
                return view;
            }
            return GetAttribute(name);
        }

        /// <summary>
        /// Reads the merged overlays, including inherited ones, and returns null when the name is
        /// absent.
        /// </summary>
        public IOverlay GetOverlay(string name) {
            AttributeOverlay overlay;
            _allOverlays.TryGetValue(name, out overlay);
            return overlay;
        }

	    /// <summary>
	    /// Links the parent both ways; a parent that is not an Entity gets no back link, so it
	    /// never lists this entity among its descendants.
	    /// </summary>
	    void AddParent(IEntity entityForParent) {
		    parents.Add(entityForParent);
		    var e = entityForParent as Entity;
		    if(e != null)
				e.RegisterChildEntity(this);
	    }
	    
        /// <summary>
        /// Обновление родительских отношений.
        /// </summary>
        internal void UpdateParentRelations(IRepository repository, bool forced) {
            // A forced call drops both the resolved parents and this entity's cached descendant
            // list, so both are rebuilt from scratch.
            if(forced) {
                parents         = null;
                allChildEnties  = null;
            }

            if(ParentNames != null) {
                foreach(string s in ParentNames) {
                    if(!string.IsNullOrEmpty(s)) {
                        // A missing parent is registered as a validation error and skipped, so
                        // loading goes on; SetParents throws in the same case instead.
                        IEntity entityForParent = repository.GetEntity(s);
                        if(entityForParent == null) {
	                        RepositoryClass.RegisterValidationError(this, log,
		                        "Не удалось найти родительскую сущность '" + s + "' для сущности '" + name + "'");
                        }
                        else {
                            // Parents already linked are skipped, so repeated unforced calls do
                            // not link a parent twice.
                            if((parents == null) || (!parents.Contains(entityForParent))) {
                                if(parents == null) {
                                    parents = new UniqueEntityList();
                                }
                                AddParent(entityForParent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Заполняет только собственные атрибуты и атрибуты справочники.
        /// </summary>
		public void UpdateOwnData(IRepository repository, bool forServer) {
			// Rebuilds every derived collection of the entity: the merged members, default
			// sorting, overlays and views, the member list, keys, auto-search attributes, the
			// changed, mixed and calculated sets, and finally the view attributes. The parents'
			// UpdateOwnData must already have run, because their merged collections are read here.
			log.Debug("Метод UpdateOwnData, вход");
			isValid = true;

			StringComparer nameComparer = RepositoryClass.EntityNameComparer;

			// Merged collections start as copies of the own ones, so AddMembers keeps an own
			// member against a same-named inherited one.
			allAttributes = new SortedList<string, IAttribute>(attributes, nameComparer);
			allReferencies = new SortedList<string, IReferenceAttribute>(referencies, nameComparer);
			allChilds = new Dictionary<string, IChild>(childs, nameComparer);

			// Parents are resolved before merging so that a newly loaded parent contributes its
			// members.
			UpdateParentRelations(repository, false);
			if (parents != null && parents.Count > 0) {
				defaultSortingAll.Clear();
				foreach (IEntity parentEntity in parents) {
					AddMembers(allAttributes, parentEntity.AllAttributes);
					AddMembers(allReferencies, parentEntity.AllReferencies);
					AddMembers(allChilds, parentEntity.AllChilds);
					foreach (SortEntry sortEntry in parentEntity.DefaultSorting) {
						// Keeps a parent's sort entry only if its attribute is still the one in
						// the merged list; an entry for an attribute overridden here is dropped,
						// because the merged list holds a different instance under that name.
						if (allAttributes[sortEntry.Attribute.Name] == sortEntry.Attribute) {
							defaultSortingAll.Insert(0, sortEntry);
						}
					}
				}
				// Own entries go after the inherited ones, but the sort below orders the list by
				// attribute name anyway.
				defaultSortingAll.AddRange(defaultSortingSelf);
			}
			else {
				// Without parents, defaultSortingAll becomes a copy of defaultSortingSelf.
				defaultSortingAll = new List<SortEntry>(defaultSortingSelf);
			}
			// Sorts by attribute name without regard to case, so entries on "b", "A" and "C" end
			// up as A, b, C.
			if (defaultSortingAll.Count > 1) {
				defaultSortingAll.Sort(0, defaultSortingAll.Count, SortEntryClass.Instance);
			}

			// Runs after the merge because it looks overlay names up in allAttributes and reads
			// the parents' attribute views.
			ApplyOverlays();

			allMembers.Clear();

			foreach (IAttribute a in allAttributes.Values) {
				allMembers.Add(a);
			}
			foreach (IChild c in allChilds.Values) {
				allMembers.Add(c);
			}
			foreach (IViewAttribute a in viewAttributes.Values) {
				allMembers.Add(a);
			}

			// Aggregations are collected anew after this point, so AddAgr has to be called after
			// UpdateOwnData.
			allAggregation.Clear();

			// newDatabaseKeys is keyed by column, so two database-key attributes on one column
			// keep only the later one in name order; newKeys is used as a set so an attribute that
			// is both kinds of key counts once.
			List<IAttribute> newModelKeys = new List<IAttribute>(8);
			Dictionary<string, IAttribute> newDatabaseKeys = new Dictionary<string, IAttribute>(8);
			Dictionary<IAttribute, object> newKeys = new Dictionary<IAttribute, object>(8);
			// Задача 112043
			_autoSearchAttributes.Clear();
			// The merged attributes are read in name order, so modelKeys comes out ordered by
			// attribute name.
			foreach (IAttribute attribute in allAttributes.Values) {
				if (attribute.ModelPrimaryKey) {
					newModelKeys.Add(attribute);
					// Если вдруг будет добавлен аттрибут к модельному ключу но при этом выставлен ali
					newKeys[attribute] = true;
				}
				if (attribute.DatabasePrimaryKey) {
					newDatabaseKeys[attribute.Column] = attribute;
					// Если вдруг будет добавлен аттрибут к базовму ключу но при этом выставлен ali
					newKeys[attribute] = true;
				}
				if (attribute.AutoSearchIndex >= 0) {
					_autoSearchAttributes.Add(attribute);
				}
			}


			// Orders by AutoSearchIndex and then by name without regard to case: indices z=0, b=1
			// and A=1 give z, A, b.
			_autoSearchAttributes.Sort((x, y) => {
				var results = x.AutoSearchIndex.CompareTo(y.AutoSearchIndex);
				if (results == 0) {
					results = String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
				}
				return results;
			});
			modelKeys = newModelKeys.AsReadOnly();
			// With no database key the model key stands in for it, and a calculated model key is
			// then rejected because it would have no column to store.
			if (newDatabaseKeys.Count == 0) {
				databaseKeys = modelKeys;
				foreach (IAttribute attribute in databaseKeys) {
					if (attribute.Calculated) {
						throw new RepositoryException("У сущности " + name + " вычисляемый модельный ключ, но не объявлен базаданческий", log);
					}
				}
			}
			else {
				databaseKeys = GetReadOnlyValues(newDatabaseKeys.Values);
			}

			if (modelKeys.Count == 1 && databaseKeys.Count == 0) {
				throw new RepositoryException("У сущности " + name + " простой модельный ключ, но нет базаданческого", log);
			}

			keys = GetReadOnlyValues(newKeys.Keys);

			// Over own attributes only: detail attributes are skipped, and linked attributes or
			// those whose column names no view attribute become changed; the rest are paired with
			// the view attribute named by their column.
			changedAttributes.Clear();
			mixedAttributes.Clear();
			if (forServer) {
				foreach (IAttribute attribute in attributes.Values) {
					if ((attribute is DetailAttribute))
						continue;
					if ((attribute is LinkedAttribute) || !viewAttributes.ContainsKey(attribute.Column)) {
						changedAttributes.Add(attribute.Name, attribute);
					}
					else {
						mixedAttributes.Add(attribute, viewAttributes[attribute.Column]);
					}
				}
			}

			// A view attribute is calculated when no merged attribute other than detail or linked
			// ones has the same column, compared in upper case; a view column "total" among
			// attribute columns ID and NAME counts as calculated. The loop casts to ViewAttribute,
			// so the view attributes must be of that class.
			calculatedAttributes.Clear();
			bool calcFound;
			foreach (ViewAttribute viewAttribute in viewAttributes.Values) {
				calcFound = false;
				foreach (IAttribute entityAttribute in allAttributes.Values) {
					if ((entityAttribute is DetailAttribute))
						continue;
					if ((entityAttribute is LinkedAttribute))
						continue;
					if (entityAttribute.Column.ToUpper() == viewAttribute.Column.ToUpper()) {
						calcFound = true;
						break;
					}
				}
				if (calcFound == false)
					calculatedAttributes.Add(viewAttribute.Name, viewAttribute);
			}

			// Same split as above but over the merged attributes, so inherited attributes are
			// included.
			allChangedAttributes.Clear();
			allMixedAttributes.Clear();
			if (forServer) {
				foreach (IAttribute attribute in allAttributes.Values) {
					if (attribute is DetailAttribute)
						continue;
					if ((attribute is LinkedAttribute) || !viewAttributes.ContainsKey(attribute.Column)) {
						allChangedAttributes.Add(attribute.Name, attribute);
					}
					else {
						allMixedAttributes.Add(attribute, viewAttributes[attribute.Column]);
					}
				}
			}

			// View attributes are updated last, after the derived sets have been built.
			foreach (IViewAttribute viewAttribute in viewAttributes.Values) {
				((ViewAttribute)viewAttribute).UpdateData(repository, forServer);
			}

			log.Debug("Метод UpdateOwnData, выход");
		}

        /// <summary>
        /// Заполняет внешние аттрибуты.
        /// </summary>
        public void UpdateReferencies(IRepository repository, bool forServer) {
            // Non-linked attributes, including references, are updated in a first pass and linked
            // ones in a second, so a linked attribute is processed after the reference it points
            // to; both loops cast to DataMember.
            log.Debug("Метод UpdateOwnData, вход");

	        foreach(DataMember attribute in attributes.Values) {
                if(!(attribute is LinkedAttribute)) {
                    attribute.UpdateData(repository, forServer); // задача: 112021, пункт 5
                }
	        }
            foreach (DataMember attribute in attributes.Values) {
                if (attribute is LinkedAttribute) {
                    attribute.UpdateData(repository, forServer); // задача: 112021, пункт 5
                }
            }
            // Constraints are updated only for the server, and the rights constraint only when it
            // is a Constraint instance.
            if(forServer) {
                if(constraint != null) {
                    constraint.UpdateData(this, repository);
                }
                if((rightsConstraint != null) && (rightsConstraint is Constraint)) {
                    ((Constraint) rightsConstraint).UpdateData(this, repository);
                }
            }
            // Only own children are updated here; inherited ones belong to and are updated by
            // their owning entity.
            foreach(Child child in childs.Values) {
                child.UpdateData(repository, forServer);
            }

            log.Debug("Метод UpdateReferencies, выход");
        }

	    /// <summary>
	    /// Builds this entity's attribute views and merged overlays, and is called from
	    /// UpdateOwnData after the merge.
	    /// </summary>
	    void ApplyOverlays() {
		    log.DebugFormat("ApplyOverlays: entity {0}", this);

		    _attributeViews.Clear();
		    _allOverlays.Clear();

		    IAttribute     attribute;
		    AttributeView  view;

		    foreach (var overlay in _overlays) {
			    // An overlay naming an attribute that is not among the merged attributes is logged
			    // and skipped.
			    if (!allAttributes.TryGetValue(overlay.Name, out attribute)) {
				    log.WarnFormat("Не найден атрибут для оверлея `{0}`; entity `{1}`", overlay.Name, this);
				    continue;
			    }
				// A second overlay with the same name updates the view that already exists instead
				// of adding a new one.
				if (_attributeViews.TryGetValue(overlay.Name, out view)) { view.Update(attribute, overlay); continue; }
				view = new AttributeView(attribute, overlay);
			    _attributeViews.Add(overlay.Name, view);
		    }

		    IAttribute parentAttribute;
		    IAttribute currentAttribute;
		    if (parents != null) {
			    // The cast requires every parent to be an Entity; parents are visited in list
			    // order.
			    foreach (Entity entity in parents) {
				    foreach (var parentView in entity._attributeViews) {
					    // A view built from this entity's own overlay takes precedence over the
					    // parent's.
					    if (_attributeViews.ContainsKey(parentView.Key))
						    continue;

					    parentAttribute = GetAttribute(parentView.Key);
					    // The attribute is owned by this entity and was not overlaid here, so the
					    // parent's view does not apply to it.
					    if(ReferenceEquals(parentAttribute.Owner, this))
						    continue;

					    currentAttribute = parentView.Value.Attribute;

					    // The parent's view is reused when both entities resolve the name to the
					    // same attribute; otherwise the parent's overlay is wrapped around the
					    // attribute this entity resolved.
					    _attributeViews.Add(parentView.Key, ReferenceEquals(currentAttribute, parentAttribute)
							    ? parentView.Value
							    : new AttributeView(parentAttribute, parentView.Value.Overlay)
					    );
				    }

				    // Parent overlays are copied in parent order, so a later parent's overlay
				    // replaces an earlier one with the same name, and the own overlays copied next
				    // replace both.
				    foreach (var overlay in entity._allOverlays) {
					    _allOverlays[overlay.Key] = overlay.Value;
				    }
			    }
		    }

		    foreach (var overlay in _overlays) {
			    _allOverlays[overlay.Name] = overlay;
		    }

			log.Debug("ApplyOverlays, return");
	    }

	    #endregion

	    /// <summary>
	    /// Called from a child's AddParent to record the back link.
	    /// </summary>
	    internal void RegisterChildEntity(IEntity entity) {
		    log.Debug("Метод RegisterChildEntity, вход");
		    _directChildEntities.Add(entity);
		    log.Debug("Метод RegisterChildEntity, выход");
	    }

	    /// <summary>
	    /// Adds each parent member that is missing by name. On a clash the incoming member replaces
	    /// the existing one only when its owner descends from the existing owner, or when
	    /// IsPredecessorOf ranks it first. For example, an own member X against a parent's X: the
	    /// parent does not descend from this entity and this entity does descend from the parent,
	    /// so the own member stays.
	    /// </summary>
	    private void AddMembers<T>(IDictionary<string, T> members, IEnumerable<T> parentMembers) where T : IDataMember {
			log.Debug("Метод AddMembers, вход");
		    foreach (T parentMember in parentMembers) {
			    string name = parentMember.Name;
			    if (!members.ContainsKey(name)) {
				    members.Add(parentMember.Name, parentMember);
				    continue;
			    }
			    IEntity parentEntity = members[name].Owner;
			    IEntity childEntity = parentMember.Owner;
			    // With unrelated parents B listed before C that both define X, X from B is already
			    // in the list; IsPredecessorOf(C, B) finds C at parent index 1 and B at index 0,
			    // returns false, and B's member is kept.
			    if (childEntity.IsSuccessorOf(parentEntity) || IsPredecessorOf(childEntity, parentEntity)) {
				    members[name] = parentMember;
			    }
		    }
			log.Debug("Метод AddMembers, выход");
	    }

        /// <summary>
        /// Добавить агрегацию во внутренний список
        /// </summary>
        public void AddAgr(IChild child) {
            // Null and already present children are ignored.
            log.Debug("Метод AddAgr, вход");
            if ((child != null) && (!allAggregation.Contains(child))){
                allAggregation.Add(child);
            }
            log.Debug("Метод AddAgr, выход");
        }

	    public Attribute AddAttribute(string name, DataTypes type, string group, string column, bool modelPK,
		    bool dbPK, bool isRequired, bool calculated, string exprForCreation, string exprForUpdate,
		    string attrcreateRole, string attrupdateRole, SortModes sortMode, string caption, string formatString,
		    int defaultWidth, string sqlFormatString, string visibleIndex, string length, int keyNumber, string autoSearchIndex) {

		    // Passes the shared arguments through to the overload below in the same order.
		    return AddAttribute(
					name, type, group, column, modelPK, dbPK, isRequired,
					calculated, attrcreateRole,
					attrupdateRole, sortMode, caption, formatString, defaultWidth, visibleIndex,
					length, keyNumber, autoSearchIndex);

	    }
	    
	    /// <summary>
	    /// Creates the attribute, puts a sort entry first in the own sorting when a sort mode is
	    /// set, and registers the attribute by name; SortedList.Add throws on a duplicate name.
	    /// </summary>
	    public Attribute AddAttribute(string name, DataTypes type, string group, string column, bool modelPK,
		    bool dbPK, bool isRequired, bool calculated, string attrcreateRole, string attrupdateRole,
		    SortModes sortMode, string caption, string formatString, int defaultWidth,
		    string visibleIndex,
		    string length, int keyNumber, string autoSearchIndex) {
		    log.Debug("Метод AddAttribute, вход");
		    Attribute attr = new Attribute(this, name, type, group, column, modelPK, dbPK, calculated, attrcreateRole,
			    attrupdateRole, caption, formatString, defaultWidth, visibleIndex, length, keyNumber,
			    autoSearchIndex);
		    if (sortMode != SortModes.None) {
			    defaultSortingSelf.Insert(0, new SortEntry(attr, sortMode));
		    }
		    attributes.Add(name, attr);
		    log.Debug("Метод AddAttribute, выход");
		    return attr;
	    }

	    /// <summary>
	    /// The reference goes into both referencies and attributes under the same name, so both
	    /// lists must not already hold that name.
	    /// </summary>
	    public ReferenceAttribute AddReference(string name, string group, string column, bool isModelPK,
		    bool isDatabasePK, bool isRequired, bool calculated, string attrcreateRole, string attrupdateRole,
		    string toEntity, string visibleIndex, string length, int keyNumber, string autoSearchIndex) {
		    log.Debug("Метод AddReference, вход");
		    var reference = new ReferenceAttribute(this, name, group, column, isModelPK, isDatabasePK, isRequired,
			    calculated, attrcreateRole, attrupdateRole, toEntity, visibleIndex, length, keyNumber, autoSearchIndex);
		    referencies.Add(name, reference);
		    attributes.Add(name, reference);
		    log.Debug("Метод AddReference, выход");
		    return reference;
	    }

	    /// <summary>
	    /// Registers the attribute without any sort entry.
	    /// </summary>
	    public void AddAttribute(IAttribute attribute) {
		    log.Debug("Метод AddAttribute, вход");
		    attributes.Add(attribute.Name, attribute);
		    log.Debug("Метод AddAttribute, выход");
	    }

        /// <summary>
        /// Keyed by the view attribute's name; UpdateOwnData matches attributes to it by their
        /// column, so a view attribute pairs with an attribute whose column equals the view
        /// attribute's name.
        /// </summary>
        public void AddViewAttribute(IViewAttribute viewAttribute) {
            log.Debug("Метод AddViewAttribute, вход");
            viewAttributes.Add(viewAttribute.Name, viewAttribute);
            log.Debug("Метод AddViewAttribute, выход");
        }

	    /// <summary>
	    /// Looks only in own view attributes and returns null when the name is absent.
	    /// </summary>
	    public IViewAttribute GetViewAttribute(string attributeName) {
		    IViewAttribute rezult;
		    viewAttributes.TryGetValue(attributeName, out rezult);
		    return rezult;
	    }

        /// <summary>
        /// Использется при загрузке атрибутов, как обычных, так и регистрационных
        /// </summary>
        public void AddAttribute(IAttribute attribute, SortModes sortModes) {
            log.Debug("Метод AddAttribute, вход");
            attributes.Add(attribute.Name, attribute);
            if (sortModes != SortModes.None) {
                defaultSortingSelf.Insert(0, new SortEntry(attribute, sortModes));
            }
            log.Debug("Метод AddAttribute, выход");
        }

        /// <summary>
        /// Добавление метода
        /// </summary>
        /// <param name="method">Метод</param>
        public IMethod AddMethod(IMethod method) {

            log.DebugFormat("Метод AddMethod: [{0}]", method.Name);

			// A method with the same name is replaced, so the last added wins, while the other Add
			// methods throw on duplicate names.
			if (methods.ContainsKey(method.Name)) {
				methods.Source.Remove(method.Name);
			}

			methods.Source.Add(method.Name, method);

            return method;
        }

        /// <summary>
        /// Registers the child by name; a duplicate name throws.
        /// </summary>
        public One2ManyChild AddOne2ManyChild(string name, string group, string entity, string viewOperation,
                                              string reference, bool aggregation, bool isModifying,
                                              PreloadMode preload, GroupAttributes defaultMode) {
            log.Debug("Метод AddOne2ManyChild, вход");
            var child = new One2ManyChild(this, name, group, entity, viewOperation, reference, aggregation, isModifying, preload,
							 defaultMode);
            childs.Add(name, child);
            log.Debug("Метод AddOne2ManyChild, выход");
            return child;
        }

        public One2ManyChild AddOne2ManyChild(string name, string group, string entity, string viewOperation,
			string reference, bool aggregation) {
            // Defaults to a non-modifying child with PreloadMode.Prior and GroupAttributes.Common.
            return AddOne2ManyChild(name, group, entity, viewOperation, reference, aggregation, false,
                                PreloadMode.Prior, GroupAttributes.Common);
        }

	    public Many2ManyChild AddMany2ManyChild(string name, string group, string entity,
			string viewOperation, string linkName, string parentRef, string toRef) {
            // Defaults to a child that is neither aggregating nor modifying, with
            // PreloadMode.Prior and GroupAttributes.Common.
            return AddMany2ManyChild(name, group, entity, viewOperation, linkName, parentRef,
				toRef, false, false, PreloadMode.Prior, GroupAttributes.Common);
        }

	    public Many2ManyChild AddMany2ManyChild(string name, string group, string entity,
			string viewOperation, string linkName, string parentRef, string toRef, bool aggregation,
            bool isModifying, PreloadMode preload, GroupAttributes defaultMode) {
            log.Debug("Метод AddMany2ManyChild, вход");
            var child = new Many2ManyChild(this, name, group, entity, viewOperation, linkName, parentRef, toRef, aggregation,
								  isModifying, preload, defaultMode);
            childs.Add(name, child);
            log.Debug("Метод AddMany2ManyChild, выход");
            return child;
        }
		
		/// <summary>
		/// Only appends the overlay; it reaches the views and the merged overlays on the next
		/// UpdateOwnData, which runs ApplyOverlays.
		/// </summary>
		public void AddOverlay(string name, string caption, int visibleIndex, string createRole = null, string updateRole = null) {
			_overlays.Add(new AttributeOverlay {
				Name         = name,
				Caption      = caption,
				VisibleIndex = visibleIndex,
				CreateRole   = createRole,
				UpdateRole   = updateRole,
			});
		}

	    /// <summary>
        /// Удаление аттрибута из сущности
        /// </summary>
        /// <param name="attributeName"> Имя удаляемого атрибута</param>
        public void RemoveAttribute(string attributeName) {
            //удаляем Reference
            if (referencies.ContainsKey(attributeName)) {
                // Reference names are handed to RemoveReference so that attributes derived from
                // the reference go too.
                RemoveReference(attributeName);
                return;
            }
            //удаляем атрибут
            log.Debug("Метод RemoveAttribute, вход");
            // Only the own list changes; merged collections keep the attribute until the next
            // UpdateOwnData.
            attributes.Remove(attributeName);
            log.Debug("Метод RemoveAttribute, выход");
        }

        /// <summary>
        /// Удаление Reference
        /// </summary>
        /// <param name="referenceName"> Имя удаляемого Reference</param>
        public void RemoveReference(string referenceName) {
            //удаляем Reference
            if (referencies.ContainsKey(referenceName)) {
                IReferenceAttribute reference = GetReference(referenceName);
                
				//Ищем все атрибуты, в результате объявленные с помощью этого Reference: LinkedAttribute
                var attrIdForDelete = new List<string>();
                // Collects the own linked attributes whose source reference has this name,
                // compared with case-sensitive Equals.
                foreach (IAttribute attr in Attributes) {
                    if (attr is ILinkedAttribute) {
                        string refName = (attr as ILinkedAttribute).SourceReference.Name;
                        if (reference.Name.Equals(refName)) {
                            attrIdForDelete.Add(attr.Name);
                        }
                    }
                }
                //Удаляем атрибуты
                foreach (string attributeName in attrIdForDelete) {
                    // Removal happens after the scan because changing the SortedList while
                    // enumerating its Values throws InvalidOperationException.
                    attributes.Remove(attributeName);
                }

                //Удалаяем reference
                referencies.Remove(referenceName);
                // The reference was also registered as an attribute by AddReference, so it is
                // removed from both lists.
                attributes.Remove(referenceName); //reference еще и атрибут
            }
        }

	    #region private methods
	    /// <summary>
        /// Установка родителей
        /// </summary>
        public void SetParents(string parents, RepositoryClass repository) {
            // Replaces the parent names and parents from scratch; unlike UpdateParentRelations, a
            // parent name that cannot be resolved throws here.
            parentNames = new List<string>();
            string[] arr = parents.Split(new char[] { char.Parse("%") });
            foreach (string s in arr) {
                if (s != "" && !parentNames.Contains(s)) { parentNames.Add(s); }
            }
            this.parents = new UniqueEntityList();
			IEntity entityForParent;
            foreach (var parentName in ParentNames) {
                entityForParent = repository.GetEntity(parentName);
                if (entityForParent == null) {
                    throw new RepositoryException(
                        "Не удалось найти родительскую сущность '" + parentName + "' для сущности '" + name + "'",
                        log);
                }
                // Two distinct names that resolve to the same entity only log a warning, and that
                // entity is linked once.
                if (this.parents != null  && this.parents.Contains(entityForParent)) { // задача: 112021, пункт 7
		            log.Warn("Попытка добавить сущности " + name + " две одинаковые родительские сущности " + parentName);
				//ВНИМАНИЕ: специально вернули предупреждение вместо эксепшена, для сохранения обратной совместимости с уже существующими метаданными, чтобы не приходилось делать resave.
	            }
				else {
					AddParent(entityForParent);
				}
            }
        }

	    private IList<IEntity> allChildEnties;
	    /// <summary>
	    /// Returns the cached descendants, or builds them depth-first with each direct child
	    /// followed by its own descendants: for A with child B and grandchild C the list is [B, C].
	    /// The cast requires children to be Entity instances. Only a forced UpdateParentRelations
	    /// clears this entity's cache.
	    /// </summary>
	    internal IList<IEntity> GetAllChildEntities() {
		    if (allChildEnties != null)
			    return allChildEnties;

		    IList<IEntity> res = new UniqueEntityList();
		    foreach (Entity entity in DirectChildEntities) {
			    res.Add(entity);
			    foreach (IEntity childEntity in entity.GetAllChildEntities()) {
				    res.Add(childEntity);
			    }
		    }

		    // Stores the list only if the cache is still null, so concurrent callers all get the
		    // first stored list.
		    Interlocked.CompareExchange(ref allChildEnties, res, null);
		    return allChildEnties;
	    }

	    /// <summary>
	    /// True when entity1 descends from entity2 and false in the reverse case. Otherwise it
	    /// compares the lowest position among this entity's direct parents that descends from each
	    /// one, and the entity found under an earlier-listed parent ranks first. It throws when
	    /// either is found under no direct parent, or when both first appear under the same parent;
	    /// it needs parentNames and Repository to be set.
	    /// </summary>
	    private bool IsPredecessorOf(IEntity entity1, IEntity entity2) {
		    if (entity1.IsSuccessorOf(entity2))
			    return true;
		    if ((entity2.IsSuccessorOf(entity1)))
			    return false;

		    int ind1 = -1;
		    int ind2 = -1;
		    IEntity parentEntity;
		    int temp;
		    foreach (string parentName in parentNames) {
			    parentEntity = Repository.GetEntity(parentName);
			    if (parentEntity.IsSuccessorOf(entity1)) {
				    temp = parentNames.IndexOf(parentName);
				    if (ind1 == -1 || temp < ind1) {
					    ind1 = temp;
				    }
			    }
			    if (parentEntity.IsSuccessorOf(entity2)) {
				    temp = parentNames.IndexOf(parentName);
				    if (ind2 == -1 || temp < ind2) {
					    ind2 = temp;
				    }
			    }
		    }

		    if (ind1 == -1 || ind2 == -1) {
			    throw new Exception("Сущности " + entity1.Name + ", " + entity2.Name +
			                        " должны являться предками хотя бы для одной сущности среди ближайщих предков сущности " +
			                        name);
		    }
		    else if (ind1 == ind2) {
			    throw new Exception("Для сущности " + name + " создана слишком сложная иерархия множественного наследования");
		    }

		    return ind1 < ind2;
	    }

	    #endregion

        public override string ToString() {
            return Name;
        }

		/// <summary>
		/// Copies the values into a new array before wrapping it, so later changes to the source
		/// dictionary do not show through.
		/// </summary>
		private static IList<IAttribute> GetReadOnlyValues(ICollection<IAttribute> values) {
			IAttribute[] newVals = new IAttribute[values.Count];
			values.CopyTo(newVals, 0);
			return Array.AsReadOnly(newVals);
		}

		#region Implementation of IBuildable

		/// <summary>
		/// False when the flag was cleared or any own attribute has an invalid builder; attributes
		/// without a builder count as valid. The setter changes only the flag.
		/// </summary>
		public bool IsValid {
			get {
				if (!isValid)
					return false;

				IBuildable b;
				foreach (var attribute in Attributes) {
					b = AttributeBuilder.GetBuilder(attribute);
					if (b != null && !b.IsValid)
						return false;
				}
				return true;
			}
			set { isValid = value; }
		}

		#endregion

		/// <summary>
		/// Own overlays only; GetOverlay also sees inherited ones.
		/// </summary>
		public IList<IOverlay> Overlays {
			get { return _overlayRO; }
		}

		#region Задача 112043

		private static bool NoAsserts = false;

		/// <summary>
		/// The list sorted by the last UpdateOwnData, handed out directly.
		/// </summary>
		public ICollection<IAttribute> AutoSearchAttributes {
			get { return _autoSearchAttributes; }
		}
		#endregion

		/// <summary>
		/// Returns false at once when the flag was cleared. Otherwise it returns true if any own
		/// attribute had an invalid builder, even when that attribute could not be repaired and was
		/// removed. Removal is deferred until after the loop because changing attributes while
		/// enumerating its Values throws, and merged collections reflect it only after the next
		/// UpdateOwnData.
		/// </summary>
		public bool Repair() {
			if (!isValid)
				return false;

			bool result = false;


            List<IAttribute> invalidAttributes = new List<IAttribute>();
			
			IBuildable buildable;
			foreach (var attribute in Attributes) {
				buildable = AttributeBuilder.GetBuilder(attribute);
				if (buildable != null && !buildable.IsValid) {
					result = true;
					if (!buildable.Repair()) {
						invalidAttributes.Add(attribute);
					}
				}
			}

            foreach (IAttribute invalidAttribute in invalidAttributes)
            {
                log.InfoFormat("Удаление невалидного аттрибута [{0}] из сущности [{1}]", invalidAttribute.Name, Name);
                RemoveAttribute(invalidAttribute.Name);
            }

			return result;
		}

		#region Classes

		/// <summary>
		/// Orders sort entries by attribute name without regard to case; in the generic Compare a
		/// null entry comes before a non-null one.
		/// </summary>
		private class SortEntryClass : IComparer, IComparer<SortEntry> {

			private readonly IComparer comparer = new CaseInsensitiveComparer();
			private SortEntryClass() { }

			public int Compare(object x1, object y1) {
				if (x1 is SortEntry && y1 is SortEntry) {
					SortEntry x = x1 as SortEntry;
					SortEntry y = y1 as SortEntry;
					return comparer.Compare(x.Attribute.Name, y.Attribute.Name);
				}
				return comparer.Compare(y1, x1);
			}

			public int Compare(SortEntry x, SortEntry y) {
				if (ReferenceEquals(x, y)) {
					return 0;
				}
				if (ReferenceEquals(x, null)) {
					return -1;
				}
				if (ReferenceEquals(y, null)) {
					return 1;
				}
				return comparer.Compare(x.Attribute.Name, y.Attribute.Name);
			}

			public static readonly SortEntryClass Instance = new SortEntryClass();
		}

		/// <summary>
		/// Orders attributes by name without regard to case, so mixedAttributes and
		/// allMixedAttributes are keyed and enumerated by attribute name.
		/// </summary>
		private class SortAttributeClass : IComparer<IAttribute> {

			private readonly IComparer comparer = new CaseInsensitiveComparer();
			private SortAttributeClass() { }

			public int Compare(IAttribute x, IAttribute y) {
				return comparer.Compare(x.Name, y.Name);
			}

			public static readonly SortAttributeClass Instance = new SortAttributeClass();
		}

		#endregion
	}
}
