/*
 * Collects the server's shared values: a 30-second default timeout, configuration key names, the
 * MS SQL and Oracle connection string names, the unity section name and the template file
 * extension.
 */
using System;

namespace TalbeVia.Reporting.Server
{
    internal static class Constants
    {
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);

        public const string ReportTimeout = "ReportTimeout";

        public const string TemplateDir = "TemplateDir";

        public const Int32 Ld3FrReportType = 06;

        public const string ReportMaketExtension = ".frx";

        public const string UnitySectionName = "unity";

        public const string MsSqlConnectionName = "LD3ReportingEntities";

        public const string OracleConnectionName = "LD3ReportingEntitiesOracle";

        public const string DataProviderType = "DataProviderType";
    }
}
