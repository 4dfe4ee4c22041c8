/*
 * Checks that GetFileSignsListRequest reads signatures through a single equality constraint on the
 * Object attribute of the OBJECTESIGN entity. A generic interceptor turns dictionaries of method
 * names and lambdas into fakes for the container, data manager, repository manager, repository and
 * entity. The request can then walk that chain down to the entity. The fake data manager's
 * ProcessRequest captures the DataRequest instead of running it, and the test inspects the
 * captured query's constraint.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System;
    using System.Collections.Generic;
    using Castle.DynamicProxy;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.Repository;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Processing;
    using TalbeVia.Server.Repository.Interfaces;
    using Xunit;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

    public class GetFileSignsListRequestTests
    {
        /// <summary>
        /// Answers the calls named in the map; everything else with the default of its type.
        /// </summary>
        private class Calls : IInterceptor
        {
            /// <summary>
            /// Keys are CLR method names, so property getters appear as get_Name and the like.
            /// Overloads share one entry, since only the name is compared.
            /// </summary>
            private readonly IDictionary<string, Func<object[], object>> _calls;

            public Calls(IDictionary<string, Func<object[], object>> calls)
            {
                _calls = calls;
            }

            /// <summary>
            /// An unlisted call with a value-type return gets a zeroed value. Reference-type and
            /// void calls leave ReturnValue null.
            /// </summary>
            public void Intercept(IInvocation invocation)
            {
                Func<object[], object> call;
                var type = invocation.Method.ReturnType;
                if (_calls.TryGetValue(invocation.Method.Name, out call))
                    invocation.ReturnValue = call(invocation.Arguments);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = Activator.CreateInstance(type);
            }
        }

        private static T Fake<T>(IDictionary<string, Func<object[], object>> calls) where T : class
        {
            return new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Calls(calls));
        }

        [Fact]
        public void ReadsTheSignaturesOfTheFileOnly()
        {
            var objectAttribute = Fake<IServerAttribute>(new Dictionary<string, Func<object[], object>> { { "get_Name", a => "Object" } });
            // The entity answers empty member, sorting and key lists and knows only the attribute
            // named Object, which is just enough for the request to build its read query.
            var entity = Fake<IServerEntity>(new Dictionary<string, Func<object[], object>>
            {
                { "get_Name", a => "OBJECTESIGN" },
                { "GetAllGroupMembers", a => new List<IDataMember>() },
                { "get_DefaultSorting", a => new List<ServerSortEntry>() },
                { "get_ModelKeys", a => new List<IServerAttribute>() },
                { "get_DatabaseKeys", a => new List<IServerAttribute>() },
                { "GetAttribute", a => (string)a[0] == "Object" ? objectAttribute : null },
            });
            // Only OBJECTESIGN resolves, and any other entity name gets null.
            var repository = Fake<IServerRepository>(new Dictionary<string, Func<object[], object>> { { "GetEntity", a => (string)a[0] == "OBJECTESIGN" ? entity : null } });
            var repositoryManager = Fake<IServerRepositoryManager>(new Dictionary<string, Func<object[], object>> { { "get_CurrentRepository", a => repository } });
            // The ProcessRequest lambda assigns read. If Execute never reaches the data manager,
            // read stays null and the read.Query dereference below fails.
            DataRequest read = null;
            var dataManager = Fake<IDataManagerEx>(new Dictionary<string, Func<object[], object>>
            {
                { "get_RepositoryManager", a => repositoryManager },
                { "ProcessRequest", a => { read = (DataRequest)a[0]; return null; } },
            });
            var container = Fake<IObjectContainer>(new Dictionary<string, Func<object[], object>> { { "get_DataManager", a => dataManager } });

            // 42 is the value that must reach the constraint. It is passed as an int literal and
            // compared below against the long 42L.
            new GetFileSignsListRequest(container, null, 42, GroupAttributes.ShortAttributes, null, null).Execute();

            // IsType demands the exact type, so a combined or derived constraint fails the test.
            var constraint = Assert.IsType<AttributeConstraint>(((IReadQuery)read.Query).Constraint);
            Assert.Same(objectAttribute, constraint.Attribute);
            Assert.Equal(ConstraintOperations.Equal, constraint.Operation);
            Assert.Equal(42L, constraint.Value);
        }
    }
}
