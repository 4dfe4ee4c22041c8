using System.Collections.Generic;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Предоставляет доступ к результатам выполнения запроса (DataRequest) к DataManager.
   /// </summary>
   public interface IDataExtractor
   {
      /// <summary>
      /// Возвращает количество объектов, соответствующих условиям запроса, для
      /// всех таблиц, указанных в запросе (есть, если два параметра).
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Массив количеств результирующих записей для
      /// каждого из запросов-источников, включенных в общий запрос.
      /// </returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      IDictionary<TableID, int> GetAllCounts(
         System.Guid sessionGuid, long requestID, out ErrorInfo error);

      /// <summary>
      /// Возвращает массив DataSet (есть, если два параметра), сформированных по запросу.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Массив результирующих наборов данных для
      /// каждого из запросов-источников, включенных в общий запрос.
      /// </returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      DataSet[] GetAllData(System.Guid sessionGuid,
         long requestID, out ErrorInfo error);

      /// <summary>
      /// Возвращает количество записей в указанном запросе (dataSetName) для заданной таблицы.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="dataSetName">Имя DataSet-а, к которомусится обращение за информацией</param>
      /// <param name="tableName">Имя таблицы, для которой ведется выборка</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Количество результирующих записей.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      long GetCount(System.Guid sessionGuid, long requestID,
                    string dataSetName, string tableName, out ErrorInfo error);

      /// <summary>
      /// Возвращает массив световых данных (есть, если два параметра), сформированных по запросу.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Массив результирующих наборов данных для
      /// каждого из запросов-источников, включенных в общий запрос.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      IDictionary<CompoundKey, ILightData>[] GetLightData(
         System.Guid sessionGuid,
         long requestID, out ErrorInfo error);

      /// <summary>
      /// Возвращает состояние текущего запроса.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Состояние запроса.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      RequestStates GetRequestState(System.Guid sessionGuid, long requestID, out ErrorInfo error);

      /// <summary>
      /// Возвращает количество записей в указанном запросе (dataSetName) для заданной таблицы.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="dataSetName">Имя DataSet-а, к которому перейдут за информацией</param>
      /// <param name="tableName">Имя таблицы, для которой ведется информация</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Признак наличия данных искомого запроса в результирующем объекте.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      bool HasCount(System.Guid sessionGuid, long requestID, string dataSetName, string tableName, out ErrorInfo error);

      /// <summary>
      /// Проверяет присутствие результирующего набора данных с запросом на выборку всех данных для запроса.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Признак наличия данных искомого запроса в результирующем объекте.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      bool HasData(System.Guid sessionGuid, long requestID, out ErrorInfo error);


      /// <summary>
      /// Проверяет присутствие результирующего набора данных с запросом на выборку всех данных для запроса от определенного источника (dataSetName).
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="dataSetName">Имя DataSet-а, к которому перейдут за информацией</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Признак наличия данных искомого запроса в результирующем объекте.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      bool HasData(System.Guid sessionGuid, long requestID, string dataSetName, out ErrorInfo error);

      /// <summary>
      /// Проверяет присутствие результирующего набора данных с запросом на выборку данных для указанной таблицы и источника данных.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="dataSetName">Имя DataSet-а, к которому перейдут за информацией</param>
      /// <param name="tableName">Имя таблицы, для которой ведется опрос</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Признак наличия данных искомого запроса в результирующем объекте.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      bool HasData(System.Guid sessionGuid, long requestID, string dataSetName, string tableName, out ErrorInfo error);

      /// <summary>
      /// Проверяет присутствие результирующего набора данных с запросом на выборку всех данных для запроса.
      /// </summary>
      /// <param name="sessionGuid">Идентификатор сессии</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <param name="error">Информация об ошибке</param>
      /// <returns>Признак наличия данных искомого запроса в результирующем объекте.</returns>
      /// <exception cref="ArgumentException">sessionGuid не связан с сессией с таким идентификатором.</exception>
      /// <exception cref="System.Runtime.Serialization.SerializationException">В процессе написания данный клиента произошел обрыв потока из-за обрыва коннекта.</exception>
      bool HasLightData(System.Guid sessionGuid, long requestID, out ErrorInfo error);
   }
}
