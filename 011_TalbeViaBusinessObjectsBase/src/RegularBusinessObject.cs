using System;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Core;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Base
{
  /// <summary>Базовый класс для бизнес объектов, которые загружаются из бd
  ///   по определенным правилам</summary>
  public abstract class RegularBusinessObject
    : StorableObject, IRegularBusinessObject
  {
    /// <summary>Равен null, если объект еще не инициализирован.</summary>
    private bool? _cachedLongLiving;

    /// <summary>Объект, представленный данным класом,
    ///   в настоящий момент заблокирован локально текущим пользователем</summary>
    public abstract bool IsMyLock { get; }

    public abstract void LockObject();

    public abstract void UnlockObject();

    public abstract void UpdateLockStatus();

    /// <summary>Инициализация объекта данными, загруженными через
    ///   <see cref="IClientDataSource"/></summary>
    /// <param name="objectData">Данные объекта</param>
    protected RegularBusinessObject(DataRow objectData) : base(objectData) { }

    /// <summary>Инициализация объекта идентификатором</summary>
    /// <param name="objectID">Идентификатор БО</param>
    protected RegularBusinessObject(long objectID) : base(objectID) { }

    /// <summary>Конструктор, который полезен при взаимодействии с сервером</summary>
    /// <param name="objectData">Данные объекта</param>
    /// <param name="initializeObject">Выполнять ли инициализацию объекта</param>
    protected RegularBusinessObject(DataRow objectData, bool initializeObject)
      : base(objectData, initializeObject) { }

    /// <summary>Конструктор, который полезен при взаимодействии с сервером</summary>
    /// <param name="objectID">Идентификатор БО</param>
    /// <param name="initializeObject">Выполнять ли инициализацию объекта</param>
    protected RegularBusinessObject(long objectID, bool initializeObject)
      : base(objectID, initializeObject) { }

    /// <summary>Глобальный идентификатор объекта (ИД класса + ИД л.стр.)</summary>
    /// <remarks>Для обратной совместимости. Новый код должен использовать
    ///   <see cref="ID"/>.</remarks>
    [Obsolete("Use property ID instead")]
    public Guid UID { get { return (Guid)ModelKey; } }

    public long ID { get { return (long)ModelKey; } }

    public override bool IsLongLiving
    {
      get
      {
        // Only a value computed from a known Entity is cached. While Entity is null the base value
        // is returned uncached, so later calls try again.
        if (_cachedLongLiving.HasValue)
          return _cachedLongLiving.Value;

        var entity = Entity;
        if (entity == null)
          return base.IsLongLiving;

        return (_cachedLongLiving = HasPreloadChildren(entity)).Value;
      }
    }

    internal static bool HasPreloadChildren(IEntity entity)
    {
      // Long-living means at least one child is preloaded, either plainly or with ordering. An
      // entity without children gives false.
      return entity.Childs.Any(
        c => c.Preload == PreloadMode.Preload || c.Preload == PreloadMode.PreloadOrderBy);
    }

    public override bool HasRight(long rightID)
    {
      return CurrentUserInstance.CheckOperRightClient(
        ID, ObjectType, rightID, "RIGHTS");
    }

    #region LastEditDate

    /// <summary>Возвращает время последней модификации объекта</summary>
    /// <remarks>Время последнего изменения объекта или минимальная дата,
    ///   если запрос не был выполнен до конца</remarks>
    public DateTime GetLastEditDateTime(DateTime lastCheck)
    {
      // A new object has no server copy to compare with, so lastCheck is returned as passed.
      if (State == ObjectState.New) // Объект новый, поэтому изменений не было
      {
        log.DebugFormat("GetLastEditDateTime: {0} {1} {2}", State, EntityName, ModelKey);
        return lastCheck;
      }
      var lastEdit = lastCheck;
      // Vocabulary lists are never checked on the server, and lastCheck comes back unchanged.
      if (EntityName == "VOCABULARIESLIST")
      {
        log.Debug("GetLastEditDateTime: VocabulariesLists");
        return lastEdit;
      }
      // Per the summary above, a query that did not finish yields DateTime.MinValue.
      lastEdit = DataSource.DateTimeObjectChanged(
        (Guid)ModelKey, "ID", lastCheck, ObjectType, "LastEditDateTime", "CreateDateTime");
      log.DebugFormat("GetLastEditDateTime: {0} {1} {2}", lastEdit, EntityName, ModelKey);
      return lastEdit;
    }

    public bool IsChangedOnServer()
    {
      var curEdit = LastEditDateTime;
      var lastEdit = GetLastEditDateTime(DateTime.MinValue);
      // A new object or a vocabulary list makes GetLastEditDateTime return the MinValue passed
      // here, so both always count as changed. MinValue from an unfinished query counts as changed
      // too.
      return lastEdit > curEdit || lastEdit == DateTime.MinValue;
    }

    /// <summary>Дата создания</summary>
    /// <remarks>Возвращает null, если дата не задана</remarks>
    public DateTime? CreationDate
    {
      get
      {
        var dt = Attributes.GetDateTime(
          "CreateDateTime", DateTime.MinValue, DateTime.MinValue);
        // Both defaults are MinValue, so a missing value and a stored MinValue both become null.
        if (dt == DateTime.MinValue)
          return null;
        return dt;
      }
    }

    /// <summary>Дата редактирования</summary>
    /// <remarks>Возвращает null, если дата не задана</remarks>
    public DateTime? LastEditDate
    {
      get
      {
        var dt = Attributes.GetDateTime(
          "LastEditDateTime", DateTime.MinValue, DateTime.MinValue);
        // Same mapping as CreationDate, read from the LastEditDateTime attribute.
        if (dt == DateTime.MinValue)
          return null;
        return dt;
      }
    }

    #endregion

    /// <summary>Логгер для данного класса.</summary>
    private static readonly ILog log = LogManager.GetLogger(
      MethodBase.GetCurrentMethod().DeclaringType);
  }
}
