/*
 * Narrows delete requests to rows the caller may see before they reach the rest of the filter
 * chain. When AcceptRequest lets a request through, AdjustRequest reads the matching keys using
 * the request's constraint plus security constraints and waits for the result. PostProcessRequest
 * then rewrites the request to target the row found. No match ends the request with Completed and
 * nothing deleted, and one match sends the rewritten request on. Several matches are rejected
 * outside a transaction, while inside one each row is deleted separately through the nested
 * Wrapper, which gathers their results into one callback.
 */
using System.Collections.Generic;
using System.Data;
using TalbeVia.Repository;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
  /// <summary>
  /// Запрос на удаление
  /// </summary>
  sealed class DeleteRequestFilter : EmptyDataRequestFilter
  {
    /// <summary>
    /// Описание
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Нужно ли проверять права по умолчанию
    /// </summary>
    private static bool checkByDefault = AppSettingsHelper.GetAppSettingsBool("CheckRangeOnDeleteByDefault", true);

    /// <summary>
    /// Обработка запроса
    /// </summary>
    /// <param name="request">Запрос</param>
    /// <param name="receiver">Получатель данных</param>
    /// <param name="requestID">уникальный идентификатор запроса</param>
    public override void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
    {
      log.Debug("Метод ProcessRequest(), вход");
      if (!AcceptRequest(request))
      {
        log.Debug("Метод ProcessRequest(), not Delete request. skipped");
        base.ProcessRequest(request, receiver, requestID);
        log.Debug("Метод ProcessRequest(), выход");
        return;
      }
      // Outside a transaction, several matching rows make AdjustRequest throw rather than delete
      // row by row.
      var adjusted = AdjustRequest(request);
      if (adjusted == null)
      {
        log.DebugFormat("ProcessRequest. Adjusted request {0} is empty.", request);
        // Nothing visible matched, so the delete is not passed on and the receiver is told the
        // request completed.
        receiver.Completed(requestID);
        log.Debug("Метод ProcessRequest(), выход");
        return;
      }
      log.DebugFormat("ProcessRequest. Proceed adjusted {0}", adjusted);
      // adjusted is the original request object with its key attributes replaced by the matched
      // row's values.
      base.ProcessRequest(adjusted, receiver, requestID);
      log.Debug("Метод ProcessRequest(), выход");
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
        log.Debug("Метод ProcessRequest(), not Delete request. skipped");
        base.ProcessRequest(transaction, request, receiver, requestID);
        log.Debug("Метод ProcessRequest(), выход");
        return;
      }
      // Inside a transaction, several matching rows are deleted here one by one, and AdjustRequest
      // then returns null as well.
      var adjusted = AdjustRequest(transaction, request, receiver, requestID);
      if (adjusted == null)
      {
        log.DebugFormat("ProcessRequest. Adjusted request {0} is empty.", request);
        // This path reports completion with requestID, both when nothing matched
        // and after a row-by-row delete.
        receiver.Completed(requestID);
        log.Debug("Метод ProcessRequest(), выход");
        return;
      }
      log.DebugFormat("ProcessRequest. Proceed adjusted {0}", adjusted);
      base.ProcessRequest(transaction, adjusted, receiver, requestID);
      log.Debug("Метод ProcessRequest(), выход");
    }


    /// <summary>
    /// System accounts and incomplete requests are never checked. ForceRangeCheck accepts only a
    /// DELETE action or an IDeleteQuery, regardless of the CheckRangeOnDeleteByDefault setting.
    /// Otherwise SkipRangeCheck, or the setting being off (it is true when absent), skips the
    /// request. Unlike the create filter, no entity constraints are inspected.
    /// </summary>
    private bool AcceptRequest(DataRequest request)
    {
      if (request == null || request.Query == null || request.userData == null)
        return false;
      if (request.userData.IsSystem())
        return false;
      if (request.Query.Hints.ForceRangeCheck)
      {
        var result = request.Action == DataRequest.DELETE || request.Query is IDeleteQuery;
        if (result) {
          log.DebugFormat("AcceptRequest. {0} hint set. Forced", request);
        }
        return result;
      }
      if (request.Query.Hints.SkipRangeCheck)
      {
        log.DebugFormat("AcceptRequest. {0} hint set. Skipped", request);
        return false;
      }
      if (!checkByDefault)
      {
        log.DebugFormat("AcceptRequest. {0} Skipped by default", request);
        return false;
      }
      return request.Action == DataRequest.DELETE || request.Query is IDeleteQuery;
    }

    /// <summary>
    /// перестроить запрос таким образом, чтобы он содержал только те строки, которые подходят под условия обработки
    /// </summary>
    /// <param name="sourceRequest"></param>
    /// <returns></returns>
    private DataRequest AdjustRequest(DataRequest sourceRequest)
    {
      // The read uses request ID 0 and its own collector. WaitForCompletion blocks until the read
      // finishes, so the row count is final before the request is rewritten.
      var readRequest = BuildReadRequest(sourceRequest);
      var collector = new SyncDataCollector();
      base.ProcessRequest(readRequest, collector, 0);
      collector.WaitForCompletion();
      return PostProcessRequest(sourceRequest, collector);
    }

    /// <summary>
    /// перестроить запрос таким образом, чтобы он содержал только те строки, которые подходят под условия обработки
    /// </summary>
    /// <param name="transaction">транзакция</param>
    /// <param name="sourceRequest"></param>
    /// <param name="receiver"></param>
    /// <param name="requestID">уникальный идентификатор запроса</param>
    /// <returns></returns>
    private DataRequest AdjustRequest(ITransactionEntry transaction, DataRequest sourceRequest, IServerDataReceiver receiver, long requestID)
    {
      var readRequest = BuildReadRequest(sourceRequest);
      var collector = new SyncDataCollector();
      base.ProcessRequest(transaction, readRequest, collector, 0);
      collector.WaitForCompletion();
      return PostProcessRequest(transaction, sourceRequest, collector, receiver, requestID);
    }

    /// <summary>
    /// перестроить запрос таким образом, чтобы он содержал только те строки, которые подходят под условия обработки
    /// </summary>
    /// <returns></returns>
    private DataRequest BuildReadRequest(DataRequest request)
    {
      // The read reuses the delete's constraint on the same entity, so it selects the same rows
      // the delete would.
      IReadQuery query = new ReadQuery((IEntity)request.Query.Entity, request.Query.Constraint);
      if (!request.Query.Hints.SkipRightConstraintsApply)
        SecurityRequestFilter.AddConstraints(((IQuery)query).Entity, query, new HashSet<IEntity>());
      // All entity Keys are selected because the rewrite later reads row[key.Name] for each of
      // them.
      foreach (IServerAttribute key in ((IQuery)query).Entity.Keys)
        query.AddAttribute(key);
      var modifier = request.Query as IModifyingQuery;
      if (modifier != null) {
        foreach (var attr in modifier.Attributes)
        {
          // Attributes marked IncludeInResult also narrow the read as equality constraints; other
          // attributes do not affect which rows are selected.
          if (attr.IncludeInResult)
            ((IQuery)query).AddConstraint(AttributeConstraint.Equal(attr.Attribute, attr.Value));
        }
      }
      return new DataRequest(DataRequest.READ, (IQuery)query) {userData = request.userData };
    }

    /// <summary>
    /// Перестроить запрос, в соответствии 
    /// </summary>
    /// <param name="sourceRequest">исходный запрос</param>
    /// <param name="collector">Результат выборки</param>
    /// <returns></returns>
    private DataRequest PostProcessRequest(DataRequest sourceRequest, SyncDataCollector collector)
    {
      if (collector.DataTable == null || collector.DataTable.Rows.Count == 0)
      {
        log.DebugFormat("AdjustRequest. [{0}] no data found", sourceRequest);
        return null;
      }
      // Without a transaction, more than one matching row is refused with InternalServerException.
      if (collector.DataTable.Rows.Count > 1)
      {
        throw new InternalServerException(log, "Удаление нескольких строк не поддерживается. [{0}]", sourceRequest);
      }
      return AdjustSingleRowRequest(sourceRequest, collector);
    }

    /// <summary>
    /// Rewrites the source query in place: every entity key attribute is removed and re-added with
    /// the value from the single row read, so the delete targets exactly that row. The same request
    /// object is returned. The write-query branch is tried first, and a query that is neither an
    /// IWriteQuery nor an IDeleteQuery throws.
    /// </summary>
    private static DataRequest AdjustSingleRowRequest(DataRequest sourceRequest, SyncDataCollector collector)
    {
      var row = collector.DataTable.Rows[0];
      var writeQuery = sourceRequest.Query as IWriteQuery;
      if (writeQuery != null)
      {
        foreach (var key in ((IQuery)writeQuery).Entity.Keys)
        {
          ((IModifyingQuery)writeQuery).RemoveAttribute(key);
          ((IModifyingQuery)writeQuery).AddAttribute(key, row[key.Name]);
        }
        return sourceRequest;
      }
      var delQuery = sourceRequest.Query as IDeleteQuery;
      if (delQuery != null)
      {
        foreach (var key in ((IQuery)delQuery).Entity.Keys)
        {
          ((IModifyingQuery)delQuery).RemoveAttribute(key);
          ((IModifyingQuery)delQuery).AddAttribute(key, row[key.Name]);
        }
        return sourceRequest;
      }
      throw new InternalServerException(log, "[{0}]. Неподерживаемый тип запроса [{1}]", sourceRequest, sourceRequest.Query);
    }

    /// <summary>
    /// Перестроить запрос, в соответствии 
    /// </summary>
    /// <param name="transaction">транзакция </param>
    /// <param name="sourceRequest">исходный запрос</param>
    /// <param name="collector">Результат выборки</param>
    /// <param name="receiver">получатель данных удаления</param>
    /// <param name="requestID">уникальный идентификатор запроса</param>
    /// <returns></returns>
    private DataRequest PostProcessRequest(ITransactionEntry transaction, DataRequest sourceRequest, SyncDataCollector collector, IServerDataReceiver receiver, long requestID)
    {
      if (collector.DataTable == null || collector.DataTable.Rows.Count == 0)
      {
        log.DebugFormat("AdjustRequest. [{0}] no data found", sourceRequest);
        return null;
      }
      if (collector.DataTable.Rows.Count == 1)
      {
        return AdjustSingleRowRequest(sourceRequest, collector);
      }
      // В результате есть несколько строк
      // Будем удалять построчно
      log.DebugFormat("PostProcessRequest. {0} switch into multi-row delete mode", sourceRequest);
      // Row-by-row deletion needs the attribute list of an IModifyingQuery to copy into each
      // per-row query.
      var modifier = sourceRequest.Query as IModifyingQuery;
      if (modifier == null)
      {
        throw new InternalServerException(log, "[{0}]. Неподерживаемый тип запроса [{1}]", sourceRequest, sourceRequest.Query);
      }
      // One Wrapper collects all per-row results, so the caller's receiver is not completed once
      // per row.
      var wrapper = new Wrapper(receiver);
      foreach (DataRow row in collector.DataTable.Rows)
      {
        // Each row gets a fresh DeleteQuery with the source attributes copied and the key
        // attributes replaced by the row's values. Example: three matching rows give three DELETE
        // requests, all issued with the caller's requestID.
        var delQuery = new DeleteQuery(sourceRequest.Query.Entity, null);
        foreach (var attr in modifier.Attributes)
        {
          delQuery.Attributes.Add(attr);
        }
        foreach (var key in ((IQuery)modifier).Entity.Keys)
        {
          delQuery.RemoveAttribute(key);
          delQuery.AddAttribute(key, row[key.Name]);
        }
        var delRequest = new DataRequest(DataRequest.DELETE, delQuery);
        base.ProcessRequest(transaction, delRequest, wrapper, requestID);
      }
      // Cancellation is checked only after every row has been sent, so a canceled row does not
      // stop later rows from being processed.
      if (wrapper.IsCanceled)
      {
        throw new InternalServerException(log, "Запрос на удаление был отменен");
      }
      // The merged key data from all rows is delivered in one call, tagged with the last request
      // ID the wrapper saw.
      if (wrapper.Data != null)
        receiver.TakeDataLight(wrapper.LastRequestID, wrapper.Data);
      // Все строки уже обработаны
      // Завершаем
      return null;
    }


    /// <summary>
    /// Receiver for the per-row deletes. RequestAccepted and Completed are swallowed, Canceled only
    /// sets a flag, and TakeCount and GetDataWriter go straight to the real receiver. Light data
    /// from every call is merged into one dictionary, and a key seen twice keeps the later value.
    /// </summary>
    class Wrapper : IServerDataReceiver
    {
      private bool _canceled = false;
      private IServerDataReceiver _receiver;
      private IDictionary<CompoundKey, ILightData> _data;
      private long lastRequestID;

      public bool IsCanceled
      {
        get { return _canceled; }
      }

      public IDictionary<CompoundKey, ILightData> Data
      {
        get { return _data; }
      }

      public long LastRequestID
      {
        get { return lastRequestID; }
      }

      public Wrapper(IServerDataReceiver receiver)
      {
        _receiver = receiver;
      }

      public void Canceled(long requestID)
      {
        _canceled = true;
        lastRequestID = requestID;
      }

      public void Completed(long requestID)
      {
        lastRequestID = requestID;
      }

      public void RequestAccepted(System.Guid requestGuid, long requestID)
      {
      }

      public int TakeCount(long requestID, string dataSetName, string tableName, int count)
      {
        return _receiver.TakeCount(requestID, dataSetName, tableName, count);
      }

      public TalbeVia.Server.DataLayer.Interfaces.Data.IDataWriter GetDataWriter(long requestID)
      {
        return _receiver.GetDataWriter(requestID);
      }

      public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
      {
        // The dictionary is created on first use, so Data stays null when no row reported any.
        if (_data == null)
          _data = new Dictionary<CompoundKey, ILightData>();
        lastRequestID = requestID;
        foreach (var pair in data)
        {
          _data[pair.Key] = pair.Value;
        }
      }
    }
  }
}
