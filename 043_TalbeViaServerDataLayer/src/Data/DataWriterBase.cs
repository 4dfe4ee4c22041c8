using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using log4net;

namespace TalbeVia.Server.DataLayer.Data
{
  /// <summary> Базовый класс для выгрузок в структуру DataSet, которые можно представить как список
  /// однотипных записей </summary>
  public abstract class DataWriterBase : IDataWriter
  {
    /// <summary>
    /// Maps table-writer names to data-table names, compared case-insensitively; stays null while
    /// no name differs from its own.
    /// </summary>
    private Dictionary<string, string> _writerMapping;
    private Dictionary<string, TableWriterBase> _writers;
    /// <summary>
    /// Callbacks waiting for a writer: table name (null means every table), the informOnDataLoad
    /// flag and the sink.
    /// </summary>
    private List<Tuple<string, bool, IDataWriterCallback>> _pendingCallbacks;
    private string _name;
    private readonly IPerformanceMonitor _monitor;

    /// <summary> Основной конструктор </summary>
    /// <param name="name"> Имя объекта выгрузки </param>
    /// <param name="monitor">Counter(monitor) for reports performance</param>
    protected DataWriterBase(string name, IPerformanceMonitor monitor) :
      this(name, false, monitor)
    {
    }

    /// <summary> Основной конструктор </summary>
    /// <param name="name"> Имя объекта выгрузки </param>
    /// <param name="monitor">Counter(monitor) for reports performance</param>
    /// <param name="flushChunks"> Если true, передавать записи блоками по 
    ///  ста записей </param>
    protected DataWriterBase(string name, bool flushChunks, IPerformanceMonitor monitor)
    {
      // A null name falls back to "output".
      _name = name ?? "output";
      FlushChunksMode = flushChunks;
      _monitor = monitor;
    }

    /// <summary>If true, pass records to consumer in ArrayList blocks 
    /// with 100 records per piece </summary>
    public bool FlushChunksMode { get; set; }

    /// <summary> Получить имя DataSet'а </summary>
    public string DataSetName
    {
      get { return _name; }
    }

    protected internal IPerformanceMonitor Monitor
    {
      get { return _monitor; }
    }

    /// <summary> Получить интерфейс для записи данных в таблицу с заданным имени </summary>
    /// <param name="data"> DataSet для выгрузки </param>
    /// <param name="name"> Имя DataTable для выгрузки </param>
    public IDataSetTableWriter AttachToTable(DataSet data, string name)
    {
      EnsureWriters();

      DataTable dbTab;

      if (!data.Tables.Contains(name))
        dbTab = data.Tables.Add(name);
      else
        dbTab = data.Tables[name];

      TableWriterBase writer;
      // A writer that already exists for this name keeps its callbacks and records: a non-DataSet
      // writer is exported into the new DataTable writer, which then replaces it.
      if (_writers.TryGetValue(name, out writer))
      {
        IDataSetTableWriter dsWriter = writer as IDataSetTableWriter;

        if (dsWriter != null)
        {
          dsWriter.Attach(dbTab);

          return dsWriter;
        }

        TableWriterBase tw = _CreateDataTableWriter(dbTab);
        writer.ExportTo(tw);

        _writers[name] = tw;

        return (IDataSetTableWriter)tw;
      }

      // Pending callbacks are only handed to freshly created writers; writers replaced above have
      // already received theirs.
      TableWriterBase newWriter = _CreateDataTableWriter(dbTab);

      _writers[name] = newWriter;

      ProcessPendingCallbacks(name, newWriter);

      return (IDataSetTableWriter)newWriter;
    }


    public void AddWriterMapping(string tableWriterName, string dataTableName)
    {
      if (dataTableName == null)
        dataTableName = tableWriterName;

      if (_writerMapping == null)
      {
        // Mapping a name to itself adds nothing, so no dictionary is created for it.
        if (string.Compare(tableWriterName, dataTableName, StringComparison.OrdinalIgnoreCase) == 0)
          return;

        _writerMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      }
      else
        if (string.Compare(tableWriterName, dataTableName, StringComparison.OrdinalIgnoreCase) == 0)
        {
          // Mapping a name back to itself removes the entry, and an empty map is dropped so
          // lookups take the null shortcut again.
          if (_writerMapping.Remove(tableWriterName))
            if (_writerMapping.Count == 0)
              _writerMapping = null;

          return;
        }

      _writerMapping[tableWriterName] = dataTableName;
    }

