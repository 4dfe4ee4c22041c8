/*
 * Supplies the Oracle-specific SQL and PL/SQL fragments that a shared query builder requests
 * through the vendor-helper interface. These cover parameter names with and without the colon
 * prefix, DECLARE blocks for query variables, SELECT ... INTO for nested queries, and implicit
 * joins written into FROM and WHERE with the (+) outer-join marker. They also cover row-limiting
 * wrappers, method calls wrapped in begin/end, and collection-based virtual tables. Most members
 * only build strings. OptimizeInValueConstraint and GenerateBatchSelect also add a parameter to
 * the command, so the text they return only works together with that command. The only shared
 * state is the static logger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Data.Oracle;
using log4net;
using TalbeVia.Repository;
using TalbeVia.CommonConstants;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.DataProvider.Base;
using TalbeVia.DataProvider.Interface;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;

namespace TalbeVia.DataProvider.Oracle
{
    /// <summary>
    /// Хелпер для Oracle
    /// </summary>
    public sealed class OraHelper : ISqlVendorHelper
    {
        private const int IN_VALUES_ROWS = 50;
        private const int IN_VALUES_ITEMS = 800;

        private const string IN_VALUES_SINGLE_FUNC = "LD30_Str2List";
        private const string IN_VALUES_MULTI_FUNC  = "LD30_AStr2List";

        /// <summary>
        /// Keys in queryVariables carry the colon, so each command parameter name is prefixed
        /// before lookup. Matching entries are removed from the caller's list itself, so a variable
        /// already bound on the command is not declared again; for example, a command parameter
        /// "A0" removes ":A0". The remaining entries are written without the prefix, e.g. ":A1" of
        /// type String gives "A1 VARCHAR2(2000) ; ". Nothing is appended when the list ends up
        /// empty.
        /// </summary>
        public void WriteDeclareStatement(StringBuilder sqlQuery, SortedList<string, DataTypes> queryVariables, IDataParameterCollection commandParams)
        {
            // убираем из queryVariables все параметры, объявленные в commandParams
            // дополнительно в трейс выводим
            foreach (var parameter in commandParams.Cast<IDbDataParameter>())
            {
                string paramName = ":" + parameter.ParameterName;
                if (queryVariables.ContainsKey(paramName))
                {
                    queryVariables.Remove(paramName);
                    log.Warn("Параметр " + paramName + " удалён из queryVariables");
                }
            }

            if (queryVariables.Count > 0)
            {
                sqlQuery.Append(" DECLARE ");
                foreach (var attribute in queryVariables)
                {
                    string paramName = attribute.Key;
                    paramName = StripPrefix(paramName);
                    string paramType = AttributeTypeToSqlType(attribute.Value);
                    sqlQuery.Append(paramName + " " + paramType + " ; ");
                }
            }
        }

        public IValueWrapper Wrapper
        {
            get { return OraValueWrapper.Instance; }
        }

        public string DefaultFunctionColumnName
        {
            get
            {
                return "Column_Value";
            }
        }

        public IAttributeEntry<IServerAttribute> FilterIDForParentQuery(IWriteQuery query)
        {
            return null;
        }

        public bool IsIDAttributeToFilter(IServerAttribute attribute, IServerEntity entity)
        {
            return false;
        }

        /// <summary>
        /// Only a value containing "%:=" needs a variable. The name comes from the current variable
        /// count, so with three variables and suffix "x" it is "A3x". Null means no variable is
        /// needed.
        /// </summary>
        public string GenerateFunctionCallVariableName(string value, SortedList<string, DataTypes> queryVariables, string suffix)
        {
            if (value.IndexOf("%:=") >= 0)
            {
                return "A" + queryVariables.Count + suffix;
            }
            return null;
        }

        /// <summary>
        /// Every "%" is removed, so variable "A3" with value "%:= f(x)" becomes "A3 := f(x)".
        /// </summary>
        public string GenerateFunctionCallOperation(string variableName, string value)
        {
            value = value.Replace("%", string.Empty);
            return variableName + " " + value;
        }

        public bool IsVariable(string calculatedValue)
        {
            return calculatedValue.StartsWith(":");
        }

        public string GenerateParameterAssignmentOperation(string parameterName, string parameterValue)
        {
            return " " + parameterName + " := " + parameterValue;
        }

        public string GenerateNestedQueryStorageName(IAttribute attribute, SortedList<string, DataTypes> queryVariables, IQuery query, string suffix)
        {
            // The number is the current count of query variables, so with two declared and suffix
            // "s" the name is ":A2s".
            string parameterName = ":" + "A" + queryVariables.Count + suffix;
            
            // The query must be an IWriteQuery or an IDeleteQuery; any other IQuery fails the cast
            // with an InvalidCastException.
            IQuery parentQuery = query is IWriteQuery ? ((IWriteQuery)query).ParentQuery : ((IDeleteQuery)query).ParentQuery;

            if ((attribute.Column == "ID") && (parentQuery == null && !IsVariable(parameterName)))
            {
                parameterName = ":" + parameterName;
            }

            return parameterName;
        }
        public string FixNestedQuery(string nestedQuery, string parameterName)
        {
            // Only the outer query gets the INTO: before the first case-sensitive "FROM" after its
            // SELECT that is not inside the parentheses of an inner query.
            int selectIndex = nestedQuery.IndexOf("SELECT", StringComparison.OrdinalIgnoreCase);
            // Depth counts parentheses after the SELECT, so a FROM inside a subquery is skipped.
            // Example: "SELECT (SELECT x FROM t) FROM u" with ":A0" becomes "SELECT (SELECT x FROM
            // t)  INTO :A0 FROM  u".
            int depth = 0;
            for (int i = selectIndex + 1; selectIndex >= 0 && i < nestedQuery.Length; i++)
            {
                if (nestedQuery[i] == '(')
                    depth++;
                else if (nestedQuery[i] == ')')
                    depth--;
                else if (depth == 0 && string.CompareOrdinal(nestedQuery, i, "FROM", 0, 4) == 0)
                    return nestedQuery.Substring(0, i) + " INTO " + parameterName + " FROM " + nestedQuery.Substring(i + 4);
            }
            // With no SELECT, or no FROM at depth zero, the text is returned unchanged.
            return nestedQuery;
        }

        public bool SkipSeqConstraints()
        {
            return false;
        }

        public IWriteQuery ChooseUpdateQuery(IWriteQuery member, IWriteQuery current)
        {
            return current;
        }

        public string GetParameterInsertion(string plainName)
        {
            return AppendPrefix(plainName);
        }

        public string GetMethodParameterName(string plainName)
        {
            return StripPrefix(plainName);
        }

        public string GetCollectionParameterName(string plainName)
        {
            return StripPrefix(plainName);
        }

        /// <summary>
        /// Uses the implicit join style. Each joined table is appended to FROM after a comma, and
        /// its join condition is appended to WHERE, separated from earlier conditions by AND.
        /// </summary>
        public void HandleJoins(IJoinStructure builder, bool isConstraintByFilter)
        {
            StringBuilder whereClause = builder.WhereClause;

            IJoin join;
            foreach (string key in builder.JoinList)
            {
                join = builder.Joins[key];
                builder.FromClause.Append(", " + builder.GetTableEntry(join, key));
                if (whereClause.Length > 0)
                {
                    whereClause.Append(" AND ");
                }

                if (join is IAddedJoin)
                {
                    // An added join equates FromColumn, under the alias stored for this key, with
                    // ToColumn under the key. A trailing (+) on that right-hand side keeps the
                    // rows when the joined table has no match.
                    whereClause.Append(builder.GetColumnEntry(((join as IAddedJoin).FromColumn), builder.FromAliases[key]) + StringUtils.AddSpace("=") + builder.GetColumnEntry((join as IAddedJoin).ToColumn, key));

                    // для комбо-символа используется Oracle-оператор (+)
                    if (builder.NeedsOuterJoin(join as IAddedJoin, key))
                    {
                        whereClause.Append("(+)");
                    }

                    continue;
                }
                else
                {
                    // The "dum" key adds only a true condition, which keeps the AND chain
                    // well-formed.
                    if (key.Equals("dum"))
                    {
                        whereClause.Append(" 1=1 ");
                        continue;
                    }

                    // Links the root entity's single database key to the same key of the join's
                    // owner. The (+) is added for a root join on an optional parent unless strict
                    // inheritance is forced, so root rows survive when that parent row is missing.
                    whereClause.Append(builder.GetColumnEntry(builder.RootOrigin.Owner.SingleDatabaseKey, builder.RootOrigin.Alias) + StringUtils.AddSpace("=") + builder.GetColumnEntry(join.Owner.SingleDatabaseKey, key));

                    // собственно, тот самый хак
                    if (join is RootJoin && !builder.Query.Hints.ForceStrictInheritance && builder.Query.Entity.AllOptionalParents.Contains(join.Owner))
                    {
                        whereClause.Append("(+)");
                    }
                }
            }
        }

        /// <summary>
        /// Only Int lists with at least minCount and at most 40000 values are handled. In every
        /// other case the method returns false and leaves sqlValuesText null.
        /// </summary>
        public bool OptimizeInValueConstraint(IDbCommand command, DataTypes type, ICollection values, int minCount, out string sqlValuesText)
        {
            sqlValuesText = null;

            if (type != DataTypes.Int || values.Count < minCount)
            {
                return false;
            }
            if (values.Count > 40000)
            {
                log.WarnFormat("Запрошено ОЧЕНЬ большое число параметров в перечислении {0}", values.Count);
                return false;
            }

            var numbers = new List<int>();
            foreach (var val in values)
            {
                // Values that do not convert to int are left out of the array.
                var number = CommonUtils.ConvertTo(val, typeof(int));
                if (number is int)
                {
                    numbers.Add((int)number);
                }
            }

            const int numerationPortion = 330;

            var result = new StringBuilder(numerationPortion);

            // All numbers go into a single array parameter named "L" plus the current parameter
            // count. For example, with two existing parameters the text is "select * from
            // TABLE(:L2)", one bind instead of one per value.
            var parameter = (OracleParameter)command.CreateParameter();

            parameter.OracleDbType = OracleDbType.Array;
            parameter.ObjectTypeName = "MDSYS.SDO_ELEM_INFO_ARRAY";
            parameter.ParameterName = "L" + command.Parameters.Count;
            parameter.Value = numbers;

            result.AppendFormat("select * from TABLE({0})", GetParameterInsertion(parameter.ParameterName));
            command.Parameters.Add(parameter);

            sqlValuesText = result.ToString();
            return true;
        }
        
        public void GenerateSelectModifiers(StringBuilder selectModifier, IReadQuery readQuery)
        {

        }

        public string AdjustVendorSpecificSymbols(string str)
        {
            return str;
        }

        /// <summary>
        /// Parameters are emitted in their Order. The result parameter is not placed in the
        /// argument list; it is inserted at the front as an assignment. Example: procedure "pkg.f"
        /// with ordered values "res" (result), "x", "y" gives the result name with its colon
        /// prefix, then " := pkg.f ( x, y ) ".
        /// </summary>
        public string CompleteMethodCall(IDatabaseMethod method, IDictionary<string, ParameterValue> parameters, bool addBrackets, bool includeParameterNames)
        {
            var methodCall = new StringBuilder();

            methodCall.Append(method.ProcedureName);

            // сюда складываются ParametersValues, формирующие тело метода
            methodCall.Append(" ( ");

            var first = true;

            foreach (var parameterValue in parameters.OrderBy(x => x.Value.Order))
            {
                var dbParameter = method.GetDatabaseParameter(parameterValue.Key);
                // for Oracle the result is pushed to the beginning of the call "a := package.function(...)"
                if (dbParameter != null && dbParameter.IsResult)
                {
                    methodCall.Insert(0, GetParameterInsertion(parameterValue.Value.Text) + " := ");
                }
                else
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        methodCall.Append(", ");
                    }

                    methodCall.Append(parameterValue.Value.Text);
                }
            }
            methodCall.Append(" ) ");

            return methodCall.ToString();
        }

        public string WrapMethodCall(string methodCall, string traceComments)
        {
            if (traceComments != null)
            {
                return string.Format("/*{1}*/begin {0}; end;", methodCall.Trim(), traceComments);
            }
            return string.Format("begin {0}; end;", methodCall.Trim());
        }

        public string WrapColumnNames(string columnName)
        {
            // A name that does not start with a double quote is quoted, which makes Oracle treat
            // it case-sensitively.
            if (!columnName.StartsWith("\""))
            {
                return string.Format("\"{0}\"", columnName);
            }
            return columnName;
        }

        public string FixDeclaredVariables(string operation, string variable)
        {
            // Declared PL/SQL variables are referenced without the colon, so each prefixed
            // occurrence is replaced by the bare name.
            return operation.Replace(GetParameterInsertion(variable), StripPrefix(variable));
        }

        public string WrapSelectForRowCount(string queryText, int rowCount, int startRow)
        {
            string sql = queryText;

            // [20.09.2012] Добавлена поддержка StartRow
            if (rowCount > 0 || startRow > 1)
            {
                // The ROWNUM bound is startRow plus rowCount, e.g. startRow 11 and rowCount 10
                // give "ROWNUM <= 21". Rows before startRow are not removed here. If rowCount is 0
                // and startRow is above 1, the filter is just "1=1".
                sql = "SELECT * FROM (" + sql + ") WHERE " + (rowCount > 0 ? String.Format("ROWNUM <= {0}", (startRow > 0 ? startRow : 0) + rowCount) : "1=1");
            }

            return sql;
        }

        public string WrapInFunctionCall(string queryText)
        {
            return "TABLE(" + queryText + ")";
        }

        public string GenerateInVirtualTableSelect(string tableName)
        {
            return string.Format("SELECT COLUMN_VALUE FROM TABLE({0})", tableName);
        }

        public string GenerateVirtualTableDeclaration(string tableName)
        {
            // Declares the collection variable that GenerateVirtualTableInsert fills with BULK
            // COLLECT and GenerateInVirtualTableSelect reads back through TABLE(...).
            return string.Format("DECLARE {0} LDIND := LDIND();", tableName);
        }

        public string GenerateVirtualTableInsert(string tableName, string subQuery)
        {
            return string.Format("SELECT * BULK COLLECT INTO {0} FROM ({1});", tableName, subQuery);
        }

        public string GenerateBatchSelect(IDbCommand command, string paramName)
        {
            // Adds an output cursor parameter to the command. The returned "OPEN :name FOR " must
            // be followed by a SELECT so that its rows come back through that cursor.
            var param = ((OracleCommand)command).CreateParameter();

            param.OracleDbType = OracleDbType.Cursor;
            param.ParameterName = paramName;
            param.Direction = ParameterDirection.Output;

            ((OracleCommand)command).Parameters.Add(param);

            return string.Format("OPEN :{0} FOR ", paramName);
        }

        public void WriteComments(StringBuilder sqlQuery, string traceComments)
        {
            sqlQuery.Append("/*");
            sqlQuery.Append(traceComments);
            sqlQuery.Append("*/");
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string AppendPrefix(string plainName)
        {
            return StringUtils.AddPrefix(":", plainName);
        }

        /// <summary>
        /// Also used by DataProvider to look up existing command parameters by their bare name.
        /// </summary>
        internal static string StripPrefix(string plainName)
        {
            return StringUtils.StripPrefix(":", plainName);
        }


        /// <summary>
        /// Maps the types used in DECLARE blocks. Any other type is logged as an error and declared
        /// as VARCHAR2(2000).
        /// </summary>
        private static string AttributeTypeToSqlType(DataTypes attributeType)
        {
            switch (attributeType)
            {
                case DataTypes.String:
                case DataTypes.LocalizedString:
                    return "VARCHAR2(2000)";
                case DataTypes.Int:
                case DataTypes.ID:
                    return "INTEGER";
                default:
                    log.Error("Неизвестный тип параметра");
                    return "VARCHAR2(2000)";
            }
        }
    }
}
