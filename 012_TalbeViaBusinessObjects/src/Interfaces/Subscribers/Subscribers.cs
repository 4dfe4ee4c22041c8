/*
 * Defines disposable subscriptions for object-changed, object-saved, state-changed, before-refresh
 * and async-complete events. Each one attaches the stored handler directly in Subscribe and
 * removes that same handler in Unsubscribe. OneCallSubscription instead binds a private proxy,
 * which disposes the subscription before forwarding the event to the stored EventHandler<TArgs>.
 * Attaching and detaching that proxy is left to subclasses.
 */
using System;
using TalbeVia.BusinessObjects;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;


namespace TalbeVia.BusinessObjects.Interfaces.Subscribers
{
    /// <summary>
    /// Binds an ObjectChangedEventHandler to the ObjectChanged event of a document view document.
    /// </summary>
    public sealed class ObjectChangedSubscription : DisposableSubscription<IDocumentViewDocument, ObjectChangedEventHandler>
    {
        public ObjectChangedSubscription(IDocumentViewDocument source, ObjectChangedEventHandler handler)
            : base(source, handler)
        {
        }

        /// <summary>
        /// Subscribe and Unsubscribe must receive the same handler instance, since -= removes a
        /// delegate only when it equals one that was added earlier.
        /// </summary>
        protected override void Subscribe(IDocumentViewDocument source, ObjectChangedEventHandler handler)
        {
            source.ObjectChanged += handler;
        }

        protected override void Unsubscribe(IDocumentViewDocument source, ObjectChangedEventHandler handler)
        {
            source.ObjectChanged -= handler;
        }
    }

    /// <summary>
    /// Tracks ObjectSaved of a storable object. Like the other direct subscriptions here it is
    /// sealed, so its attach and detach pair cannot be overridden.
    /// </summary>
    public sealed class ObjectSavedSubscription : DisposableSubscription<IStorable, ObjectSavedEventHandler>
    {
        public ObjectSavedSubscription(IStorable source, ObjectSavedEventHandler handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(IStorable source, ObjectSavedEventHandler handler)
        {
            source.ObjectSaved += handler;
        }

        protected override void Unsubscribe(IStorable source, ObjectSavedEventHandler handler)
        {
            source.ObjectSaved -= handler;
        }
    }

    /// <summary>
    /// Tracks StateChanged of a loadable object through a StateChangedEventHandler.
    /// </summary>
    public sealed class StateChangedSubscription : DisposableSubscription<ILoadable, StateChangedEventHandler>
    {
        public StateChangedSubscription(ILoadable source, StateChangedEventHandler handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(ILoadable source, StateChangedEventHandler handler)
        {
            source.StateChanged += handler;
        }

        protected override void Unsubscribe(ILoadable source, StateChangedEventHandler handler)
        {
            source.StateChanged -= handler;
        }
    }

    /// <summary>
    /// Tracks BeforeRefresh of a runtime object list, whose handlers receive RefreshListArgs.
    /// </summary>
    public sealed class BeforeRefershSubscription : DisposableSubscription<IRuntimeObjectList, EventHandler<RefreshListArgs>>
    {
        public BeforeRefershSubscription(IRuntimeObjectList source, EventHandler<RefreshListArgs> handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(IRuntimeObjectList source, EventHandler<RefreshListArgs> handler)
        {
            source.BeforeRefresh += handler;
        }

        protected override void Unsubscribe(IRuntimeObjectList source, EventHandler<RefreshListArgs> handler)
        {
            source.BeforeRefresh -= handler;
        }
    }

    /// <summary>
    /// Generic over the event-args type, so AsyncCompleteSubscription&lt;AsyncLoadEventArgs&gt;
    /// fits the result returned by IRuntimeObjectList.RefreshObjectsAsync.
    /// </summary>
    public sealed class AsyncCompleteSubscription<T> : DisposableSubscription<IAsyncOperationResult<T>, EventHandler<T>> where T : EventArgs

    {
        public AsyncCompleteSubscription(IAsyncOperationResult<T> source, EventHandler<T> handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(IAsyncOperationResult<T> source, EventHandler<T> handler)
        {
            source.Complete += handler;
        }

        protected override void Unsubscribe(IAsyncOperationResult<T> source, EventHandler<T> handler)
        {
            source.Complete -= handler;
        }
    }

    // ReSharper disable once InheritdocConsiderUsage
    public abstract class OneCallSubscription<TObj, TArgs> : DisposableSubscription<TObj, EventHandler<TArgs>>
        where TObj : class
        where TArgs : EventArgs
    {
        /// <summary>
        /// The handler is read into a local before Dispose and called afterwards, so forwarding
        /// does not depend on Handler after disposal. A null handler means nothing is called.
        /// </summary>
        private void Proxy(object sender, TArgs e)
        {
            EventHandler<TArgs> h = this.Handler;

            this.Dispose();

            if (h != null)
            {
                h(sender, e);
            }
        }

        /// <summary>
        /// Sealed so subclasses cannot bind the stored handler directly and must go through
        /// SubscribeProxy. Unsubscribe hands over the same method group, which equals the one
        /// attached here.
        /// </summary>
        protected sealed override void Subscribe(TObj source, EventHandler<TArgs> handler)
        {
            this.SubscribeProxy(source, this.Proxy);
        }

        protected sealed override void Unsubscribe(TObj source, EventHandler<TArgs> handler)
        {
            this.UnsubscribeProxy(source, this.Proxy);
        }

        protected abstract void SubscribeProxy(TObj source, EventHandler<TArgs> handler);

        protected abstract void UnsubscribeProxy(TObj source, EventHandler<TArgs> handler);

        /// <summary>
        /// The two-argument constructor passes false for wref.
        /// </summary>
        protected OneCallSubscription(TObj source, EventHandler<TArgs> handler)
            : this(source, handler, false)
        {
        }

        protected OneCallSubscription(TObj source, EventHandler<TArgs> handler, bool wref)
            : base(source, handler, wref)
        {
        }
    }
}
