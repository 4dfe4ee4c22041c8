/*
 * Checks how IDataProvider implementations build command parameters. The first test uses the MSSql
 * provider alone to check name prefixing, sizes taken from the value, null handling and refused
 * types. The second builds the same set of session parameters through the MSSql and Oracle
 * providers and compares the database types and values that result.
 */
namespace TalbeVia.Tests.DataProvider
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using Devart.Data.Oracle;
    using TalbeVia.CommonTypes;
    using TalbeVia.DataProvider.Interface;
    using TalbeVia.DataProvider.Interface.Exceptions;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using Xunit;

    public class DataProviderParameterTests
    {
        [Fact]
        public void ParameterGetsThePrefixOnceItsValueSizeAndUnknownTypesAreRefused()
        {
            IDataProvider provider = new TalbeVia.DataProvider.MSSql.DataProvider();
            var command = new SqlCommand();

            // CreateParameterEx returns both the parameter and the name to use in SQL text; the
            // test expects the @ prefix to be added to Title but not doubled on @Owner.
            CreateParameterResult title = provider.CreateParameterEx(command, "Title", DataTypes.Str2000, "abc");
            CreateParameterResult owner = provider.CreateParameterEx(command, "@Owner", DataTypes.Int, 42);
            IDbDataParameter empty = provider.CreateParameter(command, "Note", DataTypes.Str2000, string.Empty);
            IDbDataParameter none = provider.CreateParameter(command, "Due", DataTypes.DateTime, null);

            Assert.Equal("@Title", title.Parameter.ParameterName);
            Assert.Equal("@Title", title.ParameterSqlName);
            // The string size follows the length of the value: "abc" gives 3, and an empty string
            // gives 1, not 0.
            Assert.Equal(3, title.Parameter.Size);
            Assert.Equal("@Owner", owner.ParameterSqlName);
            Assert.Equal("@Owner", owner.Parameter.ParameterName);
            Assert.Equal(1, empty.Size);
            Assert.Equal(DBNull.Value, none.Value);
            Assert.Equal(4, command.Parameters.Count);

            // Neither a Table type with a plain value nor an empty name adds a parameter, so the
            // count is still 4 after both failures.
            Assert.Throws<DataProviderException>(() => provider.CreateParameter(command, "Rows", DataTypes.Table, "x"));
            Assert.Throws<ArgumentNullException>(() => provider.CreateParameter(command, "", DataTypes.Int, 1));
            Assert.Equal(4, command.Parameters.Count);
        }

        /// <summary>
        /// The parameters of LDF_NEWSESSION32 as DataManager.CreateSessionOnce creates them at a login. CreateSession
        /// itself opens its transaction's database connection before it creates them, so they are created here on a
        /// command without a connection.
        /// </summary>
        private static T CreateSessionParameters<T>(IDataProvider provider, T command, Guid sessionGuid) where T : IDbCommand
        {
            provider.CreateParameter(command, "pUserID", DataTypes.Int, 7L);
            provider.CreateParameter(command, "pRealUserID", DataTypes.Int, 7L);
            provider.CreateParameter(command, "SessionGUID", DataTypes.GUID, sessionGuid);
            provider.CreateParameter(command, "AgentType", DataTypes.Int, (int)ClientType.FullClient);
            provider.CreateParameter(command, "ServerVersion", DataTypes.String, DataManager.DataLayerVersion.ToString());
            provider.CreateParameter(command, "ClientVersion", DataTypes.String, null);
            provider.CreateParameter(command, "ServerName", DataTypes.String, Environment.MachineName);
            // Adds an eighth parameter for the result; on MSSql it comes out as BigInt.
            provider.CreateResultParameter(command);
            return command;
        }

        [Fact]
        public void BothProvidersCreateTheSessionProcedureParametersOfALogin()
        {
            var sessionGuid = Guid.NewGuid();
            var sql = CreateSessionParameters(new TalbeVia.DataProvider.MSSql.DataProvider(), new SqlCommand(), sessionGuid);
            var ora = CreateSessionParameters(new TalbeVia.DataProvider.Oracle.DataProvider(), new OracleCommand(), sessionGuid);

            // The parameter types in order of creation: Int maps to Int, GUID to UniqueIdentifier,
            // String to NVarChar, and the result parameter to BigInt.
            Assert.Equal(new[] { SqlDbType.Int, SqlDbType.Int, SqlDbType.UniqueIdentifier, SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.BigInt },
                sql.Parameters.Cast<SqlParameter>().Select(p => p.SqlDbType).ToArray());
            Assert.Equal(sessionGuid, sql.Parameters["@SessionGUID"].Value);
            Assert.Equal(DBNull.Value, sql.Parameters["@ClientVersion"].Value);
            Assert.Equal(8, ora.Parameters.Count);
            // Oracle parameter names carry no @ prefix. The provider stores the GUID as the hex
            // text of Guid.ToByteArray with the dashes removed, so its byte order is that of
            // ToByteArray and not that of Guid.ToString.
            Assert.Equal(BitConverter.ToString(sessionGuid.ToByteArray()).Replace("-", string.Empty), ora.Parameters["SessionGUID"].Value);
        }
    }
}
