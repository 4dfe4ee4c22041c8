/*
 * Hand-built typed data set for the protocol database with three tables: documents, operations on
 * them and barcodes. Every table derives from KeyedDataTable, which adds an integer primary key
 * counting down from -1, so rows created locally carry temporary negative keys until the database
 * supplies its own. The constructor builds the tables and registers them, and the properties
 * expose those same instances with their DataColumn objects, so callers avoid lookups by name.
 * Only the document table has its own row class and a lookup by key.
 */
using System;
using System.Data;

namespace GarroTor
{
    /// <summary>
    /// Протокол работы (Protocol.mdb): документы, штрих-коды и операции над документами.
    /// </summary>
    public class ProtocolDataSet : DataSet
    {
        public ProtocolDataSet()
        {
            // DataSetName is the root element name when the set is read or written as XML.
            DataSetName = "ProtocolDataSet";
            Document = new DocumentDataTable();
            Operations = new OperationsDataTable();
            BarCodes = new BarCodesDataTable();
            Tables.Add(Document);
            Tables.Add(Operations);
            Tables.Add(BarCodes);
        }

        public DocumentDataTable Document { get; private set; }

        public OperationsDataTable Operations { get; private set; }

        public BarCodesDataTable BarCodes { get; private set; }

        /// <summary>
        /// Таблица с ключевым столбцом-счетчиком, который заполняет база при вставке.
        /// </summary>
        public abstract class KeyedDataTable : DataTable
        {
            /// <summary>
            /// Each subclass gives the key column name, and its case differs: "id" for Document,
            /// "ID" for the others.
            /// </summary>
            protected KeyedDataTable(string name, string key) : base(name)
            {
                DataColumn keyColumn = Columns.Add(key, typeof(int));
                keyColumn.AutoIncrement = true;
                // Seed -1 and step -1 give new rows -1, -2, -3 and so on, so local keys stay
                // unique within the table.
                keyColumn.AutoIncrementSeed = -1;
                keyColumn.AutoIncrementStep = -1;
                // The primary key lets Rows.Find work, and makes DataAdapter.Fill update a row
                // whose key already exists instead of adding a second one.
                PrimaryKey = new[] { keyColumn };
            }
        }

        public class DocumentDataTable : KeyedDataTable
        {
            public DocumentDataTable() : base("Document", "id")
            {
                // The key column already exists from the base constructor, so it is fetched, not
                // added; adding "id" again would throw DuplicateNameException.
                idColumn = Columns["id"];
                FilePathColumn = Columns.Add("FilePath", typeof(string));
                FileNameColumn = Columns.Add("FileName", typeof(string));
                // Fill matches result columns to these by name, so the names must match the
                // database columns exactly, spelling included.
                ScanExtentionColumn = Columns.Add("ScanExtention", typeof(string));
                FileSizeColumn = Columns.Add("FileSize", typeof(long));
                PageCountColumn = Columns.Add("PageCount", typeof(int));
                NoteColumn = Columns.Add("Note", typeof(string));
                DuplexColumn = Columns.Add("Duplex", typeof(bool));
                StateIDColumn = Columns.Add("StateID", typeof(int));
                BarCodeIDColumn = Columns.Add("BarCodeID", typeof(int));
                CreateDateTimeColumn = Columns.Add("CreateDateTime", typeof(DateTime));
                // BarCodeValue and BarCodeType are not in DocumentTableAdapter's column list, so
                // Update never writes them.
                BarCodeValueColumn = Columns.Add("BarCodeValue", typeof(string));
                BarCodeTypeColumn = Columns.Add("BarCodeType", typeof(string));
            }

            public DataColumn idColumn { get; private set; }
            public DataColumn FilePathColumn { get; private set; }
            public DataColumn FileNameColumn { get; private set; }
            public DataColumn ScanExtentionColumn { get; private set; }
            public DataColumn FileSizeColumn { get; private set; }
            public DataColumn PageCountColumn { get; private set; }
            public DataColumn NoteColumn { get; private set; }
            public DataColumn DuplexColumn { get; private set; }
            public DataColumn StateIDColumn { get; private set; }
            public DataColumn BarCodeIDColumn { get; private set; }
            public DataColumn CreateDateTimeColumn { get; private set; }
            public DataColumn BarCodeValueColumn { get; private set; }
            public DataColumn BarCodeTypeColumn { get; private set; }

            /// <summary>
            /// Returns null when no row has this key.
            /// </summary>
            public DocumentRow FindByid(int id)
            {
                return (DocumentRow)Rows.Find(id);
            }

            protected override Type GetRowType()
            {
                return typeof(DocumentRow);
            }

            /// <summary>
            /// Together with GetRowType, this makes NewRow and Fill create DocumentRow objects, so
            /// rows of this table can be cast to DocumentRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DocumentRow(builder);
            }
        }

        public class DocumentRow : DataRow
        {
            internal DocumentRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class OperationsDataTable : KeyedDataTable
        {
            public OperationsDataTable() : base("Operations", "ID")
            {
                // DocumentID holds the id of a Document row, but no DataRelation or constraint
                // ties the two tables here.
                DocumentIDColumn = Columns.Add("DocumentID", typeof(int));
                OperTypeIDColumn = Columns.Add("OperTypeID", typeof(int));
                StateIDColumn = Columns.Add("StateID", typeof(int));
                DateTimeColumn = Columns.Add("DateTime", typeof(DateTime));
                ExecutorNameColumn = Columns.Add("ExecutorName", typeof(string));
                CommentsColumn = Columns.Add("Comments", typeof(string));
            }

            public DataColumn DocumentIDColumn { get; private set; }
            public DataColumn OperTypeIDColumn { get; private set; }
            public DataColumn StateIDColumn { get; private set; }
            public DataColumn DateTimeColumn { get; private set; }
            public DataColumn ExecutorNameColumn { get; private set; }
            public DataColumn CommentsColumn { get; private set; }
        }

        public class BarCodesDataTable : KeyedDataTable
        {
            public BarCodesDataTable() : base("BarCodes", "ID")
            {
                // As in the document table, the key column comes from the base constructor.
                IDColumn = Columns["ID"];
                BarCodeValueColumn = Columns.Add("BarCodeValue", typeof(string));
                BarCodeTypeColumn = Columns.Add("BarCodeType", typeof(string));
                PageColumn = Columns.Add("Page", typeof(int));
                X1Column = Columns.Add("X1", typeof(int));
                Y1Column = Columns.Add("Y1", typeof(int));
                WidthColumn = Columns.Add("Width", typeof(int));
                HeightColumn = Columns.Add("Height", typeof(int));
                AngleColumn = Columns.Add("Angle", typeof(double));
            }

            public DataColumn IDColumn { get; private set; }
            public DataColumn BarCodeValueColumn { get; private set; }
            public DataColumn BarCodeTypeColumn { get; private set; }
            public DataColumn PageColumn { get; private set; }
            public DataColumn X1Column { get; private set; }
            public DataColumn Y1Column { get; private set; }
            public DataColumn WidthColumn { get; private set; }
            public DataColumn HeightColumn { get; private set; }
            public DataColumn AngleColumn { get; private set; }
        }
    }
}
