/*
 * Checks ElbeRen.CheckReportCompletion for a report that is still preparing and for one that is
 * ready. The collection, processor and storage are interface proxies answered by Holding. Only the
 * collection's Holding holds the test's report, and the test changes that report's State between
 * the two calls.
 */
namespace TalbeVia.Tests.Reporting
{
    using System;
    using System.IO;
    using Castle.DynamicProxy;
    using TalbeVia.Common.Interfaces.CommonTypes.Reports;
    using TalbeVia.Reporting.Common;
    using TalbeVia.Reporting.Server;
    using TalbeVia.Reporting.Server.Storage;
    using Xunit;

    public class ReportCompletionTests
    {
        private class Report : IReport
        {
            public Guid Id { get; } = Guid.NewGuid();
            public long UserId { get { return 1; } }
            public ReportState State { get; set; }
            public void Prepare() { }
            public void Cancel() { }
            /// <summary>
            /// Each call returns a new one-byte stream, which the test reads back as Length 1.
            /// </summary>
            public Stream GetReportStream() { return new MemoryStream(new byte[] { 1 }); }
            public void Dispose() { }
        }

        /// <summary>
        /// Answers Retrieve with the one report it holds, and every other call with a default.
        /// </summary>
        private class Holding : IInterceptor
        {
            public IReport Report;

            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                // Any method named Retrieve returns Report, whatever its arguments; other
                // value-typed results get their default value and the rest get null.
                invocation.ReturnValue = invocation.Method.Name == "Retrieve" ? Report
                    : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void AReadyReportIsHandedOutWithItsStreamAndOneStillPreparingIsNotFound()
        {
            var proxies = new ProxyGenerator();
            var collection = new Holding();
            var server = new ElbeRen(proxies.CreateInterfaceProxyWithoutTarget<IReportsCollection>(collection),
                proxies.CreateInterfaceProxyWithoutTarget<IReportsProcessor>(new Holding()),
                proxies.CreateInterfaceProxyWithoutTarget<IDbStorage>(new Holding()));
            server.Initialize(new InitInfo());

            var report = new Report { State = ReportState.Preparing };
            collection.Report = report;
            var answer = server.CheckReportCompletion(new ReportCompletionRequest { Id = report.Id });
            // While the report is Preparing, the answer is NOT_FOUND and carries Stream.Null
            // rather than a null stream.
            Assert.Equal(CompletionStatus.NOT_FOUND, answer.Status);
            Assert.Same(Stream.Null, answer.Report);

            report.State = ReportState.Ready;
            answer = server.CheckReportCompletion(new ReportCompletionRequest { Id = report.Id });
            Assert.Equal(CompletionStatus.COMPLETED, answer.Status);
            // Once Ready, the answer is COMPLETED and carries the report's own stream.
            Assert.Equal(1, answer.Report.Length);
        }
    }
}
