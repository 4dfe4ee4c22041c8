using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.CommonTypes;
using log4net;

namespace TalbeVia.Server.Processing.Reading
{
  /// <summary>
  /// Класс собирает данные и изменяет имена таблиц
  /// </summary>
  public class DataCollector : IServerDataReceiver
  {
    // Cтатическое поле для работы с журналом
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Counts, light data and table writers are forwarded to this receiver; Canceled and Completed
    /// are only logged and never reach it.
    /// </summary>
    protected readonly IServerDataReceiver targetReceiver;
    /// <summary>
    /// Stays null unless CurrentTableName is set, since the constructor does not set it; while
    /// null, GetDataWriter never asks the target receiver for a writer.
    /// </summary>
    protected string currentTableName;

    #region Properties
    /// <summary>
    /// Используемое имя таблицы
    /// </summary>
    public string CurrentTableName
    {
      get { return currentTableName; }
      set { currentTableName = value; }
    }
    #endregion

    /// <summary>
    /// Конструктор, устанавливает целевой приемник
    /// </summary>
    /// <param name="target"></param>
    public DataCollector(IServerDataReceiver target)
    {
      log.Debug("Конструктор, вход");

      targetReceiver = target;

      log.Debug("Конструктор, выход");
    }
    /// <summary>
    /// Указывает серверу количество данных, возвращенных клиенту в настоящем запросе
    /// </summary>
    /// <param name="requestID">запрос</param>
    /// <param name="dataSetName">Имя набора данных</param>
    /// <param name="tableName">Имя таблицы</param>
    /// <param name="count">Количество объектов</param>
    /// <returns></returns>
    public int TakeCount(long requestID, string dataSetName, string tableName, int count)
    {
      log.Debug("Метод TakeCount, вход");
      log.Debug("Метод TakeCount, выход");
      // The count passes through unchanged; the table name is not replaced with CurrentTableName
      // here.
      return targetReceiver.TakeCount(requestID, dataSetName, tableName, count);
    }
    /// <summary>
    /// Метод вызывается, если запрос отменен
    /// </summary>
    /// <param name="requestID">Идентификатор запроса</param>
    public virtual void Canceled(long requestID)
    {
      log.Debug("Метод Canceled");
    }
    /// <summary>
    /// Метод вызывается при окончании выполнения запроса
    /// </summary>
    /// <param name="requestID">Идентификатор запроса</param>
    public virtual void Completed(long requestID)
    {
      log.Debug("Метод Completed");
    }
    /// <summary>
    /// Метод вызывается при получении первой данных в запросе о поиске
    /// </summary>
    /// <param name="requestGuid">Глобальный идентификатор сообщения</param>
    /// <param name="requestID">Идентификатор запроса</param>
    public virtual void RequestAccepted(System.Guid requestGuid, long requestID)
    {
      log.Debug("Метод RequestAccepted, генерирует исключение");
      throw new System.NotImplementedException();
    }
    /// <summary>
    /// Метод возвращает экземпляр класса, наследника от IDataWriter
    /// </summary>
    /// <param name="requestID">Запрос</param>
    /// <returns>Приемник данных</returns>
    public virtual IDataWriter GetDataWriter(long requestID)
    {
      log.DebugFormat("Метод GetDataWriter(long), вход. request={0}", requestID);
      // Without a table name, output goes to a writer whose tables discard every column and row.
      if (currentTableName == null)
      {
        return new EmptyDataSetWriter(null, DataLayer.PerformanceMonitor.Instance);
      }
      var parent = targetReceiver.GetDataWriter(requestID);
      // The wrapper kind depends on whether the target writer is a data-set writer; both kinds get
      // CurrentTableName.
      var parentSet = parent as IDataSetWriter;
      if (parentSet != null)
        return new SingleDataTableWrapper(parentSet, CurrentTableName);
      else
        return new SingleTableWrapper(parent, CurrentTableName);
    }
    /// <summary>
    /// Метод приема данных "формата Light"
    /// </summary>
    /// <param name="requestID">Идентификатор запроса</param>
    /// <param name="data">Данные</param>
    public virtual void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
    {
      log.Debug("Метод TakeDataLight(long, Hashtable), вход");

      targetReceiver.TakeDataLight(requestID, data);

      log.Debug("Метод TakeDataLight(long, Hashtable), выход");
    }
  }
}
