/*
 * Builds a read-only object list over an in-memory DataTable. The table is filled either by
 * copying the attributes of given business objects or through the nested Builder, which imports
 * rows keyed by ID from other lists. Builder creates a hollow list, adds the ID and EntityName
 * columns with ID as primary key, and imports rows from one or more sources, skipping IDs it has
 * already taken. Build then ends the load and hands the list over. Queries run against the table
 * through QueryEngine, and the indexers map a row or key back to a business object, either from
 * the original objects or from the object manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils.Queries;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;
using GuidChangedEventHandler = TalbeVia.BusinessObjects.Interfaces.GuidChangedEventHandler;

namespace TalbeVia.BusinessObjects.Utils
{
    public class ViewableOnlyObjectList : IRuntimeObjectList, IObjectListContent
    {
        private readonly IObjectListContainer _container;

        private readonly IEntity _entity;

        private readonly DataTable _content = new DataTable();

        private readonly ISchemaProvider _provider;

        /// <summary>
        /// Set only by the object-based constructor; lists made by Builder leave it null and
        /// resolve objects through _objectManager instead.
        /// </summary>
        private readonly IEnumerable<IBusinessObject> _businessObjects;

        /// <summary>
        /// Chooses how both indexers resolve business objects: true searches _businessObjects,
        /// false asks _objectManager using the row's ID and EntityName.
        /// </summary>
        private bool _fromObjects;

        /// <summary>
        /// Null for lists built from business objects, because that constructor passes null here.
        /// </summary>
        private readonly IObjectManager _objectManager;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ViewableOnlyObjectList(IObjectListContainer container, IEntity itemsEntity,
            IRepositoryManager repositoryManager, bool fromObjects, IObjectManager objectManager)
        {
            // The schema is built from the item entity's name. Builder uses it to decide which
            // attribute columns it copies from source lists.
            _provider = new PlainSchemaProvider(SchemaBuilder.CreateSchema(itemsEntity.Name, "ListItem", "ListItem", repositoryManager));
            _container = container;
            _entity = itemsEntity;
            _fromObjects = fromObjects;
            _objectManager = objectManager;
        }

        [Obsolete(
            "Обычно чрезвычайно неэффективно по памяти. Надо убрать и работать через Builder")]
        public ViewableOnlyObjectList(IEnumerable<IBusinessObject> businessObjects,
            IObjectListContainer container,
            IEntity itemsEntity, IRepositoryManager repositoryManager)
            : this(container, itemsEntity, repositoryManager, true, null)
        {
            // The sequence is enumerated here and again by Any and First below, so each of those
            // passes walks it afresh.
            _businessObjects = businessObjects;

            foreach (IBusinessObject bo in _businessObjects)
            {
                // Columns are created the first time any object has an attribute with that name.
                // For example, objects with {A,B} and {A,C} give columns A, B and C, with C empty
                // in the first row and B empty in the second.
                DataRow row = _content.NewRow();
                foreach (KeyValuePair<string, object> pair in bo.Attributes)
                {
                    string column = pair.Key;

                    if (!_content.Columns.Contains(column))
                        _content.Columns.Add(column);

                    row[column] = pair.Value;
                }

                _content.Rows.Add(row);
            }

            #region Сформировать первичный ключ

            // A key is only attempted when there is at least one object, and the key layout is
            // taken from the first object's entity.
            if (_businessObjects.Any())
            {
                var entity = _businessObjects.First().Entity;

                var modelKeys = entity.ModelKeys;
                var dbKeyColumns = new DataColumn[modelKeys.Count];
                try
                {
                    for (int i = 0; i < modelKeys.Count; i++)
                    {
                        var keyItem = modelKeys[i];
                        string name = keyItem.Name;

                        // A model key with no matching column leaves its slot in the array null,
                        // which is why the error message below filters out nulls.
                        if (_content.Columns.Contains(name))
                            dbKeyColumns[i] = _content.Columns[name];
                    }

                    // If assigning the key fails, for example because rows share key values, the
                    // error is logged and the table stays without a primary key instead of the
                    // constructor failing.
                    _content.PrimaryKey = dbKeyColumns;
                }
                catch (Exception exception)
                {
                    var columnsString = string.Join(", ", dbKeyColumns.Where(x => x != null).Select(x => x.ColumnName));
                    var errMessage = string.Format("error in ViewableOnlyObjectList creation of primary key, reason: {3}. \r\nEntity={0}, PKey columns count={1}, PKey columns: {2}.", entity.Name, dbKeyColumns.Count(), columnsString, exception.Message);
                    log.Error(errMessage, exception);
                }
            }

            #endregion

            // Marks every added row as unchanged, so the table carries no pending inserts.
            _content.AcceptChanges();
        }

        /// <summary>
        /// Hollow object list that allows importing objects, queries and member sets from some other list
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// Becomes null after Build, so the builder cannot be used again.
            /// </summary>
            private ViewableOnlyObjectList _list;
            private ISchemaProvider _provider;
            /// <summary>
            /// Holds every ID imported across all calls, so an object offered by several source
            /// lists is kept only once.
            /// </summary>
            private HashSet<long> _idCached = new HashSet<long>();

            public Builder(IObjectListContainer container, IEntity itemsEntity,
                IRepositoryManager repositoryManager, IObjectManager objectManager)
            {
                _list = new ViewableOnlyObjectList(container, itemsEntity, repositoryManager, false, objectManager);

                // Only entities whose single model key is named ID are supported. The check runs
                // after the list and its schema are already created.
                if (itemsEntity.SingleModelKey.Name != "ID")
                    throw new BusinessLayerException(log,
                        "Builder.ctor. Unsupported item entity in [{0}]", itemsEntity);

                // BeginLoadData turns off notifications, index maintenance and constraints while
                // rows are imported; Build turns them back on with EndLoadData.
                _list._content.BeginLoadData();
                var idColumn = _list._content.Columns.Add("ID", typeof(long));
                _list._content.Columns.Add("EntityName", typeof(string));
                _list._content.PrimaryKey = new[] { idColumn };
                _provider = _list._provider;
            }

            /// <summary>
            /// A null ids collection imports every row of the source. Otherwise the rows are
            /// restricted with an ID-In criterion.
            /// </summary>
            public void ImportItems(IObjectList sourceList, ICollection<long> ids)
            {
                if (sourceList == null)
                {
                    log.DebugFormat("ImportItems. No source list. Exit");
                    return;
                }

                if (ids == null)
                    log.DebugFormat("ImportItems. list={0}. no ids", sourceList.Name);
                else
                    log.DebugFormat("ImportItems. list={0}. ids count={1}", sourceList.Name, ids.Count);

                IQueryCriteria query = null;
                if (ids != null)
                {
                    // The criterion needs a non-generic ICollection, so a generic-only collection
                    // is wrapped first.
                    var collection = ids as ICollection ??
                                     new LegacyCollection<long>(ids);

                    query = new AttributeCriteria("ID", ConstraintOperations.In, collection);
                }

                ImportRows(sourceList, query);

                log.Debug("ImportItems. exit");
            }

            /// <summary>
            /// A null query imports all rows of the source list.
            /// </summary>
            public void ImportItems(IQueryCriteria query, IObjectList sourceList)
            {
                if (sourceList == null)
                {
                    log.DebugFormat("ImportItems. No source list. Exit");
                    return;
                }

                log.DebugFormat("ImportItems. list={0}.", sourceList.Name);

                ImportRows(sourceList, query);

                log.Debug("ImportItems. exit");
            }

            private void ImportRows(IObjectListBase sourceList, IQueryCriteria cr)
            {
                // The source is brought into the D load group before its members are checked and
                // read.
                sourceList.EnsureMode(GroupAttributes.D);

                if (sourceList.ItemEntity.SingleModelKey.Name != "ID")
                    throw new BusinessLayerException(log,
                        "ImportItems. Unsupported entity key in [{0}]", sourceList.ItemEntity);

                // A schema attribute is copied only if the source has it loaded. Its column is
                // created with the schema's data type the first time it is seen. For example, a
                // schema of {ID, Name, Code} against a source that has only ID and Name loaded
                // copies ID and Name.
                var names = new List<string>(_provider.Count);
                foreach (AttributeInfo attr in _provider)
                {
                    if (!sourceList.IsMemberLoaded(attr.Name))
                        continue;

                    names.Add(attr.Name);
                    if (!_list._content.Columns.Contains(attr.Name))
                        _list._content.Columns.Add(attr.Name, attr.DataType);
                }

                // EntityName and ID are added even when the schema does not list them. ID is
                // mandatory because it drives duplicate detection and the primary key.
                if (!names.Contains("EntityName") && sourceList.IsMemberLoaded("EntityName"))
                    names.Add("EntityName");

                if (!names.Contains("ID"))
                {
                    if (!sourceList.IsMemberLoaded("ID"))
                        throw new BusinessLayerException(log, "ImportItems. ID is not loaded in list [{0}]", sourceList.Name);

                    names.Add("ID");
                }

                int skipped = 0;
                int added = 0;
                var rows = sourceList.SelectMembers(names.ToArray(), cr, ValueCompareOptions.IgnoreDatetimeKind);
                foreach (IDataRow row in rows)
                {
                    long id = row.GetLong("ID");
                    // HashSet.Add returns false for an ID already imported, so the first source to
                    // supply an ID wins. For example, importing IDs 1 and 2 and then a list with 2
                    // and 3 adds only 3 on the second call, logging added=1 and skipped=1.
                    if (!_idCached.Add(id))
                    {
                        skipped++;
                        continue;
                    }

                    added++;
                    DataRow drow = _list._content.NewRow();
                    foreach (string columnName in names)
                    {
                        DataSetUtils.SetRowValue(drow, columnName, row.GetObject(columnName));
                    }

                    // When the source supplies no EntityName, the source's item entity name is
                    // used, so the object manager can later find the object by ID and entity.
                    if (drow.IsNull("EntityName"))
                        drow["EntityName"] = sourceList.ItemEntity.Name;

                    _list._content.Rows.Add(drow);
                }

                log.DebugFormat("ImportRows. added={0}, skipped={1}", added, skipped);
            }

            /// <summary>
            /// Call this once, after all imports. EndLoadData re-enables constraints, and
            /// AcceptChanges marks the rows unchanged.
            /// </summary>
            public ViewableOnlyObjectList Build()
            {
                _list._content.EndLoadData();
                _list._content.AcceptChanges();

                var result = _list;

                // Clearing the fields hands sole ownership of the list to the caller; any later
                // import or Build on this builder fails with a null reference.
                _list = null;
                _provider = null;
                _idCached = null;

                return result;
            }
        }

        #region IEnumerable<IBusinessObject> Members

        public IEnumerator<IBusinessObject> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            throw new NotImplementedException();
        }

        public int Count
        {
            // Counts table rows, so it works for both construction paths.
            get { return Content.Rows.Count; }
        }

        public object SyncRoot
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsSynchronized
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IObjectListBase Members

        public string[] KeyNames
        {
            get { throw new NotImplementedException(); }
        }

        public CompoundKey ModelKey
        {
            get { return new CompoundKey(1); }
        }

        /// <summary>
        /// The load members below are inert, because the data is complete once constructed: no mode
        /// is available, loads report NothingToLoad, and IsInMode always answers true.
        /// </summary>
        public bool IsModeAvailable(string mode)
        {
            return false;
        }

        public IAsyncResultEx BeginLoad(string loadMode)
        {
            return null;
        }

        public void CancelLoad(IAsyncResultEx handle)
        {
        }

        public LoadResults EndLoad(IAsyncResultEx handle)
        {
            return LoadResults.NothingToLoad;
        }

        public bool IsInMode(string loadMode, params string[] extra)
        {
            return true;
        }

        public LoadResults Load(string loadMode)
        {
            return LoadResults.NothingToLoad;
        }

        public void Load(ILoadSchema loadSchema, IConstraint constraint,
            bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
        }

        public void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers)
        {
        }

        public void EnsureMode(GroupAttributes loadMode)
        {
        }

        #endregion

        #region IIdentifiableObject Members

        public long ID
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IObjectListBase Members

        public TalbeVia.BusinessObjects.Interfaces.ObjectState State
        {
            // Always reported as read-only.
            get { return ObjectState.ReadOnly; }
        }

        /// <summary>
        /// These events are declared but never raised anywhere in this class.
        /// </summary>
        public event StateChangedEventHandler StateChanged;

        public event ViewableEventHandler Changed;

        public event ObjectChangedEventHandler ObjectChanged;

        public event ViewableEventHandler Changing;

        public event ViewableEventHandler Deleted;

        public event ViewableEventHandler Deleting;

        public event GuidChangedEventHandler GuidChanged;

        public bool Contains(IBusinessObject objectRef)
        {
            throw new NotImplementedException();
        }

        public bool Contains(DataRow objectData)
        {
            throw new NotImplementedException();
        }

        public bool Contains(CompoundKey objectID)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IBusinessObject Members

        public IBusinessObject this[DataRow objectData]
        {
            get
            {
                // In object mode, the row's ID value and each object's ID attribute are both read
                // as Guids and compared. The first match is returned, or null when none matches.
                if (_fromObjects)
                    return _businessObjects.FirstOrDefault(
                        x => (x.Attributes.GetGuid("ID") == GuidHelper.GetGuid(objectData["ID"])));
                // In builder mode, the object manager resolves the object from the row's long ID
                // and its EntityName.
                return (_objectManager.GetBusinessObject(objectData.AsLong("ID"), objectData.AsString("EntityName")));
            }
        }

        public IBusinessObject this[CompoundKey objectID]
        {
            get
            {
                if (_fromObjects)
                    return _businessObjects.FirstOrDefault(bo => (bo.ModelKey == objectID));
                // Looks the key up in the table's primary key; a missing row yields null instead
                // of a call to the object manager.
                DataRow row = _content.Rows.FindEx(objectID);
                return row == null ? null : (_objectManager.GetBusinessObject(row.AsLong("ID"), row.AsString("EntityName")));
            }
        }

        #endregion

        #region IObjectList Members

        public ILoadState LoadState
        {
            get { return ListLoadState.AlwaysReady; }
        }

        public IAsyncResultEx BeginLoad(string loadMode,
            IConstraint constraint)
        {
            throw new NotImplementedException();
        }

        public LoadResults Load(string loadMode, IConstraint constraint)
        {
            throw new NotImplementedException();
        }

        public void Load(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public void EnsureMode(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public IList<IBusinessObject> Select(string query, params object[] args)
        {
            throw new NotImplementedException();
        }

        public IList<IBusinessObject> Select(IQueryCriteria query, ValueCompareOptions options)
        {
            var tbl = Content;
            // With no query, the list is produced by enumerating this list itself.
            if (tbl == null)
                return null;

            if (query == null)
                return this.ToList();

            var list = new QueryEngine(query, tbl, options);
            var rows = list.Select();
            // Each matching row is mapped to a business object through the DataRow indexer, so the
            // object-mode or builder-mode lookup above applies.
            return new DelayedList<DataRow, IBusinessObject>(rows.ToList(), r => this[r]);
        }

        public IList<IDataRow> SelectMembers(string[] members, IQueryCriteria query, ValueCompareOptions options)
        {
            // Every requested name must be an existing column; otherwise a QueryException names
            // the first one that is missing.
            if (members == null || members.Length == 0)
                throw new QueryException(log,
                    "Список запрошенных атрибутов пуст");

            var tbl = Content;
            if (tbl == null)
                return new IDataRow[0];

            foreach (var member in members)
            {
                var column = tbl.Columns[member];
                if (column == null)
                    throw new QueryException(log,
                        "Атрибут [{0}] не найден в атрибутах списка", member);
            }
            // The header is case-insensitive and limits which columns each returned wrapper
            // exposes.
            var header = new HashSet<string>(members, StringComparer.OrdinalIgnoreCase);

            var rows = query == null
                ? tbl.Rows.Cast<DataRow>()
                : new QueryEngine(query, tbl, options).Select();

            // The wrappers are collected into a list here, so the query runs at call time.
            return rows.Select(r => new DataRowWrapper(r, header)).Cast<IDataRow>().ToList();
        }

        public IList<IDataRow> SelectMembers(string members, string query, params object[] args)
        {
            string[] values = null;
            if (members != null)
            {
                // Splits on commas, trims each part and drops empty parts, so " ID, Name,,"
                // becomes ["ID","Name"]. A null members string passes null on, and the array
                // overload then throws its empty-list QueryException.
                var fields = members.Split(',');
                values = fields.Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray();
            }

            return SelectMembers(values, Query.Parse(query, args), ValueCompareOptions.ConvertDbNull);
        }

        public IEnumerable<T> SelectMember<T>(string member, IQueryCriteria query, ValueCompareOptions options)
        {
            var tbl = Content;
            if (tbl == null)
                return new T[0];

            var column = tbl.Columns[member];
            if (column == null)
                throw new QueryException(log,
                    "Атрибут [{0}] не найден в атрибутах списка", member);

            var rows = query == null
                ? tbl.Rows.Cast<DataRow>()
                : new QueryEngine(query, tbl, options).Select();

            // For long, values go through ConvertToLong and are then cast. Other types use
            // ConvertTo<T>. The projection is lazy, so conversion happens when the result is
            // enumerated.
            return typeof(T) == typeof(long)
                ? rows.Select(r => r[member].ConvertToLong()).Cast<T>()
                : rows.Select(r => r[member].ConvertTo<T>());
        }

        public IEnumerable<T> SelectMember<T>(string member, string query, params object[] args)
        {
            return SelectMember<T>(member, Query.Parse(query, args), ValueCompareOptions.ConvertDbNull);
        }

        public IObjectListContainer Container
        {
            get { return _container; }
        }

        public string Name
        {
            get { return ""; }
        }

        public string ItemObjectType
        {
            get { return ""; }
        }

        #endregion

        #region IObjectListContent

        public ISchemaProvider Schema
        {
            get { return _provider; }
        }

        public IEntity ItemEntity
        {
            get { return _entity; }
        }

        public bool IsMemberLoaded(string name)
        {
            var tbl = Content;
            // A member counts as loaded exactly when the table has a column with that name; a null
            // name is never loaded.
            return tbl != null && name != null && tbl.Columns.Contains(name);
        }

        public ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint, params string[] additionalMembers)
        {
            return new ListLoadOptions(isSync, constraint, additionalMembers);
        }

        #endregion

        #region IRuntimeObjectList Members

        public bool NeedsReload
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public DataTable Content
        {
            get { return _content; }
        }

        public Guid UID
        {
            get { return Guid.Empty; }
        }

        event EventHandler<RefreshListArgs> IRuntimeObjectList.BeforeRefresh
        {
            // Handlers are accepted and discarded, since this list never refreshes.
            add { }
            remove { }
        }

        #endregion

        #region IDocumentViewDocument Members


        void IObjectListBase.RefreshObjects(params CompoundKey[] ids)
        {
            throw new NotImplementedException();
        }

        IAsyncOperationResult<AsyncLoadEventArgs> IObjectListBase.RefreshObjectsAsync(object state, params CompoundKey[] ids)
        {
            throw new NotImplementedException();
        }

        #endregion

        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, CompoundKey[] ids, string idAttribute)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always reports that no data was discarded.
        /// </summary>
        bool IRuntimeObjectList.DiscardData()
        {
            return false;
        }
    }
}
