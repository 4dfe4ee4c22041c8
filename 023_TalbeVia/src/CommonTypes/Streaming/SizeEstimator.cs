using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalbeVia.CommonTypes.Streaming
{
    /// <summary>
    /// Estimates an approximate size (in bytes) of provided DataTable's/DataSet's.
    /// </summary>
    public class SizeEstimator
    {
        /// <summary>
        /// Running total shared by every Exceed call on this instance and never reset, so each call
        /// adds to what earlier calls counted.
        /// </summary>
        private int size;
        private int maxSize;
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="maxSize">Maximum size that will be checked in Exceed methods.</param>
        public SizeEstimator(int maxSize)
        {
            this.maxSize = maxSize;
        }
        /// <summary>
        /// Checks if the size of a <see cref="DataTable"/>, provided as a parameter, exceeds a specified maximum size.
        /// </summary>
        /// <param name="table">A DataTable.</param>
        /// <returns>True if a DataTable exceeds a specified maximum size.</returns>
        public bool Exceed(DataTable table)
        {
            // Once an earlier call has gone past the limit, every later call returns true without
            // looking at its input.
            if (size > maxSize) return true;
            CalculateFast(table);
            if (size > maxSize) return true;
            CalculateRest(table);
            return size > maxSize;
        }
        /// <summary>
        /// Checks if the size of a <see cref="DataSet"/>, provided as a parameter, exceeds a specified maximum size.
        /// </summary>
        /// <param name="ds">A DataSet.</param>
        /// <returns>True if a DataSet exceeds a specified maximum size.</returns>

        public bool Exceed(DataSet ds)
        {
            if (size > maxSize) return true;
            CalculateFast(ds);
            if (size > maxSize) return true;
            CalculateRest(ds);
            return size > maxSize;
        }
        /// <summary>
        /// Checks if the size of a sequence of <see cref="DataSet"/>'s, provided as a parameter, exceeds a specified maximum size.
        /// </summary>
        /// <param name="values">A sequence of DataSets.</param>
        /// <returns>True if a sequence of DataSets exceeds a specified maximum size.</returns>
        public bool Exceed(IEnumerable<DataSet> values)
        {
            if (size > maxSize) return true;

            if (values == null) return false;
            bool res = false;
            
            // Fixed-width columns are counted for every data set first, so an oversized sequence
            // is usually caught before any string or byte array is read.
            foreach (var value in values)
            {
                CalculateFast(value);
                if (size > maxSize)
                {
                    res = true;
                    break;
                }
            }
            if (res) return true;

            // The sequence is enumerated a second time, so it must yield the same data sets on
            // each pass.
            foreach (var value in values)
            {
                CalculateRest(value);
                if (size > maxSize)
                {
                    res = true;
                    break;
                }
            }

            return size > maxSize;
        }

        #region Calculation
        private void CalculateRest(DataTable table)
        {
            if (size > maxSize || table == null) return;

            IEnumerable<DataRow> rows = table.Rows.Cast<DataRow>();

            foreach (DataColumn col in table.Columns.Cast<DataColumn>())
            {
                Type t = col.DataType;
                // Only string and byte[] columns are walked row by row; all other types were
                // already counted by CalculateFast.
                if (t == typeof(string) || t == typeof(byte[]))
                {
                    foreach (DataRow row in rows)
                    {
                        object val = row[col];
                        // A null or DBNull cell counts 4 bytes.
                        if (Convert.IsDBNull(val) || val == null) size += 4;
                        else
                        {
                            if (t == typeof(string))
                            {
                                // Two bytes per UTF-16 char, e.g. a 10-char string adds 20.
                                size += ((string)val).Length * 2;
                            }
                            else if (t == typeof(byte[]))
                            {
                                size += ((byte[])val).Length;
                            }
                            // Stops as soon as the limit is passed, so the total is only a lower
                            // bound once it exceeds maxSize.
                            if (size > maxSize) return;
                        }
                    }
                }
            }
        }

        private void CalculateFast(DataTable table)
        {
            if (size > maxSize || table == null) return;
            // Flat 40 bytes per column, e.g. 5 columns add 200 before any row is counted.
            size += table.Columns.Count * 40;
            if (size > maxSize) return;
            int rowcount = table.Rows.Count;
            foreach(DataColumn col in table.Columns.Cast<DataColumn>())
            {
                Type t = col.DataType;
                if (!(t == typeof(string) || t == typeof(byte[])))
                {
                    if (t == typeof(Guid))
                    {
                        // A Guid column counts 16 bytes per row, e.g. 1,000 rows add 16,000.
                        size += rowcount * 16;
                        if (size > maxSize) return;
                        continue;
                    }
                    // Every other fixed-width type counts 8 bytes per row whatever its real width.
                    size += rowcount * 8;
                    if (size > maxSize) return;
                }
            }
        }

        private void CalculateRest(DataSet ds)
        {
            if (size > maxSize || ds == null) return;
            foreach (DataTable tbl in ds.Tables.Cast<DataTable>())
            {
                CalculateRest(tbl);
                if (size > maxSize) return;
            }
        }

        private void CalculateFast(DataSet ds)
        {
            if (size > maxSize || ds == null) return;
            foreach (DataTable tbl in ds.Tables.Cast<DataTable>())
            {
                CalculateFast(tbl);
                if (size > maxSize) return;
            }
        }
        #endregion
    }
}
