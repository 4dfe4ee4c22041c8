/*
 * Serializes data sets, named data sets and loose tables into a binary token stream that is
 * written in resumable chunks. The constructors fill a list of objects to send. Each call to
 * WriteToStream writes small units (a name, a header, one row, an end tag) until the stream
 * position reaches the target size, and the fields keep its place between calls. WriteDataSet
 * moves each object through its data set header, table headers, rows, table ends and data set end.
 * The nested Write class and the static helpers lay out the bytes, and the stream ends with an end
 * tag once every object is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    public sealed class WritingContextV1 : WritingContextBase
    {
        /// <summary>
        /// Index into objects of the entry being written; every entry before it has already been
        /// replaced by null.
        /// </summary>
        private int currentObject;
        /// <summary>
        /// Index of the table being sent within the current holder's Tables; with RemoveSentTable
        /// it stays at 0 while sent tables are removed.
        /// </summary>
        private int currentTable;
        /// <summary>
        /// Next row to write in the current table; WriteDataRow advances it by one per step.
        /// </summary>
        private int currentRow;
        /// <summary>
        /// Entries to send, in order: ITablesHolder, string name or DataSet; the dictionary
        /// constructor stores each key followed by its data set, so a name precedes the data it
        /// labels.
        /// </summary>
        private ArrayList objects = new ArrayList();
        /// <summary>
        /// Starts as Initalzed, the enum's first value, so the first WriteToStream call writes the
        /// stream header.
        /// </summary>
        private State state;
        /// <summary>
        /// Type codes of the current table's columns, filled when its header is written and used to
        /// encode each row's values by column index.
        /// </summary>
        private IList<short> columnTypes;
        private readonly StreamOptions options;

        /// <summary>
        /// A name goes from NewObject straight to ObjectCompleted; a data set goes NewObject,
        /// TableAssigned, TableHeaderWritten (one row per step), TableCompleted and back to
        /// TableAssigned for each table, then ObjectCompleted.
        /// </summary>
        private enum State
        {
            Initalzed,
            NewObject,
            TableAssigned,
            TableHeaderWritten,
            TableCompleted,
            ObjectCompleted, Done
        }

        /// <summary>
        /// Queues each pair as two entries, the key as a name and then its data set; a null or
        /// empty dictionary queues nothing, so only the stream header and the end tag are written.
        /// </summary>
        public WritingContextV1(IDictionary<string, DataSet> dataSets, StreamOptions options)
        {
            this.options = options;
            if (dataSets == null || dataSets.Count == 0)
                return;
            foreach (var pair in dataSets)
            {
                objects.Add(pair.Key);
                objects.Add(pair.Value);
            }
        }

        /// <summary>
        /// Wraps the data set so that its tables are read, and with RemoveSentTable removed,
        /// directly from it.
        /// </summary>
        public WritingContextV1(DataSet dataSet, StreamOptions options)
        {
            this.options = options;
            if (dataSet == null)
                return;
            objects.Add(new DataSetHolder(dataSet));
        }

        public WritingContextV1(StreamOptions options, params DataTable[] dataTables)
        {
            this.options = options;
            if (dataTables == null || dataTables.Length == 0)
                return;
            objects.Add(new TablesHolder(dataTables));
        }

        /// <summary>
        /// The position is checked only between units, so a call can run past targetSize by its
        /// last unit: at position 3900 with a target of 4096, a 500-byte row leaves the position at
        /// 4400. The stream must report Position. Later calls resume from the saved state, and
        /// calls made after Done write nothing.
        /// </summary>
        public override void WriteToStream(Stream stream, int targetSize)
        {
            if (state == State.Done)
                return;

            // The writer is never disposed, so the caller's stream stays open between chunks.
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            if (state == State.Initalzed)
            {
                Write.StreamHeader(writer);
                state = State.NewObject;
                ResetObjectState();
                // An empty list ends the stream on the first call.
                if (objects.Count == 0)
                {
                    writer.Write(TokenNames.ENDTAG);
                    state = State.Done;
                    return;
                }
            }
            while (stream.Position < targetSize)
            {
                if (state == State.ObjectCompleted)
                {
                    // A finished entry is cleared to drop the reference to its data, and the index
                    // then moves to the next entry.
                    if (currentObject < objects.Count)
                        objects[currentObject++] = null;
                    if (currentObject >= objects.Count)
                    {
                        writer.Write(TokenNames.ENDTAG);
                        state = State.Done;
                        return;
                    }
                    ResetObjectState();
                }
                // Each step dispatches on the entry's type; a plain DataSet from the dictionary is
                // wrapped afresh on every step, which works because DataSetHolder keeps no
                // position of its own.
                var tablesHolder = objects[currentObject] as ITablesHolder;
                if (tablesHolder != null)
                    WriteDataSet(writer, tablesHolder);
                else
                {
                    var str = objects[currentObject] as string;
                    if (str != null)
                    {
                        WriteName(writer, str);
                    }
                    else
                    {
                        var ds = objects[currentObject] as DataSet;
                        if (ds != null)
                        {
                            WriteDataSet(writer, (new DataSetHolder(ds)));
                        }
                        else
                        {
                            // Entries that are neither a holder, a name nor a data set are skipped
                            // without writing anything, as a completed object, so a skipped last
                            // entry still ends the stream.
                            state = State.ObjectCompleted;
                            continue;
                        }
                    }
                }
            }
        }

        private void ResetObjectState()
        {
            state = State.NewObject;
            currentTable = 0;
            currentRow = 0;
        }

        private void WriteName(BinaryWriter writer, string name)
        {
            Write.Name(writer, name);
            state = State.ObjectCompleted;
        }

        /// <summary>
        /// For a holder without tables, the data set end tag follows the header in the same step.
        /// </summary>
        private void StartDataSet(BinaryWriter writer, ITablesHolder ds)
        {
            Write.DatasetHeader(writer, ds);
            currentTable = 0;
            currentRow = 0;
            state = State.TableAssigned;
            if (ds.Tables.Count == 0)
                CompleteDataSet(writer);
        }

        /// <summary>
        /// Performs one step for the current holder according to state; currentTable and currentRow
        /// index into ds.Tables, so the same tables must be seen on every step of one object.
        /// </summary>
        private void WriteDataSet(BinaryWriter writer, ITablesHolder ds)
        {
            switch (state)
            {
                case State.NewObject:
                    StartDataSet(writer, ds);
                    break;
                case State.TableCompleted:
                    // Removing the sent table shifts the next one into index currentTable, so the
                    // index stays put: with three tables, removing table 0 leaves the former table
                    // 1 at index 0. Without removal the index advances instead.
                    if (ShouldRemoveTable())
                    {
                        if (currentTable < ds.Tables.Count)
                            ds.Tables.RemoveAt(currentTable);
                    }
                    else
                        currentTable++;
                    // Past the last table the data set end tag is written; otherwise the next step
                    // writes the next table's header.
                    if (currentTable >= ds.Tables.Count)
                        CompleteDataSet(writer);
                    else
                        InitTable();
                    break;
                case State.TableAssigned:
                    StartTable(writer, ds);
                    break;
                case State.TableHeaderWritten:
                    // Rows are written one per step; once currentRow reaches the row count, which
                    // happens at once for a table with zero rows, the table end tag is written.
                    var table = ds.Tables[currentTable];
                    if (currentRow < table.Rows.Count)
                        WriteDataRow(writer, table);
                    else
                        CompleteTable(writer);
                    break;
            }
        }

        private bool ShouldRemoveTable()
        {
            return (options & StreamOptions.RemoveSentTable) != 0;
        }

        private void CompleteDataSet(BinaryWriter writer)
        {
            state = State.ObjectCompleted;
            Write.ItemEnd(writer);
        }

        private void InitTable()
        {
            state = State.TableAssigned;
            currentRow = 0;
        }

        private void StartTable(BinaryWriter writer, ITablesHolder ds)
        {
            Write.TableHeader(writer, ds.Tables[currentTable], out columnTypes);
            state = State.TableHeaderWritten;
        }

        /// <summary>
        /// Lays out the column list: the count, then each column's name, type code and AllowDBNull,
        /// then the primary key column names and an end tag.
        /// </summary>
        private static void WriteTableHeader(BinaryWriter writer, DataTable table, out IList<short> columnTypes)
        {
            columnTypes = new List<short>();
            writer.Write(TokenNames.TableHeader);
            var columnsCount = table.Columns.Count;
            // Row null indices are written as shorts, so the column count must fit in a short.
            if (columnsCount > short.MaxValue)
                throw new InvalidOperationException("Число столбцов таблицы очень велико " + columnsCount);
            writer.Write(columnsCount);
            for (var j = 0; j < columnsCount; j++)
            {
                var column = table.Columns[j];
                writer.Write(column.ColumnName);
                var type = DataTypes.GetType(column.DataType);
                writer.Write(type);
                columnTypes.Add(type);
                writer.Write(column.AllowDBNull);
            }
            // A table without a primary key writes a key count of zero.
            var primaryKey = table.PrimaryKey ?? new DataColumn[0];
            var pkCount = primaryKey.Length;
            writer.Write(pkCount);
            for (var j = 0; j < pkCount; j++)
            {
                var column = primaryKey[j];
                writer.Write(column.ColumnName);
            }
            writer.Write(TokenNames.ENDTAG);
        }

        private void CompleteTable(BinaryWriter writer)
        {
            writer.Write(TokenNames.ENDTAG);
            state = State.TableCompleted;
        }

        private void WriteDataRow(BinaryWriter writer, DataTable table)
        {
            var rows = table.Rows;
            var dataRow = rows[currentRow++];
            // ItemArray gives the values in column order, matching columnTypes by index.
            var values = dataRow.ItemArray;
            Write.DataRow(writer, columnTypes, values);
        }

        /// <summary>
        /// Writes only the non-null values, in column order, each one encoded by its column's type
        /// code; nulls are skipped because the null index list written before them already marks
        /// those columns. Convert throws on a value that doesn't fit the column type, such as a
        /// long above int.MaxValue in an Int column.
        /// </summary>
        private static void WriteNotNullValues(IList<short> shorts, BinaryWriter writer, object[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                var v = values[i];
                if (v == null || v == DBNull.Value) 
                    continue;
                byte[] bytes;
                switch (shorts[i])
                {
                    case DataTypes.String:
                        writer.Write(Convert.ToString(v));
                        break;

                    case DataTypes.Int:
                        writer.Write(Convert.ToInt32(v));
                        break;

                    case DataTypes.Short:
                        writer.Write(Convert.ToInt16(v));
                        break;

                    case DataTypes.Long:
                        writer.Write(Convert.ToInt64(v));
                        break;

                    case DataTypes.Byte:
                        writer.Write(Convert.ToByte(v));
                        break;

                    case DataTypes.Guid:
                        // Guids and byte arrays carry an int length before their bytes.
                        bytes = ((Guid)v).ToByteArray();
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                        break;

                    case DataTypes.Decimal:
                        writer.Write(Convert.ToDecimal(v));
                        break;

                    case DataTypes.Double:
                        writer.Write(Convert.ToDouble(v));
                        break;

                    case DataTypes.DateTime:
                        // A DateTime is sent as an OLE Automation date double.
                        writer.Write(Convert.ToDateTime(v).ToOADate());
                        break;

                    case DataTypes.ByteArray:
                        bytes = ((byte[])v);
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                        break;

                    default:
                        throw new InvalidOperationException("Неподдерживаемый тип столбца " + shorts[i]);
                }
            }
        }

        /// <summary>
        /// Writes the count of null or DBNull values as a short, then their column indices as
        /// shorts: for values [5, DBNull, null, "x"] it writes 2, 1, 2. With no nulls it writes
        /// only 0 and allocates no list.
        /// </summary>
        private static void WriteNullValues(BinaryWriter writer, object[] values)
        {
            List<short> nullIndices = null;
            for (short i = 0; i < values.Length; i++)
            {
                var v = values[i];
                if (v != null && v != DBNull.Value)
                    continue;
                if (nullIndices == null)
                    nullIndices = new List<short>(values.Length);
                nullIndices.Add(i);
            }
            if (nullIndices == null)
                writer.Write(((short)0));
            else
            {
                writer.Write(((short)nullIndices.Count));
                for (int i = 0; i < nullIndices.Count; i++)
                    writer.Write(nullIndices[i]);
            }
        }

        /// <summary>
        /// Byte layout of each token; a data row is the DataRow token, the null index list, the
        /// non-null values and an end tag.
        /// </summary>
        internal static class Write
        {
            public static void StreamHeader(BinaryWriter writer)
            {
                // The leading short, written once per stream before the first object.
                writer.Write(((short)1));
            }

            public static void Name(BinaryWriter writer, string name)
            {
                if (name == null)
                    name = string.Empty;
                writer.Write(TokenNames.Name);
                writer.Write(name);
                writer.Write(TokenNames.ENDTAG);
            }

            public static void DatasetHeader(BinaryWriter writer, ITablesHolder ds)
            {
                writer.Write(TokenNames.DataSet);
                // A holder without a name, such as a TablesHolder, is written with the name
                // "DataSet" and an empty namespace.
                writer.Write(ds.DataSetName ?? "DataSet");
                writer.Write(ds.Namespace ?? string.Empty);
            }

            public static void ItemEnd(BinaryWriter writer)
            {
                writer.Write(TokenNames.ENDTAG);
            }

            public static void TableHeader(BinaryWriter writer, DataTable table, out IList<short> columnTypes)
            {
                writer.Write(TokenNames.DataTable);
                writer.Write(table.TableName);
                WriteTableHeader(writer, table, out columnTypes);
            }

            public static void DataRow(BinaryWriter writer, IList<short> columnTypes, object[] values)
            {
                writer.Write(TokenNames.DataRow);
                WriteNullValues(writer, values);
                WriteNotNullValues(columnTypes, writer, values);
                writer.Write(TokenNames.ENDTAG);
            }
        }

        /// <summary>
        /// Presents a DataSet's tables as ITablesHolder; only Count, IsReadOnly, the indexer
        /// getter, enumeration and RemoveAt work, and the other list members throw
        /// NotSupportedException.
        /// </summary>
        internal class DataSetHolder : ITablesHolder, IList<DataTable>
        {
            private DataSet _ds;

            public DataSetHolder(DataSet ds)
            {
                _ds = ds;
            }

            #region ITablesHolder members

            public string DataSetName
            {
                get { return _ds.DataSetName; }
            }

            public string Namespace
            {
                get { return _ds.Namespace; }
            }

            public IList<DataTable> Tables
            {
                get { return this; }
            }

            #endregion

            #region IList<DataTable> members

            public IEnumerator<DataTable> GetEnumerator()
            {
                return _ds.Tables.Cast<DataTable>().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Add(DataTable item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(DataTable item)
            {
                throw new NotSupportedException();
            }

            public void CopyTo(DataTable[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public bool Remove(DataTable item)
            {
                throw new NotSupportedException();
            }

            public int Count
            {
                get { return _ds.Tables.Count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public int IndexOf(DataTable item)
            {
                throw new NotSupportedException();
            }

            public void Insert(int index, DataTable item)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Removes the table from the wrapped DataSet itself, so RemoveSentTable strips the
            /// caller's data set as its tables are sent.
            /// </summary>
            public void RemoveAt(int index)
            {
                _ds.Tables.RemoveAt(index);
            }

            public DataTable this[int index]
            {
                get { return _ds.Tables[index]; }
                set { throw new NotSupportedException(); }
            }

            #endregion
        }

        /// <summary>
        /// Presents loose tables as a data set whose name and namespace are null, which
        /// DatasetHeader replaces with its defaults.
        /// </summary>
        internal class TablesHolder : ITablesHolder
        {
            private List<DataTable> _dataTables;

            public TablesHolder(params DataTable[] dataTables)
            {
                _dataTables = new List<DataTable>(dataTables);
            }

            #region ITablesHolder Members

            public string DataSetName
            {
                get { return null; }
            }

            public string Namespace
            {
                get { return null; }
            }

            public IList<DataTable> Tables
            {
                // The holder's own copy of the tables is returned, so RemoveSentTable removes a
                // sent table from it and leaves the caller's array as it was.
                get { return _dataTables; }
            }

            #endregion
        }
    }
}
