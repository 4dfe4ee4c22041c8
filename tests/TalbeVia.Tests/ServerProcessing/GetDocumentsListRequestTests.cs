/*
 * Tests GetAvailableJournalsConstraint against an IDataManagerEx proxy that EmptyDatabase answers.
 * Every Name property reads "ID", and nested interfaces are proxied again through the same
 * interceptor. Each ProcessRequest is answered with a table of string columns named after the
 * requested attributes, holding no rows unless Row is overridden. A user with no registers must
 * get a constraint that includes SystemConstraint.Blocking.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System.Collections.Generic;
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
        /// register is open to anyone; a derived database may give one row.
        /// </summary>
        internal class EmptyDatabase : IInterceptor
        {
            /// <summary>
            /// This is virtual so a derived database, such as the mailing-group one, can answer
            /// some calls first and pass the rest here.
            /// </summary>
            public virtual void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                // The check is by method name alone, so every proxied interface's Name answers
                // "ID".
                if (invocation.Method.Name == "get_Name")
                    invocation.ReturnValue = "ID";
                else if (invocation.Method.Name == "ProcessRequest")
                    Answer(invocation.Arguments.OfType<DataRequest>().Single(), invocation.Arguments.OfType<IServerDataReceiver>().Single());
                else if (type.IsInterface)
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(type, this);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }

            /// <summary>The one row a read of these columns finds, or null for none.</summary>
            protected virtual object[] Row(IList<string> columns)
            {
                return null;
            }

            private void Answer(DataRequest request, IServerDataReceiver receiver)
            {
                // A request with no table name is written to a table called "DATA".
                var table = receiver.GetDataWriter(0).GetTableWriter(request.DataTableName ?? "DATA");
                // The request's query is cast to IReadQuery, and its attribute names become the
                // column names in request order.
                var columns = ((IReadQuery)request.Query).Attributes.Select(a => a.Attribute.Name).ToList();
                foreach (var column in columns)
                    table.AddColumn(column, typeof(string));
                // The header is completed after all columns are added and before any row is
                // loaded. The writer is then flushed before the receiver is told the request is
                // done.
                table.CompleteHeader();
                var row = Row(columns);
                if (row != null)
                    table.LoadDataRow(row);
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

            // The empty arrays and an empty database leave the user no register, so the result
            // must contain the blocking constraint.
            Assert.Contains(SystemConstraint.Blocking, registers.SubConstraints);
        }
    }
}
