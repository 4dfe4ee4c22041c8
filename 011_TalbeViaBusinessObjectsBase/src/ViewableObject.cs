/*
 * Adds change, delete and key-change notifications to a lockable business object. A nesting
 * counter groups modifications: the outermost BeginChange raises Changing at once, and the
 * EndChange that brings the counter back to zero hands the Changed and ObjectChanged notifications
 * to Events.Add. Load, Store, the ParseData overloads, the asynchronous ReceiveData and each
 * accepted attribute change wrap their base work in such a block. All handler storages are created
 * in Initialize, so subscribing and notifying need Initialize to have run first. Deleting, Deleted
 * and key-change notifications are likewise passed to Events.Add with a key rather than raised
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

using log4net;

namespace TalbeVia.BusinessObjects.Base
{
    /// <summary>
    /// Базовый класс для объектов, поддерживающих работу с документами отображения
    /// </summary>
    [EntityName("VIEWABLEOBJECT")]
    public abstract class ViewableObject : LockableObject, IViewableObject
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type found through
        /// reflection; most methods below write their entry and exit steps to it at debug level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Счетчик изменений для групповых операций
        /// </summary>
        private volatile int changeCounter;

        /// <summary>
        /// Per-instance key passed to Events.Add for the whole-object notifications: Changed,
        /// Deleting, Deleted and the ObjectChanged entry that carries no member list. Member-list
        /// notifications use a key built from the list, and key changes use the new key.
        /// </summary>
        private readonly object _changeEventKey = new object();

        #region IViewable Members

        /// <summary>
        /// Holds the Changed handlers and stays null until Initialize runs, so the add and remove
        /// accessors below work only after Initialize; the same holds for the other four storages.
        /// </summary>
        private DelegateStorage changedEventStorage;

        /// <summary>
        /// Событие вызываемое после изменения данных бизнес-объекта для упрощения
        /// локальной обработки изменений в формах.
        /// 
        /// Это событие не уведомляет о вложенных изменениях. Если требуется получать
        /// все уведомления, используйте ObjectChanged
        /// </summary>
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
        /// Raised by InvokeChanged with the changed members or list names, or with both null after
        /// a whole change block; as a plain field-like event it is checked for null before raising.
        /// </summary>
        public event ObjectChangedEventHandler ObjectChanged;

        /// <summary>
        /// Changing handlers are invoked synchronously by BeginChange, and only when the counter
        /// goes from zero to one.
        /// </summary>
        private DelegateStorage changingEventStorage;

        /// <summary>
        /// Событие, вызываемое перед посылкой запроса на изменение данных бизнес-объекта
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
        /// Deleted handlers run through InvokeDeleted, which FireDeleted passes to Events.Add.
        /// </summary>
        private DelegateStorage deletedEventStorage;

        /// <summary>
        /// Событие, вызываемое после успешного удаления объекта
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

        private DelegateStorage deletingEventStorage;

        /// <summary>
        /// Событие, вызываемое перед удалением объекта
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
        /// GuidChanged handlers receive the old and new compound key; FireGuidChanged passes them
        /// to Events.Add keyed by the new key.
        /// </summary>
        private DelegateStorage guidChangedEventStorage;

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
        /// Печатная форма объекта: результат построения отчета-шаблона, созданного для этого объекта.
        /// </summary>
        public virtual ITempFile CreatePrintForm(IAnaliticalReport reportTemplate)
        {
            // The as-cast yields null when the report's Create result is not an ITempFile, so
            // callers must expect a null print form; a null template throws
            // NullReferenceException.
            return reportTemplate.Create() as ITempFile;
        }

        #region Constructors

        /// <summary>
        /// Each constructor only forwards to LockableObject and logs; the event storages are set up
        /// in Initialize, not here.
        /// </summary>
        protected ViewableObject(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        protected ViewableObject(long objectID)
            : base(objectID)
        {
            log.Debug("Конструктор, принимающий идентификатор");
        }

        protected ViewableObject(DataRow objectData, bool initializeObject)
            : base(objectData, initializeObject)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        protected ViewableObject(long objectID, bool initializeObject)
            : base(objectID, initializeObject)
        {
            log.Debug("Конструктор, принимающий идентификатор");
        }

        #endregion

        #region Методы переопределяемые наследниками
        /// <summary>
        /// Инициализация.
        /// </summary>
        protected override void Initialize()
        {
            log.Debug("Метод Initialize, вход");
            // The base class initializes first; then each storage is replaced with a new empty
            // one, so if Initialize runs again, handlers added to the earlier storages are
            // dropped.
            base.Initialize();
            changedEventStorage = new DelegateStorage();
            changingEventStorage = new DelegateStorage();
            deletedEventStorage = new DelegateStorage();
            deletingEventStorage = new DelegateStorage();
            guidChangedEventStorage = new DelegateStorage();
            log.Debug("Метод Initialize, выход");
        }

        /// <summary>
        /// Заполняет данные бизнес-объекта результатами выполнения асинхронного
        /// запроса.
        /// </summary>
        /// <param name="objectData">Данные бизнес-объекта.</param>
        /// <param name="requestID">Guid, используемый для аутентификации запроса.</param>
        /// <param name="options">Инструкции к запросу.</param>
        protected override void ReceiveData(DataSet objectData, Guid requestID, IRuntimeParseDataSchema options)
        {
            log.Debug("Метод ReceiveData (OI), вход");
            // The asynchronous result is applied inside a change block. Changing fires before the
            // base fills the data if no block was open, and the finally closes the block even when
            // the base throws.
            BeginChange();
            try
            {
                base.ReceiveData(objectData, requestID, options);
            }
            finally
            {
                EndChange();
            }
            log.Debug("Метод ReceiveData, выход");
        }

        /// <summary>
        /// Заполняет данные бизнес-объекта результатами выполнения синхронного
        /// запроса
        /// </summary>
        /// <param name="objectData">Данные бизнес-объекта</param>
        /// <param name="exception">Исключение</param>
        /// <param name="options">Инструкции к запросу</param>
        protected override void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
        {
            log.Debug("ReceiveData/NI");
            // A failed request is first reported to ReceiveDataFault and then the same exception
            // is rethrown. This overload opens no change block itself.
            if (exception != null)
            {
                ReceiveDataFault(exception);
                log.Debug("Метод ReceiveData, выход с бросанием исключения");
                throw exception;
            }
            // A missing DataSet is treated as invalid data, not as an empty result.
            if (objectData==null)
            {
                throw new InvalidDataException("По запросу получен пустой DataSet", log);
            }
            base.ReceiveData(objectData, exception, options);
            // уведомляем о изменившихся полях: собираем все поля объекта, для которых нашлась таблица
            List<IDataMember> members = new List<IDataMember>();
            // Changed members are found by name: the table named after ObjectType is scanned
            // column by column, and each column name that Entity.GetMember resolves is kept. For
            // example, columns NAME and CODE where only NAME resolves give a list holding the NAME
            // member; an absent table contributes nothing.
            DataTable table = objectData.Tables[ObjectType];
            if (table!=null)
            {
                foreach (DataColumn column in table.Columns)
                {
                    IDataMember member = Entity.GetMember(column.ColumnName);
                    if (member != null)
                        members.Add(member);
                }
            }
            // Each child of the entity whose name matches a table in the DataSet is added as a
            // member too, so a reply carrying only child rows still reports those children.
            foreach (IChild child in Entity.AllChilds)
            {
                DataTable childTable = objectData.Tables[child.Name];
                if (childTable != null)
                {
                    members.Add(child);
                }
            }
            // уведомляем вышестоящих об обновлении
            log.Debug("Метод ReceiveData, before ObjectChanges");
            // Called even when the list is empty; the notification is handed to Events.Add rather
            // than raised here.
            FireObjectChanged(members);
            log.Debug("ReceiveData, return");
        }
        #endregion

        public void FireDeleting()
        {
            // Deleting handlers are not called here; their invocation is handed to Events.Add
            // under the shared per-instance key, as is Deleted below.
            Events.Add(InvokeDeleting, _changeEventKey);
        }

        public void FireDeleted()
        {
            Events.Add(InvokeDeleted, _changeEventKey);
        }

        /// <summary>
        /// Вызывает событие Changed по окончании обработки
        /// </summary>
        protected void FireChanged()
        {
           // Two entries share _changeEventKey: InvokeObjectChanged runs the Changed handlers, and
           // the lambda raises ObjectChanged with both members and lists null.
           Events.Add(InvokeObjectChanged, _changeEventKey);
           Events.Add(()=>InvokeChanged(null, null), _changeEventKey);
        }

        /// <summary>
        /// Вызывает событие ObjectChanged
        /// </summary>
        /// <param name="members">members, список, чьи объекты изменились → <see cref="IDataMember"/>.</param>
        protected void FireObjectChanged(IList<IDataMember> members)
        {
            // The Changed handlers get the shared-key entry, while the ObjectChanged entry is
            // keyed by whatever ListKey.GetKey returns for this member list.
            Events.Add(InvokeObjectChanged, _changeEventKey);
            Events.Add(()=>InvokeChanged(members, null), ListKey.GetKey(members));
        }

        /// <summary>
        /// Same pattern for changes described by list names instead of data members; the member
        /// list passed to ObjectChanged is null.
        /// </summary>
        protected void FireObjectChanged(IList<string> lists)
        {
            Events.Add(InvokeObjectChanged, _changeEventKey);
            Events.Add(() => InvokeChanged(null, lists), ListKey.GetKey(lists));
        }

        /// <summary>
        /// Raises ObjectChanged, not Changed, with whichever of members or lists the caller
        /// supplied.
        /// </summary>
        private void InvokeChanged(IList<IDataMember> members, IList<string> lists)
        {
            if (ObjectChanged!=null)
                ObjectChanged(this, new ObjectChangedEventArgs(this, members, lists));
        }
        /// <summary>
        /// Runs the handlers of the Changed event from changedEventStorage, with this object as
        /// sender and inside the arguments.
        /// </summary>
        private void InvokeObjectChanged()
        {
            changedEventStorage.Invoke(this, new ViewableEventArgs(this));
        }
        private void InvokeDeleted()
        {
            deletedEventStorage.Invoke(this, new ViewableEventArgs(this));
        }
        private void InvokeDeleting()
        {
            deletingEventStorage.Invoke(this, new ViewableEventArgs(this));
        }

        #region Методы, вызывающего наследника

        /// <summary>
        /// Обрабатывает данные, полученные описанный контейнер набора данных
        /// </summary>
        /// <param name="data">Набор данных, полученный от WebServices
        /// интерфейса</param>
        /// <param name="options">Схема парсинга принятых данных</param>
        public override void ParseData(DataSet data, IRuntimeParseDataSchema options)
        {
            log.Debug("Метод ParseData(DataSet), вход");
            // Parsing may set many fields; one change block gives handlers a single Changing
            // before and a single Changed after, and the finally keeps the counter balanced when
            // parsing throws. The DataTable and DataRow overloads below work the same way.
            this.BeginChange();
            try
            {
                base.ParseData(data, options);
            }
            finally
            {
                this.EndChange();
            }
            log.Debug("Метод ParseData(DataSet), выход");
        }

        /// <summary>
        /// Обрабатывает данные, полученные описанный контейнер набора данных
        /// </summary>
        /// <param name="data">Набор данных, полученный от WebServices
        /// интерфейса</param>
        /// <param name="options">Схема парсинга принятых данных</param>
        public override void ParseData(DataTable data, ParseDataOptions options)
        {
            log.Debug("Метод ParseData(DataTable), вход");
            this.BeginChange();
            try
            {
                base.ParseData(data, options);
            }
            finally
            {
                this.EndChange();
            }
            log.Debug("Метод ParseData(DataTable), выход");
        }

        /// <summary>
        /// Обрабатывает данные, полученные описанный контейнер набора данных
        /// </summary>
        /// <param name="data">Набор данных, полученный от WebServices
        /// интерфейса</param>
        /// <param name="options">Схема парсинга принятых данных</param>
        public override void ParseData(DataRow data, ParseDataOptions options)
        {
            log.Debug("Метод ParseData(DataRow), вход");
            this.BeginChange();
            try
            {
                base.ParseData(data, options);
            }
            finally
            {
                this.EndChange();
            }
            log.Debug("Метод ParseData(DataRow), выход");
        }

        /// <summary>
        /// Вызывает загрузку данных бизнес-объекта
        /// </summary>
        /// <param name="loadMode">Строка, описывающая тип загрузки данных (полная,
        /// лайт, нужное подчеркнуть)</param>
        /// <returns>Результат загрузки</returns>
        public override LoadResults Load(string loadMode)
        {
            log.Debug("Метод Load, вход");
            // If the base load throws, res is never assigned, but EndChange still runs before the
            // exception leaves.
            this.BeginChange();
            LoadResults res;
            try
            {
                res= base.Load(loadMode);
            }
            finally
            {
                this.EndChange();
            }
            log.Debug("Метод Load, выход");
            return res;
        }

        /// <summary>
        /// Сохраняет объект
        /// </summary>
        /// <returns>Результат сохранения.</returns>
        public override StoreResult Store()
        {
            log.Debug("Метод Store, вход");
            // Same pattern as Load; the result is returned only after EndChange has run.
            this.BeginChange();
            StoreResult res;
            try
            {
                res = base.Store();
            }
            finally
            {
                this.EndChange();
            }
            log.Debug("Метод Store, вход");
            return res;
        }

        #endregion

        /// <summary>
        /// Начало блока множественных операций модификации объекта
        /// </summary>
        protected virtual void BeginChange()
        {
            log.Debug("Метод BeginChange, вход");
            // changeCounter counts open change blocks across nested calls and is updated with
            // Interlocked. Only the outermost BeginChange, taking the counter from 0 to 1, invokes
            // Changing, directly and synchronously; nested calls just raise the count.
            if (Interlocked.Increment(ref changeCounter) == 1)
            {
                log.Debug("Метод BeginChange, посылаем уведомление");
                changingEventStorage.Invoke(this, new ViewableEventArgs(this));
            }
            log.Debug("Метод BeginChange, выход");
        }

        /// <summary>
        /// Lets other classes in the same assembly open a change block; each call needs a matching
        /// EndChangeInternal or EndChange, or Changed is never sent.
        /// </summary>
        internal void BeginChangeInternal()
        {
            BeginChange();
        }

        /// <summary>
        /// Конец блока множественных операций модификации объекта
        /// </summary>
        protected virtual void EndChange()
        {
            log.Debug("EndChange");
            // Closing a block that was never opened throws LoggedException instead of driving the
            // counter negative.
            if (changeCounter <= 0)
                throw new LoggedException("Попытка уменьшить неположительный счетчик", log);
            // Only the decrement that reaches zero queues the Changed notifications. Example:
            // BeginChange twice gives counter 2 and one Changing; the first EndChange leaves 1 and
            // does nothing; the second reaches 0 and calls FireChanged.
            if (Interlocked.Decrement(ref changeCounter) == 0)
            {
                log.Debug("EndChange, посылаем уведомление");
                FireChanged();
            }
            log.Debug("EndChange, return");
        }

        internal void EndChangeInternal()
        {
            EndChange();
        }

        /// <summary>
        /// Начало блока множественных операций модификации объекта
        /// </summary>
        public virtual void BeginUpdate()
        {
            // Public entry for callers batching several edits. It must be paired with EndUpdate,
            // since an extra EndUpdate throws and a missing one leaves Changed unsent.
            log.Debug("Метод BeginUpdate, вход");
            BeginChange();
            log.Debug("Метод BeginUpdate, выход");
        }

        /// <summary>
        /// Конец блока множественных операций модификации объекта
        /// </summary>
        public virtual void EndUpdate()
        {
            log.Debug("Метод EndUpdate, вход");
            EndChange();
            log.Debug("Метод EndUpdate, выход");

        }

        /// <summary>
        /// The handlers are invoked later through Events.Add, keyed by the new key; the closure
        /// captures both keys, so the arguments hold the values passed to this call.
        /// </summary>
        protected virtual void FireGuidChanged(CompoundKey oldGuid, CompoundKey newGuid)
        {
            log.Debug("FireGuidChanged");
            Events.Add(delegate
                                {
                                    guidChangedEventStorage.Invoke(this, new GuidChangedEventArgs(this, oldGuid, newGuid));
                                },newGuid);
            log.Debug("FireGuidChanged, return");
        }

        protected override bool OnAttributeChanging(string name, object value)
        {
            log.Debug("Метод OnAttributeChanging, вход");
            // A change block is opened only when the base accepts the change. OnAttributeChanged
            // closes a block unconditionally, so it relies on being called only after an accepted
            // OnAttributeChanging. Each accepted change yields its own Changing and Changed pair
            // unless a block is already open.
            bool result = base.OnAttributeChanging(name, value);
            if (result)
                BeginChange();
            log.Debug("Метод OnAttributeChanging, выход");
            return result;
        }

        protected override void OnAttributeChanged(string name, object value)
        {
            log.Debug("Метод OnAttributeChanged, вход");
            base.OnAttributeChanged(name, value);
            EndChange();
            log.Debug("Метод OnAttributeChanged, выход");
        }

        protected override void OnLightDataReceived(object sender, DataEventArgs e)
        {
            log.Debug("Метод OnLightDataReceived, вход");
            // The action of the request that produced the data is looked up by its ID, cast to
            // Guid. Replies to LOCK and UNLOCK requests open no change block, so they raise no
            // Changing or Changed from here. The finally tests the same value, so BeginChange and
            // EndChange stay paired.
            string requestAction = (Requests.GetRequestAction((Guid)e.SourceID));
            if (requestAction != "LOCK" && requestAction != "UNLOCK")
                BeginChange();
            try
            {
                base.OnLightDataReceived(sender, e);
            }
            finally
            {
                if (requestAction != "LOCK" && requestAction != "UNLOCK")
                    EndChange();
            }
            log.Debug("Метод OnLightDataReceived, выход");
        }

        protected override void ProcessSaveResult(RequestWrapper requestWrap, SaveObjectResult result)
        {
            // The model key is read before and after the base processes the save result; if the
            // two differ, GuidChanged is queued with both keys.
            CompoundKey oldGuid = ModelKey;
            base.ProcessSaveResult(requestWrap,result);
            CompoundKey newguid = ModelKey;
            if (oldGuid != newguid)
            {
                this.FireGuidChanged(oldGuid, newguid);
            }
        }

        protected override void DataSaved(Exception exception, CompoundKey oldGuid, CompoundKey newGuid)
        {
            // GuidChanged is reported only for a save without an exception whose keys differ, and
            // it is queued before the base class handles the saved data.
            if(exception==null && oldGuid!=newGuid)
            {
                this.FireGuidChanged(oldGuid,newGuid);
            }
            base.DataSaved(exception,oldGuid, newGuid);
        }

    }
}
