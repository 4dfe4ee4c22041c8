using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Данные в результате работы механизма замещения
  /// </summary>
  public class ReplacementData
  {
    private long _userId;
    private DateTime _beginDate;
    private DateTime _endDate;

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="userId">Идентификатор пользователя</param>
    /// <param name="beginDate">Дата начала замещения</param>
    /// <param name="endDate">Дата окончания замещения</param>
    public ReplacementData(long userId, DateTime beginDate, DateTime endDate)
    {
      // No check that beginDate precedes endDate; the values are kept as given.
      _userId = userId;
      _beginDate = beginDate;
      _endDate = endDate;
    }

    /// <summary>
    /// Идентификатор пользователя
    /// </summary>
    public long UserId
    {
      get { return _userId; }
    }

    /// <summary>
    /// Дата начала замещения
    /// </summary>
    public DateTime BeginDate
    {
      get { return _beginDate; }
    }

    /// <summary>
    /// Дата окончания замещения
    /// </summary>
    public DateTime EndDate
    {
      get { return _endDate; }
    }

  }
}
