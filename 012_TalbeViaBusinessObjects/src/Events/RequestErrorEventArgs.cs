using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Events
{
  /// <summary>
  /// Класс событий, расширяющий класс проивзольных событий, котрый содержит в себе информацию об ошибках исполнения запроса с клиентской стороны на сервер. 
  /// <remarks>
  /// В результате неудачного исполнения вызова на получение информации с клиентской стороны на сервер, клиент получат произвольное событие. 
  /// Когда происходит данное событие о неудачном исполнении запроса - объект BusinessObjectFactory отправляет всем подписавшимся на событие заинтересованным объектам информацию в данном типе.
  ///  
  /// наиболее распространенный случай, когда объект отправляет на сервер идентификатор для определенного объекта с просьбой принять участее в процессе и вернуть ему полную информацию для отображения соответственно необходимо учесть, что за время отправки запроса - объект уже мог быть снят с ожидания ответа и уничтожен.
  /// </remarks>
  /// </summary>
  public class RequestErrorEventArgs : EventArgs
  {
    public RequestErrorEventArgs(Guid requestID, CompoundKey objectID, string objectType, string message)
    {
      // As with cancellation, the requester may no longer exist when the error arrives; identify
      // it by RequestID and ObjectID.
      RequestID = requestID;
      ObjectID = objectID;
      ObjectType = objectType;

      Message = message;
    }

    /// <summary>
    /// The text is passed through as received; it may be null or empty, since nothing checks it.
    /// </summary>
    public string Message { get; private set; }

    /// <summary>
    /// Идентификатор запроса, при исполнении которого произошла ошибка
    /// </summary>
    public Guid RequestID { get; private set; }

    /// <summary>
    /// Идентификатор объекта, для которого данный запрос был получен
    /// </summary>
    public CompoundKey ObjectID { get; private set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    public string ObjectType { get; private set; }
  }
}
