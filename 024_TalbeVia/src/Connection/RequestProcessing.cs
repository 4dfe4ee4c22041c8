using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using log4net;

using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;

using TalbeVia.CommonTypes;

namespace TalbeVia.Connection
{
	#region Класс RequestProcessing.
	/// <summary>
	/// Класс, отображающий состояние обработки конкретного требования к СЭД. Реализует интерфейс <see cref="Talbevia.Client.CommonTypes.Connection.IRequestProcessing"/>.
	/// </summary>
	public class RequestProcessing: IRequestProcessing
	{
		// ---------- Переменная. ----------
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Объект, обеспечивающий прием данных с сервера.
		/// </summary>
		private readonly DataReceiver dataReceiver;

		private readonly Guid _Guid;

		/// <summary>
		/// Получается данные, полученные с сервера для данного запроса.
		/// </summary>
		private Hashtable _RequestData;

		/// <summary>
		/// Для контроля
		/// </summary>
		private volatile bool _StoreData;

		private string requestText;

		private Exception _error;
		private IList<StreamSource> _streams;

        // --------- События.
		/// <summary>
		/// Событие, возникающее после отмены обработки данного требования на сервере.
		/// </summary>
        private event RequestEvent ShadowCanceled;

		/// <summary>
		/// Событие, возникающее после получения всех данных, для данного требования от сервера.
		/// </summary>
        private event RequestEvent ShadowCompleted;

        /// <summary>
        /// Событие, возникающее при получении очередной порции данных от сервера.
        /// </summary>
        private event DataReceived ShadowDataReceived;

        /// <summary>
        /// Событие, возникающее при получении очередной порции "легких" данных от сервера.
        /// </summary>
        private event LightDataReceived ShadowLightDataReceived;

		/// <summary>
		/// A handler added after the request is already cancelled is invoked at once, so late
		/// subscribers still learn the final state.
		/// </summary>
		public event RequestEvent Canceled 
		{
			add 
			{
			    log.Debug("Событие Canceled, добавление");
				ShadowCanceled += value;
				if (State == RequestState.Canceled) 
				    // Требование уже накрылось, вызвать делегата.
					value(this);
			}
			remove 
			{
                log.Debug("Событие Canceled, удаление");
				ShadowCanceled -= value;
			}
		}

		/// <summary>
		/// A handler added after completion is invoked at once, so late subscribers still learn the
		/// final state.
		/// </summary>
		public event RequestEvent Completed 
		{
			add 
			{
                log.Debug("Событие Completed, добавление");
				ShadowCompleted += value;
				if (State == RequestState.Completed)
					// Требование уже выполнилось, вызвать делегата.
					value(this);
			}
			remove 
			{
                log.Debug("Событие Completed, удаление");
                ShadowCompleted -= value;
			}
		}

        public event DataReceived DataReceived
        {
            add
            {
                log.Debug("Событие DataReceived, добавление, вход");
                ShadowDataReceived += value;

                // Обеспечить синхронизацию с процессом загрузки данных в "своем" потоке.
                log.Debug("Событие DataReceived, добавление, блокирование таблицы RequestData");
                // Replays every stored data set to the new handler. Replay and live delivery in
                // OnDataReceived hold the same lock, so they never run at the same time. Replayed
                // sets are the merged ones, not the original portions; null entries are skipped.
                lock (RequestData.SyncRoot)
                {
                    foreach (DictionaryEntry entry in RequestData)
                    {
                        DataSet data = (DataSet)entry.Value;
                        if (data != null)
                            value(this, data);
                    }
                }
                log.Debug("Событие DataReceived, добавление, разблокирование таблицы RequestData");
                log.Debug("Событие DataReceived, добавление, выход");
            }
            remove
            {
                log.Debug("Событие DataReceived, удаление");
                ShadowDataReceived -= value;
            }
        }

        /// <summary>
        /// Light data is not stored, so a handler added late never sees portions delivered before
        /// it subscribed.
        /// </summary>
        public event LightDataReceived LightDataReceived
        {
            add
            {
                ShadowLightDataReceived += value;
            }
            remove
            {
                ShadowLightDataReceived -= value;
            }
        }

