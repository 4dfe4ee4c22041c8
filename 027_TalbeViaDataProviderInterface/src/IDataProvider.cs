/*
 * A database backend hides its specifics behind this contract. It opens connections with
 * CreateConnectionOptions, and begins transactions and creates commands on those connections. It
 * makes input and result parameters on a command and creates an ISqlBuilder bound to a command, a
 * macro resolver and filter, search and rights providers. It also reads values from a data reader,
 * translates execution errors into DatabaseException, and handles login adjustment and password
 * changes. ParameterPrefix is read by DataProviderExtensions.CreateParameterEx to form the SQL
 * name of a parameter.
 */
using System;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.DataProvider.Interface
{
    public interface IDataProvider
    {
        IDataManager DataManager { get; set; }
        string SqlType { get; }
        string ParameterPrefix { get; }

        object GetValue(IDataReader reader, int i);
        IDbTransaction BeginTransaction(IDbConnection connection);
        IDbConnection CreateConnection(string database, string login, string password, bool windowsAuthentication, CreateConnectionOptions options);

        IDbCommand CreateCommand(IDbConnection connection);

        IDbDataParameter CreateParameter(IDbCommand command);
        /// <summary>
        /// The DataProviderExtensions overloads call this with a size of -1 when the caller
        /// supplies none.
        /// </summary>
        IDbDataParameter CreateParameter(IDbCommand command, string name, DataTypes type, int size, object value);
        /// <summary>
        /// Unlike the DataTypes overload, size defaults to 0 and value to null here.
        /// </summary>
        IDbDataParameter CreateParameter(IDbCommand command, string name, IExtendedDataType type, int size = 0, object value = null);

        IDbDataParameter CreateResultParameter(IDbCommand command);
        /// <summary>
        /// Size defaults to 0 when omitted.
        /// </summary>
        IDbDataParameter CreateResultParameter(IDbCommand command, DataTypes type, int size = 0);

        IDbDataParameter GetResultParameter(IDbCommand command);
        void DeriveParameters(IDbCommand command);
        ISqlBuilder CreateSqlBuilder(DataRequest request, IDbCommand command, IMacroResolver resolver,
            IFilterManager filterManager, IFullTextSearchProvider fullTextSearchProvider, IOperationRightProvider operationRightProvider);

        DatabaseException TranslateException(Exception executionError);
        string AdjustLogin(string login);
        /// <summary>
        /// The result is a bool, so the caller learns whether the password change succeeded, not
        /// why it failed.
        /// </summary>
        bool ChangeUserPassword(string database, string login, string password, string newPassword);
        IConstraint GetNotBlankConstraint(IAttribute attribute);
    }
}
