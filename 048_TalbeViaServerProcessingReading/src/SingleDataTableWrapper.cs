/*
 * Routes writes to one named table only. Table writers are built in CreateTableWriter or
 * CreateDataTableWriter: a name equal to the constructor's table name, compared ordinally ignoring
 * case, gets a DataTableWrapper over the wrapped IDataSetWriter's own table writer, and every
 * other name gets a NoTableWrapper. The data set name is taken from the wrapped writer.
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
    public sealed class SingleDataTableWrapper : DataWriterBase, IDataSetWriter
    {
        private string tableName;
        private IDataSetWriter _writer;
        private DataSet _data;

        public SingleDataTableWrapper(IDataSetWriter writer, string currentTableName)
            : base(((IDataWriter)writer).DataSetName, PerformanceMonitor.Instance)
        {
            _writer = writer;
            this.tableName = currentTableName;
        }

        protected override TableWriterBase CreateTableWriter(string name)
        {
            // With tableName "Orders", a request for "ORDERS" matches and reaches the wrapped
            // writer, while "Items" gets a NoTableWrapper.
            if (string.Compare(name, tableName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                var adapter = ((IDataWriter)_writer).GetTableWriter(name);
                return new DataTableWrapper(this, name, adapter.Cast<TableWriterBase>());
            }
            else
                return new NoTableWrapper(this, name);
        }

        protected override IDataSetTableWriter CreateDataTableWriter(DataTable table)
        {
            var name = table.TableName;
            IDataSetTableWriter wrapper;
            if (string.Compare( name, tableName,StringComparison.OrdinalIgnoreCase) == 0)
            {
                var adapter = ((IDataWriter)_writer).GetTableWriter(name);
                wrapper = new DataTableWrapper(this, name, adapter.Cast<TableWriterBase>());
            }
            else
                wrapper = new NoTableWrapper(this, name);

            // Both branches attach the given DataTable before the wrapper is returned.
            wrapper.Attach(table);
            return wrapper;
        }

        /// <summary>
        /// These empty accessors hide the base Flushed event, so handlers added through this type
        /// are dropped and never raised.
        /// </summary>
        public new event EventHandler<DataSetWriterEventArgs> Flushed
        {
            add
            {
            }
            remove
            {
            }
        }
    }
}
