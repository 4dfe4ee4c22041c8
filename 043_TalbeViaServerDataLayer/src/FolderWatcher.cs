/*
 * Turns bursts of file-system notifications for one folder and file mask into a single delayed
 * Changed event. Every create, change or delete notification disposes the pending one-shot timer
 * task and starts a new one for DelayTime, so Fire runs only after the folder has been quiet that
 * long. With the default 10 seconds, changes at seconds 0, 3 and 8 produce one event at about
 * second 18. Subscribers live in a delegate field updated without locks, and Dispose detaches the
 * watcher, stops the timer and sets a flag so a late timer callback does nothing.
 */
using System;
using System.IO;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.DataLayer
{
    public sealed class FolderWatcher : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private FileSystemWatcher watcher;
        private TimeSpan _delayTime = TimeSpan.FromSeconds(10);
        private bool disposed;
        private TalbeVia.Common.Interfaces.CommonTypes.ITimerTask fireTask;

        public FolderWatcher(string path, string fileMask)
        {
            watcher = new FileSystemWatcher(path, fileMask);

            // Only writes and file-name changes are reported, and no handler is attached to
            // Renamed.
            watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;

            watcher.Changed += watcher_Changed;
            watcher.Created += watcher_Changed;
            watcher.Deleted += watcher_Changed;

            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Время ожидания между изменением файла и рассылкой уведомлений
        /// </summary>
        public TimeSpan DelayTime
        {
            get { return _delayTime; }
            // Zero or negative values are ignored and the previous delay is kept. A new value
            // applies from the next notification, because each timer task is started with the
            // delay read at that moment.
            set
            {
                if (value > TimeSpan.Zero)
                {
                    _delayTime = value;
                }
            }
        }

        private EventHandler changedHandlers;


        public event EventHandler Changed
        {
            add
            {
                EventHandler prev;
                // The add and remove accessors retry a compare-and-swap until no other thread
                // replaced the handler list between the read and the write, so concurrent
                // subscriptions are not lost.
                EventHandler changed = this.changedHandlers;
                do
                {
                    prev = changed;
                    changed = System.Threading.Interlocked.CompareExchange(ref this.changedHandlers, (EventHandler)Delegate.Combine(prev, value), prev);
                } while (changed != prev);
            }
            remove
            {
                EventHandler prev;
                EventHandler changed = this.changedHandlers;
                do
                {
                    prev = changed;
                    changed = System.Threading.Interlocked.CompareExchange(ref this.changedHandlers, (EventHandler)Delegate.Remove(prev, value), prev);
                } while (changed != prev);
            }
        }

        public void Dispose()
        {
            // The flag is set first, so a timer callback that fires during or after disposal sees
            // it and returns without notifying.
            disposed = true;

            watcher.EnableRaisingEvents = false;

            watcher.Changed -= watcher_Changed;
            watcher.Created -= watcher_Changed;
            watcher.Deleted -= watcher_Changed;

            watcher.Dispose();

            StopTimer();
        }

        private void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                log.DebugFormat("Получено сообщение об изменении объекта {0}: [{1}] ", e.ChangeType, e.Name);

                // Replacing the timer instead of adding another one is what merges a burst of
                // notifications into one event.
                StopTimer();

                fireTask = TalbeVia.Common.Interfaces.CommonTypes.Utils.TimerUtils.StartOneTimeTask(DelayTime, Fire);
            }
            catch (Exception ex)
            {
                // A failure to start the timer is only logged, so that notification produces no
                // event unless another one follows.
                log.Warn("Ошибка при запуске таймера", ex);
            }
        }

        private void Fire()
        {
            // Fire runs from the timer callback, so it can arrive after Dispose, and this check
            // turns that case into a warning.
            if (disposed)
            {
                log.Warn("Событие таймера сработало на освобожденном объекте");
                return;
            }
            // With no subscribers the quiet period still elapses, but only a warning is logged.
            if (changedHandlers != null)
            {
                log.Debug("Рассылка событий");
                changedHandlers(this, EventArgs.Empty);
            }
            else
            {
                log.Warn("Событие об изменении сработало, а подписчиков нет");
            }
        }

        private void StopTimer()
        {
            if (fireTask != null)
            {
                // The task is disposed and forgotten, so a second StopTimer call does nothing.
                fireTask.Dispose();
                fireTask = null;
            }
        }
    }
}
