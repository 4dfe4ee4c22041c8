/*
 * Keeps the state that the operations of one batch share while it runs: the index of the operation
 * being processed, each operation's future result by index and by local ID, and a list of
 * operations to log. Processors use it to resolve references to earlier operations, given either
 * as a local ID or as a "%LOID=n%" string. A reference by local ID is accepted only when it points
 * to an operation with a lower index. The log list is later walked to record start, success or
 * error for each distinct operation type and object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using log4net;
using Tuple = System.Tuple;

namespace TalbeVia.Server.Processing.Batches
{
  public class BatchContext : RequestContext, IBatchContext
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private IObjectContainer _container;
    private IUserData _user;
    private int _currentIndex;
    private BatchState _state;
    private readonly TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchRequest _request;
    /// <summary>
    /// Maps a local ID to its operation's future result and index. A local ID that is registered
    /// twice is removed from here for good.
    /// </summary>
    private readonly Dictionary<long, Tuple<IFutureValue<CompoundKey>, int>> _macros = new Dictionary<long, Tuple<IFutureValue<CompoundKey>, int>>();
    private readonly SortedList<int, IFutureValue<CompoundKey>> _futures = new SortedList<int, IFutureValue<CompoundKey>>();
    /// <summary>
    /// Holds every local ID ever registered and is used to spot duplicates.
    /// </summary>
    private readonly HashSet<long> _processedLocalIds = new HashSet<long>();
    private readonly List<OperLogRecord> _logs = new List<OperLogRecord>();

    public BatchContext(IObjectContainer container, IUserData user)
    {
      _container = container;
      _user = user;
    }

    public BatchContext(IObjectContainer container, IUserData user, TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchRequest request)
      : this(container, user)
    {
      _request = request;
    }
    
    public IObjectContainer Container => _container;

    public IUserData User => _user;

    internal BatchState State
    {
      get { return _state; }
      set { _state = value; }
    }

    TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchRequest IBatchContext.Request => _request;

    #region IBatchContext implementation

    public int CurrentIndex => _currentIndex;

    internal void RegisterFutureResult(int index, long localID, IFutureValue<CompoundKey> reference)
    {
      _futures[index] = reference;
      if (localID == 0)
        return;

      // On the second use of a local ID its entry is removed. Any later use is also found in the
      // set, so references to a duplicated local ID fail as not found.
      if (!_processedLocalIds.Add(localID))
      {
        log.WarnFormat("RegisterFutureResult. Duplicated localID. op#{0}", index);
        _macros.Remove(localID);
        return;
      }

      _macros.Add(localID, new Tuple<IFutureValue<CompoundKey>, int>(reference, index));
    }

    internal void SetProcessingIndex(int index)
    {
      _currentIndex = index;
    }

    public IFutureValue<CompoundKey> TryResolveMacro(string macro)
    {
      if (macro == null)
        return null;

      // The prefix is matched without regard to case; any other string is not a macro and yields
      // null.
      if (!macro.StartsWith("%LOID=", StringComparison.OrdinalIgnoreCase))
        return null;

      int startID = "%LOID=".Length;
      // For "%LOID=12%" the number starts at 6 and the closing '%' is at 8, giving "12"; any text
      // after that '%' is ignored.
      int endID = macro.IndexOf('%', startID);

      // This catches a missing closing '%' (IndexOf returns -1) and an empty number such as
      // "%LOID=%".
      if (endID <= startID)
      {
        log.WarnFormat("TryResolveMacro. Unexpected macro string [{0}]", macro);
        return null;
      }

      string strLocalID = macro.Substring(startID, endID - startID);
      if (!long.TryParse(strLocalID, out long localID))
      {
        throw new LoggedArgumentException(log, "Invalid long value [{0}] in macro string [{1}] for op#{2}", strLocalID, macro, _currentIndex);
      }

      return TryReferByLocalID(localID);
    }

    public IFutureValue<CompoundKey> TryReferByLocalID(long localID)
    {
      if (!_macros.TryGetValue(localID, out Tuple<IFutureValue<CompoundKey>, int> tuple))
      {
        throw new LoggedArgumentOutOfRangeException(log, "TryResolveMacro. Operation with LocalID={0} is not found for op#{1}", localID, _currentIndex);
      }

      // Op#3 may refer to a local ID registered by op#0 to op#2; one registered at op#3 or later
      // throws.
      if (_currentIndex <= tuple.Item2)
      {
        throw new LoggedArgumentOutOfRangeException(log, "TryResolveMacro. Reference from op#{0} to subsequent LocalID={1} in op#{2}", _currentIndex, localID, tuple.Item2);
      }

      log.DebugFormat("TryResolveMacro. Resolved reference to localID={0} for op#{1}", localID, _currentIndex);

      return tuple.Item1;
    }

    public IFutureValue<CompoundKey> TryReferByIndex(int index)
    {
      // No check is made here; the SortedList indexer throws KeyNotFoundException for an
      // unregistered index.
      return _futures[index];
    }
    #endregion IBatchContext implementation

    #region Logging

    internal sealed class OperLogRecord
    {
      public string OperTypeName { get; set; }
      public IFutureValue<long> ObjectID { get; set; }
      public int LogMode { get; set; }
      public int Index { get; set; }
      public bool StartLogged { get; set; }

      /// <summary>
      /// True when the record has no future ID or the future already holds a value.
      /// </summary>
      public bool HasValidID => ObjectID == null || ObjectID.HasValue;

      public long? GetObjectID()
      {
        if (ObjectID == null || !ObjectID.HasValue)
          return null;

        // A zero ID is treated the same as no ID.
        long tmp = CommonUtils.CastValue<long>(ObjectID.GetValue());
        if (tmp == 0)
          return null;

        return tmp;
      }

      public long GetLongID()
      {
        long? id = GetObjectID();
        return id ?? 0;
      }

      public class Comparer : IEqualityComparer<OperLogRecord>
      {
        /// <summary>
        /// Two records match when their type names match ignoring case and their IDs match, with a
        /// missing ID counted as 0.
        /// </summary>
        public bool Equals(OperLogRecord x, OperLogRecord y)
        {
          if (ReferenceEquals(x, y))
            return true;

          return
            x.OperTypeName.EqualsIgnoringCase(y.OperTypeName) &&
            x.GetLongID() == y.GetLongID();
        }

        public int GetHashCode(OperLogRecord obj)
        {
          return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.OperTypeName) ^ obj.GetLongID().GetHashCode();
        }
      }
    }

    internal void RegisterOperationStart()
    {
      // Only records with log mode 3 are started. Distinct yields only the first record of each
      // matching group, so only that record is marked StartLogged.
      foreach (var rec in _logs.Where(r => r.LogMode == 3).Distinct(new OperLogRecord.Comparer()))
      {
        Request.RegisterRequestStart(rec.OperTypeName, rec.GetObjectID(), Container.DataManager, User);
        rec.StartLogged = true;
      }
    }

    internal void RegisterOperationSuccess()
    {
      // Success is recorded for every distinct record, whatever its mode or index.
      foreach (var rec in _logs.Distinct(new OperLogRecord.Comparer()))
      {
        Request.RegisterRequestSuccess(rec.OperTypeName, rec.GetObjectID(), Container.DataManager, User);
      }
    }

    internal void RegisterOperationError(Exception exception)
    {
      foreach (var rec in _logs.Where(NeedToLogOnError).Distinct(new OperLogRecord.Comparer()))
      {
        Request.RegisterRequestError(rec.OperTypeName, rec.GetObjectID(), exception, Container.DataManager, User);
      }
    }

    private bool NeedToLogOnError(OperLogRecord record)
    {
      if (record.StartLogged)
      {
        // already custom start and has started request
        return true;
      }

      // Otherwise a record is logged on error only while preparing or executing, if its operation
      // has been reached and its ID is known or absent.
      if (State == BatchState.Execute || State == BatchState.Prepare)
      {
        if (record.Index <= _currentIndex)
        {
          if (record.HasValidID)
            return true;
        }
      }

      return false;
    }

    public void RegisterOperation(string operTypeName, long? objectID)
    {
      var t = new FutureSimpleValue<CompoundKey>();
      if (objectID.HasValue)
      {
        // ReSharper disable once PossibleInvalidOperationException - Object.HasValue is checked
        t.Set(objectID.Value);
      }
      else
      {
        // A missing ID is stored as 0, which GetObjectID later reports as no ID.
        t.Set(0);
      }

      RegisterFutureOperation(operTypeName, t);
    }

    public void RegisterFutureOperation(string operTypeName, FutureSimpleValue<CompoundKey> operationValue)
    {

      if (string.IsNullOrEmpty(operTypeName))
        return;

      // Only operation types whose log mode in the database is 2 or 3 are recorded.
      int logMode = Container.DataManager.OperationTypes.GetLogMode(operTypeName);
      if (logMode != 2 && logMode != 3)
      {
        log.DebugFormat("RegisterOperation. Logging of [{0}] is not enabled in DB", operTypeName);
        return;
      }

      // The record is tied to the current operation index. Its ID is read only later, by which
      // time the future may have been filled.
      var rec = new OperLogRecord()
      {
        Index = _currentIndex,
        LogMode = logMode,
        ObjectID = operationValue.Convert(),
        OperTypeName = operTypeName,
      };

      _logs.Add(rec);
    }

    #endregion Logging
  }
}
