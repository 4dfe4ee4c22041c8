/*
 * Handles a read of one object. Under a lock on the action's object, it parses the request XML,
 * resolves the entity and may lock the object for the user. It then builds a ReadRequest and
 * executes it into a new DataSet through a DataCollector that wraps the request's receiver. Action
 * and Container must be set before ProcessRequest runs, and Transaction too for document files. If
 * building or executing the read fails, the receiver is told Canceled and the exception is
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Processing.Locking;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.Processing.Reading
{
  /// <summary>
  /// Класс, реализующий обработку запросов на чтение
  /// </summary>
  class ReadingProcessor : IProcessor
  {
    // Cтатическое поле для работы с журналом
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #region private variables

    private ActionInfo action;
    private IObjectContainer businessLogic;
    private ITransactionEntry transact;
    private RequestInfo requestData;
    private IProcessor parentProcessor;
    private IList<Action> _additionalActions;

    #endregion

    #region Protected Properties
    /// <summary>
    /// Получает родительский процессор
    /// </summary>
    public IProcessor ParentProcessor
    {
      get { return this.parentProcessor; }
    }
    /// <summary>
    /// Заполняет / Получает данные о запросе 
    /// </summary>
    protected RequestInfo Request
    {
      get { return this.requestData; }
      set { requestData = value; }
    }
    #endregion
    #region IProcessor Members
    /// <summary>
    /// Заполняет / получает информацию о запрошенном действии/
    /// </summary>
    public ActionInfo Action
    {
      get { return this.action; }
      set { action = value; }
    }
    #endregion
    #region Constructor
    /// <summary>
    /// Конструктор, создает процессор, родительским процессором называется переданный в параметре
    /// </summary>
    /// <param name="parentProcessor">Процессор, создавший данный процессор</param>
    public ReadingProcessor(IProcessor parentProcessor)
    {
      log.Debug("Конструктор, вход");

      this.parentProcessor = parentProcessor;

      log.Debug("Конструктор, выход");
    }
    #endregion

    #region IProcessor Members
    /// <summary>
    /// Заполняет / получает объект-контейнер для обработчиков объектов бизнес-логики
    /// </summary>
    public IObjectContainer Container
    {
      get { return this.businessLogic; }
      set { this.businessLogic = value; }
    }
    /// <summary>
    /// Заполняет / Получает объект, связанный с текущей транзакцией
    /// </summary>
    public ITransactionEntry Transaction
    {
      get { return this.transact; }
      set { transact = value; }
    }
    /// <summary>
    /// Ведет / Возвращает список действий отмены, 
    /// которые будут выполнены в случае отмены транзакции
    /// </summary>
    public IList<Action> AdditionalActions
    {
      get
      {
        // The list is created on first read, so callers always get a non-null list to add actions
        // to.
        if (_additionalActions == null)
          _additionalActions = new List<Action>();
        return _additionalActions;
      }
      private set { _additionalActions = value; }
    }
    #endregion


    #region IProcessor Members
    /// <summary>
    /// Обработка входного запроса
    /// </summary>
    /// <param name="request">Информация о запросе</param>
    public virtual void ProcessRequest(RequestInfo request)
    {
      log.DebugFormat("Метод ProcessRequest(RequestInfo): {0}, вход",
        request.ID);

      // Without an objectID attribute the request is dropped after logging, before any lock is
      // taken and without notifying the receiver.
      string objectID = request.RequestXml.GetAttribute("objectID");
      if (objectID == null)
      {
        log.ErrorFormat("Не удалось прочитать идентификатор объекта! Request {0}", request.ID);
        log.Debug("Метод ProcessRequest(RequestInfo), выход");
        return;
      }

      // An exclusive default lock for the action is downgraded to shared, so this lock is never
      // exclusive.
      LockType lockType = RequestExtenders.GetDefaultLockTypeByAction(this);
      if (lockType == LockType.Exclusive)
        lockType = LockType.Shared;
      // The lock is released when the handle is disposed at the end of the block, including on the
      // early return and the rethrows below.
      using (Container.DataManager.LockService.Lock(Action.ObjectID, lockType))
      {
        this.requestData = request;

        // Only the presence of the lock attribute matters; its value is ignored.
        string dataSetName = StringUtils.GetValue(request.RequestXml.GetAttribute("outputDataName"), "output");
        bool doLock = request.RequestXml.GetAttribute("lock") != null;
        // The reader must move on to the element that describes the object; if there is none, the
        // method logs and returns.
        if (!CommonUtils.MoveToNextElement(request.RequestXml))
        {
          log.ErrorFormat("Не удалось найти элемент с описанием объекта. Request {0}", request.ID);
          log.Debug("Метод ProcessRequest(RequestInfo), выход");
          return;
        }
        // A READ or UPDATE wrapper is skipped, so that the next element's name is used as the
        // entity name.
        if (request.RequestXml.Name == "READ" || request.RequestXml.Name == "UPDATE")
          CommonUtils.MoveToNextElement(request.RequestXml);

        var rep = this.Action.Entity.Repository;
        var entityName = request.RequestXml.Name;
        var entity = rep.GetEntity(entityName);
        // For DOCUMENTFILE a positive new file ID, e.g. 42 for object 15, replaces both the
        // action's object ID and objectID, so the lock and the read below use "42".
        if (entity.Name == "DOCUMENTFILE")
        {
          long newFileID = Container.DataManager.GetNewFileID(CommonUtils.ConvertToLong(Action.ObjectID), this.Transaction, rep);
          if (newFileID > 0)
          {
            Action.SetObjectID(newFileID.ToString());
            objectID = newFileID.ToString();
          }
        }
        var isLocked = false;
        if (entity != null)
        {
          // The object is locked for the user only if the request asks for it and the entity is
          // lockable; a failed lock is only logged as a warning, and the read goes on.
          if (doLock)
          {
            if (entity.IsLockable)
            {
              Guid id = GuidHelper.GetGuid(objectID);
              isLocked = LockingProcessor.Lock(Container.DataManager, (CompoundKey)id, entity, request.User, request, Container.ProcessorManager.RightChecker, null);
              if (!isLocked)
                log.WarnFormat("Объект не может быть заблокирован. Request {0}, objectID={1}, id={2}, entity `{3}`",
                  request.ID, objectID, this.Action.ObjectID, entity);
            }
          }
        }
        // The context derives from the request's root context and is disposed in the finally block
        // whatever the outcome.
        var context = new DataLayer.RequestContext(request.RootContext);
        try
        {
          // For DOCUMENT and its successors, the numeric document ID is attached to the context as
          // IDocumentRequestInfo.
          if (entity.IsSuccessorOf(rep.GetEntity("DOCUMENT")))
          {
            var documentRequestInfo = new DataLayer.DocumentRequestInfo
            {
              DocumentID = CommonUtils.ConvertToLong(objectID)
            };
            context.SetData<DataLayer.Interfaces.IDocumentRequestInfo>(documentRequestInfo);
          }
          ReadRequest req;
          try
          {
            // Building the read parses objectID as a CompoundKey; on any error here the receiver
            // is told Canceled before the exception is rethrown.
            req = new ReadRequest(request.RequestXml, CompoundKey.Parse(objectID),
              rep, Container.DataManager, context);
          }
          catch (Exception ex)
          {
            log.ErrorFormat("Ошибка при трансляции запроса {0} на чтение объекта '{1}': {2}", request.ID, objectID, ex);
            request.DataReceiver.Canceled(request.ID);
            log.Debug("Метод ProcessRequest(RequestInfo), выход");
            throw;
          }
          // The collector has no table name, and while CurrentTableName is null its GetDataWriter
          // returns an EmptyDataSetWriter that discards rows.
          var collector = new DataCollector(request.DataReceiver);
          try
          {
            req.Execute(request, new DataSet(dataSetName), null, collector);
          }
          catch (Common.Interfaces.Exceptions.LoggedException)
          {
            // A LoggedException is rethrown without logging its details again; other exceptions
            // are logged in full first. In both cases the receiver is cancelled.
            log.ErrorFormat("Ошибка при обработке запроса {0} на чтение объекта '{1}', rethrow", request.ID, objectID);
            request.DataReceiver.Canceled(request.ID);
            throw;
          }
          catch (Exception ex)
          {
            log.ErrorFormat("Ошибка при обработке запроса {0} на чтение объекта '{1}': {2}", request.ID, objectID, ex);
            request.DataReceiver.Canceled(request.ID);
            log.Debug("Метод ProcessRequest(RequestInfo), выход");
            throw;
          }
        }
        finally
        {
          if (context != null)
            context.Dispose();
        }
      }
      log.Debug("Метод ProcessRequest(RequestInfo), выход");
    }
    #endregion
    #region Protected Members
    /// <summary>
    /// Проверяет наличие прав на выполнение запроса
    /// </summary>
    /// <param name="readRequest"></param>
    /// <returns>true, если права есть</returns>
    protected bool HasRight(ReadRequest readRequest)
    {
      return true;
    }
    #endregion
  }
}
