using System.Collections.Generic;
using System.Data;

using log4net;

using TalbeVia.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;

namespace TalbeVia.DataLayer
{
    /// <summary>
    /// Класс-приемник данных от сервера TalbeViaOffline.
    /// </summary>
    public class OfflineDataReceiver
    {
        /// <summary>
        /// _id starts at 0 and is never assigned again here, so ID always returns 0; requestID
        /// passed to the methods below is forwarded as given, not checked against it.
        /// </summary>
        private long _id;    // номер принимаемого запроса
        /// <summary>
        /// Volatile so State readers see a state change made on another thread.
        /// </summary>
        private volatile RequestState _state;    // состояние запроса: в процессе выполнения, выполнен или отменен
        public event DataEvent DataReceived;    // событие, возникающее при получении очередного пакета данных
        public event LightDataEvent LightDataReceived;    // событие, возникающее при получении очередного пакета из IDictionary
        public event RequestProcessingEvent RequestCanceled;    // событие, возникающее при отмене запроса
        public event RequestProcessingEvent RequestCompleted;    // событие, возникающее при выполнении запроса

        public OfflineDataReceiver()
        {
            _id = 0;
            _state = RequestState.InProgress;
        }

        #region Свойства

        // Номер принимаемого запроса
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

        // Состояние запроса
        public RequestState State
        {
            get
            {
                lock (this)
                {
                    return _state;
                }
            }
        }

        #endregion Свойства

        #region Методы

        // Отмена запроса по номеру (события источника при отмене запроса)
        public void Canceled(long requestID)
        {
            // The lock covers only the state write; the event is raised outside it, so subscribers
            // that call back into this object cannot deadlock on it.
            lock (this)
            {
                _state = RequestState.Canceled;
            }

            // Canceled and Completed each overwrite the state, so whichever arrives last decides
            // State.
            if (RequestCanceled != null)
                RequestCanceled(requestID);
        }

        // Выполнение запроса по номеру (события источника при завершении запроса)
        public void Completed(long requestID)
        {
            lock (this)
            {
                _state = RequestState.Completed;
            }

            if (RequestCompleted != null)
                RequestCompleted(requestID);
        }

        // Передача данных с сервера
        public int TakeData(long requestID, DataSet data)
        {
            // With no subscriber the data set is dropped and nothing keeps it here; the return
            // value is 0 either way.
            if (DataReceived != null)
                DataReceived(requestID, data);

            return 0;
        }

        // Передача данных с сервера в IDictionary (вид данных ILightData)
        public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
        {
            // Same as TakeData: without a subscriber the dictionary is not kept.
            if (LightDataReceived != null)
                LightDataReceived(requestID, data);
        }

        #endregion Методы
    }
}
