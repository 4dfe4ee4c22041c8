using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Events
{
  /// <summary>
  /// Класс событий, расширяющий класс произвольных событий, который содержит в себе информацию о том, что запрос был отменен. 
  /// <remarks>
  /// В результате неудачного исполнения вызова на получение информации с клиентской стороны на сервер, клиент получат произвольное событие. 
  /// Когда происходит данное событие о неудачном исполнении запроса - объект BusinessObjectFactory отправляет всем подписавшимся на событие заинтересованным объектам информацию в данном типе.
  /// 
  /// Наиболее распространенный случай, когда объект отправляет на сервер идентификатор для определенного объекта с просьбой принять участее в процессе и вернуть ему полную информацию для отображения соответственно необходимо учесть, что за время отправки запроса - объект уже мог быть снят с ожидания ответа и уничтожен.
  /// </remarks>
  /// </summary>
  public class RequestCancelEventArgs : EventArgs
  {
    public RequestCancelEventArgs(Guid requestID, CompoundKey objectID, string objectType,
                                  RequestCancelReason сancelReason)
    {
      // The object may already be destroyed by the time this is raised, so handlers should match
      // on RequestID and ObjectID rather than assume a live requester.
      RequestID = requestID;
      ObjectID = objectID;
      ObjectType = objectType;

      // The parameter name begins with a Cyrillic 'с'; this is a different identifier from one
      // spelled with a Latin 'c', which matters when passing it by name.
      CancelReason = сancelReason;
    }

    /// <summary>
    /// Идентификатор запроса, который был отменен 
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

    /// <summary>
    /// Причина отмены запроса
    /// </summary>
    public RequestCancelReason CancelReason { get; private set; }
  }
}
