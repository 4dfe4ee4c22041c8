/*
 * Collects datasets, named datasets or loose tables and writes them to a stream through a
 * StreamFormatterV2. Each constructor fills the objects list: a dictionary adds each name followed
 * by its DataSet, while a single DataSet or a table array is wrapped once in a holder.
 * WriteToStream walks that list in order, writing a name record for each string and a dataset
 * block for each holder or raw DataSet.
 */
using System.Collections.Generic;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    public sealed class WritingContextAny : WritingContextBase
    {
        /// <summary>
        /// Holds strings, DataSets and ITablesHolder objects side by side; null or empty input
        /// leaves it empty.
        /// </summary>
        private System.Collections.ArrayList objects = new System.Collections.ArrayList();
        /// <summary>
        /// Set by each WriteTableHeader call and used only for the rows of that table.
        /// </summary>
        private IList<short> columnTypes;
        private readonly StreamFormatOptions options;

        public WritingContextAny(IDictionary<string, System.Data.DataSet> dataSets, StreamFormatOptions options)
        {
            this.options = options;
            if (dataSets == null || dataSets.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<string, System.Data.DataSet> item in dataSets)
            {
                this.objects.Add(item.Key);
                this.objects.Add(item.Value);
            }
        }
        public WritingContextAny(System.Data.DataSet dataSet, StreamFormatOptions options)
        {
            this.options = options;
            if (dataSet == null)
            {
                return;
            }
            this.objects.Add(new WritingContextV1.DataSetHolder(dataSet));
        }
        public WritingContextAny(System.Data.DataTable[] dataTables, StreamFormatOptions options)
        {
            this.options = options;
            if (dataTables == null || dataTables.Length == 0)
            {
                return;
            }
            this.objects.Add(new WritingContextV1.TablesHolder(dataTables));
        }

        public override void WriteToStream(System.IO.Stream stream, int targetSize)
        {
            // Even with nothing to write, the formatter writes its prefix and Dispose adds an end
            // marker, so an empty context still yields the prefix and one end marker.
            using (IStreamFormatter writer = new StreamFormatterV2(stream, this.options))
            {

                for (int i = 0; i < objects.Count; i++)
                {
                    var ds = objects[i] as ITablesHolder;
                    if (ds != null)
                    {
                        WriteDataSet(writer, ds);
                    }
                    else
                    {
                        var name = objects[i] as string;
                        if (name != null)
                        {
                            WriteName(writer, name);
                        }
                        else
                        {
                            // Entries of any other type, including null dictionary values, match
                            // no branch and are skipped.
                            var set = objects[i] as System.Data.DataSet;
                            if (set != null)
                            {
                                WriteDataSet(writer, new WritingContextV1.DataSetHolder(set));
                            }
                        }
                    }
                }

            }
        }

        private void WriteName(IStreamFormatter writer, string name)
        {
            writer.WriteName(name);
        }

        /// <summary>
        /// Writes one dataset block. A dataset whose tables hold 3 and 0 rows gives a header, a
        /// table header, 3 rows, a table end, a table header, a table end, and a dataset end.
        /// </summary>
        private void WriteDataSet(IStreamFormatter writer, ITablesHolder ds)
        {
            writer.WriteDatasetHeader(ds);

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                var table = ds.Tables[i];
                writer.WriteTableHeader(table, out columnTypes);
                for (int j = 0; j < table.Rows.Count; j++)
                {
                    writer.WriteDataRow(columnTypes, table.Rows[j].ItemArray);
                }
                writer.WriteTableEnd();
            }

            writer.WriteDataSetEnd();
        }
    }
}
