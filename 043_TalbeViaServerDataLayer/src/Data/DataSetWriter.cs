/*
 * Collects written tables into one in-memory DataSet, which is created the first time a table
 * writer is requested. Each table name maps to one DataTable, reused if it already exists, and is
 * wrapped in a DataTableWriter that takes this writer's chunk-flush mode. When a table writer does
 * its final flush, Flushed subscribers receive that table and can set BlockReading to end reading.
 * Import lets a handler merge each flushed table into a DataSet held by the caller.
 */
using System;
using System.Data;
using System.Reflection;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using log4net;

namespace TalbeVia.Server.DataLayer.Data
{
    public sealed class DataSetWriter : DataWriterBase, IDataSetWriter
    {
        private DataSet _data;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DataSetWriter() : this(false)
        {
        }

        /// <summary>
        /// "output" is the name used when the caller gives none.
        /// </summary>
        public DataSetWriter(bool flushChunks) : this("output", flushChunks)
        {
        }

        public DataSetWriter(string name) : this(name, false)
        {
        }

        /// <summary>
        /// Every constructor ends here and passes the shared PerformanceMonitor.Instance to the
        /// base.
        /// </summary>
        public DataSetWriter(string name, bool flushChunks)
            : base(name, flushChunks, PerformanceMonitor.Instance)
        {
        }

        /// <summary>
        /// Null until the first table writer is created.
        /// </summary>
        public DataSet DefaultDataSet
        {
            get { return _data; }
        }

        /// <summary>
        /// A name that is already in the set reuses its DataTable, so asking twice for one name
        /// gives two writers over the same table.
        /// </summary>
        protected override TableWriterBase CreateTableWriter(string name)
        {
            EnsureData();
            DataTable newTable = this.DefaultDataSet.Tables[name];
            if (newTable == null)
            {
                newTable = new DataTable(name);
                this.DefaultDataSet.Tables.Add(newTable);
            }

            return new DataTableWriter(this, newTable, this.FlushChunksMode);
        }

        private void EnsureData()
        {
            if (this.DefaultDataSet == null)
            {
                _data = new DataSet(DataSetName);
            }

        }

        public event EventHandler<DataSetWriterEventArgs> Flushed;

        /// <summary>
        /// With no subscriber this behaves like the base.
        /// </summary>
        internal override FlushResult FireFinalFlush(DataTableWriter dataTableWriter)
        {
            if (Flushed == null)
            {
                return base.FireFinalFlush(dataTableWriter);
            }

            DataSetWriterEventArgs args = new DataSetWriterEventArgs(dataTableWriter.Table);

            Flushed(this, args);

            // If a handler sets BlockReading, FinishReader is returned and the base final flush is
            // skipped.
            if (args.BlockReading)
            {
                return FlushResult.FinishReader;
            }
            else
            {
                return base.FireFinalFlush(dataTableWriter);
            }
        }

        /// <summary>
        /// ds is passed by ref so a DataSet created here, when ds is null, reaches the caller, and
        /// later calls merge more tables into that same instance.
        /// </summary>
        public static void Import(DataSetWriterEventArgs args, ref DataSet ds)
        {
            if (ds == null)
            {
                ds = new DataSet(args.Data.DataSetName);
            }
            ds.Merge(args.Table);
        }
    }
}
