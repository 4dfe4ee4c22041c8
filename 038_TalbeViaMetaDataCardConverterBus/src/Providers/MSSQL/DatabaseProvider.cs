/*
 * Builds SQL Server connections from the Options settings. A private builder method assembles
 * server, database, application name, credentials and timeout. CreateConnection turns the
 * builder's string into an unopened SqlConnection, while GetMaskedConnectionString rebuilds the
 * same string with the password hidden.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Generator;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.MSSQL
{
    public sealed class DatabaseProvider : IDatabaseProvider
    {
        private readonly Options _options;

        public DatabaseProvider(Options options)
        {
            _options = options;
        }

        private SqlConnectionStringBuilder CreateConnectionStringBuilder()
        {
            var connectionStringBuilder =
                new SqlConnectionStringBuilder
                {
                    DataSource = _options.ServerName,
                    InitialCatalog = _options.DatabaseName,
                    ApplicationName = "RepositoryGenerator",
                    IntegratedSecurity = _options.IntegratedSecurityEnabled
                };

            // SQL authentication needs explicit credentials; with integrated security they stay
            // unset and the Windows identity is used.
            if (!_options.IntegratedSecurityEnabled)
            {
                connectionStringBuilder.UserID = _options.UserName;
                connectionStringBuilder.Password = _options.Password;
            }

            // Zero or a negative value leaves the builder's default timeout in place.
            if (_options.ConnectionTimeout > 0)
            {
                connectionStringBuilder.ConnectTimeout = _options.ConnectionTimeout;
            }

            return connectionStringBuilder;
        }


        public IDbConnection CreateConnection()
        {
            var connectionStringBuilder = CreateConnectionStringBuilder();

            // The connection is returned unopened, so the caller opens and disposes it.
            return new SqlConnection(connectionStringBuilder.ConnectionString);
        }

        public String GetMaskedConnectionString()
        {
            // Each call builds a new builder, so masking here never alters the string
            // CreateConnection uses.
            SqlConnectionStringBuilder connectionStringBuilder = CreateConnectionStringBuilder();

            // With integrated security no password was set, so there is nothing to mask.
            if (!_options.IntegratedSecurityEnabled)
            {
                connectionStringBuilder.Password = "***";
            }

            return connectionStringBuilder.ConnectionString;
        }
    }
}
