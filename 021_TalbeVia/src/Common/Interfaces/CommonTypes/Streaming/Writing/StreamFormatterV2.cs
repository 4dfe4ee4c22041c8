/*
 * Writes the same records as StreamFormatterV1 through WritingContextV1.Write, but first puts an
 * uncompressed prefix holding format number 2 and the chosen options, after which everything may
 * pass through GZip or Deflate compression. The constructor writes the prefix and builds the
 * writer chain. The record methods must then be called in nesting order, and Dispose closes the
 * chain once.
 */
using System.Collections.Generic;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    public class StreamFormatterV2 : IStreamFormatter
    {
        public const short FORMAT_NUMBER = 2;

        private System.IO.BinaryWriter _writer;
        public StreamFormatterV2(System.IO.Stream stream, StreamFormatOptions options)
        {
            // This writer is flushed but never disposed, because disposing it would close the
            // caller's stream before the body is written.
            var tempWriter = new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8);

            var atualOptions = Adjust(options);
            tempWriter.Write(FORMAT_NUMBER);
            tempWriter.Write((int)atualOptions);
            // Flushing puts the prefix on the raw stream before any compressor wraps it, so a
            // reader can learn the options without decompressing.
            tempWriter.Flush();
            System.IO.Stream streamToUse = stream;
            if ((atualOptions & StreamFormatOptions.GZip) != 0)
            {
                streamToUse = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, false);
            }
            else if ((atualOptions & StreamFormatOptions.Deflate) != 0)
            {
                streamToUse = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, false);
            }
            // The compressors are built with leaveOpen false, so disposing _writer closes the
            // buffer, then the compressor, then the caller's stream.
            var buffered = new System.IO.BufferedStream(streamToUse);

            _writer = new System.IO.BinaryWriter(buffered, System.Text.Encoding.UTF8);
        }
        /// <summary>
        /// Keeps at most one compression flag, GZip first, and drops every other bit: GZip|Deflate
        /// gives GZip, Deflate gives Deflate, and no compression flag gives None.
        /// </summary>
        private static StreamFormatOptions Adjust(StreamFormatOptions options)
        {
            var ret = StreamFormatOptions.None;
            if ((options & StreamFormatOptions.GZip) != 0)
            {
                ret |= StreamFormatOptions.GZip;
            }
            else if ((options & StreamFormatOptions.Deflate) != 0)
            {
                ret |= StreamFormatOptions.Deflate;
            }
            return ret;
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
            if (_writer != null)
            {
                // The null check makes a second Dispose do nothing instead of writing another end
                // marker to a closed writer.
                WritingContextV1.Write.ItemEnd(_writer);
                _writer.Dispose();
                _writer = null;
            }
        }
    }
}
