/*
 * Checks that SqlBuilderOld, when preparing a CALL request for a database method, puts the
 * argument into a SqlCommand parameter instead of the command text. The method, its single
 * parameter and that parameter's data type are Castle proxies whose getters answer from a map of
 * names to values. Only the getters listed in each map get values; the rest are left at their
 * defaults.
 */
namespace TalbeVia.Tests.Server
{
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using Castle.DynamicProxy;
    using TalbeVia.DataProvider.Base;
    using TalbeVia.DataProvider.MSSql;
    using TalbeVia.Repository;
    using TalbeVia.Repository.Interfaces;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.Repository.Methods;
    using Xunit;

    public class SqlBuilderTests
    {
        /// <summary>
        /// Answers the getters named in the map; everything else is left at its default.
        /// </summary>
        private class Getters : IInterceptor
        {
            private readonly IDictionary<string, object> _values;

            public Getters(IDictionary<string, object> values)
            {
                _values = values;
            }

            public void Intercept(IInvocation invocation)
            {
                object value;
                // Getters are matched by their compiled name, such as get_Name. Unlisted members
                // that return a value type get that type's default, and the others stay null.
                if (_values.TryGetValue(invocation.Method.Name, out value))
                    invocation.ReturnValue = value;
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(invocation.Method.ReturnType);
            }
        }

        private static T Proxy<T>(IDictionary<string, object> values) where T : class
        {
            return new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Getters(values));
        }

        [Fact]
        public void MethodCallArgumentIsBoundAsParameterNotWrittenIntoTheSql()
        {
            var integer = Proxy<IExtendedDataType>(new Dictionary<string, object> { { "get_DataType", DataTypes.Int } });
            var state = Proxy<IParameter>(new Dictionary<string, object> { { "get_Name", "State" }, { "get_DataType", integer } });
            var method = Proxy<IDatabaseMethod>(new Dictionary<string, object>
            {
                { "get_Name", "SetState" },
                { "get_ProcedureName", "dbo.SetState" },
                { "get_Parameters", new List<IParameter> { state } },
                { "get_ExtraDatabaseParameters", new List<IDatabaseParameter>() },
                { "get_ExternalParameterMap", new Dictionary<string, IDatabaseParameter>() },
            });
            var command = new SqlCommand();
            // The call query binds the argument 7 to the method parameter State by name.
            var builder = new SqlBuilderOld(new DataRequest(DataRequest.CALL, new CallQuery(method, new Dictionary<string, object> { { "State", 7 } })),
                command, null, new TalbeVia.DataProvider.MSSql.DataProvider(), new MSSqlHelper(), new UnicodeHelper(), null, null, null, null);

            builder.PrepareCall();

            // The expected text names the procedure parameter @State and points it at the
            // generated @E0, which holds the value 7.
            Assert.Equal("execute dbo.SetState @State=@E0 ", command.CommandText);
            Assert.Equal(7, System.Convert.ToInt32(command.Parameters["@E0"].Value));
        }
    }
}
