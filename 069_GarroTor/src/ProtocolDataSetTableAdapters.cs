/*
 * Moves the protocol tables between DataTables and the database through OleDb. The base class
 * takes a table name, a key column and the non-key columns. From them it builds SELECT *, INSERT,
 * UPDATE and DELETE commands with positional ? parameters, since OleDb binds parameters by
 * position rather than by name. The connection may be set before or after the commands are first
 * built; either way all four end up using it. The subclasses only supply names, and the operations
 * adapter adds a fill limited to one document.
 */
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace GarroTor.ProtocolDataSetTableAdapters
{
    /// <summary>
    /// Чтение и запись одной таблицы протокола через OleDb: выборка всей таблицы, вставка,
    /// изменение и удаление строк по ключу.
    /// </summary>
    public abstract class ProtocolTableAdapter : Component
    {
        private readonly string _table;
        private readonly string _key;
        private readonly string[] _columns;
        private OleDbDataAdapter _adapter;
        private OleDbConnection _connection;

        /// <summary>
        /// columns excludes the key, so INSERT leaves the key for the database to fill.
        /// </summary>
        protected ProtocolTableAdapter(string table, string key, params string[] columns)
        {
            _table = table;
            _key = key;
            _columns = columns;
            ClearBeforeFill = true;
        }

        private static OleDbCommand Command(string text, params string[] sourceColumns)
        {
            // Parameters are added in the order given, which must match the order of the ? marks;
            // SourceColumn tells Update which row value feeds each one.
            var command = new OleDbCommand(text);
            foreach (string column in sourceColumns)
                command.Parameters.Add(new OleDbParameter { ParameterName = column, SourceColumn = column });
            return command;
        }

        /// <summary>
        /// Адаптер с командами выборки, вставки, изменения и удаления; создается при первом обращении.
        /// </summary>
        public OleDbDataAdapter Adapter
        {
            get
            {
                if (_adapter == null)
                {
                    _adapter = new OleDbDataAdapter { SelectCommand = new OleDbCommand("SELECT * FROM " + _table) };
                    // For Operations this gives INSERT INTO Operations ([DocumentID],
                    // [OperTypeID], [StateID], [DateTime], [ExecutorName], [Comments]) VALUES (?,
                    // ?, ?, ?, ?, ?).
                    _adapter.InsertCommand = Command("INSERT INTO " + _table + " (" + string.Join(", ", _columns.Select(c => "[" + c + "]")) +
                        ") VALUES (" + string.Join(", ", _columns.Select(c => "?")) + ")", _columns);
                    // The key parameter goes last because its ? follows the SET list; Document's
                    // command has ten SET parameters and then id.
                    _adapter.UpdateCommand = Command("UPDATE " + _table + " SET " + string.Join(", ", _columns.Select(c => "[" + c + "] = ?")) +
                        " WHERE [" + _key + "] = ?", _columns.Concat(new[] { _key }).ToArray());
                    _adapter.DeleteCommand = Command("DELETE FROM " + _table + " WHERE [" + _key + "] = ?", _key);
                    // Applies a connection set earlier, which is null if none has been set yet.
                    SetConnection(_connection);
                }
                return _adapter;
            }
        }

        public OleDbConnection Connection
        {
            get { return _connection; }
            set
            {
                _connection = value;
                // Before the commands exist, the connection is only stored; Adapter applies it
                // when it builds them.
                if (_adapter != null)
                    SetConnection(value);
            }
        }

        private void SetConnection(OleDbConnection connection)
        {
            _adapter.SelectCommand.Connection = connection;
            _adapter.InsertCommand.Connection = connection;
            _adapter.UpdateCommand.Connection = connection;
            _adapter.DeleteCommand.Connection = connection;
        }

        public bool ClearBeforeFill { get; set; }

        public int Fill(DataTable table)
        {
            if (ClearBeforeFill)
                table.Clear();
            return Adapter.Fill(table);
        }

        public int Update(DataTable table)
        {
            // Update runs INSERT, UPDATE or DELETE for each row according to its RowState; the
            // INSERT returns no rows, so added rows keep their negative temporary keys.
            return Adapter.Update(table);
        }

        /// <summary>
        /// Удаляет строку с ключом id прямо в базе.
        /// </summary>
        public int Delete(int id)
        {
            OleDbCommand command = Adapter.DeleteCommand;
            command.Parameters[0].Value = id;
            // The connection is opened only if it is closed, and then closed again, so a
            // connection the caller already opened stays open.
            bool close = command.Connection.State != ConnectionState.Open;
            if (close)
                command.Connection.Open();
            try
            {
                return command.ExecuteNonQuery();
            }
            finally
            {
                if (close)
                    command.Connection.Close();
            }
        }
    }

    public class DocumentTableAdapter : ProtocolTableAdapter
    {
        public DocumentTableAdapter() : base("Document", "id", "FilePath", "FileName", "ScanExtention", "FileSize", "PageCount",
            "Note", "Duplex", "StateID", "BarCodeID", "CreateDateTime")
        {
        }
    }

    public class OperationsTableAdapter : ProtocolTableAdapter
    {
        public OperationsTableAdapter() : base("Operations", "ID", "DocumentID", "OperTypeID", "StateID", "DateTime", "ExecutorName", "Comments")
        {
        }

        /// <summary>
        /// Операции одного документа.
        /// </summary>
        public int Fill(DataTable table, int documentId)
        {
            // Builds its own command with the current Connection rather than using Adapter.
            using (var select = new OleDbCommand("SELECT * FROM Operations WHERE DocumentID = ?", Connection))
            {
                select.Parameters.AddWithValue("DocumentID", documentId);
                if (ClearBeforeFill)
                    table.Clear();
                return new OleDbDataAdapter(select).Fill(table);
            }
        }
    }

    public class BarCodesTableAdapter : ProtocolTableAdapter
    {
        public BarCodesTableAdapter() : base("BarCodes", "ID", "BarCodeValue", "BarCodeType", "Page", "X1", "Y1", "Width", "Height", "Angle")
        {
        }
    }
}
