/*
 * Turns one data request into SQL text and parameters on a shared IDbCommand: SELECT, row count,
 * INSERT, UPDATE, DELETE and method calls, with vendor syntax left to an ISqlVendorHelper. Each
 * Prepare method walks the query's attributes and constraints and fills instance state: join
 * aliases, clause builders, declared variables, a statement list and key holders. It then joins
 * that state into CommandText and drops parameters nothing references. Values and attribute
 * constraints come from inline-text or parameter-allocating strategies, chosen by the parameter
 * setting and the value source. IN-subqueries and temp-table key queries are built by separate
 * builders writing into the same command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.DataProvider.Base.Macros;
using TalbeVia.DataProvider.Interface;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using Constraint = TalbeVia.Repository.Constraint;
namespace TalbeVia.DataProvider.Base
{    public abstract class SqlBuilder : ISqlBuilder, IJoinStructure
    {
        #region Константы

        /// <summary>
        /// Upper bound for multi-value IN constraints: TextConstraintBuilder throws
        /// SqlBuilderException when a collection of more than 40000 values reaches it, after the
        /// empty and single-value cases have been handled separately.
        /// </summary>
        private const int MAX_COLLECTION_COUNT = 40000;

        #endregion

        #region Методы ISqlBuilder.

        /// <summary>
        /// Builds an INSERT batch. HandleCreateQuery emits ancestor inserts before this query's one
        /// and may add variable assignments. The collected variables are then declared, every
        /// statement is rewritten for each declared variable, and the statements are joined. Always
        /// returns true; failures surface as exceptions from the called helpers.
        /// </summary>
        public bool PrepareCreate()
        {
            log.Debug("Метод PrepareCreate(), вход");

            // The cast requires an IWriteQuery; any other query type raises InvalidCastException
            // here.
            HandleCreateQuery((IWriteQuery)_query);

            var commandBuilder = new StringBuilder();
            // Trace comments exist only when the request user is in the traced set (see
            // BuildTraceComments) and are written ahead of the declarations.
            if (null != _traceComments)
            {
                _sqlVendorHelper.WriteComments(commandBuilder, _traceComments);
            }
            // Declarations come first in the batch; _queryVariables was filled while values were
            // computed (stored function calls, nested SELECTs), so it is complete only after
            // HandleCreateQuery has run.
            _sqlVendorHelper.WriteDeclareStatement(commandBuilder, _queryVariables, _command.Parameters);

            // Every statement is passed through FixDeclaredVariables once per declared variable
            // name, giving each variable reference the form the vendor helper requires.
            for (var i = 0; i < _operationList.Count; i++)
            {
                foreach (var variable in _queryVariables)
                {
                    _operationList[i] = _sqlVendorHelper.FixDeclaredVariables(_operationList[i], variable.Key);
                }
            }

            // Two or more statements become one block, each followed by " ; ": for statements A
            // and B the text is " BEGIN A ; B ;  END; ". One statement is emitted bare, and an
            // empty list adds nothing.
            if (_operationList.Count > 1)
            {
                commandBuilder.Append(" BEGIN ");

                foreach (var operation in _operationList)
                {
                    commandBuilder.Append(operation + " ; ");
                }

                commandBuilder.Append(" END; ");
            }
            else
            {
                foreach (var operation in _operationList)
                {
                    commandBuilder.Append(operation);
                }
            }


            _command.CommandText = commandBuilder.ToString();

            // Pruning runs last because it relies on the InUse flags and column values set while
            // all statements were generated.
            RemoveUnusedParameters();

            log.Debug("Метод PrepareCreate(), выход");
            return true;
        }


        /// <summary>
        /// Builds DELETE statements for the query and its ParentQuery chain, child first. For an
        /// IDeleteQuery, UPDATE statements for its sequential parents follow the deletes, then
        /// variables are declared and rewritten as in PrepareCreate. Always returns true.
        /// </summary>
        public bool PrepareDelete()
        {
            log.Debug("Метод PrepareDelete(), вход");

            var deleteQ = _query.Cast<IModifyingQuery2>();

            // Adds DELETE statements to _operationList and fills _columnNamesAndValues, whose
            // values RemoveUnusedParameters later treats as referenced.
            CreateParentDeleteQueries(deleteQ);

            var commandBuilder = new StringBuilder();
            if (null != _traceComments)
            {
                _sqlVendorHelper.WriteComments(commandBuilder, _traceComments);
            }

            if (_query is IDeleteQuery)
            {
                // The first ParentSeqQueries entry is skipped; only the second and later entries
                // produce UPDATE statements, appended after the DELETEs already in _operationList.
                var isFirst = true;
                foreach (IWriteQuery parentQuery in deleteQ.ParentSeqQueries)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        UpdateParentQuery(parentQuery);
                    }
                }
                // Only IDeleteQuery batches get a DECLARE section and variable rewriting; for
                // other modifying queries the DELETE text is used as generated.
                _sqlVendorHelper.WriteDeclareStatement(commandBuilder, _queryVariables, _command.Parameters);

                for (var i = 0; i < _operationList.Count; i++)
                {
                    foreach (var variable in _queryVariables)
                    {
                        _operationList[i] = _sqlVendorHelper.FixDeclaredVariables(_operationList[i], variable.Key);
                    }
                }
            }

            if (_operationList.Count > 1)
            {
                commandBuilder.Append(" BEGIN ");

                foreach (var operation in _operationList)
                {
                    commandBuilder.Append(operation + " ; ");
                }

                commandBuilder.Append(" END; ");
            }
            else
            {
                foreach (var operation in _operationList)
                {
                    commandBuilder.Append(operation);
                }
            }

            _command.CommandText = commandBuilder.ToString();

            RemoveUnusedParameters();

            log.Debug("Метод PrepareDelete(), выход");
            return true;
        }

        /// <summary>
        /// Builds a paged SELECT; the ReadViaTempTable hint hands over to PrepareSelectViaTable.
        /// Otherwise the steps below run in a fixed order: inherited constraints, then select list
        /// and ordering, forced referenced joins, WHERE, and finally FROM and modifiers.
        /// HandleJoins must follow every step that calls AddAttributeJoins, because it renders only
        /// the joins registered so far.
        /// </summary>
        public bool PrepareSelect()
        {
            if (_query.Hints.ReadViaTempTable)
            {
                return PrepareSelectViaTable();
            }

            log.Debug("Метод PrepareSelect(), вход");

            // With ForceStrictInheritance the entity's own root join is the FROM root; otherwise
            // FindNonOptionalRoot picks it by walking the parents.
            RootOrigin = _query.Hints.ForceStrictInheritance 
                ? _query.Entity.RootJoin
                : FindNonOptionalRoot(_query.Entity);

            // The root alias is registered before anything else so GetTableEntry can find its
            // short name when HandleJoins builds the FROM clause.
            AddJoinsWithShortJoins(RootOrigin.Alias , RootOrigin);

            SetConstraints();
            // HandleReadAttributes registers joins for the columns it selects or sorts on, and
            // HandleConstraint does the same for constrained columns.
            HandleReadAttributes();
            SetReferencedJoins();
            HandleConstraint();
            HandleJoins();
            HandleReadModifiers();

            var commandBuilder = new StringBuilder();
            if (null != _traceComments)
            {
                _sqlVendorHelper.WriteComments(commandBuilder, _traceComments);
            }
            // Order of parts: SELECT, optional modifier text, select list, FROM, then WHERE and
            // ORDER BY only when their builders are non-empty.
            commandBuilder.Append(" SELECT ");
            if (_selectModifier.Length > 0)
            {
                commandBuilder.Append(_selectModifier);
                commandBuilder.Append(' ');
            }
            commandBuilder.Append(_selectClause);
            commandBuilder.Append(" FROM ");
            commandBuilder.Append(_fromClause);

            if (_whereClause.Length > 0)
            {
                commandBuilder.Append(" WHERE ");
                commandBuilder.Append(_whereClause);
            }

            if (_orderClause.Length > 0)
            {
                commandBuilder.Append(" ORDER BY ");
                commandBuilder.Append(_orderClause);
            }

            var readQ = (IReadQuery)Query;
            // Paging is applied by the vendor helper from Count and StartFrom of the read query;
            // the builder itself writes no paging syntax.
            _command.CommandText = _sqlVendorHelper.WrapSelectForRowCount(commandBuilder.ToString(), readQ.Count, readQ.StartFrom);

            RemoveUnusedParameters();

            log.Debug("Метод PrepareSelect(), выход");
            return true;
        }

        /// <summary>
        /// Produces "id=&lt;ID&gt;,ph=&lt;physical user ID&gt;,s=&lt;SessionID&gt;" when either the
        /// user's ID or physical user ID is in tracedUsers, else null; a null argument also gives
        /// null. For ID 5, physical ID 7, session 9 and tracedUsers {7} the result is
        /// "id=5,ph=7,s=9".
        /// </summary>
        internal static string BuildTraceComments(IUserData userData, ICollection<long> tracedUsers)
        {
            if (userData == null || tracedUsers == null) 
            {
                return null;
            }

            if (tracedUsers.Contains(userData.ID) || tracedUsers.Contains(userData.PhysiсalUserID))
            {
                return string.Format("id={0},ph={1},s={2}", userData.ID, userData.PhysiсalUserID, userData.SessionID);
            }

            return null;
        }

        /// <summary>
        /// Two-step read. A separate builder first produces a keys-only SELECT that carries the
        /// paging and sort attributes. The main SELECT is then built without paging and restricted
        /// to keys found in the virtual table "t". The batch declares t, opens BEGIN, inserts the
        /// key query's rows into t, then adds the vendor batch select, the main select and END.
        /// </summary>
        private bool PrepareSelectViaTable()
        {
            log.Debug("Метод PrepareSelectViaTable(), вход");

            var origQuery = _query.Cast<IReadQuery>();
            var origEntity = _query.Entity;
            // создать подзапрос на выбор ключей по исходной сущности
            var keyOnlyQuery = MakeKeysOnlyQuery(origEntity, origQuery);

            // Same root choice as PrepareSelect. SetConstraints is not called here: the query's
            // constraint is applied inside the key query built just above, and the main select is
            // restricted by key instead.
            RootOrigin = _query.Hints.ForceStrictInheritance
                ? _query.Entity.RootJoin
                : FindNonOptionalRoot(_query.Entity);

            AddJoinsWithShortJoins(RootOrigin.Alias, RootOrigin);

            // Count and StartFrom are set to -1 while the main select is built, so paging belongs
            // to the key query alone; both are restored after CommandText is set.
            var backupCount = origQuery.Count;
            var backupStartFrom = origQuery.StartFrom;
            origQuery.Count = -1;
            origQuery.StartFrom = -1;

            HandleReadAttributes();

            // заменить ограничения на семейство с подзапросом
            MakeKeysOnlyConstraint(origEntity);

            HandleJoins();
            HandleReadModifiers();

            var sb = new StringBuilder();
            // The name "t" is shared by the declaration, the insert and the IN-select produced in
            // MakeKeysOnlyConstraint, so the three must stay in step.
            sb.AppendLine(_sqlVendorHelper.GenerateVirtualTableDeclaration("t"));
            sb.AppendLine(" BEGIN ");
            sb.Append(_sqlVendorHelper.GenerateVirtualTableInsert("t", keyOnlyQuery));
            sb.Append(_sqlVendorHelper.GenerateBatchSelect(_command, "cursor"));

            sb.Append(" SELECT ");
            if (_selectModifier.Length > 0)
            {
                sb.Append(_selectModifier);
                sb.Append(' ');
            }
            sb.Append(_selectClause);
            sb.Append(" FROM ");
            sb.Append(_fromClause);

            if (_whereClause.Length > 0)
            {
                sb.Append(" WHERE ");
                sb.Append(_whereClause);
            }
            if (_orderClause.Length > 0)
            {
                sb.Append(" ORDER BY ");
                sb.Append(_orderClause);
            }

            var readQuery = (IReadQuery) Query;
            // Count and StartFrom are read here, before the restore below, and " ;   END; " closes
            // the BEGIN opened above.
            _command.CommandText = string.Format("{0} ; {1} END; ",
                _sqlVendorHelper.WrapSelectForRowCount(sb.ToString(), readQuery.Count, readQuery.StartFrom), " ");

            origQuery.Count = backupCount;
            origQuery.StartFrom = backupStartFrom;

            log.Debug("Метод PrepareSelect(), выход");
            return true;
        }

        /// <summary>
        /// Reports whether a constraint tree touches any attribute with a CalculatedExpression.
        /// Groups are true if any member is; NOT passes its inner result through; attribute,
        /// IN-query and IN-function constraints test their own attribute. Filter constraints are
        /// translated and examined again, or give false if they stay filters. Null and other types
        /// give false; recursionLevel only limits logging to the outermost call.
        /// </summary>
        internal static bool CheckCalculatedParametersInConstraint(IConstraint constraint, IServerEntity entity, IFilterManager _filterManager, int recursionLevel = 0)
        {
            if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), вход");

            if (constraint as IGroupConstraint != null)
            {
                var groupConstraint = constraint as IGroupConstraint;
                // Returns on the first member that is true; a group with no true member falls
                // through to the remaining type checks and ends with false.
                foreach (var subConstraint in groupConstraint.SubConstraints)
                    if (CheckCalculatedParametersInConstraint(subConstraint, entity, _filterManager, recursionLevel + 1))
                    {
                        if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
                        return true;
                    }

            }
            if (constraint as INotConstraint != null)
            {
                var result = CheckCalculatedParametersInConstraint((constraint as INotConstraint).SubConstraint, entity, _filterManager, recursionLevel + 1);
                if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
                return result;
            }
            if (constraint as IAttributeConstraint != null)
            {
                var attr = ((constraint as IAttributeConstraint).Attribute) as IServerAttribute;
                var result = !string.IsNullOrEmpty(attr.CalculatedExpression);
                if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
                return result;
            }
            if (constraint as IFilterConstraint != null)
            {
                // TranslateFilterConstraint may return another filter constraint, which this check
                // cannot look into, so it is counted as having no calculated attribute.
                constraint = _filterManager.TranslateFilterConstraint(constraint as IFilterConstraint, entity);
                if (constraint is IFilterConstraint)
                {
                    log.Debug("Метод CheckCalculatedParametersInConstraint(), получили ограничение фильтра");
                    if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");

                    return false;
                }
                var result = CheckCalculatedParametersInConstraint(constraint, entity, _filterManager, recursionLevel + 1);
                if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
                return result;
            }
            if (constraint as IInQueryConstraint != null)
            {
                var attr = (constraint as IInQueryConstraint).Attribute as IServerAttribute;
                var result = !string.IsNullOrEmpty(attr.CalculatedExpression);
                if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
                return result;
            }
            if (constraint as IInFunctionConstraint != null)
            {
                var attr = (constraint as IInFunctionConstraint).Attribute as IServerAttribute;
                var result = !string.IsNullOrEmpty(attr.CalculatedExpression);
                if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
                return result;
            }

            if (recursionLevel == 0) log.Debug("Метод CheckCalculatedParametersInConstraint(), выход");
            return false;
        }

        /// <summary>
        /// Restricts the main select of PrepareSelectViaTable to keys stored in "t": the entity's
        /// single model key is joined and the condition becomes "&lt;alias&gt;.&lt;key column&gt;
        /// IN ( &lt;select from t&gt; )". AppendConstraint adds nothing when the query's Constraint
        /// is null.
        /// </summary>
        private void MakeKeysOnlyConstraint(IServerEntity entity)
        {
            var key = AddAttributeJoins(entity.SingleModelKey, string.Empty, null, null, null, false);
            var keyEntry = GetColumnEntry(entity.SingleModelKey.Column, key);

            var sql = keyEntry + AddSpace("IN") + InvolveInBracket(_sqlVendorHelper.GenerateInVirtualTableSelect("t"));
            AppendConstraint(sql);
        }

        /// <summary>
        /// Builds the key query's SQL for PrepareSelectViaTable through a separate builder on the
        /// same command, so its parameters land in the shared collection. The key query reads the
        /// same entity under the same constraint and paging and keeps each sort attribute of the
        /// source query once. The model key is always selected.
        /// </summary>
        private string MakeKeysOnlyQuery(IServerEntity entity, IReadQuery sourceQuery)
        {
            var readQuery = Provider.DataManager.CreateReadQuery(entity, _query.Constraint);
            readQuery.SetHints(Query.Hints);
            // Without clearing this hint the nested builder would take the temp-table route again
            // and recurse without end.
            readQuery.Hints.ReadViaTempTable = false;

            readQuery.StartFrom = sourceQuery.StartFrom;
            readQuery.Count = sourceQuery.Count;

            IServerAttribute sel = entity.SingleModelKey;
            sel = (AdjustReferenceAttribute(sel) ?? entity.SingleModelKey);

            // Names are compared case-insensitively, so sort entries "Title" and "TITLE" add one
            // attribute.
            var selected = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var attr in sourceQuery.Attributes)
            {
                if (attr.SortMode != SortModes.None && selected.Add(attr.Attribute.Name))
                {
                    // When a sort attribute is the key itself, the key is added once with that
                    // sort mode and in the result, and sel is cleared so it is not added again
                    // below. Other sort attributes are added only for ordering, not as result
                    // columns.
                    if (sel != null && String.Compare(attr.Attribute.Name, sel.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        readQuery.AddAttribute(sel, attr.SortMode, true);
                        sel = null;
                    }
                    else
                    {
                        readQuery.AddAttribute(attr.Attribute, attr.SortMode, false);
                    }
                }
            }

            if (sel != null)
            {
                readQuery.AddAttribute(sel);
            }

            // When the constraint refers to a calculated attribute, every source attribute is
            // added unsorted and the nested builder is told to register joins for all of them in
            // SetReferencedJoins.
            var useParamSource = CheckCalculatedParametersInConstraint(sourceQuery.Constraint, readQuery.Entity, _filterManager);
            if (useParamSource)
            {
                foreach (var extra in sourceQuery.Attributes)
                {
                    readQuery.AddAttribute(extra.Attribute, SortModes.None, false);
                }
            }

            var request = new DataRequest(_request.Action, readQuery, (DataSet)null);
            request.userData = _request.userData;

            var sqlBuilder = Provider.CreateSqlBuilder(request, _command, _resolver, _filterManager, _fullTextSearchProvider, _operationRightProvider);
            sqlBuilder.ForceReferencedJoins = useParamSource;
            if (!sqlBuilder.PrepareSelect())
            {
                throw new SqlBuilderException("Запрос типа INQUERY не был построен", log);
            }

            var subQuery = sqlBuilder.Command.CommandText;
            return subQuery;
        }
        
        /// <summary>
        /// Counts matching rows with the same root, inherited constraints, joins and WHERE as
        /// PrepareSelect, but without referenced joins, modifiers, ORDER BY or paging.
        /// HandleReadAttributes still runs so the joins needed by attributes appear in FROM; the
        /// select list it builds is not emitted.
        /// </summary>
        public bool PrepareSelectCount()
        {
            log.Debug("Метод PrepareSelectCount(), вход");

            RootOrigin = _query.Hints.ForceStrictInheritance
                ? _query.Entity.RootJoin
                : FindNonOptionalRoot(_query.Entity);

            AddJoinsWithShortJoins(RootOrigin.Alias, RootOrigin);

            SetConstraints();
            HandleReadAttributes();
            HandleConstraint();
            HandleJoins();

            var commandBuilder = new StringBuilder();
            if (null != _traceComments)
            {
                _sqlVendorHelper.WriteComments(commandBuilder, _traceComments);
            }

            commandBuilder.Append(" SELECT ");
            // CountDistinct counts the first read attribute by its quoted Name without a table
            // alias, so the query needs at least one attribute; for Name Code the text is
            // count(distinct "Code") as COUNT.
            if (_query.Hints.CountDistinct)
            {
                var rq = _query.Cast<IReadQuery>();
                commandBuilder.Append("count" + "(distinct ");
                commandBuilder.Append(string.Format("\"{0}\"", rq.Attributes[0].Attribute.Name));
                commandBuilder.Append(") as COUNT");
            }
            else
            {
                commandBuilder.Append("count(1) as COUNT");
            }
            commandBuilder.Append(" FROM ");
            commandBuilder.Append(_fromClause.ToString());

            if (_whereClause.Length > 0)
            {
                commandBuilder.Append(" WHERE " + _whereClause.ToString());
            }

            _command.CommandText = commandBuilder.ToString();

            RemoveUnusedParameters();

            log.Debug("Метод PrepareSelectCount(), выход");
            return true;
        }

        /// <summary>
        /// Builds an UPDATE batch. Sequential parents flagged ForCreate are inserted first;
        /// UpdateParentQuery then emits UPDATEs for non-create parents and for this query, parents
        /// before children. The result is always wrapped in BEGIN ... END, even for one statement,
        /// and carries no trace comments. Always returns true.
        /// </summary>
        public bool PrepareUpdate()
        {
            log.Debug("Метод PrepareUpdate(), вход");

            var writeQuery = (IWriteQuery)_query;
            foreach (IModifyingQuery2 parentQuery in writeQuery.ParentSeqQueries)
            {
                var seqQuery = parentQuery as IWriteQuery;
                if (seqQuery.ForCreate)
                {
                    HandleCreateQuery(seqQuery);
                }
            }

            // UpdateParentQuery appends no statement when the query has no column values left
            // after its attributes are filtered.
            UpdateParentQuery(writeQuery);

            var commandBuilder = new StringBuilder();
            _sqlVendorHelper.WriteDeclareStatement(commandBuilder, _queryVariables, _command.Parameters);

            for (var i = 0; i < _operationList.Count; i++)
            {
                foreach (var variable in _queryVariables)
                {
                    _operationList[i] = _sqlVendorHelper.FixDeclaredVariables(_operationList[i], variable.Key);
                }
            }
            commandBuilder.Append(" BEGIN ");

            foreach (var operation in _operationList)
            {
                commandBuilder.Append(operation + " ; ");
            }

            commandBuilder.Append(" END; ");

            _command.CommandText = commandBuilder.ToString();

            RemoveUnusedParameters();

            log.Debug("Метод PrepareUpdate(), выход");

            return true;
        }
        
        /// <summary>
        /// Collects referenced names: the result parameter in both forms, every INSERT/UPDATE
        /// value, and key and object-ID holders marked InUse. It then removes from
        /// Command.Parameters every object-ID holder and _unusedParameters entry not in that set.
        /// Object-ID holders are visited in dictionary order and InUse ones join the set as they
        /// are met.
        /// </summary>
        private void RemoveUnusedParameters()
        {
            // Удаляем все неиспользованные параметры: в зависимости от логики
            // выполняемого запроса часть добавленных параметров может остаться неиспользованной.
            var used = new HashSet<string>();
            // ResultParameterName is set by CalculateNestedQuery for auto-increment keys; both the
            // bare name and its SQL insertion form are protected.
            if (_request.ResultParameterName != null)
            {
                used.Add(_request.ResultParameterName);
                var assignment = _sqlVendorHelper.GetParameterInsertion(_request.ResultParameterName);
                used.Add(assignment);
            }

            foreach (var column in _columnNamesAndValues.Values)
            {
                used.Add(column);
            }
            foreach (var item in _keys2parameters.Values.Where(k => k.InUse))
            {
                used.Add(item.Value);
            }
            foreach (var item in _objStrGuid.Values)
            {
                if (item.InUse)
                {
                    used.Add(item.Value);
                    continue;
                }

                if (used.Contains(item.Value))
                {
                    continue;
                }
                log.DebugFormat("Remove unused id: {0}", item);
                SafeRemoveParameter(Command.Parameters, item.Value);
            }

            foreach (var item in _unusedParameters)
            {
                if (!used.Contains(item))
                {
                    log.DebugFormat("Remove unused prm: {0}", item);
                    SafeRemoveParameter(Command.Parameters, item);
                }
            }
        } 

        /// <summary>
        /// Translates a SQL-side name to the collection key through GetCollectionParameterName and
        /// removes that parameter; a name that is not present is ignored.
        /// </summary>
        private void SafeRemoveParameter(IDataParameterCollection parameters, string name)
        {
            var idx = parameters.IndexOf(_sqlVendorHelper.GetCollectionParameterName(name));
            if (idx >= 0)
            {
                parameters.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Emits a database method invocation: BuildMethodCall with callFunction false, so
        /// parameter names are included, then the vendor wrapper adds trace comments. Parameters
        /// nothing references are pruned afterwards.
        /// </summary>
        public void PrepareCall()
        {
            log.Debug("PrepareCall, вход");

            var callQuery = (ICallQuery)_query;
            var method = BuildMethodCall((IDatabaseMethod)callQuery.Method, callQuery.Arguments, false);

            _command.CommandText = _sqlVendorHelper.WrapMethodCall(method, _traceComments);

            RemoveUnusedParameters();

            log.Debug("PrepareCall, выход");
        }

        /// <summary>
        /// Reads the UseParametrizedQueries setting, default true, and logs the chosen mode; it
        /// runs once, from the static initializer of _useParameters.
        /// </summary>
        private static bool ReadParameterUsage()
        {
            var useParameters = AppSettingsHelper.GetAppSettingsBool("UseParametrizedQueries", true);
            log.FatalFormat("SqlBuilder: форсированное использование параметеризованных запросов: {0}", useParameters ? "ON" : "OFF");
            return useParameters;
        }

        #endregion

        #region Поля и свойства.

        #region Реализация ISqlBuilder


        /// <summary>
        /// "_N" when Hints.SerialNumber is positive, otherwise empty; passed to the vendor's
        /// variable-name generators. SerialNumber 3 gives "_3".
        /// </summary>
        public string Suffix { get { return _suffix; } }

        protected IDataProvider Provider { get { return _provider; } }
        public IDbCommand Command { get { return _command; } }
        protected DataRequest Request { get { return _request; } }
        protected IMacroResolver Resolver { get { return _resolver; } }
        protected IValueWrapper Wrapper { get { return _sqlVendorHelper.Wrapper; } }

        /// <summary>
        /// Set by MakeInQueryConstraintSql on the nested builder; AppendToSelect then stops adding
        /// items after the first, so plain attributes yield a single-column subquery.
        /// </summary>
        public bool IsForInConstraint { get; set; }
        /// <summary>
        /// Set by MakeKeysOnlyQuery when the constraint uses calculated attributes;
        /// SetReferencedJoins does nothing unless it is true.
        /// </summary>
        public bool ForceReferencedJoins { get; set; }

        #endregion

        #region Реализация IJoinStructure
        /// <summary>
        /// Full join aliases in registration order; AddJoins registers a join's FromJoin before the
        /// join, so each alias appears after the alias it hangs from.
        /// </summary>
        public IList<String> JoinList { get { return _joinList; } }

        /// <summary>
        /// Keyed by full alias, which is the attribute path prefix plus the join's own alias, so
        /// the same table reached through two references gets two entries.
        /// </summary>
        public IDictionary<string, IJoin> Joins { get { return _joins; } }

        /// <summary>
        /// Maps a join alias to the alias it is joined from; NeedsOuterJoin walks these links
        /// upward.
        /// </summary>
        public IDictionary<string, string> FromAliases { get { return _fromAliases; } }

        public IQuery Query { get { return _query; } }

        /// <summary>
        /// HandleJoins replaces this builder with one seeded by the root table; UpdateParentQuery
        /// replaces it with the target table name.
        /// </summary>
        public StringBuilder FromClause { get { return _fromClause; } protected set { _fromClause = value; } }

        public IJoin RootOrigin
        {
            get { return _originRootJoin; }
            set { _originRootJoin = value; }
        }

        public StringBuilder WhereClause { get { return _whereClause; } }

        /// <summary>
        /// Per-builder copy of the static setting, switched off for queries with the
        /// NonParameterized hint.
        /// </summary>
        public bool UseParameters { get { return _useParametersLocal; } }
        #endregion

        #endregion

        #region Поля
        /// <summary>
        /// Константа максимальной длины строки
        /// </summary>
        private const int LengthLimit = 30;
        /// <summary>
        /// Fallback for OutStringLength, top bucket of GetCardinailty, and the value cast to
        /// DataTypes for FLEXIBLECARD array parameters.
        /// </summary>
        private const int DefaultOutStringLength = 1000;
        /// <summary>
        /// Lazily loaded cache behind OutStringLength; 0 means the setting has not been read yet.
        /// </summary>
        private static int _outStringLength;

        /// <summary>
        /// Clause builders filled by the Handle methods and joined by the Prepare methods; no
        /// Prepare method clears them first.
        /// </summary>
        private readonly StringBuilder _selectClause = new StringBuilder();
        private readonly StringBuilder _selectModifier = new StringBuilder();
        /// <summary>
        /// Not readonly because UpdateParentQuery replaces _fromClause and empties both builders
        /// after each UPDATE statement.
        /// </summary>
        private StringBuilder _fromClause = new StringBuilder();
        private StringBuilder _whereClause = new StringBuilder();
        private readonly StringBuilder _orderClause = new StringBuilder();
        /// <summary>
        /// Pairs of attribute name and ORDER BY item, kept without duplicates and sorted by name
        /// before they are written to _orderClause.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _orderReader = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, IJoin> _joins = new Dictionary<string, IJoin>();
        private readonly Dictionary<string, string> _fromAliases = new Dictionary<string, string>();
        private readonly List<String> _joinList = new List<string>();
        // alias short
        private readonly Dictionary<string, string> _joinsShortNames = new Dictionary<string, string>();
        /// <summary>
        /// Attributes already placed in the select list or the column/value map, preventing a
        /// second entry for the same attribute object. Create and update handling clear it on entry
        /// and exit.
        /// </summary>
        private readonly HashSet<IDataMember> _selectAttributesSet = new HashSet<IDataMember>();
        /// <summary>
        /// Calculated attributes already emitted as "expression AS name", tracked apart from the
        /// plain select set.
        /// </summary>
        private readonly HashSet<IDataMember> _selectCalcAttributesSet = new HashSet<IDataMember>();
        /// <summary>
        /// Variables to declare, name to type, kept sorted by name; filled by stored-function and
        /// nested-query handling.
        /// </summary>
        private readonly SortedList<string, DataTypes> _queryVariables = new SortedList<string, DataTypes>();
        /// <summary>
        /// Statements of the batch in emission order: inserts, deletes, updates and variable
        /// assignments.
        /// </summary>
        private readonly List<string> _operationList = new List<string>();

        /// <summary>
        /// Attribute name to the variable or parameter holding its computed value. It resolves
        /// %Attribute=...% dependencies, and RemoveUnusedParameters keeps its InUse entries. Adding
        /// a second entry for one attribute name throws ArgumentException.
        /// </summary>
        private readonly Dictionary<string, IDHolder> _keys2parameters = new Dictionary<string, IDHolder>();

        /// <summary>
        /// Quoted column to SQL value for the INSERT or UPDATE being built; cleared per query, and
        /// its values count as referenced when parameters are pruned.
        /// </summary>
        private readonly Dictionary<string, string > _columnNamesAndValues = new Dictionary<string, string>();
        /// <summary>
        /// Key values saved by SaveObjectID, keyed by attribute Column; ObjStrValue reads them for
        /// %ParentID%, AddedJoin columns and child key columns.
        /// </summary>
        private readonly Dictionary<string, IDHolder> _objStrGuid = new Dictionary<string, IDHolder>();
        /// <summary>
        /// Candidate parameter and variable names for removal; each is removed only if it is not
        /// found referenced at pruning time.
        /// </summary>
        private readonly List<string> _unusedParameters = new List<string>();
        private readonly IDbCommand _command;
        private readonly IDataProvider _provider;
        private readonly DataRequest _request;
        private readonly IMacroResolver _resolver;
        private readonly IQuery _query;
        protected readonly ISqlVendorHelper _sqlVendorHelper;
        protected readonly IUnicodeHelper _unicodeHelper;
        private readonly string _suffix;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once when the type is initialized; later changes to the setting are not seen by
        /// this field.
        /// </summary>
        private static bool _useParameters = ReadParameterUsage();

        private bool _useParametersLocal;
        /// <summary>
        /// Allocator with prefix "V" for attribute values and constraint parameters.
        /// </summary>
        private readonly IParameterAllocator _allocator;
        /// <summary>
        /// Separate allocator with prefix "E", used by BuildMethodCall for method arguments.
        /// </summary>
        private ParameterAllocator _execParameterAllocator;
        private IFilterManager _filterManager;
        private AttributeMacroProvider _filterAttrMacroProvider;
        private IFullTextSearchProvider _fullTextSearchProvider;
        private IOperationRightProvider _operationRightProvider;
        private IJoin _originRootJoin;
        #endregion

        #region Конструкторы
        /// <summary>
        /// Captures the request's query and collaborators, computes the variable suffix and applies
        /// the NonParameterized hint over the static setting. It creates the "V" and "E" allocators
        /// on the shared command and prepares trace comments once for the request user.
        /// </summary>
        protected SqlBuilder(DataRequest request,
            IDbCommand command,
            IMacroResolver resolver,
            IDataProvider provider,
            ISqlVendorHelper sqlVendorHelper,
            IUnicodeHelper unicodeHelper,
            IFilterManager filterManager,
            IFullTextSearchProvider fullTextSearchProvider,
            IOperationRightProvider operationRightProvider,
            ICollection<long> tracedUsers
            )
        {
            log.Debug("Конструктор SqlBuilder, вход");

            _useParametersLocal = _useParameters;

            _query = request.Query;
            _request = request;
            _filterManager = filterManager;
            _fullTextSearchProvider = fullTextSearchProvider;
            _operationRightProvider = operationRightProvider;
            _command = command;
            _resolver = resolver;
            _provider = provider;
            _sqlVendorHelper = sqlVendorHelper;
            _unicodeHelper = unicodeHelper;
            _suffix = _query.Hints.SerialNumber > 0 ? "_" + _query.Hints.SerialNumber : string.Empty;

            if (_query.Hints.NonParameterized)
            {
                log.Debug("SqlBuilder. Query зафорсировала непараметризованные запросы");
                _useParametersLocal = false;
            }
            
            _allocator = new ParameterAllocator("V", _command, _provider, _sqlVendorHelper, this);
            _filterAttrMacroProvider = new AttributeMacroProvider(this);
            _execParameterAllocator = new ParameterAllocator("E", _command, Provider, _sqlVendorHelper, this);
            _traceComments = BuildTraceComments(request.userData, tracedUsers);

            log.Debug("Конструктор SqlBuilder, выход");
        }

        #endregion

        #region Обработка create/insert

        /// <summary>
        /// Depth-first over ParentSeqQueries, so every ancestor's INSERT precedes the descendant's
        /// and keys saved by ancestors exist when the descendant's values are computed.
        /// _columnNamesAndValues is rebuilt per call, so each INSERT holds only its own columns.
        /// </summary>
        private void HandleCreateQuery(IWriteQuery query)
        {
            log.Debug("HandleCreateQuery, вход");

            foreach (IWriteQuery parentQuery in query.ParentSeqQueries)
            {
                HandleCreateQuery(parentQuery);
            }


            HandleCreateAttributes(query);

            var columns = BuildExpressionWithComma(_columnNamesAndValues.Keys);
            var values = BuildExpressionWithComma(_columnNamesAndValues.Values);

            // For table T with columns "A" and "B" valued p1 and p2 the statement reads INSERT
            // INTO T ( "A", "B" ) VALUES ( p1, p2 ), padded with spaces.
            var insertText =
                AddSpace(" INSERT INTO " + query.Table + InvolveInBracket(columns) + " VALUES " + InvolveInBracket(values));

            _operationList.Add(insertText);

            // The ID attribute entry the vendor helper filters out of the column list is still
            // computed here, only for its effects on saved keys and variables; its text is
            // discarded.
            var filteredID = _sqlVendorHelper.FilterIDForParentQuery(query);
            if (null != filteredID)
            {
                CalculatedValue(query, filteredID);
            }
            log.Debug("HandleCreateQuery, выход");
        }


        /// <summary>
        /// Fills _columnNamesAndValues for one INSERT. The AddedJoin column comes first, valued
        /// with the entity's saved key; attributes follow in OrderAttributes order when given,
        /// otherwise in Attributes order. A first pass gives reference attributes that point by
        /// parent field a subselect value. A second pass adds entries, skipping ID attributes the
        /// vendor helper filters.
        /// </summary>
        private void HandleCreateAttributes(IWriteQuery query)
        {

            log.Debug("Метод HandleCreateAttributes(), вход");

            _columnNamesAndValues.Clear();
            _selectAttributesSet.Clear();

            var entity = query.Entity;

            if (null != query.AddedJoin)
            {
                // ObjStrValue marks the saved key as used; if no key was saved the value stored
                // here is null.
                var column = query.AddedJoin.ToColumn;
                var columnEntry = GetSqlIdentifier(column);
                var value = ObjStrValue(entity.SingleDatabaseKey);

                _columnNamesAndValues.Add(columnEntry, value);
            }

            if (null != query.OrderAttributes && query.OrderAttributes.Count > 0)
            {
                // Iterates a copy because ReplaceAttributeEntry removes and re-adds entries of
                // query.Attributes inside the loop.
                foreach (var sortedAttributeName in query.OrderAttributes.ToList())
                {
                    var attEntry = GetAttribute(sortedAttributeName, query);
                    if (attEntry.Attribute is ReferenceAttribute)
                    {
                        var reference = attEntry.Attribute as ReferenceAttribute;
                        if (!String.IsNullOrEmpty(reference.ParentFieldName))
                        {
                            // NOTE: Вычисляем значение для каждого атрибута 
                            // отдельной командой SELECT-запроса.
                            var substitude = AdjustReferencingAttributes(reference,
                                                                         query.Attributes[sortedAttributeName].Value);

                            ReplaceAttributeEntry(query, sortedAttributeName, substitude);
                        }
                    }
                }

                foreach (var sortedAttributeName in query.OrderAttributes)
                {
                    var attEntry = GetAttribute(sortedAttributeName, query);
                    var att = attEntry.Attribute;

                    if (!_sqlVendorHelper.IsIDAttributeToFilter(att, entity))
                    {
                        AddAttrEntry(attEntry, query);
                    }
                }
            }
            else
            {
                foreach (var attEntry in query.Attributes.ToList())
                {
                    if (attEntry.Attribute is ReferenceAttribute)
                    {
                        var reference = attEntry.Attribute as ReferenceAttribute;
                        if (!String.IsNullOrEmpty(reference.ParentFieldName))
                        {
                            // NOTE: Вычисляем значение для каждого атрибута 
                            // отдельной командой SELECT-запроса.
                            var subsitude = AdjustReferencingAttributes(reference,
                                                                        query.Attributes[attEntry.Attribute.Name].Value);

                            ReplaceAttributeEntry(query, attEntry.Attribute.Name, subsitude);
                        }
                    }
                }

                foreach (var attEntry in query.Attributes)
                {
                    var att = attEntry.Attribute;

                    if (!_sqlVendorHelper.IsIDAttributeToFilter(att, entity))
                    {
                        AddAttrEntry(attEntry, query);
                    }
                }
            }
          
            _selectAttributesSet.Clear();

            log.Debug("Метод HandleCreateAttributes(), выход");
        }

        /// <summary>
        /// Adds one attribute's column and value when the entry is in the result and not yet
        /// present. The value is computed before the duplicate check, so its side effects happen
        /// even when the column already exists. A duplicate value that is a variable or parameter
        /// is listed for pruning; RegistrationNumber values pass through
        /// AdjustVendorSpecificSymbols.
        /// </summary>
        private void AddAttrEntry(IAttributeEntry<IServerAttribute> attrEntry, IWriteQuery query)
        {
            var att = attrEntry.Attribute;

            if (attrEntry.IncludeInResult)
            {
                if (!_selectAttributesSet.Contains(att))
                {
                    var columnEntry = GetSqlIdentifier(att.Column);
                    var value = CalculatedValue(query, attrEntry);

                    if (((IMember)att).Name == "RegistrationNumber")
                    {
                        value = _sqlVendorHelper.AdjustVendorSpecificSymbols(value);
                    }
                    if (!_columnNamesAndValues.ContainsKey(columnEntry))
                    {
                        _columnNamesAndValues.Add(columnEntry, value);
                        _selectAttributesSet.Add(att);
                    }
                    else
                    {
                        if (IsVariableOrParameter(value))
                        {
                            _unusedParameters.Add(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-adds the attribute as trusted with source LOCALDATABASE, keeping its sort mode and
        /// result flag. Because the source is no longer Client, GetCalculateValueStrategy later
        /// picks a non-client strategy, and those include subquery handling.
        /// </summary>
        private void ReplaceAttributeEntry(IModifyingQuery query, string attributeName, object value)
        {
            var attrEntry = query.Attributes[attributeName];
            var includeInResult = attrEntry.IncludeInResult;
            var includeInFilter = attrEntry.SortMode;
            var attr = attrEntry.Attribute;
            query.RemoveAttribute(attr);
            query.AddTrustedAttribute(attr, includeInFilter, includeInResult, value, ValueSource.LOCALDATABASE);
        }

        #endregion

        #region Обработка delete

        /// <summary>
        /// Adds a DELETE on the query's root table whose WHERE is the AND of "column = value" over
        /// every attribute in the result, then recurses into ParentQuery, so a child's DELETE
        /// precedes its parent's. Included references pointing by parent field that do not store
        /// the model key first get a subselect value.
        /// </summary>
        private void CreateParentDeleteQueries(IModifyingQuery2 query)
        {
            log.Debug("Метод CreateParentQueryDelete(), вход");

            var tableName = query.Entity.RootJoin.Table;
            var changedEntryBuffer = new StringBuilder();

            foreach (var attrEntry in query.Attributes.ToList())
            {
                if (attrEntry.IncludeInResult && attrEntry.Attribute is ReferenceAttribute)
                {
                    var reference = attrEntry.Attribute as ReferenceAttribute;
                    if (!String.IsNullOrEmpty(reference.ParentFieldName) && !reference.ColumnIsModelKey)
                    {
                        // NOTE: Вычисляем значение для каждого атрибута
                        // отдельной командой SELECT-запроса.
                        var subsitude = AdjustReferencingAttributes(reference,
                                                                    query.Attributes[attrEntry.Attribute.Name].Value);
                        ReplaceAttributeEntry(query, attrEntry.Attribute.Name, subsitude);
                    }
                }
            }

            foreach (var attrEntry in query.Attributes)
            {
                var attribute = attrEntry.Attribute;
                if (attrEntry.IncludeInResult)
                {
                    var columnEntry = GetSqlIdentifier(attribute.Column);
                    var columnValue = CalculatedValue(query, attrEntry);
                    // The indexer overwrites earlier values of the same column; the map is not
                    // cleared here, so values from every level of the recursion stay in it and
                    // count as referenced when parameters are pruned.
                    _columnNamesAndValues[columnEntry] = columnValue;

                    changedEntryBuffer.Append(columnEntry);
                    changedEntryBuffer.Append(AddSpace("="));
                    changedEntryBuffer.Append(columnValue);
                    changedEntryBuffer.Append(" AND ");
                }
            }

            // Drops the trailing " AND ": "A = 1 AND B = 2 AND " becomes "A = 1 AND B = 2".
            if (changedEntryBuffer.Length >= " AND ".Length)
            {
                changedEntryBuffer.Replace(" AND ", string.Empty,
                    changedEntryBuffer.Length - " AND ".Length, " AND ".Length);
            }

            var commandText = AddSpace(" DELETE " + " FROM " + tableName + " WHERE " +
                                       changedEntryBuffer.ToString());
            _operationList.Add(commandText);

            if (null != query.ParentQuery)
            {
                CreateParentDeleteQueries(query.ParentQuery);
            }

            log.Debug("Метод CreateParentQueryDelete(), выход");
        }

        #endregion

        #region Обработка создания и обновления

        /// <summary>
        /// Selects the value strategy for the entry (see GetCalculateValueStrategy) and returns its
        /// SQL text.
        /// </summary>
        private string CalculatedValue(IQuery query, IAttributeEntry<IServerAttribute> attributeEntry)
        {
            var strategy = GetCalculateValueStrategy(attributeEntry, query);
            return strategy.Calculate();
        }

        /// <summary>
        /// Used for the key value inside the subselect built by AdjustReferencingAttributes: a
        /// parameter when parameters are on, otherwise a literal.
        /// </summary>
        private object CalculateSimpleValue(IServerAttribute attribute, object value)
        {
            var strategy = GetCalculateSimpleValueStrategy(attribute, value);
            return strategy.Calculate();
        }


        /// <summary>
        /// Strips one level of SQL string quoting and unescapes doubled quotes: 'O''Brien' gives
        /// O'Brien, N'abc' gives abc. Anything else, including null, empty and a lone quote, is
        /// returned as is.
        /// </summary>
        private static string Unwrap(string sqlString)
        {
            if (string.IsNullOrEmpty(sqlString))
            {
                return sqlString;
            }
            if (sqlString.Length >= 2 && sqlString.StartsWith("'") && sqlString.EndsWith("'"))
            {
                return sqlString.Substring(1, sqlString.Length - 2).Replace("''", "'");
            }
            if (sqlString.Length >= 3 && sqlString.StartsWith("N'") && sqlString.EndsWith("'"))
            {
                return sqlString.Substring(2, sqlString.Length - 3).Replace("''", "'");
            }
            return sqlString;
        }

        /// <summary>
        /// Same quoting test as Unwrap without changing the text: 'x' and N'x' count as wrapped, x
        /// and a lone quote do not.
        /// </summary>
        private static bool IsWrapped(string sqlString)
        {
            if (string.IsNullOrEmpty(sqlString))
            {
                return false;
            }
            if (sqlString.Length >= 2 && sqlString.StartsWith("'") && sqlString.EndsWith("'"))
            {
                return true;
            }
            if (sqlString.Length >= 3 && sqlString.StartsWith("N'") && sqlString.EndsWith("'"))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Value for an empty string in the inline strategy: String, ID, BLOB and any unlisted type
        /// give an empty SQL string '', the other listed types give NULL.
        /// </summary>
        private static string GetDefaultValue(IServerAttribute attribute)
        {
            switch (attribute.PhysicalType)
            {
                case DataTypes.String:
                case DataTypes.ID:
                case DataTypes.BLOB:
                    return "''";
                case DataTypes.Text:
                case DataTypes.Date:
                case DataTypes.Numeric:
                case DataTypes.DateTime:
                case DataTypes.ENUM:
                case DataTypes.Bool:
                case DataTypes.GUID:
                case DataTypes.Str32:
                    return "NULL";
                default:
                    return "''";
            }
        }

        /// <summary>
        /// Replaces a reference value with a SELECT reading the referenced field of the row whose
        /// key equals the value: " SELECT &lt;referenced column&gt; FROM &lt;table&gt; WHERE
        /// &lt;key column&gt; = &lt;value&gt;". The inline strategy finds the standalone SELECT in
        /// this text and stores its result in a declared variable, one statement per such
        /// attribute.
        /// </summary>
        private object AdjustReferencingAttributes(ReferenceAttribute attribute, object attrVal)
        {
            // NOTE: правильно было-бы сначала построить скелет SQL-запроса
            // в виде иерархии JOIN, а потом снова проитерировать иерархию и
            // корректно вычислить SQL-значения для каждого аттрибута.
            // Пока же нам приходится вычислять столько запросов сколько есть
            // ссылающихся атрибутов.

            const string referencingValueQueryTemplate = " SELECT {0} FROM {1} WHERE {2} = {3}";

            var referenceColumn = _sqlVendorHelper.WrapColumnNames(attribute.ReferencedField.Column);
            var referencedTable = attribute.Entity.RootJoin.Table;
            var referencedPrimaryColumn = _sqlVendorHelper.WrapColumnNames(attribute.Entity.SingleDatabaseKey.Column);

            // In parameter mode this allocates a parameter on the command, so the subselect
            // carries a parameter name instead of the literal key.
            var primaryAttributeValue = CalculateSimpleValue(attribute.Entity.SingleDatabaseKey, attrVal);

            var referencingValueQuery = string.Format(referencingValueQueryTemplate,
                                                      referenceColumn,
                                                      referencedTable,
                                                      referencedPrimaryColumn,
                                                      primaryAttributeValue);
            return referencingValueQuery;
        }

        #endregion

        /// <summary>
        /// The "V" allocator; constraint and value strategies create their parameters through it.
        /// </summary>
        public IParameterAllocator Allocator { get { return _allocator; } }

        /// <summary>
        /// Returns the saved key text for an attribute and marks it as used so
        /// RemoveUnusedParameters keeps it; null when nothing was saved.
        /// </summary>
        private string ObjStrValue(IServerAttribute attribute)
        {
            var holder = FindObjStrValue(attribute);
            if (null == holder)
            {
                return null;
            }
            holder.InUse = true;
            return holder.Value;
        }

        /// <summary>
        /// Looks up a saved key first by ParentFieldName, then by Column, then recursively through
        /// the single model key of the owner's first parent. When none is found a warning is logged
        /// and null is returned.
        /// </summary>
        private IDHolder FindObjStrValue(IServerAttribute attribute)
        {
            IDHolder value;

            if (!String.IsNullOrEmpty(attribute.ParentFieldName) && _objStrGuid.ContainsKey(attribute.ParentFieldName))
            {
                value = _objStrGuid[attribute.ParentFieldName];
            }
            else if (_objStrGuid.ContainsKey(attribute.Column))
            {
                value = _objStrGuid[attribute.Column];
            }
            else
            {
                var primaryAttribute = SearchParentID(attribute);
                if (null != primaryAttribute)
                {
                    value = FindObjStrValue(primaryAttribute);
                    if (null != value)
                    {
                        return value;
                    }
                }
                log.WarnFormat("Значение атрибута {0}.{1} не найдено в списке _objStrGuid", attribute.Owner, attribute.Name);
                return null;
            }
            return value;
        }

        /// <summary>
        /// Only the first parent is considered, and only when it has exactly one model key.
        /// </summary>
        private static IServerAttribute SearchParentID(IServerAttribute attribute)
        {
            if (attribute.Owner.Parents != null)
            {
                var parentEntity = attribute.Owner.Parents.FirstOrDefault();
                if (parentEntity != null && parentEntity.ModelKeys.Count == 1)
                {
                    return parentEntity.SingleModelKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores a new holder, not in use, for the attribute's column, replacing any earlier one.
        /// If the earlier holder was in use, its name is taken off the removal list so the
        /// parameter it names survives pruning.
        /// </summary>
        private IDHolder SaveObjectID(IServerAttribute attribute, string value)
        {
            IDHolder prev;
            if (_objStrGuid.TryGetValue(attribute.Column, out prev) && prev.InUse)
            {
                _unusedParameters.RemoveAll(x => x == prev.Value);
            }

            var holder = new IDHolder(value);
            _objStrGuid[attribute.Column] = holder;
            return holder;
        }

        /// <summary>
        /// Turns a SELECT value into a declared variable and records it as the attribute's value
        /// for dependency resolution. The vendor's assignment of the SELECT to it is added as a
        /// statement. For auto-increment attributes the variable's collection name becomes the
        /// request's result parameter. A second call for the same attribute name throws on the
        /// dictionary Add.
        /// </summary>
        private string CalculateNestedQuery(IServerAttribute attribute, string value, IQuery query)
        {
            var queryStorageName = _sqlVendorHelper.GenerateNestedQueryStorageName(attribute, _queryVariables, query, Suffix);

            _queryVariables.Add(queryStorageName, attribute.PhysicalType);
            _keys2parameters.Add(attribute.Name, new IDHolder(queryStorageName) { InUse = true });

            var assignmentExpression = _sqlVendorHelper.FixNestedQuery(value, queryStorageName);
            _operationList.Add(assignmentExpression);

            if (attribute.IsAutoIncrement)
            {
                _request.ResultParameterName = _sqlVendorHelper.GetCollectionParameterName(queryStorageName);
            }

            return queryStorageName;
        }

        private static IAttributeEntry<IServerAttribute> GetAttribute(string attributeName, IWriteQuery query)
        {
            return query.Attributes[attributeName];
        }


        /// <summary>
        /// Joins items with ", ": ["a","b","c"] gives "a, b, c"; an empty sequence gives "".
        /// </summary>
        private static string BuildExpressionWithComma(IEnumerable<string> collection)
        {
            var resultText = new StringBuilder();

            var isFirst = true;
            foreach (var expressionText in collection)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    resultText.Append(", ");
                }
                resultText.Append(expressionText);
            }

            return resultText.ToString();
        }


        #region Обработка обновления

        /// <summary>
        /// Emits the UPDATE for one query after recursing into its non-create sequential parents;
        /// nothing is emitted when no column values remain. The WHERE comes from the top query's
        /// constraint (_query) after %ParentID% values are resolved, and for entity OBJECT every
        /// "ObjectID" in it becomes "ID". Both clause builders are emptied afterwards, so the next
        /// UPDATE starts clean.
        /// </summary>
        private void UpdateParentQuery(IWriteQuery query)
        {
            log.Debug("Метод UpdateParentQuery(), вход");

            foreach (IWriteQuery parentQuery in query.ParentSeqQueries)
            {
                if (!parentQuery.ForCreate)
                {
                    UpdateParentQuery(parentQuery);
                }
            }

            HandleUpdateAttributes(query);

            if (_columnNamesAndValues.Count > 0)
            {
                var attributes = BuildExpressionForUpdate(query);

                // CalcConstraints rewrites %ParentID% constraint values in place before
                // HandleUpdateConstraint renders them.
                CalcConstraints();
                HandleUpdateConstraint((IWriteQuery)_query);

                if (query.Entity.Name == "OBJECT")
                {
                    // StringBuilder.Replace changes the builder in place and returns it, so the
                    // assignment keeps the same instance.
                    _whereClause = _whereClause.Replace("ObjectID", "ID");
                }

                _fromClause = new StringBuilder(query.Entity.RootJoin.Table);
                var commandBuilder = new StringBuilder();
                commandBuilder.Append("  UPDATE " + _fromClause + " SET " + attributes);
                if (_whereClause.Length > 0)
                {
                    commandBuilder.Append(" WHERE " + _whereClause);
                }
                commandBuilder.Append(" ");
                _operationList.Add(commandBuilder.ToString());

                _fromClause.Remove(0, _fromClause.Length);
                _whereClause.Remove(0, _whereClause.Length);
            }

            log.Debug("Метод UpdateParentQuery(), выход");
        }

        private void CalcConstraints()
        {
            CalcConstraint((IModifyingQuery2)_query);
        }

        /// <summary>
        /// Visits the ParentQuery chain first, then sequential parents unless the vendor helper
        /// skips them, and finally this query's own constraint.
        /// </summary>
        private void CalcConstraint(IModifyingQuery2 query)
        {
            // ограничение будет находится среди родительских запросов
            if (null != query.ParentQuery)
            {
                CalcConstraint(query.ParentQuery);
            }

            if (!_sqlVendorHelper.SkipSeqConstraints() && query.ParentSeqQueries != null)
            {
                foreach (IWriteQuery seqParentQuery in query.ParentSeqQueries)
                {
                    CalcConstraint(seqParentQuery);
                }
            }

            CalcAttrConstraint(query.Constraint);
        }

        /// <summary>
        /// An attribute constraint whose value is exactly "%ParentID%" receives the saved parent
        /// key; groups are descended, and other constraint kinds are left unchanged. The constraint
        /// objects are modified in place.
        /// </summary>
        private void CalcAttrConstraint(IConstraint constraint)
        {
            var attrConstraint = constraint as IAttributeConstraint;
            if (null != attrConstraint && "%ParentID%".Equals(attrConstraint.Value))
            {
                attrConstraint.Value = ObjStrValue(attrConstraint.Attribute.CastDown<IServerAttribute, IAttribute>(true));
            }
            if (constraint is IGroupConstraint)
            {
                CalcGroupConstraintSql(constraint as IGroupConstraint);
            }
        }

        private void CalcGroupConstraintSql(IGroupConstraint constraint)
        {
            log.Debug("Метод CalcGroupConstraintSql(), вход");

            if (constraint.SubConstraints.Count == 0)
            {
                log.Debug("Метод CalcGroupConstraintSql(), выход - пустая группа");
            }

            log.DebugFormat("Кол-во вложенных ограничений : {0}", constraint.SubConstraints.Count);

            foreach (IConstraint rule in constraint.SubConstraints)
            {
                CalcAttrConstraint(rule);
            }
            log.Debug("Метод CalcConstraint(), выход");
        }

        /// <summary>
        /// Builds the SET list "col = value, ...". For entity OBJECT the "ID" column is left out:
        /// with values for "ID" and "Name" only "Name" = value is produced.
        /// </summary>
        private string BuildExpressionForUpdate(IWriteQuery query)
        {
            var attributesExpression = new StringBuilder();

            var isFirst = true;
            foreach (var columnNamesAndValue in _columnNamesAndValues)
            {
                var columnName = columnNamesAndValue.Key;
                var columnValue = columnNamesAndValue.Value;
                if (query.Entity.Name != "OBJECT" ||
                    (query.Entity.Name == "OBJECT" && columnName != "\"ID\""))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        attributesExpression.Append(", ");
                    }
                    attributesExpression.Append(columnName + AddSpace("=") + columnValue);
                }
            }
            return attributesExpression.ToString();
        }

        #endregion

        #region Обработка Chunk-ов запроса

        /// <summary>
        /// Hook for derived builders; the default selects every read attribute.
        /// </summary>
        protected virtual ICollection<IAttributeEntry<IServerAttribute>> SelectSimpleAttributes(IReadQuery query)
        {
            return query.Attributes;
        }

        /// <summary>
        /// Mixed attributes first, then calculated ones, copied into one array.
        /// </summary>
        protected virtual IAttributeEntry[] SelectMixedAndCalculatedAttributes(IReadQuery query)
        {
            var mixed = query.MixedAttributes;
            var calculated = query.CalculatedAttributes;
            var combined = new IAttributeEntry[mixed.Count + calculated.Count];
            mixed.CopyTo(combined, 0);
            calculated.CopyTo(combined, mixed.Count);
            return combined;
        }

        /// <summary>
        /// Compares by Name, so a different attribute object with the same name counts as already
        /// selected.
        /// </summary>
        protected bool IsExistsByName(IServerAttribute attr)
        {
            foreach (IServerAttribute sel in _selectAttributesSet)
            {
                if (sel.Name == attr.Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the select list and ORDER BY for read queries in three passes. Plain attributes
        /// get their joins and, if returned, a select item. Returned references are deferred to the
        /// second pass, as the referenced model key when the reference does not store it; each is
        /// added unless a same-named attribute is selected. The third pass adds view columns of
        /// mixed and calculated attributes, and count gives ORDER BY positions.
        /// </summary>
        private void HandleReadAttributes()
        {
            log.Debug("Метод HandleReadAttributes(), вход");

            IDictionary<IServerAttribute, string> aliases = new Dictionary<IServerAttribute, string>();
            int count = 0;

            foreach (var attrEntry in SelectSimpleAttributes((IReadQuery)_query))
            {
                var att = attrEntry.Attribute.Cast<IServerAttribute>();
                if (StringUtils.IsNullOrEmpty(att.CalculatedExpression))
                {
                    var entryAlias = AddAttributeJoins(att, string.Empty, null, null, null, false);

                    if (attrEntry.IncludeInResult)
                    {
                        if (att is IServerReferenceAttribute)
                        {
                            var reference = (IServerReferenceAttribute)att;

                            if (!reference.ColumnIsModelKey && null != reference.ReferencedModelPK)
                            {
                                if (reference.Name != reference.ReferencedModelPK.Name)
                                {
                                    // The reference column itself is selected when its name
                                    // differs from the referenced key's name; the referenced key
                                    // is queued below.
                                    count = AppendToSelect(reference, count, entryAlias);
                                }

                                att = reference.ReferencedModelPK;
                                var refByParentField = !String.IsNullOrEmpty(reference.ParentFieldName);
                                // Joins through to the referenced table when the referenced entity
                                // cannot use database IDs or the reference goes by parent field.
                                if (!((IServerLinkedAttribute)att).SourceReference.Entity.CanUseDBID || refByParentField)
                                {
                                    entryAlias = AddAttributeJoins(att, string.Empty, null, null, null, true);
                                }
                            }
                            if (!aliases.ContainsKey(att))
                            {
                                aliases.Add(att, entryAlias);
                            }
                        }
                        else
                        {
                            count = AppendToSelect(att, count, entryAlias);
                        }
                    }

                    if (attrEntry.SortMode != SortModes.None)
                    {
                        string column;
                        if (attrEntry.IncludeInResult)
                        {
                            // Sorted result columns are ordered by position: if the attribute was
                            // the 3rd select item the ORDER BY item is "3", or "3 DESC".
                            column = count.ToString();
                        }
                        else
                        {
                            // Columns sorted but not returned are ordered by their qualified
                            // column expression.
                            column = GetColumnEntry(att, entryAlias);
                        }
                        if (attrEntry.SortMode == SortModes.Descending)
                        {
                            column += " DESC";
                        }
                        var item = new KeyValuePair<string, string>(att.Name, column);
                        if (!_orderReader.Contains(item))
                        {
                            _orderReader.Add(item);
                        }
                    }
                }
                else
                {
                    // Calculated attributes are selected as "<expression> AS "<Name>"" with no
                    // joins registered for them.
                    if (attrEntry.IncludeInResult && !_selectCalcAttributesSet.Contains(att))
                    {
                        if (count > 0)
                        {
                           _selectClause.Append(", ");
                        }
                        count += 1;
                        var calculatedValue = att.CalculatedExpression;
                        _selectClause.Append(calculatedValue + " AS " + GetSqlIdentifier(att.Name));
                        _selectCalcAttributesSet.Add(att);
                    }
                }
            }

            foreach (IServerAttribute attr in aliases.Keys)
            {
                if (!IsExistsByName(attr))
                {
                    count = AppendToSelect(attr, count, aliases[attr]);
                }
            }

            foreach (var attrEntry in SelectMixedAndCalculatedAttributes((IReadQuery)_query))
            {
                // Attributes that are not view attributes are looked up in the entity's
                // AllMixedAttributes to find their view column.
                IServerViewAttribute att = attrEntry.Attribute is IServerViewAttribute
                                                   ? (IServerViewAttribute) attrEntry.Attribute
                                                   : _query.Entity.AllMixedAttributes[
                                                       (IServerAttribute) attrEntry.Attribute];

                if (attrEntry.IncludeInResult && !_selectAttributesSet.Contains(att))
                {
                    if (count > 0)
                    {
                        _selectClause.Append(", ");
                    }
                    count += 1;
                    _selectClause.Append(GetSqlIdentifier(att.Join.Alias) + "." + GetSqlIdentifier(att.Column) +
                        " AS " + GetSqlIdentifier(attrEntry.Attribute.Name));
                    _selectAttributesSet.Add(att);
                }
            }
            // ORDER BY items are sorted by attribute name, case-insensitively, not by their order
            // in the query: sorts on Title then Date emit Date first.
            if (_orderReader.Count > 1)
            {
                _orderReader.Sort(0, _orderReader.Count, SortClass.Instance);
            }

            foreach (var item in _orderReader)
            {
                if (_orderClause.Length > 0)
                {
                    _orderClause.Append(", ");
                }
                _orderClause.Append(item.Value);
            }
            log.Debug("Метод HandleReadAttributes(), выход");
        }

        /// <summary>
        /// Lets the vendor helper write modifiers, placed right after SELECT, for read queries;
        /// other query types add none.
        /// </summary>
        private void HandleReadModifiers()
        {
            var rq = this.Query as IReadQuery;
            if (rq == null)
            {
                return;
            }

            _sqlVendorHelper.GenerateSelectModifiers(_selectModifier, rq);
        }

        private class SortClass : IComparer<KeyValuePair<string, string>>
        {
            public int Compare(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
            {
                return String.Compare(x.Key, y.Key, StringComparison.OrdinalIgnoreCase);
            }
            public static readonly SortClass Instance = new SortClass();
        }

        /// <summary>
        /// Adds an attribute's select expression once and returns the new item count. In
        /// IsForInConstraint mode any item after the first is dropped and the count is left as it
        /// was.
        /// </summary>
        private int AppendToSelect(IServerAttribute attribute, int selectCount, string alias)
        {
            if (!_selectAttributesSet.Contains(attribute))
            {
                if (selectCount > 0)
                {
                    if (IsForInConstraint)
                    {
                        return selectCount;
                    }
                    _selectClause.Append(", ");
                }
                selectCount += 1;
                var entryAlias = GetSelectEntry(attribute, alias);
                _selectClause.Append(entryAlias);
                _selectAttributesSet.Add(attribute);
            }
            return selectCount;
        }

        /// <summary>
        /// Appends the update query's constraint to WHERE with AND; a null constraint or empty SQL
        /// adds nothing.
        /// </summary>
        private void HandleUpdateConstraint(IWriteQuery query)
        {
            log.Debug("Метод HandleUpdateConstraint(), вход");

            if (query.Constraint == null)
            {
                return;
            }

            var constraint = MakeUpdateConstraintSql(query.Constraint);
            if (StringUtils.IsNullOrEmpty(constraint))
            {
                return;
            }

            if (_whereClause.Length > 0)
            {
                _whereClause.Append(" AND ");
            }
            _whereClause.Append(constraint);

            log.Debug("Метод HandleUpdateConstraint(), выход");
        }

        /// <summary>
        /// Fills _columnNamesAndValues for one UPDATE; reference attributes by parent field first
        /// get a subselect value. Key attributes enter the SET list only with the UpdateKeys hint.
        /// Otherwise their value is still computed, which saves the key for child queries and
        /// %ParentID%. An empty result is logged together with every attribute.
        /// </summary>
        private void HandleUpdateAttributes(IWriteQuery query)
        {
            log.Debug("HandleUpdateAttributes, вход");

            _columnNamesAndValues.Clear();
            _selectAttributesSet.Clear();

            foreach (var attrEntry in query.Attributes.ToList())
            {
                if (attrEntry.Attribute is ReferenceAttribute)
                {
                    var reference = attrEntry.Attribute as ReferenceAttribute;
                    if (!String.IsNullOrEmpty(reference.ParentFieldName))
                    {
                        // NOTE: Вычисляем значение для каждого атрибута 
                        // отдельной командой SELECT-запроса.
                        var subsitude = AdjustReferencingAttributes(reference,
                                                                    query.Attributes[attrEntry.Attribute.Name].Value);
                        ReplaceAttributeEntry(query, attrEntry.Attribute.Name, subsitude);
                    }
                }
            }
            
            foreach (var attrEntry in query.Attributes)
            {
                var att = attrEntry.Attribute;
                if (att.ModelPrimaryKey || att.DatabasePrimaryKey)
                {
                    if (query.Hints.UpdateKeys)
                    {
                        AddAttrEntry(attrEntry, query);
                    }
                    else
                    {
                        CalculatedValue(query, attrEntry);
                    }
                }
                else
                {
                    AddAttrEntry(attrEntry, query);
                }
            }

            if (_columnNamesAndValues.Count == 0)
            {
                log.InfoFormat("HandleUpdateAttributes: в запросе на обновление {0} не оказалось данных, Attributes.Count={1}", query.Entity, query.Attributes.Count);
                LogQueryAttributes(query);
            }

            _selectAttributesSet.Clear();

            log.Debug("HandleUpdateAttributes, выход");
        }

        private static void LogQueryAttributes(IWriteQuery query)
        {
            log.InfoFormat("entity `{0}` attributes {1}", query.Entity, query.Attributes.Count);
            foreach (var attrEntry in query.Attributes)
            {
                log.InfoFormat("attribute `{0}` value `{1}` includeInResult {2}", attrEntry.Attribute.Name, attrEntry.Value, attrEntry.IncludeInResult);
            }
        }

        #endregion

        #region Обработка ограничений

        /// <summary>
        /// With ForceReferencedJoins set, registers joins for every linked or reference attribute
        /// of a read or modifying query, joining through to the referenced table under the same
        /// rule as HandleReadAttributes; other attributes are skipped.
        /// </summary>
        private void SetReferencedJoins()
        {
            if (!ForceReferencedJoins) return;

            IList<IServerAttribute> attributes = new List<IServerAttribute>();
            if (_query is IReadQuery)
            {
                var readQuery = _query as IReadQuery;
                attributes = readQuery.Attributes.Select(x => x.Attribute.Cast<IServerAttribute>()).ToList();
            }
            else if (_query is IModifyingQuery)
            {
                var readQuery = _query as IModifyingQuery;
                attributes = readQuery.Attributes.Select(x => x.Attribute.Cast<IServerAttribute>()).ToList();
            }

            foreach (IServerAttribute attr in attributes)
            {
                IServerAttribute att = attr;

                if (((att is IServerLinkedAttribute) || (att is IServerReferenceAttribute)))
                {
                    if ((att is IServerReferenceAttribute))
                    {
                        var reference = (IServerReferenceAttribute) att;
                        if (!reference.ColumnIsModelKey && null != reference.ReferencedModelPK)
                        {
                            att = reference.ReferencedModelPK;
                            var refByParentField = !String.IsNullOrEmpty(reference.ParentFieldName);
                            if (!((IServerLinkedAttribute)att).SourceReference.Entity.CanUseDBID || refByParentField)
                            {
                                AddAttributeJoins(att, string.Empty, null, null, null, true);
                                continue;
                            }
                        }
                    }
                    AddAttributeJoins(att, string.Empty, null, null, null, false);
                }
            }
        }

        /// <summary>
        /// Returns the entity's root join when the entity is not among its own AllOptionalParents.
        /// Otherwise it descends into Parents, returning the first result found and falling back to
        /// the entity's RootJoin.
        /// </summary>
        internal static IJoin FindNonOptionalRoot(IServerEntity entity)
        {
            return FindNonOptionalRootRecurse(entity, entity);
        }

        private static IJoin FindNonOptionalRootRecurse(IServerEntity entity, IServerEntity originalEntity)
        {
            // ограничения верхних сущностей не нужны, если для текущей сущности
            // существует единственная ветвь родителей с обязательными ссылками
            if (originalEntity.AllOptionalParents.All(x => x != entity))
            {
                return entity.RootJoin;
            }

            IJoin root = null;
            foreach (var parent in entity.Parents)
            {
                root = FindNonOptionalRootRecurse(parent, originalEntity);
                if (null != root)
                {
                    break;
                }
            }

            return root ?? entity.RootJoin;
        }

        /// <summary>
        /// Adds the entity-level constraints of the query's entity and all its ancestors to the
        /// query, each entity once even when reached through several parents. With
        /// SkipObjectConstraint the OBJECT entity and its ancestors are not visited. The query's
        /// constraint is changed by this call.
        /// </summary>
        private void SetConstraints()
        {
            SetConstraintsReq(_query.Entity, _query, new HashSet<IServerEntity>());
        }

        private void SetConstraintsReq(IServerEntity entity, IQuery query, ICollection<IServerEntity> entities)
        {
            if (entities.Contains(entity))
            {
                return;
            }

            if (query.Hints.SkipObjectConstraint 
                && string.Compare(entity.Name, "OBJECT", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Отключаем лишние INNER JOIN OBJECT в FTS запросах - MSSQL ведёт себя неадекватно
                return;
            }

            if (entity.Constraint != null)
            {
                query.AddConstraint(entity.Constraint);
            }

            entities.Add(entity);

            if (null != entity.Parents)
            {
                foreach (var parentEntity in entity.Parents)
                {
                    SetConstraintsReq(parentEntity, query, entities);
                }
            }
        }

        private void HandleConstraint()
        {
            log.Debug("Метод HandleConstraint(), вход");

            AppendConstraint(MakeConstraintSql(_query.Constraint));
            
            log.Debug("Метод HandleConstraint(), выход");
        }

        /// <summary>
        /// Joins SQL into WHERE with AND; does nothing when the query has no constraint at all or
        /// the SQL is empty.
        /// </summary>
        private void AppendConstraint(string sql)
        {
            if (_query.Constraint == null)
            {
                return;
            }

            if (StringUtils.IsNullOrEmpty(sql))
            {
                return;
            }

            if (_whereClause.Length > 0)
            {
                _whereClause.Append(" AND ");
            }
            _whereClause.Append(sql);
        }

        /// <summary>
        /// Renders a read constraint. A filter constraint is translated first; a file-content
        /// constraint goes to the full-text provider unless SkipFullTextSearch drops it. Sentinels
        /// are checked by reference: EmptyConstraint gives "", Blocking " 1=0 ", Ignoring " 1=1 ".
        /// Other kinds dispatch by type, an unknown type raises SqlBuilderException, and empty text
        /// means no restriction.
        /// </summary>
        private string MakeConstraintSql(IConstraint constraint)
        {
            log.Debug("Метод MakeConstraintSql()");

            if (null != constraint && constraint is IFilterConstraint)
            {
                constraint = _filterManager.TranslateFilterConstraint(constraint as IFilterConstraint, _query.Entity);
            }
            if (null != constraint && constraint is IFileContentConstraint)
            {
                if (!_query.Hints.SkipFullTextSearch)
                {
                    constraint = _fullTextSearchProvider.TranslateConstraint(
                        constraint as IFileContentConstraint, _query, _request.userData);
                }
                else
                {
                    log.Debug("Пропускаем ограничение полнотекстового поиска");
                    return string.Empty;
                }
            }
            if (null == constraint)
            {
                log.Debug("MakeConstraintSql. Пустое ограничение");
                return string.Empty;
            }
            if (ReferenceEquals(constraint, Constraint.EmptyConstraint))
            {
                return string.Empty;
            }
            if (ReferenceEquals(constraint, SystemConstraint.Blocking))
            {
                return " 1=0 ";
            }
            if (ReferenceEquals(constraint, SystemConstraint.Ignoring))
            {
                return " 1=1 ";
            }

            if (constraint is IGroupConstraint)
            {
                return MakeGroupConstraintSql(constraint as IGroupConstraint);
            }
            if (constraint is INotConstraint)
            {
                return MakeNotConstraintSql(constraint as INotConstraint);
            }
            // A filter constraint that translation left as a filter is rendered by the filter
            // manager in MakeFilterConstraintSql.
            if (constraint is IFilterConstraint)
            {
                log.Info("Налагаемый фильтр является условием на языке SQL.");
                return MakeFilterConstraintSql(constraint as IFilterConstraint);
            }
            if (constraint is IAttributeConstraint)
            {
                return MakeReadAttributeConstraintSql(constraint as IAttributeConstraint);
            }
            if (constraint is IInQueryConstraint)
            {
                return MakeInQueryConstraintSql(constraint as IInQueryConstraint);
            }
            if (constraint is IInFunctionConstraint)
            {
                return MakeInFunctionConstraint(constraint as IInFunctionConstraint);
            }

            log.Error("Неизвестный тип ограничения '" + constraint.GetType().FullName + "'");
            log.Debug("Метод MakeConstraintSql, выход с исключением");
            throw new SqlBuilderException(log, "Неизвестный тип ограничения '{0}'", constraint.GetType().FullName);
        }

        /// <summary>
        /// Validates the constraint (attribute, function, database-bound function) and compares the
        /// attribute with the function result: IN over the rows when the return type is a list,
        /// equality otherwise.
        /// </summary>
        private string MakeInFunctionConstraint(IInFunctionConstraint inFunctionConstraint)
        {
            if (inFunctionConstraint.Attribute == null)
            {
                throw new SqlBuilderException("Атрибут требуется для построения ограничения по функции", log);
            }

            if (inFunctionConstraint.Function == null)
            {
                throw new SqlBuilderException(log,
                    "Функция требуется для построения ограничения по атрибуту [{0}]", inFunctionConstraint.Attribute.Name);
            }
            
            if (!(inFunctionConstraint.Function is IDatabaseMethod))
            {
                throw new SqlBuilderException(log, "Функция [{0}] должна быть связана с базой данных",
                    inFunctionConstraint.Function.Name);
            }

            if (inFunctionConstraint.Function.ReturnType.IsList)
            {
                return MakeInFunctionConstraintIN(inFunctionConstraint);
            }

            return MakeInFunctionConstraintEQUAL(inFunctionConstraint);
        }

        /// <summary>
        /// Produces "&lt;column&gt; = &lt;call&gt;", with the call built with callFunction true.
        /// </summary>
        private string MakeInFunctionConstraintEQUAL(IInFunctionConstraint constraint)
        {
            var att = AdjustAttributeInConstraint(constraint.Attribute.Cast<IServerAttribute>(), true);
            const ConstraintOperations operation = ConstraintOperations.Equal;
            var attributeSql = GetAttributeColumnSql(att);
            var funcSql = BuildMethodCall((IDatabaseMethod)constraint.Function, constraint.ParameterValues, true);

            var sql = attributeSql + AddSpace(OperationSql(operation)) + funcSql;

            return sql;
        }

        /// <summary>
        /// Produces "&lt;column&gt; IN ( SELECT &lt;column name&gt; FROM &lt;wrapped call&gt; )";
        /// the vendor's DefaultFunctionColumnName is used when the method has no ListColumnName.
        /// </summary>
        private string MakeInFunctionConstraintIN(IInFunctionConstraint constraint)
        {
            var att = AdjustAttributeInConstraint(constraint.Attribute, true);
            var attributeSql = GetAttributeColumnSql(att);
            var method = (IDatabaseMethod)constraint.Function;
            var methodCallSql = BuildMethodCall(method, constraint.ParameterValues, true);
            var columnName = method.ListColumnName;

            if (StringUtils.IsNullOrEmpty(columnName))
            {
                columnName = _sqlVendorHelper.DefaultFunctionColumnName;
            }

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(attributeSql);
            sqlBuilder.AddSpace("IN");
            sqlBuilder.InvolveInBracketSpaced(" SELECT ", columnName, " FROM ",
                _sqlVendorHelper.WrapInFunctionCall(methodCallSql));
            var sql = sqlBuilder.ToString();

            return sql;
        }

        /// <summary>
        /// Size for string output parameters, from the OutStringLength setting. Values up to 100
        /// fall back to 1000, so 50 gives 1000 and 4000 gives 4000. Read once and cached in a
        /// static field.
        /// </summary>
        private static int OutStringLength
        {
            get
            {
                if (_outStringLength == 0)
                {
                    var length = AppSettingsHelper.GetAppSettingsInt("OutStringLength", DefaultOutStringLength);
                    if (length <= 100)
                    {
                        length = DefaultOutStringLength;
                    }
                    _outStringLength = length;
                }

                return _outStringLength;
            }
        }

        /// <summary>
        /// Renders a method call. Required parameters are checked, supplied and default values are
        /// merged, and string inputs go through macro replacement. Each entry still without text
        /// then becomes a parameter: an output or return parameter created with its direction, or
        /// an input created by the "E" allocator. The vendor helper completes the call text.
        /// </summary>
        private string BuildMethodCall(IDatabaseMethod method, IDictionary<string, object> values, bool callFunction)
        {
            if (values == null)
            {
                values = new Dictionary<string, object>();
            }

            CheckMethodCallParameters(method, values);
            var combinedValues = CombineMethodCallParameters(method, values);

            // top level allocator
            var allocator = _execParameterAllocator;

            // Two macro passes over string inputs: the resolver first, then the user data, whose
            // pass sees the first pass's output. Text is set only when the input changed, so
            // entries whose Text stays null become parameters below.
            foreach (var entry in combinedValues)
            {
                var intxt = entry.Value.InValue as string;
                if (intxt != null)
                {
                    // first pass - macro request
                    var newIntxt = ((IMacroProviderEx)Resolver).ReplaceAll(intxt, entry.Value.Type, allocator, Wrapper);
                    // second pass - depends on resolution of first pass
                    newIntxt = ((IMacroProviderEx)Request.userData).ReplaceAll(newIntxt, entry.Value.Type, allocator, Wrapper);
                    if (newIntxt != intxt)
                    {
                        entry.Value.Text = newIntxt;
                    }
                }
            }

            foreach (var entry in combinedValues)
            {
                if (entry.Value.Text == null)
                {
                    var dbp = method.GetDatabaseParameter(entry.Key);
                    if (dbp != null 
                        && dbp.Direction != ParameterDirection.Input)
                    {
                        // A result parameter takes the method's ReturnType; other output
                        // parameters take their declared type. String outputs get OutStringLength
                        // as size.
                        var dataType = dbp.IsResult ? method.ReturnType : dbp.DataType;
                        var prm = Provider.CreateParameter(_command, dbp.Name, dataType, 0, null);
                        prm.Direction = dbp.Direction;
                        entry.Value.Text = _sqlVendorHelper.GetParameterInsertion(prm.ParameterName);
                        if (entry.Value.Type == DataTypes.String)
                        {
                            prm.Size = OutStringLength;
                        }
                    }
                    else
                    {
                        entry.Value.Text = allocator.CreateParameter(entry.Value.Type, entry.Value.InValue);
                    }
                }
            }

            // Constraint use (callFunction true) asks the vendor helper for the call with
            // skipParens set and without parameter names; PrepareCall asks for names.
            var skipParens = callFunction;
            var includeParamNames = !callFunction;

            return _sqlVendorHelper.CompleteMethodCall(method, combinedValues, skipParens, includeParamNames);
        }


        /// <summary>
        /// Merges method arguments into one case-insensitive map keyed by database parameter name,
        /// seeded with ExtraDatabaseParameters and their defaults. Supplied values match declared
        /// method parameters case-insensitively; undeclared ones are dropped. Each declared
        /// parameter goes through ExternalParameterMap, or to the vendor's default name, overriding
        /// a default only when a value was supplied. A mapped parameter with a value must be among
        /// ExtraDatabaseParameters, since it is read through the indexer.
        /// </summary>
        private IDictionary<string, ParameterValue> CombineMethodCallParameters(IDatabaseMethod method, IDictionary<string, object> inputValues)
        {
            var result = new SortedList<string, ParameterValue>(method.ExtraDatabaseParameters.Count + inputValues.Count, StringComparer.OrdinalIgnoreCase);
            foreach (var dbparam in method.ExtraDatabaseParameters)
            {
                result.Add(dbparam.Name, new ParameterValue
                    { InValue = dbparam.DefaultValue, Type = dbparam.DataType.DataType, Order = dbparam.Order });
            }

            var amVals = new Dictionary<string, ParameterValue>(method.Parameters.Count, StringComparer.OrdinalIgnoreCase);
            foreach (IParameter param in method.Parameters)
            {
                amVals.Add(param.Name, new ParameterValue { Type = param.DataType.DataType });
            }

            foreach (var pair in inputValues)
            {
                log.DebugFormat("Входной параметр [{0}] переданный в метод [{1}] не описан в методе и будет игнорирован", pair.Key, method.Name);
                if (amVals.ContainsKey(pair.Key))
                {
                    amVals[pair.Key].InValue = pair.Value;
                    amVals[pair.Key].HasValue = true;
                }
            }

            foreach (var pair in amVals)
            {
                IDatabaseParameter dbp;
                method.ExternalParameterMap.TryGetValue(pair.Key, out dbp);
                if (dbp != null)
                {
                    if (pair.Value.HasValue)
                    {
                        result[dbp.Name].InValue = pair.Value.InValue;
                    }
                }
                else
                {
                    var eKey = _sqlVendorHelper.GetMethodParameterName(pair.Key);
                    if (result.ContainsKey(eKey))
                    {
                        log.DebugFormat("Создан мапинг по умолчанию для парметра [{0}.{1}]", method.Name, pair.Key);
                        if (pair.Value.HasValue)
                        {
                            result[eKey].InValue = pair.Value.InValue;
                        }
                        continue;
                    }
                    // An unmapped parameter without an existing entry is added with its supplied
                    // value, or with a null InValue when none was given.
                    result.Add(eKey, new ParameterValue() { InValue = pair.Value.InValue, Type = pair.Value.Type });
                }

            }
            return result;
        }

        /// <summary>
        /// Throws SqlBuilderException for the first Required method parameter whose name is not a
        /// key of values.
        /// </summary>
        private void CheckMethodCallParameters(IDatabaseMethod method, IDictionary<string, object> values)
        {
            foreach (IParameter param in method.Parameters)
            {
                if (param.Required && !values.ContainsKey(param.Name))
                {
                    throw new SqlBuilderException(log, "Внешний параметр [{0}] требуемый для метода [{1}] не передан при вызове", param.Name, method.Name);
                }
            }
        }


        private string CompleteMethodCall(IDatabaseMethod method, IDictionary<string, ParameterValue> parameters, bool addBrackets, bool includeParameterNames)
        {
            return _sqlVendorHelper.CompleteMethodCall(method, parameters, addBrackets, includeParameterNames);
        }

        private string MakeGroupConstraintSql(IGroupConstraint constraint)
        {
            return MakeGroupConstraintSqlImpl(constraint, MakeConstraintSql);
        }

        /// <summary>
        /// Renders a group with the given per-member renderer. An empty group gives " 1=1 ";
        /// members rendering to empty text are skipped, and the rest are joined with OR or AND and
        /// bracketed. AND of "a=1", "" and "b=2" gives " ( a=1 AND b=2 ) ". If every member is
        /// empty the result is "".
        /// </summary>
        private string MakeGroupConstraintSqlImpl(IGroupConstraint constraint, Func<IConstraint, string> subconstraintBuilder)
        {
            log.Debug("Метод MakeGroupConstraintSql(), вход");

            if (constraint.SubConstraints.Count == 0)
            {
                log.Debug("Метод MakeGroupConstraintSql(), выход - пустая группа");
                return " 1=1 ";
            }

            log.DebugFormat("Кол-во вложенных ограничений : {0}", constraint.SubConstraints.Count);
            string constraingSql = string.Empty;

            foreach (IConstraint rule in constraint.SubConstraints)
            {
                string ruleText = subconstraintBuilder(rule);
                if (!StringUtils.IsNullOrEmpty(ruleText))
                {
                    if (constraingSql != string.Empty)
                    {
                        constraingSql += (constraint.GroupType == ConstraintGroups.Or ? " OR " : " AND ") + ruleText;
                    }
                    else
                    {
                        constraingSql += ruleText;
                    }
                }
            }

            log.Debug("Метод MakeGroupConstraintSql(), выход");
            if (StringUtils.IsNullOrEmpty(constraingSql))
            {
                return string.Empty;
            }
            return InvolveInBracket(constraingSql);
        }


        /// <summary>
        /// An empty inner result means no restriction, so its negation matches nothing and " 1=0 "
        /// is returned.
        /// </summary>
        private string MakeNotConstraintSql(INotConstraint constraint)
        {
            log.Debug("Метод MakeNotConstraintSql()");

            string rule = MakeConstraintSql(constraint.SubConstraint);
            if (StringUtils.IsNullOrEmpty(rule))
            {
                return " 1=0 ";
            }
            return " NOT " + InvolveInBracket(rule);
        }


        /// <summary>
        /// Asks the filter manager for SQL, with parameters from the "V" allocator, then applies
        /// user-data substitutions. A remainder the manager could not express is rendered and
        /// joined with AND: "x&gt;1" with remainder "y=2" gives "(x&gt;1)  AND  (y=2)" before
        /// bracketing. IncorrectSqlFilter validation errors are rethrown; other exceptions yield "
        /// 1=0 ", and an empty filter yields " 1=1 ".
        /// </summary>
        private string MakeFilterConstraintSql(IFilterConstraint constraint)
        {
            log.Debug("Метод MakeFilterConstraintSql()");

            String filterSql = "";
            try
            {
                IConstraint remainder;
                // The request's query is cast to IReadQuery, so filter constraints render only for
                // read requests.
                filterSql = _request.userData.SubstituteAll(_filterManager.MakeFilterSql(constraint, (IReadQuery)_request.Query, _request.userData.ID, Allocator, Wrapper, _filterAttrMacroProvider, _unicodeHelper, _fullTextSearchProvider, out remainder));
                if (remainder != null)
                {
                    var remainderClause = MakeConstraintSql(remainder);
                    filterSql = String.Format("({0}) {1} ({2})", filterSql, " AND ", remainderClause);
                }
            }
            catch (ValidationException ex)
            {
                if (ex.Reason == "IncorrectSqlFilter")
                {
                    log.Warn("Ошибка валидации SQL фильтра", ex);
                    log.Debug("Метод MakeFilterConstraintSql(), выход");
                    throw;
                }
                log.Error("Ошибка при обращении к менеджеру ресурсов", ex);
                log.Debug("Метод MakeFilterConstraintSql(), выход");
                return " 1=0 ";
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при обращении к менеджеру ресурсов", ex);
                log.Debug("Метод MakeFilterConstraintSql(), выход");
                return " 1=0 ";
            }

            if (StringUtils.IsNullOrEmpty(filterSql))
            {
                log.Info("MakeFilterConstraintSql. Пустой фильтр: фильтр не найден, либо не переданы значения параметров для параметризированного фильтра!");
                log.Debug("Метод MakeFilterConstraintSql(), выход");
                return " 1=1 ";
            }
            log.DebugFormat("Текст добавляемого к основному запросу SQL-фильтра: {0}", filterSql);
            log.Debug("Метод MakeFilterConstraintSql(), выход");
            return InvolveInBracket(filterSql);
        }

        private string MakeReadAttributeConstraintSql(IAttributeConstraint constraint)
        {
            var attribute = AdjustAttributeInConstraint(constraint.Attribute, constraint.DatabaseValue);
            return MakeAttributeConstraintSql(constraint, GetAttributeColumnSql(attribute));
        }

        private string MakeAttributeConstraintSql(IAttributeConstraint constraint, string attributeSql)
        {
            log.Debug("Метод MakeAttributeConstraintSql(), вход");

            var strategy = GetConstraintBuilderStrategy(constraint, attributeSql);
            return strategy.Build();
        }


        /// <summary>
        /// Picks the attribute a constraint compares on. A reference compared on a non-database
        /// value, whose entity cannot use database IDs, is switched to the referenced model key. A
        /// linked attribute whose source is the database key, or a model key where database IDs are
        /// usable, is switched to its source reference, so the stored reference column is compared.
        /// </summary>
        private IServerAttribute AdjustAttributeInConstraint(IAttribute attribute, bool isDatabaseValue)
        {
            if (attribute is IServerReferenceAttribute && !isDatabaseValue
                && !(attribute as IServerReferenceAttribute).Entity.CanUseDBID)
            {
                attribute = (attribute as IServerReferenceAttribute).ReferencedModelPK;
            }

            var attr = attribute as IServerLinkedAttribute;
            if (attr != null)
            {
                var source = attr.SourceAttribute;
                if (source.DatabasePrimaryKey || (source.ModelPrimaryKey && attr.SourceReference.Entity.CanUseDBID))
                {
                    attribute = attr.SourceReference;
                }
            }

            return attribute as IServerAttribute;
        }
        
        /// <summary>
        /// Column expression for a constraint. References by parent field that do not store the
        /// model key use the referenced model key joined by parent field. Calculated attributes
        /// return their expression with no join; others return the qualified column after
        /// registering joins.
        /// </summary>
        private string GetAttributeColumnSql(IServerAttribute attribute)
        {
            bool refByParentField = false;

            if (attribute is IServerReferenceAttribute)
            {
                var reference = attribute as IServerReferenceAttribute;
                if (!reference.ColumnIsModelKey && !string.IsNullOrEmpty(reference.ParentFieldName))
                {
                    attribute = reference.ReferencedModelPK;
                    refByParentField = true;
                }
            }

            if (string.IsNullOrEmpty(attribute.CalculatedExpression))
            {
                var attAlias = AddAttributeJoins(attribute, string.Empty, null, null, null, refByParentField);

                return GetColumnEntry((attribute).Column, attAlias);
            }
            return attribute.CalculatedExpression;
        }

        /// <summary>
        /// Update constraints use the bare quoted column, since the UPDATE target is named without
        /// an alias.
        /// </summary>
        private string MakeAttributeUpdateConstraintSql(IAttributeConstraint constraint)
        {
            var attribute = constraint.Attribute;
            var column = GetSqlIdentifier(attribute.Column);
            return MakeAttributeConstraintSql(constraint, column);
        }


        /// <summary>
        /// Renders a value for inline SQL; collections become a bracketed comma list of rendered
        /// members. [1, 2, 3] gives " ( a, b, c ) ", where a, b and c are each item as wrapped by
        /// WrapTypedForConstraints for the type.
        /// </summary>
        private string ValueSql(object value, DataTypes type)
        {
            log.Debug("Метод ValueSql(), вход");

            string result;
            if (value is ICollection)
            {
                var sqlBuilder = new StringBuilder("");
                foreach (object o in ((ICollection)value))
                {
                    if (sqlBuilder.Length > 0)
                    {
                        sqlBuilder.Append(", ");
                    }
                    sqlBuilder.Append(ValueSql(o, type));
                }
                result = InvolveInBracket(sqlBuilder.ToString());
            }
            else
            {
                result = Wrapper.WrapTypedForConstraints(value, type);
            }

            log.Debug("Метод ValueSql(), выход");

            return result;
        }

        /// <summary>
        /// Maps operations to SQL operators. Like, Contains and StartsWith all become LIKE, with
        /// the pattern shaped by AdjustValueForOperation; InQuery raises NotImplementedException
        /// and unknown values raise SqlBuilderException.
        /// </summary>
        private static string OperationSql(ConstraintOperations operation)
        {
            log.Debug("Метод OperationSql()");

            switch (operation)
            {
                case ConstraintOperations.IsNull:
                    return "IS NULL";
                case ConstraintOperations.IsNotNull:
                    return "IS NOT NULL";
                case ConstraintOperations.Equal:
                    return "=";
                case ConstraintOperations.Great:
                    return ">";
                case ConstraintOperations.In:
                    return "IN";
                case ConstraintOperations.InQuery:
                    log.Debug("Метод ProcessRequest(), выход");
                    throw new NotImplementedException("Ограничение с подзапросом пока не реализовано");
                case ConstraintOperations.Less:
                    return "<";
                case ConstraintOperations.Like:
                case ConstraintOperations.Contains:
                case ConstraintOperations.StartsWith:
                    return "LIKE";
                case ConstraintOperations.NotLike:
                    return "NOT LIKE";
                case ConstraintOperations.NotEqual:
                    return "<>";
                case ConstraintOperations.NotGreat:
                    return "<=";
                case ConstraintOperations.NotLess:
                    return ">=";
                default:
                    log.Error("Неизвестная операция " + operation);
                    log.Debug("Метод OperationSql(), выход с исключением");
                    throw new SqlBuilderException(log, "Неизвестная операция: {0}", operation);
            }
        }

        /// <summary>
        /// Renders "&lt;column&gt; IN ( &lt;subquery&gt; )", or null when the constraint names an
        /// operation type whose right is not enabled; AppendConstraint and group rendering treat
        /// null as no restriction. The subquery reads the constraint's entity under its nested
        /// constraint and selects only the adjusted EntityAttribute. It is built by a separate
        /// builder on the same command, in IsForInConstraint mode.
        /// </summary>
        private string MakeInQueryConstraintSql(IInQueryConstraint constraint)
        {
            log.Debug("Метод MakeInQueryConstraintSql(), вход");

            if (!string.IsNullOrEmpty(constraint.BoundOperTypeName) && !_operationRightProvider.GetOperationRightEnabled(constraint.BoundOperTypeName))
            {
                return null;
            }

            var entity = constraint.Entity.CastDown<IServerEntity, IEntity>();
            var readQuery = Provider.DataManager.CreateReadQuery(entity, constraint.Constraint);
            readQuery.SetHints(Query.Hints);

            var att = entity.GetAttribute(constraint.EntityAttribute.Name);
#region Получить атрибут в не ссылочном виде
            att = AdjustReferenceAttribute(att);
#endregion
            readQuery.AddAttribute(att);

            var request = new DataRequest(_request.Action, readQuery, entity.Name, _request.dataSet);
            request.userData = _request.userData;

            var sqlBuilder = Provider.CreateSqlBuilder(request, _command, _resolver, _filterManager, _fullTextSearchProvider, _operationRightProvider);
            sqlBuilder.IsForInConstraint = true;
            if (!sqlBuilder.PrepareSelect())
            {
                throw new SqlBuilderException("Запрос типа INQUERY не был построен", log);
            }
            var subQuery = sqlBuilder.Command.CommandText;

            var attributeAlias = AddAttributeJoins(constraint.Attribute.CastDown<IServerAttribute, IAttribute>(), string.Empty, null, null, null, false);

            var firstPart = GetColumnEntry(constraint.Attribute.Column, attributeAlias);

            log.Debug("Метод MakeInQueryConstraintSql(), выход");
            return firstPart + AddSpace("IN") + InvolveInBracket(subQuery);
        }

        #region Обработка обновления

        /// <summary>
        /// Renders update constraints: only the Empty and Blocking sentinels and group, NOT and
        /// attribute constraints are handled; any other constraint raises SqlBuilderException.
        /// </summary>
        private string MakeUpdateConstraintSql(IConstraint constraint)
        {
            log.Debug("Метод MakeUpdateConstraintSql()");

            if (constraint == null)
            {
                log.Debug("MakeUpdateConstraintSql. Пустое ограничение");
                return string.Empty;
            }
            if (ReferenceEquals(constraint, Constraint.EmptyConstraint))
            {
                return string.Empty;
            }
            if (ReferenceEquals(constraint, SystemConstraint.Blocking))
            {
                return " 1=0 ";
            }

            if (constraint is IGroupConstraint)
            {
                return MakeGroupUpdateConstraintSql(constraint as IGroupConstraint);
            }
            if (constraint is INotConstraint)
            {
                return MakeNotUpdateConstraintSql(constraint as INotConstraint);
            }
            if (constraint is IAttributeConstraint)
            {
                return MakeAttributeUpdateConstraintSql(constraint as IAttributeConstraint);
            }

            log.Error("Неизвестный тип ограничения '" + constraint.GetType().FullName + "'");
            log.Debug("Метод MakeUpdateConstraintSql, выход с исключением");
            throw new SqlBuilderException(log, "Неизвестный тип ограничения '{0}'", constraint.GetType().FullName);
        }

        private string MakeGroupUpdateConstraintSql(IGroupConstraint constraint)
        {
            return MakeGroupConstraintSqlImpl(constraint, MakeUpdateConstraintSql);
        }


        private string MakeNotUpdateConstraintSql(INotConstraint constraint)
        {
            log.Debug("Метод MakeNotUpdateConstraintSql()");
            string rule = MakeUpdateConstraintSql(constraint.SubConstraint);
            if (StringUtils.IsNullOrEmpty(rule))
            {
                return " 1=0 ";
            }
            return " NOT " + InvolveInBracket(rule);
        }

        #endregion

        /// <summary>
        /// Hook for derived builders, applied to the selected key of key-only and IN subqueries;
        /// the default returns the attribute unchanged.
        /// </summary>
        protected virtual IServerAttribute AdjustReferenceAttribute(IServerAttribute attribute)
        {
            return attribute;
        }
        #endregion

        /// <summary>
        /// Unwraps IFutureValue chains until a plain value appears; non-future values, null
        /// included, are returned unchanged.
        /// </summary>
        public static object ResolveFutureValue(object value)
        {
            var futureValue = value as IFutureValue;
            while (futureValue != null)
            {
                value = futureValue.GetValue();
                futureValue = value as IFutureValue;
                log.DebugFormat("Получено значение через IFutureValue: [{0}]", value);
            }
            return value;
        }

        /// <summary>
        /// Seeds FROM with the root table and its short alias, then lets the vendor helper append
        /// joins from JoinList, Joins and FromAliases.
        /// </summary>
        protected virtual void HandleJoins()
        {
            log.Debug("Метод HandleJoins(), вход");
            
            FromClause = new StringBuilder(GetTableEntry(RootOrigin, RootOrigin.Alias));

            _sqlVendorHelper.HandleJoins(this, false);

            log.Debug("Метод HandleJoins(), выход");
        }

        /// <summary>
        /// Walks from a join toward the root: any join on the way that is not Required gives true.
        /// Reaching a LinkedJoin or DetailJoin, a null parent alias, or a join that is not an added
        /// join gives false. Each alias on the way must be in FromAliases, since the indexer is
        /// read directly.
        /// </summary>
        public bool NeedsOuterJoin(IAddedJoin join, String joinAlias)
        {
            while (join != null)
            {
                if (!join.Required)
                {
                    return true;
                }
                if (join is LinkedJoin)
                {
                    return false;
                }
                if (join is DetailJoin)
                {
                    return false;
                }
                joinAlias = _fromAliases[joinAlias];
                if (joinAlias == null)
                {
                    return false;
                }
                var prevJoin = _joins[joinAlias];
                if (!(prevJoin is IAddedJoin))
                {
                    return false;
                }
                join = prevJoin as IAddedJoin;
            }
            return false;
        }

        /// <summary>
        /// Builds one select item. A linked attribute equal to its reference's model key, same name
        /// and stored by value, is read from the reference column. A parent-field reference named
        /// unlike the referenced key reads that key through a parent-field join, named after the
        /// reference. An SQL format string wraps and names the column; otherwise " AS
        /// "&lt;name&gt;"" is added only when name and column differ.
        /// </summary>
        private string GetSelectEntry(IServerAttribute attribute, string alias)
        {
            log.Debug("Метод GetSelectEntry()");


            var name = attribute.Name;

            var linked = attribute as IServerLinkedAttribute;
            var reference = linked != null ? linked.SourceReference : null;
            if (null != linked && linked == reference.ReferencedModelPK && linked.Name == reference.Name)
            {
                if (String.IsNullOrEmpty(reference.ParentFieldName) || reference.ColumnIsModelKey)
                {
                    attribute = linked.SourceReference;
                    name = attribute.Name;
                }
            }

            if (attribute is IServerReferenceAttribute)
            {
                reference = (IServerReferenceAttribute)attribute;
                if (!String.IsNullOrEmpty(reference.ParentFieldName) && !reference.ColumnIsModelKey
                    && reference.Name != reference.ReferencedModelPK.Name)
                {
                    name = reference.Name;
                    attribute = reference.ReferencedModelPK;
                    alias = AddAttributeJoins(attribute, string.Empty, null, null, null, true);
                }
            }
            var entry = GetColumnEntry(attribute, alias);
            if (!StringUtils.IsNullOrEmpty(attribute.SQLFormatString))
            {
                var type = attribute.PhysicalType;
                var calc = GetCalculateFormatStrategy();
                entry = calc.Calculate(attribute.SQLFormatString, entry, type) + " AS " + GetSqlIdentifier(attribute.Name);
            }
            else if (name != attribute.Column)
            {
                // For Name "Title" on column "TTL" the item is "<alias>"."TTL" AS "Title"; when
                // name and column match no alias is added.
                entry += " AS " + GetSqlIdentifier(name);
            }
            return entry;
        }

        /// <summary>
        /// The alias must already be registered through AddJoinsWithShortJoins, since its short
        /// name is read through the dictionary indexer.
        /// </summary>
        public string GetTableEntry(IJoin join, string alias)
        {
            log.Debug("Метод GetTableEntry()");

            return join.Table + " " + GetSqlIdentifier(_joinsShortNames[alias]);
        }

        /// <summary>
        /// An empty View is logged as an error but still rendered.
        /// </summary>
        protected string GetViewEntry(IJoin join, string alias)
        {
            log.Debug("Метод GetViewEntry()");

            if (StringUtils.IsNullOrEmpty(join.View))
            {
                log.Error("GetViewEntry: IsNullOrEmpty(join.View)");
            }
            return join.View + " " + GetSqlIdentifier(_joinsShortNames[alias]);
        }

        /// <summary>
        /// Registers the join path to an attribute and returns the full alias of the join holding
        /// its column; once any reference on the path is optional, the rest of the path is
        /// optional. When the source is a model key of an owner able to use database IDs and the
        /// path is not by parent field, the reference's join suffices. Otherwise it recurses with
        /// the reference name added: via Author then Company the prefix is "Author.Company.".
        /// </summary>
        private string AddAttributeJoins(IServerAttribute attribute, string prefix, IServerReferenceAttribute reference, string refAlias, bool? required, bool refByParentField)
        {
            if (attribute is IServerLinkedAttribute)
            {
                var linked = attribute as IServerLinkedAttribute;
                if (!linked.SourceReference.Required)
                {
                    required = false;
                }
                if (!required.HasValue)
                {
                    required = linked.SourceReference.Required;
                }
                if (linked.SourceAttribute.ModelPrimaryKey
                    && linked.SourceAttribute.Owner.CanUseDBID
                    &&! refByParentField)
                {
                    return AddJoins(linked.SourceReference.Join, prefix, reference, refAlias, required.Value);
                }
                else
                {
                    var nextRefAlias = AddJoins(linked.SourceReference.Join, prefix, reference, refAlias, required.Value);
                    var nextAttribute = linked.SourceAttribute;
                    return AddAttributeJoins(nextAttribute, prefix + linked.SourceReference.Name + ".", linked.SourceReference, nextRefAlias, required, false);
                }
            }
            else if (attribute is IServerDetailAttribute)
            {
                var detail = attribute as IServerDetailAttribute;
                return AddDetailJoins(detail.SourceAttribute.Join, prefix, detail, detail.SourceChild.Owner.RootJoin.Alias);
            }
            else
            {
                return AddJoins(attribute.Join, prefix, reference, refAlias, required);
            }
        }

        /// <summary>
        /// Registers a join under prefix + alias once and returns that full alias. An added join
        /// registers its FromJoin first and records where it hangs from. A root reached through a
        /// reference is wrapped in a LinkedJoin hanging from refAlias, optional when the reference
        /// is optional. A top-level root is registered as is.
        /// </summary>
        private string AddJoins(IJoin join, string prefix, IServerReferenceAttribute reference, string refAlias, bool? required)
        {
            log.Debug("Метод AddJoins(), вход");

            string result = prefix + join.Alias;
            if (!_joins.ContainsKey(result))
            {
                if (join is IAddedJoin)
                {
                    var fromJoinAlias = AddJoins((join as IAddedJoin).FromJoin, prefix, reference, refAlias, required);
                    _fromAliases.Add(result, fromJoinAlias);
                }
                else if (!StringUtils.IsNullOrEmpty(refAlias))
                {
                    _fromAliases.Add(result, refAlias);
                    if (!reference.Required)
                    {
                        required = false;
                    }
                    if (!required.HasValue)
                    {
                        required = reference.Required;
                    }
                    join = new LinkedJoin(reference, join, required.Value);
                }

                AddJoinsWithShortJoins(result, join);
                _joinList.Add(result);
            }
            log.Debug("Метод AddJoins(), выход");
            return result;
        }

        /// <summary>
        /// Registers a detail join under prefix + alias once, hanging from refAlias and wrapped in
        /// a DetailJoin.
        /// </summary>
        private string AddDetailJoins(IJoin join, string prefix, IServerDetailAttribute detail, string refAlias)
        {
            string result = prefix + join.Alias;
            if (!_joins.ContainsKey(result))
            {
                _fromAliases.Add(result, refAlias);
                join = new DetailJoin(detail, join);
                AddJoinsWithShortJoins(result, join);
                _joinList.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Registers a join and a short alias of at most 30 characters. A 35-character alias
        /// becomes its first 28 characters plus "~1". If that name is taken, "~2" and so on are
        /// tried, and from "~10" on the kept prefix shrinks to 27 characters.
        /// </summary>
        private void AddJoinsWithShortJoins(string alias, IJoin join)
        {
            if (!_joins.ContainsKey(alias))
            {
                _joins.Add(alias, join);
                string shortAlias = alias;
                if (alias.Length > LengthLimit)
                {
                    int cnt = 1;
                    int length = LengthLimit - cnt.ToString().Length - 1;
                    shortAlias = alias.Substring(0, length) + char.Parse("~") + cnt;
                    while (_joins.ContainsKey(shortAlias) || _joinsShortNames.ContainsValue(shortAlias))
                    {
                        cnt++;
                        length = LengthLimit - cnt.ToString().Length - 1;
                        shortAlias = alias.Substring(0, length) + char.Parse("~") + cnt;
                    }
                }
                _joinsShortNames.Add(alias, shortAlias);

            }
        }

        /// <summary>
        /// Wraps the identifier in double quotes, so Name becomes "Name"; an empty identifier is
        /// logged and still returned as two quotes.
        /// </summary>
        private static string GetSqlIdentifier(string identifier)
        {
            log.Debug("Метод GetSqlIdentifier()");

            if (StringUtils.IsNullOrEmpty(identifier))
            {
                log.Error("Пустой идентификатор в запросе");
            }
            return '\"' + identifier + '\"';
        }


        /// <summary>
        /// Qualifies a column with the short alias registered for the full alias.
        /// </summary>
        public string GetColumnEntry(string column, string alias)
        {
            log.Debug("Метод GetColumnEntry()");

            return GetSqlIdentifier(_joinsShortNames[alias]) + "." + GetSqlIdentifier(column);
        }

        /// <summary>
        /// Qualified column for an attribute, redirecting linked and detail attributes. A linked
        /// attribute equal to its reference's model key by parent field uses the source column
        /// through a parent-field join. A linked attribute whose source is the database key, or a
        /// usable model key, stored by value, reads the reference column. A detail attribute whose
        /// source is a key reads the source attribute's column.
        /// </summary>
        public string GetColumnEntry(IServerAttribute attribute, string alias)
        {
            log.Debug("Метод GetColumnEntry()");

            var linked = attribute as IServerLinkedAttribute;
            if (linked != null)
            {
                IServerAttribute selectedAttribute = linked.SourceAttribute;
                IServerReferenceAttribute reference = linked.SourceReference;

                if (linked.Name == reference.ReferencedModelPK.Name && !string.IsNullOrEmpty(reference.ParentFieldName) && !reference.ColumnIsModelKey)
                {
                    alias = AddAttributeJoins(attribute, string.Empty, null, null, null, true);
                    attribute = selectedAttribute;
                }
                else if ((selectedAttribute.DatabasePrimaryKey || (selectedAttribute.ModelPrimaryKey && linked.SourceReference.Entity.CanUseDBID)) 
                    && (string.IsNullOrEmpty(linked.SourceReference.ParentFieldName)
                    || linked.SourceReference.ColumnIsModelKey))
                {
                    attribute = linked.SourceReference;
                    alias = AddAttributeJoins(attribute, string.Empty, null, null, null, false);
                }
            }
            else
            {
                var detail = attribute as IServerDetailAttribute;
                if (null != detail && detail.IsSourceAttributeModelOrDataBasePK)
                {
                    attribute = detail.SourceAttribute;
                    alias = AddAttributeJoins(attribute, string.Empty, null, null, null, false);
                }
            }

            return GetSqlIdentifier(_joinsShortNames[alias]) + "." + GetSqlIdentifier(attribute.Column);
        }

        /// <summary>
        /// Pads with one space on each side: "IN" gives " IN ".
        /// </summary>
        private static string AddSpace(string identifier)
        {
            log.Debug("Метод AddSpace()");

            return " " + identifier + " ";
        }

        /// <summary>
        /// Buckets a count: 0 to 2 give 1, 3 to 19 give 10, 20 to 199 give 100, and anything larger
        /// gives DefaultOutStringLength.
        /// </summary>
        public static int GetCardinailty(int count)
        {
            if (count < 3)
            {
                return 1;
            }
            if (count < 20)
            {
                return 10;
            }
            if (count < 200)
            {
                return 100;
            }
            return DefaultOutStringLength;
        }

        /// <summary>
        /// Brackets with padding: "a" gives " ( a ) ".
        /// </summary>
        internal static string InvolveInBracket(string identifier)
        {
            log.Debug("Метод InvolveInBracket()");

            return " ( " + identifier + " ) ";
        }

        #region Выбор стратегий вычисления

        /// <summary>
        /// Trace marker for this request, or null; written ahead of the statements when set.
        /// </summary>
        private string _traceComments;

        /// <summary>
        /// Four strategies: client values get the client variants, which resolve less, others the
        /// full ones, each in a parameter or inline-text form according to UseParameters.
        /// </summary>
        private SqlBuilder.IValueCalculator GetCalculateValueStrategy(IAttributeEntry<IServerAttribute> entry, IQuery query)
        {
            if (entry.Source == ValueSource.Client)
            {
                if (UseParameters)
                {
                    return new ParameterizedClientCalculatedValue(this, entry, query);
                }
                return new ClientCalculatedValue(this, entry, query);
            }
            else
            {
                if (UseParameters)
                {
                    return new ParameterizedCalculatedValue(this, entry, query);
                }
                return new CalculateValueStrategy(this, entry, query);
            }
        }

        /// <summary>
        /// True only for text that the vendor helper recognises as a variable and that is already a
        /// command parameter or a declared variable.
        /// </summary>
        internal bool IsVariableOrParameter(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            if (!_sqlVendorHelper.IsVariable(value))
            {
                return false;
            }
            return _command.Parameters.Contains(_sqlVendorHelper.GetCollectionParameterName(value)) || _queryVariables.ContainsKey(value);
        }

        private SqlBuilder.IValueCalculator GetCalculateSimpleValueStrategy(IServerAttribute attribute, object value)
        {
            if (UseParameters)
            {
                return new ParameterizedSimpleValueCalculator(attribute, value, this);
            }
            return new SimpleValueCalculator(attribute, value);
        }

        private SqlBuilder.ISQLFormatCalculator GetCalculateFormatStrategy()
        {
            if (UseParameters)
            {
                return new ParameterizedSQLFormatCalculator(this);
            }
            return new SQLFormatCalculator(this);
        }

        /// <summary>
        /// Picks the parameterized builder when the static _useParameters is set, the text builder
        /// otherwise.
        /// </summary>
        private SqlBuilder.IConstraintBuilder GetConstraintBuilderStrategy(IAttributeConstraint constraint, string attributeSql)
        {
            if (_useParameters)
            {
                return new ParameterizedConstraintBuilder(this, constraint, attributeSql, _filterAttrMacroProvider);
            }
            return new TextConstraintBuilder(this, constraint, attributeSql, _filterAttrMacroProvider);
        }
        #endregion

        #region Соединения

        /// <summary>
        /// Synthetic join for the root of a referenced entity reached through a reference. It joins
        /// from the reference column to the referenced field (reference by parent field) or to the
        /// referenced entity's single database key. Only FromColumn, ToColumn, Required and Table
        /// are readable; the other members throw, and NeedsOuterJoin stops at this type before
        /// reading them.
        /// </summary>
        private class LinkedJoin : IAddedJoin, IJoin
        {
            private IServerReferenceAttribute reference;
            private IJoin referencedRoot;
            private bool _required;

            public LinkedJoin(IServerReferenceAttribute reference, IJoin referencedRoot, bool required)
            {
                this.reference = reference;
                this.referencedRoot = referencedRoot;
                _required = required;
            }

            public IJoin FromJoin
            {
                get { throw new SqlBuilderException("Попытка использовать свойство FromJoin у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public string FromColumn
            {
                get { return reference.Column; }
            }

            public string ToColumn
            {
                get
                {
                    if (!string.IsNullOrEmpty(reference.ParentFieldName))
                    {
                        return reference.ReferencedField.Column;
                    }
                    return referencedRoot.Owner.SingleDatabaseKey.Column;
                }
            }

            public bool Required
            {
                get { return _required; }
            }

            public IServerEntity Owner
            {
                get { throw new SqlBuilderException("Попытка использовать свойство Owner у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public string Table
            {
                get { return referencedRoot.Table; }
            }

            public string Alias
            {
                get { throw new SqlBuilderException("Попытка использовать свойство Alias у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public string View
            {
                get { throw new SqlBuilderException("Попытка использовать свойство Alias у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public bool RequiredForCreate
            {
                get { throw new SqlBuilderException("Попытка использовать свойство RequiredForCreate у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }
        }

        /// <summary>
        /// Join for a detail attribute: from the parent reference's referenced field to the child's
        /// target reference column, in the parent reference's table; always required. Owner, Alias,
        /// View and RequiredForCreate throw.
        /// </summary>
        private class DetailJoin : IAddedJoin, IJoin
        {
            private IServerDetailAttribute detail;
            private IJoin detailRoot;

            public DetailJoin(IServerDetailAttribute detail, IJoin detailRoot)
            {
                this.detail = detail;
                this.detailRoot = detailRoot;
            }

            public IJoin FromJoin
            {
                get { return detail.SourceChild.ParentRef.ReferencedField.Join; }
            }

            public string FromColumn
            {
                get { return detail.SourceChild.ParentRef.ReferencedField.Column; }
            }

            public string ToColumn
            {
                get { return detail.SourceChild.ToRef.Column; }
            }

            public bool Required
            {
                get { return true; }
            }

            public IServerEntity Owner
            {
                get { throw new SqlBuilderException("Попытка использовать свойство Alias у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public string Table
            {
                get { return detail.SourceChild.ParentRef.Cast<IServerAttribute>().Join.Table; }
            }

            public string Alias
            {
                get { throw new SqlBuilderException("Попытка использовать свойство Alias у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public string View
            {
                get { throw new SqlBuilderException("Попытка использовать свойство Alias у класса SqlBuilder.LinkedJoin", SqlBuilder.log); }
            }

            public bool RequiredForCreate
            {
                get { throw new SqlBuilderException("Попытка использовать свойство RequiredForCreate у класса SqlBuilder.DetailJoin", SqlBuilder.log); }
            }
        }

        #endregion

        #region Кэширование вычислений

        /// <summary>
        /// Хранит идентификатор (имя параметра или переменной) и признак его использования.
        /// </summary>
        public class IDHolder
        {
            public string Value { get; private set; }

            /// <summary>
            /// Set when a statement refers to the name; RemoveUnusedParameters keeps InUse holders
            /// and may remove the parameters of the others.
            /// </summary>
            public bool InUse { get; set; }

            public IDHolder(string value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Описывает вычисляемое значение.
        /// </summary>
        public struct ValueHolder
        {
            /// <summary>
            /// Хранит выражение SQL, которое осуществляет вычисления для поля
            /// </summary>
            public string Value { get; private set; }
            
            /// <summary>
            /// Логические флаг, поднятый в случае если используется параметр
            /// </summary>
            public bool IsParameter { get; private set; }

            /// <summary>
            /// Возвращает холдер для выражения, являющегося параметром.
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static ValueHolder Parameter(string value)
            {
                return new ValueHolder
                           {
                               Value = value,
                               IsParameter = true
                           };
            }

            /// <summary>
            /// Возвращает холдер для выражения, которое полностью описывает вычисление.
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static ValueHolder Text(string value)
            {
                return new ValueHolder
                           {
                               Value = value,
                               IsParameter = false
                           };
            }

            /// <summary>
            /// Parameter values get a "[+]" suffix in log output.
            /// </summary>
            public override string ToString()
            {
                if (IsParameter)
                {
                    return Value + "[+]";                    
                }
                return Value;
            }
        }

        #region Provider атрибутивных макросов

        /// <summary>
        /// Replaces %{AttributeName}% macros in filter text with the SQL expression of that
        /// attribute in the current query, registering joins on first use. Expressions are cached
        /// per attribute name for the provider's lifetime, one provider per builder. If any macro
        /// in a string names an attribute the entity lacks, the whole string is returned unchanged.
        /// The target type, allocator and wrapper arguments are not used.
        /// </summary>
        public class AttributeMacroProvider : IMacroProviderEx
        {
            private const string MACRO_ATTR_OPEN = "%{";
            private const string MACRO_ATTR_CLOSE = "}%";

            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            private IAttributeProcessor _attrProcessor;
            // Закешированные представления
            private Dictionary<string, string> _substitutions = new Dictionary<string, string>();

            public AttributeMacroProvider(SqlBuilder owner)
            {
                _attrProcessor = new SqlBuilderAttributeProcessor(owner);
            }
            
            internal AttributeMacroProvider(IAttributeProcessor processor)
            {
               _attrProcessor = processor; 
            }
            
            public bool IsMacro(string testString)
            {
                log.DebugFormat("IsMacro, вход. string={0}", testString);
                var result = IsMacroInternal(testString);
                log.DebugFormat("IsMacro, выход. result={0}", result);
                return result;
            }

            /// <summary>
            /// With isEntireString the text must be exactly one macro on a known attribute, else it
            /// is returned unchanged with a warning; the result is always plain text.
            /// </summary>
            public ResolvedMacro ResolveMacro(string macro, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
            {
                log.DebugFormat("ResolveMacro, вход. macro={0}, isEntireString={1}", macro, isEntireString);
                string result;
                if (isEntireString && !IsMacroInternal(macro))
                {
                    log.WarnFormat("Входная строка не является целиком макросом на какой-то аттрибут");
                    result = macro;
                }
                else
                {
                    result = ReplaceAllInternal(macro);
                }
                log.DebugFormat("ResolveMacro, выход. result={0}", result);
                return ResolvedMacro.FromText(result);
            }

            public string ReplaceAll(string target, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
            {
                log.DebugFormat("ReplaceAll, вход. target={0}", target);
                string result = ReplaceAllInternal(target);
                log.DebugFormat("ReplaceAll, выход. result={0}", result);
                return result;
            }

            /// <summary>
            /// True only when the first macro spans the whole string and names a known attribute:
            /// "%{Name}%" qualifies, "x %{Name}%" does not.
            /// </summary>
            private bool IsMacroInternal(string testString)
            {
                bool result = false;

                int nextStart;
                int nextEnd;
                var attrName = ObtainNextAttributeMacro(testString, 0, out nextStart, out nextEnd);

                if (attrName != null)
                {
                    if (nextStart != 0 || nextEnd != testString.Length)
                    {
                        log.WarnFormat("Входная строка не является целиком макросом: string={0}", testString);
                        return result;
                    }

                    var attr = _attrProcessor.FindAttributeByName(attrName);
                    if (attr == null)
                    {
                        return result;
                    }

                    result = true;
                }

                return result;
            }

            /// <summary>
            /// Copies the text between macros and inserts each attribute's expression, with printed
            /// marking where copying stopped. "a=%{X}% or b=%{Y}%" becomes "a=&lt;X sql&gt; or
            /// b=&lt;Y sql&gt;". Scanning stops at a malformed macro and the rest is copied
            /// verbatim.
            /// </summary>
            private string ReplaceAllInternal(string target)
            {
                var buffer = new StringBuilder();

                int next;
                int nextEnd;
                var printed = 0;
                var attrName = ObtainNextAttributeMacro(target, 0, out next, out nextEnd);
                while (attrName != null)
                {
                    var attr = _attrProcessor.FindAttributeByName(attrName);
                    if (attr == null)
                    {
                        // Если аттрибут не найден - заменять нечего.
                        buffer.Clear();
                        buffer.Append(target);
                        return buffer.ToString();
                    }

                    var substitution = GetAttributeSubstitution(attr);

                    // add not processed txt
                    buffer.Append(target, printed, next - printed);
                    // add our inserted text
                    buffer.Append(substitution);

                    printed = nextEnd;
                    attrName = ObtainNextAttributeMacro(target, nextEnd, out next, out nextEnd);
                }

                // add remaining not processed txt
                buffer.Append(target, printed, target.Length - printed);

                return buffer.ToString();
            }

            /// <summary>
            /// Finds the next macro from fromIndex and returns its inner name, with start and
            /// exclusive end. For "%{Name}%" the close is at 6, end becomes 8, and the name is the
            /// 4 characters from index 2. A missing close, a new open before the close, or empty
            /// input give null. The length subtracts twice the open marker's length, equal to open
            /// plus close since both are two characters.
            /// </summary>
            private string ObtainNextAttributeMacro(string source, int fromIndex, out int startIndex, out int endIndex)
            {
                startIndex = endIndex = -1;

                if (string.IsNullOrEmpty(source))
                {
                    return null;
                }

                startIndex = source.IndexOf(MACRO_ATTR_OPEN, fromIndex);
                if (startIndex >= 0)
                {
                    endIndex = source.IndexOf(MACRO_ATTR_CLOSE, startIndex);
                    if (endIndex < 0)
                    {
                        log.WarnFormat("Не найдены закрывающие символы: source={0}, fromIndex={1}", source, fromIndex);
                        return null;
                    }
                    endIndex = endIndex + MACRO_ATTR_CLOSE.Length;

                    var tempStartIndex = source.IndexOf(MACRO_ATTR_OPEN, startIndex + MACRO_ATTR_OPEN.Length);
                    if (tempStartIndex > -1 && tempStartIndex < endIndex)
                    {
                        log.WarnFormat("Ожидается закрывающий символ: source={0}, fromIndex={1}", source, fromIndex);
                        return null;
                    }

                    return source.Substring(startIndex + MACRO_ATTR_OPEN.Length, endIndex - startIndex - 2 * MACRO_ATTR_OPEN.Length);
                }

                return null;
            }

            /// <summary>
            /// Joins are registered only the first time an attribute's expression is built; later
            /// uses reuse the cached text.
            /// </summary>
            private string GetAttributeSubstitution(IServerAttribute attribute)
            {
                string substitution = null;

                var attrName = attribute.Name;
                if (!_substitutions.TryGetValue(attrName, out substitution))
                {
                    log.DebugFormat("Строим представление для аттрибута: attrName={0}", attrName);
                    substitution = _attrProcessor.GetAttributeEntry(attribute);
                    _substitutions.Add(attrName, substitution);
                    log.DebugFormat("Построено представление: attrSql={0}", substitution);
                }

                return substitution;
            }

            /// <summary>
            /// Seam for looking up and rendering attributes; SqlBuilderAttributeProcessor binds it
            /// to a builder, and the internal constructor accepts another implementation.
            /// </summary>
            public interface IAttributeProcessor
            {
                IServerAttribute FindAttributeByName(string attrName);
                string GetAttributeEntry(IServerAttribute attribute);
            }

            private class SqlBuilderAttributeProcessor : IAttributeProcessor
            {
                private SqlBuilder _owner;

                public SqlBuilderAttributeProcessor(SqlBuilder owner)
                {
                    _owner = owner;
                }

                /// <summary>
                /// Looks the name up on the current query's entity; a miss logs and returns null,
                /// which makes ReplaceAllInternal leave the text unchanged.
                /// </summary>
                public IServerAttribute FindAttributeByName(string attrName)
                {
                    var entity = _owner.Query.Entity;

                    var attr = entity.GetAttribute(attrName);
                    if (attr == null)
                    {
                        log.WarnFormat("Аттрибут не найден: entity={0}, attr={1}", entity, attrName);
                        return null;
                    }

                    return attr;
                }

                /// <summary>
                /// Calculated attributes render as their expression without joins; others register
                /// their joins and render as a qualified column.
                /// </summary>
                public string GetAttributeEntry(IServerAttribute attribute)
                {
                    if (StringUtils.IsNullOrEmpty(attribute.CalculatedExpression))
                    {
                        var entryAlias = _owner.AddAttributeJoins(attribute, string.Empty, null, null, null, false);
                        return _owner.GetColumnEntry(attribute, entryAlias);
                    }

                    return attribute.CalculatedExpression;
                }
            }
        }


        #endregion

        private interface IValueCalculator
        {
            string Calculate();
        }

        /// <summary>
        /// Стратегия вычисления значения атрибута с подстановкой значений непосредственно в текст запроса.
        /// </summary>
        private class CalculateValueStrategy : IValueCalculator
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            /// <summary>
            /// Matches a letter, digit or underscore; used to tell a standalone SELECT keyword from
            /// one inside a longer word.
            /// </summary>
            private static readonly Regex WordSymbolPattern = new Regex("\\w");

            protected readonly SqlBuilder owner;
            protected readonly IAttributeEntry<IServerAttribute> entry;
            protected readonly IQuery query;

            public CalculateValueStrategy(SqlBuilder owner, IAttributeEntry<IServerAttribute> entry, IQuery query)
            {
                this.owner  = owner;
                this.query  = query;
                this.entry = entry;
            }

            /// <summary>
            /// Признак обработки зависимостей, хранимых функций и подзапросов в значении.
            /// </summary>
            protected virtual bool ResolvesSqlExpressions
            {
                get { return true; }
            }


            /// <summary>
            /// Inline value pipeline for INSERT, UPDATE and DELETE. After futures are unwrapped,
            /// null gives NULL, an array becomes a parameter and an empty string gives the type
            /// default. Text then goes through resolver macros, %DATANOW%, dependencies,
            /// %ParentID%, stored functions and nested SELECTs; untouched text becomes a literal.
            /// Deletes return there; key attributes are saved as the object ID or take the parent's
            /// key. defaultValue is what is returned.
            /// </summary>
            public string Calculate()
            {

                log.Debug("Метод CalculatedValue вход");

                var attribute = entry.Attribute;
                var value = entry.Value;

                value = ResolveFutureValue(value);

                if (Convert.IsDBNull(value)
                    || value == null)
                {
                    return "NULL";
                }

                var defaultValue = GetDefaultValue(attribute);

                var isNestedQuery = false;
                var isProcessed = false;
                
                log.DebugFormat("Значение атрибута {1} до преобразований [{0}]", value, attribute.Name);

                if (value is Array)
                {
                    var attArray = ((Array)value);
                    return InsertArray(attribute, attArray);
                }

                var calculatedValue = value as string;
                if (calculatedValue == null)
                {
                    calculatedValue = value.ObjectToString();
                }

                log.DebugFormat("Значение атрибута после 1 преобразования [{0}]", calculatedValue);

                if (string.IsNullOrEmpty(calculatedValue))
                {
                    return defaultValue;
                }

                var macroResolvedValue = owner.Resolver.ReplaceAll(calculatedValue, owner.Wrapper);
                log.DebugFormat("Значение атрибута после ReplaceAll [{0}]", calculatedValue);
                if (!macroResolvedValue.Equals(calculatedValue))
                {
                    calculatedValue = macroResolvedValue;
                    defaultValue = calculatedValue;
                    isProcessed = true;
                }

                // Вычисление текущей даты или даты регистрации
                if (calculatedValue.IndexOf("%DATANOW%") >= 0)
                {
                    // The whole value is replaced by the wrapped current date, not just the macro:
                    // "x %DATANOW%" becomes the date literal alone.
                    var dateString = CommonUtils.DateToString(DateTime.Now);
                    calculatedValue = owner.Wrapper.WrapTyped(dateString, attribute.PhysicalType);
                    defaultValue = calculatedValue;
                    isProcessed = true;
                }
                log.DebugFormat("Значение атрибута после поиска текущей даты или даты регистрации [{0}]", calculatedValue);

                // Поиск зависимостей по атрибутам
                if (ResolvesSqlExpressions && calculatedValue.IndexOf("%Attribute=") >= 0)
                {
                    // The dependency must already be in _keys2parameters from an earlier
                    // attribute; the holder is marked in use so its parameter survives pruning. An
                    // unknown name raises SqlBuilderException.
                    var sDependentAttrName = calculatedValue.ExtractAttribute();
                    if (owner._keys2parameters.ContainsKey(sDependentAttrName))
                    {
                        var idHolder = owner._keys2parameters[sDependentAttrName];
                        var idValue = idHolder.Value;
                        idHolder.InUse = true;

                        calculatedValue = calculatedValue.ReplaceCalculatedAttribute(sDependentAttrName, idValue);
                        defaultValue = calculatedValue;
                        isProcessed = true;
                    }
                    else
                    {
                        throw new SqlBuilderException(log, "Не удалось найти атрибут [{0}], от которого зависит атрибут [{1}]", 
                            sDependentAttrName, attribute.Name);
                    }
                }

                log.DebugFormat("Значение атрибута после поиска зависимостей по атрибутам {0}", calculatedValue);

                // Ссылка на значение ключа родительского запроса
                if (calculatedValue.IndexOf("%ParentID%") >= 0)
                {
                    // ObjStrValue marks the saved parent key as used; it returns null when nothing
                    // was saved.
                    var pi = owner.ObjStrValue(attribute);
                    calculatedValue = calculatedValue.Replace("%ParentID%", pi);
                    defaultValue = calculatedValue;
                    isProcessed = true;
                }

                log.DebugFormat("Значение атрибута после поиска ссылки на родительский запрос {0}", calculatedValue);

                // хранимые функции
                var queryStorageName = ResolvesSqlExpressions
                    ? owner._sqlVendorHelper.GenerateFunctionCallVariableName(calculatedValue, owner._queryVariables, owner.Suffix)
                    : null;
                // A recognised stored function call is stored in a new declared variable through
                // an assignment statement, and the value becomes the variable name.
                if (null != queryStorageName)
                {
                    owner._queryVariables.Add(queryStorageName, attribute.PhysicalType);
                    owner._keys2parameters.Add(attribute.Name, new IDHolder(queryStorageName) { InUse = true });

                    var assignmentExpression = owner._sqlVendorHelper.GenerateFunctionCallOperation(queryStorageName, calculatedValue);
                    owner._operationList.Add(assignmentExpression);

                    calculatedValue = queryStorageName;
                    defaultValue = calculatedValue;
                    isProcessed = true;
                }
                
                log.DebugFormat("Значение атрибута после поиска хранимых функций {0}", calculatedValue);
                
                #region Подзапросы

                // Only the first SELECT is examined, with the characters just before and after it:
                // "(SELECT x FROM t)" is a subquery, "NOSELECT" and "SELECTED" are not.
                var selectIndex = calculatedValue.IndexOf("SELECT", StringComparison.OrdinalIgnoreCase);
                if (ResolvesSqlExpressions && selectIndex >= 0)
                {
                    // если ключевое слово SELECT окружено буквой, цифрой или подчеркиванием,
                    // такое значение подзапросом не считаем.
                    var wordsC = ( selectIndex > 0 ? calculatedValue[selectIndex - 1].ToString() : ""
                        ) + (selectIndex < calculatedValue.Length - "SELECT".Length ? calculatedValue[selectIndex + "SELECT".Length].ToString() : "");

                    if (!WordSymbolPattern.IsMatch(wordsC))
                    {
                        isNestedQuery = true;
                        calculatedValue = owner.CalculateNestedQuery(attribute, calculatedValue, query);
                        defaultValue = calculatedValue;
                        isProcessed = true;
                    }
                }

                log.DebugFormat("Значение атрибута после поиска подзапросов {0}", calculatedValue);

                // Любые остальные значения обрабатывать следующим образом
                if (!owner.IsVariableOrParameter(calculatedValue) && !isProcessed)
                {
                    // Text that no step changed is wrapped as a typed literal, unless it is a
                    // vendor variable or the attribute is RegistrationNumber, which stays raw for
                    // AdjustVendorSpecificSymbols.
                    if (!owner._sqlVendorHelper.IsVariable(calculatedValue) && attribute.Name != "RegistrationNumber")
                    {
                        calculatedValue = owner.Wrapper.WrapTyped(calculatedValue, attribute.PhysicalType);
                    }

                    defaultValue = calculatedValue;
                    isProcessed = true;

                }

                log.DebugFormat("Значение атрибута после обработки всех остальных значений [{0}]", calculatedValue);

                #endregion

                // Delete values are used as computed; the key handling below applies to inserts
                // and updates only.
                if (query is IDeleteQuery)
                {
                    return defaultValue;
                }

                // Поиск значений ПК и замена их на простые.
                if ((attribute.DatabasePrimaryKey || attribute .ModelPrimaryKey))
                {
                    // Key attributes. Without a parent query the value is saved as the object ID.
                    // A nested query gets an InputOutput parameter named after it, and a variable
                    // or parameter is recorded for dependencies. Otherwise, outside create queries
                    // and with no dependency entry yet, the saved key is bound to a parameter
                    // named "p" plus the column. With a parent query, the parent's saved key
                    // replaces the value.
                    var parentQuery = GetParentQuery();
                    if (parentQuery == null)
                    {
                        owner.SaveObjectID(attribute, calculatedValue);
                        if (isNestedQuery)
                        {
                            var returnParam = owner.Provider.CreateParameter(owner.Command, owner.ObjStrValue(attribute));
                            returnParam.Direction = ParameterDirection.InputOutput;
                            returnParam.Value = 0;
                        }
                        else if (isProcessed && owner.IsVariableOrParameter(defaultValue))
                        {
                            if (!owner._keys2parameters.ContainsKey(attribute.Name))
                            {
                                owner._keys2parameters.Add(attribute.Name, new IDHolder(defaultValue) { InUse = true });
                            }
                        }
                        else if (!owner._keys2parameters.ContainsKey(attribute.Name) 
                          && !(query is IWriteQuery && ((IWriteQuery)query).ForCreate))
                        {
                            // Numeric keys become an InputOutput parameter with that number,
                            // checked against any existing parameter of the same name. A mismatch,
                            // like any failure inside the try, falls back to AssignFromID, as do
                            // non-numeric keys.
                            var partialvalue = owner.FindObjStrValue(attribute);
                            defaultValue = owner._sqlVendorHelper.GetParameterInsertion("p" + attribute.Column);

                            var defaultName = owner._sqlVendorHelper.GetCollectionParameterName("p" + attribute.Column);

                            var setValue = Unwrap(partialvalue.Value);
                            long idValue;
                            if (!CommonUtils.TryConvertTo(setValue, out idValue))
                            {
                                calculatedValue = AssignFromID(attribute, defaultValue, partialvalue);
                            }
                            else
                            {
                                try
                                {
                                    
                                    if (owner.Command.Parameters.Contains(defaultName))
                                    {
                                        object commandValue = ((IDbDataParameter)owner.Command.Parameters[defaultName]).Value;
                                        if (Convert.ToInt64(commandValue) != idValue)
                                        {
                                            throw new SqlBuilderException(log,
                                                "Не удалось корректно добавить SQL-параметр {0} со значением {1}", defaultValue,
                                                idValue);
                                        }
                                    }
                                    else
                                    {
                                        var returnParam = owner.Provider.CreateParameter(owner.Command, defaultValue);
                                        returnParam.Direction = ParameterDirection.InputOutput;
                                        returnParam.Value = idValue;

                                        owner._unusedParameters.Add(defaultValue);
                                        owner._keys2parameters.Add(attribute.Name, new IDHolder(defaultValue));
                                    }
                                }
                                catch (Exception)
                                {
                                    calculatedValue = AssignFromID(attribute, defaultValue, partialvalue);
                                }
                            }
                        }
                    }
                    else
                    {
                        calculatedValue = owner.ObjStrValue(attribute);
                        defaultValue = calculatedValue;
                        isProcessed = true;
                    }
                }

                log.DebugFormat("Значение атрибута после обработки ID [{0}]", calculatedValue);

                return defaultValue;

            }

            /// <summary>
            /// Binds a non-numeric key: an InputOutput parameter named valueToReturn gets the saved
            /// value, and an assignment of that value to the vendor's "ID" parameter is added. The
            /// attribute's dependency entry points to that "ID" parameter; throws if the attribute
            /// already has one.
            /// </summary>
            private string AssignFromID(IServerAttribute attribute, string valueToReturn, SqlBuilder.IDHolder holder)
            {
                string newValue = holder.Value;
                holder.InUse = true;
                var returnParam = owner.Provider.CreateParameter(owner.Command, valueToReturn);
                returnParam.Direction = ParameterDirection.InputOutput;
                returnParam.Value = newValue;
                var parameterBuf = owner._sqlVendorHelper.GetParameterInsertion("ID");
                var assignmentExpression = owner._sqlVendorHelper.GenerateParameterAssignmentOperation(parameterBuf, newValue);
                owner._keys2parameters.Add(attribute.Name, new IDHolder(parameterBuf) { InUse = true });
                owner._operationList.Add(assignmentExpression);
                return newValue;
            }

            /// <summary>
            /// The write query's ParentQuery, else its first sequential parent whatever its
            /// ForCreate flag, else null; a non-write query must be an IDeleteQuery.
            /// </summary>
            private IQuery GetParentQuery()
            {
                IQuery parent;
                var wQuery = query as IWriteQuery;
                if (null != wQuery)
                {
                    parent = wQuery.ParentQuery;
                    if (null == parent)
                    {
                        foreach (IModifyingQuery2 sParent in wQuery.ParentSeqQueries)
                        {
                            var wParent = sParent as IWriteQuery;
                            if (wParent != null && !wParent.ForCreate)
                            {
                                parent = wParent;
                                break;
                            }
                            parent = sParent;
                            break;
                        }
                    }
                }
                else
                {
                    parent = ((IDeleteQuery)query).ParentQuery;
                }
                return parent;
            }


            protected string InsertArray(IServerAttribute attribute, Array array)
            {
                var resolved = ParameterizedCalculatedValue.InsertArrayImpl(attribute, array, owner);
                return resolved.Value;
            }
        }

        /// <summary>
        /// Inline strategy for client-supplied values: dependency, stored-function and subquery
        /// handling are off, so client text never becomes a declared variable or nested statement.
        /// Macros, dates, %ParentID% and literal wrapping still apply.
        /// </summary>
        private class ClientCalculatedValue : CalculateValueStrategy 
        {
            public ClientCalculatedValue(SqlBuilder owner, IAttributeEntry<IServerAttribute> entry, IQuery query)
                : base(owner, entry, query)
            {
            }

            protected override bool ResolvesSqlExpressions
            {
                get { return false; }
            }
        }


        /// <summary>
        /// Стратегия, реализующая построение парамеризованных запросов. 
        /// </summary>
        private class ParameterizedCalculatedValue : IValueCalculator
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            protected readonly SqlBuilder owner;
            protected readonly IAttributeEntry<IServerAttribute> entry;
            protected readonly IQuery query;
            protected readonly IParameterAllocator allocator;
            private DataTypes _attributeType;
            /// <summary>
            /// Set when a SELECT value was turned into a nested-query variable;
            /// SetKeyParameterDirection then works on the saved key's parameter.
            /// </summary>
            private bool _isSubRequest;

            public ParameterizedCalculatedValue(SqlBuilder owner, IAttributeEntry<IServerAttribute> entry, IQuery query)
            {
                this.owner = owner;
                this.query = query;
                this.entry = entry;
                this.allocator = owner.Allocator;
            }

            /// <summary>
            /// Computes the value as a ValueHolder, then applies key handling.
            /// </summary>
            public string Calculate()
            {
                log.Debug("Метод CalculatedValue вход");

                var attribute = entry.Attribute;
                _attributeType = attribute.PhysicalType;

                var value = Calculate(attribute);
                return PostProcessKeyAttribute(attribute, value);
            }

            /// <summary>
            /// Null gives a null parameter and arrays a parameter. Non-strings give a parameter, or
            /// the parent's saved key for keys with a parent query. Empty strings give a parameter;
            /// existing variables stay. Text without '%' is tried as a wrapped literal, then
            /// parsed: "42" for Numeric becomes a parameter. Otherwise public macros, then
            /// dependency, function and subquery handling run, and unchanged text is tried again.
            /// </summary>
            private ValueHolder Calculate(IServerAttribute attribute)
            {
                var value = SqlBuilder.ResolveFutureValue(entry.Value);
                if (Convert.IsDBNull(value) || value == null)
                {
                    return ValueHolder.Parameter(allocator.CreateParameter(_attributeType, null));
                }

                log.DebugFormat("Значение атрибута {1} до преобразований [{0}]", value, attribute.Name);
                if (value is Array)
                {
                    var attArray = ((Array)value);
                    return InsertArray(attribute, attArray);
                }

                var calculatedValue = value as string;
                if (calculatedValue == null)
                {
                    if (IsAKey(attribute) && null != GetParentQuery())
                    {
                        return ValueHolder.Text(owner.ObjStrValue(attribute));
                    }
                    return ValueHolder.Parameter(allocator.CreateParameter(_attributeType, value));
                }

                // Пустая строка для нестроковых типов передается как NULL.
#region Обработка пустой строки
                if (calculatedValue == "")
                {
                    if (_attributeType.IsString())
                    {
                        return ValueHolder.Parameter(allocator.CreateParameter(_attributeType, calculatedValue));
                    }
                    return ValueHolder.Parameter(allocator.CreateParameter(_attributeType, null));
                }
#endregion

                log.DebugFormat("Начата обработка строкового НЕ пустого значения атрибута");

                if (owner.IsVariableOrParameter(calculatedValue))
                {
                    return ValueHolder.Text(calculatedValue);
                }

                // Попробовать парсинг на не модифицированной строке.
                if (!ContainsMacros(calculatedValue))
                {
                    if (_attributeType.IsString() && CheckWrapped(calculatedValue))
                    {
                        return ValueHolder.Text(calculatedValue);
                    }
                    object parameterValue;
                    if (TryParse(calculatedValue, attribute, _attributeType, out parameterValue))
                    {
                        // Если сконвертировалось, то считается, что это готовое значение (константа), незачем его прогонять через макросы.
                        calculatedValue = allocator.CreateParameter(_attributeType, parameterValue);
                        return ValueHolder.Parameter(calculatedValue);
                    }
                }

                // Макросы
                var rawValue = calculatedValue;
#region Обработка публичных макросов
                if (ResolvePublicMacros(attribute, calculatedValue, out calculatedValue))
                {
                    return ValueHolder.Text(calculatedValue);
                }
#endregion


                log.DebugFormat("Значение атрибута после поиска текущей даты или даты регистрации {0}", calculatedValue);

#region Обработка системных макросов
                if (ResolveSystemMacros(attribute, calculatedValue, out calculatedValue))
                {
                    return ValueHolder.Text(calculatedValue);
                }
#endregion


                // Любые остальные значения обрабатывать следующим образом
                log.DebugFormat("Значение атрибута после обработки всех остальных значений {0}", calculatedValue);
                if (owner.IsVariableOrParameter(calculatedValue))
                {
                    return ValueHolder.Text(calculatedValue);
                }


                var result = ValueHolder.Text(calculatedValue);
                var processed = rawValue != calculatedValue;
                if (!processed)
                {
                    if (_attributeType.IsString() && CheckWrapped(calculatedValue))
                    {
                        return ValueHolder.Text(calculatedValue);
                    }
                    object parameterValue;
                    if (TryParse(calculatedValue, attribute, _attributeType, out parameterValue))
                    {
                        result = ValueHolder.Parameter(allocator.CreateParameter(_attributeType, parameterValue));                        
                    }
                    else if (IsDisabledText())
                    {
                        throw new SqlBuilderException(log, "Ошибка конвертации [{0}] в {1}", calculatedValue, _attributeType);
                    }
                    else
                    {
                        log.DebugFormat("Несконвертировавшееся значение [{0}] в {1}", calculatedValue, _attributeType);
                    }
                }

                
                return result; 
            }

            protected virtual bool CheckWrapped(string calculatedValue)
            {
                return IsWrapped(calculatedValue);
            }

            /// <summary>
            /// The client variant returns true, so client text that cannot be converted to the
            /// attribute type raises SqlBuilderException.
            /// </summary>
            protected virtual bool IsDisabledText()
            {
                return false;
            }

            /// <summary>
            /// Resolves %DATANOW% to the current time and %ParentID% lazily to the saved parent
            /// key, together with the resolver's macros. Returns the IsSafeSQL result of the
            /// replacer's result type; when true, the caller uses the output as is.
            /// </summary>
            protected virtual bool ResolvePublicMacros(IServerAttribute attribute, string calculatedValue, out string result)
            {
                var macro = new SimpleMacroProvider("%DATANOW%", DateTime.Now);
                macro.AddMacro("%ParentID%", new MacroDelegate(true, () =>
                                                              {
                                                                  var parentId = owner.ObjStrValue(attribute);
                                                                  return parentId;
                                                              }));

                var replacer = new MacroReplacerEx(allocator, owner.Wrapper);
                replacer.Replace(owner.Resolver, calculatedValue, _attributeType, macro);

                result = replacer.Output;
                log.DebugFormat("Значение атрибута после ReplaceAll [{0}]", calculatedValue);
                return replacer.ResultType.IsSafeSQL();
            }

            /// <summary>
            /// Applies dependency, stored-function and subquery handling in that order and always
            /// returns false, so the caller goes on checking the rewritten text.
            /// </summary>
            protected virtual bool ResolveSystemMacros(IServerAttribute attribute, string calculatedValue, out string result)
            {
                // Вычисление зависимостей атрибутов
                calculatedValue = CheckForDependency(attribute, calculatedValue);
                log.DebugFormat("Значение атрибута после поиска зависимостей по атрибутам {0}", calculatedValue);

                // Вычисление хранимых процедур
                calculatedValue = CheckForFunctionCall(attribute, calculatedValue);
                log.DebugFormat("Значение атрибута после поиска хранимых функций {0}", calculatedValue);

                // Поиск вложенных запросов.
                calculatedValue = CheckSubRequest(attribute, calculatedValue);
                log.DebugFormat("Значение атрибута после поиска подзапросов {0}", calculatedValue);

                result = calculatedValue;
                return false;
            }


            /// <summary>
            /// Non-keys pass through. A key without a parent query is saved as the object ID, its
            /// holder left not in use and its parameter made InputOutput. A key with a parent query
            /// schedules its own parameter for removal and takes the parent's saved key instead.
            /// </summary>
            private string PostProcessKeyAttribute(IServerAttribute attribute, ValueHolder value)
            {


                var resultValue = value.Value;
                
                if (!IsAKey(attribute))
                {
                    return resultValue;
                }

                if (null == GetParentQuery())
                {
                    var keyParam = owner.SaveObjectID(attribute, resultValue);
                    SetKeyParameterDirection(attribute, resultValue);
                    keyParam.InUse = false;
                    return resultValue;
                }
                
                log.DebugFormat("PostProcessKeyAttribute. Schedule remove attr={0}, value={1}", attribute, value);
                
                if (value.IsParameter)
                {
                    owner._unusedParameters.Add(value.Value);
                }

                resultValue = owner.ObjStrValue(attribute);
                return resultValue;
            }

            /// <summary>
            /// For a nested-query key, the parameter named after the saved key is fetched or
            /// created with value 0; otherwise an existing parameter named after the value is used.
            /// Either becomes InputOutput, so the database can return its value.
            /// </summary>
            private void SetKeyParameterDirection(IServerAttribute attribute, string calculatedValue)
            {
                if (_isSubRequest)
                {
                    var objStrValue = owner.ObjStrValue(attribute);
                    var parameter = GetOrCreateParameter(objStrValue);
                    parameter.Direction = ParameterDirection.InputOutput;
                    return;
                }
                
                var defaultName = owner._sqlVendorHelper.GetCollectionParameterName(calculatedValue);

                if (owner.Command.Parameters.Contains(defaultName))
                {
                    var requestParam = (IDataParameter)owner.Command.Parameters[defaultName];
                    requestParam.Direction = ParameterDirection.InputOutput;
                }
            }

            /// <summary>
            /// ENUM values are parsed with the attribute's own enum names first; everything else
            /// converts to the CLR type of the data type.
            /// </summary>
            private bool TryParse(string text, IServerAttribute attribute, DataTypes dataTypes, out object parameterValue)
            {
                int ivalue;
                if (dataTypes == DataTypes.ENUM
                    && attribute.TryParseEnumValue(text, out ivalue))
                {
                    parameterValue = ivalue;
                    return true;
                }
                return text.TryConvertTo(dataTypes.ToType(), out parameterValue);
            }

            private IQuery GetParentQuery()
            {
                IQuery parent;
                var wQuery = query as IWriteQuery;
                if (null != wQuery)
                {
                    parent = wQuery.ParentQuery;
                    if (null == parent)
                    {
                        foreach (IModifyingQuery2 sParent in wQuery.ParentSeqQueries)
                        {
                            var wParent = sParent as IWriteQuery;
                            if (wParent != null && !wParent.ForCreate)
                            {
                                parent = wParent;
                                break;
                            }
                            parent = sParent;
                            break;
                        }
                    }
                }
                else
                {
                    parent = ((IDeleteQuery)query).ParentQuery;
                }
                return parent;
            }

            /// <summary>
            /// Returns the text unchanged when it holds no %Attribute=...% reference. Otherwise it
            /// substitutes the variable recorded for that attribute, or throws when none was
            /// recorded.
            /// </summary>
            private string CheckForDependency(IServerAttribute attribute, string calculatedValue)
            {
                var sDependentAttrName = calculatedValue.ExtractAttribute();
                if (string.IsNullOrEmpty(sDependentAttrName))
                {
                    return calculatedValue;
                }

                if (owner._keys2parameters.ContainsKey(sDependentAttrName))
                {
                    var idHolder = owner._keys2parameters[sDependentAttrName];
                    var idValue = idHolder.Value;
                    idHolder.InUse = true;

                    return calculatedValue.ReplaceCalculatedAttribute(sDependentAttrName, idValue);
                }
                throw new SqlBuilderException(log, "Не удалось найти атрибут [{0}], от которого зависит атрибут [{1}]",
                    sDependentAttrName, attribute.Name);
            }

            /// <summary>
            /// Same stored-function handling as the inline strategy: a recognised call is assigned
            /// to a new declared variable whose name replaces the text.
            /// </summary>
            private string CheckForFunctionCall(IServerAttribute attribute, string calculatedValue)
            {
                var functionInvocation = owner._sqlVendorHelper.GenerateFunctionCallVariableName(calculatedValue, owner._queryVariables, owner.Suffix);
                if (null != functionInvocation)
                {
                    owner._queryVariables.Add(functionInvocation, attribute.PhysicalType);
                    owner._keys2parameters.Add(attribute.Name, new IDHolder(functionInvocation) { InUse = true });

                    var assignmentExpression = owner._sqlVendorHelper.GenerateFunctionCallOperation(functionInvocation, calculatedValue);
                    owner._operationList.Add(assignmentExpression);

                    calculatedValue = functionInvocation;
                }
                return calculatedValue;
            }

            private string CheckSubRequest(IServerAttribute attribute, string calculatedValue)
            {
                if (IsSubRequest(calculatedValue))
                {
                    calculatedValue = owner.CalculateNestedQuery(attribute, calculatedValue, query);
                    _isSubRequest = true;
                }
                return calculatedValue;
            }

            /// <summary>
            /// Any occurrence of SELECT, in any case, counts, with no check of neighbouring
            /// characters: "NOSELECT" counts here.
            /// </summary>
            private bool IsSubRequest(string calculatedValue)
            {
                var selectIndex = calculatedValue.IndexOf("SELECT", StringComparison.OrdinalIgnoreCase);
                return selectIndex >= 0;
            }

            private bool IsAKey(IServerAttribute attribute)
            {
                return attribute.DatabasePrimaryKey || attribute.ModelPrimaryKey;
            }

            /// <summary>
            /// Any '%' counts: "50%" skips the early literal and parse attempt and goes through
            /// macro resolution.
            /// </summary>
            private bool ContainsMacros(string calculatedValue)
            {
                return calculatedValue.IndexOf('%') >= 0;
            }

            private ValueHolder InsertArray(IServerAttribute attribute, Array array)
            {
                return InsertArrayImpl(attribute, array, owner);
            }

            /// <summary>
            /// Binds an array to one parameter named after the attribute's column. FLEXIBLECARD
            /// attributes pass DefaultOutStringLength cast to DataTypes as the type, and Numeric
            /// and GUID pass the whole array. A one-element array passes just its element; others
            /// pass the array.
            /// </summary>
            internal static ValueHolder InsertArrayImpl(IServerAttribute attribute, Array array, SqlBuilder parent)
            { 
                var parameter = parent._sqlVendorHelper.GetParameterInsertion(attribute.Column);
                if (attribute.Owner.Name == "FLEXIBLECARD")
                {
                    parent.Provider.CreateParameter(parent.Command, parameter, (DataTypes)DefaultOutStringLength, array);
                }
                else if (attribute.PhysicalType == DataTypes.Numeric
                  || attribute.PhysicalType == DataTypes.GUID)
                {
                    parent.Provider.CreateParameter(parent.Command, parameter, attribute.PhysicalType, array);
                }
                else if (array.Length == 1)
                {
                    log.Debug("CalculatedValue: Array.Length==1");
                    parent.Provider.CreateParameter(parent.Command, parameter, attribute.PhysicalType, array.GetValue(0));
                }
                else
                {
                    parent.Provider.CreateParameter(parent.Command, parameter, attribute.PhysicalType, array);
                }

                return ValueHolder.Parameter(parameter);
            }

            /// <summary>
            /// Returns the existing parameter for the name, or creates it with value 0.
            /// </summary>
            private IDataParameter GetOrCreateParameter(string paramName)
            {
                var key = owner._sqlVendorHelper.GetCollectionParameterName(paramName);
                if (owner.Command.Parameters.Contains(key))
                {
                    return (IDataParameter)owner.Command.Parameters[key];
                }

                IDataParameter result = owner.Provider.CreateParameter(owner.Command, paramName);
                result.Value = 0;
                return result;
            }
        }


        /// <summary>
        /// Стратегия построения параметризованных значений, заданных на клиенте.
        /// </summary>
        private class ParameterizedClientCalculatedValue : ParameterizedCalculatedValue
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// Parameterized client variant: quoted literals are not recognised and conversion
            /// failures throw. Only a value that is one whole macro is resolved; embedded macros
            /// are logged and left. System macros are off.
            /// </summary>
            public ParameterizedClientCalculatedValue(SqlBuilder owner, IAttributeEntry<IServerAttribute> entry, IQuery query) 
                : base(owner, entry, query)
            {
            }

            protected override bool CheckWrapped(string calculatedValue)
            {
                return false;
            }

            protected override bool IsDisabledText()
            {
                return true;
            }

            protected override bool ResolvePublicMacros(IServerAttribute attribute, string calculatedValue, out string result)
            {
                var detect = calculatedValue.DetectMacros();
                switch (detect)
                {
                    case MacroCheckResult.EntireString:
                        return base.ResolvePublicMacros(attribute, calculatedValue, out result);
                    case MacroCheckResult.Embedded:
                        log.WarnFormat("Клиентские макросы в выражениях запрещены: атрибут [{0}.{1}], значение [{2}]",
                            attribute.Owner.Name, attribute.Name, calculatedValue);
                        break;
                }
                result = calculatedValue;
                return false;
            }

            protected override bool ResolveSystemMacros(IServerAttribute attribute, string calculatedValue, out string result)
            {
                result = calculatedValue;
                return false;
            }
        }

        #region вычисление простых значений

        /// <summary>
        /// Inline literal for a key: integers as invariant digits ("42"), other text re-quoted
        /// after unwrapping ('x' or x give 'x', O'B gives 'O''B'), null gives "". The attribute
        /// argument is ignored.
        /// </summary>
        private class SimpleValueCalculator : IValueCalculator
        {
            private object _value;

            public SimpleValueCalculator(IServerAttribute attribute, object value)
            {
                _value = value;
            }

            public string Calculate()
            {
                if (_value != null)
                {
                    var text = _value.ToString();
                    long number;
                    if (CommonUtils.TryConvertTo(text, out number))
                    {
                        return number.ToString(CultureInfo.InvariantCulture);
                    }
                    return "'" + Unwrap(text).Replace("'", "''") + "'";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Allocates a parameter of the attribute's physical type carrying the value.
        /// </summary>
        private class ParameterizedSimpleValueCalculator : IValueCalculator
        {
            private object _value;
            private IServerAttribute _attr;
            private SqlBuilder _owner;
            public ParameterizedSimpleValueCalculator(IServerAttribute attribute, object value, SqlBuilder owner)
            {
                _attr = attribute;
                _owner = owner;
                _value = value;
            }

            public string Calculate()
            {
                return _owner.Allocator.CreateParameter(_attr.PhysicalType, _value);
            }
        }
        #endregion


        private interface ISQLFormatCalculator
        {
            string Calculate(string format, string column, DataTypes columnType);
        }

        /// <summary>
        /// Стратегия вычисления Sql значения итоговой строки. 
        /// </summary>
        private class SQLFormatCalculator : ISQLFormatCalculator
        {
            private SqlBuilder owner;

            public SQLFormatCalculator(SqlBuilder builder)
            {
                owner = builder;
            }

            /// <summary>
            /// "%SessionID%" becomes the session ID text and "%Column%" the column expression, then
            /// resolver macros apply; "UPPER(%Column%)" on "a"."N" gives UPPER("a"."N").
            /// </summary>
            public string Calculate(string format, string column, DataTypes columnType)
            {
                var result = new StringBuilder(format);
                result.Replace("%SessionID%", owner._request.userData.SessionID.ToString());
                result.Replace("%Column%", column);
                owner.Resolver.ReplaceAll(result, owner.Wrapper);
                return result.ToString();
            }
        }
        
        private class ParameterizedSQLFormatCalculator : ISQLFormatCalculator
        {
            private SqlBuilder owner;

            public ParameterizedSQLFormatCalculator(SqlBuilder builder)
            {
                owner = builder;
            }

            /// <summary>
            /// The session ID is offered as a value macro, the column as a TextOnlyMacro and the
            /// resolver as a further provider; MacroReplacerEx produces the final text.
            /// </summary>
            public string Calculate(string format, string column, DataTypes columnType)
            {
                var macroProvider = new SimpleMacroProvider(
                    "%SessionID%", owner.Request.userData.SessionID,
                    "%Column%", new TextOnlyMacro(column));

                var replacer = new MacroReplacerEx(owner.Allocator, owner.Wrapper);
                replacer.Replace(macroProvider, format, columnType, owner.Resolver);
                return replacer.Output;
            }
        }
        #region Вычисляемые ограничения
        private interface IConstraintBuilder
        {
            /// <summary>
            /// Построение AttributeConstraintSql
            /// </summary>
            /// <returns></returns>
            string Build();
        }

        /// <summary>
        /// Builds "&lt;column&gt; &lt;operator&gt; &lt;value&gt;", with values inlined as text
        /// unless parameters apply; ParameterizedConstraintBuilder changes only macro and format
        /// handling.
        /// </summary>
        private class TextConstraintBuilder : IConstraintBuilder
        {
            protected readonly SqlBuilder owner;
            protected readonly IAttributeConstraint constraint;
            protected string _attributeSql;
            protected readonly IParameterAllocator allocator;
            protected IServerAttribute _attribute;
            protected DataTypes _type;
            protected IMacroProviderEx _filterAttrMacroProvider;

            public TextConstraintBuilder(SqlBuilder owner, IAttributeConstraint constraint, string attributeSql, IMacroProviderEx filterAttrMacroProvider)
            {
                this.owner = owner;
                this.constraint = constraint;
                this._attributeSql = attributeSql;
                this.allocator = owner.Allocator;
                _filterAttrMacroProvider = filterAttrMacroProvider;
            }
          
            /// <summary>
            /// Steps: choose the comparison attribute and apply any SQL format to the column. IS
            /// NULL forms are then handled, futures unwrapped and macros resolved. Collections are
            /// collapsed, LIKE patterns shaped, and the value rendered. An attribute macro result
            /// is placed as SQL directly.
            /// </summary>
            public string Build()
            {
                _attribute = owner.AdjustAttributeInConstraint(constraint.Attribute, constraint.DatabaseValue);

                var operation = constraint.Operation;
                _type = _attribute.PhysicalType; 

                if (!string.IsNullOrEmpty(_attribute.SQLFormatString))
                {
                    var format = ResolveSqlFormat();
                    _attributeSql = format;
                }

                if (operation == ConstraintOperations.IsNull || operation == ConstraintOperations.IsNotNull)
                {
                    log.Debug("Метод MakeAttributeConstraintSql(), выход");
                    // IS NULL forms ignore the value: the result is "  ( <column> )  IS NULL".
                    return AddSpace(InvolveInBracket(_attributeSql)) + OperationSql(operation);
                }

                var value = constraint.Value;
                value = ResolveFutureValue(value);

                object resolved;
                bool replaceValue;
                if (ResolveMacros(value, out resolved, out replaceValue))
                {
                    return _attributeSql + AddSpace(OperationSql(operation)) + (string)resolved;
                }
                // Only a replaced value feeds the collection checks; otherwise they see the value
                // as given, while resolved carries its substituted form.
                if (replaceValue)
                {
                    value = resolved;                    
                }

                if (value is ICollection)
                {
                    var valueList = value as ICollection;
                    // An empty value list matches nothing, so " 1=0 " is returned; a single value
                    // turns the operation into Equal on that value.
                    if (valueList.Count == 0)
                    {
                        log.Debug("MakeAttributeConstraintSql: Пустая коллекция значений");
                        log.Debug("Метод MakeAttributeConstraintSql(), выход");
                        return " 1=0 ";
                    }

                    if (valueList.Count == 1)
                    {
                        foreach (var current in valueList)
                        {
                            resolved = ResolveFutureValue(current);
                        }
                        value = resolved;
                        operation = ConstraintOperations.Equal;
                    }
                    else
                    {
                        if (valueList.Count > MAX_COLLECTION_COUNT)
                        {
                            throw new SqlBuilderException(log,
                                "Число элементов в коллекции значений аттрибута {0} превысило допустимые {1}", valueList.Count, MAX_COLLECTION_COUNT);
                        }
                        string sqlResult;
                        // The vendor helper may render the list its own way, with 2 passed as
                        // threshold; otherwise the list is rendered inline below.
                        if (owner._sqlVendorHelper.OptimizeInValueConstraint(owner._command, _type, ResolveFutureValues(valueList), 2, out sqlResult))
                        {
                            return _attributeSql + AddSpace(OperationSql(operation)) + InvolveInBracket(sqlResult);
                        }
                    }
                }

                resolved = AdjustValueForOperation(resolved, operation);


                string valueSqlString;
                // Inline text is used when parameters are off, for constant values left equal by
                // substitution, and for collections; IN gets brackets if the text does not start
                // with one. Otherwise one parameter is allocated.
                if (!owner.UseParameters 
                    || (constraint.ConstantValue && CommonUtils.CompareByValue(resolved, value) 
                    || resolved is ICollection))
                {
                    valueSqlString = owner.ValueSql(resolved, _type);
                    if (operation == ConstraintOperations.In && valueSqlString.Trim()[0] != '(')
                    {
                        valueSqlString = InvolveInBracket(valueSqlString);
                    }
                }
                else
                {
                    valueSqlString = allocator.CreateParameter(_type, resolved);
                }

                log.Debug("Метод MakeAttributeConstraintSql(), выход");
                return _attributeSql + AddSpace(OperationSql(operation)) + valueSqlString;
            }

            /// <summary>
            /// Contains wraps in %: "abc" gives "%abc%"; StartsWith appends %: "ab" gives "ab%". An
            /// empty string throws ArgumentException.
            /// </summary>
            private object AdjustValueForOperation(object value, ConstraintOperations operation)
            {
                if (operation == ConstraintOperations.Contains)
                {
                    var result = '%' + (string)value + '%';
                    if (result.Length == 2)
                    {
                        throw new ArgumentException("Пустое значение для ограничения Contains");
                    }
                    return result;
                }

                if (operation == ConstraintOperations.StartsWith)
                {
                    var result = ((string)value) + '%';
                    if (result.Length == 1)
                    {
                        throw new ArgumentException("Пустое значение для ограничения Contains");
                    }
                    return result;
                }
                
                return value;
            }

            /// <summary>
            /// Вычисляет SqlFormat строку (параметр атрибута)
            /// </summary>
            /// <returns></returns>
            protected virtual string ResolveSqlFormat()
            {
                var result = new StringBuilder(_attribute.SQLFormatString);
                result.Replace("%SessionID%", owner.Request.userData.SessionID.ToString());
                result.Replace("%Column%", _attributeSql);
                owner.Resolver.ReplaceAll(result, owner.Wrapper);
                return result.ToString();
            }

            /// <summary>
            /// Applies user-data parameter substitution, then attribute macros on string values.
            /// Returns true, with replaceValue set, only when an attribute macro changed the text;
            /// the result is then SQL to place directly.
            /// </summary>
            protected virtual bool ResolveMacros(object value, out object result, out bool replaceValue)
            {
                result = owner._request.userData.SubstituteParameterValue(value);
                replaceValue = false;

                if (_filterAttrMacroProvider != null && value is string)
                {
                    var resolved = _filterAttrMacroProvider.ReplaceAll((string)value, 0, null, owner.Wrapper);
                    if (resolved != (string)value)
                    {
                        replaceValue = true;
                        result = resolved;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Copies the list only when some element is an IFutureValue, resolving each; otherwise
            /// the same collection is returned.
            /// </summary>
            private ICollection ResolveFutureValues(ICollection values)
            {
                if (values.Cast<object>().Any(x => x is IFutureValue))
                {
                    var result = new List<object>(values.Count);
                    foreach (var value in values)
                    {
                        result.Add(ResolveFutureValue(value));                        
                    }
                    return result;
                }
                return values;
            }
        }


        /// <summary>
        /// Parameterized constraint builder: strings go through user-data macros via
        /// MacroReplacerEx, and the SQL format is resolved with macro providers instead of text
        /// replacement.
        /// </summary>
        private class ParameterizedConstraintBuilder : TextConstraintBuilder
        {
            public ParameterizedConstraintBuilder(SqlBuilder owner, IAttributeConstraint constraint, string attributeSql, IMacroProviderEx filterAttrMacroProvider) 
                : base(owner, constraint, attributeSql, filterAttrMacroProvider)
            {
            }

            /// <summary>
            /// Attribute macros are tried first. A result whose type reports IsSafeValue comes back
            /// as the value (replaceValue true, return false) and is bound or inlined later. When
            /// IsSafeSQL is true the output is placed as SQL directly; otherwise the output carries
            /// on without replacing the value.
            /// </summary>
            protected override bool ResolveMacros(object value, out object result, out bool replaceValue)
            {
                var attrValue = value as string;
                if (attrValue == null)
                {
                    return base.ResolveMacros(value, out result, out replaceValue);
                }

                if (_filterAttrMacroProvider != null && value is string)
                {
                    var resolved = _filterAttrMacroProvider.ReplaceAll((string)value, 0, null, owner.Wrapper);
                    if (resolved != (string)value)
                    {
                        replaceValue = true;
                        result = resolved;
                        return true;
                    }
                }

                log.DebugFormat("Resolve parameterized value: {0}", attrValue);

                var replacer = new MacroReplacerEx(allocator, owner.Wrapper);
                replacer.Replace(owner._request.userData, attrValue, _type);

                result = replacer.Output;
                if (replacer.ResultType.IsSafeValue())
                {
                    replaceValue = true;

                    // Макросы, выполнившие подстановку значения, не создают параметра
                    result = replacer.ResolvedValue;
                    return false;
                }

                replaceValue = false;
                return replacer.ResultType.IsSafeSQL();
            }

            /// <summary>
            /// Same macro set as ParameterizedSQLFormatCalculator, with the constraint's column SQL
            /// as the "%Column%" text.
            /// </summary>
            protected override string ResolveSqlFormat()
            {
                var macroProvider = new SimpleMacroProvider(
                    "%SessionID%", owner.Request.userData.SessionID,
                    "%Column%", new TextOnlyMacro(_attributeSql));

                var replacer = new MacroReplacerEx(allocator, owner.Wrapper);
                replacer.Replace(macroProvider, _attribute.SQLFormatString, _type, owner.Resolver);
                return replacer.Output;
            }
        }

        #endregion

        #endregion
    }
}
