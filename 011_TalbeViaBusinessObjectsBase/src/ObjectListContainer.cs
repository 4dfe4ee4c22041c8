/*
 * Keeps a business object's named child lists in a name-keyed dictionary and keeps those lists in
 * step with data sets returned from requests. A subclass fills the dictionary through FillLists
 * during Initialize, and the indexers, Contains and GetListDirect all read from it.
 * CreateLoadListRequest builds a read request for one list as a child node under this object's
 * type. FillReadObjectNode adds list child nodes to a whole-object read. The two ReceiveData
 * overloads match incoming tables to lists by name, push row values into the listed objects, and
 * wrap list changes in BeginChange/EndChange, with EndChange queued on Events. AddToList and
 * DeleteListData edit a list's table in Data directly and fire the added or deleted notification.
 */
namespace TalbeVia.BusinessObjects.Base
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using System.Reflection;

  using log4net;
  using TalbeVia.CommonTypes.Utils;
  using TalbeVia.BusinessObjects.Interfaces;
  using TalbeVia.BusinessObjects.Interfaces.Data;
  using TalbeVia.BusinessObjects.Interfaces.Exceptions;
  using TalbeVia.BusinessObjects.Utils;
  using TalbeVia.Repository;

  [EntityName("OBJECTLISTCONTAINER")]
  public abstract class ObjectListContainer : ViewableObject, IRuntimeObjectListContainer
  {
    #region Static Fields

    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    #endregion

    #region Fields

    /// <summary>
    /// Shared by every lookup. Initialize replaces it with a case-insensitive dictionary, so
    /// "Items" and "ITEMS" then find the same list. The list-taking constructor stores the caller's
    /// instance with whatever comparer it was built with.
    /// </summary>
    private IDictionary<string, IRuntimeObjectList> _listsColl;

    /// <summary>
    /// Called by Initialize with a new empty dictionary and by RebuildLists with the current one;
    /// the subclass adds its lists keyed by list name.
    /// </summary>
    protected abstract void FillLists(IDictionary<string, IRuntimeObjectList> listCollection);

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Passes object id 0 to the base and keeps the given dictionary instance itself rather than a
    /// copy.
    /// </summary>
    protected ObjectListContainer(IDictionary<string, IRuntimeObjectList> lists) : base(0L)
    {
      _listsColl = lists;
    }

    #endregion

    #region PublicProperties

    protected IDictionary<string, IRuntimeObjectList> Lists
    {
      get 
      {
        log.Debug("Свойство Lists, get");
        return _listsColl;
      }
    }

    /// <summary>
    /// Forwards to the public indexer, so callers through either interface get the same list.
    /// </summary>
    IObjectList IObjectListContainer.this[string listName]
    {
      get
      {
        return this[listName];
      }
    }

    /// <summary>
    /// Yields null instead of throwing for an unknown name, because GetListDirect uses TryGetValue.
    /// </summary>
    public virtual IRuntimeObjectList this[string listName]
    {
      get
      {
        log.Debug("Свойство this[string], get");
        return GetListDirect(listName);
      }
    }

    #endregion

    #region PublicConstructors

    protected ObjectListContainer(DataRow objectData)
      : base(objectData)
    {
      log.Debug("Конструктор, принимающий строку данных");
    }

    protected ObjectListContainer(long objectID)
      : base(objectID)
    {
      log.Debug("Конструктор, принимающий идентификатор");
    }

    protected ObjectListContainer(DataRow objectData, Boolean initializeObject)
      : base(objectData, initializeObject)
    {
      log.Debug("Конструктор, принимающий строку данных");
    }

    protected ObjectListContainer(long objectID, Boolean initializeObject)
      : base(objectID, initializeObject)
    {
      log.Debug("Конструктор, принимающий идентификатор");
    }

    #endregion

    #region Methods

    /// <summary>
    /// Scans the dictionary values linearly, using the list type's default equality.
    /// </summary>
    public virtual Boolean Contains(IObjectList list)
    {
      log.Debug("Метод Contains с параметром-списком");
      return Lists.Values.Contains(list);
    }

    public virtual Boolean Contains(string listName)
    {
      log.Debug("Метод Contains с параметром-строкой");
      return Lists.ContainsKey(listName);
    }

    protected internal IRuntimeObjectList GetListDirect(string listName)
    {
      IRuntimeObjectList result;

      // On a miss TryGetValue leaves result at null, which is what the method returns.
      Lists.TryGetValue(listName, out result);

      return result;
    }

    /// <summary>
    /// By default a list counts as affected exactly when the data set holds its table; overrides
    /// decide which lists ReceiveData brackets with BeginChange/EndChange.
    /// </summary>
    protected virtual Boolean IsListAffected(string listName, DataSet data)
    {
      log.Debug("Метод IsListAffected");
      return IsListInData(listName, data);
    }

    private Boolean IsListInData(string listName, DataSet data)
    {
      log.Debug("Метод IsListInData");
      return data.Tables.Contains(GetListTableName(listName));
    }

    /// <summary>
    /// Yields "ListItem" only when this entity has a child named listName that belongs to the group
    /// named by objectLoadMode; otherwise null, and FillReadObjectNode then adds no node for that
    /// list.
    /// </summary>
    public virtual string GetListItemLoadMode(string listName, string objectLoadMode)
    {
      log.Debug("Метод GetListItemLoadMode");

      var obj = Entity.GetChild(listName);
      if (obj != null && obj.IsMemberOfGroup(objectLoadMode))
      {
        return "ListItem";
      }

      return null;
    }

    /// <summary>
    /// Identity mapping; together with GetListName it lets ReceiveData go from a table name back to
    /// its list and forth again.
    /// </summary>
    public string GetListTableName(string listName)
    {
      log.DebugFormat("Метод GetListTableName [{0}]", listName);
      return listName;
    }

    protected string GetListName(string tableName)
    {
      log.DebugFormat("Метод GetListName [{0}]", tableName);
      return tableName;
    }

    /// <summary>
    /// Builds the request in a fixed order: read action, the owner node with GetListBaseLoadMode's
    /// mode, then a child node for the list with the caller's constraint. Options are reset to None
    /// before AdjustRequestOptions, so the adjustment always starts from the same value.
    /// </summary>
    protected virtual IRequestBuilder CreateLoadListRequest(string listName, string loadMode, IConstraint constraint)
    {
      log.Debug("Метод CreateLoadListRequest, вход");
      IRequestBuilder request = CreateRequest();
      IActionBuilder action = CreateReadListAction(request, listName, loadMode);
      FillReadListBase(action.ObjectNode, listName, loadMode);
      FillReadListRelation(CreateListRelation(action.ObjectNode, listName), listName, loadMode, constraint);
      request.Options = RequestOptions.None;
      AdjustRequestOptions(request);
      log.Debug("Метод CreateLoadListRequest, выход");
      return request;
    }

    protected virtual IActionBuilder CreateReadListAction(IRequestBuilder request, string listName, string loadMode)
    {
      log.Debug("Метод CreateReadListAction");
      return CreateReadAction(request, false);
    }

    protected virtual void FillReadListBase(IObjectBuilder objectBase, string listName, string loadMode)
    {
      log.Debug("Метод FillReadListBase, вход");
      // The owner node reads this object's type table; only the child node carries the list's
      // table name.
      objectBase.TableName = ObjectType;
      objectBase.LoadMode = GetListBaseLoadMode(listName, loadMode);
      log.Debug("Метод FillReadListBase, выход");
    }

    protected virtual IObjectBuilder CreateListRelation(IObjectBuilder objectNode, string listName)
    {
      log.Debug("Метод CreateListRelation");
      return objectNode.CreateChild(listName);
    }

    protected virtual void FillReadListRelation(IObjectBuilder listObject, string listName, string loadMode, IConstraint constraint)
    {
      log.Debug("Метод FillReadListRelation, вход");
      listObject.TableName = GetListTableName(listName);
      listObject.LoadMode = GetListRelationLoadMode(listName, loadMode);
      listObject.Constraint = constraint;
      log.Debug("Метод FillReadListRelation, выход");
    }

    protected override void Initialize()
    {
      log.Debug("Метод Initialize, вход");
      // A fresh dictionary drops any lists set earlier, including one passed to the list-taking
      // constructor. Lists are filled before base.Initialize runs.
      _listsColl = new Dictionary<string, IRuntimeObjectList>(StringComparer.OrdinalIgnoreCase);
      FillLists(_listsColl);

      base.Initialize();
      log.Debug("Метод Initialize, выход");
    }

    protected override void FillReadObjectNode(IObjectBuilder objectNode, string loadMode)
    {
      log.Debug("Метод FillReadObjectNode, вход");
      base.FillReadObjectNode(objectNode, loadMode);

      string itemLoadMode;
      // Each qualifying list gets a child node with a null constraint, so no filter is applied to
      // the list rows in a whole-object read.
      foreach(var list in Lists.Values)
      {
        itemLoadMode = GetListItemLoadMode(list.Name, loadMode);
        if (!string.IsNullOrEmpty(itemLoadMode))
        {
          var listObject = CreateListRelation(objectNode, list.Name);
          FillReadListRelation(listObject, list.Name, itemLoadMode, null);
        }
      }

      log.Debug("Метод FillReadObjectNode, выход");
    }

    /// <summary>
    /// Default mode for the owner node in a single-list read; overrides can choose it per list and
    /// load mode.
    /// </summary>
    protected virtual string GetListBaseLoadMode(string listName, string loadMode)
    {
      return "None";
    }

    protected virtual string GetListRelationLoadMode(string listName, string loadMode)
    {
      return "ListItem";
    }

    /// <summary>
    /// The dictionary is not cleared first, so FillLists receives it with its current entries.
    /// </summary>
    protected void RebuildLists()
    {
      FillLists(_listsColl);
    }

    protected override void ReceiveData(DataSet objectData, Guid requestID, IRuntimeParseDataSchema options)
    {
      log.Debug("Метод ReceiveData (OI), вход");

      var changedLists = new List<IModifiableRuntimeObjectList>();
      
      try
      {
        // Every list must implement IModifiableRuntimeObjectList; otherwise the foreach cast
        // throws InvalidCastException.
        foreach (IModifiableRuntimeObjectList list in Lists.Values)
        {
          // Item objects are updated before BeginChange and before the list is marked loaded, so
          // an affected list enters its change bracket with updated items.
          if (IsListInData(list.Name, objectData))
          {
            UpdateListElements(list.Name, objectData.Tables[GetListTableName(list.Name)], list.ItemEntity.Name);
          }
          if (IsListAffected(list.Name, objectData))
          {
            changedLists.Add(list);
            list.BeginChange(false);
          }
          
          // Only lists whose table arrived are marked loaded; lists missing from the data keep
          // their NeedsReload flag and state.
          if (IsListInData(list.Name, objectData))
          {
            list.NeedsReload = false;
            list.State = ObjectState.Original;
          }
        }
        base.ReceiveData(objectData, requestID, options);
      }
      finally
      {
        // Runs even when an update or base.ReceiveData throws, so every list given
        // BeginChange(false) gets a queued EndChange(false).
        foreach (var list in changedLists)
        {
          // EndChange is deferred through Events instead of called here, and is queued with null
          // as the second argument, unlike the other overload which passes the list.
          Events.Add(() => list.EndChange(false), null);          
        }
      }
      
      log.Debug("Метод ReceiveData, выход");
    }

    protected override void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
    {
      log.Debug("Метод ReceiveData (NI), вход");

      // On failure no data is processed: ReceiveDataFault runs first, then a translated common
      // error is thrown if there is one, otherwise the exception is wrapped in
      // BusinessLayerException.
      if (exception != null)
      {
        ReceiveDataFault(exception);
        Exception commonError = exception.TranslateCommonErrors();
        if (commonError != null)
        {
          throw commonError;
        }
        throw new BusinessLayerException(exception.Message, exception, log);
      }

      // The EndChange actions added below are collected in this scope, which is disposed at the
      // end of the using block.
      using (var subScope = Events.OpenScope())
      {
        var isDataReceived = false;

        // Walks tables rather than lists, so a table whose name maps to no list is ignored.
        foreach (DataTable table in objectData.Tables.Cast<DataTable>())
        {
          IRuntimeObjectList iList;
          var listName = GetListName(table.TableName);
          if (Lists.TryGetValue(listName, out iList))
          {
            var list = (IModifiableRuntimeObjectList)iList;
            // Cleared for every matched list, before the affected check, so an unaffected list is
            // still marked loaded.
            list.NeedsReload = false;
            if (IsListAffected(list.Name, objectData))
            {
              list.BeginChange(true);
              Events.Add(()=>list.EndChange(true), list);
            }
            UpdateListElements(list.Name, objectData.Tables[GetListTableName(list.Name)], list.ItemEntity.Name);
            isDataReceived = true;
          }
        }

        base.ReceiveData(objectData, exception, options);

        // State moves from RequestExecuting to Original only if at least one list table arrived;
        // otherwise it stays, unless base.ReceiveData changed it, and a warning is logged.
        if (isDataReceived && State ==
        ObjectState.RequestExecuting)
        {
          State = ObjectState.Original;
        }
        if (State ==
        ObjectState.RequestExecuting)
        {
          log.WarnFormat("ReceiveData(N): состояние осталось RequestExecuting. id {0}, entity {1}, type {2}", ModelKey, EntityName, GetType());
        }
      }
      log.Debug("Метод ReceiveData, выход");
    }

    protected virtual void UpdateListData(string listName, DataRow newObject)
    {
      log.Debug("Метод UpdateListData, вход");
      if (newObject == null)
      {
        log.Warn("Метод UpdateListData, выход, данные отсутствуют");
        return;
      }

      // Copy duplicates the row's whole table, structure and all rows, not just this row; renaming
      // the copy leaves the source table's name unchanged while ParseData reads it as the list's
      // table.
      var newObjectTable = newObject.Table.Copy();
      newObjectTable.TableName = listName;
      ParseData(newObjectTable, ParseDataOptions.AddDependantRelationsOnAdd);
      log.Debug("Метод UpdateListData, выход");
    }

    protected virtual void DeleteListData(string listName, IBusinessObject obj)
    {
      log.Debug("Метод DeleteListData, вход");
      if (obj == null)
      {
        log.Debug("Метод DeleteListData, выход, пустой объект");
        return;
      }

      // A missing table or a key with no matching row ends the method before BeginChange, so no
      // change bracket or notification happens.
      var table = Data.Tables[GetListTableName(listName)];
      var toBeDeleted = table == null ? null : table.Rows.Find(obj.ModelKey.ToArray(table));

      if (toBeDeleted == null)
      {
        log.Debug("Метод DeleteListData, выход, пустые данные");
        return;
      }

      var list = (IModifiableRuntimeObjectList)GetListDirect(listName);

      try
      {
        list.BeginChange(true);

        // Deleting then calling AcceptChanges removes the row outright instead of leaving it in
        // the Deleted state; AcceptChanges also commits any other pending changes in that table.
        toBeDeleted.Delete();
        table.AcceptChanges();

        list.FireDeletedFromList(obj.ModelKey);
      }
      finally
      {
        // Pairs with BeginChange even if the delete or the notification throws.
        list.EndChange(true);
      }
      log.Debug("Метод UpdateListData, выход");
    }

    /// <summary>
    /// Inserts or updates a row for obj in the list's table; a null obj or a missing table does
    /// nothing and fires no event.
    /// </summary>
    public virtual void AddToList(string listName, IBusinessObject obj)
    {
      log.Debug("Метод AddToList, вход");
      if (obj == null)
      {
        log.Debug("Метод AddToList, выход, пустой объект");
        return;
      }

      var table = Data.Tables[GetListTableName(listName)];
      if (table != null)
      {
        var list = (IModifiableRuntimeObjectList)GetListDirect(listName);
        try
        {
          list.BeginChange(true);

          var newRow = table.NewRow();
          var addNew = true;
          // Without a primary key the lookup is skipped and a new row is always added. With one,
          // an existing row with obj's key is reused and overwritten in place.
          if (table.PrimaryKey.Length > 0 && table.Rows.Contains(obj.ModelKey.ToArray(table)))
          {
            addNew = false;
            newRow = table.Rows.Find(obj.ModelKey.ToArray(table));
          }

          // Only attributes with a matching column are copied. Example: attributes Id, Name, Extra
          // against columns Id, Name write Id and Name and skip Extra; a null Name becomes DBNull.
          foreach (KeyValuePair<string, object> pair in obj.Attributes)
          {
            if (table.Columns.Contains(pair.Key))
            {
              //не выкидываем исключение, если значение NULL - explicit DbNull conversion
              if (obj.Attributes[pair.Key] == null)
              {
                newRow[pair.Key] = DBNull.Value;
              }
              else
              {
                DataSetUtils.SetRowValue(newRow, pair.Key.ToString(), obj.Attributes[pair.Key.ToString()]);
              }
            }
          }
          if (addNew)
          {
            table.Rows.Add(newRow);
          }
          // Commits the added or changed row, so the table holds no pending changes once the added
          // notification fires.
          table.AcceptChanges();

          list.FireAddedToList(obj.ModelKey);
        }
        finally
        {
          list.EndChange(true);
        }
      }


      log.Debug("Метод UpdateListData, выход");
    }

    /// <summary>
    /// Default only refreshes existing item objects; overrides can call UnregisterListObjects or
    /// the MarkListObjects helpers instead.
    /// </summary>
    protected virtual void UpdateListElements(string listName, DataTable data, string itemEntityName)
    {
      UpdateListObjectsData(listName, data, itemEntityName);
    }

    protected void UnregisterListObjects(string listName, DataTable data, string itemEntityName)
    {
      log.DebugFormat("UnregisterListObjects. вход [{0}][{1}]", itemEntityName, listName);

      // Rows with no registered object are skipped; each object found is removed from the
      // session's ObjectManager.
      foreach (DataRow row in data.Rows)
      {
        var manager = SessionContext.CurrentContext.ObjectManager;
        IBusinessObject obj = manager.FindBusinessObject(row, itemEntityName);

        if (obj != null)
        {
          manager.UnregisterObject(obj);
          log.DebugFormat("UnregisterListObjects. Object [{0}] unregistered. object hash={1}", obj, obj.GetHashCode());
        }

      }

      log.Debug("UnregisterListObjects. выход");
    }

    protected void MarkListObjectsToReload(string listName, DataTable data, string itemEntityName)
    {
      log.DebugFormat("MarkListObjectsToReload. вход [{0}][{1}]", this, listName);

      foreach (DataRow row in data.Rows)
      {
        var manager = SessionContext.CurrentContext.ObjectManager;
        IBusinessObject obj = manager.FindBusinessObject(row, itemEntityName);

        // Skips the container itself so it does not downgrade its own state while receiving data.
        if (obj != null && !ReferenceEquals(this, obj))
        {
          var bObj = obj as BusinessObject;
          // Only Original objects become Uncomplete, set through SetStateValue; objects in other
          // states or not derived from BusinessObject are left alone.
          if (bObj != null && bObj.State == ObjectState.Original)
          {
            bObj.SetStateValue(ObjectState.Uncomplete);
          }
        }
      }
      log.Debug("MarkListObjectsToReload. выход");
    }

    protected void MarkListObjectsToFullReload(string listName, DataTable data, string itemEntityName)
    {
      log.DebugFormat("MarkListObjectsToFullReload. вход [{0}][{1}]", this, listName);

      foreach (DataRow row in data.Rows)
      {
        var manager = SessionContext.CurrentContext.ObjectManager;
        var obj = manager.FindBusinessObject(row, itemEntityName);

        if (obj != null)
        {
          // Downgrades Original objects through the State setter and, for ObjectListSupplier
          // items, flags every non-null list for reload too.
          var business = obj as BusinessObject;
          if(business.State == ObjectState.Original)
          {
            business.State = ObjectState.Uncomplete;
          }

          var so = obj as ObjectListSupplier;
          if (so != null)
          {
            foreach (var kvp in so.Lists)
            {
              if (kvp.Value != null)
              {
                kvp.Value.NeedsReload = true;
              }
            }
          }
        }
      }
      log.Debug("MarkListObjectsToFullReload. выход");
    }

    protected void UpdateListObjectsData(string listName, DataTable data, string itemEntityName)
    {
      log.DebugFormat("UpdateListObjectsData. вход [{0}][{1}]", this, listName);

      foreach (DataRow row in data.Rows)
      {
        // Looks objects up through BusinessObject.Factory rather than the session ObjectManager
        // used by the helpers above.
        var obj = BusinessObject.Factory.FindBusinessObject(row, itemEntityName) as IRuntimeBusinessObject;

        // UpdateObjectIfChanged runs for every found object whatever its state; only objects it
        // reports as changed and that were Original are downgraded to Uncomplete, and the
        // container itself is excluded.
        if (obj != null && BusinessObject.UpdateObjectIfChanged(obj, row))
        {
          if (obj.State == ObjectState.Original)
          {
            log.DebugFormat("UpdateListObjectsData. Object [{0}] changed. object hash={1}", obj, obj.GetHashCode());
            var bObj = obj as BusinessObject;
            if (bObj != null && bObj != this)
            {
              bObj.SetStateValue(ObjectState.Uncomplete);
            }
          }
        }
      }
      log.Debug("UpdateListObjectsData. выход");
    }
    #endregion
  }
}
