using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

using log4net;

using TalbeVia.Common.Interfaces.CommonTypes.Logging;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils.Queries;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using System.Collections;
using System.Data;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes;


namespace TalbeVia.BusinessObjects.Utils
{
   /// <summary>
	/// Класс списка объектов, реализует все стандартные операции для списков объектов
	/// </summary>
	public class SimpleObjectList : IModifiableRuntimeObjectList, IDocumentViewDocument, IObjectListContent
	{
      private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
      private static readonly IBusinessObject[] _emptySelectList = new IBusinessObject[0];

#region private members
        /// <summary>
        /// Внутренний контроль обновления списка
        /// </summary>
        private bool _processChanging;

        ///<summary>
         /// Контейнер для хранения делегатов со вспомогательной информацией о методе
         /// </summary>
         private readonly DelegateStorage changedEventStorage;
        /// <summary>
        /// Контейнер для хранения делегатов со вспомогательной информацией о методе
        /// </summary>
        private readonly DelegateStorage changingEventStorage;
        /// <summary>
        /// Контейнер для хранения делегатов со вспомогательной информацией о методе
        /// </summary>
        private readonly DelegateStorage deletedEventStorage;
        /// <summary>
        /// Контейнер для хранения делегатов со вспомогательной информацией о методе
        /// </summary>
        private readonly DelegateStorage deletingEventStorage;
        /// <summary>
        /// Контейнер для хранения делегатов со вспомогательной информацией о методе
        /// </summary>
        private readonly DelegateStorage guidChangedEventStorage;
        /// <summary>
        /// Контейнер для хранения делегатов со вспомогательной информацией о методе
        /// </summary>
        protected readonly DelegateStorage addedToListEventStorage;
        /// <summary>
        /// Контейнер для хранения делегатов со вспомогательной информацией о методе
        /// </summary>
        protected readonly DelegateStorage deletedFromListEventStorage;

        #endregion


        #region ObjectLists Members

        #region Properties

        private string loadModeString;

        /// <summary>
        /// Имя операции генерации списка
        /// </summary>
        protected string LoadMode
         {
            get 
            {
               log.Debug("Свойство LoadMode, get");
               return this.loadModeString; 
            }
         }
        
        private readonly string objType;
         
        /// <summary>
        /// Тип объектов списка
        /// </summary>
        public string ItemObjectType
        {
            get
            {
               log.Debug("Свойство ItemObjectType, get");
               return objType;
            }
         }
        
        private string listName;
                 
        /// <summary>
        /// Имя загружаемого списка
        /// </summary>
        public string Name
        {
            get
            {
               log.Debug("Свойство Name, get");
               return listName;
            }
         }

        private IObjectListSupplier supplierRef;

        /// <summary>
        /// Ссылка на поставщика данных для загрузки списка
        /// </summary>
        protected IObjectListSupplier Supplier
        {
            get
            {
               log.Debug("Свойство Supplier, get");
               return this.supplierRef;
            }
         }

        private Guid gobjID;
        /// <summary>
        /// Уникальный ключ списка
        /// </summary>
        public Guid UID
         {
            get
            {
               log.Debug("Свойство ID, get");
               return gobjID; 
            }
         }

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        private long objID;

        /// <summary>
        /// Идентификатор списка
        /// </summary>
        public long ID
        {
            get
            {
               log.Debug("Свойство ID, get");
               return objID;
            }
        }
                
        /// <summary>
        /// Свойство, возвращающее значение, указывающее, имеет ли список зарегистрированных подписчиков на его события
        /// </summary>
        public bool HasSubscribers
        {
            get
            {
                // A load in progress counts as a subscriber, so the list is treated as in use
                // while a load is running. The list-membership events (AddedToList,
                // DeletedFromList) are not taken into account.
                return (changedEventStorage.HasSubscribers == true || changingEventStorage.HasSubscribers == true ||
                   deletedEventStorage.HasSubscribers == true || deletingEventStorage.HasSubscribers == true ||
                   guidChangedEventStorage.HasSubscribers == true || (_loadState != null && _loadState.IsLoading));
            }
        }

      private IEntity _entity;
      private IEntity Entity
      {
         get
         {
            // The entity is resolved once, from the supplier's object type, and cached. If the
            // supplier is not a business object, it stays null and is looked up again on every
            // access.
            if (_entity == null)
            {
               IBusinessObject supObj = this.supplierRef as IBusinessObject;
               if (supObj != null)
               {
                  _entity = rm.GetEntity(supObj.ObjectType);
               }
            }
            return _entity;
         }
      }

      private IRepositoryManager rm;
        /// <summary>
        /// Сущность из репозитария, соответствующая типу объектов списка
        /// </summary>
        public TalbeVia.Repository.IEntity ItemEntity
        {
            get
            {
                // This is looked up in the repository on every call and is not cached, unlike
                // Entity.
                return rm.GetEntity(this.ItemObjectType);
            }
        }

        /// <summary>
        /// Признак наличия удаленных объектов в списке
        /// </summary>
        public virtual bool HasDeletedObjects
        {
            get { return false; }
        }
        #endregion
   	

        /// <summary>
        /// Проверяет, загружен ли список в данном режиме.
        /// </summary>
        /// <param name="name">Имя режима</param>
        /// <returns>Истину, если объект находится в данном режиме</returns>
        public bool IsModeAvailable(string name)
        {
            log.Debug("Свойство AvailableModes, get");
            return name == loadModeString;
        }

