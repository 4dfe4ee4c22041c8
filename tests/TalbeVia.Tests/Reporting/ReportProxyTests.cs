/*
 * Checks that a report whose database connection string cannot be applied ends in the Error state
 * after Prepare, and that ReportsProcessor answers such a report with CompletedWithError instead
 * of a faulted task. Both tests build an internal ReportProxy by reflection from a one-connection
 * report layout and a storage proxy. That proxy supplies a connection string and a strategy whose
 * Apply always throws.
 */
namespace TalbeVia.Tests.Reporting
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using Castle.DynamicProxy;
    using FastReport;
    using TalbeVia.Common.Interfaces.CommonTypes.Reports;
    using TalbeVia.Reporting.Common;
    using TalbeVia.Reporting.Server;
    using TalbeVia.Reporting.Server.Storage;
    using Xunit;

    public class ReportProxyTests
    {
        private class FailingStrategy : IFastReportConnectionStringStrategy
        {
            public void Apply(Report report, string connectionString, int? timeout)
            {
                throw new InvalidOperationException("bad connection string");
            }
        }

        /// <summary>
        /// Gives a connection string and the failing strategy; every other call gets a default.
        /// </summary>
        private class Storage : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                // Property getters are matched by their compiled names get_ConnectionString and
                // get_FastReportConnectionStringStrategy; anything else is answered with null.
                invocation.ReturnValue = invocation.Method.Name == "get_ConnectionString" ? "Data Source=db"
                    : invocation.Method.Name == "get_FastReportConnectionStringStrategy" ? new FailingStrategy() : (object)null;
            }
        }

        /// <summary>A report on one database connection whose connection string cannot be set.</summary>
        private static IReport ReportWithFailingConnection()
        {
            var storage = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbStorage>(new Storage());
            var maket = new MemoryStream(Encoding.UTF8.GetBytes("<Report><Dictionary><MsSqlDataConnection Name=\"Db\" ConnectionString=\"\" /></Dictionary></Report>"));
            // ReportProxy's constructor is non-public; it gets a new id, the layout stream, no
            // parameters, 1L, the storage and null.
            return (IReport)Activator.CreateInstance(typeof(IReport).Assembly.GetType("TalbeVia.Reporting.Server.ReportProxy", true),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { Guid.NewGuid(), maket, new ReportParameter[0], 1L, storage, null }, null);
        }

        [Fact]
        public void AConnectionThatCannotBeSetEndsPrepareInTheErrorState()
        {
            var report = ReportWithFailingConnection();

            report.Prepare();

            Assert.Equal(ReportState.Error, report.State);
        }

        [Fact]
        public void AReportWhosePreparationFailsIsAnsweredCompletedWithError()
        {
            var report = ReportWithFailingConnection();
            // ReportsProcessor is created by reflection through its public parameterless
            // constructor.
            var processor = (IReportsProcessor)Activator.CreateInstance(typeof(IReport).Assembly.GetType("TalbeVia.Reporting.Server.ReportsProcessor", true));

            // Result blocks until Process finishes; a faulted task would throw here instead of
            // giving an answer.
            var answer = processor.Process(report).Result;

            Assert.Equal(CompletionStatus.CompletedWithError, answer.Status);
        }
    }
}
