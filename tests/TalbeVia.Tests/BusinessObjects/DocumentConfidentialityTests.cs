/*
 * The confidential-access check is tested against a chain of proxies installed on a
 * SessionStandIn. The object manager's Vocabularies returns a vocabulary list, whose indexer
 * returns an object list, whose Content is a USERS table. Both users in that table have an empty
 * SID, and the check is expected to return no one.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Utils;
    using Xunit;

    public class DocumentConfidentialityTests
    {
        /// <summary>Answers one member by name; anything else with the default.</summary>
        private sealed class Answer : IInterceptor
        {
            private readonly string _member;
            private readonly object _value;

            public Answer(string member, object value)
            {
                _member = member;
                _value = value;
            }

            /// <summary>
            /// Properties are matched by getter name, such as get_Content. Other reference-typed
            /// results are left null.
            /// </summary>
            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                if (invocation.Method.Name == _member)
                    invocation.ReturnValue = _value;
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = Activator.CreateInstance(type);
            }
        }

        [Fact]
        public void UsersOfWhomNoneHasASecurityIdAreNotAllowedConfidentialAccess()
        {
            var users = new DataTable("USERS");
            users.Columns.Add("ID", typeof(int));
            users.Columns.Add("SID", typeof(string));
            users.Rows.Add(1, "");
            users.Rows.Add(2, "");
            var proxies = new ProxyGenerator();
            // The list proxy also implements IObjectListContent so that its Content getter can
            // hand over the table. The vocabulary proxy's get_Item returns this list for any key.
            var list = proxies.CreateInterfaceProxyWithoutTarget(typeof(IRuntimeObjectList), new[] { typeof(IObjectListContent) },
                new Answer("get_Content", users));
            var vocabularies = proxies.CreateInterfaceProxyWithoutTarget<IVocabularyListEx>(new Answer("get_Item", list));
            var manager = proxies.CreateInterfaceProxyWithoutTarget<IObjectManagerEx>(new Answer("get_Vocabularies", vocabularies));

            // The session callback throws for every method, so the test fails if the check calls
            // into the session itself.
            using (var session = new SessionStandIn((method, args) => throw new NotSupportedException(method)))
            {
                session.ObjectManager = manager;
                // As the list overload does for such users: no one can take a confidential document.
                Assert.Empty(Document.CheckUsersForConfidential(new List<int> { 1, 2 }));
            }
        }
    }
}
