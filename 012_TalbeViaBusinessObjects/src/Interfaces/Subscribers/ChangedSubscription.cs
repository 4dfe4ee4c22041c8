/*
 * Binds a ViewableEventHandler to the Changed event of an IDocumentViewDocument. The
 * ViewableObjectSubscription base receives the source and the handler, and the two overrides
 * supply only the attach and detach steps.
 */
namespace TalbeVia.BusinessObjects.Interfaces.Subscribers
{
    /// <summary>
    /// Подписка на событие Changed источника; Dispose отписывает обработчик.
    /// </summary>
    public sealed class ChangedSubscription : ViewableObjectSubscription
    {
        public ChangedSubscription(IDocumentViewDocument source, ViewableEventHandler handler) : base(source, handler)
        {
        }

        protected override void Subscribe(IDocumentViewDocument source, ViewableEventHandler handler)
        {
            source.Changed += handler;
        }

        protected override void Unsubscribe(IDocumentViewDocument source, ViewableEventHandler handler)
        {
            // Removes the same delegate instance that Subscribe added.
            source.Changed -= handler;
        }
    }
}
