using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Класс, представляющий информацию о дочерних текущего объекта для определенного контейнера
  /// </summary>
  public class ChildListsInfo
  {
    /// <summary>
    /// Имя контейнера
    /// </summary>
    private readonly string _container;
    /// <summary>
    /// Дочерние списки, классифицированные по идентификатору экземпляра
    /// </summary>
    private readonly Dictionary<long, List<IObjectList>> _itemChilds = new Dictionary<long, List<IObjectList>>();

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="container">Имя контейнера</param>
    public ChildListsInfo(string container)
    {
      // The container name is stored as given; null or empty is not rejected, and IsVocabulary
      // compares it against a fixed literal case-sensitively.
      _container = container;
    }

    /// <summary>
    /// Свойство, хранимое для контейнера
    /// </summary>
    public string Container
    {
      get { return _container; }
    }

    /// <summary>
    /// Флаг, указывающий, является ли контейнер списком справочников
    /// </summary>
    public bool IsVocabulary
    {
      get { return _container == "VOCABULARIESLIST"; }
    }

    /// <summary>
    /// Метод проверяющий есть ли диапазон дочерних объектов по идентификатору у текущего объекта
    /// </summary>
    /// <param name="itemID">Идентификатор объекта</param>
    /// <returns>Истина, если есть</returns>
    public bool ContainsChildsFor(long itemID)
    {
      // Only keys that received at least one Add are present, so true means there is at least one
      // child list for this id.
      return _itemChilds.ContainsKey(itemID);
    }

    /// <summary>
    /// Метод добавляющий дочерний объект в коллекции currentObject
    /// </summary>
    /// <param name="itemID">Идентификатор объекта</param>
    /// <param name="child">Дочерний объект</param>
    public void Add(long itemID, IObjectList child)
    {
      // The list for an id is created lazily on the first Add, so every key maps to a non-empty
      // list; the same child may be added twice.
      if (!_itemChilds.ContainsKey(itemID))
      {
        _itemChilds.Add(itemID, new List<IObjectList>());
      }
      _itemChilds[itemID].Add(child);
    }

    /// <summary>
    /// Свойство возвращающее все идентификаторы, хранимые в ChildListsInfo
    /// </summary>
    public IList<long> GetIds
    {
      get
      {
        // Returns a new copied list each time, so callers may modify it without affecting the
        // stored keys; order follows the dictionary and is not guaranteed.
        return _itemChilds.Keys.ToList();
      }
    }

    /// <summary>
    /// Метод получения списка дочерних объектов для объекта с определенным идентификатором, если dочерних объектов нет, возвращается null
    /// </summary>
    /// <param name="itemID">Идентификатор элемента</param>
    /// <returns>Список дочерних объектов</returns>
    public List<IObjectList> GetChildsFor(long itemID)
    {
      // Returns null rather than an empty list when nothing was added, so callers must check for
      // null.
      if (!_itemChilds.ContainsKey(itemID))
      {
        return null;
      }
      // The stored list itself is returned, not a copy; changes made by the caller change this
      // object's contents.
      return _itemChilds[itemID];
    }
  }
}
