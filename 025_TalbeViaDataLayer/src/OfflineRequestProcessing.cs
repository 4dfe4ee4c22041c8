using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;

using log4net;

using TalbeVia.CommonTypes;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;

namespace TalbeVia.DataLayer
{
    /// <summary>
    /// Класс, описывающий запрос к источнику данных и условия подтверждения его исполнения.
    /// Для источника работает в паре с OfflineDataReceiver.
    /// </summary>
    public class OfflineRequestProcessing: IRequestProcessing
    {
        #region Поля и свойства

        // Логгер.
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One receiver may be shared by several requests; each request subscribes its own handlers
        /// to it.
        /// </summary>
        private OfflineDataReceiver _dataReceiver;    // локальный приемник данных, который используется как приемник данных
        private Guid _requestID;
        private RequestState _state;    // состояние запроса: в процессе выполнения, выполнен или отменен

        /// <summary>
        /// Set to true in the constructor; OnDataReceived does not read it, so received data is
        /// stored whatever its value.
        /// </summary>
        private bool _storeData;    // флаг, указывающий, нужно ли сохранять данные в RequestData
        private Hashtable _requestData;    // принятые данные

        /// <summary>
        /// Вернуть полученные данные для данного запроса.
        /// NB! Загрузку нужных типов данных в это хеш-табилцу следует выполнять отдельно.
        /// </summary>
        protected Hashtable RequestData
        {
            get
            {
                _log.Debug("Свойство RequestData, get");

                return _requestData;
            }
        }

        public Guid Guid
        {
            get { return _requestID; }
        }

        public bool StoreData
        {
            get 
            {
                _log.Debug("Свойство StoreData, get");

                lock (this)
                {
                    return _storeData;
                }
            }
            set 
            {
                _log.Debug("Свойство StoreData, set");

                lock (this)
                {
                    _storeData = value;
                }
            }
        }

        public RequestState State
        {
            // State comes from the receiver, not from _state, so requests sharing a receiver share
            // its state.
            get { return _dataReceiver.State; }
        }

        // Запрашиваемый XML
        public string RequestText { get; private set; }

        public OfflineDataReceiver Receiver
        {
            get { return _dataReceiver; }
        }

        #endregion Поля и свойства

        #region Методы

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="dataReceiver">Локальный приемник данных.</param>
        /// <param name="requestID">Идентификатор запроса.</param>
        public OfflineRequestProcessing(OfflineDataReceiver dataReceiver, Guid requestID, string xml)
        {
            RequestText = xml;
            _dataReceiver = dataReceiver;
            _requestID = requestID;
            _storeData = true;
            _requestData = new Hashtable();

            // подписка на события
            SubscribeToAllEvents();
        }

        /// <summary>
        /// Вернуть дата-сет с запрашиваемым именем.
        /// </summary>
        /// <param name="dataName">Название дата-сэта.</param>
        /// <returns>Дата-сет или null, если дата-сета с таким именем нет.</returns>
        public DataSet GetDataSet(string dataName)
        {
            _log.Debug("Метод GetDataSet, вход");

            DataSet data = null;

            _log.Debug("Метод GetDataSet, блокирование таблицы RequestData");
            // Lock on the table's SyncRoot, the same lock OnDataReceived takes while it adds or
            // merges.
            lock (RequestData.SyncRoot)
            {
                // Hashtable returns null for a missing key, so an unknown name gives null and does
                // not throw.
                data = (DataSet)RequestData[dataName];
            }
            _log.Debug("Метод GetDataSet, разблокирование таблицы RequestData");
            _log.Debug("Метод GetDataSet, выход");

            return data;
        }

        /// <summary>
        /// Returns true at once without waiting; results arrive only through the events.
        /// </summary>
        public bool WaitForComplete()
        {
            return true;
        }

        // Обработчик события принициации отмены запроса: отмена виртуального запроса
        private void OnCancel(long requestID)
        {
            _log.Debug("Метод OnCancel, вход");

            // Unsubscribe before raising Canceled, so a handler never sees this request still
            // attached to the receiver.
            UnsubscribeFromAllEvents();

            if (Canceled != null)
                Canceled(this);

            _log.Debug("Метод OnCancel, выход");
        }

        // Обработчик события запершения запроса: завершение виртуального запроса
        private void OnComplete(long requestID)
        {
            _log.Debug("Метод OnComplete, вход");

            // Unsubscribe first for the same reason; after completion no further data reaches this
            // request.
            UnsubscribeFromAllEvents();

            if (Completed != null)
                Completed(this);

            _log.Debug("Метод OnComplete, выход");
        }

        // Обработчик события получения данных: заполнение таблицы запроса принимаемыми данными
        private void OnDataReceived(long requestID, DataSet data)
        {
            _log.Debug("Метод OnDataReceived, вход");

            // заполнение таблицы запроса принимаемыми данными
            lock (RequestData.SyncRoot)
            {
                // Data sets are keyed by DataSetName: the first packet with a name is stored as it
                // is, and later ones with the same name are merged into it.
                if (_storeData)
                {
                    DataSet dataSet = (DataSet)RequestData[data.DataSetName];
                    if (dataSet == null)
                        RequestData.Add(data.DataSetName, data);
                    else
                        dataSet.Merge(data);
                }

                // DataReceived is raised inside the lock, so a subscriber calling GetDataSet on
                // another thread waits until this handler returns.
                if (DataReceived != null)
                    DataReceived(this, data);
            }

            _log.Debug("Метод OnDataReceived, выход");
        }

        // Обработчик события получения данных в IDictionary: заполнение таблицы запроса принимаемыми данными
        private void OnLightDataReceived(long requestID, IDictionary<CompoundKey, ILightData> lightDatas)
        {
            _log.Debug("Метод OnLightDataReceived, вход");

            // Light data is only forwarded and never stored in RequestData.
            if (LightDataReceived != null)
                LightDataReceived(this, lightDatas);

            _log.Debug("Метод OnLightDataReceived, выход");
        }

        // Подписчка на события
        private void SubscribeToAllEvents()
        {
            _dataReceiver.RequestCanceled += new RequestProcessingEvent(OnCancel);
            _dataReceiver.RequestCompleted += new RequestProcessingEvent(OnComplete);
            _dataReceiver.DataReceived += new DataEvent(OnDataReceived);
            _dataReceiver.LightDataReceived += new LightDataEvent(OnLightDataReceived);
        }

        // Отписка от всех событий
        private void UnsubscribeFromAllEvents()
        {
            // Removing a new delegate works because delegate equality compares target and method;
            // removing one that is not subscribed does nothing.
            _dataReceiver.RequestCanceled -= new RequestProcessingEvent(OnCancel);
            _dataReceiver.RequestCompleted -= new RequestProcessingEvent(OnComplete);
            _dataReceiver.DataReceived -= new DataEvent(OnDataReceived);
            _dataReceiver.LightDataReceived -= new LightDataEvent(OnLightDataReceived);
        }

        #endregion Методы

        #region События

        public event RequestEvent Canceled;

        public event RequestEvent Completed;

        public event DataReceived DataReceived;

        public event LightDataReceived LightDataReceived;

        #endregion События

        #region Члены IRequestProcessing

        public Exception Error
        {
            // Always null; failures are not reported through this property.
            get { return null; }
        }

        #endregion
    }
}