        /// <summary>
        /// Проверяет, загружены ли в список все атрибуты указанного режима и дополнительные атрибуты.
        /// </summary>
        /// <param name="loadMode">Имя режима загрузки</param>
        /// <param name="extraMembers">Дополнительные атрибуты</param>
        /// <returns>Истину, если список загружен в данном режиме</returns>
        public bool IsInMode(string loadMode, params string[] extraMembers)
        {
            log.Debug("Метод IsInMode, вход");
            // A list that has been marked changed or is waiting for a reload never counts as
            // loaded in any mode, so callers will reload it instead of reading data that no longer
            // matches the source.
            if (State == ObjectState.Changed || NeedsReload)
            {
                return false;
            }
            if (string.IsNullOrEmpty(loadMode))
            {
                log.Warn("Метод IsInMode, выход, на вход переданы пустые параметры");
                return false;
            }

            // When the supplier is a business object with a repository entity, the check is made
            // field by field against the child description named after this list; otherwise only
            // the mode name is compared.
            if (Entity != null)
            {
                IChild child = Entity.GetChild(Name);
                if (child == null)
                {
                    log.Error("Метод IsInMode, выход, дочерний элемент пуст");
                    return false;
                }
                IEntity childEntity = child.Entity;
                if (childEntity == null)
                {
                    log.Error("Метод IsInMode, выход, сущность дочернего элемента пуста");
                    return false;
                }
                // With no data table there are no columns to check, so the list cannot be in any
                // mode.
                if (_Content == null)
                {
                    log.Debug("Метод IsInMode, таблица данных пуста");
                    return false;
                }

                ICollection<IDataMember> members = childEntity.GetAllGroupMembers(loadMode);
                // The extra member names are merged into a set, so a member that already belongs
                // to the group is checked once. Names the child entity does not know are dropped
                // and do not make the check fail.
                if (extraMembers != null && extraMembers.Length > 0)
                {
                    HashSet<IDataMember> allMembers = new HashSet<IDataMember>();
                    CommonTools.AddAll(allMembers, members);
                    CommonTools.AddAll(allMembers, extraMembers.Select(em => childEntity.GetMember(em)).Where(m => m != null));
                    members = allMembers;
                }

                foreach (IDataMember member in members)
                {
                    // Members that are not attributes have no column of their own in the table, so
                    // they are logged and skipped rather than failing the check.
                    if (!(member is IAttribute))
                    {
                        log.DebugFormat("Метод IsInMode, выход, элемент списка {0} не является атрибутом", member.Name);
                    }
                    else
                    {
                        string memberName = member.Name;
                        // One missing column is enough to fail. For example, a group of three
                        // attributes with two loaded columns returns false.
                        if (!_Content.Columns.Contains(memberName))
                        {
                            log.DebugFormat("Метод IsInMode, выход, атрибут {0} не найден", memberName);
                            return false;
                        }
                    }
                }
                log.Debug("Метод IsInMode, выход, возвращаемое значение: true");
                return true;
            }

            // Without an entity, the list counts as loaded only in the mode it was created with
            // and only while a table is present.
            if (loadModeString == loadMode)
            {
                if (_Content == null || _Content.Rows == null)
                {
                    log.Warn("Метод IsInMode, выход, пустая таблица или таблица без строк");
                    return false;
                }
                log.Debug("Метод IsInMode, выход, возвращаемое значение: true");
                return true;
            }
            log.Debug("Метод IsInMode, выход, данные объекта или списка не находятся в соответствии с данным режимом загрузки");
            return false;
        }

        private bool _needsReload = false;

        /// <summary>
        /// Свойство, указывающее, нуждается ли список в перезагрузке.
        /// </summary>
        public bool NeedsReload
        {
            get { return this._needsReload; }
            set
            {
                // Clearing the flag sets the state field directly to Unchanged, so no StateChanged
                // event is raised for this transition.
                _needsReload = value;
                if (!value)
                {
                    this._state = ObjectState.Unchanged;
                    return;
                }
                // во время изменения списка состояние не выставляется
                if (_processChanging) return;

                State = ObjectState.Changed;
            }
        }

        private ObjectState _state;
        /// <summary>
        /// Свойство, возвращающее текущее состояние списка.
        /// </summary>
        public virtual ObjectState State
        {
            get
            {
                return this._state;
            }
            set
            {
                // The new value is stored even during a change. Only the event is held back, so
                // State always reads the latest value.
                ObjectState old = _state;
                _state = value;
                // не передаём событие во время изменения списка
                if (_processChanging) return;

                // Setting the same state again is normally silent. Only a repeated Changed is
                // passed on, and only when the reload event option allows list events. This lets
                // subscribers hear a second reload request.
                if (old == _state)
                {
                    // повторное событие передаётся только для состояния Changed
                    if (_state != ObjectState.Changed) return;
                    if (!NeedsReloadEventOption.IsListEventEnabled()) return;
                }

                // вышли из состояния Changed - перезагрузка не требуется
                if (old == ObjectState.Changed && _state != old) _needsReload = false;

                if (StateChanged != null)
                {
                    StateChangedEventArgs cea = new StateChangedEventArgs(this, old, value);
                    StateChanged(this, cea);
                }
            }
        }
        /// <summary>
        /// Возникает при изменении состояния списка.
        /// </summary>
        public event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Возникает при загрузке списка
        /// </summary>
        public event EventHandler<LoadingEventArgs> Loading;
        /// <summary>
        /// Вызывает событие Loading для загружаемого списка
        /// </summary>
        public void FireListLoading(GroupAttributes loadMode, ILoadOptions options)
        {
            log.Debug("FireListLoading. вход");
            if (Loading != null)
            {
                Loading(this, new LoadingEventArgs(this, loadMode, options));
            }
            log.Debug("FireListLoading. выход");
        }



        /// <summary>
        /// Возникает после добавления нового объекта в список.
        /// </summary>
        public event EventHandler<ListModifyEventArgs> AddedToList
        {
            add
            {
                log.Debug("Событие AddedToList, add");
                addedToListEventStorage.Add(value);
            }
            remove
            {
                log.Debug("Событие AddedToList, remove");
                addedToListEventStorage.Remove(value);
            }
        }
        /// <summary>
        /// Вызывает событие AddedToList для загружаемого списка
        /// </summary>
        public void FireAddedToList(CompoundKey objectKey)
        {
           log.Debug("FireAddedToList. вход");
           addedToListEventStorage.Invoke(this, new ListModifyEventArgs(objectKey, ModifyOperation.Added));
           log.Debug("FireAddedToList. выход");
        }

