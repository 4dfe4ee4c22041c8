/*
 * Extension helpers for ADO.NET tables and rows do three jobs. They read column values into typed
 * results, returning null when the column is absent or holds DBNull. They write values converted
 * to the column's type, substituting DBNull or a per-type default for null input. They translate
 * constraint trees into DataTable row filter expressions. Filtering flows from SelectWhere through
 * BuildFilter into TranslateGroupConstraint, which recurses into nested groups and calls
 * TranslateAttributeConstraint for each leaf, joining the pieces with AppendOperator. Typed
 * readers all pass through AsObject and Has before handing the raw value to CommonTools
 * conversions.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils {
    /// <summary> Расширения для работы с таблицами и строками данных </summary>
    public static class DataSetTools {
        /// <summary>
        /// Shared logger, written to only by TranslateAttributeConstraint when it drops a condition
        /// it cannot translate.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Operator text for ConstraintOperations.NotEqual in the generated row filter.
        /// </summary>
        private const string NotEqual = "<>";

        /// <summary>
        /// A null table counts as empty, so callers need no separate null check.
        /// </summary>
        public static bool IsEmpty(this DataTable table) {
            return table == null || table.Rows.Count == 0;
        }

        /// <summary>
        /// True if any row is Added, Modified or Deleted; a null table reports no changes.
        /// </summary>
        public static bool HasChanges(this DataTable table) {
            if (table == null) return false;
            return table.Rows.Cast<DataRow>().Any(r => r.RowState != DataRowState.Unchanged);
        }

        /// <summary>
        /// True only when the row is attached to a table, the column exists and its value is not
        /// DBNull; an unknown column name gives false rather than the indexer's exception.
        /// </summary>
        public static bool Has(this DataRow row, string columnName) {
            if (row == null) return false;
            if (row.RowState == DataRowState.Detached) return false;
            if (row.Table == null) return false;
            return row.Table.Columns.Contains(columnName) && !row.IsNull(columnName);
        }

        /// <summary>
        /// Same checks as the DataRow overload, applied to the view's underlying row.
        /// </summary>
        public static bool Has(this DataRowView row, string columnName) {
            if (row == null) return false;
            DataRow dataRow = row.Row;
            if (dataRow == null || dataRow.Table == null) return false;
            if (dataRow.RowState == DataRowState.Detached) return false;
            return dataRow.Table.Columns.Contains(columnName) && !dataRow.IsNull(columnName);
        }

        /// <summary>
        /// Returns null both for a missing column and for DBNull, so callers cannot tell these
        /// cases apart.
        /// </summary>
        public static object AsObject(this DataRow row, string columnName) {
            if (!Has(row, columnName)) return null;
            return row[columnName];
        }

        public static object AsObject(this DataRowView row, string columnName) {
            if (!Has(row, columnName)) return null;
            return row[columnName];
        }

        public static string AsString(this DataRow row, string columnName) {
            return CommonTools.ConvertTo<string>(AsObject(row, columnName));
        }

        /// <summary>
        /// Plain cast: a missing or DBNull value comes back as null, while a non-byte[] value
        /// throws InvalidCastException.
        /// </summary>
        public static byte[] AsBytes(this DataRow row, string columnName) {
            return (byte[])AsObject(row, columnName);
        }

        public static int AsInt(this DataRow row, string columnName) {
            return CommonTools.ConvertTo<int>(AsObject(row, columnName));
        }

        public static DateTime AsDate(this DataRow row, string columnName) {
            return CommonTools.ConvertTo<DateTime>(AsObject(row, columnName));
        }

        public static Guid AsGuid(this DataRow row, string columnName) {
            return CommonTools.ConvertTo<Guid>(AsObject(row, columnName));
        }

        public static Guid AsGuidStrict(this DataRow row, string columnName) {
            return CommonTools.CastValue<Guid>(AsObject(row, columnName));
        }

        public static Guid AsGuid(this DataRowView row, string columnName) {
            return CommonTools.ConvertTo<Guid>(AsObject(row, columnName));
        }

        public static long AsLong(this DataRow row, string columnName) {
            return CommonTools.ConvertToLong(AsObject(row, columnName));
        }

        public static long AsLong(this DataRowView row, string columnName) {
            return CommonTools.ConvertToLong(AsObject(row, columnName));
        }

        public static long? AsNLong(this DataRow row, string columnName) {
            return CommonTools.ConvertToNLong(AsObject(row, columnName));
        }

        public static long? AsNLong(this DataRowView row, string columnName) {
            return CommonTools.ConvertToNLong(AsObject(row, columnName));
        }

        /// <summary>
        /// The column must exist in the table. Null or DBNull input becomes DBNull when the column
        /// allows it, otherwise the type default; for example, null written to a non-nullable Int64
        /// column stores 0L.
        /// </summary>
        public static void Set(this DataRow row, string columnName, object value) {
            DataColumn column = row.Table.Columns[columnName];
            if (CommonTools.IsNullValue(value, ValueCompareOptions.ConvertDbNull)) {
                if (column.AllowDBNull) {
                    row[columnName] = Convert.DBNull;
                    return;
                }
                row[columnName] = GetNotNullDefault(column.DataType);
                return;
            }
            row[columnName] = CommonTools.ConvertTo(value, column.DataType) ?? DBNull.Value;
        }

        /// <summary>
        /// Both candidate values are evaluated before the call; only the chosen one is converted
        /// and stored.
        /// </summary>
        public static void SetIf(this DataRow row, string columnName, bool condition, object valueTrue, object valueFalse) {
            Set(row, columnName, condition ? valueTrue : valueFalse);
        }

        /// <summary>
        /// Unlike the name overload, null input always writes DBNull here and never substitutes a
        /// type default.
        /// </summary>
        public static void Set(this DataRow row, int columnIndex, object value) {
            if (CommonTools.IsNullValue(value, ValueCompareOptions.ConvertDbNull)) {
                row[columnIndex] = DBNull.Value;
                return;
            }
            row[columnIndex] = CommonTools.ConvertTo(value, row.Table.Columns[columnIndex].DataType) ?? DBNull.Value;
        }

        /// <summary>
        /// Maps the attribute's declared data type to a CLR type; a null attribute yields null.
        /// </summary>
        public static Type GetColumnType(ISimpleDataMember attribute) {
            if (attribute == null) return null;
            return DataTypesConverter.ToType(attribute.Type);
        }

        /// <summary>
        /// Null data, DBNull data or a missing attribute all yield DBNull, so the result can be
        /// stored in a row directly.
        /// </summary>
        public static object ConvertToColumnType(object data, IAttribute attribute) {
            if (data == null || Convert.IsDBNull(data) || attribute == null) {
                return Convert.DBNull;
            }
            Type columnType = GetColumnType(attribute);
            return ConvertTo(data, columnType);
        }

        /// <summary>
        /// Same contract as the attribute overload, taking the target type from an existing column.
        /// </summary>
        public static object ConvertToColumnType(this object data, DataColumn srcColumn) {
            if (data == null || Convert.IsDBNull(data) || srcColumn == null) {
                return Convert.DBNull;
            }
            Type columnType = srcColumn.DataType;
            return ConvertTo(data, columnType);
        }

        /// <summary>
        /// Common column types get fixed defaults, and byte[] gets a fresh empty array on each
        /// call. Any other type goes through Activator.CreateInstance, which zero-fills value types
        /// and needs a public parameterless constructor for reference types.
        /// </summary>
        public static object GetNotNullDefault(this Type dataType) {
            if (dataType == typeof(long)) return 0L;
            if (dataType == typeof(Guid)) return Guid.Empty;
            if (dataType == typeof(int)) return 0;
            if (dataType == typeof(decimal)) return 0m;
            if (dataType == typeof(string)) return string.Empty;
            if (dataType == typeof(byte[])) return new byte[0];
            if (dataType == typeof(DateTime)) return default(DateTime);
            return Activator.CreateInstance(dataType);
        }

        /// <summary>
        /// Joins the translated children with the group's operator and wraps nested groups in
        /// parentheses. Children that translate to an empty string are skipped, as are children
        /// that are neither groups nor attribute constraints. Example: an And group of Id = 1 and
        /// an Or group of A = 2 and B = 3 yields "Id =1 AND (A =2 OR B =3)".
        /// </summary>
        internal static string TranslateGroupConstraint(IGroupConstraint groupConstraint, DataTable table) {
            StringBuilder rowFilter = new StringBuilder();
            for (int i = 0; i < groupConstraint.SubConstraints.Count; i++) {
                IConstraint subConstraint = groupConstraint.SubConstraints[i];
                IGroupConstraint subGroup = subConstraint as IGroupConstraint;
                if (subGroup != null) {
                    string groupFilter = TranslateGroupConstraint(subGroup, table);
                    if (!string.IsNullOrEmpty(groupFilter)) {
                        // Operator is written only between items, so a skipped child leaves no
                        // dangling AND/OR.
                        AppendOperator(groupConstraint, rowFilter);
                        rowFilter.AppendFormat("({0})", groupFilter);
                    }
                    continue;
                }
                IAttributeConstraint attributeConstraint = subConstraint as IAttributeConstraint;
                if (attributeConstraint != null) {
                    string attributeFilter = TranslateAttributeConstraint(attributeConstraint, table);
                    if (!string.IsNullOrEmpty(attributeFilter)) {
                        AppendOperator(groupConstraint, rowFilter);
                        rowFilter.Append(attributeFilter);
                    }
                }
            }
            return rowFilter.ToString();
        }

        /// <summary>
        /// Nothing is written before the first item, which is detected by an empty builder.
        /// </summary>
        private static void AppendOperator(IGroupConstraint groupConstraint, StringBuilder resultRowFilter) {
            if (resultRowFilter.Length == 0) return;
            switch (groupConstraint.GroupType) {
                case ConstraintGroups.And:
                    resultRowFilter.AppendFormat(" {0} ", "AND");
                    break;
                case ConstraintGroups.Or:
                    resultRowFilter.AppendFormat(" {0} ", "OR");
                    break;
            }
        }

        /// <summary>
        /// With a table, the constraint's column must exist, otherwise a warning is logged and the
        /// condition is dropped as an empty string. Without a table, the value's runtime type
        /// decides the formatting.
        /// </summary>
        internal static string TranslateAttributeConstraint(IAttributeConstraint attrConstr, DataTable table) {
            DataColumn column = null;
            if (table != null) {
                column = table.Columns[attrConstr.Attribute.Name];
                if (column == null) {
                    log.WarnFormat("TranslateAttributeConstraint. Колонка с именем [{0}] отсутствует в таблице", attrConstr.Attribute.Name);
                    return string.Empty;
                }
            }
            StringBuilder filter = new StringBuilder();
            filter.Append(attrConstr.Attribute.Name);
            filter.Append(" ");
            ConstraintOperations operation = attrConstr.Operation;
            object value = attrConstr.Value;
            // A null comparison against a non-nullable column compares with the type default
            // instead; for example, Equal null on an Int32 column becomes "Id =0". For nullable or
            // unknown columns, Equal turns into IS NULL and NotEqual into IS NOT NULL, and any
            // other operator drops the condition.
            if (value == null || Convert.IsDBNull(value)) {
                if (column != null && !column.AllowDBNull) {
                    value = GetNotNullDefault(column.DataType);
                }
                else if (operation == ConstraintOperations.Equal) {
                    operation = ConstraintOperations.IsNull;
                }
                else if (operation == ConstraintOperations.NotEqual) {
                    operation = ConstraintOperations.IsNotNull;
                }
                else {
                    log.WarnFormat("TranslateAttributeConstraint. Некорректный оператор сравнения {1} колонки [{0}] c null", attrConstr.Attribute.Name, operation);
                    return string.Empty;
                }
            }
            // IS NULL and IS NOT NULL return early because no value follows them; an unrecognised
            // operation drops the condition.
            switch (operation) {
                case ConstraintOperations.Equal:
                    filter.Append("=");
                    break;
                case ConstraintOperations.Great:
                    filter.Append(">");
                    break;
                case ConstraintOperations.Less:
                    filter.Append("<");
                    break;
                case ConstraintOperations.NotEqual:
                    filter.Append(NotEqual);
                    break;
                case ConstraintOperations.NotGreat:
                    filter.Append("<=");
                    break;
                case ConstraintOperations.NotLess:
                    filter.Append(">=");
                    break;
                case ConstraintOperations.IsNull:
                    filter.Append("IS NULL");
                    return filter.ToString();
                case ConstraintOperations.IsNotNull:
                    filter.Append("IS NOT NULL");
                    return filter.ToString();
                default:
                    return string.Empty;
            }
            // When the column is known, the value is converted to the column's type first, so
            // formatting follows the column rather than the caller's value.
            Type valueType;
            if (column != null) {
                valueType = column.DataType;
                value = CommonTools.ConvertTo(value, valueType);
            }
            else {
                valueType = value.GetType();
            }
            // Integers are written bare, as in "Qty =5".
            if (valueType == typeof(long) || valueType == typeof(int)) {
                filter.Append(value);
                return filter.ToString();
            }
            // Strings are quoted with embedded quotes doubled, so O'Neil becomes 'O''Neil'.
            if (valueType == typeof(string)) {
                filter.Append('\'');
                filter.Append((value ?? "").ToString().Replace("'", "''"));
                filter.Append('\'');
                return filter.ToString();
            }
            // Every other type goes through the filter language's Convert, using the value's text
            // and the type's full name, for example Convert('...', 'System.Guid').
            filter.AppendFormat("Convert('{0}', '{1}')", value, valueType);
            return filter.ToString();
        }

        /// <summary>
        /// A null constraint or an unrecognised constraint type gives an empty filter.
        /// </summary>
        public static string BuildFilter(this IConstraint constraint, DataTable table) {
            StringBuilder rowFilter = new StringBuilder();
            if (constraint == null) return string.Empty;
            IGroupConstraint groupConstraint = constraint as IGroupConstraint;
            if (groupConstraint != null) {
                rowFilter.Append(TranslateGroupConstraint(groupConstraint, table));
            }
            else {
                IAttributeConstraint attributeConstraint = constraint as IAttributeConstraint;
                if (attributeConstraint != null) {
                    rowFilter.Append(TranslateAttributeConstraint(attributeConstraint, table));
                }
            }
            return rowFilter.ToString();
        }

        public static DataRow[] SelectWhere(this DataTable table, IConstraint constraint) {
            string filter = BuildFilter(constraint, table);
            // An empty filter would make Select return every row, so a constraint whose
            // conditions were all dropped during translation selects none.
            if (constraint != null && filter.Length == 0) return new DataRow[0];
            return table.Select(filter);
        }

        /// <summary>
        /// Converts the lookup value to the type of the first primary-key column so Find compares
        /// like with like. An empty collection returns null before PrimaryKey is read; otherwise
        /// the table must have a primary key, and only its first column is used.
        /// </summary>
        public static DataRow FindEx(this DataRowCollection rows, object value) {
            if (rows.Count == 0) return null;
            DataTable table = rows[0].Table;
            object key = ConvertToColumnType(value, table.PrimaryKey[0]);
            return rows.Find(key);
        }

        /// <summary>
        /// Same key conversion as FindEx; an empty collection returns false without touching the
        /// key.
        /// </summary>
        public static bool ContainsEx(this DataRowCollection rows, object value) {
            if (rows.Count == 0) return false;
            DataTable table = rows[0].Table;
            object key = ConvertToColumnType(value, table.PrimaryKey[0]);
            return rows.Contains(key);
        }

        /// <summary>
        /// Maps a null conversion result to DBNull so the value can be assigned straight to a row
        /// cell.
        /// </summary>
        public static object ConvertTo(object data, Type columnType) {
            object result = CommonTools.ConvertTo(data, columnType);
            return result ?? Convert.DBNull;
        }
    }
}
