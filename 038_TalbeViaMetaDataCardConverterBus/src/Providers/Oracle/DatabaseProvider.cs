/*
 * Builds Oracle connection settings from the supplied options and uses them either to open a
 * connection or to produce a connection string with the password masked. Each public method builds
 * its own fresh settings, so masking the password never affects connections.
 */
using System.Data;
using Devart.Data.Oracle;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Generator;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle
{
    public sealed class DatabaseProvider : IDatabaseProvider
    {
        private readonly Options _options;

        public DatabaseProvider(Options options)
        {
            _options = options;
        }

        private OracleConnectionStringBuilder CreateConnectionStringBuilder()
        {
            var builder = new OracleConnectionStringBuilder
            {
                Unicode = true
            };

            // With no database name, only the server is set and direct mode stays off.
            if (string.IsNullOrEmpty(_options.DatabaseName))
            {
                builder.Server = _options.ServerName;
            }
            else
            {
                builder.Direct = true;
                builder.Server = _options.ServerName;
                builder.ServiceName = _options.DatabaseName;

                // A non-numeric port makes int.Parse throw a FormatException; an empty port falls
                // back to 1521.
                if (!string.IsNullOrEmpty(_options.Port))
                    builder.Port = int.Parse(_options.Port);
                else
                    builder.Port = 1521;
            }

            // When integrated security is enabled, no user or password is added.
            if (!_options.IntegratedSecurityEnabled)
            {
                builder.UserId = _options.UserName;
                builder.Password = _options.Password;
            }

            // Connections with the same string share a pool of one to four connections.
            builder.Pooling = true;
            builder.MaxPoolSize = 4;
            builder.MinPoolSize = 1;

            return builder;
        }

        public IDbConnection CreateConnection()
        {
            var builder = CreateConnectionStringBuilder();
            return new OracleConnection(builder.ConnectionString);
        }

        public string GetMaskedConnectionString()
        {
            var builder = CreateConnectionStringBuilder();

            // The password is masked only when credentials were added.
            if (!_options.IntegratedSecurityEnabled)
            {
                builder.Password = "***";
            }

            return builder.ConnectionString;
        }
    }
}
