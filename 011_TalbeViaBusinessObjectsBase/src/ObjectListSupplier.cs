/*
 * Holds the child object lists of a business object, loads them from the server in a requested
 * attribute mode, refreshes chosen objects in them and keeps standalone copies of those lists in
 * step. The public LoadList and EnsureListMode overloads resolve a list by name and pass it to
 * LoadListAsync. LoadListAsync opens the list's load state, waits for or subscribes to older
 * request-wrapper loads, fires the loading event and asks the data source for the list.
 * ReceiveListData then closes the server step, picks parse options and routes the data into the
 * object's own tables or into a standalone list; it ends the load by notifying the callback or by
 * throwing. EnsureListModeImpl joins loads already running instead of starting new ones, and
 * RefreshObjects reloads only the given keys, retrying while the completion belongs to another
 * load. Shared state is _schemas, filled in Initialize, and _standaloneLists, filled by
 * CreateStandaloneList and updated by the update, invalidate and delete members.
 */
using System;
using System.Collections.Generic;
using System.Linq;



using System.Data;

using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces;

using log4net;

using StdContractName=System.Object;
using System.Runtime.CompilerServices;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using LoadModes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.Extenders;
using log4net.Core;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using Talbevia.Client.CommonTypes.Connection;

namespace TalbeVia.BusinessObjects.Base
{
	/// <summary>
	/// Поставщик объектных списков
	/// </summary>
	[EntityName("OBJECTLISTSUPPLIER")]
	public abstract partial class ObjectListSupplier: ObjectListContainer, IObjectListSupplier, IStandaloneObjectListSupplier
	{
		/// <summary>
		/// Static, so the static helpers WaitForRequests and MergeErrors log through the same
		/// logger as the instances.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Таймаут ожидания загрузки списка
		/// </summary>
		internal static TimeSpan _loadTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("LoadTimeout", TimeSpan.FromMinutes(1));
		
		/// <summary>
		/// Схемы списков
		/// </summary>
		private IDictionary<string,ISchemaProvider> _schemas;

		/// <summary>
		/// Событие перед обновлением списка. Подписчики могут добавить ограничения на обновляемые данные.
		/// </summary>
		public event EventHandler<RefreshListArgs> BeforeListRefresh;

		/// <summary>
		/// Таймаут ожидания загрузки списка
		/// </summary>
		public static TimeSpan LoadTimeout
		{
			// The value comes from the LoadTimeout application setting, with a one-minute default,
			// and is read once when the type is initialized. It bounds the synchronous waits in
			// BeginLoadList, EnsureListModeImpl and WaitOldLoadCompletionSync.
			get { return _loadTimeout; }
		}