        /// <summary>
        /// Raised only for counts from this request's own receiver; there is no replay for late
        /// subscribers.
        /// </summary>
        public event CountReceived CountReceived;

        public Guid Guid { 
            get {
                log.Debug("Свойство Guid, get");
                return _Guid; 
            } 
        }

		/// <summary>
		/// Управляет сохранением данных, полученных с сервера. По умолчанию данные сохраняются.
		/// </summary>
		public bool StoreData 
		{
			get 
			{
			    log.Debug("Свойство StoreData, get");
				bool result;
				lock (this) 
					result = _StoreData;
				return result;
			}
			set 
			{
			    log.Debug("Свойство StoreData, set");
				lock (this) 
					_StoreData = value;
			}
		}

		/// <summary>
		/// Taken from the receiver, so the immediate calls in Canceled and Completed depend on the
		/// receiver's state.
		/// </summary>
		public RequestState State 
		{ 
			get 
			{
			    log.Debug("Свойство State, get");
				return dataReceiver.State;
			} 
		}

		/// <summary>
		/// Set only in OnCancel; stays null while the request is running or after it completes.
		/// </summary>
		public Exception Error 
		{ 
			get 
			{
				return _error;
			} 
		}

		/// <summary>
		/// Данные, полученные от сервера.
		/// </summary>
		protected Hashtable RequestData 
		{
			get 
			{
				log.Debug("Свойство RequestData, get");
				return _RequestData;
			}
		}

		internal DataReceiver Receiver 
		{
			get 
			{
				log.Debug("Свойство Receiver, get");
				return dataReceiver;
			}
		}

		public bool HasStreams 
		{
			// True only when the constructor got a non-empty sequence, because an empty one leaves
			// Streams null.
			get { return Streams != null; }
		}

		internal string RequestText 
		{
			get 
			{
				log.Debug("Свойство RequestText, get");
				return requestText;
			}
		}

		/// <summary>
		/// Получить идентификатор запроса, заданный сервером СЭД
		/// </summary>
		public long ServerRequestID 
		{
			get
			{
				// Gives 0 when there is no receiver.
				if (Receiver == null)
					return 0;
				return Receiver.ID;
			}
		}

		public IList<StreamSource> Streams 
		{
			get { return _streams; }
		}


        /// <summary>
        /// Event subscription comes last, after RequestData exists, because receiver events may
        /// arrive at once and the handlers use it.
        /// </summary>
        internal RequestProcessing (DataReceiver receiver, Guid requestGuid, string reqText, IEnumerable<StreamSource> streams)
		{
            log.Debug("Конструктор, вход");
            this.dataReceiver = receiver;
			this._Guid = requestGuid;
			requestText = reqText;

			// По умолчанию данные храним.
            this._RequestData = new Hashtable();
			_StoreData = true;

			if (streams != null)
			{
				// Copying takes a snapshot of the sequence. An empty result is dropped, so Streams
				// is either null or has at least one item.
				List<StreamSource> streamsCopy = new List<StreamSource>(streams);

				if (streamsCopy.Count > 0)
					_streams = streamsCopy;
			}

			SubscribeToAllEvents();
            log.Debug("Конструктор, выход");
		}

		/// <summary>
		/// Выбрать данные из хэш-таблицы, полученной с сервера.
		/// </summary>
		/// <param name="dataName">Название таблицы данных (DataTable).</param>
		/// <returns>набор данных, ассоциированный с таблицей.</returns>
		public DataSet GetDataSet (string dataName) 
		{
            log.Debug("Метод GetDataSet, вход");
			DataSet result = null;

            log.Debug("Метод GetDataSet, блокирование таблицы RequestData");
			// Gives null for an unknown name. The returned instance is the stored one, so later
			// portions merged into it change it.
			lock (RequestData.SyncRoot) 
			{
				result = (DataSet)RequestData[dataName];
			}
            log.Debug("Метод GetDataSet, разблокирование таблицы RequestData");

            log.Debug("Метод GetDataSet, выход");
            return result;
		}

