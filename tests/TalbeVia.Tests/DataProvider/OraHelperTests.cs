/*
 * Checks the PL/SQL text OraHelper builds for a stored function call and for a nested query.
 * Castle DynamicProxy supplies the IDatabaseMethod and IDatabaseParameter objects. Function
 * answers the procedure name and hands out a parameter proxy for each name, and Result reports
 * IsResult as true only for the parameter named r.
 */
namespace TalbeVia.Tests.DataProvider
{
    using System.Collections.Generic;
    using Castle.DynamicProxy;
    using TalbeVia.DataProvider.Interface;
    using TalbeVia.DataProvider.Oracle;
    using TalbeVia.Server.Repository.Methods;
    using Xunit;

    public class OraHelperTests
    {
        /// <summary>
        /// A stored function whose only result parameter is named "r".
        /// </summary>
        private class Function : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                switch (invocation.Method.Name)
                {
                    case "get_ProcedureName":
                        invocation.ReturnValue = "pkg.f";
                        break;
                    case "GetDatabaseParameter":
                        string name = (string)invocation.Arguments[0];
                        invocation.ReturnValue = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDatabaseParameter>(new Result(name == "r"));
                        break;
                }
            }
        }

        private class Result : IInterceptor
        {
            private readonly bool _isResult;

            public Result(bool isResult)
            {
                _isResult = isResult;
            }

            public void Intercept(IInvocation invocation)
            {
                // Value-typed members other than IsResult get their type's default value; all
                // other members are left returning null.
                if (invocation.Method.Name == "get_IsResult")
                    invocation.ReturnValue = _isResult;
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(invocation.Method.ReturnType);
            }
        }

        [Fact]
        public void FunctionCallPutsTheResultInFrontAndArgumentsInTheirOrder()
        {
            var helper = new OraHelper();
            var method = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDatabaseMethod>(new Function());
            // The entries are added out of order; the expected call shows the arguments sorted by
            // Order, with the result r (Order 0) in front as the target of the assignment.
            var parameters = new Dictionary<string, ParameterValue>
            {
                { "b", new ParameterValue { Order = 2, Text = ":b" } },
                { "r", new ParameterValue { Order = 0, Text = "r" } },
                { "a", new ParameterValue { Order = 1, Text = ":a" } },
            };

            string call = helper.CompleteMethodCall(method, parameters, true, true);

            // The result's text r becomes :r in the assignment, while :a and :b keep the text they
            // were given.
            Assert.Equal(":r := pkg.f ( :a, :b ) ", call);
            Assert.Equal("begin :r := pkg.f ( :a, :b ); end;", helper.WrapMethodCall(call, null));
            Assert.Equal("/*user 7*/begin :r := pkg.f ( :a, :b ); end;", helper.WrapMethodCall(call, "user 7"));
        }

        [Fact]
        public void ANestedQueryStoresOnlyItsOuterSelectIntoTheVariable()
        {
            var sql = new OraHelper().FixNestedQuery(
                "SELECT NVL((SELECT MAX(F_NUM) FROM T_DOC), 0) + 1 FROM T_JOURNAL WHERE F_ID IN (SELECT F_JOURNAL FROM T_DOC)", ":A0");

            // Only the outer SELECT gets INTO :A0, placed before its own FROM; the scalar subquery
            // in the select list and the subquery in WHERE keep their FROMs unchanged.
            Assert.Equal("SELECT NVL((SELECT MAX(F_NUM) FROM T_DOC), 0) + 1  INTO :A0 FROM  T_JOURNAL WHERE F_ID IN (SELECT F_JOURNAL FROM T_DOC)", sql);
        }
    }
}