		/// <summary>
		/// Инициализировать новый экземпляр класса – конструктор по умолчанию
		/// </summary>
		/// <param name="lists"></param>
		protected ObjectListSupplier(IDictionary<string, IRuntimeObjectList> lists) : base(lists)
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса, параметризованный объектом содержащим бизнес-данные,,для исходящей модификации
		/// </summary>
		/// <param name="objectData">бизнес-данные для исходящей модификации</param>
		protected ObjectListSupplier(System.Data.DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных");
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса, параметризованный идентификатором сущности
		/// </summary>
		/// <param name="objectID">identificator of business object</param>
		protected ObjectListSupplier(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса, параметризованный объектом содержащим бизнес-данные,,для исходящей модификации
		/// </summary>
		/// <param name="objectData">бизнес-данные для исходящей модификации</param>
		/// <param name="initializeObject">initialize after creation. In other case you must call this.InitializeObject</param>
		protected ObjectListSupplier(System.Data.DataRow objectData, bool initializeObject)
			: base(objectData, initializeObject)
		{
			// When initializeObject is false, initialization is deferred by the base class;
			// _schemas is only created in Initialize, so GetListSchema cannot be used before that
			// has run.
			log.Debug("Конструктор, принимающий строку данных");
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса, параметризованный идентификатором сущности
		/// </summary>
		/// <param name="objectID">identificator of business object</param>
		/// <param name="initializeObject">initialize after creation. In other case you must call this.InitializeObject</param>
		protected ObjectListSupplier(long objectID, bool initializeObject)
			: base(objectID, initializeObject)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}

		/// <summary>
		/// Returns schema of list by name
		/// </summary>
		/// <param name="listName">List name</param>
		/// <returns>List schema provider</returns>
		public virtual ISchemaProvider GetListSchema(string listName)
		{
			if (log.IsDebugEnabled) log.DebugFormat("Метод GetListSchema, listName=[{0}]", listName);
			ISchemaProvider result;
			// An unknown name leaves result null; this is logged as a warning and returned to the
			// caller. A null listName makes the Dictionary throw ArgumentNullException.
			_schemas.TryGetValue(listName, out result);
			if (result == null)
			{
				log.WarnFormat("SchemaProvider is not found for list=[{0}]", listName);
			}
			return result;
		}

		/// <summary>
		/// Returns the live table held in Data for the list, so edits to it change the object's
		/// data directly; it never starts a load, and null means no such table is present now.
		/// </summary>
		public virtual DataTable GetListTable(string listName)
		{
			log.DebugFormat("Метод GetListTable, вход [{0}]", listName);

            // The list name is mapped to a table name first, and the table is looked up under that
            // mapped name.
            string tableName = GetListTableName(listName);

            // если не GetContent а таблица в данных, значит данные с сервера получены когда-то и их не трогали.
            DataTable result = Data.Tables[tableName];

            if (result == null)
            {
                log.Debug("Метод GetListTable, выход, возвращаем пустое значение");
                return null;
            }
            else
            {
                log.Debug("Метод GetListTable, выход, возвращаем таблицу");
                return result;
            }
        }

        /// <summary>
        /// Очистить данные списка. Считываться с сервера при обращении они будут снова.
        /// </summary>
        /// <param name="listName">Имя списка</param>
        public void DiscardListData(string listName)
        {
            log.DebugFormat("DiscardListData. list=[{0}]", listName);
            // Looks the table up under the list name itself; if no table is present there is
            // nothing to discard.
            DataTable table = Data.Tables[listName];
            if (table == null)
            {
                log.DebugFormat("DiscardListData. list=[{0}] is not loaded", listName);
                return;
            }

            // The table is detached from the DataSet first, so the next access finds no table and
            // loads it again. Clearing it afterwards also empties it for anyone still holding a
            // reference.
            Data.Tables.Remove(table);
            table.Clear();
        }

		/// <summary>
		/// Копирует данные списка объектов из standalone списка в объект. Копирует начально существующие в значении list объекты.
		/// </summary>
		/// <param name="list">Копируемый список</param>
		public virtual void ImportListData(IObjectList list)
		{
			log.DebugFormat("Метод ImportListData, вход. Импортируется список [{0}]", list.Name);

			// A standalone list with no content table has nothing to import.
			DataTable standaloneTable = list._GetContent();
			if (standaloneTable == null)
				return;

			DataTable objectTable = Data.Tables[standaloneTable.TableName];
			// Rows already present take precedence: the import only fills a table that is missing
			// or empty. A second import after a successful one therefore does nothing.
			if ((objectTable != null) && (objectTable.Rows.Count > 0))
			{
				log.DebugFormat("Метод ImportListTable, выход, в таблице {0} есть данные.", standaloneTable.TableName);
				return;
			}

			if (objectTable == null)
			{
				// Clone copies the columns, keys and constraints but no rows, so the new table
				// matches the standalone schema before it is registered in Data.
				objectTable = standaloneTable.Clone();
				Data.Tables.Add(objectTable);
			}
			foreach (DataRow addedRow in standaloneTable.Rows)
			{
				// ImportRow copies each row with its values and row state into the object's table.
				// The standalone table keeps its own rows untouched.
				objectTable.ImportRow(addedRow);
			}

			// данные данные таблицу копируем, чтобы данные остались и в standalone списке

			log.DebugFormat("Метод ImportListTable, выход, импорт данных в таблицу {0} состоялся.", standaloneTable.TableName);
		}
        #region Refresh objects support

        /// <summary>
        /// Удаляет из данных списка строки новых объектов с указанными ключами.
        /// </summary>
        /// <param name="list">Список</param>
        /// <param name="keyName">Имя ключевого поля</param>
        /// <param name="localData">Таблица с данными списка</param>
        /// <param name="checkedIds">Ожидаемые ключи новых объектов</param>
        private void RemoveMissedNewObjects(IModifiableRuntimeObjectList list, string keyName, DataTable localData, IList<long> checkedIds)
        {
            // The scope gathers the events added inside it. The list-changed event is queued at
            // most once per call, however many ids match.
            using (EventCollector eventCollector = Events.OpenScope())
            {
                bool fired = false;
                foreach (var id in checkedIds)
                {
                    var objectRows = localData.FindAll(keyName, id);
                    // The fired flag makes the log entry, the queued event and BeginLoadData
                    // happen once, on the first id that has rows. Later ids only delete their
                    // rows.
                    if (objectRows != null && objectRows.Count > 0 && !fired)
                    {
                        log.InfoFormat("RemoveMissedNewObjects. list={0}, remove ids={1}",
                            list, checkedIds.LogList());
                        Events.Add(list.ListObjectChanged, list);
                        // BeginLoadData suspends notifications, index upkeep and constraint checks
                        // while rows are deleted. EndLoadData is called only when it was begun.
                        localData.BeginLoadData();
                        fired = true;
                    }
                    foreach (var objectRow in objectRows)
                    {
                        // Delete marks the row deleted; a row still in the Added state is dropped
                        // from the table at once.
                        objectRow.Delete();
                    }
                }
                if (fired)
                {
                    localData.EndLoadData();
                } else
                {
                    log.DebugFormat("RemoveMissedNewObjects. list={0}, not found new ids={1}",
                        list, checkedIds.LogList());
                }
            }
        }

        /// <summary>
        /// Used when the list is flagged for reload: instead of fetching only the requested keys,
        /// the whole list is loaded in AllAttributes. BaseConstraint is not applied on this path.
        /// </summary>
        private void InitReloadOnRefresh(RefreshObjectsContext context, object state)
        {
            log.InfoFormat("InitReloadOnRefresh. Escalate reload for list {0}", context.List);
            // With no subscriber constraints, the predefined sync or async options are used
            // unchanged, so the reload is unfiltered.
            ILoadOptions reloadOptions = context.Sync ? ListLoadOptions.Sync : ListLoadOptions.Async;
            var eventArgs = new RefreshListArgs(context.List);
            if (BeforeListRefresh != null)
            {
                BeforeListRefresh(this, eventArgs);
            }
            // Constraints added by BeforeListRefresh handlers are combined into one
            // GroupConstraint, and the options are rebuilt around it with the same sync flag.
            if (eventArgs.Constraints.Count > 0)
            {
                IConstraint refreshConstraint = GroupConstraint.Combine(eventArgs.Constraints.ToArray());
                reloadOptions = new ListLoadOptions(context.Sync, false, refreshConstraint);
            }
            log.DebugFormat("InitReloadOnRefresh. constraint=[{0}]", Delayed.ToString(() => ConstraintSaver.ConstraintSave(reloadOptions.Constraint)));
          
            // The list's EnsureMode drives the reload. Its completion goes through
            // CompleteRefresh, so the same retry rule applies as for a targeted refresh.
            context.List.EnsureMode(LoadModes.AllAttributes, reloadOptions,
                (s, e) => CompleteRefresh(context, e), state);
        }

        /// <summary>
        /// Вызывает обновление данных в списке.
        /// Сервер загружает объекты, затем возвращает результат. 
        /// После этого на клиенте данные списка синхронизируются с где строки соответствующие загруженным объектам перезаписываются, 
        /// строки для которых объекты не найдены - уничтожаются. Строки для объектов не входящих в выборку, не затрагиваются.
        /// В случае перезаписи строк содержащих несохраненные изменения - записывает поверх них.
        /// </summary>
        /// <param name="list">Обновляемый список</param>
        /// <param name="sync">Синхронично ли обновить список</param>
        /// <param name="state">Состояние асинхронной операции.</param>
        /// <param name="ids">Массив ключей обновляемых объектов</param>
        /// <param name="IdAttribute">Ключевое поле в объекте. Если не указано, то будет взято из IEntity.SingleModelKey</param>
        /// <returns></returns>
        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjects(IModifiableRuntimeObjectList list, bool sync, object state, CompoundKey[] ids,
            string IdAttribute = null)
        {
            // Nothing to refresh: the result is built from ready event args with IsOwner true, the
            // caller's state and no error, and no server call is made.
            if (list == null || ids == null || ids.Length == 0)
            {
                log.Info("RefreshObjects. Null values passed. Skipped");
                return new AsyncOperationResultBase<AsyncLoadEventArgs>(new AsyncLoadEventArgs(true, state, null));
            }
            // Without a content table there are no local rows to bring in line, so the refresh is
            // skipped the same way.
            DataTable localData = list._GetContent();
            if (localData == null)
            {
                log.InfoFormat("RefreshObjects. list={0}, content table missed. Skipped", list);
                return new AsyncOperationResultBase<AsyncLoadEventArgs>(new AsyncLoadEventArgs(true, state, null));
            }
            log.InfoFormat("RefreshObjects. list={0}, sync={1}, ids={2}", list, sync, ids.GetText());
            IEntity itemEntity = list.ItemEntity;
            // Keys are compared as single long values below, so entities with composite model keys
            // are rejected with LoggedArgumentException.
            if (itemEntity.ModelKeys.Count != 1)
            {
                log.ErrorFormat("RefreshObject. Unsupported model key type in list: {0}", list);
                throw new LoggedArgumentException(log, 
                    "На момент данный RefreshObjects поддерживает только обновления объектов с ключем из одного поля");
            }
            // A null or empty IdAttribute falls back to the name of the entity's single model key
            // field.
            IdAttribute = string.IsNullOrEmpty(IdAttribute) ? itemEntity.SingleModelKey.Name : IdAttribute;
            // Each CompoundKey is converted to long and duplicates are dropped. For example, keys
            // {5, 5, 7} become checkedIds {5, 7}.
            List<long> checkedIds = ids.Select(i => (long)i).Distinct().ToList();
            // Ключи новых (несохранённых) объектов
            List<long> newIds = checkedIds.Where(i => GuidHelper.IsNewObjectID(i)).ToList();
            // Unsaved objects cannot be fetched from the server, so their rows are only removed
            // locally. For keys {5, n}, where n is a new-object id, the row for n is deleted and
            // only 5 is requested. If only new ids were passed, the call returns a completed
            // result without a request.
            if (newIds.Count > 0)
            {
                checkedIds = checkedIds.Where(i => !GuidHelper.IsNewObjectID(i)).ToList();
                RemoveMissedNewObjects(list, IdAttribute, localData, newIds);
                if (checkedIds.Count == 0)
                {
                    log.Info("RefreshObjects. No existing object keys passed. Server request skipped");
                    return new AsyncOperationResultBase<AsyncLoadEventArgs>(
                        new AsyncLoadEventArgs(true, state, null));
                }
            }
            // The server filter keeps only the existing keys. context.Ids still holds the original
            // array, with duplicates and new-object ids, for the parse step.
            IConstraint baseConstraint = AttributeConstraint.In(IdAttribute, checkedIds);
            var context = new RefreshObjectsContext(list, sync)
            {
                Ids = ids, BaseConstraint = baseConstraint
            };
            // A list flagged NeedsReload is fully reloaded; otherwise only the constrained keys
            // are fetched.
            if (list.NeedsReload)
            {
                InitReloadOnRefresh(context, state);
            } else
            {
                InitRefresh(context, state);
            }
            // Returned at once. In async mode it is completed later by CompleteRefresh; in sync
            // mode the loads it starts are requested synchronously.
            return context.Response;
        }

        /// <summary>
        /// Состояние операции обновления объектов списка
        /// </summary>
        internal sealed class RefreshObjectsContext
        {
            /// <summary>
            /// Carries one RefreshObjects call across its load attempts. Response starts incomplete
            /// and is set once by CompleteRefresh. RetryCount counts completions not owned by this
            /// call, and Ids and BaseConstraint are reused on every retry.
            /// </summary>
            public RefreshObjectsContext(IModifiableRuntimeObjectList list, bool sync)
            {
                this.Response = new AsyncOperationResultBase<AsyncLoadEventArgs>();
                this.List = list;
                this.Sync = sync;
            }

            public AsyncOperationResultBase<AsyncLoadEventArgs> Response { get; private set; }
            public IModifiableRuntimeObjectList List { get; private set; }
            public bool Sync { get; private set; }
            /// <summary>
            /// Incremented only in CompleteRefresh; when it reaches 3 the refresh stops retrying.
            /// </summary>
            public int RetryCount { get; set; }
            /// <summary>
            /// Passed to the load as RefreshedObjectIds, from which the parse step learns which
            /// objects were refreshed.
            /// </summary>
            public CompoundKey[] Ids { get; set; }
            public IConstraint BaseConstraint { get; set; }
        }

        private void InitRefresh(RefreshObjectsContext context, object state)
        {
            // With no subscriber constraints, the key filter alone is sent.
            IConstraint refreshConstraint = context.BaseConstraint;
            var eventArgs = new RefreshListArgs(context.List);
            if (BeforeListRefresh != null)
            {
                BeforeListRefresh(this, eventArgs);
            }
            if (eventArgs.Constraints.Count > 0)
            {
                // The key filter is appended to the handlers' constraints so the combined
                // GroupConstraint still limits the load to the requested objects. This also adds
                // it to eventArgs.Constraints itself.
                eventArgs.Constraints.Add(context.BaseConstraint);
                refreshConstraint = GroupConstraint.Combine(eventArgs.Constraints.ToArray());
            }
            log.DebugFormat("InitReloadOnRefresh. constraint=[{0}]", Delayed.ToString(() => ConstraintSaver.ConstraintSave(refreshConstraint)));
            var options = new ListLoadOptions(context.Sync, true, refreshConstraint);
            // GetParseDataIds reads these keys back through ILoadOptionsInternal and puts them
            // into the ParseDataSchema when the data arrives.
            options.RefreshedObjectIds = context.Ids;

            // If the list is already loading, LoadListAsync joins that load with isOwner false.
            // The callback then reports IsOwner false, because the data came from a load that may
            // not carry this refresh's filter.
            LoadListAsync(context.List, LoadModes.AllAttributes, options,
            (s, e) => CompleteRefresh(context, e), state);
        }

        private void CompleteRefresh(RefreshObjectsContext context, AsyncLoadEventArgs args)
        {
            log.InfoFormat("CompleteRefresh. list={0}, isOwner={1}", context.List, args.IsOwner);
            // Trace: a first non-owned completion makes RetryCount 1 and retries, a second makes
            // it 2 and retries, and a third makes it 3 and ends with IsOwner false. So at most
            // three attempts are made, and every retry goes through InitRefresh, even after an
            // escalated reload. An owned completion ends at once, including one carrying an error.
            if (args.IsOwner || (++context.RetryCount == 3))
            {
                // The final result copies the owner flag, the state and any error of the
                // completion that ended the refresh.
                context.Response.SetResult(new AsyncLoadEventArgs(args.IsOwner, args.State, args.Error));
                return;
            }
            InitRefresh(context, args.State);
        }

        #endregion

		#region IObjectListSupplier Members

		public void EnsureListMode(string listName, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// The cast throws InvalidCastException for a list that is not an
			// IModifiableRuntimeObjectList. A missing list gives null, which the typed overload
			// rejects with ArgumentNullException.
			var list = (IModifiableRuntimeObjectList)GetListDirect(listName);
			this.EnsureListMode(list, loadMode, options, asyncCallback, asyncState);
		}

		/// <summary>
		/// Загружает список в заданном режиме без уведомления об окончании загрузки.
		/// </summary>
		public void LoadList(string listName, ServerTypes.GroupAttributes loadMode, ILoadOptions options)
		{
			// With no callback, completion and any reported error are not delivered anywhere; the
			// options decide whether the load is synchronous.
			LoadList(listName, loadMode, options, null, null);
		}

		public void LoadList(string listName, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			var list = (IModifiableRuntimeObjectList)GetListDirect(listName);
			this.LoadList(list, loadMode, options, asyncCallback, asyncState);
		}

		public void LoadList(string listName, ILoadSchema loadSchema, Repository.IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// Resolves the list by name; the typed overload takes the mode and members from the
			// load schema.
			var list = (IModifiableRuntimeObjectList)GetListDirect(listName);
			this.LoadList(list, loadSchema, constraint, sync, asyncCallback, asyncState);
		}

		public void LoadListGeneric(string listName)
		{
			// Goes through the generic object load path for this one list in AllAttributes, not
			// through LoadListAsync.
			LoadGeneric(ServerTypes.GroupAttributes.AllAttributes, new string[] { listName });
		}

		public IAsyncResultEx BeginLoadList(IObjectList list, string loadMode, IConstraint constraint)
		{
			// Waits up to LoadTimeout for any current load of the list before issuing a
			// request-wrapper load by its name. A timeout throws BusinessLayerException.
			if (!list.LoadState.WaitForComplete(LoadTimeout, BusinessObject.DataSource.SyncronizationContext))
			{
				throw new BusinessLayerException(log, "{0}. Wait for list [{1}] load complete timeout", this, list.Name);
			}
			return BeginLoadList(list.Name, loadMode, constraint);
		}

		public virtual IAsyncResultEx BeginLoadList(string listName, string loadMode, IConstraint constraint)
		{
			log.Debug("Метод BeginLoadList, вход");
			// An unsaved object is only warned about; the request is still built.
			if (State == ObjectState.New)
			{
				log.WarnFormat("BeginLoadList: загрузка несохранённого объекта; {0}.{1}", ObjectType, listName);
			}

			// An unavailable mode returns null rather than throwing, so callers must check the
			// handle.
			if (!IsModeAvailable(loadMode))
			{
				log.Error("Метод BeginLoadList, выход, некорректный режим загрузки");
				return null;
			}

			RequestWrapper wrapper;
			// Lookup and registration happen under the collection's lock, so concurrent callers
			// for the same mode and list get one shared wrapper instead of two requests.
			lock (((IdentifiableCollection)Requests).SyncRoot)
			{
				// A wrapper registered for this mode and list is reused, together with its
				// constraint.
				wrapper = (RequestWrapper)Requests.GetRequestForMode(loadMode, listName);
				if (wrapper == null)
				{
					IRequestBuilder builder = CreateLoadListRequest(listName, loadMode, constraint);
					IRequestProcessing request = builder.Prepare();
					log.DebugFormat("BeginLoad. Prepared request={0}", request.Guid);
					wrapper = new RequestWrapper(this, request, BusinessObject.DataSource);
					// A builder asking for MergeData makes received rows merge into existing data;
					// otherwise they replace it.
					if ((builder.Options & RequestOptions.MergeData) != 0)
					{
						wrapper.ReceivedDataOptions = ParseDataOptions.Merge;
					}
					else
					{
						wrapper.ReceivedDataOptions = ParseDataOptions.Replace;
					}
					SubscribeToWrapEvents(wrapper);
					// Once registered, the wrapper is found by GetRequestsForList, so list loads
					// in LoadListAsync and EnsureListModeImpl wait for it.
					Requests.Add(wrapper, loadMode, listName);
				}
				else
				{
					log.DebugFormat("Метод BeginLoad, reuse RequestWrapper ({0}) id={1}", loadMode, wrapper.UID);
				}
			}
			log.Debug("Метод BeginLoadList, выход");
			return wrapper;
		}

		public virtual LoadResults EndLoadList(IAsyncResultEx handle)
		{
			log.Debug("Метод EndLoadList, вход");
			// Only handles whose target has this object's model key are accepted; any other throws
			// InvalidDataException.
			if (handle.Target.ModelKey != ModelKey)
			{
				string message = "Некорректный менеджер загрузки";
				log.Error(message);
				throw new InvalidDataException(message, log);
			}
			// Blocks with no timeout until the request completes. Any error collapses to
			// UnknownFailure, with no further detail.
			handle.WaitForComplete();
			log.Debug("Метод EndLoad, выход");
			if (!handle.HasErrors)
			{
				return LoadResults.Succeed;
			}
			return LoadResults.UnknownFailure;
		}
        #endregion
        #region IObjectListSupplier Members

		#region IObjectListSupplier Members

		IBusinessObjectFactory IObjectListSupplier.Factory
		{
			get
			{
				log.Debug("Свойство Factory, get");
				// Delegates to the owning business object.
				return BusinessObject.Factory;
			}
		}

		ISessionContext IObjectListSupplier.Context
		{
			get
			{
				return BusinessObject.Context;
			}
		}

		IObjectList IObjectListSupplier.GetListDirect(string listName)
		{
			return GetListDirect(listName);
		}

		void IObjectListSupplier.NullContentAccess(string listName)
		{
			// A null content access is treated as the Null failure reason.
			InvalidContentAccess(listName, ContentFailReason.Null);
		}

		protected virtual void InvalidContentAccess(string listName, ContentFailReason reason)
		{
			switch (reason)
			{
				case ContentFailReason.Null:
					// Loads the list synchronously in AllAttributes with FastSync options and no
					// callback. Other reasons, such as NeedReload, do nothing here; overrides
					// decide.
					EnsureListMode(listName, ServerTypes.GroupAttributes.AllAttributes, ListLoadOptions.FastSync, null, null);
					break;
			}
		}

		/// <summary>
		/// Причина недоступности данных списка
		/// </summary>
		protected enum ContentFailReason
		{
			Null = 0,
			NeedReload = 1,
		}

		#endregion
		#endregion

		#region Initialization

		protected override void FillLists(IDictionary<string, IRuntimeObjectList> listCollection)
		{
			log.Debug("Метод FillLists, вход");
			// Creates one list per child of the entity. A child that belongs to no group is a
			// model error and throws LoggedException.
			foreach (IChild child in Entity.AllChilds)
			{
				if (child.Groups.Count == 0)
				{
					throw new LoggedException("Список '" + child.Name + "' не входит ни в одну группу!", log);
				}
				// Entries already in the collection are kept, so a list supplied earlier is not
				// replaced.
				if (listCollection.ContainsKey(child.Name))
				{
					continue;
				}

				// Only the first group is passed to the new list as its group.
				string[] groups = new string[child.Groups.Count];
				child.Groups.CopyTo(groups, 0);
				IGenericListFactory factory = BusinessObjectMapping.GetGenericListFactoryForEntityName(child.Entity.Name);
				IRuntimeObjectList list = null;
				// A factory mapped to the child entity is tried first. A missing factory or a null
				// result falls back to the built-in list types.
				if (factory != null)
				{
					list = factory.Create(child.Aggregation, this, child.Name, groups[0], child.Entity.Name, SessionContext.CurrentContext.RepositoryManager);
				}
				if (list == null)
				{
					IModifiableRuntimeObjectList modifiableList;
					// Non-aggregated children get a SimpleObjectList; aggregated children get a
					// ModifiableObjectList.
					if (!child.Aggregation)
					{
						modifiableList = new SimpleObjectList(this, child.Name, groups[0], child.Entity.Name, SessionContext.CurrentContext.RepositoryManager);
					}
					else
					{
						modifiableList = new ModifiableObjectList(this, child.Name, groups[0], child.Entity.Name, SessionContext.CurrentContext.RepositoryManager);
					}
					list = modifiableList;
				}
				listCollection.Add(child.Name, list);
			}
			log.Debug("Метод FillLists, выход");
		}

		protected override void Initialize()
		{
			log.Debug("Метод Initialize, вход");
			// Base initialization runs first, and the schema dictionary is created afresh on every
			// Initialize. FillSchemas overrides therefore always receive an empty dictionary.
			base.Initialize();
			_schemas = new Dictionary<string, ISchemaProvider>();
			FillSchemas(_schemas);
			log.Debug("Метод Initialize, выход");
		}

		protected virtual void FillSchemas(IDictionary<string, ISchemaProvider> schemas)
		{
			log.DebugFormat("Метод FillSchemas. ID={0}, EntityName={1}", ModelKey, EntityName);
			foreach (IChild child in Entity.AllChilds)
			{
				// One schema per child, built from the child's entity. Add throws if a child name
				// appears twice.
				schemas.Add(child.Name, new PlainSchemaProvider(SchemaBuilder.CreateSchema(child.Entity.Name, "ListItemClient", "DefaultAttributesClient", SessionContext.CurrentContext.RepositoryManager)));
			}
		}

		protected override bool CheckMember(IDataMember dataMember, string loadMode)
		{
			log.Debug("Метод CheckMember, вход");
			// Child members are checked against the list's own mode. A missing list fails the
			// check, and an empty item mode means nothing is required, so it passes. All other
			// members use the base rule.
			if (dataMember is IChild)
			{
				IObjectList list = GetListDirect(dataMember.Name);
				if (list == null)
				{
					log.Error("Метод CheckMember, выход, список " + dataMember.Name + " не найден");
					return false;
				}
				string itemLoadMode = GetListItemLoadMode(dataMember.Name, loadMode);
				if (string.IsNullOrEmpty(itemLoadMode))
				{
					return true;
				}
				return list.IsInMode(itemLoadMode);
			}
			return base.CheckMember(dataMember, loadMode);
		}

		#endregion

		#region Load logic

		/// <summary>
		/// Loads content of sheet list.
		/// </summary>
		/// <param name="listName">List name</param>
		/// <param name="loadSchema">Contains richer data about loading objects when object creatation and loading is asynchronous</param>
		/// <param name="constraint"></param>
		/// <param name="sync"></param>
		public void LoadList(IModifiableRuntimeObjectList list, ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			if (list == null)
				throw new ArgumentNullException("list");
			log.DebugFormat("LoadList(ILoadSchema). listName=[{0}]", list.Name);
			ServerTypes.GroupAttributes loadMode;
			string[] members;
			// Mode and members come from the schema entry for this list, or default to
			// AllAttributes and no members.
			ExtractListLoadAttributes(list.Name, loadSchema, out loadMode, out members);
			// The options carry the sync flag, the constraint and the extra members into
			// LoadListAsync.
			var loadOptions = new ListLoadOptions(sync, constraint, members);
			LoadListAsync(list, loadMode, loadOptions, asyncCallback, asyncState);
		}

		public virtual void LoadList(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// Overridable entry point that forces a new load, unlike EnsureListMode, which may
			// reuse what is loaded.
			if (list == null)
				throw new ArgumentNullException("list");

			LoadListAsync(list, loadMode, options, asyncCallback, asyncState);
		}

		public void EnsureListMode(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			if (list == null)
				throw new ArgumentNullException("list");

			// У нового объекта загружать с сервера нечего: создаём пустую таблицу списка.
			if ((list.Content == null) && (State == ObjectState.New))
			{
				// ModelAttributes, ModelKey and Nothing count as weak modes and get a table
				// without ListItemMode. For example, AllAttributes gives listMode true, so the
				// table is built with DefinePrimaryKey and ListItemMode.
				var isWeakMode = (loadMode == ServerTypes.GroupAttributes.ModelAttributes) ||
				                 (loadMode == ServerTypes.GroupAttributes.ModelKey) ||
				                 (loadMode == ServerTypes.GroupAttributes.Nothing);
				FillTable(list.Name, !isWeakMode);
				// The caller is notified synchronously, as owner and without error, before
				// EnsureListMode returns.
				CallAsync(asyncCallback, asyncState, null, true);
				return;
			}
			
			options = ListLoadOptions.Adjust(options, true);

			log.DebugFormat("EnsureListMode. list=[{0}], group={1}, sync={2}, members1={3}", 
				list.Name, loadMode, options.IsSync, options.AdditionalMembers._FirstOrDefault());


			// isOwner true: a completion reached here is reported as this caller's own.
			EnsureListModeImpl(list, loadMode, options, asyncCallback, asyncState, true);
		}

		protected void FillTable(string listName)
		{
			FillTable(listName, true);
		}

		protected virtual void FillTable(string listName, bool listMode)
		{
			// Every built table gets a primary key, which later merges and Rows.Find rely on.
			BuildDataTableOptions options = BuildDataTableOptions.DefinePrimaryKey;
			if (listMode)
			{
				options |= BuildDataTableOptions.ListItemMode;
			}
			DataTable table = BusinessObject.BuildTable(listName, Entity.GetChild(listName).Entity, options);
			// Add throws if Data already has a table of that name.
			Data.Tables.Add(table);
		}

		private void CheckListMode(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options, 
			EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState, bool isOwner)
		{

			// A list already in the mode is reported at once with the given owner flag. Otherwise
			// a load starts, and its completion is delivered through that load's state with
			// IsOwner true.
			if (!(list).IsInMode(loadMode.ToString()))
			{
				LoadList(list, loadMode, options, asyncCallback, asyncState);
			}
			else
			{
				CallAsync(asyncCallback, asyncState, null, isOwner);
			}
		}

		/// <summary>
		/// Сообщить вызывающему о завершении загрузки списка (если обработчик задан)
		/// </summary>
		protected void CallAsync(EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState, Exception error = null, bool isOwner = true)
		{
			// A null callback means nobody is notified, including of errors passed here.
			if (asyncCallback != null)
				asyncCallback(this, new AsyncLoadEventArgs(isOwner, asyncState, error));
		}

		protected void LoadListAsync(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{

			// Missing options default to a synchronous load.
			if (options == null)
			{
				options = ListLoadOptions.Sync;
			}

			if (list == null)
			{
				// Sync callers get the exception thrown; async callers get it through the
				// callback.
				var notFoundExc = new BusinessLayerException(log, "no list to load; {0}", this);
				if (options.IsSync)
				{
					throw notFoundExc;
				}
				else
				{
					CallAsync(asyncCallback, asyncState, notFoundExc, true);
					return;
				}
			}

			// An unsaved object has nothing on the server: the caller is notified at once.
			if (State == ObjectState.New)
			{
				// No table is created and no state changes here; only EnsureListMode builds an
				// empty table for new objects.
				log.InfoFormat("LoadListAsync: загрузка списка {0} нового объекта {1}", list.Name, new BusinessObjectKey(this));
				CallAsync(asyncCallback, asyncState, null, true);
				return;
			}
			log.InfoFormat("LoadListAsync. list=[{0}], group={1}, sync={2}, members1={3}", 
				list.Name, loadMode, options.IsSync, options.AdditionalMembers._FirstOrDefault());
			log.DebugFormat("LoadListAsync. Supplier hash={0}", this.GetHashCode());
			// A load already running is joined rather than repeated. isOwner false tells the
			// callback that the data came from another load.
			if (list.LoadState.IsLoading)
			{
				log.InfoFormat("LoadListAsync. Currently is in load. Transform to EnsureMode");
				EnsureListModeImpl(list, loadMode, options, asyncCallback, asyncState, false);
				return;
			}

			// Подготовка к загрузке
			options = ListLoadOptions.Adjust(options, false);

			// The internal view of the load state; it is stored in the callback state so
			// ReceiveListData can end the same load.
			var listState = list.LoadState.Cast<ILoadStateInternal>();

			// isOwner true: this call owns the load it starts.
			var lcs = new ListCallbackState(list, loadMode, options, asyncCallback, asyncState, true, listState);

			DataSetCallback callback = (d, e, o) => ReceiveListData(d, e, lcs);

			try
			{
				// The load state is opened first, and every later failure in this block is closed
				// by EndLoadSafe in the catch.
				listState.BeginLoad(loadMode);
				// In sync mode, pending request-wrapper loads are waited for and the method
				// continues. In async mode it always returns true: LoadListCompletedOld then
				// starts the server load, either right away when nothing is pending or after those
				// requests finish.
				if (SubscribeOldLoadListCompleted(options.IsSync, loadMode, list.Name, LoadListCompletedOld, lcs))
				{
					log.Info("LoadListAsync. Пришла команда на асинхронную загрузку. ");
					return;
				}

				// Exceptions from loading handlers are logged and swallowed, so they cannot stop
				// the load.
				FireListLoading(list, loadMode, options);

				// Overridable; the default asks the data source for the named list.
				InitLoadListAsync(list.Name, loadMode, options, callback);
			}
			catch (Exception exc)
			{
				log.Warn("LoadListAsync. InitLoadNamedListAsync failed", exc);

				// Завершаем загрузку списка с ошибкой и уведомляем подписчика
				listState.EndLoadSafe(this, exc, asyncCallback, asyncState);

				// Если уведомить некого - пробрасываем исключение
				if (asyncCallback == null)
				{
					// Rethrown only when no callback could be given the error; the original stack
					// is kept.
					throw;
				}
			}
		}

		/// <summary>
		/// Обработчик завершения запросов по старой архитектуре: запускает загрузку списка.
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="e">Аргументы события</param>
		private void LoadListCompletedOld(object sender, AsyncLoadEventArgs e)
		{
			log.Debug("LoadListCompletedOld вход");
            // The state is the ListCallbackState given to SubscribeOldLoadListCompleted.
            // LoadCompletedOld passes it back unchanged as AsyncState.
            ListCallbackState lcs = (ListCallbackState)e.State;
			
			DataSetCallback callback = (d, ex, o) => ReceiveListData(d, ex, lcs);

			try
			{
				string listName = lcs.List.Name;
				ServerTypes.GroupAttributes loadMode = lcs.LoadMode;
				ILoadOptions options = lcs.Options;

				log.DebugFormat("LoadListCompletedOld {0}, list = [{1}], loadMode = [{2}]", this, listName, loadMode);

				// Repeats the loading steps of LoadListAsync, deferred until the request-wrapper
				// loads finished.
				FireListLoading(lcs.List, loadMode, options);

				InitLoadListAsync(listName, loadMode, options, callback);
			}
			catch (Exception exc)
			{
				log.Warn("LoadListCompletedOld. InitLoadNamedListAsync failed", exc);
                // Errors are never rethrown here, because no caller is waiting on this stack; they
                // go only through EndLoadSafe.
                lcs.ListState.EndLoadSafe(this, exc, lcs.AsyncCallback, lcs.AsyncState);
			}
		}

		/// <summary>
		/// Учитывает незавершённые запросы загрузки списка по старой архитектуре: при синхронной загрузке ожидает их,
		/// при асинхронной - вызывает обработчик после их завершения.
		/// </summary>
		/// <param name="sync"></param>
		/// <param name="loadMode"></param>
		/// <param name="listName"></param>
		/// <param name="asyncCallback"></param>
		/// <param name="asyncState"></param>
		/// <returns>true - подписались на операцию.</returns>
		private bool SubscribeOldLoadListCompleted(bool sync, ServerTypes.GroupAttributes loadMode, string listName,
			EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			log.DebugFormat("SubscribeOldLoadListCompleted вход, параметры sync=[{0}], loadMode=[{1}], listName=[{2}]",
				sync, loadMode, listName);

			if (sync)
			{
				// Blocks until every request-wrapper load of the list completes, throwing when the
				// shared timeout runs out. It returns false so the caller continues in line.
				WaitOldLoadCompletionSync(listName);
				log.Debug("SubscribeOldLoadListCompleted выход (синхронная загрузка)");
				return false;
			}

			// A snapshot of the wrappers registered for the list; entries come from BeginLoadList,
			// which only adds RequestWrapper instances.
			List<RequestWrapper> requests = Requests.GetRequestsForList(listName).Cast<RequestWrapper>().ToList();
			int incompleteOldRequests = requests.Count(r => !r.IsCompleted);
			log.DebugFormat("SubscribeOldLoadListCompleted Количество запросов по старой архитектуре = {0}", incompleteOldRequests);
			if (incompleteOldRequests > 0)
			{
				// Each incomplete request gets its own left value counting down. With three
				// pending requests they get 2, 1 and 0, and only the handler holding 0 calls
				// asyncCallback. Every handler decrements TotalCount.
				int subscriptions = incompleteOldRequests;
				var completionState = new LoadCompletedOldState(asyncState, incompleteOldRequests);
				foreach (var request in requests)
				{
					if (!request.IsCompleted)
					{
						int left = --subscriptions;
						// left is declared inside the loop, so each lambda captures its own value.
						request.SubscribeIfNotCompleted((sender, args) => LoadCompletedOld(left, asyncCallback, completionState));
					}
				}
			}
			else
			{
				// если оказалось, что нет запросов по старой архитектуре, то просто вызвать событие загрузки списка.
				LoadCompletedOldState completionState = new LoadCompletedOldState(asyncState, 1);
				// With nothing pending, the callback runs synchronously here: TotalCount goes from
				// 1 to 0 and left is 0.
				LoadCompletedOld(0, asyncCallback, completionState);
			}
			log.Debug("SubscribeOldLoadListCompleted выход (асинхронная загрузка)");
			// Always true on the async path, so callers stop and let the callback continue the
			// work.
			return true;
		}

		private void WaitOldLoadCompletionSync(string listName)
		{
			var requests = Requests.GetRequestsForList(listName).ToList();
			WaitForRequests(this, listName, requests, LoadTimeout);
		}

		internal static void WaitForRequests(IObjectListSupplier objectListSupplier, string listName, IList<IAsyncResultEx> requests, TimeSpan loadTimeout)
		{
			// One deadline is shared by all requests, not set per request. With a 60 s timeout and
			// a first request taking 45 s, the second may wait at most 15 s. An empty request list
			// returns at once.
			var whenExceeded = DateTime.UtcNow.Add(loadTimeout);

			foreach (var request in requests)
			{
				var remainingTime = whenExceeded.Subtract(DateTime.UtcNow);
				// The deadline had already passed before this request was waited for.
				if (remainingTime < TimeSpan.Zero)
				{
					// просрочка по общему таймауту
					throw new BusinessLayerException(log, "{0} load [{1}]. Waiting for old architecture request {3} exceeds {2} timeout.", 
						objectListSupplier, listName, loadTimeout, request.UID);
				}

				// если запрос не уложился в оставшееся время, тогда кидаем исключение
				if (!request.WaitForComplete(remainingTime))
				{
					// The request did not finish within the time left.
					throw new BusinessLayerException(log, "{0} load [{1}]. Waiting for old architecture request {3} exceeds {2} timeout.", 
						objectListSupplier, listName, loadTimeout, request.UID);
				}
			}
		}

		private void LoadCompletedOld(int leftRequests, EventHandler<AsyncLoadEventArgs> asyncCallback, LoadCompletedOldState completionState)
		{
			// Every completion lowers the count. A count above zero when the left-0 handler runs
			// is only logged.
			completionState.TotalCount--;
			if (leftRequests == 0)
			{
				if (completionState.TotalCount>0)
				{
					log.WarnFormat("LoadCompletedOld. TotalCount > 0 перед вызовом обработчика. Какие-то запросы еще не были обработаны");
				}
				if (asyncCallback != null)
				{
					// The caller's state is passed back, always with IsOwner true and no error;
					// errors of the completed requests are not forwarded.
					var asyncEventArgs = new AsyncLoadEventArgs(true, completionState.AsyncState, null);
					asyncCallback(this, asyncEventArgs);
				}

			}
		}

		private static void FireListLoading(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options)
		{
			try
			{
				// A null list is ignored, and handler exceptions are logged without stopping the
				// load.
				if (list != null)
				{
					list.FireListLoading(loadMode, options);
				}
			}
			catch (Exception exc)
			{
				log.Warn("FireListLoading", exc);
			}
		}

		protected virtual void InitLoadListAsync(string listName, ServerTypes.GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
		{
			InitLoadNamedListAsync(listName, loadMode, options, dsc);
		}

		protected void InitLoadNamedListAsync(string listName, ServerTypes.GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
		{
			// Sends the object key, entity, list name, paging window, mode, extra members,
			// serialized constraint and server options, together with the callback and the sync
			// flag.
			BusinessObject.DataSource.GetNamedList(ModelKey, EntityName, listName, options.StartIndex, options.Count, loadMode, options.AdditionalMembers.ToArray(), ConstraintSaver.ConstraintSave(options.Constraint), options.GetServerOptions(), dsc, options.IsSync);
		}

        protected void InitLoadObjectsListAsync(string listName, ServerTypes.GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
        {
            IEntity entity = this.Entity;
            if (entity == null)
            {
                // The object's entity is needed to build a filter on its own model key.
                throw new BusinessLayerException(log, "Entity is required for InitLoadObjectsListAsync in {0}", this.GetType());
            }
            // Loads this object itself, filtered to its model key, and carries the list request as
            // a child load.
            IConstraint constraint = TalbeVia.Repository.Constraint.CreateModelKeyConstraint(ModelKey, entity);

            // Only the requested child list gets a ChildLoadMode, holding its mode, members and
            // serialized constraint.
            Dictionary<string, ChildLoadMode> filterOptions = new Dictionary<string,ChildLoadMode>(1);
            filterOptions.Add(listName, ChildLoadMode.Create(loadMode, options.AdditionalMembers, ConstraintSaver.ConstraintSave(options.Constraint)));

            BusinessObject.DataSource.GetObjectsList(EntityName, options.StartIndex, options.Count, ServerTypes.GroupAttributes.AllAttributes, options.AdditionalMembers.ToArray(), 
                ConstraintSaver.ConstraintSave(constraint), filterOptions, dsc, options.IsSync);
        }

		protected virtual bool IsFastReplaceAllowed(string listName)
		{
			// Hook consulted by GetParseDataOptions; an override returning false keeps Replace
			// instead of FastReplace for that list.
			return true;
		}

		private void ReceiveListData(DataSet result, Exception exception, ListCallbackState state)
		{
			var list = state.List;
			log.InfoFormat("ReceiveListData. [{0}] {1} rows", list.Name, result.RowCount());
			log.DebugFormat("ReceiveListData. Supplier hash={0}", this.GetHashCode());

			Exception processError = null;
			ParseDataSchema dataProcessingOptions;

			// Events queued while the data is applied, such as list-changed, are gathered in this
			// scope.
			using (EventCollector eventCollector = Events.OpenScope())
			{
				try
				{
					// Only the server step is closed here; the load as a whole is closed in
					// finally by EndLoad.
					state.ListState.EndServerOperation();

					if ((exception == null) && (list != null))
					{
						// Cleared as soon as the server answered without error, before parsing, so
						// a later parse failure does not restore the flag.
						list.NeedsReload = false;
					}

					dataProcessingOptions = GetParseListDataSchema(state, result, exception);

					// The object's own list instance gets its data merged into the object's
					// tables. Any other instance, such as a standalone list, is filled through
					// ReceiveStandaloneListData.
					if (list == GetListDirect(list.Name))
					{
						// данные передали как список объекта
						ReceiveData(result, exception, dataProcessingOptions);
					}
					else
					{
						// данные переданные в automomous list
						ReceiveStandaloneListData(list, result, exception, dataProcessingOptions);
					}
				}
				catch (Exception exc)
				{
					log.Warn("ReceiveListData. Ошибка обработки входящих данных", exc);
					processError = exc;
				}
				finally
				{

					// A server error takes precedence over a processing error.
					var delayedException = MergeErrors(exception, processError);
					// Runs even after a processing failure, so the load state is always ended and
					// the callback receives the merged error.
					state.ListState.EndLoad(this, delayedException, state.AsyncCallback, state.AsyncState);

					// Если произошла критическая ошибка и нет постановщика ошибок (ее некуда отправить), то выкидываем.
					if ((delayedException != null) && (state.AsyncCallback == null))
					{
						if (delayedException is ReceiveDataException)
						{
							log.DebugFormat("ReceiveListData. [{0}] выход по исключению", list.Name);
							throw delayedException;
						}
						else
						{
							// Non-ReceiveDataException errors are wrapped so callers always see a
							// ReceiveDataException.
							throw new ReceiveDataException("Ошибка при загрузке списка без возможности уведомить подписчика", delayedException, log);
						}
					}
					else
					{
						log.DebugFormat("ReceiveListData. [{0}] выход", list.Name);
					}

				} // main try
			}
		}

		protected virtual ParseDataSchema GetParseListDataSchema(ObjectListSupplier.ListCallbackState state, DataSet result, Exception exception)
        {
            ParseDataOptions options = GetParseDataOptions(state);
            CompoundKey[] ids = GetParseDataIds(state);
			// Overridable. The schema joins the list name, the parse mode and any refreshed keys
			// from the options.
			ParseDataSchema dataProcessingOptions = new ParseDataSchema(ParseDataOptions.Append, state.List.Name, options, ids);
			return dataProcessingOptions;
		}

		internal static Exception MergeErrors(Exception exception, Exception processError)
		{
			// Examples: a server error with any processing error gives the server error; null and
			// null give null; null and a ReceiveDataException return it unchanged; null and any
			// other error give it wrapped.
			if (exception != null)
				return exception;

			if (processError == null)
				return null;

			if (processError is ReceiveDataException)
			{
				return processError;
			}

			return new ReceiveDataException("Ошибка при обработке принятых данных", processError, log);
		}

        protected ParseDataOptions GetParseDataOptions(ListCallbackState state)
        {
            // Example: MergeData false, FastReplaceAllowed true and IsFastReplaceAllowed true give
            // FastReplace. MergeData true gives Merge whatever the other flags are.
            ParseDataOptions options = state.Options.MergeData ? ParseDataOptions.Merge : ParseDataOptions.Replace;
            if ((options == ParseDataOptions.Replace) && state.Options.FastReplaceAllowed && IsFastReplaceAllowed(state.List.Name))
            {
                options = ParseDataOptions.FastReplace;
            }
            return options;
        }

        private CompoundKey[] GetParseDataIds(ListCallbackState state)
        {
            // Only options implementing ILoadOptionsInternal can carry refreshed keys; for others
            // null is returned, so the load is not treated as an object refresh.
            ILoadOptionsInternal options = state.Options as ILoadOptionsInternal;
            if (options == null)
            {
                return null;
            }
            return options.RefreshedObjectIds;
        }

		/// <summary>
		/// Проверяет есть ли редактор потребовавший обновления списка. Если да, то обновляет list и переключает на на EnsureListMode для клиента потребовавшего обновления.
		/// </summary>
		/// <param name="list">Обновляемый список</param>
		/// <param name="loadMode">Режим загрузки</param>
		/// <param name="options">Опции загрузки</param>
		/// <param name="asyncCallback">Обработчик по завершении</param>
		/// <param name="asyncState">состояние передаваемое обработчику</param>
		/// <param name="isOwner">Если из клиента, то true; если из Refresh, то false</param>
		private void EnsureListModeImpl(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState, bool isOwner)
		{
			log.DebugFormat("EnsureListModeImpl. listName=[{0}], mode={1}, Supplier hash={2}",
				list.Name, loadMode, this.GetHashCode());

			// The options are adjusted again, because LoadListAsync also calls this method with
			// unadjusted options.
			options = ListLoadOptions.Adjust(options, true);

			// A stale list with nothing loading is reloaded in the mode chosen by MaxLoadMode, so
			// the data already held is refreshed along with what is asked.
			if (list.NeedsReload && !list.LoadState.IsLoading)
			{
				loadMode = MaxLoadMode(list.LoadState.LoadedGroup, loadMode);
				LoadList(list, loadMode, options, asyncCallback, asyncState);
				return;
			}

			// Ожидание загрузки текущих данных
			if (options.IsSync)
			{
				// The in-flight load is waited for up to LoadTimeout. The request-wrapper wait
				// then gets its own LoadTimeout, so the total wait can reach twice that value.
				if (!list.LoadState.WaitForComplete(LoadTimeout, BusinessObject.DataSource.SyncronizationContext))
				{
					throw new BusinessLayerException(log, "{0}. Wait for list [{1}] load complete timeout", this, list.Name);
				}

				WaitOldLoadCompletionSync(list.Name);

				// Если не дождались нужного режима - начинает загрузку в нужном режиме
				if (!list.IsInMode(loadMode.ToString()))
				{
					LoadList(list, loadMode, options, asyncCallback, asyncState);
				}
				else
				{
					CallAsync(asyncCallback, asyncState, null, isOwner);
				}

				return;
			}

			// ListState is null because this state only drives CheckListMode through
			// EnusureListCallback and never reaches ReceiveListData.
			var additionalLState = new ListCallbackState(list, loadMode, options, asyncCallback, asyncState, isOwner, null);
			// If the load state accepts the subscription, EnusureListCallback checks the mode
			// again once the current load ends.
			if (!list.LoadState.SubscribeOnComplete(EnusureListCallback, additionalLState))
			{
				// Otherwise the check waits for pending request-wrapper loads, or runs at once
				// through the callback when none are pending.
				if (SubscribeOldLoadListCompleted(false, loadMode, list.Name, EnusureListCallback, 
					additionalLState))
				{
					return;
				}

				CheckListMode(list, loadMode, options, asyncCallback, asyncState, isOwner);
			}
		}

		internal static TalbeVia.CommonTypes.ServerTypes.GroupAttributes MaxLoadMode(TalbeVia.CommonTypes.ServerTypes.GroupAttributes loadedGroup, TalbeVia.CommonTypes.ServerTypes.GroupAttributes loadMode)
		{
			// Returns whichever mode has the smaller numeric value. Example: loaded 1 and
			// requested 3 give 1.
			return (GroupAttributes)Math.Min((int)loadedGroup, (int)loadMode);
		}

		/// <summary>
		/// Обработка события завершения загрузки списка, запущенного из EnsureListMode.
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="e">Аргументы события</param>
		private void EnusureListCallback(object sender, AsyncLoadEventArgs e)
		{
			var acs = e.State.Cast<ListCallbackState>();
			IModifiableRuntimeObjectList list = acs.List;
			log.InfoFormat("EnusureListCallback: list {0}", list.Name);
			// The owner flag comes from the stored state, not from the finished load's args. A
			// load that still missed the mode triggers another load.
			CheckListMode(list, acs.LoadMode, acs.Options, acs.AsyncCallback, acs.AsyncState, acs.IsOwner);
		}

		/// <summary>
		/// Извлекает из схемы загрузки режим и атрибуты загрузки списка.
		/// </summary>
		/// <param name="listName">Имя списка</param>
		/// <param name="loadSchema">Схема загрузки</param>
		/// <param name="loadMode">Режим загрузки</param>
		/// <param name="members">Загружаемые атрибуты</param>
		private void ExtractListLoadAttributes(string listName, ILoadSchema loadSchema, out ServerTypes.GroupAttributes loadMode, out string[] members)
		{
			// Defaults apply when the schema is null, has no child map or has no entry for the
			// list. Only the missing-entry case is logged.
			loadMode = LoadModes.AllAttributes;
			members = null;
			if ((loadSchema != null) && (loadSchema.ChildsByName != null))
			{
				IChildSchema childSchema;
				loadSchema.ChildsByName.TryGetValue(listName, out childSchema);
				if (childSchema != null)
				{
					loadMode = childSchema.EntityGroup;
					members = childSchema.EntityMembersName;
					return;
				}
				log.WarnFormat("LoadList. [{0}], list=[{1}], use default mode", this, listName);
			}
		}

		/// <summary>
		/// Carries a list load through its callbacks: the list, mode, options, caller's callback
		/// and state, the owner flag and the internal load state. ListState is null when the state
		/// only drives a mode check. The list is required; the constructor throws
		/// ArgumentNullException without it.
		/// </summary>
		public class ListCallbackState
		{
			public ListCallbackState(IModifiableRuntimeObjectList list, ServerTypes.GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState, bool isOwner, ILoadStateInternal listState)
			{
				if (list == null)
				{
					throw new ArgumentNullException("list");
				}
				_list = list;
				this.loadMode = loadMode;
				this.options = options;
				this.asyncCallback = asyncCallback;
				this.asyncState = asyncState;
				_listState = listState;
				_isOwner = isOwner;
			}

			#region fields and consts
			private IModifiableRuntimeObjectList _list;
			private ServerTypes.GroupAttributes loadMode;
			private ILoadOptions options;
			private EventHandler<AsyncLoadEventArgs> asyncCallback;
			private object asyncState;
			private ILoadStateInternal _listState;
			private bool _isOwner;
			#endregion

			public IModifiableRuntimeObjectList List
			{
				get { return _list; }
			}

			public ServerTypes.GroupAttributes LoadMode
			{
				get { return loadMode; }
			}

			public ILoadOptions Options
			{
				get { return options; }
			}

			public EventHandler<AsyncLoadEventArgs> AsyncCallback
			{
				get { return asyncCallback; }
			}

			public object AsyncState
			{
				get { return asyncState; }
			}

			public ILoadStateInternal ListState
			{
				get { return _listState; }
			}

			public bool IsOwner
			{
				get { return _isOwner; }
			}
		}

		/// <summary>
		/// Class holds state of operation while it is multipart. Operation may emmit 2 events one for list loading and
		///  second for regular operation. However operation must complete after all parts have finished. 
		/// Main purpose is support for loading operation consisting of child list loads and additional work on main object. 
		///  Like loading of untyped child lists and id list (binary bank tree).
		/// Needs reconsider.
		/// </summary>
		private class LoadCompletedOldState
		{
			/// <summary>
			/// TotalCount starts at the number of requests waited on and is lowered by each
			/// LoadCompletedOld call. AsyncState returns the caller's state in the final callback.
			/// </summary>
			public LoadCompletedOldState(object asyncState, int totalCount)
			{
				this.AsyncState = asyncState;
				this.TotalCount = totalCount;
			}

			/// <summary>
			/// User state of completed operation
			/// </summary>
			public object AsyncState { get; private set; }
			/// <summary>
			/// Total number of completed requests
			/// </summary>
			public int TotalCount { get; set; }
		}

		#endregion

		#region Standalone lists

		/// <summary>
		/// Словарь автономных списков. Ключ - имя списка, закрепленному в модели.
		/// </summary>
		private IDictionary<string, ICollection<IModifiableRuntimeObjectList>> _standaloneLists;

		/// <summary>
		/// Создает автономный список, привязанный к данной сущности.
		/// </summary>
		/// <param name="name">Имя списка</param>
		/// <returns>Автономный список, реализующий обобщенный интерфейс ITalbeviaObjectList</returns>
		/// <remarks>Автономный список привязан к данной сущности и при обработке модификаций она проверяются на соответствие с автономным списком.
		/// При закрытии формы необходимо обязательно освобоить ресурсы с помощью ReleaseStandaloneList</remarks>
		public IModifiableRuntimeObjectList CreateStandaloneList(string name)
		{
			// An unknown child name gives null after a warning, not an exception.
			var childEntity = Entity.GetChild(name);
			if (childEntity == null)
			{
				log.WarnFormat("CreateStandaloneList: Список {0}.{1} не найден", Entity, name);
				return null;
			}
			// Created lazily; every other member checks it for null before use.
			if (_standaloneLists == null)
				_standaloneLists = new Dictionary<string, ICollection<IModifiableRuntimeObjectList>>();
			ICollection<IModifiableRuntimeObjectList> lists;
			// Several standalone lists may exist per child name. Each call appends a new one, and
			// updates go to all of them.
			if (!_standaloneLists.TryGetValue(childEntity.Name, out lists))
			{
				lists = new List<IModifiableRuntimeObjectList>();
				_standaloneLists.Add(childEntity.Name, lists);
			}
			// Each new standalone list is created in the AllAttributes mode.
			var list = new StandaloneObjectList(childEntity, this, "AllAttributes");
			lists.Add(list);
			return list;
		}

		/// <summary>
		/// Освобождает ресурсы автономного списка. Убирает список из словаря автономных списков.
		/// </summary>
		/// <param name="list">Останавливаемый список</param>
		public void ReleaseStandaloneList(IModifiableRuntimeObjectList list)
		{
			if ((_standaloneLists != null) && (list != null))
			{
				ICollection<IModifiableRuntimeObjectList> lists;
				if (_standaloneLists.TryGetValue(list.Name, out lists))
				{
					// Only this instance is removed, found by equality; other standalone lists of
					// the same name stay registered.
					lists.Remove(list);
				}
				log.DebugFormat("ReleaseStandaloneList: {0}: Нет автономных списков с именем {1}", Entity, list.Name);
			}
		}

		/// <summary>
		/// Fills table with data loaded from server
		/// </summary>
		/// <param name="list">Автономный список</param>
		/// <param name="ds">Данные, полученные с сервера</param>
		/// <param name="exception">Ошибка загрузки</param>
		/// <param name="options">Схема обработки данных</param>
		private void ReceiveStandaloneListData(IModifiableRuntimeObjectList list, DataSet ds, Exception exception, IRuntimeParseDataSchema options)
		{
			log.Debug("ReceiveStandaloneListData");

			if (exception != null)
			{
				// The fault is reported first, then thrown as a translated common error if one
				// exists, otherwise wrapped. ReceiveListData catches it and the server exception
				// wins in MergeErrors.
				ReceiveDataFault(exception);
				var translated = IDataManangerExtentions.TranslateCommonErrors(exception);
				if (translated != null)
					throw translated;
				else
					throw new BusinessLayerException(exception.Message, exception, log);
			}

			if (ds == null)
				throw new InvalidDataException(log, "Пустой DataSet для {0}; {1}", list.Name, this);

			// The received table must be named like the list and must have a primary key, because
			// the merge below matches rows by key.
			DataTable dt = ds.Tables[list.Name];
			if (dt == null)
				throw new InvalidDataException(log, "Отсутствует таблица {0}; {1}", list.Name, this);

			if (dt.PrimaryKey.Length == 0)
				throw new InvalidDataException(log, "Таблица {0} без первичного ключа; {1}", list.Name, this);

			// теперь список загружен значит нужного его перезагружать не нужно. Кроме локальных проверок есть проверка на историю запросов IObjectManager.IsInLoad
			list.NeedsReload = false;
			// Queued into the event scope opened by ReceiveListData.
			Events.Add(list.ListObjectChanged, list);

			UpdateListElements(list.Name, dt, list.ItemEntity.Name);

			DataTable content = list.Content;
			var processing = ParseDataSchema.GetListOptions(options, list.Name, false);
			if (log.IsDebugEnabled) log.DebugFormat("ReceiveStandaloneListData: option {0}", processing);
			// Replace clears all rows first. Merge and Refresh accept pending local edits so
			// incoming rows merge over a committed baseline. Any other option, including
			// FastReplace, leaves the content as it is.
			switch (processing)
			{
				case ParseDataOptions.Replace:
					content.Clear();
					break;
				case ParseDataOptions.Merge:
				case ParseDataOptions.Refresh:
					if (content.HasChanges())
					{
						content.AcceptChanges();
					}
					break;
			}

			if (options.IsObjectRefreshMode)
			{
				// In an object refresh, rows for the refreshed keys are checked against the
				// received table before merging.
				RemoveMissedObjects(dt, content, options.RefreshedObjectIds);
			}

			// Column types are aligned before the merge, client-only fields are added, and the
			// changes are accepted. The list therefore shows no pending modifications after a
			// load.
			DataMergeHelper.AdjustExternalColumnTypes(dt, content);
			DataMergeHelper.Merge(dt, content);
			AddClientFields(content, list.ItemEntity);
			if (content.HasChanges())
			{
				content.AcceptChanges();
			}

			IObjectList original = GetListDirect(list.Name);
			if (original != null)
			{
				// The object's own list of the same name is flagged stale, because the standalone
				// copy now holds newer server data.
				original.NeedsReload = true;
			}

			// An object still in Loading state becomes Old once list data has arrived.
			if (State == ObjectState.Loading)
				State = ObjectState.Old;

			log.Debug("ReceiveStandaloneListData, return");
		}

		#endregion

		#region Updating by object

		internal void UpdateList(string listName, DataRow objectData, CompoundKey oldID, bool addRow)
		{
            IModifiableRuntimeObjectList originalList = (IModifiableRuntimeObjectList)GetListDirect(listName);
            UpdateList(originalList, objectData, oldID, addRow);
			ICollection<IModifiableRuntimeObjectList> tables;
			// New rows go only into the object's own list; standalone copies receive updates to
			// existing rows, not additions.
			if (!addRow && (_standaloneLists != null))
			{
				if (_standaloneLists.TryGetValue(originalList.Name, out tables))
				{
					foreach (var list in tables)
					{
                        UpdateList(list, objectData, oldID, addRow);
					}
				}
			}
		}

        private static void UpdateList(IModifiableRuntimeObjectList list, DataRow objectData, CompoundKey oldID, bool addRow)
		{
			DataTable tableContent = list.Content;
			// Lists with no content table are skipped. The update is bracketed by BeginChange and
			// EndChange with false.
			if (tableContent == null)
				return;
			DataMergeHelper.SmartUpdateTable(tableContent, objectData, oldID, addRow, () => list.BeginChange(false), () => list.EndChange(false));
		}

		public void InvalidateListItems(string listName, params CompoundKey[] ids)
		{
			IObjectList list = GetListDirect(listName);
			// Marks the whole list and all its standalone copies stale, so each of them is
			// reloaded in full on next use.
			list.NeedsReload = true;
			InvalidateStandaloneListItems(listName, ids);
		}

		internal void InvalidateStandaloneListItems(string listName, params CompoundKey[] ids)
		{
			ICollection<IModifiableRuntimeObjectList> lists;
			if ((_standaloneLists != null) && (_standaloneLists.TryGetValue(listName, out lists)))
			{
				foreach (var list in lists)
				{
					list.NeedsReload = true;
				}
			}
		}

		protected override void DeleteListData(string listName, IBusinessObject obj)
		{
			// The object's own list is handled by the base class first; only the standalone copies
			// are handled here.
			base.DeleteListData(listName, obj);

			ICollection<IModifiableRuntimeObjectList> lists;
			if ((_standaloneLists != null) && (_standaloneLists.TryGetValue(listName, out lists)))
			{
				foreach (var list in lists)
				{
					list.BeginChange(true);
					var key = obj.ModelKey;
					var dataTable = list.Content;
					// The deleted object's key is laid out by the table's key columns to find its
					// row.
					var findObj = dataTable.Rows.Find(key.ToArray(dataTable));
					if (findObj != null)
					{
						findObj.Delete();
						// The deletion is accepted at once, so it does not stay pending as a
						// change. The list-changed event is queued only when a row was actually
						// removed.
						dataTable.AcceptChanges();
						Events.Add(list.ListObjectChanged, list);
					}
					list.EndChange(true);
				}
			}
		}

		#endregion
	}
}
