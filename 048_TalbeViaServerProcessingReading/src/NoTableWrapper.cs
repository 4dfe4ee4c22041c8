/*
 * A table writer that accepts every header and row call and keeps nothing: it reports no columns,
 * answers lookups with -1, false or null, and reports a partial flush. Only the DataTable passed
 * to Attach is kept, and Table returns it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces.Data;

namespace TalbeVia.Server.Processing.Reading
{
  public class NoTableWrapper : TableWriterBase, IDataSetTableWriter, IDataTableWriter
  {
    private DataTable _table;

    public NoTableWrapper(DataWriterBase owner, string name)
      : base(owner, name)
    { }

    public override void AddColumn(string name, Type toType)
    { }

    public override void RemoveColumn(string name)
    { }

    public override void SetTempColumn(string name)
    { }

    public override void SetPrimaryKey(IList<string> keyColumns)
    { }

    public override void CompleteHeader()
    { }

    public override int ColumnsCount
    { get { return 0; } }

    public override bool ContainsColumn(string name)
    { return false; }

    /// <summary>
    /// Every name counts as unknown, so the result is always -1, in line with ContainsColumn
    /// returning false.
    /// </summary>
    public override int GetColumnIndex(string columnName)
    { return -1; }

    public override Type GetColumnType(int index)
    { return null; }

    public override string GetColumnName(int index)
    { return null; }

    public override void LoadDataRow(object[] row)
    { }

    /// <summary>
    /// Both flushes report PartialFlushed although nothing was buffered, so chunk and final flush
    /// look alike to callers.
    /// </summary>
    public override FlushResult FlushChunk()
    { return FlushResult.PartialFlushed; }

    public override FlushResult FinalFlush()
    { return FlushResult.PartialFlushed; }

    #region IDataSetTableWriter Members

    DataTable IDataSetTableWriter.Table
    { get { return this._table; } }

    void IDataSetTableWriter.Attach(DataTable table)
    { this._table = table; }

    #endregion
  }
}
