/*
 * Loads rows into a DataTable between BeginLoadData and EndLoadData, and uses _dirty to track
 * whether a load is open. With chunk flushing on, FlushChunk closes the open load, drops the temp
 * columns and raises the chunk event. The next row then clears the table, so each chunk holds only
 * new rows. FinalFlush closes any load still open and raises the flush event, then passes to the
 * parent's final flush if the result is OK. Rows are counted as they load and reported to the
 * parent's monitor at each flush. Attach swaps in another DataTable and resets the load state.
 */
using System.Data;
using System.Reflection;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using log4net;

namespace TalbeVia.Server.DataLayer.Data
{
    public sealed class DataTableWriter : DataTableHeaderWriter, IDataSetTableWriter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True between BeginLoadData and EndLoadData.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// Set once a load has begun, so every later load first clears the previous chunk's rows.
        /// </summary>
        private bool _wasLoad;
        private bool _flushChunks;
        /// <summary>
        /// Rows loaded since the last report to the monitor; Monitor resets it to zero.
        /// </summary>
        private long _rowsAdded;

        public DataTableWriter(DataWriterBase parent, DataTable table)
            : this(parent, table, false)
        {
        }

        public DataTableWriter(DataWriterBase parent, DataTable table, bool flushChunks)
            : base(parent, table)
        {
            _flushChunks = flushChunks;
        }

        public override FlushResult FlushChunk()
        {
            log.DebugFormat("FlushChunk. table={0}, rows={1}", OwnTable.TableName, _rowsAdded);
            Monitor();
            // With chunk flushing off, or with nothing loaded since the last flush, only the row
            // count is reported and the table keeps growing.
            if (!_flushChunks)
            {
                return FlushResult.OK;
            }

            if (!_dirty)
            {
                return FlushResult.OK;
            }

            log.DebugFormat("FlushChunk. end load data. table={0}",OwnTable.TableName);
            OwnTable.EndLoadData();
            _dirty = false;

            // Temp columns are taken out before the chunk event, and RestoreTempColumns puts them
            // back when the next row loads.
            RemoveTempColumns();

            return FireChunkFlush(this);
        }
        public override FlushResult FinalFlush()
        {
            log.DebugFormat("Flush. table={0}, rows={1}", OwnTable.TableName, _rowsAdded);
            Monitor();
            if (_dirty)
            {
                FlushChunk();
                // FlushChunk closes the load only in chunk mode. For example, with flushChunks
                // false and 3 rows loaded, FlushChunk returns OK and leaves _dirty true, so
                // EndLoadData runs here.
                if (_dirty)
                {
                    log.DebugFormat("Flush. end load data. table={0}",OwnTable.TableName);
                    OwnTable.EndLoadData();
                    _dirty = false;
                }
            }

            // In chunk mode the temp columns are left to FlushChunk.
            if (!_flushChunks)
            {
                RemoveTempColumns();
            }

            FlushResult result = FireFlush(this);
            // A non-OK result from the flush event is returned at once, and the parent is not
            // told.
            if (result != FlushResult.OK)
            {
                return result;
            }

            result = Parent.FireFinalFlush(this);
            
            return result;
        }

        private void Monitor()
        {
            if (_rowsAdded > 0)
            {
                Parent.Monitor.SendRows(_rowsAdded);
                _rowsAdded = 0;
            }

        }

        public override void LoadDataRow(object[] row)
        {
            // When FireOnRow returns false, the row is dropped and not counted.
            if (!FireOnRow(row, this)) return;

            if (!_dirty)
            {
                // A row that arrives after a flush restores the temp columns and clears the old
                // rows. AcceptChanges then leaves the emptied table with no pending changes.
                if (_wasLoad)
                {
                    RestoreTempColumns();
                    OwnTable.Clear();
                    OwnTable.AcceptChanges();
                }

                log.DebugFormat("LoadDataRow. begin load data. table={0}",OwnTable.TableName);
                OwnTable.BeginLoadData();
                _dirty = true;
                _wasLoad = true;
            }

            // With fAcceptChanges true, a row matching an existing primary key updates that row
            // instead of adding one.
            OwnTable.LoadDataRow(row, true);
            _rowsAdded++;
        }

        #region IDataSetTableWriter Members

        public DataTable Table
        {
            get { return OwnTable; }
        }

        public void Attach(DataTable table)
        {
            log.DebugFormat("Attach. table={0}",DataTableName);
            if (HeaderFixed) ReopenHeader();
            OwnTable = table;
            
            // Resetting both flags lets the next row open a fresh load without clearing the rows
            // already in the attached table.
            _dirty = false;
            _wasLoad = false;
        }

        #endregion
    }
}
