using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Extenders
{
    /// <summary>
    /// Extension methods for the <see cref="DataSet"/>/<see cref="DataTable"/> types.
    /// </summary>
    public static class DataSetExtension
    {
        /// <summary>
        /// Returns -1 for a null DataSet, which distinguishes it from a set with zero rows.
        /// </summary>
        public static long RowCount(this DataSet ds)
        {
            if (ds== null)
            {
                return -1;
            }
            return ds.Tables.Cast<DataTable>().Sum(t => t.Rows.Count);
        }

        /// <summary>
        /// Get first row. Returns null if a table or a first row does not exist. 
        /// </summary>
        /// <param name="table"> Data table from which to get a first row.</param>
        /// <returns></returns>
        public static DataRow FirstRow(this DataTable table)
        {
            // Relies on DataSetTools.IsEmpty to cover both a null table and a table with no rows.
            return DataSetTools.IsEmpty(table) ? null : table.Rows[0];
        }

        /// <summary>
        /// Find row in the <see cref="table"/> by identifier <see cref="value"/>. Returns null if the <see cref="table"/> does not exist or row did not found.
        /// </summary>
        /// <param name="table">The <see cref="table"/> containing the required row.</param>
        /// <param name="field">An identifier field name.</param>
        /// <param name="value">An identifier value.</param>
        /// <returns><see cref="DataRow"/></returns>
        public static DataRow Find(this DataTable table, string field, long value)
        {
            //Предполагается наличее только одной строки, удовлетворяющей условию
            return DataSetTools.IsEmpty(table) ? null : table.AsEnumerable().SingleOrDefault(r => r.AsLong(field) == value);
        }
         
        /// <summary>
        /// Find first row in the <see cref="table"/> by identifier <see cref="value"/>. Returns null if the <see cref="table"/> does not exist or row did not found.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DataRow FindFirst(this DataTable table, string field, long value)
        {
            //Проверяем есть ли =field=s элемент(-ы) equals =value=, в этом случае берем первый, иначе NULL
            return DataSetTools.IsEmpty(table) ? null : table.AsEnumerable().FirstOrDefault(r => r.AsLong(field) == value);
        }

        /// <summary>
        /// No null check here, so a null table throws. Each value is converted with
        /// ConvertTo&lt;T&gt;.
        /// </summary>
        public static IEnumerable<T> Select<T>(this DataTable table, string field)
        {
            return table.AsEnumerable().Select(r => r.AsObject(field).ConvertTo<T>());
        }

        /// <summary>
        /// A null table yields an empty list rather than null, so callers can iterate without
        /// checking.
        /// </summary>
        public static IList<DataRow> FindAll(this DataTable table, string field, long value)
        {
            if (table == null)
            {
                return new List<DataRow>(0);
            }
            return table.AsEnumerable().Where(row => row.AsLong(field) == value).ToList();
        }

        /// <summary>
        /// Compares with the == operator, which is ordinal and case-sensitive.
        /// </summary>
        public static IList<DataRow> FindAll(this DataTable table, string field, string value)
        {
            if (table == null)
            {
                return new List<DataRow>(0);
            }
            return table.AsEnumerable().Where(row => row.AsString(field) == value).ToList();
        }
    }
}
