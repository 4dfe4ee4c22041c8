using TalbeVia.Common.Interfaces.ModelEvents;

namespace TalbeVia.BusinessObjects.Interfaces.Subscribers
{
  /// <summary>
  /// Подписка на событие просмотра объекта
  /// </summary>
  public abstract class ViewableObjectSubscription : Common.Interfaces.CommonTypes.Utils.DisposableSubscription<IDocumentViewDocument, ViewableEventHandler>
  {
    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="source">Источник события</param>
    /// <param name="handler">Обработчик события</param>
    protected ViewableObjectSubscription(IDocumentViewDocument source, ViewableEventHandler handler) : base(source, handler)
    {
    }
  }
}
