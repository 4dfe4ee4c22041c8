using System;

using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="IEventsPublisher.RequestError"/>
    /// </summary>
    public sealed class RequestErrorSubscription : DisposableSubscription<IEventsPublisher, EventHandler<RequestErrorEventArgs>>
    {
        /// <summary>
        /// c-tor
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        public RequestErrorSubscription(IEventsPublisher source, EventHandler<RequestErrorEventArgs> handler) 
            : base(source, handler)
        {
        }

        /// <summary>
        /// weakRef is passed through to the base class unchanged.
        /// </summary>
        public RequestErrorSubscription(IEventsPublisher source, EventHandler<RequestErrorEventArgs> handler, bool weakRef)
            : base(source, handler, weakRef)
        {
        }

        #region Overrides
        /// <summary>
        /// Подписаться на событие источника <see cref="DisposableSubscription{TSource,TEvent}.Source"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected override void Subscribe(IEventsPublisher source, EventHandler<RequestErrorEventArgs> handler)
        {
            // Attaches to the publisher's RequestError event.
            source.RequestError += handler;
        }

        /// <summary>
        /// Отписаться от события источника <see cref="DisposableSubscription{TSource,TEvent}.Source"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected override void Unsubscribe(IEventsPublisher source, EventHandler<RequestErrorEventArgs> handler)
        {
            // Must remove the same handler instance that was added.
            source.RequestError -= handler;
        }
        #endregion
    }
}
