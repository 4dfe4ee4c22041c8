namespace TalbeVia.Tests.DataProvider
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using TalbeVia.DataProvider.Interface;
    using TalbeVia.DataProvider.Interface.Exceptions;
    using TalbeVia.Repository;
    using Xunit;

    public class DataProviderParameterTests
    {
        [Fact]
        public void ParameterGetsThePrefixOnceItsValueSizeAndUnknownTypesAreRefused()
        {
            IDataProvider provider = new TalbeVia.DataProvider.MSSql.DataProvider();
            var command = new SqlCommand();

            CreateParameterResult title = provider.CreateParameterEx(command, "Title", DataTypes.Str2000, "abc");
            CreateParameterResult owner = provider.CreateParameterEx(command, "@Owner", DataTypes.Int, 42);
            IDbDataParameter empty = provider.CreateParameter(command, "Note", DataTypes.Str2000, string.Empty);
            IDbDataParameter none = provider.CreateParameter(command, "Due", DataTypes.DateTime, null);

            Assert.Equal("@Title", title.Parameter.ParameterName);
            Assert.Equal("@Title", title.ParameterSqlName);
            Assert.Equal(3, title.Parameter.Size);
            Assert.Equal("@Owner", owner.ParameterSqlName);
            Assert.Equal("@Owner", owner.Parameter.ParameterName);
            Assert.Equal(1, empty.Size);
            Assert.Equal(DBNull.Value, none.Value);
            Assert.Equal(4, command.Parameters.Count);

            Assert.Throws<DataProviderException>(() => provider.CreateParameter(command, "Text", DataTypes.LONGTEXT, "x"));
            Assert.Throws<ArgumentNullException>(() => provider.CreateParameter(command, "", DataTypes.Int, 1));
            Assert.Equal(4, command.Parameters.Count);
        }
    }
}