        /// <summary>
        /// Возникает после удаления объекта из списка
        /// </summary>
        public event EventHandler<ListModifyEventArgs> DeletedFromList
        {
            add
            {
                log.Debug("Событие DeletedFromList, add");
                deletedFromListEventStorage.Add(value);
            }
            remove
            {
                log.Debug("Событие DeletedFromList, remove");
                deletedFromListEventStorage.Remove(value);
            }
        }
        /// <summary>
        /// Вызывает событие DeletedFromList для загружаемого списка
        /// </summary>
        public void FireDeletedFromList(CompoundKey objectKey)
        {
           log.Debug("FireDeletedFromList. вход");
           deletedFromListEventStorage.Invoke(this, new ListModifyEventArgs(objectKey, ModifyOperation.Deleted));
           log.Debug("FireDeletedFromList. выход");
        }

        /// <summary>
        /// Получает коллекцию объектов, удаленных из данного списка.
        /// </summary>
        /// <returns></returns>
        public virtual IBusinessObject[] GetDeletedObjects()
        {
           return null;
        }
        // создание нового объекта в список
        /// <summary>
        /// Создает новый объект списка указанной сущности. В базовой реализации не поддерживается.
        /// </summary>
        /// <returns></returns>
        public virtual IBusinessObject CreateNewObject(IEntity entity)
        {
           return null;
        }
        /// <summary>
        /// Создает новый объект списка. В базовой реализации не поддерживается.
        /// </summary>
        /// <returns></returns>
        public virtual IBusinessObject CreateNewObject()
        {
           return null;
        }


        /// <summary>
        /// Удаляет объект из списка. В базовой реализации не поддерживается.
        /// </summary>
        /// <param name="obj"></param>
        public virtual bool RemoveObject(IBusinessObject obj)
        {
           return false;
        }
        /// <summary>
        /// Добавляет объект в данный список
        /// </summary>
        /// <param name="obj">Новый объект</param>
        /// <param name="parentList">Имя атрибута - родительского списка. Не задано - добавляется в данный список.</param>
        public virtual bool AddObject(System.Data.DataRow obj, string parentList)
        {
            // Adding is possible only when the container supports the extended supplier interface.
            // Otherwise the row is refused and false is returned.
            if (!(this.Container is IObjectListSupplierEx)) return false;
            // A null parent list name means the row is added to this list.
            if (parentList == null) parentList = this.Name;
            return (this.Container as IObjectListSupplierEx).AddObject(parentList, obj);
        }
        #endregion


        #region События

        /// <summary>
        /// Возникает после изменения списка.
        /// </summary>
        /// <remarks>Вызывается методом EndChange.</remarks>
        public event ViewableEventHandler Changed
        {
           add 
           {
               log.Debug("Событие Changed, add");
               changedEventStorage.Add(value);
           }
           remove 
           {
               log.Debug("Событие Changed, remove");
               changedEventStorage.Remove(value); 
           }
        }


        /// <summary>
        /// Возникает после изменения списка; в аргументах передаётся имя списка.
        /// </summary>
        public event ObjectChangedEventHandler ObjectChanged;

        /// <summary>
        /// Возникает в начале изменения списка.
        /// </summary>
        public event ViewableEventHandler Changing
        {
           add 
           {
               log.Debug("Событие Changing, add");
               changingEventStorage.Add(value); 
           }
           remove 
           {
               log.Debug("Событие Changing, remove");
               changingEventStorage.Remove(value); 
           }
        }


        /// <summary>
        /// Возникает после удаления списка.
        /// </summary>
        public event ViewableEventHandler Deleted
        {
           add 
           {
               log.Debug("Событие Deleted, add");
               deletedEventStorage.Add(value); 
           }
           remove 
           {
               log.Debug("Событие Deleted, remove");
               deletedEventStorage.Remove(value); 
           }
        }


        /// <summary>
        /// Возникает перед удалением списка.
        /// </summary>
        public event ViewableEventHandler Deleting
        {
           add 
           {
               log.Debug("Событие Deleting, add");
               deletingEventStorage.Add(value); 
           }
           remove 
           {
               log.Debug("Событие Deleting, remove");
               deletingEventStorage.Remove(value); 
           }
        }


