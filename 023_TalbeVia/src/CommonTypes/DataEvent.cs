using System.Data;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Делегат, описывающий событие «Получены данные с сервера»
    /// </summary>
    /// <param name="requestID">
    /// Первый параметр – идентификатор завершенного запроса
    /// </param>
    /// <param name="data">
    /// Второй параметр -  полученные данные
    /// </param>
    public delegate void DataEvent(long requestID, DataSet data);
}
