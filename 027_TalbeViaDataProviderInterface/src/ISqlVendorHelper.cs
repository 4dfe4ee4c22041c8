/*
 * Vendor-specific SQL text generation is collected here as hooks the shared query-building code
 * calls. Several methods share a sorted map from variable name to DataTypes.
 * GenerateFunctionCallVariableName and GenerateNestedQueryStorageName take that map, and
 * WriteDeclareStatement writes declarations from it together with the command's parameters. Other
 * hooks name parameters and wrap method calls, column names and row-limited selects. They also
 * edit join clauses through IJoinStructure, and build virtual-table statements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;

namespace TalbeVia.DataProvider.Interface
{
    public interface ISqlVendorHelper
    {
        /// <summary>
        /// The map and the command's parameter collection are both passed in, so declarations can
        /// cover query variables and command parameters together.
        /// </summary>
        void WriteDeclareStatement(StringBuilder sqlQuery, SortedList<string, DataTypes> queryVariables, global::System.Data.IDataParameterCollection commandParams);

        IValueWrapper Wrapper { get; }

        string DefaultFunctionColumnName { get; }

        IAttributeEntry<IServerAttribute> FilterIDForParentQuery(IWriteQuery query);

        bool IsIDAttributeToFilter(IServerAttribute attribute, IServerEntity entity);

        string GenerateFunctionCallVariableName(string value, SortedList<string, DataTypes> queryVariables, string suffix);

        string GenerateFunctionCallOperation(string variableName, string value);

        bool IsVariable(string calculatedValue);

        string GenerateParameterAssignmentOperation(string parameterName, string parameterValue);

        string GenerateNestedQueryStorageName(IAttribute attribute, SortedList<string, DataTypes> queryVariables, IQuery query, string suffix);

        string FixNestedQuery(string nestedQuery, string parameterName);

        bool SkipSeqConstraints();

        /// <summary>
        /// The helper receives the member query and the current one and returns the query to use
        /// for the update.
        /// </summary>
        IWriteQuery ChooseUpdateQuery(IWriteQuery member, IWriteQuery current);

        string GetParameterInsertion(string plainName);

        string GetMethodParameterName(string plainName);

        string GetCollectionParameterName(string plainName);

        void HandleJoins(IJoinStructure builder, bool isConstraintByFilter);

        /// <summary>
        /// A true result means sqlValuesText holds the SQL to use for the IN values. minCount lets
        /// the implementation compare the collection size against a threshold.
        /// </summary>
        bool OptimizeInValueConstraint(IDbCommand command, DataTypes type, ICollection values, int minCount, out string sqlValuesText);

        void GenerateSelectModifiers(StringBuilder selectModifier, IReadQuery readQuery);

        string AdjustVendorSpecificSymbols(string str);

        /// <summary>
        /// Parameter values arrive keyed by name as ParameterValue entries; the two flags control
        /// whether brackets and parameter names appear in the call text.
        /// </summary>
        string CompleteMethodCall(IDatabaseMethod method, IDictionary<string, ParameterValue> parameters,
            bool addBrackets, bool includeParameterNames);

        string WrapMethodCall(string methodCall, string traceComments);

        string WrapColumnNames(string columnName);

        string FixDeclaredVariables(string operation, string variable);

        /// <summary>
        /// Both rowCount and startRow are given, so the wrapped query text can limit rows and also
        /// start after an offset.
        /// </summary>
        string WrapSelectForRowCount(string queryText, int rowCount, int startRow);

        string WrapInFunctionCall(string queryText);

        string GenerateInVirtualTableSelect(string tableName);

        string GenerateVirtualTableDeclaration(string tableName);

        string GenerateVirtualTableInsert(string tableName, string subQuery);
        string GenerateBatchSelect(IDbCommand command, string paramName);
        void WriteComments(StringBuilder sqlQuery, string traceComments);
    }
}
