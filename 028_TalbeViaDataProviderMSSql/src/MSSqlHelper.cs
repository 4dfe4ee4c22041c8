/*
 * Supplies the SQL Server dialect pieces that a shared query builder asks for through
 * ISqlVendorHelper: variable DECLARE blocks, '@'-prefixed parameter names, join keywords, TOP
 * paging, procedure calls with OUTPUT markers, table variables and trace comments. Generated
 * variable names come from the current size of the caller's queryVariables list, so a name repeats
 * unless it is registered there before the next one is requested. Large integer IN lists can be
 * moved into AnsiString command parameters and read back through table functions. This is switched
 * by the MSSQLOptimizedIn app setting, read once when the type is initialised and defaulting to
 * true. Several members return their input unchanged or a constant.
 */
namespace TalbeVia.DataProvider.MSSql
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Text;

	using TalbeVia.CommonTypes.Utils;
	using TalbeVia.DataProvider.Base;
	using TalbeVia.DataProvider.Interface;
	using TalbeVia.Repository;
	using TalbeVia.Server.DataLayer;
	using TalbeVia.Server.Repository;
	using TalbeVia.Server.Repository.Interfaces;
	using TalbeVia.Server.Repository.Methods;

	using log4net;

	public sealed class MSSqlHelper : ISqlVendorHelper
	{
		/// <summary>
		/// Together these cap the multi-parameter path at 50 parameters of 800 values each, which
		/// matches the 40000-value limit checked in OptimizeInValueConstraint.
		/// </summary>
		private const int IN_VALUES_ROWS = 50;
		/// <summary>
		/// Lists shorter than this go through one parameter; longer lists are split into chunks of
		/// this many values.
		/// </summary>
		private const int IN_VALUES_ITEMS = 800;

		/// <summary>
		/// Table functions that the IN rewrite selects from: the first receives one comma-separated
		/// list, the second receives all 50 list parameters.
		/// </summary>
		private const string IN_VALUES_SINGLE_FUNC = "dbo.LD30_Str2List";
		private const string IN_VALUES_MULTI_FUNC = "dbo.LD30_AStr2List";
		private const string IN_VALUE_PREFIX = "LI";

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// When false, OptimizeInValueConstraint always declines and callers keep their ordinary IN
		/// lists.
		/// </summary>
		private static bool optimizeIn = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsBool("MSSQLOptimizedIn", true);

		public void WriteDeclareStatement(StringBuilder sqlQuery, SortedList<string, DataTypes> queryVariables, IDataParameterCollection commandParams)
		{
			// Names already supplied as command parameters must not be declared a second time, so
			// they are removed from the caller's queryVariables list, which is changed in place.
			foreach (IDbDataParameter param in commandParams)
			{
				var paramName = param.ParameterName;
				if (queryVariables.ContainsKey(paramName))
				{
					queryVariables.Remove(paramName);
					log.DebugFormat("Параметр [{0}] удалён из queryVariables", paramName);
				}
			}
			// Nothing is written when every variable was already a command parameter.
			if (queryVariables.Count > 0)
			{
				sqlQuery.Append(" DECLARE ");

				foreach (var entry in queryVariables)
				{
					var name = entry.Key;
					var type = AttributeTypeToSqlType(entry.Value);

					// SortedList yields keys in sorted order, so for {@A0: Int, @A1: String} this
					// writes ' DECLARE @A0 INTEGER, @A1 VARCHAR(2000), ' and the Replace below
					// turns the trailing ', ' into ' ; '.
					sqlQuery.Append(name + " " + type + ", ");
				}
				// remove last comma
				sqlQuery.Replace(", ", " ; ", sqlQuery.Length - ", ".Length, ", ".Length);
			}
		}

		public IValueWrapper Wrapper
		{
			get
			{
				return MSValueWrapper.Instance;
			}
		}

		public string DefaultFunctionColumnName
		{
			get
			{
				return "ID";
			}
		}

		/// <summary>
		/// Трансформирует TalbeVia DataTypes атрибута в нужно название типа в SQL
		/// </summary>
		/// <param name="attributeType">TalbeVia Datatypes атрибута</param>
		/// <returns>Имя соответствующего типа в SQL</returns>
		private static string AttributeTypeToSqlType(DataTypes attributeType)
		{
			string sqlType;
			switch (attributeType)
			{
				case DataTypes.String:
				case DataTypes.OLEString:
					sqlType = "VARCHAR(2000)";
					break;
				case DataTypes.Int:
				case DataTypes.Bool:
					sqlType = "INTEGER";
					break;
				// Any other type is logged as an error and still declared as VARCHAR(2000), so the
				// batch is still produced.
				default:
					log.Error("Неизвестный тип параметра");
					sqlType = "VARCHAR(2000)";
					break;
			}
			return sqlType;
		}

		/// <summary>
		/// Returns the query's value for the first auto-increment key owned by the entity itself
		/// rather than by a parent. If that key has no value in the query, the search stops with
		/// null instead of trying further keys.
		/// </summary>
		public IAttributeEntry<IServerAttribute> FilterIDForParentQuery(IWriteQuery query)
		{
			IList<IServerAttribute> databaseKeys = query.Entity.DatabaseKeys;

			foreach (IServerAttribute key in databaseKeys)
			{
				if (key.IsAutoIncrement && key.Owner == query.Entity)
				{
					if (query.Attributes.Contains(key.Name))
						return query.Attributes[key.Name];
					else
						return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Same test that FilterIDForParentQuery applies to each database key.
		/// </summary>
		public bool IsIDAttributeToFilter(IServerAttribute attribute, IServerEntity entity)
		{
			return attribute.IsAutoIncrement && attribute.Owner == entity;
		}

		public string GenerateFunctionCallVariableName(string value, SortedList<string, DataTypes> queryVariables, string suffix)
		{
			// Only values containing Calc.Func get an output variable; with two variables already
			// registered and suffix 'x' the name is '@A2x'.
			if (value.IndexOf(Calc.Func) >= 0)
			{
				// Если это вызов функции в MSSQL, то формируем параметр для выходного значения
				// Формируем имя переменной для получения выходного значения
				return "@A" + queryVariables.Count + suffix;
			}
			return null;
		}

		public string GenerateFunctionCallOperation(string variableName, string value)
		{
			// выполним подмену % на пустую строку для имени вычисляемой функции

			value = value.Replace("%", string.Empty);

			// Формируем вызов процедуры - выполняем ее и получаем выходное значение
			// @ | % NAME_FUNC @value OUTPUT
			return value + ", " + variableName + " OUTPUT";
		}

		/// <summary>
		/// Variables and parameters share the '@' prefix, so any '@'-prefixed text counts as a
		/// variable here.
		/// </summary>
		public bool IsVariable(string calculatedValue)
		{
			return calculatedValue.StartsWith(Sql.ParameterNamePrefix);
		}

		public string GenerateParameterAssignmentOperation(string parameterName, string parameterValue)
		{
			return " SET " + parameterName + "=" + parameterValue;
		}

		public string GenerateNestedQueryStorageName(IAttribute attribute, SortedList<string, DataTypes> queryVariables, IQuery query, string suffix)
		{
			// Получим название переменной
			return "@A" + queryVariables.Count + suffix;
		}

		public string FixNestedQuery(string nestedQuery, string parameterName)
		{
			// Вставим присваивание параметру 
			int selectIndex = nestedQuery.IndexOf("SELECT", StringComparison.OrdinalIgnoreCase);
			if (selectIndex < 0)
				return nestedQuery;
			return nestedQuery.Substring(0, selectIndex) + " SELECT " + parameterName + "=" + nestedQuery.Substring(selectIndex + "SELECT".Length);
		}

		/// <summary>
		/// SeqNo is managemened by AFTER DELETE trigger
		/// </summary>
		public bool SkipSeqConstraints()
		{
			return true;
		}

		public IWriteQuery ChooseUpdateQuery(IWriteQuery member, IWriteQuery current)
		{
			// The member query is kept in every case; current plays no part in the choice.
			return member;
		}

		/// <summary>
		/// Full parameter name including vendor's prefix.
		/// </summary>
		public string GetParameterInsertion(string plainName)
		{
			// Insertion, method and collection names all receive the same '@' prefix through
			// AppendPrefix.
			return AppendPrefix(plainName);
		}

		public string GetMethodParameterName(string plainName)
		{
			return AppendPrefix(plainName);
		}


		public string GetCollectionParameterName(string plainName)
		{
			return AppendPrefix(plainName);
		}

		/// <summary>
		/// Выполняет специфичную для SQL-Сервера обработку информации о стыковках
		/// </summary>
		/// <param name="builder">Обрабатывается информации о присоединениях</param>
		/// <param name="isConstraintByFilter">Признак наличия фильтрации</param>
		public void HandleJoins(IJoinStructure builder, bool isConstraintByFilter)
		{
			// Each alias in JoinList is appended in order as '<join keyword> <table> ON (<column>
			// = <column>)'. An added join for which NeedsOuterJoin is true becomes LEFT OUTER. A
			// root join becomes LEFT OUTER when its owner is one of the entity's optional parents,
			// unless strict inheritance is forced. Every other join is INNER.
			StringBuilder fromClause = builder.FromClause;

			//------------------------------------------------------------------------ Добавление присоединений
			// Идём по всему набору присоединённых таблиц
			//Берём текущую стыковку						
			foreach (string aliasName in builder.JoinList)
			{

				//------------------------------------------ Получение текущей стыковки
				IJoin currentJoin = builder.Joins[aliasName];

				//--------------------------------------- Если выборка не предполагает ограничения по фильтру
				if ((currentJoin is IAddedJoin) && builder.NeedsOuterJoin(currentJoin as IAddedJoin, aliasName))
				{
					//------------------------------------------ Выполняем специфичное дополнение
					// INNER JOIN - замещается на LEFT OUTER JOIN

					fromClause.Append(Sql.LeftOuterJoin);
				}
				else if (currentJoin is RootJoin && !builder.Query.Hints.ForceStrictInheritance)
				{
					if (builder.Query.Entity.AllOptionalParents.Contains(currentJoin.Owner))
						fromClause.Append(Sql.LeftOuterJoin);
					else
						fromClause.Append(Sql.InnerJoin);
				}
				else
				{
					//------------------------------------------ Дополняем предыдущую сущность, указыаем таблицу фильтрации
					fromClause.Append(Sql.InnerJoin);
				}

				// Сначала выполняем присоединение информации о таблице
				// NAME_TABLE
				fromClause.Append(builder.GetTableEntry(currentJoin, aliasName));

				// ON
				fromClause.Append(Sql.On);

				// Added joins link their FromColumn, under the alias recorded in FromAliases, to
				// their ToColumn under the join's own alias. Other joins are matched key to key
				// against the root origin's single database key.
				if (currentJoin is IAddedJoin)
				{
					// Получим строковую информацию о присоединениях, считанных ранее
					fromClause.Append('(' + builder.GetColumnEntry((currentJoin as IAddedJoin).FromColumn, builder.FromAliases[aliasName]) + StringUtils.AddSpace("=") + builder.GetColumnEntry((currentJoin as IAddedJoin).ToColumn, aliasName) + ')');
				}
				else
				{
					fromClause.Append('(');
					fromClause.Append(builder.GetColumnEntry(builder.RootOrigin.Owner.SingleDatabaseKey, builder.RootOrigin.Alias));
					fromClause.Append(StringUtils.AddSpace("="));
					fromClause.Append(builder.GetColumnEntry(currentJoin.Owner.SingleDatabaseKey, aliasName));
					fromClause.Append(')');
				}
			}
		}

		public bool OptimizeInValueConstraint(IDbCommand command, DataTypes type, ICollection values, int minCount, out string sqlValuesText)
		{
			sqlValuesText = null;

			if (!optimizeIn)
				return false;

			// Only integer lists of at least minCount values are rewritten; false tells the caller
			// to build its ordinary IN list, with sqlValuesText left null.
			if (type != DataTypes.Int || values.Count < minCount)
				return false;

			// Beyond 50 x 800 values the multi-parameter path has no room, so the list is left to
			// the caller.
			if (values.Count > 40000)
			{
				log.WarnFormat("Запрошено ОЧЕНЬ большое число параметров в перечислении {0}", values.Count);
				return false;
			}
			#region Единственная функция

			if (values.Count < IN_VALUES_ITEMS)
			{
				// create a single sql-function param
				var p = command.CreateParameter();
				p.DbType = DbType.AnsiString;
				// Numbering by the current parameter count gives each new list parameter the next
				// free number.
				p.ParameterName = GetParameterInsertion("L" + command.Parameters.Count.ToString(CultureInfo.InvariantCulture));
				// Write list of values
				var str = new StringBuilder(10 * values.Count);
				foreach (object obj in values)
				{
					if (str.Length != 0)
					str.Append(',');
					str.Append(CommonUtils.ConvertToLong(obj));
				}
				p.Value = str.ToString();

				// store in command
				command.Parameters.Add(p);

				// return sql function select statement for all in values
				sqlValuesText = string.Format("select /*{2}*/ * from {0} ({1})", IN_VALUES_SINGLE_FUNC, p.ParameterName, SqlBuilder.GetCardinailty(values.Count));
				return true;
			}
			#endregion
			#region Функция в несколько строк
			// Значимые значения
			List<string> lines = new List<string>(IN_VALUES_ROWS);

			// split if needed
			int c = 0;
			StringBuilder currentLine = new StringBuilder(8000);
			foreach (object obj in values)
			{
				// Values that do not convert to int are skipped. Every 800 accepted values close
				// one line, so 1000 values give lines of 800 and 200.
				var val = CommonUtils.ConvertTo(obj, typeof(int));
				if (val is int)
				{
					if (c >= IN_VALUES_ITEMS)
					{
						lines.Add(currentLine.ToString());
						c = 0;
						currentLine.Clear();
					}
					if (currentLine.Length != 0)
						currentLine.Append(',');
					currentLine.Append(val);
					c++;
				}
			}
			if (currentLine.Length > 0)
				lines.Add(currentLine.ToString());

			// write now in statement header
			StringBuilder sqlValues = new StringBuilder(330);
			sqlValues.AppendFormat("select /*{1}*/ * from {0} (", IN_VALUES_MULTI_FUNC, SqlBuilder.GetCardinailty(values.Count));

			// All 50 parameters are added, and those past the last line are set to DBNull, so the
			// function always receives the same number of arguments. With 1000 values on a command
			// with no earlier parameters, @L0 and @L1 carry data and @L2 to @L49 are null.
			for (int j = 0; j < IN_VALUES_ROWS; j++)
			{
				var p = command.CreateParameter();
				p.DbType = DbType.AnsiString;
				p.ParameterName = GetParameterInsertion("L" + command.Parameters.Count.ToString(CultureInfo.InvariantCulture));
#pragma warning disable 612
				if (j < lines.Count)
					p.Value = lines[j];
				else
					p.Value = DBNull.Value;

#pragma warning restore 612

				// store in command
				command.Parameters.Add(p);

				// write statement text
				if (j > 0)
					sqlValues.Append(',');
				sqlValues.Append(p.ParameterName);
			}
			sqlValues.Append(") ");
			
			sqlValuesText = sqlValues.ToString();
			return true;
			#endregion
		}

		/// <summary>
		/// With StartFrom 20 and Count 10 this writes 'TOP 30', fetching rows through the end of
		/// the requested page. Nothing is written without paging settings.
		/// </summary>
		public void GenerateSelectModifiers(StringBuilder selectModifier, IReadQuery readQuery)
		{
			// Сонструкция lower_bound (startFrom) upper_bound (startFrom + count) в mssql использует
			// TOP (startFrom + count)
			if (!readQuery.HasPagingSettings)
				return;

			// TOP X
			selectModifier.AppendFormat("TOP {0}", readQuery.Count + readQuery.StartFrom);
		}

		/// <summary>
		/// Every '||' in the text becomes '+', the SQL Server string concatenation operator.
		/// </summary>
		public string AdjustVendorSpecificSymbols(string str)
		{
			// * Конкатенация строк
			str = str.Replace("||", "+");

			return str;
		}

		public string CompleteMethodCall(IDatabaseMethod method, IDictionary<string, ParameterValue> parameters, bool addBrackets, bool includeParameterNames)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append(method.ProcedureName);
			if (addBrackets)
				builder.Append(" ( ");
			else
				builder.AddSpace();

			bool isFirst = true;
			foreach (var param in parameters.OrderBy(x => x.Value.Order))
			{
				if (isFirst)
					isFirst = false;
				else
					builder.Append(", ");
				// impl name
				if (includeParameterNames)
				{
					builder.Append(param.Key);
					builder.Append("=");
				}

				builder.Append(param.Value.Text);
				var mparam = method.GetDatabaseParameter(param.Key);
				if (mparam != null && mparam.Direction != ParameterDirection.Input)
				{
					builder.Append(" output");
				}
			}

			if (addBrackets)
				builder.Append(" ) ");
			else
				builder.AddSpace();

			return builder.ToString();
		}


		public string WrapMethodCall(string methodCall, string traceComments)
		{
			// Trace comments are placed in front as a block comment, ahead of 'execute'.
			if (traceComments != null)
			{
				StringBuilder str = new StringBuilder();
				WriteComments(str, traceComments);
				str.Append("execute ");
				str.Append(methodCall);
				return str.ToString();
			}
			else
				return "execute " + methodCall;

		}

		public string WrapColumnNames(string columnName)
		{
			return columnName;
		}

		public string FixDeclaredVariables(string operation, string variable)
		{
			return operation;
		}

        public string WrapSelectForRowCount(string queryText, int rowCount, int startRow)
        {
            return queryText;
        }


        public string WrapInFunctionCall(string queryText)
        {
            return queryText;
        }

		public string GenerateInVirtualTableSelect(string tableName)
		{
			return string.Format("select PK from @{0}", tableName);
		}

		/// <summary>
		/// Table variables hold a single non-null PK INT column. The declaration, the INSERT and
		/// the select each add the '@', so the same plain tableName must be passed to all three.
		/// </summary>
		public string GenerateVirtualTableDeclaration(string tableName)
		{
			return string.Format("DECLARE @{0} TABLE (PK INT NOT NULL );", tableName);
		}


		public string GenerateVirtualTableInsert(string tableName, string subQuery)
		{
			return string.Format("INSERT @{0} ( PK ) {1};", tableName, subQuery);
		}


		public string GenerateBatchSelect(IDbCommand command, string paramName)
		{
			return string.Empty;
		}

		/// <summary>
		/// The trace text is written between the comment markers without any change.
		/// </summary>
		public void WriteComments(StringBuilder sqlQuery, string traceComments)
		{
			sqlQuery.Append("/*");
			sqlQuery.Append(traceComments);
			sqlQuery.Append("*/");
		}

		static string AppendPrefix(string plainName)
		{
			return CommonTypes.Utils.StringUtils.AddPrefix(Sql.ParameterNamePrefix, plainName);
		}
	}
}