        /// <summary>
        /// Возникает при изменении глобального идентификатора списка.
        /// </summary>
        public event GuidChangedEventHandler GuidChanged
        {
           add 
           {
               log.Debug("Событие GuidChanged, add");
               guidChangedEventStorage.Add(value); 
           }
           remove 
           {
               log.Debug("Событие GuidChanged, remove");
               guidChangedEventStorage.Remove(value); 
           }
        }
        #endregion


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <exception cref="ArgumentNullException">Выбрасывается при некорректном вызове</exception>
        public SimpleObjectList(IObjectListSupplier supplier, string name, string loadMode, string type, IRepositoryManager repositoryManager)
        {
            // The repository manager is stored before the arguments are checked, and it may be
            // null; code that reads the entity then depends on it.
            log.Debug("Конструктор с четырьмя параметрами, вход");

            this.rm = repositoryManager;

            // Supplier, name, load mode and object type are all required. An empty string is
            // refused just like null.
            if (supplier == null || string.IsNullOrEmpty(loadMode) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
            {
                log.Error("Конструктор с четырьмя параметрами, некорректные входные данные");
                throw new ArgumentNullException();
            }
            
            this.loadModeString = loadMode;
            this.objType = type;
            this.supplierRef = supplier;
            this.listName = name;
            
            // Every event storage is created here, before anything can subscribe, so the event
            // accessors and the Fire methods never find a null storage.
            this.changedEventStorage = new DelegateStorage();
            this.changingEventStorage = new DelegateStorage();
            this.deletedEventStorage = new DelegateStorage();
            this.deletingEventStorage = new DelegateStorage();
            this.guidChangedEventStorage = new DelegateStorage();
            this.addedToListEventStorage = new DelegateStorage();
            this.deletedFromListEventStorage = new DelegateStorage();

            // The list gets a new identifier of its own, and setID derives the matching Guid from
            // it.
            this.setID(TalbeVia.BusinessObjects.Base.GuidGen.NewGuid());


            log.Debug("Конструктор с четырьмя параметрами, выход");
        }



      #region Перезагрузка
      private ILoadState _loadState;
      /// <summary>
      /// Состояние загрузки списка
      /// </summary>
      public ILoadState LoadState
      {
         get
         {
            // The load state is created on first access. HasSubscribers reads the field directly,
            // so before this runs it does not report loading.
            if (_loadState == null)
            {
               _loadState = new ListLoadState();
            }
            return _loadState;
         }
      }

      /// <summary>
      /// Загружает список объектов
      /// </summary>
      /// <param name="beginLoadMode">Режим загрузки</param>
      /// <returns>Результаты выполнения функции</returns>
      /// <exception cref="ExpiredException">Пробрасываемое исключение</exception>
      /// <exception cref="ConnectionException">Пробрасываемое исключение</exception>
      /// <exception cref="RepositoryException">Пробрасываемое исключение</exception>
      /// <exception cref="OperationException">Пробрасываемое исключение</exception>
      /// <exception cref="DataException">Пробрасываемое исключение</exception>
      /// <exception cref="LDException">Пробрасываемое исключение</exception>
      public virtual IAsyncResultEx BeginLoad(string beginLoadMode)
      {
         log.DebugFormat("BeginLoad: listName {0}, beginLoadMode {1}", this.listName, beginLoadMode);
         log.Debug("BeginLoad, return");
         return this.BeginLoad(beginLoadMode, null);
      }

      /// <summary>
      /// Загружает список объектов
      /// </summary>
      /// <param name="loadMode">Режим загрузки</param>
      /// <returns>Результаты выполнения функции</returns>
      /// <exception cref="ExpiredException">Пробрасываемое исключение</exception>
      /// <exception cref="ConnectionException">Пробрасываемое исключение</exception>
      /// <exception cref="RepositoryException">Пробрасываемое исключение</exception>
      /// <exception cref="OperationException">Пробрасываемое исключение</exception>
      /// <exception cref="DataException">Пробрасываемое исключение</exception>
      /// <exception cref="LDException">Пробрасываемое исключение</exception>
      public LoadResults Load(string loadMode)
      {
         log.Debug("Метод Load, вход");

         // This is a synchronous load: the begin handle is executed in place and then finished
         // through the supplier.
         IAsyncResultEx ar = BeginLoad(loadMode);
         if (ar == null)
            return LoadResults.ModeNotSupported;
         ar.Execute();

         return EndLoad(ar);
      }

      /// <summary>
      /// Завершает загрузку списка объектов
      /// </summary>
      /// <param name="handle">Результат начала загрузки</param>
      /// <returns>Результаты выполнения функции</returns>
      /// <exception cref="ExpiredException">Пробрасываемое исключение</exception>
      /// <exception cref="ConnectionException">Пробрасываемое исключение</exception>
      /// <exception cref="RepositoryException">Пробрасываемое исключение</exception>
      /// <exception cref="OperationException">Пробрасываемое исключение</exception>
      /// <exception cref="DataException">Пробрасываемое исключение</exception>
      /// <exception cref="LDException">Пробрасываемое исключение</exception>
      public LoadResults EndLoad(IAsyncResultEx handle)
      {
         log.Debug("Метод EndLoad, вход");
         return this.Supplier.EndLoadList(handle);
      }

      /// <summary>
      /// Загружает список по схеме загрузки
      /// </summary>
      /// <param name="loadSchema">Схема загрузки</param>
      /// <param name="constraint">Ограничения списка</param>
      /// <param name="sync">Признак синхронной загрузки</param>
      /// <param name="asyncCallback">Обратный вызов для асинхронной загрузки</param>
      /// <param name="asyncState">Пользовательская переменная</param>
      public void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
      {
         ((IStandaloneObjectListSupplier)Supplier).LoadList(this, loadSchema, constraint, sync, asyncCallback, asyncState);
      }

      /// <summary>
      /// Синхронно загружает список в указанном режиме с дополнительными атрибутами
      /// </summary>
      /// <param name="loadMode">Режим загрузки</param>
      /// <param name="additionalMembers">Дополнительные атрибуты</param>
      public void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers)
      {
         Load(loadMode, new ListLoadOptions(true, null, additionalMembers), null, null);
      }
      #endregion


        #region Внутренние

        /// <summary>
        /// Копирование списка не поддерживается
        /// </summary>
        public virtual void CopyTo(Array array, int index)
        {
            log.Debug("Метод CopyTo, вход");
            throw new NotSupportedException("Метод CopyTo не поддержан");
        }

        /// <summary>
        /// Количество объектов списка; -1, если данные не загружены, -2, если список требует перезагрузки
        /// </summary>
        public virtual int Count
        {
            get
            {
                log.Debug("Свойство Count, get");
                // Negative values are status codes and not sizes: -1 means there is no data, and
                // -2 means the data is present but stale. Callers must check for these before
                // using the value as a count.
                if (_Content == null || _Content.Rows == null)
                {
                    return -1;
                }
                if (NeedsReload)
                {
                    return -2;
                }
                return _Content.Rows.Count;
            }
        }

        /// <summary>
        /// Признак синхронизированного доступа
        /// </summary>
        public virtual bool IsSynchronized
        {
            get
            {
                log.Debug("Свойство IsSynchronized, get");
                return true;
            }
        }

        /// <summary>
        /// Объект синхронизации
        /// </summary>
        public virtual object SyncRoot
        {
            get
            {
                log.Debug("Свойство SyncRoot, get");
                // This throws when the list has no table, because SyncRoot is taken from the rows
                // of the current table.
                return _Content.Rows.SyncRoot;
            }
        }

