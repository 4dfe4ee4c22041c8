/*
 * Pairs a parameter made by CreateParameterEx with the name to write for it in SQL text, which
 * carries the provider's ParameterPrefix.
 */
using System.Data;

namespace TalbeVia.DataProvider.Interface
{
    public struct CreateParameterResult
    {
        public readonly IDbDataParameter Parameter;
        public readonly string ParameterSqlName;

        public CreateParameterResult(IDbDataParameter parameter, string parameterSqlName)
        {
            Parameter = parameter;
            ParameterSqlName = parameterSqlName;
        }
    }
}
