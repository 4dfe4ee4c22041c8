/*
 * Copies chosen columns of the rows passed through a data writer into a table of an in-memory
 * DataSet. When a header is completed, it adds a table with the entity's key attributes that the
 * header contains, then any extra member names. It records their column positions in the writer in
 * _index. Each row copies the values at those positions in that order, and flushing accepts the
 * added rows. While Locked is set, header, row and flush handling all do nothing, so the table
 * keeps what it already holds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces.Data;

namespace TalbeVia.Server.DataLayer.Data
{
    /// <summary>
    /// Creates DataSet from DataReader. Does not support children.
    /// "Locked" allows to stop copying and preserve set snapshot.
    /// </summary>
    public class DataFieldExtractor : IDataWriterCallback
    {
        readonly DataSet _ds;
        DataTable _table;
        readonly IEntity _entity;
        readonly string[] _extraMembers;
        readonly string _tableName;
        /// <summary>
        /// Column positions in the writer's header, in the same order as the columns of _table;
        /// OnRow reads the values at these positions.
        /// </summary>
        readonly List<int> _index = new List<int>();


        public DataFieldExtractor(IEntity entity, params string[] extraMembers)
            : this(entity.Name, entity, extraMembers)
        {
        }


        public DataFieldExtractor(string tableName, IEntity entity, params string[] extraMembers)
        {
            _entity = entity;
            // A null table name falls back to the entity's name.
            _tableName = tableName ?? _entity.Name;
            // A null extras array becomes the shared empty array, so the loop over extra members
            // in OnHeaderCompleted needs no null check.
            _extraMembers = extraMembers ?? _nonames;
            _ds = new DataSet();
        }


        public DataSet DataSet
        {
            get { return _ds; }
        }


        public bool Locked { get; set; }


        public void Register(IDataWriter writer, string tableWriterName)
        {
            writer.RegisterCallback(tableWriterName, true, this);
        }
        

        /// <summary>
        /// Registers callback
        /// </summary>
        public void Register(IDataWriter writer)
        {
            Register(writer, _tableName);
        }

        #region implementing IDataWriterCallback

        bool IDataWriterCallback.IsRowWriter
        {
            get { return false; }
        }

        void IDataWriterCallback.OnCreatingHeader(IDataTableWriter table)
        {
            
        }

       
        void IDataWriterCallback.OnHeaderCompleted(IDataTableWriter table)
        {
            if (Locked)
                return;

            _table = DataSet.Tables.Add(_tableName);
           
            // Positions from an earlier header must not carry over into the new table.
            _index.Clear();
            
            foreach (IAttribute attribute in _entity.Keys)
            {
                var index = table.GetColumnIndex(attribute.Name);
                // A key attribute that is absent from the header is skipped, so the table can lack
                // some keys.
                if (index >= 0)
                {
                    _index.Add(index);
                    _table.Columns.Add(attribute.Name, table.GetColumnType(index));
                }
            }

            foreach (string key in _extraMembers)
            {
                var index = table.GetColumnIndex(key);
                if (index < 0)
                    continue;
                // Skips an extra member whose position is already taken, for example one that
                // repeats a key, so no column is copied twice. With key Id at position 0 and
                // extras {"Id", "Title"} where Title is at position 3, _index becomes [0, 3].
                if (_index.Contains(index))
                    continue;

                _index.Add(index);
                _table.Columns.Add(key, table.GetColumnType(index));    
            }
        }

        bool IDataWriterCallback.OnRow(IDataTableWriter table, IList values)
        {
            if (Locked)
                return true;

            // No column matched, so there is nothing to copy and the row is ignored.
            if (_index.Count == 0)
                return true;

            var array = new object[_index.Count];
            // With _index [0, 3] and values [7, "a", "b", "x"], the new row is [7, "x"].
            for (int i = 0; i < _index.Count; i++)
                array[i] = values[_index[i]];

            _table.Rows.Add(array);
            return true;
        }

        FlushResult IDataWriterCallback.OnFlushChunk(IDataTableWriter table)
        {
            return FlushResult.OK;
        }

        FlushResult IDataWriterCallback.OnFlush(IDataTableWriter table)
        {
            if (Locked)
                return FlushResult.OK;

            // Marks the added rows as unchanged, so the finished table reports no pending changes.
            _table.AcceptChanges();
            return FlushResult.OK;
        }

        #endregion


        static readonly string[] _nonames = new string[0];
    }
}
