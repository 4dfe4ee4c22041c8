// Stand-in for Devart.Data.Oracle: connection, connection string, transaction and exception; no Oracle client is present, so Open fails.
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data
{
	/// <summary>
	/// Common part of the provider's connections: the connection string and the state.
	/// </summary>
	public abstract class DbConnectionBase : DbConnection
	{
		private string _connectionString = string.Empty;

		public override string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value ?? string.Empty; }
		}

		public override ConnectionState State
		{
			// Fixed at Closed in this stub, unlike the provider, where State becomes Open after a
			// successful Open; so every open check on this connection fails.
			get { return ConnectionState.Closed; }
		}

		/// <summary>
		/// Does nothing here, where the provider closes an open connection.
		/// </summary>
		public override void Close()
		{
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new InvalidOperationException("Connection must be open.");
		}
	}
}

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Connection to an Oracle server. This build has no Oracle client: Open reports the server as
	/// unreachable with an OracleException, and the connection stays closed.
	/// </summary>
	public class OracleConnection : Devart.Data.DbConnectionBase
	{
		public OracleConnection()
		{
		}

		public OracleConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string Database
		{
			get { return new OracleConnectionStringBuilder(ConnectionString).ServiceName; }
		}

		public override string DataSource
		{
			get { return new OracleConnectionStringBuilder(ConnectionString).Server; }
		}

		public override string ServerVersion
		{
			get { throw new InvalidOperationException("Connection must be open."); }
		}

		/// <summary>
		/// Always throws OracleException with code 12541 and never connects, where the provider
		/// opens a session on the server.
		/// </summary>
		public override void Open()
		{
			var builder = new OracleConnectionStringBuilder(ConnectionString);
			throw new OracleException(12541, string.Format("Cannot connect to Oracle server '{0}': no Oracle client is available.", builder.Server));
		}

		public new OracleTransaction BeginTransaction()
		{
			return (OracleTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
		}

		public new OracleCommand CreateCommand()
		{
			return new OracleCommand { Connection = this };
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			if (State != ConnectionState.Open)
				throw new InvalidOperationException("Connection must be open.");
			return new OracleTransaction(this, isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}
	}

	/// <summary>
	/// Transaction on an open connection.
	/// </summary>
	public class OracleTransaction : DbTransaction
	{
		private readonly OracleConnection _connection;
		private readonly IsolationLevel _isolationLevel;

		internal OracleTransaction(OracleConnection connection, IsolationLevel isolationLevel)
		{
			_connection = connection;
			_isolationLevel = isolationLevel;
		}

		public override IsolationLevel IsolationLevel
		{
			get { return _isolationLevel; }
		}

		protected override DbConnection DbConnection
		{
			get { return _connection; }
		}

		/// <summary>
		/// Commit and Rollback throw on every call in this stub, where the provider commits or
		/// rolls back the work done in the transaction.
		/// </summary>
		public override void Commit()
		{
			throw new InvalidOperationException("Connection must be open.");
		}

		public override void Rollback()
		{
			throw new InvalidOperationException("Connection must be open.");
		}
	}

	/// <summary>
	/// Error reported by the Oracle provider, with the ORA error code.
	/// </summary>
	[Serializable]
	public class OracleException : DbException
	{
		public OracleException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; private set; }
	}

	/// <summary>
	/// Builds the provider's connection strings.
	/// </summary>
	public class OracleConnectionStringBuilder : DbConnectionStringBuilder
	{
		public OracleConnectionStringBuilder()
		{
		}

		public OracleConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string Server
		{
			get { return GetString("Server"); }
			set { this["Server"] = value; }
		}

		public string ServiceName
		{
			get { return GetString("Service Name"); }
			set { this["Service Name"] = value; }
		}

		public int Port
		{
			get { return Convert.ToInt32(GetString("Port") ?? "1521"); }
			set { this["Port"] = value; }
		}

		public bool Direct
		{
			get { return GetBool("Direct", false); }
			set { this["Direct"] = value; }
		}

		public string UserId
		{
			get { return GetString("User Id"); }
			set { this["User Id"] = value; }
		}

		public string Password
		{
			get { return GetString("Password"); }
			set { this["Password"] = value; }
		}

		public bool Unicode
		{
			get { return GetBool("Unicode", false); }
			set { this["Unicode"] = value; }
		}

		public bool Pooling
		{
			get { return GetBool("Pooling", true); }
			set { this["Pooling"] = value; }
		}

		public int MaxPoolSize
		{
			get { return Convert.ToInt32(GetString("Max Pool Size") ?? "100"); }
			set { this["Max Pool Size"] = value; }
		}

		public int MinPoolSize
		{
			get { return Convert.ToInt32(GetString("Min Pool Size") ?? "0"); }
			set { this["Min Pool Size"] = value; }
		}

		private string GetString(string key)
		{
			object value;
			return TryGetValue(key, out value) ? Convert.ToString(value) : null;
		}

		private bool GetBool(string key, bool defaultValue)
		{
			string value = GetString(key);
			return value == null ? defaultValue : Convert.ToBoolean(value);
		}
	}
}
