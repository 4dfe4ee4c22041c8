/*
 * Keeps event handlers as one combined multicast delegate and serializes Add, Remove and Invoke on
 * a lock object that a caller may supply to share with other code. Invoke copies the invocation
 * list under the lock and calls the handlers after releasing it, so other threads are not blocked
 * while handlers run. A subclass that overrides UnsubscribeAfterFire to return true has its list
 * cleared at that copy, so each subscription fires at most once.
 */
using System;
using System.Reflection;
using log4net;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Класс DelegateStorage является потоко безопасным
    /// </summary>
    public class DelegateStorage
    {
        private Delegate _delegates;
        private readonly Object _syncRoot;

        /// <summary>
        /// Конструктор
        /// </summary>
        public DelegateStorage()
            : this(new Object())
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="syncRoot"></param>
        public DelegateStorage(Object syncRoot)
        {
            // A lock object is required because every member locks on it.
            if (syncRoot == null) throw new ArgumentNullException("syncRoot");
            _syncRoot = syncRoot;
        }

        /// <summary>
        /// Добавить обработчик в список обработчиков
        /// </summary>
        /// <param name="value"></param>
        public void Add(Delegate value)
        {
            log.Debug("Метод  Add");
            lock (_syncRoot)
                _delegates = Delegate.Combine(_delegates, value);
        }

        /// <summary>
        /// Вызвать все обработчики в списке
        /// </summary>
        /// <param name="args"></param>
        public void Invoke(params Object[] args)
        {
            log.Debug("Метод  Invoke");
            Delegate[] delegates = null;
            lock (_syncRoot)
            {
                if (_delegates != null)
                {
                    // This is a snapshot, so handlers added or removed after this point do not
                    // change the current round.
                    delegates = _delegates.GetInvocationList();
                    if (UnsubscribeAfterFire)
                        _delegates = null;
                }
            }
            if (delegates == null) return;
            for (int i = 0; i < delegates.Length; i++)
            {
                try
                {
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException. The
                    // first handler that fails stops the remaining ones, and its inner exception
                    // is rethrown inside a LoggedException.
                    delegates[i].DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    throw new LoggedException("Метод  Invoke, перехвачено исключения в обработчике события", e.InnerException, log);
                }
            }
        }

        /// <summary>
        /// Удалить обработчик из списка обработчиков
        /// </summary>
        /// <param name="value"></param>
        public void Remove(Delegate value)
        {
            log.Debug("Метод  Remove");
            lock (_syncRoot)
                _delegates = Delegate.Remove(_delegates, value);
        }

        public bool HasSubscribers
        {
            // Delegate.Remove yields null once the last handler is removed, so this turns false
            // again.
            get { lock (_syncRoot) return _delegates != null; }
        }

        protected virtual bool UnsubscribeAfterFire
        {
            get { return false; }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
