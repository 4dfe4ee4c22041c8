/*
 * Base for batch operation processors. It holds the operation and the shared batch context and
 * gives subclasses the container, the user and the attached streams. Parse, Prepare, Execute and
 * Postprocess do nothing by default. Execute through the interface stores each result in a future,
 * so references and log records that captured that future see the value. Helpers swap macro
 * strings for futures and futures for values, pick a request logger, read data, and build a key
 * from operation members.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;

namespace TalbeVia.Server.Processing.Batches
{
  public abstract class BatchProcessor : IBatchProcessor
  {
    #region Fields and properties

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// One shared logger that ignores every call; NoLogging returns it.
    /// </summary>
    private static IRequestLogger _nullLogger = new NullLogger();
    private readonly TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchOperation _operation;
    private readonly IBatchContext _context;
    private readonly FutureSimpleValue<CompoundKey> _future = new FutureSimpleValue<CompoundKey>();

    protected BatchProcessor(TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchOperation operation, IBatchContext context)
    {
      _operation = operation;
      _context = context;
    }

    protected IBatchContext Context => _context;

    protected IObjectContainer Container => Context.Container;

    protected IUserData User => Context.User;

    protected FutureSimpleValue<CompoundKey> FutureResult => _future;

    IFutureValue<CompoundKey> IBatchProcessor.FutureResult => FutureResult;

    #endregion

    #region Methods

    public virtual IBatchProcessor Parse(ICollection<LockItem> lockItems)
    {
      return null;
    }

    public virtual void Prepare()
    {
    }


    /// <summary>
    /// Calling through the interface is what fills FutureResult; calling the public Execute
    /// directly returns the key without setting it.
    /// </summary>
    CompoundKey IBatchProcessor.Execute()
    {
      CompoundKey result = Execute();

      _future.Set(result);

      return result;
    }

    public virtual CompoundKey Execute()
    {
      // Zero is the result when a subclass does not override Execute.
      return 0;
    }

    public bool NeedsPostprocessing { get; set; }

    public virtual void Postprocess()
    {
    }

    protected void ReplaceMacros(IDictionary<string, object> values)
    {
      if (values == null || values.Count == 0)
        return;

      // Replacements are collected first and written after the loop, because changing a Dictionary
      // while enumerating it throws.
      List<KeyValuePair<string, IFutureValue>> replacement = new List<KeyValuePair<string, IFutureValue>>();

      foreach (KeyValuePair<string, object> kvp in values)
      {
        var str = kvp.Value as string;
        if (str == null)
          continue;

        // Only string values are tried. A value such as "%LOID=5%" becomes the future of the
        // earlier operation with local ID 5. Other strings stay unchanged, and a malformed number
        // throws.
        IFutureValue<CompoundKey> tryResolveMacro = _context.TryResolveMacro(str);
        if (tryResolveMacro != null)
        {
          replacement.Add(new KeyValuePair<string, IFutureValue>(kvp.Key, tryResolveMacro));
          log.DebugFormat("ReplaceMacros. Replaced key=[{0}] value=[{1}]", kvp.Key, str);
        }
      }

      if (replacement.Count == 0)
        return;

      foreach (KeyValuePair<string, IFutureValue> kvp in replacement)
        values[kvp.Key] = kvp.Value;
    }

    protected void ReplaceFutures(IDictionary<string, object> values)
    {
      if (values == null || values.Count == 0)
        return;

      List<KeyValuePair<string, object>> replacement = new List<KeyValuePair<string, object>>();

      foreach (KeyValuePair<string, object> kvp in values)
      {
        var value = kvp.Value as IFutureValue;
        if (value == null)
          continue;

        // Every future in the dictionary, including those placed by ReplaceMacros, is replaced by
        // the value it holds at this point.
        object actualValue = value.GetValue();
        replacement.Add(new KeyValuePair<string, object>(kvp.Key, actualValue));
        log.DebugFormat("ReplaceFutures. Replaced key=[{0}] value=[{1}]", kvp.Key, value);
      }

      if (replacement.Count == 0)
        return;

      foreach (KeyValuePair<string, object> kvp in replacement)
        values[kvp.Key] = kvp.Value;
    }

    protected TalbeVia.Common.Interfaces.CommonTypes.MuitiStream.IStreamList GetStreamList()
    {
      return Context.GetData<TalbeVia.Common.Interfaces.CommonTypes.MuitiStream.IStreamList>();
    }

    #endregion

    #region Logging

    /// <summary>
    /// Sends success and error reports into the batch context's operation list instead of writing
    /// them out; start reports are ignored.
    /// </summary>
    public class ContextLogger : IRequestLogger
    {
      private readonly IBatchContext _context;

      public ContextLogger(IBatchContext context)
      {
        _context = context;
      }

      public void RegisterRequestStart(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user)
      {
      }

      public void RegisterRequestError(string operTypeName, long? objectID, Exception ee, IDataManagerEx dataManagerEx, IUserData user)
      {
        _context.RegisterOperation(operTypeName, objectID);
      }

      public void RegisterRequestSuccess(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user)
      {
        _context.RegisterOperation(operTypeName, objectID);
      }
    }

    public static IRequestLogger NoLogging => _nullLogger;

    protected IRequestLogger SmartLogger(string operTypeName)
    {
      // A logger that records into the context is returned only when no operation type name is
      // given; with a name, logging is off.
      if (string.IsNullOrEmpty(operTypeName))
      {
        return GetLogger();
      }

      return NoLogging;
    }

    protected IRequestLogger GetLogger()
    {
      return new ContextLogger(Context);
    }

    private class NullLogger : IRequestLogger
    {
      private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      public void RegisterRequestStart(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user)
      {
      }

      public void RegisterRequestError(string operTypeName, long? objectID, Exception ee, IDataManagerEx dataManagerEx, IUserData user)
      {
      }

      public void RegisterRequestSuccess(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user)
      {
      }
    }

    #endregion

    protected System.Data.DataTable GetData(IEntity entity, IConstraint constraint, params string[] members)
    {
      ReadQuery rq = new ReadQuery(entity, constraint);

      foreach (string m in members)
      {
        rq.AddAttribute(m);
      }

      // Reads the requested attributes of the entity that meet the constraint and returns them as
      // a table.
      return SimpleDataLoader.GetData(Container.DataManager, rq).DataTable;
    }

    public static CompoundKey ExtractKey(Dictionary<string, object> members, TalbeVia.Server.Repository.Interfaces.IServerEntity entity, TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchOperation operation)
    {
      List<object> elements = new List<object>();
      // Values are taken in the order of the entity's model keys. With keys A and B and only A
      // among the members, the list is cleared and the result is null.
      foreach (TalbeVia.Server.Repository.Interfaces.IServerAttribute sa in entity.ModelKeys)
      {
        if (!members.TryGetValue(sa.Name, out object value))
        {
          elements.Clear();
          break;
        }

        elements.Add(value);
      }

      CompoundKey key = null;
      if (elements.Count != 0)
      {
        try
        {
          key = new CompoundKey(elements.ToArray());
        }
        catch (Exception)
        {
          // If the values cannot form a key, the failure is logged at debug level and null is
          // returned.
          log.DebugFormat("Key is not a numeric for op: {0}", operation);
        }
      }

      return key;
    }
  }
}
