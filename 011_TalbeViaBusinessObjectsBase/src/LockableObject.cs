using System;
using System.Collections;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Base
{
  /// <summary>Базовый бизнес-объект, прошедший регистрацию.
  ///   Данный тип объектов управляется с помощью блокировки,
  ///   которая создается сервером.</summary>
  public class LockableObject : RegularBusinessObject, ILockableObject
  {
    /// <summary>Является ли метод владельцем блокировки. Локальный признак.</summary>
    private bool _isMyLock;

    /// <summary>Коллекция менеджеров запросов, запросы выполнения которых
    ///   привели к установке локальной блокировки.</summary>
    /// <remarks>Соответствует запросам с типом <see cref="ReadMode.LoadEdit"/></remarks>
    protected ArrayList _lockRequestColl = ArrayList.Synchronized(new ArrayList());

    /// <summary>Конструктор</summary>
    /// <param name="objectData">Данные оюъекта</param>
    protected LockableObject(DataRow objectData) : base(objectData) { }

    /// <summary>Конструктор</summary>
    /// <param name="objectID">Идентификатор объекта</param>
    protected LockableObject(long objectID) : base(objectID) { }

    /// <summary>Конструктор</summary>
    /// <param name="objectData">Данные оюъекта</param>
    /// <param name="initializeObject">Выполнять ли инициализацию объекта</param>
    protected LockableObject(DataRow objectData, bool initializeObject)
      : base(objectData, initializeObject) { }

    /// <summary>Конструктор</summary>
    /// <param name="objectID">Идентификатор объекта</param>
    /// <param name="initializeObject">Выполнять ли инициализацию объекта</param>
    protected LockableObject(long objectID, bool initializeObject)
      : base(objectID, initializeObject) { }

    /// <summary>Является ли метод владельцем блокировки. Локальный признак.</summary>
    public override bool IsMyLock { get { return _isMyLock; } }

    /// <summary>Создает RequestBuilder для запросов для блокировки/разблокировки</summary>
    /// <param name="setLock">Выполнить блокирвку (<code>true</code>)
    ///   или разблокировку (<code>false</code>)</param>
    /// <returns></returns>
    protected IRequestBuilder CreateLockUnlockRequestBuilder(bool setLock)
    {
      log.Debug("Метод CreateUpdateRequest, вход");
      var builder = DataSource.CreateRequestBuilder();
      if (setLock)
        builder.CreateLockAction(ObjectType, UID);
      else
        builder.CreateUnlockAction(ObjectType, UID);
      return builder;
    }
    #region Синхронные методы работы с блокировками (не рекомендуются к применению)

    /// <summary>Выполнить блокирование экземпляра объекта</summary>
    /// <returns>Заполненый объект-результат <see cref="LockResult"/></returns>
    public virtual LockResult Lock()
    {
      // Для обратной совместимости
      if (ContainerList != null && ContainerList.Container is ViewableObject)
        ((ContainerList.Container as ViewableObject)).BeginChangeInternal();
      var request = BeginLock();
      request.Execute();
      var result = EndLock(request);
      if (ContainerList != null && ContainerList.Container is ViewableObject)
        ((ContainerList.Container as ViewableObject)).EndChangeInternal();
      return result;
    }

    /// <summary>Выполнить разблокирование экземпляра объекта</summary>
    /// <returns>Заполненый объект-результат <see cref="LockResult"/></returns>
    public virtual LockResult Unlock()
    {
      // Для обратной совместимости
      if (ContainerList != null && ContainerList.Container is ViewableObject)
        ((ContainerList.Container as ViewableObject)).BeginChangeInternal();
      var request = BeginUnlock();
      request.Execute();
      var result = EndUnlock(request);
      if (ContainerList != null && ContainerList.Container is ViewableObject)
        ((ContainerList.Container as ViewableObject)).EndChangeInternal();
      return result;
    }

    #endregion

    #region Синхронные вспомогательные методы

    private IAsyncResultEx CreateLockRequestWrapper(string action, bool setLock)
    {
      RequestWrapper wrapper = null;
      // Holding the lock on Requests makes lookup and registration one step, so concurrent callers
      // share one pending request per action instead of sending two.
      lock (Requests.SyncRoot)
      {
        wrapper = (RequestWrapper)Requests.GetRequestForAction(action);
        if (wrapper == null)
        {
          IRequestBuilder builder;
          if (action == "UNLOCK")
          {
            builder = CreateLockUnlockRequestBuilder(false);
          }
          else if (action == "LOCK")
          {
            // BeginLock always passes true, so a LOCK from this class is a read request in
            // ReloadMode that also sets the lock. The bare lock action is only reached with false.
            builder = setLock
              ? CreateReadRequest(ReloadMode, true)
              : CreateLockUnlockRequestBuilder(true);
          }
          else
            throw new ArgumentException("Аргумент содержит недопустимый тип операции");
          var request = builder.Prepare();
          wrapper = new RequestWrapper(this, request, DataSource);
          // Locking reads get SubscribeToWrapEvents, which in this class also hooks light data.
          // Lock and unlock actions get SubscribeToWrapLightEvents.
          if (setLock)
            SubscribeToWrapEvents(wrapper);
          else
            SubscribeToWrapLightEvents(wrapper);
          // Stored under its action name so GetRequestForAction finds it and ReceiveDataLight can
          // tell LOCK from UNLOCK through GetRequestAction.
          Requests.AddRequestForAction(action, wrapper);
        }
      }
      return wrapper;
    }

    #endregion

    #region Асинхронные методы работы с блокировками

    /// <summary> Начинает асинхронную блокировку экземпляра объекта </summary>
    /// <returns>Объект для проверки статуса выполнения блокировки</returns>
    public virtual IAsyncResultEx BeginLock()
    {
      return CreateLockRequestWrapper("LOCK", true);
    }

    /// <summary>Отменяет выполнение блокировки</summary>
    /// <param name="request">Объект выполнения запроса на блокировку</param>
    public virtual void CancelLock(IAsyncResultEx request) { }

    /// <summary>Получение результата выполнения запроса на блокировку</summary>
    /// <param name="request">Запрос на блокировку</param>
    /// <returns>Результат выполнения запроса</returns>
    public virtual LockResult EndLock(IAsyncResultEx request)
    {
      // A request built for another object is rejected before waiting on it.
      if (request.Target.ModelKey != UID)
      {
        log.Error("Метод EndStore, выход, некорректный менеджер загрузки");
        throw new InvalidDataException("Некорректный менеджер загрузки", log);
      }

      // Ожидает, пока запрос завершится
      request.WaitForComplete();
      log.Debug("Метод EndStore, выход");
      // The result comes only from the local flag. Any case that left it unset, such as a failed
      // or absent light result, reads as Busy.
      return IsMyLock ? LockResult.Succeed : LockResult.Busy;
    }

    /// <summary>Блокирует объект</summary>
    public override void LockObject()
    {
      // The flag changes only when the server confirms. A false result keeps the previous value.
      if (DataSource.LockObject(UID))
        _isMyLock = true;
    }

    /// <summary>Обновляет информацию о блокировке объекта</summary>
    public override void UpdateLockStatus()
    {
      // Reads at most one row, offset 0, with only the current-editor attributes, filtered by this
      // object's key.
      var data = DataSource.GetObjectsList(
        EntityName, 0, 1, GroupAttributes.Custom,
        new[] { "CUREDITOR", "CurEditorID", "CurEditorName" },
        ConstraintSaver.ConstraintSave(ModelKeyConstraint), null);
      // If the object is not found, the local lock state is left as it was.
      if (data.Tables[0].Rows.Count == 0)
        return;
      // Called through base, so ReceiveData overrides in derived classes are skipped.
      base.ReceiveData(data, null, ParseDataOptions.Default);
    }

    /// <summary> Начинает асинхронную разблокировку экземпляра объекта </summary>
    /// <returns>Объект для проверки статуса выполнения блокировки</returns>
    public virtual IAsyncResultEx BeginUnlock()
    {
      return CreateLockRequestWrapper("UNLOCK", false);
    }

    /// <summary>Отменяет выполнение разблокировки</summary>
    /// <param name="request">Объект выполнения запроса на разблокировку</param>
    public virtual void CancelUnlock(IAsyncResultEx request) { }

    /// <summary>Получение результата выполнения запроса на разблокировку</summary>
    /// <param name="request">Запрос на блокировку</param>
    /// <returns>Результат выполнения запроса</returns>
    public virtual LockResult EndUnlock(IAsyncResultEx request)
    {
      if (request.Target.ModelKey != ModelKey)
        throw new InvalidDataException("Некорректный менеджер загрузки", log);

      // Ожидает, пока запрос завершится
      request.WaitForComplete();

      return IsMyLock ? LockResult.Succeed : LockResult.Busy;
    }

    /// <summary>Разблокирует объект</summary>
    public override void UnlockObject()
    {
      // Same rule as LockObject: the flag is cleared only on confirmation.
      if (DataSource.UnlockObject(UID))
        _isMyLock = false;
    }

    #endregion

    #region Асинхронные методы для работы с данными

    /// <summary>Начинает асинхронную запись экземпляра объекта</summary>
    /// <param name="setLock">Необходимо ли заблокировать запись в БД</param>
    /// <returns>Объект, содержашаий информацию о состоянии выполнения запроса</returns>
    public virtual IAsyncResultEx BeginStore(bool setLock)
    {
      log.Debug("Метод BeginStore, вход");
      RequestWrapper wrapper = null;

      // Сохраняем данные объекта в кэше
      SaveLocally();

      // The local cache is written on every call, before any pending update is looked up.
      lock (Requests.SyncRoot)
      {
        // Only one UPDATE runs at a time. A pending one is returned as is, and the setLock of this
        // call then has no effect.
        wrapper = (RequestWrapper)Requests.GetRequestForAction("UPDATE");
        if (wrapper == null)
        {
          var builder = CreateUpdateRequest(setLock);
          var request = builder.Prepare();

          wrapper = new RequestWrapper(this, request, DataSource);
          SubscribeToWrapLightEvents(wrapper);
          Requests.AddRequestForAction("UPDATE", wrapper);
        }
      }
      log.Debug("Метод BeginStore, выход");
      return wrapper;
    }

    /// <summary> Синхронная запись экземпляра объекта</summary>
    /// <param name="setLock"> Необходимо ли заблокировать запись в БД </param>
    /// <returns>Объект, содержашаий информацию о состоянии
    ///   выполнения запроса</returns>
    public virtual StoreResult Store(bool setLock)
    {
      log.Debug("Метод Store, вход");
      // Для обратной совместимости
      if (ContainerList != null && ContainerList.Container is ViewableObject)
        ((ContainerList.Container as ViewableObject)).BeginChangeInternal();
      var request = BeginStore(setLock);
      request.Execute();
      var result = EndStore(request);
      if (ContainerList != null && ContainerList.Container is ViewableObject)
        ((ContainerList.Container as ViewableObject)).EndChangeInternal();
      log.Debug("Метод Store, выход");
      return result;
    }

    /// <summary>Начинает асинхронную загрузку данных экземпляра объекта
    ///   по любому доступному типу объекта <see cref="ReadMode"/></summary>
    /// <param name="loadMode">Режим чтения объекта для загрузки</param>
    /// <param name="setLock">Выполнить ли блокировку при загрузке, если режим
    ///   чтения этого требует (<see cref="ILockableObject"/>)</param>
    /// <returns>Объект в формате <see cref="IAsyncResultEx"/>,
    ///   в котором содержится информация о состоянии
    ///   выполнения запроса</returns>
    /// <remarks>После загрузки данных перезагружается
    ///   состояние объекта</remarks>
    public virtual IAsyncResultEx BeginLoad(string loadMode, bool setLock)
    {
      log.Debug("Метод BeginLoad, вход");
      // Проверка типа загрузки
      if (!IsModeAvailable(loadMode))
      {
        // An unavailable mode gives null instead of an exception.
        log.Error("Метод BeginLoad, выход, некорректный режим загрузки");
        return null;
      }

      RequestWrapper wrapper = null;
      lock (Requests.SyncRoot)
      {
        wrapper = (RequestWrapper)Requests.GetRequestForMode(loadMode);
        // A pending request for this mode is reused unless a lock is wanted and that request was
        // not started with one. A plain read cannot stand in for a locking read, so a new request
        // is built.
        if (wrapper == null || (setLock && !_lockRequestColl.Contains(wrapper.UID)))
        {
          var builder = CreateReadRequest(loadMode, setLock);
          var request = builder.Prepare();
          log.DebugFormat("BeginLoad. Prepared request={0}", request.Guid);
          // Kept only for the debug comparison below.
          var oldWrapperGuid = (wrapper != null) ? wrapper.UID : Guid.Empty;
          wrapper = new RequestWrapper(this, request, DataSource);
          var wrapperGuid = wrapper.UID;
          if (oldWrapperGuid != Guid.Empty && oldWrapperGuid != wrapperGuid)
          {
            log.Debug("Не совпали, однако!");
          }
          SubscribeToWrapEvents(wrapper);
          Requests.Add(wrapper, loadMode);
          // Marks the request as a locking one, so ReceiveDataLight sets the lock flag on its
          // result and later locking loads may reuse it. RequestFinished removes the mark.
          if (setLock)
            _lockRequestColl.Add(wrapper.UID);
        }
        else
        {
          log.DebugFormat(
            "BeginLoad, reuse RequestWrapper ({0}), id={1}", loadMode, wrapper.UID);
        }
      }
      log.Debug("Метод BeginLoad, выход");
      return wrapper;
    }

    /// <summary> Синхронная загрузка данных экземпляра объекта
    ///   по любому доступному типу объекта <see cref="ReadMode"/> </summary>
    /// <param name="loadMode"> Режим чтения объекта для загрузки </param>
    /// <param name="setLock">Выполнить ли блокировку при загрузке, если режим
    ///   чтения этого требует (<see cref="ILockableObject"/>)</param>
    /// <returns> Объект, содержашаий информацию о состоянии
    ///   выполнения запроса </returns>
    /// <remarks>После загрузки данных перезагружается состояние объекта.</remarks>
    public virtual LoadResults Load(string loadMode, bool setLock)
    {
      log.Debug("Метод Load, вход");
      var request = BeginLoad(loadMode, setLock);
      if (request == null)
        return LoadResults.ModeNotSupported;
      request.Execute();
      log.Debug("Метод Load, выход");
      return EndLoad(request);
    }

    /// <summary>Обрабатывает информацию о блокировках, содержащуюся
    ///   в данных для объектов, полученных от сервера в легком запросе</summary>
    /// <param name="lightData">Полученные данные</param>
    /// <param name="requestWrapper">Объект управления запросом</param>
    protected override void ReceiveDataLight(
      System.Collections.Generic.IDictionary<CommonTypes.CompoundKey, CommonTypes.ILightData>
        lightData,
      RequestWrapper requestWrapper)
    {
      log.Debug("Метод ReceiveDataLight, вход");
      // Base handling runs for every request. The lock flag is touched only for LOCK, UNLOCK and
      // locking reads.
      base.ReceiveDataLight(lightData, requestWrapper);
      // Реагируем только на запросы "LOCK"/"UNLOCK
      if (Requests.GetRequestAction(requestWrapper.UID) == "LOCK" ||
        Requests.GetRequestAction(requestWrapper.UID) == "UNLOCK" ||
        _lockRequestColl.Contains(requestWrapper.UID))
      {
        // Without a container or parent list the lock result is dropped. INSTRUCTION objects are
        // the exception and still go on to update the flag.
        if (ContainerList == null || ContainerList.Container == null)
        {
          log.Error("Метод ReceiveDataLight, выход, не найден контейнер или родительский список");
          if (ObjectType != "INSTRUCTION")
            return;
        }
        CommonTypes.ILightData receivedLightData;
        lightData.TryGetValue(UID, out receivedLightData);
        // Only LockingResult entries carry lock state. A missing key or any other light data type
        // ends handling here.
        var lightDat = receivedLightData as CommonTypes.LockingResult;
        if (lightDat == null)
        {
          log.Warn("Метод ReceiveDataLight, выход, отсутствует информация об обновлении контейнера");
          return;
        }
        // A non-success result leaves the lock flag as it was.
        if (lightDat.Success != CommonTypes.LockingResult.LockResults.Success)
        {
          log.Warn("Данные по запросу Light получены не успешно");
          return;
        }
        // Сообщаем, что объект заблокирован/разблокирован
        if (Requests.GetRequestAction(requestWrapper.UID) == "LOCK" || _lockRequestColl.Contains(requestWrapper.UID))
          _isMyLock = true;
        else if (Requests.GetRequestAction(requestWrapper.UID) == "UNLOCK")
          _isMyLock = false;
      }
      log.Debug("Метод ReceiveDataLight, выход");
    }

    /// <summary>Подписывает на обработку событий, инициированых менеджером
    ///   управления запросом</summary>
    /// <param name="requestWrap">Объект управления запросом</param>
    protected override void SubscribeToWrapEvents(RequestWrapper requestWrap)
    {
      log.Debug("Метод SubscribeToWrapEvents, вход");
      // Light data events are handled for these requests too, attached before the base
      // subscriptions.
      requestWrap.LightDataReceived += OnLightDataReceived;
      base.SubscribeToWrapEvents(requestWrap);
      log.Debug("Метод SubscribeToWrapEvents, выход");
    }

    /// <summary>Вызывается после окончания выполнения запроса</summary>
    /// <param name="request">Обертка выполнения запроса</param>
    protected override void RequestFinished(IAsyncResultEx request)
    {
      log.Debug("Метод RequestFinished, вход");
      // The id stops counting as a locking request. Removing an id that was never added does
      // nothing.
      base.RequestFinished(request);
      // Удаляем менеджер из коллекции листед-запросов с блокировкой
      _lockRequestColl.Remove(request.UID);
      log.Debug("Метод RequestFinished, выход");
    }

    #endregion

    /// <summary>Логгер для данного класса.</summary>
    private static readonly ILog log = LogManager.GetLogger(
      MethodBase.GetCurrentMethod().DeclaringType);
  }
}
