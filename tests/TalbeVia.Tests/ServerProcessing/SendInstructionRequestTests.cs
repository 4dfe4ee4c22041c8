namespace TalbeVia.Tests.ServerProcessing
{
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Processing.Instructions;
    using TalbeVia.Server.Repository.Interfaces;
    using Xunit;

    public class SendInstructionRequestTests
    {
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// A database that knows every entity and attribute asked for. Any object read there is a
        /// mailing group that was not expanded; every other read finds no rows.
        /// </summary>
        private class MailingGroupDatabase : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                var name = invocation.Method.Name;
                var type = invocation.Method.ReturnType;
                if (name == "GetAttribute")
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget<IServerAttribute>(new SignDocumentRequestTests.Named((string)invocation.Arguments[0]));
                else if (name == "FindEntityByType")
                    invocation.ReturnValue = null;
                else if (name == "ProcessRequest")
                    Answer(invocation.Arguments.OfType<DataRequest>().Single(), invocation.Arguments.OfType<IServerDataReceiver>().Single());
                else if (type.IsInterface)
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(type, this);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }

            private static void Answer(DataRequest request, IServerDataReceiver receiver)
            {
                var table = receiver.GetDataWriter(0).GetTableWriter(request.DataTableName ?? "DATA");
                var columns = ((IReadQuery)request.Query).Attributes.Select(a => a.Attribute.Name).ToList();
                foreach (var column in columns)
                    table.AddColumn(column, typeof(string));
                table.CompleteHeader();
                if (columns.SequenceEqual(new[] { "TypeName" }))
                    table.LoadDataRow(new object[] { "Mailgroup" });
                table.FinalFlush();
                receiver.Completed(0);
            }
        }

        [Fact]
        public void MailingGroupLeftUnexpandedAmongTheRecipientsIsRefused()
        {
            var container = Proxies.CreateInterfaceProxyWithoutTarget<IObjectContainer>(new MailingGroupDatabase());
            var user = new UserData(3, "user", 1, 0, 0, new long[0], new long[0], new long[0], 3, null);
            var data = new InstructionDataSet();
            var row = data.Instructions.NewInstructionsRow();
            row.F_RECEIVER = 5;
            row.F_SendTypeID = 0;
            data.Instructions.AddInstructionsRow(row);

            var refusal = Record.Exception(() => new SendInstructionRequest(container, user, data, InstructionEditType.InstructionSave).Execute());

            Assert.IsType<ValidationException>(refusal);
            Assert.Equal("В списке получателей есть нераскрытые группы рассылки!", refusal.Message);
        }
    }
}