        /// <summary>
        /// Начинает изменение списка и вызывает событие Changing
        /// </summary>
        /// <param name="manualEdit">Если истина, в качестве аргумента передаётся ManualEditEventArgs</param>
        public void BeginChange(bool manualEdit)
        {
            log.Debug("Метод BeginChange, вход");
            // The flag is raised before Changing is sent, so state changes made by handlers or
            // during the change do not raise StateChanged until EndChange.
            _processChanging = true;
            ViewableEventArgs args;
            if (manualEdit)
            {
                args = new ManualEditEventArgs(this);
            }
            else
            {
                args = new ViewableEventArgs(this);
            }
            changingEventStorage.Invoke(this, args);
            log.Debug("Метод BeginChange, выход");
        }

        /// <summary>
        /// Завершает изменение списка и вызывает событие Changed
        /// </summary>
        /// <param name="manualEdit">Если истина, в качестве аргумента передаётся ManualEditEventArgs</param>
        public void EndChange(bool manualEdit)
        {
            log.Debug("Метод EndChange, вход");
            // The flag is lowered before Changed is sent. Then a pending reload request is turned
            // into the Changed state, which raises the event that was held back during the change.
            _processChanging = false;
            FireChanged(manualEdit);
            if (NeedsReload)
            {
                State = ObjectState.Changed;
            }
            log.Debug("Метод EndChange, выход");
        }

        /// <summary>
        /// Вызывает события изменения списка, для обновления значений представления
        /// </summary>
        public void ListObjectChanged()
        {
            FireChanged(false);
        }

        /// <summary>
        /// Устанавливает идентификатор списка
        /// </summary>
        /// <param name="objectID">Идентификатор</param>
        public void setID(long objectID)
        {
            log.Debug("Метод setID, вход");
            // The number and the Guid are written under one lock, so readers that take the same
            // lock never see one without the other.
            lock (this)
            {
                objID = objectID;
                gobjID = CommonUtils.ConvertTo<Guid>(objectID);
            }
            log.Debug("Метод setID, выход");
        }

        /// <summary>
        /// Вызывает события Changed и ObjectChanged для загружаемого списка
        /// </summary>
        /// <param name="manualEdit">Если истина, в качестве аргумента передаётся ManualEditEventArgs</param>
        private void FireChanged(bool manualEdit)
        {
           log.DebugFormat("ListObjectChanged. [{0}], object changed events={1}, changed events={2}", this.listName, this.ObjectChanged != null, this.changedEventStorage.HasSubscribers);
           // ObjectChanged is raised in finally, so it is sent even when a Changed handler throws.
           // The exception still propagates after that.
           try
           {
              if (manualEdit)
              {
                 this.changedEventStorage.Invoke(this, new ManualEditEventArgs(this));
              }
              else
              {
                 this.changedEventStorage.Invoke(this, new ViewableEventArgs(this));
              }
           }
           finally
           {
              if (this.ObjectChanged != null)
              {
                 // The event carries the supplier as the changed object and this list's name as
                 // the changed member, so watchers of the owner learn which child list changed.
                 this.ObjectChanged(this, new ObjectChangedEventArgs(this.Supplier as IMultiKeyObject, new string[] { this.listName }));
              }
           }
           log.Debug("ListObjectChanged. выход");
        }

        /// <summary>
        /// Вызывает событие Deleted
        /// </summary>
        public void FireDeleted()
        {
            log.Debug("Метод FireDeleted, вход");
            deletedEventStorage.Invoke(this, new ViewableEventArgs(this));
            log.Debug("Метод FireDeleted, выход");
        }

        /// <summary>
        /// Вызывает событие Deleting
        /// </summary>
        public void FireDeleting()
        {
            log.Debug("Метод FireDeleting, вход");
            deletingEventStorage.Invoke(this, new ViewableEventArgs(this));
            log.Debug("Метод FireDeleting, выход");
        }


        /// <summary>
        /// Возвращает значение указывающее, включен ли режим двойной перезагрузки в данном объекте.
        /// </summary>
        private NeedsReloadEventScope _needsReloadOption = DefaultNeedsReloadEventMode;

        /// <summary>
        /// This is read once per process from the app settings, with List as the default, and it
        /// sets the starting option for every new list.
        /// </summary>
        private static NeedsReloadEventScope _defNeedsReloadOption = AppSettingsHelper.GetAppSettingsEnum<NeedsReloadEventScope>("DoubleNeedsReloadEvent", NeedsReloadEventScope.List);

        /// <summary>
        /// Возвращает значение по умолчанию указывающее, включен ли режим двойной перезагрузки в данном объекте.
        /// Данное значение определяется параметром конфигурации "DoubleNeedsReloadEvent".
        /// </summary>
        public static NeedsReloadEventScope DefaultNeedsReloadEventMode
        {
            get
            {
                return _defNeedsReloadOption;
            }
        }
        /// <summary>
        /// Возвращает значение, указывающее, включен ли режим двойной перезагрузки в данном объекте.
        /// </summary>
        internal NeedsReloadEventScope NeedsReloadEventOption
        {
            get { return this._needsReloadOption; }
            set { this._needsReloadOption = value; }
        }

        /// <summary>
        /// Импортирует данные указанного списка и сбрасывает его данные
        /// </summary>
        /// <param name="list">Импортируемый список</param>
        public virtual void ImportListData(IObjectList list)
        {
            log.DebugFormat("Метод ImportListData, вход. Импортируемый список [{0}]", list);
            // The supplier takes the data first. Only then is the source list's data discarded, so
            // nothing is lost between the two steps.
            Supplier.ImportListData(list);
            IRuntimeObjectList runtimeList = list as IRuntimeObjectList;
            if (runtimeList != null)
            {
                runtimeList.DiscardData();
            }
        }

        /// <summary>
        /// Сбрасывает данные списка и помечает список как изменённый
        /// </summary>
        public bool DiscardData()
        {
            // After the data is dropped, the list is marked Changed. This raises StateChanged,
            // unless a change is in progress or the list is already Changed and the option does
            // not allow a repeated event.
            Supplier.DiscardListData(listName);
            State = ObjectState.Changed;
            return true;
        }

