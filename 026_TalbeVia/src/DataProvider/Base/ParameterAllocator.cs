/*
 * Creates numbered parameters on one command for macro values. It can also ask the vendor helper
 * to inline a collection of values as a bracketed list.
 */
using System.Data;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.DataProvider.Base
{
  internal class ParameterAllocator : IParameterAllocator
  {
    private readonly IDbCommand _command;
    private readonly IDataProvider _provider;
    private readonly ISqlVendorHelper _vendor;
    private string _prefix;
    private SqlBuilder _builder;

    public ParameterAllocator(string prefix, IDbCommand command, IDataProvider provider, ISqlVendorHelper vendor, SqlBuilder builder)
    {
      _command = command;
      _builder = builder;
      _prefix = prefix;
      _provider = provider;
      _vendor = vendor;
    }

    public string CreateParameter(DataTypes parameterType, int size, object value)
    {
      // A string meant for a non-string type that the builder recognizes as a variable or
      // parameter name is returned as it is. It is then referenced directly rather than bound as a
      // value.
      if (value is string && !DataTypesConverter.IsString(parameterType))
      {
        var text = (string) value;
        if (_builder.IsVariableOrParameter(text))
          return text;
      }

      // Numbering follows the command's current parameter count. For example, prefix "V" with two
      // parameters already on the command gives "V2" plus the builder's suffix, which the vendor
      // then formats.
      var result = _vendor.GetParameterInsertion(_prefix + _command.Parameters.Count + _builder.Suffix);
      _provider.CreateParameter(_command, result, parameterType, size, value);
      return result;
    }

    public bool InjectArray<T>(DataTypes valueType, System.Collections.Generic.ICollection<T> values, out string sql) where T : struct
    {
      string value;
      if (_vendor.OptimizeInValueConstraint(_command, valueType, new LegacyCollection<T>(values), -1, out value))
      {
        sql = SqlBuilder.InvolveInBracket(value);
        return true;
      }
      // When the vendor does not produce the list, the method returns false and sql is null.
      sql = null;
      return false;
    }
  }
}
