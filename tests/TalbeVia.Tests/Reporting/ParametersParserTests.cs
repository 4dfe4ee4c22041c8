namespace TalbeVia.Tests.Reporting
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using FastReport;
    using FastReport.Data;
    using TalbeVia.Reporting.Common;
    using Xunit;

    public class ParametersParserTests
    {
        /// <summary>
        /// The parser is found by name in the assembly that holds ReportRequest and called by
        /// reflection. Rethrowing the inner exception lets Assert.Throws see the parser's own
        /// exception type instead of TargetInvocationException.
        /// </summary>
        private static void ParseAndSet(Report report, params ReportParameter[] parameters)
        {
            MethodInfo method = typeof(ReportRequest).Assembly.GetType("TalbeVia.Reporting.Server.ParametersParser", true)
                .GetMethod("ParseAndSet", BindingFlags.Static | BindingFlags.Public);
            try
            {
                method.Invoke(null, new object[] { report, parameters });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void CollectionFilterIsWrittenIntoTheQueryOnlyWhenItIsAListOfLiterals()
        {
            var report = new Report();
            report.Load(new MemoryStream(Encoding.UTF8.GetBytes("<Report><Dictionary><MsSqlDataConnection Name=\"Db\" ConnectionString=\"\">" +
                "<TableDataSource Name=\"Docs\" SelectCommand=\"select * from DOCS d where d.STATE = 1 /*# d.ID IN Ids */\" />" +
                "</MsSqlDataConnection></Dictionary></Report>")));
            var docs = report.Dictionary.AllObjects.OfType<TableDataSource>().Single();

            // Text that would close the list and add its own condition is refused, and the marker
            // stays untouched.
            Assert.Throws<Exception>(() => ParseAndSet(report, new ReportParameter { Title = "Ids", Type = "Collection", Value = "5) OR (1=1" }));
            Assert.Equal("select * from DOCS d where d.STATE = 1 /*# d.ID IN Ids */", docs.SelectCommand);

            // A list of a number, an N-prefixed string with a doubled quote, and NULL is accepted;
            // a BOOL of 1 is set in the same call.
            ParseAndSet(report,
                new ReportParameter { Title = "Ids", Type = "Collection", Value = "5, N'O''Neil', NULL" },
                new ReportParameter { Title = "Approved", Type = "BOOL", Value = "1" });

            // The marker becomes a space, AND, the column, IN and the list in parentheses, then a
            // trailing space; the space already before the comment stays, giving two spaces before
            // AND.
            Assert.Equal("select * from DOCS d where d.STATE = 1  AND d.ID IN (5, N'O''Neil', NULL) ", docs.SelectCommand);
            // The BOOL text 1 becomes the boolean true on the Parameter of that name.
            Assert.Equal(true, report.Dictionary.AllObjects.OfType<Parameter>().Single(p => p.Name == "Approved").Value);
            // MONEY is not a type the parser accepts, so it throws.
            Assert.Throws<Exception>(() => ParseAndSet(report, new ReportParameter { Title = "X", Type = "MONEY", Value = "1" }));
        }

        [Fact]
        public void ACollectionTypeWithAPrefixIsWrittenIntoTheQueryAndSetAsText()
        {
            var report = new Report();
            report.Load(new MemoryStream(Encoding.UTF8.GetBytes("<Report><Dictionary><MsSqlDataConnection Name=\"Db\" ConnectionString=\"\">" +
                "<TableDataSource Name=\"Docs\" SelectCommand=\"select * from DOCS d where 1 = 1 /*# d.ID IN Ids */\" />" +
                "</MsSqlDataConnection></Dictionary></Report>")));

            // IntCollection is handled like Collection: the list goes into the query.
            ParseAndSet(report, new ReportParameter { Title = "Ids", Type = "IntCollection", Value = "5, 7" });

            Assert.Equal("select * from DOCS d where 1 = 1  AND d.ID IN (5, 7) ", report.Dictionary.AllObjects.OfType<TableDataSource>().Single().SelectCommand);
            // The parameter itself keeps the raw text and not a parsed list.
            Assert.Equal("5, 7", report.Dictionary.AllObjects.OfType<Parameter>().Single(p => p.Name == "Ids").Value);
        }
    }
}
