/*
 * Tests that SendInstructionRequest refuses an instruction whose receiver reads back as a mailing
 * group. MailingGroupDatabase extends EmptyDatabase. It names each requested attribute after its
 * argument, finds no entity by type, and answers one row only to a read of exactly the column
 * TypeName. The request must throw a ValidationException carrying the exact message asserted.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System.Collections.Generic;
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
        private class MailingGroupDatabase : GetDocumentsListRequestTests.EmptyDatabase
        {
            /// <summary>
            /// Calls handled here never reach the base interceptor, so GetAttribute no longer falls
            /// under the base's blanket "ID" name.
            /// </summary>
            public override void Intercept(IInvocation invocation)
            {
                var name = invocation.Method.Name;
                // The proxied attribute's Name is the first argument of GetAttribute, through
                // Named from SignDocumentRequestTests.
                if (name == "GetAttribute")
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget<IServerAttribute>(new SignDocumentRequestTests.Named((string)invocation.Arguments[0]));
                else if (name == "FindEntityByType")
                    invocation.ReturnValue = null;
                else
                    base.Intercept(invocation);
            }

            protected override object[] Row(IList<string> columns)
            {
                // Only a read whose columns are exactly ["TypeName"] gets the row {"Mailgroup"}; a
                // read of any other column list gets none.
                return columns.SequenceEqual(new[] { "TypeName" }) ? new object[] { "Mailgroup" } : null;
            }
        }

        [Fact]
        public void MailingGroupLeftUnexpandedAmongTheRecipientsIsRefused()
        {
            var container = Proxies.CreateInterfaceProxyWithoutTarget<IObjectContainer>(new MailingGroupDatabase());
            var user = new UserData(3, "user", 1, 0, 0, new long[0], new long[0], new long[0], 3, null);
            var data = new InstructionDataSet();
            var row = data.Instructions.NewInstructionsRow();
            // Receiver 5 is the object whose type read returns "Mailgroup".
            row.F_RECEIVER = 5;
            row.F_SendTypeID = 0;
            data.Instructions.AddInstructionsRow(row);

            // Record.Exception returns null when nothing is thrown, and the IsType check below
            // then fails.
            var refusal = Record.Exception(() => new SendInstructionRequest(container, user, data, InstructionEditType.InstructionSave).Execute());

            Assert.IsType<ValidationException>(refusal);
            Assert.Equal("В списке получателей есть нераскрытые группы рассылки!", refusal.Message);
        }
    }
}
