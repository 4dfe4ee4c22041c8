/*
 * Binds a handler for ObjectInstanceChangedArgs to the ObjectInstanceChanged event of an
 * IEventsPublisher. The source and the handler go to the base class, and these overrides perform
 * the += and -= on that event.
 */
using System;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    public sealed class ObjectInstanceChangedSubscription : DisposableSubscription<IEventsPublisher, EventHandler<ObjectInstanceChangedArgs>>
    {
        public ObjectInstanceChangedSubscription(IEventsPublisher source, EventHandler<ObjectInstanceChangedArgs> handler) 
            : base(source, handler)
        {
        }

        /// <summary>
        /// Differs from the constructor above only by handing the weakRef flag on to the base as
        /// given.
        /// </summary>
        public ObjectInstanceChangedSubscription(IEventsPublisher source, EventHandler<ObjectInstanceChangedArgs> handler, bool weakRef) 
            : base(source, handler, weakRef)
        {
        }

        protected override void Subscribe(IEventsPublisher source, EventHandler<ObjectInstanceChangedArgs> handler)
        {
            source.ObjectInstanceChanged += handler;
        }

        protected override void Unsubscribe(IEventsPublisher source, EventHandler<ObjectInstanceChangedArgs> handler)
        {
            source.ObjectInstanceChanged -= handler;
        }
    }
}
