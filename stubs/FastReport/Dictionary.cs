// Stand-in for FastReport.Data: the report's data dictionary (connections, tables, parameters).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using FastReport.Utils;

namespace FastReport.Data
{
	/// <summary>
	/// The data connections, their tables and the parameters of a report.
	/// </summary>
	public class Dictionary : Base
	{
		internal Dictionary(Report report)
		{
			Report = report;
			Connections = new ConnectionCollection(report);
			Parameters = new List<Parameter>();
		}

		public ConnectionCollection Connections { get; private set; }

		internal List<Parameter> Parameters { get; private set; }

		/// <summary>
		/// Every object of the dictionary: connections, their tables and table parameters, and the
		/// report parameters.
		/// </summary>
		public FRCollectionBase AllObjects
		{
			get
			{
				var all = new FRCollectionBase();
				foreach (DataConnectionBase connection in Connections)
				{
					all.Add(connection);
					foreach (Base table in connection.Tables)
					{
						all.Add(table);
						var source = table as TableDataSource;
						if (source != null)
							foreach (CommandParameter parameter in source.Parameters)
								all.Add(parameter);
					}
				}
				foreach (Parameter parameter in Parameters)
					all.Add(parameter);
				return all;
			}
		}

		internal void SetParameterValue(string name, object value)
		{
			Parameter parameter = Parameters.FirstOrDefault(p => p.Name == name);
			if (parameter == null)
			{
				parameter = new Parameter { Name = name, Report = Report };
				Parameters.Add(parameter);
			}
			parameter.Value = value;
		}

		internal static Dictionary Read(Report report, XElement element)
		{
			var dictionary = new Dictionary(report);
			if (element == null)
				return dictionary;
			foreach (XElement child in element.Elements())
			{
				if (child.Name.LocalName.EndsWith("DataConnection", StringComparison.Ordinal))
					dictionary.Connections.Add(DataConnectionBase.Read(child));
				else if (child.Name.LocalName == "Parameter")
					dictionary.Parameters.Add(new Parameter
					{
						Name = (string)child.Attribute("Name"),
						Expression = (string)child.Attribute("Expression"),
						Value = (string)child.Attribute("Value"),
						Report = report
					});
			}
			return dictionary;
		}

		internal XElement Write()
		{
			return new XElement("Dictionary",
				Connections.Cast<DataConnectionBase>().Select(c => c.Write()),
				Parameters.Select(p => new XElement("Parameter",
					new XAttribute("Name", p.Name ?? string.Empty),
					p.Expression == null ? null : new XAttribute("Expression", p.Expression),
					p.Value == null ? null : new XAttribute("Value", Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
		}
	}

	/// <summary>
	/// A report parameter.
	/// </summary>
	public class Parameter : Base
	{
		public object Value { get; set; }

		public string Expression { get; set; }
	}

	/// <summary>
	/// The data connections of a report.
	/// </summary>
	public class ConnectionCollection : FRCollectionBase
	{
		private readonly Report _report;

		internal ConnectionCollection(Report report)
		{
			_report = report;
		}

		public new DataConnectionBase this[int index]
		{
			get { return (DataConnectionBase)base[index]; }
		}

		protected override void OnInsert(int index, object value)
		{
			((Base)value).Report = _report;
		}
	}

	/// <summary>
	/// A connection to a database with its tables. The kind is kept by the template's element name.
	/// </summary>
	public class DataConnectionBase : Base
	{
		private string _kind;

		public DataConnectionBase()
		{
			Tables = new FRCollectionBase();
			CommandTimeout = 30;
		}

		public string ConnectionString { get; set; }

		public int CommandTimeout { get; set; }

		public FRCollectionBase Tables { get; private set; }

		/// <summary>
		/// The enum type of the provider's parameter types (CommandParameter.DataType holds its value).
		/// </summary>
		public virtual Type GetParameterType()
		{
			switch (_kind)
			{
				case "MsSqlDataConnection":
					return typeof(SqlDbType);
				case "OleDbDataConnection":
					return typeof(OleDbType);
				case "OdbcDataConnection":
					return typeof(OdbcType);
				default:
					return typeof(DbType);
			}
		}

		internal static DataConnectionBase Read(XElement element)
		{
			string kind = element.Name.LocalName;
			Type type = RegisteredObjects.FindConnection(kind);
			DataConnectionBase connection = type != null ? (DataConnectionBase)Activator.CreateInstance(type) : new DataConnectionBase();
			connection._kind = kind;
			connection.Name = (string)element.Attribute("Name");
			connection.ConnectionString = (string)element.Attribute("ConnectionString");
			connection.CommandTimeout = (int?)element.Attribute("CommandTimeout") ?? 30;
			foreach (XElement table in element.Elements("TableDataSource"))
				connection.Tables.Add(TableDataSource.Read(table));
			return connection;
		}

		internal XElement Write()
		{
			return new XElement(_kind ?? GetType().Name,
				new XAttribute("Name", Name ?? string.Empty),
				new XAttribute("ConnectionString", ConnectionString ?? string.Empty),
				new XAttribute("CommandTimeout", CommandTimeout),
				Tables.OfType<TableDataSource>().Select(t => t.Write()));
		}
	}

	/// <summary>
	/// A table filled by a select command with parameters.
	/// </summary>
	public class TableDataSource : Base
	{
		public TableDataSource()
		{
			Parameters = new FRCollectionBase();
		}

		public string SelectCommand { get; set; }

		public FRCollectionBase Parameters { get; private set; }

		internal static TableDataSource Read(XElement element)
		{
			var table = new TableDataSource { Name = (string)element.Attribute("Name"), SelectCommand = (string)element.Attribute("SelectCommand") };
			foreach (XElement parameter in element.Elements("CommandParameter"))
				table.Parameters.Add(new CommandParameter { Name = (string)parameter.Attribute("Name"), DataType = (int?)parameter.Attribute("DataType") ?? 0 });
			return table;
		}

		internal XElement Write()
		{
			return new XElement("TableDataSource",
				new XAttribute("Name", Name ?? string.Empty),
				SelectCommand == null ? null : new XAttribute("SelectCommand", SelectCommand),
				Parameters.Cast<CommandParameter>().Select(p => new XElement("CommandParameter",
					new XAttribute("Name", p.Name ?? string.Empty), new XAttribute("DataType", p.DataType))));
		}
	}

	/// <summary>
	/// A parameter of a table's select command; DataType is a value of the connection's parameter type.
	/// </summary>
	public class CommandParameter : Base
	{
		public int DataType { get; set; }
	}

	/// <summary>
	/// Connection of the Devart Oracle plug-in.
	/// </summary>
	public class OracleDevartDataConnection : DataConnectionBase
	{
		public override Type GetParameterType()
		{
			return typeof(Devart.Data.Oracle.OracleDbType);
		}
	}
}
