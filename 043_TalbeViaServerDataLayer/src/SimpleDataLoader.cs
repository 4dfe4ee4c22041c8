/*
 * Synchronous helpers that wrap a query in a DataRequest with an action string: READ, COUNT,
 * DELETE, CREATE, UPDATE, CALL or CALLLIST. Each helper passes the request to
 * IDataManager.ProcessRequest with a new SyncDataCollector as receiver and request ID 0, then
 * reads the result from that collector. Most operations have both a transactional and a plain
 * overload. Overloads without a user argument run as UserData.ServerAccount. DeleteData, two
 * UpdateData overloads, CallMethod and CallListMethod fall back to ServerAccount when the user is
 * null; the other overloads pass the user through as given. Only the two CreateData overloads that
 * read a key wait for completion before reading the collector.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using log4net;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>
	/// Обертки над обычными запросами
	/// </summary>
    public static class SimpleDataLoader
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Выполняет синхронную загрузку данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query">Запрос данных</param>
		/// <returns></returns>
		public static SyncDataCollector GetData(this IDataManager dataManager, IReadQuery query)
		{
			log.Debug("Метод getData(IEntityQuery), вход");

			DataRequest dataRequest = new DataRequest("READ", query);
			// The user is set explicitly because a request without userData is refused by
			// SecurityRequestFilter when that filter handles it.
			dataRequest.userData = UserData.ServerAccount;

			SyncDataCollector collector = new SyncDataCollector();
			// The collector is returned right after ProcessRequest returns, with no
			// WaitForCompletion call. Its Data, DataLight and IsCompleted reflect the receiver
			// callbacks made by then.
			dataManager.ProcessRequest(dataRequest, collector, 0);

			log.Debug("Метод getData(IEntityQuery), выход");
			return collector;
		}

		/// <summary>
		/// Выполняет синхронную загрузку данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query">Запрос данных</param>
		/// <param name="transaction"></param>
		/// <returns></returns>
		public static SyncDataCollector GetData(this IDataManager dataManager, IReadQuery query, ITransactionEntry transaction)
		{
			log.Debug("Метод getData(IEntityQuery), вход");

			DataRequest dataRequest = new DataRequest("READ", query);
			dataRequest.userData = UserData.ServerAccount;

			SyncDataCollector collector = new SyncDataCollector();
			// Same as the overload above, but the request goes through the transactional
			// ProcessRequest. There SecurityRequestFilter throws on refusal instead of cancelling.
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			log.Debug("Метод getData(IEntityQuery), выход");
			return collector;
		}

		public static SyncDataCollector GetData(this IDataManager dataManager, IReadQuery query, IUserData userData)
		{
			// userData is used as given with no ServerAccount fallback, so a null user leaves the
			// request without a user context.
			var dataRequest = new DataRequest("READ", query) { userData = userData };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			return collector;
		}

		public static SyncDataCollector GetData(this IDataManager dataManager, IReadQuery query, IUserData userData, IDataWriter dataWriter)
		{
			// The (DataSet)null cast selects the DataRequest constructor taking a DataSet. The
			// collector writes through the supplied dataWriter, so its own Data is never filled.
			var dataRequest = new DataRequest("READ", query, (DataSet)null) { userData = userData };

			var collector = new SyncDataCollector(dataWriter);
			dataManager.ProcessRequest(dataRequest, collector, 0);

			return collector;
		}

		public static SyncDataCollector GetData(this IDataManager dataManager, IReadQuery query, IUserData userData, ITransactionEntry transaction)
		{
			var dataRequest = new DataRequest("READ", query) { userData = userData };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			return collector;
		}

		/// <summary>
		/// Сам себе данные приготовил, сам себе загрузил данные
		/// </summary>
		public static SyncDataCollector GetData(IServerEntity entity, string[] attributes, IDataManager dataManager)
		{
			log.Debug("Метод getData(string, string[]), вход");

			// The second ReadQuery argument is null. Each name in attributes is resolved through
			// entity.GetAttribute and added in order, and the query then runs as ServerAccount
			// through the plain GetData.
			var query = new ReadQuery(entity, null);

			for (int i = 0; i < attributes.Length; ++i)
			{
				query.AddAttribute(entity.GetAttribute(attributes[i]));
			}

			SyncDataCollector result = GetData(dataManager, query);

			log.Debug("Метод getData(string, string[]), выход");

			return result;
		}

		//-------------------------------------------------------------------

		/// <summary>
		/// Выполняет синхронную загрузку количества записей
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query">Запрос данных</param>
		/// <returns></returns>
		public static int GetCount(IDataManager dataManager, IReadQuery query)
		{
			log.Debug("Метод getData(IEntityQuery), вход");

			// Unlike GetData, the GetCount overloads are not extension methods and take the
			// manager as an ordinary argument.
			DataRequest dataRequest = new DataRequest("COUNT", query);
			dataRequest.userData = UserData.ServerAccount;

			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			log.Debug("Метод getData(IEntityQuery), выход");
			// DataCount holds the value TakeCount last stored, and it stays 0 if the receiver
			// never gets a count.
			return collector.DataCount;
		}

		/// <summary>
		/// Выполняет синхронную загрузку количества записей
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query">Запрос данных</param>
		/// <param name="transaction"></param>
		/// <returns></returns>
		public static int GetCount(IDataManager dataManager, IReadQuery query, ITransactionEntry transaction)
		{
			log.Debug("Метод getData(IEntityQuery), вход");

			DataRequest dataRequest = new DataRequest("COUNT", query);
			dataRequest.userData = UserData.ServerAccount;

			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			log.Debug("Метод getData(IEntityQuery), выход");
			return collector.DataCount;
		}

		public static int GetCount(IDataManager dataManager, IReadQuery query, IUserData userData)
		{
			var dataRequest = new DataRequest("COUNT", query) { userData = userData };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			return collector.DataCount;
		}

		public static int GetCount(IDataManager dataManager, IReadQuery query, IUserData userData, ITransactionEntry transaction)
		{
			var dataRequest = new DataRequest("COUNT", query) { userData = userData };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			return collector.DataCount;
		}

		/// <summary>
		/// Выполняет удаление данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		public static void DeleteData (this IDataManager dataManager, IQuery query, IUserData user)
		{
			log.Debug("Метод DeleteData(IQuery), вход");

			DataRequest dataRequest = new DataRequest("DELETE", query);
			// A null user falls back to ServerAccount. For DELETE, SecurityRequestFilter only
			// checks that the entity or an ancestor has a constraint and adds nothing to the
			// query.
			dataRequest.userData = user ?? UserData.ServerAccount;

			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			log.Debug("Метод DeleteData(IQuery), выход");
		}

		/// <summary>
		/// Удаление в рамках транзакции
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <param name="transaction"></param>
		/// <param name="user"></param>
		public static void DeleteData(this IDataManager dataManager, IQuery query, ITransactionEntry transaction, IUserData user)
		{
			log.Debug("Метод DeleteData(IQuery, ITransactionEntry), вход");

			// As in the plain overload, a null user means ServerAccount.
			DataRequest dataRequest = new DataRequest("DELETE", query) { userData = user ?? UserData.ServerAccount };

			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			log.Debug("Метод DeleteData(IQuery, ITransactionEntry), выход");
		}

		/// <summary>
		/// Выполняет вставку данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <returns></returns>
		public static bool CreateData(this IDataManager dataManager, IWriteQuery query)
		{
			log.Debug("Метод setData(IEntityQuery), вход");

			DataRequest dataRequest = new DataRequest("CREATE", query);
			dataRequest.userData = UserData.ServerAccount;
			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			log.Debug("Метод setData(IEntityQuery), выход");
			// Returns true unconditionally; the result does not depend on what the collector
			// received.
			return true;
		}

		/// <summary>
		/// Выполняет вставку данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <param name="transaction"></param>
		/// <returns></returns>
		public static bool CreateData(this IDataManager dataManager, IWriteQuery query, ITransactionEntry transaction)
		{
			log.Debug("Метод setData(IEntityQuery), вход");

			var dataRequest = new DataRequest("CREATE", query) { userData = UserData.ServerAccount };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			log.Debug("Метод setData(IEntityQuery), выход");
			return true;
		}

		/// <summary>
		/// Выполняет вставку данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <param name="transaction"></param>
		/// <param name="name"></param>
		/// <param name="user"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool CreateData(this IDataManager dataManager, IWriteQuery query, ITransactionEntry transaction, 
										string name, IUserData user, out string value)
		{
			log.Debug("Метод createData, вход");

			// user is passed as given; this overload has no ServerAccount fallback.
			var dataRequest = new DataRequest("CREATE", query) { userData = user };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			// Blocks until Completed or Canceled arrives, because the new key is read from
			// DataLight afterwards.
			collector.WaitForCompletion();

			CompoundKey ck = null;
			// Only the first key of DataLight is taken, and value becomes its CompoundKey.ToString
			// form. If DataLight has no entries, value is an empty string. DataLight must have
			// been set through TakeDataLight, since the loop reads it directly.
			foreach (var pair in collector.DataLight)
			{
				ck = pair.Key;
				break;
			}

			value = (ck == null) ? string.Empty : ck.ToString();
			log.Debug("Метод createData, выход");
			return true;
		}

		public static int CreateData(this IDataManager dataManager, IWriteQuery query, ITransactionEntry transaction, IUserData user)
		{
			log.Debug("Метод createData, вход");

			var dataRequest = new DataRequest("CREATE", query) { userData = user };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			collector.WaitForCompletion();

			// FirstOrDefault gives the first key, or null when DataLight is empty, and ConvertTo
			// turns that key into the returned int.
			int value = collector.DataLight.Keys.FirstOrDefault().ConvertTo<int>();

			log.Debug("Метод createData, выход");
			return value;
		}

		//-------------------------------------------------------------------

		/// <summary>
		/// Выполняет обновление данных
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <param name="transaction"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public static bool UpdateData(this IDataManager dataManager, IWriteQuery query, ITransactionEntry transaction, IUserData user)
		{
			log.Debug("UpdateData(IWriteQuery, ITransactionEntry, IUserData), вход");

			DataRequest dataRequest = new DataRequest("UPDATE", query);
			// user is used as given; unlike UpdateData(query, user), null is not replaced by
			// ServerAccount here.
			dataRequest.userData = user;
			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			log.Debug("UpdateData(IWriteQuery, ITransactionEntry, IUserData), выход");
			return true;
		}

		public static bool UpdateData(this IDataManager dataManager, IWriteQuery query, ITransactionEntry transaction)
		{
			log.Debug("UpdateData(IWriteQuery,ITransactionEntry), вход");

			DataRequest dataRequest = new DataRequest("UPDATE", query) { userData = UserData.ServerAccount };
			
			SyncDataCollector collector = new SyncDataCollector();
			dataManager.ProcessRequest(transaction, dataRequest, collector, 0);

			log.Debug("UpdateData(IWriteQuery,ITransactionEntry), выход");
			return true;
		}

		public static bool UpdateData(this IDataManager dataManager, IWriteQuery query, IUserData user)
		{
			log.Debug("UpdateData(IWriteQuery,IUserData), вход");

			// A null user falls back to ServerAccount.
			var dataRequest = new DataRequest("UPDATE", query) { userData = user ?? UserData.ServerAccount };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			log.Debug("UpdateData(IWriteQuery,IUserData), выход");
			return true;
		}


		//-------------------------------------------------------------------

		/// <summary>
		/// Выполняет вызов метода
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public static CallResult CallMethod (this IDataManager dataManager, CallQuery query, IUserData user = null)
		{
			log.Debug("CallMethod, вход");

			var dataRequest = new DataRequest("CALL", query, (DataSet)null) { userData = user ?? UserData.ServerAccount };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			log.Debug("CallMethod, выход");
			// Single requires DataLight to hold exactly one value, and the cast requires that
			// value to be a CallResult. No entries, or more than one, make Single throw
			// InvalidOperationException. DataLight is read without a WaitForCompletion call.
			return (CallResult)collector.DataLight.Values.Single();
		}



		/// <summary>
		/// Выполняет вызов метода, параметры представлены в виде списков
		/// </summary>
		/// <param name="dataManager"></param>
		/// <param name="query"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public static IList<long> CallListMethod(this IDataManager dataManager, CallQuery query, IUserData user = null)
		{
			var dataRequest = new DataRequest("CALLLIST", query, (DataSet)null) { userData = user ?? UserData.ServerAccount };

			var collector = new SyncDataCollector();
			dataManager.ProcessRequest(dataRequest, collector, 0);

			// Only the first value is used because the loop returns on its first pass. Any further
			// entries are ignored, and with no entries the method returns null.
			foreach (var data in collector.DataLight.Values)
			{
				var callListResult = (CallListResult)data;
				return callListResult.List;
			}

			return null;
		}
	}
}
