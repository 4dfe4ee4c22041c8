/*
 * Connects an EventHandler<RequestCancelEventArgs> to the RequestExpired event of an
 * IEventsPublisher: Subscribe attaches it with += and Unsubscribe detaches an equal delegate with
 * -=. Both constructors forward straight to DisposableSubscription, and the second also passes its
 * weakRef flag.
 */
using System;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка на событие <see cref="IEventsPublisher.RequestExpired"/>, которое вызывается типа
    /// когда истекло время выполнения запроса
    /// </summary>
    public sealed class RequestExpiredSubscription : DisposableSubscription<IEventsPublisher, EventHandler<RequestCancelEventArgs>>
    {
        public RequestExpiredSubscription(IEventsPublisher source, EventHandler<RequestCancelEventArgs> handler) 
            : base(source, handler)
        {
        }

        public RequestExpiredSubscription(IEventsPublisher source, EventHandler<RequestCancelEventArgs> handler, bool weakRef)
            : base(source, handler, weakRef)
        {
        }

        protected override void Subscribe(IEventsPublisher source, EventHandler<RequestCancelEventArgs> handler)
        {
            // The event arguments are RequestCancelEventArgs, not a type of their own, so handlers
            // are written against that class.
            source.RequestExpired += handler;
        }

        protected override void Unsubscribe(IEventsPublisher source, EventHandler<RequestCancelEventArgs> handler)
        {
            source.RequestExpired -= handler;
        }
    }
}
