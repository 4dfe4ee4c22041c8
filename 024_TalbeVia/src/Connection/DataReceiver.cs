using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Connection
{
	/// <summary>
	/// <para>
	/// Класс, который мы передаем на сервер LandDocs для подписки на события (после завершения запросов).
	/// </para>
	/// <para>
	/// После подписки класс данного типа определяет состояние запроса:
	/// <list type="number">
	/// <item>
	///		<term><see cref="RequestState.Created"/></term>
	///		<description>после создания объекта класса данного типа</description>
	/// </item>
	/// <item>
	///		<term><see cref="RequestState.Completed"/></term>
	///		<description>после получения данных по запросу</description>
	/// </item>
	/// <item>
	///		<term><see cref="RequestState.Canceled"/></term>
	///		<description>если запрос отменен</description>
	/// </item>
	/// </list>
	/// </para>
	/// </summary>
	public class DataReceiver : MarshalByRefObject, IExtendedDataReceiver, IDataReceiver
	{
		#region Поля
		private long _id;
		private volatile RequestState _state;
		private readonly ManualResetEvent _resetEvent;
		private readonly SortedList _dataPackets;
		private readonly IDorvaDor _server;
		private readonly Guid _sessionGuid;
		private bool _errRequest;
		#endregion

		#region Свойства и события

		//====================================================
		/// <summary>
		/// Событие, возникающее:
		/// <para>
		/// - после получения части реплицированных данных.
		/// </para>
		/// </summary>
		public event DataEvent DataReceived;

		//====================================================
		public event LightDataEvent LightDataReceived;

		//====================================================
		/// <summary>
		/// Событие, возникающее:
		/// <para>
		/// - при отмене запроса.
		/// </para>
		/// </summary>
		public event RequestCanceledEvent RequestCanceled;

		//====================================================
		/// <summary>
		/// Событие, возникающее:
		/// <para>
		/// - после выполнения запроса.
		/// </para>
		/// </summary>
		public event RequestProcessingEvent RequestCompleted;

		//====================================================
		public event CountReceived CountReceived;
		//====================================================
		/// <summary>
		/// Свойство, доступное только для чтения, возвращающее уникальный идентификатор запроса.
		/// </summary>
		public long ID
		{
			get
			{
				lock (this)
				{
					return _id;
				}
			}
		}

		//====================================================
		/// <summary>
		/// Свойство, доступное только для чтения, возвращающее текущее состояние запроса.
		/// </summary>
		public RequestState State
		{
			get
			{
				log.Debug("Свойство State, get");
				lock (this)
					return _state;
			}
		}
		#endregion

		#region Конструктор по умолчанию
		/// <summary>
		/// Конструктор по умолчанию класса <see cref="DataReceiver"></see>.
		/// Создает объект этого класса.
		/// </summary>
		public DataReceiver(IDorvaDor server, Guid sessionGuid)
		{
			log.Debug("Конструктор, вход");
			 _id = 0;
			 _state = RequestState.Created;
			 _resetEvent = new ManualResetEvent(false);
			 _dataPackets = new SortedList();
			 _server = server;
			 _sessionGuid = sessionGuid;
			 _errRequest = false;
			 log.Debug("Конструктор, выход");
		}
		#endregion
		#region Методы

		public void Canceled(long requestID)
		{
			Canceled(requestID, null);
		}
		public void Completed(long requestID)
		{
			log.Debug("Метод Completed, вход");
			log.InfoFormat("Request Completed, id={0}", requestID);
			// Callbacks for any other request are ignored. Until RequestAccepted stores the
			// server's ID, _id is 0, so only a completion for ID 0 gets past here. This return
			// comes before the try, so waiters are not released.
			if (requestID != _id)
				return;
			try
			{
				//Защита от повторного завершения
				if (State == RequestState.Completed || State == RequestState.Canceled)
					return;
				lock (this)
				{
					_state = RequestState.Completed;
				}
				if (RequestCompleted != null)
					RequestCompleted(requestID);
			}
			finally
			{
				// Runs even when a subscriber throws or the duplicate guard returns, so
				// WaitForComplete callers are always released once a matching ID reaches the try.
				_resetEvent.SafeSet();
			}
			log.Debug("Метод Completed, выход");
		}

		//====================================================
		/// <summary>
		/// Метод, вызывающийся сервером LandDocs после приема запроса на сервере.
		/// </summary>
		/// <param name="requestGuid">
		/// Уникальный идентификатор запроса.
		/// </param>
		/// <param name="requestID">
		/// Уникальное имя запроса на сервере.
		/// </param>
		public void RequestAccepted(Guid requestGuid, long requestID)
		{
			log.Debug("Метод RequestAccepted, вход");
			lock (this)
			{
				// The state is set before the ID. TakeData and TakeDataLight pass data on only in
				// Accepted, and only after this call can Completed and Canceled match _id.
				_state = RequestState.InProgress;
			}
			log.Debug("Метод RequestAccepted, блокировка класса");
			log.InfoFormat("Request Accepted, id={0}", requestID);
			lock (this)
			{
				_id = requestID;
			}
			log.Debug("Метод RequestAccepted, разблокировка класса");
		    log.Debug("Метод RequestAccepted, выход");
		}
		public int TakeCount(long requestID, string dataSetName, string tableName, int count)
		{
			if (CountReceived != null)
			{
				var e = new CountReceivedEventArgs(tableName, count);
				CountReceived(this, e);
				// The subscriber decides the result through the event args. With no subscriber the
				// server gets -1. Unlike data, counts are passed on in any state.
				return e.Result;
			}
			return -1;

		}

		//====================================================
		/// <summary>
		/// Метод, вызывающийся сервером LandDocs для передачи очередной порции данных.
		/// <seealso cref="DataEvent"/>
		/// </summary>
		/// <param name="requestID">
		/// Уникальное имя запроса на сервере.
		/// </param>
		/// <param name="data">
		/// Данные типа DataSet, которые переданы в качестве аргумента события <see cref="DataReceived"/>.
		/// </param>
		/// <returns></returns>
		public int TakeData(long requestID, DataSet data)
		{
			log.Debug("Метод TakeData, вход");
			// Portions that arrive before acceptance or after completion or cancellation are
			// dropped. The server always gets 0 back.
			if (State != RequestState.InProgress)
				return 0;
			if (DataReceived != null)
			{
				DataReceived(requestID, data);
			}
			log.Debug("Метод TakeData, выход");
			return 0;
		}
		public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
		{
			log.Debug("Метод TakeDataLight, вход");
			if (State != RequestState.InProgress)
				return;
			if (LightDataReceived != null)
			{
				LightDataReceived(requestID, data);
			}
			log.Debug("Метод TakeDataLight, выход");
		}
		#endregion
		#region для серверной синхронизации

		public bool WaitForComplete()
		{
			log.Debug("Метод WaitForComplete");
			// No timeout. This blocks until Completed or Canceled with a matching ID. The event is
			// manual-reset, so once set, later calls return at once.
			return _resetEvent.WaitOne();
		}

		public void ProcessRequestResponse(ProcessRequestResult response)
		{
			if (response.State == RequestStates.CompletedWithErrors)
				_errRequest = true;
			// Responses are replayed through the same callbacks with the current ID, so the same
			// state gating applies. Data goes first, then light data, then counts.
			ProcessAllData(response.AllData);
			ProcessLightData(response.LightData);
			ProcessAllCounts(response.Counts);
		}

		private void ProcessAllCounts(IDictionary<TableID, int> counts)
		{
			if (counts != null)
			{
				foreach (var item in counts)
				{
					var key = item.Key;
					TakeCount(ID, key.DataSetName, key.TableName, item.Value);
				}
			}
		}

		private void ProcessLightData(IEnumerable<IDictionary<CompoundKey, ILightData>> lightDatas)
		{
			if (lightDatas != null)
				foreach (IDictionary<CompoundKey, ILightData> lightData in lightDatas)
				{
					TakeDataLight(ID, lightData);
				}
		}

		private void ProcessAllData(IEnumerable<DataSet> data)
		{
			if (data != null)
				foreach (DataSet allData in data)
				{
					TakeData(ID, allData);
				}
		}
		#endregion
		#region Отмена запроса

		internal void Canceled(long requestID, Exception error)
		{
			log.Debug("Метод Canceled, вход");
			log.InfoFormat("Request Canceled, id={0}", requestID);
			// Same ID rule as Completed: a mismatch returns before the try and leaves waiters
			// blocked.
			if (requestID != _id)
				return;
			try
			{
				//Защита от повторных ответов
				if (State == RequestState.Completed || State == RequestState.Canceled)
					return;
				lock (this)
				{
					_state = RequestState.Canceled;
				}

				// Subscribers get event args only when there is an error. Without one the plain ID
				// overload is raised, as in the public Canceled(long).
				if (RequestCanceled != null)
					if (error != null)
					{
						var e = new RequestCanceledEventArgs { RequestID = requestID, Error = error };
						RequestCanceled(e);
					}
					else 	RequestCanceled(requestID);

			}
			finally
			{
				_resetEvent.SafeSet();
			}
			log.Debug("Метод Canceled, выход");
		}
		#endregion

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
