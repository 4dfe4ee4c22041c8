/*
 * Base class for user requests: each one keeps the calling user, an object container, an optional
 * operation name and object ID, and a response that it fills in when it runs. Static helpers read
 * single values from repository entities such as OBJECT, ABSTRACTJOURNAL, DOCUMENTFILE and OPTION.
 * Each builds a ReadQuery with an attribute constraint, loads it through SimpleDataLoader and
 * takes the first row. ExecuteRequest drives a request: it follows TransferRequestException
 * hand-offs to replacement requests in a loop and records start, success or error through an
 * IRequestLogger according to the operation's log mode. While Execute runs, the request is exposed
 * through a thread-static CurrentRequest, and afterwards the change-tracking service is told about
 * the changed object on a background task. ObjectLock and ObjectUnlock form a pair: the flag
 * returned by the first must be passed to the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;

using System.Threading.Tasks;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
  using Configuration = TalbeVia.Server.Constants.Configuration;

  ///<summary>Запрос пользователя.</summary>
  public abstract class Request : IRequest
  {
    /// <summary>
    /// One logger for the declaring type, shared by every instance and by the static helpers;
    /// ProcessingException and LockException also receive it.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Read once per process and added to the error log line in ExecuteRequest.
    /// </summary>
    private static readonly string _buildVersion = CommonUtils.GetAssemblyBuildVersion(typeof(Request).Assembly);
    
    /// <summary>
    /// Starts at All; ExecuteRequest combines it with the per-operation log mode read from the
    /// database, and None skips that lookup entirely.
    /// </summary>
    private LoggingMode _enableLogging = LoggingMode.All;

    /// <summary>
    /// Each request instance gets its own hints object, exposed through Hints.
    /// </summary>
    readonly IQueryHints _hints = new QueryHints();

    /// <summary>
    /// Filled by reference in GetObjectType with the type name read from the OBJECT row; it is null
    /// when no row was found.
    /// </summary>
    protected string TypeName;
    /// <summary>
    /// Set only through the Response setter, so a response that was explicitly assigned, even null,
    /// can be told apart from the initial empty string.
    /// </summary>
    private bool _hasResponse;

    protected Request(IObjectContainer container, IUserData user, string operTypeName, object objectID)
    {
      this.user = user;
      this._container = container;
      // Writes the field directly, so HasResponse stays false until a caller assigns Response.
      this.response = string.Empty;

      this.OperTypeName = operTypeName;
      // A non-null objectID is converted through ConvertTo<int> before being stored as a long?.
      this.ObjectID = objectID == null ? null : (long?)CommonUtils.ConvertTo<int>(objectID);
    }

    /// <summary>
    /// Chains with a null ID and then assigns the long value after the base constructor has run.
    /// </summary>
    protected Request(IObjectContainer container, IUserData user, string operTypeName, long objectID)
      : this(container, user, operTypeName, null)
    {
      ObjectID = (int)objectID;
    }

    protected Request(IObjectContainer container, IUserData user, string operTypeName)
      : this(container, user, operTypeName, null)
    {
    }

    /// <summary>
    /// Both the operation name and the object ID stay null; RegisterRequestStart and its siblings
    /// skip logging when the name is null or empty.
    /// </summary>
    protected Request(IObjectContainer container, IUserData user) : this(container, user, null, null)
    { }

    /// <summary>
    /// Настройка логгирования для данного типа запросов по умолчанию (в данный момент значение берется из БД).
    /// </summary>
    public LoggingMode DefaultLoggingMode
    {
      get { return _enableLogging; }
      protected set { _enableLogging = value; }
    }

    private IUserData user;
    public IObjectContainer Container
    {
      get { return _container; }
      set { _container = value; }
    }

    private object response;
    private Exception exception;

    private IObjectContainer _container;

    public abstract void Execute();

    /// <summary>
    /// Defaults to false; derived requests override it.
    /// </summary>
    public virtual bool IsBackgroundForUser { get { return false; } }

    public IUserData User { get { return user; } }

    /// <summary>
    /// Compared with the previous iteration in ExecuteRequest to decide whether a replacement
    /// request needs a new start record.
    /// </summary>
    public virtual string OperTypeName { get; protected set; }
    public long? ObjectID { get; protected set; }
    /// <summary>
    /// Null by default, which means ExecuteRequest sends no change-tracking notification.
    /// </summary>
    public virtual long? ChangedObjectID { get { return null; } }

    /// <summary>
    /// Assigning a TransferRequestException here makes ExecuteRequest run the request it carries in
    /// place of this one.
    /// </summary>
    public object Response
    {
      get { return response; }
      set
      {
        response = value;
        _hasResponse = true;
      }
    }

    /// <summary>
    /// Действие, совершаемое при запросе (что конкретно по объекту делаем).
    /// </summary>
    public virtual string Action { get { return null; } }


    ///<summary>
    /// Возвращает тип объекта по его ID.
    /// Обертка, позволяющая не управлять dataManager'ом; на время переноса с LDDataProvider на DataLayer.
    ///</summary>
    public static IServerEntity GetObjectEntity(IDataManagerEx dataManager, long objectID)
    {
      // Discards the type name; only the entity matters to this caller.
      string dummy = null;
      return GetObjectEntity(dataManager, objectID, ref dummy);
    }

    /// <summary>Вызывает метод <see cref="TryGetEntityName"/>, выбрасывает исключение, если сущность не найдена.</summary>
    private static IServerEntity GetObjectEntity(
      IDataManagerEx dataManager,
      long objectID,
      ref string objectTypeName)
    {
      // Turns the null result of TryGetEntityName into a ProcessingException, so callers of this
      // overload never get null.
      IServerEntity t = TryGetEntityName(dataManager, objectID, out objectTypeName);
      if (t != null)
      {
        return t;
      }
      else
      {
        throw new ProcessingException(
          log, "Не удалось определить имя типа объекта для объекта с ID = {0}", objectID);
      }
    }

    /// <summary>Пытаемся определить тип объекта по его ID; если тот не определился, возвращает null.</summary>
    public static IServerEntity TryGetObjectEntity(IDataManagerEx dataManager, long objectID)
    {
      string dummy = null;
      return TryGetEntityName(dataManager, objectID, out dummy);
    }

    /// <summary>
    /// Reads the TypeName column of the OBJECT row whose model key equals objectID, then resolves
    /// it to a server entity. It tries FindEntityByType, cast down to IServerEntity, and falls back
    /// to GetEntity by name. It returns null when no row exists or neither lookup succeeds, and
    /// throws ProcessingException when the load itself fails.
    /// </summary>
    private static IServerEntity TryGetEntityName(
      IDataManagerEx dataManager,
      long objectID,
      out string objectTypeName)
    {
      IServerRepository repository = dataManager.RepositoryManager.CurrentRepository;

      string entName = "OBJECT";
      IServerEntity en = repository.GetEntity(entName);

      // The RequestContext is disposed as soon as the table has been loaded; later steps only work
      // with the returned DataTable.
      using (RequestContext context = new RequestContext())
      {
        ReadQuery query = new ReadQuery(en, null, context);
        query.AddAttribute("TypeName");
        IAttribute objIDAttr = en.SingleModelKey;
        AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, objIDAttr, objectID, false, false);
        query.AddConstraint(constraint);

        DataTable dt = null;
        try
        {
          dt = SimpleDataLoader.GetData(dataManager, query).DataTable;
        }
        catch (Exception e)
        {
          throw new ProcessingException(log, e, "Возникли ошибки при чтении объекта с ID = {0}", objectID);
        }

        // Only the first row is used; the constraint is on the single model key, so at most one
        // row is expected.
        if (dt != null && dt.Rows.Count != 0)
        {
          string typeNameFromDb = (string)dt.Rows[0]["TypeName"];
          // The type name is passed out even when no entity matches it, so callers can still see
          // the raw value.
          objectTypeName = typeNameFromDb;
          IServerEntity typeEnt =
            CommonTools.CastDown<IServerEntity, IEntity>(repository.FindEntityByType(typeNameFromDb), true)
            ?? repository.GetEntity(typeNameFromDb);
          if (typeEnt == null)
          {
            log.WarnFormat(
              "TryGetEntityName: сущность для типа не найдена; objectID={0}, typeName `{1}`", 
              objectID, typeNameFromDb);
          }
          return typeEnt;
        }
      }
      // Reached only when no row came back; the out value is cleared so callers never see a stale
      // name.
      objectTypeName = null;
      log.WarnFormat("TryGetEntityName: данные по объекту не получены (удалён?); objectID={0}", objectID);
      return null;
    }

    /// <summary>
    /// Reads the ObjectType column of one OBJECT row under the server account rather than the
    /// request user. It returns -1 when the query yields no data set, no table or no rows.
    /// </summary>
    public static int GetObjectTypeID(IDataManagerEx dataManager, long objectId)
    {
      IServerEntity en = RepositoryManager.GetEntity(dataManager, "OBJECT");
      
      AttributeConstraint constraint = new AttributeConstraint(
        ConstraintOperations.Equal, en.SingleModelKey, objectId, false, false);
      IServerAttribute objType = en.GetAttribute("ObjectType");
      ReadQuery query = new ReadQuery(en, constraint);        
      query.AddAttribute(objType);

      DataSet ds = SimpleDataLoader.GetData(dataManager, query, UserData.ServerAccount).Data;
      if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
      {
        return -1;
      }
      return Convert.ToInt32(ds.Tables[0].Rows[0][objType.Name]);
    }

    /// <summary>
    /// Returns a map from object ID to ObjectType, reading OBJECT in IN-constrained batches of at
    /// most 1000 IDs under the server account. For example, 2500 IDs become three queries of 1000,
    /// 1000 and 500. IDs with no row are simply absent from the result, and null or empty input
    /// returns an empty map without querying.
    /// </summary>
    public static Dictionary<long, long> GetObjectTypesIDs(IDataManagerEx dataManager, ICollection<long> objectIds)
    {
      var result = new Dictionary<long, long>();

      if (objectIds == null || objectIds.Any() == false)
        return result;

      var listOfLists = new List<List<long>>();
      var currentList = new List<long>();

      foreach (var objectId in objectIds)
      {
        // A new batch starts only when the current one already holds 1000 IDs; the ID that
        // overflows becomes the first element of the next batch.
        if (currentList.Count < 1000)
        {
          currentList.Add(objectId);
        }
        else
        {
          listOfLists.Add(currentList);
          currentList = new List<long> { objectId };
        }
      }

      // Adds the last, partially filled batch; without this step up to 999 trailing IDs would
      // never be queried.
      if (currentList.Any())
        listOfLists.Add(currentList);

      if (listOfLists.Any() == false)
        return result;

      IServerEntity en = RepositoryManager.GetEntity(dataManager, "OBJECT");

      IServerAttribute iDAttr = en.GetAttribute("ID");
      IServerAttribute objType = en.GetAttribute("ObjectType");

      foreach (var list in listOfLists)
      {
        AttributeConstraint constraint = new AttributeConstraint(
          ConstraintOperations.In, en.SingleModelKey, list, false, false);
        ReadQuery query = new ReadQuery(en, constraint);
        query.AddAttribute(iDAttr);
        query.AddAttribute(objType);

        DataSet ds = SimpleDataLoader.GetData(dataManager, query, UserData.ServerAccount).Data;

        if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
        {
          foreach (DataRow row in ds.Tables[0].Rows)
          {
            // Dictionary.Add throws ArgumentException if the same ID comes back in more than one
            // row across the batches.
            result.Add(CommonUtils.ConvertToLong(row["ID"]), CommonUtils.ConvertToLong(row["ObjectType"]));
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Uses DocumentType.Document as the default kind.
    /// </summary>
    protected int GetJournalID(long documentID)
    {
      return this.GetJournalID(documentID, DocumentType.Document);
    }

    /// <summary>
    /// Reads JournalID from the entity that GetDocumentRequest maps the given document kind to. A
    /// load failure and a missing row both raise ProcessingException, so the method never returns a
    /// sentinel value.
    /// </summary>
    protected int GetJournalID(long documentID, DocumentType types)
    {
      IServerEntity en = null;
      IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

      string docEntName = GetDocumentRequest.GetDocumentEntityName(types);

      en = repository.GetEntity(docEntName);
      ReadQuery query = new ReadQuery(en, null);
      query.AddAttribute("JournalID");

      IServerAttribute idAttr = en.GetAttribute("ID");
      AttributeConstraint constraint = AttributeConstraint.Equal(idAttr, documentID);
      query.AddConstraint(constraint);

      DataTable dt = null;
      try
      {
        dt = SimpleDataLoader.GetData(this.Container.DataManager, query).DataTable;
      }
      catch (Exception e)
      {
        throw new ProcessingException(log, e, "Возникли ошибки при определении ID журнала для документа с ID = {0}", documentID);
      }
      if (dt != null && dt.Rows.Count != 0)
      {
        // Only the first matching row is read, converted through ConvertTo<int>.
        return CommonUtils.ConvertTo<int>(dt.Rows[0]["JournalID"]);
      }
      else
      {
        throw new ProcessingException(
          log, "Не удалось определить ID журнала для документа с ID = {0}. Возможно документ был удален.", documentID);
      }
    }

    protected long GetDocumentTypeID(long journalID)
    {
      return GetDocumentTypeID(journalID, this.Container.DataManager);
    }

    /// <summary>
    /// Reads CardID from the ABSTRACTJOURNAL row whose model key is journalID; the error text
    /// treats this value as the document type. It throws ProcessingException on load failure or
    /// when no row exists.
    /// </summary>
    public static long GetDocumentTypeID(long journalID, IDataManagerEx dataManagerEx)
    {
      IServerEntity en = dataManagerEx.RepositoryManager.CurrentRepository.GetEntity("ABSTRACTJOURNAL");
      ReadQuery query = new ReadQuery(en, null);
      query.AddAttribute("CardID");
      IAttribute idAttr = en.SingleModelKey;
      AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, idAttr, journalID);
      query.AddConstraint(constraint);

      DataTable table = null;
      try
      {
        table = SimpleDataLoader.GetData(dataManagerEx, query).DataTable;
      }
      catch (Exception e)
      {
        throw new ProcessingException(log, e, "Возникли ошибки при чтении журнала с ID = {0}", journalID);
      }
      if (table != null && table.Rows.Count != 0)
      {
        return table.Rows[0].AsLong("CardID");
      }
      else
      {
        throw new ProcessingException(
          log, "Не удалось определить ID карточки (тип документа) для журнала с ID = {0}", journalID);
      }
    }

    /// <summary>
    /// Reads the Filter column of an ABSTRACTJOURNAL row. A database null becomes -1, and that
    /// value is returned as is. A missing row, a value of 0 or any value below -1 raises
    /// ProcessingException. For example, Filter = NULL returns -1, Filter = 0 throws, and Filter =
    /// 15 returns 15.
    /// </summary>
    protected long GetFilterID(long journalID)
    {
      IServerEntity en = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("ABSTRACTJOURNAL");
      ReadQuery query = new ReadQuery(en, null);
      query.AddAttribute("Filter");
      IAttribute idAttr = en.SingleModelKey;
      AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, idAttr, journalID);
      query.AddConstraint(constraint);

      DataTable table = null;
      try
      {
        table = SimpleDataLoader.GetData(this.Container.DataManager, query).DataTable;
      }
      catch (Exception e)
      {
        throw new ProcessingException(log, e, "Возникли ошибки при чтении журнала с ID = {0}", journalID);
      }
      // -1 is the only non-positive value allowed through; the check below rejects every other
      // one.
      long filterID = -1;
      if (table != null && table.Rows.Count != 0)
      {
        if (table.Rows[0]["Filter"] == DBNull.Value)
          filterID = -1;
        else
          filterID = table.Rows[0].AsLong("Filter");
      }
      else
      {
        throw new ProcessingException(
          log, "Не удалось определить ID фильтра для журнала с ID = {0}", journalID);
      }
      if (filterID < -1 || filterID == 0)
      {
        throw new ProcessingException(log, "Некорректное значение ID фильтра ({0}) для журнала с ID = {1}", filterID, journalID);
      }
      return filterID;
    }

    /// <summary>
    /// Loads the Value column of the OPTION row whose Name equals optionName, using the request's
    /// user, and converts it to T with ConvertTo&lt;T&gt;. The code expects at least one row, so an
    /// unknown name makes the row index throw rather than return a default.
    /// </summary>
    protected T GetOption<T>(string optionName)
    {
      IServerEntity en = Container.DataManager.RepositoryManager.GetEntity("OPTION");
      ReadQuery query = new ReadQuery(en, AttributeConstraint.Equal(en.GetAttribute("Name"), optionName));
      IServerAttribute valueAttr = en.GetAttribute("Value");
      query.AddAttribute(valueAttr);

      // The load runs with the request's User, unlike the static helpers that use the server
      // account or pass no user at all.
      DataTable table = SimpleDataLoader.GetData(Container.DataManager, query, User).DataTable;
      object value = table.Rows[0][valueAttr.Name];
      log.DebugFormat("GetOption(`{0}`): `{1}`", optionName, value);
      return CommonUtils.ConvertTo<T>(value);
    }

    /// <summary>
    /// Получение ID документа по ID файла из таблицы DOCUMENTFILE
    /// </summary>
    protected long GetDocumentID(long fileID)
    {
      // Delegates to the static version using this request's data manager.
      return GetDocumentByFileID(fileID, this.Container.DataManager);
    }


    /// <summary>
    /// Получение ID документа по ID файла из таблицы DOCUMENTFILE
    /// </summary>
    /// <param name="fileID">ID файла</param>
    /// <param name="dataManagerEx">dataProvider источник данных.</param>
    public static long GetDocumentByFileID(long fileID, IDataManagerEx dataManagerEx)
    {
      // The constraint is on the DOCUMENTFILE model key, so fileID identifies a file row and
      // DocumentID is read from it. The error text says a file that is not the latest version may
      // have no row here.
      IServerEntity en = dataManagerEx.RepositoryManager.CurrentRepository.GetEntity("DOCUMENTFILE");
      ReadQuery query = new ReadQuery(en, null);
      query.AddAttribute("DocumentID");
      IAttribute idAttr = en.SingleModelKey;
      AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, idAttr, fileID);
      query.AddConstraint(constraint);
      DataTable dt = null;
      try
      {
        dt = SimpleDataLoader.GetData(dataManagerEx, query).DataTable;
      }
      catch (Exception e)
      {
        throw new ProcessingException(log, e, "Возникли ошибки при чтении файла с ID = {0}", fileID);
      }
      // As in the other single-value readers, only the first row counts, and a missing row is an
      // error rather than a default.
      if (dt != null && dt.Rows.Count != 0)
      {
        //ID документа, к которому привязан данный файл
        long key = dt.Rows[0].AsLong("DocumentID");
        return key;
      }
      else
      {
        throw new ProcessingException(
          log, "Не удалось определить ID документа для файла с ID = {0}. Возможно, файл не является последней версией",
          fileID);
      }
    }


    /// <summary>
    /// Получить состояние документа
    /// </summary>
    protected long GetDocumentState(long documentID)
    {
      return GetDocumentState(documentID, this.Container.DataManager);
    }

    /// <summary>
    /// Получить состояние документа
    /// </summary>
    /// <param name="documentID">ID документа</param>
    /// <param name="dataManagerEx">dataProvider источник данных.</param>
    public static long GetDocumentState(long documentID, IDataManagerEx dataManagerEx)
    {
      string entName = "OBJECT";
      IServerEntity en = dataManagerEx.RepositoryManager.CurrentRepository.GetEntity(entName);

      ReadQuery query = new ReadQuery(en, null);
      IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, en.GetAttribute("ID"), documentID, false, true);
      query.AddConstraint(constraint);
      query.AddAttribute(en.GetAttribute("State"));
      DataSet result = SimpleDataLoader.GetData(dataManagerEx, query).Data;
      long state = 0;
      // Tables[0] is indexed whenever the data set is not null, so this expects the result to
      // contain at least one table.
      if (result != null && result.Tables[0].Rows.Count > 0)
      {
        state = result.Tables[0].Rows[0].AsLong("State");
      }
      return state;
    }

    public IQueryHints Hints
    {
      get { return _hints; }
    }


    /// <summary>
    /// Each thread sees its own value. ExecuteRequest sets it just before Execute and clears it in
    /// finally, so it is non-null only while a request runs on the current thread. The background
    /// change-tracking task in ExecuteRequest runs after it has been cleared.
    /// </summary>
    [ThreadStatic]
    private static IRequest _currentRequest;

    public static IRequest CurrentRequest
    {
      get { return _currentRequest; }
    }

    public bool HasResponse
    {
      get { return _hasResponse; }
    }

    protected IServerEntity GetObjectType(long objectID)
    {
      // Passes the TypeName field by reference, so a successful lookup also stores the object's
      // type name on this request; a missing entity throws.
      return GetObjectEntity(Container.DataManager, objectID, ref TypeName);
    }

    /// <summary>
    /// Блокировка объекта вне транзакции
    /// </summary>
    public static bool ObjectLock(IDataManagerEx dataManager, long objectId, IServerEntity entity, IUserData userData)
    {
      // Passes a null transaction to the full overload.
      return ObjectLock(dataManager, objectId, entity, userData, null);
    }

    /// <summary>
    /// Снятие блокировки с объекта вне транзакции
    /// </summary>
    public static bool ObjectUnlock(IDataManagerEx dataManager, bool alreadyWasLocked, long objectId, IUserData userData)
    {
      // Passes a null transaction, which selects the warn-and-return-false path of the full
      // overload.
      return ObjectUnlock(dataManager, alreadyWasLocked, objectId, userData, null);
    }

    /// <summary>
    /// Блокировка объекта
    /// </summary>
    public static bool ObjectLock(IDataManagerEx dataManager, long objectId, IServerEntity entity, IUserData userData, ITransactionEntry transaction)
    {
      //проверка, не залочит ли объект текущий клиент
      bool alreadyWasLocked = dataManager.IsMyLock(objectId, userData.ID, entity, transaction);
      // If this user already holds the lock, no second lock is taken. The true result tells the
      // caller's matching ObjectUnlock to leave the outer lock in place.
      if (!alreadyWasLocked)
      {
        bool locked = dataManager.Lock(objectId, userData.ID, transaction);
        if (!locked)
        {
          // A lock that cannot be taken is always an exception; the method returns only when this
          // user holds the lock.
          throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать объект с ID = {1}", userData.ID, objectId);
        }
      }
      return alreadyWasLocked;
    }

    /// <summary>
    /// Снятие блокировки с заданного объекта
    /// </summary>
    /// <param name="alreadyWasLocked">Признак того, что до захвата указанным пользователем данный объект был заблокирован.
    /// Если параметр равен true, а пользователь, который хочет снять блокировку, является владельцем данной блокировки,
    /// то блокировка будет снята. Однако при этом никакого сообщения об ошибке не будет.</param>
    public static bool ObjectUnlock(IDataManagerEx dataManager, bool alreadyWasLocked, long objectId, IUserData userData, ITransactionEntry transaction)
    {
      // Returns without calling Unlock, so a lock taken by an outer caller survives a nested
      // lock/unlock pair.
      if (alreadyWasLocked) return true;
      
      bool unlocked = dataManager.Unlock(objectId, userData.ID, transaction);
      // With a transaction, an unlock failure throws. Without one, a failure only warns and
      // returns false.
      if (transaction != null)
      {
        if (!unlocked)
        {
          throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}", userData.ID, objectId);

        }
        return true;
      }
      else
      {
        if (!unlocked)
          log.WarnFormat("Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}",
              userData.ID, objectId);
        return unlocked;
      }
    }

    /// <summary>
    /// Fills in a row limit when the caller gave none (itemCount &lt;= 0). For Mail and Documents a
    /// user setting of zero or more is used; other kinds, a null user or a negative setting fall
    /// back to Configuration.MaxReadRowCount. For example, itemCount 0, kind Documents and
    /// MaxRowsInDocList 200 gives 200; with MaxRowsInDocList -1 the system limit applies.
    /// </summary>
    public static void LimitRowCount(ListRequestKind kind, IUserData user, ref int itemCount, ref int startPosition)
    {
      if (itemCount <= 0)
      {
        int maxRows = Configuration.MaxReadRowCount;
        int userSetting = -1;
        if (user != null)
        {
          switch (kind)
          {
            case ListRequestKind.Mail:
              userSetting = user.MaxRowsInMailList;
              break;

            case ListRequestKind.Documents:
              userSetting = user.MaxRowsInDocList;
              break;
          }
        }
        if (userSetting >= 0)
        {
          itemCount = userSetting;
          log.DebugFormat(
            "LimitRowCount. Limit rows to user settings {0}", itemCount);
        }
        else
        {
          itemCount = maxRows;
          log.DebugFormat("LimitRowCount. Limit rows to system settings {0}", itemCount);
        }
      }
      // A negative start is clamped to 0 only when a positive limit is in force; if the chosen
      // limit is 0, startPosition is left unchanged.
      if (itemCount > 0 && startPosition < 0)
      {
        startPosition = 0;
      }
    }

    /// <summary>Регистрирует начало действия в журнале событий.</summary>
    /// <param name="operTypeName">Тип действия, которое выполняется выполнено.</param>
    /// <param name="objectID">ID объекта, над которым совершается действие.</param>
    /// <param name="dataManagerEx">DataManagerEx с к оторым работает выполняемое действие.</param>
    public static void RegisterRequestStart(
      string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData userData)
    {
      // Requests without an operation name are never recorded.
      if (string.IsNullOrEmpty(operTypeName))
      {
        return;
      }

      // Unlike the success and error variants, this call has no try/catch, so a failure to write
      // the start record propagates to the caller.
      dataManagerEx.SaveOperToLog(userData.SessionID, null, (int)ReqStates.Start, operTypeName, 
          objectID, default(int?), 
        dataManagerEx.OperationTypes.GetOperationStateText(OperationStateTypes.Executing), default(ITransactionEntry));
    }

    /// <summary>Регистрирует в журнале событий успешное (без ошибок) выполнение операции.</summary>
    /// <param name="operTypeName">Тип действия, которое выполняется выполнено.</param>
    /// <param name="objectId">ID объекта, над которым совершается действие.</param>
    /// <param name="dataManagerEx">DataManagerEx с которым работает выполняемое действие.</param>
    public static void RegisterRequestSuccess(
      string operTypeName, long? objectId, IDataManagerEx dataManagerEx, IUserData userData)
    {
      // Logging failures are caught and only warned about, so a successful operation is never
      // turned into a failure by its audit record.
      try
      {
        if (string.IsNullOrEmpty(operTypeName))
        {
          return;
        }

        dataManagerEx.SaveOperToLog(userData.SessionID, null, (int)ReqStates.Success, operTypeName,
            objectId, default(int?),
          dataManagerEx.OperationTypes.GetOperationStateText(OperationStateTypes.Succeeded), default(ITransactionEntry));
      }
      catch (Exception e)
      {
        log.Warn("Ошибка при регистрации операции в БД", e);
      }
    }

    /// <summary>Регистрирует в журнале событий запись изменений произошедших выполнении действия.</summary>
    /// <param name="operTypeName">Тип действия, которое выполняется выполнено.</param>
    /// <param name="objectId">ID объекта, над которым совершилась ошибка.</param>
    /// <param name="error">Ошибка произошедшая при действии.</param>
    /// <param name="dataManagerEx">DataManagerEx с которым работает выполняемое действие.</param>
    public static void RegisterRequestError(
      string operTypeName, long? objectId, Exception error, IDataManagerEx dataManagerEx, IUserData userData)
    {
      try
      {
        if (string.IsNullOrEmpty(operTypeName))
        {
          return;
        }

        // Writes the exception message as the state text with a fixed value of 1, where the start
        // and success records pass null.
        dataManagerEx.SaveOperToLog(
          userData.SessionID, null, (int) ReqStates.Error, operTypeName, 
          objectId, 1, error.Message, default(ITransactionEntry));
      }
      catch (Exception e)
      {
        log.Warn("Ошибка при записи ошибки выполнения в БД", e);
      }
    }

    /// <summary>
    /// Выполняет запрос и логгирует его исполнение.
    /// </summary>
    public static void ExecuteRequest(IRequest request, IObjectContainer objectContainer, IRequestLogger requestLogger)
    {
      // The data manager is taken from the container once, so every iteration, including
      // replacement requests, logs through the same one.
      IDataManagerEx dataManagerEx = objectContainer.DataManager;
      string lastOperTypeName = null;
      // Starts at -1 so that the first request normally differs from the previous pair and gets a
      // start record. A request with a null name and ObjectID -1 would match this initial pair and
      // be skipped.
      long? lastObjectId = -1;

      // Keeps the original request so the final response can be copied back to it after any chain
      // of replacements.
      IRequest regRequest = request;

      // Проверяем в цикле, не является ли результат запроса на замену запроса
      long? lastProcessedId = null;

      bool wasPrototype;
      // Each iteration runs one request. A TransferRequestException, whether set as Response,
      // thrown directly or wrapped in another exception, sets wasPrototype and swaps in its
      // Request. The continue then jumps to the loop condition, which repeats the loop, and skips
      // the success record for the request that was replaced.
      do
      {
        wasPrototype = false;

        // Replacement requests come from outside, so each one is given the container before it
        // runs.
        request.Container = objectContainer;
        LoggingMode logMode = request.DefaultLoggingMode;

        int logAction = -1;
        // The per-operation log mode is looked up only when the request's default mode allows
        // logging; otherwise logAction stays -1 and nothing is recorded for this iteration.
        if (logMode != LoggingMode.None)
          logAction = dataManagerEx.OperationTypes.GetLogMode(request.OperTypeName);

        {
          string operTypeName = request.OperTypeName;
          long? objectId = request.ObjectID;
          // A replacement request with the same operation name and object ID as the one before it
          // gets no second start record.
          if (!(operTypeName == lastOperTypeName && objectId == lastObjectId))
          {
            // Start records need log mode value 3 together with success logging enabled in the
            // default mode.
            if (logAction == 3 
                && logMode.LogSucessEnabled())
            {
              requestLogger.RegisterRequestStart(operTypeName, objectId, dataManagerEx, request.User);
            }

            lastObjectId = objectId;
            lastOperTypeName = operTypeName;
          }
        }

        try
        {
          _currentRequest = request;
          request.Execute();
          // Read before the forward check, so the ID recorded is that of the last request that
          // completed Execute, replacements included.
          lastProcessedId = request.ChangedObjectID;
          TransferRequestException forward = request.Response as TransferRequestException;
          if (forward != null)
          {
            log.DebugFormat("Получен запрос на замену выполняемого запроса");
            wasPrototype = true;
            request = forward.Request;
            continue;
          }
          // When a replacement produced the result, it is copied to the original request, which is
          // the object the caller still holds.
          if (!ReferenceEquals(regRequest, request))
          {
            regRequest.Response = request.Response;
          }
        }
        catch (TransferRequestException forward)
        {
          log.DebugFormat("Получен запрос на замену выполняемого запроса");
          wasPrototype = true;
          request = forward.Request;
          continue;
        }
        catch (Exception e)
        {
          // GetBaseException finds a TransferRequestException wrapped inside other exceptions, so
          // it is handled like a direct hand-off.
          TransferRequestException forward = e.GetBaseException() as TransferRequestException;
          if (forward == null)
          {
            log.ErrorFormat("ExecuteRequest ({0}): {1}", _buildVersion, e);
            // Errors are recorded only for log mode value 2 with error logging enabled; the
            // exception is then rethrown with its stack intact.
            if (logAction == 2
                && logMode.LogErrorEnabled())
            {
              requestLogger.RegisterRequestError(request.OperTypeName, request.ObjectID, e, dataManagerEx, request.User);
            }
            throw;
          }
          else
          {
            log.DebugFormat("Получен запрос на замену выполняемого запроса");
            wasPrototype = true;
            request = forward.Request;
            continue;
          }
        }
        finally
        {
          // Runs on every exit path, including continue and rethrow, so CurrentRequest never
          // outlives Execute.
          _currentRequest = null;
        }
        // Success is recorded only for log mode value 2 and only for the request that finished
        // without handing off.
        if (logAction == 2 
            && logMode.LogSucessEnabled())
        {
          requestLogger.RegisterRequestSuccess(request.OperTypeName, request.ObjectID, dataManagerEx, request.User);
        }

      } while (wasPrototype);

      // refresh change tracking
      if (lastProcessedId != null && lastProcessedId.Value != 0)
      {
        //запуск в пуле потоков в асинхронном режиме - обработка запросов пользовательских действий
        //распределяется по разным потокам
        Task.Factory.StartNew(() => InformAboutChange(lastProcessedId.Value, objectContainer.ChangeTrackingService));
      }
    }

    /// <summary>
    /// Runs on a thread-pool task started by ExecuteRequest and catches everything, so a tracking
    /// failure is only logged as a warning and never reaches the request's caller.
    /// </summary>
    private static void InformAboutChange(long id, IChangeTrackingService changeTrackingService)
    {
      try
      {
        log.DebugFormat("InformAboutChange. id={0}", id);
        changeTrackingService.InformAboutChange(new[] { id });
      }
      catch (Exception e)
      {
        log.WarnFormat("Fail to inform about id={0}: {1}", id, e);
      }
    }
  }
}
