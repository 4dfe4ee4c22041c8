/*
 * Checks that ReportRequest carries its Parameters list through the stream-based transfer.
 * PrepareTransferWithStream captures the list and RestoreAfterTransferFromStream rebuilds it,
 * overwriting whatever Parameters holds in between.
 */
namespace TalbeVia.Tests.Reporting
{
    using System.Collections.Generic;
    using TalbeVia.Reporting.Common;
    using Xunit;

    public class ReportRequestTests
    {
        [Fact]
        public void ParametersTravelInTheMessageStreamAndANullListStaysNull()
        {
            var request = new ReportRequest { TemplateId = 3 };
            request.Parameters = new List<ReportParameter>
            {
                new ReportParameter { Title = "DateFrom", Type = "DATETIME", Value = "2024-03-05" },
                new ReportParameter { Title = "Ids", Type = "COLLECTION", Value = "5, 7" },
            };

            request.PrepareTransferWithStream();
            // Clearing the list shows that the restored values come from the captured stream, not
            // from the original objects.
            request.Parameters = null;
            request.RestoreAfterTransferFromStream();

            Assert.Equal(2, request.Parameters.Count);
            Assert.Equal("Ids", request.Parameters[1].Title);
            Assert.Equal("COLLECTION", request.Parameters[1].Type);
            Assert.Equal("5, 7", request.Parameters[1].Value);

            request.Parameters = null;
            request.PrepareTransferWithStream();
            // This non-null empty list, set after a null list was captured, is replaced by null on
            // restore.
            request.Parameters = new List<ReportParameter>();
            request.RestoreAfterTransferFromStream();
            Assert.Null(request.Parameters);
        }
    }
}
