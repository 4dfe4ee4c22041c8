/*
 * Runs a create request down the filter chain and, when the request qualifies for a range check,
 * reads the new object back as the same user to confirm it is visible. Only the transactional
 * ProcessRequest performs the check. AcceptRequest decides whether to check, and
 * DataReceiverWrapper captures the created keys while forwarding every callback to the real
 * receiver. CheckCreatedObject then turns the first key into a read through BuildReadRequest and
 * CreateKeyConstraint. An empty read ends in AccessDeniedException, raised after the create itself
 * has already been passed down the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
  /// <summary>
  /// Запрос на создание объекта
  /// </summary>
  sealed class CreateRequestFilter : EmptyDataRequestFilter
  {
    /// <summary>
    /// Описание
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Нужно ли проверять права по умолчанию
    /// </summary>
    private static bool checkByDefault = AppSettingsHelper.GetAppSettingsBool("CheckRangeOnCreateByDefault", false);

    /// <summary>
    /// Обработка запроса
    /// </summary>
    /// <param name="request">Запрос</param>
    /// <param name="receiver">Получатель данных</param>
    /// <param name="requestID">уникальный идентификатор запроса</param>
    public override void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
    {
      base.ProcessRequest(request, receiver, requestID);
    }

    /// <summary>
    /// Обработка запроса
    /// </summary>
    /// <param name="transaction">транзакция</param>
    /// <param name="request">Запрос</param>
    /// <param name="receiver">Получатель данных</param>
    /// <param name="requestID">уникальный идентификатор запроса</param>
    public override void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
    {
      log.DebugFormat("Метод ProcessRequest {0}, вход", request);
      if (!AcceptRequest(request))
      {
        base.ProcessRequest(transaction, request, receiver, requestID);
        log.Debug("Метод ProcessRequest(), выход");
        return;
      }
      // The wrapper forwards every callback unchanged and keeps the last light-data dictionary,
      // which is the only source of the created row's key here.
      var wrapper = new DataReceiverWrapper(receiver);
      base.ProcessRequest(transaction, request, wrapper, requestID);

      var data = wrapper.LightData;
      // No key was reported, so there is nothing to read back and the create passes unchecked.
      if (data == null || data.Count == 0)
      {
        log.Debug("Метод ProcessRequest(), No LightData to check. Выход");
        return;
      }
      // Only the first reported key is read back, on the same transaction as the create.
      var key = data.Keys.First();
      if (!CheckCreatedObject(transaction, request, key))
      {
        log.ErrorFormat("ProcessRequest. [{0}] Created object {1} is not visible - access denied", request, key);
        throw new AccessDeniedException(log, "Созданный объект не удовлетворяет ограничениям");
      }
      log.Debug("Метод ProcessRequest(), выход");
    }

    /// <summary>
    /// Returns true when no key constraint can be built, so an object whose key cannot be recovered
    /// passes. Otherwise the read runs through the base chain into a SyncDataCollector, and the
    /// check passes when the collected table is not empty.
    /// </summary>
    private bool CheckCreatedObject(ITransactionEntry transaction, DataRequest request, CompoundKey key)
    {
      var newRequest = BuildReadRequest(request, key);
      if (newRequest == null)
        return true;
      var collector = new SyncDataCollector();
      base.ProcessRequest(transaction, newRequest, collector, 0);
      return !TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.IsEmpty(collector.DataTable);
    }


    /// <summary>
    /// System accounts, non-CREATE actions, non-write queries and entities without model keys are
    /// skipped first. ForceRangeCheck is tested before the CheckRangeOnCreateByDefault setting
    /// (false when absent) and before SkipRangeCheck, so a request carrying both hints is still
    /// checked. Without the force hint, a check needs the setting on, no skip hint, and a
    /// constraint on the entity or one of its ancestors.
    /// </summary>
    private bool AcceptRequest(DataRequest request)
    {
      if (request == null || request.Query == null || request.userData == null)
        return false;
      if (request.userData.IsSystem())
      {
        log.DebugFormat("AcceptRequest. {0} Server account. Skipped", request);
        return false;
      }
      if (request.Action != DataRequest.CREATE || !(request.Query is IWriteQuery))
        return false;
      if (((IQuery)request.Query).Entity.ModelKeys.Count == 0)
      {
        log.DebugFormat("AcceptRequest. {0} Zero-length key. Skipped", request);
        return false;
      }
      if (request.Query.Hints.ForceRangeCheck)
      {
        log.DebugFormat("AcceptRequest. {0} Hint set. Forced", request);
        return true;
      }
      if (!checkByDefault)
      {
        log.DebugFormat("AcceptRequest. {0} Skipped by default", request);
        return false;
      }
      if (request.Query.Hints.SkipRangeCheck)
      {
        log.DebugFormat("AcceptRequest. {0} Hint set. Skipped", request);
        return false;
      }
      if (HasConstraint(request.Query.Hints.SkipRightConstraintsCheck, ((IQuery)request.Query).Entity, new HashSet<IEntity>()))
      {
        log.DebugFormat("AcceptRequest. {0} accepted", request);
        return true;
      }
      log.DebugFormat("AcceptRequest. {0} No constraints. Skipped", request);
      return false;
    }


    /// <summary>
    /// Walks up Parents depth-first. An own Constraint always counts, while RightConstraint counts
    /// only when skipRightConstraints is false. processedEntities stops cycles and repeat visits to
    /// shared parents; because the constraint tests come first, a revisited entity still answers
    /// true for its own constraints.
    /// </summary>
    private bool HasConstraint(bool skipRightConstraints, IEntity entity, HashSet<IEntity> processedEntities)
    {
      if (!skipRightConstraints && entity.RightConstraint != null)
        return true;
      if (entity.Constraint != null)
        return true;
      if (processedEntities.Contains(entity))
        return false;
      processedEntities.Add(entity);
      if (entity.Parents != null)
        foreach (var x in entity.Parents)
          if (HasConstraint(skipRightConstraints, x, processedEntities))
            return true;
      return false;
    }

    /// <summary>
    /// перестроить запрос таким образом, чтобы он содержал только те строки, которые подходят под условия обработки
    /// </summary>
    /// <returns></returns>
    private DataRequest BuildReadRequest(DataRequest request, CompoundKey result)
    {
      var enitity = (IServerEntity)((IQuery)request.Query).Entity;
      var constraint = CreateKeyConstraint(request, result, enitity);
      // A null constraint means the key could not be rebuilt, and CheckCreatedObject then lets the
      // object pass.
      if (constraint == null)
        return null;
      IReadQuery query = new ReadQuery((IEntity)((IQuery)request.Query).Entity, constraint);
      // With SkipRightConstraintsApply set, no constraints from SecurityRequestFilter are added,
      // and the read-back only tests that the key exists.
      if (!request.Query.Hints.SkipRightConstraintsApply)
        SecurityRequestFilter.AddConstraints(((IQuery)query).Entity, query, new HashSet<IEntity>());
      foreach (IServerAttribute key in ((IQuery)query).Entity.ModelKeys)
        query.AddAttribute(key);
      // userData is copied so the read runs as the creating user.
      return new DataRequest(DataRequest.READ, (IQuery)query) {userData = request.userData };
    }


    /// <summary>
    /// A reported key with as many parts as the entity has model keys is mapped by position. Any
    /// other length goes to AdvancedKeyFilling, which rebuilds the key from the request's
    /// attributes. Each recovered value becomes an equality constraint, and the list is merged with
    /// GroupConstraint.Combine.
    /// </summary>
    private static IConstraint CreateKeyConstraint(DataRequest request, CompoundKey result, IEntity enitity)
    {
      var keyValues = new Dictionary<IAttribute, object>();
      if (result.Length != enitity.ModelKeys.Count)
      {
        AdvancedKeyFilling(request, result, enitity, keyValues);
      }
      else
      {
        SimpleKeysFilling(result, enitity, keyValues);
      }
      if (keyValues.Count == 0)
      {
        log.WarnFormat("BuildReadRequest. {0} cannot recover key for created object", request);
        return null;
      }
      var list = new List<IConstraint>();
      foreach (var pair in keyValues)
      {
        list.Add(AttributeConstraint.Equal(pair.Key, pair.Value));
      }
      var readConstraint = GroupConstraint.Combine(list.ToArray());
      return readConstraint;
    }


    private static void AdvancedKeyFilling(DataRequest request, CompoundKey result, IEntity enitity, Dictionary<IAttribute, object> keyValues)
    {
      // A multi-part key of the wrong length cannot be matched to the missing keys, so keyValues
      // stays empty.
      if (result.Length > 1)
      {
        log.WarnFormat("CreateKeyConstraint. {0} Returned more than 1 key", request);
        return;
      }
      var mquery = request.Query as IModifyingQuery;
      KeySearchByName(request, enitity, keyValues, mquery);
      if (keyValues.Count == enitity.ModelKeys.Count)
        return;
      var lastUndefined = KeySearchByColumn(request, enitity, keyValues, mquery);
      if (keyValues.Count == enitity.ModelKeys.Count)
        return;
      // The single reported value fills a gap only when exactly one model key is still missing.
      // Example: with model keys (OrderId, LineNo), the request supplies OrderId = 5 and the
      // create reports [17]. The name search records OrderId, the column search finds nothing for
      // LineNo and returns it, and LineNo = 17 is added.
      if (keyValues.Count == enitity.ModelKeys.Count - 1 && lastUndefined != null)
      {
        log.DebugFormat("CreateKeyConstraint. {0}. Восстановили из результата {1} = [{2}]", request, lastUndefined, result.At(0));
        keyValues[lastUndefined] = result.At(0);
      }
    }


    /// <summary>
    /// Values that IsNullValue reports as null under NonEmptyString are ignored. Found values are
    /// stored under the request's attribute object, not under the model key itself.
    /// </summary>
    private static void KeySearchByName(DataRequest request, IEntity enitity, Dictionary<IAttribute, object> keyValues, IModifyingQuery mquery)
    {
      foreach (var key in enitity.ModelKeys)
      {
        if (mquery.Attributes.Contains(key.Name))
        {
          var attr = mquery.Attributes[key.Name];
          if (attr != null && !attr.Value.IsNullValue(ValueCompareOptions.NonEmptyString))
          {
            keyValues[attr.Attribute] = attr.Value;
            log.DebugFormat("CreateKeyConstraint. {0}. Восстановили из запроса {1} = [{2}]", request, attr.Attribute, attr.Value);
          }
        }
      }
    }

    /// <summary>
    /// Handles keys still missing after the name search by comparing column names
    /// case-insensitively. Returns the last model key that found no attribute or only a null-like
    /// value; when several keys are in that state, only the last is returned.
    /// </summary>
    private static IAttribute KeySearchByColumn(DataRequest request, IEntity enitity, Dictionary<IAttribute, object> keyValues, IModifyingQuery mquery)
    {
      IAttribute lastUndefined = null;
      foreach (var key in enitity.ModelKeys.Where(x=>!keyValues.ContainsKey(x)))
      {
        var attr = mquery.Attributes.FirstOrDefault(a => string.Compare(a.Attribute.Column, key.Column, StringComparison.OrdinalIgnoreCase) == 0);
        if (attr == null)
        {
          lastUndefined = key;
          continue;
        }
        if (!attr.Value.IsNullValue(ValueCompareOptions.NonEmptyString))
        {
          keyValues[attr.Attribute] = attr.Value;
          log.DebugFormat("CreateKeyConstraint. {0}. Восстановили из запроса {1} = [{2}]", request, attr.Attribute, attr.Value);
        }
        else
        {
          lastUndefined = key;
        }
      }
      return lastUndefined;
    }


    /// <summary>
    /// Used only when the reported key's length equals the model key count. A one-part key goes to
    /// SingleModelKey; longer keys map part i to ModelKeys[i], so both orders must agree.
    /// </summary>
    private static void SimpleKeysFilling(CompoundKey result, IEntity enitity, Dictionary<IAttribute, object> keyValues)
    {
      if (result.Length == 1)
      {
        keyValues[(IAttribute)enitity.SingleModelKey] = result.At(0);
        return;
      }
      for (var i = 0; i < result.Length; i++)
      {
        keyValues[(IAttribute)enitity.ModelKeys[i]] = result.At(i);
      }
    }
  }


  /// <summary>
  /// Pass-through receiver whose LightData stays null until TakeDataLight is called.
  /// </summary>
  class DataReceiverWrapper : IServerDataReceiver
  {
    private IServerDataReceiver _parent;
    private IDictionary<CompoundKey, ILightData> _data;
    

    public IDictionary<CompoundKey, ILightData> LightData {
      get { return _data; }
    }

    public DataReceiverWrapper(IServerDataReceiver parent)
    {
      _parent = parent;
    }

    public void Canceled(long requestID)
    {
      _parent.Canceled(requestID);
    }

    public void Completed(long requestID)
    {
      _parent.Completed(requestID);
    }

    public void RequestAccepted(Guid requestGuid, long requestID)
    {
      _parent.RequestAccepted(requestGuid, requestID);
    }

    public int TakeCount(long requestID, string dataSetName, string tableName, int count)
    {
      return _parent.TakeCount(requestID, dataSetName, tableName, count);
    }

    public TalbeVia.Server.DataLayer.Interfaces.Data.IDataWriter GetDataWriter(long requestID)
    {
      return _parent.GetDataWriter(requestID);
    }

    public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
    {
      _parent.TakeDataLight(requestID, data);
      // Each call replaces the stored dictionary, so only the last batch is kept.
      _data = data;
    }
  }
}
