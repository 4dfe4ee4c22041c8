/*
 * Tracks one server-side request: it holds the request id, its XML and its session, and owns a
 * DataAccumulator that takes counts, light data and data writers from the data layer. Every time
 * the accumulator raises DataExtracted, the request refreshes its last-activity time. Valid turns
 * false once the time since that activity exceeds a configured lifetime. Completed records the
 * state and raises RequestCompleted, while Cancel asks the session to cancel and then frees the
 * accumulator's data. Incoming data is also written to a general logger and to two named loggers
 * when their debug level is on.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.DataLayer.Data;

namespace TalbeVia.Server
{
    using log4net;

    internal class Request : IServerRequest, IServerDataReceiver, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Named logger for the data that is received; TakeDataLight dumps result trees here only
        /// when its debug level is enabled.
        /// </summary>
        private static readonly ILog dataLog = LogManager.GetLogger("TalbeVia.SentData");
        /// <summary>
        /// Named logger for each request's progress; its messages carry the request number so
        /// entries from different requests can be told apart.
        /// </summary>
        private static readonly ILog srLog = LogManager.GetLogger("TalbeVia.ServerRequests");

        /// <summary>
        /// Read once for the type from the RequestLifeTime app setting, falling back to one hour;
        /// every instance shares this limit.
        /// </summary>
        static readonly TimeSpan _maxRequestLifeTime = AppSettingsHelper.GetAppSettingsTimeSpan("RequestLifeTime",
            TimeSpan.FromHours(1));

        readonly long _id;
        readonly ISession _session;
        private RequestStates _state;

        readonly XmlReader _requestXml;
        /// <summary>
        /// Created in the constructor and shared with the data layer through
        /// IServerRequest.Accumulator; it stays null if creating it threw.
        /// </summary>
        DataAccumulator _dataAccumulator;

        /// <summary>
        /// Starts at construction, so a request that never gets any extraction expires one lifetime
        /// after it was created.
        /// </summary>
        private DateTime _lastAct = DateTime.Now;


        #region Events

        public event LightDataEvent LightDataReceived;

        public event RequestCanceledEvent RequestCanceled;

        public event RequestProcessingEvent RequestCompleted;

        #endregion

        #region Properties

        public long ID
        {
            get
            {
                log.Debug("Свойство ID, get");
                return _id;
            }
        }

        public RequestStates State
        {
            get
            {
                log.Debug("Свойство state, get");
                return _state;
            }
        }

        /// <summary>
        /// Exposes the same accumulator instance to callers as a plain IDataExtractor, so consumers
        /// can pull data without reaching the accumulator's write-side methods.
        /// </summary>
        IDataExtractor IServerRequest.Accumulator
        {
            get { return _dataAccumulator; }
        }

        /// <summary>
        /// Reads and writes take the lock on this instance, so the timestamp Valid reads is never
        /// torn by a concurrent update from OnDataExtracted.
        /// </summary>
        protected DateTime LastActTime
        {
            get
            {
                log.Debug("Свойство LastActTime, get, вход");
                log.Debug("Свойство LastActTime, get, блокирование ");
                lock (this)
                {
                    log.Debug("Свойство LastActTime, get, выход и разблокирование ");
                    return _lastAct;
                }
            }
            set
            {
                log.Debug("Свойство LastActTime, set, вход");
                // An expired request keeps its old timestamp, and since the clock only moves
                // forward, a request that has once turned invalid stays invalid.
                if (Valid == false)
                {
                    return;
                }
                log.Debug("Свойство LastActTime, set, блокирование ");
                lock (this)
                {
                    _lastAct = value;
                }
                log.Debug("Свойство LastActTime, set, разблокирование ");
                log.Debug("Свойство LastActTime, set, выход");
            }
        }

        /// <summary>
        /// Example with the default one-hour limit: last activity at T and a check at T+59min gives
        /// true, while a check at T+61min gives false because the age exceeds the limit.
        /// </summary>
        public bool Valid
        {
            get
            {
                log.Debug("Свойство Valid, get");
                TimeSpan res = DateTime.Now.Subtract(LastActTime);
                log.DebugFormat("Свойство Valid, Время жизни запроса c номером {0} = {1}", ID, res);
                if (res > _maxRequestLifeTime)
                {
                    return false;
                }
                return true;
            }
        }

        public XmlReader RequestXml
        {
            get
            {
                log.Debug("Свойство RequestXml, get");
                return _requestXml;
            }
        }

        protected ISession Session
        {
            get
            {
                log.Debug("Свойство Session, get");
                return _session;
            }
        }

        DataAccumulator Accumulator
        {
            get { return _dataAccumulator; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Exceptions are logged and swallowed, so construction always succeeds even when the
        /// accumulator could not be built.
        /// </summary>
        public Request(long requestID,
            XmlReader requestXml, ISession session)
        {
            log.Debug("Конструктор, вход");
            try
            {
                _id = requestID;
                _requestXml = requestXml;
                _session = session;
                CreateAccumulator();
            }
            catch (Exception ex)
            {
                log.Error("Запрос не создан.", ex);
            }
            log.Debug("Конструктор, выход");
        }
        #endregion

        #region Private methods

        private void SetState(RequestStates value)
        {
            log.Debug("Метод SetState, get");
            _state = value;
        }

        /// <summary>
        /// Handler for the accumulator's DataExtracted event; each extraction pushes the expiry
        /// forward by one full lifetime, e.g. extracting at T+30min moves the deadline from T+1h to
        /// T+1h30min.
        /// </summary>
        protected void OnDataExtracted(object sender, EventArgs e)
        {
            if (Valid == true)
            {
                LastActTime = DateTime.Now;
            }
            else
            {
                log.Error("Время жизни запроса истекло");
            }
        }

        /// <summary>
        /// Subscribing right after creation makes sure that every extraction from this accumulator
        /// counts as activity for this request.
        /// </summary>
        protected void CreateAccumulator()
        {
            _dataAccumulator = new DataAccumulator(this);
            _dataAccumulator.DataExtracted += this.OnDataExtracted;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Hands the row count for one table to the accumulator and returns 0 on success or -1 when
        /// any exception is thrown, including when the accumulator is null.
        /// </summary>
        public int TakeCount(long requestID, string dataSetName, string tableName, int count)
        {
            log.Debug("Метод TakeCount, вход");
            log.Debug("Для таблицы '" + tableName + "' кол-во элементов" + count);
            srLog.Debug("Запрос номер : " + requestID + " получены данные:"
                + "\nДля таблицы '" + tableName + "' кол-во элементов" + count);

            try
            {
                dataLog.Debug("Сохранение информации о количестве в аккумулятор");
                srLog.Debug("Сохранение информации о количестве в аккумулятор. Запрос номер : " + requestID);
                Accumulator.TakeCount(requestID, dataSetName, tableName, count);
            }
            catch (Exception exception)
            {
                dataLog.Error("Ошибка при сохранении информации о количестве в аккумулятор: ", exception);
                srLog.Error("Запрос номер : " + requestID +
                                       ". Ошибка при сохранении информации о количестве в аккумулятор: ",
                                       exception);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Callback from the processing side; it only records the state and leaves the
        /// accumulator's data alone, unlike Cancel.
        /// </summary>
        public void Canceled(long requestID)
        {
            log.Debug("Метод Canceled, вход");
            SetState(RequestStates.Canceled);
            srLog.Debug("Обработка запроса с номером : " + requestID +
                                   " отменена ");
            log.Debug("Метод Canceled, выход");
        }

        /// <summary>
        /// The state is set before subscribers are notified, so a RequestCompleted handler already
        /// sees Completed; exceptions thrown by handlers are logged and do not reach the caller.
        /// </summary>
        public void Completed(long requestID)
        {
            log.Debug("Метод Completed, вход");
            SetState(RequestStates.Completed);
            srLog.Debug("Обработка запроса номер : " + requestID +
                                   " завершена ");

            try
            {
                // The id passed in is raised, not the stored one.
                if (RequestCompleted != null) RequestCompleted(requestID);
            }
            catch (Exception exception)
            {
                dataLog.Error("Ошибка при нотификации клиента о завершении: ",exception);
                srLog.Error(
                    "Ошибка при нотификации клиента о завершении обработки запроса с номером: " + requestID + "\n",
                    exception);
            }

            log.Debug("Метод Completed, выход");
        }

        /// <summary>
        /// When debug logging of data is enabled, a DebugDataLogger tied to this request id is
        /// registered on the writer before it is returned, so written data can be logged as it
        /// arrives.
        /// </summary>
        public IDataWriter GetDataWriter(long requestID)
        {
            IDataWriter result = Accumulator.GetDataWriter(requestID);

            if (dataLog.IsDebugEnabled)
                result.RegisterCallback(null, true, new DebugDataLogger(dataLog, requestID));

            return result;
        }

        /// <summary>
        /// Logging failures are caught separately for each logger, so a failed dump never stops the
        /// data from reaching the accumulator.
        /// </summary>
        public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
        {
            log.Debug("Метод TakeDataLight, вход");
            if (dataLog.IsDebugEnabled)
            {
                try
                {
                    dataLog.Debug("<output>");
                    dataLog.Debug("Number of request :" + requestID.ToString());
                    PrintLightResult(data, dataLog);
                    dataLog.Debug("<output/>");
                }
                catch (Exception exception)
                {
                    dataLog.Error("Ошибка при записи ответа позапроса в лог: ", exception);
                }
            }

            if (srLog.IsDebugEnabled)
            {
                try
                {
                    srLog.Debug("Запрос номер : " + requestID + ". Получены данные: \n" + "<output>\n" + "Number of request :" + requestID + "");
                    PrintLightResult(data, srLog);
                    srLog.Debug("<output/>");
                }
                catch (Exception exception)
                {
                    srLog.Error("Ошибка при записи ответа по запросу номер : " + requestID + ":  в лог \n",
                                           exception);
                }
            }

            try
            {
                dataLog.Debug("Сохранение информации об облегченных данных в аккумулятор");
                srLog.Debug("Сохранение информации об облегченных данных в аккумулятор. Запрос номер : " +
                           requestID);
                // If storing fails, the method logs the error and returns early, so the exit debug
                // line is skipped.
                Accumulator.TakeDataLight(requestID, data);
            }
            catch (Exception exception)
            {
                dataLog.Error("Ошибка при сохранении информации об облегченных данных в аккумулятор: ", exception);
                srLog.Error(
                    "Запрос номер : " + requestID +
                    ". Ошибка при сохранении информации об облегченных данных в аккумулятор: ",
                    exception);
                return;
            }

            log.Debug("Метод TakeDataLight, выход");
        }

        public void RequestAccepted(Guid requestGuid, long requestID)
        {
            log.Debug("Метод RequestAccepted, вход");
            log.Debug("Метод RequestAccepted, генерация исключения");
            throw new NotImplementedException();
        }

        /// <summary>
        /// FreeAccumulator runs even if the session could not cancel, so local data is released in
        /// either case.
        /// </summary>
        public void Cancel()
        {
            log.Debug("Метод Cancel, вход");
            try
            {
                Session.CancelRequest(ID);
            }
            catch (Exception exception)
            {
                log.Error("При отмене запроса возникло исключение: ", exception);
            }
            FreeAccumulator();
            log.Debug("Метод Cancel, выход");
        }

        public void FreeAccumulator()
        {
            try
            {
                // The null check covers the case where the constructor failed to create the
                // accumulator.
                if (Accumulator != null)
                {
                    Accumulator.FreeData();
                }
            }
            catch (Exception ex)
            {
                log.Error("При очистке аккумулятора возникло исключение", ex);
            }
        }
        #endregion Public methods

        #region Private methods and functions

        /// <summary>
        /// Only values that are SaveObjectResult are expanded; any other value logs just its client
        /// key, and null data logs a single warning.
        /// </summary>
        private void PrintLightResult(IDictionary<CompoundKey, ILightData> data, ILog logInfo)
        {
            if (data == null)
            {
                logInfo.Warn("No data");
                return;
            }

            foreach (var pair in data)
            {
                logInfo.Debug("Object ID from client : " + pair.Key);
                if (pair.Value is SaveObjectResult)
                {
                    PrintSaveResult(pair.Value as SaveObjectResult, logInfo);
                }
            }
        }

        /// <summary>
        /// Recurses with PrintSaveListResult through nested lists, so the output depth follows how
        /// deeply the save results are nested.
        /// </summary>
        private void PrintSaveResult(SaveObjectResult data, ILog logInfo)
        {
            logInfo.Debug("Object ID from server : " + data.ID + "\nResult : " + data.Result);
            foreach (var pair in data.Lists)
            {
                logInfo.Debug("Name of list : " + pair.Key);
                PrintSaveListResult(pair.Value, logInfo);
            }
        }

        /// <summary>
        /// Each object inside the list is printed with its client key followed by its own server
        /// ID, result and lists.
        /// </summary>
        private void PrintSaveListResult(SaveListResult data, ILog logInfo)
        {
            foreach (var pair in data.Objects)
            {
                logInfo.Debug("Object ID from client : " + pair.Key);
                PrintSaveResult(pair.Value, logInfo);
            }
        }
        #endregion Private methods and functions


        public void Dispose()
        {
        }
    }
}
