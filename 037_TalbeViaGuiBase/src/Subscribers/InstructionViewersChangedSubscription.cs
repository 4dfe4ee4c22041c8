/*
 * Attaches a plain EventHandler to the InstructionViewersChanged event of an IEventsPublisher in
 * Subscribe and removes it with -= in Unsubscribe, the two overrides the DisposableSubscription
 * base declares.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="IEventsPublisher.InstructionViewersChanged"/>
    /// </summary>
    public sealed class InstructionViewersChangedSubscription : DisposableSubscription<IEventsPublisher, EventHandler>
    {
        public InstructionViewersChangedSubscription(IEventsPublisher source, EventHandler handler)
            : base(source, handler)
        {
        }

        /// <summary>
        /// Works like the two-argument constructor, plus the weakRef flag, which is handed to the
        /// base unchanged and not read here.
        /// </summary>
        public InstructionViewersChangedSubscription(IEventsPublisher source, EventHandler handler, bool weakRef)
            : base(source, handler, weakRef)
        {
        }

        protected override void Subscribe(IEventsPublisher source, EventHandler handler)
        {
            source.InstructionViewersChanged += handler;
        }

        protected override void Unsubscribe(IEventsPublisher source, EventHandler handler)
        {
            source.InstructionViewersChanged -= handler;
        }
    }
}
