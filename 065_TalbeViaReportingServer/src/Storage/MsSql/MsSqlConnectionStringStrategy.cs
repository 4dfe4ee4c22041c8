/*
 * Points a FastReport report at a caller-supplied MS SQL database. It does this by replacing the
 * connection string of the report's first dictionary connection and, when a timeout is given, its
 * command timeout. A report with no connections is left unchanged and a warning is logged.
 */
using System.Reflection;
using TalbeVia.Reporting.Server.ReportRendering;
using log4net;

namespace TalbeVia.Reporting.Server.Storage.MsSql
{
    public class MsSqlConnectionStringStrategy : IFastReportConnectionStringStrategy
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Apply(FastReport.Report report, string connectionString, int? timeout)
        {
            log.Debug("Разбираем строку подключения MsSQL-отчета");

            if (report.Dictionary.Connections.Count == 0)
            {
                log.Warn("В отчете нет ни одной строки подключения к БД!");
                return;
            }

            // Only the first connection is rewritten; any further connections keep the strings
            // stored in the frx file.
            FastReport.Data.DataConnectionBase connection = report.Dictionary.Connections[0];
            log.DebugFormat("Строка подключения в frx-файле: {0}", connection.ConnectionString);

            connection.ConnectionString = connectionString;

            if (timeout.HasValue)
            {
                connection.CommandTimeout = timeout.Value;
            }
        }
    }
}
