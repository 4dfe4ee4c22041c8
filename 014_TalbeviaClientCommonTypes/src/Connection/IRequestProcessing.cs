using System;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace Talbevia.Client.CommonTypes.Connection
{
    /// <summary>
    /// Created and InProgress are non-final; a request ends in Completed or Canceled, the states
    /// matched by the Completed and Canceled events of IRequestProcessing.
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// Запрос создан
        /// </summary>
        Created,
        /// <summary>
        /// Запрос выполняется
        /// </summary>
        InProgress,
        /// <summary>
        /// Запрос завершен
        /// </summary>
        Completed,
        /// <summary>
        /// Запрос отвергнут сервером
        /// </summary>
        Canceled,
    }
    /// <summary>
    /// Интерфейс для обработки запросов
    /// </summary>
    public interface IRequestProcessing
    {
        /// <summary>
        /// Получение идентификатора запроса
        /// </summary>
        Guid Guid { get; }
        /// <summary>
        /// Сохранять ли все данные в результате завершения запроса
        /// </summary>
        bool StoreData { get; set; }
        /// <summary>
        /// Текущее состояние запроса
        /// </summary>
        RequestState State { get; }
        /// <summary>
        /// Событие, вызываемое во время приема данных
        /// </summary>
        event DataReceived DataReceived;
        /// <summary>
        /// Событие, вызываемое по завершении запроса
        /// </summary>
        event RequestEvent Completed;
        /// <summary>
        /// Событие, вызываемое сервером при отмене обработки запроса
        /// </summary>
        event RequestEvent Canceled;

        /// <summary>
        /// Ошибка в обработке запроса: null - если все успешно завершено.
        /// </summary>
        Exception Error { get; }

        /// <summary>
        /// Получить полученные данные по данным эффекта
        /// </summary>
        /// <param name="dataName">Данные эффекта</param>
        /// <returns>Полученные данные</returns>
        DataSet GetDataSet(string dataName);

        /// <summary>
        /// Обработчик малых данных
        /// </summary>
        event LightDataReceived LightDataReceived;

        /// <summary>
        /// Ожидание, пока запрос не будет завершен
        /// </summary>
        /// <returns>Успех выполнения запроса</returns>
        bool WaitForComplete();
    }
}
