/*
 * A test gives a four-row table to a proxied IObjectList whose Select runs a QueryEngine over that
 * table. It then turns a scheme of three OR-linked conditions into filter XML and applies that XML
 * back to the list. The interceptor carries the table in and the matched IDs out, so Select must
 * run before the assertion reads them.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.Data;
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Queries;
    using TalbeVia.BusinessObjects.Utils.CustomFilter;
    using TalbeVia.BusinessObjects.Utils.Queries;
    using TalbeVia.CommonTypes.Utils;
    using Xunit;

    public class CustomFilterTests
    {
        /// <summary>A list whose Select matches the query against its table, keeping the IDs found.</summary>
        private sealed class TableList : IInterceptor
        {
            public DataTable Table;
            public long[] Found;

            public void Intercept(IInvocation invocation)
            {
                // Only Select is handled: argument 0 is taken as the query criteria and argument 1
                // as the compare options. The IDs are sorted so the assertion does not depend on
                // row order.
                if (invocation.Method.Name == "Select")
                    Found = new QueryEngine((IQueryCriteria)invocation.Arguments[0], Table, (ValueCompareOptions)invocation.Arguments[1])
                        .Select().Select(r => (long)r["ID"]).OrderBy(id => id).ToArray();
            }
        }

        [Fact]
        public void ComparisonAndEmptinessConditionsFilterTheList()
        {
            var table = new DataTable("DOCUMENTS");
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("PAGES", typeof(long));
            table.Rows.Add(1L, 2L);
            table.Rows.Add(2L, 9L);
            table.Rows.Add(3L, DBNull.Value);
            table.Rows.Add(4L, 5L);
            var rows = new TableList { Table = table };
            var list = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IObjectList>(rows);
            // Query.Factory is static, so it is set before StringToFilter turns the XML into a
            // query on the list.
            Query.Factory = new QueryFactory();
            // ID = 1 or PAGES > 5 or PAGES is empty.
            string xml = CustomFilterManager.GetFilterXml(new CustomFilterScheme
            {
                Items = new[]
                {
                    new Condition { AttributeName = "ID", Operation = Operations.Equal, Value = "1", Group = Groups.OR },
                    new Condition { AttributeName = "PAGES", Operation = Operations.Great, Value = "5", Group = Groups.OR },
                    new Condition { AttributeName = "PAGES", Operation = Operations.IsNull, Group = Groups.None },
                }
            });

            // Found is filled only when this Select reaches the proxy's interceptor.
            CustomFilterManager.StringToFilter(list, xml).Select();

            // Row 1 passes on ID = 1, row 2 on PAGES 9 > 5 and row 3 on its empty PAGES. Row 4 has
            // PAGES 5, which is not greater than 5, so it is left out.
            Assert.Equal(new[] { 1L, 2L, 3L }, rows.Found);
        }
    }
}
