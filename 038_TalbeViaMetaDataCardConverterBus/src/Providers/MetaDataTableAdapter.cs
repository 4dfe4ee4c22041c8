/*
 * The caller sets Connection, and optionally Transaction, before calling Fill or Update; each
 * command is created on that connection and enlisted in that transaction. Fill reads with a plain
 * select. Update sends one statement per changed row, built by BuildCommandText with parameters
 * named by AddParameter, and then accepts that row's changes.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers
{
    /// <summary>
    /// Reads one metadata table of the database into a data table and writes the added, changed and
    /// deleted rows back, over the connection and transaction the caller sets. Rows are found by the
    /// table's primary key, or by all their original values where it has none.
    /// </summary>
    public abstract class MetaDataTableAdapter<TConnection, TTransaction>
        where TConnection : DbConnection
        where TTransaction : DbTransaction
    {
        private readonly string _tableName;
        private readonly string _parameterMark;

        protected MetaDataTableAdapter(string tableName, string parameterMark)
        {
            _tableName = tableName;
            _parameterMark = parameterMark;
        }

        public TConnection Connection { get; set; }

        public TTransaction Transaction { get; set; }

        /// <summary>
        /// Loads every row of the table; columns the data table lacks are added.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            // The result is how much the table grew, not how many rows were read. With a primary
            // key, reloading 7 rows into a table already holding 5 of them returns 2. Without a
            // key, Load appends every row, so all 7 count.
            int count = dataTable.Rows.Count;
            using (var command = CreateCommand("select * from " + _tableName))
            using (var reader = command.ExecuteReader())
            {
                // OverwriteChanges replaces both the current and the original values of matching
                // rows, discarding pending local edits.
                dataTable.Load(reader, LoadOption.OverwriteChanges);
            }
            return dataTable.Rows.Count - count;
        }

        public int Update(DataTable dataTable)
        {
            return Update(dataTable.Rows.Cast<DataRow>().ToArray());
        }

        public int Update(DataRow[] dataRows)
        {
            int count = 0;
            foreach (var row in dataRows)
            {
                // Detached rows belong to no table, and unchanged rows need no statement; both are
                // skipped and not counted.
                if (row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Detached)
                {
                    continue;
                }
                using (var command = CreateCommand(null))
                {
                    command.CommandText = BuildCommandText(row, command);
                    // The count adds up the rows affected as reported by the database, so a
                    // statement that matches no row adds 0 without raising an error.
                    count += command.ExecuteNonQuery();
                }
                // Accepting a deleted row removes it from its table; the loop walks a separate
                // array, so it is unaffected. If a command throws, the rows before it stay
                // accepted and the rest keep their state.
                row.AcceptChanges();
            }
            return count;
        }

        private string BuildCommandText(DataRow row, DbCommand command)
        {
            var columns = row.Table.Columns.Cast<DataColumn>().ToArray();
            var keys = row.Table.PrimaryKey.Length > 0 ? row.Table.PrimaryKey : columns;
            if (row.RowState == DataRowState.Added)
            {
                return string.Format("insert into {0} ({1}) values ({2})", _tableName,
                                     string.Join(", ", columns.Select(c => c.ColumnName)),
                                     string.Join(", ", columns.Select(c => AddParameter(command, row[c]))));
            }
            // The where clause uses original values, because deleted rows have no current version
            // and a changed key must be found by its old value. It is built before the set list,
            // so in a three-column update keyed on ID the key takes p0 and the set values take p1
            // to p3.
            var where = string.Join(" and ", keys.Select(c => c.ColumnName + "=" + AddParameter(command, row[c, DataRowVersion.Original])));
            if (row.RowState == DataRowState.Deleted)
            {
                return string.Format("delete from {0} where {1}", _tableName, where);
            }
            var set = new List<string>();
            foreach (var column in columns)
            {
                // Every column is written, the key included, not only the changed ones.
                set.Add(column.ColumnName + "=" + AddParameter(command, row[column]));
            }
            return string.Format("update {0} set {1} where {2}", _tableName, string.Join(", ", set), where);
        }

        private string AddParameter(DbCommand command, object value)
        {
            var parameter = command.CreateParameter();
            // Numbering by the current parameter count keeps names unique within one command.
            parameter.ParameterName = _parameterMark + "p" + command.Parameters.Count;
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        private DbCommand CreateCommand(string commandText)
        {
            var command = Connection.CreateCommand();
            command.Transaction = Transaction;
            command.CommandText = commandText;
            return command;
        }
    }
}
