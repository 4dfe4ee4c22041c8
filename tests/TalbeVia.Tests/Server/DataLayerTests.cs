/*
 * Tests server data-layer pieces against Castle proxies that stand in for repository entities,
 * attributes, databases and data receivers. Members answers calls from its maps and records each
 * call as text. AnyAttribute invents an attribute for any name asked, and Bounded fails once more
 * than ten calls are recorded. ActionDatabase answers repository lookups and read requests, and
 * RowsFound answers the delete filter's reads and deletes. The tests cover the security walk over
 * mutually parent entities, action rights, filter translation, SQL filter parameters, chunked
 * table writing, macros and the delete filter's completion of the caller's request.
 */
namespace TalbeVia.Tests.Server
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.CommonTypes;
    using TalbeVia.DataProvider.Base.Macros;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Data;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Repository.Constraints;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
    using TalbeVia.Server.Repository.Interfaces;
    using Xunit;

    public class DataLayerTests
    {
        /// <summary>
        /// Answers the getters named in the map, GetAttribute from the attribute map, and hands
        /// back the first argument of the calls named in Echo; every call is noted in Calls.
        /// </summary>
        private class Members : IInterceptor
        {
            /// <summary>
            /// Keyed by the compiled member name, such as get_Name for a property getter.
            /// </summary>
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public readonly Dictionary<string, IServerAttribute> Attributes = new Dictionary<string, IServerAttribute>();
            /// <summary>
            /// Names of methods whose first argument is handed back as the result.
            /// </summary>
            public readonly List<string> Echo = new List<string>();
            /// <summary>
            /// Each call as its name with its arguments joined by commas in parentheses, for
            /// example Completed(17); the tests compare these strings directly.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// The order of checks matters. GetAttribute with one argument is answered from
            /// Attributes, with null for an unknown name, before Echo and Values are consulted. A
            /// value-type result that none of them covers gets its default, and void or reference
            /// results are left unset.
            /// </summary>
            public virtual void Intercept(IInvocation invocation)
            {
                object value;
                Calls.Add(invocation.Method.Name + "(" + string.Join(", ", invocation.Arguments) + ")");
                IServerAttribute attribute;
                if (invocation.Method.Name == "GetAttribute" && invocation.Arguments.Length == 1)
                    invocation.ReturnValue = Attributes.TryGetValue((string)invocation.Arguments[0], out attribute) ? attribute : null;
                else if (Echo.Contains(invocation.Method.Name))
                    invocation.ReturnValue = invocation.Arguments[0];
                else if (Values.TryGetValue(invocation.Method.Name, out value))
                    invocation.ReturnValue = value;
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void))
                    invocation.ReturnValue = Activator.CreateInstance(invocation.Method.ReturnType);
            }
        }

        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// Builds an entity proxy with the given name and an empty key list; GetAttribute on it
        /// finds an Integer-typed attribute proxy for each name given and null for any other.
        /// </summary>
        private static IServerEntity Entity(string name, params string[] integerAttributes)
        {
            var entity = new Members();
            entity.Values["get_Name"] = name;
            entity.Values["get_Keys"] = new List<IServerAttribute>();
            foreach (var attributeName in integerAttributes)
            {
                var attribute = new Members();
                attribute.Values["get_Name"] = attributeName;
                attribute.Values["get_Type"] = DataTypes.Integer;
                entity.Attributes[attributeName] = Proxies.CreateInterfaceProxyWithoutTarget<IServerAttribute>(attribute);
            }
            return Proxies.CreateInterfaceProxyWithoutTarget<IServerEntity>(entity);
        }

        private static UserData User(long id)
        {
            // Builds user data with the id passed in two positions and every other value fixed.
            return new UserData(id, "user", 1, 0, 0, new long[0], new long[0], new long[0], id, null);
        }

        /// <summary>
        /// A database that knows every entity and attribute asked for, and answers a read of
        /// ACTIONOPERTYPE with the given rows (all values as text) and any other read with no rows.
        /// </summary>
        private class ActionDatabase : IInterceptor
        {
            /// <summary>
            /// Each entry is one ACTIONOPERTYPE row with every value as text, in the order the read
            /// asks for its columns.
            /// </summary>
            public readonly List<string[]> ActionOperTypes = new List<string[]>();
            private readonly Dictionary<string, object> _entities = new Dictionary<string, object>();

            /// <summary>
            /// Creates an entity proxy on first request and caches it by name, so a name gives the
            /// same proxy on every request; both its Name and Type getters return the name.
            /// </summary>
            public object GetEntity(string name)
            {
                object entity;
                if (!_entities.TryGetValue(name, out entity))
                {
                    var members = new AnyAttribute();
                    members.Values["get_Name"] = name;
                    members.Values["get_Type"] = name;
                    _entities[name] = entity = Proxies.CreateInterfaceProxyWithoutTarget<IServerEntity>(members);
                }
                return entity;
            }

            public void Intercept(IInvocation invocation)
            {
                switch (invocation.Method.Name)
                {
                    case "get_RepositoryManager":
                    case "get_CurrentRepository":
                        // The repository manager and the current repository are new proxies of the
                        // asked type served by this same interceptor, so GetEntity on either lands
                        // back here.
                        invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(invocation.Method.ReturnType, this);
                        break;
                    case "GetEntity":
                        invocation.ReturnValue = GetEntity((string)invocation.Arguments[0]);
                        break;
                    case "ProcessRequest":
                        // A read is answered on data writer 0 with a table named by the request,
                        // holding one string column per query attribute.
                        var request = (DataRequest)invocation.Arguments[0];
                        var receiver = (IServerDataReceiver)invocation.Arguments[1];
                        var table = receiver.GetDataWriter(0).GetTableWriter(request.DataTableName);
                        var columns = ((IReadQuery)request.Query).Attributes.Select(a => a.Attribute.Name).ToList();
                        foreach (var column in columns)
                            table.AddColumn(column, typeof(string));
                        table.CompleteHeader();
                        // Only a read of ACTIONOPERTYPE gets rows; any other read gets the header
                        // alone.
                        if (request.Query.Entity.Name == "ACTIONOPERTYPE")
                            foreach (var row in ActionOperTypes)
                                table.LoadDataRow(row.Cast<object>().ToArray());
                        table.FinalFlush();
                        // Completion is reported for request 0, the same id used for the data
                        // writer.
                        receiver.Completed(0);
                        break;
                }
            }
        }

        /// <summary>
        /// Entity members that answer GetAttribute, with any arguments, with a fresh attribute
        /// proxy named by the first argument, so two asks give two proxies; every other call goes
        /// to Members.
        /// </summary>
        private class AnyAttribute : Members
        {
            public override void Intercept(IInvocation invocation)
            {
                if (invocation.Method.Name != "GetAttribute")
                {
                    base.Intercept(invocation);
                    return;
                }
                var attribute = new Members();
                attribute.Values["get_Name"] = invocation.Arguments[0];
                invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget<IServerAttribute>(attribute);
            }
        }

        /// <summary>
        /// Members that fail once asked more than ten times, so that an endless walk ends.
        /// </summary>
        private class Bounded : Members
        {
            public override void Intercept(IInvocation invocation)
            {
                // The count is checked before the call is recorded, so the first eleven calls pass
                // and the twelfth throws.
                if (Calls.Count > 10)
                    throw new InvalidOperationException("asked without end");
                base.Intercept(invocation);
            }
        }

        [Fact]
        public void ReadOfEntitiesThatAreEachOthersParentsWithoutRightConstraintsEnds()
        {
            var first = new Bounded();
            var second = new Bounded();
            var firstEntity = Proxies.CreateInterfaceProxyWithoutTarget<IEntity>(first);
            // Each entity lists the other as its only parent, forming a cycle.
            first.Values["get_Parents"] = new List<IEntity> { Proxies.CreateInterfaceProxyWithoutTarget<IEntity>(second) };
            second.Values["get_Parents"] = new List<IEntity> { firstEntity };

            // With no user and an empty visited set, the walk must return false without either
            // proxy being asked more than eleven times.
            Assert.False(SecurityRequestFilter.AddConstraints(firstEntity, null, new HashSet<IEntity>()));
        }

        [Fact]
        public void ActionWithoutRightSettingsOfItsObjectTypeIsAllowed()
        {
            var database = new ActionDatabase();
            // ObjectTypeID, ObjectTypeName, ActionID, ActionName, OperTypeID, OperTypeName, SaveToLog
            database.ActionOperTypes.Add(new[] { "7", "DOCUMENT", "1", "EDIT", "3", "EDITDOC", "1" });
            // Action settings are read through the data manager proxy, so they come from
            // ActionDatabase's ACTIONOPERTYPE rows.
            var provider = new ActionRightsProvider(Proxies.CreateInterfaceProxyWithoutTarget<IDataManagerEx>(database));
            var document = (IEntity)database.GetEntity("DOCUMENT");

            // DOCUMENT has an action row, so it needs checking; FIX has no row for it, and user 42
            // is still allowed.
            Assert.True(provider.IsNeedToCheck(document));
            Assert.True(provider.HasActionRights(document, "FIX", User(42)));
        }

        [Fact]
        public void FilterKeepsItsConditionsWhenTheLastOneIsJoinedByOr()
        {
            var data = new FilterData();
            // Two Equal conditions on StateID, each joined by Or, the last one included.
            foreach (var value in new[] { "1", "2" })
                data.Conditions.Add(new FilterConditionInfo { ColumnName = "StateID", RelOperID = RelativeOperation.Equal, ValueType = OperandType.Value, ValueData = value, LogOperID = LogicalOperation.Or });

            // Translated with no parameters against an entity on which StateID is an Integer
            // attribute.
            var total = (GroupConstraint)new Filter(data, null).TranslateFilterToConstraint(new NameValueCollection(), Entity("DOCUMENT", "StateID"));

            // The result is one Or group holding both conditions, with their values kept as the
            // original text.
            var either = (GroupConstraint)Assert.Single(total.SubConstraints);
            Assert.Equal(ConstraintGroups.Or, either.GroupType);
            Assert.Equal(new object[] { "1", "2" }, either.SubConstraints.Cast<AttributeConstraint>().Select(c => c.Value));
        }

        [Fact]
        public void SqlFilterThatCannotTakeItsParameterGivesNoSql()
        {
            // The SQL names the parameter between carets; it is declared Integer and will be given
            // the text closed.
            var data = new FilterData { IsSQL = true, SQLText = "\"StateID\" = ^State^" };
            data.Parameters.Add(new FilterParameterInfo { Number = 1, PhysicalName = "State", TypeDatabaseID = DataType.Integer });
            var macros = new Members();
            // ReplaceAll hands back its first argument, so macro replacement leaves the text as
            // given.
            macros.Echo.Add("ReplaceAll");
            IConstraint remainder;

            // Filling an Integer parameter with non-numeric text throws FormatException instead of
            // giving SQL; 5 and the nulls are fixed arguments.
            Assert.Throws<FormatException>(() => new Filter(data, null).MakeFilterSql(Entity("DOCUMENT"), 5, new NameValueCollection { { "State", "closed" } },
                null, null, Proxies.CreateInterfaceProxyWithoutTarget<IMacroProviderEx>(macros), null, null, false, out remainder));
        }

        [Fact]
        public void ChunkedTableKeepsReceivingRowsAfterItsTempColumnsAreRestored()
        {
            var writer = new DataSetWriter(true);
            var table = writer.GetTableWriter("DOCS");
            table.AddColumn("ID", typeof(long));
            table.AddColumn("Hidden", typeof(string));
            // Hidden is marked as a temp column before the header is completed.
            table.SetTempColumn("Hidden");
            table.CompleteHeader();

            table.LoadDataRow(new object[] { 1L, "a" });
            // Each FlushChunk hands the rows gathered so far on; the second chunk must still load
            // after the first flush.
            table.FlushChunk();
            table.LoadDataRow(new object[] { 2L, "b" });
            table.FlushChunk();

            var docs = writer.DefaultDataSet.Tables["DOCS"];
            // The DataSet table ends up holding only the row from the last chunk, and Hidden is no
            // longer among its columns.
            Assert.Equal(2L, Assert.Single(docs.Rows.Cast<DataRow>())["ID"]);
            Assert.Equal(new[] { "ID" }, docs.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void MacroWrittenInOtherCaseIsReplacedByTheUsersValue()
        {
            // The resolver takes user 42 from a READ request with no query.
            var resolver = new MacroResolver(new DataRequest(DataRequest.READ, null) { userData = User(42) });
            var replacer = new MacroReplacerEx(null, null);

            // The macro is written in lower case and must still be replaced by the user id.
            replacer.Replace(resolver, "F_OWNER = %userid%", DataTypes.Integer);

            Assert.Equal("F_OWNER = 42", replacer.Output);
        }

        [Fact]
        public void ServerAccountTakesAPhysicalUser()
        {
            // Works on a clone of the server account and not on the shared instance.
            var account = UserData.ServerAccount.Clone();

            account.PhysiсalUserID = 7;

            // SubstituteAll replaces the %PhysicalUserID% macro with 7 as text.
            Assert.Equal("7", account.SubstituteAll("%PhysicalUserID%"));
        }

        /// <summary>
        /// The database as the delete filter sees it: a read gives a table of Rows rows (none by
        /// default), a delete gives the light data of one row.
        /// </summary>
        private class RowsFound : EmptyDataRequestFilter
        {
            /// <summary>
            /// The number of rows a read returns, numbered from 1; zero unless set.
            /// </summary>
            public int Rows;

            /// <summary>
            /// A delete reports light data for key 1 and completes; any other request gets a table
            /// whose ID column holds 1 up to Rows, all under the given request id.
            /// </summary>
            public override void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
            {
                if (request.Action == DataRequest.DELETE)
                {
                    receiver.TakeDataLight(requestID, new Dictionary<CompoundKey, ILightData> { { new CompoundKey(1L), null } });
                    receiver.Completed(requestID);
                    return;
                }
                var table = receiver.GetDataWriter(requestID).GetTableWriter(request.DataTableName);
                table.AddColumn("ID", typeof(long));
                table.CompleteHeader();
                for (long row = 1; row <= Rows; row++)
                    table.LoadDataRow(new object[] { row });
                table.FinalFlush();
                receiver.Completed(requestID);
            }
        }

        [Fact]
        public void DeleteThatMatchesNothingCompletesTheCallersRequest()
        {
            // The filter hands requests on to RowsFound.
            var filter = new DeleteRequestFilter { NextFilter = new RowsFound() };
            var request = new DataRequest(DataRequest.DELETE, new DeleteQuery(Entity("DOCUMENT"))) { userData = User(42) };
            // Rights constraints are skipped, so the user's rights play no part.
            request.Query.Hints.SkipRightConstraintsApply = true;
            var receiver = new Members();

            // Request id 17 stands for the caller's request; the receiver records every call it
            // gets.
            filter.ProcessRequest(null, request, Proxies.CreateInterfaceProxyWithoutTarget<IServerDataReceiver>(receiver), 17);

            // With no matching rows, the receiver sees Completed(17) and nothing else.
            Assert.Equal(new[] { "Completed(17)" }, receiver.Calls);
        }

        [Fact]
        public void DeleteThatMatchesSeveralRowsGivesTheirDataUnderTheCallersRequest()
        {
            var filter = new DeleteRequestFilter { NextFilter = new RowsFound { Rows = 2 } };
            var request = new DataRequest(DataRequest.DELETE, new DeleteQuery(Entity("DOCUMENT"))) { userData = User(42) };
            request.Query.Hints.SkipRightConstraintsApply = true;
            var receiver = new Members();

            filter.ProcessRequest(null, request, Proxies.CreateInterfaceProxyWithoutTarget<IServerDataReceiver>(receiver), 17);

            // With two matching rows, the light data and then the completion both go to request
            // 17. Splitting on commas keeps only the name and id: "TakeDataLight(17, ...)" becomes
            // "TakeDataLight(17", and "Completed(17)" stays whole.
            Assert.Equal(new[] { "TakeDataLight(17", "Completed(17)" }, receiver.Calls.Select(call => call.Split(',')[0]));
        }
    }
}
