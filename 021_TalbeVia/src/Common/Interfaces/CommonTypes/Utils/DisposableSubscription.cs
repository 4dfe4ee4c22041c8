/*
 * Ties an event subscription to IDisposable: the constructor calls the derived Subscribe with the
 * source and handler, and Dispose calls Unsubscribe with the same pair at most once. The source
 * can be held through a weak reference, and if it has been collected Dispose does nothing. If
 * Subscribe throws, the references are cleared before the exception is rethrown.
 */
using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    public abstract class DisposableSubscription<TSource, THandler> : IDisposable
        where TSource:class
        where THandler:class
    {
        private DisposableSubscription<TSource, THandler>.WeakReference<TSource> _wsource;
        private TSource _source;
        private THandler _handler;

        protected DisposableSubscription(TSource source, THandler handler)
            : this(source, handler, false)
        {
        }

        protected DisposableSubscription(TSource source, THandler handler, bool weakRef)
        {
            if (weakRef)
                _wsource = new WeakReference<TSource>(source);
            else
                _source = source;
            _handler = handler;
            try
            {
                // This runs inside the base constructor, before any derived constructor body, so
                // Subscribe can't rely on fields that the derived class sets.
                Subscribe(GetSource(), Handler);
            }
            catch (Exception)
            {
                _wsource = null;
                _source = null;
                _handler = null;
                throw;
            }
        }

        protected abstract void Subscribe(TSource source, THandler handler);
        protected abstract void Unsubscribe(TSource source, THandler handler);

        protected THandler Handler
        {
            get { return _handler; }
        }

        protected virtual void AfterDispose()
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            var source = GetSource();
            if (source != null)
            {
                var handler = Handler;
                // The fields are cleared before Unsubscribe runs, so a second or reentrant Dispose
                // finds no source and returns.
                _wsource = null;
                _source = null;
                _handler = null;
                Unsubscribe(source, handler);
            }
        }

        #endregion

        private TSource GetSource()
        {
            return _wsource != null ? _wsource.Target : _source;
        }

        /// <summary>
        /// Typed wrapper over the non-generic WeakReference; Target is null once the object has
        /// been collected.
        /// </summary>
        [Serializable]
        public sealed class WeakReference<T> where T : class
        {
            readonly WeakReference _wref;

            public WeakReference(T target)
            {
                _wref = new WeakReference(target);
            }

            public bool IsAlive
            {
                get { return _wref.IsAlive; }
            }

            public T Target
            {
                get { return (T) _wref.Target; }
            }
        }
    }
}
