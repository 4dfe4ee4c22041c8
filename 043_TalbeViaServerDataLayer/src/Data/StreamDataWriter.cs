using System.Collections.Generic;
using System.Data;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.CommonTypes.Streaming;

namespace TalbeVia.Server.DataLayer.Data
{
  /// <summary> Выгрузка данных в Stream </summary>
  public class StreamDataWriter : DataWriterBase, IStreamDataWriter
  {
    /// <summary>
    /// Output half receives the serialised data; the read half is returned by GetStream.
    /// </summary>
    private readonly DoubleStream _doubleStream;
    private bool _closed;
    private IStreamFormatter _writer;

    /// <summary> Initializes a new instance of the <see cref="StreamDataWriter"/> class. </summary>
    /// <param name="doubleStream">Двойной поток(выходной и загрузочный), к выходному потоку добавляются данные</param>
    public StreamDataWriter(DoubleStream doubleStream, string name)
       : base(name, PerformanceMonitor.Instance)
    {
      _doubleStream = doubleStream;
    }

    /// <summary> Создание интерфеса записи для таблицы. Этот метод может быть
    /// переопределен производными классами </summary>
    /// <param name="name"> Имя таблицы </param>
    protected override TableWriterBase CreateTableWriter(string name)
    {
      // The dataset header must be written before any table writer writes to the formatter.
      EnsureOutputStream();

      return new StreamTableWriter(this, name, _writer);
    }

    /// <summary> Добавить Dataset в поток для передачи по TCP </summary>
    /// <param name="data"> Передаваемые данные </param>
    public void Append(DataSet data)
    {
      // Runs even when data is null, so the dataset header is still written.
      EnsureOutputStream();

      if (data == null)
        return;

      for (int i = 0; i < data.Tables.Count; i++)
      {
        DataTable table = data.Tables[i];

        IList<short> columnOrdering;
        // The header fixes the column order used for every row of this table.
        _writer.WriteTableHeader(table, out columnOrdering);

        for (int row = 0; row < table.Rows.Count; row++)
        {
          _writer.WriteDataRow(columnOrdering, table.Rows[row].ItemArray);
        }

        _writer.WriteTableEnd();
      }
    }

    /// <summary> Получить входной поток и завершить запись во входящий поток </summary>
    public Stream GetStream()
    {
      // Closing first writes the dataset end marker, so the reader sees complete data. After this,
      // nothing more should be written.
      CloseOutputStream();

      return _doubleStream.GetReadStream();
    }



    public void Dispose()
    {
      CloseOutputStream();
    }

    /// <summary>
    /// Supplies only the dataset name for the header; Namespace and Tables are null.
    /// </summary>
    class DSWrapper : ITablesHolder
    {
      public DSWrapper(StreamDataWriter ds)
      {
        this.ds = ds;
      }

      StreamDataWriter ds;

      public string DataSetName { get { return ds.DataSetName; } }
      public string Namespace { get { return null; } }
      public IList<DataTable> Tables { get { return null; } }
    }

    private void EnsureOutputStream()
    {
      if (_writer == null)
      {
        Stream output = _doubleStream.GetWriteStream();
        try
        {
          _writer = DataSetStreaming.GetFormatter(output);
        }
        catch
        {
          output.Close();
          throw;
        }

        _writer.WriteDatasetHeader(new DSWrapper(this));
      }
    }

    private void CloseOutputStream()
    {
      if (!_closed)
      {
        // Set before writing so a second call (GetStream then Dispose) never writes the end marker
        // twice.
        _closed = true;
        // If nothing was ever written, no formatter exists and no end marker is written.
        if (_writer != null)
        {
          _writer.WriteDataSetEnd();
          _writer.Dispose();
        }
      }
    }
  }
}
