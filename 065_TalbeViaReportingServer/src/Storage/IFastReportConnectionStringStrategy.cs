/*
 * Declares how a connection string and an optional timeout are applied to a FastReport Report.
 */
using FastReport;

namespace TalbeVia.Reporting.Server.Storage
{
    public interface IFastReportConnectionStringStrategy
    {
        void Apply(Report report, string connectionString, int? timeout);
    }
}
