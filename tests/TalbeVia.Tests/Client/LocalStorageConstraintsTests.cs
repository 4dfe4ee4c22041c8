/*
 * Checks that LocalStorage's private BuildConstraint, given an IN condition with an empty value
 * list, writes SQL ending in an empty IN list and adds no command parameters. The attribute and
 * the one schema entry are Castle proxies built with the Named interceptor from
 * SignDocumentRequestTests, each given Title.
 */
namespace TalbeVia.Tests.Client
{
    using System.Data.SQLite;
    using System.Reflection;
    using Castle.DynamicProxy;
    using TalbeVia.Client.Offline.Data;
    using TalbeVia.Repository;
    using TalbeVia.Tests.ServerProcessing;
    using Xunit;

    public class LocalStorageConstraintsTests
    {
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        [Fact]
        public void AnInConditionWithNoValuesMatchesNothingInsteadOfFailing()
        {
            var title = Proxies.CreateInterfaceProxyWithoutTarget<IAttribute>(new SignDocumentRequestTests.Named("Title"));
            var schema = new[] { Proxies.CreateInterfaceProxyWithoutTarget<ILocalAttribute>(new SignDocumentRequestTests.Named("Title")) };
            // BuildConstraint is non-public, so it is reached by reflection; it is called with the
            // constraint, the local schema, the command and false.
            var build = typeof(LocalStorage).GetMethod("BuildConstraint", BindingFlags.Instance | BindingFlags.NonPublic);

            using (var command = new SQLiteCommand())
            {
                var sql = (string)build.Invoke(new LocalStorage(), new object[] { new AttributeConstraint(ConstraintOperations.In, title, new long[0]), schema, command, false });

                Assert.EndsWith("IN ())", sql);
                Assert.Empty(command.Parameters);
            }
        }
    }
}
