/*
 * Provides a base subscription in which the event is bound to a private proxy rather than to the
 * handler itself. On the first event, the proxy disposes the subscription before forwarding to the
 * handler. Subclasses decide how to attach and detach the proxy and how to invoke a handler of
 * their own delegate type THandler.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Interfaces.Subscribers
{
    // ReSharper disable once InheritdocConsiderUsage
    public abstract class OneCallSubscription2<TObj, TArgs, THandler> : DisposableSubscription<TObj, THandler>
        where TObj : class
        where TArgs : EventArgs
        where THandler : class
    {
        private void Proxy(object sender, TArgs e)
        {
            // Handler is copied into a local before Dispose runs, so the call below uses the value
            // read while the subscription was still live. When that value is null, the event is
            // dropped.
            THandler h = this.Handler;

            this.Dispose();

            if (h != null)
            {
                this.Invoke(h, sender, e);
            }
        }

        /// <summary>
        /// Abstract because THandler is only constrained to a class; each subclass knows how to
        /// call its own delegate type with the sender and args.
        /// </summary>
        protected abstract void Invoke(THandler eventHandler, object sender, TArgs args);

        /// <summary>
        /// The handler argument is ignored and the proxy is attached instead. Unsubscribe passes
        /// the same method group, which compares equal for this instance, so the -= there removes
        /// exactly this proxy.
        /// </summary>
        protected sealed override void Subscribe(TObj source, THandler handler)
        {
            this.SubscribeProxy(source, this.Proxy);
        }

        protected sealed override void Unsubscribe(TObj source, THandler handler)
        {
            this.UnsubscribeProxy(source, this.Proxy);
        }

        protected abstract void SubscribeProxy(TObj source, EventHandler<TArgs> handler);

        protected abstract void UnsubscribeProxy(TObj source, EventHandler<TArgs> handler);

        protected OneCallSubscription2(TObj source, THandler handler)
            : this(source, handler, false)
        {
        }

        protected OneCallSubscription2(TObj source, THandler handler, bool wref)
            : base(source, handler, wref)
        {
        }
    }
}
