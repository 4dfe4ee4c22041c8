/*
 * Wraps the subscription of one EventHandler to an IEventsPublisher's ClientDataChanged event. The
 * base class is given the source and the handler, and the two overrides supply the attach and
 * detach steps it calls for.
 */
using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    public sealed class ClientDataChangedSubscription : DisposableSubscription<IEventsPublisher, EventHandler>
    {
        public ClientDataChangedSubscription(IEventsPublisher source, EventHandler handler) 
            : base(source, handler)
        {
        }

        /// <summary>
        /// Same as the constructor above, but the weakRef flag is passed through to the base
        /// unchanged.
        /// </summary>
        public ClientDataChangedSubscription(IEventsPublisher source, EventHandler handler, bool weakRef) 
            : base(source, handler, weakRef)
        {
        }

        protected override void Subscribe(IEventsPublisher source, EventHandler handler)
        {
            source.ClientDataChanged += handler;
        }

        protected override void Unsubscribe(IEventsPublisher source, EventHandler handler)
        {
            source.ClientDataChanged -= handler;
        }
    }
}
