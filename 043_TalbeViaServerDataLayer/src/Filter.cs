/*
 * Turns a stored search filter into something a query can use. For SQL filters it expands
 * attribute macros and ^name^ parameter markers in the filter's SQL text. For condition-based
 * filters it translates the ordered condition rows into a tree of repository constraints. On both
 * paths, caller values keyed by each parameter's PhysicalName go through ParseConditionValue,
 * which splits multi-select values on ';' and converts each piece by data type. The condition path
 * first rewrites multi-select rows with ExpandMultiSelectConditions, then tries the date/time,
 * full-text, multi-select, text and generic builders per row and folds the results into AND and OR
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using NotConstraint = TalbeVia.Server.Repository.Constraints.NotConstraint;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Wraps one stored filter definition; IsSQL decides whether MakeFilterSql or
    /// TranslateFilterToConstraint produces a usable result. The parameter lookup dictionaries are
    /// filled once in the constructor and only read afterwards.
    /// </summary>
    public class Filter : IFilter
    {
        /// <summary>
        /// Day-first date and date-time patterns. They are used to parse untyped date text and to
        /// write typed date values into SQL filter text.
        /// </summary>
        private const String FormatDateLD2 = "dd.MM.yyyy";
        private const String FormatDateTimeLD2 = "dd.MM.yyyy HH:mm:ss";
        private const string SqlStandardDateTime = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// Used when a typed Time value is formatted for an SQL filter.
        /// </summary>
        private const string SqlStandardTime = "HH:mm:ss";
        private const string SqlStandardDate = "dd.MM.yyyy";
        /// <summary>
        /// Filter column names that may not match an attribute name. CreateHashtable uses them as
        /// keys mapping to entity attribute names, which FindAttribute consults.
        /// </summary>
        public const String DocumentStateName = "DocumentStateName";
        public const String DocumentType = "DocumTypeName";
        public const String ControlState = "ControlStateID";
        public const String JournalName = "JournalName";
        public const String MailTypeName = "MailTypeName";
        public const String MailExecAuditorName = "ExecAuditorName";
        public const String MailCreatorName = "CreatorName";
        public const String MailInitiatorName = "InitiatorName";
        public const String MailReceiverName = "ReceiverName";
        public const String MailReportReceiverName = "AuditorName";
        public const String MailResult = "ResultName";
        public const String MailState = "MailState";
        public const String LicName = "LicName";
        public const String DepartIndex = "DepartIndex";
        public const String PostName = "PostName";
        public const String MemberCount = "MemberCount";
        private static readonly ILog log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stored filter definition holding the SQL text, conditions and parameters; the public
        /// properties read through to it.
        /// </summary>
        private readonly FilterData _filter;
        /// <summary>
        /// Parameters indexed by Number, which condition rows reference through ValueData. For
        /// duplicate numbers the first entry wins.
        /// </summary>
        private Dictionary<int, FilterParameterInfo> _parameterIDs;
        /// <summary>
        /// Parameters indexed by PhysicalName, the key under which callers pass values. For
        /// duplicate names the first entry wins.
        /// </summary>
        private Dictionary<string, FilterParameterInfo> _parameterNames;
        /// <summary>
        /// Column-name aliases from CreateHashtable, tried by FindAttribute when the entity has no
        /// attribute with the given name.
        /// </summary>
        private Dictionary<string, string> _mappingTable;
        /// <summary>
        /// Gives access to the current repository; used to resolve column IDs to attribute names.
        /// </summary>
        private IDataManagerEx _dataManager;

        /// <summary>
        /// Result of ParseConditionValue: the raw input plus one formatted string and one converted
        /// object per value. The two lists are parallel and have one entry per ';'-separated piece
        /// for multi-select parameters, otherwise exactly one. For column operands only RawValue
        /// and FormattedValues are set, and ObjectValues stays null.
        /// </summary>
        internal class ConditionValueHolder
        {
            public string RawValue { get; set; }
            public List<string> FormattedValues { get; set; }
            /// <summary>
            /// Null entries stand for empty parameter pieces, or for untyped date strings kept as
            /// text in SQL filters.
            /// </summary>
            public List<object> ObjectValues { get; set; }
        }

        /// <summary>
        /// Builds both parameter lookups in one pass over the stored list, so condition rows can
        /// resolve a parameter by number and values can be matched by name.
        /// </summary>
        internal Filter(FilterData filterData, IDataManagerEx dataManager)
        {
            log.Debug("Конструктор, вход");
            _filter = filterData;
            _dataManager = dataManager;

            _mappingTable = CreateHashtable();
            _parameterIDs = new Dictionary<int, FilterParameterInfo>();
            _parameterNames = new Dictionary<string, FilterParameterInfo>();
            if (filterData.Parameters.Count > 0)
            {
                foreach (FilterParameterInfo param in filterData.Parameters)
                {
                    // Duplicate keys are skipped silently, so the first parameter with a given
                    // number is the one condition rows resolve to.
                    if (!_parameterNames.ContainsKey(param.PhysicalName))
                    {
                        _parameterNames.Add(param.PhysicalName, param);
                    }
                    if (!_parameterIDs.ContainsKey(param.Number))
                    {
                        _parameterIDs.Add(param.Number, param);
                    }
                }
            }
            log.Debug("Конструктор, выход");
        }

        public long ID
        {
            get { return _filter.ID; }
        }

        /// <summary>
        /// Returns InternalFilterID, which MakeFilterSql writes to the log. ID is what
        /// TranslateFilterToConstraint reports in its errors.
        /// </summary>
        public long DatabaseID
        {
            get { return _filter.InternalFilterID; }
        }

        public string Name
        {
            get { return _filter.FilterName; }
        }

        public bool IsSQL
        {
            get { return _filter.IsSQL; }
        }

        /// <summary>
        /// Depends on the dictionary built in the constructor, not on the current Parameters list.
        /// </summary>
        public bool IsParametrized
        {
            get { return _parameterIDs.Count > 0; }
        }

        public FilterVerificationStage VerificationStage { get; internal set; }

        /// <summary>
        /// Reads the stored list directly, so it can hold entries the lookup dictionaries skipped
        /// as duplicates.
        /// </summary>
        public IEnumerable<FilterParameterInfo> Parameters
        {
            get
            {
                return _filter.Parameters;
            }
            private set
            {
                _filter.Parameters = new List<FilterParameterInfo>(value);
            }
        }

        /// <summary>
        /// Наложение on-SQL-фильтра с параметрами (если предусмотрены).
        /// </summary>
        /// <param name="entity">Сущность запроса, к которой фильтр применяется.</param>
        /// <param name="userID">Идентификатор пользователя, вызывающего фильтр</param>
        /// <param name="parameters">Параметры фильтра (имя пользовательского параметра =
        /// его значение)</param>
        /// <param name="allocator">Объект, позволяющий динамически добавлять параметры к SQL-запросу</param>
        /// <param name="wrapper">Обертка для переменных</param>
        /// <param name="attributeMacros">Провайдер макросов списка атрибутов для подстановки в SQL-запросы</param>
        /// <param name="unicodeHelper">Объект, обрабатывающий юникодные строки</param>
        /// <returns>Модифицированный SQL-запрос или string.Empty</returns>
        public string MakeFilterSql(IEntity entity, long userID, NameValueCollection parameters,
            IParameterAllocator allocator, IValueWrapper wrapper, IMacroProviderEx attributeMacros,
            IUnicodeHelper unicodeHelper, IFullTextSearchProvider fullTextSearch,
            bool ignoreFullTextSearch, out IConstraint additionalConstraint)
        {
            // Set before any early return, so the out value is null whenever no full-text
            // constraint is built.
            additionalConstraint = null;
            var filterSqlConstraints = new List<IConstraint>();
            // Condition-based filters produce no SQL here; they are applied through
            // TranslateFilterToConstraint instead.
            if (!_filter.IsSQL)
            {
                return String.Empty;
            }
            log.DebugFormat("Накладывается SQL-фильтр, ID = {0}, имя - '{1}'", _filter.InternalFilterID, _filter.FilterName);
            log.DebugFormat("Текст SQL-фильтра: {0}", _filter.SQLText);

            var filterSql = _filter.SQLText;
            // Attribute-list macros are expanded over the whole SQL text before any parameter
            // marker is replaced.
            filterSql = attributeMacros.ReplaceAll(filterSql, 0, null, wrapper);

            // With no parameter values at all, SQL that still holds a '^' marker cannot be
            // completed. An empty string is returned and the filter is not applied; SQL without
            // markers is used as is.
            if (parameters.Count == 0)
            {
                return filterSql.Contains("^") ? string.Empty : filterSql;
            }

            try
            {
                // Iterates the stored parameter list rather than the dictionaries, so every entry
                // is processed, including duplicates by name.
                foreach (FilterParameterInfo param in _filter.Parameters)
                {
                    // Markers have the form ^PhysicalName^. A parameter whose value is missing or
                    // empty is replaced by an empty quoted SQL string literal.
                    var paramMacro = String.Format("^{0}^", param.PhysicalName);
                    var paramValue = parameters[param.PhysicalName];

                    string paramExpandedValue;
                    if (string.IsNullOrEmpty(paramValue))
                    {
                        paramExpandedValue = string.Format("'{0}'", string.Empty);
                    }
                    else
                    {
                        // ConvertFilterType turns Time into Date, so a Time parameter is parsed
                        // and formatted like a date here.
                        var paramType = ConvertFilterType(param.TypeDatabaseID);
                        var paramValueHolder = ParseConditionValue(paramValue, paramType, param);

                        /* Формирование ограничения полнотекстового поиска */
                        if (param.FullTextSearch && !ignoreFullTextSearch)
                        {
                            // Each non-empty formatted value becomes one full-text query. The
                            // resulting constraint reaches the caller through additionalConstraint
                            // and is not written into the SQL text.
                            var ftsConstraint = BuildSqlFilterFullTextSearchConstraint(
                                entity, param.AttributeName, userID,
                                paramValueHolder.FormattedValues.Where(x => !string.IsNullOrEmpty(x)).ToList(),
                                fullTextSearch);
                            if (ftsConstraint != null)
                                filterSqlConstraints.Add(ftsConstraint);
                        }

                        // Example: an integer multi-select value "3;;7" is split into 3 and 7. If
                        // typed, each becomes its own allocator parameter and the names are joined
                        // with ','. If untyped, the text becomes "3,7", a list usable inside IN
                        // (...).
                        if (param.MultiSelect)
                        {
                            List<string> preformatValues;
                            if (param.TypedParam)
                            {
                                if (paramType == DataTypes.Integer)
                                {
                                    preformatValues = paramValueHolder.ObjectValues
                                        .Where(x => x != null)
                                        .Select(x => allocator.CreateParameter(DataTypes.Integer, x))
                                        .ToList();
                                }
                                else
                                {
                                    // Typed non-integer multi-select values go into a single
                                    // string parameter holding all pieces joined with ';', so the
                                    // SQL receives one bound value rather than a list.
                                    preformatValues = new List<string>
                                                      {
                                                          allocator.CreateParameter(DataTypes.String,
                                                                                    string.Join(
                                                                                        ";",
                                                                                        paramValueHolder
                                                                                            .FormattedValues))
                                                      };
                                }
                            }
                            else
                            {
                                // Untyped integer values drop empty pieces; for other types the
                                // formatted strings are kept as they are.
                                preformatValues =
                                    (paramType == DataTypes.Integer
                                         ? paramValueHolder.FormattedValues.Where(x => !string.IsNullOrEmpty(x))
                                         : paramValueHolder.FormattedValues).ToList();
                            }

                            // If nothing remains, the marker is replaced by an empty quoted string
                            // literal.
                            if (preformatValues.Any())
                            {
                                var joiner = paramType == DataTypes.Integer ? "," : ";";
                                var selectString = string.Join(joiner, preformatValues);
                                // Only untyped non-integer text goes through the unicode helper.
                                // Typed values are already parameter references, and integers are
                                // inserted bare.
                                if (paramType != DataTypes.Integer && !param.TypedParam)
                                    selectString = unicodeHelper.GetUnicodeStringSql(selectString);
                                paramExpandedValue = selectString;
                            }
                            else
                            {
                                paramExpandedValue = string.Format(
                                    "'{0}'", string.Empty
                                    );
                            }
                        }
                        else
                        {
                            // For a single value, a typed parameter binds the first converted
                            // object through the allocator. An untyped one inlines the caller's
                            // raw text, passing String and Dictionary values through the unicode
                            // helper.
                            if (param.TypedParam)
                            {
                                var objval = paramValueHolder.ObjectValues.FirstOrDefault();
                                paramExpandedValue = objval == null
                                    ? string.Format("'{0}'", string.Empty)
                                    : allocator.CreateParameter(paramType, objval);
                            }
                            else
                            {
                                paramExpandedValue =
                                    param.TypeDatabaseID == CommonTypes.DataType.String ||
                                    param.TypeDatabaseID == CommonTypes.DataType.Dictionary
                                    ? unicodeHelper.GetUnicodeStringSql(paramValue)
                                    : paramValue;
                            }
                        }
                    }
                    // The value is parsed before this check, so an invalid value throws even when
                    // its marker does not occur in the SQL.
                    if (filterSql.Contains(paramMacro))
                    {
                        filterSql = filterSql.Replace(paramMacro, paramExpandedValue);
                    }
                }
                // Full-text constraints from different parameters are combined with AND.
                if (filterSqlConstraints.Count > 0)
                {
                    additionalConstraint = GroupConstraint.Combine(
                        ConstraintGroups.And, filterSqlConstraints.ToArray());
                }
                // Doubled '%' characters in the finished SQL are collapsed to single ones.
                return filterSql.Replace("%%", "%");
            }
            catch (Exception ex)
            {
                // The error is logged with the filter ID and rethrown unchanged to the caller.
                log.Error(string.Format("Невозможно построить ограничение по фильтру {0}!", _filter.ID), ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the full-text part of an SQL filter: each query is run through the search
        /// provider, and the object IDs it returns restrict the key attribute of the entity.
        /// </summary>
        private IConstraint BuildSqlFilterFullTextSearchConstraint(IEntity entity, string attrName,
            long userId, List<string> queries, IFullTextSearchProvider fts)
        {
            log.DebugFormat("BuildSqlFilterFullTextSearchConstraint. Вход. Entity={0}, AttrName={1}, Queries={2}",
                            entity, attrName ?? "[null]",string.Join(",", queries));
            IAttribute keyAttr;
            // Without an explicit attribute name the entity's single model key is used. Entities
            // with composite model keys require the name; otherwise a ProcessingException is
            // thrown.
            if (string.IsNullOrEmpty(attrName))
            {
                if (entity.ModelKeys.Count > 1)
                    throw new ProcessingException(log,
                        "Ограничение полнотекстового поиска не может быть построено. Свойство {0} должно быть указано явно для сущностей с составными модельными ключами",
                        "AttributeName");
                keyAttr = entity.SingleModelKey;
            }
            else
            {
                // A name that matches no attribute of the entity also throws a
                // ProcessingException.
                keyAttr = entity.GetAttribute(attrName);
                if (keyAttr == null)
                    throw new ProcessingException(log,
                        "Ограничение полнотекстового поиска не может быть построено. Свойство {0} указывает на несуществующий атрибут сущности: Entity={1}, {0}={2}",
                        "AttributeName", entity.Name, attrName);
            }
            List<IConstraint> ftsConstraints = new List<IConstraint>();
            // Each query adds exactly one constraint: an IN over the object IDs the provider
            // found, or SystemConstraint.Blocking when it found none.
            foreach (var ftsQuery in queries)
            {
                long[] ftsFoundObjectIDs = fts.FindDocuments(ftsQuery, userId);
                if (ftsFoundObjectIDs.Any())
                    ftsConstraints.Add(
                        AttributeConstraint.In(keyAttr, ftsFoundObjectIDs)
                        );
                else
                    ftsConstraints.Add(SystemConstraint.Blocking);
            }
            IConstraint ret;
            // Several queries are joined with OR, so an object matching any query passes. A single
            // query is returned as is, and an empty query list yields null, which MakeFilterSql
            // skips.
            if (ftsConstraints.Count > 1)
            {
                ret = GroupConstraint.Combine(ConstraintGroups.Or, ftsConstraints.ToArray());
            }
            else
            {
                ret = ftsConstraints.FirstOrDefault();
            }
            log.DebugFormat("BuildSqlFilterFullTextSearchConstraint. Выход.");
            return ret;
        }

        /// <summary>
        /// Returns null after logging on every failure: no conditions, an unknown column, an
        /// unknown or unsupplied parameter, a missing column operand, an unparsable value or any
        /// exception. Callers cannot tell these cases apart from the result.
        /// </summary>
        public IConstraint TranslateFilterToConstraint(NameValueCollection parameters, IServerEntity entity)
        {
            int c = _filter.Conditions.Count;
            if (c == 0)
            {
                log.ErrorFormat("Невозможно построить ограничение по фильтру! В фильтре {0} не содержится ни одного условия!", _filter.ID);
                return null;
            }

            // Top-level members are joined with AND. A run of rows whose LogOperID is Or is
            // gathered into an OR group; the next non-Or row joins that group and closes it.
            // Example: A(Or), B(Or), C(And), D(And) gives (A OR B OR C) AND D.
            var totalConstraint = new GroupConstraint(ConstraintGroups.And);
            bool logicalGroupBuilding = false;
            GroupConstraint groupConstraint = null;
            try
            {
                // Multi-select rows are expanded first, so the loop sees rows already sorted by
                // RowNumber, with one row per value wherever expansion applies.
                List<FilterConditionInfo> expandedConditions = ExpandMultiSelectConditions(_filter.Conditions, parameters);
                foreach (FilterConditionInfo condition in expandedConditions)
                {
                    // Rows whose TableName is "FullText" have no entity attribute. Their values
                    // are treated as strings and become file-content constraints.
                    bool fullTextSearch = condition.TableName == "FullText";
                    if (fullTextSearch)
                        AssertFullTextSearchCondition(condition);

                    // All three positive pattern operations map to Like and all three negative
                    // ones to NotLike; BuildTextConstraint reads RelOperID to place the wildcards.
                    ConstraintOperations relOper = GetRelOperType(condition.RelOperID);
                    IAttribute column = null;

                    if (!fullTextSearch)
                    {
                        column = FindAttribute(entity, condition.ColumnName);
                        if (column == null)
                        {
                            log.ErrorFormat("Невозможно построить ограничение по фильтру {0}! В сущности {1} не найден атрибут для поля {2}!", _filter.ID, entity.Name, condition.ColumnName);
                            return null;
                        }
                    }

                    // column stays null for full-text rows, which is why the builders below check
                    // the attribute for null.
                    DataTypes type = fullTextSearch ? DataTypes.String : column.Type;

                    FilterParameterInfo parameter = null;
                    if (condition.ValueType == OperandType.Parameter)
                    {
                        // For parameter operands, ValueData holds the parameter Number that keys
                        // _parameterIDs.
                        int id = Convert.ToInt32(condition.ValueData);
                        if (!_parameterIDs.ContainsKey(id))
                        {
                            log.ErrorFormat("Невозможно построить ограничение по фильтру {0}! Не найден параметр #{1}!",
                                            _filter.ID,
                                            id);
                            return null;
                        }
                        parameter = _parameterIDs[id];
                        // A parameter key missing from the collection fails the whole translation.
                        // A key present with an empty value only skips this row.
                        if (!parameters.AllKeys.Contains(parameter.PhysicalName))
                        {
                            log.ErrorFormat("Невозможно построить ограничение по фильтру {0}! Значение параметра [{1}] не передано!",
                                            _filter.ID,
                                            parameter.PhysicalName);
                            return null;
                        }
                        string parameterValue = parameters[parameter.PhysicalName];
                        if (string.IsNullOrEmpty(parameterValue))
                        {
                            // When a skipped row would have closed an open OR group, the group is
                            // closed here instead, so the rows already gathered keep their
                            // grouping. A skipped Or row leaves the group open.
                            if (logicalGroupBuilding && condition.LogOperID != LogicalOperation.Or)
                            {
                                totalConstraint.AddSubConstraint(groupConstraint);
                                groupConstraint = null;
                                logicalGroupBuilding = false;
                            }
                            continue;
                        }
                    }

                    ConditionValueHolder valueHolder;
                    // Column operands compare against another attribute. ValueData holds the
                    // numeric ID of a COLUMN repository record, whose Name becomes the value.
                    if (condition.ValueType == OperandType.Column)
                    {
                        if (!string.IsNullOrEmpty(condition.ValueData))
                        {
                            var attributeName = GetColumnAttributeNameByID(condition.ValueData);
                            valueHolder = new ConditionValueHolder
                            {
                                RawValue = attributeName,
                                FormattedValues = new List<string> { attributeName }
                            };
                            // An empty name only produces a warning; the constraint is still built
                            // with it.
                            if (string.IsNullOrEmpty(attributeName))
                            {
                                log.Warn("Значение атрибута пусто! Возможно, будет сформировано некорректное ограничение!");
                            }
                        }
                        else
                        {
                            log.ErrorFormat(
                                "Невозможно построить ограничение по фильтру {0}! Не задан реквизит для поиска!",
                                _filter.ID);
                            return null;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Literal operands parse ValueData. Parameter operands parse the
                            // caller's value, so multi-select rows that expansion kept as
                            // parameters yield several values here.
                            string rawValue = parameter == null ? condition.ValueData : parameters[parameter.PhysicalName];
                            valueHolder = ParseConditionValue(rawValue, type, parameter);
                        }
                        catch (Exception ex)
                        {
                            log.Error(string.Format("Невозможно построить ограничение по фильтру {0}! Переданное значение поискового реквизита {1} некорректно!", _filter.ID, condition.ColumnName), ex);
                            return null;
                        }
                    }

                    // Builders are tried in a fixed order and the first non-null result wins:
                    // date/time windows, full-text content, multi-select IN, text patterns, then a
                    // plain comparison. Each builder returns null for cases it does not handle, so
                    // changing the order changes which constraint a row gets.
                    IConstraint constraint = BuildDateTimeConstraint(condition, column, relOper, type, valueHolder);
                    if (constraint == null && fullTextSearch)
                    {
                        // Only the first formatted value is used for the content search. An empty
                        // list skips the row without touching any open OR group.
                        if (valueHolder.FormattedValues.Count > 0)
                        {
                            constraint = new FileContentConstraint(valueHolder.FormattedValues.First());
                        }
                        else
                        {
                            log.Warn("Пустая строка в условии полнотекстового поиска");
                            continue;
                        }
                    }
                    if (constraint == null)
                    {
                        constraint = BuildMultiSelectConstraint(condition, parameter, column, valueHolder);
                    }
                    if (constraint == null)
                    {
                        constraint = BuildTextConstraint(condition, column, type, relOper, valueHolder);
                    }
                    if (constraint == null)
                    {
                        // Fallback for numeric, GUID and other non-string types, using the mapped
                        // operation and the first formatted value.
                        constraint = new AttributeConstraint(relOper, column, valueHolder.FormattedValues.First(), true, false);
                    }

                    if (condition.LogOperID == LogicalOperation.Or)
                    {
                        if (!logicalGroupBuilding)
                        {
                            groupConstraint = new GroupConstraint(ConstraintGroups.Or);
                            groupConstraint.AddSubConstraint(constraint);
                            logicalGroupBuilding = true;
                        }
                        else
                        {
                            groupConstraint.AddSubConstraint(constraint);
                        }
                    }
                    else
                    {
                        if (logicalGroupBuilding)
                        {
                            groupConstraint.AddSubConstraint(constraint);
                            totalConstraint.AddSubConstraint(groupConstraint);
                            groupConstraint = null;
                            logicalGroupBuilding = false;
                        }
                        else
                        {
                            totalConstraint.AddSubConstraint(constraint);
                        }
                    }
                }
                // A group still open after the last row, because the final rows were all Or, is
                // added as the last AND member.
                if (logicalGroupBuilding)
                {
                    totalConstraint.AddSubConstraint(groupConstraint);
                }
            }
            catch (Exception ex)
            {
                log.Error("Невозможно построить ограничение по фильтру! Произошла ошибка при трансляции фильтра: ", ex);
                return null;
            }
            return totalConstraint;
        }

        /// <summary>
        /// Rewrites the condition list in RowNumber order. A multi-select parameter row either
        /// stays one parameter row or becomes one literal row per selected value; all other rows
        /// are copied unchanged apart from their row numbers.
        /// </summary>
        internal List<FilterConditionInfo> ExpandMultiSelectConditions(List<FilterConditionInfo> conditions, NameValueCollection paramValues)
        {
            var result = new List<FilterConditionInfo>();
            // Output rows are numbered consecutively, starting from the RowNumber of the first row
            // in the list as given, before sorting.
            int maxRowNum = conditions.Count == 0 ? 0 : conditions.First().RowNumber;
            foreach (var cond in conditions.OrderBy(x => x.RowNumber))
            {
                bool condFirstArg = false;
                List<string> args = new List<string> { cond.ValueData };
                // Direct dictionary lookup: an unknown parameter number throws here, and
                // TranslateFilterToConstraint catches that and returns null.
                FilterParameterInfo param = cond.ValueType == OperandType.Parameter ?
                    _parameterIDs[Convert.ToInt32(cond.ValueData)] : null;
                if (param != null && param.MultiSelect)
                {
                    var value = paramValues[param.PhysicalName];
                    var valueList = value.Split(';').Where(x => !string.IsNullOrEmpty(x)).ToList();
                    // A multi-select row stays a single parameter row only for Equal or NotEqual
                    // on a non-date type with more than one value; BuildMultiSelectConstraint
                    // turns it into IN or NOT IN. Every other case is expanded. Example: Greater
                    // with "1;2" gives two Value rows, 1 with Or and 2 with the original
                    // LogOperID, forming (x > 1 OR x > 2).
                    if (!((cond.RelOperID == RelativeOperation.Equal || cond.RelOperID == RelativeOperation.NotEqual)
                          && param.TypeDatabaseID != CommonTypes.DataType.Date
                          && param.TypeDatabaseID != CommonTypes.DataType.DateTime
                          && param.TypeDatabaseID != CommonTypes.DataType.Time
                          && valueList.Count() > 1))
                    {
                        condFirstArg = true;
                        args.Clear();
                        args.AddAll(valueList);
                    }
                }
                foreach (var arg in args)
                {
                    // Pieces of typed parameters are normalised by
                    // ExpandMultiSelectConditionParameterValue; untyped pieces keep the caller's
                    // text.
                    string expandedArg = condFirstArg ? ExpandMultiSelectConditionParameterValue(param, arg) : arg;
                    FilterConditionInfo node = new FilterConditionInfo
                                               {
                                                   ColumnName = cond.ColumnName,
                                                   LogOperID = condFirstArg ? LogicalOperation.Or : cond.LogOperID,
                                                   RelOperID = cond.RelOperID,
                                                   RowNumber = maxRowNum,
                                                   TableName = cond.TableName,
                                                   ValueData = expandedArg,
                                                   ValueType = condFirstArg ? OperandType.Value : cond.ValueType
                                               };
                    result.Add(node);
                    ++maxRowNum;
                }
                // The last row produced for an expanded condition gets back that condition's own
                // LogOperID, so the OR chain of its pieces ends where the original linked to the
                // next row. When the value list was empty, no row was added. In that case the last
                // row already present keeps Or only if both it and this condition are Or;
                // otherwise it becomes And.
                if (condFirstArg && result.Count > 0)
                {
                    FilterConditionInfo node = result.Last();
                    if (args.Count != 0)
                    {
                        node.LogOperID = cond.LogOperID;
                    }
                    else
                    {
                        node.LogOperID = node.LogOperID == LogicalOperation.Or
                                         && cond.LogOperID == LogicalOperation.Or
                                             ? LogicalOperation.Or
                                             : LogicalOperation.And;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Re-parses one typed piece and writes it back in a fixed text form, so the expanded
        /// literal row can be parsed again. Date and Time become dd.MM.yyyy, so only the date of a
        /// Time survives; DateTime keeps the time of day; Float goes through double.ToString in the
        /// current culture. Empty pieces, untyped parameters and other types come back unchanged.
        /// </summary>
        internal string ExpandMultiSelectConditionParameterValue(FilterParameterInfo param, string value)
        {
            if (!param.TypedParam)
            {
                return value;
            }
            var pValueHolder = ParseConditionValue(value, ConvertFilterType(param.TypeDatabaseID), param);
            var val = pValueHolder.ObjectValues.FirstOrDefault();
            if (val == null)
            {
                return value;
            }
            switch (param.TypeDatabaseID)
            {
                case CommonTypes.DataType.Date:
                case CommonTypes.DataType.Time:
                    var d = (DateTime)val;
                    return d.ToString("dd.MM.yyyy");
                case CommonTypes.DataType.DateTime:
                    return ((DateTime)val).ToString("dd.MM.yyyy HH:mm:ss");
                case CommonTypes.DataType.Float:
                    return ((double)val).ToString();
                default:
                    return value;
            }
        }

        /// <summary>
        /// Converts a raw condition or parameter value into formatted strings and typed objects,
        /// choosing between the typed-parameter and untyped paths. Parse errors are logged and
        /// rethrown, so callers decide whether to fail or skip.
        /// </summary>
        internal ConditionValueHolder ParseConditionValue(string value, DataTypes type, FilterParameterInfo parameter)
        {
            var result = new ConditionValueHolder();
            var objList = new List<object>();
            var strList = new List<string>();
            // Only multi-select parameters split on ';' and drop empty pieces. Everything else,
            // including literal condition values, is treated as one value.
            var multiselect = parameter != null && parameter.MultiSelect;
            var arguments = multiselect ? value.Split(';').Where(x => !string.IsNullOrEmpty(x)).ToList() : new List<string> { value };
            foreach (var arg in arguments)
            {
                object obj = null;
                string str = null;
                // An empty parameter value becomes a null object and an empty string, keeping the
                // two lists aligned. Literal values are parsed even when empty.
                if (parameter != null && string.IsNullOrEmpty(arg))
                {
                    objList.Add(null);
                    strList.Add("");
                    continue;
                }
                // Typed parameters convert by the target type and, for SQL filters, format dates
                // in the patterns inserted into SQL text.
                bool typedParam = parameter != null && parameter.TypedParam;
                if (typedParam)
                {
                    try
                    {
                        switch (type)
                        {
                            case DataTypes.Integer:
                                obj = int.Parse(arg);
                                str = obj.ToString();
                                break;
                            case DataTypes.Double:
                                // The text is trimmed before CommonUtils.StringToDouble, and the
                                // trimmed text, not a re-printed number, becomes the formatted
                                // value.
                                str = arg.Trim();
                                obj = CommonUtils.StringToDouble(str);
                                break;
                            case DataTypes.GUID:
                                bool ok;
                                // Invalid GUID text throws because throwOnInvalidValue is set.
                                obj = GuidHelper.TryGetGuid(arg, throwOnInvalidValue: true, result: out ok);
                                str = obj.ToString();
                                break;
                            case DataTypes.DateTime:
                            case DataTypes.Date:
                            case DataTypes.Time:
                                var date = CommonUtils.StringToDate(arg.Trim());
                                // SQL filters get the text inserted into the SQL: DateTime as
                                // dd.MM.yyyy HH:mm:ss, Date as dd.MM.yyyy and Time as HH:mm:ss.
                                // Condition filters use CommonUtils.DateToString, the form
                                // BuildDateTimeConstraint reads back with StringToDate.
                                if (IsSQL)
                                {
                                    string sqlFormat = null;
                                    if (type == DataTypes.DateTime) { sqlFormat = FormatDateTimeLD2; }
                                    else if (type == DataTypes.Date) { sqlFormat = FormatDateLD2; }
                                    else { sqlFormat = SqlStandardTime; }

                                    str = date.ToString(sqlFormat);
                                }
                                else
                                {
                                    str = CommonUtils.DateToString(date);
                                }

                                obj = date;
                                break;
                            default:
                                obj = arg;
                                str = arg;
                                break;
                        }
                        objList.Add(obj);
                        strList.Add(str);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Ошибка при чтении значения поискового реквизита. Детали: ", ex);
                        throw;
                    }
                }

                // Untyped path, used for literal condition values and untyped parameters.
                try
                {
                    switch (type)
                    {
                        case DataTypes.Integer:
                            obj = int.Parse(arg);
                            str = obj.ToString();
                            break;
                        case DataTypes.Double:
                            // double.Parse uses the current culture, unlike the typed path's
                            // CommonUtils.StringToDouble. The formatted value is the re-printed
                            // number.
                            obj = double.Parse(arg);
                            str = obj.ToString();
                            break;
                        case DataTypes.GUID:
                            bool ok;
                            obj = GuidHelper.TryGetGuid(arg, throwOnInvalidValue: true, result: out ok);
                            str = obj.ToString();
                            break;
                        case DataTypes.DateTime:
                            // SQL filter parameters keep the trimmed caller text as the formatted
                            // value, with a null object. StringToDate is called on that text and
                            // its result discarded.
                            if (parameter != null && IsSQL)
                            {
                                obj = null;
                                str = arg.Trim();
                                CommonUtils.StringToDate(str);
                            }
                            else
                            {
                                string s = arg.Trim();
                                // The pattern depends on whether the text contains ':'. Text with
                                // a time part must match dd.MM.yyyy HH:mm:ss exactly, seconds
                                // included; text without one must be exactly dd.MM.yyyy.
                                DateTime d = DateTime.ParseExact(s, s.IndexOf(":") != -1 ? FormatDateTimeLD2 : FormatDateLD2,
                                    new CultureInfo("en-US"));
                                obj = d;
                                str = CommonUtils.DateToString(d);
                            }
                            break;
                        case DataTypes.Date:
                        case DataTypes.Time:
                            if (parameter != null && IsSQL)
                            {
                                obj = null;
                                str = arg.Trim();
                                CommonUtils.StringToDate(str);
                            }
                            else
                            {
                                string s = arg.Trim();
                                // A time part is cut off at the first space, so only the date is
                                // parsed. Text with ':' but no space makes Substring throw, which
                                // is logged and rethrown.
                                if (s.IndexOf(":") != -1)
                                {
                                    s = s.Substring(0, s.IndexOf(" "));
                                }
                                DateTime d = DateTime.ParseExact(s, FormatDateLD2, new CultureInfo("en-US"));
                                obj = d;
                                str = CommonUtils.DateToString(d);
                            }
                            break;
                        default:
                            obj = arg;
                            str = arg;
                            break;
                    }
                    objList.Add(obj);
                    strList.Add(str);
                }
                catch (Exception ex)
                {
                    log.Error("Ошибка при чтении значения поискового реквизита. Детали: ", ex);
                    throw;
                }
            }
            result.RawValue = value;
            result.FormattedValues = strList;
            result.ObjectValues = objList;
            return result;
        }

        /// <summary>
        /// Rewrites a date or time comparison as a comparison against a time window, so a value
        /// that matches to the day or minute also matches stored values carrying finer time parts.
        /// </summary>
        private IConstraint BuildDateTimeConstraint(FilterConditionInfo condition,
            IAttribute attribute, ConstraintOperations operation, DataTypes type,
            ConditionValueHolder conditionValue)
        {
            IConstraint constraint = null;
            // Applies only to date and time types with a literal or parameter operand. Column
            // operands and full-text rows, which have no attribute, fall through to the later
            // builders.
            if ((type == DataTypes.DateTime || type == DataTypes.Date || type == DataTypes.Time)
                && (condition.ValueType == OperandType.Parameter || condition.ValueType == OperandType.Value))
            {
                if (conditionValue.FormattedValues.Count > 0 && attribute != null)
                {
                    string date1 = conditionValue.FormattedValues.First();
                    DateTime t1 = DateTime.MinValue;
                    DateTime t2 = DateTime.MinValue;
                    DateTime t = CommonUtils.StringToDate(date1);
                    // The first value is widened to a half-open window [t1, t2): a whole day for
                    // Date, a whole minute for DateTime and Time. Example: 14:37:52 gives t1 =
                    // 14:37:00 and t2 = 14:38:00 on the same day.
                    switch (type)
                    {
                        case DataTypes.Date:
                            t1 = new DateTime(t.Year, t.Month, t.Day);
                            t2 = t1.AddDays(1);
                            break;
                        case DataTypes.DateTime:
                        case DataTypes.Time:
                            t1 = TimeUtils.TruncateSeconds(t);
                            t2 = t1.AddMinutes(1);
                            break;
                    }
                    string sql1 = CommonUtils.DateToString(t1);
                    string sql2 = CommonUtils.DateToString(t2);
                    // Equal becomes t1 <= x < t2 and NotEqual becomes x < t1 OR x >= t2.
                    // LessOrEqual becomes x < t2, Greater x >= t2, Less x < t1, and GreaterOrEqual
                    // x >= t1. Other operations leave null for the later builders.
                    switch (operation)
                    {
                        case ConstraintOperations.Equal:
                            constraint = new GroupConstraint(ConstraintGroups.And);
                            AttributeConstraint ac1 = new AttributeConstraint(ConstraintOperations.NotLess, attribute, sql1, true, false);
                            AttributeConstraint ac2 = new AttributeConstraint(ConstraintOperations.Less, attribute, sql2, true, false);
                            ((GroupConstraint)constraint).AddSubConstraint(ac1);
                            ((GroupConstraint)constraint).AddSubConstraint(ac2);
                            break;
                        case ConstraintOperations.NotEqual:
                            constraint = new GroupConstraint(ConstraintGroups.Or);
                            AttributeConstraint ac3 = new AttributeConstraint(ConstraintOperations.Less, attribute, sql1, true, false);
                            AttributeConstraint ac4 = new AttributeConstraint(ConstraintOperations.NotLess, attribute, sql2, true, false);
                            ((GroupConstraint)constraint).AddSubConstraint(ac3);
                            ((GroupConstraint)constraint).AddSubConstraint(ac4);
                            break;
                        case ConstraintOperations.NotGreat:
                            constraint = new AttributeConstraint(ConstraintOperations.Less, attribute, sql2, true, false);
                            break;
                        case ConstraintOperations.Great:
                            constraint = new AttributeConstraint(ConstraintOperations.NotLess, attribute, sql2, true, false);
                            break;
                        case ConstraintOperations.Less:
                            constraint = new AttributeConstraint(ConstraintOperations.Less, attribute, sql1, true, false);
                            break;
                        case ConstraintOperations.NotLess:
                            constraint = new AttributeConstraint(ConstraintOperations.NotLess, attribute, sql1, true, false);
                            break;
                    }
                }
            }
            return constraint;
        }

        /// <summary>
        /// Builds pattern, blank and plain string comparisons. It also handles NotLike for any
        /// type; other non-string cases return null.
        /// </summary>
        private IConstraint BuildTextConstraint(FilterConditionInfo condition, IAttribute attribute,
            DataTypes type, ConstraintOperations operation, ConditionValueHolder conditionValue)
        {
            IConstraint constraint = null;
            if (attribute != null)
            {
                // Only the first formatted value is used; an empty list yields an empty pattern.
                string date1 = conditionValue.FormattedValues.Count > 0
                               ? conditionValue.FormattedValues.First()
                               : "";
                if (type.IsString())
                {
                    // For string types, Blank matches an empty string or NULL, and NotBlank uses
                    // the database provider's own constraint. The pattern operations add '%'
                    // wildcards; for example, Contains with abc gives %abc%.
                    switch (condition.RelOperID)
                    {
                        case RelativeOperation.Blank:
                            {
                                constraint = new GroupConstraint(ConstraintGroups.Or);
                                var ac1 = new AttributeConstraint(ConstraintOperations.Equal, attribute, String.Empty, true, false);
                                var ac2 = new AttributeConstraint(ConstraintOperations.IsNull, attribute, null, true, false);
                                ((GroupConstraint)constraint).AddSubConstraint(ac1);
                                ((GroupConstraint)constraint).AddSubConstraint(ac2);
                                break;
                            }
                        case RelativeOperation.NotBlank:
                            {
                                constraint = DataBaseConnection.Provider.GetNotBlankConstraint(attribute);
                                break;
                            }
                        case RelativeOperation.BeginsWith:
                        case RelativeOperation.NotBeginsWith:
                            {
                                date1 += "%";
                                break;
                            }
                        case RelativeOperation.Contains:
                        case RelativeOperation.NotContains:
                            {
                                date1 = "%" + date1 + "%";
                                break;
                            }
                        case RelativeOperation.EndsWith:
                        case RelativeOperation.NotEndsWith:
                            {
                                date1 = "%" + date1;
                                break;
                            }
                    }
                }

                if (constraint == null)
                {
                    // NotLike is widened with an IsNull alternative, so rows with no value also
                    // match. This happens for any type, not only strings.
                    if (operation == ConstraintOperations.NotLike)
                    {
                        constraint = new GroupConstraint(ConstraintGroups.Or);
                        var ac1 = new AttributeConstraint(operation, attribute, date1, true, false);
                        var ac2 = new AttributeConstraint(ConstraintOperations.IsNull, attribute, null, true, false);
                        ((GroupConstraint)constraint).AddSubConstraint(ac1);
                        ((GroupConstraint)constraint).AddSubConstraint(ac2);
                    }
                    else if (type.IsString())
                    {
                        // Other string comparisons use the mapped operation with the possibly
                        // wildcarded value. Non-string types get null here and fall back to the
                        // generic comparison.
                        constraint = new AttributeConstraint(operation, attribute, date1, true, false);
                    }
                }
            }
            return constraint;
        }

        /// <summary>
        /// Handles only the rows ExpandMultiSelectConditions kept as parameters: Equal becomes IN
        /// and NotEqual becomes NOT IN over the non-null converted values; anything else returns
        /// null. param is non-null for parameter operands because TranslateFilterToConstraint
        /// resolves it first.
        /// </summary>
        private IConstraint BuildMultiSelectConstraint(FilterConditionInfo condition, FilterParameterInfo param,
            IAttribute attribute, ConditionValueHolder conditionValue)
        {
            IConstraint constraint = null;
            if (attribute != null && condition.ValueType == OperandType.Parameter && param.MultiSelect)
            {
                switch (condition.RelOperID)
                {
                    case RelativeOperation.Equal:
                        constraint = new AttributeConstraint(ConstraintOperations.In, attribute,
                            conditionValue.ObjectValues.Where(x => x != null).ToArray(),
                            false, false);
                        break;
                    case RelativeOperation.NotEqual:
                        constraint = new NotConstraint(new AttributeConstraint(ConstraintOperations.In, attribute,
                            conditionValue.ObjectValues.Where(x => x != null).ToArray(),
                            false, false));
                        break;
                }
            }
            return constraint;
        }

        private void AssertFullTextSearchCondition(FilterConditionInfo condition)
        {
            bool ok = condition.ValueType == OperandType.Value
                      || condition.ValueType == OperandType.Parameter;
            if (condition.RelOperID == RelativeOperation.Contains)
            {
                if (ok)
                    ok = condition.ColumnName != "Text";
            }
        }

        /// <summary>
        /// Resolves a filter column name in three steps: an attribute with that name, then the
        /// alias table, then a plain attribute mapped to that physical column in the entity or its
        /// parents. If an alias exists but its target attribute does not, null is returned without
        /// trying the column search.
        /// </summary>
        private IAttribute FindAttribute(IServerEntity entity, string columnName)
        {
            IServerAttribute column = entity.GetAttribute(columnName);
            if (column != null)
            {
                return column;
            }

            if (_mappingTable.ContainsKey(columnName))
            {
                return entity.GetAttribute(_mappingTable[columnName]);
            }

            var columns = new List<IServerAttribute>();
            CollectAttributes(entity, columnName, columns);
            if (columns.Count > 0)
            {
                return columns[0];
            }
            return null;
        }

        /// <summary>
        /// Maps stored parameter types to repository data types: Time maps to Date and Dictionary
        /// to Text. An unknown type throws ArgumentException, which MakeFilterSql logs and
        /// rethrows.
        /// </summary>
        private DataTypes ConvertFilterType(CommonTypes.DataType filterType)
        {
            switch (filterType)
            {
                case CommonTypes.DataType.Date:
                case CommonTypes.DataType.Time:
                    return DataTypes.Date;
                case CommonTypes.DataType.DateTime:
                    return DataTypes.DateTime;
                case CommonTypes.DataType.Float:
                    return DataTypes.Double;
                case CommonTypes.DataType.Integer:
                    return DataTypes.Integer;
                case CommonTypes.DataType.String:
                    return DataTypes.String;
                case CommonTypes.DataType.Dictionary:
                    return DataTypes.Text;
                default:
                    throw new ArgumentException("Неизвестный тип данных: " + filterType);
            }
        }

        /// <summary>
        /// Collects attributes backed directly by the named column, compared case-insensitively,
        /// and skips calculated or SQL-formatted ones. Parents are searched depth-first only while
        /// nothing has been found. Because the list is shared, a parent's own ancestors are skipped
        /// once an earlier branch has found a match.
        /// </summary>
        private static void CollectAttributes(IServerEntity entity, string columnName, List<IServerAttribute> attrCollection)
        {
            foreach (var attr in entity.ServerAttributes)
            {
                if (string.IsNullOrEmpty(attr.CalculatedExpression)
                    && string.IsNullOrEmpty(attr.SQLFormatString)
                    && string.Equals(attr.Column, columnName, StringComparison.OrdinalIgnoreCase))
                    attrCollection.Add(attr);
            }
            if (attrCollection.Count == 0 && entity.Parents != null)
            {
                foreach (var parent in entity.Parents)
                {
                    CollectAttributes(parent, columnName, attrCollection);
                }
            }
        }

        /// <summary>
        /// Maps filter relational operations onto constraint operations. Unknown operations become
        /// Equal.
        /// </summary>
        private static ConstraintOperations GetRelOperType(RelativeOperation oper)
        {
            switch (oper)
            {
                case RelativeOperation.Equal:
                    return ConstraintOperations.Equal;
                case RelativeOperation.Greater:
                    return ConstraintOperations.Great;
                case RelativeOperation.Blank:
                    return ConstraintOperations.IsNull;
                case RelativeOperation.Less:
                    return ConstraintOperations.Less;
                case RelativeOperation.NotEqual:
                    return ConstraintOperations.NotEqual;
                case RelativeOperation.LessOrEqual:
                    return ConstraintOperations.NotGreat;
                case RelativeOperation.NotBlank:
                    return ConstraintOperations.IsNotNull;
                case RelativeOperation.GreaterOrEqual:
                    return ConstraintOperations.NotLess;
                case RelativeOperation.NotContains:
                case RelativeOperation.NotBeginsWith:
                case RelativeOperation.NotEndsWith:
                    return ConstraintOperations.NotLike;
                case RelativeOperation.Contains:
                case RelativeOperation.BeginsWith:
                case RelativeOperation.EndsWith:
                    return ConstraintOperations.Like;
                default:
                    return ConstraintOperations.Equal;
            }
        }

        /// <summary>
        /// Aliases from filter column names to the attribute names FindAttribute should look up;
        /// some entries map a name to itself.
        /// </summary>
        private static Dictionary<string, string> CreateHashtable()
        {
            var value = new Dictionary<string, string>();
            value.Add(JournalName, JournalName);
            value.Add(DocumentType, "DocumentType");
            value.Add(ControlState, "ControlState");
            value.Add(DocumentStateName, DocumentStateName);
            value.Add(MailTypeName, "InstructionTypeName");
            value.Add(MailReceiverName, MailReceiverName);
            value.Add(MailReportReceiverName, "ReportReceiverName");
            value.Add(MailInitiatorName, MailInitiatorName);
            value.Add(MailExecAuditorName, MailExecAuditorName);
            value.Add(MailCreatorName, MailCreatorName);
            value.Add(MailResult, "Result");
            value.Add(MailState, "StateName");
            value.Add(LicName, "LicTypeName");
            value.Add(DepartIndex, "DepartmentIndex");
            value.Add(PostName, "PositionName");
            value.Add(MemberCount, "CountMembers");
            return value;
        }

        /// <summary>
        /// Reads the Name of the COLUMN repository record whose NumericID equals columnID, taking
        /// the first column of the first returned row. A load failure returns null, which the
        /// caller only warns about.
        /// </summary>
        private string GetColumnAttributeNameByID(string columnID)
        {
            var repository = _dataManager.RepositoryManager.CurrentRepository;
            IEntity columnEntity = repository.GetEntity("COLUMN");
            IAttribute columnNumIdAttr = columnEntity.GetAttribute("NumericID");
            var condit = new AttributeConstraint(ConstraintOperations.Equal, columnNumIdAttr, columnID, true, false);
            IReadQuery columnQuery = new ReadQuery(columnEntity, condit);
            columnQuery.AddAttribute("Name");

            DataTable dt = null;
            try
            {
                dt = SimpleDataLoader.GetData(_dataManager, columnQuery).DataTable;
                log.DebugFormat("Получено записей: {0}", dt.Rows.Count);
            }
            catch (Exception)
            {
                return null;
            }
            return dt.Rows[0][0].ToString();
        }
    }
}