        /// <summary>
        /// Возвращает строковое представление списка
        /// </summary>
        public override string ToString()
        {
            IEntity entity = Entity;
            string name = Name;
            if (entity == null && name == null)
            {
                return base.ToString();
            }
            if (entity == null)
            {
                return name;
            }
            return entity.Name + "." + name;
        }
        #endregion


        #region IDocumentViewDocument Members

        /// <summary>
        /// Возникает после запроса на обновление списка
        /// </summary>
        public event EventHandler<RefreshListArgs> BeforeRefresh
        {
            add
            {
                // The list subscribes to the supplier only while it has subscribers of its own:
                // once for the first handler, and it unsubscribes after the last one is removed.
                if (this._beforeRefresh == null)
                {
                    this.Supplier.BeforeListRefresh += new EventHandler<RefreshListArgs>(FireBeforeRefresh);
                }
                this._beforeRefresh += value;
            }
            remove
            {
                this._beforeRefresh -= value;
                if (this._beforeRefresh == null)
                {
                    // Removing a newly created delegate works because delegates to the same method
                    // on the same instance compare equal.
                    this.Supplier.BeforeListRefresh -= new EventHandler<RefreshListArgs>(FireBeforeRefresh);
                }
            }
        }

        private event EventHandler<RefreshListArgs> _beforeRefresh;
        private void FireBeforeRefresh(object sender, RefreshListArgs e)
        {
           // The supplier raises this event for all its lists; only refreshes aimed at this list
           // are passed on.
           if (!(e.ObjectList == this) || this._beforeRefresh == null) return;
            this._beforeRefresh(this, e);
        }
        
        /// <summary>
        /// Перезагружает объекты в представлениях, содержащих данный список
        /// </summary>
        /// <param name="ids">Ключи загруженных объектов</param>
        public void RefreshObjects(params CompoundKey[] ids)
        {
            Supplier.RefreshObjects(this, true, null, ids, null);
        }
        /// <summary>
        /// Перезагружает объекты в представлениях, содержащих данный список,
        /// асинхронно
        /// </summary>
        /// <param name="state">Пользовательское состояние</param>
        /// <param name="ids">Ключи загруженных объектов</param>
        /// <returns>IAsyncOperationResult с возвращаемыми результатами операции.</returns>
        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, params CompoundKey[] ids)
        {
            return Supplier.RefreshObjects(this, false, state, ids, null);
        }

