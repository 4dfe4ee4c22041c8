/*
 * Narrows a plain IDataWriter to a single table: only the name matching the constructor's table
 * name, ignoring case, gets a DataTableWrapper around the inner writer's table writer, and all
 * other names get a NoTableWrapper. No DataTable attaching or Flushed handling is done here.
 */
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using System;
using System.Data;
using System.Linq;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.Processing.Reading
{
    public sealed class SingleTableWrapper : DataWriterBase
    {
        private string tableName;
        private IDataWriter _writer;

        public SingleTableWrapper(IDataWriter writer, string currentTableName)
            : base(writer.DataSetName, PerformanceMonitor.Instance)
        {
            _writer = writer;
            this.tableName = currentTableName;
        }

        protected override TableWriterBase CreateTableWriter(string name)
        {
            // The inner writer is asked for a table writer only when the names match.
            if (string.Compare(name, tableName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                var adapter = _writer.GetTableWriter(name);
                return new DataTableWrapper(this, name, adapter.Cast<TableWriterBase>());
            }
            else
                return new NoTableWrapper(this, name);
        }
    }
}
