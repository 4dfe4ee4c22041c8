/*
 * Attaches a handler taking ObjectGuidChangedEventArgs to an IEventsPublisher's ObjectGuidChanged
 * event. The base class keeps the source and the handler, and these overrides add the handler to
 * that event and remove it again.
 */
using System;

using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    public sealed class ObjectGuidChangedSubscription : DisposableSubscription<IEventsPublisher, EventHandler<ObjectGuidChangedEventArgs>>
    {
        public ObjectGuidChangedSubscription(IEventsPublisher source, EventHandler<ObjectGuidChangedEventArgs> handler) 
            : base(source, handler)
        {
        }

        /// <summary>
        /// An extra overload that forwards the weakRef flag to the base; the two-argument
        /// constructor leaves that choice to the base's own constructor.
        /// </summary>
        public ObjectGuidChangedSubscription(IEventsPublisher source, EventHandler<ObjectGuidChangedEventArgs> handler, bool weakRef) 
            : base(source, handler, weakRef)
        {
        }

        protected override void Subscribe(IEventsPublisher source, EventHandler<ObjectGuidChangedEventArgs> handler)
        {
            source.ObjectGuidChanged += handler;
        }

        protected override void Unsubscribe(IEventsPublisher source, EventHandler<ObjectGuidChangedEventArgs> handler)
        {
            source.ObjectGuidChanged -= handler;
        }
    }
}
