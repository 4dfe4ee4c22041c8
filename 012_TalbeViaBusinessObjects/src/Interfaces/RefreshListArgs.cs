using System.Collections.Generic;
using System;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Улучшенный набор аргументов информации о смене значений списка
  /// </summary>
  public class RefreshListArgs : EventArgs
  {
    /// <summary>
    /// Список, для которого был вызван метод Refresh
    /// </summary>
    private readonly IObjectList _list;

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="list">Список, для которого был вызван метод Refresh</param>
    public RefreshListArgs(IObjectList list)
    {
      _list = list;
      // Always starts as an empty mutable list, never null; handlers fill it through the getter,
      // since the setter is private.
      Constraints = new List<IConstraint>();
    }

    /// <summary>
    /// Список, для которого был вызван метод Refresh
    /// </summary>
    public IObjectList ObjectList
    {
      get { return _list; }
    }

    /// <summary>
    /// Условия, которые были переданы в метод Refresh
    /// </summary>
    public IList<IConstraint> Constraints { get; private set; }
  }
}