        /// <summary>
        /// Перезагружает объекты в представлениях, содержащих данный список, используя указанный атрибут в репозитарии
        /// для загрузки по ключу, асинхронно
        /// </summary>
        /// <param name="state">Пользовательское состояние</param>
        /// <param name="ids">Ключи загруженных объектов</param>
        /// <param name="idAttribute">Имя атрибута для определяющего реальный ключ</param>
        /// <returns>IAsyncOperationResult с возвращаемыми результатами операции.</returns>
        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, CompoundKey[] ids, string idAttribute)
        {
            return Supplier.RefreshObjects(this, false, state, ids, idAttribute);
        }
        #endregion

        #region IModifiableRuntimeObjectList Members

        public void EnsureMode(GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            ((IStandaloneObjectListSupplier)Supplier).EnsureListMode(this, loadMode, options, asyncCallback, asyncState);
        }
        #endregion

        #region ListExtensions

        /// <summary>
        /// Выполняет выборку членов объектов списка, соответствующих указанному запросу.
        /// </summary>
        /// <param name="members">Имена загружаемых компонентов.</param>
        /// <param name="query">Строка запроса.</param>
        /// <param name="args">Аргументы запроса.</param>
        /// <returns>Выбранный список объектов.</returns>
        public IList<IDataRow> SelectMembers(string members, string query, params object[] args)
        {
            string[] membersArray = null;
            if (members != null)
            {
                // "a, ,b" becomes { "a", "b" }: parts are trimmed and empty ones are dropped. If
                // nothing is left, the overload below throws.
                string[] array = members.Split(',');

                membersArray = (from string s in array
                                select s.Trim()
                                    into s
                                    where !string.IsNullOrEmpty(s)
                                    select s).ToArray();
            }
            IQueryCriteria queryCriteria = Query.Parse(query, args);
            return SelectMembers(membersArray, queryCriteria, OptionConstants.SEARCH_SETTINGS_DEFAULT);
        }


        /// <summary>
        /// Возвращает экземпляры объектов.
        /// </summary>
        public IList<IDataRow> SelectMembers(string[] members, IQueryCriteria query, ValueCompareOptions options)
        {
            if (members == null || members.Length == 0)
            {
                throw new QueryException(log, "Список запрошенных атрибутов пуст");
            }

            var table = _Content;

            // When there is no table, the supplier is told once through NullContentAccess and the
            // table is read again. If it is still missing, an empty result is returned instead of
            // an error. The other readers below follow the same rule.
            if (table == null)
            {
                Supplier.NullContentAccess(listName);
                table = _Content;
                if (table == null)
                {
                    return new IDataRow[] { };
                }
            }

            // Every requested member must be a column; the first unknown one fails the whole
            // selection before any row is read.
            foreach (string str in members)
            {
                DataColumn column = table.Columns[str];
                if (column == null)
                {
                    throw new QueryException(log, "Атрибут [{0}] не найден в атрибутах списка {1}", str, listName);
                }
            }

            // The returned rows expose only the requested members, matched without regard to
            // letter case.
            HashSet<string> header = new HashSet<string>(members, StringComparer.OrdinalIgnoreCase);
            IEnumerable<DataRow> result;
            if (query == null)
            {
                result = table.Rows.Cast<DataRow>();
            }
            else
            {
                QueryEngine engine = new QueryEngine(query, table, options);
                result = engine.Select();
            }

            return result.Select(r => new DataRowWrapper(r, header)).Cast<IDataRow>().ToList();
        }


        /// <summary>
        /// Выполняет выборку объектов, соответствующих указанному запросу.
        /// </summary>
        /// <param name="query">Строка запроса.</param>
        /// <param name="args">Аргументы запроса.</param>
        /// <returns>Выбранный список объектов.</returns>
        public IList<IBusinessObject> Select(string query, params object[] args)
        {
            IQueryCriteria queryCriteria = Query.Parse(query, args);
            return Select(queryCriteria, OptionConstants.SEARCH_SETTINGS_DEFAULT);
        }
        #endregion


        #region ListExtensionHelpers

        /// <summary>
        /// Возвращает экземпляры объектов.
        /// </summary>
        public IList<IBusinessObject> Select(IQueryCriteria query, ValueCompareOptions options)
        {
            DataTable table = _Content;

            if (table == null)
            {
                Supplier.NullContentAccess(listName);
                table = _Content;
                if (table == null)
                {
                    return _emptySelectList;
                }
            }

            if (query == null)
            {
                // With no query, every object is built now by enumerating the list.
                return this.Cast<IBusinessObject>().ToList();
            }

            QueryEngine engine = new QueryEngine(query, table, options);
            IEnumerable<DataRow> guids = engine.Select();
            IList<DataRow> resultList = new List<DataRow>(guids);
            // Objects for the matching rows are built only when each item is accessed. A row that
            // no longer belongs to this list's table then gives null.
            return new DelayedList<DataRow, IBusinessObject>(resultList, (r) => this[r]);
        }


        /// <summary>
        /// Выполняет выборку значений атрибутов объектов списка, соответствующих указанному запросу.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
        /// <param name="member">Загружаемый атрибут.</param>
        /// <param name="query">Строка запроса.</param>
        /// <param name="args">Аргументы запроса.</param>
        /// <returns>Выбранный список значений атрибутов объектов.</returns>
        public IEnumerable<T> SelectMember<T>(string member, string query, params object[] args)
        {
            IQueryCriteria queryCriteria = Query.Parse(query, args);
            return SelectMember<T>(member, queryCriteria, OptionConstants.SEARCH_SETTINGS_DEFAULT);
        }

        /// <summary>
        /// Выполняет выборку значений атрибутов объектов списка, соответствующих указанному запросу.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
        /// <param name="member">Загружаемый атрибут.</param>
        /// <param name="query">Строка запроса.</param>
        /// <param name="options">Параметры сравнения значений.</param>
        /// <returns>Выбранный список значений атрибутов объектов.</returns>
        public IEnumerable<T> SelectMember<T>(string member, IQueryCriteria query, ValueCompareOptions options)
        {
            DataTable table = _Content;

            if (table == null)
            {
                Supplier.NullContentAccess(listName);
                table = _Content;
                if (table == null)
                {
                    return new T[] { };
                }
            }


            DataColumn column = table.Columns[member];
            if (column == null)
            {
                throw new QueryException(log, "Атрибут [{0}] не найден в атрибутах списка", member);
            }

            IEnumerable<DataRow> guids;
            if (query == null)
            {
                guids = table.Rows.Cast<DataRow>();
            }
            else
            {
                QueryEngine engine = new QueryEngine(query, table, options);
                guids = engine.Select();
            }

            // For long, the dedicated conversion is used, and the boxed result is cast back to T.
            if (typeof(T) == typeof(long))
            {
                return guids.Select(r => CommonUtils.ConvertToLong(r[member])).Cast<T>();
            }
            else
            {
                return guids.Select(r => CommonUtils.ConvertTo<T>(r[member]));
            }
        }
        #endregion


        #region ListExtension, ModelRelated Methods


        /// <summary>
        /// Проверяет, загружен ли атрибут в данные списка.
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <returns></returns>
        public bool IsMemberLoaded(string name)
        {
            if (name == null)
            {
                log.ErrorFormat("IsMemberLoaded, member name is null");
                return false;
            }

            DataTable table = this._Content;
            if (table == null)
            {
                Supplier.NullContentAccess(this.listName);
                table = _Content;
                if (table == null)
                {
                    log.ErrorFormat("IsMemberLoaded, `{0}`: _Content == null", Name);
                    return false;
                }
            }
            return table.Columns.Contains(name);
        }
        #endregion


        #region Aggressive Loading

        public TalbeVia.BusinessObjects.Interfaces.ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint, params string[] additionalMembers)
        {
            return new ListLoadOptions(isSync, constraint, additionalMembers);
        }
        #endregion



        #region IObjectList Members

        /// <summary>
        /// Контейнер списка (поставщик).
        /// </summary>
        public IObjectListContainer Container
        {
            get { return Supplier; }
        }
        #endregion

        #region ICollection Members


        /// <summary>
        /// Проверяет, принадлежит ли строка данных таблице данного списка. Для null возвращает true.
        /// </summary>
        /// <param name="objectData">Экземпляр объекта данных.</param>
        /// <returns>True - если строка принадлежит списку, иначе - false.</returns>
        public bool Contains(DataRow objectData)
        {
           log.Debug("Метод Contains, вход");
           // A null row counts as contained, so the indexer passes null on to the factory. Rows
           // are compared by reference to the current table, so a row from an earlier table of the
           // same list is not contained.
           if (objectData == null || (object)this._Content == objectData.Table)
           {
              return true;
           }
           return false;
        }
        /// <summary>
        /// Проверяет, содержит ли список объект с указанными уникальными ключами.
        /// </summary>
        /// <param name="objectID">Уникальный ключ объекта.</param>
        /// <returns></returns>
        public bool Contains(CompoundKey objectID)
        {
           log.Debug("Метод Contains, вход");
           DataTable table = this._Content;
           if (table == null)
           {
              Supplier.NullContentAccess(this.listName);
              table = this._Content;
              if (table == null) return false;
           }

           // The key is matched against the table's primary key. A table without one cannot be
           // searched this way.
           return table.Rows.Find(DataMergeHelper.ToArray(objectID, table)) != null;
        }

        /// <summary>
        /// Проверяет, содержит ли список объект с указанными уникальными ключами.
        /// </summary>
        /// <param name="objectRef">Объект</param>
        /// <returns></returns>
        public bool Contains(IBusinessObject objectRef)
        {
            if (objectRef == null) return false;
            return Contains(objectRef.ModelKey);
        }

        #endregion

        #region IObjectListContent Members

        /// <summary>
        /// Свойство, содержащее кэш данных списка
        /// </summary>
        protected virtual DataTable _Content
        {
            get
            {
                log.Debug("Свойство Content, get");
                // The table is never held by the list. It is fetched from the supplier by list
                // name on every access, so it can differ between two reads.
                return Supplier.GetListTable(this.listName);
            }
        }


        DataTable IObjectListContent.Content
        {
            get { return _Content; }
        }

        #endregion

        #region IObjectListSchema Members

        /// <summary>
        /// Возвращает схему загрузки списка
        /// </summary>
        public ISchemaProvider Schema
        {
            get 
            {
                log.Debug("Свойство Schema, get");
                return Supplier.GetListSchema(this.listName); 
            }
        }
        #endregion

        #region Indexators

        /// <summary>
        /// Возвращает объект списка по строке данных.
        /// </summary>
        /// <param name="objectData">Строка данных объекта</param>
        /// <returns>Объект списка или null, если строка не принадлежит списку</returns>
        public virtual IBusinessObject this[DataRow objectData]
        {
            get
            {
                log.Debug("Индексер, get");
                if (Contains(objectData))
                {
                   IBusinessObject obj = Supplier.Factory.GetBusinessObject(objectData, this.ItemObjectType);
                   AddContainer(obj);
                   return obj;
               }
               return null;
            }
        }

        private void AddContainer(IBusinessObject obj)
        {
            IContained contained = obj as IContained;
            if (contained != null)
            {
                // The object is linked to the supplier through the child description named after
                // this list. When the supplier is not a business object, Entity is null and no
                // child description is passed.
                IEntity entity = Entity;
                contained.AddContainer(supplierRef, entity != null ? entity.GetChild(listName) : null);
            }
        }


        /// <summary>
        /// Возвращает объект списка по заданному значению идентификатора.
        /// </summary>
        /// <param name="objectID">Уникальный ключ объекта данных.</param>
        /// <returns>Объект списка или null, если объект не найден</returns>
        public virtual IBusinessObject this[CompoundKey objectID]
        {
            get 
            {
               DataTable content = this._Content;
               if (content == null)
               {
                  Supplier.NullContentAccess(this.listName);
                  content = this._Content;
                  if (content == null)
                  {
                     log.ErrorFormat("this[CompoundKey], `{0}`: _Content == null", this.Name);
                     return null;
                  }
               }

               DataRow row = content.Rows.Find(DataMergeHelper.ToArray(objectID, content));
               if (row == null)
               {
                  log.DebugFormat("this[CompoundKey], `{0}`: объект {1} не найден", Name, objectID);
                  return null;
               }
               return this[row];
            }
        }
        /// <summary>
        /// Возвращает перечислитель объектов списка
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator<IBusinessObject> GetEnumerator()
        {
           log.Debug("Метод GetEnumerator, вход");
           // The supplier is told about the missing table before the enumerator is created, so it
           // has a chance to supply data first.
           if (this._Content == null)
           {
              Supplier.NullContentAccess(this.listName);
           }
            return new ObjectListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
         {
            return this.GetEnumerator();
         }
        #endregion

        #region IMultiRefKey Members

        string[] IMultiKeyObject.KeyNames
        {
            // The list's model key is its generated Guid, exposed under the single key name "ID".
            get { return new string[] { "ID" }; }
        }

        CompoundKey IMultiKeyObject.ModelKey
        {
            get { return UID; }
        }
        #endregion

        /// <summary>
        /// Загружает необходимые данные для списка
        /// </summary>
        /// <param name="group">Пользовательская группа для загрузки</param>
        /// <param name="options">Параметры загрузки</param>
        /// <param name="asyncCallback">Обратный вызов для асинхронной загрузки</param>
        /// <param name="asyncState">Пользовательская переменная</param>
        public void Load(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            ((IStandaloneObjectListSupplier)Supplier).LoadList(this, group, options, asyncCallback, asyncState);
        }


        /// <summary>
        /// Загружает список объектов
        /// </summary>
        /// <param name="loadMode">Режим загрузки</param>
        /// <param name="constraint">Ограничения отображения списка</param>
        /// <exception cref="ExpiredException">Пробрасываемое исключение</exception>
        /// <exception cref="ConnectionException">Пробрасываемое исключение</exception>
        /// <exception cref="RepositoryException">Пробрасываемое исключение</exception>
        /// <exception cref="OperationException">Пробрасываемое исключение</exception>
        /// <exception cref="DataException">Пробрасываемое исключение</exception>
        /// <exception cref="LDException">Пробрасываемое исключение</exception>
        public LoadResults Load(string loadMode, IConstraint constraint)
        {
            log.Debug("Метод Load, вход");

            IAsyncResultEx ar = BeginLoad(loadMode, constraint);
            if (ar == null)
                return LoadResults.ModeNotSupported;
            ar.Execute();

            return EndLoad(ar);
        }

        /// <summary>
        /// Загружает список объектов
        /// </summary>
        /// <param name="beginLoadMode">Режим загрузки</param>
        /// <param name="constraint">Ограничения отображения списка</param>
        /// <returns>Результат операции</returns>
        public virtual IAsyncResultEx BeginLoad(string beginLoadMode, IConstraint constraint)
        {
            log.Debug("Метод BeginLoad, вход");
            // The constraint is bound to the item entity before the supplier sees it.
            if (constraint != null)
            {
                constraint.SetEntity(ItemEntity);
            }
            log.Debug("Метод BeginLoad, выход");

            return Supplier.BeginLoadList(this, beginLoadMode, constraint);
        }


        /// <summary>
        /// Синхронно обеспечивает загрузку списка в указанном режиме.
        /// </summary>
        /// <param name="loadMode">Группа атрибутов для загрузки.</param>
        public void EnsureMode(GroupAttributes loadMode)
        {
           EnsureMode(loadMode, ListLoadOptions.Sync, null, null);
        }
	}
}