		public bool WaitForComplete() 
		{
            log.Debug("Метод WaitForComplete, ожидание");
			return dataReceiver.WaitForComplete();
		}
		/// <summary>
		/// Операция, выполняемая при получении события об отмене обработки данного требования на сервере.
		/// </summary>
		/// <param name="args">Параметры события.</param>
		private void OnCancel(RequestCanceledEventArgs args) 
		{
            log.Debug("Метод OnCancel, вход");
			// Unsubscribes before anything else, so no further receiver events reach this request.
			// The error is saved before handlers run so they can read it.
			UnsubscribeFromAllEvents();

			_error = args.Error;

			if (ShadowCanceled != null) 
				ShadowCanceled(this);
            log.Debug("Метод OnCancel, выход");
		}

        /// <summary>
        /// Операция, выполняемая при получении события об успешной обработке данного требования к серверу.
        /// </summary>
        /// <param name="requestID">Идентификатор входящего сообщения, породившего событие.</param>
        private void OnComplete (long requestID)
		{
            log.Debug("Метод OnComplete, вход");
			// Unsubscribes first, so no events from the receiver reach this request after
			// completion.
			UnsubscribeFromAllEvents();

			if (ShadowCompleted != null) 
				ShadowCompleted(this);
            log.Debug("Метод OnComplete, выход");
		}

        /// <summary>
		/// Операция, выполняемая при приеме очередной порции данных (набор данных).
		/// </summary>
		/// <param name="requestID">Идентификатор входящего сообщения, породившего событие.</param>
        /// <param name="data">Очередная порция данных (DataSet).</param>
        private void OnDataReceived(long requestID, DataSet data)
		{
            log.Debug("Метод OnDataReceived, вход");
			DataSet saveData = null;

			// Сохранить полученные данные.
            log.Debug("Метод OnDataReceived, блокирование таблицы RequestData");
			lock (RequestData.SyncRoot) 
			{
				// The first portion for a name is stored as is, and later ones with the same
				// DataSetName are merged into it. Handlers get only the incoming portion and run
				// while the lock is held.
				if (_StoreData)
				{
					saveData = (DataSet)RequestData[data.DataSetName];
					if (saveData == null)
						RequestData.Add(data.DataSetName, data);
					else 
					{					
						// Слить данные с имеющимися.
						saveData.Merge(data);
					}
				}

				// Скажем всем, что получены данные.
				if (ShadowDataReceived != null) 
                    ShadowDataReceived(this, data);
            }
            log.Debug("Метод OnDataReceived, разблокирование таблицы RequestData");
            log.Debug("Метод OnDataReceived, выход");
		}

        private void OnLightDataReceived(long requestID, IDictionary<CompoundKey, ILightData> lightDatas)
        {
            log.Debug("Метод OnLightDataReceived, вход");
            if (ShadowLightDataReceived != null)
                ShadowLightDataReceived(this, lightDatas);
            log.Debug("Метод OnLightDataReceived, выход");
        }

        private void OnCountReceived(object sender, CountReceivedEventArgs e)
        {
            log.Debug("Метод OnCountReceived, вход");
            // Ignores counts raised by any receiver other than this request's own.
            if (sender != dataReceiver)
                return;
            if (CountReceived != null)
                CountReceived(this, e);
            log.Debug("Метод OnCountReceived, выход");
        }


        /// <summary>
		/// Подписаться на все события, получаемые от объекта <see cref="Receiver">Receiver</see>.
		/// </summary>
		private void SubscribeToAllEvents () 
		{
			dataReceiver.RequestCanceled += OnCancel;
			dataReceiver.RequestCompleted += OnComplete;
            dataReceiver.DataReceived += OnDataReceived;
            dataReceiver.LightDataReceived += OnLightDataReceived;
            dataReceiver.CountReceived += OnCountReceived;
		}

		/// <summary>
		/// Отменить все подписки на события.
		/// </summary>
		private void UnsubscribeFromAllEvents () 
		{
			dataReceiver.RequestCanceled -= OnCancel;
			dataReceiver.RequestCompleted -= OnComplete;
            dataReceiver.DataReceived -= OnDataReceived;
            dataReceiver.LightDataReceived -= OnLightDataReceived;
            dataReceiver.CountReceived -= OnCountReceived;
		}
	}
	#endregion
}
