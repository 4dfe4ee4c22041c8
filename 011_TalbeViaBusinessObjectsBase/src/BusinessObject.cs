/*
 * Base class for business objects that keep their attributes in a DataSet, load them from the data
 * source, merge the received tables into that DataSet, and track an object state whose changes are
 * queued as StateChanged events. Each constructor merges a seed row into Data, either the row
 * passed in or one built from an ID, and then runs Initialize. Initialize names the first table
 * after the entity, wraps its first row in an attribute collection with change callbacks,
 * registers children and caches the entity's load modes. Loading flows from BeginLoad through
 * request wrapper events to ReceiveData, then ParseData and DataMergeHelper, and EndLoad waits for
 * the request and settles the state. References, key names, rights and view flags are all resolved
 * against the repository entity for EntityName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using Talbevia.Client.CommonTypes.Connection;
using PObjectState = TalbeVia.BusinessObjects.Interfaces.ObjectState;

namespace TalbeVia.BusinessObjects.Base
{
	/// <summary>
	/// Базовый класс для всех бизнес-объектов.
	/// </summary>
	[EntityName("OBJECT")]
	public abstract class BusinessObject: IRuntimeBusinessObject, IMultiKeyObject
	{
		#region поля
		/// <summary>
		/// Логгир
		/// </summary>
		private readonly static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Хранилище данных объекта.
		/// </summary>
		private readonly DataSet _data = new DataSet();

		/// <summary>
		/// Содержит коллекцию атрибутов объекта
		/// </summary>
		private AttributeCollection _attributes;

		/// <summary>
		/// Репозиторная сущность, соотвествующая объекту.
		/// </summary>
		private IEntity _entity;

		/// <summary>
		/// Состояние бизнес-объекта.
		/// </summary>
		private PObjectState _state;

		/// <summary>
		/// Коллекция обработанных событий
		/// </summary>
		private readonly EventCollector _events = new EventCollector();

		/// <summary>
		/// Установка обработки события "требуется перезагрузка" для объекта.
		/// </summary>
		private NeedsReloadEventScope _needsReloadOption = SimpleObjectList.DefaultNeedsReloadEventMode;

		/// <summary>
		/// Index of row for import
		/// </summary>
		private int _importRowIndex = -1;

		/// <summary>
		/// Key attribute names.
		/// </summary>
		private string[] _keyNames;

		#endregion

		#region свойства
		/// <summary>
		/// Получает коллекцию атрибутов объекта.
		/// </summary>
		public IAttributeCollection Attributes
		{
			get { return _attributes; }
		}

		/// <summary>
		/// Запрашивает, доступен ли режим <paramref name="mode"/> для данного объекта.
		/// </summary>
		/// <param name="mode">Проверяемый режим</param>
		/// <returns>True, если режим доступен; иначе - false.</returns>
		public virtual bool IsModeAvailable(string mode)
		{
			// Load modes are cached per entity name in the shared BusinessObjectMapping.LoadModes
			// map. The first object of an entity fills the set from its members' groups, and later
			// objects of that entity reuse the set.
			HashSet<string> modes;
			BusinessObjectMapping.LoadModes.TryGetValue(EntityName, out modes);
			if (modes == null)
			{
				modes = new HashSet<string>();
				FillLoadModesArray(modes);
				BusinessObjectMapping.LoadModes[EntityName] = modes;
			}
			return modes.Contains(mode);
		}

		/// <summary>
		/// Тип данных для таблиц хранения объекта.
		/// Совпадает с <see cref="EntityName"/>.
		/// </summary>
		public string ObjectType
		{
			get { return EntityName; }
		}

		/// <summary>
		/// Получает дату создания объекта.
		/// </summary>
		public DateTime CreateDateTime
		{
			get { return Attributes.GetDateTime("CreateDateTime"); }
		}

		/// <summary>
		/// Дата последнего редактирования объекта.
		/// </summary>
		public DateTime LastEditDateTime
		{
			get { return Attributes.GetDateTime("LastEditDateTime"); }
		}

		/// <summary>
		/// Получает идентификатор текущего редактора объекта
		/// </summary>
		public long CurrentEditorId
		{
			get
			{
				long currentEditorId = Attributes.GetLong("CUREDITOR");
				return currentEditorId;
			}
		}

		/// <summary>
		/// Запрашивает, является ли текущий редактор объекта текущим пользователем
		/// </summary>
		public bool IsCurrentUserEditor
		{
			get
			{
				long currentEditor = CurrentEditorId;
				return currentEditor == ObjectManagerInstance.CurrentUser.UserID;
			}
		}

		/// <summary>
		/// Получает признак того, может ли текущий пользователь изменить данный объект:
		/// объект никем не редактируется или редактируется текущим пользователем.
		/// </summary>
		public virtual bool CanEdit
		{
			get { return CurrentEditorId == 0 || IsCurrentUserEditor; }
		}

		/// <summary>
		/// Таблицы (<see cref="DataTable"/>), в которых содержатся
		/// данные обексов и их коллекции.
		/// </summary>
		protected DataSet Data
		{
			get { return _data; }
		}

		/// <summary>
		/// Pending load requests, each stored with its load mode. The collection is created in
		/// Initialize, so it is null for an object built with initializeObject false until
		/// Initialize runs. BeginLoad locks its SyncRoot, and ValidateRequest accepts only events
		/// of requests still held here.
		/// </summary>
		protected AsyncResultExCollection Requests { get; private set; }

		/// <summary>
		/// Получает репозиторную сущность, соответствующую объекту. Если сущность
		/// не найдена в текущем репозитории, выбрасывается исключение.
		/// </summary>
		public IEntity Entity
		{
			get
			{
				string entityName = EntityName;
				// The cached entity is compared by name on every access, so a different EntityName
				// from an override fetches the matching entity. A missing entity throws here
				// rather than returning null.
				if (_entity == null || _entity.Name != entityName)
					_entity = GetEntity(entityName);
				if (_entity == null)
					throw new LoggedException("Не удалось найти репозиторную сущность " + entityName, log);
				return _entity;
			}
		}

		/// <summary>
		/// Строка данных объекта.
		/// </summary>
		protected DataRow AttributeRow
		{
			// Assumes the ObjectType table exists and has at least one row; Initialize renames
			// Tables[0] to ObjectType so that the lookup succeeds.
			get { return Data.Tables[ObjectType].Rows[0]; }
		}

		/// <summary>
		/// Состояние объекта.
		/// </summary>
		public PObjectState State
		{
			get { return _state; }
			set
			{
				PObjectState oldState = _state;
				_state = value;
				// An event is queued when the state actually changes, or when NeedReload is
				// assigned again and the reload option enables object events (&& binds tighter
				// than ||). For example, Unchanged to Changed always queues one event, while
				// NeedReload to NeedReload queues one only if the option permits it.
				if (_state != oldState || value == PObjectState.NeedReload && TalbeVia.BusinessObjects.Utils.NeedsReloadEventScopeExtender.IsObjectEventEnabled(NeedsReloadEventOption))
				{
					if (StateChanged != null)
					{
						var stateArgs = new StateChangedEventArgs(this, oldState, value);
						// The args are built now, so the queued action reports the old and new
						// states of this assignment even if the state changes again before the
						// action runs.
						Events.Add(new Action(() => StateChanged(this, stateArgs)), value);
					}
				}
			}
		}

		/// <summary>
		/// Объект сбора событий объекта
		/// </summary>
		protected EventCollector Events
		{
			get { return _events; }
		}
		#endregion

		#region Инициализация статических переменных
		/// <summary>
		/// Получает текущий контекст бизнес-объектов.
		/// </summary>
		protected static ISessionContext Context
		{
			get { return SessionContext.CurrentContext; }
		}

		/// <summary>
		/// Запрашивает в источнике данных новый ID.
		/// </summary>
		protected static long GenerateNewID()
		{
			return DataSource.NewLocalID();
		}

		/// <summary>
		/// Получает текущий источник данных.
		/// </summary>
		protected static IDataManager DataSource
		{
			get { return SessionContext.CurrentContext.DataSource; }
		}

		/// <summary>
		/// Получает канал доступа к фабрике объектов.
		/// </summary>
		protected static IBusinessObjectFactory Factory
		{
			get { return SessionContext.CurrentContext.ObjectManager; }
		}

		/// <summary>
		/// Возвращает ссылку на менеджер объектов текущего контекста
		/// </summary>
		protected static IObjectManager ObjectManagerInstance
		{
			get { return Context.ObjectManager; }
		}

		/// <summary>
		/// Возвращает объект, описывающий текущего пользователя.
		/// </summary>
		protected static ICurrentUser CurrentUserInstance
		{
			get { return ObjectManagerInstance.CurrentUser; }
		}

		/// <summary>
		/// Возвращает ссылку на коллекцию справочников
		/// текущего контекста
		/// </summary>
		protected static IObjectListContainer VocabulariesList
		{
			get { return ObjectManagerInstance.Vocabularies; }
		}

		/// <summary>
		/// Запрашивает, произведена ли статическая инициализация объектов данного типа.
		/// </summary>
		private static bool IsInitialized
		{
			get
			{
				log.Debug("Свойство IsInitialized, get, вход");
				// Both the data source and the object factory come from the current session
				// context and must be present, otherwise InternalInitialize throws before building
				// the object.
				bool result = DataSource != null && Factory != null;
				log.DebugFormat("Свойство IsInitialized, выход, возвращаемое значение: {0}", result);
				return result;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Инициализация объекта переданными атрибутами.
		/// </summary>
		/// <param name="objectData">Атрибуты объекта.</param>
		protected BusinessObject(DataRow objectData, bool initializeObject)
		{
			InternalInitialize(objectData, initializeObject);
		}

		protected BusinessObject(DataRow objectData)
			: this(objectData, true)
		{
		}

		/// <summary>
		/// Инициализация объекта идентификатором.
		/// </summary>
		/// <param name="objectID">ID объекта.</param>
		protected BusinessObject(long objectID, bool initializeObject)
		{
			// Builds a one-column table with ID as its primary key, typed by GuidHelper, so the
			// object starts with only its identity and gets its other attributes from later loads.
			var dataRow = new DataTable();
			var column = dataRow.Columns.Add("ID", GuidHelper.GetIDType());
			dataRow.PrimaryKey = new[] { column };
			var row = dataRow.NewRow();
			row.Set("ID", objectID);
			dataRow.Rows.Add(row);
			// AcceptChanges marks the seed row Unchanged before it is merged into Data.
			dataRow.AcceptChanges();
			InternalInitialize(row, initializeObject);
		}

		protected BusinessObject(long objectID)
			: this(objectID, true)
		{
		}
		#endregion

		#region методы ***********************************************************

		#region загрузка
		/// <summary>
		/// Returns null for a mode that the entity does not define, and Load maps that to
		/// ModeNotSupported. Inside the Requests lock, a pending request for the same mode is
		/// reused, so concurrent callers share one wrapper instead of sending duplicate reads.
		/// </summary>
		public virtual IAsyncResultEx BeginLoad(string loadMode)
		{
			log.Debug("Метод BeginLoad, вход");
			if (!IsModeAvailable(loadMode))
			{
				log.Error("Метод BeginLoad, выход, некорректный режим загрузки");
				return null;
			}
			RequestWrapper request;
			lock (Requests.SyncRoot)
			{

				request = (RequestWrapper)Requests.GetRequestForMode(loadMode);
				if (request == null)
				{
					IRequestBuilder requestBuilder = CreateReadRequest(loadMode, false);
					IRequestProcessing requestImpl = requestBuilder.Prepare();
					log.DebugFormat("BeginLoad. Prepared request={0}", requestImpl.Guid);
					request = new RequestWrapper(this, requestImpl, DataSource);
					// With split results the data arrives in several parts, and each part is
					// merged into the existing tables (Merge). Otherwise a single result is
					// applied with FullMerge, which clears non-object target tables first (see
					// ClearTargetTable).
					if ((requestBuilder.Options & RequestOptions.SplitDataResults) != 0)
						request.ReceivedDataOptions = ParseDataOptions.Merge;
					else
						request.ReceivedDataOptions = ParseDataOptions.FullMerge;
					// SubscribeToWrapEvents picks the data handler from ReceivedDataOptions, so
					// the option must be set before this call.
					SubscribeToWrapEvents(request);
					Requests.Add(request, loadMode);
				}
				else
				{
					log.DebugFormat("BeginLoad, reuse RequestWrapper ({0}), id={1}", loadMode, request.UID);
				}
			}
			log.Debug("Метод BeginLoad, выход");
			return request;
		}

		/// <summary>
		/// Rejects a handle whose target key differs from this object's ModelKey, blocks until the
		/// request completes, and maps any error to UnknownFailure. A successful load clears
		/// NeedReload; other states are left as the data handlers set them.
		/// </summary>
		public virtual LoadResults EndLoad(IAsyncResultEx handle)
		{
			log.Debug("Метод EndLoad, вход");
			if (handle.Target.ModelKey != ModelKey)
			{
				log.Error("Некорректный менеджер загрузки");
				throw new InvalidDataException("Некорректный менеджер загрузки", log);
			}

			handle.WaitForComplete();
			log.Debug("EndLoad, return");
			if (handle.HasErrors)
				return LoadResults.UnknownFailure;

			if (State == PObjectState.NeedReload)
				State = PObjectState.Unchanged;
			return LoadResults.Succeed;
		}
		
		/// <summary>
		/// Synchronous form of BeginLoad, Execute and EndLoad. For a New object an error is only
		/// logged, and the load still proceeds.
		/// </summary>
		public virtual LoadResults Load(string loadMode)
		{
			log.Debug("Метод Load, вход");
			if (State == PObjectState.New)
				log.Error("Load(string): вызвана загрузка для нового объекта");
			var request = BeginLoad(loadMode);
			if (request == null)
				return LoadResults.ModeNotSupported;
			request.Execute();
			log.Debug("Метод Load, выход");
			return EndLoad(request);
		}

		public virtual void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			if (State == PObjectState.New)
			{
				log.WarnFormat(" Load(ILoadSchema loadSchema, IConstraint constraint, bool sync): вызвана загрузка для нового объекта. id={0}, entity {1}", ModelKey, EntityName);
				return;
			}
			State = PObjectState.Loading; // Возвращаем состояние в загрузку
		}
		/// <summary>
		/// Загружает объект в заданном режиме.
		/// </summary>
		/// <param name="loadMode">Режим загрузки объекта.</param>
		/// <param name="additionalMembers">Дополнительные члены.</param>
		public virtual void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers)
		{
			// A New object has nothing to fetch, so the method returns without changing its state.
			// Otherwise the state becomes Loading and the data source is asked for this entity,
			// filtered by the model-key constraint; ReceiveData gets the result. The final true
			// fills the slot that Load fills with its sync flag.
			if (State == PObjectState.New)
			{
				log.WarnFormat("LoadGeneric(GroupAttributes,params string[]): вызвана загрузка для нового объекта. id={0}, entity {1}, type {2}", ModelKey, EntityName, GetType());
				return;
			}
			State = PObjectState.Loading;
			DataSource.GetObjectsList(EntityName, -1, -1, loadMode, additionalMembers,
				ConstraintSaver.ConstraintSave(ModelKeyConstraint), null, ReceiveData, true);
		}

		public void LoadGeneric()
		{
			LoadGeneric(GroupAttributes.Generic);
		}

		/// <summary>
		/// Загружает объект в заданном режиме синхронно или асинхронно; по окончании вызывает <paramref name="asyncCallback"/>.
		/// </summary>
		public void Load(GroupAttributes loadMode, string[] additionalMembers, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// After ReceiveData has merged the result, asyncCallback receives the exception (null
			// on success) and asyncState. It is never called for a New object, which returns
			// early.
			if (State == PObjectState.New)
			{
				log.WarnFormat("Load(GroupAttributes,string[],bool): вызвана загрузка для нового объекта. id={0}, entity {1}", ModelKey, EntityName);
				return;
			}
			State = PObjectState.Loading;
			DataSource.GetObjectsList(EntityName, -1, -1, loadMode, additionalMembers,
				ConstraintSaver.ConstraintSave(ModelKeyConstraint), null, (data, exception, options) =>
				{
					ReceiveData(data, exception, options);
					if (asyncCallback != null)
						asyncCallback(this, new AsyncLoadEventArgs(true, asyncState, exception));
				}, sync);
		}
      
      /// <summary>
		/// Проверяет, находится ли объект в указанном режиме и загружает необходимые настройки.
      /// </summary>
		/// <param name="loadMode">Режим.</param>
		public void EnsureMode(GroupAttributes loadMode)
		{
			// Loads only when some member of the mode is missing from Attributes, so repeated
			// calls cost only the check once the mode's attributes are present.
			if (!IsInMode(loadMode.ToString()))
				LoadGeneric(loadMode);
		}

		/// <summary>
		/// Происходит при изменении состояния объекта.
		/// </summary>
		public event StateChangedEventHandler StateChanged;

		protected IConstraint ModelKeyConstraint
		{
			get
			{
				// Built on each access from the current ModelKey, so it follows any change of the
				// key attributes.
				return TalbeVia.Repository.Constraint.CreateModelKeyConstraint(ModelKey, Entity);
			}
		}
		#endregion

		#region Методы создания объектов

		/// <summary>
		/// Создает объект по идентификатору объекта.
		/// </summary>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="entityName">Название сущности объекта.</param>
		/// <param name="loadMode">Режим, в котором необходимо загрузить объект.</param>
		/// <returns>Объект</returns>
		public static IBusinessObject GetInstance(CompoundKey id, string entityName, GroupAttributes loadMode)
		{
			// The object is loaded only when the mode is not CustomSet and some member of that
			// mode is missing; CustomSet skips the check entirely.
			IBusinessObject newObj = Factory.GetBusinessObject(id, entityName);
			if (loadMode != GroupAttributes.CustomSet && !((ILoadable)newObj).IsInMode(loadMode.ToString()))
				((ILoadable)newObj).LoadGeneric(loadMode);
			return newObj;
		}

		/// <summary>
		/// Находит объект в кэше по идентификатору объекта.
		/// </summary>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="entityName">Название сущности объекта.</param>
		/// <param name="loadMode">Режим, в котором необходимо загрузить объект.</param>
		/// <returns>Объект</returns>
		public static IBusinessObject FindInstance(CompoundKey id, string entityName, GroupAttributes loadMode)
		{
			// Unlike GetInstance, this never loads. An object that is found but lacks the mode's
			// attributes yields null, just like an object that is not found.
			IBusinessObject newObj = Factory.FindBusinessObject(id, entityName);
			if (loadMode != GroupAttributes.CustomSet && newObj != null && !newObj.IsInMode(loadMode.ToString()))
				return null;
			return newObj;
		}

		/// <summary>
		/// Создает объект по его атрибутам.
		/// </summary>
		/// <param name="objectData">Атрибуты объекта.</param>
		/// <param name="entityName">Название сущности объекта.</param>
		/// <returns>Ссылка на объект</returns>
		public static IBusinessObject Create(DataRow objectData, string entityName)
		{
			// Marking the object New makes later loads return early and makes OnAttributeChanging
			// apply the creation roles.
			BusinessObject businessObject = (BusinessObject) Factory.GetBusinessObject(objectData, entityName);
			businessObject.State = PObjectState.New;
			return businessObject;
		}
		#endregion

		#region Методы работы с признаками объекта

		public virtual bool IsA(string entityName)
		{
			log.DebugFormat("Метод IsA, вход. entityName=[{0}], this.EntityName=[{1}]", entityName, EntityName);
			if (Entity == null)
			{
				log.Debug("Метод IsA, выход, this.Entity == null");
				return false;
			}
			// The answer comes from the entity's IsSuccessorOf check against the given name.
			return Entity.IsSuccessorOf(entityName);
		}

		/// <summary>
		/// Проверяет, инициализирован ли режим в данном объекте.
		/// </summary>
		/// <param name="loadMode">Проверяемый режим.</param>
		/// <param name="extraMembers">Дополнительные члены, которые необходимо проверить.</param>
		/// <returns>True, если объект находится в данном режиме; иначе - false.</returns>
		public bool IsInMode(string loadMode, params string[] extraMembers)
		{
			log.Debug("Метод IsInMode, вход");
			// Collects the members of the mode's group plus the named extra members that exist on
			// the entity; unknown extra names are dropped. Each member must then pass CheckMember,
			// and a single missing attribute makes the result false. A mode with no members
			// returns true.
			IEnumerable<IDataMember> members = Entity.GetAllGroupMembers(loadMode);
			if (extraMembers != null && extraMembers.Length > 0)
			{
				var members2 = new HashSet<IDataMember>();
				members2.AddAll(members);
				if (extraMembers != null)
					members2.AddAll(extraMembers.Select(m => Entity.GetMember(m)).Where(em => em != null));
				members = members2;
			}
			foreach (IDataMember dataMember in members)
			{
				if (!CheckMember(dataMember, loadMode))
				{
					log.Debug("Метод IsInMode, выход, возвращаемое значение: false");
					return false;
				}
			}
			log.Debug("Метод IsInMode, выход");
			return true;
		}
		#endregion

		#region работа с ссылками

		public virtual IIdentifiableBusinessObject GetReference(string name)
		{
			log.Debug("Метод GetReference, вход");
			// A zero reference ID means the reference is empty and yields null. The lookup first
			// tries the list from GetReferenceList (null in this class), then builds a new object
			// through the factory from the reference data row, or from the ID alone when that data
			// is not a row.
			long refID = GetReferenceID(name);
			if (refID == 0)
				return null;

			IBusinessObject refObject;
			IObjectList list = GetReferenceList(name);
			if (list != null)
			{
				refObject = list[refID];
				if (refObject != null)
					return (IIdentifiableBusinessObject) refObject;
			}
			string refEntityName = GetReferenceType(name);
			if (string.IsNullOrEmpty(refEntityName))
				return null;

			// In this class GetReferenceData returns a DataRow built from the linked attributes
			// held locally, so the referenced object starts with those values.
			object refData = GetReferenceData(name);
			IIdentifiableRuntimeBusinessObject refObject2;
			if (refData is DataRow)
				refObject2 = Factory.GetBusinessObject(refData as DataRow, refEntityName).Cast<IIdentifiableRuntimeBusinessObject>(true);
			else
				refObject2 = Factory.GetBusinessObject(refID, refEntityName).Cast<IIdentifiableRuntimeBusinessObject>(true);
			if (refObject2 == null)
			{
				log.ErrorFormat("GetReference. {0}/{1} Не удалось создать объект по ссылке [{2}]", EntityName, ModelKey, name);
				return null;
			}

			// Overrides of GetReferenceData may return a DataSet or a DataTable instead; these are
			// merged into the new object with FullMerge after it is created.
			if (refData is DataSet)
				refObject2.ParseData(refData as DataSet, (ParseDataSchema)ParseDataOptions.FullMerge);
			else if (refData is DataTable)
				refObject2.ParseData(refData as DataTable, ParseDataOptions.FullMerge);

			log.Debug("Метод GetReference, выход");
			return refObject2;
		}

		/// <summary>
		/// The referenced object is loaded in the given mode only when it lacks some member of that
		/// mode; CustomSet skips loading.
		/// </summary>
		public IIdentifiableBusinessObject GetReference(string name, GroupAttributes loadMode)
		{
			IIdentifiableBusinessObject refObject = GetReference(name);
			if (refObject == null)
				return null;

			if (loadMode != GroupAttributes.CustomSet && !refObject.IsInMode(loadMode.ToString()))
				refObject.LoadGeneric(loadMode);
			return refObject;
		}

		/// <summary>
		/// The ID is read from the local attribute named after the referenced model's primary key,
		/// not from the reference name itself. An unknown reference, or one without a key name,
		/// throws.
		/// </summary>
		protected virtual long GetReferenceID(string name)
		{
			log.Debug("Метод GetReferenceID, вход");
			var reference = Entity.GetReference(name);
			if (reference == null)
				throw new LoggedException("Метод GetReferenceID, ссылка не найдена", log);
			var primaryKeyAttribute = reference.ReferencedModelPK;
			if (primaryKeyAttribute == null || string.IsNullOrEmpty(primaryKeyAttribute.Name))
				throw new LoggedException("Метод GetReferenceID, не найден первичный ключ ссылки", log);
			log.Debug("Метод GetReferenceID, выход");
			return Attributes.GetLong(primaryKeyAttribute.Name);
		}

		/// <summary>
		/// Two objects are equal when both their compound model keys and their entity names match,
		/// so objects of different entities that share a key are not equal.
		/// </summary>
		public virtual bool ReferenceEquals(IBusinessObject another)
		{
			if(another == null)
				return false;
			if (ModelKey == ((IMultiKeyObject)another).ModelKey && ObjectType == another.ObjectType)
				return true;
			else
				return false;
		}

		/// <summary>
		/// The reference is flagged modified only when a non-null object is set that differs from
		/// the current one. Setting null writes null but is not flagged modified here.
		/// </summary>
		public bool SetReference(string referenceName, IIdentifiableBusinessObject referencedObject)
		{
			IIdentifiableBusinessObject oldValue = GetReference(referenceName);
			bool isModified = false;
			if (referencedObject != null)
				isModified = oldValue == null ||
					!referencedObject.ReferenceEquals(oldValue);
			return SetReferenceInternal(referenceName, referencedObject, isModified);
		}

		/// <summary>
		/// По указанному имени ссылки возвращает имя сущности, на которую осуществляется
		/// ссылка.
		/// </summary>
		/// <param name="name">Название ссылки</param>
		/// <returns></returns>
		protected virtual string GetReferenceType(string name)
		{
			log.Debug("Метод GetReferenceType, вход");
			var reference = Entity.GetReference(name);
			if (reference == null)
				throw new LoggedException("Метод GetReferenceEntity, ссылка не найдена", log);
			var referencedEntity = reference.Entity;
			if (referencedEntity == null)
				throw new LoggedException("Метод GetReferenceEntity, сущность ссылки не найдена", log);
			log.Debug("Метод GetReferenceType, выход");
			return referencedEntity.Name;
		}

		/// <summary>
		/// Метод получения данных о ссылке.
		/// </summary>
		/// <param name="name">Имя ссылки.</param>
		/// <returns>Строка с данными ссылки.</returns>
		protected virtual object GetReferenceData(string name)
		{
			log.Debug("Метод GetReferenceData, вход");
			var reference = Entity.GetReference(name);
			if (reference == null)
				throw new LoggedException("Метод GetReferenceData, ссылка не найдена", log);
			var primaryKeyAttribute = reference.ReferencedModelPK;
			var referencedEntity = reference.Entity;
			if (referencedEntity == null)
				throw new LoggedException("Метод GetReferenceData, сущность ссылки не найдена", log);



			// Builds a one-row table named after the referenced entity. Each linked attribute of
			// this entity that comes from this reference and is present locally adds a column for
			// its source attribute, and its value is converted to that column's type. The key
			// column is added last, so the order of the values list matches the order of the
			// columns.
			DataTable referenceTable = new DataTable(GetReferenceType(name));
			var values = new ArrayList();
			foreach (IAttribute attrib in Entity.AllAttributes)
			{
				if (attrib is ILinkedAttribute)
				{
					var linkedAtribute = (attrib as ILinkedAttribute);
					var lReference = linkedAtribute.SourceReference;
					if (lReference == null)
						throw new LoggedException("Метод GetReferenceData", log);
					// The value is added only when AddMemberColumn reports that it added the
					// column, which keeps the values aligned with the columns.
					if (lReference.Name == name && linkedAtribute != primaryKeyAttribute &&
						Attributes.Contains(attrib.Name)
						&& DataSetUtils.AddMemberColumn(referenceTable, linkedAtribute.SourceAttribute))
					{
						values.Add(DataSetTools.ConvertToColumnType(Attributes[attrib.Name], linkedAtribute.SourceAttribute));
					}
				}
			}
			DataColumn keyDataColumn = referenceTable.Columns.Add(primaryKeyAttribute.SourceAttribute.Name, GuidHelper.GetIDType());
			referenceTable.PrimaryKey = new[] { keyDataColumn };
			values.Add(DataSetTools.ConvertToColumnType(GetReferenceID(name), keyDataColumn));
			referenceTable.Rows.Add(values.ToArray());
			// AcceptChanges leaves the row Unchanged, so it is presented as loaded data rather
			// than as an added row.
			referenceTable.AcceptChanges();
			return referenceTable.Rows[0];
		}

		/// <summary>
		/// Returns null in this class, so GetReference builds the object through the factory; an
		/// override can supply a list in which the ID is looked up first.
		/// </summary>
		protected virtual IObjectList GetReferenceList(string name)
		{
			return null;
		}
		#endregion

		#region внутреннее состояние объекта

		/// <summary>
		/// Имя сущности из репозитория. Обычно совпадает с именем класса.
		/// </summary>
		public virtual string EntityName
		{
			// Taken from BusinessObjectMapping for the runtime type. ObjectType, Entity and the
			// load-mode cache key all derive from it.
			get
			{
				return GetDefaultEntityName();
			}
		}

		/// <summary>
		/// Метод, срабатывающий по окончании создания объекта.
		/// Вызывается автоматически из конструктора.
		/// Для переопределения в производных классах бизнес-объектов.
		/// </summary>
		protected virtual void Initialize()
		{
			// The merged seed row sits in Tables[0], which is renamed to ObjectType so that
			// AttributeRow can find it. The attribute collection wraps that row and receives
			// OnAttributeChanging and OnAttributeChanged as callbacks. Children are registered,
			// Requests is created, the shared load-mode set is filled if it is missing, and
			// AcceptChanges makes the starting data Unchanged.
			log.Debug("Метод Initialize, вход");
			Data.Tables[0].TableName = ObjectType;
			_attributes = new AttributeCollection(AttributeRow, OnAttributeChanging, OnAttributeChanged);

			foreach (IChild child in Entity.AllChilds)
				Attributes.AddChild(child.Name);
			Requests = new AsyncResultExCollection();

			if (!BusinessObjectMapping.LoadModes.ContainsKey(EntityName))
			{
				HashSet<string> modes = new HashSet<string>();
				FillLoadModesArray(modes);
				BusinessObjectMapping.LoadModes[EntityName] = modes;
			}

			Data.AcceptChanges();
			log.Debug("Метод Initialize, выход");
		}

		/// <summary>
		/// Возвращает имя сущности по умолчанию на основании
		/// атрибута EntityName, если он определен.
		/// </summary>
		/// <returns></returns>
		string GetDefaultEntityName()
		{
			return BusinessObjectMapping.GetEnityName(GetType());
		}

		private void InternalInitialize(DataRow objectData, bool initializeObject)
		{
			log.DebugFormat("Тип создаваемого объекта: {0}", GetType());
			// Fails before touching Data when the session context has no data source or factory.
			// Data.Merge copies the seed row and its table schema into this object's DataSet, so
			// later edits to the caller's row do not reach the object.
			if (!IsInitialized)
				throw new LoggedException("Статические данные не инициализированы", log);
			Data.Merge(new[] { objectData });

			// With initializeObject false, Attributes and Requests stay null; Initialize must run
			// before either of them is used.
			if (initializeObject)
				Initialize();
		}
		#endregion

		#region методы отправки запросов
		protected virtual IActionBuilder CreateReadAction(IRequestBuilder request, bool setLock)
		{
			log.Debug("Метод CreateReadAction");
			// setLock is forwarded unchanged; CreateReadRequest receives false for it from
			// BeginLoad.
			return request.CreateReadAction(ObjectType, ModelKey, setLock);
		}

		protected virtual void FillReadObjectNode(IObjectBuilder objectNode, string loadMode)
		{
			log.Debug("Метод FillReadObjectNode, вход");
			objectNode.TableName = ObjectType;
			objectNode.LoadMode = loadMode;
			log.Debug("Метод FillReadObjectNode, выход");
		}
		#endregion

		#region прием данных
		/// <summary>
		/// Handles a part of a result that arrives from a request wrapper. When the object table
		/// comes without an ID column, one is added with the ID type of the local table, filled
		/// from the local ID and made the primary key, so the later merge can match the rows. An
		/// empty object table on an object that is not New marks it Obsolete.
		/// </summary>
		protected virtual void ReceiveData(DataSet objectData, Guid requestID, IRuntimeParseDataSchema options)
		{
			log.Debug("Метод ReceiveData, вход");
			options = ParseDataSchema.Adjust(options);
			var t = objectData.Tables[ObjectType];
			if (t != null)
			{
				var columns = t.Columns;
				if (!columns.Contains("ID"))               
				{
					//type ID from Data attributes DataTable.
					var tableType = Data.Tables[ObjectType];
					var idType = tableType.Columns["ID"].DataType;
					var c = columns.Add("ID", idType);
					if (t.Rows.Count > 0)
						t.Rows[0]["ID"] = tableType.Rows[0]["ID"];
					t.PrimaryKey = new[] { c };
					objectData.AcceptChanges();
				}

				// Linked values from vocabulary lists are joined into the incoming object table,
				// and calculated columns are added to the local object table, so the two schemas
				// agree before merging.
				AddLinkedFields(t, Entity);
				AddCalculatedFields(Data.Tables[0], Entity);
				if (t.Rows.Count == 0 && State != PObjectState.New)
				{
					log.WarnFormat("ReceiveData(O): Данные по объекту не пришли, State=Obsolete, id {0}, entity {1}, type {2}, requestID {3}",
						ModelKey, EntityName, GetType(), requestID);
					State = PObjectState.Obsolete;
				}
			}


			// Each incoming child table is registered with Attributes and given its client columns
			// before ParseData merges it.
			foreach (IChild child in Entity.AllChilds)
			{
				var loadedTable = objectData.Tables[child.Name];
				if (loadedTable != null)
				{
					Attributes.SetManyChild(child.Name, loadedTable);
					AddClientFields(loadedTable, child.Entity);
				}
			}
			ParseData(objectData, options);
			log.Debug("Метод ReceiveData, выход");
		}

		/// <summary>
		/// Обработчик получения данных об объекте по запросу.
		/// </summary>
		/// <param name="objectData">Полученные данные.</param>
		/// <param name="exception">Возникшее исключение.</param>
		/// <param name="parseDataOptions">Способ разбора данных.</param>
		protected void ReceiveData(DataSet objectData, Exception exception, ParseDataOptions parseDataOptions)
		{
			ReceiveData(objectData, exception, (ParseDataSchema)parseDataOptions);
		}

		/// <summary>
		/// An error goes to ReceiveDataFault, and null data is only logged. Every incoming table
		/// must have a primary key or a unique column, otherwise the merge could not match rows; in
		/// that case InvalidDataException is thrown before anything is changed.
		/// </summary>
		protected virtual void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
		{
			log.Debug("Метод ReceiveData (NI), вход");
			if (exception != null)
			{
				ReceiveDataFault(exception);
				log.Debug("Метод ReceiveData, выход по исключению");
				return;
			}
			if (objectData == null)
			{
				log.WarnFormat("Метод ReceiveData, отсутсвууют входные данные this=[{0}]", this);
				return;
			}
			options = ParseDataSchema.Adjust(options);
			foreach (DataTable t in objectData.Tables)
			{
				bool hasUnique = false;
				foreach (DataColumn uniqueColumn in t.Columns)
				{
					if (uniqueColumn.Unique)
					{
						hasUnique = true;
						break;
					}
				}
				if (!hasUnique && t.PrimaryKey.Length == 0)
					throw new InvalidDataException(log, "Таблица {0} не содержит первичного ключа.", t.TableName);
			}
			// The names are captured before ParseData, because ParseData removes Ignore and
			// NoParse tables from the incoming set.
			var tableNames = objectData.Tables.Cast<DataTable>().Select(t => t.TableName).ToList();

			log.Debug("ReceiveData. Before 1st AcceptChanges");
			// Pending changes in the attribute table are accepted first, then those of destination
			// tables that use Merge or Chunk, so the merge starts from a clean baseline.
			if (Data.Tables.Count > 0 && DataSetTools.HasChanges(Data.Tables[0]))
				Data.Tables[0].AcceptChanges();

			foreach (string tableName in tableNames)
			{
				DataTable destTable = Data.Tables[tableName];
				if (destTable != null)
				{
					bool isObjectData = string.Compare(ObjectType, tableName, StringComparison.OrdinalIgnoreCase) == 0;
					var listOptions = ParseDataSchema.GetListOptions(options, tableName, isObjectData);
					if (listOptions == ParseDataOptions.Merge || listOptions == ParseDataOptions.Chunk)
					{
						if (DataSetTools.HasChanges(destTable))
							destTable.AcceptChanges();
					}
				}
			}
			log.Debug("ReceiveData. After 1st AcceptChanges");

			ParseData(objectData, options);
			// Child tables are re-registered from the merged local copies, not from the incoming
			// tables, and the local copies receive the linked and calculated columns.
			foreach (IChild child in Entity.AllChilds)
			{
				var childTable = Data.Tables[child.Name];
				if (childTable != null && objectData.Tables.Contains(child.Name))
				{
					Attributes.SetManyChild(child.Name, childTable);
					AddClientFields(childTable, child.Entity);
				}
			}
			log.Debug("ReceiveData. Before 2nd AcceptChanges");

            // A second acceptance clears the changes made by the merge and by the joins, so
            // received data does not count as user edits.
            foreach (string tableName in tableNames)
            {
				DataTable destTable = Data.Tables[tableName];
				if (destTable != null && DataSetTools.HasChanges(destTable))
					destTable.AcceptChanges();
			}
			log.Debug("ReceiveData. After 2nd AcceptChanges");

			// An empty object table marks the object Obsolete and a non-empty one marks it
			// Unchanged; a New object keeps its state, and so does any object when the table is
			// absent.
			DataTable attribTable = objectData.Tables[EntityName];
			if (attribTable != null && State != PObjectState.New)
			{
				if (attribTable.Rows.Count == 0)
				{
					log.WarnFormat("ReceiveData(N): Данные по объекту не пришли, State=Obsolete, id {0}, entity {1}, type {2}",
						ModelKey, EntityName, GetType());
					State = PObjectState.Obsolete;
				}
				else
					State = PObjectState.Unchanged;
			}
			log.Debug("Метод ReceiveData, выход");
		}

		/// <summary>
		/// Обработчик получения данных об объекте по запросу с объединением данных.
		/// </summary>
		/// <param name="objectData">Полученные данные.</param>
		/// <param name="exception">Возникшее исключение.</param>
		/// <param name="options">Не используется.</param>
		protected void ReceiveDataMerge(DataSet objectData, Exception exception, ParseDataOptions options)
		{
			ReceiveData(objectData, exception, ParseDataOptions.Merge);
		}

		/// <summary>
		/// Метод вызывается, если запрос вернул ошибку.
		/// </summary>
		/// <param name="e">Возникшее исключение</param>
		protected virtual void ReceiveDataFault(Exception e)
		{
			// A failed load returns a Loading object to Unchanged. Logging is wrapped because
			// EntityName or ModelKey can throw, for example when the entity is missing or
			// Attributes is null; the fallback logs only the type name.
			if (State == PObjectState.Loading)
				State = PObjectState.Unchanged;
			try
			{
				log.InfoFormat("ReceiveDataFault. this={0}.{1}. error={2}", EntityName, ModelKey, e);
			}
			catch (Exception)
			{
				log.InfoFormat("ReceiveDataFault. Unspecified: {0}, error={1}", GetType().Name, e);
			}
		}

		protected virtual void RequestFinished(IAsyncResultEx request)
		{
			log.Debug("Метод RequestFinished, вход");
			// Only a request whose target key matches this object is removed from Requests, which
			// lets BeginLoad create a new request for that mode. On a mismatch the request is
			// logged and stays in the collection.
			if (request.Target.ModelKey == ModelKey)
			{
				Requests.Remove(request);
				log.InfoFormat("Request {0} удален из объекта", request.UID);
			}
			else
			{
				log.WarnFormat("Ключ объекта {0} не совпадает с ключем {1} в запросе {2}",
									ModelKey, request.Target.ModelKey, request.UID);
			}
			log.Debug("Метод RequestFinished, выход");
		}
      #endregion

		/// <summary>
		/// Создает объект запроса.
		/// </summary>
		/// <returns>Объект запроса со всеми проинициализированными полями кроме поля параметров запроса.</returns>
		protected virtual IRequestBuilder CreateRequest()
		{
			log.Debug("Метод CreateRequest");
			return DataSource.CreateRequestBuilder();
		}

		protected virtual IRequestBuilder CreateReadRequest(string loadMode, bool setLock)
		{
			log.Debug("Метод CreateReadRequest, вход");
			// Options are reset to 0 before AdjustRequestOptions, so only an override can set
			// flags such as SplitDataResults, which BeginLoad checks.
			var request = DataSource.CreateRequestBuilder();
            IActionBuilder action = CreateReadAction(request, setLock);
			FillReadObjectNode(action.ObjectNode, loadMode);
			request.Options = 0;
            AdjustRequestOptions(request);
			log.Debug("Метод CreateReadRequest, выход.");
			return request;
        }

        protected virtual void AdjustRequestOptions(IRequestBuilder requestBuilder)
        {
            // Not supported for base class
        }
		#endregion

		#region private members

		protected virtual void SubscribeToWrapEvents(RequestWrapper requestWrap)
		{
			log.Debug("Метод SubscribeToWrapEvents, вход");
			// Merge requests send their data to OnAdditionalDataReceived and all others to
			// OnFullDataReceived. PreFinished leads to RequestFinished, which removes the request
			// from Requests.
			if (requestWrap.ReceivedDataOptions == ParseDataOptions.Merge)
				requestWrap.DataReceived += OnAdditionalDataReceived;
			else
				requestWrap.DataReceived += OnFullDataReceived;
			requestWrap.PreFinished += OnRequestFinished;
			log.Debug("Метод SubscribeToWrapEvents, выход");
		}

		/// <summary>
		/// Запрашивает из репозитория сущность по указанному для объекта типу.
		/// </summary>
		/// <returns>Репозиторная сущность, или <see langword="null"/>, если сущность не найдена.</returns>
		protected IEntity GetEntity(string entityName)
		{
			log.Debug("Метод GetEntity");
			// Returns null for an unknown name; the Entity property turns that null into an
			// exception.
			return SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity(entityName);
		}

		/// <summary>
		/// Проверяет, описывается ли член данных в указанном режиме и есть ли член данных вообще.
		/// </summary>
		/// <param name="dataMember">Проверяемый член данных.</param>
		/// <param name="loadMode">Проверяемый режим.</param>
		/// <returns>True, если член данных существует и соответствует режиму, иначе - false.</returns>
		protected virtual bool CheckMember(IDataMember dataMember, string loadMode)
		{
			log.Debug("Метод CheckMember, вход");
			// For a reference attribute the local column is named after the referenced model's
			// key, so the check looks for that name instead of the reference name. A member that
			// is not an attribute returns false, which makes IsInMode false for any mode that
			// lists one.
			if (dataMember is IAttribute)
			{
				string name = dataMember.Name;
				if (dataMember is IReferenceAttribute)
					name = ((IReferenceAttribute)dataMember).ReferencedModelPK.Name;
				if (!Attributes.Contains(name))
				{
					log.DebugFormat("Метод CheckMember, выход, атрибут {0} не найден", name);
					return false;
				}
				log.DebugFormat("Метод CheckMember, выход, атрибут {0} найден", name);
				return true;
			}
			log.Debug("Метод CheckMember, выход, элемент сущности не является атрибутом");
			return false;
		}

		protected virtual void FillLoadModesArray(HashSet<string> loadModes)
		{
			log.Debug("Метод FillLoadModesArray, вход");
			// Collects every group name of every entity member, so a mode is available when at
			// least one member belongs to it.
			if (Entity == null)
				return;
			foreach (IDataMember em in Entity.AllMembers)
			foreach (string group in em.Groups)
				if (!loadModes.Contains(group))
					loadModes.Add(group);
			log.Debug("Метод FillLoadModesArray, выход");
		}

		private bool SetReferenceInternal(string referenceName, IIdentifiableBusinessObject referencedObject,
			bool isModified)
		{
			// Writes the referenced object's ID into the reference attribute, adding the attribute
			// when it is absent, then imports the referenced object's attributes as linked values.
			// Clearing the reference also sets the referenced primary-key attribute to null.
			var reference = Entity.GetReference(referenceName);
			if (Attributes.Contains(referenceName))
				// Если ссылочный член уже есть
			{
				if (referencedObject != null)
					Attributes[referenceName] = referencedObject.ID; 
				else
					Attributes[referenceName] = null;
			}
			else
				// Если ссылочный член был добавлен вручную 
			{
				if (referencedObject != null)
					Attributes.Add(reference, referencedObject.ID);
				else
					Attributes.Add(reference, null);
			}
			if (referencedObject != null)
				Attributes.ImportReference(reference, referencedObject.Attributes);
			else
			{
				var primaryKeyAttribute = reference.ReferencedModelPK;
				if (primaryKeyAttribute == null || string.IsNullOrEmpty(primaryKeyAttribute.Name))
					throw new LoggedException("Метод SetReferenceInternal, не найден первичный ключ ссылки", log);
				Attributes[primaryKeyAttribute.Name] = null;
				Attributes.ImportReference(reference, null); // Нужно, чтобы очистить поля, которые были созданы в результате построени€ соединени€ (AddLinkedFields).
			}
			// The modified flag is set explicitly, because the caller decides whether the value
			// really changed (see SetReference).
			if (isModified)
				Attributes.SetModified(referenceName);
			return true;
		}

		protected virtual void AddClientFields(DataTable data, IEntity entity)
		{
			AddLinkedFields(data, entity);
			AddCalculatedFields(data, entity);
		}

		protected void AddLinkedFields(DataTable data, IEntity entity)
		{
			log.Debug("AddLinkedFields, вход");
			// For each reference, the key column is the reference name if the table has it,
			// otherwise the referenced primary-key name; a table with neither is skipped. Source
			// rows come from the vocabulary list of the referenced entity, and a reference without
			// such a list or its content is skipped.
			foreach (IReferenceAttribute reference in entity.AllReferencies)
			{
				string referencePKName = reference.Name;
				if (!data.Columns.Contains(referencePKName))
				{
					referencePKName = reference.ReferencedModelPK.Name;
					if (!data.Columns.Contains(referencePKName))
						continue;
				}
				IObjectList er = GetEntityList(reference.Entity);

				if (er == null)
					continue;
				
				DataTable referenceData = er._GetContent();
				
				if (referenceData == null)
					continue;

				var sourceColumns = new List<DataColumn>(64);
				var destColumns = new List<DataColumn>(64);
				var mismatchDataTypes = new List<bool>(64);
				foreach (ILinkedAttribute linkedAttribute in reference.LinkedAttributes)
				{
					DataColumn referenceColumn = referenceData.Columns[linkedAttribute.SourceAttribute.Name];
					if (referenceColumn != null)
					{
						DataColumn destColumn = data.Columns[linkedAttribute.Name];
						if (destColumn == null)
							destColumn = data.Columns.Add(linkedAttribute.Name, referenceColumn.DataType);
						sourceColumns.Add(referenceColumn);
						destColumns.Add(destColumn);
						// A Guid on one side and a different type on the other needs an explicit
						// conversion when the value is copied; any other type difference is
						// assigned as it is.
						bool changeDataType = (referenceColumn.DataType != destColumn.DataType) &&
							((referenceColumn.DataType == typeof(Guid) ||
							destColumn.DataType == typeof(Guid)));
						mismatchDataTypes.Add(changeDataType);
					}
				}
				if (destColumns.Count > 0)
				{
					DataRowCollection referenceRows = referenceData.Rows;
					DataColumn keyColumn = data.Columns[referencePKName];
					log.DebugFormat("Начинаем строить соединение для ссылки {0}", reference.Name);
					// Rows are matched by key through FindEx, and only differing values are
					// written. AcceptChanges then clears the modifications, so joined values do
					// not look like edits. For example, a row with key 5 copies the source columns
					// of vocabulary row 5, and stays untouched if no row 5 exists.
					foreach (DataRow row in data.Rows)
					{
						DataRow referenceRow = referenceRows.FindEx(row[keyColumn]);
						if (referenceRow == null)
							continue;
						for (int i = 0; i < destColumns.Count; i++)
						{
							object value = referenceRow[sourceColumns[i]];
							if(mismatchDataTypes[i])
								value = DataSetTools.ConvertToColumnType(value, destColumns[i]);
							object rowValue = row[destColumns[i]];
							if (!CommonUtils.ObjectsEqual(value, rowValue))
								row[destColumns[i]] = value;
						}
					}
					data.AcceptChanges();
					log.Debug("Соединение построено.");
				}
			}
			log.Debug("AddLinkedFields, выход");
		}

		protected virtual void AddCalculatedFields(DataTable data, IEntity entity)
		{
			log.Debug("AddCalculatedFields, вход");
			// Adds empty columns, typed through DataTypesConverter, for calculated attributes that
			// the table lacks. A failed add is logged and any half-added column is removed, so one
			// bad attribute does not stop the rest.
			foreach (IAttribute em in entity.AllAttributes)
			{
				if (em.Calculated && !data.Columns.Contains(em.Name))
				{
					log.DebugFormat("Добавляем вычисляемое поле {0}", em.Name);
					try
					{
						data.Columns.Add(em.Name, DataTypesConverter.ToType(em.Type));
					}
					catch (Exception e)
					{
						log.Error("Ошибка при вычислении поля '"+em.Name+"':", e);
						if(data.Columns.Contains(em.Name))
							data.Columns.Remove(em.Name);
					}
				}
			}
			log.Debug("AddCalculatedFields, выход");
		}

		protected static IObjectList GetEntityList(IEntity entity)
		{
			// Returns null when there is no vocabulary container or no vocabulary for the entity;
			// outside the initialization stage the list is taken with GetListDirect.
			if (entity == null || VocabulariesList == null) 
				return null;

			var vocabulariesContainer = ((IVocabularyListEx) VocabulariesList);
			var vocabulary = vocabulariesContainer.GetVocabularyByEntity(entity);
			if (vocabulary == null)
				return null;
			// Если мы в процессе загрузки, то вызов this[string,,] не вызовет загрузку объекта словаря
			if(Context.ExecutionStage == ExecutionStage.Initialization)
				return (vocabulariesContainer)[vocabulary.Name];
			return vocabulariesContainer.GetListDirect(vocabulary.Name);
		}

		protected virtual bool OnAttributeChanging(string name, object value)
		{
			log.Debug("OnAttributeChanging");
			// Returning false rejects the edit. NeedReload and Obsolete objects reject every edit.
			// A name that is not an attribute is allowed only for an editable many-to-many child,
			// and detail attributes are never editable. Otherwise the attribute's role decides:
			// creation rules apply to New objects, for which ID is always allowed, and update
			// rules apply to all others.
			if (State == PObjectState.NeedReload || State == PObjectState.Obsolete)
			{
				log.ErrorFormat("OnAttributeChanging, попытка изменить атрибут {0} устаревшего объекта значением {1}, State {2}, entity {3}", name, value, State, Entity);
				return false;
			}
			var attribute = Entity.GetAttribute(name);
			if (attribute == null)
			{
				var child = Entity.GetChild(name);
				return child != null && child is IMany2ManyChild && ((IMany2ManyChild) child).Editable;
			}
			if (attribute is IDetailAttribute)
				return false;

			AttributeRole role = attribute.GetRole(Entity);
			if (State == PObjectState.New)
			{	
				if (name == "ID")
					return true;
				bool mayBeFilled = role.MayBeFilledOnClientForCreation();
				if (!mayBeFilled)
					log.Warn("Роль '" + role.createRoleToString + "' атрибута '" + attribute.Name + "' сущности '" + attribute.Owner.Name + "' не разрешает изменение значения атрибута.");
				return mayBeFilled;
			}
			else
			{
				bool mayBeFilled = role.MayBeFilledOnClientForUpdate();
				if (!mayBeFilled)
					log.Warn("Роль '" + role.updateRoleToString + "' атрибута '" + attribute.Name + "' сущности '" + attribute.Owner.Name + "' не разрешает изменение значения атрибута.");
				return mayBeFilled;
			}
		}

		protected virtual void OnAttributeChanged(string name, object value)
		{
			log.Debug("Метод OnAttributeChanged, вход");
			// Switches between Unchanged and Changed according to whether any attribute is still
			// modified, so reverting an edit returns the object to Unchanged. Other states, such
			// as New or Loading, are left as they are.
			bool hasModifiedAttributes = Attributes.HasModifiedAttributes();
			if (State == PObjectState.Unchanged && hasModifiedAttributes == true)
				State = PObjectState.Changed;
			else if (State == PObjectState.Changed && hasModifiedAttributes == false)
				State = PObjectState.Unchanged;
			log.Debug("Метод OnAttributeChanged, выход");
		}

		protected void OnAdditionalDataReceived(object sender, DataEventArgs e)
		{
			// ValidateRequest drops events from requests not held in Requests, and null data is
			// ignored. SourceID is cast to Guid, so the event source must carry a Guid.
			if (ValidateRequest(e) && e.Data != null)
				ReceiveData(e.Data, (Guid)e.SourceID, (ParseDataSchema)ParseDataOptions.Merge);
		}

		protected void OnFullDataReceived(object sender, DataEventArgs e)
		{
			if (ValidateRequest(e) && e.Data != null)
				ReceiveData(e.Data, (Guid)e.SourceID, (ParseDataSchema)ParseDataOptions.FullMerge);
		}

		protected void OnRequestFinished(object sender, AsyncEventArgs e)
		{
			if (ValidateRequest(e))
				RequestFinished(e.AsyncResult);
		}

		/// <summary>
		/// Accepts only an event that carries an async result with a target and that belongs to
		/// this object's pending requests, which filters out events of removed requests or of other
		/// objects' requests.
		/// </summary>
		protected bool ValidateRequest(AsyncEventArgs e)
		{
			if (e == null)
				return false;
			if (e.AsyncResult == null)
				return false;
			if (e.AsyncResult.Target == null)
				return false;
			if (!Requests.Contains(e.AsyncResult))
				return false;
			return true;
		}

		/// <summary>
		/// Осуществляет разбор данных, содержащих дополнительную информацию о загруженных объектов.
		/// </summary>
		/// <param name="lightData">Разбираемые данные.</param>
		/// <param Name="requestWrapper">Обертка запроса.</param>
		protected virtual void ReceiveDataLight(IDictionary<CompoundKey, ILightData> lightData,
			RequestWrapper requestWrapper)
		{


		}

		#region Parse Data
		/// <summary>
		/// Обработывает и объединяет информацию, полученную от DataSource, с объектом.
		/// </summary>
		public virtual void ParseData(DataRow data, ParseDataOptions options)
		{
			// Chunk rows are copied column by column into the attribute row by
			// ContinueUpdateObjectData, starting at _importRowIndex: 0 on a fresh start, or the
			// column where UpdateObjectData found the first difference. For other modes
			// AdjustDataTableName returns null, and the row is merged after clearing the target
			// and aligning the column types.
			log.Debug("Метод ParseData(DataRow), вход");
			if (data != null)
			{
				if (options == ParseDataOptions.Chunk)
				{
					if (_importRowIndex < 0) // Первый запуск
						_importRowIndex = 0;
					ContinueUpdateObjectData(data);
				}
				else
				{
					var savedTableName = AdjustDataTableName(data, options);
					try
					{
						ClearTargetTable(data.Table, options);
						TalbeVia.CommonTypes.Utils.DataMergeHelper.AdjustExternalColumnTypes(data.Table, Data);
						TalbeVia.CommonTypes.Utils.DataMergeHelper.Merge(data, Data);
					}
					finally
					{
						RestoreDataTableName(savedTableName, data, options);
					}
				}
			}
			log.Debug("Метод ParseData(DataRow), выход");
		}

		/// <summary>
		/// Обрабатывает и объединяет информацию, полученную от DataSource, с объектом.
		/// </summary>
		public virtual void ParseData(DataTable data, ParseDataOptions options)
		{
			// For Chunk the table is renamed to ObjectType during the merge so that it lands in
			// the attribute table; its original name and its DataSet are restored in finally, even
			// if the merge throws.
			log.Debug("Метод ParseData(DataTable), вход");
			if (data != null)
			{
				var savedTableName = AdjustDataTableName(data, options);
				try
				{
					ClearTargetTable(data, options);
					TalbeVia.CommonTypes.Utils.DataMergeHelper.AdjustExternalColumnTypes(data, Data);
					TalbeVia.CommonTypes.Utils.DataMergeHelper.Merge(data, Data);
				}
				finally
				{
					RestoreDataTableName(savedTableName, data, options);
				}
			}
			log.Debug("Метод ParseData(DataTable), выход");
		}

		public void ParseData(DataSet data, ParseDataOptions options)
		{
			ParseData(data, ParseDataSchema.Get(options));
		}

		/// <summary>
		/// Each table gets its own option from the schema. Ignore tables are dropped from the
		/// incoming set. NoParse tables are detached and later added to Data as they are, after
		/// ClearTargetTable has removed the local table of the same name. All remaining tables are
		/// merged in one DataMergeHelper call.
		/// </summary>
		public virtual void ParseData(DataSet data, IRuntimeParseDataSchema options)
		{
			log.Debug("Метод ParseData(DataSet), вход");
			options = ParseDataSchema.Adjust(options);
			if (data != null)
			{
				List<string> tablesToRemove = null;
				List<DataTable> fastInsertTables = null;
				foreach (DataTable t in data.Tables)
				{
					bool isObjectData = string.Compare(ObjectType, t.TableName, StringComparison.OrdinalIgnoreCase) == 0;
					ParseDataOptions listOptions = ParseDataSchema.GetListOptions(options, t.TableName, isObjectData);
					switch (listOptions)
					{
						case ParseDataOptions.Ignore:
							if (tablesToRemove == null)
								tablesToRemove = new List<string>();
							tablesToRemove.Add(t.TableName);
							continue;
						case ParseDataOptions.NoParse:
							if (fastInsertTables == null)
								fastInsertTables = new List<DataTable>();
							fastInsertTables.Add(t);
							break;
					}
					ClearTargetTable(t, listOptions);
					// In object-refresh mode, local rows for refreshed IDs that the server did not
					// return are deleted before the merge.
					if (options.IsObjectRefreshMode && t.TableName == options.RefreshedListName &&
						Data.Tables.Contains(options.RefreshedListName))
					{
						RemoveMissedObjects(t, Data.Tables[t.TableName], options.RefreshedObjectIds);
					}
				}
				// Removal is deferred until after the loop, because data.Tables cannot change
				// while it is being enumerated.
				if (tablesToRemove != null)
					foreach (string tableName in tablesToRemove)
						data.Tables.Remove(tableName);
				if(fastInsertTables != null)
					foreach (DataTable table in fastInsertTables)
						data.Tables.Remove(table);

				if (data.Tables.Count > 0)
				{
					TalbeVia.CommonTypes.Utils.DataMergeHelper.AdjustExternalColumnTypes(data, Data);
					TalbeVia.CommonTypes.Utils.DataMergeHelper.Merge(data, Data);
				}
				if (fastInsertTables != null)
					foreach (DataTable table in fastInsertTables)
					{
						log.DebugFormat("ParseData. Fast insert: [{0}]", table.TableName);
						// DataTableCollection.Add rejects a table that still belongs to another
						// DataSet, which is why these tables were removed from data first.
						Data.Tables.Add(table);
					}
			}
			log.Debug("Метод ParseData(DataSet), выход");
		}

		internal static void RemoveMissedObjects(DataTable serverData, DataTable destTable,
			IEnumerable<CompoundKey> checkedIds)
		{
			// The first primary-key column of the server table is used as the key column in both
			// tables, and each checked key is cast to long. Keys found in the server data are
			// kept. For every other key, all matching local rows are deleted and the deletion is
			// accepted, so the rows disappear instead of staying in the Deleted state.
			string keyColumnName = serverData.PrimaryKey[0].ColumnName;
			bool beginLoadData = false;
			foreach (long checkedId in checkedIds.Select(k=>(long)k))
			{
				if (serverData.FindFirst(keyColumnName, checkedId) != null)
				{
					log.DebugFormat("RemoveMissedObjects. Table=[{0}], found key={1} in server data.",
						serverData.TableName, checkedId);
					continue;
				}
				var missedRows = destTable.FindAll(keyColumnName, checkedId);
				foreach (DataRow row in missedRows)
				{
					log.DebugFormat("RemoveMissedObjects. Table=[{0}], not found key={1} in server data. Removing row.",
						serverData.TableName, checkedId);
					if(!beginLoadData)
					{
						destTable.BeginLoadData();
						beginLoadData = true;
					}
					row.Delete();
				}
				if(beginLoadData)
				{
					destTable.EndLoadData();
					destTable.AcceptChanges();
				}

			}
		}

		public static bool UpdateObjectIfChanged(IRuntimeBusinessObject businessObject, DataRow objectData)
		{
			// An object locked by the current user is never overwritten. BusinessObject instances
			// use UpdateObjectData. For other implementations, each shared column is compared
			// after the local value is converted to that column's type, and at the first
			// difference the whole row is parsed as a Chunk.
			var ib = businessObject as ILockable;
			if(ib != null && ib.IsMyLock)
			{
				log.InfoFormat("UpdateObjectIfChanged: не обновляем заблокированный объект {0}",
					new BusinessObjectKey(businessObject));
				return false;
			}
			var bo = businessObject as BusinessObject;
			if (bo != null)
				return bo.UpdateObjectData(objectData);
			bool isChanged = false;
			foreach (DataColumn column in objectData.Table.Columns)
			{
				string colName = column.ColumnName;
				if (businessObject.Attributes.Contains(colName))
				{
					object value = DataSetTools.ConvertToColumnType(businessObject.Attributes[colName], column);
					object newValue = objectData[colName];
					if (!value.Equals(newValue))
					{
						isChanged = true;
						break;
					}
				}
			}
			if (!isChanged)
				return false;
			businessObject.ParseData(objectData, ParseDataOptions.Chunk);
			return true;
		}


		/// <summary>
		/// Устанавливает состояние объекта, игнорируя событие StateChanged.
		/// </summary>
		/// <param name="newState">Новое состояние объекта.</param>
		internal PObjectState SetStateValue(PObjectState newState)
		{
			// Returns the state that was replaced.
			var oldState = _state;
			_state = newState;
			return oldState;
		}

		/// <summary>
		/// Holds a table's original name and, when the table was detached, the DataSet it came
		/// from, for RestoreDataTableName.
		/// </summary>
		internal class AdjustDataContext
		{
			public string Name { get; set; }
			public DataSet DataSet { get; set; }
		}

		AdjustDataContext AdjustDataTableName(DataRow data, ParseDataOptions options)
		{
			return AdjustDataTableName(data.Table, options);
		}

		AdjustDataContext AdjustDataTableName(DataTable data, ParseDataOptions options)
		{
			// Only Chunk tables are renamed, and only when their name differs from ObjectType. A
			// table whose DataSet already holds an ObjectType table is detached first, because
			// table names in a DataSet must be unique and the rename would otherwise throw.
			if (options != ParseDataOptions.Chunk)
				return null;
			string oldName = data.TableName;
			if (oldName == ObjectType)
				return null;
			DataSet saveDataSet = null;
			if (data.DataSet != null && data.DataSet.Tables.Contains(ObjectType))
			{
				saveDataSet = data.DataSet;
				data.DataSet.Tables.Remove(data.TableName);
			}
			data.TableName = ObjectType;
			return new AdjustDataContext { Name = oldName, DataSet = saveDataSet };
		}

		void RestoreDataTableName(AdjustDataContext savedTableName, DataRow data, ParseDataOptions options)
		{
			RestoreDataTableName(savedTableName, data.Table, options);
		}

		void RestoreDataTableName(AdjustDataContext savedTableName, DataTable data, ParseDataOptions options)
		{
			// The name is restored before the table is re-added, so it does not clash with the
			// set's own ObjectType table.
			if (savedTableName != null)
			{
				data.TableName = savedTableName.Name;
				if (savedTableName.DataSet != null)
					savedTableName.DataSet.Tables.Add(data);
			}
		}

		/// <summary>
		/// NoParse removes the local table of that name so that it can be replaced wholesale.
		/// FullMerge empties an existing local table before the merge so that rows missing from the
		/// server vanish; the object table is exempt because its attribute row must survive. Merge
		/// and Chunk leave the local table untouched.
		/// </summary>
		void ClearTargetTable(DataTable sourceTable, ParseDataOptions options)
		{
			if (options == ParseDataOptions.NoParse)
			{
				if (Data.Tables.Contains(sourceTable.TableName))
					Data.Tables.Remove(sourceTable.TableName);
				return;
			}
			if (options != ParseDataOptions.FullMerge)
				return;
			if (sourceTable.TableName == ObjectType)
				return;
			var targetTable = Data.Tables[sourceTable.TableName];
			if (targetTable != null)
				targetTable.Clear();
		}

		protected virtual bool UpdateObjectData(DataRow objectData)
		{
			// Scans the incoming columns that exist locally. At the first value that differs after
			// conversion it calls ParseData with Chunk, which resumes copying from that column
			// through _importRowIndex, so earlier equal columns are not rewritten. For example,
			// with columns A, B and C where only B differs, copying starts at index 1. The method
			// returns whether anything differed, and the cursor goes back to -1 in finally.
			try
			{
				// Проверяем, есть ли реальные изменения в данных
				bool isChanged = false;
				var attrRow = AttributeRow;
				_importRowIndex = 0;
				while (_importRowIndex < objectData.Table.Columns.Count)
				{
					string colName = objectData.Table.Columns[_importRowIndex].ColumnName;
					var serverColumn = attrRow.Table.Columns[colName];
					if (serverColumn != null)
					{
						object value = attrRow[serverColumn];
						object newValue = DataSetTools.ConvertToColumnType(objectData[colName], serverColumn);
						if (!value.Equals(newValue))
						{
							isChanged = true;
							ParseData(objectData, ParseDataOptions.Chunk);
							break;
						}
					}
					_importRowIndex++;
				}
				return isChanged;
			}
			finally
			{
				_importRowIndex = -1;
			}
		}


		void ContinueUpdateObjectData(DataRow data)
		{
			// Writes only the values that changed. If the attribute row was Unchanged before, its
			// changes are accepted afterwards so that server data does not appear as local edits;
			// a row that already held edits keeps them pending together with the new values.
			try
			{
				var localAttrRow = AttributeRow;
				DataRowState prevAttrState = localAttrRow.RowState;
				// Записываем измененные значения данных с сервера в строку атрибутов
				while (_importRowIndex < data.Table.Columns.Count)
				{
					string colName = data.Table.Columns[_importRowIndex].ColumnName;
					var localColumn = localAttrRow.Table.Columns[colName];
					if (localColumn != null)
					{
						object value = localAttrRow[localColumn];
						object newValue = DataSetTools.ConvertToColumnType(data[colName], localColumn);
						if (!value.Equals(newValue))
						{
							localAttrRow[localColumn] = newValue;
						}
					}
					_importRowIndex++;
				}
				if (prevAttrState == DataRowState.Unchanged && localAttrRow.RowState != DataRowState.Unchanged)
					localAttrRow.AcceptChanges();
			}
			finally
			{
				_importRowIndex = -1;
			}
		}

		/// <summary>
		/// Возвращает копию строки данных объекта <see cref="DataRow"/>.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		internal static DataRow GetDataRow(IBusinessObject obj)
		{
			// Clones the schema into a new table, merges the whole attribute table into it and
			// returns its first row, so edits to the result do not reach the object.
			var s = (BusinessObject) obj;
			var row = s.AttributeRow;
			var newTable = row.Table.Clone();
			newTable.Merge(row.Table);
			newTable.AcceptChanges();
			return newTable.Rows[0];
		}
		#endregion

		#endregion

		#region Restore & LongLiving
		/// <summary>
		/// Восстановить данные объекта
		/// </summary>
		public virtual void Restore()
		{
			(Attributes as AttributeCollection).Restore();
		}

		/// <summary>
		/// Признак долгоиграющего объекта (т.е. объекта, который хранится на локальной машине клиента
		/// в доменном слое).
		/// </summary>
		public virtual bool IsLongLiving
		{
			get { return false; }
		}

		/// <summary>
		/// Проверяет подпись объекта. В базовом классе подпись не проверяется.
		/// </summary>
		/// <param name="dr">Строка данных</param>
		/// <param name="initializedSecurityRequired">Наличие запроса инициализации сессии</param>
		/// <returns>всегда false</returns>
		public virtual bool CheckSignature(DataRow dr, bool initializedSecurityRequired)
		{			
			return false;
		}

		/// <summary>
		/// Создание ЭЦП
		/// </summary>
		/// <param name="format">Формат электронной-цифровой подписи</param>
		/// <param name="signature">ЭЦП</param>
		/// <returns>всегда false</returns>
		public virtual bool CreateSign(SignFormat format, out byte[] signature)
		{
			signature = null;
			return false;
		}
		#endregion

		#region New & DataRow

		/// <summary>
		/// Получает или устанавливает признак просмотра объекта текущим пользователем.
		/// Если признак отсутствует в данных объекта, объект считается просмотренным.
		/// </summary>
		public virtual bool IsUserAViewer
		{
			get
			{
				// A missing ViewFlag first triggers a load in Tiny mode, and the default applies
				// only if the flag is still absent afterwards. Any non-zero value means viewed.
				if (!Attributes.Contains("ViewFlag"))
					EnsureMode(GroupAttributes.Tiny);
				if (!Attributes.Contains("ViewFlag"))
					return true;
				else
					return Attributes.GetInt("ViewFlag") != 0;
			}
			set
			{
				if (!Attributes.Contains("ViewFlag"))
					throw new InvalidDataException("В коллекции реквизитов объекта " + ObjectType +
						" не найден реквизит ViewFlag", log);
				// Writes the row directly and accepts the change, which bypasses the attribute
				// callbacks, so setting the flag does not switch the object to Changed.
				var row = AttributeRow;
				row["ViewFlag"] = value ? 1 : 0;
				row.AcceptChanges();
			}
		}

		public static bool IsObjectRowViewed(DataRow objectDataRow, string objectType)
		{
			// Prefers a live object found by the factory, so its current flag wins over the row;
			// otherwise the row is read, and DBNull counts as viewed. Any exception is logged and
			// the row is treated as viewed.
			try
			{
				if (objectDataRow == null || !objectDataRow.Table.Columns.Contains("ViewFlag"))
					return true;
				IBusinessObject obj = Factory.FindBusinessObject(objectDataRow, objectType);
				if (obj != null && obj.Attributes.Contains("ViewFlag"))
					return obj.IsUserAViewer;
				else
				{
					if(objectDataRow["ViewFlag"] == DBNull.Value)
						return true;
					return objectDataRow["ViewFlag"].ConvertTo<int>() != 0;
				}
			}
			catch (Exception e)
			{
				log.Error("IsObjectRowViewed, замалчиваем исключение:", e);
				return true;
			}
		}

		/// <summary>
		/// Определяет является ли объект созданным именно этим пользователем
		/// </summary>
		/// <param name="userID">ID пользователя</param>
		/// <returns></returns>
		public virtual bool IsUserCreator(long userID)
		{
			// CreatorID is read as a Guid, so the long user ID is converted with GuidHelper before
			// the comparison.
			if (!Attributes.Contains("CreatorID"))
				return false;
			return Attributes.GetGuid("CreatorID") == GuidHelper.GetGuid(userID);
		}

		/// <summary>
		/// Name of key attributes.
		/// </summary>
		public string[] KeyNames
		{
			get
			{
				// Computed once from the entity's model keys and then cached. An identifiable
				// object whose entity defines no keys uses ID; any other object without keys gets
				// an empty array, and therefore an empty ModelKey.
				if(_keyNames == null)
				{
					var entity = Entity;
					string[] keyItems = new string[entity.ModelKeys.Count];
					for (int i = 0; i < keyItems.Length; i++)
						keyItems[i] = entity.ModelKeys[i].Name;
                    // Для идентифицируемых объектов, у сущности которых нет ключей, ключом считается ID
					if (keyItems.Length == 0 && this is IIdentifiable)
					{
						_keyNames = new []{"ID"};
						return _keyNames;
					}
					_keyNames = keyItems;
				}
				return _keyNames;
			}
		}

		/// <summary>
		/// Compound key, based on model key attributes.
		/// </summary>
		public CompoundKey ModelKey
		{
			get
			{
				// Rebuilt on every access from the current attribute values in KeyNames order, so
				// editing a key attribute changes the key. For example, keys A and B with values 3
				// and 7 give a CompoundKey of 3 and 7.
				string[] keyNames = KeyNames;
				var values = new object[keyNames.Length];
				for(int i=0; i<keyNames.Length; i++)
					values[i] = Attributes[keyNames[i]];
				return new CompoundKey(values);
			}
		}

		internal NeedsReloadEventScope NeedsReloadEventOption
		{
			get {return _needsReloadOption;}
			set	{ _needsReloadOption = value;}
		}

		public static DataTable BuildTable(IEntity entity)
		{
			return BuildTable(entity.Name, entity, BuildDataTableOptions.DefinePrimaryKey);
		}

		public static DataTable BuildTable(string tableName, IEntity entity)
		{
			return BuildTable(tableName, entity, BuildDataTableOptions.DefinePrimaryKey);
		}

		public static DataTable BuildTable(string tableName, IEntity entity, BuildDataTableOptions options)
		{
			return DataSetUtils.BuildTable(tableName, entity, options);
		}

		public static DataRow BuildDataRow(IEntity entity, CompoundKey objectID)
		{
			string objectType = entity.Name;
			// The key must supply exactly one value per model key, in model-key order. The table
			// gets an EntityName column through AppendEntityName, filled with the entity name. A
			// row with a new-object ID stays Added, while any other row is accepted as existing
			// data.
			if (entity.ModelKeys.Count != objectID.Length)
				throw new BusinessLayerException(log, "Ключ {0} не подходит для сущности {1}",
					objectID, objectType);
			var table = BuildTable(entity.Name, entity, BuildDataTableOptions.AppendEntityName);
			var row = table.NewRow();
			for (int i = 0; i < entity.ModelKeys.Count; i++)
				row.SetRowValue(entity.ModelKeys[i].Name, objectID[i]);
			row.SetRowValue("EntityName", objectType);
			table.Rows.Add(row);
			if (!objectID.IsNewObjectID())
				row.AcceptChanges();
			return row;
		}
		#endregion

		#region Права
		protected virtual bool CheckActionRights(string action)
		{
			// The data source decides, given the action name, this object's key and its entity;
			// the four Check...Right methods only pass fixed action names.
			return DataSource.CheckActionRights(action, ModelKey, EntityName);
		}
		/// <summary>
		/// Проверяет право на создание объекта.
		/// </summary>
		/// <returns>Возвращает true, если право есть; иначе - false.</returns>
		public virtual bool CheckCreateRight()
		{
			return CheckActionRights("CREATE");
		}

		/// <summary>
		/// Проверяет право на чтение объекта.
		/// </summary>
		/// <returns>Возвращает true, если право есть; иначе - false.</returns>
		public virtual bool CheckReadRight()
		{
			return CheckActionRights("READ");
		}

		/// <summary>
		/// Проверяет право на обновление объекта.
		/// </summary>
		/// <returns>Возвращает true, если право есть; иначе - false.</returns>
		public virtual bool CheckUpdateRight()
		{
			return CheckActionRights("UPDATE");
		}

		/// <summary>
		/// Проверяет право на удаление объекта.
		/// </summary>
		/// <returns>Возвращает true, если право есть; иначе - false.</returns>
		public virtual bool CheckDeleteRight()
		{
			return CheckActionRights("DELETE");
		}

		/// <summary>
		/// Проверяет, указано ли для объекта право доступа.
		/// </summary>
		/// <param name="rightID">Идентификатор права.</param>
		/// <returns>True, если у объекта есть право; иначе - false.</returns>
		public virtual bool HasRight(long rightID)
		{
			return CurrentUserInstance.HasMemberRight(rightID);
		}

		/// <summary>
		/// Проверяет наличие и значение права.
		/// </summary>
		/// <param name="rightID">Идентификатор права.</param>
		/// <returns>True, право действительно.</returns>
		public static bool CheckMainRight(int rightID)
		{
			// Looks the right up in the RIGHTLISTS vocabulary, after ensuring its RightData mode,
			// and reads the right's Enabled attribute. An unknown right is logged and treated as
			// not enabled.
			IObjectList rights = VocabulariesList["RIGHTLISTS"];
			rights.EnsureMode(GroupAttributes.RightData);
			IBusinessObject right = rights[rightID];
			if (right == null)
			{
				log.ErrorFormat("CheckMainRight: право {0} не найдено!", rightID);
				return false;
			}
			return ((IDictionary<string, object>)right.Attributes)["Enabled"].ConvertTo<bool>();
		}

		/// <summary>
		/// Проверяет, обладает ли пользователь правом на выполнение действия.
		/// </summary>
		/// <param name="rightID"></param>
		/// <returns></returns>
		public static bool CheckRight(int rightID)
		{
			// A right whose Enabled is false restricts no one, so the check passes; only an
			// enabled right requires the user to hold it. An unknown right also passes, because
			// CheckMainRight returns false for it.
			return !CheckMainRight(rightID) || BusinessObject.CurrentUserInstance.HasMemberRight(rightID);
		}
		#endregion

		/// <summary>
		/// Sets attribute value without reloading object.
		/// </summary>
		/// <param name="attributeName">Название атрибута</param>
		/// <param name="attributeValue">Значение атрибута</param>
		/// <example>
		/// Для случая временной блокировки это свойство будет составлять
		/// SetTempAttribute(Env.DataFieldAttrLOCKTYPE, OperationType.OP_UPDATE);
		/// Объект при этом должен быть не измененным, и после записи должен остаться без изменений
		/// </example>
		protected void SetTempAttribute(string attributeName, object attributeValue)
		{
			// Adds the column from the entity's attribute when it is missing, writes the value
			// straight into the row and accepts it. This bypasses the attribute callbacks, so the
			// state and the modified flags stay as they were.
			var row = AttributeRow;
			var descTable = row.Table;
			if (!descTable.Columns.Contains(attributeName))
			{
				var attr = Entity.GetAttribute(attributeName);
				DataSetUtils.AddMemberColumn(descTable, attr);
			}
			row.SetRowValue(attributeName, attributeValue);
			row.AcceptChanges();
		}

		protected object DumpAttributes()
		{
			return _attributes.DumpAttributes();
		}
	}
}
