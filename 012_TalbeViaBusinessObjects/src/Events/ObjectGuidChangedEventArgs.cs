using System;

namespace TalbeVia.BusinessObjects.Events
{
  /// <summary>
  /// Аргументы события смены уид
  /// </summary>
  public class ObjectGuidChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="oldId">Старый уид объекта</param>
    /// <param name="newId">Новый уид объекта</param>
    public ObjectGuidChangedEventArgs(Guid oldId, Guid newId)
    {
      // No check that the two GUIDs differ; equal values are accepted.
      OldUid = oldId;
      NewUid = newId;
    }

    /// <summary>
    /// Старый уид объекта
    /// </summary>
    public Guid OldUid { get; private set; }

    /// <summary>
    /// Новый айди объекта
    /// </summary>
    public Guid NewUid { get; private set; }
  }
}
