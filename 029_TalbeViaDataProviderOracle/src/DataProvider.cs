using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Devart.Data.Oracle;
using log4net;
using TalbeVia.CommonConstants;
using TalbeVia.CommonConstants.System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataProvider.Base;
using TalbeVia.DataProvider.Interface;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.DataProvider.Oracle
{
    using Configuration = TalbeVia.Server.Constants.Configuration;

    /// <summary>
    /// Oracle implementation of IDataProvider. Connections are opened here and handed to the
    /// caller, which owns and disposes them. Oracle error codes are mapped to the server's own
    /// exception types.
    /// </summary>
    public class DataProvider : IDataProvider
    {
        public const string TwoSingleQuote = "''";

        /// <summary>
        /// Read once per provider instance and passed to every SQL builder it creates.
        /// </summary>
        private readonly ICollection<long> _tracedUsers = Configuration.GetTracedUsers();
        public IDataManager DataManager { get; set; }

        /// <summary>
        /// Database type
        /// </summary>
        public string SqlType
        {
            get { return "DOAOracle"; }
        }

        /// <summary>
        /// Parameter's prefix sign
        /// </summary>
        public string ParameterPrefix
        {
            get { return ":"; }
        }

        public object GetValue(IDataReader reader, int i)
        {
            return reader[i];
        }

        /// <summary>
        /// Начало транзакции
        /// </summary>
        /// <param name="connection">Коннект</param>
        /// <returns></returns>
        public IDbTransaction BeginTransaction(IDbConnection connection)
        {
            return connection.BeginTransaction();
        }

        /// <summary>
        /// Создание соединения с БД
        /// </summary>
        public IDbConnection CreateConnection(string database, string login, string password, bool windowsAuthentication, CreateConnectionOptions options)
        {
            // Unicode is switched on for every connection this method builds.
            var connectionStringBuilder = new OracleConnectionStringBuilder {Unicode = true};
            // A single-use connection bypasses the pool, so disposing it closes the physical
            // session instead of keeping it for reuse.
            if (options.SingleUse)
            {
                connectionStringBuilder.Pooling = false;
            }
            else
            {
                connectionStringBuilder.Pooling = true;
                connectionStringBuilder.MaxPoolSize = options.MaxPoolSize;
                connectionStringBuilder.MinPoolSize = options.MinPoolSize;
            }
            // An empty database string leaves Server, ServiceName and Port unset.
            if (!string.IsNullOrEmpty(database))
            {
                // Accepted forms: "alias" sets only Server, "SVC:host" uses Direct mode with port
                // 1521, and "SVC:host:1522" sets the port as well. Parts after the third are
                // ignored.
                var parts = database.Split(':');
                if (parts.Length == 1)
                {
                    connectionStringBuilder.Server = parts[0];
                }
                else
                {
                    connectionStringBuilder.Direct = true;
                    connectionStringBuilder.ServiceName = parts[0];
                    connectionStringBuilder.Server = parts[1];
                    if (parts.Length > 2)
                    {
                        // Throws FormatException when the third part is not a number.
                        connectionStringBuilder.Port = int.Parse(parts[2]);
                    }
                    else
                    {
                        // 1521 is the standard Oracle listener port.
                        connectionStringBuilder.Port = 1521;
                    }
                }
            }

            connectionStringBuilder.UserId = login;

            // With Windows authentication no password goes into the connection string, but UserId
            // is still set from login.
            if (!windowsAuthentication)
            {
                connectionStringBuilder.Password = password;
            }

            return CreateConnection(connectionStringBuilder.ConnectionString);
        }

        /// <summary>
        /// The connection is opened before it is returned, so a bad server or wrong credentials
        /// fail here with the driver's exception. The caller gets an open connection it must
        /// dispose.
        /// </summary>
        private static IDbConnection CreateConnection(string connectionString)
        {
            // The password is masked only in a copy used for logging; the real connection string
            // is opened unchanged.
            var logConnectionStringBuilder = new OracleConnectionStringBuilder(connectionString);
            if (!string.IsNullOrEmpty(logConnectionStringBuilder.Password))
            {
                logConnectionStringBuilder.Password = "*****";
            }
            log.DebugFormat("Соединение с БД Oracle! Connection string = [{0}]", logConnectionStringBuilder.ConnectionString);
            IDbConnection connection = new OracleConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Создание команды
        /// </summary>
        public IDbCommand CreateCommand(IDbConnection connection)
        {
            // Without a connection, an unattached OracleCommand is returned, and its Connection
            // must be set before it is executed.
            if (connection != null)
            {
                return connection.CreateCommand();
            }

            return new OracleCommand();
        }

        /// <summary>
        /// Создание параметра
        /// </summary>
        public IDbDataParameter CreateParameter(IDbCommand command)
        {
            IDbDataParameter parameter;
            try
            {
                // Если command создавался не через vendor-specific библиотеку, например при парсинге формул, то при вызове
                // создания параметра возникает исключение.
                parameter = command.CreateParameter();
                parameter.Direction = ParameterDirection.Input;
            }
            catch (Exception e)
            {
                throw new Common.Interfaces.Exceptions.LoggedException("Не удалось создать параметр!", e, log);
            }
            // The parameter is added only after creation and setup succeed, so a failing command
            // never gets a half-made parameter.
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Создание параметра
        /// </summary>
        public IDbDataParameter CreateParameter(IDbCommand command, string name, DataTypes type, int size, object value)
        {
            if (command == null || name == null)
            {
                log.Error("Метод, CreateParameter, выход, недостаточно входных данных для создания параметра");
                throw new DataProviderException("Недостаточно входных данных для создания параметра", log);
            }

            // The lookup uses the name without the ":" prefix, so ":id" and "id" count as the same
            // parameter.
            string parameterName = OraHelper.StripPrefix(name);
            if (command.Parameters.Contains(parameterName))
            {
                // An existing parameter is returned as is; the type and value passed in this call
                // are not applied to it.
                return (OracleParameter)command.Parameters[parameterName];
            }

            var vendorType = ConvertType(type);

            var parameter = new OracleParameter(name, vendorType)
            {
                Direction = ParameterDirection.Input
            };

            // Null becomes DBNull so the parameter binds as SQL NULL.
            if (value == null)
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                object parameterValue = ConvertValue(type, value);
                if (type == DataTypes.BLOB)
                {
                    // Blob values must be byte[]. The bytes are copied into a temporary LOB on the
                    // command's connection, so the command must already hold an Oracle connection.
                    byte[] bytes = (byte[])value;
                    var oracleLob = new OracleLob((OracleConnection)command.Connection, OracleDbType.Blob);
                    oracleLob.Write(bytes, 0, bytes.Length);
                    parameter.Value = oracleLob;
                }
                else
                {
                    parameter.Value = parameterValue;
                }
            }
            command.Parameters.Add(parameter);

            return parameter;
        }

        /// <summary>
        /// Создание параметра
        /// </summary>
        public IDbDataParameter CreateParameter(IDbCommand command, string name, IExtendedDataType type, int size = 0, object value = null)
        {
            if (!type.IsList)
            {
                return CreateParameter(command, name, type.DataType, size, value);
            }
            else
            {
                // List types are read back as a REF CURSOR, so this parameter is an output and any
                // value or size passed in is ignored.
                var parameter = new OracleParameter(name, OracleDbType.Cursor, ParameterDirection.Output);
                command.Parameters.Add(parameter);
                parameter.Value = DBNull.Value;

                return parameter;
            }
        }
        /// <summary>
        /// Создание выходного параметра для возврата данных из Функции или процедуры (result)
        /// </summary>
        public IDbDataParameter CreateResultParameter(IDbCommand command)
        {
            // создаем один выходной параметр для возврата результата
            IDbDataParameter resultParam = this.CreateParameter(command, "result", DataTypes.Int);
            // CreateParameter always makes Input parameters, so the direction is switched
            // afterwards. If "result" already exists, that existing parameter is the one switched.
            resultParam.Direction = ParameterDirection.ReturnValue;
            return resultParam;
        }

        /// <summary>
        /// Создание выходного параметра для возврата данных из Функции или процедуры (result)
        /// </summary>
        public IDbDataParameter CreateResultParameter(IDbCommand command, DataTypes type, int size = 0)
        {
            // создаем один выходной параметр для возврата результата
            IDbDataParameter resultParam = CreateParameter(command, "result", type, size, 0);
            resultParam.Direction = ParameterDirection.ReturnValue;
            return resultParam;
        }

        /// <summary>
        /// Возвращает выходной параметр из Функции или процедуры (result) 
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public IDbDataParameter GetResultParameter(IDbCommand command)
        {
            //Ищем result параметр
            if (command.Parameters.Contains("result"))
            {
                return command.Parameters["result"] as IDbDataParameter;
            }

            //Но его может не быть (например нельзя же получить результат UPDATE/INSERT), ищем цикловой
            foreach (IDbDataParameter parameter in command.Parameters)
            {
                if (parameter.Direction == ParameterDirection.InputOutput )
                {
                    return parameter;
                }
            }
            // Null means the command has neither a "result" parameter nor any InputOutput one.
            return null;
        }

        public void DeriveParameters(IDbCommand command)
        {
            OracleCommandBuilder.DeriveParameters((OracleCommand)command);
        }

        #region Helper-методы

        public ISqlBuilder CreateSqlBuilder(DataRequest request, IDbCommand command, IMacroResolver resolver, IFilterManager filterManager, IFullTextSearchProvider fullTextSearchProvider, IOperationRightProvider operationRightProvider)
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

            // Old and v2 repositories get different builders, and each builder receives its own
            // fresh OraHelper and UnicodeHelper.
            switch (request.Query.Entity.Repository.GenerationRepository)
            {
                case GenerationRepositoryEnum.oldgeneration:
                    return new SqlBuilderOld(request, command, resolver, this, new OraHelper(), new UnicodeHelper(), filterManager, fullTextSearchProvider, operationRightProvider, _tracedUsers);
                case GenerationRepositoryEnum.newgeneration:
                    return new SqlBuilderNew(request, command, resolver, this, new OraHelper(), new UnicodeHelper(), filterManager, fullTextSearchProvider, operationRightProvider, _tracedUsers);
                default:
                    throw new DataProviderException("Не удалось определить свойство репозитория, которое определяет алгортим генерации репозитория. См. XML-атрибут GenerationRepository.", log);
            }
        }

        public DatabaseException TranslateException(Exception executionError)
        {
            // Non-Oracle exceptions and unlisted codes give null, so the caller keeps the original
            // exception.
            var vendorException = executionError as OracleException;

            if (vendorException == null)
            {
                return null;
            }

            switch (vendorException.Code)
            {
                // ORA-00001 : unique constraint (string.string) violated
                case OraErrorCodes.INSERT_DUPLICATE_KEY_ROW_IN_OBJECT:
                // ORA-02437: нарушение первичного ключа (имя_таблицы.имя_ключа)
                case OraErrorCodes.VIOLATION_OF_UNIQUE_KEY_CONSTRAINT:
                    return new UniqueConstraintViolationException(vendorException.Message, executionError, log);

                // ORA-02291: integrity constraint (name.string) violated - parent key not found
                case OraErrorCodes.PARENT_KEY_NOT_FOUND:
                // ORA-02292: integrity constraint (name.string) violated - child record found
                case OraErrorCodes.REFERENTIAL_INTEGRITY_ON_DELETE:
                    return new ReferentialIntegrityViolationException(vendorException.Message, executionError, log);

                // ORA-20001: {Message} 
                case OraErrorCodes.RAISE_ERROR_DEFAULT:
                    // 20001 lies in the range used by RAISE_APPLICATION_ERROR, so the message is
                    // text raised by database code and is passed on together with its code.
                    return new RaiseErrorException(vendorException.Code, vendorException.Message, executionError, log);

                default:
                    return null;
            }
        }

        // Здесь с логином "тёмный лес". Приходится бороться по порядку:
        // a. Логин, с которым происходит конект к БД (как заведение нового пользователя в Pro*C, так и конект к БД)
        // б. Логин, с которым создаётся пользователь системы
        // в. Логин, который передаётся именем основного пользователя при логине (трансформируется хранимкой LD_OraExtensions.AdjustLogin, только таким способом
        //    лоя Опер - пользователей даже в запросе с большими буквами не прокатывает
        // Вот ведём себя так:
        // 1. Логин Опер - пользователей принудительно приводим к верхнему регистру - вне зависимости от варианта:
        //      - хардкод из Pro*C программ, когда данные шьются в исходники
        //      - из конфигурационных файлов Pro*C
        //      - с сервера BO через LD_OraExtensions.AdjustLogin
        // 2. Вся деятельность с Oracle сводится к созданию ProC - пользователя, который всегда заводится в конфиге Oracle сервера с логином administrator.
        //      Тут всегда надо приводить к верхнему регистру, только так прокатывало и через ProC и через запросы из картриджа
        // 3. При вводе в БД логина Опер - пользователя он приводится к верхнему регистру, иначе трюки с ChangePassword и подобными не проходят,
        // поскольку mediator по-прежнему ищет этого пользователя в верхнем регистре
        public string AdjustLogin(string login)
        {
            // 3. т.е. во всех случаях просто делаем все символы верхним регистром
            return (login?.ToUpper());
        }

        /// <summary>
        /// Смена пароля пользователя
        /// </summary>
        /// <param name="database">Строка соединения с БД</param>
        /// <param name="login">логин</param>
        /// <param name="password">Текущий пароль</param>
        /// <param name="newPassword">Новый пароль</param>
        /// <returns>Был ли изменен пароль</returns>
        public bool ChangeUserPassword(string database, string login, string password, string newPassword)
        {
            // The connection is made as the user with the current password, so a wrong current
            // password fails at Open. Pooling is off, so no session with the old credentials stays
            // in the pool.
            var connectionStringBuilder = new OracleConnectionStringBuilder {Unicode = true, Pooling = false, UserId = login, Password = password};
            if (!string.IsNullOrEmpty(database))
            {
                var parts = database.Split(':');
                if (parts.Length == 1)
                {
                    connectionStringBuilder.Server = parts[0];
                }
                else
                {
                    connectionStringBuilder.Direct = true;
                    connectionStringBuilder.ServiceName = parts[0];
                    connectionStringBuilder.Server = parts[1];
                    if (parts.Length > 2)
                    {
                        connectionStringBuilder.Port = int.Parse(parts[2]);
                    }
                    else
                    {
                        connectionStringBuilder.Port = 1521;
                    }
                }
            }
            using (IDbConnection connection = CreateConnection(connectionStringBuilder.ConnectionString))
            {
                using (IDbCommand command = CreateCommand(connection))
                {
                    // A null new password becomes an empty string. Embedded double quotes are
                    // doubled so the value stays inside the quoted literal.
                    string quotedPassword = (newPassword ?? string.Empty).Replace("\"", "\"\"");
                    command.CommandText = string.Format("ALTER USER {0} IDENTIFIED BY \"{1}\"", QuoteUserName(login), quotedPassword);
                    command.CommandType = CommandType.Text;
                    command.ExecuteNonQuery();
                }
            }
            // Any failure above propagates as an exception, so true is the only value this method
            // returns.
            return true;
        }

        /// <summary>
        /// Имя пользователя в виде идентификатора в кавычках (в верхнем регистре, как Oracle трактует имя без кавычек)
        /// </summary>
        private static string QuoteUserName(string login)
        {
            // Empty names, and names containing a double quote or NUL, are rejected because the
            // name is placed inside a quoted identifier in ALTER USER.
            if (string.IsNullOrEmpty(login) || login.IndexOf('"') >= 0 || login.IndexOf('\0') >= 0)
            {
                throw new ArgumentException("Недопустимое имя пользователя", "login");
            }
            // Quoted identifiers are case-sensitive and Oracle stores unquoted user names in upper
            // case, so "scott" becomes "SCOTT" in quotes.
            return "\"" + login.ToUpperInvariant() + "\"";
        }

        /// <summary>
        /// Получить проверку на Не пустое значение атрибута для текстовых атрибутов (в Oracle пустая строка и NULL - одно и то же)
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public IConstraint GetNotBlankConstraint(IAttribute attribute)
        {
            return new AttributeConstraint(ConstraintOperations.IsNotNull, attribute, null, true, false); 
        }

        #endregion Helper-методы

        internal static OracleDbType ConvertType(DataTypes type)
        {
            switch (type)
            {
                // Oracle DATE holds both date and time down to whole seconds, so all three kinds
                // map to it.
                case DataTypes.Date:
                case DataTypes.DateTime:
                case DataTypes.Time:
                    return OracleDbType.Date;
                case DataTypes.Float:
                case DataTypes.Double:
                    return OracleDbType.Double;
                case DataTypes.Int:
                case DataTypes.Long:
                case DataTypes.Integer:
                case DataTypes.Numeric:
                case DataTypes.ENUM:
                    return OracleDbType.Number;
                // IDs and GUIDs bind as text, as ConvertValue makes them 32-character hex strings.
                case DataTypes.ID:
                case DataTypes.GUID:
                    return OracleDbType.VarChar;
                case DataTypes.String:
                case DataTypes.LocalizedString:
                    return OracleDbType.VarChar;
                case DataTypes.BLOB:
                    return OracleDbType.Blob;
                case DataTypes.Object:
                    return OracleDbType.Ref;
                case DataTypes.BINARY:
                    return OracleDbType.LongRaw;
                case DataTypes.Text:
                case DataTypes.LONGTEXT:
                    return OracleDbType.Clob;
                case DataTypes.Cursor:
                    return OracleDbType.Cursor;
                default:
                    // Unmapped types fail here rather than binding with a guessed type.
                    throw new DataProviderException(log, "Неизвестный тип данных: {0}", type);
            }
        }

        private static object ConvertValue(DataTypes type, object value)
        {
            if (type == DataTypes.ID || type == DataTypes.GUID)
            {
                // Guid.ToByteArray reverses the byte order of the first three groups, so
                // "00112233-4455-6677-8899-aabbccddeeff" gives "33221100554477668899AABBCCDDEEFF".
                // A value that does not parse as a Guid throws FormatException.
                byte[] bytes = new Guid(value.ToString()).ToByteArray();
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
            object converted = CommonUtils.ConvertTo(value, DataTypesConverter.ToType(type));
            // A value that ConvertTo turns into null binds as DBNull.
            return converted ?? DBNull.Value;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
