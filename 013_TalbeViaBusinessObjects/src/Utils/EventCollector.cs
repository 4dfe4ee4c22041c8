using log4net;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Defers notifications while any scope is open. There is no locking, so calls must not overlap
    /// across threads.
    /// </summary>
    public sealed class EventCollector : IDisposable
    {
        readonly List<Action> _notifications = new List<Action>();
        readonly Hashtable _keys = new Hashtable();
        private int _count;
        private bool _insideNotify;

        /// <summary>
        /// Добавить => сразу выполнить, если никто больше не накапливает события,
        /// или накапливать и выполнить потом
        /// </summary>
        /// <param name="notification"></param>
        /// <param name="key"></param>
        public void Add(Action notification, Object key)
        {
            // With no open scope and no flush running, the notification runs at once and key is
            // ignored.
            if (_count == 0 && !_insideNotify)
            {
                notification();
                return;
            }

            if (key != null)
            {
                // While a key is queued, later notifications with the same key are dropped, so the
                // first one wins. A null key never deduplicates.
                if (_keys.ContainsKey(key)) return;
                _keys.Add(key, null);
            }
            _notifications.Add(notification);
        }

        /// <summary>
        /// Гарантировать, что события не будут выполнены, до тех пор пока не вызовут метод Dispose
        /// у последнего проснувшегося итератора
        /// </summary>
        public void Acquire()
        {
            _count++;
        }

        /// <summary>
        /// Returns this for use in a using block. Each OpenScope must be matched by exactly one
        /// Dispose.
        /// </summary>
        public EventCollector OpenScope()
        {
            Acquire();
            return this;
        }

        private void Notify()
        {
            // Устранить дублирование, если для обработки накопленных событий был создан новый итератор
            if (_insideNotify) return;

            if (_notifications.Count == 0) return;

            _insideNotify = true;
            try
            {
                // Защита от накопления сообщений, произошедших в результате обработки накопленных
                while (_notifications.Count > 0)
                {
                    // Snapshot, then clear. Actions queued by running handlers go into the next
                    // pass, and cleared keys can be queued again. The loop ends only after a pass
                    // queues nothing.
                    var actions = _notifications.ToArray();
                    _notifications.Clear();
                    _keys.Clear();

                    // Не сбивать обработку при сбойной строке
                    foreach (var action in actions)
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            // A failing action is logged and skipped; the rest of the pass still
                            // runs.
                            log.Warn("Notify: исключение в обработчике события", e);
                        }
                    }
                }
            }
            finally
            {
                _insideNotify = false;
            }
        }

        public void Dispose()
        {
            // Only reaching exactly zero flushes, so Dispose calls must pair one-to-one with
            // Acquire.
            _count--;
            if (_count == 0)
                Notify();
        }
        static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
