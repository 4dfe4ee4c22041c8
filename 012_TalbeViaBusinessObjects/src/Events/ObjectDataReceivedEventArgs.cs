using System;
using System.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Events
{
  /// <summary>
  /// Класс событий, расширяющий класс проивзольных событий, котрый содержит в себе информация о полученных запрошенных данных. 
  /// <remarks>
  /// В результате выполнения вызова на получение информации с клиентской стороны на сервер, клиент получаат данные о запрошенном объекте. Когда информация получена - объект BusinessObjectFactory отправляет всем подписавшимся на событие заинтересованным объектам информацию в данном типе.
  /// Наиболее распространенный случай, когда объект отправляет на сервер идентификатор для определенного объекта с просьбой вернуть ему полную информацию для отображения
  /// соответственно необходимо учесть, что получение данных может занять какое то время - и объект вполне может быть уничтожен
  /// </remarks>
  /// </summary>
  public class ObjectDataReceivedEventArgs : EventArgs
  {

    public ObjectDataReceivedEventArgs(CompoundKey objectID, string objectType, DataSet data)
    {
      // The data may arrive after the requester has been destroyed, so subscribers should check
      // they still exist before using it.
      ObjectID = objectID;
      ObjectType = objectType;

      // The DataSet is stored by reference, so every subscriber sees the same instance and changes
      // made by one are visible to the others.
      Data = data;
    }

    /// <summary>
    /// Идентификатор объекта, для которого данные были получены
    /// </summary>
    public CompoundKey ObjectID { get; private set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    public string ObjectType { get; private set; }

    /// <summary>
    /// Информация, которая была получена с сервера
    /// </summary>
    public DataSet Data { get; private set; }

  }
}
