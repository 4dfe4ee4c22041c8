using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.SmartControls.Interfaces;
using System;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Подписка на оповещение
    /// о новых объектах.
    /// </summary>
    public sealed class NewObjectsNotificationSubscription
        : DisposableSubscription
        <
        INewObjectNotificator,
        EventHandler<NotifiedNewObjectsEventArgs>
        >
    {
        /// <summary>
        /// Инициализация экземпляра <see cref="NewObjectsNotificationSubscription"/>
        /// </summary>
        /// <param name="source">Источник оповещения.</param>
        /// <param name="handler">Обработчик.</param>
        public NewObjectsNotificationSubscription(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler)
            : base(source, handler)
        { }

        /// <summary>
        /// Инициализация экземпляра <see cref="NewObjectsNotificationSubscription"/>
        /// </summary>
        /// <param name="source">Источник оповещения.</param>
        /// <param name="handler">Обработчик.</param>
        /// <param name="weakRef">Создать слабую подписку?</param>
        public NewObjectsNotificationSubscription(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler, bool weakRef)
            : base(source, handler, weakRef)
        { }

        /// <summary>
        /// Called by the base class to attach the handler; it must stay the exact inverse of
        /// Unsubscribe so disposal detaches the same delegate.
        /// </summary>
        protected override void Subscribe(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler)
        {
            source.NewObjects += handler;
        }

        /// <summary>
        /// Removing a delegate that was never added is a no-op for a C# event, so a repeated
        /// unsubscribe does not throw.
        /// </summary>
        protected override void Unsubscribe(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler)
        {
            source.NewObjects -= handler;
        }
    }
}
