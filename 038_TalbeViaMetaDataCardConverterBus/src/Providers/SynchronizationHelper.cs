/*
 * Makes one DataTable mirror another, matching rows by primary key and columns by name. The table
 * overload looks up each source row in the destination, updates a match through the row overload
 * or appends a new row, and then deletes destination rows whose keys the source lacks. A column
 * present in only one of the tables is ignored.
 */
using System.Data;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers
{
    public static class SynchronizationHelper
    {
        public static void Synchronize(DataTable dst, DataTable src)
        {
            // Load mode suspends notifications, index upkeep and constraint checks until
            // EndLoadData at the end of the method.
            dst.BeginLoadData();
            DataColumn[] primaryKeyColumns = src.PrimaryKey;
            // This buffer is reused for each row's key values, one slot per source key column;
            // Rows.Find needs dst to have a primary key.
            object[] keys = new object[primaryKeyColumns.Length];

            foreach (DataRow srcRow in src.Rows)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    keys[i] = srcRow[primaryKeyColumns[i]];
                }

                DataRow dstRow = dst.Rows.Find(keys);
                if (dstRow != null)
                {
                    Synchronize(dstRow, srcRow);
                }
                else
                {
                    DataRow newRow = dst.NewRow();
                    foreach (DataColumn c in dst.Columns)
                    {
                        // Destination columns with no same-named source column keep the defaults
                        // from NewRow.
                        if (src.Columns.Contains(c.ColumnName))
                            newRow[c] = srcRow[c.ColumnName];
                    }
                    dst.Rows.Add(newRow);
                }
            }
            // Every source row now has a match in dst, so the surplus is the count of rows to
            // remove, e.g. 7 destination rows against 5 source rows gives 2.
            int extraRows = dst.Rows.Count - src.Rows.Count;
            if (extraRows > 0)
            {
                DataColumn[] keyColumns = dst.PrimaryKey;
                DataRow[] rows = new DataRow[extraRows];
                int j = 0;
                foreach (DataRow dstRow in dst.Rows)
                {
                    for (int i = 0; i < keys.Length; i++)
                    {
                        keys[i] = dstRow[keyColumns[i]];
                    }
                    if (! src.Rows.Contains(keys))
                    {
                        rows[j] = dstRow;
                        ++j;
                    }
                }

                // Rows are deleted only after the scan, so dst.Rows is not changed while it is
                // being enumerated.
                foreach (DataRow row in rows)
                {
                    row.Delete();
                }
            }
            dst.EndLoadData();
        }

        public static void Synchronize(DataRow dst, DataRow src)
        {
            foreach (DataColumn c in dst.Table.Columns)
            {
                if (src.Table.Columns.Contains(c.ColumnName))
                {
                    object dstvalue = dst[c];
                    object srcvalue = src[c.ColumnName]; 
                    // A cell is assigned only when its value differs, so matching cells are left
                    // alone.
                    if (dstvalue != null) 
                    {
                        if (!dstvalue.Equals(srcvalue))
                            dst[c] = srcvalue;
                    }
                    else if (srcvalue != null)
                    {
                        dst[c] = srcvalue;
                    }
                }
            }
        }

    }
}