    public IDataTableWriter GetTableWriter(string name)
    {
      EnsureWriters();

      //Mapping
      name = GetDataTableName(name);

      TableWriterBase tw;
      if (_writers.TryGetValue(name, out tw))
        return tw;

      tw = CreateTableWriter(name);
      _writers.Add(name, tw);
      ProcessPendingCallbacks(name, tw);

      return tw;
    }

    protected string GetDataTableName(string writerName)
    {
      if (writerName == null)
        return null;

      if (_writerMapping == null)
        return writerName;

      string dsName;

      if (_writerMapping.TryGetValue(writerName, out dsName))
        return dsName;

      return writerName;
    }

    protected abstract TableWriterBase CreateTableWriter(string name);

    /// <summary> Регистрация отложенного обработчика события для типизированной таблицы </summary>
    /// <param name="tableWriterName">Имя таблицы для которой регистрируется обработчик события.
    /// Если null - событие будет обработано для любой таблицы </param>
    /// <param name="informOnDataLoad">Вызывать обработчик после загрузки данных из источника</param>
    /// <param name="eventSink"> Делегат с реализацией обработчика события </param>
    public void RegisterCallback(string tableWriterName, bool informOnDataLoad, IDataWriterCallback eventSink)
    {
      EnsureWriters();

      string dataTableName = GetDataTableName(tableWriterName);

      // A null name registers the callback on every existing writer and keeps it pending for every
      // writer created later.
      if (dataTableName == null)
      {
        if (_pendingCallbacks == null)
          _pendingCallbacks = new List<Tuple<string, bool, IDataWriterCallback>>();

        _pendingCallbacks.Add(new Tuple<string, bool, IDataWriterCallback>(
          dataTableName, informOnDataLoad, eventSink));

        foreach (TableWriterBase wb in _writers.Values)
          wb.RegisterCallback(informOnDataLoad, eventSink);

        return;
      }

      TableWriterBase tw;
      if (_writers.TryGetValue(dataTableName, out tw))
      {
        tw.RegisterCallback(informOnDataLoad, eventSink);
        return;
      }

      // Named callbacks wait here until a writer with that table name is created.
      if (_pendingCallbacks == null)
        _pendingCallbacks = new List<Tuple<string, bool, IDataWriterCallback>>();

      _pendingCallbacks.Add(new Tuple<string, bool, IDataWriterCallback>(
        dataTableName, informOnDataLoad, eventSink));
    }


    /// <summary>
    /// Hook for a last flush of a DataTable writer; by default nothing is flushed.
    /// </summary>
    internal virtual FlushResult FireFinalFlush(DataTableWriter dataTableWriter)
    {
      return FlushResult.OK;
    }


    /// <summary> Создать объект записи табличного типа </summary>
    protected virtual IDataSetTableWriter CreateDataTableWriter(DataTable table)
    {
      return new DataTableWriter(this, table, FlushChunksMode);
    }


    private TableWriterBase _CreateDataTableWriter(DataTable table)
    {
      IDataSetTableWriter dstw = CreateDataTableWriter(table);

      // Derived overrides must return an object that is also a TableWriterBase.
      return CommonUtils.Cast<TableWriterBase>(dstw);
    }

    private void ProcessPendingCallbacks(string name, TableWriterBase writer)
    {
      if (_pendingCallbacks != null)
      {
        foreach (var pd in _pendingCallbacks)
        {
          string pdTableName = pd.Item1;
          bool pdFlag = pd.Item2;
          IDataWriterCallback pdSink = pd.Item3;

          // Null-named entries match any table; names compare case-insensitively.
          if (pdTableName == null ||
            string.Compare(pdTableName, name, StringComparison.OrdinalIgnoreCase) == 0)
          {
            writer.RegisterCallback(pdFlag, pdSink);
          }
        }

        // Walks backwards so RemoveAt does not shift entries still to be checked. Null-named
        // entries are kept for later tables, named ones are consumed once.
        for (int i = _pendingCallbacks.Count; i > 0; i--)
        {
          var pd = _pendingCallbacks[i - 1];
          string pdTableName = pd.Item1;

          if (pdTableName != null &&
            string.Compare(pdTableName, name, StringComparison.OrdinalIgnoreCase) == 0)
          {
            _pendingCallbacks.RemoveAt(i - 1);
          }
        }
      }
    }

    private void EnsureWriters()
    {
      if (_writers == null)
        _writers = new Dictionary<string, TableWriterBase>(StringComparer.OrdinalIgnoreCase);
    }
  }
}
