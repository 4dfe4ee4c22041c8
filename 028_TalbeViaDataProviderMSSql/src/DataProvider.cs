using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using log4net;

using TalbeVia.DataProvider.Base;
using TalbeVia.DataProvider.Interface;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.DataProvider.MSSql
{
	using Configuration = TalbeVia.Server.Constants.Configuration;

	/// <summary>
	/// MS SQL Server data provider.
	/// </summary>
	public sealed class DataProvider : IDataProvider
	{
		/// <summary>
		/// Responsible data manager.
		/// </summary>
		/// <value>Specified data manager.</value>
		/// <seealso cref="IDataManager"/>
		/// <remarks>
		/// We need in reference to <see cref="IDataManager"/> instance, because we need in some its provider's
		/// functionality such as conditional dictionary accessing.
		/// </remarks>
		public IDataManager DataManager { get; set; }

		/// <summary>
		/// Specifies SQL command text type, sets to ADO.
		/// </summary>
		/// <value>Constant string: "ADO".</value>
		public string SqlType { get { return "ADO"; } }

		/// <summary>
		/// Command parameter prefix, sets to "@".
		/// </summary>
		/// <value>Constant string: "@".</value>
		public string ParameterPrefix { get { return "@"; } }

		/// <summary>
		/// Return value from data reader by index.
		/// </summary>
		/// <param name="reader">Data reader we need in value from.</param>
		/// <param name="i">Zero-based position we need in value from.</param>
		/// <returns>Value from specified position in value from data reader.</returns>
		public object GetValue(IDataReader reader, int i)
		{
			// A database NULL comes back from the indexer as DBNull, not null.
			return reader[i];
		}

		/// <summary>
		/// Begins new transaction on specified connection. Isolation level is always <see cref="IsolationLevel.ReadCommitted"/>.
		/// </summary>
		/// <param name="connection">Data connection, transaction runs over.</param>
		/// <returns>Begun transaction.</returns>
		public IDbTransaction BeginTransaction(IDbConnection connection)
		{
			// The isolation level is fixed. Callers cannot choose another level through this
			// method.
			return connection.BeginTransaction(IsolationLevel.ReadCommitted);
		}

		/// <summary>
		/// Creates new connection.
		/// </summary>
		/// <param name="database">Database we connect to.</param>
		/// <param name="login">User name to connect with if not windows authentication.</param>
		/// <param name="password">User password to connect with if not windows authentication.</param>
		/// <param name="windowsAuthentication">
		/// If true, we use current user account credentials for the connection, otherwise use <paramref name="login"/>
		/// and <paramref name="password"/> to connect as specified identity.
		/// </param>
		/// <param name="options">
		/// Defines some creation connection options, such as should we use single use connection or it might use
		/// connection pool, pool size parameters and so on.
		/// </param>
		/// <returns>Instance of <see cref="IDbConnection"/> representing created and successfully opened connection.</returns>
		public IDbConnection CreateConnection(string database, string login, string password,
			bool windowsAuthentication, CreateConnectionOptions options)
		{
			// The database setting must have the form "catalog:server", with exactly one colon.
			// For example, "Docs:dbhost" gives InitialCatalog "Docs" and DataSource "dbhost". A
			// value with no colon or with more than one colon throws.
			var databaseParts = database.Split(':');
			if (databaseParts.Length != 2)
			{
				throw new DataProviderException("В конфигурационном файле неправильно указана база данных", log);
			}

			// The connect timeout is in seconds. MultipleActiveResultSets lets several readers
			// stay open on the same connection at once.
			var builder = new SqlConnectionStringBuilder
			              	{
			              		ConnectTimeout = 60,
			              		DataSource = databaseParts[1],
			              		InitialCatalog = databaseParts[0],
			              		IntegratedSecurity = windowsAuthentication,
			              		ApplicationName = "TalbeVia3",
                                MultipleActiveResultSets = true
			              	};

			// A single-use connection bypasses the pool, so closing it closes the physical
			// connection. Otherwise the pool bounds come from the options unchanged.
			if (options.SingleUse)
			{
				builder.Pooling = false;
			}
			else
			{
				builder.Pooling = true;
				builder.MaxPoolSize = options.MaxPoolSize;
				builder.MinPoolSize = options.MinPoolSize;
			}

			// Under Windows authentication no user name or password goes into the connection
			// string.
			if (!windowsAuthentication)
			{
				builder.UserID = login;
				builder.Password = password;

				return CreateConnection(builder.ConnectionString);
			}

			return CreateConnection(builder.ConnectionString);
		}

		/// <summary>
		/// Creates new data command object.
		/// </summary>
		/// <param name="connection">Connection we create data command for.</param>
		/// <returns>Newly created command.</returns>
		public IDbCommand CreateCommand(IDbConnection connection)
		{
			// With no connection the command is unattached. Its Connection must be set before it
			// is executed.
			return connection == null ? new SqlCommand() : connection.CreateCommand();
		}

		/// <summary>
		/// Creates empty data parameter.
		/// </summary>
		/// <param name="command">Command we create parameter for.</param>
		/// <returns>Newly created parameter.</returns>
		/// <seealso cref="IDbDataParameter"/>
		public IDbDataParameter CreateParameter(IDbCommand command)
        {
            return command.CreateParameter();
         }

		/// <summary>
		/// Creates new data parameter - actual implementation.
		/// </summary>
		/// <param name="command">Command we create parameter for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type.</param>
		/// <param name="size">
		/// Parameter size, used to for such types as string, byte arrays and so on.
		/// </param>
		/// <returns>Newly created parameter.</returns>
		/// <exception cref="System.ArgumentNullException">Command instance was not specified.</exception>
		/// <exception cref="System.ArgumentNullException">Parameter name was not specified.</exception>
		/// <exception cref="System.ArgumentException">Unknown data type.</exception>
		IDbDataParameter CreateParameterImpl(IDbCommand command, string name, DataTypes type, int size)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}

			// The type is converted before anything else. An unknown type therefore throws before
			// the parameter is added to the command.
			var sqlType = ConvertType(type);

			// The prefix matches ParameterPrefix, so "Id" and "@Id" name the same parameter.
			if (!name.StartsWith("@"))
			{
				name = "@" + name;
			}

			var sqlParameter = new SqlParameter(name, sqlType);

			if (size > 0)
			{
				sqlParameter.Size = size;
			}

			// The parameter is attached to the command here. Creating the same name twice adds two
			// parameters.
			command.Parameters.Add(sqlParameter);
			return sqlParameter;
		}

		/// <summary>
		/// Creates new data parameter.
		/// </summary>
		/// <param name="command">Command we create parameter for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type.</param>
		/// <param name="size">Parameter size, used for such types as string, byte arrays and so on.</param>
		/// <param name="value">Parameter new value.</param>
		/// <returns>Newly created parameter.</returns>
		/// <exception cref="System.ArgumentNullException">Command instance was not specified.</exception>
		/// <exception cref="System.ArgumentNullException">Parameter name was not specified.</exception>
		/// <exception cref="System.ArgumentException">Unknown data type.</exception>
		/// <seealso cref="IDataManager"/>
		/// <remarks>
		/// This method has parameter value explicitly specified. Use this method to explicitly declare and initialize
		/// data command parameters.
		/// </remarks>
		public IDbDataParameter CreateParameter(IDbCommand command, string name, DataTypes type, int size, object value)
		{
			var result = CreateParameterImpl(command, name, type, size);

			// A null value becomes DBNull without conversion and without any size adjustment.
			if (value != null)
			{
				result.Value = ConvertValue(type, value);
				AdjustParameterSize(result, size);
			}
			else
			{
				result.Value = DBNull.Value;
			}

			return result;
		}

		/// <summary>
		/// The size is only inferred when the caller gave none (size &lt;= 0). Strings and byte
		/// arrays get their length, with a floor of 1. For example, "abc" gives 3 and an empty
		/// string gives 1. Other value types keep their size.
		/// </summary>
		private void AdjustParameterSize(IDbDataParameter parameter, int size)
		{
			if (size > 0)
			{
				return;
			}

			var value = parameter.Value as string;
			if (value != null)
			{
				parameter.Size = Math.Max(value.Length, 1);
				return;
			}

			var bytes = parameter.Value as byte[];
			if (bytes != null)
			{
				parameter.Size = Math.Max(bytes.Length, 1);
				return;
			}
		}

		/// <summary>
		/// Creates new data parameter.
		/// </summary>
		/// <param name="command">Command we create parameter for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type.</param>
		/// <param name="size">
		/// Parameter size, used to for such types as string, byte arrays and so on.
		/// </param>
		/// <param name="value">Parameter new value.</param>
		/// <returns>Newly created parameter.</returns>
		/// <seealso cref="IExtendedDataType"/>
		/// <seealso cref="IDataManager"/>
		/// <remarks>
		/// This method has parameter value explicitly specified. Use this method to explicitly declare and initialize
		/// data command parameters.
		/// </remarks>
		public IDbDataParameter CreateParameter(IDbCommand command, string name, IExtendedDataType type,
			int size = 0, object value = null)
		{
			return CreateParameter(command, name, type.DataType, size, value);
		}

		/// <summary>
		/// Creates result parameter.
		/// </summary>
		/// <param name="command">Command we create parameter we need in value from.</param>
		/// <returns>Newly created parameter.</returns>
		/// <remarks>
		/// This method always returns parameter of <see cref="DataTypes.Long"/> type, that static procedures return.
		/// </remarks>
		public IDbDataParameter CreateResultParameter(IDbCommand command)
		{
			// The parameter is InputOutput because that is the direction GetResultParameter looks
			// for. It starts at 0. A size of -1 means no explicit size, and a long value gets no
			// inferred size.
			var result = CreateParameter(command, "@ReturnParm", DataTypes.Long, -1, 0);
			result.Direction = ParameterDirection.InputOutput;

			return result;
		}

		/// <summary>
		/// Create parameter to explicitly declare and initialize local variable we need in value from after command execution.
		/// </summary>
		/// <param name="command">Command we create parameter for.</param>
		/// <param name="type">Parameter type.</param>
		/// <param name="size">
		/// Parameter size, used to for such types as string, byte arrays and so on.
		/// </param>
		/// <returns>Newly created parameter.</returns>
		public IDbDataParameter CreateResultParameter(IDbCommand command, DataTypes type, int size = 0)
		{
			// With no value the parameter starts as DBNull.
			var result = CreateParameter(command, "@ReturnParm", type, size, null);
			result.Direction = ParameterDirection.InputOutput;

			return result;
		}

		/// <summary>
		/// Returns parameter used to get value after query execution.
		/// </summary>
		/// <param name="command">Command we create parameter for.</param>
		/// <returns>
		/// Instance of <see cref="IDbDataParameter"/>, used to get value after query execution or null if no special
		/// parameter we've found.
		/// </returns>
		/// <remarks>
		/// This method should have been called only after a successfully executed query explicitly declared parameter
		/// to get valur. For instace, if "CreateResultParameter" method was called once before command executed.
		/// </remarks>
		/// <seealso cref="CreateResultParameter(IDbCommand)"/>
		public IDbDataParameter GetResultParameter(IDbCommand command)
		{
			// This name must match the one used by both CreateResultParameter overloads. If the
			// named parameter is missing or is not InputOutput, the first InputOutput parameter in
			// collection order is returned. If there is none, the result is null.
			const string ReturnParameterName = "@ReturnParm";
			if (command.Parameters.Contains(ReturnParameterName))
			{
				var returnParameter = (IDbDataParameter)command.Parameters[ReturnParameterName];
				if (returnParameter.Direction == ParameterDirection.InputOutput)
				{
					return returnParameter;
				}
			}

			foreach (IDbDataParameter parameter in command.Parameters)
			{
				if (parameter.Direction == ParameterDirection.InputOutput)
				{
					return parameter;
				}
			}

			return null;
		}

		/// <summary>
		/// Derives a parameter signature for the specified <see cref="IDbCommand"/>.
		/// </summary>
		/// <param name="command">The command to derive parameters for.</param>
		/// <exception cref="System.InvalidOperationException">
		/// command text was not set, no parameters to derive, etc.
		/// </exception>
		public void DeriveParameters(IDbCommand command)
		{
			// The cast requires a SqlCommand. SqlCommandBuilder queries the server for the
			// parameter list, so the command's connection must be open.
			SqlCommandBuilder.DeriveParameters((SqlCommand) command);
		}

		/// <summary>
		/// Creates new <see cref="IDbCommand"/> builder depending on paramenters passed.
		/// </summary>
		/// <param name="request">Request we command is going to be built for.</param>
		/// <param name="command">
		/// If specified, example of newly created data command, this instance response and created by. Otherwise initialized by building process itself.
		/// </param>
		/// <param name="resolver">
		/// Client-oriented database functions resolver. Contains all non-default database functions.
		/// </param>
        /// <param name="filterManager">Data filter manager, used to apply data filters if need to.</param>
        /// <param name="fullTextSearchProvider">Full-text search provider.</param>
        /// <param name="operationRightProvider">Administrative right provider.</param>
        /// <exception cref="ArgumentNullException">
		/// Thrown if one of the following parameters was not specified: request, command or resolver.
		/// </exception>
		public ISqlBuilder CreateSqlBuilder(DataRequest request, IDbCommand command, IMacroResolver resolver,
			IFilterManager filterManager, IFullTextSearchProvider fullTextSearchProvider, IOperationRightProvider operationRightProvider)
		{
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (resolver == null)
            {
                throw new ArgumentNullException("resolver");
            }

            // The repository's GenerationRepository value picks the builder. Any value other than
            // the two shown throws. Only request, command and resolver are checked for null. The
            // other services are passed through as given.
            var generationRepository = request.Query.Entity.Repository.GenerationRepository;

            switch (generationRepository)
            {
                case CommonConstants.System.GenerationRepositoryEnum.oldgeneration:
                    return new SqlBuilderOld(request, command, resolver, this, new MSSqlHelper(), new UnicodeHelper(), filterManager, fullTextSearchProvider, operationRightProvider, _tracedUsers);

                case CommonConstants.System.GenerationRepositoryEnum.newgeneration:
                    return new SqlBuilderNew(request, command, resolver, this, new MSSqlHelper(), new UnicodeHelper(), filterManager, fullTextSearchProvider, operationRightProvider, _tracedUsers);
            }
            throw new DataProviderException("Не удалось определить свойство репозитория, которое определяет алгортим генерации репозитория. См. XML-атрибут GenerationRepository.", log);
		}

		/// <summary>
		/// Converts a provider-specific exception to system dependent one.
		/// </summary>
		/// <param name="executionError">Error occured during data command execution.</param>
		/// <returns>Converted exception object.</returns>
		public DatabaseException TranslateException(Exception executionError)
		{
            var sqlError = executionError as SqlException;
            if (sqlError == null) 
            {
                return null;
            }

            // SqlException.Number is the number of the first error in the exception. 2601 and 2627
            // are duplicate-key errors. 547 is a constraint conflict. 50000 is the number
            // RAISERROR uses when given a message string. 1205 means this session was chosen as a
            // deadlock victim. Any other number returns null, the same as a non-SQL exception.
            switch (sqlError.Number)
            {
                case 2601:
                case 2627:
                    return new UniqueConstraintViolationException(sqlError.Message, executionError, log);

                case 547:
                    return new ReferentialIntegrityViolationException(sqlError.Message, executionError, log);

                case 50000:
                    return new RaiseErrorException(sqlError.Number, sqlError.Message, executionError, log);

                case 1205:
                    return new DeadlockException(sqlError.Message, executionError, log);
            }

		    return null;

		}

		/// <summary>
		/// Checks login value and adjusts if neccessary.
		/// </summary>
		/// <param name="login">Login we need to verify and adjust.</param>
		/// <returns>Adjusted login value.</returns>
		public string AdjustLogin(string login)
		{
			return login;
		}

		/// <summary>
		/// Changes user password.
		/// </summary>
		/// <param name="database">Database we connect to.</param>
		/// <param name="login">User name to connect with if not windows authentication.</param>
		/// <param name="password">User password to connect with if not windows authentication.</param>
		/// <param name="newPassword">New user password to ste.</param>
		/// <returns>True, if we've successfully changed user password and false otherwise.</returns>
		public bool ChangeUserPassword(string database, string login, string password, string newPassword)
		{
			// The database setting uses the same "catalog:server" format as CreateConnection. This
			// path always uses SQL Server authentication and no pooling.
			var databaseParts = database.Split(':');
			if (databaseParts.Length != 2)
			{
				throw new DataProviderException("В конфигурационном файле неправильно указана база данных", log);
			}

			var builder = new SqlConnectionStringBuilder
			              	{
			              		ConnectTimeout = 60,
			              		DataSource = databaseParts[1],
			              		InitialCatalog = databaseParts[0],
			              		IntegratedSecurity = false,
			              		ApplicationName = "TalbeVia3",
			              		UserID = login,
			              		Password = password,
			              		Pooling = false
			              	};

			// A failed change surfaces as an exception from ChangePassword, so this method only
			// ever returns true.
			SqlConnection.ChangePassword(builder.ConnectionString, newPassword);
			return true;
		}

	    /// <summary>
	    /// The traced users are read once, when this provider is constructed. Both SQL builders
	    /// share the same collection.
	    /// </summary>
	    private readonly ICollection<long> _tracedUsers = Configuration.GetTracedUsers();

		public IConstraint GetNotBlankConstraint(IAttribute attribute)
		{
			return GroupConstraint.Combine(ConstraintGroups.Or,
				new IConstraint[]
					{
						new AttributeConstraint(ConstraintOperations.Equal, attribute, string.Empty),
						new AttributeConstraint(ConstraintOperations.IsNull, attribute, null)
					});
		}

		/// <summary>
		/// Creates, opens and returns database connection.
		/// </summary>
		/// <param name="connectionString">Database connection string.</param>
		/// <returns>Newly created and successfully opened database connection.</returns>
		private static IDbConnection CreateConnection(string connectionString)
		{
			// The password is masked on a copy used only for logging. The unmasked string still
			// opens the connection.
			var logBuilder = new SqlConnectionStringBuilder(connectionString);
			if (!string.IsNullOrEmpty(logBuilder.Password))
			{
				logBuilder.Password = "*****";
			}
			log.DebugFormat("Соединение с БД MS SQL! Connection string = [{0}]", logBuilder.ConnectionString);
			var result = new SqlConnection(connectionString);
			// The connection is returned already open. The caller owns it and must close it.
			result.Open();
			return result;
		}

		/// <summary>
        /// Converts data type from <see cref="DataTypes"/> to specific MS SQL database data type.
        /// </summary>
        /// <param name="type">Type we need to convert.</param>
		/// <returns>
		/// Converted value of MS SQL specific data type: <see cref="System.Data.SqlDbType"/>.
		/// </returns>
		/// <exception cref="System.ArgumentException">Unknown data type specified.</exception>
		internal static SqlDbType ConvertType(DataTypes type)
		{
			// Dat, Date and DateTime all map to SQL datetime. Chr and the string and text types
			// map to Unicode NVarChar. Bool and Enum are sent as VarBinary.
			switch (type)
			{
				case DataTypes.Dat:
				case DataTypes.Date:
				case DataTypes.DateTime:
					return SqlDbType.DateTime;

				case DataTypes.Flt:
				case DataTypes.Double:
					return SqlDbType.Float;

                case DataTypes.Int:
				case DataTypes.Integer:
				case DataTypes.Numeric:
					return SqlDbType.Int;

                case DataTypes.Long:
					return SqlDbType.BigInt;

				case DataTypes.HiRef:
				case DataTypes.GUID:
					return SqlDbType.UniqueIdentifier;

				case DataTypes.Chr:
				case DataTypes.Str32:
				case DataTypes.Str2000:
				case DataTypes.String:
				case DataTypes.Text:
				case DataTypes.LONGTEXT:
					return SqlDbType.NVarChar;

				case DataTypes.BLOB:
					return SqlDbType.Image;

				case DataTypes.Bool:
				case DataTypes.ENUM:
					return SqlDbType.VarBinary;

				default:
					// This throws DataProviderException, not ArgumentException.
					throw new DataProviderException(log, "Неизвестный тип данных: {0}", type);
			}
		}

		private static object ConvertValue(DataTypes type, object value)
		{
			var converted = CommonUtils.ConvertTo(value, DataTypesConverter.ToType(type));

			// A conversion that yields null is stored as DBNull, so the parameter value is never a
			// CLR null.
			return converted ?? DBNull.Value;
		}

		/// <summary>
		/// Log4net provider instance.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
