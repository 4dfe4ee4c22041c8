/*
 * Writes rows straight to an IStreamFormatter instead of keeping them. The DataTable holds only
 * the header. CompleteHeader must run before any row, because it writes the table header and gets
 * the column list that each row write uses. Both flushes report the row count to the parent's
 * monitor, and only FinalFlush writes the end of the table.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using log4net;

namespace TalbeVia.Server.DataLayer.Data
{
    public class StreamTableWriter : DataTableHeaderWriter
    {
        private IStreamFormatter _writer;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Filled by WriteTableHeader and null until CompleteHeader runs.
        /// </summary>
        private IList<short> _columns;
        private long _rowsAdded;

        public StreamTableWriter(DataWriterBase owner, string name, IStreamFormatter writer) : base(owner, new DataTable(name))
        {
            _writer = writer;
        }

        public override void CompleteHeader()
        {
            // The base completes the header before the formatter writes it.
            base.CompleteHeader();
            _writer.WriteTableHeader(OwnTable, out _columns);
        }

        public override void LoadDataRow(object[] row)
        {
            if (!FireOnRow(row, this)) return;

            // The row is counted before the write, so a write that throws still leaves it counted.
            _rowsAdded++;
            _writer.WriteDataRow(_columns, row);
        }

        public override FlushResult FlushChunk()
        {
            log.DebugFormat("FlushChunk. table={0}, rows={1}", OwnTable.TableName, _rowsAdded);
            Monitor();
            // No rows are buffered, so there is nothing to write here.
            return FlushResult.OK;
        }

        public override FlushResult FinalFlush()
        {
            log.DebugFormat("Flush. table={0}, rows={1}", OwnTable.TableName, _rowsAdded);
            Monitor();
            _writer.WriteTableEnd();
            return FlushResult.OK;
        }

        private void Monitor()
        {
            if (_rowsAdded > 0)
            {
                Parent.Monitor.SendRows(_rowsAdded);
                _rowsAdded = 0;
            }

        }
    }
}
