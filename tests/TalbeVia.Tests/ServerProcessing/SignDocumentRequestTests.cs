/*
 * Tests that SignDocumentRequest.UpdateSign, when re-signing object 42, supersedes only the
 * operation signatures of earlier signatures. SignDatabase answers every read with one row ("5",
 * "7", "9", "42") laid over the requested columns in order. It records each write query instead of
 * answering it. The last recorded write must carry an "Operation" In constraint whose values are
 * just "5", so the physical user value 7 is left out.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System.Collections.Generic;
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Processing.BusinessRequest;
    using TalbeVia.Server.Repository.Interfaces;
    using Xunit;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

    public class SignDocumentRequestTests
    {
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// A database that knows every entity and attribute asked for, answers a read of
        /// OBJECTESIGN with one earlier signature (operation signature 5, physical user 7) and
        /// notes every update.
        /// </summary>
        private class SignDatabase : IInterceptor
        {
            /// <summary>
            /// Writes are kept in the order ProcessRequest receives them, so Last() is the final
            /// update UpdateSign made.
            /// </summary>
            public readonly List<IWriteQuery> Updates = new List<IWriteQuery>();

            public void Intercept(IInvocation invocation)
            {
                var name = invocation.Method.Name;
                var type = invocation.Method.ReturnType;
                // Every Name on any proxied interface reads "OBJECTESIGN", so each entity the
                // request looks up appears under that name.
                if (name == "get_Name")
                    invocation.ReturnValue = "OBJECTESIGN";
                else if (name == "GetAttribute")
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget<IServerAttribute>(new Named((string)invocation.Arguments[0]));
                else if (name == "ProcessRequest")
                    Answer(invocation.Arguments.OfType<DataRequest>().Single(), invocation.Arguments.OfType<IServerDataReceiver>().Single());
                else if (type.IsInterface)
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(type, this);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }

            private void Answer(DataRequest request, IServerDataReceiver receiver)
            {
                // A write gets no table and no Completed call; it is only recorded.
                if (request.Query is IWriteQuery)
                {
                    Updates.Add((IWriteQuery)request.Query);
                    return;
                }
                // The table name is used as given, with no fallback.
                var table = receiver.GetDataWriter(0).GetTableWriter(request.DataTableName);
                foreach (var column in ((IReadQuery)request.Query).Attributes.Select(a => a.Attribute.Name))
                    table.AddColumn(column, typeof(string));
                table.CompleteHeader();
                // The values land by position: the read's first column gets "5", the second "7",
                // and so on.
                table.LoadDataRow(new object[] { "5", "7", "9", "42" });
                table.FinalFlush();
                receiver.Completed(0);
            }
        }

        /// <summary>
        /// Named is internal so SendInstructionRequestTests can reuse it. It answers Name with the
        /// given string and value types with their default. Every other reference type, interfaces
        /// included, gets null rather than a further proxy.
        /// </summary>
        internal class Named : IInterceptor
        {
            private readonly string _name;

            public Named(string name)
            {
                _name = name;
            }

            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                if (invocation.Method.Name == "get_Name")
                    invocation.ReturnValue = _name;
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }
        }

        [Fact]
        public void ResigningSupersedesOnlyTheOperationSignaturesOfTheEarlierSignatures()
        {
            var database = new SignDatabase();
            var dataManager = Proxies.CreateInterfaceProxyWithoutTarget<IDataManagerEx>(database);
            var user = new UserData(3, "user", 1, 0, 0, new long[0], new long[0], new long[0], 3, null);

            // UpdateSign must report success for object 42 signed with "SIGN".
            Assert.True(SignDocumentRequest.UpdateSign(dataManager, user, 42, "SIGN", null));

            // AttributeConstraint here is the server repository type brought in by the alias.
            var operationSigns = (AttributeConstraint)database.Updates.Last().Constraint;
            Assert.Equal("Operation", operationSigns.AttributeName);
            Assert.Equal(ConstraintOperations.In, operationSigns.Operation);
            // The In value is enumerated and must hold exactly one element, "5", the first column
            // of the earlier signature.
            Assert.Equal(new object[] { "5" }, ((System.Collections.IEnumerable)operationSigns.Value).Cast<object>());
        }
    }
}
