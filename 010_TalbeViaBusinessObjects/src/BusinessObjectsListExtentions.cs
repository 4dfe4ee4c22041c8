/*
 * Turns sequences of business objects into DataTables shaped like a named vocabulary list's
 * content, and adds a small cache helper. ToTable takes its columns and types from that list, then
 * fills one row per object from its attributes. ToDepartmentsTable calls it twice and tags the
 * rows with an IsAllowed flag before merging them.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects
{
    public static class BusinessObjectsListExtentions
    {
        /// <summary>
        /// Passes all the ids to the cache's ClearEntries in one call.
        /// </summary>
        public static void ClearIds(this IInstructionCache cache, params long[] ids)
        {
            cache.ClearEntries(ids);
        }

        /// <summary>
        /// Rows from list get IsAllowed 1 and rows from notAllowedList get 0, then the second table
        /// is merged into the first one, which is returned.
        /// </summary>
        public static DataTable ToDepartmentsTable(this IEnumerable<IBusinessObject> list,
            IEnumerable<IBusinessObject> notAllowedList, string tableName, params string[] columnNames)
        {
            DataTable allowed = ToTable(list, tableName, columnNames);
            // The flag column is added to both tables so their schemas match before Merge.
            allowed.Columns.Add("IsAllowed", typeof (int));
            foreach (DataRow allowedDataRow in allowed.Rows)
            {
                allowedDataRow["IsAllowed"] = 1;
            }

            DataTable notAllowed = ToTable(notAllowedList, tableName, columnNames);
            notAllowed.Columns.Add("IsAllowed", typeof (int));
            foreach (DataRow notAllowedDataRow in notAllowed.Rows)
            {
                notAllowedDataRow["IsAllowed"] = 0;
            }

            allowed.Merge(notAllowed);
            return allowed;
        }

        public static DataTable ToTable(this IEnumerable<IBusinessObject> list, string tableName,
            params string[] columnNames)
        {
            IRuntimeObjectList runtimeObjectList = VocabulariesLists.Instance[tableName];
            // Only the schema of the content is used below, so all attributes are loaded to make
            // every attribute column available.
            runtimeObjectList.EnsureMode(ServerTypes.GroupAttributes.AllAttributes);
            DataTable innerTable = runtimeObjectList._GetContent();
            DataTable result = null;
            // When column names are given, only those columns are kept, typed as in the vocabulary
            // table. A null or empty list clones the whole schema.
            if (columnNames != null && columnNames.Any())
            {
                result = new DataTable(tableName);
                foreach (string columnName in columnNames)
                {
                    var columnType = innerTable.Columns[columnName].DataType;
                    result.Columns.Add(new DataColumn(columnName, columnType));
                }
            }
            else
            {
                result = innerTable.Clone();
            }
            foreach (IBusinessObject businessObject in list)
            {
                DataRow row = result.NewRow();
                foreach (DataColumn dataColumn in result.Columns)
                {
                    object value = businessObject.Attributes[dataColumn.ColumnName];
                    // A null attribute is skipped, so the cell keeps its default value.
                    if (value != null)
                        row[dataColumn] = value;
                }
                result.Rows.Add(row);
            }
            return result;
        }
    }
}
