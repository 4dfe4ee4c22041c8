/*
 * Checks that Save on both the MSSQL and the Oracle LowLevelMetaModel removes newly added LDOPTION
 * rows except Repo30Version before it reaches the database. A NoDatabase provider throws on
 * CreateConnection, so each Save ends in NotSupportedException and the option table can then be
 * inspected.
 */
namespace TalbeVia.Tests.CardConverter
{
    using System;
    using System.Data;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.MSSQL;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
    using Xunit;

    public class LowLevelMetaModelTests
    {
        /// <summary>
        /// Stands in for a database: any attempt to open a connection throws NotSupportedException,
        /// the exception both Save calls are expected to raise.
        /// </summary>
        private sealed class NoDatabase : IDatabaseProvider
        {
            public IDbConnection CreateConnection() { throw new NotSupportedException(); }
            public string GetMaskedConnectionString() { return string.Empty; }
        }

        /// <summary>
        /// Adds an LDOPTION row with only its Name set. The rows are added, not loaded, so Save
        /// treats them as added options.
        /// </summary>
        private static void AddOption(MetadataModel model, string name)
        {
            var option = (MetadataModel.LDOPTIONRow)model.LDOPTION.NewRow();
            option.Name = name;
            model.LDOPTION.Rows.Add(option);
        }

        [Fact]
        public void SaveRollsBackAddedOptionsOtherThanRepo30AndGoesOnToTheDatabase()
        {
            var mssql = new MetaData.CardConverter.BusinessLogic.Providers.MSSQL.LowLevelMetaModel<MSSqlMetaDataModel> { DatabaseProvider = new NoDatabase() };
            var oracle = new MetaData.CardConverter.BusinessLogic.Providers.Oracle.LowLevelMetaModel<OracleMetaDataModel> { DatabaseProvider = new NoDatabase() };
            foreach (var model in new MetadataModel[] { mssql, oracle })
            {
                AddOption(model, "Obsolete");
                AddOption(model, "Repo30Version");
            }

            // The database is reached only after the option rows have been rolled back.
            Assert.Throws<NotSupportedException>(() => mssql.Save(new DatabaseSchema()));
            Assert.Throws<NotSupportedException>(() => oracle.Save(new DatabaseSchema()));
            foreach (var model in new MetadataModel[] { mssql, oracle })
            {
                // Find searches by the table's primary key, here the option name. Obsolete is
                // gone, and Repo30Version is still there.
                Assert.Null(model.LDOPTION.Rows.Find("Obsolete"));
                Assert.NotNull(model.LDOPTION.Rows.Find("Repo30Version"));
            }
        }
    }
}
