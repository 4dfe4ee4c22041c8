/*
 * Binds a GuidChangedEventHandler to the GuidChanged event of an IViewable through the generic
 * DisposableSubscription base, which receives the source and the handler in its constructor. The
 * overrides hold only the event add and remove.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Interfaces.Subscribers
{
    /// <summary>
    /// Подписка на событие GuidChanged источника; Dispose отписывает обработчик.
    /// </summary>
    public sealed class GuidChangedSubscription : DisposableSubscription<IViewable, GuidChangedEventHandler>
    {
        public GuidChangedSubscription(IViewable source, GuidChangedEventHandler handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(IViewable source, GuidChangedEventHandler handler)
        {
            source.GuidChanged += handler;
        }

        protected override void Unsubscribe(IViewable source, GuidChangedEventHandler handler)
        {
            // Removing a delegate that is not attached to the event leaves the event unchanged.
            source.GuidChanged -= handler;
        }
    }
}
