/*
 * Convenience wrappers over IMacroResolver and IDataProvider. They fill in a size of -1 and a null
 * value when the caller gives none. They also build a bare parameter and attach it to a command,
 * or compute the prefixed SQL name of a new parameter. Each method hands its work to the interface
 * methods and only adds defaults or naming around them.
 */
using System.Data;
using System.Text;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.DataProvider.Interface
{
    public static class DataProviderExtensions
    {
        public static string ReplaceAll(this IMacroResolver resolver, string target, IValueWrapper wrapper)
        {
            // The resolver replaces macros only inside a StringBuilder, so the string is copied
            // into one and the result is read back out.
            StringBuilder result = new StringBuilder(target);
            resolver.ReplaceAll(result, wrapper);
            return result.ToString();
        }

        public static IDbDataParameter CreateParameter(this IDataProvider provider, IDbCommand command, string name, DataTypes type)
        {
            // A size of -1 is passed where the caller gives no size, and no value is set.
            return provider.CreateParameter(command, name, type, -1, null);
        }

        public static IDbDataParameter CreateParameter(this IDataProvider provider, IDbCommand command, string name, DataTypes type, object value)
        {
            return provider.CreateParameter(command, name, type, -1, value);
        }

        /// <summary>
        /// Untyped parameter with the given name, added to the command; the caller sets its
        /// direction and value.
        /// </summary>
        public static IDbDataParameter CreateParameter(this IDataProvider provider, IDbCommand command, string name)
        {
            // The provider makes only the bare parameter object here, so this method sets the name
            // and adds the parameter to the command itself.
            IDbDataParameter parameter = provider.CreateParameter(command);
            parameter.ParameterName = name;
            command.Parameters.Add(parameter);
            return parameter;
        }

        public static CreateParameterResult CreateParameterEx(this IDataProvider provider, IDbCommand command, string name, DataTypes type, object value)
        {
            IDbDataParameter parameter = provider.CreateParameter(command, name, type, -1, value);
            // The prefix is added only when the name lacks it. With a prefix "@", a name "id"
            // yields "@id", and a name "@id" stays "@id".
            string parameterSqlName = parameter.ParameterName.StartsWith(provider.ParameterPrefix) ? parameter.ParameterName : provider.ParameterPrefix + parameter.ParameterName;
            return new CreateParameterResult(parameter, parameterSqlName);
        }
    }
}
