/*
 * Writes a table stream through a UTF-8 BinaryWriter, handing each record to
 * WritingContextV1.Write. Construction writes the stream header at once. Callers then write names,
 * dataset and table headers, rows and end markers in nesting order, and Dispose writes a final end
 * marker and closes the writer.
 */
using System.Collections.Generic;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    [System.Obsolete("Use StreamFormatterV2")]
    public class StreamFormatterV1 : IStreamFormatter
    {
        private System.IO.BinaryWriter _writer;
        public StreamFormatterV1(System.IO.Stream stream)
        {
            _writer = new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8);
            WriteStreamHeader();
        }
        private void WriteStreamHeader()
        {
            WritingContextV1.Write.StreamHeader(_writer);
        }
        public void WriteName(string name)
        {
            WritingContextV1.Write.Name(_writer, name);
        }
        public void WriteDatasetHeader(ITablesHolder ds)
        {
            WritingContextV1.Write.DatasetHeader(_writer, ds);
        }
        public void WriteDataSetEnd()
        {
            // Dataset end and table end write the same ItemEnd marker, so only the order of calls
            // tells a reader which level is closing.
            WritingContextV1.Write.ItemEnd(_writer);
        }
        public void WriteTableHeader(System.Data.DataTable table, out IList<short> columnTypes)
        {
            WritingContextV1.Write.TableHeader(_writer, table, out columnTypes);
        }
        public void WriteDataRow(IList<short> columnTypes, object[] values)
        {
            WritingContextV1.Write.DataRow(_writer, columnTypes, values);
        }
        public void WriteTableEnd()
        {
            WritingContextV1.Write.ItemEnd(_writer);
        }
        public void Dispose()
        {
            // The closing end marker has to come before Dispose, because disposing the
            // BinaryWriter also closes the underlying stream.
            WritingContextV1.Write.ItemEnd(_writer);
            _writer.Dispose();
        }
    }
}
