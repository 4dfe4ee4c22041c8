using System;
using System.Data;
using System.Text;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using System.Reflection;
using TalbeVia.Server.DataLayer.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>Класс запроса в БД</summary>
	/// <remarks>
	/// Использование этого класса в приложении НЕ желательно,
	/// Сервер должен предоставлять были то болбшую ФУНКЦИОНАЛЬНОСТЬ, а не только DAL
	///	</remarks>
	public class DataRequest
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>Значения Action: чтение, создание, изменение, удаление и вызов метода.</summary>
		public const string READ = "READ";
		public const string CREATE = "CREATE";
		public const string UPDATE = "UPDATE";
		public const string DELETE = "DELETE";
		public const string CALL = "CALL";

		public readonly string Action;
		public readonly IQuery Query;
		public readonly DataSet dataSet;
		public readonly string DataTableName;
		
		/// <summary>
		/// клиент может не знать какой пользователь выполняет запрос, тогда переприсваиваем
		/// в клиенте присвоится при презагрузке
		/// </summary>
		public IUserData userData;

		/// <summary>
		/// Settable after construction. The constructors never assign it.
		/// </summary>
		public string ResultParameterName { get; set; }

		public DataRequest(string action, IQuery query, string dataTableName, DataSet dataSet)
		{
			Action = action;
			Query = query;
			this.dataSet = dataSet;
			DataTableName = dataTableName;
			// With no table name given, a read query's entity name is used. Other query types keep
			// the null or empty name.
			if (String.IsNullOrEmpty(dataTableName) && query is IReadQuery)
				DataTableName = (query as IReadQuery).Entity.Name;
		}

		public DataRequest(string action, IQuery query, DataSet dataSet)
			: this(action, query, null, dataSet)
		{ }

		/// <summary>
		/// Creates a new DataSet named "output" for each request.
		/// </summary>
		public DataRequest(string action, IQuery query)
			: this(action, query, null, new DataSet("output"))
		{ }

		public override string ToString()
		{
			// Produces "Action [Entity]". A null query gives "Action []".
			StringBuilder result = new StringBuilder(128);
			result.Append(Action);				
			result.Append(" [");
			if (Query != null)
				result.Append(Query.Entity);
			result.Append(']');
			return result.ToString();
		}
	}
}
