// Stand-in for Devart.Data.Oracle: command, parameters, LOB and command builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// The provider's own types of parameters.
	/// </summary>
	public enum OracleDbType
	{
		Array,
		Blob,
		Boolean,
		Char,
		Clob,
		Cursor,
		Date,
		Double,
		Float,
		Int64,
		Integer,
		LongRaw,
		NChar,
		NClob,
		Number,
		NVarChar,
		Raw,
		Ref,
		TimeStamp,
		VarChar
	}

	/// <summary>
	/// A command on an Oracle connection; it runs only on an open connection.
	/// </summary>
	public class OracleCommand : DbCommand
	{
		private readonly OracleParameterCollection _parameters = new OracleParameterCollection();

		public OracleCommand()
		{
			CommandType = CommandType.Text;
			CommandTimeout = 0;
			UpdatedRowSource = UpdateRowSource.Both;
		}

		public override string CommandText { get; set; }

		public override int CommandTimeout { get; set; }

		public override CommandType CommandType { get; set; }

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new OracleConnection Connection { get; set; }

		public new OracleParameterCollection Parameters
		{
			get { return _parameters; }
		}

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (OracleConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return _parameters; }
		}

		protected override DbTransaction DbTransaction { get; set; }

		public new OracleParameter CreateParameter()
		{
			return new OracleParameter();
		}

		protected override DbParameter CreateDbParameter()
		{
			return CreateParameter();
		}

		/// <summary>
		/// Does nothing in this stub, unlike Devart's provider, which tries to stop the running
		/// command.
		/// </summary>
		public override void Cancel()
		{
		}

		public override void Prepare()
		{
			EnsureOpen();
		}

		/// <summary>
		/// After the open check this stub runs nothing and returns 0, where the provider runs the
		/// command and returns the number of rows it changed.
		/// </summary>
		public override int ExecuteNonQuery()
		{
			EnsureOpen();
			return 0;
		}

		/// <summary>
		/// Returns null after the open check, where the provider runs the command and returns the
		/// first column of the first row.
		/// </summary>
		public override object ExecuteScalar()
		{
			EnsureOpen();
			return null;
		}

		/// <summary>
		/// Returns null after the open check, where the provider runs the command and returns a
		/// reader over its results.
		/// </summary>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			EnsureOpen();
			return null;
		}

		internal void EnsureOpen()
		{
			if (Connection == null || Connection.State != ConnectionState.Open)
				throw new InvalidOperationException("Connection must be open.");
		}
	}

	/// <summary>
	/// A parameter; setting DbType sets the matching OracleDbType and back.
	/// </summary>
	public class OracleParameter : DbParameter
	{
		private static readonly Dictionary<DbType, OracleDbType> FromDbType = new Dictionary<DbType, OracleDbType>
		{
			{ DbType.AnsiString, OracleDbType.VarChar },
			{ DbType.AnsiStringFixedLength, OracleDbType.Char },
			{ DbType.String, OracleDbType.NVarChar },
			{ DbType.StringFixedLength, OracleDbType.NChar },
			{ DbType.Binary, OracleDbType.Raw },
			{ DbType.Boolean, OracleDbType.Boolean },
			{ DbType.Byte, OracleDbType.Number },
			{ DbType.SByte, OracleDbType.Number },
			{ DbType.Int16, OracleDbType.Integer },
			{ DbType.UInt16, OracleDbType.Integer },
			{ DbType.Int32, OracleDbType.Integer },
			{ DbType.UInt32, OracleDbType.Int64 },
			{ DbType.Int64, OracleDbType.Int64 },
			{ DbType.UInt64, OracleDbType.Number },
			{ DbType.Decimal, OracleDbType.Number },
			{ DbType.VarNumeric, OracleDbType.Number },
			{ DbType.Currency, OracleDbType.Number },
			{ DbType.Single, OracleDbType.Float },
			{ DbType.Double, OracleDbType.Double },
			{ DbType.Date, OracleDbType.Date },
			{ DbType.DateTime, OracleDbType.Date },
			{ DbType.DateTime2, OracleDbType.TimeStamp },
			{ DbType.DateTimeOffset, OracleDbType.TimeStamp },
			{ DbType.Time, OracleDbType.TimeStamp },
			{ DbType.Guid, OracleDbType.Raw },
			{ DbType.Xml, OracleDbType.Clob },
			{ DbType.Object, OracleDbType.Blob }
		};

		private OracleDbType _oracleDbType = OracleDbType.VarChar;
		private DbType _dbType = DbType.AnsiString;

		public OracleParameter()
		{
			Direction = ParameterDirection.Input;
			SourceColumn = string.Empty;
		}

		public OracleParameter(string parameterName, OracleDbType type) : this()
		{
			ParameterName = parameterName;
			OracleDbType = type;
		}

		public OracleParameter(string parameterName, OracleDbType type, ParameterDirection direction) : this(parameterName, type)
		{
			Direction = direction;
		}

		public OracleDbType OracleDbType
		{
			get { return _oracleDbType; }
			set
			{
				_oracleDbType = value;
				_dbType = FromDbType.Where(p => p.Value == value).Select(p => p.Key).DefaultIfEmpty(DbType.Object).First();
			}
		}

		public override DbType DbType
		{
			get { return _dbType; }
			set
			{
				OracleDbType type;
				if (!FromDbType.TryGetValue(value, out type))
					throw new ArgumentException(string.Format("DbType {0} is not supported.", value));
				_dbType = value;
				_oracleDbType = type;
			}
		}

		/// <summary>
		/// Name of the Oracle object type of an Array parameter.
		/// </summary>
		public string ObjectTypeName { get; set; }

		public override ParameterDirection Direction { get; set; }

		public override bool IsNullable { get; set; }

		public override string ParameterName { get; set; }

		public override int Size { get; set; }

		public override string SourceColumn { get; set; }

		public override bool SourceColumnNullMapping { get; set; }

		public override object Value { get; set; }

		public override void ResetDbType()
		{
			DbType = DbType.AnsiString;
		}
	}

	/// <summary>
	/// The parameters of a command, found by name with or without the ':' prefix.
	/// </summary>
	public class OracleParameterCollection : DbParameterCollection
	{
		private readonly List<OracleParameter> _items = new List<OracleParameter>();

		public override int Count
		{
			get { return _items.Count; }
		}

		public override object SyncRoot
		{
			get { return ((ICollection)_items).SyncRoot; }
		}

		public OracleParameter Add(OracleParameter parameter)
		{
			_items.Add(parameter);
			return parameter;
		}

		public override int Add(object value)
		{
			_items.Add((OracleParameter)value);
			return _items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear()
		{
			_items.Clear();
		}

		public override bool Contains(object value)
		{
			return _items.Contains(value as OracleParameter);
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)_items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return _items.IndexOf(value as OracleParameter);
		}

		public override int IndexOf(string parameterName)
		{
			string name = Strip(parameterName);
			return _items.FindIndex(p => string.Equals(Strip(p.ParameterName), name, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value)
		{
			_items.Insert(index, (OracleParameter)value);
		}

		public override void Remove(object value)
		{
			_items.Remove(value as OracleParameter);
		}

		public override void RemoveAt(int index)
		{
			_items.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			RemoveAt(CheckedIndexOf(parameterName));
		}

		protected override DbParameter GetParameter(int index)
		{
			return _items[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return _items[CheckedIndexOf(parameterName)];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			_items[index] = (OracleParameter)value;
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			_items[CheckedIndexOf(parameterName)] = (OracleParameter)value;
		}

		private int CheckedIndexOf(string parameterName)
		{
			int index = IndexOf(parameterName);
			if (index < 0)
				throw new IndexOutOfRangeException(string.Format("Parameter '{0}' not found.", parameterName));
			return index;
		}

		private static string Strip(string name)
		{
			return (name ?? string.Empty).TrimStart(':');
		}
	}

	/// <summary>
	/// A LOB value built on the client and bound as a parameter.
	/// </summary>
	public class OracleLob : MemoryStream
	{
		/// <summary>
		/// Both arguments are ignored and the LOB is just an empty in-memory stream, unlike the
		/// provider's LOB, which belongs to the given connection and has the given LOB type.
		/// </summary>
		public OracleLob(OracleConnection connection, OracleDbType lobType)
		{
		}
	}

	/// <summary>
	/// Reads a stored procedure's parameters from the server.
	/// </summary>
	public static class OracleCommandBuilder
	{
		/// <summary>
		/// Only checks that the connection is open and adds no parameters, while the provider reads
		/// the procedure's parameters from the server into command.Parameters.
		/// </summary>
		public static void DeriveParameters(OracleCommand command)
		{
			command.EnsureOpen();
		}
	}
}
