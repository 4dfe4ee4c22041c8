/*
 * Abstract base for a business object that is itself a list entity. It extends DataIntegratorImpl
 * and forwards nearly every list operation to an inner runtime list, which it finds through the
 * base indexer under this object's Name: loading, refresh, selection, membership, enumeration,
 * creation and modification events. Name comes from the subclass's ListName, so that value must be
 * ready before any forwarding member is used. Initialize requires the inner list to be modifiable
 * and stamps it with this object's ID. The load, load-mode and member-check overrides treat the
 * child member named ListName specially, and rights checks go through the container's parent
 * business object or the RIGHTOBJECTS list.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.Base
{
    /// <summary>
    /// Базовый класс для открытых списковых сущностей.
    /// </summary>
    [EntityNameAttribute("OBJECTLIST")]
    public abstract class ObjectList :
        DataIntegratorImpl,
        IModifiableRuntimeObjectList
    {
        /// <summary>
        /// A single static logger serves every instance of every subclass, because it is resolved
        /// once for the ObjectList type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Компоненты из таблицы

        /// <summary>
        /// The table behind the inner list, pulled out through the IObjectListExtender helper. Each
        /// read resolves InternalList again, so it always reflects the list the base currently
        /// holds under Name.
        /// </summary>
        protected DataTable _Content 
        {
            get 
            {
                log.Debug("Свойство Content, get");

                return IObjectListExtender._GetContent(InternalList);
            }
        }

        /// <summary>
        /// Calls base[Name] explicitly and not this[Name]. The override below returns this for the
        /// own name, so going through it would hand back the wrapper, and every forwarded call
        /// would then recurse into itself.
        /// </summary>
        protected IRuntimeObjectList InternalList
        {
            get
            {
                log.Debug("Свойство InternalList, get");

                return base[Name];
            }
        }
	
        #endregion

        #region Методы и свойства класса IObjectListBase

        public bool IsMemberLoaded(string name)
        {
            return InternalList.IsMemberLoaded(name);
        }

        public ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint, params string[] additionalMembers)
        {
            return InternalList.CreateLoadOptions(isSync, constraint, additionalMembers);
        }

        public void RefreshObjects(params CompoundKey[] ids)
        {
            InternalList.RefreshObjects(ids);
        }

        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, params CompoundKey[] ids)
        {
            return InternalList.RefreshObjectsAsync(state, ids);
        }

        public IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, CompoundKey[] ids, string idAttribute)
        {
            return InternalList.RefreshObjectsAsync(state, ids, idAttribute);
        }

        #endregion //Методы и свойства класса IObjectListBase

        #region Методы и свойства класса IDiscardable

        public bool DiscardData()
        {
            return InternalList.DiscardData();
        }

        #endregion

        #region Методы и свойства класса IObjectListContainer

        /// <summary>
        /// Ссылка на контейнер объекта. Если объект - независимая сущность, вернет this.
        /// </summary>
        public virtual IObjectListContainer Container
        {
            get 
            {
                log.Debug("Свойство Container, get");

                // An ObjectList is its own container unless a subclass overrides this property.
                return this;
            }
        }

        /// <summary>
        /// Explicit IObjectListContent implementation; it exposes the same table as _Content
        /// without making it public on the class.
        /// </summary>
        DataTable IObjectListContent.Content
        {
            get { return _Content; }
        }

        #endregion //Методы и свойства класса IObjectListContainer

        #region Методы и свойства класса IObjectList

        /// <summary>
        /// Имя списка.
        /// </summary>
        /// 
        public virtual string Name
        {
            get
            {
                log.Debug("Свойство Name, get");

                // Name is also the key InternalList uses, so overriding Name changes which inner
                // list every forwarded member talks to.
                return ListName;
            }
        }

        protected abstract string ListName { get; }

        /// <summary>
        /// Сведения о контейнере, в который попадают объекты, создаваемые в списке: сущность и имя этого списка.
        /// </summary>
        protected virtual ContainerInfo GetContainerInfo()
        {
            // New objects created in the list are attributed to this entity and to the list under
            // its current Name.
            return new ContainerInfo { EntityName = EntityName, ListName = Name };
        }
        
        /// <summary>
        /// Возвращает схему данных списка. Если схема неизвестна, возвращается null.
        /// </summary>
        /// 
        public virtual ISchemaProvider Schema
        {
            get
            {
                log.Debug("Свойство Schema, get");

                return InternalList.Schema;
            }
        }
        
        /// <summary>
        /// Доступ к объекту списка по строке данных.
        /// </summary>
        /// 
        /// <param name="objectData">Строка данных объекта.</param>
        /// 
        public virtual IBusinessObject this[DataRow objectData]
        {
            get
            {
                log.Debug("Свойство this[DataRow], get");

                return InternalList[objectData];
            }
        }

        /// <summary>
        /// Доступ к объекту списка по уникальному идентификатору.
        /// </summary>
        /// 
        /// <size>O(1)</size>
        public virtual IBusinessObject this[CompoundKey objectID]
        {
            get
            {
                log.Debug("Свойство this[Guid], get");

                return InternalList[objectID];
            }
        }
        #endregion //Методы и свойства класса IObjectList

        #region Методы и свойства класса IObjectListBase

        public ILoadState LoadState
        {
            get 
            {
                return InternalList.LoadState;
            }
        }

        /// <summary>
        /// When the requested name is this list's own name, the caller gets the wrapper and not the
        /// inner list, so outside code always goes through the overrides here. For example, with
        /// ListName "ITEMS", this["ITEMS"] returns this object, while this["RIGHTOBJECTS"] goes to
        /// the base lookup.
        /// </summary>
        public override IRuntimeObjectList this[string listName]
        {
            get 
            {
                log.Debug("Свойство this[string], get");

                if (listName == Name)
                    return this;

                return base[listName];
            }
        }

        /// <summary>
        /// Тип объектов списка.
        /// </summary>
        /// 
        public string ItemObjectType { get { return InternalList.ItemObjectType;  } }

        /// <summary>
        /// Позволяет асинхронно загрузить объекты списка.
        /// </summary>
	
        public virtual IAsyncResultEx BeginLoad(string loadMode, IConstraint constraint)
        {
            // Unlike Load, this forwards a null constraint without checking it.
            return InternalList.BeginLoad(loadMode, constraint);
        }

        /// <summary>
        /// Загружает список объектов с указанными ID.
        /// </summary>
        public virtual LoadResults Load(string loadMode, IConstraint constraint)
        {
            // A null constraint is rejected here, before the inner list is called.
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            return InternalList.Load(loadMode, constraint);
        }

        /// <summary>
        /// Shared load routine for subclasses. It picks one of two paths depending on what the
        /// schema asks for. If a callback is given, it is raised once the chosen path finishes or
        /// fails.
        /// </summary>
        protected void DefaultLoad(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            // This path applies when the schema requests only the Members group with exactly one
            // child, and that child is this list. Any other schema, including a null one, takes
            // the general path.
            if(loadSchema != null && 
                loadSchema.EntityGroup == GroupAttributes.Members &&
                loadSchema.ChildsByName != null &&
                loadSchema.ChildsByName.Count == 1 &&
                loadSchema.ChildsByName.ContainsKey(ListName))
            {
                // The object's own data is loaded synchronously with no callback, so State is
                // settled before the decision below, whatever sync mode the caller asked for.
                base.Load(loadSchema, constraint, true, null, null);
                
                // The inner list is loaded with the caller's sync mode and callback only while the
                // object is in the Default state.
                if (State == ObjectState.Default)
                    InternalList.Load(loadSchema, constraint, sync, asyncCallback, asyncState);
            }
            else
            {
                // General path: the base loads with the caller's own sync mode and callback. After
                // that, and only in the Default state, the members of the requested group are
                // loaded through LoadGeneric.
                base.Load(loadSchema, constraint, sync, asyncCallback, asyncState);

                if (State == ObjectState.Default)
                {
                    try
                    {
                        if (loadSchema != null)
                            LoadGeneric(loadSchema.EntityGroup, loadSchema.EntityMembersName);
                    }
                    catch (Exception ex)
                    {
                        // When a callback was supplied, a failure is logged and reported through
                        // the callback with the exception. The early return keeps the success
                        // callback at the end from also firing. Without a callback, the exception
                        // is rethrown unchanged.
                        if (asyncCallback != null)
                        {
                            log.Warn("DefaultLoad", ex);
                            asyncCallback(this, new AsyncLoadEventArgs(true, asyncState, ex));
                            return;
                        }
                        else
                            throw;
                    }
                }
            }
            // Success notification for both paths: completed flag, the caller's state and no
            // error.
            if (asyncCallback != null)
                asyncCallback(this, new AsyncLoadEventArgs(true, asyncState, null));
        }

        /// <summary>
        /// Загружает список объектов с указанными ID.
        /// </summary>
        public void Load(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            // Unlike DefaultLoad, this overload skips the base object entirely and loads only the
            // inner list.
            InternalList.Load(group, options, asyncCallback, asyncState);
        }

        /// <summary>
        /// Завершает операцию асинхронной загрузки объектов списка.
        /// </summary>
        /// 
        /// <param name="handle">Имя операции.</param>
        /// 
        /// <returns>см. <see cref="IObjectList.EndLoad" /></returns>
        /// 
	
        public override LoadResults EndLoad(IAsyncResultEx handle)
        {
            // A handle whose target model key differs from this object's UID is logged as an error
            // and finished through EndLoadList. Only handles that target this object reach
            // base.EndLoad.
            if (handle.Target.ModelKey != UID)
            {
                log.Error("Некорректный менеджер загрузки");
                return EndLoadList(handle);
            }

            return base.EndLoad(handle);
        }

        /// <summary>
        /// Возвращает схему объектов списка, т.е. схему сущности, представленной списком.
        /// </summary>
        /// 
        /// <seealso cref="IObjectList.ItemEntity" />
        public IEntity ItemEntity { get { return InternalList.ItemEntity; } }

        /// <summary>
        /// Explicit interface property; both reading and writing act on the inner list's flag.
        /// </summary>
        bool IObjectListBase.NeedsReload 
        {
            get
            {
                return InternalList.NeedsReload;
            }
            set { InternalList.NeedsReload = value; }
        }

        #endregion //Методы и свойства класса IObjectListBase

        #region Реализация IRuntimeObjectList

        public void EnsureMode(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            InternalList.EnsureMode(group, options, asyncCallback, asyncState);
        }

        public IList<IBusinessObject> Select(string query, params object[] args)
        {
            return InternalList.Select(query, args);
        }

        public IList<IBusinessObject> Select(IQueryCriteria query, ValueCompareOptions options)
        {
            return InternalList.Select(query, options);
        }

        public IList<IDataRow> SelectMembers(string[] members, IQueryCriteria query, ValueCompareOptions options)
        {
            return InternalList.SelectMembers(members, query, options);
        }

        public IList<IDataRow> SelectMembers(string members, string query, params object[] args)
        {
            return InternalList.SelectMembers(members, query, args);
        }

        public IEnumerable<T> SelectMember<T>(string member, IQueryCriteria query, ValueCompareOptions options)
        {
            return InternalList.SelectMember<T>(member, query, options);
        }

        public IEnumerable<T> SelectMember<T>(string member, string query, params object[] args)
        {
            return InternalList.SelectMember<T>(member, query, args);
        }

        public event EventHandler<RefreshListArgs> BeforeRefresh
        {
            add { InternalList.BeforeRefresh += value; }
            remove { InternalList.BeforeRefresh -= value; }
        }

        #endregion

        #region Методы и свойства класса ICollection

        /// <summary>
        /// Количество объектов в списке.
        /// </summary>
        /// <remarks>
        /// Метод может вернуть неправильное значение, если список
        /// не загружен или загружена только часть объектов этого типа.
        /// </remarks>
        /// <returns>
        /// Количество объектов, хранящихся в списке.
        /// </returns>
        ///
        
        public virtual int Count
        {
            get 
            {
                log.Debug("Свойство Count, get");

                // Taken from the non-generic ICollection view of the inner list.
                int count = ((ICollection)InternalList).Count;

                // A negative count is returned as is and does not get new objects added to it.
                // GetObjectRights treats a negative count as a signal to load the list.
                if (count < 0)
                    return count;

                // Objects created but not yet part of the inner list are added under the inner
                // list's name. For example, 5 loaded objects plus 2 new ones under that name give
                // 7.
                return count + CountNewObjects(InternalList.Name);
            }
        }

        /// <summary>
        /// Признак синхронизированного доступа к списку.
        /// </summary>
        public virtual bool IsSynchronized
        {
            get 
            {
                log.Debug("Свойство IsSynchronized, get");

                return ((ICollection)InternalList).IsSynchronized; 
            }
        }

        /// <summary>
        /// Объект синхронизации.
        /// </summary>
        /// 
        /// <returns>Объект синхронизации.</returns>
        ///
        public virtual object SyncRoot
        {
            get 
            {
                log.Debug("Свойство SyncRoot, get");

                return ((ICollection)InternalList).SyncRoot; 
            }
        }

        #endregion //Методы и свойства класса ICollection

        #region Клиентские свойства и методы

        /// <summary>
        /// The as-cast yields null when the inner list is not modifiable. The creating, removing
        /// and event members below use it without a null check and rely on Initialize having
        /// confirmed the cast.
        /// </summary>
        protected IModifiableRuntimeObjectList ModifiableList
        {
            get
            {
                return InternalList as IModifiableRuntimeObjectList;
            }
        }

        #endregion //Клиентские свойства и методы



        #region Конструкторы

        /// <summary>
        /// Конструктор списка на основе строки данных.
        /// </summary>
        ///
		/// <param name="objectData">Строка данных - см. <see cref="DataRow" />.</param>
        protected ObjectList(DataRow objectData) : base(objectData)
        {
        }

        /// <summary>
        /// Конструктор списка на основе строки данных.
        /// </summary>
        ///
        /// <param name="objectData">Строка данных - см. <see cref="DataRow" />.</param>
        /// 
        protected ObjectList(DataRow objectData, bool initializeObject) : base(objectData, initializeObject)
        {
        }

        /// <summary>
        /// Конструктор списка по уникальному идентификатору.
        /// </summary>
        /// 
        /// <param name="objectID">Уникальный идентификатор объекта.</param>
        /// 
        protected ObjectList(long objectID)
            : base(objectID)
        {
        }

        /// <summary>
        /// Конструктор списка по уникальному идентификатору.
        /// </summary>
        /// 
        /// <param name="objectID">Уникальный идентификатор объекта.</param>
        /// 
        protected ObjectList(long objectID, bool initializeObject)
            : base(objectID, initializeObject)
        {
        }

        #endregion //Конструкторы

        #region Методы и свойства класса ICollection

        /// <summary>
        /// Определяет, содержится ли объект в данном списке объектов.
        /// </summary>
        /// <returns>Возвращаемое значение true если объект найден, false в противном случае.</returns>
        ///
        /// <param name="objectRef">Проверяемый объект.</param>
        /// 
        public virtual bool Contains(IBusinessObject objectRef)
        {
            log.Debug("Метод Contains(IBusinessObject)");

            return InternalList.Contains(objectRef);
        }

        /// <summary>
        /// Определяет, содержится ли объект в данном списке объектов.
        /// </summary>
        /// <returns>Возвращаемое значение true если объект найден, false в противном случае.</returns>
        ///
        /// <param name="objectData">Проверяемый объект.</param>
        /// 
        public virtual bool Contains(DataRow objectData)
        {
            log.Debug("Метод Contains(DataRow)");

            return InternalList.Contains(objectData);
        }

        /// <summary>
        /// Определяет, содержится ли объект в данном списке объектов.
        /// </summary>
        /// <returns>Возвращаемое значение true если объект с указанным ID найден, false в противном случае.</returns>
        ///
        /// <param name="objectID">Уникальный идентификатор проверяемого объекта.</param>
        /// 
        public virtual bool Contains(CompoundKey objectID)
        {
            log.Debug("Метод Contains(Guid)");

            return InternalList.Contains(objectID);
        }

        #endregion //Методы и свойства класса ICollection

        /// <summary>
        /// Base initialization has to run first. Only then is the inner list fetched and required
        /// to be modifiable, and a LoggedException is thrown if it is not.
        /// </summary>
        protected override void Initialize()
        {
            log.Debug("Метод Initialize, вход");

            base.Initialize();

            IModifiableRuntimeObjectList internalList = InternalList as IModifiableRuntimeObjectList;
            if (internalList == null)
                throw new LoggedException("Список не инициализирован", log);

            // Gives the inner list this object's ID. It calls the inner list directly, not through
            // this class's explicit setID.
            internalList.setID(ID);

            log.Debug("Метод Initialize, выход");
        }

        // Проверяет, нужна ли повторная обработка приходящего потока данных
        protected override bool IsListAffected(string listName, DataSet data)
        {
            // Incoming data under this list's own name never counts as affected, whatever the
            // DataSet holds. For example, with ListName "ITEMS", IsListAffected("ITEMS", data) is
            // always false, while "OTHER" is decided by the base.
            log.Debug("Метод IsListAffected");

            // Если это другой список, обрабатываем как обычно
            return (listName != ListName && base.IsListAffected(listName, data));
        }

        public override bool IsModeAvailable(string mode)
        {
            // A mode is available if the inner list supports it. Only when it does not is the base
            // asked, so the two sets of modes are combined.
            if (InternalList != null &&
                ((ILoadable)InternalList).IsModeAvailable(mode))
            {
                return true;
            }

            return base.IsModeAvailable(mode);
        }

        protected override void FillLoadModesArray(HashSet<string> loadModes)
        {
            log.Debug("Метод FillLoadModesArray, вход");

            // The groups of the entity's child member named ListName are added first, with
            // duplicates skipped. If the entity has no such child, only the base's modes end up in
            // the set.
            IChild listMember = Entity.GetChild(ListName);
            if (listMember != null)
                foreach (string group in listMember.Groups)
                    if (!loadModes.Contains(group))
                        loadModes.Add(group);

            base.FillLoadModesArray(loadModes);

            log.Debug("Метод FillLoadModesArray, выход");
        }

        ///<summary>
        ///Проверяет член объекта на наличие у клиента прав на его чтение.
        ///</summary>
        ///<returns>Возвращает true, если чтение разрешено. В противном случае - false</returns>
        protected override bool CheckMember(IDataMember dataMember, string loadMode)
        {
            log.Debug("Метод CheckMember");

            // This branch applies only to a child member carrying this list's name; every other
            // member is judged by the base.
            if (dataMember is IChild && dataMember.Name == ListName)
            {
                // есть, смотрим как в ней мод для списка
                string listMode = GetListItemLoadMode(dataMember.Name, loadMode);
                // мод не задан, не удалось определить, отправляем
                if (string.IsNullOrEmpty(listMode))
                    return true;

                // Если объект уже и так загружен в переданном режиме, то нет
                // необходимости заново запрашивать его за те же ресурсы
                // И объекта может и вовсе не существовать (перед отправкой
                // не проверяем - удален он или нет)
                return ((ILoadable)InternalList).IsInMode(listMode);
            }

            return base.CheckMember(dataMember, loadMode);
        }

        /// <summary>
        /// Creating an object is checked as an UPDATE right, with CREATE as the sub-action; the
        /// comparison ignores case. For example, "create" becomes ("UPDATE", "create"), while
        /// "DELETE" is passed as ("DELETE", "DELETE").
        /// </summary>
        protected override bool CheckActionRights(string action)
        {
            bool create = string.Equals(action, "CREATE", StringComparison.OrdinalIgnoreCase);
            string mainAction = create ? "UPDATE" : action;
            return CheckActionRights(mainAction, action);
        }
        
        protected virtual bool CheckActionRights(string mainAction, string subAction)
        {
            // Rights are judged against the business object that owns the containing list. A
            // container that is not an IBusinessObject means no rights, and false is returned.
            var parentBO = ContainerList.Container as IBusinessObject;

            if (parentBO == null)
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Метод CheckActionRights('{0}', '{1}'), у объекта '{2}' (ID={3}) нет контейнера! Возвращаем false.", mainAction, subAction, EntityName, UID);

                return false;
            }

            // The data source receives this object's model key and entity name, the sub-action,
            // the parent's key and type, and the fixed area "DOCUMENTS".
            return BusinessObject.DataSource.CheckActionRights(mainAction, ModelKey, EntityName, subAction, parentBO.ModelKey, parentBO.ObjectType, "DOCUMENTS");
        }

        protected IObjectList GetObjectRights()
        {
            // The cast requires this object to be an ObjectListContainer at run time; if it is
            // not, an InvalidCastException is thrown.
            IObjectList rightTable = ((ObjectListContainer)this)["RIGHTOBJECTS"];

            // A negative count marks the rights list as not yet loaded. It is then loaded through
            // the Members group, except while the object is still being created.
            if (rightTable.Count < 0 && State != ObjectState.Creating)
            { 
                // Это нужно, чтобы избежать дополнительного запроса RIGHTOBJECTS для режима полной загрузки.
                LoadGeneric(GroupAttributes.Members, rightTable.Name);
            }

            return rightTable;
        }

        protected RightCheckResult CheckRightObject(Guid rightID, Guid memberID)
        {
            // Looks up the pair of member ID and right ID in the object's rights list and returns
            // one of three results.
            IObjectList rightTable = GetObjectRights();
            if (rightTable != null)
            {
                //Идем по списку
                IQueryBuilder query = rightTable.Where("MemberID", memberID).Eq("RightID", rightID);
                // No row matches both IDs, so the right is neither granted nor denied here.
                if (query.Count == 0)
                    return RightCheckResult.NoMatch;

                // Only the first matching row counts. A DenyRight value of "-" denies the right,
                // and any other value, including an empty one, grants it.
                if (query[0].Attributes.GetString("DenyRight") == "-")
                    return RightCheckResult.Denied;

                return RightCheckResult.Granted;
            }

            // A missing rights list is logged with this object's key and treated like no match.
            log.Error("CheckRightObject: RightTable==null, id="+ModelKey);

            return RightCheckResult.NoMatch;
        }
        
        #region Обратные вызовы класса ICollection (реализации интерфейсов в наследнике)

        ///<summary>
        ///Производит копирование списка объектов в заранее заданный одномерный массив.
        ///</summary>
        ///<param name="array">Пarray где копируется ObjectInfoList. </param>
        ///<param name="index">Индекс массива array с которого начинает копирование элементов ObjectInfoList.</param>
        ///
        public virtual void CopyTo(Array array, int index)
        {
            log.Debug("Метод CopyTo");
            
            // Copying is done entirely by the inner list, so any objects it does not hold are not
            // included.
            InternalList.CopyTo(array, index);
        }

        ///<summary>
        ///Возвращает перечислитель
        ///</summary>
        ///<returns>Возвращает(System.Collections.IEnumerator) объект перечислителя
        ///курсор для перебора объектов коллекции ObjectInfoList.</returns>
        ///
        IEnumerator<IBusinessObject> IEnumerable<IBusinessObject>.GetEnumerator()
        {
            log.Debug("Метод GetEnumerator");

            // Both enumerators, this explicit generic one and the public non-generic one, come
            // from the same inner list.
            return InternalList.GetEnumerator();
        }

        /// <summary>
        /// Возвращает перечислитель
        /// </summary>
        /// <returns>Возвращает(System.Collections.IEnumerator) объект перечислителя
        /// курсор для перебора объектов коллекции ObjectInfoList.</returns>
        ///
        public virtual IEnumerator GetEnumerator()
        {
            log.Debug("Метод GetEnumerator");

            return InternalList.GetEnumerator();
        }

        #endregion //Обратные вызовы класса ICollection (реализации интерфейсов в наследнике)

        /// <summary>
        /// The creating, removing and adding members forward to ModifiableList and depend on the
        /// inner list still being modifiable.
        /// </summary>
        public IBusinessObject CreateNewObject()
        {
            return ModifiableList.CreateNewObject();
        }

        public IBusinessObject CreateNewObject(IEntity entity)
        {
            return ModifiableList.CreateNewObject(entity);
        }

        public bool RemoveObject(IBusinessObject obj)
        {
            return ModifiableList.RemoveObject(obj);
        }
        public bool AddObject(DataRow obj, string parentList)
        {
            return ModifiableList.AddObject(obj, parentList);
        }

        /// <summary>
        /// Static helper that drops a list's content table from its owning DataSet, so later reads
        /// of the content no longer find it. A list with no content is left untouched.
        /// </summary>
        public static void Invalidate(IObjectList list)
        {
            var content = IObjectListExtender._GetContent(list);
            if (content != null)
            {
                content.DataSet.Tables.Remove(content);
            }
        }

        #region IModifiableRuntimeObjectList Members

        /// <summary>
        /// The explicit IModifiableRuntimeObjectList members below, properties, events and methods,
        /// all forward to the inner list. Event subscriptions are stored there, not on this object.
        /// </summary>
        bool IModifiableRuntimeObjectList.HasDeletedObjects
        {
            get { return ModifiableList.HasDeletedObjects; }
        }

        bool IModifiableRuntimeObjectList.HasSubscribers
        {
            get { return ModifiableList.HasSubscribers; }
        }

        event EventHandler<LoadingEventArgs> IModifiableRuntimeObjectList.Loading
        {
            add { ModifiableList.Loading += value; }
            remove { ModifiableList.Loading -= value; }
        }

        event EventHandler<ListModifyEventArgs> IModifiableRuntimeObjectList.AddedToList
        {
            add { ModifiableList.AddedToList += value; }
            remove { ModifiableList.AddedToList -= value; }
        }

        event EventHandler<ListModifyEventArgs> IModifiableRuntimeObjectList.DeletedFromList
        {
            add { ModifiableList.DeletedFromList += value; }
            remove { ModifiableList.DeletedFromList -= value; }
        }

        IBusinessObject[] IModifiableRuntimeObjectList.GetDeletedObjects()
        {
            return ModifiableList.GetDeletedObjects();
        }

        void IModifiableRuntimeObjectList.BeginChange(bool manualEdit)
        {
            ModifiableList.BeginChange(manualEdit);

        }

        void IModifiableRuntimeObjectList.EndChange(bool manualEdit)
        {
            ModifiableList.EndChange(manualEdit);
        }

        void IModifiableRuntimeObjectList.ListObjectChanged()
        {
            ModifiableList.ListObjectChanged();
        }

        void IModifiableRuntimeObjectList.setID(long objectID)
        {
            ModifiableList.setID(objectID);
        }

        void IModifiableRuntimeObjectList.FireListLoading(GroupAttributes loadMode, ILoadOptions options)
        {
            ModifiableList.FireListLoading(loadMode, options);
        }

        void IModifiableRuntimeObjectList.FireAddedToList(CompoundKey objectKey)
        {
            ModifiableList.FireAddedToList(objectKey);
        }

        void IModifiableRuntimeObjectList.FireDeletedFromList(CompoundKey objectKey)
        {
            ModifiableList.FireDeletedFromList(objectKey);
        }

        #endregion
    }

}
