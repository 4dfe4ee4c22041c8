/*
 * Starts a 32-bit subprocess that hosts a WCF service at an address built from its own process id,
 * then runs the service's message loop until told to stop. The parent process id arrives as the
 * first command-line argument. The child watches the parent through a named mutex and through the
 * parent's Exited event, and either signal ends the loop by calling ExitThread on the service
 * context. If neither watch can be set up, a one-time timer ends the loop after ten minutes unless
 * the service has been accessed by then. When the loop returns, the host is closed, the service is
 * disposed and the logs are flushed, and exit codes 1 to 4 mark the stage that failed.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Subsystem32;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.Server32
{
    using Connection = TalbeVia.Server.DataLayer.Interfaces.x86.Connection;

    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static string BuildVersion = CommonUtils.GetAssemblyBuildVersion(typeof(Program).Assembly);
        /// <summary>
        /// Kept in a static field so that the watcher thread started in SubscribeParent can wait on
        /// and release the same mutex.
        /// </summary>
        private static Mutex _parentEvent = null;

        [STAThread]
        static void Main(String[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
            log.InfoFormat("Запускается 32-битная подсистема. {0}. ProcessId={1}", BuildVersion, Process.GetCurrentProcess().Id);
            var logFlushTask = LogHelper.CreateFlushLogTask();
            DumpVersion();

            int parentID;
            // Without a parent id there is nothing to watch, so the process quits before hosting
            // anything, leaving the exit code at its default of 0.
            if (args.Length == 0 || !Int32.TryParse(args[0], out parentID))
            {
                log.FatalFormat("Не передан идентификатор родительского процесса");
                return;
            }

            ILocalService service;
            try
            {
                service = MainService.GetServiceInstance();
            }
            catch(Exception ex)
            {
                log.Error("Ошибка создания экземпляра сервиса. Выход", ex);
                Environment.ExitCode = 1;
                return;
            }
            log.DebugFormat("WCF service type is {0}", service.GetType().FullName);

            // The host is built around an existing instance, so the service runs as a singleton,
            // and Stop later reaches that same object through SingletonInstance.
            var host = new ServiceHost(service);
            try
            {
                var binding = Connection.CreateBinding();
                // Each subprocess gets its own endpoint because the address is keyed by this
                // process's id.
                var address = Connection.CreateAddress(Process.GetCurrentProcess().Id);
                host.AddServiceEndpoint(typeof(IDorvaDor32), binding, address.Uri);
                host.Open();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка инициализации WCF сервиса. Выход", ex);
                Environment.ExitCode = 1;
                return;
            }
            // A failed subscription does not end the process, because the ten-minute timer below
            // becomes the only way out apart from the service's own context.
            if(!SubscribeParent(service, parentID))
            {
                log.Warn("Подписаться на родительский процесс не удалось. Проверяем обратную связь в течении 10 минут.");
                var timeToAccess = TimeSpan.FromMinutes(10);
                TalbeVia.Common.Interfaces.CommonTypes.Utils.TimerUtils.StartOneTimeTask(timeToAccess, () => 
                    {
                        if (service.IsAccessed)
                            return;
                        log.Warn("Сервис не был активирован в течении 10 минут после запуска. Выходим.");
                        service.Context.ExitThread();
                    });
            }
            try
            {
                // This call blocks on the service's context until ExitThread is called, either by
                // a parent watcher or by the timer.
                Application.Run(service.Context);
            }
            catch(Exception ex)
            {
                log.Error("Ошибка при разборе очереди сообщений. Это странно.", ex);
                Environment.ExitCode = 2;
            }

            log.InfoFormat("Останавливается хост");
            Stop(host);
            if (logFlushTask != null)
                logFlushTask.Stop();
            log.InfoFormat("32-битная подсистема остановлена. ProcessId={0}", Process.GetCurrentProcess().Id);
            LogHelper.Flush();
        }

        /// <summary>
        /// Makes two independent attempts and returns true if either one succeeds. When both
        /// succeed, SignalServiceToStop can run twice.
        /// </summary>
        private static bool SubscribeParent(ILocalService service, int parentID)
        {
            var rv = false;
            try
            {
                _parentEvent = Mutex.OpenExisting(Connection.GetEventName(parentID));
                // The thread is marked as background so that it never keeps the process alive
                // after Main returns.
                new Thread(() => 
                    {
                        try
                        {
                            // Blocks until this process acquires the mutex, then releases it at
                            // once. If the holder exits without releasing it, an
                            // AbandonedMutexException is thrown instead. Every path through this
                            // code, including other failures, falls through to the stop signal.
                            _parentEvent.WaitOne();
                            _parentEvent.ReleaseMutex();
                        }
                        catch(AbandonedMutexException)
                        {
                            log.Debug("Mutex is abandoned. Wait terminated");
                        }
                        catch (Exception e)
                        {
                            log.Warn("Waiting on mutext failed", e);
                        }
                        SignalServiceToStop(parentID, service, true);
                    }) { IsBackground = true }.Start();
                rv = true;
                log.InfoFormat("Успешно подписались на родительский процесс через Mutex, parentID={0}", parentID);
            }
            catch (Exception ex)
            {
                log.Warn("Не удалось подписаться стандартным способом на родительский процесс. Переходим на резервный", ex);
            }

            try
            {
                var parent = Process.GetProcessById(parentID);
                // The Exited event is raised only when EnableRaisingEvents is true.
                parent.EnableRaisingEvents = true;
                parent.Exited += (x, y) => SignalServiceToStop(parentID, service, false);
                rv = true;
                log.DebugFormat("Успешно подписались на родительский процесс через Process");
            }
            catch(Exception ex)
            {
                log.Warn("Не смогли подписаться на завершение родительского процесса", ex);
            }
            return rv;
        }

        private static void SignalServiceToStop(int parentID, ILocalService service, bool isMutex)
        {
            log.WarnFormat("Родительский процесс {0} остановлен. Mutex={1}, Выходим", parentID, isMutex);
            try
            {
                // Exceptions are caught and only logged, because this runs on a watcher thread or
                // an event callback where nothing else would handle them.
                service.Context.ExitThread();
            }
            catch (Exception ex)
            {
                log.Warn("Попытка запросить выход провалилась", ex);
            }
        }

        private static void Stop(ServiceHost host)
        {
            try
            {
                // The host is closed before the service is disposed. If both steps fail, the later
                // exit code 4 overwrites 3.
                host.Close();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при остановке хоста", ex);
                Environment.ExitCode = 3;
            }

            try
            {
                var disposableService = host.SingletonInstance as IDisposable;
                if (disposableService != null)
                    disposableService.Dispose();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при освобождении ресурсов сервиса", ex);
                Environment.ExitCode = 4;
            }
        }

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            log.InfoFormat("Выход из процесса. ProcessId={0}", Process.GetCurrentProcess().Id);
        }

        private static void DumpVersion()
        {
            // Logged at Fatal level so the version line is still written when lower levels are
            // filtered out.
            log.FatalFormat("Версия приложения: {0}. Имя компьютера: {1}. OS: {2}", BuildVersion, Environment.MachineName, Environment.OSVersion);
#pragma warning disable 618
            // Warning 618 is suppressed around this line because TempPath is marked obsolete.
            log.InfoFormat("Папка для временных файлов: [{0}]", FileUtils.TempPath);
#pragma warning restore
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.IsTerminating)
                log.Fatal("Необработанная ошибка. Завершение.");
            else
                log.Fatal("Необработанная ошибка. Без завершения.");

            log.Fatal(BuildVersion);
            log.Fatal(e.ExceptionObject);
            // Ends the process with code 1 even when the runtime reports that the exception is not
            // terminating.
            Environment.Exit(1);
        }
    }
}
