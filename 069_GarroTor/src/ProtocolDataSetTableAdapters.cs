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
        private readonly string _key;

        protected ProtocolTableAdapter(string table, string key, params string[] columns)
        {
            _key = key;
            Adapter = new OleDbDataAdapter { SelectCommand = new OleDbCommand("SELECT * FROM " + table) };
            Adapter.InsertCommand = Command("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(c => "[" + c + "]")) +
                ") VALUES (" + string.Join(", ", columns.Select(c => "?")) + ")", columns);
            Adapter.UpdateCommand = Command("UPDATE " + table + " SET " + string.Join(", ", columns.Select(c => "[" + c + "] = ?")) +
                " WHERE [" + key + "] = ?", columns.Concat(new[] { key }).ToArray());
            Adapter.DeleteCommand = Command("DELETE FROM " + table + " WHERE [" + key + "] = ?", key);
            ClearBeforeFill = true;
        }

        private static OleDbCommand Command(string text, params string[] sourceColumns)
        {
            var command = new OleDbCommand(text);
            foreach (string column in sourceColumns)
                command.Parameters.Add(new OleDbParameter { ParameterName = column, SourceColumn = column });
            return command;
        }

        public OleDbDataAdapter Adapter { get; private set; }

        public OleDbConnection Connection
        {
            get { return Adapter.SelectCommand.Connection; }
            set
            {
                Adapter.SelectCommand.Connection = value;
                Adapter.InsertCommand.Connection = value;
                Adapter.UpdateCommand.Connection = value;
                Adapter.DeleteCommand.Connection = value;
            }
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
            return Adapter.Update(table);
        }

        /// <summary>
        /// Удаляет строку с ключом id прямо в базе.
        /// </summary>
        public int Delete(int id)
        {
            OleDbCommand command = Adapter.DeleteCommand;
            command.Parameters[0].Value = id;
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
