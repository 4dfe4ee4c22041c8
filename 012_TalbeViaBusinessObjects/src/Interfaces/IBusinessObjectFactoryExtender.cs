using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Static class. Contain Extender's methods for IBusinessObjectFactory
  /// </summary>
  public static class IBusinessObjectFactoryExtender
  {

    /// <summary>
    /// Метод, замещающий бизнес обект. Если в фабрике есть объект с заданными идентификаторами, то старый объект затирается новым. Если объекта нет - то новый объект вносится в фабрику.
    /// </summary>
    /// <param name="factory">Фабрика бизнес-объектов, в которой надо провести замещение</param>
    /// <param name="newObject">Объект, который должен встать на место существующего или добавиться в фабрику</param>
    /// <param name="objectID">Идентификатор объекта</param>
    /// <param name="objectType">Типа объекта</param>
    /// <returns>True - если существующий объект был замещен новым или совпадает с ним</returns>
    public static bool ReplaceObject(this IBusinessObjectFactory factory, IBusinessObject newObject, CompoundKey objectID, string objectType)
    {
      // Lookup is by both id and type, so the same id under another type counts as absent.
      IBusinessObject existion = factory.FindBusinessObject(objectID, objectType);
      if (existion == null)
      {
        // A missing existing object with a null replacement does nothing; a non-null one is
        // registered, and false is still returned.
        if (newObject != null)
          factory.RegisterObject(newObject);
        return false;
      }

      // Passing null for an existing object removes it, so null means delete here.
      if (newObject == null)
      {
        factory.UnregisterObject(existion);
        return false;
      }

      // The same instance is already registered, so no replacement is performed and true means
      // nothing changed.
      if (newObject.ReferenceEquals(existion))
        return true;

      factory.ReplaceObject(existion, newObject);
      return true;

    }

    /// <summary>
    /// Метод, удаляющий бизнес обект из фабрики. Если в фабрике нет объекта с заданными идентификаторами, то никаких действий предпринято не будет
    /// </summary>
    /// <param name="factory">Фабрика бизнес-объектов, из которой надо удалить объект</param>
    /// <param name="objectID">Идентификатор объекта</param>
    /// <param name="objectType">Типа объекта</param>
    /// <returns>True - если объект удалос успешно. False - если объекта не существует</returns>
    public static bool UnregisterObject(this IBusinessObjectFactory factory, CompoundKey objectID, string objectType)
    {
      // Removal goes through the found instance, so an id and type pair not present in the factory
      // is a no-op returning false.
      IBusinessObject existion = factory.FindBusinessObject(objectID, objectType);
      if (existion == null)
      {
        return false;
      }

      factory.UnregisterObject(existion);
      return true;
    }

  }

}
