namespace TalbeVia.Tests.ServerProcessing
{
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Processing;
    using Xunit;

    public class GetDocumentsListRequestTests
    {
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// A database that knows every entity and attribute asked for and holds no rows, so no
        /// register is open to anyone.
        /// </summary>
        private class EmptyDatabase : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                if (invocation.Method.Name == "get_Name")
                    invocation.ReturnValue = "ID";
                else if (invocation.Method.Name == "ProcessRequest")
                    Answer(invocation.Arguments.OfType<DataRequest>().Single(), invocation.Arguments.OfType<IServerDataReceiver>().Single());
                else if (type.IsInterface)
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(type, this);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }

            private static void Answer(DataRequest request, IServerDataReceiver receiver)
            {
                var table = receiver.GetDataWriter(0).GetTableWriter(request.DataTableName);
                foreach (var column in ((IReadQuery)request.Query).Attributes.Select(a => a.Attribute.Name))
                    table.AddColumn(column, typeof(string));
                table.CompleteHeader();
                table.FinalFlush();
                receiver.Completed(0);
            }
        }

        [Fact]
        public void UserWithoutAnyRegisterFindsNoDocument()
        {
            var dataManager = Proxies.CreateInterfaceProxyWithoutTarget<IDataManagerEx>(new EmptyDatabase());
            var user = new UserData(3, "user", 1, 0, 0, new long[0], new long[0], new long[0], 3, null);

            var registers = GetDocumentsListRequest.GetAvailableJournalsConstraint(user, dataManager);

            Assert.Contains(SystemConstraint.Blocking, registers.SubConstraints);
        }
    }
}
