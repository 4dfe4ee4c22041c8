/*
 * Writes each row from a data writer to a log4net logger at debug level as XML-like text. For each
 * table name it keeps the column names and a Dirty flag. The first row of a table opens with the
 * table name and request ID, and later rows open with the name only. Each value is written as an
 * element named after its column. On flush, a table that received no rows is logged as one
 * self-closing element carrying the request ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using log4net;


namespace TalbeVia.Server.DataLayer.Data
{
    /// <summary>
    /// Logs to ILog (debug)
    /// </summary>
    public class DebugDataLogger : IDataWriterCallback
    {
        private ILog _logger;
        private long _requestID;

        /// <summary>
        /// Per-table state keyed by table name, compared without regard to case, so names that
        /// differ only in case share one entry.
        /// </summary>
        Dictionary<string, TableState> names = new Dictionary<string, TableState>(StringComparer.OrdinalIgnoreCase );

        public DebugDataLogger(ILog logger, long requestId)
        {
            _logger = logger;
            _requestID = requestId;
        }

        #region implementing IDataWriterCallback

        public bool IsRowWriter
        {
            get { return false; }
        }

        public void OnCreatingHeader(IDataTableWriter table)
        {
            
        }

        public void OnHeaderCompleted(IDataTableWriter table)
        {
            // Replaces any earlier state for this name, which resets Dirty to false.
            names[table.DataTableName] = BuildTableState(table);    
        }


        TableState BuildTableState(IDataTableWriter table)
        {
            var state = new TableState { Names = new List<string>() };            

            int count = table.ColumnsCount;
            for (int i = 0; i < count; i++)
            {
                var name = table.GetColumnName(i);
                state.Names.Add(name);
            }

            return state;
        }

        public bool OnRow(IDataTableWriter table, IList values)
        {
            var state = GetState(table);
            
            if (!state.Dirty)
            {
                _logger.DebugFormat("<{0} requestID={1}>", table.DataTableName, _requestID);
                state.Dirty = true;
            }
            else
                _logger.DebugFormat("<{0}>", table.DataTableName);

           
           
            // Only positions that have both a name and a value are logged. With 3 column names and
            // 5 values, only the first 3 values appear.
            int len = Math.Min(state.Names.Count, values.Count);

            for (int i =0;i<len;i++)
            {
                var val = values[i]; 

                if (Convert.IsDBNull(val))
                    val = null;

                _logger.DebugFormat("<{0}>{1}</{0}>", state.Names[i], val);
            }
            
            _logger.DebugFormat("</{0}>", table.DataTableName);        
            
            return true;
        }

        public FlushResult OnFlushChunk(IDataTableWriter table)
        {
            return FlushResult.OK;
        }

        /// <summary>
        /// Builds the state on demand when no header was seen for this table, so OnRow and OnFlush
        /// still have column names to use.
        /// </summary>
        TableState GetState(IDataTableWriter table)
        {
            TableState names;
            if (this.names.TryGetValue(table.DataTableName, out names))
                return names;

            names = BuildTableState(table);
            this.names[table.DataTableName] = names;
            
            return names;
        }


        public FlushResult OnFlush(IDataTableWriter table)
        {
            var state = GetState(table);
            // Dirty is set only by OnRow, so a clean state here means the table had no rows.
            if (!state.Dirty)
                _logger.DebugFormat("<{0} requestID={1} />", table.DataTableName, _requestID);
            
            return FlushResult.OK;
        }

        #endregion


        private class TableState
        {
            public bool Dirty { get; set; }
            public List<string> Names { get; set; }
        }


        /// <summary>
        /// Registers callback
        /// </summary>
        public void Register(DataSetWriter writer)
        {
            writer.RegisterCallback(null /*all tables*/, true, this);
        }
    }
}
