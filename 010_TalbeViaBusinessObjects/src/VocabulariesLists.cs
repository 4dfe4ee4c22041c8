/*
 * Gathers the application's reference lists (vocabularies) into one collection and answers
 * lookups, permission checks, operation-type queries, export and shared-list exchange over them.
 * Lookups by row, key or object scan every list in Lists.Values and return the first match. The
 * string indexer loads a list the first time it is read. The static permission and logging helpers
 * do not use `this`; they read the ACTIONS, ACTIONOPERTYPES, OPERTYPERIGHTS, RIGHTLISTS,
 * MEMBERRIGHTLIST and USERS lists through Instance. The whole-collection members of
 * IObjectListBase, such as querying, refreshing, counting and enumerating, throw
 * NotSupportedException, so callers must work on a single list taken from the indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Класс коллекции справочников.
    /// Используется синглтон.
    /// </summary>
    [EntityName("VOCABULARIESLIST")]
    public class VocabulariesLists : ObjectListSupplierEx, IVocabularyListEx
    {
        /// <summary>
        /// Cache from an entity to the child vocabulary that holds it, filled by
        /// GetVocabularyByEntity. A null result is cached as well, so an entity that has no
        /// vocabulary is searched for only once.
        /// </summary>
        Dictionary<IEntity, IChild> _entityToChildMap = new Dictionary<IEntity, IChild>();

        /// <summary>
        /// Map from a vocabulary name to the other vocabularies whose entities that vocabulary's
        /// entity descends from. Names are compared ignoring case. GetVocabularyParentLists fills
        /// it on first use, and fills it again on later calls while it stays empty.
        /// </summary>
        Dictionary<string, IList<IChild>> _parentLists = new Dictionary<string, IList<IChild>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Backing value for the explicit IObjectListBase.NeedsReload property. This class only
        /// stores and returns it.
        /// </summary>
        bool _needsReload;

        /// <summary>
        /// Logger passed into AccessDeniedException and BusinessLayerException, and used to trace
        /// shared-list collection and import.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Hands the named lists straight to the base supplier, which keeps them in Lists.
        /// </summary>
        public VocabulariesLists(IDictionary<string, TalbeVia.BusinessObjects.Interfaces.IRuntimeObjectList> lists)
            : base(lists)
        { }

        /// <summary>
        /// Конструктор, принимающий идентификатор вместо списка списков. 
        /// Для делигирования при наследовании. <see cref="VocabulariesListsClient"/>
        /// </summary>
        internal VocabulariesLists()
            : base(PseudoID)
        {
        }


        /// <summary>
        /// Возвращает экземпляр объекта.
        /// </summary>
        public static IVocabularyListEx Instance
        {
            // Resolves the collection held by the ObjectManager singleton as its Vocabularies and
            // casts it to IVocabularyListEx. Every static helper below reads its lists through
            // this property, so they work only once that object manager holds a vocabulary
            // collection.
            get { return CommonUtils.Cast<IVocabularyListEx>(((IObjectManager) ObjectManager.Instance).Vocabularies); }
        }

        /// <summary>
        /// Возвращает идентификатор онтолоии.
        /// </summary>
        protected static long PseudoID
        {
            // Builds a fixed long identifier by trimming a GUID parsed from a literal. The
            // internal constructor passes it to the base in place of a list dictionary.
            get { return GuidGen.Trim(GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000")); }
        }

        public ILoadState LoadState
        {
            // The collection as a whole always reports itself as ready. Loading happens per list,
            // through the indexer or LoadList.
            get { return ListLoadState.AlwaysReady; }
        }

        IEntity IObjectListBase.ItemEntity
        {
            // Throws because the collection holds lists of many item entities, so it has no single
            // item entity to report.
            get { throw new NotSupportedException(); }
        }

        bool IObjectListBase.NeedsReload
        {
            get { return _needsReload; }
            set { _needsReload = value; }
        }

        /// <summary>
        /// Modes can only be ensured on an individual list. GetVocabulary shows the supported path:
        /// take the list from the indexer, then call EnsureMode on it.
        /// </summary>
        void IObjectListBase.EnsureMode(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback,
                                 object asyncState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The select, member-select and IsMemberLoaded members from here on throw. Queries must be
        /// run on one list from the indexer, as the operation-type methods further down do.
        /// </summary>
        IList<IBusinessObject> IObjectListBase.Select(string query, params object[] args)
        {
            throw new NotSupportedException();
        }

        IList<IBusinessObject> IObjectListBase.Select(IQueryCriteria query, ValueCompareOptions options)
        {
            throw new NotSupportedException();
        }

        IList<IDataRow> IObjectListBase.SelectMembers(string[] members, IQueryCriteria query, ValueCompareOptions options)
        {
            throw new NotSupportedException();
        }

        IList<IDataRow> IObjectListBase.SelectMembers(string members, string query, params object[] args)
        {
            throw new NotSupportedException();
        }

        IEnumerable<T> IObjectListBase.SelectMember<T>(string member, IQueryCriteria query, ValueCompareOptions options)
        {
            throw new NotSupportedException();
        }

        IEnumerable<T> IObjectListBase.SelectMember<T>(string member, string query, params object[] args)
        {
            throw new NotSupportedException();
        }

        bool IObjectListBase.IsMemberLoaded(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Возвращает опции загрузки данных.
        /// </summary>
        /// <param name="isSync">Синхронная загрузка?</param>
        /// <param name="constraint">Ограничения.</param>
        /// <param name="additionalMembers">Дополнительные списки.</param>
        /// <returns>Опции.</returns>
        public ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint,
                                              params string[] additionalMembers)
        {
            // Only wraps the arguments into a ListLoadOptions. Nothing is loaded here.
            return new ListLoadOptions(isSync, constraint, additionalMembers);
        }

        /// <summary>
        /// The accessors drop every handler, so subscribing has no effect and BeforeRefresh is
        /// never raised by this collection.
        /// </summary>
        event EventHandler<RefreshListArgs> IRuntimeObjectList.BeforeRefresh
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Refreshing objects by key is not supported across the collection.
        /// </summary>
        void IObjectListBase.RefreshObjects(params CompoundKey[] ids)
        {
            throw new NotSupportedException();
        }

        IAsyncOperationResult<AsyncLoadEventArgs> IObjectListBase.RefreshObjectsAsync(object state, params CompoundKey[] ids)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ItemObjectType is fixed to "VOCABULARY", while Container, Name, Schema and _GetContent
        /// throw.
        /// </summary>
        public string ItemObjectType { get { return "VOCABULARY"; } }
        public IObjectListContainer Container { get { throw new NotSupportedException(); } }
        public DataTable _GetContent() { throw new NotSupportedException(); }
        public string Name { get { throw new NotSupportedException(); } }
        public ISchemaProvider Schema { get { throw new NotSupportedException(); } }

        public IBusinessObject this[DataRow objectData]
        {
            get
            {
                // Asks each list in Lists.Values order and returns the first non-null object for
                // the row. It returns null when no list knows the row.
                foreach (IRuntimeObjectList l in Lists.Values)
                {
                    IBusinessObject result = l[objectData];
                    if (result != null) return result;
                }
                return null;
            }
        }

        public IBusinessObject FindObject(string rootEntityName, CompoundKey objectID)
        {
            // The LINQ query runs lazily inside FirstOrDefault, so list[objectID] is read only for
            // the first list that passes every filter. A list passes when its item entity descends
            // from rootEntityName, its model key count equals the key length, it holds items and
            // it contains the key. For example, a two-part key skips every list whose entity has a
            // single model key.
            var obj = (from list in Lists.Values
                       where (list.ItemEntity.IsSuccessorOf(rootEntityName)) && (list.ItemEntity.ModelKeys.Count == objectID.Length) &&
                             (list.Count > 0) &&
                             list.Contains(objectID)
                       select list[objectID]).FirstOrDefault();
            if (obj == null) return null;
            /**
             * This code line is temporary here. It is intented to resolve issue with incorrectly
             * ordered object definitions in SOAP doccument card XML of inbound document
             */
            if (String.Equals(obj.Entity.Name, "MEMBER", StringComparison.InvariantCultureIgnoreCase))
            {
                // For a MEMBER object, the ObjectName attribute is resolved as an entity name
                // first and, failing that, as an entity type. The entity is then mapped to its
                // vocabulary, and the entry with the same key is read from there, through the
                // loading indexer. If no vocabulary or entry is found, the MEMBER object itself is
                // returned.
                String vocabularyEntryName = obj.Attr<string>("ObjectName", true);
                IEntity entity = this.Entity.Repository.GetEntity(vocabularyEntryName);
                if (entity == null)
                {
                    entity = this.Entity.Repository.FindEntityByType(vocabularyEntryName);
                }
                IChild c = GetVocabularyByEntity(entity);
                if (c != null)
                {
                    IBusinessObject vEntry = this[c.Name][objectID];
                    if (vEntry != null)
                        return vEntry;
                }
            }

            return obj;

        }

        public IBusinessObject this[CompoundKey objectID]
        {
            // Searches every list whose item entity descends from OBJECT, the widest root that
            // FindObject is given in this class.
            get { return FindObject("OBJECT", objectID); }
        }

        public override IRuntimeObjectList this[string listName]
        {
            get
            {
                IRuntimeObjectList list = base[listName];

                // Since && binds tighter than ||, the list loads when it has no content and
                // transparent loading is allowed, or whenever NeedsReload is set. An unknown name
                // gives a null list and no load. The reference obtained before LoadList is the one
                // returned.
                if(list != null && (list._GetContent() == null && TransparentLoadAllowed(list) || list.NeedsReload))                
                {
                    LoadList(listName, GroupAttributes.Standard);
                }

                return list;
            }
        }

        private static bool TransparentLoadAllowed(IObjectList list)
        {
            // Lists that offer an "Unused" mode are never loaded implicitly for lack of content.
            // They still load when NeedsReload is set or when LoadList is called.
            return !list.IsModeAvailable("Unused");
        }

        /// <summary>
        /// Возвращает строковое представление объекта.
        /// </summary>
        /// <returns>Строковое представление объекта.</returns>
        public override string ToString()
        { return "VOCABULARIESLIST"; }

        /// <summary>
        /// Количество списков.
        /// </summary>
        public virtual int Count
        {
            // Counting is unsupported because the collection does not count across its lists.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Свойство определяет является ли данная коллекция потокобезопасной.
        /// Если <c>true</c>, то коллекция является потокобезопасной, если <c>false</c>, то нет. 
        /// </summary>
        public virtual bool IsSynchronized
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Объект, используемый для синхронизации доступа к коллекции из
        /// различных потоков.
        /// </summary>
        public virtual object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        protected override void AdjustRequestOptions(IRequestBuilder requestBuilder)
        {
            // The OR keeps any options already set and adds the list security check to every
            // request built for this collection.
            requestBuilder.Options |= RequestOptions.CheckSecurityOnLists;
        }

        /// <summary>
        /// Начинает асинхронную загрузку справочников.
        /// </summary>
        /// <param name="loadMode">Режим загрузки.</param>
        /// <param name="constraint">Ограничения.</param>
        /// <returns>Результат.</returns>
        public IAsyncResultEx BeginLoad(string loadMode, IConstraint constraint)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Синхронные загрузка справочников.
        /// </summary>
        /// <param name="loadMode">Режим загрузки.</param>
        /// <param name="constraint">Ограничения.</param>
        public LoadResults Load(string loadMode, IConstraint constraint)
        {
            throw new NotSupportedException();
        }

        public void Load(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public void LoadList(string listName, GroupAttributes groupAttributes)
        {
            // Builds a load schema for this collection's entity that names only the requested
            // list, in the given attribute group, then hands it to the base Load.
            LoadSchema schema = new LoadSchema(EntityName, groupAttributes,
                new string[] { listName }, null, null, null);
            Load(schema, null, true, null, null);
        }

        public override string GetListItemLoadMode(string listName, string objectLoadMode)
        {
            // Items of lists shown in the "MainTree" mode are loaded in "Minimal" mode. Every
            // other mode is resolved by the base.
            if (objectLoadMode == "MainTree")
            {
                return "Minimal";
            }

            return base.GetListItemLoadMode(listName, objectLoadMode);
        }

        /// <summary>
        /// Возвращает доступно ли поле для редактирования.
        /// <param name="name">Имя списка.</param>
        /// </summary>
        /// <returns>Состояние доступа к спискам.</returns>
        public static bool IsListClientReadonly(string name)
        {
            // Returns true only when the name matches one of the six listed names, ignoring case.
            // For example, "roles" gives true and "USERS" gives false. A null name compares
            // unequal to all six, so it gives false.
            return
                !((string.Compare(name, "DEPARTMENTS", StringComparison.OrdinalIgnoreCase) != 0) &&
                  (string.Compare(name, "ROLES", StringComparison.OrdinalIgnoreCase) != 0) &&
                  (string.Compare(name, "SENDINGORGANIZATIONSGROUPSCOMMON", StringComparison.OrdinalIgnoreCase) != 0) &&
                  (string.Compare(name, "SENDINGDEPSGROUPSCOMMON", StringComparison.OrdinalIgnoreCase) != 0) &&
                  (string.Compare(name, "SENDINGPARTNERGROUPSCOMMON", StringComparison.OrdinalIgnoreCase) != 0) &&
                  (string.Compare(name, "SENDINGUSERSGROUPSCOMMON", StringComparison.OrdinalIgnoreCase) != 0));
        }

        public bool Contains(IBusinessObject objectRef)
        {
            // True as soon as any list contains the object. Lists are asked in Lists.Values order.
            foreach (IObjectList list in Lists.Values)
            {
                if (list.Contains(objectRef)) return true;
            }
            return false;
        }

        public bool Contains(DataRow objectData)
        {
            return Lists.Values.Any(list => list.Contains(objectData));
        }

        public IRuntimeObjectList GetContainerList(DataRow objectData)
        {
            // Returns the first list that contains the row, or null when none does.
            return Lists.Values.FirstOrDefault(list => list.Contains(objectData));
        }

        /// <summary>
        /// Re-exposes the base GetListDirect as public. It does not go through this class's loading
        /// indexer.
        /// </summary>
        public new IRuntimeObjectList GetListDirect(string listName)
        {
            return base.GetListDirect(listName);
        }

        public IRuntimeObjectList GetVocabulary(string listName, bool ensureListMode)
        {
            // Goes through the indexer so an unloaded list is filled first, then optionally
            // ensures Minimal mode on it.
            IRuntimeObjectList l = this[listName];
            
            if (ensureListMode)
                l.EnsureMode(GroupAttributes.Minimal);
            
            return l;
        }

        public bool Contains(CompoundKey objectID)
        {
            // Same scan as the object overload, but by compound key.
            foreach (IObjectList list in Lists.Values)
            {
                if (list.Contains(objectID)) return true;
            }
            return false;
        }

        /// <summary>
        /// Копирует коллекцию в <see cref="Array"/>,
        /// начиная с заданного индекса.
        /// </summary>
        /// <param name="array"><see cref="Array"/> назначения.</param>
        /// <param name="index">Позиция начала в массиве назначения. </param>
        public virtual void CopyTo(Array array, int index)
        {
            // Copying the collection into an array is unsupported.
            throw new NotSupportedException();
        }

        IEnumerator<IBusinessObject> IEnumerable<IBusinessObject>.GetEnumerator()
        {
            // Typed enumeration over business objects is unsupported, as is the untyped enumerator
            // below.
            throw new NotSupportedException();
        }


        /// <summary>
        /// Возвращает перечислитель коллекции.
        /// </summary>
        /// <returns>Перечислитель.</returns>
        public virtual IEnumerator GetEnumerator()
        {
            throw new NotSupportedException();
        }

        private static string CreateQuery(IDictionary<string, object> constraints)
        {
            // Builds "Key=@1 AND Key=@2 …" using 1-based placeholders in the dictionary's
            // enumeration order. With pairs Name and Code it yields "Name=@1 AND Code=@2". An
            // empty dictionary yields an empty string.
            StringBuilder bld = new StringBuilder();

            int n = 1;
            foreach (KeyValuePair<string, object> kvp in constraints)
            {
                bld.Append(kvp.Key);
                bld.Append("=@");
                bld.Append(n++);
                // After the increment, n is the number of the next pair. " AND " is therefore
                // added after every pair but the last: with two pairs, n becomes 2 (AND added) and
                // then 3 (none).
                if (n <= constraints.Count)
                    bld.Append(" AND ");
            }

            return bld.ToString();
        }

        private IConstraint CreateConstraint(string listName, IDictionary<string, object> constraints)
        {
            // No constraint is built when there are no pairs, or when listName is not a child of
            // this collection's entity.
            if (constraints == null || constraints.Count == 0) return null;

            IChild childOfEntity = Entity.GetChild(listName);
            if (childOfEntity == null) return null;

            IEntity entity = Entity.GetChild(listName).Entity;

            List<IConstraint> lst = new List<IConstraint>();

            // Each pair becomes an Equal constraint on the attribute of that name in the list's
            // item entity.
            foreach (var pair in constraints)
                lst.Add(new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute(pair.Key), pair.Value, true, false));

            IConstraint result;

            // Several constraints are joined with And. A single one is returned as it is, without
            // a group.
            if (lst.Count > 1)
                result = new GroupConstraint(ConstraintGroups.And, lst.ToArray());
            else
                result = lst.First();

            return result;
        }

        #region Код внутренней реализации
        protected override void FillLists(IDictionary<string, IRuntimeObjectList> listCollection)
        {
             // The base fills the lists first. The INSTRUCTIONFOLDERS list must be present in the
             // collection, and it is then given the ID 3.
             base.FillLists(listCollection);     
 
             ((IModifiableRuntimeObjectList) listCollection["INSTRUCTIONFOLDERS"]).setID(3L);
        }

        protected override StorableObject CreateObjectInstance(string listName, DataRow data)
        {
            // Going through the indexer may load the list. An unknown list name yields null
            // instead of an object.
            IRuntimeObjectList list = this[listName];
            if (list == null)
            {
                return null;
            }

            // The list's item object type is passed as the entity name, and the user needs the
            // CREATE right on it. When HasRightOnList returns false, AccessDeniedException is
            // thrown.
            if (!HasRightOnList(list.ItemObjectType, "CREATE"))
            {
                throw new AccessDeniedException("wrnNoRights", log);
            }

            StorableObject result;
            // Only ORGANIZATIONS gets its own entry type, created in the New state. All other
            // names, listed or not, use the base factory.
            switch (listName)
            {
                case "DOCUMENTFOLDERS":
                case "INSTRUCTIONFOLDERS":
                case "CONSOLIDATEDINSTRUCTIONFOLDERS":
                case "DOCUMENTSEARCHFOLDERS":
                case "ARCHIVEDOCUMENTSEARCHFOLDERS":
                case "FILTERS":
                case "MAILRULES":
                case "DEPUTIES":
                    result = base.CreateObjectInstance(listName, data);
                    break;
                case "ORGANIZATIONS":
                    result = new VocabularyOrganizationEntry(data) { State = ObjectState.New };
                    break;
                default:
                    result = base.CreateObjectInstance(listName, data);
                    break;
            }

            // Every new item of a list whose item entity is USER gets Level set to 1, whichever
            // branch created it.
            if (list.ItemEntity.Name == "USER")
                result.Attributes["Level"] = 1;
            return result;
        }

        /// <summary>
        /// Создает строку в заданной справочнике.
        /// </summary>
        /// <param name="listName">Имя справочника.</param>
        /// <returns>Новый объект</returns>
        /// <exception cref="BusinessLayerException">Не удалось создать элемент справочника.</exception>
        public IStorableBusinessObject CreateNewItem( string listName )
        {
            // The cast lets a null list through, so an unknown name returns null. A list of any
            // other class throws InvalidCastException.
            ModifiableObjectList list = (ModifiableObjectList) this[ listName ];
            if(list == null) return null;

            // The new object comes from the list's own factory. A null result is turned into
            // BusinessLayerException.
            StorableObject obj = (StorableObject) list.CreateNewObject();
            if(null == obj)
            {
                throw new BusinessLayerException("errUnableCreateVocabularyEntry", log);
            }
            return obj;
        }

        /// <summary>
        /// Экспортирует справочник в виде Xml-документа.
        /// </summary>
        /// <param name="listName">Имя справочника.</param>
        /// <param name="options">Параметры сериализации.</param>
        /// <returns>Документ.</returns>
        public string ExportVocabularyToXml(string listName, XmlExportOptions options)
        {
            // Reads the list through the static Instance, not through `this`. No id list is passed
            // to the data source, unlike ExportVocabularyElementsToXml.
            var list = Instance[listName];
            string res = BusinessObject.DataSource.ExportVocabularyElementsToXml(list.ItemEntity.Type, null, options);
            return res;
        }

        /// <summary>
        /// Экспортирует элемент справочника и связанные данные в XML-format. 
        /// </summary>
        /// <param name="listName">Имя справочника.</param>
        /// <param name="selectedID">Идентификатор элемента справочника.</param>
        /// <param name="withChildren">Экспортировать потомков?</param>
        /// <param name="options">Параметры экспорта.</param>
        /// <returns><see cref="String"/> в XML-формате.</returns>
        public string ExportVocabularyElementsToXml(string listName, long selectedID, bool withChildren, XmlExportOptions options)
        {
            // The selected element's id is turned into a Guid and always comes first. Descendants
            // follow only when withChildren is set and the list's content has a ParentID column.
            List<Guid> ids = new List<Guid>() { GuidHelper.GetGuid(selectedID) };
            var objectsList = Instance[listName];
            if (withChildren)
            {
                // Relies on the list's content having been loaded, either by the indexer read
                // above or earlier.
                DataTable data = objectsList._GetContent();
                if (data.Columns.Contains("ParentID"))
                {
                    ids.AddRange(GetVocabularyElementChildren(data, GuidHelper.GetGuid(selectedID)));
                }
            }
            string res = BusinessObject.DataSource.ExportVocabularyElementsToXml(objectsList.ItemEntity.Type, ids, options);
            return res;
        }



        /// <summary>
        /// Определяет идентификаторы всех потомков у заданного элемента справочника.
        /// </summary>
        /// <param name="data">Данные элементов справочников.</param>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Набор идентификаторов.</returns>
        private static IEnumerable<Guid> GetVocabularyElementChildren(DataTable data, Guid id)
        {
            // Walks ParentID links depth-first, so each child is followed by its own descendants.
            // For example, if A has children B and C, and B has child D, the result for A is B, D,
            // C. The ParentID links must form a tree for the recursion to end.
            List<Guid> ids = new List<Guid>();

            DataRow[] rows = DataSetUtils.SelectEqual(data, "ParentID", id);
            foreach (var row in rows)
            {
                Guid cid = GuidHelper.GetGuid(row["ID"]);
                ids.Add(cid);
                ids.AddRange(GetVocabularyElementChildren(data, cid));
            }

            return ids;
        }

        /// <summary>
        /// Возвращает справочник для заданной сущности.
        /// </summary>
        /// <param name="entity">Справочник.</param>
        /// <returns>Объект, описывающий справочник.</returns>
        public virtual IChild GetVocabularyByEntity(IEntity entity)
        {
            // A null entity yields null and is not cached.
            if (entity == null)
            {
                return null;
            }

            IChild result;

            // A cached null counts as a hit, so a missing vocabulary is not searched for again.
            if (_entityToChildMap.TryGetValue(entity, out result))
            {
                return result;
            }

            // Сперва будем искать потомка без подчеркивания
            result = base.Entity.AllChilds.FirstOrDefault(child => child.Entity == entity && !child.Name.StartsWith("_"));
            if (result == null)
            {
                // Если не нашли без подчеркивания то берем любого
            result = base.Entity.AllChilds.FirstOrDefault(child => child.Entity == entity);
            }
            // The result is stored even when it is null. The TryGetValue check above keeps Add
            // from seeing the same entity twice.
            _entityToChildMap.Add(entity, result);

            return result;
        }

        /// <summary>
        /// Возвращает справочники для заданных сущностей.
        /// </summary>
        /// <param name="entityNames">Справочники.</param>
        public IList<String> GetVocabulriesNamesByEntityNames(IEnumerable<String> entityNames)
        {
            // Names are returned in input order. Unknown entity names and entities that have no
            // vocabulary are skipped, so the result can be shorter than the input.
            IList<String> results = new List<String>();
            foreach (String entityName in entityNames)
            {
                IEntity entity = base.Entity.Repository.GetEntity(entityName);
                if (entity != null)
                {
                    IChild child = GetVocabularyByEntity(entity);
                    if (child != null)
                        results.Add(child.Name);
                }
            }            
            return results;
        }
        /// <summary>
        /// Возвращает сущности для заданных справочников.
        /// </summary>
        /// <param name="vocabulariesNames">Справочники.</param>
        public IList<String> GetVocabularyEntityNames(IEnumerable<String> vocabulariesNames)
        {
            // The reverse of the method above: vocabulary names that are not children of this
            // collection's entity are skipped.
            IList<String> results = new List<String>();
            foreach (String vocName in vocabulariesNames)
            {
                IChild child = base.Entity.GetChild(vocName);
                if (child != null)
                    results.Add(child.Entity.Name);
            }
            return results;
        }
        /// <summary>
        /// Собирает общие списки
        /// </summary>
        public IList<ChildListsInfo> CollectSharedLists()
        {
            log.Info("CollectSharedLists. Вход");
            // The collection runs in two passes. First, non-empty top-level vocabularies are
            // grouped under one "VOCABULARIESLIST" entry. Then, for vocabularies whose entries own
            // shared nested lists, each entry's non-empty nested lists are grouped by entry id.
            // ImportVocabularies reads the result back.
            IList<TalbeVia.CommonTypes.ListInfo> sharedLists = SessionContext.CurrentContext.DataSource.GetSharedRepositoryLists();

            int vocCount = 0;
            int vocListCount = 0;
            // Здесь могут быть как контейнеры справочников, так и компоненты
            Dictionary<String, ChildListsInfo> linfos = new Dictionary<String, ChildListsInfo>();
            List<ListInfo> nestedLists = new List<ListInfo>();
            // В начале отбираем справочники
            foreach (ListInfo listInfo in sharedLists)
            {
                if (String.Equals(listInfo.ContainerName, "VOCABULARIESLIST", StringComparison.OrdinalIgnoreCase))
                {
                    // является справочником (элементом общего списка)
                    IRuntimeObjectList list = GetListDirect(listInfo.ListName);
                    // The list is taken through GetListDirect, so this class's loading indexer is
                    // not involved. Empty lists are not collected.
                    if (list.Count > 0)
                    {
                        // Достаем из спровочника данные и формируем ChildListsInfo
                        if (!linfos.ContainsKey(listInfo.ContainerName))
                            linfos.Add(listInfo.ContainerName, new ChildListsInfo(listInfo.ContainerName));
                        // Id 0 marks whole vocabularies. ImportVocabularies reads them back with
                        // GetChildsFor(0).
                        linfos[listInfo.ContainerName].Add(0, list);
                        log.InfoFormat("CollectSharedLists(): Отобран справочник {0} {1}", list.UID, list.Name);
                        vocCount++;
                    }
                }
                else
                {
                    // Упорядочиваем вложенные списки так - какие списки могут быть вложенными в отобранные
                    if (!nestedLists.Contains(listInfo))
                        nestedLists.Add(listInfo);
                }
            }
            // Получаем список вложенных контейнеров-справочников
            IList<String> vocContainerNames = GetVocabulriesNamesByEntityNames(nestedLists.Select(x => x.ContainerName));
            // и отсеиваем вложенные списки уже не справочников, а типа OBJECT
            foreach (String containerName in vocContainerNames)
            {
                // контейнер
                IRuntimeObjectList list = GetListDirect(containerName);
                // Entity names of the nested lists' containers are mapped to vocabulary names.
                // Only non-empty vocabularies whose item entity descends from OBJECT go on.
                if (list.Count > 0)
                {
                    if (!list.ItemEntity.IsSuccessorOf("OBJECT"))
                        continue;
                    // Достаем из спровочника данные and формируем ChildListsInfo
                    if (!linfos.ContainsKey(containerName))
                    {
                        linfos.Add(containerName, new ChildListsInfo(containerName));
                        log.InfoFormat("CollectSharedLists(): Отобран справочник-контейнер вложенного списка {0}", containerName);
                        vocCount++;
                    }
                    foreach (ListInfo nestedListInfo in nestedLists)
                    {
                        // A nested list belongs to this vocabulary only when its container name
                        // equals the vocabulary's item object type, ignoring case.
                        if (!String.Equals(nestedListInfo.ContainerName, list.ItemObjectType, StringComparison.OrdinalIgnoreCase))
                            continue;
                        //   В каждом объекте смотрим вложенные списки и объединяем его с вложенными из другого объекта (массивом)
                        foreach (long id in list.SelectMember<long>("ID", (string)null))
                        {                            
                            // надо какой-то объект найти
                            IObjectListSupplier objSupport = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(id, list.ItemObjectType) as IObjectListSupplier;
                            if (objSupport == null)
                                continue;
                            // Получили из объекта список по имени
                            var nestedList = objSupport.GetListDirect(nestedListInfo.ListName);

                            if (nestedList.Count <= 0)
                                continue;

                            var linfo = linfos[containerName];

                            // Nested lists are keyed by the owning entry's id, and
                            // ImportVocabularies matches them back by that id. The two counters
                            // only feed the log messages.
                            linfo.Add(id, nestedList);
                            log.InfoFormat("CollectSharedLists(): Отобран вложенный список: справочник {0}; контейнер {1}, список {2}", 
                                            containerName, id, nestedList.Name);
                            vocListCount++;
                        }
                    }
                }
            }


            log.InfoFormat("CollectSharedLists. Выход {0} vocabularies, {1} nested", vocCount, vocListCount);
            return linfos.Values.ToList();
        }

        /// <summary>
        /// Грузит в объекты с учетом матчинга контейнеры (справочники) - вложенные поля. При этом заменяет старые записи
        /// </summary>
        public void ImportVocabularies(IEnumerable<ChildListsInfo> sharedLists)
        {
            log.Info("ImportVocabularies.");
            int voc = 0;
            int vocList = 0;
            foreach (ChildListsInfo info in sharedLists)
            {
                // Vocabulary entries replace the data of the top-level list with the same name.
                // Other entries are matched by container vocabulary name, entry id and nested list
                // name, so source and target must agree on all three.
                if (info.IsVocabulary)
                {
                    // Заменяем весь справочник
                    IList<IObjectList> lists = info.GetChildsFor(0);
                    if (lists == null)
                        continue;
                    foreach (IObjectList l in lists)
                    {
                        // The target is found by the source list's name in this collection's Lists
                        // and cast to SimpleObjectList, whose ImportListData overwrites its data.
                        SimpleObjectList list = CommonUtils.Cast<SimpleObjectList>(base.Lists[l.Name]);
                        list.ImportListData(l);
                        log.InfoFormat("ImportVocabularies(): Импортирован справочник {0} {1}",
                                    l.UID,
                                    l.Name);
                        voc++;
                    }
                }
                else
                {
                    // Нужно сматчить ключ и перезаписать 
                    SimpleObjectList vocList_ = CommonUtils.Cast<SimpleObjectList>(base.Lists[info.Container]);
                    foreach(long id in info.GetIds)
                    {
                        IList<IObjectList> lists = info.GetChildsFor(id);
                        if (lists == null)
                            continue;

                        // The entry with the shared id is read from the container vocabulary. It
                        // must supply lists so that its nested list can be reached by name.
                        var entry = vocList_[id];
                        var entrySupport = CommonUtils.Cast<IObjectListSupplier>(entry);
                        foreach (IObjectList list in lists)
                        {
                            // Достаем сам список                            
                            IRuntimeObjectList iROList = entrySupport[list.Name];
                            // Каст к SimpleObjectList нужен для того, чтобы вызвать IModificable
                            var destList = CommonUtils.Cast<SimpleObjectList>(iROList);
                            //   и перезаписываем данные
                            destList.ImportListData(list);
                            log.InfoFormat("ImportVocabularies(): Импортирован вложенный список. Справочник {0}, Контейнер {1}, Список {2}",
                                            vocList_.Name, 
                                            id, list.Name);
                            vocList++;
                        }
                    }
                }
            }

            log.InfoFormat("ImportVocabularies. Exit. {0} vocabularies, {1} nested imported", voc, vocList);
        }


        protected override void UpdateListElements(string listName, DataTable data, string itemEntityName)
        {
            // Routes list-element updates to the base UpdateListObjectsData.
            base.UpdateListObjectsData(listName, data, itemEntityName);
        }

        #endregion

        #region Работа с правами
        /// <summary>
        /// Возвращает идентификатор типа действия.
        /// <param name="actionName">Имя действия.</param>
        /// </summary>
        /// <returns>Идентификатор типа действия.</returns>
        private static int GetActionID(string actionName)
        {
            // Получить ID действия
            Instance["ACTIONS"].EnsureMode(GroupAttributes.Standard);
            DataTable actions = Instance["ACTIONS"]._GetContent();
            // ACTIONS is ensured in Standard mode, then filtered by Name. Single expects exactly
            // one matching action. The action's ID is converted to int, and GetRightID treats 0 as
            // an impossible action.
            IBusinessObject action = (from x in Instance["ACTIONS"].Eq("Name", actionName)
                                      select x).Single();
            if (action == null) return 0;
            return CommonUtils.ConvertTo<int>(action.Attributes["ID"]);

        }

        /// <summary>
        /// Возвращает идентификатор правила, необходимого для выполнения действия с объектом. 
        /// <param name="entityName">Имя типа объекта.</param>
        /// <param name="actionID">Идентификатор действия.</param>
        /// </summary>
        /// <returns>
        /// Возвращает идентификатор правила доступа, необходимого для выполнения действия с объектом. 
        /// Возвращает нуль, если правила нет.
        /// Возвращает -1, если действие невозможно.
        /// </returns>
        public static long GetRightID(string entityName, int actionID)
        {
            // Result codes: -1 means the action is impossible, 0 means no right is required, and
            // any other value is the right to check. An action ID of 0 always means -1.
            if (actionID == 0) return -1;

            // Получить имя типа объекта
            IEntity entity = BusinessObject.Context.RepositoryManager.GetEntity(entityName);
            // An entity unknown to the repository needs no right. ACTIONOPERTYPES is matched on
            // the entity's Type, not its name.
            if (entity == null) return 0;
            string entityType = entity.Type;

            // Определить ID типа объекта по его имени
            Instance["ACTIONOPERTYPES"].EnsureMode(GroupAttributes.Minimal);
            // A type that is absent from ACTIONOPERTYPES needs no right (0). A type that is
            // present but lacks a row for this action is impossible (-1).
            if (Instance["ACTIONOPERTYPES"].Eq("ObjectTypeName", entityType).Count() == 0) return 0;//check if such name present
            var entities = Instance["ACTIONOPERTYPES"].Eq("ObjectTypeName", entityType).Eq("ActionID", GuidHelper.GetGuid(actionID));
            if (entities.Count() == 0) return -1;
            IBusinessObject bo = (from x in  entities select x).Single();
            if (bo == null) return -1;

            // Проверить необходимость проверки прав
            if (!CommonUtils.ParseBoolean(bo.Attributes["CheckRight"].ToString())) return 0;

            // Определить переопределяемый идентификатор.
            // Если идентификатор переопределен используется он
            if (!CommonUtils.IsNullValue(bo.Attributes["OverrideRightID"], ValueCompareOptions.ConvertDbNull)) return CommonUtils.ConvertTo<long>(bo.Attributes["OverrideRightID"]);

            // Определить идентификатор правила
            IRuntimeObjectList list = Instance["OPERTYPERIGHTS"];
            list.EnsureMode(GroupAttributes.Standard);
            long operTypeID = bo.Attributes.GetLong("OperTypeID");
            // The right comes from the first OPERTYPERIGHTS row with the row's OperTypeID. With no
            // such row, the action is impossible (-1).
            IDataRow data = list
                .Eq("OperTypeID", operTypeID)
                .Members("RightID").FirstOrDefault();
            if (data == null)
            {
                return -1;
            }
            return data.GetLong("RightID");
        }

        public long GetRightID(string entityName, string actionName)
        {
            // Chains the two lookups: action name to action ID, then to the right ID, with the
            // same result codes.
            int actionID = GetActionID(actionName);
            return GetRightID(entityName, actionID);
        }

        /// <summary>
        /// Возвращает разрешены ли действия с объектом определенного типа.
        /// <param name="entityName">Имя типа объекта.</param>
        /// <param name="actionName">Имя действия.</param>
        /// </summary>
        /// <returns>Разрешено или нет.</returns>
        public static bool HasRightOnList(string entityName, string actionName)
        {
            // Maps GetRightID's codes to a decision: 0 for the action or -1 denies, 0 for the
            // right allows, and any other right is checked for the current user. For example, a
            // right of 7 leads to HasRightForUser(7, current user).
            int actionID = GetActionID(actionName);
            if (actionID == 0) return false;
            long rightID = GetRightID(entityName, actionID);

            if (rightID == -1) return false;

            if (rightID == 0) return true;

            return HasRightOnList(rightID);
        }

        public static bool HasRightOnList(long rightID)
        {
            if (rightID == 0) return true;
            if (rightID == -1) return false;

            // The current user's UserID attribute, converted to int, identifies whose roles and
            // memberships are checked.
            int curUserID = CommonUtils.ConvertTo<int>(((IBusinessObject)((IObjectManager)SessionContext.CurrentContext.ObjectManager).CurrentUser).Attributes["UserID"]);
            return HasRightForUser(rightID, curUserID);
        }

        public static bool HasRightForUser(long rightID, int userID)
        {
            // A right that is not in RIGHTLISTS, or whose Enabled flag parses false, is treated as
            // granted. An enabled right with no MEMBERRIGHTLIST rows is denied.
            Instance["RIGHTLISTS"].EnsureMode(GroupAttributes.Standard);
            var rightEntries = Instance["RIGHTLISTS"].Eq("ID", GuidHelper.GetGuid(rightID));
            if (rightEntries.Count() == 0) return true;
            IBusinessObject right = rightEntries.Single();
            if (!CommonUtils.ParseBoolean(right.Attributes["Enabled"].ToString())) return true;

            Instance["MEMBERRIGHTLIST"].EnsureMode(GroupAttributes.Standard);
            var rightMembers = Instance["MEMBERRIGHTLIST"].Eq("RightID", GuidHelper.GetGuid(rightID));
            if (rightMembers.Count() == 0) return false;

            IRuntimeObjectList users = Instance["USERS"];
            IList<Guid> ids = new List<Guid>();
            // A user who is not in USERS is denied. Otherwise the user's ROLES are loaded if they
            // come back empty, and every role ID is collected as a Guid.
            if (users.Contains(userID))
            {
                VocabularyEntry user = (VocabularyEntry)users[userID];
                IRuntimeObjectList roles = user["ROLES"];
                if (roles == null || roles.Count == 0)
                {
                    user.LoadListGeneric("ROLES");
                    roles = user["ROLES"];
                }
                foreach (var role in roles)
                {
                    ids.Add(GuidHelper.GetGuid(role.Attributes.GetLong("ID")));
                }
            }
            else
            {
                return false;
            }
            // The user's own ID joins the role IDs, so a right granted to the user directly or to
            // any of the user's roles passes. For example, with user 5 in role 12, a member row
            // for role 12 grants the right.
            ids.Add(GuidHelper.GetGuid(userID));

            // есть записи о заданном праве
            var userRightMembers = Instance["MEMBERRIGHTLIST"].Eq("RightID", GuidHelper.GetGuid(rightID)).In("MemberID", ids.ToArray());
            if (userRightMembers.Count() == 0) return false;

            return true;
        }

        #endregion
        public static long? GetActionOperTypeIDForLogging(IEntity entity, string actionName)
        {
            // Follows the same ACTIONOPERTYPES matching as GetRightID, but in Standard mode, and
            // returns null wherever that method returns 0 or -1.
            string entityType = entity.Type;

            // Определить ID типа объекта по его имени
            Instance["ACTIONOPERTYPES"].EnsureMode(GroupAttributes.Standard);
            if (Instance["ACTIONOPERTYPES"].Eq("ObjectTypeName", entityType).Count() == 0) return null;//check if such name present
            var entities = Instance["ACTIONOPERTYPES"].Eq("ObjectTypeName", entityType)
                                            .Eq("ActionID", GuidHelper.GetGuid(GetActionID(actionName)));

            if (entities.Count() == 0) return null;
            IBusinessObject bo = (from x in entities select x).Single();
            if (bo == null) return null;

            // Нуже ли логгировать
            if (!CommonUtils.ParseBoolean(bo.Attributes["SaveToLog"].ToString())) return null;

            // OperTypeID может быть null, если действие не нуждается в логгировании
            if (CommonUtils.IsNullValue(bo.Attributes["OperTypeID"], ValueCompareOptions.ConvertDbNull)) return null;

            return CommonUtils.ConvertTo<long>(bo.Attributes["OperTypeID"]);
        }

        /// <summary>
        /// Определяет название действия над заданным объетом, необходимое для логирования.
        /// Используется графическим клиентом.
        /// </summary>
        /// <param name="entity">сущность объекта</param>
        /// <param name="actionName">название действия</param>
        /// <returns>
        /// Название действия над заданным объетом, необходимое для логирования.
        /// Null если логирование не нужно.
        /// </returns>
        public static string GetActionOperTypeNameForLogging(IEntity entity, string actionName)
        {
            // Runs the same checks as GetActionOperTypeIDForLogging in the same order, so a row
            // with a null OperTypeID yields null here even if it has an OperTypeName.
            string entityType = entity.Type;

            // Определить ID типа объекта по его имени
            Instance["ACTIONOPERTYPES"].EnsureMode(GroupAttributes.Standard);
            if (Instance["ACTIONOPERTYPES"].Eq("ObjectTypeName", entityType).Count() == 0) return null;//check if such name present
            var entities = Instance["ACTIONOPERTYPES"].Eq("ObjectTypeName", entityType)
                                            .Eq("ActionID", GuidHelper.GetGuid(GetActionID(actionName)));

            if (entities.Count() == 0) return null;
            IBusinessObject bo = (from x in entities select x).Single();
            if (bo == null) return null;

            // Нуже ли логгировать
            if (!CommonUtils.ParseBoolean(bo.Attributes["SaveToLog"].ToString())) return null;

            // OperTypeID может быть null, если действие не нуждается в логгировании
            if (CommonUtils.IsNullValue(bo.Attributes["OperTypeID"], ValueCompareOptions.ConvertDbNull)) return null;
            string operTypeName = CommonUtils.ConvertTo<string>(bo.Attributes["OperTypeName"]);
            return operTypeName;
        }

        /// <summary>
        /// The body is empty, so calling it has no effect.
        /// </summary>
        public static void MarkAdditionalVocabulariesToReload(IEntity entity)
        {
        }

        #region Работа с операциями
        #region Worker methods
        public long GetOperTypeIDByName(string operTypeName)
        {
            var list = Instance["OPERTYPES"];
            list.EnsureMode(GroupAttributes.Standard);
            // String.Format yields the query "Name=@1", and operTypeName is bound as argument 1.
            // Only the ID of the first matching row is returned. No match throws
            // BusinessLayerException.
            IList<IDataRow> objs = list.SelectMembers(
                "ID",
                String.Format("{0}=@1", "Name"),
                operTypeName
            );

            if (objs.Count == 0)
                throw new BusinessLayerException(log, String.Format("Не найден тип операции {0}", operTypeName));

            return objs[0].GetLong("ID");
        }

        public SignFormat GetOperTypeSignFormat(string operTypeName)
        {
            // A configured SignFormat of exactly "PKCS7" in the TalbeVia options forces PKCS7 for
            // every operation type, and the list is then not read at all.
            bool configSignsAsPKCS7 = Options.GetValue("SignFormat", "TalbeVia") == "PKCS7";
            if (configSignsAsPKCS7)
                return SignFormat.Pkcs7Format;

            var list = Instance["OPERTYPES"];
            // Group1 mode is ensured before UsePKCS7 is selected. Only the value "+" gives PKCS7,
            // and anything else gives plain content.
            list.EnsureMode(GroupAttributes.Group1);
            IList<IDataRow> objs = list.SelectMembers(
                "UsePKCS7",
                String.Format("{0}=@1", "Name"),
                operTypeName
            );

            if (objs.Count == 0)
                throw new BusinessLayerException(log, String.Format("Не найден тип операции {0}", operTypeName));

            return (objs[0].GetString("UsePKCS7") == "+")
                ? SignFormat.Pkcs7Format
                : SignFormat.Content;
        }

        public string GetOperTypeNameByID(long operTypeID)
        {
            var list = Instance["OPERTYPES"];
            list.EnsureMode(GroupAttributes.Standard);
            // Reverse of GetOperTypeIDByName: selects Name by ID, and throws when no row matches.
            IList<IDataRow> objs = list.SelectMembers(
                "Name",
                String.Format("{0}=@1", "ID"),
                operTypeID
            );

            if (objs.Count == 0)
                throw new BusinessLayerException(log, String.Format("Не найден тип операции {0}", operTypeID));

            return objs[0].GetString("Name");
        }

        public string GetOperTypeDisplayNameByID(long operTypeID)
        {
            var list = Instance["OPERTYPES"];
            list.EnsureMode(GroupAttributes.Standard);
            // Same lookup as GetOperTypeNameByID, but returns the DisplayName column.
            IList<IDataRow> objs = list.SelectMembers(
                "DisplayName",
                String.Format("{0}=@1", "ID"),
                operTypeID
            );

            if (objs.Count == 0)
                throw new BusinessLayerException(log, String.Format("Не найден тип операции {0}", operTypeID));

            return objs[0].GetString("DisplayName");
        }
        #endregion
        #endregion

        #region Иерархия справочников
        /// <summary>
        /// Ищет и возвращает все связи от справочников к объекту запрошенного типа.
        /// </summary>
        public IList<IChild> GetVocabularyParentLists(IChild sourceList)
        {
            // The map is built on first use from this collection's entity.
            if (_parentLists.Count == 0)
            {
                FillParentsList(Entity, _parentLists);
            }

            IList<IChild> result;
            // TryGetValue leaves result null when the list has no parent vocabularies, so callers
            // get null, not an empty list.
            _parentLists.TryGetValue(sourceList.Name, out result);

            return result;
        }

        internal static void FillParentsList(IEntity vocList, IDictionary<string, IList<IChild>> parentLists)
        {
            // For every child vocabulary, collects the other children whose entity the child's
            // entity descends from. Children whose entity has null Parents get no entry. For
            // example, if ORGANIZATIONS holds an entity that descends from the entity of OBJECTS,
            // the map gets ORGANIZATIONS mapped to OBJECTS.
            foreach (var child in vocList.AllChilds)
            {
                string name = child.Name;
                List<IChild> childs = new List<IChild>();
                IEntity cEntity = child.Entity;
                if (cEntity.Parents != null)
                    childs.AddRange(vocList.AllChilds
                        .Where(c => cEntity.IsSuccessorOf(c.Entity) && c != child));

                if (childs.Count > 0)
                {
                    // Only children that have at least one parent are added, so every stored list
                    // is non-empty.
                    parentLists.Add(name, childs);
                }
            }
        }
        #endregion

        #region Load async methods NOT DEFINED !!!

        /// <summary>
        /// Refreshing by a chosen id attribute is not supported.
        /// </summary>
        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, CompoundKey[] ids, string idAttribute)
        {
            throw new NotSupportedException();
        }

        #endregion



        bool IRuntimeObjectList.DiscardData()
        {
            // Always reports that no data was discarded.
            return false;
        }
    }
}
