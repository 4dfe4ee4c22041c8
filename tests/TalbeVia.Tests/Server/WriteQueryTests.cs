/*
 * Checks WriteQuery.CheckAttributesForCreateQuery on a document entity and seven attributes built
 * as Castle proxies. Each attribute gets a name, its owner, a role and a creation expression. The
 * query is first filled with request values, then checked against new values and a list of names
 * that are filled internally. Request values are expected to win for optional attributes, and
 * server expressions to replace server-only attributes and negative server-checked ones. Unused
 * and database-id attributes are expected to be dropped.
 */
namespace TalbeVia.Tests.Server
{
    using System.Collections.Generic;
    using Castle.DynamicProxy;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Repository.Interfaces;
    using Xunit;

    public class WriteQueryTests
    {
        /// <summary>
        /// Answers the getters named in the map, and attribute lookups by name from the attribute map.
        /// </summary>
        private class Members : IInterceptor
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public readonly Dictionary<string, IServerAttribute> Attributes = new Dictionary<string, IServerAttribute>();

            public void Intercept(IInvocation invocation)
            {
                object value;
                IServerAttribute attribute;
                // Lookups of an attribute by name take their single argument as the key and return
                // null for unknown names. Every other member is answered as a getter from Values.
                if ((invocation.Method.Name == "GetAttribute" || invocation.Method.Name == "GetOnlyThisEntityAttribute") && invocation.Arguments.Length == 1)
                    invocation.ReturnValue = Attributes.TryGetValue((string)invocation.Arguments[0], out attribute) ? attribute : null;
                else if (Values.TryGetValue(invocation.Method.Name, out value))
                    invocation.ReturnValue = value;
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(invocation.Method.ReturnType);
            }
        }

        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        [Fact]
        public void CreateKeepsRequestValuesAndLetsTheServerFillOnlyWhatItsRolesAllow()
        {
            var document = new Members();
            var entity = Proxies.CreateInterfaceProxyWithoutTarget<IServerEntity>(document);
            document.Values["get_Name"] = "DOCUMENT";
            document.Values["get_DirectChildEntities"] = new List<IEntity>();
            // ServerAttributes shares the live value collection of the attribute map, so
            // attributes added in the loop below also appear in it.
            document.Values["get_ServerAttributes"] = document.Attributes.Values;
            // Each row holds a name, a role and a creation expression; a null expression gives the
            // attribute none.
            foreach (var role in new[]
            {
                new[] { "Title", "Optional", null }, new[] { "State", "Optional", null }, new[] { "Author", "ServerOnly", "%USERID%" },
                new[] { "Secret", "Unused", "%S%" }, new[] { "Order", "ServerCheck", "%NEXT%" }, new[] { "Count", "ServerCheck", "%CNT%" },
                new[] { "Owner$DBID", "Optional", "%DBID%" },
            })
            {
                var attribute = new Members();
                attribute.Values["get_Name"] = role[0];
                attribute.Values["get_Owner"] = entity;
                // The role name is passed for both constructor arguments.
                attribute.Values["get_RoleForAttribute"] = new AttributeRole(role[1], role[1]);
                attribute.Values["get_ExprForCreation"] = role[2];
                document.Attributes[role[0]] = Proxies.CreateInterfaceProxyWithoutTarget<IServerAttribute>(attribute);
            }
            var query = new WriteQuery(entity, "DOCS", null);
            foreach (var given in new Dictionary<string, object> { { "Title", "old" }, { "Author", 5 }, { "Secret", "x" }, { "Order", -1 }, { "Count", 3 } })
                query.AddAttribute(document.Attributes[given.Key], given.Value);

            // The new values replace Title and add State. State is also listed as internally
            // filled, which is expected to set its source to Internal.
            query.CheckAttributesForCreateQuery(new Dictionary<string, object> { { "Title", "Договор" }, { "State", 2 } }, new[] { "State" });

            Assert.Equal("Договор", query.Attributes["Title"].Value);
            Assert.Equal(ValueSource.Internal, query.Attributes["State"].Source);
            // Filled on the server: a server-only attribute, and a server-checked one given a negative value.
            Assert.Equal("%USERID%", query.Attributes["Author"].Value);
            Assert.Equal("%NEXT%", query.Attributes["Order"].Value);
            // Count keeps its given 3, because only a negative value such as the -1 given to Order
            // is replaced by the creation expression.
            Assert.Equal(3, query.Attributes["Count"].Value);
            // Unused attributes and database-id attributes stay out of the insert.
            Assert.False(query.Attributes.Contains("Secret"));
            Assert.False(query.Attributes.Contains("Owner$DBID"));
            // Five attributes remain: Title, State, Author, Order and Count.
            Assert.Equal(5, query.Attributes.Count);
        }
    }
}
