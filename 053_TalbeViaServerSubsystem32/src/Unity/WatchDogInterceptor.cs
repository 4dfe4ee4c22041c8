/*
 * A Unity interception handler that limits how long calls on an ILocalService may run. Once the
 * service has requested shutdown, it answers every method except Exit with
 * FaultException<ShutdownRequest>. Otherwise it registers a Timer with the service, set to now
 * plus the configured timeout, runs the rest of the pipeline, then unregisters the timer. When the
 * service calls the timer back after the deadline, the timer sets ShutdownRequested, so the next
 * intercepted call is refused. Targets that are not ILocalService pass straight through.
 */
using System;
using System.Reflection;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using Microsoft.Practices.Unity.InterceptionExtension;
using System.ServiceModel;

namespace TalbeVia.Server.Subsystem32.Unity
{
    public class WatchDogInterceptor : ICallHandler
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once for the whole type by GetTimeout.
        /// </summary>
        private static TimeSpan timeout = GetTimeout();

        /// <summary>
        /// Overwritten on every Invoke, so these hold only the most recent call's values.
        /// </summary>
        private ILocalService _service;
        private DateTime _end;
        

        public static bool Enabled
        {
            // False when the configured timeout is zero or negative.
            get { return timeout > TimeSpan.Zero; }
        }

        public WatchDogInterceptor()
        {
            Order = (int)DefaultOrder.WatchDog;
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            log.DebugFormat("{0}. Вход", input.MethodBase.Name);

            var service = input.Target as ILocalService;
            _service = service;
            // Such calls get no shutdown check and no timer.
            if (service == null)
                return getNext()(input, getNext);

            // если сервис потребовал остановить - передаём это на хост
            if (service.ShutdownRequested && input.MethodBase.Name != "Exit")
            {
                log.InfoFormat("Сервис запросил остановку. Передаем в хост");
                return input.CreateExceptionMethodReturn(new FaultException<ShutdownRequest>(new ShutdownRequest()));
            }

            // запускаем таймер
            var end = DateTime.Now.Add(timeout);
            _end = end;
            // The returned id is the only handle needed to remove this timer afterwards.
            var timerId = service.RegisterTimer(new Timer(this, service, end, input.MethodBase.Name));

            IMethodReturn ret;
            try
            {
                ret = getNext()(input, getNext);
            }
            finally
            {
                // Also reached if the next handler throws.
                service.UnregisterTimer(timerId);
            }

            log.DebugFormat("{0}. Выход", input.MethodBase.Name);
            return ret;
        }


        public int Order { get; set; }





        /// <summary>
        /// The default is one hour. A positive value under a minute is raised to one minute, e.g.
        /// 30 seconds becomes 1 minute. Zero or negative turns the check off, with a warning.
        /// </summary>
        private static TimeSpan GetTimeout()
        {
            var timeout = AppSettingsHelper.GetAppSettingsTimeSpan("MethodWatchTimeout", TimeSpan.FromHours(1));
            if (timeout > TimeSpan.Zero && timeout < TimeSpan.FromMinutes(1))
                timeout = TimeSpan.FromMinutes(1);
            if (timeout <= TimeSpan.Zero)
                log.Warn("Контроль за временем выполнения остановлен");
            else
                log.InfoFormat("Установлен таймаут для работы методов {0}", timeout);
            return timeout;
        }


        /// <summary>
        /// Внешний таймер
        /// </summary>
        private class Timer : ITimerCallback
        {
            private readonly WatchDogInterceptor _owner;
            private readonly DateTime _end;
            private readonly string _methodName;
            private readonly ILocalService _service;

            /// <summary>
            /// Captures the service and the deadline so that the callback needs no state from the
            /// interceptor.
            /// </summary>
            public Timer(WatchDogInterceptor owner, ILocalService service, DateTime end, string methodName)
            {
                _owner = owner;
                _service = service;
                _end = end;
                _methodName = methodName;
                log.DebugFormat("Метод {0} должен быть завершен до {1}", methodName, end);
            }

            /// <summary>
            /// Returns true only after the deadline: with _end ten seconds ago it sets
            /// ShutdownRequested and returns true. It only sets the flag and does not stop the
            /// running method.
            /// </summary>
            public bool OnTimer(DateTime now)
            {
                var service = _service;
                if (now > _end && service != null)
                {
                    log.WarnFormat("Метод {0} должен был закончить выполнение до {1} (допустимое время {2}). Запрашиваем остановку подсистемы", _methodName, _end, timeout);
                    service.ShutdownRequested = true;
                    return true;
                }
                return false;
            }
        }
    }
}
