/*
 * Checks RightChecker.HasRights against an entity named FOLDER, built as a Castle proxy with no
 * target. Eight operation names pass, while an unknown name and a lower-case name are refused.
 */
namespace TalbeVia.Tests.Server
{
    using Castle.DynamicProxy;
    using TalbeVia.Server.Processing;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Server.Security;
    using Xunit;

    public class RightCheckerTests
    {
        /// <summary>
        /// An entity outside any repository that only answers its name.
        /// </summary>
        private class Named : IInterceptor
        {
            private readonly string _name;

            public Named(string name)
            {
                _name = name;
            }

            public void Intercept(IInvocation invocation)
            {
                // Only the Name getter answers with a value. Other members that return a value
                // type get that type's default, and members that return a reference type stay
                // null.
                if (invocation.Method.Name == "get_Name")
                    invocation.ReturnValue = _name;
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(invocation.Method.ReturnType);
            }
        }

        [Fact]
        public void OnlyDocumentsFilesAndVersionsAreCheckedAndUnknownOperationsAreRefused()
        {
            // No data manager: any check that went to the database would fail the test.
            var checker = new RightChecker(null);
            var folder = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IServerEntity>(new Named("FOLDER"));

            foreach (string operation in new[] { "READ", "COUNT", "UNLOCK", "UPDATE", "DELETE", "LOCK", "CREATE", "ARCHIVE" })
                Assert.True(checker.HasRights(new ActionInfo(operation, folder, null), null, null), operation);

            Assert.False(checker.HasRights(new ActionInfo("PRINT", folder, null), null, null));
            // Operation names are matched case-sensitively: read is refused even though READ
            // passes.
            Assert.False(checker.HasRights(new ActionInfo("read", folder, null), null, null));
        }
    }
}
