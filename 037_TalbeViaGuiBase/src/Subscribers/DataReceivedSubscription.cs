/*
 * Connects a handler to the DataReceived event of an IEventsPublisher for the
 * DisposableSubscription base: Subscribe attaches it with += and Unsubscribe removes an equal
 * delegate with -=.
 */
using System;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    public sealed class DataReceivedSubscription : DisposableSubscription<IEventsPublisher, EventHandler<ObjectDataReceivedEventArgs>>
    {
        public DataReceivedSubscription(IEventsPublisher source, EventHandler<ObjectDataReceivedEventArgs> handler) 
            : base(source, handler)
        {
        }

        /// <summary>
        /// This overload hands weakRef to the base unchanged; this class never reads the flag
        /// itself.
        /// </summary>
        public DataReceivedSubscription(IEventsPublisher source, EventHandler<ObjectDataReceivedEventArgs> handler, bool weakRef)
            : base(source, handler, weakRef)
        {
        }

        protected override void Subscribe(IEventsPublisher source, EventHandler<ObjectDataReceivedEventArgs> handler)
        {
            source.DataReceived += handler;
        }

        protected override void Unsubscribe(IEventsPublisher source, EventHandler<ObjectDataReceivedEventArgs> handler)
        {
            source.DataReceived -= handler;
        }
    }
}
