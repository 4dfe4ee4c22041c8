using System;
using System.Data;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Прототип метода, вызываемого по окончании запроса
    /// </summary>
    /// <param name="sender">Объект, для которого пришли данные</param>
    public delegate void RequestEvent(IRequestProcessing sender);
}

namespace Talbevia.Client.CommonTypes.Connection
{
    /// <summary>
    /// Интерфейс приемника данных запросов
    /// </summary>
    public interface IDataReceiver
    {
        /// <summary>
        /// Запрос отменен
        /// </summary>
        /// <param name="requestID">Идентификатор запроса</param>
        void Canceled(long requestID);

        /// <summary>
        /// Запрос завершен
        /// </summary>
        /// <param name="requestID">Идентификатор запроса</param>
        void Completed(long requestID);

        /// <summary>
        /// Запрос принят сервером
        /// </summary>
        /// <param name="requestGuid">Идентификатор запроса на клиенте</param>
        /// <param name="requestID">Идентификатор запроса</param>
        void RequestAccepted(Guid requestGuid, long requestID);

        /// <summary>
        /// Прием количества элементов данных
        /// </summary>
        /// <param name="requestID">Идентификатор запроса</param>
        /// <param name="dataSetName">Имя набора данных</param>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="count">Количество элементов</param>
        int TakeCount(long requestID, string dataSetName, string tableName, int count);

        /// <summary>
        /// Прием данных
        /// </summary>
        /// <param name="requestID">Идентификатор запроса</param>
        /// <param name="data">Полученные данные</param>
        int TakeData(long requestID, DataSet data);

        /// <summary>
        /// Прием малых данных
        /// </summary>
        /// <param name="requestID">Идентификатор запроса</param>
        /// <param name="data">Полученные данные</param>
        void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data);
    }
}
