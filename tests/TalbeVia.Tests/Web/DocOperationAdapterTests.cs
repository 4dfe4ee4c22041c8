using System.Data;
using BraleMex.DataAdapter;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// The web service reads a document operation's State as the server's number and passes it on
    /// under the same member name of its own enum.
    /// </summary>
    public class DocOperationAdapterTests
    {
        [Fact]
        public void ServerStateReachesTheWebEnumUnderItsName()
        {
            var table = new DataTable("DOCOPER");
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("State", typeof(int));
            for (int state = 1; state <= 4; state++)
                table.Rows.Add(state, state);
            var ds = new DataSet();
            ds.Tables.Add(table);

            var operations = Adapters.GetDocOperation().GetObjectListFromXml(ds, "DOCOPER");

            Assert.Equal(
                new[] { DocOperationState.Executing, DocOperationState.Signed, DocOperationState.Marked, DocOperationState.Denied },
                operations.ConvertAll(o => o.State).ToArray());
        }
    }
}
