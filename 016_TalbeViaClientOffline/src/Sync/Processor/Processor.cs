/*
 * Holds the shared plumbing of sync processors and one processor that refreshes the CURRENTUSER
 * record. AbstractProcessor keeps the policy, local storage, event sink and repository, and offers
 * helpers for splitting keys into chunks, picking a randomized retry time, comparing times to the
 * second and reading nullable dates. CurrentUserProcessor first builds a single GetList request in
 * GetRequest, which returns InitialStage. ProcessData then handles the reply in that same stage:
 * errors, an unexpected stage or missing data fail with a randomized retry time. Otherwise it
 * reconciles the stored and received ids, saves or deletes the local row, updates its header and
 * notifies the event sink.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.QueryParser;
using TalbeVia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Licensing;
using TalbeVia.Repository;
using TalbeVia.Security;

using log4net;

using CachedData = TalbeVia.Client.CommonTypes.CachedData;
using ExplicitContext = TalbeVia.BusinessObjects.Interfaces.ExplicitContext;
using Guid = System.Guid;
using IEntityObjectDescriptor = TalbeVia.BusinessObjects.Interfaces.IEntityObjectDescriptor;
using IFilterClause = TalbeVia.BusinessObjects.Interfaces.IFilterClause;
using LocalObjectInfo = TalbeVia.BusinessObjects.Interfaces.LocalObjectInfo;
using LocalStorageException = TalbeVia.BusinessObjects.Interfaces.LocalStorageException;
using ParsedFieldWithValue = TalbeVia.BusinessObjects.Interfaces.ParsedFieldWithValue;
using ProcessorData = TalbeVia.Client.CommonTypes.ProcessorData;
using ReasonForChange = TalbeVia.Client.CommonTypes.ReasonForChange;
using Schedule = TalbeVia.Client.CommonTypes.Schedule;
using ScheduleKeyInfo = TalbeVia.Client.Offline.ScheduleKeyInfo;
using SendLocalChangesResult = TalbeVia.Client.CommonTypes.SendLocalChangesResult;
using ServerError = TalbeVia.Security.ServerError;
using SyncMethodResult = TalbeVia.BusinessObjects.Interfaces.SyncMethodResult;

namespace TalbeVia.Client.Offline.Sync.Processor {
  public class AbstractProcessor {
    /// <summary>
    /// Stage numbers passed to ProcessResult.Continue and checked against SchedulerItem.Status when
    /// the reply arrives.
    /// </summary>
    protected const int InitialStage = 1;

    protected const int SecondStage = 2;

    /// <summary>
    /// Bounds handed to SchedulerStorage.Randomize by GetNextRepeatTime.
    /// </summary>
    protected const double _minBoundForNextRepeatRun = 0.01;

    protected const double _maxBoundForNextRepeatRun = 1;

    internal AbstractProcessor(ISyncPolicy policy, ILocalDataStorage localDataStorage,
                               IDataLayerEventSink eventSink, IRepositoryManager repository) {
      Policy = policy;
      LocalStorage = localDataStorage;
      EventSink = eventSink;
      Repository = repository;
    }

    protected ISyncPolicy Policy { get; private set; }

    protected ILocalDataStorage LocalStorage { get; private set; }

    protected IDataLayerEventSink EventSink { get; private set; }

    protected IRepositoryManager Repository { get; private set; }

    /// <summary>
    /// Splits the keys into consecutive arrays of chunkSize, with a shorter last array for the
    /// remainder: five keys with chunkSize 2 give sizes 2, 2, 1. An empty source gives an empty
    /// list. A chunkSize of 1 or less puts each key in its own array.
    /// </summary>
    protected List<CompoundKey[]> SplitToCompoundKey(IEnumerable<CompoundKey> sourceListId, int chunkSize) {
      var result = new List<CompoundKey[]>();
      var buf = new List<CompoundKey>();

      foreach (CompoundKey id in sourceListId) {
        buf.Add(id);
        if (buf.Count >= chunkSize) {
          result.Add(buf.ToArray());
          buf.Clear();
        }
      }

      if (buf.Count > 0) {
        result.Add(buf.ToArray());
      }

      return result;
    }

    /// <summary>
    /// Takes the retry time from the policy and then spreads it out with
    /// SchedulerStorage.Randomize.
    /// </summary>
    protected DateTime GetNextRepeatTime(DateTime lastRun) {
      DateTime time = Policy.NextRepeatTime(lastRun);

      DateTime result = SchedulerStorage.Randomize(time, _minBoundForNextRepeatRun, _maxBoundForNextRepeatRun);

      return result;
    }

    /// Результат -1, если первое меньше второго
    /// Результат  0, если они равны с точностью до секунды
    /// Результат  1, если первое больше второго
    protected static int CompareDateTime(DateTime dt1, DateTime dt2) {
      // Truncation goes toward zero, so any gap under one second in either direction counts as
      // equal: +0.9 s gives 0, while -1.5 s gives -1.
      double seconds = Math.Truncate(dt1.Subtract(dt2).TotalSeconds);
      return seconds == 0 ? 0 : (seconds < 0 ? -1 : 1);
    }

    /// <summary>
    /// DBNull becomes DateTime.MinValue. Any other value that is not a boxed DateTime, including
    /// null, makes the cast throw.
    /// </summary>
    protected static DateTime GetNotDbNullDateTime(object dateTimeObject) {
      if (dateTimeObject == DBNull.Value) {
        return DateTime.MinValue;
      }
      return (DateTime)dateTimeObject;
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }

  public class CurrentUserProcessor: AbstractProcessor, IActionProcessor {
    public CurrentUserProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository)
        : base(policy, localDataStorage, eventSink, repository) {
    }
    
    public ProcessResult GetRequest(SchedulerItem item) {
      ScheduleKeyInfo key = LocalStorage.TranslateSchedulerKey(item.Key);
      
      var seria = new BinarySerializer();

      var requestData = new CreateRequestData {
        Content = seria.Serialize(new GetListProcessorData {
          ObjectType = key.EntityName,
          Group = GroupAttributes.PropertyAttributes,
          Members = null,
          Constraint = null
        }),
        SubType = RequestSubType.GetList,
        Source = RequestSource.Scheduler,
        Priority = 1
      };

      // Returns InitialStage, which is the only stage ProcessData accepts for this processor.
      return ProcessResult.Continue(InitialStage, new[] { requestData });
    }
    
    public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted) {
      if (data.Error != null) {
        return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
      }

      // The current user is synchronized in one round trip, so a reply for any other stage is
      // treated as a failure.
      if (item.Status != InitialStage) {
        log.WarnFormat("CurrentUserProcessor.ProcessData. Синхронизация CurrentUser должна проходить в один этап. item.Status={0}", item.Status);
        return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
      }

      if (data.Data == null) {
        log.Warn("CurrentUserProcessor.ProcessData. Не получены данные.");
        return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
      }

      // Reads the ID currently stored locally so it can be compared with the ID the server
      // returned.
      var oldDataSet = LocalStorage.GetObjectList("CURRENTUSER", new[] { "ID" }, null, -1, -1);
      DataRow oldAttributes = GetObjectAttributes(oldDataSet, "CURRENTUSER");

      DataRow newAttributes = GetObjectAttributes(data.Data, "CURRENTUSER");

      // With no row in the reply, both ids fall back to the scheduler key's ObjectID1, and no
      // remap happens. Otherwise a stored ID of 5 and a received ID of 7 trigger ReceiveId(5, 7).
      // When nothing is stored yet, oldId equals newId.
      long newId = newAttributes == null ? CommonUtils.ConvertToLong(item.Key.ObjectID1) : CommonUtils.ConvertToLong(newAttributes["ID"]);
      long oldId = oldAttributes == null || newAttributes == null ? newId : CommonUtils.ConvertToLong(oldAttributes["ID"]);

      if (newId != oldId) {
        LocalStorage.ReceiveId(CommonUtils.ConvertTo<CompoundKey>(oldId), CommonUtils.ConvertTo<CompoundKey>(newId), "CURRENTUSER");
      }
      // The key is updated before it is translated, so the delete or save below targets the
      // server's ID.
      item.Key.ObjectID1 = newId;
      
      ScheduleKeyInfo key = LocalStorage.TranslateSchedulerKey(item.Key);

      // The server returned no CURRENTUSER row, so the local copy is removed.
      if (newAttributes == null) {
        LocalStorage.DeleteObject(key.Key, key.EntityName, false);
      }
      else {

        LocalStorage.SaveObject(key.Key, key.EntityName, newAttributes);
        var attributes = new Dictionary<string, string>
            {{"LastSyncTime", CommonUtils.DateToString(DateTime.Now)}, {"LocalStatus", ((int)LocalObjectState.Unchanged).ToString()}};
        // ServerLastUpdateTime is written to the header only when the reply carries that column.
        if (newAttributes.Table.Columns.Contains("ServerLastUpdateTime"))
          attributes.Add("ServerLastUpdateTime", CommonUtils.DateToString(CommonUtils.ConvertTo<DateTime>(newAttributes["ServerLastUpdateTime"])));
        LocalStorage.UpdateHeader(new BusinessObjectKey("CURRENTUSER", key.Key), attributes);

        EventSink.ReceiveData(key.Key, key.EntityName, data.Data);
      }

      // Success schedules the next run with the policy's vocabulary time rather than the
      // randomized repeat time used for failures.
      return ProcessResult.Complete(PostProcessAction.Complete, Policy.NextVocabularyTime(DateTime.Now));
    }

    /// <summary>
    /// Returns the first row of the named table, or null when the table is missing or empty.
    /// </summary>
    private DataRow GetObjectAttributes(DataSet data, String objectTypeName) {
      if (!data.Tables.Contains(objectTypeName)) {
        return null;
      }
      DataTable table = data.Tables[objectTypeName];

      if (table.Rows.Count == 0) {
        return null;
      }
      return table.Rows[0];
    }
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
